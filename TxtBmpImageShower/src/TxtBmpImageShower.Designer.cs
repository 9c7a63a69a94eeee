namespace TxtBmpImageShower
{
    partial class TxtBmpImageShower
    {
        private System.ComponentModel.IContainer components = null;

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
            this.SuspendLayout();
            // 
            // TxtBmpImageShower
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TxtBmpImageShower";
            this.Size = new System.Drawing.Size(579, 122);
            this.Load += new System.EventHandler(this.TxtBmpImageShower_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TxtBmpImageShower_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TxtBmpImageShower_MouseMove);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TxtBmpImageShower_MouseClick);
            this.SizeChanged += new System.EventHandler(this.TxtBmpImageShower_SizeChanged);
            this.ResumeLayout(false);
        }
    }
}
