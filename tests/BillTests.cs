/*
 * Runs each bill type's DoIt on its example JSON from the bills folder, lets Printed.Text wait for
 * the PDF the print job produces, and matches regular expressions against the text pulled out of
 * it. The patterns allow any whitespace between values because the extracted layout spaces columns
 * by position. The last test calls ToDate directly and prints nothing.
 */
using PriteRio;
using PriteRio.BigBill;
using PriteRio.SmallBill;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each bill printed from its example JSON, read back from the PDF.
    /// </summary>
    public class BillTests
    {
        [Fact]
        public void GoodsConsumePrintsTheShoppingListAndTheCashLabel()
        {
            // Printed.Text empties the PDF folder before printing, so the text read back can only
            // come from this bill; it is null when no PDF arrives within 30 s, and the asserts
            // then fail.
            var text = Printed.Text(() => new GoodsConsume().DoIt(Printed.Bill("GoodsConsume")));
            Assert.Matches(@"洗发水\s+2\s+45\s+90", text);
            Assert.Matches(@"护发素\s+1\s+117\s+117", text);
            // This item must not reach the print, so the bill prints only some of the lists it
            // carries.
            Assert.DoesNotContain("剪发", text);
            Assert.Matches(@"支付方式：\s*现金支付", text);
            Assert.Matches(@"单号：\s*XF2026121300017", text);
            Assert.Matches(@"时间：\s*2026-12-13 09:30:15", text);
            // The two contact lines must each stand on a line of their own, phone line first.
            Assert.Matches(@"\n\s*电话：0571-88886666\s*\n\s*地址：文一路100号", text);
        }

        [Fact]
        public void QuickConsumePrintsItsAmountsAndSplitsTheFooter()
        {
            var text = Printed.Text(() => new QuickConsume().DoIt(Printed.Bill("QuickConsume")));
            Assert.Matches(@"消费金额：\s*￥88.5", text);
            Assert.Matches(@"卡内积分：\s*1960", text);
            Assert.Matches(@"时间：\s*2026-12-13 10:15:00", text);
            // The footer must come out as two separate lines.
            Assert.Matches(@"\n\s*谢谢惠顾\s*\n\s*欢迎再来", text);
        }

        [Fact]
        public void RechargeCountPrintsTheAccumulatedCount()
        {
            var text = Printed.Text(() => new RechargeCount().DoIt(Printed.Bill("RechargeCount")));
            Assert.Matches(@"累计次数：\s*25", text);
            Assert.Matches(@"付款金额：\s*￥300", text);
            Assert.Matches(@"单号：\s*CK2026121300002", text);
            Assert.Matches(@"时间：\s*2026-12-13 11:11:11", text);
        }

        [Fact]
        public void RechargeMoneyPrintsPaidAndGivenMoney()
        {
            var text = Printed.Text(() => new RechargeMoney().DoIt(Printed.Bill("RechargeMoney")));
            Assert.Matches(@"付款金额：\s*￥1000", text);
            Assert.Matches(@"赠送金额：\s*￥200", text);
            Assert.Matches(@"时间：\s*2026-12-13 12:00:00", text);
            Assert.Matches(@"会员：\s*赵六", text);
        }

        [Fact]
        public void ReturnGoodsPrintsTheReturnedRows()
        {
            var text = Printed.Text(() => new ReturnGoods().DoIt(Printed.Bill("ReturnGoods")));
            Assert.Matches(@"洗发水\s+2\s+45\s+90", text);
            Assert.Matches(@"退货金额：\s*￥90", text);
            Assert.Matches(@"单号：\s*TH2026121300001", text);
            Assert.Matches(@"经办人：\s*李四", text);
        }

        [Fact]
        public void ExchangePrintsTheRowsAndTheirPointTotal()
        {
            var text = Printed.Text(() => new Exchange().DoIt(Printed.Bill("Exchange")));
            Assert.Matches(@"毛巾\s+2\s+50", text);
            Assert.Matches(@"梳子\s+1\s+30", text);
            // Point total traced from the rows above: 2 × 50 + 1 × 30 = 130. The trailing \s keeps
            // 130 from matching the start of a longer number.
            Assert.Matches(@"兑换积分：\s*130\s", text);
            Assert.Matches(@"剩余积分：\s*1660", text);
            Assert.Matches(@"时间：\s*2026-12-13 14:05:06", text);
        }

        [Fact]
        public void StockInPrintsEveryReceivedRow()
        {
            var text = Printed.Text(() => new StockIn().DoIt(Printed.Bill("StockIn")));
            // Each amount is quantity times price: 24 × 30 = 720 and 12 × 80 = 960.
            Assert.Matches(@"1\s+P001\s+洗发水\s+24\s+30\s+720", text);
            Assert.Matches(@"2\s+P002\s+护发素\s+12\s+80\s+960", text);
        }

        [Fact]
        public void ToDateFormatsOnlyFourteenDigitTimestamps()
        {
            // A 14-digit value gains dashes, a space and colons; a 12-digit value and null both
            // give an empty string.
            Assert.Equal("2026-12-13 09:30:15", "20261213093015".ToDate());
            Assert.Equal("", Extention.ToDate("202612130930"));
            Assert.Equal("", Extention.ToDate(null));
        }
    }
}
