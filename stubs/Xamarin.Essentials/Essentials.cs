// Stand-in for Xamarin.Essentials on a phone: only what src/ calls. The host sets the network
// state, and the launcher keeps each link that it is handed instead of opening another app.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static NetworkAccess networkAccess = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// What the phone reports; each set raises ConnectivityChanged, as a phone does on any change of
        /// its network: setting the same value is another connection (Wi-Fi to mobile data, say).
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get => networkAccess;
            set
            {
                networkAccess = value;
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
            }
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// Every link handed to the launcher, oldest first.
        /// </summary>
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(string uri)
        {
            Opened.Add(uri);
            return Task.CompletedTask;
        }
    }
}
