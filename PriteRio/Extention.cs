/*
 * Formats compact 14-character timestamps for the receipts; null, empty or any other length gives
 * an empty string.
 */
using System.Drawing.Printing;
using System.Windows.Forms;
using BrisaTecUtil.Print;
using System.Xml.Serialization;

namespace PriteRio
{
    public static class Extention
    {
        public static string ToDate(this string str)
        {
            if (string.IsNullOrEmpty(str) || str.Length!=14)
            {
                return "";
            }
            else
            {
                // Each Insert shifts later positions right by one, so "12345678901234" becomes
                // "1234-56-78 90:12:34".
                return str.Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");//yyyy-MM-dd HH:mm:ss
            }
           
        }
    }
}
