// Stand-in for the CassiniDev web server, which no registry here serves: it serves the files under
// the site folder over HTTP/1.0 on one address and port, below the virtual path, and lists a folder
// unless nodirlist is set. It runs no ASP.NET pages and does no NTLM authentication.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace CassiniDev
{
    public class Server
    {
        private readonly int _port;
        private readonly string _virtualPath;
        private readonly string _physicalPath;
        private readonly bool _nodirlist;

        public Server(int port, string virtualPath, string physicalPath, IPAddress ipAddress, string hostName, bool ntlm, bool nodirlist)
        {
            _port = port;
            _virtualPath = "/" + virtualPath.Trim('/');
            _physicalPath = Path.GetFullPath(physicalPath);
            _nodirlist = nodirlist;
            IPAddress = ipAddress;
            HostName = hostName;
        }

        public IPAddress IPAddress { get; }
        public string HostName { get; }

        /// <summary>
        /// Listens on the address and port, and throws when it cannot; requests are then served in
        /// the background.
        /// </summary>
        public void Start()
        {
            var listener = new TcpListener(IPAddress, _port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(state => Serve(client));
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Answers one request; a client that goes away early only ends its own request.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            try
            {
                var reader = new StreamReader(stream);
                var request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                string status = "404 Not Found", type = "text/plain";
                var body = Encoding.UTF8.GetBytes(status);
                var path = request.Length > 1 ? Uri.UnescapeDataString(request[1].Split('?')[0]) : "";
                var relative = path.Length > _virtualPath.Length ? path.Substring(_virtualPath.Length) : "";
                var local = Path.GetFullPath(Path.Combine(_physicalPath, relative.TrimStart('/')));
                if ((path + "/").StartsWith(_virtualPath.TrimEnd('/') + "/") && local.StartsWith(_physicalPath))
                {
                    if (File.Exists(local))
                    {
                        status = "200 OK";
                        type = MimeMapping.GetMimeMapping(local);
                        body = File.ReadAllBytes(local);
                    }
                    else if (Directory.Exists(local) && !_nodirlist)
                    {
                        var html = new StringBuilder("<html><body><h1>" + WebUtility.HtmlEncode(path) + "</h1>");
                        foreach (var entry in Directory.GetFileSystemEntries(local))
                        {
                            var name = Path.GetFileName(entry);
                            html.AppendFormat("<a href=\"{0}\">{1}</a><br>", Uri.EscapeUriString(path.TrimEnd('/') + "/" + name), WebUtility.HtmlEncode(name));
                        }
                        status = "200 OK";
                        type = "text/html; charset=utf-8";
                        body = Encoding.UTF8.GetBytes(html.Append("</body></html>").ToString());
                    }
                }
                var head = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
            catch (IOException)
            {
            }
        }
    }
}
