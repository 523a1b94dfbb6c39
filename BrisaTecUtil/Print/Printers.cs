namespace BrisaTecUtil.Print
{
    /// <summary>
    /// The saved A4 printer (PrinterA4.xml).
    /// </summary>
    public class PrinterA4
    {
        public string PName { get; set; }
    }

    /// <summary>
    /// The saved receipt printer (PrinterXP.xml).
    /// </summary>
    public class PrinterXiaoPiao
    {
        public string PName { get; set; }
    }
}
