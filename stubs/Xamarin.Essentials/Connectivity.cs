// Stand-in for Xamarin.Essentials.Connectivity: the phone's network state.
// Here NetworkAccess is read from this machine's network interfaces each time it is asked.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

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

    public static class Connectivity
    {
        // Internet: an interface that is up, not loopback, with an IPv4/IPv6 unicast address.
        // Local: only loopback is up. None: nothing is up. Unknown: the interfaces cannot be read.
        public static NetworkAccess NetworkAccess
        {
            get
            {
                try
                {
                    var up = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(n => n.OperationalStatus == OperationalStatus.Up)
                        .ToList();
                    var internet = up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                        n.GetIPProperties().UnicastAddresses.Any(a =>
                            a.Address.AddressFamily == AddressFamily.InterNetwork ||
                            a.Address.AddressFamily == AddressFamily.InterNetworkV6));
                    if (internet)
                        return NetworkAccess.Internet;
                    if (up.Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback))
                        return NetworkAccess.Local;
                    return NetworkAccess.None;
                }
                catch (Exception)
                {
                    return NetworkAccess.Unknown;
                }
            }
        }
    }
}
