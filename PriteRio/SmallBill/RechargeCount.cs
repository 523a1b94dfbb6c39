/*
 * Prints a count-card top-up receipt. DoIt deserializes the JSON into RechargeCountInfo and calls
 * ToPrint with no error handling, so bad JSON or print errors reach the caller. ToPrint checks for
 * a receipt printer and loads the count-card template. It writes each value into a named text
 * object in the page's first child object and prints without a dialog.
 */
using System;
using FastReport;
using BrisaTecUtil;
using BrisaTecUtil.Print;
using Newtonsoft.Json;

namespace PriteRio.SmallBill
{
    /// <summary>
    /// All values are text and are written as received, apart from the null handling of Remark,
    /// BillCode, Contact and Footer.
    /// </summary>
    class RechargeCountInfo
    {
        public string BillCode { get; set; }
        public string CreateTime { get; set; }
        public string Point { get; set; }
        public string MasterName { get; set; }
        public string ShopTitle { get; set; }
        public string Contact { get; set; }
        public string Footer { get; set; }
        public string CardID { get; set; }
        public string PrintTitle { get; set; }
        public string CardName { get; set; }
        public string TotalMoney { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// 次卡续次
        /// </summary>
        public string Qty { get; set; }
        /// <summary>
        /// 累计续次
        /// </summary>
        public string TotalNum { get; set; }
    }

    public class RechargeCount : IDoIt
    {
        public void DoIt(string json)
        {
            ToPrint(JsonConvert.DeserializeObject<RechargeCountInfo>(json));
        }

        private void ToPrint(RechargeCountInfo stockin)
        {
            if (!ChoosePrinter.CheckPrinterInstall())
            { return; }
            var report = new Report();
            report.Load(PrintUtil.GetTemplate("会员次卡续次", "Tpl"));



            // No lookup here is checked for null: every named text object must exist in the
            // template's first child object, or setting Text throws.
            TextObject tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("txtTitle");
            tx.Text = stockin.ShopTitle;

            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("CardID");
            tx.Text = stockin.CardID;
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("CardName");
            tx.Text = stockin.CardName;
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("Point");
            tx.Text = stockin.Point;


            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("TotalMoney");
            // TotalMoney is shown as received after a ￥ sign.
            tx.Text = "￥" + stockin.TotalMoney;

            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("DiscountMoney");
            // The template's DiscountMoney object receives TotalNum; Qty is never printed.
            tx.Text = stockin.TotalNum;

            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("Remark");
            tx.Text = (stockin.Remark == null) ? "" : stockin.Remark;

            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("BillCode");
            tx.Text = (stockin.BillCode == null) ? "" : stockin.BillCode;
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("CreateTime");
            // CreateTime must be non-null here, because ToString is called on it before ToDate's
            // length check.
            tx.Text = Extention.ToDate(stockin.CreateTime.ToString());
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("PrintTitle");
            tx.Text = stockin.PrintTitle;
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("Contact");
            // A null Contact or Footer prints blank. A '|' after the first character splits the text
            // into lines.
            if (stockin.Contact != null && stockin.Contact.IndexOf("|") > 0)
            {
                tx.Text = stockin.Contact.Replace('|', '\n');
            }
            else
            {
                tx.Text = stockin.Contact;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("Footer");

            if (stockin.Footer != null && stockin.Footer.IndexOf("|") > 0)
            {
                tx.Text = stockin.Footer.Replace('|', '\n');
            }
            else
            {
                tx.Text = stockin.Footer;
            }
            report.PrintSettings.ShowDialog = false;
            // Prints to the same SmallBill printer that CheckPrinterInstall checked at the start.
            report.PrintSettings.Printer = ChoosePrinter.GetPrinterName("SmallBill");
            report.Prepare();
            report.Print();
        }
    }
}
