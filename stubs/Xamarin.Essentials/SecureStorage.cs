// Stand-in for Xamarin.Essentials' SecureStorage (the OS key store): each value is kept in a file of the app's private
// files folder (its personal folder, which the Android stand-in sets), so it survives a restart as on the device.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SecureStorage");

        public static Task<string> GetAsync(string key)
        {
            var path = Path.Combine(Folder, key);
            return Task.FromResult(File.Exists(path) ? File.ReadAllText(path) : null);
        }

        public static Task SetAsync(string key, string value)
        {
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Folder).FullName, key), value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var path = Path.Combine(Folder, key);
            if (!File.Exists(path)) return false;
            File.Delete(path);
            return true;
        }
    }
}
