/*
 * Implements IStorageClient by passing each call straight to Xamarin.Essentials SecureStorage;
 * only Remove is synchronous.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PriteTec.Core.Clients
{
    public class StorageClient : IStorageClient
    {
        #region Methods

        public async Task<string> GetAsync(string key)
        {
            return await SecureStorage.GetAsync(key);
        }

        public async Task SetAsync(string key, string value)
        {
            await SecureStorage.SetAsync(key, value);
        }

        public void Remove(string key)
        {
            SecureStorage.Remove(key);
        }

        #endregion Methods
    }
}
