// Stand-in for Android's app framework (Mono.Android: Android.App): the installed app, its activities and
// the activity stack the OS keeps. StartActivity creates the activity an intent names (or whose intent filter
// matches it) and runs OnCreate/OnStart/OnResume, as the OS does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }

    public class Activity : ContextWrapper
    {
        public Activity() : base(Application.Context) { }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void Finish()
        {
            IsFinishing = true;
            Application.Current.Remove(this);
        }

        // The user answers the permission dialog: a permission the manifest declares is granted, any other is denied.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => Application.Current.Grant(p) ? Permission.Granted : Permission.Denied).ToArray();
            OnRequestPermissionsResult(requestCode, permissions, results);
        }

        internal void Create(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
            if (IsFinishing) return;
            OnStart();
            OnResume();
        }

        internal void Resume() => OnResume();
    }

    public abstract class Service : ContextWrapper
    {
        protected Service() : base(Application.Context) { }
    }

    // The installed app: its assembly (the APK's code) and the folder holding AndroidManifest.xml, Assets/ and Resources/.
    public class Application : ContextWrapper
    {
        static Application _current;
        readonly List<Activity> _activities = new List<Activity>();
        readonly HashSet<string> _granted = new HashSet<string>();

        Application(Assembly app, string dir) : base(null)
        {
            AppAssembly = app;
            Manifest = new AndroidManifest(dir);
        }

        public static Context Context => Current;

        internal static Application Current => _current ?? throw new InvalidOperationException("No app is installed: call Application.Install first.");

        internal Assembly AppAssembly { get; }
        internal AndroidManifest Manifest { get; }
        internal Android.Net.Wifi.WifiManager Wifi { get; } = new Android.Net.Wifi.WifiManager();

        // Stand-in host call: installs the app whose code is `app`, its package files in `dir` (default: beside the assembly).
        // The app's private files folder (dir/files) is what it gets as its personal/documents folder, as on Android.
        public static Application Install(Assembly app, string dir = null)
        {
            _current = new Application(app, dir ?? Path.GetDirectoryName(app.Location));
            var files = Directory.CreateDirectory(Path.Combine(_current.Manifest.Dir, "files")).FullName;
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
            return _current;
        }

        // The activity on top of the stack (the one the user sees).
        public Activity TopActivity { get { lock (_activities) return _activities.LastOrDefault(); } }

        internal void Start(Intent intent)
        {
            var type = intent.Component ?? Resolve(intent)
                ?? throw new ActivityNotFoundException($"No Activity found to handle {intent}");
            Activity existing = null;
            if ((intent.Flags & ActivityFlags.ReorderToFront) != 0)
                lock (_activities)
                {
                    existing = _activities.LastOrDefault(a => a.GetType() == type);
                    if (existing != null) { _activities.Remove(existing); _activities.Add(existing); }
                }
            var activity = existing ?? (Activity)Activator.CreateInstance(type);
            if (existing == null)
                lock (_activities) _activities.Add(activity);
            // An activity without history is finished once the user leaves it.
            foreach (var left in Snapshot().Where(a => a != activity && Attribute(a.GetType())?.NoHistory == true))
                left.Finish();
            if (existing == null) activity.Create(intent); else activity.Resume();
        }

        Activity[] Snapshot() { lock (_activities) return _activities.ToArray(); }

        internal void Remove(Activity activity) { lock (_activities) _activities.Remove(activity); }

        static ActivityAttribute Attribute(Type type) => type.GetCustomAttribute<ActivityAttribute>();

        Type Resolve(Intent intent)
        {
            var activities = AppAssembly.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && Attribute(t) != null);
            if (intent.Action == Intent.ActionMain && intent.Categories.Contains(Intent.CategoryLauncher))
                return activities.FirstOrDefault(t => Attribute(t).MainLauncher);
            var uri = intent.Data == null ? null : new System.Uri(intent.Data.ToString());
            return activities.FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
                f.Actions.Contains(intent.Action)
                && intent.Categories.All(c => f.Categories?.Contains(c) == true)
                && (uri == null || (f.DataScheme == uri.Scheme && (f.DataHost == null || f.DataHost == uri.Host)))
                && intent.Type == null)); // the app's filters name no MIME type
        }

        internal bool Grant(string permission)
        {
            if (!Manifest.Permissions.Contains(permission)) return false;
            lock (_granted) _granted.Add(permission);
            return true;
        }

        // Normal permissions the manifest declares are granted at install; dangerous ones from API 23 on only when asked.
        internal bool IsGranted(string permission)
        {
            lock (_granted)
                return _granted.Contains(permission) || (Manifest.Permissions.Contains(permission)
                    && (Build.VERSION.SdkInt < BuildVersionCodes.M || !permission.Contains("EXTERNAL_STORAGE")));
        }
    }
}
