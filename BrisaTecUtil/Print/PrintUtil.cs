using System;
using System.IO;

namespace BrisaTecUtil.Print
{
    public class PrintUtil
    {
        /// <summary>
        /// The path of the template name.frx in folder under the application folder.
        /// </summary>
        public static string GetTemplate(string name, string folder)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, name + ".frx");
        }
    }
}
