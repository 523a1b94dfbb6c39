/*
 * Prints a points-redemption receipt on the receipt printer. DoIt turns the JSON into ExchangeInfo
 * and hands it to ToPrint. ToPrint returns early when no printer name is found and loads the
 * redemption template. It then binds the redeemed rows as data source "v" to the band Data1 and
 * fills named text objects in the page's first and third child objects. Finally it prints without
 * a dialog. DoIt catches nothing, so bad JSON or a failing print raises to the caller.
 */
using FastReport;
using BrisaTecUtil;
using BrisaTecUtil.Print;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace PriteRio.SmallBill
{
    public class Exchange : IDoIt
    {
        public void DoIt(string json)
        {
            ToPrint(JsonConvert.DeserializeObject<ExchangeInfo>(json));
        }

        private void ToPrint(ExchangeInfo stockin)
        {
          
            // Called with no argument, so it checks the "SmallBill" printer, the same kind passed
            // to GetPrinterName before printing.
            if (!ChoosePrinter.CheckPrinterInstall())
            { return; }
            var report = new Report();
            report.Load(PrintUtil.GetTemplate("积分兑换", "Tpl"));
            // rows must be non-null, because it feeds both the data band and the TotalPoint loop
            // below.
            report.RegisterData(stockin.rows, "v");
            report.GetDataSource("v").Enabled = true;
            var data = report.FindObject("Data1") as DataBand;
            data.DataSource = report.GetDataSource("v");
            TextObject tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("Title");
            // Each field is filled only if the template has a text object of that name in that
            // child object; missing ones are skipped.
            if (tx != null)
            {
                tx.Text = stockin.ShopTitle;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("PrintTitle");
            if (tx != null)
            {
                tx.Text = stockin.PrintTitle;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("txtCardId");
            if (tx != null)
            {
                tx.Text = stockin.CardID;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("CardName");
            if (tx != null)
            {
                tx.Text = stockin.CardName;
            }

            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("Money");
            if (tx != null)
            {
                // Money is already text, so it prints exactly as received after the ￥ sign.
                tx.Text = "￥" + stockin.Money;
            }

            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("Point");
            if (tx != null)
            {
                tx.Text = stockin.Point.ToString();
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("txtBillCode");
            if (tx != null)
            {
                tx.Text = stockin.BillCode == null ? "" : stockin.BillCode;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("CreateTime");
            if (tx != null)
            {
                tx.Text = Extention.ToDate(stockin.CreateTime);
            }

            // TotalPoint is summed here rather than read from the JSON: rows of 2 × 150 and 1 ×
            // 300 points give 600.
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("TotalPoint");
            if (tx != null)
            {
                decimal total = 0;
                for (int i = 0; i < stockin.rows.Count; i++)
                {
                    total += stockin.rows[i].ExcNum * stockin.rows[i].ExcPoint;
                }
                tx.Text = total.ToString();
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("txtContact");
            if (tx != null && stockin.Contact != null)
            {
                // Only a '|' after the first character triggers the split, and then every '|'
                // becomes a line break. A null Contact leaves the template text.
                if (stockin.Contact.IndexOf("|") > 0)
                {
                    tx.Text = stockin.Contact.Replace('|', '\n');
                }
                else
                {
                    tx.Text = stockin.Contact;
                }
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("Footer");
            if (tx != null)
            {
                tx.Text = stockin.Footer;
            }
            // No print dialog is shown; the report goes straight to the configured or default
            // receipt printer.
            report.PrintSettings.ShowDialog = false;
            report.PrintSettings.Printer = ChoosePrinter.GetPrinterName("SmallBill");

            report.Prepare();
            report.Print();
        }




    }
    /// <summary>
    /// Points-redemption receipt. Point is the card's points after the redemption.
    /// </summary>
    public class ExchangeInfo
    {
        public string BillCode { get; set; }
        /// <summary>
        /// Expected as 14 characters, which ToDate splits into date and time; any other length
        /// prints blank.
        /// </summary>
        public string CreateTime { get; set; }
        public string ShopTitle { get; set; }
        public string PrintTitle { get; set; }
        public string CardID { get; set; }
        public string CardName { get; set; }
        public string Money { get; set; }
        public decimal Point { get; set; }
        public string Contact { get; set; }
        public string Footer { get; set; }
        public List<ExchangeRows> rows { get; set; }
    }

    /// <summary>
    /// A redeemed item: ExcNum items at ExcPoint points each.
    /// </summary>
    public class ExchangeRows : rows
    {
        public int ExcNum { get; set; }
        public decimal ExcPoint { get; set; }
    }

    /// <summary>
    /// Shared row shape for the receipt data bands; ExchangeRows adds redemption counts, and rows3
    /// in GoodsConsume adds service times.
    /// </summary>
    public class rows
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Qty { get; set; }
        public string GuiGe { get; set; }
        public decimal yPrice { get; set; }
        public string ZheKou { get; set; }
        public decimal Price { get; set; }
        public decimal Sum { get; set; }
        public string Remark { get; set; }
    }
}
