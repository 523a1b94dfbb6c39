/*
 * Runs a Server as a Windows service: settings come from FormView, the first constructor argument
 * (if any) replaces the application path, and an optional hosts entry is added before the server
 * starts.
 */
using System;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Net;
using BrisaTecUtil;

namespace CassiniDev
{
    internal class BrisaTecService : ServiceBase
    {
        private Server server;
        /// <summary>
        /// Only the first element is read, in OnStart.
        /// </summary>
        private string[] _cmdLine;
        private System.ComponentModel.IContainer components;

        public BrisaTecService(string[] cmdLine)
        {
            _cmdLine = cmdLine;
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            FormView frmView = new FormView(this.server);
            CommandLineArguments arguments = frmView.GetArgs();
            // A null or empty array keeps the path from GetArgs.
            if(_cmdLine != null && _cmdLine.Length>0)
            {
                arguments.ApplicationPath = _cmdLine[0];
            }

            // IPAddress.Parse throws here on a malformed address, before the try, so that error is
            // not logged.
            this.server = new Server(arguments.Port, arguments.VirtualPath, arguments.ApplicationPath, IPAddress.Parse(arguments.IPAddress), arguments.HostName, arguments.Ntlm, arguments.Nodirlist);
            // The hosts entry is written before Start, so it remains even if starting fails.
            if (arguments.AddHost)
            {
                HostsFile.AddHostEntry(this.server.IPAddress.ToString(), this.server.HostName);
            }
            try
            {
                this.server.Start();
            }
            catch (Exception exception)
            {
                // Appends a timestamped message, then rethrows so the service start fails.
                using (StreamWriter streamWriter = new StreamWriter(@"C:\log.txt", true))
                {
                    streamWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + exception.Message);
                }
                throw;
            }
        }

        protected override void OnStop()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "BrisaTecService";
        }
    }
}
