// Stand-in for CassiniDev's hosts file helper.
using System;
using System.IO;
using System.Linq;

namespace CassiniDev
{
    public static class HostsFile
    {
        /// <summary>
        /// Adds the line "ipAddress hostName" to the system's hosts file, unless it is there already.
        /// </summary>
        public static void AddHostEntry(string ipAddress, string hostName)
        {
            var path = Environment.OSVersion.Platform == PlatformID.Unix ? "/etc/hosts" : Path.Combine(Environment.SystemDirectory, @"drivers\etc\hosts");
            var entry = ipAddress + " " + hostName;
            if (!File.ReadAllLines(path).Contains(entry))
            {
                File.AppendAllText(path, Environment.NewLine + entry + Environment.NewLine);
            }
        }
    }
}
