/*
 * Tests the CoreClient database calls against the emptied test database. They cover finding the
 * highest label number per direction, reading a ticket back with its FG rows, finding unit master
 * rows by inbound and outbound unit, and the error codes left in the response when a call fails.
 * Each test starts from Station.Reset, which truncates the tables and returns a fresh client.
 */
using RenleTro.Velvalin.Core;
using Xunit;

namespace UnitMaster.Tests
{
    public class CoreClientTests
    {
        [Fact]
        public void HighestLabelNumIsNumericPerDirectionAndAnEmptyLogAnswersNoTickets()
        {
            var client = Station.Reset();
            CoreTicketLogResponse response = null;
            // On an empty log the call returns false and sets NoTickets rather than leaving the
            // response unset.
            Assert.False(client.TicketLog_GetHighestLabelNum("IN", ref response));
            Assert.Equal(ErrorCode.NoTickets, response.ErrCode);

            CoreResponse insert = null;
            // A text comparison would rank "99" above "000100", so expecting "000100" checks that
            // numbers compare by value. The OUT row "000500" checks that other directions are left
            // out.
            foreach (var (labelNum, direction) in new[] { ("99", "IN"), ("000100", "IN"), ("000500", "OUT") })
            {
                client.TicketLog_Insert(new VelvalinLabel { LabelNum = labelNum, Direction = direction }, ref insert);
            }
            Assert.True(client.TicketLog_GetHighestLabelNum("IN", ref response));
            Assert.Equal("000100", response.LabelNum);
        }

        [Fact]
        public void TicketReadBackByItsNumberCarriesItsFGRows()
        {
            var client = Station.Reset();
            CoreResponse insert = null;
            client.TicketLog_Insert(new VelvalinLabel { LabelNum = "000007", LF = "120", Ply = "2L", Type = "FG", FGDetails = { new FGDetail { LabelNum = "000007", Length = "16" }, new FGDetail { LabelNum = "000007", Length = "8" } } }, ref insert);
            client.TicketLog_Insert(new VelvalinLabel { LabelNum = "000008", FGDetails = { new FGDetail { LabelNum = "000008", Length = "20" } } }, ref insert);

            CoreTicketLogResponse response = null;
            Assert.True(client.TicketLog_GetByLabelNum("000007", ref response));
            Assert.Equal(("120", "2L", "FG"), (response.TicketResponse.LF, response.TicketResponse.Ply, response.TicketResponse.Type));
            Assert.Equal(new[] { "16", "8" }, response.TicketResponse.FGDetails.ConvertAll(detail => detail.Length));
            // Lookup is by the exact text, so "7" does not match "000007".
            Assert.False(client.TicketLog_GetByLabelNum("7", ref response));
            Assert.Equal(ErrorCode.NotFound, response.ErrCode);
        }

        [Fact]
        public void UnitMastersAreFoundByInboundAndOutboundUnit()
        {
            var client = Station.Reset();
            Station.Inbound(client, 42, 50m, 100);
            CoreResponse insert = null;
            client.UnitMaster_Insert(new RenleTro.Velvalin.Core.UnitMaster("R1", 7, 42, 0m, 0m, "", 0, "", "", 0, "", "", ""), ref insert);

            CoreUnitMasterResponse response = null;
            Assert.True(client.UnitMaster_GetByInboundAndOutboundUnit(42, 42, ref response));
            var own = Assert.Single(response.UnitMasterList);
            // Station.Inbound stores unit 42 as its own inbound and outbound unit, with cost 50
            // and 100 unused, so the row reads back as "42", "42", 50 and 100.
            Assert.Equal(("42", "42", 50m, 100), (own.InboundUnit, own.OutboundUnit, own.TotalMaterialCost, own.UnusedMaterialAmt));
            Assert.True(client.UnitMaster_GetByInboundAndOutboundUnit(7, 42, ref response));
            Assert.Equal("R1", Assert.Single(response.UnitMasterList).ProdRun);
            // Swapping the arguments finds nothing, so the first argument is matched only to the
            // inbound unit and the second only to the outbound unit.
            Assert.True(client.UnitMaster_GetByInboundAndOutboundUnit(42, 7, ref response));
            Assert.Empty(response.UnitMasterList);
        }

        [Fact]
        public void RefusedCallsFillTheResponseWithoutThrowing()
        {
            // Nothing is expected to listen on port 1, and the two-second timeout keeps the
            // failure quick. The call must still return false and report DatabaseError with a
            // message instead of throwing.
            var client = new CoreClient("Host=localhost;Port=1;Username=velvalin;Password=velvalin;Database=velvalin_test;Timeout=2");
            CoreResponse response = null;
            Assert.False(client.TicketLog_Insert(new VelvalinLabel { LabelNum = "1" }, ref response));
            Assert.Equal((true, ErrorCode.DatabaseError), (response.IsError, response.ErrCode));
            Assert.False(string.IsNullOrEmpty(response.ErrMsg));

            var missing = new RenleTro.Velvalin.Core.UnitMaster("R1", 1, 2, 0m, 0m, "", 0, "", "", 0, "", "", "");
            // Updating a row that the truncated table does not hold gives NotFound, not
            // DatabaseError.
            Assert.False(Station.Reset().UnitMaster_Update(missing, ref response));
            Assert.Equal(ErrorCode.NotFound, response.ErrCode);
        }
    }
}
