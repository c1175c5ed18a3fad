/*
 * String key-value storage with awaited get and set and a synchronous remove.
 */
using System.Threading.Tasks;

namespace PriteTec.Core.Clients
{
    public interface IStorageClient
    {
        #region Methods

        Task<string> GetAsync(string key);

        Task SetAsync(string key, string value);

        void Remove(string key);

        #endregion Methods
    }
}
