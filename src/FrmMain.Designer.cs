namespace GalriTec.Velvalin.UnitMaster
{
    partial class FrmMain
    {
        private System.ComponentModel.IContainer components = null;
        internal DevExpress.XtraEditors.TileControl tileControl;
        internal DevExpress.XtraEditors.TileGroup tgOutbound;
        internal System.Windows.Forms.Panel pnlTop;
        internal System.Windows.Forms.Label lblUMUsed;
        internal System.Windows.Forms.Label lblUMAvailable;
        internal System.Windows.Forms.Button btnQueueLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tileControl = new DevExpress.XtraEditors.TileControl();
            this.tgOutbound = new DevExpress.XtraEditors.TileGroup();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.lblUMUsed = new System.Windows.Forms.Label();
            this.lblUMAvailable = new System.Windows.Forms.Label();
            this.btnQueueLabel = new System.Windows.Forms.Button();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            //
            // tileControl
            //
            this.tileControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tileControl.Groups.Add(this.tgOutbound);
            this.tileControl.Name = "tileControl";
            this.tileControl.ItemClick += new System.EventHandler<DevExpress.XtraEditors.TileItemEventArgs>(this.OnLabelTileClick);
            //
            // lblUMUsed
            //
            this.lblUMUsed.AutoSize = true;
            this.lblUMUsed.Location = new System.Drawing.Point(12, 20);
            this.lblUMUsed.Name = "lblUMUsed";
            //
            // lblUMAvailable
            //
            this.lblUMAvailable.AutoSize = true;
            this.lblUMAvailable.Location = new System.Drawing.Point(320, 20);
            this.lblUMAvailable.Name = "lblUMAvailable";
            //
            // btnQueueLabel
            //
            this.btnQueueLabel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnQueueLabel.Name = "btnQueueLabel";
            this.btnQueueLabel.Width = 200;
            this.btnQueueLabel.Text = "New label";
            this.btnQueueLabel.Click += new System.EventHandler(this.OnQueueLabelClick);
            //
            // pnlTop
            //
            this.pnlTop.Controls.Add(this.lblUMUsed);
            this.pnlTop.Controls.Add(this.lblUMAvailable);
            this.pnlTop.Controls.Add(this.btnQueueLabel);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Height = 70;
            this.pnlTop.Name = "pnlTop";
            //
            // FrmMain
            //
            this.ClientSize = new System.Drawing.Size(1010, 640);
            this.Controls.Add(this.tileControl);
            this.Controls.Add(this.pnlTop);
            this.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 14F);
            this.Name = "FrmMain";
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
