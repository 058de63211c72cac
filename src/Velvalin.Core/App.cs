/*
 * App.Configuration is one AppConfiguration, created on first use, whose properties read
 * appSettings when it is built. A missing PrinterPort falls back to 9100 and the unit ids fall
 * back to 0. A non-numeric value makes int.Parse throw on that first use.
 */
using System.Configuration;

namespace RenleTro.Velvalin.Core
{
    /// <summary>The station's settings, read from App.config.</summary>
    public class AppConfiguration
    {
        private static string Setting(string key) => ConfigurationManager.AppSettings[key];

        public string ConnectionString { get; } = Setting("ConnectionString");
        public string LabelLength { get; } = Setting("LabelLength");
        public string PrinterHost { get; } = Setting("PrinterHost");
        public int PrinterPort { get; } = int.Parse(Setting("PrinterPort") ?? "9100");
        public string MachineCenter { get; } = Setting("MachineCenter");
        /// <summary>Ids of the quantity units' texts in the program's string table.</summary>
        public int InputQuantityUnitId { get; } = int.Parse(Setting("InputQuantityUnitId") ?? "0");
        public int OutputQuantityUnitId { get; } = int.Parse(Setting("OutputQuantityUnitId") ?? "0");
    }

    public static class App
    {
        public static AppConfiguration Configuration { get; } = new AppConfiguration();
    }
}
