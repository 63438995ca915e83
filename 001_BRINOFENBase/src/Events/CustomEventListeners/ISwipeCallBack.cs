/*
 * Receives swipe results for a view, with one method per direction and one for no swipe.
 */
using Xamarin.Forms;

namespace BRINOFEN.Base.Events.CustomEventListeners
{
    public interface ISwipeCallBack
    {
        void onLeftSwipe(View view);
        void onRightSwipe(View view);
        void onTopSwipe(View view);
        void onBottomSwipe(View view);
        void onNothingSwiped(View view);
    }
}
