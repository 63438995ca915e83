/*
 * Reports the screen size in density-independent units by dividing pixel counts by display
 * density. For example, 1920 pixels at density 3 gives 640, truncated to an int.
 */
using BRINOFEN.Base.Models.Interfaces;

namespace PELLATIA.Droid.Helpers
{
    public class DeviceInfo : IDeviceInfo
    {
        public int ScreenHeight => (int)(Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels /
            Android.App.Application.Context.Resources.DisplayMetrics.Density);
        public int ScreenWidth => (int)(Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels /
            Android.App.Application.Context.Resources.DisplayMetrics.Density);
    }
}
