using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Reads back what reached the cups-pdf printer: it writes each job as a PDF in ~/PDF.
    /// </summary>
    internal static class Printed
    {
        private static readonly string Folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

        public static string Bill(string name)
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bills", name + ".json"));
        }

        /// <summary>
        /// Runs print and returns the text of the PDF it printed; null when none came within the wait.
        /// </summary>
        public static string Text(Action print, int waitSeconds = 30)
        {
            Directory.CreateDirectory(Folder);
            foreach (var old in Directory.GetFiles(Folder))
            {
                File.Delete(old);
            }
            print();
            for (var watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < waitSeconds; Thread.Sleep(300))
            {
                foreach (var pdf in Directory.GetFiles(Folder, "*.pdf"))
                {
                    var text = Run("pdftotext", "-layout \"" + pdf + "\" -");
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        return text;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs print, closing each message box it shows, and returns how many it showed.
        /// </summary>
        public static int ClosingBoxes(Action print)
        {
            var boxes = 0;
            Form last = null;
            using (var stop = new ManualResetEvent(false))
            {
                var closer = new Thread(() =>
                {
                    while (!stop.WaitOne(100))
                    {
                        var box = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
                        if (box != null && box != last)
                        {
                            box.Invoke(new Action(box.Close));
                            last = box;
                            boxes++;
                        }
                    }
                }) { IsBackground = true };
                closer.Start();
                try
                {
                    print();
                }
                finally
                {
                    stop.Set();
                    closer.Join();
                }
            }
            return boxes;
        }

        /// <summary>
        /// The standard output of a program, or null when it fails.
        /// </summary>
        public static string Run(string fileName, string arguments)
        {
            var info = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0 ? output : null;
            }
        }
    }
}
