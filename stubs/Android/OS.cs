// Stand-in for small parts of the Android OS API (Mono.Android): Android.OS, Android.Manifest, Android.Net,
// Android.Runtime, Android.Text, Java.IO, Java.Lang and Java.Interop, as the app calls them.
using System;

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { M = 23, R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            // The device's API level (a stand-in device setting).
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;
        }
    }

    public static class Environment
    {
        public const string MediaMounted = "mounted";
        public const string MediaMountedReadOnly = "mounted_ro";
        /// <summary>
        /// Fixed at mounted here; on Android it reports the storage's real state, such as unmounted
        /// or read-only.
        /// </summary>
        public static string ExternalStorageState => MediaMounted;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string _value;
        Uri(string value) { _value = value; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => _value;
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager
    {
        public bool IsWifiEnabled { get; private set; } = true;

        /// <summary>
        /// Always switches the flag and returns true, at any API level; on Android apps targeting
        /// API 29 or later get false and Wi-Fi stays as it was.
        /// </summary>
        [Obsolete]
        public bool SetWifiEnabled(bool enabled)
        {
            IsWifiEnabled = enabled;
            Console.WriteLine($"[android] Wi-Fi {(enabled ? "on" : "off")}");
            return true;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        // The libraries' resource ids are the app's own here: nothing to renumber.
        public static void UpdateIdValues() { }
    }
}

namespace Android.Text
{
    public enum JustificationMode { None = 0, InterWord = 1 }
}

namespace Java.Lang
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public class File
    {
        public File(string path) { Path = path; }
        public string Path { get; }
        public string Name => System.IO.Path.GetFileName(Path);
    }
}

namespace Java.Interop
{
    // Marks a method that test tooling calls by this name (backdoors).
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
