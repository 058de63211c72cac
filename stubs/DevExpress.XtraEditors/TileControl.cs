// Stand-in for the DevExpress tile control (no package registry serves DevExpress): a plain WinForms
// control that lays out its groups' tiles in rows, paints each tile's elements and raises ItemClick.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public enum TileItemContentAlignment { TopLeft, MiddleCenter }

    public class TileItemElement
    {
        public string Text { get; set; } = "";
        public TileItemContentAlignment TextAlignment { get; set; } = TileItemContentAlignment.TopLeft;
    }

    public class TileItemAppearance
    {
        public Color BackColor { get; set; } = Color.SteelBlue;
        public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 11f);
    }

    public class TileItemAppearances
    {
        public TileItemAppearance Normal { get; } = new TileItemAppearance();
    }

    public class TileItem
    {
        public List<TileItemElement> Elements { get; } = new List<TileItemElement>();
        public TileItemAppearances AppearanceItem { get; } = new TileItemAppearances();
        /// <summary>
        /// Checked is only stored and never painted here; DevExpress draws a check mark on a
        /// checked tile.
        /// </summary>
        public bool Checked { get; set; }
        public object Tag { get; set; }
    }

    public class TileGroup
    {
        public List<TileItem> Items { get; } = new List<TileItem>();
    }

    public class TileItemEventArgs : EventArgs
    {
        public TileItem Item { get; set; }
    }

    public class TileControl : Control
    {
        private const int TileWidth = 160, TileHeight = 110, Gap = 8;

        public TileControl()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        public List<TileGroup> Groups { get; } = new List<TileGroup>();

        public event EventHandler<TileItemEventArgs> ItemClick;

        private IEnumerable<(TileItem Item, Rectangle Bounds)> TileBounds()
        {
            // All groups flow together as one run of tiles wrapping at the control's width, with
            // no space between groups, whereas DevExpress sets each group apart.
            int perRow = Math.Max(1, (ClientSize.Width - Gap) / (TileWidth + Gap)), index = 0;
            foreach (var group in Groups)
            {
                foreach (var item in group.Items)
                {
                    yield return (item, new Rectangle(Gap + index % perRow * (TileWidth + Gap), Gap + index / perRow * (TileHeight + Gap), TileWidth, TileHeight));
                    index++;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var (item, bounds) in TileBounds())
            {
                using (var back = new SolidBrush(item.AppearanceItem.Normal.BackColor))
                {
                    e.Graphics.FillRectangle(back, bounds);
                }
                for (int i = 0; i < item.Elements.Count; i++)
                {
                    var element = item.Elements[i];
                    var line = new Rectangle(bounds.X + 6, bounds.Y + 6 + i * (bounds.Height - 12) / item.Elements.Count, bounds.Width - 12, (bounds.Height - 12) / item.Elements.Count);
                    var align = element.TextAlignment == TileItemContentAlignment.MiddleCenter ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
                    TextRenderer.DrawText(e.Graphics, element.Text, item.AppearanceItem.Normal.Font, line, Color.White, align | TextFormatFlags.VerticalCenter);
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            foreach (var (item, bounds) in TileBounds())
            {
                if (bounds.Contains(e.Location))
                {
                    ItemClick?.Invoke(this, new TileItemEventArgs { Item = item });
                    break;
                }
            }
            Invalidate();
        }
    }
}
