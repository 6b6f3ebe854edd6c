/*
 * Gathers everything one viewer needs into a single ViewerSetting object. That covers the stream,
 * PTZ, motion detection, general region, SRTP key, privacy region and dewarp settings, plus
 * connection values and display state. The constructor creates each nested setting, so all of them
 * are non-null until a caller replaces one. Most members are stored values with defaults, such as
 * a 640 x 480 default size. The IP setter is the only member with logic: it brackets IPv6
 * literals.
 */
using System;
using System.Drawing;
using System.Net;

namespace DxPlay.Repository
{
	public class ViewerSetting
	{
		private StreamSetting m_streamSetting;
		private PTZSetting m_ptzSetting;
		private PTZData m_ptzData;
        private MotionDetectionSetting m_motionDetectionSetting;
        private GeneralSetting m_generalSetting;
		private SRTPKeySetting m_srtpKeySetting;
		private Size m_defaultSize = new Size(640, 480);
		private Point m_defaultPoint = new Point(0, 0);
		private string m_sessionId = "";
		private bool m_isZoom = false;
		private bool m_isPanTilt = false;
		private int m_zoomConstant = 2;
		/// <summary>
		/// ZoomCount starts at 0 and is only stored; nothing here updates it from ZoomConstant or
		/// IsZoom.
		/// </summary>
		private int m_zoomCount = 0;
		private bool m_isFullscreen;
		private bool m_isMJPEGFlip = false;
		private bool m_isMJPEGMirror = false;
		private bool m_isMJPEGSaving = false;
		private Size m_MJPEGSize = new Size(0, 0);
		private string m_streamURL = "";
		/// <summary>
		/// Starts as Unknown until a caller sets a source type.
		/// </summary>
		private VideoSourceType m_videoSourceType = VideoSourceType.Unknown;
		private int m_videoChannelID = 0;
		private int m_videoWidth = 0;
		private int m_videoHeight = 0;
		/// <summary>
		/// Default level, stored without any range check here.
		/// </summary>
		private int m_audioAmplifyLevel = 150000;

		private string m_ip = "";
		private string m_httpType = "";
		private string m_httpPort = "";
		/// <summary>
		/// The version is kept as text and starts as "1.0".
		/// </summary>
		private string m_version = "1.0";
		private bool m_LoginRedirectRequired = false;

        /// <summary>
        /// Declared null but replaced in the constructor, so it is null after construction only if
        /// a caller assigns null.
        /// </summary>
        private PrivacyRegionSetting m_privacyRegionSetting = null;
	    private DewarpLibrarySetting m_DewarpLibrarySettings = null;

		/// <summary>
		/// Creates every nested setting, including a fresh MotionDetectionSetting and
		/// GeneralSetting. Building a ViewerSetting therefore also allocates their preallocated
		/// grids and 96-region buffers.
		/// </summary>
		public ViewerSetting()
		{
			this.m_streamSetting = new StreamSetting();
			this.m_ptzSetting = new PTZSetting();
			this.m_ptzData = new PTZData();
            this.m_motionDetectionSetting = new MotionDetectionSetting();
			this.m_srtpKeySetting = new SRTPKeySetting();
            this.m_privacyRegionSetting = new PrivacyRegionSetting();
            this.m_generalSetting = new GeneralSetting();
	        this.m_DewarpLibrarySettings = new DewarpLibrarySetting();
		}

		public StreamSetting StreamSettings
		{
			get { return m_streamSetting; }
			set { m_streamSetting = value; }
		}

		public PTZSetting PTZSettings
		{
			get { return m_ptzSetting; }
			set { m_ptzSetting = value; }
		}

		public PTZData PTZDatas
		{
			get { return m_ptzData; }
			set { m_ptzData = value; }
		}
        
        public MotionDetectionSetting MotionDetectionSettings
        {
            get { return m_motionDetectionSetting; }
            set { m_motionDetectionSetting = value; }
        }

        public GeneralSetting GeneralSettings
        {
            get { return m_generalSetting; }
            set { m_generalSetting = value; }
        }

        public SRTPKeySetting SRTPKeySettings
		{
			get { return m_srtpKeySetting; }
			set { m_srtpKeySetting = value; }
		}

		public Size DefaultSize
		{
			get { return m_defaultSize; }
			set { m_defaultSize = value; }
		}

		public Point DefaultPoint
		{
			get { return m_defaultPoint; }
			set { m_defaultPoint = value; }
		}

		public string SessionID
		{
			get { return m_sessionId; }
			set { m_sessionId = value; }
		}

		public bool IsZoom
		{
			get { return m_isZoom; }
			set { m_isZoom = value; }
		}

		public bool IsPanTilt
		{
			get { return m_isPanTilt; }
			set { m_isPanTilt = value; }
		}

		public int ZoomConstant
		{
			get { return m_zoomConstant; }
			set { m_zoomConstant = value; }
		}

		public int ZoomCount
		{
			get { return m_zoomCount; }
			set { m_zoomCount = value; }
		}

		public bool IsFullscreen
		{
			get { return m_isFullscreen; }
			set { m_isFullscreen = value; }
		}

		public bool IsMJPEGFliped
		{
			get { return m_isMJPEGFlip; }
			set { m_isMJPEGFlip = value; }
		}

		public bool IsMJPEGMirrored
		{
			get { return m_isMJPEGMirror; }
			set { m_isMJPEGMirror = value; }
		}

		public bool IsMJPEGSaving
		{
			get { return m_isMJPEGSaving; }
			set { m_isMJPEGSaving = value; }
		}

		public Size MJPEGSize
		{
			get { return m_MJPEGSize; }
			set { m_MJPEGSize = value; }
		}

		public VideoSourceType VideoSourceType
		{
			get { return m_videoSourceType; }
			set { m_videoSourceType = value; }
		}

		public int VideoChannelID
		{
			get { return m_videoChannelID; }
			set { m_videoChannelID = value; }
		}

		public string StreamURL
		{
			get { return m_streamURL; }
			set { m_streamURL = value; }
		}

		public int VideoWidth
		{
			get { return m_videoWidth; }
			set { m_videoWidth = value; }
		}

		public int VideoHeight
		{
			get { return m_videoHeight; }
			set { m_videoHeight = value; }
		}

		public int AudioAmplifyLevel
		{
			get { return m_audioAmplifyLevel; }
			set { m_audioAmplifyLevel = value; }
		}

		public string IP
		{
			get { return m_ip; }
			// Only values that parse as IPv6 addresses are wrapped. IPv4 addresses, host names and
			// anything unparseable are stored unchanged, and a null value fails parsing and is
			// stored as null.
			set
			{
				//check if it is v6 address then wrap address with '[' and ']'
				string newIP = value;
				IPAddress ipAddr;
				bool result = IPAddress.TryParse(newIP, out ipAddr);
				if (result)
				{
					System.Net.Sockets.AddressFamily ipAddressFamily = ipAddr.AddressFamily;
					if (ipAddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 && !newIP.Contains("["))
					{
						// URIs use brackets for an IPv6 host, which keeps the address's colons
						// apart from a following port.
						newIP = "[" + newIP + "]";
					}
				}
				m_ip = newIP;
			}
		}

		public string HTTPType
		{
			get { return m_httpType; }
			set { m_httpType = value; }
		}

		public string HTTPPort
		{
			get { return m_httpPort; }
			set { m_httpPort = value; }
		}

		public string Version
		{
			get { return m_version; }
			set { m_version = value; }
		}

        public PrivacyRegionSetting PrivacyRegionSettings
        {
            get { return m_privacyRegionSetting; }
            set { m_privacyRegionSetting = value; }
        }

		public bool LoginRedirectRequired
		{
			get { return m_LoginRedirectRequired; }
			set { m_LoginRedirectRequired = value; }
		}

        public DewarpLibrarySetting DewarpLibrarySettings
        {
            get { return m_DewarpLibrarySettings; }
            set { m_DewarpLibrarySettings = value; }
        }
	}

	/// <summary>
	/// Holds the SRTP master key as a string, empty until a caller sets it.
	/// </summary>
	public class SRTPKeySetting
	{
		private string m_masterKey = "";

		public string MasterKey
		{
			get { return m_masterKey; }
			set { m_masterKey = value; }
		}

		public SRTPKeySetting() { }
	}
}
