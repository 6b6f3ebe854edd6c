/*
 * Plain holders for pan, tilt and zoom values. PanTiltSetting keeps two int speeds, PTZSetting
 * keeps configuration fields, and PTZData keeps a port, pan/tilt/zoom values and four nested sets
 * of move parameters. Every string starts empty and every int starts at 0. Nothing here parses,
 * checks or converts a value, so numbers travel as text.
 */
namespace DxPlay.Repository
{
	public class PanTiltSetting
	{
		/// <summary>
		/// Both speeds start at 0, since the constructor assigns nothing.
		/// </summary>
		private int m_panSpeed;
		private int m_tiltSpeed;

		public int PanSpeed
		{
			get { return m_panSpeed; }
			set { m_panSpeed = value; }
		}

		public int TiltSpeed
		{
			get { return m_tiltSpeed; }
			set { m_tiltSpeed = value; }
		}

		public PanTiltSetting() { }
	}

	public class PTZSetting
	{
		/// <summary>
		/// Even Enabled is a string rather than a bool, so callers compare text, and every field
		/// starts as an empty string.
		/// </summary>
		private string m_enabled = "";
		private string m_panMaxSpeed = "";
		private string m_tiltMaxSpeed = "";
		private string m_autoPatrolSpeed = "";
		private string m_controlProtocol = "";
		private string m_address = "";
		private string m_defaultPreset = "";

		public string Enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public string PanMaxSpeed
		{
			get { return m_panMaxSpeed; }
			set { m_panMaxSpeed = value; }
		}

		public string TiltMaxSpeed
		{
			get { return m_tiltMaxSpeed; }
			set { m_tiltMaxSpeed = value; }
		}

		public string AutoPatrolSpeed
		{
			get { return m_autoPatrolSpeed; }
			set { m_autoPatrolSpeed = value; }
		}

		public string ControlProtocol
		{
			get { return m_controlProtocol; }
			set { m_controlProtocol = value; }
		}

		public string Address
		{
			get { return m_address; }
			set { m_address = value; }
		}

		public string DefaultPreset
		{
			get { return m_defaultPreset; }
			set { m_defaultPreset = value; }
		}
	}

	/// <summary>
	/// Groups the move request values. Its Momentary, Relative, Absolute and Digital members are
	/// created along with the object, so they are non-null unless a caller assigns null.
	/// </summary>
	public class PTZData
	{
		private string m_encoderPort = "";
		private string m_pan = "";
		private string m_tilt = "";
		private string m_zoom = "";

		/// <summary>
		/// Each PTZData gets its own nested instances, so changing one PTZData's Relative values
		/// leaves every other PTZData untouched.
		/// </summary>
		private Momentary m_momentary = new Momentary();
		private Relative m_relative = new Relative();
		private Absolute m_absolute = new Absolute();
		private Digital m_digital = new Digital();

		public string EncoderPort
		{
			get { return m_encoderPort; }
			set { m_encoderPort = value; }
		}

		public string Pan
		{
			get { return m_pan; }
			set { m_pan = value; }
		}

		public string Tilt
		{
			get { return m_tilt; }
			set { m_tilt = value; }
		}

		public string Zoom
		{
			get { return m_zoom; }
			set { m_zoom = value; }
		}

		public Momentary Momentary
		{
			get { return m_momentary; }
			set { m_momentary = value; }
		}

		public Relative Relative
		{
			get { return m_relative; }
			set { m_relative = value; }
		}

		public Absolute Absolute
		{
			get { return m_absolute; }
			set { m_absolute = value; }
		}

		public Digital Digital
		{
			get { return m_digital; }
			set { m_digital = value; }
		}
	}

	public class Momentary
	{
		private string m_duration = "";

		public string Duration
		{
			get { return m_duration; }
			set { m_duration = value; }
		}
	}

	/// <summary>
	/// Holds X and Y positions plus a zoom value, the same shape as Digital, but the two are
	/// separate types with separate storage.
	/// </summary>
	public class Relative
	{
		private string m_positionX = "";
		private string m_positionY = "";
		private string m_relativeZoom = "";

		public string PositionX
		{
			get { return m_positionX; }
			set { m_positionX = value; }
		}

		public string PositionY
		{
			get { return m_positionY; }
			set { m_positionY = value; }
		}

		public string RelativeZoom
		{
			get { return m_relativeZoom; }
			set { m_relativeZoom = value; }
		}
	}

	/// <summary>
	/// Describes position by elevation and azimuth instead of X and Y, with its own zoom field.
	/// </summary>
	public class Absolute
	{
		private string m_elevation = "";
		private string m_azimuth = "";
		private string m_absoluteZoom = "";

		public string Elevation
		{
			get { return m_elevation; }
			set { m_elevation = value; }
		}

		public string Azimuth
		{
			get { return m_azimuth; }
			set { m_azimuth = value; }
		}

		public string AbsoluteZoom
		{
			get { return m_absoluteZoom; }
			set { m_absoluteZoom = value; }
		}
	}

	/// <summary>
	/// Same three-field shape as Relative but its own type, so a Relative cannot be passed where a
	/// Digital is expected.
	/// </summary>
	public class Digital
	{
		private string m_positionX = "";
		private string m_positionY = "";
		private string m_digitalZoom = "";

		public string PositionX
		{
			get { return m_positionX; }
			set { m_positionX = value; }
		}

		public string PositionY
		{
			get { return m_positionY; }
			set { m_positionY = value; }
		}

		public string DigitalZoom
		{
			get { return m_digitalZoom; }
			set { m_digitalZoom = value; }
		}
	}
}
