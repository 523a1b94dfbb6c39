using System.ServiceProcess;

namespace CassiniDev
{
    internal static class Program
    {
        /// <summary>
        /// Runs BrisaTecService; the first argument, when given, is the site folder.
        /// </summary>
        private static void Main(string[] args)
        {
            ServiceBase.Run(new BrisaTecService(args));
        }
    }
}
