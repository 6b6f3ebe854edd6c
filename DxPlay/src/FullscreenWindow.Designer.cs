namespace DxPlay
{
    partial class FullscreenWindow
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
            // FullscreenWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlText;
            this.ClientSize = new System.Drawing.Size(292, 288);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FullscreenWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "FullscreenWindow";
            this.Deactivate += new System.EventHandler(this.FullscreenWindow_Deactivate);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.FullscreenWindow_MouseWheel);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FullscreenWindow_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FullscreenWindow_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FullscreenWindow_MouseDown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FullscreenWindow_KeyPress);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FullscreenWindow_MouseMove);
            this.ResumeLayout(false);
        }
    }
}
