using System.Drawing;
using System.Windows.Forms;

namespace NorthernApex.Windows.Forms
{
    /// <summary>A message box in large type for the touch screen.</summary>
    public static class BigMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            var results = buttons == MessageBoxButtons.OKCancel ? new[] { DialogResult.OK, DialogResult.Cancel }
                : buttons == MessageBoxButtons.YesNo ? new[] { DialogResult.Yes, DialogResult.No }
                : buttons == MessageBoxButtons.YesNoCancel ? new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }
                : buttons == MessageBoxButtons.RetryCancel ? new[] { DialogResult.Retry, DialogResult.Cancel }
                : buttons == MessageBoxButtons.AbortRetryIgnore ? new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }
                : new[] { DialogResult.OK };
            using (var form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(640, 300), Font = new Font(FontFamily.GenericSansSerif, 18f) })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 80, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(10) };
                for (int i = results.Length - 1; i >= 0; i--)
                {
                    var button = new Button { Text = results[i].ToString(), DialogResult = results[i], Size = new Size(150, 60) };
                    panel.Controls.Add(button);
                    if (i == (int)defaultButton / 256)
                    {
                        form.AcceptButton = button;
                    }
                }
                var iconBox = new PictureBox { Dock = DockStyle.Left, Width = 80, SizeMode = PictureBoxSizeMode.CenterImage, Image = IconFor(icon)?.ToBitmap() };
                form.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(10) });
                form.Controls.Add(iconBox);
                form.Controls.Add(panel);
                return form.ShowDialog();
            }
        }

        private static Icon IconFor(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Exclamation: return SystemIcons.Exclamation;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                default: return null;
            }
        }
    }
}
