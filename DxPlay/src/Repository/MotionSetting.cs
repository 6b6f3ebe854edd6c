/*
 * Holds the tile-grid state for two region-based features on a video frame: motion detection, and
 * a second "general" set. Each feature has its own class with the same layout, and the two share
 * no state. Each constructor builds an 8 x 12 TileMarks grid and two SscanResult buffers,
 * ScanResult and NewScanResult. Each buffer is preallocated with 96 regions that start disabled,
 * with empty point lists and a size of 0. The other members are plain stored values: trigger and
 * sampling settings kept as strings, and float geometry (offsets, borders, tile size) that stays 0
 * until a caller fills it in.
 */
using System.Drawing;
using System.Collections.Generic;


namespace DxPlay.Repository
{
	public class MotionDetectionSetting
	{
		private bool m_isMotionDetectionEnabled = false;
		/// <summary>
		/// Left at the bool default, false, until set.
		/// </summary>
		private bool m_isMotionDetectionFullscreen;
		private SscanResult m_scanResult;
		private byte[,] m_tileMarks;
		/// <summary>
		/// A second buffer of the same shape as m_scanResult, built separately so the two never
		/// share region arrays or point lists.
		/// </summary>
		private SscanResult m_newScanResult;

        /// <summary>
        /// Text defaults that match m_nRow and m_nColumn. Changing these strings later does not
        /// resize TileMarks or the lumaIdx arrays, whose sizes come from the int fields at
        /// construction.
        /// </summary>
        private string m_rowGranularity = "8";
		private string m_columnGranularity = "12";
		private string m_samplingInterval = "2";
		private string m_startTriggerTime = "1000";
		private string m_endTriggerTime = "1000";
		private int m_nColumn = 12;
		private int m_nRow = 8;
		/// <summary>
		/// 96 equals 8 rows times 12 columns, so there is one region slot for each tile of the
		/// grid.
		/// </summary>
		private int m_nMaxTile = 96;
		/// <summary>
		/// Only stored and exposed here; nothing in this class limits how many points a pointList
		/// holds.
		/// </summary>
		private int m_nMaxPointPerList = 16;
		private int m_clickedRegion = 0;
		private float m_columnOffset = 0.0f;
		private float m_rowOffset = 0.0f;
		/// <summary>
		/// The geometry values all start at 0 and are never computed in this class, so they carry
		/// no layout until a caller sets them.
		/// </summary>
		private float m_borderWidth = 0.0f;
		private float m_borderHeight = 0.0f;
		private float m_tileWidth = 0.0f;
		private float m_tileHeight = 0.0f;

		public MotionDetectionSetting()
		{
			// TileMarks is indexed [row, column], which gives 8 x 12.
			m_tileMarks = new byte[m_nRow, m_nColumn];
			m_scanResult = new SscanResult();			
			// size 0 means no regions are counted as in use, even though all 96 slots are
			// allocated.
			m_scanResult.regionList = new Sregion[m_nMaxTile];
			m_scanResult.size = 0;
			for (int idx = 0; idx < m_nMaxTile; idx++)
			{
				// Each region gets its own 96-entry lumaIdx (8 x 12), one int per tile, so a
				// single region can list every tile of the grid.
				m_scanResult.regionList[idx].lumaIdx = new int[m_nRow * m_nColumn];
                // "0" is the disabled value, stored as text; every slot starts this way.
                m_scanResult.regionList[idx].enabled = "0";
				// A fresh list for each region, so adding points to one region never shows up in
				// another.
				m_scanResult.regionList[idx].pointList = new List<Point>();
			}

			// Built by the same steps as m_scanResult; if the region layout changes, both loops
			// have to change together.
			m_newScanResult = new SscanResult();
			m_newScanResult.regionList = new Sregion[m_nMaxTile];
			m_newScanResult.size = 0;
			for (int idx = 0; idx < m_nMaxTile; idx++)
			{
				m_newScanResult.regionList[idx].lumaIdx = new int[m_nRow * m_nColumn];
                m_newScanResult.regionList[idx].enabled = "0";
				m_newScanResult.regionList[idx].pointList = new List<Point>();
			}
		}

		public bool MotionDetectionEnabled
		{
			get { return m_isMotionDetectionEnabled; }
			set { m_isMotionDetectionEnabled = value; }
		}

		public bool MotionDetectionFullscreen
		{
			get { return m_isMotionDetectionFullscreen; }
			set { m_isMotionDetectionFullscreen = value; }
		}

		public string RowGranularity
		{
			get { return m_rowGranularity; }
			set { m_rowGranularity = value; }
		}

		public string ColumnGranularity
		{
			get { return m_columnGranularity; }
			set { m_columnGranularity = value; }
		}

		public SscanResult ScanResult
		{
			get { return m_scanResult; }
			set { m_scanResult = value; }
		}

		/// <summary>
		/// Returns the array itself, so writes through the getter change this setting's grid
		/// directly.
		/// </summary>
		public byte[,] TileMarks
		{
			get { return m_tileMarks; }
			set { m_tileMarks = value; }
		}

		public SscanResult NewScanResult
		{
			get { return m_newScanResult; }
			set { m_newScanResult = value; }
		}

		public int ClickedRegion
		{
			get { return m_clickedRegion; }
			set { m_clickedRegion = value; }
		}

		public string SamplingInterval
		{
			get { return m_samplingInterval; }
			set { m_samplingInterval = value; }
		}

		public string StartTriggerTime
		{
			get { return m_startTriggerTime; }
			set { m_startTriggerTime = value; }
		}

		public string EndTriggerTime
		{
			get { return m_endTriggerTime; }
			set { m_endTriggerTime = value; }
		}

		public int MaxPointPerList
		{
			get { return m_nMaxPointPerList; }
			set { m_nMaxPointPerList = value; }
		}

		public float ColumnOffset
		{
			get { return m_columnOffset; }
			set { m_columnOffset = value; }
		}

		public float RowOffset
		{
			get { return m_rowOffset; }
			set { m_rowOffset = value; }
		}

		public float BorderWidth
		{
			get { return m_borderWidth; }
			set { m_borderWidth = value; }
		}

		public float BorderHeight
		{
			get { return m_borderHeight; }
			set { m_borderHeight = value; }
		}

		public float TileWidth
		{
			get { return m_tileWidth; }
			set { m_tileWidth = value; }
		}

		public float TileHeight
		{
			get { return m_tileHeight; }
			set { m_tileHeight = value; }
		}
	}

	public class GeneralSetting
	{
		private bool m_isGeneralEnabled = false;
		private bool m_isGeneralFullscreen;
		private SscanResult m_scanResult;
		private byte[,] m_tileMarks;
		private SscanResult m_newScanResult;

		private string m_rowGranularity = "8";
		private string m_columnGranularity = "12";
		private string m_samplingInterval = "2";
		private string m_startTriggerTime = "1000";
		private string m_endTriggerTime = "1000";
		private int m_nColumn = 12;
		private int m_nRow = 8;
		private int m_nMaxTile = 96;
		private int m_nMaxPointPerList = 16;
		private int m_clickedRegion = 0;
		private float m_columnOffset = 0.0f;
		private float m_rowOffset = 0.0f;
		private float m_borderWidth = 0.0f;
		private float m_borderHeight = 0.0f;
		private float m_tileWidth = 0.0f;
		private float m_tileHeight = 0.0f;

		/// <summary>
		/// Same allocation as MotionDetectionSetting: an 8 x 12 TileMarks grid and two 96-region
		/// buffers. Each region starts disabled, with a 96-int lumaIdx and its own empty pointList.
		/// </summary>
		public GeneralSetting()
		{
			// Rows first, then columns, matching MotionDetectionSetting.
			m_tileMarks = new byte[m_nRow, m_nColumn];
			m_scanResult = new SscanResult();
			m_scanResult.regionList = new Sregion[m_nMaxTile];
			m_scanResult.size = 0;
			for (int idx = 0; idx < m_nMaxTile; idx++)
			{
				m_scanResult.regionList[idx].lumaIdx = new int[m_nRow * m_nColumn];
                m_scanResult.regionList[idx].enabled = "0";
				m_scanResult.regionList[idx].pointList = new List<Point>();
			}

			m_newScanResult = new SscanResult();
			m_newScanResult.regionList = new Sregion[m_nMaxTile];
			m_newScanResult.size = 0;
			for (int idx = 0; idx < m_nMaxTile; idx++)
			{
				m_newScanResult.regionList[idx].lumaIdx = new int[m_nRow * m_nColumn];
                m_newScanResult.regionList[idx].enabled = "0";
				m_newScanResult.regionList[idx].pointList = new List<Point>();
			}
		}

		public bool GeneralEnabled
		{
			get { return m_isGeneralEnabled; }
			set { m_isGeneralEnabled = value; }
		}

		public bool GeneralFullscreen
		{
			get { return m_isGeneralFullscreen; }
			set { m_isGeneralFullscreen = value; }
		}

		public string RowGranularity
		{
			get { return m_rowGranularity; }
			set { m_rowGranularity = value; }
		}

		public string ColumnGranularity
		{
			get { return m_columnGranularity; }
			set { m_columnGranularity = value; }
		}

		public SscanResult ScanResult
		{
			get { return m_scanResult; }
			set { m_scanResult = value; }
		}

		public byte[,] TileMarks
		{
			get { return m_tileMarks; }
			set { m_tileMarks = value; }
		}

		public SscanResult NewScanResult
		{
			get { return m_newScanResult; }
			set { m_newScanResult = value; }
		}

		public int ClickedRegion
		{
			get { return m_clickedRegion; }
			set { m_clickedRegion = value; }
		}

		public string SamplingInterval
		{
			get { return m_samplingInterval; }
			set { m_samplingInterval = value; }
		}

		public string StartTriggerTime
		{
			get { return m_startTriggerTime; }
			set { m_startTriggerTime = value; }
		}

		public string EndTriggerTime
		{
			get { return m_endTriggerTime; }
			set { m_endTriggerTime = value; }
		}

		/// <summary>
		/// Stored only; no point list is trimmed to this count here.
		/// </summary>
		public int MaxPointPerList
		{
			get { return m_nMaxPointPerList; }
			set { m_nMaxPointPerList = value; }
		}

		public float ColumnOffset
		{
			get { return m_columnOffset; }
			set { m_columnOffset = value; }
		}

		public float RowOffset
		{
			get { return m_rowOffset; }
			set { m_rowOffset = value; }
		}

		public float BorderWidth
		{
			get { return m_borderWidth; }
			set { m_borderWidth = value; }
		}

		public float BorderHeight
		{
			get { return m_borderHeight; }
			set { m_borderHeight = value; }
		}

		public float TileWidth
		{
			get { return m_tileWidth; }
			set { m_tileWidth = value; }
		}

		public float TileHeight
		{
			get { return m_tileHeight; }
			set { m_tileHeight = value; }
		}
	}
}
