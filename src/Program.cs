/*
 * Starts the station. It loads the settings, opens a CoreClient, reads the production run named by
 * the first command-line argument, and runs FrmMain with that run. FrmMain also gets a
 * LabelPrinter on the configured host and port and the machine center built from the settings.
 * Only a database error stops startup, after it is logged and shown; a run the database does not
 * hold yet arrives with only its id set.
 */
using GalriTec.Velvalin.UnitMaster.AppResources;
using NorthernApex.Windows.Forms;
using RenleTro.Logger;
using RenleTro.Velvalin.Core;
using System;
using System.Windows.Forms;

namespace GalriTec.Velvalin.UnitMaster
{
    internal static class Program
    {
        /// <summary>Opens the station for the production run named on the command line.</summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var configuration = App.Configuration;
            var coreClient = new CoreClient(configuration.ConnectionString);
            CoreResponse response = null;
            // Without a command-line argument, args[0] throws before anything is shown.
            var productionRun = coreClient.ProductionRun_Get(args[0], ref response);
            if (response.IsError)
            {
                AppLogger.LogMsg(LogLevel.FATAL, "Could not read production run {0}, reason: {1}", args[0], response.ErrMsg);
                BigMessageBox.Show(response.ErrMsg, args[0], MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }
            var machineCenter = new StationMachineCenter
            {
                MachineCenter = configuration.MachineCenter,
                InputQuantityUnit = ResourceLookup.GetString(configuration.InputQuantityUnitId),
                OutputQuantityUnit = ResourceLookup.GetString(configuration.OutputQuantityUnitId)
            };
            Application.Run(new FrmMain(coreClient, new LabelPrinter(configuration.PrinterHost, configuration.PrinterPort), productionRun, machineCenter));
        }
    }
}
