using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace BridaNix.Security
{
    public static class HardwareFingerprint
    {
        /// <summary>
        /// A stable id of this machine: SHA-256 (hex) of its name, processor count and network interfaces' MAC addresses.
        /// </summary>
        public static string GetHardwareId()
        {
            // Interfaces with an empty physical address are dropped. Ordinal sorting makes the id
            // independent of the order the interfaces are listed in.
            var macs = NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(mac => mac.Length > 0)
                .OrderBy(mac => mac, StringComparer.Ordinal);

            string facts = $"{Environment.MachineName}|{Environment.ProcessorCount}|{string.Join(",", macs)}";
            // Gives 64 uppercase hex characters. Changing any part of facts changes the id of
            // every machine.
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(facts)));
        }
    }
}
