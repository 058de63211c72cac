/*
 * Shows a modal dialog with large 18-point text beside an error or exclamation icon, above a
 * bottom row holding one OK button, and returns the result of ShowDialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorthernApex.Windows.Forms
{
    /// <summary>A message box in large type for the touch screen, with the one OK button the station asks for.</summary>
    public static class BigMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            using (var form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(640, 300), Font = new Font(FontFamily.GenericSansSerif, 18f) })
            {
                var ok = new Button { Text = DialogResult.OK.ToString(), DialogResult = DialogResult.OK, Size = new Size(150, 60) };
                var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 80, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(10) };
                panel.Controls.Add(ok);
                form.AcceptButton = ok;
                // Any other icon leaves the picture box empty, so the text still starts 80 pixels
                // in.
                var image = icon == MessageBoxIcon.Error ? SystemIcons.Error.ToBitmap() : icon == MessageBoxIcon.Exclamation ? SystemIcons.Exclamation.ToBitmap() : null;
                var iconBox = new PictureBox { Dock = DockStyle.Left, Width = 80, SizeMode = PictureBoxSizeMode.CenterImage, Image = image };
                // Docking is laid out from the last added control, so the bottom panel and then
                // the icon take their space first. The label, added first, fills what remains.
                form.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(10) });
                form.Controls.Add(iconBox);
                form.Controls.Add(panel);
                // The OK button closes the dialog with OK; closing it from the title bar gives
                // Cancel instead.
                return form.ShowDialog();
            }
        }
    }
}
