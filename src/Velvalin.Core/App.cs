using System.Configuration;

namespace RenleTro.Velvalin.Core
{
    /// <summary>The station's settings, read from App.config.</summary>
    public class AppConfiguration
    {
        private static string Setting(string key) => ConfigurationManager.AppSettings[key];

        public string ConnectionString { get; set; } = Setting("ConnectionString");
        public string LabelLength { get; set; } = Setting("LabelLength");
        public string PrinterHost { get; set; } = Setting("PrinterHost");
        public int PrinterPort { get; set; } = int.Parse(Setting("PrinterPort") ?? "9100");
        public string MachineCenter { get; set; } = Setting("MachineCenter");
        /// <summary>Ids of the quantity units' texts in the program's string table.</summary>
        public int InputQuantityUnitId { get; set; } = int.Parse(Setting("InputQuantityUnitId") ?? "0");
        public int OutputQuantityUnitId { get; set; } = int.Parse(Setting("OutputQuantityUnitId") ?? "0");
    }

    public static class App
    {
        public static AppConfiguration Configuration { get; } = new AppConfiguration();
    }
}
