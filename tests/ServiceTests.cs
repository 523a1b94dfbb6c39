/*
 * Copies the built service and its settings into a fresh temp folder beside a one-file site,
 * rewrites the saved port, host name and AddHost so the service binds a free port and adds a hosts
 * entry, and starts it through mono-service. Each test fetches the site file over HTTP and checks
 * the hosts file or the log. Dispose kills every service still running, restores /etc/hosts from
 * the copy taken at construction and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The built service, started by mono-service as users start it, from a copy of its folder whose
    /// saved settings name a free port.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private const string HostName = "brisatec-test";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "brisatec-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before any service starts, so Dispose can put back the hosts file the service
        /// appends to.
        /// </summary>
        private readonly string _hosts = File.ReadAllText("/etc/hosts");
        private readonly List<Process> _services = new List<Process>();
        private readonly int _port;

        public ServiceTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "site"));
            File.WriteAllText(Path.Combine(_folder, "site", "hello.txt"), "hello from the site");
            foreach (var file in new[] { "BrisaTecService.exe", "BrisaTecUtil.dll", "CassiniDev.dll", "ServerSettings.xml" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_folder, file));
            }
            // Port 0 has the system pick a free port; the listener is stopped at once so the
            // service can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var settings = Path.Combine(_folder, "ServerSettings.xml");
            // Each Replace only acts when the copied settings hold exactly that element and value;
            // otherwise the saved value stays.
            File.WriteAllText(settings, File.ReadAllText(settings)
                .Replace("<Port>8080</Port>", "<Port>" + _port + "</Port>")
                .Replace("<HostName>localhost</HostName>", "<HostName>" + HostName + "</HostName>")
                .Replace("<AddHost>false</AddHost>", "<AddHost>true</AddHost>"));
        }

        [Fact]
        public void TheServiceServesTheSiteFolderAndAddsItsHostEntry()
        {
            Start("first");
            Assert.Equal("hello from the site", Get("127.0.0.1"));
            // The entry the service added is what lets the next request resolve the test host
            // name.
            Assert.Contains("127.0.0.1 " + HostName, File.ReadAllLines("/etc/hosts"));
            Assert.Equal("hello from the site", Get(HostName));
        }

        [Fact]
        public void ASecondStartOnTheSamePortFailsAndWritesTheFailureToTheLog()
        {
            Start("first");
            // Waiting for an answer makes sure the first service holds the port before the second
            // starts.
            Get("127.0.0.1");
            Start("second");
            Assert.True(_services[1].WaitForExit(20000));
            Assert.NotEqual(0, _services[1].ExitCode);
            // On Unix the backslash path is not rooted, so Path.Combine yields a file of that
            // literal name inside the folder. Its text must begin with a timestamp.
            var log = Path.Combine(_folder, @"C:\log.txt");
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d .+", File.ReadAllText(log));
        }

        private void Start(string name)
        {
            // Each start gets its own lock file, so the second start isn't stopped by the first
            // one's lock; -d makes the copied folder the working directory, and the last argument
            // is the site folder.
            var arguments = string.Format("--no-daemon -l:{0}/{1}.lock -d:{0} {0}/BrisaTecService.exe {0}/site", _folder, name);
            _services.Add(Process.Start(new ProcessStartInfo("mono-service", arguments) { UseShellExecute = false }));
        }

        /// <summary>
        /// GET /hello.txt from the service, waiting up to 20 s for it to answer.
        /// </summary>
        private string Get(string host)
        {
            // Once 20 s have passed the filter lets the WebException through, so a service that
            // never answers fails the test instead of looping forever.
            for (var watch = Stopwatch.StartNew(); ; Thread.Sleep(200))
            {
                try
                {
                    // A null proxy sends the request straight to the service rather than through
                    // any proxy configured in the environment.
                    return new WebClient { Proxy = null }.DownloadString("http://" + host + ":" + _port + "/hello.txt");
                }
                catch (WebException) when (watch.Elapsed.TotalSeconds < 20)
                {
                }
            }
        }

        public void Dispose()
        {
            foreach (var service in _services)
            {
                if (!service.HasExited)
                {
                    service.Kill();
                }
                // Waiting even for services that already exited makes sure none still holds files
                // when the folder is deleted.
                service.WaitForExit();
            }
            File.WriteAllText("/etc/hosts", _hosts);
            Directory.Delete(_folder, true);
        }
    }
}
