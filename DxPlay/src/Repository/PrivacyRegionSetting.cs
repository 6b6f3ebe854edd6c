using DxPlay;
using System.Collections.Generic;
using System.Drawing;

namespace DxPlay.Repository
{
	/// <summary>
	/// Setting related to privacy region.
	/// </summary>
	public class PrivacyRegionSetting
	{
		#region Members
		private bool m_isPrivacyRegionEnabled;
		private bool m_isPrivacyRegionFullscreen;
		private RegionColor m_PrivacyRegionColor;
		private SscanResult m_scanResult;
		private byte[,] m_tileMarks;
		private SscanResult m_newScanResult;
		/// <summary>
		/// Index into the region list of the region last clicked; it starts at 0.
		/// </summary>
		private int m_clickedRegion;
		/// <summary>
		/// Grid layout: 12 columns by 8 rows gives m_nMaxTile = 96; change these together with
		/// m_nMaxTile.
		/// </summary>
		private int m_nColumn = 12;
		private int m_nRow = 8;
		private int m_nMaxTile = 96;
		/// <summary>
		/// Limit on the entries per region point list; it can be changed through MaxPointPerList.
		/// </summary>
		private int m_nMaxPointPerList = 16;
		/// <summary>
		/// Offsets, borders and tile sizes stay 0 until the view sets them, so point positions
		/// derived from them are 0 until then.
		/// </summary>
		private float m_columnOffset;
		private float m_rowOffset;
		private float m_borderWidth;
		private float m_borderHeight;
		private float m_tileWidth;
		private float m_tileHeight;
		#endregion

		#region constructor
		/// <summary>
		/// PrivacyRegionSetting constructor initializes necessary variable.
		/// </summary>
		public PrivacyRegionSetting()
		{
			// Indexed [row, column], so its 8 by 12 shape matches m_nRow by m_nColumn and gives
			// one mark per tile of the 96-tile grid.
			m_tileMarks = new byte[m_nRow, m_nColumn];

			// Every region slot is filled in before use, so callers can index any of the
			// m_nMaxTile entries without creating lists or arrays first.
			m_scanResult = new SscanResult();
			// One slot per tile (12 x 8 = 96), so each tile could form its own region; size counts
			// how many slots are in use and starts at 0.
			m_scanResult.regionList = new Sregion[m_nMaxTile];
			m_scanResult.size = 0;

			for (int i = 0; i < m_nMaxTile; i++)
			{
				// Each region gets an index array sized to the whole grid (8 x 12 = 96 entries),
				// enough to hold every tile.
				m_scanResult.regionList[i].lumaIdx = new int[m_nRow * m_nColumn];
				// Every slot starts disabled, stored as the string "0".
				m_scanResult.regionList[i].enabled = "0";
				m_scanResult.regionList[i].pointList = new List<Point>();
			}

			// The in-progress selection is built the same way as ScanResult, so the two have the
			// same slot count and array sizes.
			m_newScanResult = new SscanResult();
			m_newScanResult.regionList = new Sregion[m_nMaxTile];
			m_newScanResult.size = 0;

			for (int i = 0; i < m_nMaxTile; i++)
			{
				m_newScanResult.regionList[i].lumaIdx = new int[m_nRow * m_nColumn];
				m_newScanResult.regionList[i].enabled = "0";
				m_newScanResult.regionList[i].pointList = new List<Point>();
			}

		}
		#endregion

		#region public properties
		/// <summary>
		/// Is Privacy region enabled or not.
		/// </summary>
		public bool PrivacyRegionEnabled
		{
			get
			{
				return m_isPrivacyRegionEnabled;
			}
			set
			{
				m_isPrivacyRegionEnabled = value;
			}
		}

		/// <summary>
		/// Privacy Region full screen mode. true specifie fullscreen, false specifie border mode.
		/// </summary>
		public bool PrivacyRegionFullscreen
		{
			get
			{
				return m_isPrivacyRegionFullscreen;
			}
			set
			{
				m_isPrivacyRegionFullscreen = value;
			}
		}

		/// <summary>
		/// Scan Result struct contains current set privacy region information.
		/// </summary>
		public SscanResult ScanResult
		{
			get
			{
				return m_scanResult;
			}
			set
			{
				m_scanResult = value;
			}
		}

		/// <summary>
		/// Hold marks to indicate which tiles are currently selected.
		/// </summary>
		public byte[,] TileMarks
		{
			get
			{
				return m_tileMarks;
			}
			set
			{
				m_tileMarks = value;
			}
		}

		/// <summary>
		/// Scan result struct to hold the current selected privacy region information.
		/// 
		/// When users are setting privacy region (By mouse left-button down, move, left-button up),
		/// this Scan Result struct will hold those information so that we provide live rendering feedback for user.
		/// 
		/// When user press save to sent request to server. Then the result will be copied to ScanResult mentioned above.
		/// Thus, user can see the privacy region on full screen display (which is performed by copying content of NewScanResult into ScanResult)
		/// </summary>
		public SscanResult NewScanResult
		{
			get
			{
				return m_newScanResult;
			}
			set
			{
				m_newScanResult = value;
			}
		}

		/// <summary>
		/// Current privacy region index which user clicked on in privacy region setting page using mouse Left-button click.
		/// </summary>
		public int ClickedRegion
		{
			get
			{
				return m_clickedRegion;
			}
			set
			{
				m_clickedRegion = value;
			}
		}

		/// <summary>
		/// Max tiles per privacy region.
		/// </summary>
		public int MaxPointPerList
		{
			get
			{
				return m_nMaxPointPerList;
			}
			set
			{
				m_nMaxPointPerList = value;
			}
		}

		/// <summary>
		/// Column offset to calculate X value when adding a new point to Privacy Region.
		/// </summary>
		public float ColumnOffset
		{
			get
			{
				return m_columnOffset;
			}
			set
			{
				m_columnOffset = value;
			}
		}

		/// <summary>
		/// Row offset to calculate Y value when adding a new point to Privacy Region.
		/// </summary>
		public float RowOffset
		{
			get
			{
				return m_rowOffset;
			}
			set
			{
				m_rowOffset = value;
			}
		}

		/// <summary>
		/// Border width to calculate X value when adding a new point to Privacy Region.
		/// </summary>
		public float BorderWidth
		{
			get
			{
				return m_borderWidth;
			}
			set
			{
				m_borderWidth = value;
			}
		}

		/// <summary>
		/// Border height to calculate Y value when adding a new point to Privacy Region.
		/// </summary>
		public float BorderHeight
		{
			get
			{
				return m_borderHeight;
			}
			set
			{
				m_borderHeight = value;
			}
		}

		/// <summary>
		/// Tile width to calculate X value when adding a new point to Privacy Region.
		/// </summary>
		public float TileWidth
		{
			get
			{
				return m_tileWidth;
			}
			set
			{
				m_tileWidth = value;
			}
		}

		/// <summary>
		/// Tile height to calculate Y value when adding a new point to Privacy Region.
		/// </summary>
		public float TileHeight
		{
			get
			{
				return m_tileHeight;
			}
			set
			{
				m_tileHeight = value;
			}
		}

		/// <summary>
		/// Color of the privacy region tile when it was created.
		/// </summary>
		public RegionColor PrivacyRegionColor
		{
			get
			{
				return m_PrivacyRegionColor;
			}
			set
			{
				m_PrivacyRegionColor = value;
			}
		}
		#endregion
	}
}
