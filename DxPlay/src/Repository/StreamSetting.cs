/*
 * Holds per-channel streaming configuration. StreamSetting owns an array of StreamingChannel
 * objects, sized from its channel count of 2. The constructor fills that array with empty
 * channels, so both entries can be used without null checks. StreamingChannel is a flat set of
 * string values: channel identity, transport and ports, unicast and multicast destinations, video
 * encoding and audio. Every value starts as an empty string, and none is parsed or checked in this
 * code.
 */
namespace DxPlay.Repository
{
	public class StreamSetting
	{
		/// <summary>
		/// The default count of 2 is read once, in the constructor, to size the array.
		/// </summary>
		private int m_maxChannelEntry = 2;
		private StreamingChannel[] m_streamingChannel;

		public StreamSetting()
		{
			// Each slot must be filled after allocation because a new array of a reference type
			// holds only nulls until its entries are created.
			m_streamingChannel = new StreamingChannel[m_maxChannelEntry];
			for (int i = 0; i < m_maxChannelEntry; ++i)
			{
				m_streamingChannel[i] = new StreamingChannel();
			}
		}

		/// <summary>
		/// The setter only stores the number; Channel keeps the array it already has. For example,
		/// after ChannelNumber = 3 the array still has 2 entries unless Channel is also replaced.
		/// </summary>
		public int ChannelNumber
		{
			get { return m_maxChannelEntry; }
			set { m_maxChannelEntry = value; }
		}

		/// <summary>
		/// Returns the array itself, so changes to its entries alter this StreamSetting.
		/// </summary>
		public StreamingChannel[] Channel
		{
			get { return m_streamingChannel; }
			set { m_streamingChannel = value; }
		}
	}

	public class StreamingChannel
	{
		/// <summary>
		/// Every value is text and starts empty, including ports, flags and numeric settings such
		/// as bit rates and frame rates. Nothing in this class converts them.
		/// </summary>
		private string m_channelID = "";
		private string m_channelName = "";
		private string m_channelEnabled = "";
		private string m_encoderPort = "";
		private string m_streamingTransportType = "";
		/// <summary>
		/// The RTSP port, the source ports for video and audio, and the inbound audio port are all
		/// kept as text.
		/// </summary>
		private string m_rtspPortNo = "";
		private string m_maxPacketSize = "";
		private string m_audioPacketLength = "";
		private string m_audioInboundPacketLength = "";
		private string m_audioInboundPortNo = "";
		private string m_videoSourcePortNo = "";
		private string m_audioSourcePortNo = "";
		/// <summary>
		/// The unicast destination has separate video and audio ports and separate IPv4 and IPv6
		/// address fields. These fields are not linked, so setting one leaves the others as they
		/// were.
		/// </summary>
		private string m_unicastVideoDestPortNo = "";
		private string m_unicastAudioDestPortNo = "";
		private string m_unicastDestIPAddress = "";
		private string m_unicastDestIPv6Address = "";
		/// <summary>
		/// The multicast fields mirror the unicast ones with their own ports and addresses.
		/// m_multicastEnabled is a separate text flag.
		/// </summary>
		private string m_multicastEnabled = "";
		private string m_userTriggerThreshold = "";
		private string m_multicastVideoDestPortNo = "";
		private string m_multicastAudioDestPortNo = "";
		private string m_multicastDestIPAddress = "";
		private string m_multicastDestIPv6Address = "";
		/// <summary>
		/// Time-to-live is kept as text next to the multicast destination fields.
		/// </summary>
		private string m_ttl = "";
		private string m_securityEnabled = "";
		/// <summary>
		/// Video encoding settings begin here: enable flag, standard, codec, scan type, and
		/// resolution kept as two separate width and height strings.
		/// </summary>
		private string m_videoEnabled = "";
		private string m_videoStandardType = "";
		private string m_videoCodecType = "";
		private string m_videoScanType = "";
		private string m_videoResolutionWidth = "";
		private string m_videoResolutionHeight = "";
		/// <summary>
		/// The quality control type sits with three value fields: constant bit rate, fixed quality,
		/// and an upper and lower cap for variable bit rate.
		/// </summary>
		private string m_videoQualityControlType = "";
		private string m_constantBitRate = "";
		private string m_fixedQuality = "";
		private string m_vbrUpperCap = "";
		private string m_vbrLowerCap = "";
		/// <summary>
		/// Frame rate, key frame interval, rotation and snapshot image type close the video group.
		/// </summary>
		private string m_maxFrameRate = "";
		private string m_keyFrameInterval = "";
		private string m_rotationDegree = "";
		private string m_snapShotImageType = "";
		/// <summary>
		/// Backs the AudioEnabled property despite its spelling. The other audio fields hold
		/// outbound and inbound compression, sampling rate and resolution.
		/// </summary>
		private string m_audionEnabled = "";
		private string m_audioCompressionType = "";
		private string m_audioInboundCompressionType = "";
		private string m_audioSamplingRate = "";
		private string m_audioResolution = "";

		public string ChannelID
		{
			get { return m_channelID; }
			set { m_channelID = value; }
		}
		public string ChannelName
		{
			get { return m_channelName; }
			set { m_channelName = value; }
		}
		public string ChannelEnabled
		{
			get { return m_channelEnabled; }
			set { m_channelEnabled = value; }
		}
		public string EncoderPort
		{
			get { return m_encoderPort; }
			set { m_encoderPort = value; }
		}
		public string StreamingTransportType
		{
			get { return m_streamingTransportType; }
			set { m_streamingTransportType = value; }
		}
		public string RtspPortNo
		{
			get { return m_rtspPortNo; }
			set { m_rtspPortNo = value; }
		}

		public string MaxPacketSize
		{
			get { return m_maxPacketSize; }
			set { m_maxPacketSize = value; }
		}
		public string AudioPacketLength
		{
			get { return m_audioPacketLength; }
			set { m_audioPacketLength = value; }
		}
		public string AudioInboundPacketLength
		{
			get { return m_audioInboundPacketLength; }
			set { m_audioInboundPacketLength = value; }
		}
		public string AudioInboundPortNo
		{
			get { return m_audioInboundPortNo; }
			set { m_audioInboundPortNo = value; }
		}
		public string VideoSourcePortNo
		{
			get { return m_videoSourcePortNo; }
			set { m_videoSourcePortNo = value; }
		}
		public string AudioSourcePortNo
		{
			get { return m_audioSourcePortNo; }
			set { m_audioSourcePortNo = value; }
		}
		public string UnicastVideoDestPortNo
		{
			get { return m_unicastVideoDestPortNo; }
			set { m_unicastVideoDestPortNo = value; }
		}
		public string UnicastAudioDestPortNo
		{
			get { return m_unicastAudioDestPortNo; }
			set { m_unicastAudioDestPortNo = value; }
		}
		public string UnicastDestIPAddress
		{
			get { return m_unicastDestIPAddress; }
			set { m_unicastDestIPAddress = value; }
		}
		public string UnicastDestIPv6Address
		{
			get { return m_unicastDestIPv6Address; }
			set { m_unicastDestIPv6Address = value; }
		}
		public string MulticastEnabled
		{
			get { return m_multicastEnabled; }
			set { m_multicastEnabled = value; }
		}

		public string UserTriggerThreshold
		{
			get { return m_userTriggerThreshold; }
			set { m_userTriggerThreshold = value; }
		}
		public string MulticastVideoDestPortNo
		{
			get { return m_multicastVideoDestPortNo; }
			set { m_multicastVideoDestPortNo = value; }
		}
		public string MulticastAudioDestPortNo
		{
			get { return m_multicastAudioDestPortNo; }
			set { m_multicastAudioDestPortNo = value; }
		}
		public string MulticastDestIPAddress
		{
			get { return m_multicastDestIPAddress; }
			set { m_multicastDestIPAddress = value; }
		}

		public string MulticastDestIPv6Address
		{
			get { return m_multicastDestIPv6Address; }
			set { m_multicastDestIPv6Address = value; }
		}

		public string Ttl
		{
			get { return m_ttl; }
			set { m_ttl = value; }
		}
		public string SecurityEnabled
		{
			get { return m_securityEnabled; }
			set { m_securityEnabled = value; }
		}
		public string VideoEnabled
		{
			get { return m_videoEnabled; }
			set { m_videoEnabled = value; }
		}
		public string VideoStandardType
		{
			get { return m_videoStandardType; }
			set { m_videoStandardType = value; }
		}

		public string VideoCodecType
		{
			get { return m_videoCodecType; }
			set { m_videoCodecType = value; }
		}
		public string VideoScanType
		{
			get { return m_videoScanType; }
			set { m_videoScanType = value; }
		}

		public string VideoResolutionWidth
		{
			get { return m_videoResolutionWidth; }
			set { m_videoResolutionWidth = value; }
		}
		public string VideoResolutionHeight
		{
			get { return m_videoResolutionHeight; }
			set { m_videoResolutionHeight = value; }
		}
		public string VideoQualityControlType
		{
			get { return m_videoQualityControlType; }
			set { m_videoQualityControlType = value; }
		}
		public string ConstantBitRate
		{
			get { return m_constantBitRate; }
			set { m_constantBitRate = value; }
		}
		public string FixedQuality
		{
			get { return m_fixedQuality; }
			set { m_fixedQuality = value; }
		}
		public string VbrUpperCap
		{
			get { return m_vbrUpperCap; }
			set { m_vbrUpperCap = value; }
		}
		public string VbrLowerCap
		{
			get { return m_vbrLowerCap; }
			set { m_vbrLowerCap = value; }
		}

		public string MaxFrameRate
		{
			get { return m_maxFrameRate; }
			set { m_maxFrameRate = value; }
		}
		public string KeyFrameInterval
		{
			get { return m_keyFrameInterval; }
			set { m_keyFrameInterval = value; }
		}
		public string RotationDegree
		{
			get { return m_rotationDegree; }
			set { m_rotationDegree = value; }
		}

		public string SnapShotImageType
		{
			get { return m_snapShotImageType; }
			set { m_snapShotImageType = value; }
		}
		/// <summary>
		/// Reads and writes m_audionEnabled, not a field named after the property.
		/// </summary>
		public string AudioEnabled
		{
			get { return m_audionEnabled; }
			set { m_audionEnabled = value; }
		}
		public string AudioCompressionType
		{
			get { return m_audioCompressionType; }
			set { m_audioCompressionType = value; }
		}
		public string AudioInboundCompressionType
		{
			get { return m_audioInboundCompressionType; }
			set { m_audioInboundCompressionType = value; }
		}
		public string AudioSamplingRate
		{
			get { return m_audioSamplingRate; }
			set { m_audioSamplingRate = value; }
		}
		public string AudioResolution
		{
			get { return m_audioResolution; }
			set { m_audioResolution = value; }
		}
	}

}
