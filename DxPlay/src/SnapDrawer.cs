/*
 * A Windows Forms control that lets the user draw, select, move and resize grid-snapped
 * rectangular regions over a 640 by 480 picture, edit each region's settings in a PropertyGrid,
 * and load or save them as motion-detection settings. Two index-aligned lists hold the shapes
 * (rectangles) and their settings (Regions). The mouse handlers only record positions and flags
 * and call Invalidate. setCanvas, run on Paint, draws the grid and regions, builds the live move
 * or resize preview and, during a resize, writes it back into the lists. The control's Cursor
 * doubles as mode state: ChangeResizeCursor sets it from the handles the last paint laid out, and
 * MouseDown and setCanvas branch on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using DxPlay;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using DxPlay.Repository;
using DxPlay.Business;

namespace DxPlay
{
    public partial class SnapDrawer : UserControl
    {
        public delegate void cancelChanges(object sender, EventArgs e);
       /// <summary>
       /// The bool carries the checkbox state at Save time; button_Save_Click passes true only
       /// after its region-count checks pass.
       /// </summary>
       public delegate void saveRegions(Object sender, EventArgs e, bool enableMotionDetection);

        #region Members
        /// <summary>
        /// penBlack draws the eight handles and the move ghost, penRed and penGreen outline
        /// exclusion and other regions, and penWhite draws the dotted grid.
        /// </summary>
        Pen penBlack;
        Pen penRed;
        Pen penWhite;
        /// <summary>
        /// Outline pen for regions and the rubber band. setPenColour repoints it at penRed or
        /// penGreen before each region outline, so its colour is whatever the last call chose.
        /// </summary>
        Pen pen;
        Pen penGreen;
        /// <summary>
        /// startPos is set on MouseDown and currentPos follows a left-button drag. Every preview
        /// and the final move are computed from their difference, so startPos must stay fixed for
        /// the whole drag.
        /// </summary>
        Point startPos;
        Point currentPos;
        /// <summary>
        /// True while a left-button drag that should repaint is under way: set on MouseDown in draw
        /// mode or when a region is hit, and cleared on MouseUp.
        /// </summary>
        bool drawing = false;

        /// <summary>
        /// Hit areas of the selected region's eight handles. DrawResizeRectangles lays them out
        /// during paint; ChangeResizeCursor and MouseDown read them. An empty rectangle contains no
        /// point, so once these are emptied no handle can be hit.
        /// </summary>
        Rectangle NW = new Rectangle();
        Rectangle N = new Rectangle();
        Rectangle NE = new Rectangle();
        Rectangle W = new Rectangle();
        Rectangle E = new Rectangle();
        Rectangle SW = new Rectangle();
        Rectangle S = new Rectangle();
        Rectangle SE = new Rectangle();

        /// <summary>
        /// Rebuilt on each right-click over a selected region, and the previous menu is disposed
        /// first.
        /// </summary>
        ContextMenu mnuContextMenu;
        MenuItem mnuRestoreDefault;
        MenuItem mnuDeleteRegion;

        /// <summary>
        /// rectangles[i] and Regions[i] describe the same region, so every add, remove and reorder
        /// must touch both at the same index. The selected region is found by comparing list
        /// entries with CurrentMovingRectangle by value.
        /// </summary>
        List<Rectangle> rectangles = new List<Rectangle>();
        List<RegionProperties> Regions = new List<RegionProperties>();
        private const string REGION = "Region";
        private const string DELETE_REGION = "Delete Region";
        private const string RESTORE_VALUES = "Restore Values";
        /// <summary>
        /// Values that the Restore menu and a switch to Exclusion write into a region.
        /// </summary>
        private const int RESTORE_DEFAULT_SENSITIVITY = 80;
        private const int RESTORE_DEFAULT_THRESHHOLD = 20;
        private const string ISACTIVE_PROPERTY = "IsActive";
        /// <summary>
        /// Side of each square handle. Handles are centred on the outline, so half of it (5 px)
        /// lies outside the region.
        /// </summary>
        private const int DRAG_HANDLE_SIZE = 10;
        /// <summary>
        /// Floors for width and height while resizing. They are applied before snapping, so the
        /// snapped result is still at least one grid cell.
        /// </summary>
        private const int MINIMUM_WIDTH = 5;
        private const int MINIMUM_HEIGHT = 5;
        /// <summary>
        /// Passed to Common.SetImage along with the bitmap path. InitializeComponent also makes the
        /// canvas 640 by 480.
        /// </summary>
        private const int BITMAP_WIDTH = 640;
        private const int BITMAP_HEIGHT = 480;
        /// <summary>
        /// Both true means select mode, set by the constructor, the Select button and every
        /// left-button release. Both false means draw mode, set by the Draw button. setCanvas also
        /// rewrites them from the cursor on each paint.
        /// </summary>
        private bool m_IsRectangleMoving;
        private bool m_IsRectangleResizing;
        /// <summary>
        /// True when MouseDown hit a region. Paint then draws that region as a preview with
        /// handles, and MouseUp skips its repaint.
        /// </summary>
        private bool m_DrawResizableRectangle;
        /// <summary>
        /// Index of the selected region in both lists, or -1 for none.
        /// </summary>
        private int m_CurrentRegionIndex = 0;
        /// <summary>
        /// Handle under the pointer, set by ChangeResizeCursor on hover and again by MouseDown.
        /// SetDrawingRectangleSize picks its resize rule from it.
        /// </summary>
        private ResizeDirection CurrentResizeDirection;
        /// <summary>
        /// Scales the grid cell in DrawSnapGrid and GetSnappedRectangle; the constructor sets both
        /// to 1.
        /// </summary>
        private int m_SnapToGridWidthMultiplier;
        private int m_SnapToGridHeightMultiplier;
        /// <summary>
        /// Bounds of the selected region as of its selection or last move, or Rectangle.Empty for
        /// none. Drags are measured against it, so every preview is rebuilt from these bounds plus
        /// the whole drag, not from the previous preview.
        /// </summary>
        Rectangle CurrentMovingRectangle;
        Resolutions CurrentResolution;
        /// <summary>
        /// Drawing-wide settings (grid resolution, grid on or off), shown in the grid whenever no
        /// region is selected.
        /// </summary>
        public DrawingProperties CurrentDrawing;
        #endregion

        #region Properties
        /// <summary>
        /// Reports the mode flag, which changes on toolbar clicks, on mouse release and on every
        /// paint.
        /// </summary>
        public bool IsRectangleMoving
        {
            get { return m_IsRectangleMoving; }
        }

        public bool IsRectangleResizing
        {
            get { return m_IsRectangleResizing; }
        }

        /// <summary>
        /// Image file read by SetImage; set it before calling SetImage.
        /// </summary>
        public string BitmapFilePath { get; set; }

        /// <summary>
        /// ReadNDrawXMLRegion has a parameter with the same name, which hides this property inside
        /// that method.
        /// </summary>
        public string XMLFilePath { get; set; }
        #endregion

        #region Constructor
        public SnapDrawer()
        {
            InitializeComponent();
            CurrentMovingRectangle = Rectangle.Empty;
            SetResizeRectanglesEmpty();
            // The control starts in select mode.
            m_IsRectangleMoving = m_IsRectangleResizing = true;
            CurrentResizeDirection = ResizeDirection.None;
            // The control passes its ChangeCurrentResolution and ReDrawSnapGrid methods to
            // DrawingProperties, the object shown in the grid when nothing is selected. The
            // starting grid is 24 by 24.
            CurrentDrawing = new DrawingProperties(Resolutions.TwentyFourByTwentyFour, ChangeCurrentResolution, ReDrawSnapGrid);
            CurrentResolution = CurrentDrawing.Resolution;
            penBlack = new Pen(Color.Black);

            penGreen = new Pen(Color.LawnGreen);
            penRed = new Pen(Color.Red);
            penRed.Width = 2;
            penGreen.Width = 2;
            pen = new Pen(Color.LawnGreen);
            penBlack.Width = 2;

            penWhite = new Pen(Color.White);
            // Thin dotted white lines for the snap grid.
            penWhite.Width = 0.1f;
            penWhite.DashStyle = DashStyle.Dot;


            m_SnapToGridWidthMultiplier = 1;
            m_SnapToGridHeightMultiplier = 1;


            // StretchImage scales whatever image is set to the box's size.
            pctMainCanvas.SizeMode = PictureBoxSizeMode.StretchImage;

            MyPropertyGrid.SelectedObject = CurrentDrawing;
        }
        #endregion
        #region Events
        /// <summary>
        /// Raised by button_Save_Click after it disables the control. It is invoked without a null
        /// check, so a host must subscribe before Save is clicked.
        /// </summary>
        public event saveRegions saveRegion;
       

        public event cancelChanges closeControl;
        #endregion

        #region Context Menu Events
        /// <summary>
        /// Finds the selected region by value equality with CurrentMovingRectangle; if two regions
        /// have identical bounds, the earlier one in the list is reset. Setting SelectedObject
        /// again makes the grid show the new values, and the IsActive read-only state is reapplied
        /// for that region.
        /// </summary>
        private void mnuRestoreDefault_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles[i] == CurrentMovingRectangle)
                {
                    Regions[i].Sensitivity = RESTORE_DEFAULT_SENSITIVITY;
                    Regions[i].Threshold = RESTORE_DEFAULT_THRESHHOLD;
                    MyPropertyGrid.SelectedObject = Regions[i];
                    DisablePropertyGridProperty(Regions[i], ISACTIVE_PROPERTY);
                    break;
                }
            }

        }

        private void mnuDeleteRegion_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles[i] == CurrentMovingRectangle)
                {
                    // Removes the same index from both lists, keeping them aligned, then clears
                    // the selection.
                    rectangles.RemoveAt(i);
                    Regions.RemoveAt(i);
                    CurrentMovingRectangle = Rectangle.Empty;
                    MyPropertyGrid.SelectedObject = null;
                    break;
                }
            }
            // With the cursor back to Default, the next press hit-tests regions instead of
            // starting a resize.
            this.Cursor = Cursors.Default;
            CallOnPaint(true);

        }
        #endregion

        #region PictureBox Events
        private void pctMainCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                bool regionHit = false;
                // Both points start at the press, so the first paint sees a zero drag.
                currentPos = startPos = e.Location;
                m_DrawResizableRectangle = false;

                // Draw mode: only start a rubber band; MouseUp turns it into a region.
                if (m_IsRectangleMoving == false && m_IsRectangleResizing == false)
                {
                    drawing = true;
                }
                else
                {
                    // A resize cursor means the pointer was over a handle of the selected region
                    // at the last hover, so this press starts a resize of that region. Default or
                    // Hand means hit-test the regions instead.
                    if (this.Cursor != Cursors.Default && this.Cursor != Cursors.Hand)
                    {
                        // Locates the selected region's index. The direction is read again from
                        // the handles, in the same order ChangeResizeCursor uses.
                        for (int i = 0; i < rectangles.Count; i++)
                        {
                            if (CurrentMovingRectangle == rectangles[i])
                            {
                                if (NW.Contains(e.Location))
                                {
                                    CurrentResizeDirection = ResizeDirection.NorthWest;
                                }
                                else if (N.Contains(e.Location))
                                {
                                    CurrentResizeDirection = ResizeDirection.North;
                                }
                                else if (NE.Contains(e.Location))
                                {
                                    CurrentResizeDirection = ResizeDirection.NorthEast;
                                }
                                else if (E.Contains(e.Location))
                                {
                                    CurrentResizeDirection = ResizeDirection.East;
                                }
                                else if (SE.Contains(e.Location))
                                {
                                    CurrentResizeDirection = ResizeDirection.SouthEast;
                                }
                                else if (S.Contains(e.Location))
                                {
                                    CurrentResizeDirection = ResizeDirection.South;
                                }
                                else if (SW.Contains(e.Location))
                                {
                                    CurrentResizeDirection = ResizeDirection.SouthWest;
                                }
                                else if (W.Contains(e.Location))
                                {
                                    CurrentResizeDirection = ResizeDirection.West;
                                }
                                else if (CurrentMovingRectangle.Contains(e.Location))
                                {
                                    CurrentResizeDirection = ResizeDirection.None;
                                }
                                else
                                {
                                    CurrentResizeDirection = ResizeDirection.None;
                                }
                                // Marks IsActive read-only unless the region is an inclusion, then
                                // shows the region in the grid.
                                DisablePropertyGridProperty(Regions[i], ISACTIVE_PROPERTY);
                                MyPropertyGrid.SelectedObject = Regions[i];
                                m_DrawResizableRectangle = true;
                                drawing = true;
                                regionHit = true;
                                m_CurrentRegionIndex = i;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Regions are tested in list order, so where they overlap, the one earlier
                        // in the list wins. The Hand cursor marks this press as a move for
                        // setCanvas.
                        for (int i = 0; i < rectangles.Count; i++)
                        {
                            if (rectangles[i].Contains(e.Location))
                            {
                                CurrentMovingRectangle = rectangles[i];
                                DisablePropertyGridProperty(Regions[i], ISACTIVE_PROPERTY);
                                MyPropertyGrid.SelectedObject = Regions[i];
                                m_DrawResizableRectangle = true;
                                this.Cursor = Cursors.Hand;
                                drawing = true;
                                regionHit = true;
                                m_CurrentRegionIndex = i;
                                break;
                            }
                        }
                    }
                    // A press on empty canvas clears the selection and shows the drawing settings
                    // instead.
                    if (regionHit == false)
                    {
                        MyPropertyGrid.SelectedObject = CurrentDrawing;
                        CurrentMovingRectangle = Rectangle.Empty;
                        SetResizeRectanglesEmpty();
                        this.Cursor = Cursors.Default;
                        m_CurrentRegionIndex = -1;
                    }
                }
                // Invalidate only queues a repaint; the preview is built later in setCanvas.
                CallOnPaint(true);
                // The selection logic above has already run for this press, so a right-click also
                // selects or deselects. Over a selected region in select mode it opens a new
                // Delete and Restore menu at the pointer.
                if (e.Button == MouseButtons.Right)
                {
                    if (CurrentMovingRectangle != Rectangle.Empty)
                    {
                        if (m_IsRectangleMoving || m_IsRectangleResizing)
                        {
                            if (mnuContextMenu != null)
                                mnuContextMenu.Dispose();
                            mnuContextMenu = new ContextMenu();
                            mnuDeleteRegion = new MenuItem("mnuDeleteRegion");
                            mnuDeleteRegion.Text = DELETE_REGION;
                            mnuDeleteRegion.Click += new EventHandler(mnuDeleteRegion_Click);
                            mnuContextMenu.MenuItems.Add(mnuDeleteRegion);
                            mnuRestoreDefault = new MenuItem("mnuRestoreDefault");
                            mnuRestoreDefault.Text = RESTORE_VALUES;
                            mnuRestoreDefault.Click += new EventHandler(mnuRestoreDefault_Click);
                            mnuContextMenu.MenuItems.Add(mnuRestoreDefault);
                            mnuContextMenu.Show(pctMainCanvas, new Point(e.X, e.Y));
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are shown, not rethrown, so any state changed before the throw stays
                // changed.
                MessageBox.Show(ex.Message + " Details: " + ex.InnerException, "Error");
            }
        }

        private void pctMainCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // With the left button down, only the pointer is recorded and a repaint queued;
                // setCanvas derives the preview from currentPos.
                if (e.Button == MouseButtons.Left)
                {
                    if (drawing == true)
                    {
                        currentPos = e.Location;
                        CallOnPaint(true);
                    }
                }
                else
                {
                    // With no left button, hovering over the selected region sets the cursor and
                    // resize direction that the next press acts on.
                    if (CurrentMovingRectangle != Rectangle.Empty)
                    {
                        ChangeResizeCursor(e.Location);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " Details: " + ex.InnerException, "Error");
            }
        }

        private void pctMainCanvas_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (drawing == true)
                    {
                        drawing = false;
                        // getRectangle snaps, and snapping turns a zero size into one grid cell.
                        // This test therefore passes even for a click without drag, and in draw
                        // mode such a click adds a one-cell region.
                        Rectangle newRectangle = getRectangle();
                        if (newRectangle.Width > 0 && newRectangle.Height > 0)
                        {
                            // Select mode: commit a move of the selected region.
                            if (m_IsRectangleMoving == true || m_IsRectangleResizing == true)
                            {
                                // Offsets the pre-drag bounds by the drag. Example: bounds
                                // (48,48,24,24), press at (50,50) and release at (80,60) give
                                // (78,58,24,24), which snaps on the 24 grid to (72,48,24,24).
                                Rectangle RectToMove = new Rectangle(CurrentMovingRectangle.X - startPos.X + currentPos.X, CurrentMovingRectangle.Y - startPos.Y + currentPos.Y, CurrentMovingRectangle.Width, CurrentMovingRectangle.Height);
                                for (int i = 0; i < rectangles.Count; i++)
                                {
                                    // Paint writes resized bounds into the list during a resize.
                                    // The match, and the rebuild below, happen when the list still
                                    // holds CurrentMovingRectangle, as it does after a move.
                                    if (rectangles[i] == CurrentMovingRectangle)
                                    {
                                        string regname = Regions[i].Name;
                                        Point loc = RectToMove.Location;
                                        int Sens = Regions[i].Sensitivity;
                                        int Thres = Regions[i].Threshold;
                                        VideoRegionType regiontype = Regions[i].RegionType;
                                        bool isActive = Regions[i].IsActive;

                                        // Removed before the new RegionProperties is built, so a
                                        // CheckDuplicates scan no longer contains this region's
                                        // own name. The region is re-added at the end of both
                                        // lists, which changes its index, draw order and hit-test
                                        // priority.
                                        rectangles.RemoveAt(i);
                                        Regions.RemoveAt(i);
                                        RegionProperties NewRegion = new RegionProperties(regname, CheckDuplicates);
                                        NewRegion.Location = loc;
                                        NewRegion.RegionType = regiontype;
                                        NewRegion.Sensitivity = Sens;
                                        NewRegion.Threshold = Thres;
                                        // IsActive is carried over only for non-exclusion regions;
                                        // an exclusion keeps whatever RegionProperties starts
                                        // with.
                                        if (regiontype != VideoRegionType.Exclusion)
                                        {
                                            NewRegion.IsActive = isActive;
                                        }


                                        // Snapped before storing, the same way the preview drawn
                                        // during the drag was snapped.
                                        RectToMove = GetSnappedRectangle(RectToMove);
                                        CurrentMovingRectangle = RectToMove;
                                        NewRegion.Location = RectToMove.Location;
                                        rectangles.Add(RectToMove);
                                        Regions.Add(NewRegion);
                                        m_CurrentRegionIndex = Regions.Count - 1;
                                        MyPropertyGrid.SelectedObject = Regions[Regions.Count - 1];
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Draw mode: the new region gets the lowest free RegionN name,
                                // snapped bounds, and a place at the end of both lists.
                                RegionProperties NewRegion = new RegionProperties(GetRegionName(), CheckDuplicates);
                                newRectangle = GetSnappedRectangle(newRectangle);
                                NewRegion.Location = newRectangle.Location;
                                rectangles.Add(newRectangle);
                                Regions.Add(NewRegion);
                                DisablePropertyGridProperty(NewRegion, ISACTIVE_PROPERTY);
                                MyPropertyGrid.SelectedObject = Regions[Regions.Count - 1];
                            }
                        }
                        this.Cursor = Cursors.Default;
                    }
                    // The cursor is reset on every left-button release, so the next press
                    // hit-tests again.
                    this.Cursor = Cursors.Default;
                    // No repaint is queued when the press hit a region; otherwise the canvas is
                    // invalidated to remove the rubber band.
                    if (m_DrawResizableRectangle == true)
                    {
                        CallOnPaint(false);
                    }
                    else
                    {
                        CallOnPaint(true);
                    }
                    // Every left-button release returns to select mode, so each Draw click allows
                    // one new region.
                    m_IsRectangleMoving = m_IsRectangleResizing = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " Details: " + ex.InnerException, "Error");
            }
        }

        private void pctMainCanvas_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // All drawing, and the resize write-back, happens in setCanvas.
                setCanvas(e.Graphics);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " Details: " + ex.InnerException, "Error");
            }
        }
        #endregion

        #region ToobarButtons Click
        private void btnSelectNResize_Click(object sender, EventArgs e)
        {
            // Select mode with nothing selected.
            m_IsRectangleMoving = m_IsRectangleResizing = true;
            CurrentMovingRectangle = Rectangle.Empty;
            CallOnPaint(true);
        }

        private void btnDraw_Click(object sender, EventArgs e)
        {
            // Draw mode: the next left-button drag draws a new region.
            m_IsRectangleMoving = m_IsRectangleResizing = false;
            CallOnPaint(true);
        }


        #endregion

        #region Public Functions
        public PictureBox getPictureBox()
        {
            // Gives the host the canvas control itself.
            return pctMainCanvas;
        }
        public void ReadNDrawXMLRegion(ViewerSetting viewerSetting, string XMLFilePath)
        {
            try
            {
                // CheckDuplicates, handed to each new RegionProperties below, scans this field
                // list, so it sees none of the regions being loaded. The rectangles go with it, so
                // the two lists stay aligned when the load stops early.
                Regions.Clear();
                this.rectangles.Clear();
                // Loaded items go into these locals and replace the fields only after every row
                // has parsed. A parse error therefore leaves the control with the emptied field
                // lists.
                List<RegionProperties> regions = new List<RegionProperties>();
                List<Rectangle> rectangles = new List<Rectangle>();
                Configuration config = new Configuration(viewerSetting);
                string mdSettingXml = config.getMDSetting();
                // Null or empty XML aborts the load; the finally block still runs.
                if (string.IsNullOrEmpty(mdSettingXml))
                {
                    MessageBox.Show("Error in retrieving MotionDetection Setting from camera.", "Error");
                    return;
                }
                XmlDocument xmlDoc = new XmlDocument();
                // Any DTD in the text makes Load throw, which ends in the catch.
                xmlDoc.XmlResolver = null;
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(new StringReader(mdSettingXml), readerSettings))
                {
                    xmlDoc.Load(reader);
                }
                // The text is written to a file only so that DataSet.ReadXml can infer tables from
                // it; finally deletes the file.
                xmlDoc.Save(XMLFilePath);
                // ReadXml infers tables from repeated element names, so the table and column names
                // below are element and attribute names from the XML.
                DataSet ds = new DataSet();
                ds.ReadXml(XMLFilePath);
                // Any row with enabled equal to 1 ticks the box; nothing here clears it.
                if (ds.Tables.Contains("MotionDetectionSetting"))
                    foreach (DataRow dr in ds.Tables["MotionDetectionSetting"].Rows)
                        if (dr["enabled"].ToString() == "1")
                            chkEnableMotionDetection.Checked = true;
                RegionProperties NewRegion;
                int j;
                int X;
                int Y;
                int X1 = 0;
                int Y1 = 0;
                int RectWidth = 0;
                int RectHeight = 0;

                if (ds.Tables.Contains("DetectionRegionEntry"))
                {
                    foreach (DataRow dr in ds.Tables["DetectionRegionEntry"].Rows)
                    {
                        NewRegion = new RegionProperties(CheckDuplicates);
                        NewRegion.Name = dr["regionName"].ToString();
                        // Rows without a maskEnabled column are inclusion regions. A mask value of
                        // 1 makes an exclusion, which takes no IsActive, sensitivity or threshold
                        // from the row.
                        if (ds.Tables["DetectionRegionEntry"].Columns.Contains("maskEnabled") == true)
                        {
                            if (dr["maskEnabled"].ToString() == "1")
                            {
                                NewRegion.RegionType = VideoRegionType.Exclusion;

                            }
                            else
                            {
                                NewRegion.RegionType = VideoRegionType.Inclusion;
                                NewRegion.IsActive = dr["enabled"].ToString() == "1";
                            }
                        }
                        else
                        {
                            NewRegion.RegionType = VideoRegionType.Inclusion;
                            NewRegion.IsActive = dr["enabled"].ToString() == "1";
                        }
                        if (NewRegion.RegionType != VideoRegionType.Exclusion)
                        {
                            // Int32.Parse throws on a missing or non-numeric value, which ends the
                            // load in the catch.
                            NewRegion.Sensitivity = Int32.Parse(dr["sensitivityLevel"].ToString());
                            NewRegion.Threshold = Int32.Parse(dr["detectionThreshold"].ToString());
                        }
                        regions.Add(NewRegion);
                    }


                    // Coordinates are paired with regions by row position alone. Region j owns
                    // RegionCoordinatesEntry rows 4j to 4j+3, and only the first (4j) and third
                    // (4j+2) are read, as opposite corners. Too few rows makes Rows[jj] throw.
                    for (j = 0; j < regions.Count; j++)
                    {
                        Y = 0;
                        Y1 = 0;
                        X1 = 0;
                        X = 0;
                        int jj;
                        for (jj = (j * 4); jj < ((j + 1) * 4); jj++)
                        {
                            if (jj % 4 == 0)
                            {
                                X = Int32.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[jj]["positionX"].ToString());
                                Y = Int32.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[jj]["positionY"].ToString());
                            }
                            else if (jj % 4 == 2)
                            {
                                X1 = Int32.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[jj]["positionX"].ToString());
                                Y1 = Int32.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[jj]["positionY"].ToString());
                            }
                        }
                        Rectangle tempRect = new Rectangle();

                        // Y is flipped against the video height. Example with VideoHeight 480: a
                        // first point (64,432) and a third point (160,336) give Y 48 and Y1 144,
                        // so the rectangle is (64,48,96,96).
                        Y1 = viewerSetting.VideoHeight-Y1;
                        Y = viewerSetting.VideoHeight-Y;


                        tempRect.Location = new Point(X, Y);
                        // Loaded rectangles are not snapped; they keep the file's exact size until
                        // a resolution change resnaps them.
                        RectWidth = X1 - X;
                        RectHeight = Y1 - Y;
                        tempRect.Size = new Size(RectWidth, RectHeight);

                        rectangles.Add(tempRect);
                        regions[j].Location = tempRect.Location;


                    }
                }
                // Both locals are built in the same row order, so the field lists stay aligned.
                SetRectangles(rectangles);
                SetRegions(regions);
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " Details: " + ex.InnerException, "Error");
            }
            finally
            {
                // Runs after success, early return or error, so the temporary XML is removed in
                // each case.
                if (File.Exists(XMLFilePath))
                    File.Delete(XMLFilePath);
            }
        }
        public void SetImage()
        {
            Image img = Image.FromFile(BitmapFilePath);

            // The canvas shows the image that Common.SetImage builds from BitmapFilePath at 640 by
            // 480, and InitialImage refers to the same object.
            pctMainCanvas.Image = Common.SetImage(BitmapFilePath, BITMAP_WIDTH, BITMAP_HEIGHT);
            pctMainCanvas.InitialImage = pctMainCanvas.Image;
            img.Dispose();
            img = null;

        }
        /// <summary>
        /// Both properties hold the one image set by SetImage, so call this only after SetImage;
        /// with no image the first line throws.
        /// </summary>
        public void DisposeImage()
        {
            pctMainCanvas.Image.Dispose();
            pctMainCanvas.InitialImage.Dispose();
        }

        /// <summary>
        /// Returns the live list, not a copy. Changes made by the caller appear on the next paint
        /// and must stay aligned with GetRegionProperties.
        /// </summary>
        public List<Rectangle> GetRectangles()
        {
            return rectangles;
        }
        public List<RegionProperties> GetRegionProperties()
        {
            return Regions;
        }
        /// <summary>
        /// Replaces the list reference. Rectangles and regions must be set with equal counts in
        /// matching order, because paint indexes Regions by the rectangle index.
        /// </summary>
        public void SetRectangles(List<Rectangle> rects)
        {
            rectangles = rects;
        }
        public void SetRegions(List<RegionProperties> regions)
        {
            Regions = regions;
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Reads the ReadOnlyAttribute on the named property from the type's descriptor and sets
        /// its private flag by reflection, trying two field names. The flag becomes true unless the
        /// region is an inclusion. obj must be a RegionProperties, or the cast throws. Callers run
        /// it each time a region goes into the grid, so the IsActive row follows that region's
        /// type.
        /// </summary>
        private void DisablePropertyGridProperty(object obj, string propertyName)
        {
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(obj.GetType())[propertyName];
            ReadOnlyAttribute attrib = (ReadOnlyAttribute)descriptor.Attributes[typeof(ReadOnlyAttribute)];
            System.Reflection.FieldInfo isReadOnly = attrib.GetType().GetField("isReadOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? attrib.GetType().GetField("<IsReadOnly>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            isReadOnly.SetValue(attrib, ((RegionProperties)obj).RegionType != VideoRegionType.Inclusion);
        }
        /// <summary>
        /// Turns the press and current points into a positive-size rectangle, so a drag in any
        /// direction works, then snaps it. Example on the 24 grid: press (100,100) and pointer
        /// (40,70) give (40,70,60,30), which snaps to (48,72,72,24).
        /// </summary>
        private Rectangle getRectangle()
        {
            Rectangle Rect = new Rectangle(Math.Min(startPos.X, currentPos.X), Math.Min(startPos.Y, currentPos.Y), Math.Abs(startPos.X - currentPos.X), Math.Abs(startPos.Y - currentPos.Y));
            Rect = GetSnappedRectangle(Rect);
            return Rect;
        }
        /// <summary>
        /// true queues a canvas repaint; false does nothing, which MouseUp uses to skip one.
        /// </summary>
        private void CallOnPaint(bool bCallPaint)
        {
            if (bCallPaint == true)
                pctMainCanvas.Invalidate();
        }

        private void LoadProperties()
        {
        }
        /// <summary>
        /// Case-insensitive name test over the current Regions list, with null treated as empty.
        /// Returns true when any existing region already has the name. This is the callback each
        /// RegionProperties receives.
        /// </summary>
        public bool CheckDuplicates(string name)
        {
            if (name == null)
                name = string.Empty;
            foreach (RegionProperties tmpRegionProperties in Regions)
            {
                if (tmpRegionProperties.Name.ToUpper().Equals(name.ToUpper()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the lowest RegionN not yet in use, compared case-insensitively. Example: names
        /// Region1 and Region3 give Region2. With n regions at most n names are taken, so either
        /// the loop over 1..n or the n+1 fallback finds a free name.
        /// </summary>
        private string GetRegionName()
        {
            string strCompare = REGION;

            for (int i = 1; i <= Regions.Count; i++)
            {
                strCompare = REGION;
                strCompare = strCompare + i.ToString().ToUpper();
                RegionProperties tmpRegionProperties = Regions.Find(delegate(RegionProperties tmp)
                                                                        {
                                                                            return (tmp.Name.ToUpper() ==
                                                                                    strCompare.ToUpper());
                                                                        });
                if (tmpRegionProperties == null)
                {
                    return strCompare;
                }
            }
            return REGION + (Regions.Count + 1).ToString().ToUpper();
        }
        /// <summary>
        /// Lays out the eight 10 by 10 handles centred on the corners and edge midpoints of the
        /// given rectangle, stores them in the fields used for hit testing, and outlines them.
        /// Example: base (24,24,48,48) puts NW at (19,19), N at (43,19) and SE at (67,67).
        /// </summary>
        private void DrawResizeRectangles(System.Drawing.Graphics g, Rectangle BaseRectangle)
        {
            NW = new Rectangle(new Point(BaseRectangle.Location.X - (DRAG_HANDLE_SIZE / 2), BaseRectangle.Location.Y - (DRAG_HANDLE_SIZE / 2)), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            N = new Rectangle(new Point(BaseRectangle.Location.X + (BaseRectangle.Size.Width / 2) - (DRAG_HANDLE_SIZE / 2), BaseRectangle.Location.Y - (DRAG_HANDLE_SIZE / 2)), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            NE = new Rectangle(new Point(BaseRectangle.Location.X + BaseRectangle.Size.Width - (DRAG_HANDLE_SIZE / 2), BaseRectangle.Location.Y - (DRAG_HANDLE_SIZE / 2)), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            E = new Rectangle(new Point(BaseRectangle.Location.X + BaseRectangle.Size.Width - (DRAG_HANDLE_SIZE / 2), BaseRectangle.Location.Y + (BaseRectangle.Size.Height / 2) - (DRAG_HANDLE_SIZE / 2)), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            SE = new Rectangle(new Point(BaseRectangle.Location.X + BaseRectangle.Size.Width - (DRAG_HANDLE_SIZE / 2), BaseRectangle.Location.Y + BaseRectangle.Size.Height - (DRAG_HANDLE_SIZE / 2)), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            S = new Rectangle(new Point(BaseRectangle.Location.X + (BaseRectangle.Size.Width / 2) - (DRAG_HANDLE_SIZE / 2), BaseRectangle.Location.Y + BaseRectangle.Size.Height - (DRAG_HANDLE_SIZE / 2)), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            SW = new Rectangle(new Point(BaseRectangle.Location.X - (DRAG_HANDLE_SIZE / 2), BaseRectangle.Location.Y + BaseRectangle.Size.Height - (DRAG_HANDLE_SIZE / 2)), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            W = new Rectangle(new Point(BaseRectangle.Location.X - (DRAG_HANDLE_SIZE / 2), BaseRectangle.Location.Y + (BaseRectangle.Size.Height / 2) - (DRAG_HANDLE_SIZE / 2)), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));

            g.DrawRectangle(penBlack, NW);
            g.DrawRectangle(penBlack, N);
            g.DrawRectangle(penBlack, NE);
            g.DrawRectangle(penBlack, E);
            g.DrawRectangle(penBlack, SE);
            g.DrawRectangle(penBlack, S);
            g.DrawRectangle(penBlack, SW);
            g.DrawRectangle(penBlack, W);

        }
        /// <summary>
        /// With every handle empty, no resize can start until paint lays the handles out again.
        /// </summary>
        private void SetResizeRectanglesEmpty()
        {
            NW = Rectangle.Empty;
            N = Rectangle.Empty;
            NE = Rectangle.Empty;
            E = Rectangle.Empty;
            SE = Rectangle.Empty;
            S = Rectangle.Empty;
            SW = Rectangle.Empty;
            W = Rectangle.Empty;
        }
        /// <summary>
        /// Handles are tested before the body and in a fixed order, so on a small region whose
        /// handles overlap, the first in that order wins. The cursor set here is the mode read by
        /// MouseDown and setCanvas: a resize cursor means resize, Hand means move and Default means
        /// nothing.
        /// </summary>
        private void ChangeResizeCursor(Point CurrentLocation)
        {

            if (NW.Contains(CurrentLocation))
            {
                this.Cursor = Cursors.SizeNWSE;
                CurrentResizeDirection = ResizeDirection.NorthWest;
            }
            else if (N.Contains(CurrentLocation))
            {
                this.Cursor = Cursors.SizeNS;
                CurrentResizeDirection = ResizeDirection.North;
            }
            else if (NE.Contains(CurrentLocation))
            {
                this.Cursor = Cursors.SizeNESW;
                CurrentResizeDirection = ResizeDirection.NorthEast;
            }
            else if (E.Contains(CurrentLocation))
            {
                this.Cursor = Cursors.SizeWE;
                CurrentResizeDirection = ResizeDirection.East;
            }
            else if (SE.Contains(CurrentLocation))
            {
                this.Cursor = Cursors.SizeNWSE;
                CurrentResizeDirection = ResizeDirection.SouthEast;
            }
            else if (S.Contains(CurrentLocation))
            {
                this.Cursor = Cursors.SizeNS;
                CurrentResizeDirection = ResizeDirection.South;
            }
            else if (SW.Contains(CurrentLocation))
            {
                this.Cursor = Cursors.SizeNESW;
                CurrentResizeDirection = ResizeDirection.SouthWest;
            }
            else if (W.Contains(CurrentLocation))
            {
                this.Cursor = Cursors.SizeWE;
                CurrentResizeDirection = ResizeDirection.West;
            }
            else if (CurrentMovingRectangle.Contains(CurrentLocation))
            {
                this.Cursor = Cursors.Hand;
                CurrentResizeDirection = ResizeDirection.None;
            }
            else
            {
                this.Cursor = Cursors.Default;
                CurrentResizeDirection = ResizeDirection.None;
            }
        }
        /// <summary>
        /// Builds the selected region's preview from CurrentMovingRectangle and the drag
        /// (currentPos minus startPos), then snaps it. A Hand or Default cursor means a move.
        /// Otherwise the direction chooses which edges follow the drag while the opposite edges
        /// stay put.
        /// </summary>
        private Rectangle SetDrawingRectangleSize()
        {
            Rectangle NewRect = Rectangle.Empty;
            int RectX = 0;
            int RectY = 0;
            int RectWidth = 0;
            int RectHeight = 0;

            if (this.Cursor == Cursors.Hand || this.Cursor == Cursors.Default)
            {
                NewRect = new Rectangle(CurrentMovingRectangle.X - startPos.X + currentPos.X, CurrentMovingRectangle.Y - startPos.Y + currentPos.Y, CurrentMovingRectangle.Width, CurrentMovingRectangle.Height);
            }
            else if (CurrentResizeDirection == ResizeDirection.South)
            {
                // Bottom edge follows: the height grows by the vertical drag, with MINIMUM_HEIGHT
                // as its floor. Example: (24,24,48,48) dragged 28 px down gives height 76, which
                // snaps on the 24 grid to 72.
                RectX = CurrentMovingRectangle.X;
                RectY = CurrentMovingRectangle.Y;
                RectWidth = CurrentMovingRectangle.Width;
                RectHeight = CurrentMovingRectangle.Height + (currentPos.Y - startPos.Y);

                if (RectHeight < MINIMUM_HEIGHT)
                {
                    RectHeight = MINIMUM_HEIGHT;
                }
                NewRect = new Rectangle(RectX, RectY, RectWidth, RectHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.North)
            {
                // Top edge follows the pointer. When the height would fall under the floor, the
                // top is placed MINIMUM_HEIGHT above the fixed bottom instead.
                RectX = CurrentMovingRectangle.X;
                RectY = currentPos.Y;
                RectWidth = CurrentMovingRectangle.Width;
                RectHeight = CurrentMovingRectangle.Height - (currentPos.Y - startPos.Y);

                if (RectHeight < MINIMUM_HEIGHT)
                {
                    RectHeight = MINIMUM_HEIGHT;
                    RectY = CurrentMovingRectangle.Y + CurrentMovingRectangle.Height - MINIMUM_HEIGHT;
                }

                NewRect = new Rectangle(RectX, RectY, RectWidth, RectHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.East)
            {
                // Right edge follows: the width grows by the horizontal drag, with MINIMUM_WIDTH
                // as its floor.
                RectX = CurrentMovingRectangle.X;
                RectY = CurrentMovingRectangle.Y;
                RectWidth = CurrentMovingRectangle.Width + (currentPos.X - startPos.X);
                RectHeight = CurrentMovingRectangle.Height;
                if (RectWidth < MINIMUM_WIDTH)
                {
                    RectWidth = MINIMUM_WIDTH;
                }

                NewRect = new Rectangle(RectX, RectY, RectWidth, RectHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.West)
            {
                // Left edge follows the pointer. When the width would fall under the floor, the
                // left edge is placed MINIMUM_WIDTH left of the fixed right edge.
                RectX = currentPos.X;
                RectY = CurrentMovingRectangle.Y;
                RectWidth = CurrentMovingRectangle.Width - (currentPos.X - startPos.X);
                RectHeight = CurrentMovingRectangle.Height;
                if (RectWidth < MINIMUM_WIDTH)
                {
                    RectWidth = MINIMUM_WIDTH;
                    RectX = CurrentMovingRectangle.X + CurrentMovingRectangle.Width - MINIMUM_WIDTH;
                }

                NewRect = new Rectangle(RectX, RectY, RectWidth, RectHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.None)
            {
                // With a resize cursor but no direction, the top-left corner follows the pointer
                // and the bottom-right corner stays fixed.
                RectY = currentPos.Y;
                RectX = currentPos.X;
                RectWidth = CurrentMovingRectangle.Width - (currentPos.X - startPos.X);
                RectHeight = CurrentMovingRectangle.Height - (currentPos.Y - startPos.Y);

                if (RectHeight < MINIMUM_HEIGHT)
                {
                    RectHeight = MINIMUM_HEIGHT;
                    RectY = CurrentMovingRectangle.Y + CurrentMovingRectangle.Height - MINIMUM_HEIGHT;
                }
                if (RectWidth < MINIMUM_WIDTH)
                {
                    RectWidth = MINIMUM_WIDTH;
                    RectX = CurrentMovingRectangle.X + CurrentMovingRectangle.Width - MINIMUM_WIDTH;
                }

                NewRect = new Rectangle(RectX, RectY, RectWidth, RectHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.NorthEast)
            {
                // Top edge follows the pointer and the right edge grows with the drag; the bottom
                // and left edges stay fixed.
                RectX = CurrentMovingRectangle.X;
                RectY = currentPos.Y;
                RectWidth = CurrentMovingRectangle.Width + (currentPos.X - startPos.X);
                RectHeight = CurrentMovingRectangle.Height - (currentPos.Y - startPos.Y);

                if (RectWidth < MINIMUM_WIDTH)
                {
                    RectWidth = MINIMUM_WIDTH;
                }
                if (RectHeight < MINIMUM_HEIGHT)
                {
                    RectHeight = MINIMUM_HEIGHT;
                    RectY = CurrentMovingRectangle.Y + CurrentMovingRectangle.Height - MINIMUM_HEIGHT;
                }

                NewRect = new Rectangle(RectX, RectY, RectWidth, RectHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.SouthEast)
            {
                // Bottom-right corner follows the drag; the top-left corner stays fixed.
                RectX = CurrentMovingRectangle.X;
                RectY = CurrentMovingRectangle.Y;
                RectWidth = CurrentMovingRectangle.Width + (currentPos.X - startPos.X);
                RectHeight = CurrentMovingRectangle.Height + (currentPos.Y - startPos.Y);

                if (RectHeight < MINIMUM_HEIGHT)
                {
                    RectHeight = MINIMUM_HEIGHT;
                }
                if (RectWidth < MINIMUM_WIDTH)
                {
                    RectWidth = MINIMUM_WIDTH;
                }

                NewRect = new Rectangle(RectX, RectY, RectWidth, RectHeight);

            }
            else if (CurrentResizeDirection == ResizeDirection.SouthWest)
            {
                // Left edge follows the pointer and the bottom grows with the drag; the top and
                // right edges stay fixed.
                RectX = currentPos.X;
                RectY = CurrentMovingRectangle.Y;
                RectWidth = CurrentMovingRectangle.Width - (currentPos.X - startPos.X);
                RectHeight = CurrentMovingRectangle.Height + (currentPos.Y - startPos.Y);

                if (RectHeight < MINIMUM_HEIGHT)
                {
                    RectHeight = MINIMUM_HEIGHT;
                }
                if (RectWidth < MINIMUM_WIDTH)
                {
                    RectWidth = MINIMUM_WIDTH;
                    RectX = CurrentMovingRectangle.X + CurrentMovingRectangle.Width - MINIMUM_WIDTH;
                }

                NewRect = new Rectangle(RectX, RectY, RectWidth, RectHeight);
            }
            else
            {
                // Remaining directions offset the whole rectangle by the drag, as a move does.
                NewRect = new Rectangle(CurrentMovingRectangle.X - startPos.X + currentPos.X, CurrentMovingRectangle.Y - startPos.Y + currentPos.Y, CurrentMovingRectangle.Width, CurrentMovingRectangle.Height);
            }
            // Snapping runs after the floor clamp, so a 5 px floor ends up as at least one grid
            // cell.
            NewRect = GetSnappedRectangle(NewRect);
            return NewRect;
        }
        /// <summary>
        /// Draws dotted lines at each multiple of the cell size strictly inside the canvas, with
        /// none at 0 or at the far edge. With a 640 by 480 canvas and 24 by 24 cells, that gives 26
        /// vertical lines (24 to 624) and 19 horizontal lines (24 to 456).
        /// </summary>
        private void DrawSnapGrid(System.Drawing.Graphics g)
        {
            int Height = pctMainCanvas.Height;
            int Width = pctMainCanvas.Width;

            int RectWidth = 0;
            int RectHeight = 0;
            int TempDimension = 0;

            switch (CurrentDrawing.Resolution)
            {
                case Resolutions.EightByEight:

                    RectWidth = 8;
                    RectHeight = 8;

                    break;
                case Resolutions.TwentyFourByTwentyFour:
                    RectWidth = 24;
                    RectHeight = 24;
                    break;
                case Resolutions.ThirtyTwoBySixteen:
                    RectWidth = 32;
                    RectHeight = 16;
                    break;
                // Any other resolution falls back to 8 by 8, matching GetSnappedRectangle.
                default:
                    RectWidth = 8;
                    RectHeight = 8;
                    break;

            }
            RectWidth = RectWidth * m_SnapToGridWidthMultiplier;
            RectHeight = RectHeight * m_SnapToGridHeightMultiplier;

            TempDimension = RectWidth;
            while (TempDimension < Width)
            {
                g.DrawLine(penWhite, new Point(TempDimension, 0), new Point(TempDimension, pctMainCanvas.Height));
                TempDimension = TempDimension + RectWidth;

            }
            TempDimension = RectHeight;
            while (TempDimension < Height)
            {
                g.DrawLine(penWhite, new Point(0, TempDimension), new Point(pctMainCanvas.Width, TempDimension));
                TempDimension = TempDimension + RectHeight;
            }
        }
        /// <summary>
        /// Rounds position and size to multiples of the grid cell. A remainder under half a cell
        /// rounds down and half or more rounds up, and a size that rounds to zero becomes one cell,
        /// so every snapped rectangle is at least one cell. Example on the 24 grid: width 35
        /// becomes 24 and width 36 becomes 48.
        /// </summary>
        private Rectangle GetSnappedRectangle(Rectangle currentRectangle)
        {
            Rectangle NewRectangle = currentRectangle;
            int Remainder = 0;
            int Xpoints = 0;
            int Ypoints = 0;

            int RectWidth = 1;
            int RectHeight = 1;

            switch (CurrentDrawing.Resolution)
            {
                case Resolutions.EightByEight:

                    RectWidth = 8 * m_SnapToGridWidthMultiplier;
                    RectHeight = 8 * m_SnapToGridHeightMultiplier;

                    break;
                case Resolutions.TwentyFourByTwentyFour:
                    RectWidth = 24 * m_SnapToGridWidthMultiplier;
                    RectHeight = 24 * m_SnapToGridHeightMultiplier;
                    break;
                case Resolutions.ThirtyTwoBySixteen:
                    RectWidth = 32 * m_SnapToGridWidthMultiplier;
                    RectHeight = 16 * m_SnapToGridHeightMultiplier;
                    break;
                default:
                    RectWidth = 8 * m_SnapToGridWidthMultiplier;
                    RectHeight = 8 * m_SnapToGridHeightMultiplier;
                    break;

            }
            Xpoints = NewRectangle.Location.X;
            Ypoints = NewRectangle.Location.Y;
            // % keeps the sign of X, so a negative coordinate has a negative remainder, takes the
            // round-down branch toward zero and is then clamped to 0. Example: X -30 gives
            // remainder -6, then -24, then 0.
            Remainder = Xpoints % RectWidth;
            if (Remainder != 0 && Remainder < RectWidth / 2)
            {
                Xpoints = Xpoints - (Xpoints % RectWidth);
                if (Xpoints < 0)
                {
                    Xpoints = 0;
                }
            }
            else if (Remainder != 0)
            {
                // Round up to the next line. On the 24 grid, X 90 has remainder 18 and goes to 96,
                // while X 78 (remainder 6) took the branch above and went to 72.
                Xpoints = Xpoints - Remainder + RectWidth;
            }
            Remainder = Ypoints % RectHeight;
            if (Remainder != 0 && Remainder < RectHeight / 2)
            {
                Ypoints = Ypoints - (Ypoints % RectHeight);
                if (Ypoints < 0)
                {
                    Ypoints = 0;
                }
            }
            else if (Remainder != 0)
            {
                Ypoints = Ypoints - Remainder + RectHeight;
            }
            NewRectangle.Location = new Point(Xpoints, Ypoints);


            Xpoints = NewRectangle.Size.Width;
            Ypoints = NewRectangle.Size.Height;
            Remainder = Xpoints % RectWidth;
            if (Remainder != 0 && Remainder < RectWidth / 2)
            {
                Xpoints = Xpoints - (Xpoints % RectWidth);
                if (Xpoints < 0)
                {
                    Xpoints = 0;
                }
            }
            else if (Remainder != 0)
            {
                Xpoints = Xpoints - Remainder + RectWidth;
            }
            // A width under half a cell rounds to 0 and is raised to one cell.
            if (Xpoints == 0)
            {
                Xpoints = RectWidth;
            }
            Remainder = Ypoints % RectHeight;
            if (Remainder != 0 && Remainder < RectHeight / 2)
            {
                Ypoints = Ypoints - (Ypoints % RectHeight);
                if (Ypoints < 0)
                {
                    Ypoints = 0;
                }
            }
            else if (Remainder != 0)
            {
                Ypoints = Ypoints - Remainder + RectHeight;
            }
            if (Ypoints == 0)
            {
                Ypoints = RectHeight;
            }
            NewRectangle.Size = new Size(Xpoints, Ypoints);
            return NewRectangle;
        }
        /// <summary>
        /// Callback passed to DrawingProperties. It resnaps every region to the current grid and
        /// copies each new location into its RegionProperties. Example, moving from 24 by 24 to 32
        /// by 16: (48,48,24,24) becomes (64,48,32,32).
        /// </summary>
        private void ChangeCurrentResolution()
        {
            Rectangle NewRect;

            for (int i = 0; i < rectangles.Count; i++)
            {

                NewRect = rectangles[i];


                NewRect = GetSnappedRectangle(NewRect);

                rectangles[i] = NewRect;
                Regions[i].Location = rectangles[i].Location;

            }
            CurrentResolution = CurrentDrawing.Resolution;
            pctMainCanvas.Invalidate();
        }
        /// <summary>
        /// Callback passed to DrawingProperties; it repaints so that grid changes show.
        /// </summary>
        private void ReDrawSnapGrid()
        {
            pctMainCanvas.Invalidate();
        }
        #endregion

        private void button_Save_Click(object sender, EventArgs e)
        {
            // Deselects first, so the grid shows the drawing settings and paint draws no handles.
            MyPropertyGrid.SelectedObject = CurrentDrawing;
            CurrentMovingRectangle = Rectangle.Empty;
            SetResizeRectanglesEmpty();
            this.Cursor = Cursors.Default;
            m_CurrentRegionIndex = -1;
            if(chkEnableMotionDetection.Checked ==true)
            {
                // With detection on, at least one region of any type is required and at most four
                // of each type. A failed check returns with the control still enabled.
                if (Regions.Count > 0)
                {
                    var inclusions = Regions.FindAll(r => r.RegionType == VideoRegionType.Inclusion);
                    var exclusions = Regions.FindAll(r => r.RegionType == VideoRegionType.Exclusion);
                    if (inclusions.Count > 4)
                    {
                        MessageBox.Show("Maximum 4 inclusion regions allowed", "Save Motion Detection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    if (exclusions.Count > 4)
                    {
                        MessageBox.Show("Maximum 4 exclusion regions allowed", "Save Motion Detection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // The control stays disabled until the host answers through showResult.
                    this.Enabled = false;
                    saveRegion(sender, e, true);
                }
                else
                {
                    MessageBox.Show("Please create at least one region to enable Motion Detection", "Save Motion Detection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

            }
            else
            {
                // With detection off, the regions are passed on unchecked.
                this.Enabled = false;
                saveRegion(sender, e, false);
            }
           


        }
        /// <summary>
        /// Only a failure re-enables the control that button_Save_Click disabled; after success it
        /// stays disabled.
        /// </summary>
        public void showResult(bool status)
        {
            if (status == true)
            {
                MessageBox.Show("MotionDetectionSettings successfully stored on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                this.Enabled = true;
                MessageBox.Show("Unable to store Motion Detection Settings on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            // Raises closeControl without a null check, so it needs a subscriber.
            closeControl(sender, e);
        }

        private void MyPropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Matches the grid row by its display label. The canvas is redrawn at once through a
            // new Graphics, on top of what is already shown. A switch to Exclusion resets
            // sensitivity and threshold to 80 and 20 and reapplies the IsActive read-only state
            // for the selected region, found by its bounds.
            if (e.ChangedItem.Label == "Region Type")
            {
                System.Drawing.Graphics g = pctMainCanvas.CreateGraphics();
                setCanvas(g);
                if (e.ChangedItem.Value.ToString() == "Exclusion")
                {
                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        if (rectangles[i] == CurrentMovingRectangle)
                        {
                            Regions[i].Sensitivity = RESTORE_DEFAULT_SENSITIVITY;
                            Regions[i].Threshold = RESTORE_DEFAULT_THRESHHOLD;
                            MyPropertyGrid.SelectedObject = Regions[i];
                            DisablePropertyGridProperty(Regions[i], ISACTIVE_PROPERTY);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints one frame and keeps the live edit in sync. It draws the grid, maps the cursor to
        /// the mode flags, builds the selected region's preview and outlines every region, and
        /// during a resize it stores the preview back into the lists. Paint calls it, and so does
        /// MyPropertyGrid_PropertyValueChanged.
        /// </summary>
        public void setCanvas(System.Drawing.Graphics g)
        {
            Rectangle CurrentDrawingRect = Rectangle.Empty;
            bool MovedNResized = true;
            if (CurrentDrawing.DrawGrid == true)
            {
                g.DrawRectangle(pen, CurrentDrawingRect);
                DrawSnapGrid(g);
            }

            // Default or Hand means no resize, and Hand also sets move mode. Any other cursor is a
            // resize cursor set by ChangeResizeCursor.
            if (this.Cursor == Cursors.Hand || this.Cursor == Cursors.Default)
            {
                MovedNResized = false;
                m_IsRectangleResizing = false;
                if (this.Cursor == Cursors.Hand)
                {
                    m_IsRectangleMoving = true;
                }
            }
            else
            {
                MovedNResized = true;
                m_IsRectangleResizing = true;
                m_IsRectangleMoving = false;
            }
            CurrentDrawingRect = SetDrawingRectangleSize();
            if (rectangles.Count > 0)
            {
                int i = 0;
                foreach (Rectangle r in rectangles)
                {
                    // The selected region is drawn as its preview with handles when the press hit
                    // it; otherwise it is skipped in this pass.
                    if (CurrentMovingRectangle != Rectangle.Empty && i == m_CurrentRegionIndex)
                    {
                        if (m_IsRectangleMoving == true || m_IsRectangleResizing == true)
                        {
                            if (m_DrawResizableRectangle == false)
                            {
                                i++;
                                continue;
                            }
                            setPenColour(Regions[i].RegionType);
                            // Drawing the handles here also moves their hit areas to the preview's
                            // bounds.
                            g.DrawRectangle(pen, CurrentDrawingRect);
                            DrawResizeRectangles(g, CurrentDrawingRect);
                        }
                        else
                        {
                            setPenColour(Regions[i].RegionType);
                            g.DrawRectangle(pen, r);
                        }
                    }
                    else
                    {
                        setPenColour(Regions[i].RegionType);
                        g.DrawRectangle(pen, r);
                    }
                    i++;
                }
                // During a resize the preview is written into both lists on every paint, so the
                // stored region tracks the drag. The preview is always built from
                // CurrentMovingRectangle plus the full drag, so repeated paints give the same
                // result instead of compounding.
                if (MovedNResized && m_CurrentRegionIndex != -1 && m_CurrentRegionIndex < Regions.Count)
                {
                    rectangles[m_CurrentRegionIndex] = CurrentDrawingRect;
                    Regions[m_CurrentRegionIndex].Location = rectangles[m_CurrentRegionIndex].Location;
                }
            }
            // During a draw-mode drag, a black outline of the selected region offset by the drag
            // is drawn when the cursor put paint in move mode; otherwise the snapped rubber band
            // from getRectangle is drawn.
            if (drawing == true && m_DrawResizableRectangle == false)
            {
                if (CurrentMovingRectangle != Rectangle.Empty && m_IsRectangleMoving == true)
                {
                    g.DrawRectangle(penBlack, CurrentDrawingRect);
                }
                else
                {
                    g.DrawRectangle(pen, getRectangle());
                }
            }
        }

        /// <summary>
        /// Repoints the shared pen field instead of changing a colour, so penRed and penGreen keep
        /// their 2 px width.
        /// </summary>
        public void setPenColour(VideoRegionType RegionType)
        {
            if (RegionType == VideoRegionType.Exclusion)
            { pen = penRed; }
            else
            { pen = penGreen; }
        } 
    }
}
