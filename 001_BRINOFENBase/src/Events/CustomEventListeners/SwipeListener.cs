/*
 * Classifies a finished pan on a view as a left, right, top, bottom or non-directional swipe and
 * reports it through an ISwipeCallBack.
 */
using System;
using Xamarin.Forms;

namespace BRINOFEN.Base.Events.CustomEventListeners
{
    class SwipeListener : PanGestureRecognizer
    {
        /// <summary>
        /// Called without a null check on each completed pan.
        /// </summary>
        private ISwipeCallBack mISwipeCallback;
        /// <summary>
        /// Totals of the current pan, read when the pan completes.
        /// </summary>
        private double translatedX, translatedY;

        public SwipeListener(View view, ISwipeCallBack iSwipeCallBack)
        {
            mISwipeCallback = iSwipeCallBack;
            
            // The recognizer attached to the view is a new inner instance, not this object, so the
            // handler runs on that inner recognizer.
            var panGestureRecognizer = new PanGestureRecognizer();
            panGestureRecognizer.PanUpdated += OnPanUpdated;
            view.GestureRecognizers.Add(panGestureRecognizer);
        }
       
        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            var pannedView = (View)sender;
            // Started clears the previous pan's totals; Canceled falls through with no callback,
            // so a canceled pan reports nothing.
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    translatedX = translatedY = 0;
                    break;
                case GestureStatus.Running:
                    try
                    {
                        translatedX = e.TotalX;
                        translatedY = e.TotalY;
                    }
                    catch (Exception)
                    {
                    }

                    break;
                case GestureStatus.Completed:

                    // Totals come from the last Running update. Example: X=-80, Y=30 gives a left
                    // swipe; X=50, Y=50 matches no strict comparison and calls onNothingSwiped, as
                    // does no movement.
                    if (translatedX < 0 && Math.Abs(translatedX) > Math.Abs(translatedY))
                        mISwipeCallback.onLeftSwipe(pannedView);
                    else if (translatedX > 0 && (translatedX) > Math.Abs(translatedY))
                        mISwipeCallback.onRightSwipe(pannedView);
                    else if (translatedY < 0 && Math.Abs(translatedY) > Math.Abs(translatedX))
                        mISwipeCallback.onTopSwipe(pannedView);
                    else if (translatedY > 0 && (translatedY) > Math.Abs(translatedX))
                        mISwipeCallback.onBottomSwipe(pannedView);
                    else mISwipeCallback.onNothingSwiped(pannedView);
    
                    break;
            }
        }
    }
}
