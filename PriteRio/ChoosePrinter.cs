/*
 * Picks the printer that receipts and A4 reports go to. GetPrinterName reads a settings file for
 * the requested kind from the application's base directory. It keeps the saved printer name only
 * when CheckPrinterExist finds it among the installed printers, and otherwise uses the system
 * default printer. The receipt printers in the SmallBill folder call CheckPrinterInstall before
 * building a report, then call GetPrinterName again to set the printer.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO;
using BrisaTecUtil.Print;
using System.Xml.Serialization;

namespace PriteRio
{
    public class ChoosePrinter
    {

        /// <summary>
        /// Both settings files sit beside the executable: PrinterA4.xml serves the "BigBill" kind
        /// and PrinterXP.xml serves the "SmallBill" kind.
        /// </summary>
        private static readonly string PrintA4Path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrinterA4.xml");
        private static readonly string PrintXpPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrinterXP.xml");

        public static string GetDefaultPrinter()
        {
            // A new PrintDocument starts on the system default printer, so its name is the default
            // printer's name.
            System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument();
            return doc.PrinterSettings.PrinterName;
        }

        public static bool CheckPrinterExist(string name)
        {
            foreach (string fPrinterName in PrinterSettings.InstalledPrinters)
            {
                // The match is exact and case-sensitive against the installed printer names.
                if (fPrinterName == name)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Receipts use the "SmallBill" setting, the A4 report "BigBill". Since GetPrinterName falls
        /// back to the default printer, false occurs only when that name is null too.
        /// </summary>
        public static bool CheckPrinterInstall(string pt = "SmallBill")
        {
            var name = GetPrinterName(pt);
            if (name != null)
            {
                return true;
            }
            else
            {
                MessageBox.Show("找不到打印机，根据您的设置，无法找到安装的打印机！");
                return false;
            }
        }
        public static string GetPrinterName(string pt)
        {
            //先检测用的TXT打印机，还是A4打印机，“大票或小票打印机”
            string printerName = null;
            // Any pt other than "BigBill" or "SmallBill" skips both files and goes straight to the
            // default printer.
            if (pt == "BigBill")
            {
                if (File.Exists(PrintA4Path))
                {
                    var pa4 = (PrinterA4)XmlUtil.Deserialize(typeof(PrinterA4), XmlUtil.Read(PrintA4Path));
                    // A saved name that is not among the installed printers is ignored, not
                    // returned, and the lookup falls through to the default.
                    if (CheckPrinterExist(pa4.PName))
                    {
                        printerName = pa4.PName;
                    }
                }
            }
            else if (pt == "SmallBill")
            {
                if (File.Exists(PrintXpPath))
                {
                    var pxp = (PrinterXiaoPiao)XmlUtil.Deserialize(typeof(PrinterXiaoPiao), XmlUtil.Read(PrintXpPath));
                    if (CheckPrinterExist(pxp.PName))
                    {
                        printerName = pxp.PName;
                    }
                }
            }
            if (printerName != null)
            {
                return printerName;
            }
            //再寻找默认打印机
            var doc = new PrintDocument();

            return doc.PrinterSettings.PrinterName;
        }
    }
}
