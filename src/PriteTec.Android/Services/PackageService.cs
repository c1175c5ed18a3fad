/*
 * Supplies app name, version name and version code from the Android package info, and reads
 * config.json from the app assets for the base class.
 */
using PriteTec.Core.Services;

namespace PriteTec.Droid.Services
{
    public class PackageService : PackageServiceBase
    {
        private readonly Android.App.Activity _activity;

        public PackageService(Android.App.Activity activity)
        {
            this._activity = activity;
            // _activity is assigned before the base setup runs, so any override reached from there
            // can use it.
            InitializeConfig();
        }

        public override string AppVersion
        {
            get
            {
                // With no activity the null-conditional yields null.
                return _activity?.PackageManager.GetPackageInfo(_activity.PackageName, 0).VersionName;
            }
        }

        public override string AppName
        {
            get
            {
                var applicationInfo = _activity?.PackageManager.GetPackageInfo(_activity.PackageName, 0).ApplicationInfo;
                // A fixed manifest label is preferred; otherwise the label is loaded, which may
                // come from a localized resource.
                return applicationInfo?.NonLocalizedLabel?.ToString() ?? applicationInfo?.LoadLabel(_activity.PackageManager);
            }
        }

        public override int AppCode
        {
            get
            {
                // The code is -1 when there is no activity.
                return _activity?.PackageManager.GetPackageInfo(_activity.PackageName, 0).VersionCode ?? -1;
            }
        }

        public override string ReadConfigFromAssets()
        {
            try
            {
                using (var reader = new System.IO.StreamReader(_activity.Assets.Open("config.json")))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Java.IO.FileNotFoundException)
            {
                // A missing config.json gives null; other read errors propagate to the caller.
                return null;
            }
        }
    }
}
