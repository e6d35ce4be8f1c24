namespace BRATEVEL.BTD.Common
{
    /// <summary>
    /// Version, serial number, build date and part number of one module, as the server reports
    /// them in MODULE-INFO replies. Besides real values a field may hold a code: "CN/C" (not
    /// connected, nothing received yet), "SN/C", "BN/C" and "N/P" (not available yet, ask
    /// again), or "N/A" (the module has no such value; a final answer).
    /// </summary>
    public class ModuleInfo
    {
        public enum UnitModule { uuBTD = 0 }
        public enum ServerModule { uuSCS = 1 }

        /// <summary>
        /// Index 0 is the BTD unit, 1 the server. Every field waits for a reply at first.
        /// </summary>
        public static readonly ModuleInfo[] ModuleInfos =
        {
            new ModuleInfo("CN/C", "CN/C", "CN/C", "CN/C"),
            new ModuleInfo("CN/C", "CN/C", "CN/C", "CN/C")
        };

        public ModuleInfo(string version, string serialNumber, string buildDate, string partNumber)
        {
            Version = version;
            SerialNumber = serialNumber;
            BuildDate = buildDate;
            PartNumber = partNumber;
        }

        public string Version { get; set; }
        public string SerialNumber { get; set; }
        public string BuildDate { get; set; }
        public string PartNumber { get; set; }

        public static bool ModuleInfoWaiting(string value)
        {
            return value == "CN/C" || value == "SN/C" || value == "BN/C" || value == "N/P";
        }
    }
}
