/*
 * Edits the example bills as JObjects before printing them, to pin down the rules behind each
 * bill: which list and payment label GoodsConsume prints, that a bad bill shows one message box
 * and prints nothing, that bills without Contact and Footer still print, and how ChoosePrinter
 * picks a printer from the saved settings files. Every case is read back through Printed, so it
 * waits on a PDF; the printer test also needs the CUPS admin tools.
 */
using System;
using System.IO;
using BrisaTecUtil;
using Newtonsoft.Json.Linq;
using PriteRio;
using PriteRio.BigBill;
using PriteRio.SmallBill;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the bills rest on: which list and payment label a purchase prints, what a bad bill
    /// does, what a bill without contact or footer does, and which printer gets a bill.
    /// </summary>
    public class RuleTests
    {
        [Theory]
        [InlineData(@"{""rows1"":[],""rows2"":[{""Name"":""套餐甲""}],""rows3"":[{""Name"":""剪发""}]}", "50", "0", "0", "套餐甲", "剪发", "余额支付")]
        [InlineData(@"{""rows3"":[{""Name"":""剪发""}],""rows4"":[{""Name"":""体验卡""}]}", "0", "0", "30", "剪发", "体验卡", "刷卡支付")]
        [InlineData(@"{""rows4"":[{""Name"":""体验卡""}]}", "0", "0", "0", "体验卡", "剪发", "")]
        public void GoodsConsumePrintsTheFirstNonEmptyListAndTheFirstPaidLabel(string lists, string payMoney, string payCash, string payUnion, string printed, string notPrinted, string label)
        {
            // Removing rows1 and rows3 first keeps the example's rows in those keys out of each
            // case's lists. In the first case rows1 is empty and rows2 has a row, so rows2 is the
            // first non-empty list: its item is printed and the rows3 item is not.
            var bill = JObject.Parse(Printed.Bill("GoodsConsume"));
            bill.Remove("rows1");
            bill.Remove("rows3");
            bill.Merge(JObject.Parse(lists));
            // Amounts are strings, as in the example JSON; each case makes at most one of them
            // non-zero, and the case with none expects an empty label.
            bill["PayMoney"] = payMoney;
            bill["PayCash"] = payCash;
            bill["PayUnion"] = payUnion;
            var text = Printed.Text(() => new GoodsConsume().DoIt(bill.ToString()));
            Assert.Contains(printed, text);
            Assert.DoesNotContain(notPrinted, text);
            // The label must be followed straight by a line end, so the empty-label case also
            // proves nothing follows the colon.
            Assert.Matches(@"支付方式：\s*" + label + @"\n", text);
        }

        [Theory]
        [InlineData("{ not json")]
        [InlineData(@"{""PayMoney"":""0"",""PayCash"":""10"",""PayUnion"":""0""}")]
        public void GoodsConsumeShowsAMessageAndPrintsNothingForABadBill(string json)
        {
            var boxes = 0;
            // The wait is cut to 5 s because no PDF is expected, and Printed.Text then returns
            // null. Both cases, unparseable JSON and a paid bill with no lists, must raise exactly
            // one message box, which ClosingBoxes closes so DoIt can return.
            var text = Printed.Text(() => boxes = Printed.ClosingBoxes(() => new GoodsConsume().DoIt(json)), 5);
            Assert.Equal(1, boxes);
            Assert.Null(text);
        }

        [Theory]
        [InlineData("QuickConsume")]
        [InlineData("RechargeCount")]
        [InlineData("RechargeMoney")]
        [InlineData("Exchange")]
        public void ABillWithoutContactOrFooterStillPrints(string name)
        {
            var bill = JObject.Parse(Printed.Bill(name));
            bill.Remove("Contact");
            bill.Remove("Footer");
            // The bill type is found by name in the bills' assembly, so one test body covers four
            // bill types.
            var doIt = (IDoIt)Activator.CreateInstance(typeof(ChoosePrinter).Assembly.GetType("PriteRio.SmallBill." + name, true));
            // Any message box the bill raises is closed so it cannot hold up the print.
            var text = Printed.Text(() => Printed.ClosingBoxes(() => doIt.DoIt(bill.ToString())));
            Assert.NotNull(text);
            // With Contact removed, no phone line may appear.
            Assert.DoesNotContain("电话", text);
        }

        [Fact]
        public void AnInstalledPrinterNamedInTheSettingsGetsItsBillsElseTheDefault()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrinterXP.xml");
            var a4Path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrinterA4.xml");
            // A paused queue keeps its jobs, so lpstat lists each bill that reached it.
            Assert.NotNull(Printed.Run("lpadmin", "-p Receipt -v cups-pdf:/ -E"));
            Printed.Run("cupsdisable", "Receipt");
            // One line of lpstat output per queued job.
            Func<int> jobs = () => Printed.Run("lpstat", "-o Receipt").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
            try
            {
                File.WriteAllText(path, "<PrinterXiaoPiao><PName>Receipt</PName></PrinterXiaoPiao>");
                // The XP file names an installed queue, so small bills go to it while big bills
                // fall back to the default printer, PDF.
                Assert.Equal("Receipt", ChoosePrinter.GetPrinterName("SmallBill"));
                Assert.Equal("PDF", ChoosePrinter.GetPrinterName("BigBill"));
                new QuickConsume().DoIt(Printed.Bill("QuickConsume"));
                // The job stays in the paused queue, so the count proves the bill went to Receipt.
                Assert.Equal(1, jobs());
                // A name differing only in case is not taken as the installed queue, so small
                // bills fall back to the default.
                File.WriteAllText(path, "<PrinterXiaoPiao><PName>receipt</PName></PrinterXiaoPiao>");
                Assert.Equal("PDF", ChoosePrinter.GetPrinterName("SmallBill"));
                // PrinterA4.xml now sends big bills to Receipt too, which makes the StockIn job
                // the second one queued.
                File.WriteAllText(a4Path, "<PrinterA4><PName>Receipt</PName></PrinterA4>");
                new StockIn().DoIt(Printed.Bill("StockIn"));
                Assert.Equal(2, jobs());
            }
            finally
            {
                // Runs even when an assert fails, so the settings files and the queue don't steer
                // later prints.
                File.Delete(path);
                File.Delete(a4Path);
                Printed.Run("lpadmin", "-x Receipt");
            }
        }
    }
}
