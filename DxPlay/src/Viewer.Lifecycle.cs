namespace DxPlay
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    using DxPlay.Business;
    using DxPlay.Repository;

    #endregion

    public partial class Viewer : UserControl, IObjectSafety
    {
        #region Constants

        /// <summary>
        /// These are the IObjectSafety option bits. Both are always reported as supported, and both
        /// start enabled.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0;
        /// <summary>
        /// This HRESULT does not fit in int, hence unchecked; like other failure codes, it is
        /// negative.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);

        #endregion

        #region Fields

        private ViewerSetting m_viewerSetting;
        private Configuration m_configuration;
        private VideoControl m_play;
        private Mutex m_VideoCtrlMutex;
        private EventWaitHandle m_restartVideoWaitHandle;
        private Thread m_restartVideoThread;
        private bool m_bRestartVideoThread_shouldStop;
        private bool m_bShouldRestartVideo;
        private FullscreenWindow m_fullWindow;
        private SoundCapturer m_soundCap;
        private PanTiltZoomJoyStick js;
        private FFDShowAPI.FFDShowAPI ffd;
        private StreamingChannel currentStream;
        private Action m_Action;
        private int m_safetyOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;

        private int ChannelNo;
        private string width, height;
        private string rtspPort, channelID, channelName, maxFrameRate, securityEnabled, audioType, audioSamplingRate, h264Bitrate;
        private int currentVolume;
        private int minVolume = -10000;
        private int maxVolume = 0;
        private int defaultAudioAmplifyLevel = 150000;
        private int lastNumDisplayedFrame;
        private bool isFirstNumDisplayedFrame;

        private bool IsRegionNotDrawn, isSpecificRegion, SavePTZSatatus, isGetMotionDetectionSetting, isGetPrivacyRegionSetting, isFlipped, isMirror;
        private bool zoomCompebilities, panCompebilities, isAutoFocusSupported, isFullAutoFocusSupported, IsFisheyeCamera;
        private bool CheckCursorPos, IsPatrolStart;

        #endregion

        #region Properties set by the hosting page

        public int ParamsPerShape { get; set; }
        public int MaxRectanglesAllowed { get; set; }
        public int MaxLinesAllowed { get; set; }
        public int MaxArrowsAllowed { get; set; }

        public string Param1DisplayName { get; set; }
        public string Param2DisplayName { get; set; }
        public string Param3DisplayName { get; set; }
        public string Param4DisplayName { get; set; }
        public string Param5DisplayName { get; set; }
        public string Param6DisplayName { get; set; }
        public string Param7DisplayName { get; set; }
        public string Param8DisplayName { get; set; }
        public string Param1Description { get; set; }
        public string Param2Description { get; set; }
        public string Param3Description { get; set; }
        public string Param4Description { get; set; }
        public string Param5Description { get; set; }
        public string Param6Description { get; set; }
        public string Param7Description { get; set; }
        public string Param8Description { get; set; }

        public ViewerSetting ViewerSettings
        {
            get { return m_viewerSetting; }
        }

        public bool PTZCompebilities { get; set; }
        public bool IsPTZUsingMouseAllowed { get; set; }
        public bool isStopRequestSend { get; set; }
        public bool isCustomRegionDraw { get; set; }

        #endregion

        public Viewer()
        {
            DebugLog.generateLogFile();
            // Settings and configuration must exist before InitializeComponent, which hands them
            // to the docked control and sizes every panel from DefaultSize.
            m_viewerSetting = new ViewerSetting();
            m_configuration = new Configuration(m_viewerSetting);
            m_VideoCtrlMutex = new Mutex();
            // This is an auto-reset handle: each Set releases one waiter, then the handle resets.
            // The same handle goes to every VideoControl and is set by Dispose.
            m_restartVideoWaitHandle = new AutoResetEvent(false);

            InitializeComponent();

            // Dispose sets this flag and then the handle to end the thread.
            m_bRestartVideoThread_shouldStop = false;
            m_restartVideoThread = new Thread(new ThreadStart(Viewer_Restart_Handler));
            m_restartVideoThread.Name = "Viewer Restart Thread";
            // The thread is background, so it never keeps the process alive on its own.
            m_restartVideoThread.IsBackground = true;
            m_restartVideoThread.Start();
        }

        #region IObjectSafety

        /// <summary>
        /// The control is safe for scripting and for initialisation from the page.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            pdwEnabledOptions = m_safetyOptions;
            return S_OK;
        }

        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            // A mask with any bit besides the two supported ones fails and changes nothing.
            if ((dwOptionSetMask & ~(INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA)) != 0)
            {
                return E_FAIL;
            }
            // Only the bits in the mask change. For example, with both options on (3), mask 1 and
            // enabled 0 leave 2.
            m_safetyOptions = (m_safetyOptions & ~dwOptionSetMask) | (dwEnabledOptions & dwOptionSetMask);
            return S_OK;
        }

        #endregion

        #region Video

        private void _stopVideo()
        {
            DebugLog.generateLog("Viewer::_stopVideo()", "BEGIN");
            if (m_play != null)
            {
                m_play.stop();
            }
        }

        private void _disposeVideo()
        {
            DebugLog.generateLog("Viewer::_disposeVideo()", "BEGIN");
            // The joystick stops with the video, and _reinitAndPlayVideo starts it again after
            // play.
            stopJoystick();
            if (m_play != null)
            {
                m_play.Dispose();
                // Both references are cleared, so isStarted turns false and the docked control
                // holds no disposed player.
                m_play = null;
                m_videoDockedContorl.setVideoDockedControl(null);
            }
        }

        private void _reinitAndPlayVideo()
        {
            DebugLog.generateLog("Viewer::_reinitAndPlayVideo()", "BEGIN");
            // The old player is stopped and disposed before the new one exists, so at most one
            // plays.
            _stopVideo();
            _disposeVideo();
            m_play = new VideoControl(m_videoDockedContorl, m_viewerSetting, m_restartVideoWaitHandle, ChannelNo, m_configuration.IsFishEyeCamera);
            m_videoDockedContorl.setVideoDockedControl(m_play);
            m_play.play();
            // dTimer runs only for a fisheye camera; every restart turns it off for any other
            // camera.
            dTimer.Enabled = m_configuration.IsFishEyeCamera;
            startJoystick();
            DebugLog.generateLog("Viewer::_reinitAndPlayVideo()", "END");
        }

        /// <summary>
        /// Plays the stream again once the restart thread has seen the graph stop.
        /// </summary>
        private void restart_timer_Tick(object sender, EventArgs e)
        {
            // restart_timer ticks every second from construction, but a tick does work only once
            // m_bShouldRestartVideo is set.
            if (!m_bShouldRestartVideo)
            {
                return;
            }
            // The flag is cleared before restarting, so one request gives one restart.
            m_bShouldRestartVideo = false;
            // With no video started, or after disposal, the request is dropped instead of starting
            // playback.
            if (m_play != null)
            {
                // The same mutex guards PTZ requests and dewarp changes, so none of them uses
                // m_play while it is disposed and replaced.
                m_VideoCtrlMutex.WaitOne();
                _reinitAndPlayVideo();
                m_VideoCtrlMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// This is true from the first play until disposal.
        /// </summary>
        public bool isStarted()
        {
            return m_play != null;
        }

        public float getFPS()
        {
            // The result is 0 when no video has been started or after it was disposed.
            return m_play != null ? m_play.getFPS() : 0;
        }

        #endregion

        #region PTZ

        /// <summary>
        /// Sends a continuous pan, tilt and zoom move to the camera; all zeros stop it. The mouse
        /// hold and the joystick call it; a continuous move has no focus part.
        /// </summary>
        public void ctrPtzPrivacy1_PanTiltZoom_button_click(int pan, int tilt, int zoom, int focus, string action)
        {
            DebugLog.generateLog("Viewer::ctrPtzPrivacy1_PanTiltZoom_button_click()", "BEGIN " + action + " pan: " + pan + ", tilt: " + tilt + ", zoom: " + zoom);
            // The mutex is held across the request, so a move never overlaps a restart or a dewarp
            // change.
            m_VideoCtrlMutex.WaitOne();
            try
            {
                PTZData ptzData = new PTZData();
                ptzData.Pan = pan.ToString();
                ptzData.Tilt = tilt.ToString();
                ptzData.Zoom = zoom.ToString();
                m_configuration.sendPTZPanTiltZoomHTTPSrequest(ptzData);
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the mutex is still released below.
                DebugLog.generateLog("Viewer::ctrPtzPrivacy1_PanTiltZoom_button_click()", ex.Message + " " + ex.StackTrace);
            }
            m_VideoCtrlMutex.ReleaseMutex();
            DebugLog.generateLog("Viewer::ctrPtzPrivacy1_PanTiltZoom_button_click()", "END");
        }

        /// <summary>
        /// The joystick drives a true PTZ camera while its video plays: the joystick timer polls it.
        /// Without an attached joystick nothing starts.
        /// </summary>
        private void startJoystick()
        {
            // This runs only for a PTZ camera and only once; a second call keeps the joystick
            // already made.
            if (!PTZCompebilities || js != null)
            {
                return;
            }
            DebugLog.generateLog("Viewer::startJoystick()", "BEGIN");
            js = new PanTiltZoomJoyStick();
            if (js.CreateDevice())
            {
                joystick_timer.Start();
            }
            else
            {
                // With no device, js is cleared so the next start tries again.
                js = null;
            }
            DebugLog.generateLog("Viewer::startJoystick()", "END");
        }

        private void stopJoystick()
        {
            // The timer stops before the device is released, so no tick polls a released device.
            joystick_timer.Stop();
            if (js != null)
            {
                js.ReleaseDevice();
                js = null;
            }
        }

        /// <summary>
        /// Privacy zones of a true PTZ camera: each zone is kept with the camera position it was
        /// drawn at, so one zone is edited at a time. Opening reads the stored zones, turns the
        /// camera to the first and shows it; with none stored a default zone is offered.
        /// ctrPtzPrivacy1's Save stores the edited zone through ctrPtzPrivacy1_saveRegion.
        /// </summary>
        private void setPTZPrivacyZone(bool enablePZ)
        {
            DebugLog.generateLog("Viewer::setPTZPrivacyZone()", "BEGIN " + enablePZ);
            try
            {
                if (enablePZ == true)
                {
                    if (m_play != null)
                    {
                        m_play.isSettingsEnabled = true;
                    }
                    m_videoDockedContorl.isMotionDetection = false;
                    m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled = false;
                    ctrMotionDetection1.Visible = false;
                    m_videoDockedContorl.isGeneral = false;
                    m_viewerSetting.GeneralSettings.GeneralEnabled = false;
                    ctrGeneral1.Visible = false;
                    m_videoDockedContorl.isCustomCameraSettings = false;
                    ctrCustom1.Visible = false;
                    ctrPrivateRegion1.Visible = false;
                    m_videoDockedContorl.IsRectangleDraw = false;

                    m_videoDockedContorl.isPrivacyRegion = true;
                    m_videoDockedContorl.setLayout();
                    // The fixed-camera lists are emptied so that only the one zone being edited is
                    // drawn.
                    m_videoDockedContorl.oGrid.rectangles.Clear();
                    m_videoDockedContorl.oGrid.Regions.Clear();

                    ctrPtzPrivacy1.Location = new Point(m_viewerSetting.DefaultSize.Width, ctrPtzPrivacy1.Location.Y);
                    ctrPtzPrivacy1.Height = m_viewerSetting.DefaultSize.Height + 10;
                    ctrPtzPrivacy1.MyPropertyGrid.SelectedObject = m_videoDockedContorl.oGrid.PrivacyRegionDrawing;
                    ctrPtzPrivacy1.Visible = true;

                    m_viewerSetting.PrivacyRegionSettings.PrivacyRegionEnabled = true;
                    m_videoDockedContorl.isFocusZoom = false;
                    m_videoDockedContorl.oGrid.CurrentDrawing.DrawGrid = false;
                    m_Action = Action.PrivacyRegion;
                    m_videoDockedContorl.oGrid.CurrentDrawing = new DrawingProperties(Resolutions.ThirtyTwoBySixteen, m_videoDockedContorl.ChangeCurrentResolution, m_videoDockedContorl.ReDrawSnapGrid);

                    // The docked control makes the PTZ lists on load only if the capabilities were
                    // read before it.
                    m_videoDockedContorl.oGrid.SetPTZRectangles(new List<Rectangle>());
                    m_videoDockedContorl.oGrid.SetPTZRegions(new List<RegionProperties>());
                    // The stored zones are read into the PTZ lists emptied just above;
                    // storedRegions is that result.
                    ReadNDrawXMLPrivacyRegion(m_viewerSetting, getXMLPath());

                    List<RegionProperties> storedRegions = m_videoDockedContorl.oGrid.PTZRegions;
                    if (storedRegions.Count > 0)
                    {
                        string gotoFilePath = getXMLPath();
                        XMLGenerator oXMLGenerator = new XMLGenerator();
                        // The goto request carries only the first zone, so the camera turns to
                        // where that zone was drawn before it is shown.
                        oXMLGenerator.GenerateGotoPTZRegionsXML(new List<RegionProperties> { storedRegions[0] }, gotoFilePath);
                        m_configuration.sendPTZRegionGotoHTTPSRequest(gotoFilePath);

                        showPTZPrivacyZone(storedRegions[0].Name);
                    }
                    else
                    {
                        // With no stored zone, a default one is drawn and the canvas is sent to
                        // the video at once.
                        m_videoDockedContorl.AddDefaultRegion(true);
                        m_play.bitmap = m_videoDockedContorl.setCanvas(false);
                        m_play.isImageSent = false;
                        m_play.setDrawingtoVideo();
                    }

                    // The control is widened so the panel placed at x = DefaultSize.Width shows
                    // beside the video.
                    this.Width = m_viewerSetting.DefaultSize.Width + 300;
                    m_videoDockedContorl.ContextMenuStrip = m_videoDockedContorl.cmRegionDrawMenu;

                    m_videoDockedContorl.oGrid.PrivacyRegionDrawing.RegionColors = m_viewerSetting.PrivacyRegionSettings.PrivacyRegionColor;
                    ctrPtzPrivacy1.comboBox_setRegionColor.SelectedItem = m_viewerSetting.PrivacyRegionSettings.PrivacyRegionColor;
                    // This is true only when the camera holds no zone; the default zone does not
                    // count.
                    IsRegionNotDrawn = storedRegions.Count == 0;
                }
                else
                {
                    this.Width = m_viewerSetting.DefaultSize.Width;
                    this.Height = m_viewerSetting.DefaultSize.Height;

                    m_videoDockedContorl.oGrid.CurrentDrawing = new DrawingProperties(Resolutions.EightByEight, m_videoDockedContorl.ChangeCurrentResolution, m_videoDockedContorl.ReDrawSnapGrid);
                    m_videoDockedContorl.isPrivacyRegion = false;
                    ctrPtzPrivacy1.Visible = false;

                    if (m_play != null)
                    {
                        m_play.isSettingsEnabled = true;
                        // With no bitmap and isImageSent false, setDrawingtoVideo takes the
                        // overlay off the video.
                        m_play.bitmap = null;
                        m_play.isImageSent = false;
                        m_play.setDrawingtoVideo();
                    }

                    m_videoDockedContorl.ContextMenuStrip = null;
                    IsRegionNotDrawn = false;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so the caller returns normally.
                DebugLog.generateLog("Viewer::setPTZPrivacyZone()", ex.Message + " " + ex.StackTrace);
            }
            DebugLog.generateLog("Viewer::setPTZPrivacyZone()", "END");
        }

        /// <summary>
        /// Save of ctrPtzPrivacy1: the zone being edited joins the stored zones (replacing the
        /// stored one of its name), then all are saved as on a fixed camera.
        /// </summary>
        private void ctrPtzPrivacy1_saveRegion(bool enablePrivacyRegion)
        {
            RegionList editedRegion = new RegionList();
            // With nothing drawn, no stored zone changes, and RegionName stays null for
            // showPTZPrivacyZone below.
            if (m_videoDockedContorl.oGrid.Regions.Count > 0 && m_videoDockedContorl.oGrid.rectangles.Count > 0)
            {
                // Only the first drawn region counts, as one zone is edited at a time.
                editedRegion.RegionName = m_videoDockedContorl.oGrid.Regions[0].Name;
                // Zones are matched by name.
                if (m_videoDockedContorl.oGrid.PTZRegions.Exists(t => t.Name == editedRegion.RegionName))
                {
                    m_videoDockedContorl.PTZRegionUpdate("Modify", editedRegion);
                }
                else
                {
                    // Add stores a new region of that name; it keeps the edited one's enable state.
                    m_videoDockedContorl.PTZRegionUpdate("Add", editedRegion);
                    m_videoDockedContorl.oGrid.PTZRegions[m_videoDockedContorl.oGrid.PTZRegions.Count - 1].IsActive = m_videoDockedContorl.oGrid.Regions[0].IsActive;
                }
            }
            // The fixed-camera save then runs with the updated zone list.
            ctrPrivateRegion1_saveRegion(enablePrivacyRegion);
            // The zone stays shown for editing, as a fixed camera's zones are after saving.
            showPTZPrivacyZone(editedRegion.RegionName);
        }

        /// <summary>
        /// Shows the stored zone of this name as the one being edited.
        /// </summary>
        private void showPTZPrivacyZone(string regionName)
        {
            int index = m_videoDockedContorl.oGrid.PTZRegions.FindIndex(t => t.Name == regionName);
            // A name matching no stored zone leaves the drawing as it is.
            if (index >= 0)
            {
                RegionList region = new RegionList();
                region.RegionName = regionName;
                // PTZrectangles must stay in step with PTZRegions, since a zone's index in one
                // picks its rectangle in the other.
                m_videoDockedContorl.oGrid.rectangles = new List<Rectangle> { m_videoDockedContorl.oGrid.PTZrectangles[index] };
                m_videoDockedContorl.PTZRegionUpdate("Assign", region);
            }
        }

        #endregion

        #region ffdshow

        /// <summary>
        /// Attaches ffd to the first running ffdshow decoder and returns it; null when no decoder runs.
        /// </summary>
        private FFDShowAPI.FFDShowAPI setFFDShowInstance()
        {
            DebugLog.generateLog("Viewer::setFFDShowInstance()", "BEGIN");
            // ffd is cleared first, so a failed lookup leaves no decoder from an earlier graph.
            ffd = null;
            if (FFDShowAPI.FFDShowAPI.getFFDShowInstances().Count > 0)
            {
                ffd = new FFDShowAPI.FFDShowAPI();
            }
            DebugLog.generateLog("Viewer::setFFDShowInstance()", "END " + (ffd != null));
            return ffd;
        }

        private void setFFDFlip(bool isFlip)
        {
            setFFDParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_flip, isFlip);
        }

        private void setFFDMirror(bool isMirror)
        {
            setFFDParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_mirror, isMirror);
        }

        /// <summary>
        /// Turns one decoder parameter on (1) or off (0). A decoder of an earlier graph is replaced
        /// by the running one first.
        /// </summary>
        private void setFFDParam(FFDShowAPI.FFDShowConstants.FFDShowDataId id, bool isOn)
        {
            DebugLog.generateLog("Viewer::setFFDParam()", id + " " + isOn);
            try
            {
                // The decoder is reattached when none is held or the held one is no longer active,
                // as after a restart.
                if (ffd == null || !ffd.checkFFDShowActive())
                {
                    setFFDShowInstance();
                }
                if (ffd != null)
                {
                    ffd.setIntParam(id, isOn ? 1 : 0);
                }
            }
            catch (Exception ex)
            {
                // On error the flip or mirror is not applied, and only a log entry remains.
                DebugLog.generateLog("Viewer::setFFDParam()", ex.Message);
            }
        }

        #endregion

        #region Fisheye

        /// <summary>
        /// Selects the dewarped region under the mouse press; -1 selects none.
        /// </summary>
        public void SetCurrentRegion(int region)
        {
            // The region is stored first, so the setting changes even when configureDewarp sends
            // nothing.
            m_viewerSetting.DewarpLibrarySettings.CurrentRegion = region;
            configureDewarp("SetCurrentRegion", () => m_play.configureDewarpSetCurrentRegion(m_viewerSetting));
        }

        /// <summary>
        /// One wheel step (+1 in, -1 out) in the current region, and its zoom label in the control.
        /// </summary>
        public void SendFisheyeScaleValues(int scale)
        {
            m_viewerSetting.DewarpLibrarySettings.Scale = scale;
            configureDewarp("SendFisheyeScaleValues", () =>
            {
                m_play.configureDewarpScale(m_viewerSetting);
                m_videoDockedContorl.SetRectangleBorderOnSelectedRegionPublic(m_viewerSetting.DewarpLibrarySettings.CurrentRegion, scale);
            });
        }

        /// <summary>
        /// As SendFisheyeScaleValues, with the zoom label in the full screen window.
        /// </summary>
        public void SendFisheyeScaleValuesFullScreen(int scale)
        {
            m_viewerSetting.DewarpLibrarySettings.Scale = scale;
            configureDewarp("SendFisheyeScaleValuesFullScreen", () =>
            {
                m_play.configureDewarpScale(m_viewerSetting);
                // The full screen window may not be open.
                if (m_fullWindow != null)
                {
                    m_fullWindow.SetRectangleBorderOnSelectedRegionPublic(m_viewerSetting.DewarpLibrarySettings.CurrentRegion, scale);
                }
            });
        }

        /// <summary>
        /// Moves the current region by the mouse distance since the last move, in pixels.
        /// </summary>
        public void SendFisheyeScrollValues(float x, float y)
        {
            m_viewerSetting.DewarpLibrarySettings.xScroll = x;
            m_viewerSetting.DewarpLibrarySettings.yScroll = y;
            configureDewarp("SendFisheyeScrollValues", () => m_play.configureDewarpScroll(m_viewerSetting));
        }

        /// <summary>
        /// Passes the dewarp settings to the dewarper under the video mutex, only while a fisheye
        /// camera's video runs (the wrappers restart the video when the graph has no dewarper).
        /// </summary>
        private void configureDewarp(string caller, System.Action configure)
        {
            DebugLog.generateLog("Viewer::" + caller + "()", "BEGIN");
            // The video mutex is taken here, so the player cannot be replaced while it is
            // configured.
            m_VideoCtrlMutex.WaitOne();
            try
            {
                // m_play is rechecked under the mutex, since it may have been cleared after the
                // caller stored its setting.
                if (m_play != null && m_configuration.IsFishEyeCamera)
                {
                    configure();
                }
            }
            catch (Exception ex)
            {
                // The error is logged, and the mutex below is still released.
                DebugLog.generateLog("Viewer::" + caller + "()", ex.Message);
            }
            m_VideoCtrlMutex.ReleaseMutex();
            DebugLog.generateLog("Viewer::" + caller + "()", "END");
        }

        #endregion

        #region Camera settings

        /// <summary>
        /// Enters camera-settings editing (true) or leaves it (false), the counterpart of setScreen
        /// for Action.CameraSetting. Entering closes the other panels and draws the exposure regions
        /// the camera reports; ctrCustom1's Save sends the drawn regions back.
        /// </summary>
        public void setCameraSettings(bool isEnabled)
        {
            DebugLog.generateLog("Viewer::setCameraSettings()", "BEGIN " + isEnabled);
            if (isEnabled)
            {
                if (m_play != null)
                {
                    m_play.isSettingsEnabled = true;
                }
                m_videoDockedContorl.isPrivacyRegion = false;
                m_viewerSetting.PrivacyRegionSettings.PrivacyRegionEnabled = false;
                ctrPrivateRegion1.Visible = false;
                m_videoDockedContorl.isMotionDetection = false;
                m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled = false;
                ctrMotionDetection1.Visible = false;
                m_videoDockedContorl.isGeneral = false;
                m_viewerSetting.GeneralSettings.GeneralEnabled = false;
                ctrGeneral1.Visible = false;
                ctrPtzPrivacy1.Visible = false;
                m_videoDockedContorl.isFocusZoom = false;
                m_videoDockedContorl.IsRectangleDraw = false;
                m_videoDockedContorl.oGrid.rectangles.Clear();
                m_videoDockedContorl.oGrid.Regions.Clear();

                m_videoDockedContorl.isCustomCameraSettings = true;
                m_videoDockedContorl.setLayout();
                ctrCustom1.Location = new Point(m_viewerSetting.DefaultSize.Width, ctrCustom1.Location.Y);
                ctrCustom1.Height = m_viewerSetting.DefaultSize.Height + 10;
                // As the motion-region editor opens: grid and sliders stay hidden until a region
                // is selected, so no slider acts on the DrawingProperties the grid holds.
                ctrCustom1.MyPropertyGrid.Visible = false;
                ctrCustom1.gbSensitivity.Visible = false;
                ctrCustom1.gbThreshold.Visible = false;
                ctrCustom1.Visible = true;
                m_videoDockedContorl.oGrid.CurrentDrawing.DrawGrid = true;
                m_Action = Action.CameraSetting;
                // The regions are read after the lists were cleared above, so only the camera's
                // regions are drawn.
                ReadNDrawExposureRegions();

                this.Width = m_viewerSetting.DefaultSize.Width + 300;
                m_videoDockedContorl.ContextMenuStrip = m_videoDockedContorl.cmRegionDrawMenu;
                if (m_play != null)
                {
                    // The canvas is sent after the regions were read, so they show at once.
                    m_play.bitmap = m_videoDockedContorl.setCanvas(false);
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                }
            }
            else
            {
                // While the general panel is open, the width and context menu are kept for it.
                if (!m_videoDockedContorl.isGeneral)
                {
                    this.Width = m_viewerSetting.DefaultSize.Width;
                    this.Height = m_viewerSetting.DefaultSize.Height;
                }
                m_videoDockedContorl.isCustomCameraSettings = false;
                ctrCustom1.Visible = false;
                if (m_play != null)
                {
                    m_play.bitmap = null;
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                }
                if (!m_videoDockedContorl.isGeneral)
                {
                    m_videoDockedContorl.ContextMenuStrip = null;
                }
            }
            DebugLog.generateLog("Viewer::setCameraSettings()", "END");
        }

        /// <summary>
        /// Draws the ExposureRegionList of CameraSetting.xml. Each entry's points 0 and 2 are
        /// (L, H-T) and (R, H-B), the order GenerateCameraSettingXML writes; maskEnabled 1 is an
        /// inclusion region.
        /// </summary>
        private void ReadNDrawExposureRegions()
        {
            try
            {
                string curCS = new Configuration(m_viewerSetting).getCameraSetting();
                // An empty reply shows the error and draws nothing.
                if (string.IsNullOrEmpty(curCS))
                {
                    MessageBox.Show("Error in retrieving Camera Setting from camera.", "Error");
                    return;
                }
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.LoadXml(curCS);
                foreach (System.Xml.XmlElement entry in xmlDoc.GetElementsByTagName("ExposureRegionEntry"))
                {
                    System.Xml.XmlNodeList points = entry.SelectNodes("RegionCoordinatesList/RegionCoordinatesEntry");
                    // Camera Y runs up from the bottom edge, so each value is taken from
                    // VideoHeight. For example, with VideoHeight 1080, positionY 1000 becomes top
                    // 80. Only points 0 and 2 are read.
                    Rectangle rt = Rectangle.FromLTRB(int.Parse(points[0]["positionX"].InnerText), m_viewerSetting.VideoHeight - int.Parse(points[0]["positionY"].InnerText),
                        int.Parse(points[2]["positionX"].InnerText), m_viewerSetting.VideoHeight - int.Parse(points[2]["positionY"].InnerText));
                    rt = Common.setCordinatesToPicture(rt, m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);
                    RegionProperties rp = new RegionProperties(m_videoDockedContorl.GetRegionName(), m_videoDockedContorl.oGrid.CheckDuplicates, m_videoDockedContorl.oGrid.CheckRegionTypeValidation,
                        entry["maskEnabled"].InnerText == "1" ? VideoRegionType.Inclusion : VideoRegionType.Exclusion, 1, m_videoDockedContorl.GetRegionName);
                    rp.Location = rt.Location;
                    m_videoDockedContorl.oGrid.rectangles.Add(rt);
                    m_videoDockedContorl.oGrid.Regions.Add(rp);
                }
            }
            catch (Exception ex)
            {
                // A bad entry, such as a missing point or a non-numeric value, ends the loop;
                // regions already added stay.
                DebugLog.generateLog("Viewer::ReadNDrawExposureRegions()", ex.Message);
            }
        }

        /// <summary>
        /// ctrCustom1's Save: the drawn exposure regions go to the camera with every other setting
        /// as the camera reported it.
        /// </summary>
        private void ctrCustom1_saveRegion(object sender, EventArgs e, bool enableCameraSettings)
        {
            DebugLog.generateLog("Viewer::ctrCustom1_saveRegion()", "BEGIN");
            m_videoDockedContorl.setLayout();
            // The panel is disabled during the save, and finally enables it again whatever the
            // outcome.
            ctrCustom1.Enabled = false;
            try
            {
                Configuration configuration = new Configuration(m_viewerSetting);
                System.Xml.XmlDocument reported = new System.Xml.XmlDocument();
                // The settings are fetched again, so every value other than the regions goes back
                // as the camera now reports it.
                reported.LoadXml(configuration.getCameraSetting());
                Func<string, string> value = name =>
                {
                    System.Xml.XmlNode node = reported.SelectSingleNode("//CameraSetting/" + name);
                    // A missing element becomes an empty string rather than failing the save.
                    return node != null ? node.InnerText : "";
                };
                m_Action = Action.CameraSetting;
                // The request is sent only if the XML was generated.
                bool status = new XMLGenerator().GenerateCameraSettingXML(m_videoDockedContorl.oGrid.GetRectangles(), m_videoDockedContorl.oGrid.GetRegionProperties(), getXMLPath(),
                    m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH, value("whiteBalanceMode"), value("rGain"), value("bGain"),
                    value("exposureLevel"), value("exposureMode"), value("minExposureTime"), value("maxExposureTime"), value("minExpGainControl"), value("maxExpGainControl"),
                    value("irisMode"), value("autoIrisSensitivity"), value("enableLowLightComp"), value("enableDRX"), value("enableGammaCurve"), value("expMeasureMode"),
                    value("irisAdj"), value("irisSpeed"), value("drxSensitivity"), value("drxStrength"), value("exposureRatio"), value("flickerless") == "1", PTZCompebilities,
                    value("DayNightFilter/day2NightThreshold"), value("videoFlip") == "1", value("videoMirror") == "1", value("wdrEnable"), value("wdrSensitivity"),
                    value("wdrStrength"), value("aeConvergeSpeed"), value("aeSensitivity"), value("aeSpeedLevel"), value("mountType"), value("cameraDewarpMode"))
                    && configuration.sendCSHTTPSRequest(xmlFilePath);
                m_viewerSetting.LoginRedirectRequired = configuration.LoginRedirect;
                if (status)
                {
                    MessageBox.Show("Camera settings successfully stored on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (!m_viewerSetting.LoginRedirectRequired)
                {
                    MessageBox.Show("Unable to store Camera settings on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                DebugLog.generateLog("Viewer::ctrCustom1_saveRegion()", ex.Message);
                // Any exception, including unreadable reported settings, shows the failure
                // message.
                MessageBox.Show("Unable to store Camera settings on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                ctrCustom1.Enabled = true;
            }
            DebugLog.generateLog("Viewer::ctrCustom1_saveRegion()", "END");
        }

        #endregion
    }
}
