/*
 * Tracks whether the device has internet access. It caches the platform's network access at
 * construction and refreshes it on each connectivity change. It then raises
 * InternetConnectionChanged with no arguments, so subscribers must re-read HasInternetConnection.
 */
using Xamarin.Essentials;

namespace PriteTec.Core.Clients
{
    public class ConnectivityClient : IConnectivityClient
    {
        public event InternetConnectionChangedDelegate InternetConnectionChanged;

        public ConnectivityClient()
        {
            // The value is read before subscribing, so HasInternetConnection already has an answer
            // before any change event arrives.
            _networkAccess = Connectivity.NetworkAccess;

            StartListening();
        }

        /// <summary>
        /// Only full Internet access counts; any other NetworkAccess value reads as false.
        /// </summary>
        public bool HasInternetConnection => _networkAccess == NetworkAccess.Internet;

        private NetworkAccess _networkAccess;

        private void StartListening()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void StopListening()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // The new value is stored before the event is raised, so handlers that read
            // HasInternetConnection see the updated state.
            _networkAccess = e.NetworkAccess;

            InternetConnectionChanged?.Invoke();
        }
    }
}
