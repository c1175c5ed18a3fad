// Stand-in for Xamarin.Essentials' Connectivity (the device's network state): reports Internet over Ethernet.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None, Internet }

    public enum ConnectionProfile { Unknown, Ethernet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static NetworkAccess _networkAccess = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        // Setting it plays the OS reporting a change of network.
        public static NetworkAccess NetworkAccess
        {
            get => _networkAccess;
            // Xamarin.Essentials has no setter here: its NetworkAccess is get-only and read from
            // the device.
            set
            {
                if (_networkAccess == value) return;
                _networkAccess = value;
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            _networkAccess == NetworkAccess.None ? new ConnectionProfile[0] : new[] { ConnectionProfile.Ethernet };
    }
}
