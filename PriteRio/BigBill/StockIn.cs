/*
 * Prints a goods stock-in report on the printer set up under the "BigBill" key. DoIt deserializes
 * the JSON payload into StockInInfo and hands it to ToPrint. ToPrint loads the report template,
 * binds the rowss list as data source "sti" to the band named Data1 so each StockInRows prints as
 * one line, and prints with no dialog.
 */
using BrisaTecUtil;
using BrisaTecUtil.Print;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PriteRio.BigBill
{
    public class StockInInfo
    {
        public List<StockInRows> rowss { set; get; }
    }
    public class StockInRows
    {
        public int Id;
        public string GoodsID;
        public string GoodsName;
        public int Qty;
        public decimal Price;
        public decimal Money;
    }


    public class StockIn : IDoIt
    {
        public void DoIt(string json)
        {
            ToPrint(JsonConvert.DeserializeObject<StockInInfo>(json));
        }
        private void ToPrint(StockInInfo stockin)
        {
            // If the printer check fails, the method returns before any template is loaded, so
            // nothing prints and the caller gets no error.
            if (!ChoosePrinter.CheckPrinterInstall("BigBill"))
            {
                return;
            }

            FastReport.Report report = new FastReport.Report();
            report.Load(PrintUtil.GetTemplate("商品进货报表", "Tpl"));

            report.RegisterData(stockin.rowss, "sti");
            report.GetDataSource("sti").Enabled = true;
            FastReport.DataBand data = report.FindObject("Data1") as FastReport.DataBand;

            data.DataSource = report.GetDataSource("sti");

            report.PrintSettings.ShowDialog = false;
            report.PrintSettings.Printer = ChoosePrinter.GetPrinterName("BigBill");
            report.Prepare();
            report.Print();
        }
    }
}
