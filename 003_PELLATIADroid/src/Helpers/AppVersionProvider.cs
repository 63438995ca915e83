/*
 * Builds the app version string from the installed package info by joining the version name and
 * version code with a dot: name 1.4 and code 12 give 1.4.12.
 */
using BRINOFEN.Base.Models.Interfaces;

namespace PELLATIA.Droid.Helpers
{
    public class AppVersionProvider : IAppVersionProvider
    {
        public string AppVersion
        {
            get
            {
                var context = Android.App.Application.Context;
                var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                return $"{packageInfo.VersionName}.{packageInfo.VersionCode}";
            }
        }

    }
}
