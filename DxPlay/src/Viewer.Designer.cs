namespace DxPlay
{
    using System.Threading;

    using DxPlay.Business;
    using DxPlay.Repository;

    partial class Viewer
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_bRestartVideoThread_shouldStop = true;
                m_restartVideoWaitHandle.Set();
                _stopVideo();
                _disposeVideo();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The docked video and the three mode panels beside it. The panels exist before the
        /// docked control, whose Load handler sets them up.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ctrMotionDetection1 = new ctrMotionDetection();
            this.ctrPrivateRegion1 = new ctrPrivateRegion();
            this.ctrGeneral1 = new ctrGeneral();
            this.ctrCustom1 = new ctrMotionDetection();
            this.ctrPtzPrivacy1 = new ctrPrivateRegion();
            this.m_videoDockedContorl = new VideoDockedControl(m_configuration, m_viewerSetting, this);
            this.niViewer = new System.Windows.Forms.NotifyIcon(this.components);
            this.dTimer = new System.Windows.Forms.Timer(this.components);
            this.joystick_timer = new System.Windows.Forms.Timer(this.components);
            this.restart_timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // m_videoDockedContorl
            // 
            this.m_videoDockedContorl.Location = m_viewerSetting.DefaultPoint;
            this.m_videoDockedContorl.Name = "m_videoDockedContorl";
            this.m_videoDockedContorl.Size = m_viewerSetting.DefaultSize;
            // 
            // ctrMotionDetection1
            // 
            this.ctrMotionDetection1.Location = new System.Drawing.Point(m_viewerSetting.DefaultSize.Width, 0);
            this.ctrMotionDetection1.Name = "ctrMotionDetection1";
            this.ctrMotionDetection1.Visible = false;
            this.ctrMotionDetection1.saveRegion += new ctrMotionDetection.saveRegions(this.ctrMotionDetection_saveRegion);
            this.ctrMotionDetection1.property_value_change += new ctrMotionDetection.PropertValueChange(this.ctrMotionDetection1_property_value_change);
            this.ctrMotionDetection1.checkboxEnableMD += new ctrMotionDetection.enableMD(this.ctrMotionDetection1_checkboxEnableMD);
            // 
            // ctrPrivateRegion1
            // 
            this.ctrPrivateRegion1.Location = new System.Drawing.Point(m_viewerSetting.DefaultSize.Width, 0);
            this.ctrPrivateRegion1.Name = "ctrPrivateRegion1";
            this.ctrPrivateRegion1.Visible = false;
            this.ctrPrivateRegion1.saveRegion += new ctrPrivateRegion.saveRegions(this.ctrPrivateRegion1_saveRegion);
            this.ctrPrivateRegion1.property_value_change += new ctrPrivateRegion.PropertValueChange(this.ctrPrivateRegion1_property_value_change);
            this.ctrPrivateRegion1.checkboxEnablePR += new ctrPrivateRegion.enablePR(this.ctrPrivateRegion1_checkboxEnablePR);
            this.ctrPrivateRegion1.Combo_value_change += new ctrPrivateRegion.ComboValueChange(this.ctrPrivateRegion1_Combo_value_change);
            // 
            // ctrGeneral1
            // 
            this.ctrGeneral1.Location = new System.Drawing.Point(m_viewerSetting.DefaultSize.Width, 0);
            this.ctrGeneral1.Name = "ctrGeneral1";
            this.ctrGeneral1.Visible = false;
            // 
            // ctrCustom1
            // 
            this.ctrCustom1.Location = new System.Drawing.Point(m_viewerSetting.DefaultSize.Width, 0);
            this.ctrCustom1.Name = "ctrCustom1";
            this.ctrCustom1.Visible = false;
            this.ctrCustom1.saveRegion += new ctrMotionDetection.saveRegions(this.ctrCustom1_saveRegion);
            this.ctrCustom1.property_value_change += new ctrMotionDetection.PropertValueChange(this.ctrMotionDetection1_property_value_change);
            this.ctrCustom1.checkboxEnableMD += new ctrMotionDetection.enableMD(this.ctrMotionDetection1_checkboxEnableMD);
            // 
            // ctrPtzPrivacy1
            // 
            this.ctrPtzPrivacy1.Location = new System.Drawing.Point(m_viewerSetting.DefaultSize.Width, 0);
            this.ctrPtzPrivacy1.Name = "ctrPtzPrivacy1";
            this.ctrPtzPrivacy1.Visible = false;
            this.ctrPtzPrivacy1.saveRegion += new ctrPrivateRegion.saveRegions(this.ctrPtzPrivacy1_saveRegion);
            this.ctrPtzPrivacy1.property_value_change += new ctrPrivateRegion.PropertValueChange(this.ctrPrivateRegion1_property_value_change);
            this.ctrPtzPrivacy1.checkboxEnablePR += new ctrPrivateRegion.enablePR(this.ctrPrivateRegion1_checkboxEnablePR);
            this.ctrPtzPrivacy1.Combo_value_change += new ctrPrivateRegion.ComboValueChange(this.ctrPrivateRegion1_Combo_value_change);
            // 
            // niViewer
            // 
            this.niViewer.Icon = System.Drawing.SystemIcons.Information;
            this.niViewer.Text = "Camera UI Control";
            // 
            // dTimer
            // 
            this.dTimer.Interval = 1000;
            this.dTimer.Tick += new System.EventHandler(this.dTimer_Tick);
            // 
            // joystick_timer
            // 
            this.joystick_timer.Interval = 100;
            this.joystick_timer.Tick += new System.EventHandler(this.joystick_timer_Tick);
            // 
            // restart_timer
            // 
            this.restart_timer.Interval = 1000;
            this.restart_timer.Tick += new System.EventHandler(this.restart_timer_Tick);
            this.restart_timer.Enabled = true;
            // 
            // Viewer
            // 
            this.Controls.Add(this.ctrMotionDetection1);
            this.Controls.Add(this.ctrPrivateRegion1);
            this.Controls.Add(this.ctrGeneral1);
            this.Controls.Add(this.ctrCustom1);
            this.Controls.Add(this.ctrPtzPrivacy1);
            this.Controls.Add(this.m_videoDockedContorl);
            this.Name = "Viewer";
            this.Size = m_viewerSetting.DefaultSize;
            this.ResumeLayout(false);
        }

        public ctrMotionDetection ctrMotionDetection1;
        public ctrPrivateRegion ctrPrivateRegion1;
        public ctrGeneral ctrGeneral1;
        public ctrMotionDetection ctrCustom1;
        public ctrPrivateRegion ctrPtzPrivacy1;
        private VideoDockedControl m_videoDockedContorl;
        private System.Windows.Forms.NotifyIcon niViewer;
        private System.Windows.Forms.Timer dTimer;
        private System.Windows.Forms.Timer joystick_timer;
        private System.Windows.Forms.Timer restart_timer;
    }
}
