/*
 * Reports whether an internet connection exists and raises InternetConnectionChanged when that
 * changes.
 */
using System.Threading.Tasks;

namespace PriteTec.Core.Clients
{
    public interface IConnectivityClient
    {
        #region Events

        event InternetConnectionChangedDelegate InternetConnectionChanged;

        #endregion Events

        #region Properties

        bool HasInternetConnection { get; }

        #endregion Properties
    }

    /// <summary>
    /// Handlers return a Task, but invoking a multicast delegate yields only the last handler's
    /// Task.
    /// </summary>
    public delegate Task InternetConnectionChangedDelegate();
}
