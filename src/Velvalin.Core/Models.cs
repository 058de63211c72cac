/*
 * Plain data types passed to and returned from the CoreClient calls. Each call fills a
 * CoreResponse subtype through a ref argument: IsError, ErrMsg and ErrCode say why it failed, and
 * the typed fields carry the rows found. A VelvalinLabel holds the printed and logged fields of
 * one ticket as strings, along with its FGDetail rows. UnitMaster links an inbound unit to an
 * outbound unit with cost and material amounts. ProductionRun and StationMachineCenter describe
 * the run and machine center a station form is opened on.
 */
using System.Collections.Generic;

namespace RenleTro.Velvalin.Core
{
    /// <summary>
    /// The tests expect NoTickets from a highest-label lookup on an empty log, and NotFound from a
    /// lookup or update of a missing row. None is the value a new response starts with.
    /// </summary>
    public enum ErrorCode { None, NoTickets, NotFound, DatabaseError }

    public class CoreResponse
    {
        public bool IsError { get; set; }
        public string ErrMsg { get; set; }
        public ErrorCode ErrCode { get; set; }
    }

    public class CoreTicketLogResponse : CoreResponse
    {
        public string LabelNum { get; set; }
        public VelvalinLabel TicketResponse { get; set; }
    }

    public class CoreUnitMasterResponse : CoreResponse
    {
        public List<UnitMaster> UnitMasterList { get; set; }
    }

    /// <summary>One unit label (a ticket): what is printed and logged in the ticket log.</summary>
    public class VelvalinLabel
    {
        public string Direction { get; set; }
        public string LabelNum { get; set; }
        public string ItemCode { get; set; }
        public string ProductSize { get; set; }
        public string LF { get; set; }
        public string BF { get; set; }
        public string PC { get; set; }
        public string Lengths { get; set; }
        public string Vendor { get; set; }
        public string WorkCenter { get; set; }
        public string CountedBy { get; set; }
        public string DateField { get; set; }
        public string Type { get; set; }
        public string Ply { get; set; }
        /// <summary>
        /// Starts as an empty list so rows can be added at once, and so a collection initializer
        /// such as FGDetails = { ... } adds to it; both would fail if it were set to null.
        /// </summary>
        public List<FGDetail> FGDetails { get; set; } = new List<FGDetail>();
    }

    /// <summary>A finished-good lengths row of a ticket.</summary>
    public class FGDetail
    {
        public string LabelNum { get; set; }
        public string Length { get; set; }
        public string Pieces { get; set; }
        public string LF { get; set; }
    }

    /// <summary>A unit master row: an inbound unit's material going into an outbound unit, with its cost.</summary>
    public class UnitMaster
    {
        /// <summary>
        /// Unit numbers arrive as long and are kept as their plain decimal text. For example, 42
        /// becomes "42" with no zero padding, unlike label numbers such as "000042".
        /// </summary>
        public UnitMaster(string prodRun, long inboundUnit, long outboundUnit, decimal umCost, decimal totalMaterialCost, string status, int unusedMaterialAmt, string uom, string itemCode, int usedMaterialAmt, string machineCenter, string vendor, string poNbr)
        {
            ProdRun = prodRun;
            InboundUnit = inboundUnit.ToString();
            OutboundUnit = outboundUnit.ToString();
            UMCost = umCost;
            TotalMaterialCost = totalMaterialCost;
            Status = status;
            UnusedMaterialAmt = unusedMaterialAmt;
            UOM = uom;
            ItemCode = itemCode;
            UsedMaterialAmt = usedMaterialAmt;
            MachineCenter = machineCenter;
            Vendor = vendor;
            PO_Nbr = poNbr;
        }

        public string ProdRun { get; }
        public string InboundUnit { get; }
        public string OutboundUnit { get; }
        /// <summary>
        /// Only the two cost properties can change after construction; every other value is fixed
        /// by the constructor.
        /// </summary>
        public decimal UMCost { get; set; }
        public decimal TotalMaterialCost { get; set; }
        public string Status { get; }
        public int UnusedMaterialAmt { get; }
        public string UOM { get; }
        public string ItemCode { get; }
        public int UsedMaterialAmt { get; }
        public string MachineCenter { get; }
        public string Vendor { get; }
        public string PO_Nbr { get; }
    }

    /// <summary>A production run: its inbound and outbound units, comma separated.</summary>
    public class ProductionRun
    {
        public string ProdRun { get; set; }
        public string InboundUnits { get; set; }
        public string OutboundUnits { get; set; }
    }

    /// <summary>The machine center this station works for; its quantity units are display texts.</summary>
    public class StationMachineCenter
    {
        public string MachineCenter { get; set; }
        public string InputQuantityUnit { get; set; }
        public string OutputQuantityUnit { get; set; }
    }
}
