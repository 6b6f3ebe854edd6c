/*
 * A user control for editing motion-detection regions. A PropertyGrid shows the selected
 * RegionProperties object, and two trackbars mirror that region's sensitivity and threshold.
 * Selecting a region in the grid sets ActiveRegion and loads its values into the trackbars. Moving
 * a trackbar writes its value back into the region. The enable checkbox, the Save button and grid
 * edits are passed to the host through the checkboxEnableMD, saveRegion and property_value_change
 * events. The threshold handlers dereference ActiveRegion, so a region must be selected in the
 * grid before the threshold trackbar is used.
 */
using System;
using System.ComponentModel;
using SharpDX.DirectInput;
using System.Windows.Forms;
namespace DxPlay
{
    /// <summary>
    /// User control for motion detection
    /// </summary>
    public class ctrMotionDetection : System.Windows.Forms.UserControl
    {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
        #region Component Designer generated code

        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.MyPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.chkEnableMotionDetection = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button_Save = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lblRgnMsg = new System.Windows.Forms.Label();
            this.gbSensitivity = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblHigh = new System.Windows.Forms.Label();
            this.tbSensitivity = new System.Windows.Forms.TrackBar();
            this.gbThreshold = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbThreshold = new System.Windows.Forms.TrackBar();
            this.groupBox1.SuspendLayout();
            this.gbSensitivity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbSensitivity)).BeginInit();
            this.gbThreshold.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbThreshold)).BeginInit();
            this.SuspendLayout();
            // 
            // MyPropertyGrid
            // 
            this.MyPropertyGrid.Location = new System.Drawing.Point(10, 92);
            this.MyPropertyGrid.Name = "MyPropertyGrid";
            this.MyPropertyGrid.Size = new System.Drawing.Size(287, 214);
            this.MyPropertyGrid.TabIndex = 27;
            this.MyPropertyGrid.SelectedObjectsChanged += new System.EventHandler(this.MyPropertyGrid_SelectedObjectsChanged);
            this.MyPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.MyPropertyGrid_PropertyValueChanged);
            // 
            // chkEnableMotionDetection
            // 
            this.chkEnableMotionDetection.AutoSize = true;
            this.chkEnableMotionDetection.Location = new System.Drawing.Point(27, 27);
            this.chkEnableMotionDetection.Name = "chkEnableMotionDetection";
            this.chkEnableMotionDetection.Size = new System.Drawing.Size(143, 17);
            this.chkEnableMotionDetection.TabIndex = 31;
            this.chkEnableMotionDetection.Text = "Enable Motion Detection";
            this.chkEnableMotionDetection.UseVisualStyleBackColor = true;
            this.chkEnableMotionDetection.CheckedChanged += new System.EventHandler(this.chkEnableMotionDetection_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button_Save);
            this.groupBox1.Controls.Add(this.chkEnableMotionDetection);
            this.groupBox1.Location = new System.Drawing.Point(8, 11);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(289, 65);
            this.groupBox1.TabIndex = 32;
            this.groupBox1.TabStop = false;
            // 
            // button_Save
            // 
            this.button_Save.BackColor = System.Drawing.SystemColors.Control;
            this.button_Save.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.button_Save.Location = new System.Drawing.Point(202, 19);
            this.button_Save.Name = "button_Save";
            this.button_Save.Size = new System.Drawing.Size(55, 30);
            this.button_Save.TabIndex = 27;
            this.button_Save.Text = "Save";
            this.button_Save.UseVisualStyleBackColor = false;
            this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(68, 470);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(171, 13);
            this.label1.TabIndex = 33;
            this.label1.Text = "Right click on video to draw region";
            // 
            // lblRgnMsg
            // 
            this.lblRgnMsg.AutoSize = true;
            this.lblRgnMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRgnMsg.ForeColor = System.Drawing.Color.Red;
            this.lblRgnMsg.Location = new System.Drawing.Point(9, 318);
            this.lblRgnMsg.Name = "lblRgnMsg";
            this.lblRgnMsg.Size = new System.Drawing.Size(292, 13);
            this.lblRgnMsg.TabIndex = 34;
            this.lblRgnMsg.Text = "Minimum 1 and Maximum 4 inclusion and 4 exclusion regions";
            this.lblRgnMsg.Visible = false;
            // 
            // gbSensitivity
            // 
            this.gbSensitivity.Controls.Add(this.label2);
            this.gbSensitivity.Controls.Add(this.lblHigh);
            this.gbSensitivity.Controls.Add(this.tbSensitivity);
            this.gbSensitivity.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbSensitivity.Location = new System.Drawing.Point(10, 336);
            this.gbSensitivity.Name = "gbSensitivity";
            this.gbSensitivity.Size = new System.Drawing.Size(287, 65);
            this.gbSensitivity.TabIndex = 35;
            this.gbSensitivity.TabStop = false;
            this.gbSensitivity.Text = "Sensitivity - 80";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(30, 15);
            this.label2.TabIndex = 2;
            this.label2.Text = "Low";
            // 
            // lblHigh
            // 
            this.lblHigh.AutoSize = true;
            this.lblHigh.Location = new System.Drawing.Point(248, 43);
            this.lblHigh.Name = "lblHigh";
            this.lblHigh.Size = new System.Drawing.Size(33, 15);
            this.lblHigh.TabIndex = 1;
            this.lblHigh.Text = "High";
            // 
            // tbSensitivity
            // 
            this.tbSensitivity.Location = new System.Drawing.Point(6, 15);
            this.tbSensitivity.Maximum = 100;
            this.tbSensitivity.Name = "tbSensitivity";
            this.tbSensitivity.Size = new System.Drawing.Size(275, 45);
            this.tbSensitivity.TabIndex = 0;
            this.tbSensitivity.Tag = "Sensitivity";
            this.tbSensitivity.Value = 80;
            this.tbSensitivity.ValueChanged += new System.EventHandler(this.tbSensitivity_ValueChanged);
            // 
            // gbThreshold
            // 
            this.gbThreshold.Controls.Add(this.label3);
            this.gbThreshold.Controls.Add(this.label4);
            this.gbThreshold.Controls.Add(this.tbThreshold);
            this.gbThreshold.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbThreshold.Location = new System.Drawing.Point(10, 402);
            this.gbThreshold.Name = "gbThreshold";
            this.gbThreshold.Size = new System.Drawing.Size(287, 65);
            this.gbThreshold.TabIndex = 36;
            this.gbThreshold.TabStop = false;
            this.gbThreshold.Text = "Threshold";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 41);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(30, 15);
            this.label3.TabIndex = 2;
            this.label3.Text = "Low";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(250, 38);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(33, 15);
            this.label4.TabIndex = 1;
            this.label4.Text = "High";
            // 
            // tbThreshold
            // 
            this.tbThreshold.LargeChange = 20;
            this.tbThreshold.Location = new System.Drawing.Point(6, 15);
            this.tbThreshold.Maximum = 80;
            this.tbThreshold.Minimum = 20;
            this.tbThreshold.Name = "tbThreshold";
            this.tbThreshold.Size = new System.Drawing.Size(275, 45);
            this.tbThreshold.SmallChange = 20;
            this.tbThreshold.TabIndex = 0;
            this.tbThreshold.Tag = "Threshold";
            this.tbThreshold.TickFrequency = 20;
            this.tbThreshold.Value = 20;
            this.tbThreshold.ValueChanged += new System.EventHandler(this.tbThreshold_ValueChanged);
            this.tbThreshold.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.tbThreshold_MouseWheel);
            this.tbThreshold.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tbThreshold_MouseUp);
            // 
            // ctrMotionDetection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbThreshold);
            this.Controls.Add(this.gbSensitivity);
            this.Controls.Add(this.lblRgnMsg);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.MyPropertyGrid);
            this.Name = "ctrMotionDetection";
            this.Size = new System.Drawing.Size(305, 513);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gbSensitivity.ResumeLayout(false);
            this.gbSensitivity.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbSensitivity)).EndInit();
            this.gbThreshold.ResumeLayout(false);
            this.gbThreshold.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbThreshold)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion

        #region Interface events & methods
        /// <summary>
        /// Defines the entity that invokes the delegate (or delegates) stored in this event.
        /// It get triggfererd  when the 'set' button of the 'motion detection' is clicked.   
        /// </summary>
        public event saveRegions saveRegion;
        /// <summary>
        /// Carries the checkbox state to the host along with the button's sender and event
        /// arguments.
        /// </summary>
        public delegate void saveRegions(object sender, EventArgs e, bool enableMotionDetection);
        /// <summary>
        /// the threshold value which is a fixed level above which the effect of object movement is detected on the camera.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbThreshold_ValueChanged(object sender, EventArgs e)
        {
            // The flag set here tells MyPropertyGrid_SelectedObjectsChanged to stop overwriting
            // previousThresholdValue when this region is selected again.
            ActiveRegion.Threshold = tbThreshold.Value;
            ActiveRegion.IsThresholdTrackbarChanged = true;
        }

        /// <summary>
        /// Defines the entity that invokes the delegate (or delegates) stored in this event.
        /// It get triggfererd  when the value of each of the property in the property grid is changed.
        /// </summary>
        public event PropertValueChange property_value_change;
        public delegate void PropertValueChange(object sender, PropertyValueChangedEventArgs e);

        /// <summary>
        /// Defines the entity that invokes the delegate (or delegates) stored in this event.
        /// It get triggfererd  when the 'EnableMotionDetection' is checked.
        /// </summary>
        public event enableMD checkboxEnableMD;
        public delegate void enableMD(bool enableMotionDetection);

       

        /// <summary>
        /// Method performs on MouseWeel event on Threshold trackbar.
        /// </summary>
        private void tbThreshold_MouseWheel(Object sender, MouseEventArgs e)
        {
            // The cast works because WinForms delivers wheel events as HandledMouseEventArgs.
            HandledMouseEventArgs Ex = (HandledMouseEventArgs)e;

            // Marking the wheel event handled stops the trackbar from moving on the wheel, so its
            // value changes only by mouse or keyboard.
            Ex.Handled = true;
        }

        /// <summary>
        /// Method performs on MouseUp event on Threshold trackbar.
        /// </summary>
        private void tbThreshold_MouseUp(object sender, MouseEventArgs e)
        {
            // Snaps to the nearest multiple of 20; 47 gives 2.35, rounds to 2 and becomes 40.
            // Math.Round uses banker's rounding, so 50 (2.5) becomes 40 and 70 (3.5) becomes 80.
            // Setting Value also raises ValueChanged, which writes the same threshold.
            tbThreshold.Value = (int)(Math.Round((double)tbThreshold.Value / 20) * 20);
            ActiveRegion.Threshold = tbThreshold.Value;
            ActiveRegion.IsThresholdTrackbarChanged = true;
        }
        #endregion

        #region private variables

        private System.Windows.Forms.Button button_Save;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblRgnMsg;
        public System.Windows.Forms.PropertyGrid MyPropertyGrid;
        public System.Windows.Forms.CheckBox chkEnableMotionDetection;
        /// <summary>
        /// Set only in MyPropertyGrid_SelectedObjectsChanged, when the grid's selection is a
        /// RegionProperties.
        /// </summary>
        public RegionProperties ActiveRegion;
        public System.Windows.Forms.GroupBox gbSensitivity;
        private Label label2;
        private Label lblHigh;
        public System.Windows.Forms.TrackBar tbSensitivity;
        public System.Windows.Forms.GroupBox gbThreshold;
        private Label label3;
        private Label label4;
        public System.Windows.Forms.TrackBar tbThreshold;

        #endregion

        #region constructor
        /// <summary>
        /// Constructor of motion detection
        /// </summary>
        public ctrMotionDetection()
        {
            InitializeComponent();
        }
        #endregion

        #region events
        /// <summary>
        /// Method performs on Save button click event.
        /// It passes the motion detection checkbox state to the 'saveRegion' delegate.
        /// </summary>
        private void button_Save_Click(object sender, EventArgs e)
        {

            // Invoked without a null check, so a handler must be attached before Save is clicked.
            this.saveRegion(sender, e, chkEnableMotionDetection.Checked);
        }
        /// <summary>
        /// Method performs on PropertyValueChanged event on Propertygrid.
        /// It triggers 'property_value_change'.
        /// </summary>
        private void MyPropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // The groups are disabled only when the changed item's new value text is "Exclusion".
            // A change to any other property or value enables them again.
            gbThreshold.Enabled = gbSensitivity.Enabled = e.ChangedItem.Value.ToString() != "Exclusion";
            property_value_change(s, e);
        }
        /// <summary>
        /// Method performs on SelectedObjectChanged event on Propertygrid.
        /// </summary>
        private void MyPropertyGrid_SelectedObjectsChanged(object sender, EventArgs e)
        {
            // A null selection, or one that is not a RegionProperties, leaves ActiveRegion and
            // both trackbars unchanged.
            if (MyPropertyGrid.SelectedObject is RegionProperties)
            {
                ActiveRegion = (RegionProperties)MyPropertyGrid.SelectedObject;
                // This raises tbSensitivity_ValueChanged, which refreshes the caption and writes
                // the same value back. The TrackBar rejects values outside 0–100.
                tbSensitivity.Value = ActiveRegion.Sensitivity;
                // Records the region's own threshold only until the trackbar first changes it, so
                // the earlier value survives later selections.
                if (!ActiveRegion.IsThresholdTrackbarChanged)
                {
                    ActiveRegion.previousThresholdValue = ActiveRegion.Threshold;
                }
                // Unhooked so the clamped, snapped display value is not written back into
                // ActiveRegion.Threshold; a stored 47 shows as 40 but stays 47.
                tbThreshold.ValueChanged -= new System.EventHandler(this.tbThreshold_ValueChanged);
                // Clamps to the trackbar's 20–80 range: 10 shows as 20, 95 as 80, and 55 (2.75,
                // rounded to 3) as 60.
                if (ActiveRegion.Threshold < 20)
                {
                    tbThreshold.Value = 20;
                }
                else if (ActiveRegion.Threshold > 80)
                {
                    tbThreshold.Value = 80;
                }
                else
                {
                    tbThreshold.Value = (int)(Math.Round((double)ActiveRegion.Threshold / 20) * 20);
                }
                tbThreshold.ValueChanged += new System.EventHandler(this.tbThreshold_ValueChanged);
                // Threshold and sensitivity can be edited only for Inclusion regions.
                gbThreshold.Enabled = gbSensitivity.Enabled = ActiveRegion.RegionType == VideoRegionType.Inclusion;
            }
        }
        /// <summary>
        /// Method performs on Checkbox checked event.
        /// It triggers 'checkboxEnableMD'
        /// </summary>
        private void chkEnableMotionDetection_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on every Checked change, including ones made in code, and needs a subscriber.
            checkboxEnableMD(chkEnableMotionDetection.Checked);
        }
        /// <summary>
        /// Method performs on ValueChanged event on Sensitivity trackbar.
        /// </summary>
        private void tbSensitivity_ValueChanged(object sender, EventArgs e)
        {
            // The caption reads, for example, "Sensitivity - 65". The cast requires the grid's
            // selected object to be a RegionProperties.
            gbSensitivity.Text = string.Format("Sensitivity - {0}", tbSensitivity.Value);
            ((RegionProperties)MyPropertyGrid.SelectedObject).Sensitivity = tbSensitivity.Value;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Checks RegionType of the region, sets the read only state of the property & enables/disables threshold & sensitivity.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        public void DisablePropertyGridProperty(object obj, string propertyName)
        {
            // Finds the named property's ReadOnlyAttribute and sets its private flag by
            // reflection, trying the plain field name first and then the auto-property backing
            // field.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(obj.GetType())[propertyName];
            //find the read only attribute
            ReadOnlyAttribute attrib = (ReadOnlyAttribute)descriptor.Attributes[typeof(ReadOnlyAttribute)];
            //get the field of readonly attribute 
            System.Reflection.FieldInfo isReadOnly = attrib.GetType().GetField("isReadOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? attrib.GetType().GetField("<IsReadOnly>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // obj must be a RegionProperties.
            var region = ((RegionProperties)obj);
            // Makes the property read-only for every region type other than Inclusion.
            isReadOnly.SetValue(attrib, (region.RegionType != VideoRegionType.Inclusion));
            gbThreshold.Enabled = gbSensitivity.Enabled = region.RegionType == VideoRegionType.Inclusion;
        }

        /// <summary>
        /// sets result of motion detection parameters to camera
        /// </summary>
        /// <param name="status">false in case of unable to set to camera</param>
        public void showResult(bool status)
        {
            // Only the failure path sets Enabled to true; after success, Enabled is left as it is.
            if (status)
            {
                MessageBox.Show("Motion Detection Settings successfully stored on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                this.Enabled = true;
                MessageBox.Show("Unable to store Motion Detection Settings on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Set the Browsable attribute of any property in the property grid ON or OFF.
        /// </summary>
        /// <param name="obj">the object containing the particular attribte</param>
        /// <param name="propertyName">the propert name</param>
        public void BrowsablrGridProperty(object obj, string propertyName)
        {
            // Reflects into the named property's BrowsableAttribute in the same way as
            // DisablePropertyGridProperty.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(obj.GetType())[propertyName];

            BrowsableAttribute attrib = (BrowsableAttribute)descriptor.Attributes[typeof(BrowsableAttribute)];

            System.Reflection.FieldInfo browsable = attrib.GetType().GetField("browsable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? attrib.GetType().GetField("<Browsable>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // When neither field name is found, nothing changes. Otherwise the flag is always set
            // to true; no path hides the property.
            if (browsable != null)
            {
                //Change the value of browsable on the runtime.
                browsable.SetValue(attrib, true);
            }
        }
        #endregion
    }
}
