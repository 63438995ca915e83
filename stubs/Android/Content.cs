// Stand-in for Android.Content, Android.Content.Res and Android.Content.PM: contexts, intents, resources, package info.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context
    {
        public const string ConnectivityService = "connectivity";
        static readonly Resources resources = new Resources();

        public AssetManager Assets { get; } = new AssetManager();
        public Resources Resources => resources;
        public Resources.Theme Theme { get; } = new Resources.Theme();
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => Resources.App.GetName().Name;

        // Android's /data/data/<package>/files: ANDROID_FILES_DIR, else the user's local data folder.
        public Java.IO.File FilesDir => new Java.IO.File(Directory.CreateDirectory(Environment.GetEnvironmentVariable("ANDROID_FILES_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), PackageName, "files")).FullName);

        public Java.Lang.Object GetSystemService(string name) =>
            name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;
    }

    public class ContextWrapper : Context { }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000 }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context context, Type type) { }
        public Intent AddFlags(ActivityFlags flags) => this;
        public Intent PutExtra(string name, string value) => this;
    }
}

namespace Android.Content.Res
{
    // The app's Assets/ folder, copied beside its assembly.
    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Path.GetDirectoryName(Resources.App.Location), "Assets", fileName));
    }

    public class ColorStateList
    {
        readonly Graphics.Color color;
        ColorStateList(Graphics.Color c) => color = c;
        public static ColorStateList ValueOf(Graphics.Color color) => new ColorStateList(color);
    }

    public class Resources
    {
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

        public class Theme
        {
            // The stand-in has no theme styles, so no attribute resolves.
            public bool ResolveAttribute(int resid, Util.TypedValue outValue, bool resolveRefs) => false;
        }

        // The app is the assembly whose generated Resource class carries the ResourceDesigner attribute.
        internal static Assembly App => AppDomain.CurrentDomain.GetAssemblies()
            .First(a => a.GetCustomAttribute<Runtime.ResourceDesignerAttribute>()?.IsApplication == true);

        static Type Designer(string kind) =>
            App.GetType(App.GetCustomAttribute<Runtime.ResourceDesignerAttribute>().FullName + "+" + kind, true);

        internal static string GetName(string kind, int id) =>
            Designer(kind).GetFields().First(f => (int)f.GetValue(null) == id).Name;

        internal static int GetId(string kind, string name) => (int)Designer(kind).GetField(name).GetValue(null);

        internal static string LayoutFile(int id) => Path.Combine(
            Path.GetDirectoryName(App.Location), "Resources", "layout", GetName("Layout", id) + ".xml");
    }
}

namespace Android.Content.PM
{
    public class PackageManager
    {
        // Version name and code come from the app assembly's version, as a build takes them into the manifest.
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var asm = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, packageName, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("Package not found: " + packageName);
            var v = asm.GetName().Version;
            return new PackageInfo { VersionName = v.Major + "." + v.Minor, VersionCode = v.Build };
        }
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }
}
