/*
 * Test helpers that put the station together on the test database. Reset empties the tables and
 * the label file and returns a fresh CoreClient; Inbound and Ticket insert rows; Open builds and
 * shows an FrmMain for a production run; Tap clicks a tile and answers its dialogs; Labels reads
 * the label file. The listener runs on a background thread for the whole test run. Parallel tests
 * are turned off because every test shares the database, the port and the label file.
 */
using DevExpress.XtraEditors;
using GalriTec.Velvalin.UnitMaster;
using GalriTec.Velvalin.UnitMaster.AppResources;
using Npgsql;
using RenleTro.Velvalin.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UnitMaster.Tests
{
    /// <summary>The station as the program joins it, on the test database (src/setup-db.sh velvalin_test) and a printer stand-in.</summary>
    internal static class Station
    {
        internal const string ConnectionString = "Host=localhost;Username=velvalin;Password=velvalin;Database=velvalin_test";
        private const int PrinterPort = 19100;
        private static readonly string LabelFile = Path.Combine(Path.GetTempPath(), "unitmaster-tests.zpl");

        static Station()
        {
            // The static constructor runs once, before the first helper is used, so one listener
            // on PrinterPort serves every test. As a background thread it does not keep the test
            // process alive.
            new Thread(() => LabelPrinterStandIn.Program.Listen(PrinterPort, LabelFile)) { IsBackground = true }.Start();
        }

        /// <summary>Empties the database and the printed labels.</summary>
        internal static CoreClient Reset()
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = new NpgsqlCommand("TRUNCATE ticket_log, ticket_log_fg_detail, unit_master, production_run", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            // File.Delete does nothing when the file is missing, so Reset also works on the first
            // run.
            File.Delete(LabelFile);
            return new CoreClient(ConnectionString);
        }

        internal static void Inbound(CoreClient client, long unit, decimal cost, int unused)
        {
            CoreResponse response = null;
            // UMCost is cost divided by the unused amount; for example, 300 over 200 gives 1.5.
            // The unused amount must not be zero, or the decimal division throws.
            Assert.True(client.UnitMaster_Insert(new RenleTro.Velvalin.Core.UnitMaster("R0", unit, unit, cost / unused, cost, "", unused, "", "SPF", 0, "", "", ""), ref response));
        }

        internal static VelvalinLabel Ticket(CoreClient client, string labelNum, string lf, string ply = null)
        {
            var ticket = new VelvalinLabel { LabelNum = labelNum, Direction = ResourceLookup.GetString(5580), ItemCode = "SPF", LF = lf, Ply = ply, Type = "FG" };
            ticket.FGDetails.Add(new FGDetail { LabelNum = labelNum, Length = "16", Pieces = "5", LF = "80" });
            CoreResponse response = null;
            Assert.True(client.TicketLog_Insert(ticket, ref response));
            return ticket;
        }

        internal static FrmMain Open(string prodRun, string machineCenter = "MC-1")
        {
            var client = new CoreClient(ConnectionString);
            CoreResponse response = null;
            var unit = ResourceLookup.GetString(3948);
            // The form gets its own client and a LabelPrinter aimed at PrinterPort on localhost,
            // the port the listener serves. Both quantity units get the same text.
            var form = new FrmMain(client, new LabelPrinter("localhost", PrinterPort), client.ProductionRun_Get(prodRun, ref response),
                new StationMachineCenter { MachineCenter = machineCenter, InputQuantityUnit = unit, OutputQuantityUnit = unit });
            form.Show();
            return form;
        }

        /// <summary>Taps a tile through the tile control's ItemClick, answering every dialog it opens; returns those dialogs.</summary>
        internal static List<Form> Tap(FrmMain form, TileItem tile, DialogResult answer)
        {
            var dialogs = new List<Form>();
            // ShowDialog inside the click handler runs its own message loop, which keeps this
            // timer ticking. Every 50 ms each new modal form is recorded and closed with the given
            // answer, including dialogs opened from other dialogs.
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (var dialog in Application.OpenForms.Cast<Form>().Where(open => open.Modal && !dialogs.Contains(open)).ToList())
                    {
                        dialogs.Add(dialog);
                        dialog.DialogResult = answer;
                    }
                };
                timer.Start();
                // The event's private backing field is read by reflection so the handlers run as
                // on a real click, without needing a tile's screen position. If nothing has
                // subscribed, the field is null and the call throws.
                var itemClick = (EventHandler<TileItemEventArgs>)typeof(TileControl).GetField("ItemClick", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form.tileControl);
                itemClick(form.tileControl, new TileItemEventArgs { Item = tile });
            }
            return dialogs;
        }

        /// <summary>The labels the printer received, waiting up to five seconds for the count expected.</summary>
        internal static string[] Labels(int expected)
        {
            // Fifty tries 100 ms apart make the five seconds. A file with fewer lines is still
            // returned after the wait, which lets a test check that nothing was printed.
            for (int i = 0; i < 50 && (!File.Exists(LabelFile) || File.ReadAllLines(LabelFile).Length < expected); i++)
            {
                Thread.Sleep(100);
            }
            return File.Exists(LabelFile) ? File.ReadAllLines(LabelFile) : new string[0];
        }
    }
}
