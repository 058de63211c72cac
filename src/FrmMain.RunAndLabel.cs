/*
 * Spreads a production run's pulled inbound material over its unit masters as cost, recomputes how
 * much material is left from the inbound units and the outbound tiles, and turns a VelvalinLabel
 * into printer command text. UpdateOutboundCost and checkIfProdRunWasExitedWithUnits read form
 * state (inboundUnitList, MultipleInboundMatPull, productionRun, unitMasters, tgOutbound) and
 * reach the database through coreClient. BuildVelvalinLabel picks one of two layouts by Direction
 * and passes every value through SafeReplace before it enters the template. Each public method
 * catches its own exceptions and logs them instead of throwing.
 */
using Microsoft.VisualBasic.CompilerServices;

using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors;

using RenleTro.Logger;
using RenleTro.Velvalin.Core;
using App = RenleTro.Velvalin.Core.App;

namespace GalriTec.Velvalin.UnitMaster
{
    public partial class FrmMain
    {
        /// <summary>
        /// Splits the summed MultipleInboundMatPull values across the unit masters of
        /// inboundUnitList in proportion to each one's UnusedMaterialAmt, then writes
        /// TotalMaterialCost and UMCost back. Example: pulls "120" and "80" give 200. Units with 30
        /// and 70 unused get shares 0.3 and 0.7, so TotalMaterialCost is 60.00 and 140.00, and
        /// UMCost is 60 / 30 = 2.00 and 140 / 70 = 2.00.
        /// </summary>
        public void UpdateOutboundCost()
        {
            try
            {
                decimal TotalInboundMatPulled = 0;
                int TotalMaterialUsedInline = 0;
                List<RenleTro.Velvalin.Core.UnitMaster> NewUnitMasters = new();
                Dictionary<string, decimal> InBoundPercentageDict = new();

                // Work is done only when there is more than one inbound unit or more than one pull
                // entry; with one of each, or none, the method changes nothing.
                if (inboundUnitList.Count > 1 | MultipleInboundMatPull.Count > 1)
                {
                    // Compute Total for the production run
                    foreach (string thisMat in MultipleInboundMatPull.Values)
                    {
                        TotalInboundMatPulled = new decimal(Convert.ToDouble(TotalInboundMatPulled) + Conversions.ToDouble(thisMat));
                    }

                    // Get the new Unit Master
                    foreach (var value in inboundUnitList)
                    {
                        // Leading zeros are trimmed before conversion to long, so "000123" is
                        // looked up as 123. The same number is passed as both inbound and outbound
                        // unit, so only a unit master whose two unit numbers are equal is found.
                        var label = value.TrimStart('0');
                        CoreUnitMasterResponse NewResp = null;
                        // The call always creates the response, even on failure, so IsError can be
                        // read, and & evaluates both sides. A unit with no row or a failed read is
                        // skipped, and when several rows match only the first is used.
                        if (coreClient.UnitMaster_GetByInboundAndOutboundUnit(Conversions.ToLong(label), Conversions.ToLong(label), ref NewResp) & !NewResp.IsError && NewResp.UnitMasterList != null && NewResp.UnitMasterList.Count > 0)
                        {
                            NewUnitMasters.Add(NewResp.UnitMasterList[0]);
                        }
                    }

                    // get the sum of the unused material
                    foreach (var NewMaster in NewUnitMasters)
                    {
                        // The divisor for the shares is the sum of UnusedMaterialAmt over the
                        // units found.
                        TotalMaterialUsedInline = TotalMaterialUsedInline + NewMaster.UnusedMaterialAmt;
                    }

                    // compute the what percentage every unit uses 
                    foreach (var NewMaster in NewUnitMasters)
                    {
                        // Keys are OutboundUnit, so two found units with the same OutboundUnit
                        // make Add throw; the catch logs it before any cost is written. A zero
                        // total gives every unit a share of zero instead of dividing by zero.
                        InBoundPercentageDict.Add(NewMaster.OutboundUnit, TotalMaterialUsedInline == 0 ? decimal.Zero : new decimal(Conversions.ToDouble(NewMaster.UnusedMaterialAmt) / TotalMaterialUsedInline));
                    }

                    // assign the costs
                    foreach (var NewMaster in NewUnitMasters)
                    {
                        // Each cost is rounded to two decimals on its own, so the rounded costs
                        // may not add up exactly to the pulled total. For example, 100 split three
                        // equal ways gives 33.33 each, 99.99 in all.
                        NewMaster.TotalMaterialCost = Math.Round(decimal.Multiply(TotalInboundMatPulled, InBoundPercentageDict[NewMaster.OutboundUnit]), 2);
                        // UMCost is the unit's cost per unused amount, rounded to two decimals; a
                        // unit with nothing unused gets zero.
                        NewMaster.UMCost = NewMaster.UnusedMaterialAmt == 0 ? decimal.Zero : Math.Round(decimal.Divide(NewMaster.TotalMaterialCost, NewMaster.UnusedMaterialAmt), 2);

                        CoreResponse VResponse = null;
                        // Units are written one by one, and the first failed update logs and
                        // returns. Units updated before it keep their new costs, and those after
                        // it keep the old ones.
                        if (coreClient.UnitMaster_Update(NewMaster, ref VResponse) == false | VResponse.IsError)
                        {
                            AppLogger.LogMsg(LogLevel.ERROR, $@"Could not update unit master costs for unit number: {NewMaster.OutboundUnit}, reason: {VResponse.ErrMsg}");
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogMsg(LogLevel.CRITICAL, @"Could not update unit master costs to the DB, reason: {0}", ex.Message);

            }
        }

        /// <summary>
        /// Replays the units already recorded on productionRun. Each inbound unit in its comma list
        /// goes to AddMaterialToAmount and each outbound unit to RemoveMaterialFromAmount. Then,
        /// for the two listed machine centers only, MaterialAmtLeft is recomputed from unitMasters
        /// and the outbound tiles and shown.
        /// </summary>
        public void checkIfProdRunWasExitedWithUnits()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(productionRun.InboundUnits)) // add inbound unit materials
                {
                    // Empty entries from leading, trailing or doubled commas are skipped below.
                    // Inbound numbers are padded to six digits ("123" becomes "000123"), while
                    // outbound numbers are passed unchanged.
                    var UnitNumbers = productionRun.InboundUnits.Split(',').ToList(); // get each inbound unit here
                    foreach (var unit in UnitNumbers)
                    {
                        if (!string.IsNullOrWhiteSpace(unit))
                        {
                            AddMaterialToAmount(unit.PadLeft(6, '0'));

                        }

                    }
                }

                if (!string.IsNullOrWhiteSpace(productionRun.OutboundUnits)) // remove outbound units materials
                {
                    var UnitNumbers = productionRun.OutboundUnits.Split(',').ToList(); // get each outbound unit here
                    foreach (var unit in UnitNumbers)
                    {
                        if (!string.IsNullOrWhiteSpace(unit))
                        {
                            RemoveMaterialFromAmount(unit);
                        }
                    }
                }

                // Only these two machine-center values recompute MaterialAmtLeft; on any other
                // station the method ends after the add and remove calls.
                if (mMachineCenter.MachineCenter == "00-000/0000-00-STTIM1" | mMachineCenter.MachineCenter == "00-000/0000-00-SEVIM1") // only calculate for sawtrimmer and scanner
                {
                    MaterialAmtLeft = 0;
                    // The total is the sum of UnusedMaterialAmt over unitMasters plus each tile's
                    // quantity, which is the number before the first "L" in the tile's second
                    // element, rounding after every tile. Text with no "L" makes Substring throw;
                    // the catch logs it, MaterialAmtLeft stays 0 and ShowMaterialLeft is not
                    // reached. Example: 300 + 200 unused plus a tile reading "10L" gives 510.
                    var TotalQty = 0;

                    // compute the total of inbound units used in this production run
                    foreach (RenleTro.Velvalin.Core.UnitMaster InboundUnit in unitMasters)
                        TotalQty = TotalQty + InboundUnit.UnusedMaterialAmt;

                    // calculate the already produced units in the outbound queue
                    foreach (TileItem outboundElement in tgOutbound.Items)
                        TotalQty = Conversions.ToInteger(Math.Round(TotalQty + Conversions.ToDouble(outboundElement.Elements[1].Text.Substring(0, outboundElement.Elements[1].Text.IndexOf("L")))));

                    // subtract the number of units that belong to the production run
                    CoreTicketLogResponse SelTicketLogResponse = null;
                    // Each tile whose ticket is found then subtracts its quantity times the number
                    // before "L" in the ticket's Ply. Continuing the example, Ply "3L" subtracts
                    // round(10 × 3) = 30, leaving 480.
                    foreach (TileItem outboundElement in tgOutbound.Items)
                    {
                        var OutboundQty = 0;
                        // The response is replaced on every call. TicketResponse is null both when
                        // no ticket has that label number and when the read fails, so such a tile
                        // subtracts nothing.
                        coreClient.TicketLog_GetByLabelNum(outboundElement.Elements[0].Text, ref SelTicketLogResponse);
                        if (SelTicketLogResponse.TicketResponse is not null)
                        {
                            OutboundQty = Conversions.ToInteger(Math.Round(Conversions.ToDouble(outboundElement.Elements[1].Text.Substring(0, outboundElement.Elements[1].Text.IndexOf("L"))) * Conversions.ToDouble(SelTicketLogResponse.TicketResponse.Ply.Substring(0, SelTicketLogResponse.TicketResponse.Ply.IndexOf("L")))));
                            TotalQty = TotalQty - OutboundQty;
                        }
                    }

                    // The result is never negative: more outbound than inbound material clamps to
                    // zero.
                    MaterialAmtLeft = TotalQty;
                    if (MaterialAmtLeft < 0)
                    {
                        MaterialAmtLeft = 0;
                    }

                    ShowMaterialLeft();
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogMsg(LogLevel.CRITICAL, @"Could not open production run, reason: {0}", ex.Message);

            }
        }

        /// <summary>
        /// Returns the printer command text for a label. Labels whose Direction is "Outbound" use
        /// TEMPLATE_VelvalinLabel; any other Direction, null included, uses the FG layout from
        /// TEMPLATE_VelvalinFGLabel with detail rows and a footer. Both layouts append LabelLength
        /// and text chosen by Type, then fill the template's numbered placeholders in one final
        /// string.Format. Any exception, a null ItemCode included, is logged and null is returned,
        /// so callers get null rather than an exception.
        /// </summary>
        public string BuildVelvalinLabel(VelvalinLabel VelvalinLabel)
        {
            try
            {
                string sTemplate;
                // Only the exact, case-sensitive "Outbound" gets the first layout.
                switch (VelvalinLabel.Direction ?? "")
                {
                    case "Outbound":
                        {
                            // based on whether the label is FG or g
                            sTemplate = TEMPLATE_VelvalinLabel + "," + App.Configuration.LabelLength;


                            // based on whether there is inverse material
                            if (VelvalinLabel.ItemCode.ToLower().Contains("invrs"))
                            {
                                // An item code containing "invrs" in any letter case adds an
                                // inverse-material field to the template.
                                sTemplate = sTemplate + ", the^FD INVERSE MATERIAL^FS";
                            }

                            // Every suffix, the default included, ends in \"}}. In a string.Format
                            // template, }} is an escaped brace, so after the final Format the text
                            // ends in "}.
                            switch (VelvalinLabel.Type ?? "")
                            {
                                case "G":
                                    {
                                        sTemplate += " - Green Material\"}}";
                                        break;
                                    }

                                case "DRY":
                                    {
                                        sTemplate += " - Dry Material\"}}";
                                        break;
                                    }

                                case "FG":
                                    {
                                        sTemplate += " - Fin. Good\"}}";
                                        break;
                                    }

                                case "GGL":
                                    {
                                        sTemplate += " - Grade G Lumber\"}}";
                                        break;
                                    }

                                case "GLGB":
                                    {
                                        sTemplate += " - Grade Loose Gas Bottoms\"}}";
                                        break;
                                    }

                                case "Pulpchips":
                                    {
                                        sTemplate += " - Pulpchips\"}}";
                                        break;
                                    }

                                case "Shavings":
                                    {
                                        sTemplate += " - Shavings\"}}";
                                        break;
                                    }

                                case "W":
                                    {
                                        sTemplate += " - Waste\"}}";
                                        break;
                                    }

                                default:
                                    {
                                        sTemplate += " \"}}";
                                        break;
                                    }
                            }

                            // Placeholders map to this argument order: {0} LabelNum, {1} ItemCode,
                            // {2} ProductSize, {3} LF, {4} BF, {5} PC, {6} Lengths, {7} Vendor,
                            // {8} WorkCenter, {9} CountedBy, {10} DateField, {11} Type and {12}
                            // Ply. A placeholder above {12} throws FormatException, and the method
                            // returns null.
                            return string.Format(sTemplate, SafeReplace(VelvalinLabel.LabelNum), SafeReplace(VelvalinLabel.ItemCode), SafeReplace(VelvalinLabel.ProductSize), SafeReplace(VelvalinLabel.LF), SafeReplace(VelvalinLabel.BF), SafeReplace(VelvalinLabel.PC), SafeReplace(VelvalinLabel.Lengths), SafeReplace(VelvalinLabel.Vendor), SafeReplace(VelvalinLabel.WorkCenter),
                                SafeReplace(VelvalinLabel.CountedBy), SafeReplace(VelvalinLabel.DateField), SafeReplace(VelvalinLabel.Type), SafeReplace(VelvalinLabel.Ply));
                        }

                    default:
                        {
                            // based on whether the label is FG or g
                            sTemplate = TEMPLATE_VelvalinFGLabel + "," + App.Configuration.LabelLength;

                            // based on whether there is inverse material
                            if (VelvalinLabel.ItemCode.ToLower().Contains("invrs"))
                            {
                                sTemplate = sTemplate + "the^FD INVERSE MATERIAL^FS";
                            }

                            // These are the Y positions of the footer fields; they move down 45
                            // for each detail row past the fourth.
                            int ticketLength1 = 720;
                            int ticketLength2 = 738;
                            int ticketLength3 = 710;
                            int ticketLabel1 = 720;
                            int ticketLabel2 = 738;
                            int ticketLabel3 = 710;
                            int lengthTop = 770;

                            // Y positions of the next detail row: Length and LF print at barcode1,
                            // and Pieces prints 20 lower at barcode2.
                            int barcode1 = 485, barcode2 = 505; //Normal barcode position
                            // Without FG details, neither the heading nor any row is added, and
                            // the footer stays at its starting positions.
                            if (VelvalinLabel.FGDetails is not null && VelvalinLabel.FGDetails.Count > 0)
                            {
                                sTemplate += "^FO190,210^AE,28^FDFin. Good lengths^FS";
                                int rowCount = 0;
                                foreach (var detail in VelvalinLabel.FGDetails)
                                {
                                    // Each row is formatted here with its own arguments ({0}
                                    // barcode1, {1} Length, {2} barcode2, {3} Pieces, {4} LF), so
                                    // these numbers are not the outer template's placeholders. The
                                    // finished row text is then appended to sTemplate.
                                    string lengthDetail = string.Format(@"^FO10,{0}^AE,22^FD{1}^FS " + @"^FO200,{0}^AE,22^FD{4}^FS" + @"^FO385,{2}^AE,22^FD{3}^FS", SafeReplace(Conversions.ToString(barcode1)), SafeReplace(detail.Length), SafeReplace(Conversions.ToString(barcode2)), SafeReplace(detail.Pieces), SafeReplace(detail.LF));
                                    sTemplate += "," + lengthDetail;
                                    rowCount += 1;
                                    // move to the next row; shift the footer down once more than four rows are listed
                                    barcode1 += 45;
                                    barcode2 += 45;
                                    // Example: with six rows, the rows print at y 485, 530, 575,
                                    // 620, 665 and 710. Rows five and six each push the footer
                                    // down 45, so ticketLabel1 goes from 720 to 810 and lengthTop
                                    // from 770 to 860.
                                    if (rowCount > 4)
                                    {
                                        ticketLength1 += 45;
                                        ticketLength2 += 45;
                                        ticketLength3 += 45;

                                        ticketLabel1 += 45;
                                        ticketLabel2 += 45;
                                        ticketLabel3 += 45;
                                        lengthTop += 45;
                                    }
                                }
                            }

                            // The header text is also formatted on its own: {0} CountedBy, {1}
                            // DateField, {2} LabelNum, {6} to {8} ticketLabel1 to ticketLabel3,
                            // and {9} lengthTop. This way the footer rows follow the positions
                            // moved above.
                            string headers = string.Format(@"^FO10,255^AE,20^FDQuantity^FS^FO190,255^AE,20^FDLength^FS^FO370,255^AE,20^FDLF^FS^FO550,255^AE,20^FDPieces^FS^FO730,250^GB2,120,3^FS^FO0,380^GB750,2,3^FS" +
                                @"^FO10,{6}^AE,18^FDDate^FS^FO190,{6}^AE,18^FDBarcode^FS^FO370,{6}^AE,24^FD^FS^FO550,{6}^AE,24^FD^FS" +
                                @"^FO10,{7}^AE,18^FD{0}^FS^FO190,{7}^AE,18^FD{1}^FS^FO370,{7}^AE,20^FD{2}^FS^FO550,{7}^AE,24^FD^FS" +
                                @"^FO10,{8}^AE,18^FD^FS" +
                                @"^FO190,{8}^AE,18^FD^FS" +
                                @"^FO370,{8}^AE,20^FD^FS" +
                                @"^FO550,{8}^AE,20^FD^FS" +
                                @"^FO10,{9}^AE,24^FDMaterial Used^FS" +
                                @"^FO190,{9}^AE,24^FDWorkcenter^FS" +
                                @"^FO370,{9}^AE,24^FD^FS" +
                                @"^FO550,{9}^AE,24^FD^FS",
                                SafeReplace(VelvalinLabel.CountedBy), SafeReplace(VelvalinLabel.DateField), SafeReplace(VelvalinLabel.LabelNum),
                                SafeReplace(Conversions.ToString(ticketLength1)), SafeReplace(Conversions.ToString(ticketLength2)), SafeReplace(Conversions.ToString(ticketLength3)),
                                SafeReplace(Conversions.ToString(ticketLabel1)), SafeReplace(Conversions.ToString(ticketLabel2)), SafeReplace(Conversions.ToString(ticketLabel3)),
                                SafeReplace(Conversions.ToString(lengthTop)));

                            sTemplate = sTemplate + "," + headers;

                            // This layout names only FG, G and W; every other Type, including the
                            // others the Outbound layout knows, prints Undefined.
                            switch (VelvalinLabel.Type ?? "")
                            {
                                case "FG":
                                    {
                                        sTemplate += "^FO10,510^AE,18^FDType^FS^FO190,510^AE,28^FDFG^FS";
                                        break;
                                    }

                                case "G":
                                    {
                                        sTemplate += "^FO10,510^AE,18^FDType^FS^FO190,510^AE,28^FDGreen Material^FS";
                                        break;
                                    }

                                case "W":
                                    {
                                        sTemplate += "^FO10,510^AE,18^FDType^FS^FO190,510^AE,28^FDWaste^FS";
                                        break;
                                    }

                                default:
                                    {
                                        sTemplate += "^FO10,510^AE,18^FDType^FS^FO190,510^AE,28^FDUndefined^FS";
                                        break;
                                    }
                            }

                            // This layout passes ten values, with WorkCenter at {7}, Type at {8}
                            // and Ply at {9}, so its numbering differs from the Outbound one from
                            // {7} on.
                            return string.Format(sTemplate, SafeReplace(VelvalinLabel.LabelNum), SafeReplace(VelvalinLabel.ItemCode), SafeReplace(VelvalinLabel.ProductSize), SafeReplace(VelvalinLabel.LF), SafeReplace(VelvalinLabel.BF), SafeReplace(VelvalinLabel.PC), SafeReplace(VelvalinLabel.Lengths), SafeReplace(VelvalinLabel.WorkCenter), SafeReplace(VelvalinLabel.Type), SafeReplace(VelvalinLabel.Ply));
                        }

                }
            }
            catch (Exception ex)
            {
                AppLogger.LogMsg(LogLevel.CRITICAL, @"Could not open construct the label, reason: {0}", ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Returns an empty string for null or empty input; otherwise it replaces every ^ and ~
        /// with a dot, so a value cannot add sequences like the ^FO and ^FD commands the templates
        /// use. For example, "A^B~C" becomes "A.B.C".
        /// </summary>
        public string SafeReplace(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                {
                    return string.Empty;
                }
                else
                {
                    return value.Replace('^', '.').Replace('~', '.');
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogMsg(LogLevel.CRITICAL, @"Could not replace bad characters reason: {0}", ex.Message);
            }

            // This line is reached only after an exception from Replace has been logged.
            return null;
        }
    }
}
