using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace regsiter
{
    public class ClientFunction
    {
        /// <summary>
        /// 取得本机名称与网卡MAC地址，格式：机器名|MAC
        /// </summary>
        public string GetMAC()
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && mac.Length > 0)
                {
                    return Environment.MachineName + "|" + string.Join(":", mac.Select(b => b.ToString("X2")));
                }
            }
            return "";
        }
    }
}
