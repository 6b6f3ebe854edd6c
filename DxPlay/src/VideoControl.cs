using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Text;
using System.Drawing.Drawing2D;
using System.Security.AccessControl;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Win32;
using DirectShowLib;
using SharpDX.DirectInput;
using FFDShowAPI;

using DxPlay.Business;
using DxPlay.Repository;

namespace DxPlay
{
	public class VideoControl : IDisposable 
	{
        #region Private Variables
        private Control m_control;
        private MotionDetection m_motionDetection = null;
		private string m_sFileName;
        private IFilterGraph2          m_FilterGraph     = null;
        private IMediaControl          m_mediaCtrl       = null;     // for video control
        private IMediaEvent            m_mediaEvent      = null;     // for Media event
        private IVideoWindow           m_videoWindow     = null;     // for video output window
        private IBasicAudio            m_basicaudio      = null;     // for audio control
        private IMediaPosition         m_mediaposition   = null;
        private IMediaFilter           m_mediaFilter     = null;
        private IQualProp              m_qualProp         = null;


		/// <summary>
		/// Exiting is set only by closeInterfaces. From then on play, pause and stop do nothing.
		/// </summary>
		private volatile GraphState m_State = GraphState.Stopped;
        private volatile Boolean m_interfaceClosed = false;
        private Thread m_EventWaitThread;
        private volatile bool m_bEventWaitThread_shouldStop = false;
        /// <summary>
        /// Owned by the caller; this class only sets it, on streaming errors and on setup or
        /// configuration failures.
        /// </summary>
        private EventWaitHandle m_restartVideoWaitHandle;

        private AsyncReader reader = null;
        private VideoMixingRenderer9 videoRenderer = null;
        private IVMRMixerControl9 m_vmrMixerCtrl;
        private IVMRWindowlessControl9 m_vmrWindowlessCtrl;
        private IVMRFilterConfig9 m_vmrFilterConfig;

        private object demultiplexerObject = null;
        private IBaseFilter demultiplexer = null;
        private object pushSourceObject = null;
        private IBaseFilter pushSource = null;
        private object videoDecoderObject = null;
        private IBaseFilter videoDecoder = null;
        private object videoDewarperObject = null;
        private IBaseFilter videoDewarper = null;
        private object audioDecoderObject = null;
        private IBaseFilter audioDecoder = null;
        private ACMWrapper acmWrapper = null;
        private object audioRendererObject = null;
        private IBaseFilter audioRenderer = null;

        private Guid demultiplexerGuid = new Guid("555C90CD-D094-4672-9B26-B73BDD38FEEE");
        private Guid pushSourceGuid = new Guid("1FC28EFE-A859-42ea-9240-2A38DD5A6306");
        /// <summary>
        /// mjpegDecoderGuid and videoDecoderGuid hold the same CLSID, so both decoder branches in
        /// setupGraph create the same filter class.
        /// </summary>
        private Guid mjpegDecoderGuid = new Guid("04FE9017-F873-410E-871E-AB91661A4EF7");
        private Guid videoDecoderGuid = new Guid("04FE9017-F873-410E-871E-AB91661A4EF7");
        private Guid videoDewarperGuid = new Guid("5F1E8A58-6003-4300-BAC7-B8CF655D8C58");
        private Guid audioRendererGuid = new Guid("C1F400A4-3F08-11D3-9F0B-006008039E37");

        /// <summary>
        /// In native video pixels, the center of the visible region, used by zoom, flip, mirror and
        /// leaving full screen.
        /// </summary>
        private PointF centerPoint;
        /// <summary>
        /// 0 shows the full frame, and each step halves the visible width and height.
        /// </summary>
        private int zoomCounter;
        private bool isFlipped = false;
        private bool isMirrored = false;


        /// <summary>
        /// Holds the mixer output rectangle captured at the end of setupGraph.
        /// </summary>
        NormalizedRect rcOrigin = new NormalizedRect();

        /// <summary>
        /// AudioEnabled is compared as a string, so only exactly "1" enables audio.
        /// </summary>
        private string defaultAudioEnabled = "1";

        private bool _isSettingsEnabled = false;

        public delegate void DxPlayEvent(object sender);
        private DxPlayEvent stopPlayHandler;
        public event DxPlayEvent StopPlay
        {
            // Synchronized add and remove lock on this, the same lock closeInterfaces takes.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { stopPlayHandler += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { stopPlayHandler -= value; }
        }
        #endregion

        #region Public Properties
        private int _ChannelNo;
        public int ChannelNo
        {
            get { return _ChannelNo; }
            set { _ChannelNo = value; }
        }

        /// <summary>
        /// These flags are set by the owner and decide stretching in setClippingRegion and cropping
        /// in snapshots.
        /// </summary>
        public bool Is1P_Mode = false;
        public bool Is2P_Mode = false;
        public bool Is1R_Mode = false;
        public bool Is4R_Mode = false;
        public bool Is1O3R_Mode = false;
        public bool Is1O8R_Mode = false;

        public bool IsFullHD_Mode = false;

        public bool IsNoDewarp_Mode = false;

        public bool Is1O_Mode = true;
        public bool isImageSent = true;

        private int VideoWidth = 0;
        private int VideoHeight = 0;

        private bool isResized = false;

        public bool isSettingsEnabled
        {
            get
            {
                return _isSettingsEnabled;
            }
            set 
            {
                _isSettingsEnabled = value;
            }
        }

        private bool isFisheyeCamera {
            get;
            set;
        }
        #endregion

        #region Public Methods
        public void Dispose()
        {
            DebugLog.generateLog("VideoControl::Dispose()", "BEGIN");

            closeInterfaces();

            DebugLog.generateLog("VideoControl::Dispose()", "END");
        }

        /// <summary>
        /// Dispose does not suppress finalization, so this also runs later. By then
        /// m_interfaceClosed is set, and only the logging and the GC.Collect inside closeInterfaces
        /// repeat.
        /// </summary>
        ~VideoControl()
        {
            DebugLog.generateLog("VideoControl::~VideoControl()", "BEGIN");

            closeInterfaces();

            DebugLog.generateLog("VideoControl::~VideoControl()", "END");
        }
        #endregion
        public int dewarpStatus;
        /// <summary>
        /// Writes isResize and multipleInstances as DWORD values under both the ffdshow key and its
        /// default subkey. Only the fisheye path honours isResize and catches registry errors. The
        /// other path always writes isResize 1, and its errors propagate.
        /// </summary>
        public void enableFFDRegResizeing(bool isResize, bool isFishEyeCamera, ViewerSetting viewerSettings)
        {
            if (isFishEyeCamera)
            {
                try
                {
                    if (isResize)
                    {
                        Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\ffdshow\default", "isResize", 1);
                        Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\ffdshow", "isResize", 1);
                    }
                    else
                    {
                        Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\ffdshow\default", "isResize", 0);
                        Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\ffdshow", "isResize", 0);
                    }

                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\ffdshow\default", "multipleInstances", 0);
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\ffdshow", "multipleInstances", 0);
                }
                catch(Exception ex)
                {
                    DebugLog.generateLog("VideoControl::enableFFDRegResizeing()", "Unable to set value to FFDShow Registry /n" + ex.Message);
                }
            }
            else
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\ffdshow\default", "isResize", 1);
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\ffdshow", "isResize", 1);
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\ffdshow\default", "multipleInstances", 0);
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\GNU\ffdshow", "multipleInstances", 0);
            }
        }
        /// <summary>
        /// Builds the whole DirectShow graph and starts the media event thread. If anything throws,
        /// the partly built graph is released and the exception is re-thrown to the caller.
        /// </summary>
        public VideoControl(Control hWin, ViewerSetting viewerSetting, EventWaitHandle eventWaitHandle, int ChannelNo, bool isFishEyeSupported)
		{
			DebugLog.generateLog("VideoControl::VideoControl()", "BEGIN");

			try
			{
                // FileName reads this field, so it must be set before setupGraph is called below.
                m_sFileName = viewerSetting.StreamURL;
                m_motionDetection = new MotionDetection(viewerSetting);
				m_restartVideoWaitHandle = eventWaitHandle;

                m_control = hWin;
                isFisheyeCamera = isFishEyeSupported;

                VideoWidth = viewerSetting.VideoWidth;
                VideoHeight = viewerSetting.VideoHeight;

                // Is1O_Mode starts as true. A square source keeps it, while a non-square source
                // also sets IsNoDewarp_Mode.
                if (VideoWidth == VideoHeight)
                {
                    Is1O_Mode = true;
                }
                else
                {
                    IsNoDewarp_Mode = true;
                }
                

                // The ffdshow registry values are written before setupGraph creates any filter.
                enableFFDRegResizeing(false, isFisheyeCamera, viewerSetting);
                setupGraph(hWin, FileName, viewerSetting, ChannelNo);
				// The event thread starts even when setupGraph caught its own error and left parts
				// of the graph null.
				m_bEventWaitThread_shouldStop = false;
				m_EventWaitThread = new Thread(new ThreadStart(EventWait));
				m_EventWaitThread.Name = "Media Event Thread";
				m_EventWaitThread.Start();
			}
			catch
			{
                MessageBox.Show("Error: VideoControl::VideoControl()");
				DebugLog.generateLog("VideoControl::VideoControl()", "Exception Catched");

				Dispose();
				throw;
			}

			DebugLog.generateLog("VideoControl::VideoControl()", "END");
		}

		#region API Functions
		/// <summary>
		/// Runs on its own thread until closeInterfaces sets m_bEventWaitThread_shouldStop; that
		/// field is volatile so this loop sees the change. While m_mediaEvent is null, for example
		/// after a failed setup, the loop does nothing but check the flag.
		/// </summary>
		private void EventWait() 
		{
			DebugLog.generateLog("VideoControl::EventWait()", "BEGIN");
			while (!m_bEventWaitThread_shouldStop) {
				try {
					if (m_mediaEvent != null) {
						int hr;
                        IntPtr evParam1, evParam2;
						EventCode ec;
                        // With a zero timeout GetEvent returns at once. A negative result means no
                        // event is queued, and the loop polls again.
                        hr = m_mediaEvent.GetEvent(out ec, out evParam1, out evParam2, 0);
						if (hr < 0) 
							continue;

						// Every event taken from the queue must have its parameters freed. Only
						// the numeric values are used afterwards, so freeing them first does not
						// change what is logged.
						hr = m_mediaEvent.FreeEventParams(ec, evParam1, evParam2);

						string paramRead1 = evParam1.ToString();
						string paramRead2 = evParam2.ToString();

                        // For these two codes, the second parameter carries a numeric shutdown
                        // reason. It is turned into a name only for the log; any other value is
                        // logged as the number itself.
                        if (ec == EventCode.StErrStopped || ec == EventCode.StErrStPlaying)
                        {
                            switch (paramRead2)
                            {
                                case "0":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_COMPLETE";
                                    break;
                                case "1":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_GENERAL";
                                    break;
                                case "2":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_USAGE";
                                    break;
                                case "3":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_CLIENT_CREATION";
                                    break;
                                case "4":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_OPTIONS_RESPONSE";
                                    break;
                                case "5":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_NO_SDP_DESCRIPTION";
                                    break;
                                case "6":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_MEDIA_SESSION_CREATION";
                                    break;
                                case "7":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_NO_MEDIA_SUBSESSION";
                                    break;
                                case "8":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_SRTP_INITIALIZATION";
                                    break;
                                case "9":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_NO_PROGRESS";
                                    break;
                                case "10":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_START_SESSION";
                                    break;
                                case "11":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_SETUP_STREAM";
                                    break;
                                case "12":
                                    paramRead1 = "LIVEMEDIA_SHUTDOWN_REASON_ERR_NO_MORE_PACKET";
                                    break;
                                default:
                                    paramRead1 = paramRead2;
                                    break;
                            }
                        }

						DebugLog.generateLog("DirectShow Event", "EventCode = " + ec.ToString() + ", EventParam = " + paramRead1);

                        // A streaming error while stopped or playing sets the caller's restart
                        // handle. It also clears isResized so the next graph starts from an
                        // unresized state.
                        if (ec != EventCode.Complete)
						{
							if (ec == EventCode.StErrStopped)
							{
                                 m_restartVideoWaitHandle.Set();
                                 isResized = false;
                            }
                            else if (ec == EventCode.StErrStPlaying)
                            {
                                m_restartVideoWaitHandle.Set();
                                isResized = false;
                            }
                            else if (ec == EventCode.QualityChange)
                            {
                                DebugLog.generateLog("VideoControl:: EventWait", "Setings Enabled: " + isSettingsEnabled.ToString());
                                // QualityChange pauses this thread for one second unless settings
                                // are enabled, which slows the event polling while quality events
                                // arrive.
                                if (!isSettingsEnabled)
                                {
                                    DebugLog.generateLog("VideoControl:: EventWait", "QualityChange");
                                    Thread.Sleep(1000);
                                }
                            }
						}
					}
				}
				catch (Exception e) {
                    // Exceptions are logged and the loop carries on, so one bad event never ends
                    // the thread.
                    Console.WriteLine(e.Message);
                    DebugLog.generateLog("[Exception] DirectShow Event Thread", 
                        "DirectShow event thread catches exceptions" +
						"\n\t\tMessage: " + e.Message + 
						"\n\t\tStackTrace: " + e.StackTrace);
				}
			}
			
			DebugLog.generateLog("VideoControl::EventWait()", "END");
		}
		#endregion

		#region Public Access Methods
		/// <summary>
		/// get/set the name of the file or URL to play.
		/// </summary>
		public string FileName 
		{
			get { return m_sFileName; }
			set { m_sFileName = value; }
		}

        public int getState(out FilterState fs)
        {
            if (m_mediaCtrl != null)
            {
                return m_mediaCtrl.GetState(0, out fs);
            }
            else
            {
                // With no graph this reports Stopped and returns 0 after showing a message.
                MessageBox.Show("VideoControl::getState() - Error: m_mediaCtrl == null)");
                fs = FilterState.Stopped;
                return 0;
            }
        }

        /// <summary>
        /// Fills the public dewarpStatus field; it does nothing without a dewarper.
        /// </summary>
        public void getDewarpConfigureStatus()
        {
            if (videoDewarper != null)
            {
                IBaseFilter baseFilter = videoDewarper;
                IDewarpProp pdp = baseFilter as IDewarpProp;
                pdp.GetDwrapInitStatus(ref dewarpStatus);
            }
        }

        /// <summary>
        /// Play
        /// </summary>
        public void play()
		{
			DebugLog.generateLog("VideoControl::play()", "BEGIN");
            // Does nothing before the graph exists or after closeInterfaces.
            if (m_mediaCtrl == null) return;

            if ((m_State == GraphState.Stopped) || (m_State == GraphState.Paused))
            {
                FilterState fs;
                // Run can return a success code before every filter has finished the transition.
                // In that case the state is read again, waiting up to one second.
                int hr2 = m_mediaCtrl.Run();

                if (hr2 != 0)
                {
                    hr2 = m_mediaCtrl.GetState(1000, out fs);
                    if (hr2 == GRAPH_RESULT_S_OK)
                    {
                        if (fs != FilterState.Running)
                            MessageBox.Show("VideoControl::play() - Warning: m_mediaCtrl.GetState() returns " + fs);
                    }
                    else if (hr2 == GRAPH_RESULT_VFW_S_STATE_INTERMEDIATE)
                    { /* maybe IP returns this. normal, dont do anything */ }
                    else
                    {
                        MessageBox.Show("VideoControl::play() - Error: m_mediaCtrl.GetState() returns " + hr2);
                    }
                }

                // m_State tracks the last requested state and is set even when GetState reported
                // another state.
                m_State = GraphState.Running;
            }

            DebugLog.generateLog("VideoControl::play()", "END");
		}

        /// <summary>
        /// Pause
        /// </summary>
        public void pause()
		{
			DebugLog.generateLog("VideoControl::pause()", "BEGIN");
            if (m_mediaCtrl == null) return;

			// Pausing a stopped graph is allowed. DirectShow cues the graph then, so the first
			// frame is shown.
			if (m_State == GraphState.Running || m_State == GraphState.Stopped)
			{
                int hr = m_mediaCtrl.Pause();

                if( hr != 0 )
				{
                    FilterState fs;
                    hr = m_mediaCtrl.GetState(1000, out fs);
                    if (hr != 0 || fs != FilterState.Paused)
						MessageBox.Show("Warning: m_mediaCtrl.GetState() not equal " + FilterState.Paused);
				}

				m_State = GraphState.Paused;
			}

			DebugLog.generateLog("VideoControl::pause()", "END");
		}

        /// <summary>
        /// Stop
        /// </summary>
        public void stop()
		{
			DebugLog.generateLog("VideoControl::stop()", "BEGIN");
            if (m_mediaCtrl == null) return;
			
			// Calling stop when already stopped is a no-op.
			if (m_State == GraphState.Running || m_State == GraphState.Paused)
			{
                FilterState fs;
                int hr = m_mediaCtrl.Stop();
                if (hr != 0)
				{
                    hr = m_mediaCtrl.GetState(1000, out fs);
                    if (hr != 0 || fs != FilterState.Stopped )
                        MessageBox.Show("Warning: m_mediaCtrl.GetState() not equal " + FilterState.Stopped);
				}
				m_State = GraphState.Stopped;
			}

			DebugLog.generateLog("VideoControl::stop()", "END");
		}

        public void rewind()
		{
			DebugLog.generateLog("VideoControl::rewind()", "BEGIN");

            // Seeks to the start. m_mediaposition must already be set, since it is used without a
            // check.
            int hr = m_mediaposition.put_CurrentPosition(0);
            DebugLog.generateLog("VideoControl::rewind()", "m_mediaposition.put_CurrentPosition() returns " + hr.ToString());

			DebugLog.generateLog("VideoControl::rewind()", "END");
		}
		#endregion

		#region Set DirectShow Graph

        /// <summary>
        /// Adds filters in a fixed order: source, video decoder, optional dewarper, optional ACM
        /// Wrapper, then VMR9. Pins are connected only after every filter is in the graph. The COM
        /// and general catch blocks do not re-throw, so a failed setup returns normally with some
        /// fields still null.
        /// </summary>
        private void setupGraph(Control hWin, string FileName, ViewerSetting viewerSetting, int ChannelNo)
		{
            ViewerSetting viewerSettingLocal = viewerSetting;
             VideoSourceType vidType = viewerSetting.VideoSourceType;

            int videoTrackOut = (int)vidType / 3;

            string audioCompressionType = viewerSettingLocal.StreamSettings.Channel[ChannelNo].AudioCompressionType;
            // An empty compression type means no audio. A non-numeric value, or a ChannelNo
            // outside Channel, throws here before the try, so the error reaches the constructor's
            // handler.
            AudioSourceType audioTrackType = string.IsNullOrEmpty(audioCompressionType) ? AudioSourceType.PCM_NONE : (AudioSourceType)(int.Parse(audioCompressionType));
            string AudioOutEnabled = viewerSettingLocal.StreamSettings.Channel[ChannelNo].AudioEnabled;
            int audioVol = viewerSettingLocal.AudioAmplifyLevel;

			DebugLog.generateLog("VideoControl::setupGraph()", "BEGIN");

			m_FilterGraph = new FilterGraph() as IFilterGraph2;
            if (m_FilterGraph == null)
            {
                MessageBox.Show("Failed to create DirectShow Filter Graph\n" +
                                "Please check if DirectShow is supported", "DirectShow Filter Error");
                DebugLog.generateLog("VideoControl::setupGraph", "m_FilterGraph" + m_FilterGraph);
                DebugLog.generateLog("Failed to create DirectShow Filter Graph\n" +
                                "Please check if DirectShow is supported", "DirectShow Filter Error");
            }
            try
            {
                int hr;
                Type comType = null;
                int firstPinIndex = 0;
                VMR9MixerPrefs mixPrefs;
                IPin iPPinSource, iPPinIn, iPPinOutVideo, iPPinOut, iPPinInAudioDecoder, iPPinOutVideoDecoder, iPPinOutVideoDewarper, iPPinInVideoDewarper, iPPinInVideoRenderer, iPPinInVideoDecoder, iPPinOutAudio;
                IReferenceClock referClock;

                // H264_File uses AsyncReader and the demultiplexer. The stream and H264_USB types
                // use the push source, which is configured as soon as it is added. MJPEG_File and
                // MJPEG_USB get no source filter in this switch.
                switch (vidType)
                {
                    case VideoSourceType.H264_File:

                        reader = new AsyncReader();
                        ((IFileSourceFilter)reader).Load(FileName, null);
                        hr = m_FilterGraph.AddFilter((IBaseFilter)reader, "Reader");

                        if (hr != 0)
                        {
                            MessageBox.Show("Failed to create AsyncReader.\n" +
                                "Please check if it's installed supported.", "DirectShow Filter Error");
                        }

                        // Add Demultiplexer
                        comType = ComClassRegistry.GetTypeFromCLSID(demultiplexerGuid);
                        demultiplexerObject = Activator.CreateInstance(comType);
                        demultiplexer = (IBaseFilter)demultiplexerObject;

                        hr = m_FilterGraph.AddFilter(demultiplexer, "Demultiplexer");
                        if (hr != 0)
                        {
                            MessageBox.Show("Failed to create demultiplexer.\n" +
                                "Please check if it's installed supported.", "DirectShow Filter Error");
                        }
                    break;

                    case VideoSourceType.H264_Stream:
                    case VideoSourceType.H264_USB:
                    case VideoSourceType.MJPEG_Stream:

                        comType = ComClassRegistry.GetTypeFromCLSID(pushSourceGuid);
                        pushSourceObject = Activator.CreateInstance(comType);
                        pushSource = (IBaseFilter)pushSourceObject;

                        hr = m_FilterGraph.AddFilter(pushSource, "PushSource");
                        if (hr != 0)
                        {
                            MessageBox.Show("Failed to create pushSource filter.\n" +
                               "Please check if it's installed supported.", "DirectShow Filter Error");
                        }
                        else
                        {
                            configureSourceFilter(pushSource, viewerSetting);
                        }

                     break;

                    default:
                        MessageBox.Show("Source type is not File, USB or Stream");
                    break;
                }

                switch (vidType)
                {
                    case VideoSourceType.H264_File:
                    case VideoSourceType.H264_Stream:
                    case VideoSourceType.H264_USB:
                        // Add video decoder

                        comType = ComClassRegistry.GetTypeFromCLSID(videoDecoderGuid);
                        videoDecoderObject = Activator.CreateInstance(comType);
                        videoDecoder = (IBaseFilter)videoDecoderObject;

                        hr = m_FilterGraph.AddFilter(videoDecoder, "Video Decoder");
                        if (hr != 0)
                        {
                            MessageBox.Show("Failed to create H.264 decoder.\n" +
                                            "Please check if it's installed and supported.", "DirectShow Filter Error");
                        }

                        break;

                    case VideoSourceType.MJPEG_File:
                    case VideoSourceType.MJPEG_Stream:
                    case VideoSourceType.MJPEG_USB:

                        comType = ComClassRegistry.GetTypeFromCLSID(mjpegDecoderGuid);
                        videoDecoderObject = Activator.CreateInstance(comType);
                        videoDecoder = (IBaseFilter)videoDecoderObject;

                        hr = m_FilterGraph.AddFilter(videoDecoder, "Video Decoder");
                        if (hr != 0)
                        {
                            MessageBox.Show("Failed to create MJPEG decoder.\n" +
                                            "Please check if it's installed and supported.", "DirectShow Filter Error");
                        }
                        break;
                    default:
                        Console.WriteLine("Failed to create video decoder object");
                        break;
                }

                // The dewarper's view and mount type are applied right after AddFilter, before any
                // of its pins are connected.
                if (isFisheyeCamera) 
                {
                    comType = ComClassRegistry.GetTypeFromCLSID(videoDewarperGuid);
                    videoDewarperObject = Activator.CreateInstance(comType);
                    videoDewarper = (IBaseFilter)videoDewarperObject;

                    hr = m_FilterGraph.AddFilter(videoDewarper, "Video Dewarper");
                    if (hr != 0)
                    {
                        MessageBox.Show("Failed to create video dewarper.\n" +
                                         "Please check if it's installed and supported.", "DirectShow Filter Error");
                    }
                    else 
                    {
                        configureDewarpFilterView(videoDewarper, viewerSetting);
                    }
                }

                // Audio is built only when AudioEnabled is exactly "1". Only G.711 A-law or µ-law
                // gets an ACM Wrapper, so AAC and every other type play without sound.
                if (AudioOutEnabled == defaultAudioEnabled)
                {
                    switch (vidType)
                    {
                        case VideoSourceType.H264_File:
                        case VideoSourceType.H264_Stream:
                        case VideoSourceType.H264_USB:

                            if (audioTrackType != AudioSourceType.AAC)
                            {
                                if (audioTrackType != AudioSourceType.G711_ALAW && audioTrackType != AudioSourceType.G711_ULAW) break;

                                acmWrapper = new ACMWrapper();
                                hr = m_FilterGraph.AddFilter((IBaseFilter)acmWrapper, "ACM Wrapper");

                                if (hr != 0)
                                {
                                    MessageBox.Show("Failed to create ACM Wrapper.\n" +
                                        "Please check if it's installed and supported.", "DirectShow Filter Error");
                                }
                            }
                            break;

                        case VideoSourceType.MJPEG_File:
                        case VideoSourceType.MJPEG_Stream:
                        case VideoSourceType.MJPEG_USB:

                            if (audioTrackType != AudioSourceType.AAC)
                            {
                                if (audioTrackType != AudioSourceType.G711_ALAW && audioTrackType != AudioSourceType.G711_ULAW) break;

                                acmWrapper = new ACMWrapper();
                                hr = m_FilterGraph.AddFilter((IBaseFilter)acmWrapper, "ACM Wrapper");

                                if (hr != 0)
                                {
                                    MessageBox.Show("Failed to create ACM Wrapper.\n" +
                                        "Please check if it's installed and supported.", "DirectShow Filter Error");
                                }

                            }
                            break;
                        default:
                            Console.WriteLine("Failed to create audio decoder object");
                            break;

                    }
                }

                // create VMR9 and set to windowless mode
                videoRenderer = new VideoMixingRenderer9();
                // SetNumberOfStreams and the windowless rendering mode must both be set before any
                // VMR9 input pin is connected. SetNumberOfStreams also loads the mixer that
                // IVMRMixerControl9 and the alpha-bitmap overlays depend on.
                m_vmrFilterConfig = videoRenderer as IVMRFilterConfig9;
                m_vmrFilterConfig.SetNumberOfStreams(1);
                ConfigureWindowlessMode(hWin);
                m_vmrMixerCtrl = videoRenderer as IVMRMixerControl9;
                mixPrefs = 0;
                if (m_vmrMixerCtrl != null)
                {
                    hr = m_vmrMixerCtrl.GetMixingPrefs(out mixPrefs);
                    if (hr < 0)
                    {
                        DebugLog.generateLog("VideoControl::setupGraph()",
                            "DsError: MixerCtrl failed to GetMixingPrefs (hr:" + 
                            string.Format("{0:X2}", hr) + ").");
                    }

                    // The existing mixing preferences are kept, and only NonSquareMixing is added
                    // to them.
                    mixPrefs |= VMR9MixerPrefs.NonSquareMixing;
                    hr = m_vmrMixerCtrl.SetMixingPrefs(mixPrefs);
                    if (hr < 0)
                    {
                        DebugLog.generateLog("VideoControl::setupGraph()",
                            "DsError: MixerCtrl failed to SetMixingPrefs (hr:" +
                            string.Format("{0:X2}", hr) + ").");
                    }
                }
                // add the video Renderer to the graph
                hr = m_FilterGraph.AddFilter((IBaseFilter)videoRenderer, "VMR9");
                if (hr != 0)
                {
                    MessageBox.Show("Failed to create VMR9.\n" +
                                    "Please check if video card is enabled.", "DirectShow Filter Error");
                }


                if (AudioOutEnabled == defaultAudioEnabled)
                {
                    switch (vidType)
                    {
                        case VideoSourceType.H264_File:
                        case VideoSourceType.H264_Stream:
                        case VideoSourceType.H264_USB:
                        case VideoSourceType.MJPEG_File:
                        case VideoSourceType.MJPEG_Stream:
                        case VideoSourceType.MJPEG_USB:
                            break;
                        default:
                            Console.WriteLine("Failed to create audio decoder object");
                            break;
                    }
                }
                // connect pins

                switch (vidType)
                {
                    case VideoSourceType.H264_File:

                         iPPinSource = DsFindPin.ByDirection((IBaseFilter)reader, PinDirection.Output, firstPinIndex);
                         iPPinIn = DsFindPin.ByDirection(demultiplexer, PinDirection.Input, firstPinIndex);
                        hr = m_FilterGraph.Connect(iPPinSource, iPPinIn);
                        
                        if( hr != 0 )
						{
							MessageBox.Show("Failed to connect AsyncReader and demultiplexer", "DirectShow Filter Connection Error");
						}

                        iPPinOut = DsFindPin.ByDirection(demultiplexer, PinDirection.Output, firstPinIndex);
                        iPPinInVideoDecoder = DsFindPin.ByDirection(videoDecoder, PinDirection.Input, firstPinIndex);
                        hr = m_FilterGraph.Connect(iPPinOut, iPPinInVideoDecoder);
                        if (hr != 0)
                        {
                            MessageBox.Show("Failed to connect demultiplexer and H.264 decoder", "DirectShow Filter Connection Error");
                        }
                        break;

                    case VideoSourceType.H264_Stream:
                    case VideoSourceType.H264_USB:
                        {
                            // The push source exposes one output pin per format, selected by
                            // SourceFilterPin, so H.264 and MJPEG take different pin indexes.
                            iPPinOutVideo = DsFindPin.ByDirection(pushSource, PinDirection.Output, (int)SourceFilterPin.PIN_H264);
                            iPPinInVideoDecoder = DsFindPin.ByDirection(videoDecoder, PinDirection.Input, firstPinIndex);
                            hr = m_FilterGraph.Connect(iPPinOutVideo, iPPinInVideoDecoder);
                            if (hr != 0)
                            {
                                MessageBox.Show("Failed to connect source filter and H.264 decoder", "DirectShow Filter Connection Error");
                            }
                        }
                    break;

                    case VideoSourceType.MJPEG_Stream:
                        {
                            iPPinOutVideo = DsFindPin.ByDirection(pushSource, PinDirection.Output, (int)SourceFilterPin.PIN_MJPEG);
                            iPPinInVideoDecoder = DsFindPin.ByDirection(videoDecoder, PinDirection.Input, firstPinIndex);
                            hr = m_FilterGraph.Connect(iPPinOutVideo, iPPinInVideoDecoder);
                            if (hr != 0)
                            {
                                MessageBox.Show("Failed to connect source filter and MJPEG decoder", "DirectShow Filter Connection Error");
                            }
                        }
                    break;

                    default:
                        MessageBox.Show("Failed to connect Video Pin");
                        break;
                }

                if (AudioOutEnabled == defaultAudioEnabled)
                {
                    switch (vidType)
                    {
                        case VideoSourceType.H264_File:
                        case VideoSourceType.H264_Stream:
                        case VideoSourceType.H264_USB:
                            if (audioTrackType != AudioSourceType.AAC)
                            {
                                if (audioTrackType != AudioSourceType.G711_ULAW && audioTrackType != AudioSourceType.G711_ALAW) break;

                                iPPinOutAudio = DsFindPin.ByDirection(pushSource, PinDirection.Output, (int)SourceFilterPin.PIN_G711);
                                iPPinInAudioDecoder = DsFindPin.ByDirection((IBaseFilter)acmWrapper, PinDirection.Input, firstPinIndex);
                                hr = m_FilterGraph.Connect(iPPinOutAudio, iPPinInAudioDecoder);

                                if (hr != 0)
                                {
                                    MessageBox.Show("Failed to connect source filter and AAC decoder", "DirectShow Filter Connection Error");
                                }
                            }
                            break;

                        case VideoSourceType.MJPEG_File:
                        case VideoSourceType.MJPEG_Stream:
                        case VideoSourceType.MJPEG_USB:
                            if (audioTrackType != AudioSourceType.AAC)
                            {
                                if (audioTrackType != AudioSourceType.G711_ULAW && audioTrackType != AudioSourceType.G711_ALAW) break;

                                iPPinOutAudio = DsFindPin.ByDirection(pushSource, PinDirection.Output, (int)SourceFilterPin.PIN_G711);
                                iPPinInAudioDecoder = DsFindPin.ByDirection((IBaseFilter)acmWrapper, PinDirection.Input, firstPinIndex);
                                hr = m_FilterGraph.Connect(iPPinOutAudio, iPPinInAudioDecoder);

                                if (hr != 0)
                                {
                                    MessageBox.Show("Failed to connect source filter and G711 decoder", "DirectShow Filter Connection Error");
                                }
                            }
                            break;

                        default:
                            Console.WriteLine("Failed to create audio decoder object");
                            break;

                    }
                }
                if (isFisheyeCamera)
                {
                    // The output resolution is set on the dewarper before its pins are connected.
                    configureSetOutputResolution(videoDewarper, viewerSetting);

                    iPPinOutVideoDecoder = DsFindPin.ByDirection(videoDecoder, PinDirection.Output, firstPinIndex);
                    iPPinInVideoDewarper = DsFindPin.ByDirection(videoDewarper, PinDirection.Input, firstPinIndex);
                    
                    int connectionStatus = FFDShowAPI.FFDShowAPI.getFFDShowInstances().Count;
                    hr = m_FilterGraph.Connect(iPPinOutVideoDecoder, iPPinInVideoDewarper);
                    if( hr != 0 )
                    {
                        MessageBox.Show("Failed to connect H.264 decoder and video dewarper\n" +
                                        "Please check compatibility", "DirectShow Filter Connection Error");
                    }

                    iPPinOutVideoDewarper = DsFindPin.ByDirection(videoDewarper, PinDirection.Output, 0);
                    iPPinInVideoRenderer = DsFindPin.ByDirection((IBaseFilter)videoRenderer, PinDirection.Input, firstPinIndex);

                    hr = m_FilterGraph.Connect(iPPinOutVideoDewarper, iPPinInVideoRenderer);
                    if (hr != 0)
                    {
                        MessageBox.Show("Failed to connect video dewarper and renderer\n" +
                                        "Please check video card compatibility", "DirectShow Filter Connection Error");
                    }

                }
                else 
                {
                    iPPinOutVideoDecoder = DsFindPin.ByDirection(videoDecoder, PinDirection.Output, 0);
                    iPPinInVideoRenderer = DsFindPin.ByDirection((IBaseFilter)videoRenderer, PinDirection.Input, firstPinIndex);

                    hr = m_FilterGraph.Connect(iPPinOutVideoDecoder, iPPinInVideoRenderer);
                    if( hr != 0 )
                    {
                        MessageBox.Show("Failed to connect H.264 decoder and renderer\n" +
                                        "Please check card compatibility", "DirectShow Filter Connection Error");
                    }
                }

                if (AudioOutEnabled == defaultAudioEnabled)
                {
                    switch (vidType)
                    {
                        case VideoSourceType.H264_File:
                        case VideoSourceType.H264_Stream:
                        case VideoSourceType.H264_USB:
                            if (audioTrackType != AudioSourceType.AAC)
                            {
                                if (audioTrackType != AudioSourceType.G711_ALAW && audioTrackType != AudioSourceType.G711_ULAW) break;

                                iPPinOutAudio = DsFindPin.ByDirection((IBaseFilter)acmWrapper, PinDirection.Output, 0);
                                // Render lets the graph builder add the rest of the audio chain
                                // from the ACM Wrapper output, including the default audio
                                // renderer.
                                hr = m_FilterGraph.Render(iPPinOutAudio);

                                if (hr != 0)
                                {
                                    MessageBox.Show("Failed to render PCM.\n" +
                                                    "Please check if audio card is enabled", "Render PCM Error");
                                }
                            }
                            break;

                        case VideoSourceType.MJPEG_File:
                        case VideoSourceType.MJPEG_Stream:
                        case VideoSourceType.MJPEG_USB:
                            if (audioTrackType != AudioSourceType.AAC)
                            {
                                if (audioTrackType != AudioSourceType.G711_ALAW && audioTrackType != AudioSourceType.G711_ULAW) break;

                                iPPinOutAudio = DsFindPin.ByDirection((IBaseFilter)acmWrapper, PinDirection.Output, 0);
                                hr = m_FilterGraph.Render(iPPinOutAudio);

                                if (hr != 0)
                                {
                                    MessageBox.Show("Failed to render PCM.\n" +
                                                    "Please check if audio card is enabled", "Render PCM Error");
                                }
                            }
                            break;

                        default:
                            Console.WriteLine("Failed to render audio output");
                            break;

                    }
                

                }

                // retrieve interfaces
                m_mediaEvent = m_FilterGraph as IMediaEvent;
                // These interfaces are queried only after the graph is fully built. play, pause,
                // stop, rewind and setVolume depend on them.
                m_mediaCtrl = m_FilterGraph as IMediaControl;
                m_basicaudio = m_FilterGraph as IBasicAudio;
                m_mediaposition = m_FilterGraph as IMediaPosition;
                m_mediaFilter = m_FilterGraph as IMediaFilter;

                DebugLog.generateLog("VideoControl::setupGraph()", "Media Event:" + m_mediaEvent);
                // set sync source
                referClock = pushSource as IReferenceClock;
                // When pushSource is null or has no IReferenceClock, null is passed. This runs the
                // graph with no reference clock, so samples render as soon as they arrive.
                if (m_mediaFilter != null)
                {
                    hr = m_mediaFilter.SetSyncSource(referClock);
                    if (hr < 0)
                    {
                        DebugLog.generateLog("VideoControl::setupGraph()", "DsError: MediaFilter failed to SetSyncSource (hr=" + string.Format("{0:X2}", hr) + ")");
                    }
                }
                else
                {
                    hr = m_FilterGraph.SetDefaultSyncSource();
                    if (hr < 0)
                    {
                        DebugLog.generateLog("VideoControl::setupGraph()", "DsError: FilterGraph failed to SetDefaultSyncSource (hr=" + string.Format("{0:X2}", hr) + ")");
                    }
                }

                m_qualProp = videoRenderer as IQualProp;

                if (m_vmrMixerCtrl != null)
                {
                    // The mixer's initial output rectangle is saved so restore can undo flip and
                    // mirror later.
                    hr = m_vmrMixerCtrl.GetOutputRect(firstPinIndex, out rcOrigin);
                }
            }
            catch (COMException cEx)
            {
                // A COM failure sets the restart handle; other exceptions only write isResize back
                // to 1 and log.
                MessageBox.Show("Failed to setup DirectShow Filter Graph\n" +
                                "Exception:\n" + cEx.ToString());
                m_restartVideoWaitHandle.Set();
            }
            catch (Exception e)
            {
                enableFFDRegResizeing(true, isFisheyeCamera, viewerSetting);
                DebugLog.generateLog("Failed to setup DirectShow Filter Graph", "\nException:\n" + e.ToString());
            }

            // Finalizes unreachable COM wrappers created during setup now, instead of at some
            // later collection.
            GC.Collect();
            GC.WaitForPendingFinalizers();

			DebugLog.generateLog("VideoControl::setupGraph()", "END");
		}
        #endregion

        #region Configure Video Source Filter
        /// <summary>
        /// Needs the main, USB and stream property interfaces on the push source. If any is
        /// missing, it logs, sets the restart handle and returns without configuring anything.
        /// </summary>
        private void configureSourceFilter(IBaseFilter baseFilter, ViewerSetting viewerSetting)
        {
       
            IBaseFilter baseFilterLocal = baseFilter;
            ViewerSetting viewerSettingLocal = viewerSetting;

            // Get base filter
            IBralaniaMainProp pmp = baseFilterLocal as IBralaniaMainProp;
            IBralaniaUSBProp pupp = pushSource as IBralaniaUSBProp;
            IBralaniaStreamProp psp = pushSource as IBralaniaStreamProp;

            if ((pmp == null) || (pupp == null) || (psp == null) )
            {
                DebugLog.generateLog("VideoControl::configureSourceFilter()", "Failed to configure source filter");
                m_restartVideoWaitHandle.Set();
                return;
            }

            try
            {
                // local parameters
                VideoSourceType videoType = viewerSettingLocal.VideoSourceType;
                int channelID = viewerSetting.VideoChannelID;

                string streamURL = viewerSettingLocal.StreamURL;
       
                string mkiv = viewerSettingLocal.SRTPKeySettings.MasterKey;

                int g711Mode;
                String maxFrameRate, constantBitRate, resolutionWidth, resolutionHeight;

                AudioSourceType type1 = AudioSourceType.PCM_NONE;

                int h264VideoType;

                // channelID 1 uses Channel[0], and 2 or 3 use Channel[1]. MJPEG channel 4 also
                // uses Channel[1]. Every other combination, including H.264 channel 4 and the USB
                // types, uses Channel[0].
                StreamingChannel channelSettings = null;
                if ((videoType == VideoSourceType.MJPEG_Stream) && (channelID == 1))
                    channelSettings = viewerSettingLocal.StreamSettings.Channel[0];
                else if ((videoType == VideoSourceType.H264_Stream) && (channelID == 1))
                    channelSettings = viewerSettingLocal.StreamSettings.Channel[0];
                else if ((videoType == VideoSourceType.H264_Stream) && (channelID == 2))
                    channelSettings = viewerSettingLocal.StreamSettings.Channel[1];
                else if ((videoType == VideoSourceType.MJPEG_Stream) && (channelID == 2))
                    channelSettings = viewerSettingLocal.StreamSettings.Channel[1];
                else if ((videoType == VideoSourceType.H264_Stream) && (channelID == 3))
                    channelSettings = viewerSettingLocal.StreamSettings.Channel[1];
                else if ((videoType == VideoSourceType.MJPEG_Stream) && (channelID == 3))
                    channelSettings = viewerSettingLocal.StreamSettings.Channel[1];
                else if ((videoType == VideoSourceType.MJPEG_Stream) && (channelID == 4))
                    channelSettings = viewerSettingLocal.StreamSettings.Channel[1];
                else
                    channelSettings = viewerSettingLocal.StreamSettings.Channel[0];

                // Only an empty string becomes "0" here. A null value is caught by the check
                // further down.
                string securityStatus = (channelSettings.SecurityEnabled == "") ? "0" : channelSettings.SecurityEnabled;
                // A non-numeric port or channel ID throws into the catch below, which sets the
                // restart handle after some settings may already have been applied.
                int port = int.Parse(channelSettings.RtspPortNo);
                int chid = int.Parse(channelSettings.ChannelID);
                string chName = channelSettings.ChannelName;

                resolutionWidth = channelSettings.VideoResolutionWidth;
                resolutionHeight = channelSettings.VideoResolutionHeight;
                maxFrameRate = channelSettings.MaxFrameRate;
                constantBitRate = channelSettings.ConstantBitRate;

                if (channelSettings.AudioCompressionType == "" || channelSettings.AudioCompressionType == null)
                {
                    type1 = AudioSourceType.PCM_NONE;
                }
                else
                {
                    type1 = (AudioSourceType)(int.Parse(channelSettings.AudioCompressionType));
                }

                int inputChannel = 2;
                
                pmp.SetChannel(inputChannel);

                int enableOutput = 0;
                
                pmp.SetOutputEnable(enableOutput);

                int outputSdk = 0;
                
                pmp.SetOutputMask(outputSdk);

                String dataSource = "C:\\TempFolder";
                
                pmp.SetOutputDir(dataSource);

                // SetSRTPEnabled parses this value, so it must never be null or empty at that
                // point.
                if (securityStatus == "" || securityStatus == null) securityStatus = "0";

                // g711Mode carries the AudioSourceType value itself for the two G.711 types and 0
                // for anything else.
                if ((type1 == AudioSourceType.G711_ALAW|| type1 == AudioSourceType.G711_ULAW))
                {
                    g711Mode = (int)type1;
                }
                else
                {
                    g711Mode = 0;       // No audio
                }

                psp.SetStreamURL(streamURL);
                psp.SetSRTPEnabled(Int32.Parse(securityStatus));
                psp.SetSRTPKey(mkiv);
                psp.SetG711Mode(g711Mode);

                  // Only AAC selects format 6; every other audio type, including none, selects 11.
                  int fmtFlags = 6;    // 6 - For AAC

                if (type1 == AudioSourceType.G711_ALAW || type1 == AudioSourceType.G711_ULAW)
                {
                    fmtFlags = 11;  //11 - For PCM
                }
                else if (type1 == AudioSourceType.AAC)
                {
                    fmtFlags = 6;   //6 - For AAC
                }
                else
                {
                    fmtFlags = 11;    //11 - For PCM
                }

                // Falls back to 30 when the rate is empty, non-numeric, zero or below, or above
                // 60. For example, "75" becomes "30".
                if (maxFrameRate == "" || maxFrameRate == null)
                {
                    maxFrameRate = "30";
                }
                else
                {
                    try
                    {
                        int frameRate = int.Parse(maxFrameRate);
                        if (frameRate <= 0 || frameRate > 60)
                        {
                            maxFrameRate = "30";
                        }
                    }
                    catch
                    {
                        maxFrameRate = "30";
                    }
                }

                // The size index comes from a different table for MJPEG than for H.264 and is
                // passed to the matching setter below.
                h264VideoType = 0;

                if (videoType == VideoSourceType.MJPEG_Stream)
                    setMJPEGVideoType(ref h264VideoType, resolutionWidth, resolutionHeight);
                else
                    setH264VideoType(ref h264VideoType, resolutionWidth, resolutionHeight);

                // An empty bitrate is sent as 0.
                if (constantBitRate == "" || constantBitRate == null) constantBitRate = "0";

                pupp.SetFrameRate(Int32.Parse(maxFrameRate));
                if(videoType == VideoSourceType.MJPEG_Stream)
                    pupp.SetMJPEGSize(h264VideoType);
                else
                    pupp.SetH264Size(h264VideoType);
                pupp.SetH264Bitrate(Int32.Parse(constantBitRate));
                pupp.SetEncodeFormat(fmtFlags);
            }
            catch (Exception e)
            {
                DebugLog.generateLog("VideoControl::configureSourceFilter()",
                                     e.Message + "\nStackTrace:" + e.StackTrace);
                m_restartVideoWaitHandle.Set();
            }
        }

        /// <summary>
        /// Matches width and height as exact strings, with no trimming or parsing. Any unlisted
        /// pair, or one such as "1920 ", falls back to 0, the same index as 1920x1080.
        /// </summary>
        public void setH264VideoType(ref int videoType, string width, string height)
        {
            if ((width == "1920") && (height == "1080"))
            {
                videoType = 0;
                return;
            }

            if ((width == "1280") && (height == "720"))
            {
                videoType = 1;
                return;
            }

            if ((width == "720") && (height == "480"))
            {
                videoType = 2;
                return;
            }

            if ((width == "704") && (height == "576"))
            {
                videoType = 3;
                return;
            }

            if ((width == "704") && (height == "480"))
            {
                videoType = 4;
                return;
            }

            if ((width == "352") && (height == "288"))
            {
                videoType = 9;
                return;
            }

            if ((width == "352") && (height == "240"))
            {
                videoType = 10;
                return;
            }

            if ((width == "720") && (height == "576"))
            {
                videoType = 11;
                return;
            }

            if ((width == "1920") && (height == "1920"))
            {
                videoType = 12;
                return;
            }

            if ((width == "1536") && (height == "1536"))
            {
                videoType = 13;
                return;
            }

            if ((width == "1280") && (height == "1280"))
            {
                videoType = 14;
                return;
            }

            if ((width == "1056") && (height == "1056"))
            {
                videoType = 15;
                return;
            }

            if ((width == "768") && (height == "768"))
            {
                videoType = 16;
                return;
            }

            if ((width == "512") && (height == "512"))
            {
                videoType = 17;
                return;
            }

            if ((width == "384") && (height == "384"))
            {
                videoType = 18;
                return;
            }

            if ((width == "256") && (height == "256"))
            {
                videoType = 19;
                return;
            }

            if ((width == "192") && (height == "192"))
            {
                videoType = 20;
                return;
            }

            if ((width == "1536") && (height == "864"))
            {
                videoType = 21;
                return;
            }

            if ((width == "1472") && (height == "832"))
            {
                videoType = 22;
                return;
            }

            if ((width == "1024") && (height == "576"))
            {
                videoType = 23;
                return;
            }

            if ((width == "960") && (height == "544"))
            {
                videoType = 24;
                return;
            }

            if ((width == "768") && (height == "432"))
            {
                videoType = 25;
                return;
            }

            if ((width == "704") && (height == "400"))
            {
                videoType = 26;
                return;
            }

            if ((width == "640") && (height == "368"))
            {
                videoType = 27;
                return;
            }

            if ((width == "352") && (height == "208"))
            {
                videoType = 28;
                return;
            }

            if ((width == "320") && (height == "192"))
            {
                videoType = 29;
                return;
            }

            if ((width == "160") && (height == "96"))
            {
                videoType = 30;
                return;
            }

            if ((width == "192") && (height == "112"))
            {
                videoType = 31;
                return;
            }

            videoType = 0;
        }

        /// <summary>
        /// Same exact-string rule as the H.264 table. An unlisted pair falls back to 0, the same
        /// index as 720x480.
        /// </summary>
        public void setMJPEGVideoType(ref int videoType, string width, string height)
        {
            if ((width == "720") && (height == "480"))
            {
                videoType = 0;
                return;
            }

            if ((width == "640") && (height == "576"))
            {
                videoType = 1;
                return;
            }

            if ((width == "640") && (height == "288"))
            {
                videoType = 2;
                return;
            }

            if ((width == "352") && (height == "576"))
            {
                videoType = 3;
                return;
            }

            if ((width == "352") && (height == "480"))
            {
                videoType = 4;
                return;
            }

            if ((width == "352") && (height == "288"))
            {
                videoType = 5;
                return;
            }

            if ((width == "352") && (height == "240"))
            {
                videoType = 6;
                return;
            }

            if ((width == "320") && (height == "240"))
            {
                videoType = 7;
                return;
            }

            if ((width == "720") && (height == "576"))
            {
                videoType = 8;
                return;
            }

            if ((width == "704") && (height == "576"))
            {
                videoType = 9;
                return;
            }

            if ((width == "704") && (height == "480"))
            {
                videoType = 10;
                return;
            }

            if ((width == "960") && (height == "544"))
            {
                videoType = 11;
                return;
            }

            if ((width == "640") && (height == "368"))
            {
                videoType = 12;
                return;
            }

            if ((width == "1024") && (height == "576"))
            {
                videoType = 13;
                return;
            }

            if ((width == "160") && (height == "96"))
            {
                videoType = 14;
                return;
            }

            if ((width == "192") && (height == "112"))
            {
                videoType = 15;
                return;
            }

            if ((width == "320") && (height == "192"))
            {
                videoType = 16;
                return;
            }

            if ((width == "352") && (height == "208"))
            {
                videoType = 17;
                return;
            }

            if ((width == "768") && (height == "432"))
            {
                videoType = 18;
                return;
            }

            if ((width == "704") && (height == "400"))
            {
                videoType = 19;
                return;
            }

            if ((width == "2560") && (height == "1920"))
            {
                videoType = 20;
                return;
            }

            if ((width == "1920") && (height == "1080"))
            {
                videoType = 21;
                return;
            }

            if ((width == "1536") && (height == "864"))
            {
                videoType = 22;
                return;
            }

            if ((width == "1472") && (height == "832"))
            {
                videoType = 23;
                return;
            }

            if ((width == "1280") && (height == "1024"))
            {
                videoType = 24;
                return;
            }

            if ((width == "1280") && (height == "960"))
            {
                videoType = 25;
                return;
            }

            if ((width == "1280") && (height == "720"))
            {
                videoType = 26;
                return;
            }

            if ((width == "1280") && (height == "800"))
            {
                videoType = 27;
                return;
            }

            if ((width == "1024") && (height == "768"))
            {
                videoType = 28;
                return;
            }

            if ((width == "800") && (height == "600"))
            {
                videoType = 29;
                return;
            }

            if ((width == "640") && (height == "480"))
            {
                videoType = 30;
                return;
            }

            if ((width == "480") && (height == "360"))
            {
                videoType = 31;
                return;
            }

            if ((width == "240") && (height == "184"))
            {
                videoType = 32;
                return;
            }

            if ((width == "160") && (height == "120"))
            {
                videoType = 33;
                return;
            }

            if ((width == "768") && (height == "768"))
            {
                videoType = 34;
                return;
            }

            if ((width == "512") && (height == "512"))
            {
                videoType = 35;
                return;
            }

            if ((width == "384") && (height == "384"))
            {
                videoType = 36;
                return;
            }

            if ((width == "256") && (height == "256"))
            {
                videoType = 37;
                return;
            }

            if ((width == "192") && (height == "192"))
            {
                videoType = 38;
                return;
            }

            if ((width == "1920") && (height == "1920"))
            {
                videoType = 39;
                return;
            }

            if ((width == "1536") && (height == "1536"))
            {
                videoType = 40;
                return;
            }

            if ((width == "1280") && (height == "1280"))
            {
                videoType = 41;
                return;
            }

            if ((width == "1056") && (height == "1056"))
            {
                videoType = 42;
                return;
            }

            videoType = 0;
        }
        #endregion

        #region Configure Dewarp Filter Views
        /// <summary>
        /// Maps the configured view to the dewarper's parameter code and then applies the mount
        /// type. An unlisted view gets the FISH_EYE code.
        /// </summary>
        private void configureDewarpFilterView(IBaseFilter baseFilter, ViewerSetting viewerSetting)
        {
            IBaseFilter baseFilterLocal = baseFilter;
            ViewerSetting viewerSettingLocal = viewerSetting;

            IDewarpProp pdp = baseFilterLocal as IDewarpProp;

            if (pdp == null)
            {
                DebugLog.generateLog("VideoControl::configureDewarpFilterView()", "Failed to configure dewarp filter view");
                m_restartVideoWaitHandle.Set();
                return;
            }

            switch (viewerSettingLocal.DewarpLibrarySettings.FisheyeView)
            {
                case FisheyeViews.FISH_EYE:
                    pdp.SetParameters(0); break;
                case FisheyeViews.NORMAL_PANORAMA:
                    pdp.SetParameters(1); break;
                case FisheyeViews.DUAL_PANORAMA:
                    pdp.SetParameters(2); break;
                case FisheyeViews.RECTILINEAR:
                    pdp.SetParameters(3); break;
                case FisheyeViews.RECTILINEAR_4R:
                    pdp.SetParameters(4); break;
                case FisheyeViews.RECTILINEAR_103R:
                    pdp.SetParameters(5); break;
                case FisheyeViews.RECTILINEAR_108R:
                    pdp.SetParameters(6); break;
                case FisheyeViews.CLIPVIEWPANORAMA:
                    pdp.SetParameters(-1); break;
                case FisheyeViews.NO_DEWARP_MODE:
                    pdp.SetParameters(-2); break;
                default:
                    pdp.SetParameters(0); break;
            }
            configureDewarpMountType(viewerSettingLocal);
        }

        /// <summary>
        /// The public configureDewarp methods all use videoDewarper. On a non-fisheye control that
        /// field is null, so each call logs and sets the restart handle.
        /// </summary>
        public void configureDewarpScroll(ViewerSetting viewerSetting)
        {
            configureDewarpScroll(videoDewarper, viewerSetting);
        }
        private float configureDewarpScroll(IBaseFilter baseFilter, ViewerSetting viewerSetting)
        {
            // This local shadows the public dewarpStatus field, which this method leaves
            // unchanged.
            float dewarpStatus = -1;
            IBaseFilter baseFilterLocal = baseFilter;
            ViewerSetting viewerSettingLocal = viewerSetting;

            IDewarpProp pdp = baseFilterLocal as IDewarpProp;

            if (pdp == null)
            {
                DebugLog.generateLog("VideoControl::configureDewarpScroll()", "Failed to configure dewarp scroll");
                m_restartVideoWaitHandle.Set();
                return -1;
            }

            pdp.SetScrollValues(viewerSettingLocal.DewarpLibrarySettings.xScroll,
                                viewerSettingLocal.DewarpLibrarySettings.yScroll);

            return dewarpStatus;
        }

        public void configureDewarpScale(ViewerSetting viewerSetting)
        {
            configureDewarpScale(videoDewarper, viewerSetting);
        }
        private void configureDewarpScale(IBaseFilter baseFilter, ViewerSetting viewerSetting)
        {
            IBaseFilter baseFilterLocal = baseFilter;
            ViewerSetting viewerSettingLocal = viewerSetting;

            IDewarpProp pdp = baseFilterLocal as IDewarpProp;

            if (pdp == null)
            {
                DebugLog.generateLog("VideoControl::configureDewarpScroll()", "Failed to configure dewarp scroll");
                m_restartVideoWaitHandle.Set();
                return;
            }

            pdp.SetScaleValues(viewerSettingLocal.DewarpLibrarySettings.Scale);

        }

        public void configureDewarpSetCurrentRegion(ViewerSetting viewerSetting)
        {
            configureDewarpSetCurrentRegion(videoDewarper, viewerSetting);
        }
        private void configureDewarpSetCurrentRegion(IBaseFilter baseFilter, ViewerSetting viewerSetting)
        {
            IBaseFilter baseFilterLocal = baseFilter;
            ViewerSetting viewerSettingLocal = viewerSetting;

            IDewarpProp pdp = baseFilterLocal as IDewarpProp;

            if (pdp == null)
            {
                DebugLog.generateLog("VideoControl::configureDewarpScroll()", "Failed to configure dewarp scroll");
                m_restartVideoWaitHandle.Set();
                return;
            }

            pdp.SetCurrentRegion(viewerSettingLocal.DewarpLibrarySettings.CurrentRegion);

        }

        public void configureDewarpMountType(ViewerSetting viewerSetting)
        {
            configureDewarpMountType(videoDewarper, viewerSetting);
        }
        private void configureDewarpMountType(IBaseFilter baseFilter, ViewerSetting viewerSetting)
        {
            IBaseFilter baseFilterLocal = baseFilter;
            ViewerSetting viewerSettingLocal = viewerSetting;

            IDewarpProp pdp = baseFilterLocal as IDewarpProp;

            if (pdp == null)
            {
                DebugLog.generateLog("VideoControl::configureDewarpMountType()", "Failed to configure MountType");
                m_restartVideoWaitHandle.Set();
                return;
            }

            switch(viewerSettingLocal.DewarpLibrarySettings.MountType)
            {
                case MountTypes.CEILING:
                    pdp.SetMountType(0); break;
                case MountTypes.WALL:
                    pdp.SetMountType(1); break;
                case MountTypes.FLOOR:
                    pdp.SetMountType(2); break;
                // An unlisted mount type leaves the dewarper's current setting as it is.
                default: break;
            }
        }

        public void configureSetOutputResolution(ViewerSetting viewerSetting)
        {
            configureSetOutputResolution(videoDewarper, viewerSetting);
        }
        /// <summary>
        /// Sends the configured VideoWidth and VideoHeight to the dewarper as its output size.
        /// </summary>
        private void configureSetOutputResolution(IBaseFilter baseFilter, ViewerSetting viewerSetting)
        {
            IBaseFilter baseFilterLocal = baseFilter;
            ViewerSetting viewerSettingLocal = viewerSetting;

            IDewarpProp pdp = baseFilterLocal as IDewarpProp;

            if (pdp == null)
            {
                DebugLog.generateLog("VideoControl::configureDewarpFilterView()", "Failed to configure dewarp filter view");
                m_restartVideoWaitHandle.Set();
                return;
            }

            int width = viewerSettingLocal.VideoWidth;
            int height = viewerSettingLocal.VideoHeight;

            pdp.SetOutputResolution(width, height);
        }

        public void configureDewarpGoToHomeScreenForFishEye(ViewerSetting viewerSetting)
        {
            configureDewarpGoToHomeScreenForFishEye(videoDewarper, viewerSetting);
        }
        private void configureDewarpGoToHomeScreenForFishEye(IBaseFilter baseFilter, ViewerSetting viewerSetting)
        {
            IBaseFilter baseFilterLocal = baseFilter;
            ViewerSetting viewerSettingLocal = viewerSetting;

            IDewarpProp pdp = baseFilterLocal as IDewarpProp;

            if (pdp == null)
            {
                DebugLog.generateLog("VideoControl::configureDewarpGoToHomeScreenForFishEye()", "Failed to configure dewarp GoToHomeScreenForFishEye");
                m_restartVideoWaitHandle.Set();
                return;
            }

            pdp.GoToHomeScreen();

        }
        #endregion


        #region Work with VMR9
        
        /// <summary>
        /// Re-runs the windowless setup against a different host control; a null control is
        /// ignored.
        /// </summary>
        public void resetVideoControl(Control hWin)
        {
            if (hWin == null) return;
            ConfigureWindowlessMode(hWin);
        }
		/// <summary>
		/// Set VMR9 to windowless mode
		/// </summary>
		private void ConfigureWindowlessMode(Control hWin)
		{
            // Rendering mode None on the aspect ratio stretches the video to the destination
            // rectangle.
            m_vmrFilterConfig.SetRenderingMode(VMR9Mode.Windowless);

            m_vmrWindowlessCtrl = videoRenderer as IVMRWindowlessControl9;

            m_vmrWindowlessCtrl.SetAspectRatioMode(VMR9AspectRatioMode.None);

            int hr;
            hr = m_vmrWindowlessCtrl.SetVideoClippingWindow(hWin.Handle);

            // the aspect ratio gets skewed if we don't explicitlt SetVideoPosition
            int width, height, arWidth, arHeight;
            m_vmrWindowlessCtrl.GetNativeVideoSize(out width, out height, out arWidth, out arHeight);
            DsRect src = new DsRect(0, 0, width, height);
            DsRect rDest = new DsRect(hWin.ClientRectangle);
            // The source rectangle is the full native frame and the destination is the host
            // control's client area. The zoom center becomes the frame center, with integer
            // halving, so 1921 gives 960.
            m_vmrWindowlessCtrl.SetVideoPosition(src, rDest);

            // center the zoom point
            this.centerPoint = new PointF(width / 2, height / 2);
		}
		#endregion

		#region Release DirectShow Interfaces
		/// <summary>
		/// Release all of the DirectShow interfaces used
		/// </summary>
		private void closeInterfaces()
		{
			DebugLog.generateLog("VideoControl::closeInterfaces()", "BEGIN");

            // Locks on this, the same lock the synchronized StopPlay add and remove take. The
            // m_interfaceClosed flag makes a second call do nothing, which matters because both
            // Dispose and the finalizer call here.
            lock (this) {
                if (m_interfaceClosed == false) {
                    // The event thread is stopped and joined before any interface is dropped, so
                    // it can never use m_mediaEvent while that field is being cleared.
                    if (m_State != GraphState.Exiting) {
                        m_State = GraphState.Exiting;
                        m_bEventWaitThread_shouldStop = true;
                        m_EventWaitThread.Join();
		                m_EventWaitThread = null; 
                        DebugLog.generateLog("VideoControl::closeInterfaces()", "m_EventWaitThread terminates");
                    }
                    // The graph is stopped before filters are removed. Filters are removed and
                    // released next, and the filter graph is released last.
                    if (m_mediaCtrl != null) // Stop preview
                    {
                        m_mediaCtrl.Stop();
                        m_mediaCtrl = null;
                    }

                    if (m_mediaEvent != null)
                    {
                        m_mediaEvent = null;
                    }

                    if (m_videoWindow != null)
                    {
                        m_videoWindow.put_Visible(DirectShowLib.OABool.False);
                        m_videoWindow = null;
                    }

                    if (m_mediaposition != null)
                    {
                        m_mediaposition = null;
                    }

                    if (m_mediaFilter != null)
                    {
                        m_mediaFilter = null;
                    }

                    if (m_vmrMixerCtrl != null)
                    {
                        m_vmrMixerCtrl = null;
                    }

                    if (m_vmrWindowlessCtrl != null)
                    {
                        m_vmrWindowlessCtrl = null;
                    }

                    if (m_vmrFilterConfig != null)
                    {
                        m_vmrFilterConfig = null;
                    }


                    // A filter appears both as a typed field and as an object field. Each non-null
                    // field is released and set to null, so the filters left unset by a given
                    // source type are skipped.
                    if (reader != null)
                    {
                        m_FilterGraph.RemoveFilter((IBaseFilter)reader);
                        releaseComObject(reader);
                        reader = null;
                    }

                    if (demultiplexer != null)
                    {
                        m_FilterGraph.RemoveFilter(demultiplexer);
                        releaseComObject(demultiplexer);
                        demultiplexer = null;
                    }

                    if (demultiplexerObject != null)
                    {
                        releaseComObject(demultiplexerObject);
                        demultiplexerObject = null;
                    }

                    if (pushSource != null)
                    {
                        m_FilterGraph.RemoveFilter(pushSource);
                        releaseComObject(pushSource);
                        pushSource = null;
                    }

                    if (pushSourceObject != null)
                    {
                        releaseComObject(pushSourceObject);
                        pushSourceObject = null;
                    }

                    if (videoDecoder != null)
                    {
                        m_FilterGraph.RemoveFilter(videoDecoder);
                        releaseComObject(videoDecoder);
                        videoDecoder = null;
                    }

                    if (videoDecoderObject != null)
                    {
                        releaseComObject(videoDecoderObject);
                        videoDecoderObject = null;
                    }

                    if (videoDewarper != null)
                    {
                        m_FilterGraph.RemoveFilter(videoDewarper);
                        releaseComObject(videoDewarper);
                        videoDewarper = null;
                    }

                    if (videoDewarperObject != null)
                    {
                        releaseComObject(videoDewarperObject);
                        videoDewarperObject = null;
                    }


                    if (audioDecoder != null)
                    {
                        m_FilterGraph.RemoveFilter(audioDecoder);
                        releaseComObject(audioDecoder);
                        audioDecoder = null;
                    }

                    if (audioDecoderObject != null)
                    {
                        releaseComObject(audioDecoderObject);
                        audioDecoderObject = null;
                    }

                    if (videoRenderer != null)
                    {
                        m_FilterGraph.RemoveFilter((IBaseFilter)videoRenderer);
                        releaseComObject(videoRenderer);
                        videoRenderer = null;
                    }

                    if (m_FilterGraph != null)
                    {
                        releaseComObject(m_FilterGraph);
                        m_FilterGraph = null;
                    }
                    m_interfaceClosed = true;
                }
            }

            GC.Collect();
			DebugLog.generateLog("VideoControl::closeInterfaces()", "END");
		}
		#endregion

        /// <summary>
        /// Releases a filter that is a COM object; a managed filter is left to the garbage collector.
        /// </summary>
        private static void releaseComObject(object filter)
        {
            if (Marshal.IsComObject(filter))
            {
                Marshal.ReleaseComObject(filter);
            }
        }

		#region Screen Control
        /// <summary>
        /// IBasicAudio volume is in hundredths of a decibel, from -10000 (silent) to 0 (full).
        /// </summary>
        public void setVolume(int value)
		{
            if( m_basicaudio != null)
            {
                m_basicaudio.put_Volume(value);
            }
		}

        public void resetVideoWindowPosition(int left, int top, int width, int height)
        {
            if (m_videoWindow != null)
            {
                m_videoWindow.SetWindowPosition(left, top, width, height);
            }
        }

        public void resetVideoWindowPosition(Rectangle rectangle)
        {
            if (m_videoWindow != null)
            {
                m_videoWindow.SetWindowPosition(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
            }
        }
		/// <summary>
		/// Start to zoom for the specified point 
		/// </summary>
		/// <param name="normalizedPoint"> x and y should be scale normalized to [0.0, 1.0]</param>
		/// <param name="zoomCount"> the number of zooming operation</param>
		public void setClippingRegionForZooming(PointF normalizedPoint, int zoomCount)
		{
			PointF clickedPt = normalizedPoint;
			// This local shadows the zoomCounter field; the field is updated only after the
			// boundary check.
			int zoomCounter = zoomCount;

            if (m_vmrWindowlessCtrl == null) return;

			// obtain the current information of video
			int hr;
            int width, height, arWidth, arHeight;
            hr = m_vmrWindowlessCtrl.GetNativeVideoSize(out width, out height, out arWidth, out arHeight);
            if (hr < 0)
			{
				DebugLog.generateLog("VideoControl::setClippingRegionForWindowlessMode()", 
					"DsError: VMRWindowlessCtrl failed to GetNativeVideoSize(hr=" + string.Format("{0:X2}", hr) + ")");
			}

            int ctlWidth = m_control.Width;
            int ctlHeight = m_control.Height;

            // calcuate the target region after zooming
            float targetWidth = width / (float)Math.Pow(2, zoomCounter);
			// Each zoom step halves both sides of the visible region. Example: for a 1920x1080
			// source at zoomCount 2, the region is 480x270 native pixels.
			float targetHeight = height / (float)Math.Pow(2, zoomCounter);

            // if it is the first time to zoom, use the center point
			if (zoomCounter == 0)
			{
				// At zoomCount 0 the target equals the full frame, so the center becomes the frame
				// center whatever the click was.
				clickedPt = new PointF(targetWidth / 2, targetHeight / 2);
			}
			else
			{
				// The click is normalized to the current view, so its offset from 0.5 is scaled by
				// twice the target size and added to the previous center. Example: center x 960,
				// zoomCount 1 (target 960), click x 0.75 gives 960 + 0.25 * 960 * 2 = 1440.
				clickedPt = new PointF(this.centerPoint.X + (float)(clickedPt.X-0.5) * targetWidth * 2, this.centerPoint.Y + (float)(clickedPt.Y-0.5) * targetHeight * 2);
			}

			// Keeps the clipped window inside the frame. If the target is larger than the frame,
			// the point is left as computed.
			checkBoundaryForClippingRegion(ref clickedPt, width, height, targetWidth, targetHeight);

			this.zoomCounter = zoomCounter;
			this.centerPoint = clickedPt;

			// set the new clipping region
			setClippingRegion(clickedPt, targetWidth, targetHeight);
		}

        /// <summary>
        /// Shifts clickedPt so that a targetWidth by targetHeight window centered on it stays
        /// within width by height. Returns false, leaving clickedPt untouched, when the window
        /// cannot fit on an axis. Example: width 1920, target 960, x 300 gives differToLeft -180,
        /// so x moves to 480.
        /// </summary>
        private bool checkBoundaryForClippingRegion(ref PointF clickedPt, float width, float height, float targetWidth, float targetHeight)
        {
            PointF checkedPt = clickedPt;

            float differToLeft = clickedPt.X - targetWidth / 2;
            float differToRight = (width - targetWidth / 2) - clickedPt.X;
            float differToTop = clickedPt.Y - targetHeight / 2;
            float differToBottom = (height - targetHeight / 2) - clickedPt.Y;

            // Each axis is checked independently. A shift is allowed only while the combined
            // margin on both sides is non-negative, meaning the target fits in the frame.
            if (differToLeft >= 0 && differToRight >= 0)
            { /* ordinary region, no adjustment */ }
            else if (differToLeft < 0 && differToRight + differToLeft >= 0) // beyond the boundary of left
            {
                checkedPt.X += Math.Abs(differToLeft);
            }
            else if (differToRight < 0 && differToLeft + differToRight >= 0) // beyond the boundary of right
            {
                checkedPt.X -= Math.Abs(differToRight);
            }
            else // oversize, fail
            {
                return false;
            }

            if (differToTop >= 0 && differToBottom >= 0)
            { /* ordinary region, no adjustment */ }
            else if (differToTop < 0 && differToBottom + differToTop >= 0) // beyond the boundary of top
            {
                checkedPt.Y += Math.Abs(differToTop);
            }
            else if (differToBottom < 0 && differToTop + differToBottom >= 0) // beyond the boundary of bottom
            {
                checkedPt.Y -= Math.Abs(differToBottom);
            }
            else // oversize, fail
            {
                return false;
            }

            clickedPt = checkedPt;

            return true;
        }

		/// <summary>
		/// Both the point and the size are in native video pixels. The clipping window is
		/// re-attached to m_control every time, so this also returns rendering to the control after
		/// full screen.
		/// </summary>
		public void setClippingRegion(PointF pt, float width, float height)
		{
            PointF clickedPt = pt;
            float targetWidth = width;
            float targetHeight = height;

            if (m_vmrWindowlessCtrl == null) return;
            // the coordinate of the clipping window is based on the current control window for video
            // so we should update the information according to the client window when change the size
            int hr = m_vmrWindowlessCtrl.SetVideoClippingWindow(m_control.Handle);
            if (hr < 0)
            {
                DebugLog.generateLog("VideoControl::setClippingRegionForWindowlessMode()", "DsError: VMRWindowlessCtrl failed to SetVideoClippingWindow(hr=" + string.Format("{0:X2}", hr) + ")");
            }

            // DsRect here takes left, top, right and bottom, not a width and height. The float
            // edges are truncated toward zero.
            DsRect clippingRegion = new DsRect((int)(clickedPt.X - targetWidth / 2),
                                               (int)(clickedPt.Y - targetHeight / 2),
                                               (int)(clickedPt.X + targetWidth / 2),
                                               (int)(clickedPt.Y + targetHeight / 2));

			DebugLog.generateLog("VideoControl::setClippingRegionForWindowlessMode()", "DsError: VMRWindowlessCtrl failed to GetNativeVideoSize(hr=" + string.Format("{0:X2}", hr) + ")");

			DsRect destRegion = m_control.ClientRectangle;

            // Most modes stretch the clip to fill the control's client area.
            if (isFisheyeCamera)
            {
                if ((Is1O_Mode == true) || (IsFullHD_Mode == true) || IsNoDewarp_Mode || Is1R_Mode || Is1O3R_Mode || Is1O8R_Mode || Is4R_Mode || Is2P_Mode)
                {
                    hr = m_vmrWindowlessCtrl.SetVideoPosition(clippingRegion, destRegion);
                }
                else if (VideoWidth < 768)
                {
                    hr = m_vmrWindowlessCtrl.SetVideoPosition(clippingRegion, destRegion);
                }
                else if (Is1O_Mode == true)
                {
                    hr = m_vmrWindowlessCtrl.SetVideoPosition(clippingRegion, destRegion);
                }
                else
                {
                    // Reached only for a fisheye camera at width 768 or more with no mode flag
                    // set. Here the clip is placed at its own coordinates without scaling, the
                    // same case IsRenderringNeedsToBeCropped reports as true.
                    hr = m_vmrWindowlessCtrl.SetVideoPosition(clippingRegion, clippingRegion);
                }

            }
            else
            {
                hr = m_vmrWindowlessCtrl.SetVideoPosition(clippingRegion, destRegion);
            }

            if (hr < 0)
            {
                DebugLog.generateLog("VideoControl::setClippingRegionForWindowlessMode()", "DsError: VMRWindowlessCtrl failed to SetVideoPosition(hr=" + string.Format("{0:X2}", hr) + ")");
            }
		}

        
        /// <summary>
        /// Moves rendering to the given window, sized to the screen that currently holds m_control.
        /// The window is also given the original control and the windowless control.
        /// </summary>
        public void fullScreen(FullscreenWindow window, ViewerSetting viewerSetting)
        {
            int hr,  width, height, arWidth, arHeight;

            if (window == null || m_vmrWindowlessCtrl == null) return;

            window.setOriginalCtl(m_control);
            window.setVMRWindowlessCtl(m_vmrWindowlessCtrl);
            
            hr = m_vmrWindowlessCtrl.GetNativeVideoSize(out width, out height, out arWidth, out arHeight);

            if (hr < 0)
            {
                DebugLog.generateLog("VideoControl::fullScreen()", "DsError: VMRWindowlessCtrl failed to GetNativeVideoSize(hr=" + string.Format("{0:X2}", hr) + ")");
            }

            Screen screen = Screen.FromControl(m_control);
            window.Bounds = screen.Bounds;
            window.StartPosition = FormStartPosition.Manual;
            window.Location = screen.Bounds.Location;
            window.TopMost = true;

            DsRect clippingRegion;
            if (isFisheyeCamera)
            {
                if (VideoWidth < 768)
                {
                    clippingRegion = new DsRect(0, 0, width, height);
                }
                else
                {
                    switch (viewerSetting.DewarpLibrarySettings.FisheyeView)
                    {
                        case FisheyeViews.FISH_EYE:
                        case FisheyeViews.DUAL_PANORAMA:
                        case FisheyeViews.RECTILINEAR:
                        case FisheyeViews.CLIPVIEWPANORAMA:
                        case FisheyeViews.RECTILINEAR_4R:
                        case FisheyeViews.RECTILINEAR_103R:
                        case FisheyeViews.RECTILINEAR_108R:
                        case FisheyeViews.NO_DEWARP_MODE:
                            clippingRegion = new DsRect(0, 0, width, height);
                            break;

                        case FisheyeViews.NORMAL_PANORAMA:
                            // NORMAL_PANORAMA shows only the top 480 rows, the same height
                            // GetCroppingImageSize uses for snapshots.
                            clippingRegion = new DsRect(0, 0, width, 480);
                            break;

                        default: clippingRegion = new DsRect(0, 0, width, height);
                            break;
                    }

                }
                
            } 
            else
            {
                clippingRegion = new DsRect(0, 0, width, height);
            }


            DsRect destRegion = window.ClientRectangle;

            hr = m_vmrWindowlessCtrl.SetVideoClippingWindow(window.Handle);
            if (hr < 0)
            {
                DebugLog.generateLog("VideoControl::fullScreen()", "DsError: VMRWindowlessCtrl failed to SetVideoClippingWindow(hr=" + string.Format("{0:X2}", hr) + ")");
            }

            hr = m_vmrWindowlessCtrl.SetVideoPosition(clippingRegion, destRegion);


            // For square sources in these views, letterboxing keeps the picture's proportions on a
            // non-square screen. The mode is set only after SetVideoPosition.
            if (isFisheyeCamera)
            {
                if (viewerSetting.VideoWidth == viewerSetting.VideoHeight)
                {
                    if ((viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.DUAL_PANORAMA) ||
                       (viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.NORMAL_PANORAMA) ||
                       (viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.FISH_EYE) ||
                       (viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R) ||
                       (viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R))
                    {
                        m_vmrWindowlessCtrl.SetAspectRatioMode(VMR9AspectRatioMode.LetterBox); 
                    }
                }
            }

            if (hr < 0)
            {
                DebugLog.generateLog("VideoControl::fullScreen()", "DsError: VMRWindowlessCtrl failed to SetVideoPosition(hr=" + string.Format("{0:X2}", hr) + ")");
            }
        }

        /// <summary>
        /// The windowless control is used without a null check, so this must only run after the
        /// renderer exists.
        /// </summary>
        public void disableFullScreen()
        {
            int hr, width, height, arWidth, arHeight;
            hr = m_vmrWindowlessCtrl.GetNativeVideoSize(out width, out height, out arWidth, out arHeight);
            // Undoes the LetterBox mode that fullScreen may have set.
            m_vmrWindowlessCtrl.SetAspectRatioMode(VMR9AspectRatioMode.None);

            if (hr < 0)
            {
                DebugLog.generateLog("VideoControl::disableFullScreen()", "DsError: VMRWindowlessCtrl failed to GetNativeVideoSize");
            }

            float targetWidth = width / (float)Math.Pow(2, zoomCounter);
            float targetHeight = height / (float)Math.Pow(2, zoomCounter);

            PointF clickedPt = this.centerPoint;
            checkBoundaryForClippingRegion(ref clickedPt, width, height, targetWidth, targetHeight);

           
            // Restores the zoomed view saved before full screen. setClippingRegion re-attaches
            // m_control as the clipping window.
            setClippingRegion(clickedPt, targetWidth, targetHeight);

        }

        public bool isFullScreenStatus()
        {
            DirectShowLib.OABool windowVisibility = DirectShowLib.OABool.False;

            if (windowVisibility != DirectShowLib.OABool.True) return false;

            return true;
        }

		/// <summary>
		/// Resets the clip to the full frame first, so the mixer rectangle is swapped on an
		/// unzoomed view.
		/// </summary>
		public void flip()
		{
            int hr, width, height, arWidth, arHeight;
            hr = m_vmrWindowlessCtrl.GetNativeVideoSize(out width, out height, out arWidth, out arHeight);
            if (hr < 0)
			{
				DebugLog.generateLog("VideoControl::setClippingRegionForWindowlessMode()", 
					"DsError: VMRWindowlessCtrl failed to GetNativeVideoSize(hr=" + string.Format("{0:X2}", hr) + ")");
			}

            // restore the clipping region as initial state
            // we will calcuate the new clippling region based on that infomtion
            setClippingRegion(new PointF(width / 2, height / 2), width, height);

            NormalizedRect rc1, rc2;
            rc1 = new NormalizedRect();
            rc2 = new NormalizedRect();

            if (m_vmrMixerCtrl != null)
            {
                hr = m_vmrMixerCtrl.GetOutputRect(0, out rc1);

                rc2.left = rc1.left;
                rc2.right = rc1.right;
                // A normalized output rectangle with top and bottom swapped makes the mixer draw
                // the stream upside down.
                rc2.top = rc1.bottom;
                rc2.bottom = rc1.top;
                hr = m_vmrMixerCtrl.SetOutputRect(0, ref rc2);
            }

            // update the flip status
            isFlipped = (!isFlipped);
            
			// calcuate the position of current center point after flipping
            float targetWidth = width / (float)Math.Pow(2, zoomCounter);
            float targetHeight = height / (float)Math.Pow(2, zoomCounter);
            // The center is reflected on each axis whose flag is set after the toggle. Example:
            // height 1080, center y 300 and isFlipped now true gives 780.
            float resultX = isMirrored ? width - this.centerPoint.X : this.centerPoint.X;
            float resultY = isFlipped ? height - this.centerPoint.Y : this.centerPoint.Y;

			PointF pt = new PointF(resultX, resultY);
            checkBoundaryForClippingRegion(ref pt, width, height, targetWidth, targetHeight);

			// reset the clipping region based on the new center point
            setClippingRegion(pt, targetWidth, targetHeight);
		}

		public void mirror()
		{
            int hr, width, height, arWidth, arHeight;
			// obtain the current information of video
            hr = m_vmrWindowlessCtrl.GetNativeVideoSize(out width, out height, out arWidth, out arHeight);
			if(hr < 0)
			{
				DebugLog.generateLog("VideoControl::setClippingRegionForWindowlessMode()", 
					"DsError: VMRWindowlessCtrl failed to GetNativeVideoSize(hr=" + string.Format("{0:X2}", hr) + ")");
			}

            // restore the clipping region as initial state
            // we will calcuate the new clippling region based on that infomtion
            setClippingRegion(new PointF(width / 2, height / 2), width, height);

            NormalizedRect rc1, rc2;
            rc1 = new NormalizedRect();
            rc2 = new NormalizedRect();

            if (m_vmrMixerCtrl != null)
            {
                hr = m_vmrMixerCtrl.GetOutputRect(0, out rc1);

                // Swapping left and right mirrors the stream horizontally.
                rc2.left = rc1.right;
                rc2.right = rc1.left;
                rc2.top = rc1.top;
                rc2.bottom = rc1.bottom;
                hr = m_vmrMixerCtrl.SetOutputRect(0, ref rc2);
            }

            // update the mirror status
            this.isMirrored = (!this.isMirrored);

			// calcuate the position of current center point after mirroring
            float targetWidth = width / (float)Math.Pow(2, zoomCounter);
            float targetHeight = height / (float)Math.Pow(2, zoomCounter);
            float resultX = isMirrored ? width - this.centerPoint.X : this.centerPoint.X;
            float resultY = isFlipped ? height - this.centerPoint.Y : this.centerPoint.Y;

			PointF pt = new PointF(resultX, resultY);
            checkBoundaryForClippingRegion(ref pt, width, height, targetWidth, targetHeight);

            // reset the clipping region based on the new center point
            setClippingRegion(pt, targetWidth, targetHeight);
		}

        public String takeSnapshot()
        {
            int hr;

            IntPtr ptrCurrentImage = IntPtr.Zero;
            Bitmap bitmap = null;
            int bfhLength = 0;
            int modLength = 0;

            BitmapInfoHeader bih = new BitmapInfoHeader();

            // GetCurrentImage returns a CoTaskMem buffer that this method owns. Every exit path
            // must pass it to Marshal.FreeCoTaskMem. FreeCoTaskMem ignores IntPtr.Zero, so the
            // failure path is harmless if nothing was allocated.
            hr = m_vmrWindowlessCtrl.GetCurrentImage(out ptrCurrentImage);
            if (hr < 0)
            {
                DebugLog.generateLog("VideoControl::takeSnapshot()", "DsError: VMRWindowlessCtrl failed to GetCurrentImage (hr=" + string.Format("{0:X2}", hr) + ")");


                // remember to free the buffer
                Marshal.FreeCoTaskMem(ptrCurrentImage);

                return null;
            }
            // extract the current frame into bitmap type
            Marshal.PtrToStructure(ptrCurrentImage, bih);

            // This is the offset of the first byte past the pixel data: the header size plus the
            // image size, both read from the BITMAPINFOHEADER at the start of the buffer.
            bfhLength = bih.Size + bih.ImageSize;
            // The row length is BitCount/8 times Width with no padding. This matches the
            // Format32bppArgb layout passed to Bitmap below, since 32-bit rows are always a
            // multiple of four bytes.
            modLength = (bih.BitCount / 8) * bih.Width;
            // Builds the Bitmap straight over the unmanaged buffer, then clones it so the pixels
            // are copied out before the buffer is freed. The row stride is passed as negative and
            // Scan0 points at the last row, because the DIB after the header is stored bottom-up.
            // Example for 640x480 at 32 bits: Size 40 + ImageSize 1228800 = 1228840, row length
            // 2560, so Scan0 is ptr + 1226280, the start of the last row, and each row step moves
            // 2560 bytes back toward the header.
            bitmap = new Bitmap(bih.Width, bih.Height, -modLength, PixelFormat.Format32bppArgb, (IntPtr)(ptrCurrentImage.ToInt64() + bfhLength - modLength)).Clone(new Rectangle(0, 0, bih.Width, bih.Height), PixelFormat.Format32bppArgb);

            if (isFisheyeCamera)
            {
               // Cropping applies only to a fisheye camera whose width is at least 768 with none
               // of the mode flags set. In that case the saved image keeps only the region that
               // GetCroppingImageSize computes.
               if (IsRenderringNeedsToBeCropped())
                {

                    byte[] bitmapData = new byte[] { };

                    // Round-tripping through a BMP stream gives an image that no longer shares
                    // memory with the cloned bitmap.
                    using (var stream = new MemoryStream())
                    {
                        bitmap.Save(stream, ImageFormat.Bmp);
                        stream.Close();
                        bitmapData = stream.ToArray();
                    }

                    Bitmap original = (Bitmap)Bitmap.FromStream(new MemoryStream(bitmapData));

                    // Starts from the configured video size. GetCroppingImageSize may shrink it,
                    // for example 1920x1920 becomes 1920x480 in the panorama case.
                    Size CroppedSize = new Size(VideoWidth, VideoHeight);
                    GetCroppingImageSize(ref CroppedSize);
                                      
                    Rectangle destRect = new Rectangle(0, 0, CroppedSize.Width, CroppedSize.Height);
                    Bitmap result = new Bitmap(destRect.Width, destRect.Height);

                   using (var graphics = Graphics.FromImage(result))
                   {
                       // Source and destination rectangles are the same size, so the top-left
                       // region is copied at 1:1 with no scaling.
                       graphics.DrawImage(original, new Rectangle(0, 0, result.Width, result.Height), destRect, GraphicsUnit.Pixel);
                   }
                 
                   bitmap = new Bitmap(result); 
                }
            }

            
                string rawPath = "";
                try
                {

                    string filePath = "";
                    DirectorySecurity sec = new DirectorySecurity();
                    Directory.CreateDirectory(Path.GetTempPath() + "\\CameraTempImages");
                    // The date and time fields are concatenated without zero padding to build a
                    // per-call file name under the temp folder. The caller receives the full path
                    // and becomes responsible for the file.
                    rawPath = "\\temp_" + DateTime.Now.Day + "-" + DateTime.Now.Month
                    + "-" + DateTime.Now.Year + ((DateTime.Now.Hour).ToString()) + ((DateTime.Now.Minute).ToString()) + ((DateTime.Now.Second).ToString()) + ((DateTime.Now.Millisecond).ToString()) + ".jpg";

                    filePath = (Path.GetTempPath() + "\\CameraTempImages" + rawPath).Replace('\\', Path.DirectorySeparatorChar);
                
                    bitmap.Save(filePath, ImageFormat.Jpeg);
                    // The buffer can be freed here because the Clone above already copied the
                    // pixels out of it.
                    Marshal.FreeCoTaskMem(ptrCurrentImage);

                    return filePath;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message + ", " + ex.StackTrace);
                    // remember to free the buffer
                    Marshal.FreeCoTaskMem(ptrCurrentImage);
                    return null;
                }
                finally
                {
                    bitmap = null;
                    bih = null;
                    rawPath = null;
                }
            
        }
		/// <summary>
		/// Restore the clippping region of VMR9
		/// </summary>
        public void restore()
		{
			// Resets zoom to none and the center to the middle of the frame.
			if (m_vmrWindowlessCtrl != null) 
			{
				// obtain the current information of video
				int hr;
                int width, height, arWidth, arHeight;
                hr = m_vmrWindowlessCtrl.GetNativeVideoSize(out width, out height, out arWidth, out arHeight);
				if(hr < 0)
				{
					DebugLog.generateLog("VideoControl::ConfigureWindowlessMode()", 
						"DsError: VMRWindowlessCtrl failed to GetNativeVideoSize(hr=" + string.Format("{0:X2}", hr) + ")");
				}

				// update the parameters
				this.centerPoint = new PointF(width / 2, height / 2);
				this.zoomCounter = 0;
				
				// setClipping to restore
				setClippingRegion(this.centerPoint, width, height);
			}
            // Reapplies the mixer rectangle saved at setup, which undoes any flip or mirror.
            NormalizedRect rc1;
            rc1 = new NormalizedRect();
            rc1.left = rcOrigin.left;
            rc1.right = rcOrigin.right;
            rc1.top = rcOrigin.top;
            rc1.bottom = rcOrigin.bottom;


            if (m_vmrMixerCtrl != null)
            {
                int hr;
                hr = m_vmrMixerCtrl.SetOutputRect(0, ref rc1);
            }
		}
        #endregion

        #region Motion Detection
        public void doMotionDetectionSave()
        {
            if(m_motionDetection != null)
            {
                m_motionDetection.saveTileMarks();
            }
        }
        public void doMotionDetectionTileToVertex()
        {
            if (m_motionDetection != null)
            {
                m_motionDetection.doTileToVertex();
            }
        }
        public void doMotionDetectionVertexToTile()
        {
            if (m_motionDetection != null)
            {
                m_motionDetection.doVertexToTile();
            }
        }
        public bool doMotionDetectionCheckPointNumber()
        {
            if (m_motionDetection == null) return false;

            return m_motionDetection.checkPointNumber();
        }
        public Bitmap bitmap { get; set; }

        private static Bitmap ResizeBitmap(Bitmap sourceBMP, int width, int height)
        {
            Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
                g.DrawImage(sourceBMP, 0, 0, width, height);
            return result;
        }
        public bool isFullScreen { get; set; }
        public bool isBiLinearFiltering { get; set; }
        public bool isJoysticrunning { get; set; }
        /// <summary>
        /// Overlays the bitmap property on the whole video through the VMR9 mixer, treating dark
        /// green pixels as transparent.
        /// </summary>
        public void setDrawingtoVideo()
        {
            Bitmap bitMapLocal = bitmap;

            try
            {
                // In full screen without the joystick on a non-fisheye camera, the bitmap property
                // is cleared. The overlay then falls back to the hidden case below.
                if ((isFullScreen == true) && (isJoysticrunning == false) && (isFisheyeCamera == false))
                {
                    bitmap = null;
                }
                // Without a bitmap, a 1x1 placeholder is sent with fAlpha left at 0, so nothing is
                // drawn over the video.
                if (bitmap == null)
                {
                    bitMapLocal = new Bitmap(1, 1);

                    VMR9AlphaBitmap newAlphaBitmap;
                    newAlphaBitmap.fAlpha = 0;
                }

                VMR9AlphaBitmap alphaBitmap;
                IVMRMixerBitmap9 m_vmrMixer = videoRenderer as IVMRMixerBitmap9;
                Graphics graphics = Graphics.FromImage(bitMapLocal);
                IntPtr dc = graphics.GetHdc();
                IntPtr hdc = NativeMethods.CreateCompatibleDC(dc);
                IntPtr hbitmap = bitMapLocal.GetHbitmap();

                // The HBITMAP from GetHbitmap is a GDI object owned here. It is selected into a
                // memory DC for the mixer and deleted along with that DC once SetAlphaBitmap
                // returns.
                NativeMethods.SelectObject(hdc, hbitmap);
                NormalizedRect rect = new NormalizedRect();
                rect.left = 0;
                rect.right = 1;
                rect.top = 0;
                rect.bottom = 1;

                alphaBitmap = new VMR9AlphaBitmap();
                alphaBitmap.dwFlags = VMR9AlphaBitmapFlags.hDC | VMR9AlphaBitmapFlags.SrcColorKey | VMR9AlphaBitmapFlags.FilterMode;
                alphaBitmap.hdc = hdc;
                alphaBitmap.rSrc = new DsRect(0, 0, bitMapLocal.Size.Width, bitMapLocal.Size.Height);
                alphaBitmap.rDest = rect;
                alphaBitmap.clrSrcKey = ColorTranslator.ToWin32(System.Drawing.Color.DarkGreen);
                if (isBiLinearFiltering == true)
                {
                    alphaBitmap.dwFilterMode = VMRMixerPrefs.BiLinearFiltering;
                }
                else
                {
                    alphaBitmap.dwFilterMode = VMRMixerPrefs.PointFiltering;
                }
                
                // Full opacity applies only when a real bitmap is given.
                if (bitmap != null)
                {
                    alphaBitmap.fAlpha = 1;
                }
                m_vmrMixer.SetAlphaBitmap(ref alphaBitmap);

                NativeMethods.DeleteObject(hbitmap);
                NativeMethods.DeleteDC(hdc);
                graphics.ReleaseHdc(dc);
                graphics.Dispose();

                // When the bitmap property was set, this disposes that same Bitmap. The caller
                // must assign a new one before each call.
                bitMapLocal.Dispose();

                m_vmrMixer.UpdateAlphaBitmapParameters(ref alphaBitmap);
            }
            catch (Exception e)
            {
                DebugLog.generateLog("VideoControl::setDrawingtoVideo()",
                                    "Message:" + e.Message +
                                    "\nStackTrace:" + e.StackTrace);
            }
            finally
            {
                bitMapLocal = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
        #endregion

        #region Get Video Information
        /// <summary>
        /// Draws the motion detection grid at half opacity, with white pixels transparent.
        /// </summary>
        public void doMotionDectection(Point clickedPoint)
        {
            try
            {

                Bitmap bitMapLocal = m_motionDetection.generateBitmap(clickedPoint);

                VMR9AlphaBitmap alphaBitmap;
                IVMRMixerBitmap9 m_vmrMixer = videoRenderer as IVMRMixerBitmap9;
                Graphics graphics = Graphics.FromImage(bitMapLocal);
                IntPtr dc = graphics.GetHdc();
                IntPtr hdc = NativeMethods.CreateCompatibleDC(dc);
                IntPtr hbitmap = bitMapLocal.GetHbitmap();

                NativeMethods.SelectObject(hdc, hbitmap);
                NormalizedRect rect = new NormalizedRect();
                rect.left = 0;
                rect.right = 1;
                rect.top = 0;
                rect.bottom = 1;

                alphaBitmap = new VMR9AlphaBitmap();
                alphaBitmap.dwFlags = VMR9AlphaBitmapFlags.hDC | VMR9AlphaBitmapFlags.SrcColorKey | VMR9AlphaBitmapFlags.FilterMode;
                alphaBitmap.hdc = hdc;
                alphaBitmap.rSrc = new DsRect(0, 0, bitMapLocal.Size.Width, bitMapLocal.Size.Height);
                alphaBitmap.rDest = rect;
                alphaBitmap.clrSrcKey = ColorTranslator.ToWin32(System.Drawing.Color.White);
                alphaBitmap.dwFilterMode = VMRMixerPrefs.PointFiltering;
                alphaBitmap.fAlpha = (float)0.5;
                m_vmrMixer.SetAlphaBitmap(ref alphaBitmap);

                NativeMethods.DeleteObject(hbitmap);
                NativeMethods.DeleteDC(hdc);
                graphics.ReleaseHdc(dc);
                graphics.Dispose();

                m_vmrMixer.UpdateAlphaBitmapParameters(ref alphaBitmap);
            }
            catch (Exception e)
            {
                DebugLog.generateLog("VideoControl::doMotionDectection()",
                                    "Message:" + e.Message +
                                    "\nStackTrace:" + e.StackTrace);
            }
        }

        public void doMotionDectectionFullScreen()
        {
            m_motionDetection.setFullScreenScanResult();
            doMotionDectection(new Point((-1), (-1)));
        }

		/// <summary>
		/// Return the frame rate
		/// </summary>
        public float getFPS()
		{
            int frameRates = 0;
			try {
                if (m_qualProp != null)
				{
                    int hr = m_qualProp.get_AvgFrameRate(out frameRates);
                    if (hr < 0)
						{
							DebugLog.generateLog("VideoControl::getFPS()", 
                                "DsError: QualProp failed to get_AvgFrameRate (hr=" + string.Format("{0:X2}", hr) + ")");
                            return 0;
                        }
                    // get_AvgFrameRate reports frames per second multiplied by 100, so 2997 gives
                    // 29.97.
                    return (frameRates/100.0f);
				}
			}
            catch (Exception e)
			{
				DebugLog.generateLog("VideoControl::getFPS()", 
					"Exception:" + e.Message);
                return 0;
			}
            // Reached only when there is no renderer, and then returns 0.
            return frameRates;
		}

        public float getDisplayedFrames()
        {
            int frames = 0;

            if (m_qualProp != null)
            {
                int hr = m_qualProp.get_FramesDrawn(out frames);
                if (hr < 0)
                {
                    DebugLog.generateLog("VideoControl::getDisplayedFrames()",
                        "DsError: QualProp failed to get_FramesDrawn (hr=" + string.Format("{0:X2}", hr) + ")");
                    return 0;
                }
                return frames;
            }
            return frames;
        }

		#endregion

        #region Crop Rendering In FFDShow
        public void configureDewarpFilterView(ViewerSetting viewerSetting)
        {
            configureDewarpFilterView(videoDewarper, viewerSetting);
        }
        #endregion

        #region Fish-eye Crop Methods

        /// <summary>
        /// True only for a fisheye camera at width 768 or more with every mode flag false.
        /// setClippingRegion uses the same test to skip stretching.
        /// </summary>
        private bool IsRenderringNeedsToBeCropped()
        {
            if (isFisheyeCamera)
            {
                if ((Is1O_Mode == true) || (IsFullHD_Mode == true) || IsNoDewarp_Mode || Is2P_Mode || Is1R_Mode || Is4R_Mode || Is1O3R_Mode || Is1O8R_Mode)
                {
                    return false;
                }
                else if (VideoWidth < 768)
                {
                    return false;
                }
                return true;
            }
            return false;
        
        }

        /// <summary>
        /// Leaves the size unchanged unless the camera is fisheye and neither Is1O_Mode nor
        /// IsFullHD_Mode is set. For width 768 or more, any listed mode gives 720x720. Otherwise
        /// only the height becomes 480, so 1920x1920 turns into 1920x480.
        /// </summary>
        private void GetCroppingImageSize(ref Size CroppedSize)
        {
            if ((isFisheyeCamera == true) && (Is1O_Mode == false) && (IsFullHD_Mode == false))
            {
                if (IsNoDewarp_Mode == true)
                {
                    return;
                }
                else if (VideoWidth >= 768)
                {
                    if ((Is2P_Mode == true) || (Is1R_Mode == true) || (Is4R_Mode == true) || (Is1O3R_Mode == true) || (Is1O8R_Mode == true))
                    {
                        CroppedSize.Width = 720;
                        CroppedSize.Height = 720;
                    }
                    else
                    {
                        CroppedSize.Height = 480;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the section at its own size to the origin of a new bitmap, with no scaling.
        /// </summary>
        public Bitmap Copy(Bitmap srcBitmap, Rectangle section)
        {
            // Create the new bitmap and associated graphics object
            Bitmap bmp = new Bitmap(section.Width, section.Height);
            Graphics g = Graphics.FromImage(bmp);

            // Draw the specified section of the source bitmap to the new one
            g.DrawImage(srcBitmap, 0, 0, section, GraphicsUnit.Pixel);

            // Clean up
            g.Dispose();

            // Return the bitmap
            return bmp;
        }
        #endregion

        #region result handlers
        enum GraphState
        {
            Stopped, Paused, Running, Exiting
        }

        static long GRAPH_RESULT_S_OK = 0; // NO ERROR
        static long GRAPH_RESULT_S_FALSE = 1; // RENDERER HAS RECEIVED TOO MANY SAMPLES
        static long GRAPH_RESULT_E_FAIL = 0x80004005; // FAILED.
        static long GRAPH_RESULT_VFW_S_CANT_CUE = 262760; // CONNECTED, BUT RENDERER COULD NOT READ POSITION INFORMATION.
        static long GRAPH_RESULT_VFW_S_STATE_INTERMEDIATE = 0x00040237;
        #endregion
    }
}
