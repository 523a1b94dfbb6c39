namespace BrisaTecUtil
{
    /// <summary>
    /// One kind of bill: takes the JSON of a bill and prints it.
    /// </summary>
    public interface IDoIt
    {
        void DoIt(string json);
    }
}
