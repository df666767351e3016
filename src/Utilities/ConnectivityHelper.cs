/*
 * Reports the machine as online when any network interface is up and is neither loopback nor
 * tunnel; this checks only local adapter state, not whether any server is reachable, and any
 * exception during enumeration yields false.
 */
using System.Net.NetworkInformation;

namespace SchoolUI.Utilities
{
    public static class ConnectivityHelper
    {
        public static bool IsUserOnline()
        {
            try
            {
                foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus == OperationalStatus.Up &&
                        ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                        ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                        return true;
                }
                return false;
            }
            catch { return false; }
        }
    }
}
