// Stand-in for Xam.Plugin.Connectivity (not served here): the network state as this machine's interfaces report it.
// Loopback counts, since the app's servers on this machine are reached through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType { WiFi, Desktop, Wimax, Other, Bluetooth, Cellular }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        IEnumerable<ConnectionType> ConnectionTypes { get; }
        IEnumerable<ulong> Bandwidths { get; }
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new HostConnectivity();

        class HostConnectivity : IConnectivity
        {
            bool _wasConnected;

            public HostConnectivity()
            {
                _wasConnected = IsConnected;
                NetworkChange.NetworkAddressChanged += (s, e) => RaiseIfChanged();
                NetworkChange.NetworkAvailabilityChanged += (s, e) => RaiseIfChanged();
            }

            static IEnumerable<NetworkInterface> UpInterfaces =>
                NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up);

            /// <summary>
            /// IsConnected is true while any interface is up, loopback included, so it stays true
            /// on a machine with no outside network, unlike the plugin on a phone, which reports
            /// the phone's active data connection.
            /// </summary>
            public bool IsConnected => UpInterfaces.Any();

            /// <summary>
            /// Cellular, Wimax and Bluetooth are never reported here: any interface that is neither
            /// wireless nor Ethernet becomes Other.
            /// </summary>
            public IEnumerable<ConnectionType> ConnectionTypes => UpInterfaces
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionType.WiFi
                           : n.NetworkInterfaceType == NetworkInterfaceType.Ethernet ? ConnectionType.Desktop
                           : ConnectionType.Other)
                .Distinct().ToList();

            public IEnumerable<ulong> Bandwidths => UpInterfaces
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.Speed > 0)
                .Select(n => (ulong)n.Speed).ToList();

            public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
            {
                using (var client = new TcpClient())
                {
                    try
                    {
                        var connect = client.ConnectAsync(host, port);
                        if (await Task.WhenAny(connect, Task.Delay(msTimeout)) != connect)
                            return false;
                        await connect;
                        return client.Connected;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

            void RaiseIfChanged()
            {
                var connected = IsConnected;
                if (connected == _wasConnected) return;
                _wasConnected = connected;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
            }
        }
    }
}
