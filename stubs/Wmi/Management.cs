// Stand-in for WMI (System.Management), which Mono does not implement.
// Only what ServerFunction.GetMAC calls: ManagementClass("Win32_NetworkAdapterConfiguration"),
// GetInstances() and the IPEnabled, MACAddress and IPAddress values, read from
// System.Net.NetworkInformation. Compiled into the site; it wins over Mono's assembly (CS0436).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    /// <summary>
    /// Builds adapter records from System.Net.NetworkInformation: GetInstances fills one dictionary
    /// for each non-loopback interface, which the indexer reads and the collection enumerates.
    /// </summary>
    public class ManagementClass
    {
        private string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> list = new List<ManagementObject>();
            if (className == "Win32_NetworkAdapterConfiguration")
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
                    ManagementObject mo = new ManagementObject();
                    mo.Values["IPEnabled"] = ni.OperationalStatus == OperationalStatus.Up && mac.Length > 0;
                    mo.Values["MACAddress"] = string.Join(":", mac.Select(b => b.ToString("X2")));
                    // Only IPv4 addresses are listed in this stub, while WMI's IPAddress also
                    // holds IPv6 ones.
                    mo.Values["IPAddress"] = ni.GetIPProperties().UnicastAddresses
                        .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                        .Select(a => a.Address.ToString()).ToArray();
                    list.Add(mo);
                }
            }
            return new ManagementObjectCollection(list);
        }
    }

    public class ManagementObject
    {
        internal Dictionary<string, object> Values = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return Values[propertyName]; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> list)
        {
            items = list;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
