// Stand-in for Xamarin.Essentials' SecureStorage (the OS key store): values are kept in memory for the process.
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(_values.TryGetValue(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            _values[key] = value;
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => _values.TryRemove(key, out _);
    }
}
