namespace DxPlay
{
    partial class SnapDrawer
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SnapDrawer));
            this.MyPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.toolstripControls = new System.Windows.Forms.ToolStrip();
            this.btnSelectNResize = new System.Windows.Forms.ToolStripButton();
            this.btnDraw = new System.Windows.Forms.ToolStripButton();
            this.pctMainCanvas = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.button_Save = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkEnableMotionDetection = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.toolstripControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctMainCanvas)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // MyPropertyGrid
            // 
            this.MyPropertyGrid.Location = new System.Drawing.Point(647, 33);
            this.MyPropertyGrid.Name = "MyPropertyGrid";
            this.MyPropertyGrid.Size = new System.Drawing.Size(277, 214);
            this.MyPropertyGrid.TabIndex = 26;
            this.MyPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.MyPropertyGrid_PropertyValueChanged);
            // 
            // toolstripControls
            // 
            this.toolstripControls.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSelectNResize,
            this.btnDraw});
            this.toolstripControls.Location = new System.Drawing.Point(0, 0);
            this.toolstripControls.Name = "toolstripControls";
            this.toolstripControls.Size = new System.Drawing.Size(938, 25);
            this.toolstripControls.TabIndex = 25;
            this.toolstripControls.Text = "toolStrip1";
            // 
            // btnSelectNResize
            // 
            this.btnSelectNResize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSelectNResize.Image = ((System.Drawing.Image)(resources.GetObject("btnSelectNResize.Image")));
            this.btnSelectNResize.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSelectNResize.Name = "btnSelectNResize";
            this.btnSelectNResize.Size = new System.Drawing.Size(23, 22);
            this.btnSelectNResize.Text = "toolStripButton1";
            this.btnSelectNResize.ToolTipText = "Select Region";
            this.btnSelectNResize.Click += new System.EventHandler(this.btnSelectNResize_Click);
            // 
            // btnDraw
            // 
            this.btnDraw.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDraw.Image = ((System.Drawing.Image)(resources.GetObject("btnDraw.Image")));
            this.btnDraw.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDraw.Name = "btnDraw";
            this.btnDraw.Size = new System.Drawing.Size(23, 22);
            this.btnDraw.Text = "toolStripButton1";
            this.btnDraw.ToolTipText = "Draw Region";
            this.btnDraw.Click += new System.EventHandler(this.btnDraw_Click);
            // 
            // pctMainCanvas
            // 
            this.pctMainCanvas.ContextMenuStrip = this.contextMenuStrip1;
            this.pctMainCanvas.Location = new System.Drawing.Point(-1, 30);
            this.pctMainCanvas.Name = "pctMainCanvas";
            this.pctMainCanvas.Size = new System.Drawing.Size(640, 480);
            this.pctMainCanvas.TabIndex = 24;
            this.pctMainCanvas.TabStop = false;
            this.pctMainCanvas.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pctMainCanvas_MouseMove);
            this.pctMainCanvas.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pctMainCanvas_MouseDown);
            this.pctMainCanvas.Paint += new System.Windows.Forms.PaintEventHandler(this.pctMainCanvas_Paint);
            this.pctMainCanvas.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pctMainCanvas_MouseUp);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(146, 48);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem1.Image")));
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(145, 22);
            this.toolStripMenuItem1.Text = "Select Region";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.btnSelectNResize_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem2.Image")));
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(145, 22);
            this.toolStripMenuItem2.Text = "Draw Region";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.btnDraw_Click);
            // 
            // button_Save
            // 
            this.button_Save.Location = new System.Drawing.Point(103, 19);
            this.button_Save.Name = "button_Save";
            this.button_Save.Size = new System.Drawing.Size(55, 30);
            this.button_Save.TabIndex = 27;
            this.button_Save.Text = "Save";
            this.button_Save.UseVisualStyleBackColor = true;
            this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button_Save);
            this.groupBox1.Location = new System.Drawing.Point(651, 346);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(273, 65);
            this.groupBox1.TabIndex = 29;
            this.groupBox1.TabStop = false;
            // 
            // chkEnableMotionDetection
            // 
            this.chkEnableMotionDetection.AutoSize = true;
            this.chkEnableMotionDetection.Location = new System.Drawing.Point(714, 275);
            this.chkEnableMotionDetection.Name = "chkEnableMotionDetection";
            this.chkEnableMotionDetection.Size = new System.Drawing.Size(143, 17);
            this.chkEnableMotionDetection.TabIndex = 30;
            this.chkEnableMotionDetection.Text = "Enable Motion Detection";
            this.chkEnableMotionDetection.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(684, 456);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(168, 13);
            this.label1.TabIndex = 31;
            this.label1.Text = "Right Click on grids to draw region";
            // 
            // SnapDrawer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkEnableMotionDetection);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.MyPropertyGrid);
            this.Controls.Add(this.toolstripControls);
            this.Controls.Add(this.pctMainCanvas);
            this.Name = "SnapDrawer";
            this.Size = new System.Drawing.Size(938, 513);
            this.toolstripControls.ResumeLayout(false);
            this.toolstripControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctMainCanvas)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PropertyGrid MyPropertyGrid;
        private System.Windows.Forms.ToolStrip toolstripControls;
        private System.Windows.Forms.ToolStripButton btnSelectNResize;
        private System.Windows.Forms.ToolStripButton btnDraw;
        private System.Windows.Forms.PictureBox pctMainCanvas;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.Button button_Save;
        private System.Windows.Forms.GroupBox groupBox1;
        internal System.Windows.Forms.CheckBox chkEnableMotionDetection;
        private System.Windows.Forms.Label label1;
    }
}
