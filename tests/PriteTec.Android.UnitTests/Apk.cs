using System;
using System.IO;
using System.Linq;
using Android.App;

namespace PriteTec.Droid.UnitTests
{
    // Installs the app on the Android stand-in from a fresh folder: the built manifest and resources, and the given
    // Assets/config.json (none when null), so each test starts from a new install with its own settings.
    static class Apk
    {
        /// <summary>
        /// Each call installs from a new folder, so an install never shares settings or files with
        /// an earlier one.
        /// </summary>
        public static Application Install(string config) => Application.Install(typeof(MainActivity).Assembly, Folder(config));

        public static string Folder(string config)
        {
            var dir = Directory.CreateTempSubdirectory("pritetec-apk-").FullName;
            var built = AppContext.BaseDirectory;
            var files = Directory.GetFiles(Path.Combine(built, "Resources"), "*", SearchOption.AllDirectories);
            foreach (var file in files.Append(Path.Combine(built, "AndroidManifest.xml")))
            {
                // Paths stay relative to the build output, so resources keep their subfolders and
                // the manifest lands at the folder root.
                var to = Path.Combine(dir, Path.GetRelativePath(built, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            if (config != null)
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "Assets")).FullName, "config.json"), config);
            return dir;
        }

        public static string Config(string url) =>
            $"{{ \"AppEnvironment\": \"Develop\", \"PriteTecAuthUrl\": \"{url}\", \"PriteTecApiUrl\": \"{url}\", \"PriteTecAdminUrl\": \"{new Uri(url).Authority}\" }}";
    }
}
