/*
 * Prints a customer goods-return receipt on the "SmallBill" printer. DoIt deserializes the JSON
 * payload into ReturnGoodsInfo and hands it to ToPrint. ToPrint binds the rows list as data source
 * "v" to band Data1 and fills header text from ChildObjects[0] of the first page. It fills summary
 * text from ChildObjects[2]. Some lookups are assumed to exist, others are null-checked or wrapped
 * in empty catches, and a print failure is shown in a message box.
 */
using System;
using System.Collections.Generic;
using BrisaTecUtil;
using Newtonsoft.Json;
using System.Windows.Forms;
using BrisaTecUtil.Print;

namespace PriteRio.SmallBill
{
    /// <summary>
    /// One returned item line, read by the Data1 band through the "v" data source.
    /// </summary>
    public class RtGoods
    {
        public int GoodsType { set; get; }
        public string GoodsName { set; get; }
        public decimal Qty { set; get; }
        public decimal Price { set; get; }
        public decimal Sum { set; get; }        
    }

    class ReturnGoodsInfo
    {
        public  string BillCode { set; get; }
        public string CreateTime { set; get; }
        public string Money { set; get; }
        public string Point { set; get; }   
        public string MasterName { set; get; }
        public string ShopTitle { set; get; }
        public string Contact { set; get; }
        public string Footer { set; get; }
        public string CardID { set; get; }
        public string PrintTitle { set; get; }
        public string CardName { set; get; }
        public string TotalMoney { get; set; }
        public string Remark { set; get; }

        public string DiscountMoney { get; set; }
        public List<RtGoods> rows { set; get; }      
    }

	/// <summary>
	/// 门店收银小票
	/// </summary>
	public class ReturnGoods : IDoIt
	{
		public void DoIt(string json)
		{
		    ToPrint(JsonConvert.DeserializeObject<ReturnGoodsInfo>(json));
		}
        private void ToPrint(ReturnGoodsInfo stockin)
        {
            if (!ChoosePrinter.CheckPrinterInstall())
            {
                return;
            }

            FastReport.Report report = new FastReport.Report();
            report.Load(PrintUtil.GetTemplate("顾客退货", "Tpl"));

            // The data source has to be registered before GetDataSource can find and enable it.
            // Data1 then repeats once per row.
            report.RegisterData(stockin.rows, "v");
            report.GetDataSource("v").Enabled = true;
            FastReport.DataBand data = report.FindObject("Data1") as FastReport.DataBand;

            data.DataSource = report.GetDataSource("v");

            // Title, PrintTitle, txtPerson, CardName, Money and Point are written without a null
            // check, so the template must contain each of them. If one is missing, this throws
            // before anything prints.
            FastReport.TextObject txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("Title");
            txt.Text = stockin.ShopTitle;

            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("PrintTitle");
            txt.Text = stockin.PrintTitle;
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[2].FindObject("txtPerson");
            // A null MasterName prints a fixed fallback text instead of leaving the field blank.
            txt.Text = stockin.MasterName == null ? "无" : stockin.MasterName;

            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[2].FindObject("CardName");
            txt.Text = string.IsNullOrEmpty(stockin.CardName) ? "" : stockin.CardName;
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[2].FindObject("Money");
            // A null Money prints "￥0" and a null Point prints "0", so a missing balance or points
            // value shows as zero.
            txt.Text = "￥" + (stockin.Money == null ? "0" : stockin.Money);
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[2].FindObject("Point");
            txt.Text = stockin.Point == null ? "0" : stockin.Point;

            // There is no null substitution here, so a null DiscountMoney or TotalMoney prints the
            // currency sign alone.
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[2].FindObject("DiscountMoney");
            if (txt != null)
            {
                txt.Text = "￥" + stockin.DiscountMoney;
            }
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[2].FindObject("TotalMoney");
            if (txt != null)
            {
                txt.Text = "￥" + stockin.TotalMoney;
            }
            // BillCode is written to both billnov and txtBillCode, so either name in the template
            // shows the bill number.
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[2].FindObject("billnov");
            if (txt != null)
            {
                txt.Text = stockin.BillCode;
            }
            try
            {
                txt = (FastReport.TextObject)report.Pages[0].ChildObjects[2].FindObject("txtCardId");
                if (txt != null)
                {
                    txt.Text = stockin.CardID;
                }
            }
            catch
            {
            }
            try
            {
                //单号
                txt = (FastReport.TextObject) report.Pages[0].ChildObjects[2].FindObject("txtBillCode");
                if (txt != null)
                {
                    txt.Text = stockin.BillCode == null ? "" : stockin.BillCode;
                }
            }
            catch (Exception)
            {
            }
           
            try
            {
                txt = (FastReport.TextObject)report.Pages[0].ChildObjects[2].FindObject("txtContact");
                if (txt != null)
                {
                    // A null Contact makes IndexOf throw, and the empty catch swallows it, leaving
                    // the template text. A "|" after the first character splits the contact into
                    // lines.
                    if (stockin.Contact.IndexOf("|") > 0)
                    {
                        txt.Text = stockin.Contact.Replace('|', '\n');
                    }
                    else
                    {
                        txt.Text = stockin.Contact;
                    }
                }
            }
            catch (Exception)
            {
            }

            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[2].FindObject("Footer");
            if (txt != null && stockin.Footer != null)
            {
                if (stockin.Footer.IndexOf("|") > 0)
                {
                    txt.Text = stockin.Footer.Replace('|', '\n');
                }
                else
                {
                    txt.Text = stockin.Footer;
                }
            }
            report.PrintSettings.ShowDialog = false;
            report.PrintSettings.Printer = ChoosePrinter.GetPrinterName("SmallBill");
            report.Prepare();

            // Only Print is guarded. A printer error is shown to the user and not rethrown, while
            // a failure in Prepare still reaches the caller.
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
