namespace Workbench.Q04plus.RtuDataLogging
{
    /// <summary>
    /// One data log record as the RTU returns it from a datalogQuery: the point type and index,
    /// its value and a Unix timestamp.
    /// </summary>
    public class Record
    {
        public string Type;
        public int Index;
        public double Value;
        public int Timestamp;
    }
}
