// Stand-in for CassiniDev's server settings: the eight that BrisaTecService reads, saved as XML.
namespace CassiniDev
{
    public class CommandLineArguments
    {
        public string ApplicationPath { get; set; }
        public int Port { get; set; }
        public string VirtualPath { get; set; }
        public string IPAddress { get; set; }
        public string HostName { get; set; }
        public bool Ntlm { get; set; }
        public bool Nodirlist { get; set; }
        public bool AddHost { get; set; }
    }
}
