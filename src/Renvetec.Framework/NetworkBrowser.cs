/*
 * Lists what the machine can see of its network from Linux /proc files. GetNetworkComputers reads
 * the ARP table and resolves each address to a host name. WNETOE reads the mounted file systems
 * and keeps the ones written as //host/share. On a machine without these files, both return an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Renvetec.Framework
{
    /// <summary>
    /// Computers seen on the local network: the neighbours of the ARP table, by host name.
    /// </summary>
    public class NetworkBrowser
    {
        public List<string> GetNetworkComputers()
        {
            var computers = new List<string>();
            if (!File.Exists("/proc/net/arp"))
                return computers;

            // Skip(1) drops the table's header line. The first column of each remaining line is
            // the IP address.
            foreach (var line in File.ReadAllLines("/proc/net/arp").Skip(1))
            {
                var ip = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                if (ip == null)
                    continue;
                try
                {
                    // A reverse DNS lookup gives the name. If it throws, the bare IP is listed
                    // instead, so each ARP entry adds exactly one entry.
                    computers.Add(Dns.GetHostEntry(ip).HostName);
                }
                catch (Exception)
                {
                    computers.Add(ip);
                }
            }
            return computers;
        }
    }

    /// <summary>
    /// Network resources: the hosts of the mounted network shares (//host/share), or the shares of one host.
    /// </summary>
    public static class WNetEnum
    {
        public static List<string> WNETOE(string host)
        {
            var result = new List<string>();
            if (!File.Exists("/proc/mounts"))
                return result;

            foreach (var line in File.ReadAllLines("/proc/mounts"))
            {
                // The first field of a mount line is its source, for example "//nas/films".
                var source = line.Split(' ')[0];
                if (!source.StartsWith("//"))
                    continue;
                var parts = source.Substring(2).Split('/');
                // With a null host, host names are collected, for example "nas". Otherwise the
                // share names of the matching host are collected, compared case-insensitively, for
                // example "films".
                if (host == null)
                    result.Add(parts[0]);
                else if (parts.Length > 1 && string.Equals(parts[0], host, StringComparison.OrdinalIgnoreCase))
                    result.Add(parts[1]);
            }
            // Duplicate names are removed, for example a host that has several shares mounted.
            return result.Distinct().ToList();
        }
    }
}
