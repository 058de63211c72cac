/*
 * Drives the FrmMain station form end to end on the test database and the label listener. The
 * tests cover queuing and printing an outbound label, reprinting a printed tile, building label
 * text for each type and FG row count, sharing cost over inbound units, and reopening a run. Each
 * test resets the database, saves the rows it needs and opens the form with Station.Open. It then
 * checks tiles, lists, texts and printed labels, and afterwards the rows left in the database.
 */
using GalriTec.Velvalin.UnitMaster;
using GalriTec.Velvalin.UnitMaster.AppResources;
using RenleTro.Velvalin.Core;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UnitMaster.Tests
{
    public class StationTests
    {
        private static readonly string Unit = ResourceLookup.GetString(3948);

        [Fact]
        public void PrintingAQueuedLabelLogsItsRowsAndSendsItAfterACancel()
        {
            var client = Station.Reset();
            // Units 7 and 8 hold 200 and 100 of material, 300 in all, and the logged ticket 000041
            // is the highest number so far.
            Station.Inbound(client, 7, 300m, 200);
            Station.Inbound(client, 8, 100m, 100);
            CoreResponse response = null;
            client.ProductionRun_Save(new ProductionRun { ProdRun = "R1", InboundUnits = "7,8" }, ref response);
            client.TicketLog_Insert(new VelvalinLabel { LabelNum = "000041", Direction = ResourceLookup.GetString(5552) }, ref response);

            using (var form = Station.Open("R1"))
            {
                form.btnQueueLabel.PerformClick();
                var tile = form.tgOutbound.Items.Single();
                var label = form.PrintQueue.Single();
                label.LF = "250";
                label.FGDetails.Add(new FGDetail { Length = "16", Pieces = "5", LF = "80" });

                // Cancel on the ticket dialog leaves the same label object queued, and the tile
                // already shows the LF set on it.
                Assert.IsType<FrmTicket>(Station.Tap(form, tile, DialogResult.Cancel).Single());
                Assert.Same(label, form.PrintQueue.Single());
                Assert.Equal("250" + ResourceLookup.GetString(3958), tile.Elements[1].Text);

                Station.Tap(form, tile, DialogResult.OK);
                // Answering OK numbers, logs and sends the label: 000041 is the highest logged, so
                // it gets 000042, and the tile turns dark green with that number.
                Assert.Equal("000042", label.LabelNum);
                Assert.Empty(form.PrintQueue);
                Assert.Equal((Color.DarkGreen, "000042"), (tile.AppearanceItem.Normal.BackColor, tile.Elements[0].Text));
                // 300 of material less the 250 LF printed leaves 50.
                Assert.Equal("Material: 50L" + Unit, form.lblUMAvailable.Text);
                var printed = Assert.Single(Station.Labels(1));
                // A ZPL label opens with ^XA and closes with ^XZ, and ^FD...^FS holds one field's
                // data.
                Assert.StartsWith("^XA", printed);
                Assert.EndsWith("^XZ", printed);
                Assert.Contains("^FD000042^FS", printed);
                form.btnQueueLabel.PerformClick();
                form.PrintQueue.Single().LF = "0";
                // A second label with LF 0 is printed as 000043, which the run's outbound list
                // confirms after the form closes.
                Station.Tap(form, form.tgOutbound.Items.Last(), DialogResult.OK);
                form.Close();
            }

            CoreTicketLogResponse ticket = null;
            Assert.True(client.TicketLog_GetByLabelNum("000042", ref ticket));
            // The FG row added without a label number was logged under the number given at print
            // time.
            Assert.Equal("000042", ticket.TicketResponse.FGDetails.Single().LabelNum);
            CoreUnitMasterResponse units = null;
            foreach (var inbound in new long[] { 42, 7, 8 })
            {
                // Printing wrote one unit master row into outbound 42 for each of the inbound
                // units 7 and 8, plus one for 42 itself.
                Assert.True(client.UnitMaster_GetByInboundAndOutboundUnit(inbound, 42, ref units) && units.UnitMasterList.Count == 1, "unit master " + inbound);
            }
            Assert.Equal("000042,000043", client.ProductionRun_Get("R1", ref response).OutboundUnits);
        }

        [Fact]
        public void APrintedTileReprintsItsLabelAndAnUnknownNumberSendsNone()
        {
            var client = Station.Reset();
            Station.Ticket(client, "000042", "120");
            CoreResponse response = null;
            client.ProductionRun_Save(new ProductionRun { ProdRun = "R2", OutboundUnits = "000042" }, ref response);

            using (var form = Station.Open("R2"))
            {
                var tile = form.tgOutbound.Items.Single();
                // The first tap opens the ticket dialog. Answered OK, that tap and the second tap
                // each send the same label, with the number and the FG length 16 from
                // Station.Ticket.
                Assert.IsType<FrmTicket>(Station.Tap(form, tile, DialogResult.OK).Single());
                Station.Tap(form, tile, DialogResult.OK);
                var labels = Station.Labels(2);
                Assert.Equal(2, labels.Length);
                Assert.Equal(labels[0], labels[1]);
                Assert.Contains("^FD000042^FS", labels[0]);
                Assert.Contains("^FD16^FS", labels[0]);

                Station.Reset();
                // With the log emptied, the tile's number is not found: a different dialog opens,
                // and Labels waits its full five seconds and finds no label.
                Assert.IsNotType<FrmTicket>(Station.Tap(form, tile, DialogResult.OK).Single());
                Assert.Empty(Station.Labels(1));
            }
        }

        [Fact]
        public void LabelsCarryTheirTypeInverseNoteFGRowsAndNoCaretsFromTheFields()
        {
            Station.Reset();
            using (var form = Station.Open("R3"))
            {
                var types = new[] { ("G", "Green Material"), ("DRY", "Dry Material"), ("FG", "Fin. Good"), ("GGL", "Grade G Lumber"), ("GLGB", "Grade Loose Gas Bottoms"), ("Pulpchips", "Pulpchips"), ("Shavings", "Shavings"), ("W", "Waste") };
                foreach (var (type, description) in types)
                {
                    // Carets and tildes in the item code come out as dots, since ^ and ~ start ZPL
                    // commands. For example, SPF^2~X4 prints as SPF.2.X4 followed by two spaces.
                    var outbound = form.BuildVelvalinLabel(new VelvalinLabel { Direction = "Outbound", LabelNum = "000042", ItemCode = "SPF^2~X4", Type = type });
                    Assert.Contains(" - " + description, outbound);
                    Assert.Contains("^FDSPF.2.X4  ^FS", outbound);
                    Assert.DoesNotContain("INVERSE", outbound);
                }
                // An item code of SPF-INVRS adds the INVERSE MATERIAL note.
                Assert.Contains("INVERSE MATERIAL", form.BuildVelvalinLabel(new VelvalinLabel { Direction = "Outbound", ItemCode = "SPF-INVRS" }));

                var fg = new VelvalinLabel { Direction = ResourceLookup.GetString(5580), LabelNum = "000043", ItemCode = "SPF" };
                for (int row = 0; row < 5; row++)
                {
                    // With zero to four FG rows, the date line stays at y 720.
                    Assert.Contains("^FO10,720^AE,18^FDDate", form.BuildVelvalinLabel(fg));
                    fg.FGDetails.Add(new FGDetail { Length = "L" + row, Pieces = "1", LF = "8" });
                }
                var five = form.BuildVelvalinLabel(fg);
                // The fifth row moves the date line down 45 dots to 765, and that row is itself
                // printed at 665 with font height 22.
                Assert.Contains("^FO10,765^AE,18^FDDate", five);
                Assert.Contains("^FO10,665^AE,22^FDL4^FS", five);
                // The text Undefined is expected on this label, which leaves Type unset.
                Assert.Contains("^FDUndefined^FS", five);
            }
        }

        [Fact]
        public void TheCostIsSharedOverTheRunsOutboundUnitsByTheirMaterial()
        {
            var client = Station.Reset();
            Station.Inbound(client, 11, 0m, 100);
            Station.Inbound(client, 12, 0m, 300);
            using (var form = Station.Open("R4"))
            {
                form.inboundUnitList.AddRange(new[] { "000011", "000012" });
                // The pull of 400 is shared between units 11 and 12 by their unused material of
                // 100 and 300. Each therefore gets a total cost equal to its amount, and a cost of
                // 1 per unit.
                form.MultipleInboundMatPull["7"] = "400";
                form.UpdateOutboundCost();
            }
            CoreUnitMasterResponse units = null;
            foreach (var (unit, cost) in new[] { (11L, 100m), (12L, 300m) })
            {
                client.UnitMaster_GetByInboundAndOutboundUnit(unit, unit, ref units);
                Assert.Equal((cost, 1m), (units.UnitMasterList[0].TotalMaterialCost, units.UnitMasterList[0].UMCost));
            }
        }

        [Fact]
        public void AReopenedRunGetsItsUnitsAndMaterialBack()
        {
            var client = Station.Reset();
            Station.Inbound(client, 7, 300m, 200);
            Station.Inbound(client, 8, 100m, 100);
            Station.Ticket(client, "000042", "120", "3L");
            CoreResponse response = null;
            client.ProductionRun_Save(new ProductionRun { ProdRun = "R5", InboundUnits = "7,8", OutboundUnits = "000042" }, ref response);

            using (var form = Station.Open("R5"))
            {
                // Reopening reads back the unit master rows of the saved inbound units 7 and 8, in
                // that order.
                Assert.Equal(new[] { "7", "8" }, form.unitMasters.Select(unit => unit.InboundUnit));
                var tile = form.tgOutbound.Items.Single();
                Assert.Equal((Color.DarkGreen, "000042", "120L" + Unit), (tile.AppearanceItem.Normal.BackColor, tile.Elements[0].Text, tile.Elements[1].Text));
                Assert.Equal(new[] { "000042" }, form.printedLabelList);
                // 300 of material less the logged ticket's 120 LF leaves 180.
                Assert.Equal("Material: 180L" + Unit, form.lblUMAvailable.Text);
            }
            using (var sawtrimmer = Station.Open("R5", "00-000/0000-00-STTIM1"))
            {
                // The expected 60 is 300 + 120 − 120 × 3: on this machine center, the 120 LF
                // ticket with ply 3L counts three times.
                Assert.Equal(300 + 120 - 120 * 3, sawtrimmer.MaterialAmtLeft);
            }
        }
    }
}
