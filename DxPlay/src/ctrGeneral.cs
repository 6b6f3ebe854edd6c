using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DxPlay
{
    /// <summary>
    /// A general purpose user control that includes PropertyGrid for editing properties of the active ShapeProperties instance.
    /// </summary>
    public class ctrGeneral : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.PropertyGrid MyPropertyGrid;

        public int ParamsPerShape;
        public int MaxRectanglesAllowed;
        public int MaxLinesAllowed;
        public int MaxArrowsAllowed;  

        private ShapeProperties activeShape;
        /// <summary>
        /// ActiveShape stores any value, including null, with no check. Besides direct assignment,
        /// it changes only when the grid selection becomes a ShapeProperties.
        /// </summary>
        public ShapeProperties ActiveShape
        {
            get
            {
                return activeShape;
            }
            set
            {
                activeShape = value;
            }
        }
        // Overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, not on finalization.
            if (disposing && components != null) {components.Dispose();}
            base.Dispose(disposing);
        }
        // ------------------------------------------------------------------
        private void InitializeComponent()
        {
            this.MyPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();

            // 
            // PropertyGrid for editing properties of the active ShapeProperties instance
            // 
            this.MyPropertyGrid.Font = new Font("Microsoft Sans Serif", 8.25F);
            this.MyPropertyGrid.Location = new Point(9, 4);
            this.MyPropertyGrid.Name = "MyPropertyGrid";
            this.MyPropertyGrid.Size = new Size(287, 214);
            this.MyPropertyGrid.TabIndex = 28;
            this.MyPropertyGrid.SelectedObjectsChanged += new EventHandler(MyPropertyGrid_SelectedObjectsChanged);

            // 
            // ctrGeneral
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 10F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MyPropertyGrid);
            this.Name = "ctrGeneral";
            this.Size = new System.Drawing.Size(305, 513);
            this.ResumeLayout(false);
        }
        // ------------------------------------------------------------------

        //.. param1 (user defined at design time)
        public string Param1DisplayName = "Param1";
        /// <summary>
        /// There are eight display name and description pairs, Param1 to Param8, and each starts as
        /// a placeholder until set at design time.
        /// </summary>
        public string Param2DisplayName = "Param2";
        public string Param3DisplayName = "Param3";
        public string Param4DisplayName = "Param4";
        public string Param5DisplayName = "Param5";
        public string Param6DisplayName = "Param6";
        public string Param7DisplayName = "Param7";
        public string Param8DisplayName = "Param8";
        public string Param1Description = "Param1 description";
        public string Param2Description = "Param2 description";
        public string Param3Description = "Param3 description";
        public string Param4Description = "Param4 description";
        public string Param5Description = "Param5 description";
        public string Param6Description = "Param6 description";
        public string Param7Description = "Param7 description";
        public string Param8Description = "Param8 description";
        // ------------------------------------------------------------------

        public ctrGeneral()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// On selection change in PropertyGrid component, the ActiveShape is set to selected object.
        /// </summary>
        void MyPropertyGrid_SelectedObjectsChanged(object sender, EventArgs e)
        {
            // The is-test is false for null, so clearing the grid or selecting a
            // non-ShapeProperties object leaves ActiveShape at the last shape selected.
            if (this.MyPropertyGrid.SelectedObject is ShapeProperties)
            {
                this.ActiveShape = (ShapeProperties)this.MyPropertyGrid.SelectedObject;
                
                // repaint the PropertyGrid; the selection has just loaded the shape's param display
                // names and descriptions (a Refresh would select the object again under Mono)
                this.MyPropertyGrid.Invalidate(true);
            }
        }
        // ------------------------------------------------------------------

    } // end class
} // end namespace
