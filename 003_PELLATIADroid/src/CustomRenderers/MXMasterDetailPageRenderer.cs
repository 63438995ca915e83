using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace PELLATIA.Droid.CustomRenderers
{
    class MXMasterDetailPageRenderer : MasterDetailRenderer
    {
        public MXMasterDetailPageRenderer(Context context) : base(context)
        {
            
        }
    }
}
