/*
 * Prints a quick-consumption receipt with no item rows. DoIt deserializes the JSON into
 * QuickConsumeInfo and passes it to ToPrint, showing a message box for bad JSON or for any
 * exception from ToPrint. ToPrint returns early when no receipt printer is found and loads the
 * quick-consumption template. It fills named text objects that all sit in the page's first child
 * object, then prints to the SmallBill printer without a dialog.
 */
using FastReport;
using BrisaTecUtil;
using BrisaTecUtil.Print;
using Newtonsoft.Json;
using System;
using System.Windows.Forms;

namespace PriteRio.SmallBill
{
    /// <summary>
    /// These are plain public fields, which Json.NET fills like properties; numeric fields absent
    /// from the JSON stay 0 and print as 0 rather than blank.
    /// </summary>
    public class QuickConsumeInfo
    {
        public string BillCode;
        public string CreateTime;
        public decimal Money;
        public decimal Point;
        public string MasterName;
        public string ShopTitle;
        public string Contact;
        public string Footer;
        public string PrintTitle;
        public string CardID;
        public string CardName;
        public decimal TotalMoney;
        public decimal DiscountMoney;
        public decimal TotalPoint;
        public string Remark;
        public decimal PayCash;
        public decimal PayMoney;
        public decimal PayUnion;
    }
    public class QuickConsume : IDoIt
    {
        public void DoIt(string json)
        {
            // Left null when deserialization fails, so nothing prints after the error message.
            QuickConsumeInfo info = null;
            try
            {
                info = JsonConvert.DeserializeObject<QuickConsumeInfo>(json);
            }
            catch (Exception ex)
            {
                MessageBox.Show("json字符串错误:" + ex.Message);
            }

            if (info != null)
            {
                try
                {
                    ToPrint(info);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

        }

        private void ToPrint(QuickConsumeInfo stockin)
        {
            // When no printer name can be found, CheckPrinterInstall has already shown its own
            // message, so this return is silent.
            if (!ChoosePrinter.CheckPrinterInstall())
            { return; }
            // No data source is registered; every value comes from the single-value fields below.
            var report = new Report();
            report.Load(PrintUtil.GetTemplate("快速消费", "Tpl"));

            TextObject tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("txtTitle");
            if (tx != null)
            {
                tx.Text = stockin.ShopTitle;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("CardID");
            if (tx != null)
            {
                tx.Text = stockin.CardID;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("CardName");
            if (tx != null)
            {
                tx.Text = stockin.CardName;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("Money");
            if (tx != null)
            {
                // The decimal is formatted with the current culture, so 12.5 prints as "￥12.5"
                // where the decimal separator is a point.
                tx.Text = "￥" + stockin.Money;
            }

            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("Point");
            if (tx != null)
            {
                tx.Text = stockin.Point.ToString();
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("TotalMoney");
            if (tx != null)
            {
                tx.Text = "￥" + stockin.TotalMoney;
            }

            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("DiscountMoney");
            if (tx != null)
            {
                tx.Text = "￥" + stockin.DiscountMoney;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("TotalPoint");
            // TotalPoint and Point print as plain numbers without a currency sign.
            if (tx != null)
            {
                tx.Text = stockin.TotalPoint.ToString();
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("MasterName");
            if (tx != null)
            {
                // A null MasterName or BillCode is written as an empty string.
                tx.Text = (stockin.MasterName == null) ? "" : stockin.MasterName;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("BillCode");
            if (tx != null)
            {
                tx.Text = (stockin.BillCode == null) ? "" : stockin.BillCode;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("CreateTime");
            if (tx != null)
            {
                // Blank unless CreateTime has exactly 14 characters.
                tx.Text = Extention.ToDate(stockin.CreateTime);
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("PrintTitle");
            if (tx != null)
            {
                tx.Text = stockin.PrintTitle;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("Contact");
            if (tx != null && stockin.Contact != null)
            {
                // A null Contact leaves the template's own contact text.
                if (stockin.Contact.IndexOf("|") > 0)
                {
                    // Only a '|' after the first character causes a split: "Tel 1|Addr 2" prints
                    // on two lines, while "|Tel 1" prints as sent.
                    tx.Text = stockin.Contact.Replace('|', '\n');
                }
                else
                {
                    tx.Text = stockin.Contact;
                }
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("Footer");
            if (tx != null && stockin.Footer != null)
            {

                // As in GoodsConsume, a null Footer leaves the template's own footer text.
                if (stockin.Footer.IndexOf("|") > 0)
                {
                    tx.Text = stockin.Footer.Replace('|', '\n');
                }
                else
                {
                    tx.Text = stockin.Footer;
                }

            }
            report.PrintSettings.ShowDialog = false;
            report.PrintSettings.Printer = ChoosePrinter.GetPrinterName("SmallBill");
            report.Prepare();
            try
            {
                // Print failures here show a fixed message about the print service or printer
                // rather than the exception text; failures before this point reach DoIt's catch
                // instead.
                report.Print();
            }
            catch (Exception)
            {
                MessageBox.Show("打印服务没有启动或者没有安装打印机或者没有默认打印机 ", "打印错误");
            }
        }
    }
}
