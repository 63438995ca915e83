// Stand-in for Android.Content, Android.Content.Res and Android.Content.PM: contexts, intents, resources, package info.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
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
        public string PackageName => (string)Resources.Manifest.Attribute("package");

        // Android's /data/data/<package>/files: ANDROID_FILES_DIR, else the user's local data folder.
        public Java.IO.File FilesDir => new Java.IO.File(Directory.CreateDirectory(Environment.GetEnvironmentVariable("ANDROID_FILES_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), PackageName, "files")).FullName);

        /// <summary>
        /// Any other name gives null here; Android returns the matching system manager, such as the
        /// notification or window service.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;
    }

    public class ContextWrapper : Context { }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000 }

    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        public Intent(Context context, Type type) => Component = new ComponentName(context.PackageName, type.FullName);
        public ComponentName Component { get; }
        /// <summary>
        /// The flags are dropped here; on Android, ClearTop closes the activities above an existing
        /// instance of the target when the intent starts it.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.GetValueOrDefault(name);
    }

    public class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// The package name is not kept here; Android's ComponentName stores both parts.
        /// </summary>
        public ComponentName(string pkg, string cls) => ClassName = cls;
        public string ClassName { get; }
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
        ColorStateList(Graphics.Color c) => DefaultColor = c;
        public int DefaultColor { get; }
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

        internal static XElement Manifest => XElement.Load(Path.Combine(Path.GetDirectoryName(App.Location), "AndroidManifest.xml"));

        internal static string LayoutFile(int id) => Path.Combine(
            Path.GetDirectoryName(App.Location), "Resources", "layout", GetName("Layout", id) + ".xml");
    }
}

namespace Android.Content.PM
{
    public class PackageManager
    {
        // The only installed package is the app: its manifest gives version name and code.
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            XNamespace a = "http://schemas.android.com/apk/res/android";
            var m = Resources.Manifest;
            // flags are ignored, and a missing package throws ArgumentException here, where
            // Android throws PackageManager.NameNotFoundException.
            if ((string)m.Attribute("package") != packageName) throw new ArgumentException("Package not found: " + packageName);
            return new PackageInfo { VersionName = (string)m.Attribute(a + "versionName"), VersionCode = (int)m.Attribute(a + "versionCode") };
        }
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }
}
