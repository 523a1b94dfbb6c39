using System;
using System.IO;
using BrisaTecUtil;

namespace PriteRio.Example
{
    /// <summary>
    /// Does the point-of-sale caller's part: hands the bill in a JSON file to the IDoIt class named
    /// on the command line, for instance: PrintBill.exe SmallBill.GoodsConsume bills/GoodsConsume.json
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: PrintBill.exe <SmallBill.GoodsConsume|SmallBill.QuickConsume|SmallBill.RechargeCount|SmallBill.RechargeMoney|SmallBill.ReturnGoods|SmallBill.Exchange|BigBill.StockIn> <bill.json>");
                return 2;
            }
            var bill = (IDoIt)Activator.CreateInstance(typeof(ChoosePrinter).Assembly.GetType("PriteRio." + args[0], true));
            bill.DoIt(File.ReadAllText(args[1]));
            return 0;
        }
    }
}
