/*
 * Edits a VelvalinLabel by reflection: each name in Fields is read from the label's property of
 * that name into a TextBox, and the FG details are copied into a three-column grid. The label
 * itself is untouched until the dialog closes with OK, when OnFormClosing copies the editable
 * values back.
 */
using DevExpress.XtraEditors;
using RenleTro.Velvalin.Core;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GalriTec.Velvalin.UnitMaster
{
    /// <summary>
    /// The ticket dialog: shows a label's fields and its FG detail rows, OK / Cancel. A new ticket is edited and
    /// written back to the label on OK; a printed ticket (reprint) is shown unchanged. The two middle flags and
    /// the edit mode are passed on by FrmMain; nothing in this dialog depends on them.
    /// </summary>
    public class FrmTicket : Form
    {
        /// <summary>
        /// Each name must be a string property of VelvalinLabel, or the property lookup or the cast
        /// in the constructor throws. Direction is not listed, so the dialog never shows or changes
        /// it.
        /// </summary>
        private static readonly string[] Fields = { "LabelNum", "ItemCode", "ProductSize", "LF", "BF", "PC", "Lengths", "Vendor", "WorkCenter", "CountedBy", "DateField", "Type", "Ply" };

        public VelvalinLabel mEvermarkLabel;
        private readonly Dictionary<string, TextBox> boxes = new Dictionary<string, TextBox>();
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        private readonly bool reprint;

        public FrmTicket(FrmMain owner, VelvalinLabel label, bool reprint, bool option2, bool option3, TileItem tile, bool editMode)
        {
            mEvermarkLabel = label;
            this.reprint = reprint;
            Text = reprint ? "Reprint " + label.LabelNum : "Ticket";
            Font = new Font(FontFamily.GenericSansSerif, 14f);
            ClientSize = new Size(900, 600);
            StartPosition = FormStartPosition.CenterParent;
            var fields = new TableLayoutPanel { Dock = DockStyle.Left, Width = 480, ColumnCount = 2, AutoScroll = true };
            foreach (var field in Fields)
            {
                // LabelNum is always read-only, and on a reprint every box is; read-only boxes are
                // also skipped when writing back.
                var box = new TextBox { Text = (string)typeof(VelvalinLabel).GetProperty(field).GetValue(label), ReadOnly = reprint || field == "LabelNum", Width = 280 };
                boxes[field] = box;
                fields.Controls.Add(new Label { Text = field, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top });
                fields.Controls.Add(box);
            }
            grid.ReadOnly = reprint;
            grid.AllowUserToAddRows = !reprint;
            grid.Columns.Add("Length", "Length");
            grid.Columns.Add("Pieces", "Pieces");
            grid.Columns.Add("LF", "LF");
            foreach (var detail in label.FGDetails ?? new List<FGDetail>())
            {
                grid.Rows.Add(detail.Length, detail.Pieces, detail.LF);
            }
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(160, 60) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(160, 60) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 80, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            AcceptButton = ok;
            CancelButton = cancel;
            // The Fill grid is added first, so it takes only the space left after the Left field
            // panel and the Bottom button panel have docked.
            Controls.Add(grid);
            Controls.Add(fields);
            Controls.Add(buttons);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Cancel, closing with the window button, and any reprint leave the label as it was.
            if (DialogResult != DialogResult.OK || reprint)
            {
                return;
            }
            // EndEdit commits a cell that is still being edited, so a value typed without leaving
            // the cell is kept.
            grid.EndEdit();
            foreach (var field in Fields.Where(field => !boxes[field].ReadOnly))
            {
                typeof(VelvalinLabel).GetProperty(field).SetValue(mEvermarkLabel, boxes[field].Text);
            }
            // FGDetails is replaced by a new list that skips the blank new row. An empty cell
            // becomes a null field, and an empty grid gives an empty list rather than null.
            mEvermarkLabel.FGDetails = grid.Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow)
                .Select(row => new FGDetail { Length = row.Cells[0].Value?.ToString(), Pieces = row.Cells[1].Value?.ToString(), LF = row.Cells[2].Value?.ToString() }).ToList();
        }
    }
}
