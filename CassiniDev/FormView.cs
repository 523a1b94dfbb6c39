using System;
using System.IO;
using System.Windows.Forms;
using BrisaTecUtil.Print;

namespace CassiniDev
{
    /// <summary>
    /// The web server's settings window; the settings are saved in ServerSettings.xml in the
    /// application folder.
    /// </summary>
    public class FormView : Form
    {
        private static readonly string SettingsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerSettings.xml");
        private readonly Server _server;

        public FormView(Server server)
        {
            _server = server;
        }

        public CommandLineArguments GetArgs()
        {
            return (CommandLineArguments)XmlUtil.Deserialize(typeof(CommandLineArguments), XmlUtil.Read(SettingsPath));
        }
    }
}
