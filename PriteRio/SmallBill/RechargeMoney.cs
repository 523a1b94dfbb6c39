/*
 * Prints a member top-up receipt on the "SmallBill" printer. DoIt deserializes the JSON payload
 * into RechargeMoneyInfo and passes it to ToPrint. ToPrint loads the top-up template, writes each
 * value into a text object found by name, and prints with no dialog. Each lookup is null-checked,
 * so a template without one of these objects just skips that value. There is no data band, only
 * single fields.
 */
using System;
using BrisaTecUtil;
using Newtonsoft.Json;
using System.Windows.Forms;
using BrisaTecUtil.Print;

namespace PriteRio.SmallBill
{
    /// <summary>
    /// Payload for one top-up. Json.NET fills each property from the matching JSON key, and amounts
    /// arrive as strings, so they print exactly as sent with no numeric formatting.
    /// </summary>
    class RechargeMoneyInfo
    {
        public string BillCode { set; get; }
        public string CreateTime { set; get; }
        public string CardName { set; get; }
        public string CardID { set; get; }
        public string Money { set; get; }
        public string Point { set; get; }
        public string PayMoney { set; get; }
        public string GiveMoney { set; get; }
        public string RealMoney { set; get; }
        public string MasterName { set; get; }
        public string Remark { set; get; }
        public string ShopTitle { set; get; }
        public string Contact { set; get; }
        public string Footer { set; get; }

        public string PrintTitle { set; get; }
    }

	/// <summary>
	/// 门店收银小票
	/// </summary>
	public class RechargeMoney : IDoIt
	{
		public void DoIt(string json)
		{
		    ToPrint(JsonConvert.DeserializeObject<RechargeMoneyInfo>(json));
		}
        private void ToPrint(RechargeMoneyInfo stockin)
        {
            // This check passes no printer key, while the printer name is later taken from
            // "SmallBill". When the check fails, the method returns and nothing prints.
            if (!ChoosePrinter.CheckPrinterInstall())
            {
                return;
            }

            FastReport.Report report = new FastReport.Report();
            report.Load(PrintUtil.GetTemplate("会员充值", "Tpl"));

            // Every lookup searches only inside ChildObjects[0] of page 0, so a text object placed
            // in another band of the template is not found and its value is dropped.
            FastReport.TextObject txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("txtTitle");
            if (txt != null)
            {
                txt.Text = stockin.ShopTitle;
            }

            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("CardID");
            if (txt != null)
            {
                txt.Text = stockin.CardID;
            }
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("CardName");
            if (txt != null)
            {
                txt.Text = stockin.CardName;
            }
            // The currency sign is put in front of the raw string, so a Money of "100.00" prints
            // as "￥100.00" and a null Money prints the sign alone.
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("Money");
            if (txt != null)
            {
                //余额
                txt.Text = "￥" + stockin.Money;
            }
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("Point");
            if (txt != null)
            {
                //积分
                txt.Text = stockin.Point;
            }
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("TotalMoney2");
            if (txt != null)
            {
                //付款金额
                txt.Text = "￥" + stockin.PayMoney;
            }
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("DiscountMoney2");
            if (txt != null)
            {
                //赠送金额
                txt.Text = "￥" + stockin.GiveMoney;
            }
            // Unlike the amount fields, a null MasterName or BillCode is written as an empty
            // string.
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("MasterNames");
            if (txt != null)
            {
                //经办人
                txt.Text = stockin.MasterName == null ? "" : stockin.MasterName;
            }
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("BillCode");
            if (txt != null)
            {
                //单号
                txt.Text = stockin.BillCode == null ? "" : stockin.BillCode;
            }

            // CreateTime goes through the ToDate extension instead of being printed raw.
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("CreateTime");
            if (txt != null)
            {
                //时间
                txt.Text = (stockin.CreateTime).ToDate();
            }


            txt = (FastReport.TextObject) report.Pages[0].ChildObjects[0].FindObject("PrintTitle");
            if (txt != null)
            {
                txt.Text = stockin.PrintTitle;
            }

            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("Contact");
            if (txt != null && stockin.Contact != null)
            {
                // IndexOf greater than zero means a "|" at position 0 is not split; "Tel|Addr"
                // prints as two lines. A null Contact leaves the template text.
                if (stockin.Contact.IndexOf("|") > 0)
                {
                    txt.Text = stockin.Contact.Replace('|', '\n');
                }
                else
                {
                    txt.Text = stockin.Contact;
                }
            }
            txt = (FastReport.TextObject)report.Pages[0].ChildObjects[0].FindObject("Footer");
            if (txt != null && stockin.Footer != null)
            {
                // Footer gets the same "|" handling, and a null Footer leaves the template text.
                if (stockin.Footer.IndexOf("|") > 0)
                {
                    txt.Text = stockin.Footer.Replace('|', '\n');
                }
                else
                {
                    txt.Text = stockin.Footer;
                }
            }
            // Prepare has to run before Print, which then sends the prepared pages straight to the
            // printer named for "SmallBill" since no dialog is shown.
            report.PrintSettings.ShowDialog = false;
            report.PrintSettings.Printer = ChoosePrinter.GetPrinterName("SmallBill");
            report.Prepare();
            report.Print();
        }
	}
}
