using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SharpDX.DirectInput;
namespace DxPlay
{
    /// <summary>
    /// User control for private region
    /// </summary>
    public class ctrPrivateRegion : System.Windows.Forms.UserControl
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
            this.chkPrivateRegion = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button_Save = new System.Windows.Forms.Button();
            this.lblColor = new System.Windows.Forms.Label();
            this.comboBox_setRegionColor = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblRgnMsg = new System.Windows.Forms.Label();
            this.PnlContent = new System.Windows.Forms.Panel();
            this.lblSavemsg = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.PnlContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // MyPropertyGrid
            // 
            this.MyPropertyGrid.Location = new System.Drawing.Point(5, 8);
            this.MyPropertyGrid.Name = "MyPropertyGrid";
            this.MyPropertyGrid.Size = new System.Drawing.Size(287, 214);
            this.MyPropertyGrid.TabIndex = 27;
            this.MyPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.MyPropertyGrid_PropertyValueChanged);
            // 
            // chkPrivateRegion
            // 
            this.chkPrivateRegion.AutoSize = true;
            this.chkPrivateRegion.Location = new System.Drawing.Point(16, 19);
            this.chkPrivateRegion.Name = "chkPrivateRegion";
            this.chkPrivateRegion.Size = new System.Drawing.Size(134, 17);
            this.chkPrivateRegion.TabIndex = 31;
            this.chkPrivateRegion.Text = "Enable Privacy Region";
            this.chkPrivateRegion.UseVisualStyleBackColor = true;
            this.chkPrivateRegion.CheckedChanged += new System.EventHandler(this.chkPrivateRegion_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button_Save);
            this.groupBox1.Controls.Add(this.chkPrivateRegion);
            this.groupBox1.Controls.Add(this.lblColor);
            this.groupBox1.Controls.Add(this.comboBox_setRegionColor);
            this.groupBox1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.groupBox1.Location = new System.Drawing.Point(8, 11);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(289, 93);
            this.groupBox1.TabIndex = 32;
            this.groupBox1.TabStop = false;
            // 
            // button_Save
            // 
            this.button_Save.BackColor = System.Drawing.SystemColors.Control;
            this.button_Save.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.button_Save.Location = new System.Drawing.Point(218, 40);
            this.button_Save.Name = "button_Save";
            this.button_Save.Size = new System.Drawing.Size(55, 30);
            this.button_Save.TabIndex = 27;
            this.button_Save.Text = "Save";
            this.button_Save.UseVisualStyleBackColor = false;
            this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // lblColor
            // 
            this.lblColor.AutoSize = true;
            this.lblColor.Location = new System.Drawing.Point(13, 49);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new System.Drawing.Size(74, 13);
            this.lblColor.TabIndex = 35;
            this.lblColor.Text = "Region Color :";
            // 
            // comboBox_setRegionColor
            // 
            this.comboBox_setRegionColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_setRegionColor.FormattingEnabled = true;
            this.comboBox_setRegionColor.Location = new System.Drawing.Point(106, 46);
            this.comboBox_setRegionColor.Name = "comboBox_setRegionColor";
            this.comboBox_setRegionColor.Size = new System.Drawing.Size(88, 21);
            this.comboBox_setRegionColor.TabIndex = 36;
            this.comboBox_setRegionColor.SelectedIndexChanged += new System.EventHandler(this.comboBox_setRegionColor_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(68, 455);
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
            this.lblRgnMsg.Location = new System.Drawing.Point(16, 260);
            this.lblRgnMsg.Name = "lblRgnMsg";
            this.lblRgnMsg.Size = new System.Drawing.Size(100, 13);
            this.lblRgnMsg.TabIndex = 34;
            this.lblRgnMsg.Text = " Maximum 4 regions";
            this.lblRgnMsg.Visible = false;
            // 
            // PnlContent
            // 
            this.PnlContent.Controls.Add(this.MyPropertyGrid);
            this.PnlContent.Controls.Add(this.lblRgnMsg);
            this.PnlContent.Location = new System.Drawing.Point(5, 131);
            this.PnlContent.Name = "PnlContent";
            this.PnlContent.Size = new System.Drawing.Size(297, 240);
            this.PnlContent.TabIndex = 37;
            // 
            // lblSavemsg
            // 
            this.lblSavemsg.AutoSize = true;
            this.lblSavemsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSavemsg.ForeColor = System.Drawing.Color.Red;
            this.lblSavemsg.Location = new System.Drawing.Point(39, 111);
            this.lblSavemsg.Name = "lblSavemsg";
            this.lblSavemsg.Size = new System.Drawing.Size(236, 13);
            this.lblSavemsg.TabIndex = 38;
            this.lblSavemsg.Text = "You will need to save for changes to take effect.";
            // 
            // ctrPrivateRegion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSavemsg);
            this.Controls.Add(this.PnlContent);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Name = "ctrPrivateRegion";
            this.Size = new System.Drawing.Size(315, 513);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.PnlContent.ResumeLayout(false);
            this.PnlContent.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion

        #region Interface events & methods
        /// <summary>
        /// Defines the entity that invokes the delegate (or delegates) stored in this event.
        /// It get triggfererd  when the 'set' button of the 'private masking' is clicked.   
        /// </summary>
        public event saveRegions saveRegion;
        /// <summary>
        /// The flag is the privacy checkbox state at the moment Save is clicked.
        /// </summary>
        public delegate void saveRegions(bool enablePrivacyRegion);

        /// <summary>
        /// Defines the entity that invokes the delegate (or delegates) stored in this event.
        /// It get triggfererd when the 'Enable Privacy Region' checkbox is changed.
        /// </summary>
        public event enablePR checkboxEnablePR;
        public delegate void enablePR(bool enablePrivacyRegion);

        /// <summary>
        ///  Occurs when the value of a switches and privacy masking property grid values is changed   
        /// </summary>
        public event PropertValueChange property_value_change;
        public delegate void PropertValueChange(object sender, PropertyValueChangedEventArgs e);

        /// <summary>
        /// Defines the entity that invokes the delegate (or delegates) stored in this event. 
        /// It gets triggered when the selected index of the combo box is changed. 
        /// </summary>
        public event ComboValueChange Combo_value_change;
        public delegate void ComboValueChange(RegionColor ObjValue);
        #endregion

        #region private variables
        private System.Windows.Forms.Button button_Save;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblRgnMsg;
        /// <summary>
        /// These fields are public so code outside the control can set the grid's selected object
        /// and read or set the checkbox and colour directly.
        /// </summary>
        public System.Windows.Forms.PropertyGrid MyPropertyGrid;
        public System.Windows.Forms.CheckBox chkPrivateRegion;
        public System.Windows.Forms.ComboBox comboBox_setRegionColor ;
        private System.Windows.Forms.Label lblColor;
        public System.Windows.Forms.Panel PnlContent;
        public System.Windows.Forms.Label lblSavemsg;
        #endregion

        #region constructor
        /// <summary>
        /// Constructor of private region
        /// </summary>
        public ctrPrivateRegion()
        {
            
            InitializeComponent();
            // Each list item is a RegionColor value, so the selection handler can cast
            // SelectedValue straight back to the enum. Setting DataSource can raise
            // SelectedIndexChanged before any host has subscribed to Combo_value_change.
            comboBox_setRegionColor.DataSource = Enum.GetValues(typeof(RegionColor));
        }
        #endregion

        /// <summary>
        /// Method performs on save button click which triggers 'saveRegion' delegate.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Save_Click(object sender, EventArgs e)
        {
            // Passes the checkbox state as it stands when Save is clicked. Toggling the box on its
            // own raises only checkboxEnablePR, not this event.
            this.saveRegion(chkPrivateRegion.Checked);   
        }
        /// <summary>
        /// Method performs on changing the value of the properties on property grid which triggers 'property_value_change' delegate.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void MyPropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
           // Forwards the grid's own sender and arguments unchanged, so subscribers can read
           // ChangedItem and OldValue.
           property_value_change(s, e);
        }
        /// <summary>
        /// Method performs on checkbox changed which triggers 'checkboxEnablePR' delegate.
        /// </summary>
        private void chkPrivateRegion_CheckedChanged(object sender, System.EventArgs e)
        {
           // CheckedChanged also fires when Checked is set from code, so subscribers see
           // programmatic changes as well as clicks.
           checkboxEnablePR(this.chkPrivateRegion.Checked);
           
        }
        /// <summary>
        /// Method performs on the value change of the combobox which triggers 'Combo_value_change' delegate.
        /// </summary>
        private void comboBox_setRegionColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips raising the event when nobody has subscribed, as happens while the constructor
            // binds the list.
            if (Combo_value_change != null)
            {
                // No ValueMember is set, so SelectedValue is the enum item itself, not a member of
                // it.
                RegionColor Objvalue = (RegionColor)comboBox_setRegionColor.SelectedValue;
                Combo_value_change(Objvalue);
            }

        }
        #region Public methods
        /// <summary>
        /// Enable/Disable(read only) attribute in the property grid control
        /// </summary>
        public void DisablePropertyGridProperty(object obj, string propertyName, bool IsReadOnly)
        {
           
            //obj=any object which has properties, propertyName= name of property
            //get the attributes for property
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(obj.GetType())[propertyName];
            //find the read only attribute
            ReadOnlyAttribute attrib = (ReadOnlyAttribute)descriptor.Attributes[typeof(ReadOnlyAttribute)];
            //get the field of readonly attribute 
            System.Reflection.FieldInfo isReadOnly = attrib.GetType().GetField("isReadOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? attrib.GetType().GetField("<IsReadOnly>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            //set field of ReadOnlyAttribute to the requested read only state. 
            isReadOnly.SetValue(attrib, IsReadOnly);
         }
        /// <summary>
        /// sets result of setting private masking parameters to camera
        /// </summary>
        /// <param name="status">false in case of unable to set to camera</param>
        public void showResult(bool status)
        {
            if (status)
            {
                MessageBox.Show("Motion Detection Settings successfully stored on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // Only the failure path re-enables the control. On success its Enabled state is
                // left as it was.
                this.Enabled = true;
                MessageBox.Show("Unable to store Motion Detection Settings on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
        #endregion
    }
}
