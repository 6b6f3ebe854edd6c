/*
 * Edits one motion-detection region held in a shared ViewerSetting: the constructor loads the
 * region at ClickedRegion into the track bars and masked text boxes, and every edit path (track
 * bar Scroll or MouseUp, Enter in a text box, Restore) writes into m_newRegion. Leaving the form
 * writes m_newRegion back into regionList at the same index and starts timer_MD. The MouseEnter
 * and MouseMove handlers on the form and its controls stop that timer. If it does fire, the tick
 * closes the form, and FormClosed writes the region back once more.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Threading;
using DxPlay.Repository;


namespace DxPlay
{
    /// <summary>
    /// Borderless popup that edits sensitivity and threshold of one region in place, taking values
    /// from track bars or typed entries, and closes itself after the pointer stays away long
    /// enough.
    /// </summary>
    public class MDWindow : Form
    {
        /// <summary>
        /// Shared with the caller; the only slot this form writes in it is
        /// regionList[clickedRegion].
        /// </summary>
        private ViewerSetting m_viewerSettings;
        private Sregion m_region;
        /// <summary>
        /// Working value that every edit handler changes and both MouseLeave and FormClosed store
        /// back.
        /// </summary>
        private Sregion m_newRegion;
        /// <summary>
        /// Read once in the constructor, so both write-backs target the same slot that was loaded.
        /// </summary>
        private int clickedRegion;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MaskedTextBox mktxt_SetSensitivity;
        private System.Windows.Forms.MaskedTextBox mktxt_SetThreshold;
        private System.Windows.Forms.TrackBar trackBar_SetSensitivity;
        private System.Windows.Forms.TrackBar trackBar_SetThreshold;
        private System.Windows.Forms.Button button_RestoreThreshold;
        private System.Windows.Forms.Label label_AdjustThreshold;
        private System.Windows.Forms.Timer timer_MD;
        /// <summary>
        /// Used only by the Restore button; both defaults lie inside the track bars' 0 to 100
        /// range.
        /// </summary>
        private int defaultMDSensitivity = 80; // default settings for preset
        private int defaultMDThreshold = 10; // default settings for preset
        /// <summary>
        /// Milliseconds, as Timer.Interval expects.
        /// </summary>
        private int timeMDWindowClose = 2000; // time until the windows closes
        private System.Windows.Forms.Label label_Sensitivity;
        private System.Windows.Forms.Label label_Threshold;

        public MDWindow(ViewerSetting viewerSetting)
        {
            // Must run first, because the constructor fills controls created here.
            InitializeComponent();
            // Set current values in the track bars
            m_viewerSettings = viewerSetting;
            // ClickedRegion must be a valid index into regionList, or the lookup below throws.
            clickedRegion = viewerSetting.MotionDetectionSettings.ClickedRegion;
            // The region's sensitivity and threshold are read from this slot to fill the controls
            // below.
            m_region = viewerSetting.MotionDetectionSettings.NewScanResult.regionList[clickedRegion];
            // TrackBar.Value throws ArgumentOutOfRangeException outside 0 to 100, so stored region
            // values must already lie in that range.
            trackBar_SetSensitivity.Value   = m_region.sensitivity;
            trackBar_SetThreshold.Value     = m_region.threshold;
            // The text boxes start out matching the track bars, and the handlers below keep the
            // two in step.
            mktxt_SetSensitivity.Text       = m_region.sensitivity.ToString();
            mktxt_SetThreshold.Text         = m_region.threshold.ToString();
            // Edits start from the stored values, so a field the user never touches is written
            // back unchanged.
            m_newRegion = m_region;
        }

        private void timer_MD_Tick(object sender, EventArgs e)
        {
            Debug.WriteLine("timer_MD_Tick");
            // Stopping and disposing first keeps the tick from firing again while Close runs, and
            // Close raises FormClosed, which stores the region.
            timer_MD.Stop();
            timer_MD.Dispose();
            Close();
        }

        private void MDWindow_MouseLeave(object sender, EventArgs e)
        {
            Debug.WriteLine("MDWindow_MouseLeave");
            // Moving from the form background onto a child control also raises the form's
            // MouseLeave, so the controls' MouseEnter and MouseMove handlers stop this timer
            // again; only staying outside for the full interval closes the popup.
            timer_MD.Interval = timeMDWindowClose;
            // Each MouseLeave restarts the full 2000 ms countdown.
            timer_MD.Start();
            // saving the review could lead to overwriting the settings made for different presets
            m_viewerSettings.MotionDetectionSettings.NewScanResult.regionList[clickedRegion] = m_newRegion;

            // Iterates up to NewScanResult.size, so size must not exceed the number of entries in
            // regionList or the indexer throws.
            for (int index = 0; index < m_viewerSettings.MotionDetectionSettings.NewScanResult.size; index++)
            {
                Console.WriteLine("Saved Tile: {0}, Count: {1}, threshold: {2}, sensitivity: {3}",
                    index, m_viewerSettings.MotionDetectionSettings.NewScanResult.regionList[index].tilesCount,
                    m_viewerSettings.MotionDetectionSettings.NewScanResult.regionList[index].threshold,
                    m_viewerSettings.MotionDetectionSettings.NewScanResult.regionList[index].sensitivity);
            }
        }

        // Saves sensitivities and thresholds for region if user leaves the window through closing instead of moving the mouse away
        private void MDWindow_FormClosed(Object sender, FormClosedEventArgs e)
        {
            Debug.WriteLine("MDWindow_FormClosed");
            // Repeats the MouseLeave write, so edits still reach the settings when the form is
            // closed while the pointer is still over it.
            m_viewerSettings.MotionDetectionSettings.NewScanResult.regionList[clickedRegion] = m_newRegion;
        }

        private void MDWindow_MouseEnter(object sender, EventArgs e)
        {
            Debug.WriteLine("MDWindow_MouseEnter");
            // Returning within the 2000 ms cancels the pending close.
            timer_MD.Stop();
        }

        private void Control_MouseEnter(object sender, EventArgs e)
        {
            Debug.WriteLine("Control_MouseEnter");
            // Child controls raise their own MouseEnter, and the form's MouseEnter does not fire
            // when the pointer moves directly onto a child, so each control stops the timer
            // itself.
            timer_MD.Stop();
        }

        private void Control_MouseMove(object sender, EventArgs e)
        {
            Debug.WriteLine("Control_MouseMove");
            // Also stops the timer on every movement over a control, which cancels a close started
            // by the form's MouseLeave as the pointer crossed onto that control.
            timer_MD.Stop();
        }

        private void trackBar_SetSensitivity_MouseUp(object sender, MouseEventArgs e)
        {
            // The region takes the value when the mouse is released, and on Scroll, which the
            // mouse wheel and the arrow keys raise without a MouseUp.
            m_newRegion.sensitivity = trackBar_SetSensitivity.Value;
        }

        private void trackBar_SetSensitivity_Scroll(object sender, EventArgs e)
        {
            // Scroll fires during dragging, so the text box follows the thumb as it moves.
            mktxt_SetSensitivity.Text = trackBar_SetSensitivity.Value.ToString();
            m_newRegion.sensitivity = trackBar_SetSensitivity.Value;
        }

        private void trackBar_SetThreshold_MouseUp(object sender, MouseEventArgs e)
        {
            // Same role as the sensitivity MouseUp handler, here for the threshold.
            m_newRegion.threshold = trackBar_SetThreshold.Value;
        }

        private void trackBar_SetThreshold_Scroll(object sender, EventArgs e)
        {
            mktxt_SetThreshold.Text = trackBar_SetThreshold.Value.ToString();
            // The text box and the region both follow the thumb while the threshold is dragged.
            m_newRegion.threshold = trackBar_SetThreshold.Value;
        }

        // text box for typing in the sensitivity
        private void mktxt_SetSensitivity_KeyPress(object sender, KeyPressEventArgs e)
        {
            // if 'Enter' is pressed
            if (e.KeyChar == (char)Keys.Return)
            {
                Debug.WriteLine("mktxt_SetSensitivity_KeyPress");

                // Mask "999" makes every digit optional, so Enter on an empty box, or on one with an
                // empty place between digits, reaches here; resetting the text to the track bar
                // keeps both controls in step.
                if (!int.TryParse(mktxt_SetSensitivity.Text, out _))
                {
                    // On a parse failure, the message is shown and the box is reset to the track
                    // bar value before returning, so m_newRegion keeps its previous value.
                    MessageBox.Show("Value must be in the range of 0 to 100", "Failed to Set Sensitivity");
                    mktxt_SetSensitivity.Text = trackBar_SetSensitivity.Value.ToString();
                    return;
                }
                // The mask allows up to 999, so the upper bound is the check that can fail, for
                // example "150" is rejected and the box shows the track bar value again.
                if (int.Parse(mktxt_SetSensitivity.Text) < 0 || int.Parse(mktxt_SetSensitivity.Text) > 100)
                {
                    MessageBox.Show("Value must be in the range of 0 to 100", "Failed to Set Sensitivity");
                    mktxt_SetSensitivity.Text = trackBar_SetSensitivity.Value.ToString();
                    return;
                }
                // The track bar is set first and the region copies from it, so both hold the same
                // value.
                trackBar_SetSensitivity.Value = int.Parse(mktxt_SetSensitivity.Text);
                // Setting Value in code does not raise Scroll, so the region must be assigned here
                // directly.
                m_newRegion.sensitivity = trackBar_SetSensitivity.Value;
            }
        }


        /// <summary>
        /// Same rules as the sensitivity box, applied to the threshold.
        /// </summary>
        private void mktxt_SetThreshold_KeyPress(object sender, KeyPressEventArgs e)
        {
            // if 'Enter' is pressed
            if (e.KeyChar == (char)Keys.Return)
            {
                Debug.WriteLine("mktxt_SetThreshold_KeyPress");

                // An empty box or a blank position between digits fails here, as in the
                // sensitivity handler.
                if (!int.TryParse(mktxt_SetThreshold.Text, out _))
                {
                    MessageBox.Show("Value must be in the range of 0 to 100", "Failed to Set Threshold");
                    mktxt_SetThreshold.Text = trackBar_SetThreshold.Value.ToString();
                    return;
                }
                // For example, "250" fails the upper bound, and the box goes back to the current
                // track bar value.
                if (int.Parse(mktxt_SetThreshold.Text) < 0 || int.Parse(mktxt_SetThreshold.Text) > 100)
                {
                    MessageBox.Show("Value must be in the range of 0 to 100", "Failed to Set Threshold");
                    mktxt_SetThreshold.Text = trackBar_SetThreshold.Value.ToString();
                    return;
                }
                // Safe for TrackBar.Value because both bounds were checked above; the region is
                // assigned explicitly because Scroll is not raised.
                trackBar_SetThreshold.Value = int.Parse(mktxt_SetThreshold.Text);
                m_newRegion.threshold = trackBar_SetThreshold.Value;
            }     
        }


        private void button_RestoreThreshold_Click(object sender, EventArgs e)
        {
            // Resets both to 80 and 10; the values reach the settings only on MouseLeave or close.
            Debug.WriteLine("button_RestoreThreshold_Click");

            // change trackbar settings
            trackBar_SetSensitivity.Value  = defaultMDSensitivity;
            // Programmatic Value changes raise no Scroll, so the region and the text boxes are
            // updated by hand below.
            trackBar_SetThreshold.Value    = defaultMDThreshold;
 
            // change storage properties
            m_newRegion.sensitivity = defaultMDSensitivity;
            m_newRegion.threshold   = defaultMDThreshold;

            // change text result for settings
            mktxt_SetSensitivity.Text   = defaultMDSensitivity.ToString();
            mktxt_SetThreshold.Text     = defaultMDThreshold.ToString();
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns timer_MD, which was constructed with this container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Creates and places the controls and wires every child's MouseEnter and most children's
        /// MouseMove to the handlers that stop timer_MD, so the pointer counts as inside the popup
        /// anywhere over it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components                 = new System.ComponentModel.Container();
            this.mktxt_SetSensitivity       = new System.Windows.Forms.MaskedTextBox();
            this.mktxt_SetThreshold         = new System.Windows.Forms.MaskedTextBox();
            this.trackBar_SetSensitivity    = new System.Windows.Forms.TrackBar();
            this.trackBar_SetThreshold      = new System.Windows.Forms.TrackBar();
            this.button_RestoreThreshold    = new System.Windows.Forms.Button();
            this.label_AdjustThreshold      = new System.Windows.Forms.Label();
            this.timer_MD                   = new System.Windows.Forms.Timer(this.components);
            this.label_Sensitivity          = new System.Windows.Forms.Label();
            this.label_Threshold            = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_SetSensitivity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_SetThreshold)).BeginInit();
            this.SuspendLayout();
            // 
            // sensitivity: mktxt_SetSensitivity
            // 
            this.mktxt_SetSensitivity.HidePromptOnLeave = true;
            this.mktxt_SetSensitivity.Location = new System.Drawing.Point(91, 48);
            this.mktxt_SetSensitivity.Mask = "999";
            this.mktxt_SetSensitivity.Name = "mktxt_SetSensitivity";
            this.mktxt_SetSensitivity.PromptChar = ' ';
            this.mktxt_SetSensitivity.Size = new System.Drawing.Size(28, 22);
            this.mktxt_SetSensitivity.TabIndex = 11;
            this.mktxt_SetSensitivity.Text = "0";
            this.mktxt_SetSensitivity.MouseEnter += new System.EventHandler(this.Control_MouseEnter);
            this.mktxt_SetSensitivity.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mktxt_SetSensitivity_KeyPress);
            // 
            // threshold mktxt_SetThreshold
            // 
            this.mktxt_SetThreshold.HidePromptOnLeave = true;
            this.mktxt_SetThreshold.Location = new System.Drawing.Point(91, 96);
            this.mktxt_SetThreshold.Mask = "999";
            this.mktxt_SetThreshold.Name = "mktxt_SetThreshold";
            this.mktxt_SetThreshold.PromptChar = ' ';
            this.mktxt_SetThreshold.Size = new System.Drawing.Size(28, 22);
            this.mktxt_SetThreshold.TabIndex = 13;
            this.mktxt_SetThreshold.Text = "0";
            this.mktxt_SetThreshold.MouseEnter += new System.EventHandler(this.Control_MouseEnter);
            this.mktxt_SetThreshold.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mktxt_SetThreshold_KeyPress);
            // 
            // sensitivity trackBar_SetSensitivity
            // 
            this.trackBar_SetSensitivity.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackBar_SetSensitivity.AutoSize = false;
            this.trackBar_SetSensitivity.Location = new System.Drawing.Point(11, 48);
            this.trackBar_SetSensitivity.Maximum = 100;
            this.trackBar_SetSensitivity.Name = "trackBar_SetSensitivity";
            this.trackBar_SetSensitivity.Size = new System.Drawing.Size(79, 22);
            this.trackBar_SetSensitivity.TabIndex = 10;
            this.trackBar_SetSensitivity.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar_SetSensitivity.Scroll += new System.EventHandler(this.trackBar_SetSensitivity_Scroll);
            this.trackBar_SetSensitivity.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_SetSensitivity_MouseUp);
            this.trackBar_SetSensitivity.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Control_MouseMove);
            this.trackBar_SetSensitivity.MouseEnter += new System.EventHandler(this.Control_MouseEnter);
            // 
            // threshold trackBar_SetThreshold
            // 
            this.trackBar_SetThreshold.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackBar_SetThreshold.AutoSize = false;
            this.trackBar_SetThreshold.Location = new System.Drawing.Point(11, 96);
            this.trackBar_SetThreshold.Maximum = 100;
            this.trackBar_SetThreshold.Name = "trackBar_SetThreshold";
            this.trackBar_SetThreshold.Size = new System.Drawing.Size(79, 22);
            this.trackBar_SetThreshold.TabIndex = 12;
            this.trackBar_SetThreshold.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar_SetThreshold.Scroll += new System.EventHandler(this.trackBar_SetThreshold_Scroll);
            this.trackBar_SetThreshold.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_SetThreshold_MouseUp);
            this.trackBar_SetThreshold.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Control_MouseMove);
            this.trackBar_SetThreshold.MouseEnter += new System.EventHandler(this.Control_MouseEnter);
            // 
            // button_RestoreThreshold
            // 
            this.button_RestoreThreshold.Location = new System.Drawing.Point(31, 128);
            this.button_RestoreThreshold.Name = "button_RestoreThreshold";
            this.button_RestoreThreshold.Size = new System.Drawing.Size(68, 20);
            this.button_RestoreThreshold.TabIndex = 14;
            this.button_RestoreThreshold.Text = "Restore";
            this.button_RestoreThreshold.UseVisualStyleBackColor = true;
            this.button_RestoreThreshold.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Control_MouseMove);
            this.button_RestoreThreshold.Click += new System.EventHandler(this.button_RestoreThreshold_Click);
            this.button_RestoreThreshold.MouseEnter += new System.EventHandler(this.Control_MouseEnter);
            // 
            // label_AdjustThreshold
            // 
            this.label_AdjustThreshold.AutoSize = true;
            this.label_AdjustThreshold.Location = new System.Drawing.Point(23, 11);
            this.label_AdjustThreshold.Name = "label_AdjustThreshold";
            this.label_AdjustThreshold.Size = new System.Drawing.Size(85, 12);
            this.label_AdjustThreshold.TabIndex = 8;
            this.label_AdjustThreshold.Text = "Adjust Threshold";
            this.label_AdjustThreshold.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Control_MouseMove);
            this.label_AdjustThreshold.MouseEnter += new System.EventHandler(this.Control_MouseEnter);
            // 
            // timer_MD
            // 
            this.timer_MD.Tick += new System.EventHandler(this.timer_MD_Tick);
            // 
            // label_Sensitivity
            // 
            this.label_Sensitivity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Sensitivity.AutoSize = true;
            this.label_Sensitivity.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(213)))), ((int)(((byte)(213)))));
            this.label_Sensitivity.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Sensitivity.Location = new System.Drawing.Point(34, 28);
            this.label_Sensitivity.Name = "label_Sensitivity";
            this.label_Sensitivity.Size = new System.Drawing.Size(60, 15);
            this.label_Sensitivity.TabIndex = 15;
            this.label_Sensitivity.Text = "Sensitivity";
            this.label_Sensitivity.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Control_MouseMove);
            this.label_Sensitivity.MouseEnter += new System.EventHandler(this.Control_MouseEnter);
            // 
            // label_Threshold
            // 
            this.label_Threshold.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Threshold.AutoSize = true;
            this.label_Threshold.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(213)))), ((int)(((byte)(213)))));
            this.label_Threshold.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Threshold.Location = new System.Drawing.Point(34, 76);
            this.label_Threshold.Name = "label_Threshold";
            this.label_Threshold.Size = new System.Drawing.Size(62, 15);
            this.label_Threshold.TabIndex = 15;
            this.label_Threshold.Text = "Threshold";
            this.label_Threshold.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Control_MouseMove);
            this.label_Threshold.MouseEnter += new System.EventHandler(this.Control_MouseEnter);
            // 
            // MDWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(213)))), ((int)(((byte)(213)))));
            this.ClientSize = new System.Drawing.Size(130, 156);
            this.Controls.Add(this.label_Threshold);
            this.Controls.Add(this.label_Sensitivity);
            this.Controls.Add(this.mktxt_SetSensitivity);
            this.Controls.Add(this.mktxt_SetThreshold);
            this.Controls.Add(this.trackBar_SetSensitivity);
            this.Controls.Add(this.trackBar_SetThreshold);
            this.Controls.Add(this.button_RestoreThreshold);
            this.Controls.Add(this.label_AdjustThreshold);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MDWindow";
            this.Text = "MDWindow";
            this.MouseEnter += new System.EventHandler(this.MDWindow_MouseEnter);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MDWindow_FormClosed);
            this.MouseLeave += new System.EventHandler(this.MDWindow_MouseLeave);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_SetSensitivity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_SetThreshold)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
