-- Velvalin Core tables used by the unit-label station.
CREATE TABLE IF NOT EXISTS ticket_log (
    seq serial, labelnum text PRIMARY KEY, direction text, itemcode text, productsize text, lf text, bf text, pc text,
    lengths text, vendor text, workcenter text, countedby text, datefield text, type text, ply text);
CREATE TABLE IF NOT EXISTS ticket_log_fg_detail (
    seq serial PRIMARY KEY, labelnum text REFERENCES ticket_log, length text, pieces text, lf text);
CREATE TABLE IF NOT EXISTS unit_master (
    prodrun text NOT NULL DEFAULT '', inboundunit bigint, outboundunit bigint, umcost numeric NOT NULL DEFAULT 0,
    totalmaterialcost numeric NOT NULL DEFAULT 0, status text NOT NULL DEFAULT '', unusedmaterialamt int NOT NULL DEFAULT 0,
    uom text NOT NULL DEFAULT '', itemcode text NOT NULL DEFAULT '', usedmaterialamt int NOT NULL DEFAULT 0,
    machinecenter text NOT NULL DEFAULT '', vendor text NOT NULL DEFAULT '', po_nbr text NOT NULL DEFAULT '',
    PRIMARY KEY (inboundunit, outboundunit));
CREATE TABLE IF NOT EXISTS production_run (prodrun text PRIMARY KEY, inboundunits text, outboundunits text);
