namespace DxPlay
{
    #region Using directives

    using System;
    using System.Threading;
    using System.Windows.Forms;

    using DxPlay.Business;
    using DxPlay.Repository;

    #endregion

    public partial class Viewer : UserControl, IObjectSafety
    {
        #region Constants

        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0;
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
            m_viewerSetting = new ViewerSetting();
            m_configuration = new Configuration(m_viewerSetting);
            m_VideoCtrlMutex = new Mutex();
            m_restartVideoWaitHandle = new AutoResetEvent(false);

            InitializeComponent();

            m_bRestartVideoThread_shouldStop = false;
            m_restartVideoThread = new Thread(new ThreadStart(Viewer_Restart_Handler));
            m_restartVideoThread.Name = "Viewer Restart Thread";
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
            if ((dwOptionSetMask & ~(INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA)) != 0)
            {
                return E_FAIL;
            }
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
            if (m_play != null)
            {
                m_play.Dispose();
                m_play = null;
                m_videoDockedContorl.setVideoDockedControl(null);
            }
        }

        private void _reinitAndPlayVideo()
        {
            DebugLog.generateLog("Viewer::_reinitAndPlayVideo()", "BEGIN");
            _stopVideo();
            _disposeVideo();
            m_play = new VideoControl(m_videoDockedContorl, m_viewerSetting, m_restartVideoWaitHandle, ChannelNo, m_configuration.IsFishEyeCamera);
            m_videoDockedContorl.setVideoDockedControl(m_play);
            m_play.play();
            DebugLog.generateLog("Viewer::_reinitAndPlayVideo()", "END");
        }

        /// <summary>
        /// Plays the stream again once the restart thread has seen the graph stop.
        /// </summary>
        private void restart_timer_Tick(object sender, EventArgs e)
        {
            if (!m_bShouldRestartVideo)
            {
                return;
            }
            m_bShouldRestartVideo = false;
            if (m_play != null)
            {
                m_VideoCtrlMutex.WaitOne();
                _reinitAndPlayVideo();
                m_VideoCtrlMutex.ReleaseMutex();
            }
        }

        public bool isStarted()
        {
            return m_play != null;
        }

        public float getFPS()
        {
            return m_play != null ? m_play.getFPS() : 0;
        }

        #endregion

        #region PTZ

        /// <summary>
        /// Sends a continuous pan, tilt and zoom move to the camera; all zeros stop it.
        /// </summary>
        public void ctrPtzPrivacy1_PanTiltZoom_button_click(int pan, int tilt, int zoom, int focus, string action)
        {
        }

        private void setPTZPrivacyZone(bool enablePZ)
        {
        }

        #endregion

        #region ffdshow

        private FFDShowAPI.FFDShowAPI setFFDShowInstance()
        {
            return null;
        }

        private void setFFDFlip(bool isFlip)
        {
        }

        private void setFFDMirror(bool isMirror)
        {
        }

        #endregion

        #region Fisheye

        public void SetCurrentRegion(int region)
        {
        }

        public void SendFisheyeScaleValues(int scale)
        {
        }

        public void SendFisheyeScaleValuesFullScreen(int scale)
        {
        }

        public void SendFisheyeScrollValues(float x, float y)
        {
        }

        #endregion

        #region Camera settings

        public void setCameraSettings(bool isEnabled)
        {
        }

        #endregion
    }
}
