using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using PriteRio;
using PriteRio.SmallBill;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the bills rest on: which list and payment label a purchase prints, what a bad bill
    /// does, and which printer is chosen.
    /// </summary>
    public class RuleTests
    {
        [Theory]
        [InlineData(@"{""rows1"":[],""rows2"":[{""Name"":""套餐甲""}],""rows3"":[{""Name"":""剪发""}]}", "50", "0", "0", "套餐甲", "剪发", "余额支付")]
        [InlineData(@"{""rows3"":[{""Name"":""剪发""}],""rows4"":[{""Name"":""体验卡""}]}", "0", "0", "30", "剪发", "体验卡", "刷卡支付")]
        [InlineData(@"{""rows4"":[{""Name"":""体验卡""}]}", "0", "0", "0", "体验卡", "剪发", "")]
        public void GoodsConsumePrintsTheFirstNonEmptyListAndTheFirstPaidLabel(string lists, string payMoney, string payCash, string payUnion, string printed, string notPrinted, string label)
        {
            var bill = JObject.Parse(Printed.Bill("GoodsConsume"));
            bill.Remove("rows1");
            bill.Remove("rows3");
            bill.Merge(JObject.Parse(lists));
            bill["PayMoney"] = payMoney;
            bill["PayCash"] = payCash;
            bill["PayUnion"] = payUnion;
            var text = Printed.Text(() => new GoodsConsume().DoIt(bill.ToString()));
            Assert.Contains(printed, text);
            Assert.DoesNotContain(notPrinted, text);
            Assert.Matches(@"支付方式：\s*" + label + @"\n", text);
        }

        [Theory]
        [InlineData("{ not json")]
        [InlineData(@"{""PayMoney"":""0"",""PayCash"":""10"",""PayUnion"":""0""}")]
        public void GoodsConsumeShowsAMessageAndPrintsNothingForABadBill(string json)
        {
            var boxes = 0;
            var text = Printed.Text(() =>
            {
                var closer = new Thread(() =>
                {
                    while (Application.OpenForms.Count == 0)
                    {
                        Thread.Sleep(100);
                    }
                    var box = Application.OpenForms[0];
                    box.Invoke(new Action(box.Close));
                    boxes++;
                }) { IsBackground = true };
                closer.Start();
                new GoodsConsume().DoIt(json);
                closer.Join(10000);
            }, 5);
            Assert.Equal(1, boxes);
            Assert.Null(text);
        }

        [Fact]
        public void AnInstalledReceiptPrinterNamedInPrinterXpWinsElseTheDefault()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrinterXP.xml");
            Assert.NotNull(Printed.Run("lpadmin", "-p Receipt -v cups-pdf:/ -E"));
            try
            {
                File.WriteAllText(path, "<PrinterXiaoPiao><PName>Receipt</PName></PrinterXiaoPiao>");
                Assert.Equal("Receipt", ChoosePrinter.GetPrinterName("SmallBill"));
                Assert.Equal("PDF", ChoosePrinter.GetPrinterName("BigBill"));
                File.WriteAllText(path, "<PrinterXiaoPiao><PName>receipt</PName></PrinterXiaoPiao>");
                Assert.Equal("PDF", ChoosePrinter.GetPrinterName("SmallBill"));
            }
            finally
            {
                File.Delete(path);
                Printed.Run("lpadmin", "-x Receipt");
            }
        }
    }
}
