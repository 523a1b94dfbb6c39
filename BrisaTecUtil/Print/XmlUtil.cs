/*
 * Reads a settings file as text and turns that XML into an object of the given type with
 * XmlSerializer; callers cast the result, as FormView.GetArgs does.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace BrisaTecUtil.Print
{
    /// <summary>
    /// Reads the saved settings files, such as PrinterXP.xml.
    /// </summary>
    public class XmlUtil
    {
        public static string Read(string path)
        {
            return File.ReadAllText(path);
        }

        public static object Deserialize(Type type, string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
