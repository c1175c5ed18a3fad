// Stand-in for Android's Android.Content, Android.Content.PM and Android.Content.Res (Mono.Android): contexts,
// intents, the package manager (answers from the app's AndroidManifest.xml) and the asset manager (reads the app's Assets/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context
    {
        public const string WifiService = "wifi";

        public string PackageName => Application.Current.Manifest.Package;
        public PackageManager PackageManager => new PackageManager(Application.Current.Manifest);
        public AssetManager Assets => new AssetManager(Path.Combine(Application.Current.Manifest.Dir, "Assets"));

        public void StartActivity(Intent intent) => Application.Current.Start(intent);

        /// <summary>
        /// Any name except the Wi-Fi one gives null here. On Android, other names such as
        /// connectivity or location return their system services.
        /// </summary>
        public object GetSystemService(string name) => name == WifiService ? Application.Current.Wifi : null;

        public Permission CheckSelfPermission(string permission)
            => Application.Current.IsGranted(permission) ? Permission.Granted : Permission.Denied;
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base) { BaseContext = @base; }
        public Context BaseContext { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ReorderToFront = 0x20000,
        ClearWhenTaskReset = 0x80000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; }
        public Type Component { get; }
        public Android.Net.Uri Data { get; private set; }
        public string DataString => Data?.ToString();
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public ICollection<string> Categories { get; } = new List<string>();

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        public override string ToString() => $"Intent {{ act={Action} dat={DataString} typ={Type} cmp={Component?.FullName} }}";
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    /// <summary>
    /// Only these two flags exist here, while Android defines many more configuration changes.
    /// </summary>
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public class PackageManager
    {
        readonly AndroidManifest _manifest;
        internal PackageManager(AndroidManifest manifest) { _manifest = manifest; }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // The flags argument is ignored, and only the app's own package is known. On Android,
            // any installed package can be looked up, and flags select the extra data returned.
            if (packageName != _manifest.Package) throw new NameNotFoundException(packageName);
            return new PackageInfo
            {
                VersionName = _manifest.VersionName,
                VersionCode = _manifest.VersionCode,
                ApplicationInfo = new ApplicationInfo(_manifest),
            };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ApplicationInfo
    {
        readonly AndroidManifest _manifest;
        internal ApplicationInfo(AndroidManifest manifest) { _manifest = manifest; }

        // The label as written in the manifest; null when it names a resource (@string/...).
        public string NonLocalizedLabel => _manifest.Label?.StartsWith("@") == true ? null : _manifest.Label;

        public string LoadLabel(PackageManager pm) => NonLocalizedLabel ?? _manifest.ResolveString(_manifest.Label) ?? _manifest.Package;
    }

    // The parts of AndroidManifest.xml (and of Resources/values) the OS reads.
    class AndroidManifest
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        public AndroidManifest(string dir)
        {
            Dir = dir;
            var root = XDocument.Load(Path.Combine(dir, "AndroidManifest.xml")).Root;
            Package = (string)root.Attribute("package");
            VersionName = (string)root.Attribute(A + "versionName");
            VersionCode = (int?)root.Attribute(A + "versionCode") ?? 0;
            Label = (string)root.Element("application")?.Attribute(A + "label");
            Permissions = root.Elements("uses-permission").Select(e => (string)e.Attribute(A + "name")).ToList();
            Authorities = root.Descendants("provider").Select(e => (string)e.Attribute(A + "authorities")).ToList();
        }

        public string Dir { get; }
        public string Package { get; }
        public string VersionName { get; }
        public int VersionCode { get; }
        public string Label { get; }
        public IList<string> Permissions { get; }
        public IList<string> Authorities { get; }

        public string ResolveString(string reference)
        {
            if (reference?.StartsWith("@string/") != true) return null;
            // Only the default values folder is read, so a translated string in a locale-qualified
            // folder is never chosen, unlike on Android, which picks resources by the device
            // configuration.
            var values = Path.Combine(Dir, "Resources", "values");
            return Directory.Exists(values)
                ? Directory.GetFiles(values, "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements("string"))
                    .Where(e => (string)e.Attribute("name") == reference.Substring(8)).Select(e => e.Value).FirstOrDefault()
                : null;
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        readonly string _dir;
        internal AssetManager(string dir) { _dir = dir; }

        public Stream Open(string fileName)
        {
            var path = Path.Combine(_dir, fileName);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }
}
