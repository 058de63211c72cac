/*
 * Runs every database operation through Execute, which creates a new response, opens a fresh
 * connection for the call, runs the query and turns any exception into a DatabaseError response.
 * Commands take positional parameters named p0, p1 and so on. Ticket rows and their FG detail rows
 * are mapped to objects by reflection over the fixed field lists, and unit masters are mapped by
 * column index.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenleTro.Velvalin.Core
{
    /// <summary>
    /// The Velvalin Core database (PostgreSQL, schema in Schema.sql): ticket log, unit masters and production runs.
    /// Each call fills its response, on success and on failure, and returns whether it succeeded.
    /// </summary>
    public class CoreClient
    {
        /// <summary>
        /// Each entry is used both as a column name and as a property name on the mapped type, so
        /// it must exist in both; every column is read back as text.
        /// </summary>
        private static readonly string[] TicketFields = { "LabelNum", "Direction", "ItemCode", "ProductSize", "LF", "BF", "PC", "Lengths", "Vendor", "WorkCenter", "CountedBy", "DateField", "Type", "Ply" };
        private static readonly string[] DetailFields = { "LabelNum", "Length", "Pieces", "LF" };
        /// <summary>
        /// The column order must match the INSERT parameter order and the reader indexes in
        /// UnitMaster_GetByInboundAndOutboundUnit; changing one means changing all.
        /// </summary>
        private const string UnitMasterColumns = "prodrun, inboundunit, outboundunit, umcost, totalmaterialcost, status, unusedmaterialamt, uom, itemcode, usedmaterialamt, machinecenter, vendor, po_nbr";

        private readonly string connectionString;

        public CoreClient(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public bool TicketLog_GetHighestLabelNum(string direction, ref CoreTicketLogResponse response) => Execute(ref response, (connection, r) =>
        {
            // labelnum is cast to bigint for sorting, so "10" ranks above "9". With no rows,
            // ExecuteScalar returns null and the call fails with NoTickets.
            using (var command = Command(connection, "SELECT labelnum FROM ticket_log WHERE direction = @p0 ORDER BY labelnum::bigint DESC LIMIT 1", direction))
            {
                r.LabelNum = (string)command.ExecuteScalar();
            }
            if (r.LabelNum == null)
            {
                Fail(r, ErrorCode.NoTickets, "No tickets logged for " + direction);
            }
        });

        public bool TicketLog_GetByLabelNum(string labelNum, ref CoreTicketLogResponse response) => Execute(ref response, (connection, r) =>
        {
            // Details are read only when the ticket exists, and LabelNum is set only on success.
            r.TicketResponse = Read<VelvalinLabel>(connection, "ticket_log", TicketFields, labelNum).FirstOrDefault();
            if (r.TicketResponse == null)
            {
                Fail(r, ErrorCode.NotFound, "No ticket with label number " + labelNum);
                return;
            }
            r.LabelNum = labelNum;
            r.TicketResponse.FGDetails = Read<FGDetail>(connection, "ticket_log_fg_detail", DetailFields, labelNum);
        });

        public bool TicketLog_Insert(VelvalinLabel label, ref CoreResponse response) => Execute(ref response, (connection, r) =>
        {
            // If an insert throws, the transaction is disposed without Commit and rolled back;
            // Execute then records the DatabaseError.
            using (var transaction = connection.BeginTransaction())
            {
                Insert(connection, "ticket_log", TicketFields, label);
                foreach (var detail in label.FGDetails ?? new List<FGDetail>())
                {
                    Insert(connection, "ticket_log_fg_detail", DetailFields, detail);
                }
                transaction.Commit();
            }
        });

        public bool UnitMaster_Insert(UnitMaster unit, ref CoreResponse response) => Execute(ref response, (connection, r) =>
        {
            // InboundUnit and OutboundUnit are strings parsed to long; a non-numeric value throws
            // and comes back as a DatabaseError.
            using (var command = Command(connection, $"INSERT INTO unit_master ({UnitMasterColumns}) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)",
                unit.ProdRun, long.Parse(unit.InboundUnit), long.Parse(unit.OutboundUnit), unit.UMCost, unit.TotalMaterialCost, unit.Status, unit.UnusedMaterialAmt, unit.UOM, unit.ItemCode, unit.UsedMaterialAmt, unit.MachineCenter, unit.Vendor, unit.PO_Nbr))
            {
                command.ExecuteNonQuery();
            }
        });

        public bool UnitMaster_Update(UnitMaster unit, ref CoreResponse response) => Execute(ref response, (connection, r) =>
        {
            // Only umcost and totalmaterialcost change. The row is found by both unit numbers, and
            // when no row matches the call reports NotFound.
            using (var command = Command(connection, "UPDATE unit_master SET umcost = @p0, totalmaterialcost = @p1 WHERE inboundunit = @p2 AND outboundunit = @p3",
                unit.UMCost, unit.TotalMaterialCost, long.Parse(unit.InboundUnit), long.Parse(unit.OutboundUnit)))
            {
                if (command.ExecuteNonQuery() == 0)
                {
                    Fail(r, ErrorCode.NotFound, $"No unit master for inbound unit {unit.InboundUnit} and outbound unit {unit.OutboundUnit}");
                }
            }
        });

        public bool UnitMaster_GetByInboundAndOutboundUnit(long inboundUnit, long outboundUnit, ref CoreUnitMasterResponse response) => Execute(ref response, (connection, r) =>
        {
            // The list is set before the query, so a successful call always returns a list, empty
            // when nothing matches. A NULL in any column makes its Get call throw, which fails the
            // whole call.
            r.UnitMasterList = new List<UnitMaster>();
            using (var command = Command(connection, $"SELECT {UnitMasterColumns} FROM unit_master WHERE inboundunit = @p0 AND outboundunit = @p1", inboundUnit, outboundUnit))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    r.UnitMasterList.Add(new UnitMaster(reader.GetString(0), reader.GetInt64(1), reader.GetInt64(2), reader.GetDecimal(3), reader.GetDecimal(4), reader.GetString(5), reader.GetInt32(6),
                        reader.GetString(7), reader.GetString(8), reader.GetInt32(9), reader.GetString(10), reader.GetString(11), reader.GetString(12)));
                }
            }
        });

        /// <summary>Reads a production run; one the database does not hold yet comes back empty.</summary>
        public ProductionRun ProductionRun_Get(string prodRun, ref CoreResponse response)
        {
            // The run is built before the query, so on a missing row or an error the caller still
            // gets a run with only ProdRun set; the response tells the two cases apart.
            var run = new ProductionRun { ProdRun = prodRun };
            Execute(ref response, (connection, r) =>
            {
                using (var command = Command(connection, "SELECT inboundunits, outboundunits FROM production_run WHERE prodrun = @p0", prodRun))
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        run.InboundUnits = reader.IsDBNull(0) ? null : reader.GetString(0);
                        run.OutboundUnits = reader.IsDBNull(1) ? null : reader.GetString(1);
                    }
                }
            });
            return run;
        }

        public bool ProductionRun_Save(ProductionRun run, ref CoreResponse response) => Execute(ref response, (connection, r) =>
        {
            // Inserts a new run, or overwrites both unit lists of an existing one, keyed by
            // prodrun.
            using (var command = Command(connection, "INSERT INTO production_run (prodrun, inboundunits, outboundunits) VALUES (@p0, @p1, @p2) " +
                "ON CONFLICT (prodrun) DO UPDATE SET inboundunits = EXCLUDED.inboundunits, outboundunits = EXCLUDED.outboundunits", run.ProdRun, run.InboundUnits, run.OutboundUnits))
            {
                command.ExecuteNonQuery();
            }
        });

        private bool Execute<T>(ref T response, Action<NpgsqlConnection, T> work) where T : CoreResponse, new()
        {
            // Every call replaces the caller's response with a new one, so no flag from an earlier
            // call carries over; the return value is the opposite of IsError.
            response = new T();
            try
            {
                using (var connection = new NpgsqlConnection(connectionString))
                {
                    connection.Open();
                    work(connection, response);
                }
            }
            catch (Exception ex)
            {
                Fail(response, ErrorCode.DatabaseError, ex.Message);
            }
            return !response.IsError;
        }

        private static void Fail(CoreResponse response, ErrorCode code, string message)
        {
            response.IsError = true;
            response.ErrCode = code;
            response.ErrMsg = message;
        }

        private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, params object[] values)
        {
            var command = new NpgsqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                // Null values are sent as DBNull, so the parameter still has a value.
                command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        private static void Insert(NpgsqlConnection connection, string table, string[] fields, object item)
        {
            // Table and column names come from the fixed arrays in this class, while values go as
            // parameters. For example, the detail fields give INSERT INTO ticket_log_fg_detail
            // (LabelNum, Length, Pieces, LF) VALUES (@p0, @p1, @p2, @p3).
            var sql = $"INSERT INTO {table} ({string.Join(", ", fields)}) VALUES ({string.Join(", ", fields.Select((field, i) => "@p" + i))})";
            // Each value is the item's property of the same name, read by reflection in field
            // order.
            using (var command = Command(connection, sql, fields.Select(field => item.GetType().GetProperty(field).GetValue(item)).ToArray()))
            {
                command.ExecuteNonQuery();
            }
        }

        private static List<T> Read<T>(NpgsqlConnection connection, string table, string[] fields, string labelNum) where T : new()
        {
            var items = new List<T>();
            // Rows come back ordered by seq. Each column is read as a string, and a NULL sets the
            // property to null.
            using (var command = Command(connection, $"SELECT {string.Join(", ", fields)} FROM {table} WHERE labelnum = @p0 ORDER BY seq", labelNum))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var item = new T();
                    for (int i = 0; i < fields.Length; i++)
                    {
                        typeof(T).GetProperty(fields[i]).SetValue(item, reader.IsDBNull(i) ? null : reader.GetString(i));
                    }
                    items.Add(item);
                }
            }
            return items;
        }
    }
}
