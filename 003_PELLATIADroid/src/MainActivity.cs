/*
 * Android entry point: the launcher activity initialises Xamarin.Forms and starts the shared App
 * with AndroidInitializer, which adds platform singletons to Prism's container. The assembly
 * attributes also register platform services with Xamarin.Forms' DependencyService.
 * NetworkService_Android, DeviceInfo and AppVersionProvider can therefore be reached both ways,
 * and each way gives its own instance.
 */
using Android.App;
using Android.OS;
using BRINOFEN.Base.Models.Interfaces;
using BRINOFEN.Base.Services.Interfaces;
using PELLATIA.Droid.Services;
using Prism;
using Prism.Ioc;

[assembly: Xamarin.Forms.Dependency(typeof(PELLATIA.Droid.SQLiteService))]
[assembly: Xamarin.Forms.Dependency(typeof(PELLATIA.Droid.SQLiteAsyncService))]
[assembly: Xamarin.Forms.Dependency(typeof(PELLATIA.Droid.FileAccessService))]
[assembly: Xamarin.Forms.Dependency(typeof(PELLATIA.Droid.Services.BaseUrl_Android))]
[assembly: Xamarin.Forms.Dependency(typeof(PELLATIA.Droid.Services.DeviceInfoService_Android))]
[assembly: Xamarin.Forms.Dependency(typeof(PELLATIA.Droid.Services.NetworkService_Android))]
[assembly: Xamarin.Forms.Dependency(typeof(PELLATIA.Droid.Services.EmailService_Android))]
[assembly: Xamarin.Forms.Dependency(typeof(PELLATIA.Droid.Helpers.AppVersionProvider))]
[assembly: Xamarin.Forms.Dependency(typeof(PELLATIA.Droid.Helpers.DeviceInfo))]

namespace PELLATIA.Droid
{
    [Activity(Label = "PELLATIA", Theme = "@style/MainTheme", MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Forms.Init must come before LoadApplication, because constructing App and its pages
            // needs an initialised Forms.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App(new AndroidInitializer()));
        }
    }

    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Each singleton is created on its first resolve, and that same instance goes to every
            // later request from the container.
            containerRegistry.RegisterSingleton<IAnalytics, AnalyticsService>();
            containerRegistry.RegisterSingleton<INetworkService, NetworkService_Android>();
            containerRegistry.RegisterSingleton<IDeviceInfo, Helpers.DeviceInfo>();
            containerRegistry.RegisterSingleton<IAppVersionProvider, Helpers.AppVersionProvider>();
        }
    }
}
