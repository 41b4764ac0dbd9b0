// Stand-in for System.Management (WMI), which does not run under Mono: just the members that
// DiagHead's MainForm calls. It answers a Win32_NetworkAdapterConfiguration query from
// System.Net.NetworkInformation: one object for each adapter that is not down and has an IPv4
// address, with "IPAddress", "IPSubnet", "DefaultIPGateway" (null where there is none) and "Caption".
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            ManagementObjectCollection collection = new ManagementObjectCollection();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                IPInterfaceProperties properties = adapter.GetIPProperties();
                UnicastIPAddressInformation[] addresses = properties.UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).ToArray();
                if (adapter.OperationalStatus == OperationalStatus.Down || addresses.Length == 0)
                    continue;
                string[] gateways = properties.GatewayAddresses.Select(g => g.Address.ToString()).ToArray();
                ManagementObject mo = new ManagementObject();
                mo.properties["Caption"] = adapter.Description;
                mo.properties["IPAddress"] = addresses.Select(a => a.Address.ToString()).ToArray();
                mo.properties["IPSubnet"] = addresses.Select(a => a.IPv4Mask.ToString()).ToArray();
                mo.properties["DefaultIPGateway"] = gateways.Length > 0 ? gateways : null;
                collection.Add(mo);
            }
            return collection;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObject
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }
}
