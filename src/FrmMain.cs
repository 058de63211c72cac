/*
 * Handles a click on a label tile in the main form. If the tile's tag is a label in PrintQueue,
 * the handler opens the ticket dialog, and on OK it does the following in order: assigns the next
 * label number from two ticket-log sequences, inserts a unit record and link records, writes the
 * ticket log, prints, and updates the tile, the totals and material usage. If the tile matches no
 * queued label, it looks up an existing ticket by label number and reprints it when the dialog is
 * confirmed. Form state such as PrintQueue, CurrentLabelNum, unitMasters and TotalOutput is read
 * and changed in place. Exceptions are shown and logged unless their message contains a configured
 * text.
 */
using DevExpress.XtraEditors;
using Microsoft.VisualBasic.CompilerServices;
using RenleTro.Velvalin.Core;
using RenleTro.Logger;
using NorthernApex.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GalriTec.Velvalin.UnitMaster
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Runs on a tile click, so every step below executes on the UI thread and blocks it during
        /// the service calls and dialogs. The outcome depends on whether the tile's Tag is one of
        /// the labels still waiting in PrintQueue.
        /// </summary>
        private void OnLabelTileClick(object sender, TileItemEventArgs e)
        {
            // Any exception thrown below, including parse and overflow errors, is handled by the
            // catch block at the end.
            try
            {
                // Set only when a queued label matches the tile. If it stays false, the
                // lookup-and-reprint path after the loop runs instead.
                bool found = false;
                TileItem tile = e.Item;
                // Both texts are read before the dialog opens. The lookup path falls back on the
                // label text, and the quantity text seeds the remaining amount used when source
                // units are linked.
                string labelText = tile.Elements[0].Text;
                string quantityText = tile.Elements[1].Text;
                // Maps each queued label to the label the dialog returned. The OK branch fills it,
                // and the cancel branch swaps each recorded pair back into PrintQueue.
                Dictionary<VelvalinLabel, VelvalinLabel> editedLabels = new Dictionary<VelvalinLabel, VelvalinLabel>();
                foreach (VelvalinLabel label in this.PrintQueue)
                {
                    // Tile.Tag is typed as object, so this compares references. The tile must
                    // carry the exact queued instance for it to match.
                    if (label == tile.Tag)
                    {
                        found = true;
                        // The ticket form is disposed by the using block whether the dialog is
                        // confirmed or cancelled.
                        using (var ticketForm = new FrmTicket(this, label, false, false, false, tile, this.ticketEditMode))
                        {
                            if (ticketForm.ShowDialog() == DialogResult.OK)
                            {
                                // Stores the dialog's label before any service call, so the
                                // mapping exists even if a later step returns early.
                                editedLabels[label] = ticketForm.mEvermarkLabel;
                                var logResponse = new CoreTicketLogResponse();
                                // Both direction branches compute the number the same way. Each
                                // queries the highest number in two ticket logs in the same order,
                                // adds one to each (or uses 1 for an empty log), and keeps the
                                // larger. Example: the first log holds "000041", giving 42, and
                                // the second holds "000057", giving 58. Since 58 >= 42, the label
                                // gets "000058". A label whose Direction matches neither value
                                // keeps its existing LabelNum.
                                if (label.Direction == AppResources.ResourceLookup.GetString(5580))
                                {
                                    var secondLabelNum = 0;
                                    var firstLabelNum = 0;
                                    // Fills logResponse through the ref parameter. The check that
                                    // follows treats a missing response, a null number, or an
                                    // error as fatal, unless the code is NoTickets.
                                    this.coreClient.TicketLog_GetHighestLabelNum(AppResources.ResourceLookup.GetString(5580), ref logResponse);
                                    // If error - exit.
                                    if (logResponse == null || (logResponse.LabelNum == null && logResponse.ErrCode != ErrorCode.NoTickets) || (logResponse.IsError && logResponse.ErrCode != ErrorCode.NoTickets))
                                    {
                                        // Leaves before anything is inserted or printed. The
                                        // dialog result has already been recorded in editedLabels.
                                        AppLogger.LogMsg(LogLevel.FATAL, AppResources.ResourceLookup.GetString(22148), logResponse?.ErrMsg);
                                        BigMessageBox.Show(AppResources.ResourceLookup.GetString(22212), AppResources.ResourceLookup.GetString(6308), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                        return;
                                    }
                                    // NoTickets means the log is empty, so numbering starts at 1
                                    // for that log.
                                    if (logResponse.ErrCode == ErrorCode.NoTickets)
                                    {
                                        this.CurrentLabelNum = 1;
                                    }
                                    else if (!string.IsNullOrWhiteSpace(logResponse.LabelNum))
                                    {
                                        // Convert.ToInt32 throws on non-numeric text, and the
                                        // checked increment throws OverflowException at
                                        // int.MaxValue. Both go to the catch block. If LabelNum is
                                        // whitespace without NoTickets, CurrentLabelNum keeps its
                                        // previous value.
                                        this.CurrentLabelNum = System.Convert.ToInt32(logResponse.LabelNum);
                                        this.CurrentLabelNum = (checked(this.CurrentLabelNum + 1));
                                        // PadLeft only widens the text: 42 becomes "000042", and a
                                        // number of seven or more digits is kept unchanged.
                                        label.LabelNum = CurrentLabelNum.ToString().PadLeft(6, '0');
                                    }
                                    firstLabelNum = this.CurrentLabelNum;
                                    // A fresh response object keeps fields from the first query
                                    // from carrying into the second.
                                    logResponse = new CoreTicketLogResponse();
                                    this.coreClient.TicketLog_GetHighestLabelNum(AppResources.ResourceLookup.GetString(5552), ref logResponse);
                                    // If error - exit.
                                    if (logResponse == null || (logResponse.LabelNum == null && logResponse.ErrCode != ErrorCode.NoTickets) || (logResponse.IsError && logResponse.ErrCode != ErrorCode.NoTickets))
                                    {
                                        AppLogger.LogMsg(LogLevel.FATAL, AppResources.ResourceLookup.GetString(22148), logResponse?.ErrMsg);
                                        BigMessageBox.Show(AppResources.ResourceLookup.GetString(22212), AppResources.ResourceLookup.GetString(6308), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                        return;
                                    }
                                    if (logResponse.ErrCode == ErrorCode.NoTickets)
                                    {
                                        this.CurrentLabelNum = 1;
                                    }
                                    else if (!string.IsNullOrWhiteSpace(logResponse.LabelNum))
                                    {
                                        this.CurrentLabelNum = System.Convert.ToInt32(logResponse.LabelNum);
                                        this.CurrentLabelNum = (checked(this.CurrentLabelNum + 1));
                                        label.LabelNum = CurrentLabelNum.ToString().PadLeft(6, '0');
                                    }
                                    secondLabelNum = this.CurrentLabelNum;
                                    // On a tie, the second log's number is used. Either way, the
                                    // larger value is kept so the new label does not repeat a
                                    // number already used in either log.
                                    if (secondLabelNum >= firstLabelNum)
                                    {
                                        // Set the label's seq number to the highest seq number.
                                        this.CurrentLabelNum = secondLabelNum;
                                        label.LabelNum = CurrentLabelNum.ToString().PadLeft(6, '0');
                                    }
                                    else
                                    {
                                        this.CurrentLabelNum = firstLabelNum;
                                        label.LabelNum = CurrentLabelNum.ToString().PadLeft(6, '0');
                                    }
                                }
                                else if (label.Direction == AppResources.ResourceLookup.GetString(5552))
                                {
                                    var secondLabelNum = 0;
                                    var firstLabelNum = 0;
                                    // Queries the two logs in the same order as the branch above,
                                    // so both direction values yield the same number for the same
                                    // log contents.
                                    this.coreClient.TicketLog_GetHighestLabelNum(AppResources.ResourceLookup.GetString(5580), ref logResponse);
                                    // If error - exit.
                                    if (logResponse == null || (logResponse.LabelNum == null && logResponse.ErrCode != ErrorCode.NoTickets) || (logResponse.IsError && logResponse.ErrCode != ErrorCode.NoTickets))
                                    {
                                        AppLogger.LogMsg(LogLevel.FATAL, AppResources.ResourceLookup.GetString(22148), logResponse?.ErrMsg);
                                        BigMessageBox.Show(AppResources.ResourceLookup.GetString(22212), AppResources.ResourceLookup.GetString(6308), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                        return;
                                    }
                                    if (logResponse.ErrCode == ErrorCode.NoTickets)
                                    {
                                        this.CurrentLabelNum = 1;
                                    }
                                    else if (!string.IsNullOrWhiteSpace(logResponse.LabelNum))
                                    {
                                        this.CurrentLabelNum = System.Convert.ToInt32(logResponse.LabelNum);
                                        this.CurrentLabelNum = (checked(this.CurrentLabelNum + 1));
                                        label.LabelNum = CurrentLabelNum.ToString().PadLeft(6, '0');
                                    }
                                    // Records the first log's candidate before the second query
                                    // overwrites CurrentLabelNum.
                                    firstLabelNum = this.CurrentLabelNum;
                                    logResponse = new CoreTicketLogResponse();
                                    this.coreClient.TicketLog_GetHighestLabelNum(AppResources.ResourceLookup.GetString(5552), ref logResponse);
                                    // If error - exit.
                                    if (logResponse == null || (logResponse.LabelNum == null && logResponse.ErrCode != ErrorCode.NoTickets) || (logResponse.IsError && logResponse.ErrCode != ErrorCode.NoTickets))
                                    {
                                        AppLogger.LogMsg(LogLevel.FATAL, AppResources.ResourceLookup.GetString(22148), logResponse?.ErrMsg);
                                        BigMessageBox.Show(AppResources.ResourceLookup.GetString(22212), AppResources.ResourceLookup.GetString(6308), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                        return;
                                    }
                                    if (logResponse.ErrCode == ErrorCode.NoTickets)
                                    {
                                        this.CurrentLabelNum = 1;
                                    }
                                    else if (!string.IsNullOrWhiteSpace(logResponse.LabelNum))
                                    {
                                        this.CurrentLabelNum = System.Convert.ToInt32(logResponse.LabelNum);
                                        this.CurrentLabelNum = (checked(this.CurrentLabelNum + 1));
                                        label.LabelNum = CurrentLabelNum.ToString().PadLeft(6, '0');
                                    }
                                    secondLabelNum = this.CurrentLabelNum;
                                    // Same rule as above: the larger of the two candidates wins,
                                    // and ties go to the second log.
                                    if (secondLabelNum >= firstLabelNum)
                                    {
                                        // Set the label's seq number to the highest seq number.
                                        this.CurrentLabelNum = secondLabelNum;
                                        label.LabelNum = CurrentLabelNum.ToString().PadLeft(6, '0');
                                    }
                                    else
                                    {
                                        this.CurrentLabelNum = firstLabelNum;
                                        label.LabelNum = CurrentLabelNum.ToString().PadLeft(6, '0');
                                    }
                                }
                                // Chooses the output amount by the machine center's output unit:
                                // LF for two unit values, BF for a third, and 0 for any other. The
                                // values are converted with Visual Basic conversion rules.
                                var outputQty = 0;
                                if (this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(3948) | this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(6184))
                                {
                                    outputQty = Conversions.ToInteger(label.LF);
                                }
                                else if (this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(3970))
                                {
                                    outputQty = Conversions.ToInteger(label.BF);
                                }
                                else
                                {
                                    outputQty = 0;
                                }
                                decimal materialCost = decimal.Zero;
                                decimal unitCost = decimal.Zero;
                                string itemCode = "";
                                string vendor = "";
                                string poNumber = "";
                                // Cost data comes only from the first unit in unitMasters. If the
                                // list is null or empty, the cost stays zero and the text fields
                                // stay empty.
                                if (this.unitMasters != null && this.unitMasters.Count > 0)
                                {
                                    materialCost = this.unitMasters[0].TotalMaterialCost;
                                    // Decimal Math.Round defaults to rounding half to even.
                                    // Example: 250.00 / 40 gives 6.25, and 10 / 3 gives 3.33. A
                                    // zero output gives a unit cost of zero instead of dividing by
                                    // zero.
                                    unitCost = outputQty == 0 ? decimal.Zero : Math.Round(decimal.Divide(materialCost, new decimal(outputQty)), 2);
                                    itemCode = this.unitMasters[0].ItemCode;
                                    vendor = this.unitMasters[0].Vendor;
                                    poNumber = this.unitMasters[0].PO_Nbr;
                                }
                                // The label number is parsed to long and passed twice. The input
                                // quantity unit and machine center come from mMachineCenter.
                                var unitMaster = new RenleTro.Velvalin.Core.UnitMaster(this.productionRun.ProdRun, Conversions.ToLong(label.LabelNum), Conversions.ToLong(label.LabelNum), unitCost, materialCost, "", outputQty, this.mMachineCenter.InputQuantityUnit, itemCode, 0, this.mMachineCenter.MachineCenter, vendor, poNumber);
                                CoreResponse insertResponse = null;
                                // If the insert fails, the handler stops here. No ticket log is
                                // written and nothing is printed, although the label number was
                                // already assigned.
                                if (!this.coreClient.UnitMaster_Insert(unitMaster, ref insertResponse))
                                {
                                    BigMessageBox.Show(AppResources.ResourceLookup.GetString(22426) + insertResponse.ErrMsg, AppResources.ResourceLookup.GetString(6308), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                                    AppLogger.LogMsg(LogLevel.ERROR, AppResources.ResourceLookup.GetString(22518), insertResponse.ErrMsg);
                                    return;
                                }
                                // The remaining amount starts from ExtractNumber applied to the
                                // tile's quantity text as it was before the dialog.
                                var remainingQty = ExtractNumber(quantityText);
                                // Links source units to the new label in list order. Each unit
                                // with unused material gets a link record, and its unused amount
                                // is then subtracted from the remainder. The loop stops after
                                // linking the first unit whose amount exceeds the remainder.
                                // Example: remainder 100 and units with 60, 30 and 50 unused. The
                                // first two are linked, leaving 10. The third is linked, and since
                                // 50 > 10 the loop ends.
                                foreach (RenleTro.Velvalin.Core.UnitMaster sourceUnit in this.unitMasters)
                                {
                                    if (sourceUnit.UnusedMaterialAmt > 0)
                                    {
                                        // A link record carries the source unit's InboundUnit and
                                        // the new label number, with zero costs and amounts.
                                        RenleTro.Velvalin.Core.UnitMaster linkUnit = new RenleTro.Velvalin.Core.UnitMaster(this.productionRun.ProdRun, Conversions.ToLong(sourceUnit.InboundUnit), Conversions.ToLong(label.LabelNum), decimal.Zero, decimal.Zero, "", 0, this.mMachineCenter.InputQuantityUnit, "", 0, this.mMachineCenter.MachineCenter, "", "");
                                        if (!this.coreClient.UnitMaster_Insert(linkUnit, ref insertResponse))
                                        {
                                            BigMessageBox.Show(AppResources.ResourceLookup.GetString(22426) + insertResponse.ErrMsg, AppResources.ResourceLookup.GetString(6308), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                                            AppLogger.LogMsg(LogLevel.ERROR, AppResources.ResourceLookup.GetString(22518), insertResponse.ErrMsg);
                                            return;
                                        }
                                    }

                                    // This check comes after the insert, so the unit that covers
                                    // the rest of the amount is still linked before the loop ends.
                                    if (sourceUnit.UnusedMaterialAmt > remainingQty)
                                    {
                                        break;
                                    }
                                    // The checked subtraction throws OverflowException on
                                    // overflow, which is caught below.
                                    remainingQty = checked(remainingQty - sourceUnit.UnusedMaterialAmt);
                                }
                                if (ticketForm.mEvermarkLabel.FGDetails != null)
                                {
                                    // Copies the label number onto every detail row so the logged
                                    // details carry the same number as the label.
                                    for (int i = 0; i < ticketForm.mEvermarkLabel.FGDetails.Count; i++)
                                    {
                                        ticketForm.mEvermarkLabel.FGDetails[i].LabelNum = ticketForm.mEvermarkLabel.LabelNum;
                                    }
                                }
                                CoreResponse logInsertResponse = null;
                                // The call's own return value is ignored. Success is judged only
                                // from logInsertResponse.IsError below.
                                this.coreClient.TicketLog_Insert(ticketForm.mEvermarkLabel, ref logInsertResponse);
                                // A mismatch between the dialog's number and the assigned number
                                // is only logged. Processing continues with both values.
                                if (ticketForm.mEvermarkLabel.LabelNum != label.LabelNum)
                                {
                                    AppLogger.LogMsg(LogLevel.FATAL, AppResources.ResourceLookup.GetString(22612), ticketForm.mEvermarkLabel.LabelNum, label.LabelNum);
                                }
                                if (!logInsertResponse.IsError)
                                {
                                    // The printed format is built from the dialog's label, not the
                                    // queued one.
                                    string labelFormat = BuildVelvalinLabel(ticketForm.mEvermarkLabel);
                                    this.labelPrinter.SendLabelFormat(labelFormat);
                                    // Reset to zero before the usage update. Whatever the field
                                    // holds afterwards is subtracted from the unit's cost when the
                                    // label is excluded from inbound units.
                                    this.deductedMaterialCost = default(decimal);
                                    var excludedFromInbound = false;
                                    this.printedLabelList.Add(ticketForm.mEvermarkLabel.LabelNum);
                                    // An item code containing the configured text keeps the label
                                    // out of inboundUnitList and marks it as excluded, which
                                    // changes the usage update and the cost adjustment below.
                                    if (!ticketForm.mEvermarkLabel.ItemCode.Contains(AppResources.ResourceLookup.GetString(6176)))
                                    {
                                        this.inboundUnitList.Add(ticketForm.mEvermarkLabel.LabelNum);
                                    }
                                    else
                                    {
                                        excludedFromInbound = true;
                                    }
                                    // Green and checked mark the tile as printed.
                                    tile.AppearanceItem.Normal.BackColor = Color.DarkGreen;
                                    tile.Checked = true;
                                    // For two machine center values, when Ply is set, PlyLFValue
                                    // is the number before the first separator in Ply times LF,
                                    // rounded. Example: a leading part of "3" and LF of "120"
                                    // gives 360. If the separator is missing, Substring receives
                                    // -1 and throws, which is caught below.
                                    if ((this.mMachineCenter.MachineCenter == AppResources.ResourceLookup.GetString(4780) | this.mMachineCenter.MachineCenter == AppResources.ResourceLookup.GetString(4788)) & !string.IsNullOrEmpty(label.Ply))
                                    {
                                        this.PlyLFValue = (checked((int)(Math.Round(Conversions.ToDouble(label.Ply.Substring(0, label.Ply.IndexOf(AppResources.ResourceLookup.GetString(6244)))) * Conversions.ToDouble(label.LF)))));
                                    }
                                    // Rebuilt on every print. Add throws if two units share the
                                    // same InboundUnit.
                                    this.MultipleInboundMatPull = new Dictionary<string, string>();
                                    foreach (RenleTro.Velvalin.Core.UnitMaster unit in this.unitMasters)
                                    {
                                        this.MultipleInboundMatPull.Add(unit.InboundUnit, unit.TotalMaterialCost.ToString());
                                    }
                                    // TotalOutput accumulates across prints in the output unit.
                                    // Example: 500 plus a BF of 120 shows 620. Other unit values
                                    // leave the total and usage unchanged.
                                    if (this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(3970))
                                    {
                                        this.TotalOutput = this.TotalOutput + Conversions.ToInteger(ticketForm.mEvermarkLabel.BF);
                                        this.lblUMUsed.Text = AppResources.ResourceLookup.GetString(15576) + TotalOutput.ToString() + AppResources.ResourceLookup.GetString(6244) + this.mMachineCenter.OutputQuantityUnit;
                                        this.UpdateMaterialUsage(true, Conversions.ToInteger(ticketForm.mEvermarkLabel.BF), null, excludedFromInbound);
                                    }
                                    else if (this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(3948) | this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(6184))
                                    {
                                        this.TotalOutput = this.TotalOutput + Conversions.ToInteger(ticketForm.mEvermarkLabel.LF);
                                        this.lblUMUsed.Text = AppResources.ResourceLookup.GetString(15576) + TotalOutput.ToString() + AppResources.ResourceLookup.GetString(6244) + this.mMachineCenter.OutputQuantityUnit;
                                        this.UpdateMaterialUsage(true, Conversions.ToInteger(ticketForm.mEvermarkLabel.LF), null, excludedFromInbound);
                                    }
                                    // For an excluded label, the unit's total cost is reduced by
                                    // the deducted amount and its per-unit cost is recomputed.
                                    // Zero unused material gives a per-unit cost of zero. A failed
                                    // update is reported but does not stop the remaining steps.
                                    if (excludedFromInbound)
                                    {
                                        unitMaster.TotalMaterialCost = decimal.Subtract(unitMaster.TotalMaterialCost, this.deductedMaterialCost);
                                        unitMaster.UMCost = unitMaster.UnusedMaterialAmt == 0 ? decimal.Zero : decimal.Divide(unitMaster.TotalMaterialCost, new decimal(unitMaster.UnusedMaterialAmt));
                                        CoreResponse updateResponse = null;
                                        if (!this.coreClient.UnitMaster_Update(unitMaster, ref updateResponse))
                                        {
                                            BigMessageBox.Show(AppResources.ResourceLookup.GetString(15848), AppResources.ResourceLookup.GetString(6308), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                                            AppLogger.LogMsg(LogLevel.ERROR, AppResources.ResourceLookup.GetString(15956), updateResponse?.ErrMsg);
                                        }
                                    }
                                    // Clears PlyLFValue after the usage update, so the ply value
                                    // applies only to this label's processing.
                                    if ((this.mMachineCenter.MachineCenter == AppResources.ResourceLookup.GetString(4780) | this.mMachineCenter.MachineCenter == AppResources.ResourceLookup.GetString(4788)) & !string.IsNullOrEmpty(label.Ply))
                                    {
                                        this.PlyLFValue = 0;
                                    }
                                    // Shows the assigned number on the tile, but only if the tile
                                    // has a first element.
                                    if (tile.Elements.Count > 0)
                                    {
                                        tile.Elements[0].Text = label.LabelNum;
                                    }
                                    // Rebuilds the quantity text from the label's LF or BF plus a
                                    // unit suffix. For other unit values, the text read before the
                                    // dialog is kept.
                                    if (this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(3948))
                                    {
                                        quantityText = label.LF + AppResources.ResourceLookup.GetString(3958);
                                    }
                                    else if (this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(6184))
                                    {
                                        quantityText = label.LF + AppResources.ResourceLookup.GetString(20094);
                                    }
                                    else if (this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(3970))
                                    {
                                        quantityText = label.BF + AppResources.ResourceLookup.GetString(3982);
                                    }
                                    // Updates the second element if it exists and otherwise
                                    // appends a centered one, so the tile always ends with a
                                    // quantity line.
                                    if (tile.Elements.Count > 1)
                                    {
                                        tile.Elements[1].Text = quantityText;
                                    }
                                    else
                                    {
                                        TileItemElement element = new TileItemElement();
                                        element.Text = quantityText;
                                        element.TextAlignment = TileItemContentAlignment.MiddleCenter;
                                        tile.Elements.Add(element);
                                    }
                                    tile.AppearanceItem.Normal.Font = new Font(AppResources.ResourceLookup.GetString(15092), 11f, FontStyle.Regular);
                                    // The tile keeps the queued label instance, not the dialog's
                                    // copy.
                                    tile.Tag = label;
                                    // Once removed from PrintQueue, the label no longer matches,
                                    // so a later click on this tile takes the lookup-and-reprint
                                    // path.
                                    this.PrintQueue.Remove(label);
                                    // Recomputed after the queue change, so the cost reflects the
                                    // label just printed.
                                    this.UpdateOutboundCost();
                                }
                                else
                                {
                                    // The unit and link records inserted above remain, but the
                                    // label is not printed and the tile is not updated.
                                    AppLogger.LogMsg(LogLevel.FATAL, AppResources.ResourceLookup.GetString(22768), logInsertResponse.ErrMsg);
                                    BigMessageBox.Show(AppResources.ResourceLookup.GetString(22828) + logInsertResponse.ErrMsg, AppResources.ResourceLookup.GetString(6308), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                }
                            }
                            else
                            {
                                // Swaps any recorded dialog results into PrintQueue and refreshes
                                // the tile's quantity text from the queued label.
                                foreach (KeyValuePair<VelvalinLabel, VelvalinLabel> pair in editedLabels)
                                {
                                    this.PrintQueue.Remove(pair.Key);
                                    this.PrintQueue.Add(pair.Value);
                                }
                                // Builds the same unit-specific quantity text as the print path.
                                if (this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(3948))
                                {
                                    quantityText = label.LF + AppResources.ResourceLookup.GetString(3958);
                                }
                                else if (this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(6184))
                                {
                                    quantityText = label.LF + AppResources.ResourceLookup.GetString(20094);
                                }
                                else if (this.mMachineCenter.OutputQuantityUnit == AppResources.ResourceLookup.GetString(3970))
                                {
                                    quantityText = label.BF + AppResources.ResourceLookup.GetString(3982);
                                }
                                if (tile.Elements.Count > 1)
                                {
                                    tile.Elements[1].Text = quantityText;
                                }
                                else
                                {
                                    TileItemElement element = new TileItemElement();
                                    element.Text = quantityText;
                                    element.TextAlignment = TileItemContentAlignment.MiddleCenter;
                                    tile.Elements.Add(element);
                                }
                            }
                        }
                    }
                }
                if (!found)
                {
                    // Uses the tile's label text, or the current label number when that text is
                    // empty.
                    string labelNum = labelText;
                    if (string.IsNullOrEmpty(labelText))
                    {
                        labelNum = Conversions.ToString(this.CurrentLabelNum);
                    }
                    CoreTicketLogResponse lookupResponse = null;
                    // Tries a six-digit number first and then five digits. For example, "42" is
                    // tried as "000042" and then "00042". PadLeft never shortens the text, so
                    // longer numbers are sent unchanged both times.
                    this.coreClient.TicketLog_GetByLabelNum(labelNum.PadLeft(6, '0'), ref lookupResponse);
                    if (!lookupResponse.IsError && lookupResponse.TicketResponse != null)
                    {
                        // Opens the found ticket with the first flag true and edit mode off.
                        using (FrmTicket ticketForm = new FrmTicket(this, lookupResponse.TicketResponse, true, false, false, tile, false))
                        {
                            if (ticketForm.ShowDialog() == DialogResult.OK)
                            {
                                // On OK, reprints the ticket exactly as it was looked up. Nothing
                                // is written back to the service.
                                string labelFormat = BuildVelvalinLabel(lookupResponse.TicketResponse);
                                this.labelPrinter.SendLabelFormat(labelFormat);
                            }
                        }
                    }
                    else
                    {
                        // Reuses lookupResponse, which the second call overwrites through the ref
                        // parameter.
                        this.coreClient.TicketLog_GetByLabelNum(labelNum.PadLeft(5, '0'), ref lookupResponse);
                        if (!lookupResponse.IsError && lookupResponse.TicketResponse != null)
                        {
                            using (FrmTicket ticketForm = new FrmTicket(this, lookupResponse.TicketResponse, true, false, false, tile, false))
                            {
                                if (ticketForm.ShowDialog() == DialogResult.OK)
                                {
                                    string labelFormat = BuildVelvalinLabel(lookupResponse.TicketResponse);
                                    this.labelPrinter.SendLabelFormat(labelFormat);
                                }
                            }
                        }
                        else
                        {
                            // Shown when neither width finds a ticket. The message includes the
                            // label number and the service's error text.
                            BigMessageBox.Show(AppResources.ResourceLookup.GetString(22906) + labelNum + AppResources.ResourceLookup.GetString(14676) + lookupResponse.ErrMsg, AppResources.ResourceLookup.GetString(6308), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions whose message contains the configured text are dropped without a
                // message or log entry. All others are shown to the user and logged.
                if (!ex.Message.Contains(AppResources.ResourceLookup.GetString(22974)))
                {
                    BigMessageBox.Show(AppResources.ResourceLookup.GetString(21498) + ex.Message, AppResources.ResourceLookup.GetString(6308), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    AppLogger.LogMsg(LogLevel.ERROR, AppResources.ResourceLookup.GetString(23000), ex.Message);
                }
            }
        }
    }
}
