using DevExpress.XtraEditors;
using GalriTec.Velvalin.UnitMaster.AppResources;
using Microsoft.VisualBasic.CompilerServices;
using RenleTro.Logger;
using RenleTro.Velvalin.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GalriTec.Velvalin.UnitMaster
{
    public partial class FrmMain
    {
        // Label layouts (ZPL), opened with ^XA: BuildVelvalinLabel adds the length, type and footer lines and fills
        // the {n} fields; the label printer closes the format.
        internal const string TEMPLATE_VelvalinLabel = "^XA^PW812^FO10,10^A0N,56^FD{0}^FS^FO10,80^BY3^BCN,110,Y,N^FD{0}^FS" +
            "^FO10,230^A0N,30^FD{1}  {2}^FS^FO10,270^A0N,30^FDLF {3}  BF {4}  PC {5}^FS^FO10,310^A0N,30^FDLengths {6}^FS" +
            "^FO10,350^A0N,30^FDVendor {7}  Workcenter {8}^FS^FO10,390^A0N,30^FDCounted by {9}  {10}^FS^FO10,430^A0N,30^FDType {11}  Ply {12}^FS";
        internal const string TEMPLATE_VelvalinFGLabel = "^XA^PW812^FO10,10^A0N,56^FD{0}^FS^FO10,80^BY2^BCN,100,Y,N^FD{0}^FS" +
            "^FO420,10^AE,28^FD{1}^FS^FO420,50^AE,22^FD{2}  Ply {9}^FS^FO420,90^AE,22^FDLF {3}  BF {4}  PC {5}^FS" +
            "^FO420,130^AE,22^FDLengths {6}^FS^FO420,170^AE,22^FD{7}  {8}^FS";

        internal List<VelvalinLabel> PrintQueue = new List<VelvalinLabel>();
        internal CoreClient coreClient;
        internal bool ticketEditMode;
        internal int CurrentLabelNum;
        internal StationMachineCenter mMachineCenter;
        internal List<RenleTro.Velvalin.Core.UnitMaster> unitMasters = new List<RenleTro.Velvalin.Core.UnitMaster>();
        internal ProductionRun productionRun;
        internal LabelPrinter labelPrinter;
        internal decimal deductedMaterialCost;
        internal List<string> printedLabelList = new List<string>();
        internal List<string> inboundUnitList = new List<string>();
        internal int PlyLFValue;
        internal Dictionary<string, string> MultipleInboundMatPull = new Dictionary<string, string>();
        internal int TotalOutput;
        internal int MaterialAmtLeft;

        public FrmMain(CoreClient coreClient, LabelPrinter labelPrinter, ProductionRun productionRun, StationMachineCenter machineCenter)
        {
            InitializeComponent();
            this.coreClient = coreClient;
            this.labelPrinter = labelPrinter;
            this.productionRun = productionRun;
            this.mMachineCenter = machineCenter;
            this.Text = productionRun.ProdRun + " - " + machineCenter.MachineCenter;
            ShowMaterialLeft();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            checkIfProdRunWasExitedWithUnits();
        }

        // The run's printed units are saved as its outbound units, so a reopened run gets them back.
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            productionRun.OutboundUnits = string.Join(",", printedLabelList);
            CoreResponse response = null;
            if (!coreClient.ProductionRun_Save(productionRun, ref response))
            {
                AppLogger.LogMsg(LogLevel.ERROR, "Could not save production run {0}, reason: {1}", productionRun.ProdRun, response.ErrMsg);
            }
            base.OnFormClosed(e);
        }

        private void OnQueueLabelClick(object sender, EventArgs e)
        {
            var source = unitMasters.FirstOrDefault();
            var label = new VelvalinLabel
            {
                Direction = ResourceLookup.GetString(5580),
                ItemCode = source?.ItemCode ?? "",
                Vendor = source?.Vendor,
                WorkCenter = mMachineCenter.MachineCenter,
                DateField = DateTime.Today.ToString("yyyy-MM-dd"),
                Type = "FG"
            };
            PrintQueue.Add(label);
            var tile = new TileItem { Tag = label };
            tile.Elements.Add(new TileItemElement());
            tile.Elements.Add(new TileItemElement { TextAlignment = TileItemContentAlignment.MiddleCenter });
            tgOutbound.Items.Add(tile);
            tileControl.Invalidate();
        }

        /// <summary>The number at the head of a tile's quantity text (0 when there is none).</summary>
        internal int ExtractNumber(string text)
        {
            var digits = new string((text ?? "").TrimStart().TakeWhile(char.IsDigit).ToArray());
            return digits.Length == 0 ? 0 : Conversions.ToInteger(digits);
        }

        /// <summary>
        /// Takes the material a printed unit used (PlyLFValue where set, else its quantity) off the material left, and sets
        /// deductedMaterialCost to that material's cost from the inbound unit masters. The caller settles that cost on a
        /// unit excluded from the cost split; the caller passes no inbound unit, and none is used here.
        /// </summary>
        internal void UpdateMaterialUsage(bool deduct, int quantity, RenleTro.Velvalin.Core.UnitMaster inboundUnit, bool excluded)
        {
            var used = PlyLFValue > 0 ? PlyLFValue : quantity;
            MaterialAmtLeft += deduct ? -used : used;
            ShowMaterialLeft();
            var amount = unitMasters.Sum(unit => unit.UnusedMaterialAmt);
            deductedMaterialCost = amount > 0 ? Math.Round(unitMasters.Sum(unit => unit.TotalMaterialCost) * used / amount, 2) : decimal.Zero;
        }

        /// <summary>An inbound unit of the run: its own unit master row joins unitMasters, its unused material the material left.</summary>
        internal void AddMaterialToAmount(string unit)
        {
            CoreUnitMasterResponse response = null;
            var number = Conversions.ToLong(unit);
            if (!coreClient.UnitMaster_GetByInboundAndOutboundUnit(number, number, ref response) || response.UnitMasterList.Count == 0)
            {
                AppLogger.LogMsg(LogLevel.ERROR, "No unit master for inbound unit {0}: {1}", unit, response.ErrMsg);
                return;
            }
            unitMasters.Add(response.UnitMasterList[0]);
            MaterialAmtLeft += response.UnitMasterList[0].UnusedMaterialAmt;
            ShowMaterialLeft();
        }

        /// <summary>An outbound unit the run printed before: back as a printed tile, its quantity off the material left.</summary>
        internal void RemoveMaterialFromAmount(string unit)
        {
            CoreTicketLogResponse response = null;
            if (!coreClient.TicketLog_GetByLabelNum(unit, ref response))
            {
                AppLogger.LogMsg(LogLevel.ERROR, "No ticket for outbound unit {0}: {1}", unit, response.ErrMsg);
                return;
            }
            var ticket = response.TicketResponse;
            var quantity = Conversions.ToInteger(mMachineCenter.OutputQuantityUnit == ResourceLookup.GetString(3970) ? ticket.BF : ticket.LF);
            var tile = new TileItem { Checked = true, Tag = ticket };
            tile.AppearanceItem.Normal.BackColor = Color.DarkGreen;
            tile.Elements.Add(new TileItemElement { Text = ticket.LabelNum });
            tile.Elements.Add(new TileItemElement { Text = $"{quantity}L{mMachineCenter.OutputQuantityUnit}", TextAlignment = TileItemContentAlignment.MiddleCenter });
            tgOutbound.Items.Add(tile);
            printedLabelList.Add(ticket.LabelNum);
            MaterialAmtLeft -= quantity;
            ShowMaterialLeft();
        }

        private void ShowMaterialLeft()
        {
            lblUMAvailable.Text = $@"Material: {MaterialAmtLeft}L{mMachineCenter.InputQuantityUnit}";
        }
    }
}
