/*
 * Prints a product-consumption receipt. DoIt deserializes the JSON into GoodsConsumeInfo and calls
 * ToPrint, showing a message box for a JSON error or for any exception raised while printing.
 * ToPrint checks that a receipt printer is found, normalizes the shopping rows and binds exactly
 * one of the four row lists as data source "v". It then writes bill, card, payment and footer
 * values into named text objects of the page's first and third child objects and prints without a
 * dialog. Several fields are written twice or into two child objects, and later writes win.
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
    /// <summary>
    /// ToPrint never reads these times; they reach the report only through data source "v".
    /// </summary>
    public class rows3 : rows
    {
        /// <summary>
        /// 服务开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 服务结束时间
        /// </summary>
        public long EndTime { get; set; }
    }

    /// <summary>
    /// Every amount here is text; PayMoney, PayCash and PayUnion must also parse as decimals when
    /// the template has a PayType field.
    /// </summary>
    class GoodsConsumeInfo
    {
        public string BillCode { get; set; }
        public string ShopTitle { get; set; }
        public string PrintTitle { get; set; }

        public string Contact { get; set; }
        public string Footer { get; set; }
        public string Money { get; set; }
        public string Point { get; set; }
        public string CreateTime { get; set; }
        public string CardID { get; set; }
        public string CardName { get; set; }
        public string TotalMoney { get; set; }
        public string DiscountMoney { get; set; }
        public string TotalPoint { get; set; }
        public string PayMoney { get; set; }
        public string PayCash { get; set; }
        public string DiscountPercent { get; set; }
        public string PayUnion { get; set; }
        public string PayPoint { get; set; }
        public string Remark { get; set; }
        public string MasterName { get; set; }
        public string Sycs { get; set; }
        /// <summary>
        /// 购物列表
        /// </summary>
        public List<rows> rows1 { get; set; }
        /// <summary>
        /// 套餐列表
        /// </summary>
        public List<rows> rows2 { get; set; }
        /// <summary>
        /// 服务列表
        /// </summary>
        public List<rows3> rows3 { get; set; }
        /// <summary>
        /// 权益体验
        /// </summary>
        public List<rows> rows4 { get; set; }
    }

    public class GoodsConsume : IDoIt
    {
        public void DoIt(string json)
        {
            // Stays null when deserialization throws, so ToPrint is skipped after the error
            // message.
            GoodsConsumeInfo info = null;
            try
            {
                info = JsonConvert.DeserializeObject<GoodsConsumeInfo>(json);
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

        private void ToPrint(GoodsConsumeInfo stockin)
        {
            // When no printer name can be found, CheckPrinterInstall has already shown its own
            // message box, so this return is silent.
            if (!ChoosePrinter.CheckPrinterInstall())
            { return; }
             
            // Only rows1 is normalized: each shopping row takes the bill-level Remark, and missing
            // GuiGe becomes blank and missing ZheKou becomes "100%", so the template gets no nulls
            // for them.
            if (stockin.rows1 != null)
            {
                foreach (var item in stockin.rows1)
                {
                     
                    item.Remark = stockin.Remark == null ? "" : stockin.Remark;
                    item.GuiGe = item.GuiGe == null ? "" : item.GuiGe;
                    item.ZheKou = item.ZheKou == null ? "100%" : item.ZheKou;

                }
            }
            var report = new Report();
            report.Load(PrintUtil.GetTemplate("产品消费小票", "Tpl"));
            // The lists are tried in the order rows1, rows2, rows3, rows4, and only the first
            // non-empty one is registered; a bill with both shopping and package rows prints only
            // the shopping rows.
            if (stockin.rows1 != null && stockin.rows1.Count > 0)
            {
                report.RegisterData(stockin.rows1, "v");
            }
            else if (stockin.rows2 != null && stockin.rows2.Count > 0)
            {
                report.RegisterData(stockin.rows2, "v");
            }
            else if (stockin.rows3 != null && stockin.rows3.Count > 0)
            {
                report.RegisterData(stockin.rows3, "v");
            }
            else if //权益
               (stockin.rows4 != null && stockin.rows4.Count > 0)
            {
                report.RegisterData(stockin.rows4, "v");
            }
            // Data1 repeats once per row of whichever list was registered as "v".
            report.GetDataSource("v").Enabled = true;
            var data = report.FindObject("Data1") as FastReport.DataBand;//开始循环打印
            data.DataSource = report.GetDataSource("v");

            // Title and PrintTitle are looked up in the page's first child object, and most bill
            // fields in the third.
            TextObject tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("Title");
            if (tx != null)
            {
                tx.Text = stockin.ShopTitle;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("PrintTitle");
            if (tx != null)
            {
                tx.Text = stockin.PrintTitle;//打印小票的标题
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("txtPerson");
            if (tx != null)
            {
                tx.Text = stockin.MasterName;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("Remark");
            if (tx != null)
            {
                tx.Text = stockin.Remark;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("CardName");
            if (tx != null)
            {
                tx.Text = string.IsNullOrEmpty(stockin.CardName) ? "" : stockin.CardName;
            }
            // CardName, sycs and txtCardId are written to both the first and the third child
            // object, so a template may place them in either.
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("CardName");
            if (tx != null)
            {
                tx.Text = string.IsNullOrEmpty(stockin.CardName) ? "" : stockin.CardName;
            } 
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("Money");
            if (tx != null)
            {
                // A null Money or Point prints as 0 rather than blank.
                tx.Text = "￥" + (stockin.Money == null ? "0" : stockin.Money);
            }
           
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("Point");
            if (tx != null)
            {
                tx.Text = stockin.Point == null ? "0" : stockin.Point;
            }
            // The first positive amount in the order balance, cash, card decides the label; if
            // none is above zero, the template text stays. decimal.Parse throws on null or
            // non-numeric text, and that exception goes to DoIt's message box, so nothing prints.
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("PayType");
            if (tx != null)
            {
                if (decimal.Parse(stockin.PayMoney) > 0)
                {//余额支付
                    tx.Text = "余额支付";
                }
                else if (decimal.Parse(stockin.PayCash) > 0)
                {//现金支付
                    tx.Text = "现金支付";
                }
                else if (decimal.Parse(stockin.PayUnion) > 0)
                {//刷卡支付
                    tx.Text = "刷卡支付";
                }
            }

            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("PayMoney");
            if (tx != null)
            {
                // These values are already strings, so ToString returns them unchanged; PayMoney
                // and PayCash are written again further down.
                tx.Text = stockin.PayMoney.ToString();
            }

            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("PayCash");
            if (tx != null)
            {
                tx.Text = stockin.PayCash.ToString();
            }


            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("PayUnion");
            if (tx != null)
            {
                // Overwritten below with a ￥ prefix, so a PayUnion of "20" finally prints as
                // "￥20".
                tx.Text = stockin.PayUnion.ToString();
            }

            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("PayPoint");
            if (tx != null)
            {
                // PayPoint, DiscountMoney and TotalMoney print as sent after the ￥ sign; a null
                // value leaves just the sign.
                tx.Text = "￥" + stockin.PayPoint;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("DiscountMoney");
            if (tx != null)
            {
                tx.Text = "￥" + stockin.DiscountMoney;
            }

            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("TotalMoney");
            if (tx != null)
            {
                tx.Text = "￥" + stockin.TotalMoney;
            }

            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("PayUnion");
            if (tx != null)
            {
                tx.Text = "￥" + stockin.PayUnion;
            }

           
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("billnov");
            if (tx != null)
            {
                tx.Text = stockin.BillCode;
            }

            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("sycs");
            if (tx != null)
            {
                tx.Text = stockin.Sycs;
            }
            tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("sycs");
            if (tx != null)
            {
                tx.Text = stockin.Sycs;
            }

            // Each try block here swallows any exception, so a field that fails keeps the
            // template's own text and the rest still print.
            try
            {
                tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("PayMoney");
                if (tx != null)
                {
                    tx.Text = stockin.PayMoney;
                }
            }
            catch
            {
            }
            try
            {
                tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("PayCash");
                if (tx != null)
                {
                    tx.Text = stockin.PayCash;
                }
            }
            catch
            {
            }
            try
            {
                tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("DiscountPercent");
                if (tx != null)
                {
                    tx.Text = stockin.DiscountPercent;
                }
            }
            catch
            {
            }
            try
            {
                tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("txtCardId");
                if (tx != null)
                {
                    tx.Text = stockin.CardID;
                }
                tx = (TextObject)report.Pages[0].ChildObjects[0].FindObject("txtCardId");
                if (tx != null)
                {
                    tx.Text = stockin.CardID;
                }
            }
            catch
            {
            }
            // The bill's TotalPoint goes into txtGetPoint, while the JSON's Point field went into
            // Point above.
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("txtGetPoint");
            if (tx != null)
            {
                tx.Text = stockin.TotalPoint;
            }
            try
            {
                // The bill code goes to both txtBillCode2 and txtBillCode as well as billnov
                // above, with null written as blank.
                tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("txtBillCode2");
                if (tx != null)
                {
                    tx.Text = (stockin.BillCode == null) ? "" : stockin.BillCode;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("txtBillCode");
                if (tx != null)
                {
                    tx.Text = (stockin.BillCode == null) ? "" : stockin.BillCode;
                }
            }
            catch (Exception)
            {
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("CreateTime");
            if (tx != null)
            {
                // Same rule as the other receipts: blank unless CreateTime has exactly 14
                // characters.
                tx.Text = Extention.ToDate(stockin.CreateTime);
            }
            try
            {
                tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("txtContact");
                if (tx != null)
                {
                    // A null Contact throws inside this try and is swallowed, which keeps the
                    // template's contact text. Otherwise a '|' after the first character turns
                    // every '|' into a line break, so "Tel 1|Addr 2" prints on two lines.
                    if (stockin.Contact.IndexOf("|") > 0)
                    {
                        tx.Text = stockin.Contact.Replace('|', '\n');
                    }
                    else
                    {
                        tx.Text = stockin.Contact;
                    }
                }
            }
            catch (Exception)
            {
            }
            tx = (TextObject)report.Pages[0].ChildObjects[2].FindObject("Footer");
            if (tx != null)
            {
                // A null Footer keeps the template's own footer text.
                if (stockin.Footer != null)
                {
                    if (stockin.Footer.IndexOf("|") > 0)
                    {
                        tx.Text = stockin.Footer.Replace('|', '\n');
                    }
                    else
                    {
                        tx.Text = stockin.Footer;
                    }
                }

            }

            report.PrintSettings.ShowDialog = false;
            report.PrintSettings.Printer = ChoosePrinter.GetPrinterName("SmallBill");
            // Prepare runs outside the try below, so an exception there reaches DoIt's catch,
            // which also shows the exception message.
            report.Prepare();
            try
            {
                report.Print();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
    }
}
