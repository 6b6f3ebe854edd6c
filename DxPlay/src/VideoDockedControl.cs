/*
 * A WinForms user control laid over the video picture turns mouse input either into editable
 * overlay shapes or into camera commands, depending on mode flags that the host sets
 * (isMotionDetection, isPrivacyRegion, isCustomCameraSettings, isGeneral, isFocusZoom) and on the
 * zoom, pan/tilt and fisheye settings. Rectangles and lines live in the shared GridGenerator
 * oGrid, next to parallel property lists (Regions or shapeProperties) that stay index-aligned with
 * them. A left press selects or starts a shape, moves record the pointer, and a release commits
 * the result. Each paint renders an overlay bitmap and hands it to the VideoControl given through
 * setVideoDockedControl, so that call must come before any painting in a drawing mode. Outside the
 * drawing modes, clicks zoom the clip region, send timed pan/tilt requests, drive PTZ through a
 * 200 ms timer, or scroll and scale fisheye views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;
using DxPlay.Business;
using DxPlay.Repository;
using System.Diagnostics;
using Timer = System.Windows.Forms.Timer;
using System.Drawing.Text;


namespace DxPlay
{
    public class VideoDockedControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        public System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        public System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        /// <summary>
        /// Pens are created in the Load handler, not at construction, so any drawing before Load
        /// finds them null; pen itself is reassigned and recolored freely inside setCanvas.
        /// </summary>
        Pen penBlack;
        Pen penRed;
        Pen penWhite;
        Pen pen;
        Pen penGreen;
        Pen penResizeRec;
        /// <summary>
        /// Prefix that GetRegionName joins with a number to build names such as Region1; the loop
        /// there compares names against it without regard to case.
        /// </summary>
        public string REGION = "Region";
        public string DELETE_REGION = "Delete Region";
        public string DELETE_LINE = "Delete Line";
        public string DELETE_ARROW = "Delete Arrow";
        public string RESTORE_VALUES = "Restore Values";
        /// <summary>
        /// Values that the Restore Values menu item writes back into the selected region's
        /// Sensitivity and Threshold.
        /// </summary>
        public int RESTORE_DEFAULT_SENSITIVITY = 80;
        public int RESTORE_DEFAULT_THRESHHOLD = 20;
        /// <summary>
        /// Property name passed to DisablePropertyGridProperty to switch the IsActive entry of a
        /// property grid on or off.
        /// </summary>
        public string ISACTIVE_PROPERTY = "IsActive";
        /// <summary>
        /// Smallest width and height a rectangle can shrink to while its edges are dragged in
        /// SetDrawingRectangleSize.
        /// </summary>
        private const Int32 MINIMUM_WIDTH = 5;
        private const Int32 MINIMUM_HEIGHT = 5;
        /// <summary>
        /// startPos is where the left button went down and currentPos is the latest pointer
        /// position; moves and resizes use the difference currentPos minus startPos as the drag
        /// vector.
        /// </summary>
        Point startPos, currentPos;
        /// <summary>
        /// True while a left drag on a rectangle is in progress, either drawing a new one or
        /// editing the selected one; MouseMove and MouseUp branch on it, and MouseUp clears it.
        /// </summary>
        public bool drawing;
        /// <summary>
        /// The rectangle moving and resizing flags work as a pair. Both false (set by Draw_Click)
        /// means the next press draws a new rectangle; both true (set by Load, Select_Click and
        /// MouseUp) means a press hit-tests existing ones. setCanvas resets them from the current
        /// cursor on each paint.
        /// </summary>
        private bool m_IsRectangleMoving;
        private bool m_IsRectangleResizing;
        private bool m_IsLineMoving;
        private bool m_IsLineResizing;
        /// <summary>
        /// Line counterpart of drawing: set on a left press in line mode and cleared on release,
        /// after the line has been committed.
        /// </summary>
        private bool m_IsLineDrawing;
        private bool m_ShouldDrawLine;
        /// <summary>
        /// Speeds sent as the Pan and Tilt values of a hotspot move; the sign gives the direction,
        /// and the distance is carried by the duration.
        /// </summary>
        private int maxPanSpeed = 100;
        private int maxTiltSpeed = 100;
        public GridGenerator oGrid = new GridGenerator();
        private Configuration m_configuration;
        private ViewerSetting m_viewerSetting;
        public ContextMenuStrip cmRegionDrawMenu;
        private Viewer m_viewer;
        private bool m_DrawResizableRectangle;
        private bool m_IsRectangleDraw;
        /// <summary>
        /// Index of the selected shape in oGrid.rectangles or oGrid.lines, and in the matching
        /// Regions or shapeProperties entry; -1 means no selection.
        /// </summary>
        int m_CurrentRegionIndex;
        /// <summary>
        /// Which handle is being dragged. ChangeResizeCursor sets these on hover and MouseDown sets
        /// them on press; SetDrawingRectangleSize and SetDrawingLineSize read them.
        /// </summary>
        ResizeDirection CurrentResizeDirection;
        ResizePoint CurrentResizePoint;
        /// <summary>
        /// Both multipliers are set to 1 in Load and are passed to the GridGenerator snapping calls
        /// as the number of grid cells per snap step.
        /// </summary>
        int m_SnapToGridWidthMultiplier;
        int m_SnapToGridHeightMultiplier;
        /// <summary>
        /// Forwards to oGrid, so the grid's handle rectangles and this control share one selected
        /// rectangle; Rectangle.Empty means no rectangle is selected.
        /// </summary>
        Rectangle CurrentMovingRectangle { get { return oGrid.CurrentMovingRectangle; } set { oGrid.CurrentMovingRectangle = value; } }
        /// <summary>
        /// Selected line, or null when no line is selected.
        /// </summary>
        Line CurrentMovingLine;
        /// <summary>
        /// Resolution seen at the previous ChangeCurrentResolution call; that method reads it and
        /// then replaces it with the new one.
        /// </summary>
        Resolutions CurrentResolution;
        /// <summary>
        /// Receives the overlay bitmap after each paint. Most paint paths dereference it without a
        /// null check.
        /// </summary>
        VideoControl m_play;
        /// <summary>
        /// Format string with two placeholders, filled with the current region type and the type
        /// the menu item would switch to.
        /// </summary>
        public string CHANGE_REGION_TYPE = "Change Region Type from {0} to {1}";
        /// <summary>
        /// Context menus for right clicks are rebuilt on every click, and these fields hold the
        /// most recently built ones.
        /// </summary>
        private ContextMenu mnuContextMenu;
        private MenuItem mnuRestoreDefault;
        private MenuItem mnuDeleteRegion;
        private MenuItem mnuDeleteLine;
        private MenuItem mnuDeleteArrow;
        public bool isMotionDetection;
        public bool isGeneral;
        public bool isFocusZoom;
        public bool isSpecifiedRegion;
        public bool IsMouseMove = false;
        public bool isPrivacyRegion;
        public bool isFishEyeResolution;
        /// <summary>
        /// Color of the rubber-band rectangle shown while drawing: LawnGreen for an Inclusion
        /// region and Red for an Exclusion one. Both release paths reset it to LawnGreen.
        /// </summary>
        Color CurrentDrawingColor;
        System.Drawing.SolidBrush Brush;
        /// <summary>
        /// Right-hand limit for drags. It is loaded from oGrid.BITMAP_WIDTH on every left-drag move
        /// and, for rectangles, rounded up to the snap grid.
        /// </summary>
        int CheckWidth;
        public bool isCustomCameraSettings;
        private MenuItem mnuChangeRegionType;
        /// <summary>
        /// Timer that hides the privacy save label after a deletion; it raises its event on a
        /// thread-pool thread.
        /// </summary>
        private System.Timers.Timer time_Delete;
        /// <summary>
        /// At most one motion-detection popup is open at a time; every path that creates a new one
        /// closes the previous one first.
        /// </summary>
        private MDWindow m_mdWindow;
        /// <summary>
        /// Started on a left press in PTZ drive mode when mouse PTZ is allowed, and stopped in
        /// CursorUp. While it runs, each 200 ms tick sends a pan/tilt command.
        /// </summary>
        public Timer Mouse_timer;
        /// <summary>
        /// Cleared around the PTZ call in Mouse_timer_Tick, so a tick that arrives while that call
        /// is still running sends nothing.
        /// </summary>
        private bool IsRequestComplete = true;
        public bool isCameraSetting;
        private bool isCusrsurShow = true;
        /// <summary>
        /// True from a left press in a panorama or rectilinear fisheye view until release, or until
        /// the pointer leaves the tile where the press started.
        /// </summary>
        private bool IsFishEyeScrolling = false;
        private float iXScrollDistance;
        private float iYScrollDistance;
        Point FishEyeScrolling_Begin = new Point();
        Point FishEyeScrolling_Move = new Point();
        /// <summary>
        /// One-based tile number under the last fisheye press, from GetCurrentRegionByPoint; -1
        /// when no tile is selected.
        /// </summary>
        int iCurrentRegionSelected = -1;
        /// <summary>
        /// True between CursorDown and CursorUp; cursorPosition does nothing while it is set.
        /// </summary>
        public bool isMouseDown;
        /// <summary>
        /// centerPoint and traPoint are both stored 8 px up and to the left of the real point. For
        /// a 640 x 480 control, centerPoint is (312, 232). setMouseDirection adds the 8 back when
        /// it draws the direction line.
        /// </summary>
        public int centerX;
        public int centerY;
        public Point centerPoint;
        public Point traPoint;
        public Bitmap srcImage;
        public int defaultCursorDiff = 8;
        private float angle;

        // times of the last two hotspot pan/tilt clicks, which are allowed at most twice a second

        DateTime dateTimeFirstHotspotPanTilt;
        DateTime dateTimeSecondHotspotPanTilt;
        /// <summary>
        /// How many hotspot clicks are recorded in the throttle window: 0 for none yet, 1 when only
        /// the first time is valid, 2 when both times are valid.
        /// </summary>
        int timeHotspotPanTiltDone = 0;

        /// <summary>
        /// Disposing components also disposes cmRegionDrawMenu, because the menu was created with
        /// that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the right-click strip and wires every mouse, paint, key and size handler. Items 1
        /// and 2 are placed in the strip; items 3 and 4 are created with their click handlers but
        /// not added to it here. The control starts at 640 x 480.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoDockedControl));
            this.cmRegionDrawMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.cmRegionDrawMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmRegionDrawMenu
            // 
            this.cmRegionDrawMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2});
            this.cmRegionDrawMenu.Name = "contextMenuStrip1";
            this.cmRegionDrawMenu.Size = new System.Drawing.Size(153, 70);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem2.Image")));
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem2.Text = "Draw Region";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.Draw_Click);
            //
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem2.Image")));
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem3.Text = "Draw Line";
            this.toolStripMenuItem3.Click += new System.EventHandler(this.DrawLine_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem2.Image")));
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem4.Text = "Draw Arrow";
            this.toolStripMenuItem4.Click += new System.EventHandler(this.DrawArrow_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem1.Image")));
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem1.Text = "Select Region";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.Select_Click);
            // 
            // VideoDockedControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlText;
            this.Name = "VideoDockedControl";
            this.Size = new System.Drawing.Size(640, 480);
            this.Load += new System.EventHandler(this.VideoDockedControl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.VideoDockedControl_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.VideoDockedControl_MouseMove);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.VideoDockedControl_KeyUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.VideoDockedControl_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.VideoDockedControl_MouseUp);
            this.SizeChanged += new System.EventHandler(this.VideoDockedControl_SizeChanged);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.VideoDockedControl_MouseWheel);
            this.cmRegionDrawMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public bool IsRectangleMoving
        {
            get
            {
                return this.m_IsRectangleMoving;
            }
        }
        public bool IsRectangleResizing
        {
            get
            {
                return this.m_IsRectangleResizing;
            }
        }
        /// <summary>
        /// When true, Paint and setMouseDirection draw the centered dashed frame from setBMRCanvas.
        /// </summary>
        public bool IsRectangleDraw
        {
            set
            {
                this.m_IsRectangleDraw = value;
            }
            get
            {
                return this.m_IsRectangleDraw;
            }
        }

        /// <summary>
        /// The viewer must not be null: the Load handler reads its child controls without checking
        /// for null.
        /// </summary>
        public VideoDockedControl(Configuration config, ViewerSetting viewerSetting, Viewer viewer)
        {
            InitializeComponent();
            this.m_configuration = config;
            this.m_viewerSetting = viewerSetting;
            this.m_viewer = viewer;
            // This is a static switch: cross-thread checks are turned off for every control in the
            // process. time_Delete_Elapsed runs on a System.Timers thread and sets a label's Visible
            // directly.
            Control.CheckForIllegalCrossThreadCalls = false;

            // -1 marks that no fisheye tile is selected until the first press in a fisheye view.
            iCurrentRegionSelected = -1;
        }

        /// <summary>
        /// While the viewer is started and reports a frame rate above zero, the message with code
        /// 0x0014 is returned before base.WndProc, so its default handling does not run. In every
        /// other state, all messages reach the base class.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m_viewer != null && m_viewer.isStarted())
            {
                if (m_viewer.getFPS() > (float)0.0)
                {
                    if (m.Msg == 0x0014)
                    {
                        return;
                    }
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Creates the shape and property lists that every other handler indexes, so the mouse and
        /// paint handlers work only after Load. The moving flags start true, so the first press
        /// selects a shape rather than drawing one.
        /// </summary>
        private void VideoDockedControl_Load(object sender, EventArgs e)
        {
            m_SnapToGridWidthMultiplier = 1;
            m_SnapToGridHeightMultiplier = 1;
            m_IsRectangleMoving = true;
            m_IsLineMoving = true;
            oGrid.rectangles = new System.Collections.Generic.List<Rectangle>();
            oGrid.lines = new System.Collections.Generic.List<Line>();
            oGrid.Regions = new System.Collections.Generic.List<RegionProperties>();
            oGrid.shapeProperties = new System.Collections.Generic.List<ShapeProperties>();
            penBlack = new Pen(System.Drawing.Color.Black, 2);
            penGreen = new Pen(System.Drawing.Color.LawnGreen, 2);
            penRed = new Pen(System.Drawing.Color.Red, 2);
            penResizeRec = new Pen(System.Drawing.Color.Khaki, 2);
            pen = new Pen(Color.LawnGreen, 2);
            penBlack.Width = 2;
            penWhite = new Pen(Color.WhiteSmoke, 3);
            
            // DrawingProperties gets two callbacks: a change of Resolution in the property grid
            // runs ChangeCurrentResolution, which re-snaps every rectangle, and a grid redraw
            // request runs ReDrawSnapGrid.
            oGrid.CurrentDrawing = new DrawingProperties(DxPlay.Resolutions.EightByEight, new DrawingProperties.ChangeResolution(ChangeCurrentResolution), new DrawingProperties.DrawSnapGrid(ReDrawSnapGrid));

            // Each mode's property grid starts bound to a placeholder object and hidden or
            // disabled; MouseDown and MouseUp swap in the selected shape's object and show the
            // grid.
            m_viewer.ctrMotionDetection1.MyPropertyGrid.SelectedObject = oGrid.CurrentDrawing;
            m_viewer.ctrMotionDetection1.MyPropertyGrid.Visible = false;
            m_viewer.ctrMotionDetection1.gbSensitivity.Visible = false;
            m_viewer.ctrMotionDetection1.gbThreshold.Visible = false;
            CurrentDrawingColor = Color.LawnGreen;
            // A ShapeProperties with empty parameter values and the viewer's labels, shown
            // disabled in the general grid while nothing is selected. setLayout and the delete
            // handlers rebuild the same placeholder.
            ShapeProperties objshapeProperties = new ShapeProperties(m_viewer.ParamsPerShape, "", m_viewer.Param1DisplayName, m_viewer.Param1Description, "",
                                                                                m_viewer.Param2DisplayName, m_viewer.Param2Description, "",
                                                                                m_viewer.Param3DisplayName, m_viewer.Param3Description, "",
                                                                                m_viewer.Param4DisplayName, m_viewer.Param4Description, "",
                                                                                m_viewer.Param5DisplayName, m_viewer.Param5Description, "",
                                                                                m_viewer.Param6DisplayName, m_viewer.Param6Description, "",
                                                                                m_viewer.Param7DisplayName, m_viewer.Param7Description, "",
                                                                                m_viewer.Param8DisplayName, m_viewer.Param8Description);

            m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = objshapeProperties;
            m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = false;
            // The privacy editor object carries callbacks for color change, switching the current
            // region by name, toggling IsActive and checking for duplicate names. These callbacks
            // connect the privacy property grid to ChangeCurrentRegionColor, ReDrawRegion and
            // EnableChange.
            oGrid.PrivacyRegionDrawing = new PrivacyRegionProperties(RegionColor.Red, GetRegionName(), new PrivacyRegionProperties.ChangeRegionColor(ChangeCurrentRegionColor), new PrivacyRegionProperties.RegionChange(ReDrawRegion), new PrivacyRegionProperties.IsEnableChange(EnableChange), new PrivacyRegionProperties.CheckDuplicate(oGrid.CheckDuplicates));
            m_viewer.ctrPrivateRegion1.MyPropertyGrid.SelectedObject = oGrid.PrivacyRegionDrawing;
            m_viewer.ctrPrivateRegion1.PnlContent.Visible = false;
            m_viewer.ctrCustom1.MyPropertyGrid.SelectedObject = oGrid.CurrentDrawing;
            m_viewer.ctrCustom1.MyPropertyGrid.Visible = false;
            m_viewer.ctrPrivateRegion1.lblSavemsg.Visible = false;
            // The timer hides the "saved" label 10 s after a privacy region is deleted. time_Delete_Elapsed
            // stops it, so it fires once per deletion.
            time_Delete = new System.Timers.Timer(10000);
            time_Delete.Elapsed += new System.Timers.ElapsedEventHandler(time_Delete_Elapsed);
            // The stored PTZ zone lists exist only for PTZ cameras; GetRegionIndex, GetRegionName
            // and AddDefaultRegion check them for null before use.
            if (m_viewer.PTZCompebilities)
            {
                oGrid.PTZrectangles = new List<Rectangle>();
                oGrid.PTZRegions = new List<RegionProperties>();
            }
            // Computes the crosshair centre from the control size at Load time; Rotate recomputes
            // it on each pointer update.
            this.loadPictures();

            // The timer is only configured here; MouseDown starts it and CursorUp stops it.
            Mouse_timer = new Timer();
            Mouse_timer.Tick += new EventHandler(Mouse_timer_Tick);
            Mouse_timer.Interval = 200;
        }

        private void VideoDockedControl_SizeChanged(object sender, EventArgs e)
        {
        }

        private void VideoDockedControl_KeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Arms drawing of a new rectangle by clearing both moving and resizing flags, so the next
        /// left press in MouseDown starts a rubber band. The mode blocks are independent ifs, each
        /// with its own limit: 8 for motion detection or custom settings, MaxRectanglesAllowed for
        /// general, 4 for privacy, and 1 for focus zoom.
        /// </summary>
        private void Draw_Click(object sender, System.EventArgs e)
        {
            if (isMotionDetection || isCustomCameraSettings)
            {
                if (isCustomCameraSettings)
                {
                    m_viewer.ctrCustom1.Location = new Point(m_viewerSetting.DefaultSize.Width, m_viewer.ctrCustom1.Location.Y);
                }
                if (oGrid.rectangles.Count < 8)
                {
                    // The preview color follows the type the new region will get: once four
                    // Inclusion regions exist, SetNewRegionType returns Exclusion and the rubber
                    // band turns red.
                    if (SetNewRegionType() == VideoRegionType.Inclusion)
                    {
                        CurrentDrawingColor = Color.LawnGreen;
                    }
                    else
                    {
                        CurrentDrawingColor = Color.Red;
                    }
                    m_IsRectangleMoving = m_IsRectangleResizing = false;
                    CallOnPaint(true);
                }
                else
                {
                    MessageBox.Show("Maximum 8 regions allowed (4 Inclusion and 4 Exclusion)", "Calranex Camera UI Control", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            if (isGeneral)
            {
                if (oGrid.rectangles.Count < m_viewer.MaxRectanglesAllowed)
                {
                    m_IsRectangleMoving = m_IsRectangleResizing = false;
                    CallOnPaint(true);
                }
                else
                {
                    MessageBox.Show(string.Format("Maximum {0} regions can be drawn.", m_viewer.MaxRectanglesAllowed), "Calranex Camera UI Control");
                }
            }
            if (isPrivacyRegion)
            {
                if (oGrid.rectangles.Count < 4)
                {
                    if (SetNewRegionType() == VideoRegionType.Inclusion)
                    {
                        CurrentDrawingColor = Color.LawnGreen;
                    }
                    else
                    {
                        CurrentDrawingColor = Color.Red;
                    }
                    m_IsRectangleMoving = m_IsRectangleResizing = false;
                    CallOnPaint(true);
                }
                else
                {
                    MessageBox.Show("Maximum 4 regions allowed", "Calranex Camera UI Control", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            if (isFocusZoom)
            {
                if (oGrid.rectangles.Count == 0)
                {
                    m_IsRectangleMoving = m_IsRectangleResizing = false;
                    CallOnPaint(true);
                }
                else
                {
                    MessageBox.Show("Only one specific region allowed for Auto Focus", "Calranex Camera UI Control", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Clearing the line flags makes the next left press in MouseDown start a new line, since
        /// that branch sets m_IsLineDrawing when neither flag is set.
        /// </summary>
        private void DrawLine_Click(object sender, System.EventArgs e)
        {
            if (isGeneral)
            {
                if (oGrid.lines.Count < m_viewer.MaxLinesAllowed || oGrid.lines.Count < m_viewer.MaxArrowsAllowed)
                {
                    m_ShouldDrawLine = true;
                    m_IsLineMoving = m_IsLineResizing = false;
                    CallOnPaint(true);
                    return;
                }
                else
                {
                    MessageBox.Show(string.Format("Maximum {0} lines can be drawn.", m_viewer.MaxLinesAllowed), "Calranex Camera UI Control");
                }
            }
        }
       
        /// <summary>
        /// Same arming as DrawLine_Click, limited by MaxArrowsAllowed; arrows are stored in
        /// oGrid.lines and are told apart from plain lines only when they are drawn.
        /// </summary>
        private void DrawArrow_Click(object sender, System.EventArgs e)
        {
            if (isGeneral)
            {
                if (oGrid.lines.Count < m_viewer.MaxArrowsAllowed)
                {
                    m_ShouldDrawLine = true;
                    m_IsLineMoving = m_IsLineResizing = false;
                    CallOnPaint(true);
                    return;
                }
                else
                {
                    MessageBox.Show(string.Format("Maximum {0} arrows can be drawn.", m_viewer.MaxArrowsAllowed), "Calranex Camera UI Control");
                }
            }
        }
       
        /// <summary>
        /// Puts the control back into hit-test mode with nothing selected, so the next press picks
        /// an existing rectangle instead of drawing one.
        /// </summary>
        private void Select_Click(object sender, System.EventArgs e)
        {
            m_IsRectangleMoving = m_IsRectangleResizing = true;
            CurrentMovingRectangle = System.Drawing.Rectangle.Empty;
            CallOnPaint(true);
        }

        /// <summary>
        /// Wheel zoom applies only to rectilinear fisheye views. Only a delta of exactly 120 or
        /// -120 sends a scale step of +1 or -1; any other delta, such as 60 or 240 in one event,
        /// sends nothing.
        /// </summary>
        private void VideoDockedControl_MouseWheel(object sender, MouseEventArgs e)
        {
            if (m_viewer != null && m_configuration.IsFishEyeCamera)
            {
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR
                    || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R
                    || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R
                     || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                {
                    if (120 == e.Delta)
                    {
                        m_viewer.SendFisheyeScaleValues(1);
                    }
                    else if (-120 == e.Delta)
                    {
                        m_viewer.SendFisheyeScaleValues(-1);
                    }
                }
            }
        }
  
        /// <summary>
        /// The left button is dispatched in a fixed order: zoom only cycles the clip zoom, pan/tilt
        /// only sends a hotspot move, any drawing mode or a fisheye camera selects, draws or starts
        /// a scroll, and otherwise PTZ drive mode starts. The right button opens context menus and
        /// the motion-detection popup; the middle button can end PTZ drive.
        /// </summary>
        private void VideoDockedControl_MouseDown(object sender, MouseEventArgs e)
        {
                int panDuration, tiltDuration;
                bool isZoom = m_viewerSetting.IsZoom;
                bool isPanTilt = m_viewerSetting.IsPanTilt;
                bool isMD = m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled;
                bool isMDFullscreen = m_viewerSetting.MotionDetectionSettings.MotionDetectionFullscreen;
                int ZoomConstant = m_viewerSetting.ZoomConstant;
                // Hotspot scaling constants: the horizontal and vertical range factors, the two
                // speed factors (halved with integer division to 21 and 12), and the number of
                // zoom steps in the clip-zoom cycle.
                double Zoom_PanTilt_Max_h = 12.5;  // + 12.5 Pan,  -12.5 Pan
                double Zoom_PanTilt_Max_v = 38;  // + 38 Tilt,  -38 Tilt
                int MaxValue_PanSpeed = 43;
                int MaxValue_TilSpeed = 25;
                int InnerZoomRange = 6;
                int ZoomShownTime = 0;
                if (e.Button == MouseButtons.Left)
                {
                    if (isZoom && !isPanTilt)
                    {
                        // ZoomCount cycles 0, 1, 2, 3, 4, 5 and then back to 0. The click point is
                        // passed in normalized form: X = 320 on a 640 px wide control gives 0.5.
                        m_viewerSetting.ZoomCount = (m_viewerSetting.ZoomCount + 1) % InnerZoomRange;
                        if (m_viewer != null)
                        {
                            m_viewer.setClipRegion(new PointF((float)e.X / (float)Width, (float)e.Y / (float)Height), m_viewerSetting.ZoomCount);
                        }
                    }
                    else if (isPanTilt && !isZoom)
                    {
                        #region

                        // Throttle: a click is recorded as the first time; a second click within
                        // 1000 ms becomes the second time. In state 2, a click less than 1000 ms
                        // after the first time is rejected. Otherwise the window slides forward or
                        // starts over. Clicks at 0, 400 and 900 ms reject the third; clicks at 0,
                        // 400 and 1200 ms keep 400 and 1200, and a further click at 1300 is
                        // rejected.
                        if (timeHotspotPanTiltDone == 0) { dateTimeFirstHotspotPanTilt = DateTime.Now; timeHotspotPanTiltDone = 1; }
                        else if (timeHotspotPanTiltDone == 1)
                        {
                            TimeSpan tsTemp = (DateTime.Now).Subtract(dateTimeFirstHotspotPanTilt);
                            if (tsTemp.TotalMilliseconds > 1000)
                            {
                                dateTimeFirstHotspotPanTilt = DateTime.Now; timeHotspotPanTiltDone = 1;
                                Console.WriteLine("Reset First Point, ts = " + tsTemp.TotalMilliseconds.ToString());
                            }
                            else
                            {
                                dateTimeSecondHotspotPanTilt = DateTime.Now;
                                timeHotspotPanTiltDone = 2;
                                Console.WriteLine("Set Second Point, ts = " + tsTemp.TotalMilliseconds.ToString());
                            }
                        }
                        else if (timeHotspotPanTiltDone == 2)
                        {
                                // The third click is measured against the first time. Only after
                                // that gap exceeds 1000 ms is the second time checked, to choose
                                // between starting over and sliding the window.
                                TimeSpan tsTemp = (DateTime.Now).Subtract(dateTimeFirstHotspotPanTilt);
                                if (tsTemp.TotalMilliseconds > 1000)
                                {
                                    tsTemp = (DateTime.Now).Subtract(dateTimeSecondHotspotPanTilt);
                                    if (tsTemp.TotalMilliseconds > 1000)
                                    {
                                        dateTimeFirstHotspotPanTilt = dateTimeSecondHotspotPanTilt = DateTime.Now; timeHotspotPanTiltDone = 1;
                                        Console.WriteLine("Reset First Point, ts = " + tsTemp.TotalMilliseconds.ToString());
                                    }
                                    else
                                    {
                                        dateTimeFirstHotspotPanTilt = dateTimeSecondHotspotPanTilt;
                                        dateTimeSecondHotspotPanTilt = DateTime.Now; timeHotspotPanTiltDone = 2;
                                        Console.WriteLine("Set Second Point As First Point, ts = " + tsTemp.TotalMilliseconds.ToString());
                                    }
                                }

                            else
                            {
                                Console.WriteLine(
                                    "Hotspot Pan/Tilt: It's only allowed to click twice a second");
                                return;          
                            }
                        }

                        #endregion  

                        PTZData PTZData_PanTilt = new PTZData();
                        // The duration grows with the distance from the centre, as a double that
                        // is truncated to int. For Width 640 and a click at X = 480: 12.5 * 160 /
                        // 320 * 21 = 131.25, giving 131 ms to the right. X = 0 gives -262. Tilt
                        // inverts Y: for Height 480, Y = 0 gives 38 * 240 / 240 * 12 = 456.
                        panDuration = (int)( Zoom_PanTilt_Max_h * ( e.X - Width/2) / (Width/2) * (MaxValue_PanSpeed / 2));
                        tiltDuration = (int)( Zoom_PanTilt_Max_v * (-e.Y + Height/2) / (Height/2) * (MaxValue_TilSpeed / 2));

                        // The sign of the duration selects the direction of the fixed speed, and
                        // its absolute value is sent as the duration. A click exactly on the
                        // centre column gives 0, leaves Pan unassigned and still sends the
                        // request.
                        if( panDuration>0)
                        {
                            PTZData_PanTilt.Pan = maxPanSpeed.ToString();
                            PTZData_PanTilt.Momentary.Duration = panDuration.ToString();
                        }
                        else if( panDuration<0)
                        {
                            PTZData_PanTilt.Pan = (-maxPanSpeed).ToString();
                            PTZData_PanTilt.Momentary.Duration = Math.Abs(panDuration).ToString();
                        }
                        m_configuration.sendPanTiltHTTPSrequest(PTZData_PanTilt);
                        // The UI thread sleeps for the pan duration, for example 131 ms, before
                        // the tilt request is built. Pan and Duration are then cleared, so the
                        // second request carries tilt only.
                        Thread.Sleep(Math.Abs(panDuration));            
                        PTZData_PanTilt.Pan = "";
                        PTZData_PanTilt.Momentary.Duration = "";

                        if( tiltDuration>0)
                        {
                            PTZData_PanTilt.Tilt = maxTiltSpeed.ToString();
                            PTZData_PanTilt.Momentary.Duration = tiltDuration.ToString();
                        }
                        else if( tiltDuration<0)
                        {
                            PTZData_PanTilt.Tilt = (-maxTiltSpeed).ToString();
                            PTZData_PanTilt.Momentary.Duration = Math.Abs(tiltDuration).ToString();
                        }
                        m_configuration.sendPanTiltHTTPSrequest(PTZData_PanTilt);
                        Thread.Sleep(Math.Abs(tiltDuration));
                    }
                    else if (isMotionDetection || isFocusZoom || isPrivacyRegion || isCustomCameraSettings || isGeneral || m_configuration.IsFishEyeCamera)
                    {
                        ViewerSetting viewerSetting = m_viewerSetting;
                        if (m_mdWindow != null)
                        {
                            m_mdWindow.Close();
                        }
                        // ZoomShownTime is 0, so shape editing and fisheye scrolling run only
                        // while the clip zoom is at step 0; a press at any other zoom step does
                        // nothing here.
                        if (viewerSetting.ZoomCount != ZoomShownTime)
                        {
                            return;
                        }
                        try
                        {


                            bool IsRecFound = false, IsLineFound = false;
                            // Both positions are reset to the press point, so a release without
                            // any move computes a zero drag vector.
                            currentPos = startPos = e.Location;
                            // Cleared on every press and set again only when a shape is hit;
                            // setCanvas skips drawing the selected shape while it is false.
                            m_DrawResizableRectangle = false;
                            // General mode with lines or arrows allowed edits lines here; all
                            // other cases edit rectangles. In general mode with lines allowed,
                            // rectangles are therefore not hit-tested.
                            if (isGeneral && (m_viewer.MaxLinesAllowed > 0 || m_viewer.MaxArrowsAllowed > 0))
                            {
                                if (!m_IsLineMoving && !m_IsLineResizing)
                                {
                                    m_IsLineDrawing = true;
                                    // A new line may start over the selected one; the Hand or
                                    // sizing cursor left there would turn it into a move in setCanvas.
                                    this.Cursor = System.Windows.Forms.Cursors.Default;
                                }
                                else
                                {
                                    // A cursor other than Default or Hand was set by
                                    // ChangeResizeCursor while hovering over a handle, so this
                                    // press grabs an endpoint of the selected line.
                                    if (this.Cursor != System.Windows.Forms.Cursors.Default && this.Cursor != System.Windows.Forms.Cursors.Hand)
                                    {
                                        // setCanvas writes the dragged line back into oGrid.lines
                                        // at the current index, so the selection is refreshed from
                                        // the list before the loop below matches it with ==.
                                        if (CurrentMovingLine != null && m_IsLineResizing && m_CurrentRegionIndex != -1 && m_CurrentRegionIndex < oGrid.shapeProperties.Count)
                                        {
                                            CurrentMovingLine = oGrid.lines[m_CurrentRegionIndex];
                                        }
                                        for (int i = 0; i < oGrid.lines.Count; i++)
                                        {

                                            if (CurrentMovingLine == oGrid.lines[i])
                                            {
                                                // START and END are the endpoint handle rectangles
                                                // from the last DrawLineResizeRectangles call. A
                                                // press on the line away from both gives
                                                // ResizePoint.None, which drags the whole line.
                                                if (oGrid.START.Contains(e.Location))
                                                {
                                                    CurrentResizePoint = ResizePoint.Start;
                                                }
                                                else if (oGrid.END.Contains(e.Location))
                                                {
                                                    CurrentResizePoint = ResizePoint.End;
                                                }
                                                else
                                                {
                                                    CurrentResizePoint = ResizePoint.None;
                                                }
                                                m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = oGrid.shapeProperties[i];
                                                m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                                                if (m_viewer.ParamsPerShape > 0)
                                                {
                                                    // Whenever shapes carry parameters, the viewer width
                                                    // is set to 940 each time a shape is selected.
                                                    m_viewer.Width = 940;
                                                }
                                                m_DrawResizableRectangle = true;
                                                m_IsLineDrawing = true;
                                                IsLineFound = true;
                                                m_CurrentRegionIndex = i;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With a Default or Hand cursor the press hit-tests the
                                        // lines in list order, and the first line that contains
                                        // the point is selected.
                                        for (int i = 0; i < oGrid.lines.Count; i++)
                                        {
                                            if ((oGrid.lines[i].PointInObject(e.Location)))
                                            {
                                                // The hit line is taken unless it is already
                                                // selected, resizing is on and the index is valid.
                                                // In that case IsLineFound stays false, and the
                                                // block below clears the selection.
                                                if ((CurrentMovingLine == null) || !m_IsLineResizing ||
                                                (m_CurrentRegionIndex == -1 || m_CurrentRegionIndex >= oGrid.shapeProperties.Count || CurrentMovingLine != oGrid.lines[i]))
                                                {
                                                    CurrentMovingLine = oGrid.lines[i];
                                                    m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = oGrid.shapeProperties[i];
                                                    m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                                                    if (m_viewer.ParamsPerShape > 0)
                                                    {
                                                        m_viewer.Width = 940;
                                                    }
                                                    m_DrawResizableRectangle = true;
                                                    // The Hand cursor is how later code knows this is a
                                                    // move: setCanvas turns it into m_IsLineMoving, and
                                                    // SetDrawingLineSize translates both ends.
                                                    this.Cursor = System.Windows.Forms.Cursors.Hand;
                                                    m_IsLineDrawing = true;
                                                    IsLineFound = true;
                                                    m_CurrentRegionIndex = i;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // A press away from every line disables the general grid and
                                    // clears the selection, the cursor and the index through
                                    // setLayout.
                                    if (IsLineFound == false)
                                    {
                                        m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = false;
                                        setLayout();
                                    }
                                    else
                                    {
                                        m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                                    }
                                }
                            }
                            else
                            {

                                // Both flags false means Draw_Click armed drawing: the press
                                // starts a new rubber-band rectangle at startPos.
                                if (!m_IsRectangleMoving && !m_IsRectangleResizing)
                                {
                                    drawing = true;
                                    this.Cursor = System.Windows.Forms.Cursors.Default;
                                }
                                else
                                {
                                    if (this.Cursor != System.Windows.Forms.Cursors.Default && this.Cursor != System.Windows.Forms.Cursors.Hand)
                                    {
                                        // As with lines, the selection is refreshed from the list
                                        // by index; in general mode the index is checked against
                                        // shapeProperties, otherwise against Regions.
                                        if (CurrentMovingRectangle != System.Drawing.Rectangle.Empty && m_IsRectangleResizing && m_CurrentRegionIndex != -1)
                                        {
                                            if (isGeneral && m_CurrentRegionIndex < oGrid.shapeProperties.Count)
                                            {
                                                CurrentMovingRectangle = oGrid.rectangles[m_CurrentRegionIndex];
                                            }
                                            else if (m_CurrentRegionIndex < oGrid.Regions.Count)
                                            {
                                                CurrentMovingRectangle = oGrid.rectangles[m_CurrentRegionIndex];
                                            }
                                        }
                                        for (int i = 0; i < oGrid.rectangles.Count; i++)
                                        {
                                            // Rectangle is a value type, so == compares position
                                            // and size; if two stored rectangles are identical,
                                            // the first one in the list is taken.
                                            if (CurrentMovingRectangle == oGrid.rectangles[i])
                                            {
                                                // The handles are tested in a fixed order: NW, N,
                                                // NE, E, SE, S, SW, W. A press inside the rectangle
                                                // but on no handle, or outside it, gives
                                                // ResizeDirection.None, which
                                                // SetDrawingRectangleSize treats as a move.
                                                if (oGrid.NW.Contains(e.Location))
                                                {
                                                    CurrentResizeDirection = ResizeDirection.NorthWest;
                                                }
                                                else if (oGrid.N.Contains(e.Location))
                                                {
                                                    CurrentResizeDirection = ResizeDirection.North;
                                                }
                                                else if (oGrid.NE.Contains(e.Location))
                                                {
                                                    CurrentResizeDirection = ResizeDirection.NorthEast;
                                                }
                                                else if (oGrid.E.Contains(e.Location))
                                                {
                                                    CurrentResizeDirection = ResizeDirection.East;
                                                }
                                                else if (oGrid.SE.Contains(e.Location))
                                                {
                                                    CurrentResizeDirection = ResizeDirection.SouthEast;
                                                }
                                                else if (oGrid.S.Contains(e.Location))
                                                {
                                                    CurrentResizeDirection = ResizeDirection.South;
                                                }
                                                else if (oGrid.SW.Contains(e.Location))
                                                {
                                                    CurrentResizeDirection = ResizeDirection.SouthWest;
                                                }
                                                else if (oGrid.W.Contains(e.Location))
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

                                                // The property grid of the active mode is bound to
                                                // the selected region's object; privacy mode keeps
                                                // its single editor object and only enables
                                                // IsActive.
                                                if (isPrivacyRegion)
                                                {
                                                    m_viewer.ctrPrivateRegion1.DisablePropertyGridProperty(this.oGrid.PrivacyRegionDrawing, ISACTIVE_PROPERTY, false);
                                                    m_viewer.ctrPrivateRegion1.MyPropertyGrid.SelectedObject = this.oGrid.PrivacyRegionDrawing;

                                                }
                                                else if (isCustomCameraSettings)
                                                {
                                                    m_viewer.ctrCustom1.MyPropertyGrid.SelectedObject = this.oGrid.Regions[i];
                                                    BrowsableChange(i);
                                                }
                                                else if (isMotionDetection)
                                                {
                                                    m_viewer.ctrMotionDetection1.MyPropertyGrid.SelectedObject = this.oGrid.Regions[i];
                                                    BrowsableChange(i);
                                                }
                                                else if (isGeneral)
                                                {
                                                    m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = this.oGrid.shapeProperties[i];
                                                    m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                                                    if (m_viewer.ParamsPerShape > 0)
                                                    {
                                                        m_viewer.Width = 940;
                                                    }
                                                }
                                                m_DrawResizableRectangle = true;
                                                drawing = true;
                                                IsRecFound = true;
                                                m_CurrentRegionIndex = i;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A Default or Hand cursor hit-tests the rectangles in
                                        // list order. MouseUp moves each edited rectangle to the
                                        // end of the list, so the oldest unedited one that
                                        // contains the point wins.
                                        for (int i = 0; i < oGrid.rectangles.Count; i++)
                                        {
                                            if (oGrid.rectangles[i].Contains(e.Location))
                                            {
                                                // The same rule as for lines: an already selected
                                                // rectangle in resize state is not re-selected, so
                                                // the press falls through to deselect. The index
                                                // check accepts shapeProperties bounds only in
                                                // general mode.
                                                if ((CurrentMovingRectangle == Rectangle.Empty) || !m_IsRectangleResizing ||
                                                (m_CurrentRegionIndex == -1 || (m_CurrentRegionIndex >= oGrid.Regions.Count && (!isGeneral || m_CurrentRegionIndex >= oGrid.shapeProperties.Count)) || CurrentMovingRectangle != oGrid.rectangles[i]))
                                                {
                                                    CurrentMovingRectangle = oGrid.rectangles[i];
                                                    if (isPrivacyRegion)
                                                    {
                                                        m_viewer.ctrPrivateRegion1.DisablePropertyGridProperty(this.oGrid.PrivacyRegionDrawing, ISACTIVE_PROPERTY, false);
                                                        m_viewer.ctrPrivateRegion1.MyPropertyGrid.SelectedObject = this.oGrid.PrivacyRegionDrawing;
                                                    }
                                                    else if (isCustomCameraSettings)
                                                    {
                                                        m_viewer.ctrCustom1.MyPropertyGrid.SelectedObject = this.oGrid.Regions[i];
                                                        m_viewer.ctrCustom1.Location = new Point(m_viewerSetting.DefaultSize.Width, m_viewer.ctrCustom1.Location.Y);
                                                        BrowsableChange(i);
                                                    }
                                                    else if (isMotionDetection)
                                                    {
                                                        m_viewer.ctrMotionDetection1.MyPropertyGrid.SelectedObject = this.oGrid.Regions[i];
                                                        BrowsableChange(i);
                                                    }
                                                    else if (isGeneral)
                                                    {
                                                        m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = this.oGrid.shapeProperties[i];
                                                        m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                                                        if (m_viewer.ParamsPerShape > 0)
                                                        {
                                                            m_viewer.Width = 940;
                                                        }
                                                    }
                                                    m_DrawResizableRectangle = true;
                                                    this.Cursor = System.Windows.Forms.Cursors.Hand;
                                                    drawing = true;
                                                    IsRecFound = true;
                                                    m_CurrentRegionIndex = i;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // No rectangle was hit: the panels of the active mode are
                                    // hidden and setLayout clears the selection.
                                    if (IsRecFound == false)
                                    {
                                        if (isPrivacyRegion)
                                        {
                                            m_viewer.ctrPrivateRegion1.DisablePropertyGridProperty(this.oGrid.PrivacyRegionDrawing, ISACTIVE_PROPERTY, true);
                                            m_viewer.ctrPrivateRegion1.PnlContent.Visible = false;
                                        }
                                        else if (isCustomCameraSettings)
                                        {
                                            m_viewer.isCustomRegionDraw = false;
                                            m_viewer.ctrCustom1.MyPropertyGrid.Visible = false;
                                        }
                                        else if (isMotionDetection)
                                        {
                                            m_viewer.ctrMotionDetection1.MyPropertyGrid.Visible = false;
                                            m_viewer.ctrMotionDetection1.gbSensitivity.Visible = false;
                                            m_viewer.ctrMotionDetection1.gbThreshold.Visible = false;
                                        }
                                        else if (isGeneral)
                                        {
                                            m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = false;
                                        }
                                        setLayout();
                                    }
                                    else
                                    {
                                        if (isPrivacyRegion)
                                        {
                                            m_viewer.ctrPrivateRegion1.PnlContent.Visible = true;
                                            // The privacy editor is pointed at the hit region by
                                            // name only when the name differs, and then its
                                            // IsActive is copied from the stored region.
                                            if (oGrid.PrivacyRegionDrawing.CurrentRegion.ToString() != oGrid.Regions[m_CurrentRegionIndex].Name)
                                            {
                                                oGrid.PrivacyRegionDrawing.CurrentRegion = oGrid.Regions[m_CurrentRegionIndex].Name;
                                            }
                                            oGrid.PrivacyRegionDrawing.IsActive = oGrid.Regions[m_CurrentRegionIndex].IsActive;
                                        }
                                        else if (isCustomCameraSettings)
                                        {
                                            m_viewer.isCustomRegionDraw = true;
                                            m_viewer.ctrCustom1.MyPropertyGrid.Visible = true;
                                        }
                                        else if (isMotionDetection)
                                        {
                                            m_viewer.ctrMotionDetection1.MyPropertyGrid.Visible = true;
                                            m_viewer.ctrMotionDetection1.gbSensitivity.Visible = true;
                                            m_viewer.ctrMotionDetection1.gbThreshold.Visible = true;
                                        }
                                        else if (isGeneral)
                                        {
                                            m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                                        }
                                    }
                                }
                            }

                            // In panorama and rectilinear fisheye views, the press records the
                            // tile under the pointer, reports it to the viewer and starts scroll
                            // tracking from this point.
                            if (m_configuration.IsFishEyeCamera)
                            {
                                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.NORMAL_PANORAMA
                                    || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.DUAL_PANORAMA
                                    || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR
                                    || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R
                                    || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R
                                     || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                                {
                                    iCurrentRegionSelected = GetCurrentRegionByPoint(new Point(e.X, e.Y));
                                    m_viewer.SetCurrentRegion(iCurrentRegionSelected);
                                    IsFishEyeScrolling = true;
                                    FishEyeScrolling_Begin = new Point(e.X, e.Y);
                                }
                            }
                            CallOnPaint(true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message + " Details: " + ex.InnerException, "Error");
                            DebugLog.generateLog("VideoDockedControl::MouseDown", ex.Message + " " + ex.StackTrace);
                        }
                    }
                    else if (m_viewer.PTZCompebilities && !this.isCameraSetting && !m_viewer.isStopRequestSend)
                    {
                        CursorDown();
                        if (m_viewer.IsPTZUsingMouseAllowed)
                        {
                            Mouse_timer.Start();
                        }
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    if (isMotionDetection || isSpecifiedRegion || isPrivacyRegion || isCustomCameraSettings || isGeneral)
                    {
                        // Outside motion-detection fullscreen, a right click first offers shape
                        // menus and then may open the motion-detection popup for the clicked tile.
                        if (!isMDFullscreen)
                        {
                            bool isRectangleHandled = false;
                            // A rectangle context menu needs a selected rectangle in move or
                            // resize state. A click inside it builds the menu; a click outside
                            // clears the selection. Privacy mode on a PTZ camera gets no delete
                            // item.
                            if (CurrentMovingRectangle != Rectangle.Empty)
                            {
                                if (m_IsRectangleMoving || m_IsRectangleResizing)
                                {
                                    isRectangleHandled = true;
                                    if (CurrentMovingRectangle.Contains(e.Location) &&
                                        (isMotionDetection || isCustomCameraSettings || isGeneral || (isPrivacyRegion && m_viewer.PTZCompebilities == false)))
                                    {
                                        mnuContextMenu = new ContextMenu();
                                        mnuDeleteRegion = new MenuItem("mnuDeleteRegion");
                                        mnuDeleteRegion.Text = DELETE_REGION;
                                        mnuDeleteRegion.Click += new EventHandler(mnuDeleteRegion_Click);
                                        mnuContextMenu.MenuItems.Add(mnuDeleteRegion);
                                        // After the mode filter above, only motion-detection mode
                                        // reaches this item, so Restore Values appears only there.
                                        if (!isFocusZoom && !isPrivacyRegion && !isCustomCameraSettings && !isGeneral)
                                        {
                                            mnuRestoreDefault = new MenuItem("mnuRestoreDefault");
                                            mnuRestoreDefault.Text = RESTORE_VALUES;
                                            mnuRestoreDefault.Click += new EventHandler(mnuRestoreDefault_Click);
                                            mnuContextMenu.MenuItems.Add(mnuRestoreDefault);
                                        }
                                        // Custom settings mode can flip the selected region
                                        // between Inclusion and Exclusion; the item text names the
                                        // current type first.
                                        if (isCustomCameraSettings)
                                        {
                                            mnuChangeRegionType = new MenuItem("mnuChangeRegionType");
                                            if (oGrid.Regions[m_CurrentRegionIndex].RegionType == VideoRegionType.Inclusion)
                                            {
                                                mnuChangeRegionType.Text = string.Format(CHANGE_REGION_TYPE, VideoRegionType.Inclusion.ToString(), VideoRegionType.Exclusion.ToString());
                                            }
                                            else
                                            {
                                                mnuChangeRegionType.Text = string.Format(CHANGE_REGION_TYPE, VideoRegionType.Exclusion.ToString(), VideoRegionType.Inclusion.ToString());
                                            }
                                            mnuChangeRegionType.Click += new EventHandler(mnuChangeRegionType_Click);
                                            mnuContextMenu.MenuItems.Add(mnuChangeRegionType);
                                        }
                                        mnuContextMenu.Show(this, new Point(e.X, e.Y));
                                    }
                                    else
                                    {
                                        setLayout();
                                        CallOnPaint(true);
                                    }
                                }
                            }
                            // Lines are considered only when no rectangle handled the click.
                            if (!isRectangleHandled && CurrentMovingLine != null)
                            {
                                if (m_IsLineMoving || m_IsLineResizing)
                                {
                                    if (CurrentMovingLine.PointInObject(e.Location) && isGeneral)
                                    {
                                        mnuContextMenu = new ContextMenu();
                                        // When arrows are allowed only Delete Arrow is offered,
                                        // otherwise Delete Line; both handlers remove the selected
                                        // entry from oGrid.lines and shapeProperties.
                                        if (m_viewer.MaxArrowsAllowed > 0)
                                        {
                                            mnuDeleteArrow = new MenuItem("mnuDeleteArrow");
                                            mnuDeleteArrow.Text = DELETE_ARROW;
                                            mnuDeleteArrow.Click += new EventHandler(mnuDeleteArrow_Click);
                                            mnuContextMenu.MenuItems.Add(mnuDeleteArrow);
                                        }
                                        else if (m_viewer.MaxLinesAllowed > 0)
                                        {
                                            mnuDeleteLine = new MenuItem("mnuDeleteLine");
                                            mnuDeleteLine.Text = DELETE_LINE;
                                            mnuDeleteLine.Click += new EventHandler(mnuDeleteLine_Click);
                                            mnuContextMenu.MenuItems.Add(mnuDeleteLine);
                                        }
                                        mnuContextMenu.Show(this, new Point(e.X, e.Y));
                                    }
                                    else
                                    {
                                        setLayout();
                                        CallOnPaint(true);
                                    }
                                }
                            }
                            // Runs on every right click in these modes, including after a menu has
                            // been shown; the popup opens at the click point when the tile lies in
                            // a motion region.
                            bool validation = checkClickedPointValidated(e.Location);

                            if (validation)
                            {
                                if (m_mdWindow != null)
                                {
                                    m_mdWindow.Close();
                                }
                                m_mdWindow = new MDWindow(m_viewerSetting);
                                m_mdWindow.Show();                          
                                m_mdWindow.Location = this.PointToScreen(e.Location);
                            }
                        }
                        else
                        {
                            // In motion-detection fullscreen, a right click always opens the
                            // popup, with ClickedRegion set to 0.
                            m_viewerSetting.MotionDetectionSettings.ClickedRegion = 0;
                            if (m_mdWindow != null)
                            {
                                m_mdWindow.Close();
                            }
                            m_mdWindow = new MDWindow(m_viewerSetting);
                            m_mdWindow.Show();
                            m_mdWindow.Location = this.PointToScreen(e.Location);
                        }
                    }

                    // In PTZ drive mode, with no drawing mode and no zoom-only or pan/tilt-only
                    // state, a right click ends the drive through CursorUp.
                    if (!(isZoom && !isPanTilt) &&
                        !(isPanTilt && !isZoom) && 
                        !isMotionDetection && !isFocusZoom && !isPrivacyRegion && !isCustomCameraSettings && m_viewer.PTZCompebilities)
                    {
                        CursorUp();
                    }
         
                }
                else if (e.Button == MouseButtons.Middle)
                {
                    if (!(isZoom && !isPanTilt) &&
                        !(isPanTilt && !isZoom) &&
                        !isMotionDetection && !isFocusZoom && !isPrivacyRegion && !isCustomCameraSettings && m_viewer.PTZCompebilities)
                    {
                        CursorUp();
                    }
                }
        }

        /// <summary>
        /// With the left button held, the handler updates the line drag, the rectangle drag or the
        /// fisheye scroll. With no button, it only updates the hover cursor over the selected
        /// shape. In no mode on a non-fisheye camera, it also refreshes the PTZ direction arrow.
        /// </summary>
        private void VideoDockedControl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // IsMouseMove is reset on each event and set only when this move is accepted;
                // setCanvas draws the dragged preview only while it is true.
                IsMouseMove = false;
                if (e.Button == MouseButtons.Left)
                {
                    if (m_IsLineDrawing)
                    {
                        // Whole-line moves (Hand or Default cursor) are always accepted. An
                        // endpoint drag is accepted only inside 0..CheckWidth horizontally and
                        // 0..Height vertically.
                        CheckWidth = oGrid.BITMAP_WIDTH;
                        currentPos = e.Location;
                        if (this.Cursor == System.Windows.Forms.Cursors.Hand || this.Cursor == System.Windows.Forms.Cursors.Default)
                        {
                            IsMouseMove = true;

                        }
                        else
                        {
                            if (currentPos.X <= CheckWidth && currentPos.Y >= 0 && currentPos.X >= 0 && currentPos.Y <= this.Height)
                            {
                                IsMouseMove = true;
                            }
                        }
                        CallOnPaint(true);
                    }
                    else if (drawing)
                    {
                        CheckWidth = oGrid.BITMAP_WIDTH;
                        int MultiplierOfResolution = 0;
                        int remainder = 0;
                        int Grid = 1;
                        // The grid step follows the selected resolution: 8, 24 or 32 px times the
                        // width multiplier, and 8 px for any other value.
                        switch (oGrid.CurrentDrawing.Resolution)
                        {
                            case DxPlay.Resolutions.EightByEight:
                                Grid = 8 * m_SnapToGridWidthMultiplier;
                                MultiplierOfResolution = 8;
                                break;
                            case DxPlay.Resolutions.TwentyFourByTwentyFour:
                                Grid = 24 * m_SnapToGridWidthMultiplier;
                                MultiplierOfResolution = 24;
                                break;
                            case DxPlay.Resolutions.ThirtyTwoBySixteen:
                                Grid = 32 * m_SnapToGridWidthMultiplier;
                                MultiplierOfResolution = 32;
                                break;
                            default:
                                Grid = 8 * m_SnapToGridWidthMultiplier;
                                MultiplierOfResolution = 8;
                                break;
                        }
                        // CheckWidth is rounded up to the grid. With both snap multipliers at 1,
                        // as Load sets them, a BITMAP_WIDTH of 700 becomes 704 on the 8 px grid
                        // and 720 on the 24 px grid.
                        remainder = CheckWidth % Grid;
                        if (remainder != 0)
                        {
                            CheckWidth = CheckWidth + MultiplierOfResolution;
                            CheckWidth = CheckWidth - (CheckWidth % Grid);
                            if (CheckWidth < 0)
                            {
                                CheckWidth = 0;
                            }
                        }
                        currentPos = e.Location;
                        if (this.Cursor == System.Windows.Forms.Cursors.Hand || this.Cursor == System.Windows.Forms.Cursors.Default)
                        {
                            IsMouseMove = true;

                        }
                        else
                        {
                            // For resizes, the pointer X less the unrounded remainder is compared
                            // with the rounded limit; moves (Hand or Default cursor) are accepted
                            // without bounds.
                            if (currentPos.X - remainder <= CheckWidth && currentPos.Y >= 0 && currentPos.X >= 0 && currentPos.Y <= this.Height)
                            {
                                IsMouseMove = true;
                            }
                        }
                        CallOnPaint(true);
                    }
                    else if (m_viewer!=null && m_configuration.IsFishEyeCamera)
                    {
                        if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.NORMAL_PANORAMA
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.DUAL_PANORAMA
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                        {
                            // Scrolling stops as soon as the pointer enters a different tile, and
                            // the viewer is told that no region is current.
                            if (IsFishEyeScrolling)
                            {
                                int iCurrentSelectedRegion = GetCurrentRegionByPoint(new Point(e.X, e.Y));
                                if (iCurrentSelectedRegion != iCurrentRegionSelected)
                                {
                                    IsFishEyeScrolling = false;
                                    m_viewer.SetCurrentRegion(-1);
                                }
                                else
                                {
                                    FishEyeScrolling_Move = new Point(e.X, e.Y);

                                    // Deltas are taken from the previous event, not from the
                                    // press. A move from (100, 50) to (106, 47) sends (6, -3), and
                                    // the begin point then advances so deltas do not add up.
                                    iXScrollDistance = (float)FishEyeScrolling_Move.X - (float)FishEyeScrolling_Begin.X;
                                    iYScrollDistance = (float)FishEyeScrolling_Move.Y - (float)FishEyeScrolling_Begin.Y;
                                    FishEyeScrolling_Begin = FishEyeScrolling_Move;
                                    m_viewer.SendFisheyeScrollValues(iXScrollDistance, iYScrollDistance);
                                }
                            }
                        }
                    }                    
                }
                else if (CurrentMovingRectangle != Rectangle.Empty)
                {
                    currentPos = e.Location;
                    ChangeResizeCursor(e.Location);
                }
                else if ((CurrentMovingLine != null))
                {
                    currentPos = e.Location;
                    ChangeResizeCursor(e.Location);
                }
                if (!m_configuration.IsFishEyeCamera)
                {
                    // Runs only when no drawing, zoom-only or pan/tilt-only mode is active: the
                    // arrow follows the pointer, a left drag with PTZ refreshes the overlay, and
                    // any other move clears it.
                    if (!((m_viewerSetting.IsZoom && !m_viewerSetting.IsPanTilt) ||
                    (m_viewerSetting.IsPanTilt && !m_viewerSetting.IsZoom) ||
                    isMotionDetection ||
                    isFocusZoom ||
                    isPrivacyRegion ||
                    isCustomCameraSettings ||
                    isCameraSetting ||
                    isGeneral))
                    {

                        Rotate(e.Location.X, e.Location.Y);

                        if (e.Button == MouseButtons.Left && m_viewer.PTZCompebilities && !(m_viewer.isStopRequestSend))
                        {
                            CursorDown();
                        }
                        else
                        {
                            if (m_play != null)
                            {
                                m_play.bitmap = null;
                                m_play.setDrawingtoVideo();

                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.generateLog("VideoDockedControl::MouseMove", ex.Message + " " + ex.StackTrace);
            }

        }

        /// <summary>
        /// Commits the drag begun in MouseDown: a new or moved line, a new or moved rectangle, or
        /// the end of a fisheye scroll. It then resets the cursor, repaints when needed and returns
        /// the control to select mode.
        /// </summary>
        private void VideoDockedControl_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    bool shouldSetProperties = false;
                    if (m_IsLineDrawing)
                    {
                        m_IsLineDrawing = false;
                        CurrentDrawingColor = Color.LawnGreen;
                        // Only the upper bounds are clamped: an end past Width or Height is pulled
                        // back to the edge, while negative coordinates are kept.
                        int LineEndHorizontal = currentPos.X;
                        int LineEndVertical = currentPos.Y;
                        if (currentPos.X > this.Width)
                        {
                            LineEndHorizontal = this.Width;
                        }
                        if (currentPos.Y > this.Height)
                        {
                            LineEndVertical = this.Height;
                        }
                        Line oLine = new Line(startPos, new Point(LineEndHorizontal, LineEndVertical));
                        if (m_IsLineMoving || m_IsLineResizing)
                        {
                            // The committed line is the selected line translated by the drag
                            // vector. Its entry and properties are removed and re-added at the
                            // end, so both lists stay index-aligned and the index points at the
                            // last entry.
                            Line oLine2 = new Line(CurrentMovingLine.StartPoint.X - startPos.X + currentPos.X, CurrentMovingLine.StartPoint.Y - startPos.Y + currentPos.Y,
                                                    CurrentMovingLine.EndPoint.X - startPos.X + currentPos.X, CurrentMovingLine.EndPoint.Y - startPos.Y + currentPos.Y);
                            for (int i = 0; i < oGrid.lines.Count; i++)
                            {
                                if (oGrid.lines[i] == CurrentMovingLine)
                                {
                                    // A copy of the properties is built before RemoveAt, so the
                                    // parameter values survive the re-insertion.
                                    ShapeProperties temp_ShapeProperties = new ShapeProperties(oGrid.shapeProperties[i].MaxParams, oGrid.shapeProperties[i].Param1, oGrid.shapeProperties[i].Param1DisplayName, oGrid.shapeProperties[i].Param1Desc, oGrid.shapeProperties[i].Param2,
                                                                                oGrid.shapeProperties[i].Param2DisplayName, oGrid.shapeProperties[i].Param2Desc, oGrid.shapeProperties[i].Param3,
                                                                                oGrid.shapeProperties[i].Param3DisplayName, oGrid.shapeProperties[i].Param3Desc, oGrid.shapeProperties[i].Param4,
                                                                                oGrid.shapeProperties[i].Param4DisplayName, oGrid.shapeProperties[i].Param4Desc, oGrid.shapeProperties[i].Param5,
                                                                                oGrid.shapeProperties[i].Param5DisplayName, oGrid.shapeProperties[i].Param5Desc, oGrid.shapeProperties[i].Param6,
                                                                                oGrid.shapeProperties[i].Param6DisplayName, oGrid.shapeProperties[i].Param6Desc, oGrid.shapeProperties[i].Param7,
                                                                                oGrid.shapeProperties[i].Param7DisplayName, oGrid.shapeProperties[i].Param7Desc, oGrid.shapeProperties[i].Param8,
                                                                                oGrid.shapeProperties[i].Param8DisplayName, oGrid.shapeProperties[i].Param8Desc);
                                    oGrid.lines.RemoveAt(i);
                                    oGrid.shapeProperties.RemoveAt(i);
                                    CurrentMovingLine = oLine2;
                                    oGrid.lines.Add(oLine2);
                                    oGrid.shapeProperties.Add(temp_ShapeProperties);
                                    m_CurrentRegionIndex = oGrid.shapeProperties.Count - 1;
                                    m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = oGrid.shapeProperties[oGrid.shapeProperties.Count - 1];
                                    m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                                    if (m_viewer.ParamsPerShape > 0)
                                    {
                                        m_viewer.Width = 940;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A newly drawn line is appended with blank parameters and becomes the
                            // selection; shouldSetProperties marks it for the post-release steps
                            // below.
                            oGrid.lines.Add(oLine);
                            oGrid.shapeProperties.Add(new ShapeProperties(m_viewer.ParamsPerShape, "", m_viewer.Param1DisplayName, m_viewer.Param1Description, "",
                                                                                m_viewer.Param2DisplayName, m_viewer.Param2Description, "",
                                                                                m_viewer.Param3DisplayName, m_viewer.Param3Description, "",
                                                                                m_viewer.Param4DisplayName, m_viewer.Param4Description, "",
                                                                                m_viewer.Param5DisplayName, m_viewer.Param5Description, "",
                                                                                m_viewer.Param6DisplayName, m_viewer.Param6Description, "",
                                                                                m_viewer.Param7DisplayName, m_viewer.Param7Description, "",
                                                                                m_viewer.Param8DisplayName, m_viewer.Param8Description));
                            m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = oGrid.shapeProperties[oGrid.shapeProperties.Count - 1];
                            m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                            if (m_viewer.ParamsPerShape > 0)
                            {
                                m_viewer.Width = 940;
                            }
                            m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;

                            m_CurrentRegionIndex = oGrid.shapeProperties.Count - 1;
                            CurrentMovingLine = oLine;
                            shouldSetProperties = true;
                        }
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                    }
                    else if (drawing)
                    {
                        this.drawing = false;
                        CurrentDrawingColor = Color.LawnGreen;
                        // getRectangle builds the snapped rectangle between press and release. A
                        // press and release at the same point gives zero size, so neither a new
                        // rectangle nor a move is recorded.
                        Rectangle rec = oGrid.getRectangle(startPos, currentPos, m_SnapToGridHeightMultiplier, m_SnapToGridWidthMultiplier, this.Height, this.Width, m_viewer.ViewerSettings, isPrivacyRegion, m_viewer.PTZCompebilities);
                        if (rec.Width > 0 && rec.Height > 0)
                        {
                            if (m_IsRectangleMoving || m_IsRectangleResizing)
                            {
                                // A moved rectangle is the selected one translated by the drag
                                // vector, before snapping.
                                Rectangle oRegion2 = new Rectangle(CurrentMovingRectangle.X - startPos.X + currentPos.X, CurrentMovingRectangle.Y - startPos.Y + currentPos.Y,
                                                                    CurrentMovingRectangle.Width, CurrentMovingRectangle.Height);
                                for (int i = 0; i < oGrid.rectangles.Count; i++)
                                {
                                    if (oGrid.rectangles[i] == CurrentMovingRectangle)
                                    {
                                        if (!isGeneral)
                                        {
                                            // The region's fields are saved before RemoveAt, and a
                                            // new RegionProperties is rebuilt from them; IsActive
                                            // is carried over only for Inclusion regions, and the
                                            // color is taken from the privacy editor.
                                            string RegionName = oGrid.Regions[i].Name;
                                            Point startPosition = oRegion2.Location;
                                            int iSensitivity = oGrid.Regions[i].Sensitivity;
                                            int iThreshold = oGrid.Regions[i].Threshold;
                                            VideoRegionType CurrentRegionType = oGrid.Regions[i].RegionType;
                                            var CurrentColor = oGrid.Regions[i].Color;
                                            bool IsActiveProperty = oGrid.Regions[i].IsActive;
                                            int RegionIndex = oGrid.Regions[i].Index;
                                            oGrid.rectangles.RemoveAt(i);
                                            oGrid.Regions.RemoveAt(i);
                                            RegionProperties TempRegionProperties = new RegionProperties(RegionName, new RegionProperties.CheckDuplicate(oGrid.CheckDuplicates),
                                                                                                        new RegionProperties.CheckRegionTypeValidation(oGrid.CheckRegionTypeValidation),
                                                                                                        CurrentRegionType, RegionIndex, new RegionProperties.GetRegionName(GetRegionName));
                                            TempRegionProperties.Location = startPosition;
                                            TempRegionProperties.RegionType = CurrentRegionType;
                                            TempRegionProperties.Sensitivity = iSensitivity;
                                            TempRegionProperties.Threshold = iThreshold;
                                            TempRegionProperties.Index = RegionIndex;
                                            if (CurrentRegionType == VideoRegionType.Inclusion)
                                            {
                                                TempRegionProperties.IsActive = IsActiveProperty;
                                            }
                                            TempRegionProperties.Color = oGrid.PrivacyRegionDrawing.RegionColors;
                                            // The moved rectangle is snapped before it is stored,
                                            // and the region Location is set again from the
                                            // snapped result.
                                            oRegion2 = oGrid.GetSnappedRectangle(oRegion2, m_SnapToGridHeightMultiplier, m_SnapToGridWidthMultiplier, this.Height, this.Width, m_viewer.ViewerSettings, isPrivacyRegion, m_viewer.PTZCompebilities);
                                            CurrentMovingRectangle = oRegion2;
                                            TempRegionProperties.Location = oRegion2.Location;
                                            // For PTZ privacy, the working lists are replaced by
                                            // single-entry lists, so the working set holds just
                                            // the edited zone.
                                            if (m_viewer.PTZCompebilities && isPrivacyRegion)
                                            {
                                                oGrid.rectangles = new List<Rectangle>();
                                                oGrid.Regions = new List<RegionProperties>();
                                                oGrid.rectangles.Add(oRegion2);
                                                oGrid.Regions.Add(TempRegionProperties);
                                            }
                                            else
                                            {
                                                oGrid.rectangles.Add(oRegion2);
                                                oGrid.Regions.Add(TempRegionProperties);
                                            }
                                            m_CurrentRegionIndex = oGrid.Regions.Count - 1;
                                        }
                                        else
                                        {
                                            ShapeProperties temp_ShapeProperties = new ShapeProperties(oGrid.shapeProperties[i].MaxParams, oGrid.shapeProperties[i].Param1, oGrid.shapeProperties[i].Param1DisplayName, oGrid.shapeProperties[i].Param1Desc, oGrid.shapeProperties[i].Param2,
                                                                                    oGrid.shapeProperties[i].Param2DisplayName, oGrid.shapeProperties[i].Param2Desc, oGrid.shapeProperties[i].Param3,
                                                                                    oGrid.shapeProperties[i].Param3DisplayName, oGrid.shapeProperties[i].Param3Desc, oGrid.shapeProperties[i].Param4,
                                                                                    oGrid.shapeProperties[i].Param4DisplayName, oGrid.shapeProperties[i].Param4Desc, oGrid.shapeProperties[i].Param5,
                                                                                    oGrid.shapeProperties[i].Param5DisplayName, oGrid.shapeProperties[i].Param5Desc, oGrid.shapeProperties[i].Param6,
                                                                                    oGrid.shapeProperties[i].Param6DisplayName, oGrid.shapeProperties[i].Param6Desc, oGrid.shapeProperties[i].Param7,
                                                                                    oGrid.shapeProperties[i].Param7DisplayName, oGrid.shapeProperties[i].Param7Desc, oGrid.shapeProperties[i].Param8,
                                                                                     oGrid.shapeProperties[i].Param8DisplayName, oGrid.shapeProperties[i].Param8Desc);
                                            oGrid.rectangles.RemoveAt(i);
                                            oGrid.shapeProperties.RemoveAt(i);
                                            oRegion2 = oGrid.GetSnappedRectangle(oRegion2, m_SnapToGridHeightMultiplier, m_SnapToGridWidthMultiplier, this.Height, this.Width, m_viewer.ViewerSettings, isPrivacyRegion, m_viewer.PTZCompebilities);
                                            CurrentMovingRectangle = oRegion2;
                                            oGrid.rectangles.Add(oRegion2);
                                            oGrid.shapeProperties.Add(temp_ShapeProperties);
                                            m_CurrentRegionIndex = oGrid.shapeProperties.Count - 1;
                                        }
                                        // The edited region is now the last entry, so its grid is
                                        // rebound to index Count - 1.
                                        if (isCustomCameraSettings)
                                        {
                                            BrowsableChange(oGrid.Regions.Count - 1);
                                            m_viewer.ctrCustom1.MyPropertyGrid.SelectedObject = oGrid.Regions[oGrid.Regions.Count - 1];
                                        }
                                        else if (isMotionDetection)
                                        {
                                            BrowsableChange(oGrid.Regions.Count - 1);
                                            m_viewer.ctrMotionDetection1.MyPropertyGrid.SelectedObject = oGrid.Regions[oGrid.Regions.Count - 1];
                                        }
                                        else if (isGeneral)
                                        {
                                            m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = oGrid.shapeProperties[oGrid.shapeProperties.Count - 1];
                                            m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                                            if (m_viewer.ParamsPerShape > 0)
                                            {
                                                m_viewer.Width = 940;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Non-PTZ regions get index 1; PTZ privacy regions take the lowest
                                // of 1..4 that is not already used by a stored zone.
                                int tempRegionIndex = 1;

                                if (m_viewer.PTZCompebilities && isPrivacyRegion)
                                {
                                    tempRegionIndex = GetRegionIndex(tempRegionIndex);
                                }

                                // In general mode this object is built but not stored; the new
                                // rectangle gets a blank ShapeProperties instead.
                                RegionProperties TempRegionProperties = new RegionProperties(GetRegionName(), new RegionProperties.CheckDuplicate(oGrid.CheckDuplicates),
                                                                                             new RegionProperties.CheckRegionTypeValidation(oGrid.CheckRegionTypeValidation), SetNewRegionType(), tempRegionIndex, new RegionProperties.GetRegionName(GetRegionName));

                                if (isPrivacyRegion)
                                {
                                    TempRegionProperties.Color = oGrid.PrivacyRegionDrawing.RegionColors;
                                }

                                // The rectangle is snapped a second time with the same settings
                                // before its Location is copied into the region.
                                rec = oGrid.GetSnappedRectangle(rec, m_SnapToGridHeightMultiplier, m_SnapToGridWidthMultiplier, this.Height, this.Width, m_viewer.ViewerSettings, isPrivacyRegion, m_viewer.PTZCompebilities);
                                TempRegionProperties.Location = rec.Location;
                                if (m_viewer.PTZCompebilities && isPrivacyRegion)
                                {
                                    oGrid.rectangles = new List<Rectangle>();
                                    oGrid.Regions = new List<RegionProperties>();
                                    oGrid.rectangles.Add(rec);
                                    oGrid.Regions.Add(TempRegionProperties);
                                }
                                else if (isGeneral)
                                {
                                    oGrid.rectangles.Add(rec);
                                    oGrid.shapeProperties.Add(new ShapeProperties(m_viewer.ParamsPerShape, "", m_viewer.Param1DisplayName, m_viewer.Param1Description, "",
                                                                                m_viewer.Param2DisplayName, m_viewer.Param2Description, "",
                                                                                m_viewer.Param3DisplayName, m_viewer.Param3Description, "",
                                                                                m_viewer.Param4DisplayName, m_viewer.Param4Description, "",
                                                                                m_viewer.Param5DisplayName, m_viewer.Param5Description, "",
                                                                                m_viewer.Param6DisplayName, m_viewer.Param6Description, "",
                                                                                m_viewer.Param7DisplayName, m_viewer.Param7Description, "",
                                                                                m_viewer.Param8DisplayName, m_viewer.Param8Description));
                                }
                                else
                                {
                                    oGrid.rectangles.Add(rec);
                                    oGrid.Regions.Add(TempRegionProperties);
                                }
                                if (isCustomCameraSettings)
                                {
                                    BrowsableChange(oGrid.Regions.Count - 1);
                                    m_viewer.ctrCustom1.MyPropertyGrid.SelectedObject = oGrid.Regions[oGrid.Regions.Count - 1];
                                }
                                else if (isMotionDetection)
                                {
                                    BrowsableChange(oGrid.Regions.Count - 1);
                                    m_viewer.ctrMotionDetection1.MyPropertyGrid.SelectedObject = oGrid.Regions[oGrid.Regions.Count - 1];
                                }
                                else if (isGeneral)
                                {
                                    m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = oGrid.shapeProperties[oGrid.shapeProperties.Count - 1];
                                    m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                                    if (m_viewer.ParamsPerShape > 0)
                                    {
                                        m_viewer.Width = 940;
                                    }
                                }
                                if (isPrivacyRegion)
                                {
                                    m_viewer.ctrPrivateRegion1.PnlContent.Visible = true;
                                    m_CurrentRegionIndex = oGrid.Regions.Count - 1;
                                }
                                else if (isCustomCameraSettings)
                                {
                                    m_viewer.isCustomRegionDraw = true;
                                    BrowsableChange(oGrid.Regions.Count - 1);
                                    m_viewer.ctrCustom1.MyPropertyGrid.Visible = true;
                                    m_CurrentRegionIndex = oGrid.Regions.Count - 1;
                                }
                                else if (isMotionDetection)
                                {
                                    BrowsableChange(oGrid.Regions.Count - 1);
                                    m_viewer.ctrMotionDetection1.MyPropertyGrid.Visible = true;
                                    m_viewer.ctrMotionDetection1.gbSensitivity.Visible = true;
                                    m_viewer.ctrMotionDetection1.gbThreshold.Visible = true;
                                    m_CurrentRegionIndex = oGrid.Regions.Count - 1;
                                }
                                else if (isGeneral)
                                {
                                    m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = true;
                                    m_CurrentRegionIndex = oGrid.shapeProperties.Count - 1;
                                }
                                CurrentMovingRectangle = rec;
                                shouldSetProperties = true;
                            }
                        }
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                    }
                    else if(m_viewer!=null && m_configuration.IsFishEyeCamera)
                    {
                        if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.NORMAL_PANORAMA
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.DUAL_PANORAMA
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                        {
                            if (IsFishEyeScrolling)
                            {
                                IsFishEyeScrolling = false;
                            }
                        }
                    }
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    // CallOnPaint(false) does nothing, so no repaint is requested here when a
                    // shape was hit or created.
                    if (m_DrawResizableRectangle == true)
                    {
                        CallOnPaint(false);
                    }
                    else
                    {
                        CallOnPaint(true);
                    }
                    // A newly created shape is shown as selected. IsMouseMove is cleared so the
                    // next paint draws the stored shape instead of a drag preview, and the privacy
                    // editor is synced to the new region.
                    if (shouldSetProperties)
                    {
                        m_DrawResizableRectangle = true;
                        IsMouseMove = false;
                        if (isPrivacyRegion)
                        {
                            oGrid.PrivacyRegionDrawing.CurrentRegion = oGrid.Regions[m_CurrentRegionIndex].Name;
                            oGrid.PrivacyRegionDrawing.IsActive = oGrid.Regions[m_CurrentRegionIndex].IsActive;
                        }
                    }
                    // Returns to select mode: the line flags when lines or arrows are allowed, the
                    // rectangle flags otherwise. The next press therefore hit-tests until
                    // Draw_Click is used again.
                    if (m_viewer.MaxLinesAllowed > 0 || m_viewer.MaxArrowsAllowed > 0)
                    {
                        m_IsLineMoving = m_IsLineResizing = true;
                    }
                    else
                    {
                        m_IsRectangleMoving = m_IsRectangleResizing = true;
                    }
                    // In PTZ drive mode the release ends the drive through CursorUp.
                    if (!((m_viewerSetting.IsZoom && !m_viewerSetting.IsPanTilt) ||
                    (m_viewerSetting.IsPanTilt && !m_viewerSetting.IsZoom) ||
                    isMotionDetection ||
                    isFocusZoom ||
                    isPrivacyRegion ||
                    isCustomCameraSettings ||
                    isGeneral)
                        && m_viewer.PTZCompebilities)
                    {
                        CursorUp();
                    }

                }
            }
            catch (Exception ex)
            {
                DebugLog.generateLog("VideoDockedControl::MouseUp", ex.Message + " " + ex.StackTrace);
            }

        }

        /// <summary>
        /// Returns the lowest of 1..4 not used as an Index by a stored PTZ zone; with indexes {1,
        /// 2, 4} in use it returns 3. When the list is null or empty, or all four are taken, the
        /// argument is returned unchanged.
        /// </summary>
        private int GetRegionIndex(int RegionIndex)
        {
            if (oGrid.PTZRegions != null && oGrid.PTZRegions.Count > 0)
            {
                for (int i = 1; i <= 4; i++)
                {
                    if (oGrid.PTZRegions.Exists(t => { return t.Index == i; }) == false)
                    {
                        RegionIndex = i;
                        break;
                    }
                }
            }
            return RegionIndex;
        }

        /// <summary>
        /// The overlay is not painted on e.Graphics. Each branch builds a bitmap and hands it to
        /// m_play, and a later branch replaces the bitmap of an earlier one. setCanvas also updates
        /// the edit flags and writes the dragged shape back into the lists, so painting changes
        /// state.
        /// </summary>
        private void VideoDockedControl_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                if (isMotionDetection || isPrivacyRegion || isCustomCameraSettings || isGeneral)
                {
                    m_play.bitmap = setCanvas(true);
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                    
                }
                if (isFocusZoom && isSpecifiedRegion)
                {
                    m_play.bitmap = setCanvas(true);
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                    
                }
                if (IsRectangleDraw)
                {
                    m_play.bitmap = setBMRCanvas();
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();                    
                }
                // The fisheye border is requested only for rectilinear views;
                // SetRectangleBorderOnSelectedRegion throws for any other view.
                if (m_configuration.IsFishEyeCamera)
                {
                    if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == DxPlay.Repository.FisheyeViews.RECTILINEAR
                        || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R
                         || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                    {
                        m_play.bitmap = SetRectangleBorderOnSelectedRegion(iCurrentRegionSelected,0);
                        m_play.isImageSent = false;
                        m_play.setDrawingtoVideo();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " Details: " + ex.InnerException, "Error");
            }

        }
       
        /// <summary>
        /// Finds the selected rectangle by value and writes the default sensitivity 80 and
        /// threshold 20 into its region; in motion-detection mode the trackbars are also moved to
        /// these values.
        /// </summary>
        private void mnuRestoreDefault_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < oGrid.rectangles.Count; i++)
            {
                if (oGrid.rectangles[i] == CurrentMovingRectangle)
                {
                    oGrid.Regions[i].Sensitivity = RESTORE_DEFAULT_SENSITIVITY;
                    oGrid.Regions[i].Threshold = RESTORE_DEFAULT_THRESHHOLD;
                    if (isPrivacyRegion)
                    {
                        this.m_viewer.ctrPrivateRegion1.DisablePropertyGridProperty(this.oGrid.PrivacyRegionDrawing, ISACTIVE_PROPERTY, false);
                        this.m_viewer.ctrPrivateRegion1.MyPropertyGrid.SelectedObject = this.oGrid.PrivacyRegionDrawing;
                    }
                    else if (isCustomCameraSettings)
                    {
                        m_viewer.ctrCustom1.MyPropertyGrid.SelectedObject = this.oGrid.Regions[i];
                        m_viewer.ctrCustom1.DisablePropertyGridProperty(this.oGrid.Regions[i], ISACTIVE_PROPERTY);
                        BrowsableChange(i);
                    }
                    else if (isMotionDetection)
                    {
                        this.m_viewer.ctrMotionDetection1.MyPropertyGrid.SelectedObject = this.oGrid.Regions[i];
                        this.m_viewer.ctrMotionDetection1.tbSensitivity.Value = oGrid.Regions[i].Sensitivity;
                        this.m_viewer.ctrMotionDetection1.tbThreshold.Value = oGrid.Regions[i].Threshold;
                        this.m_viewer.ctrMotionDetection1.DisablePropertyGridProperty(this.oGrid.Regions[i], ISACTIVE_PROPERTY);
                        BrowsableChange(i);
                    }
                    else if (isGeneral)
                    {
                        this.m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = this.oGrid.shapeProperties[i];
                    }
                    break;
                }
            }
        }
 
        /// <summary>
        /// Removes the selected rectangle together with its entry in Regions or shapeProperties for
        /// the active mode, which keeps the lists index-aligned, and then clears the selection.
        /// </summary>
        private void mnuDeleteRegion_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < oGrid.rectangles.Count; i++)
            {
                if (oGrid.rectangles[i] == CurrentMovingRectangle)
                {
                    oGrid.rectangles.RemoveAt(i);
                    CurrentMovingRectangle = System.Drawing.Rectangle.Empty;
                    if (isPrivacyRegion)
                    {
                        oGrid.Regions.RemoveAt(i);
                        m_viewer.ctrPrivateRegion1.PnlContent.Visible = false;
                        m_viewer.ctrPrivateRegion1.lblSavemsg.Visible = true;
                        // Stop followed by Enabled = true restarts the 10 s interval, so the label
                        // stays visible for 10 s after the latest deletion.
                        if (time_Delete.Enabled)
                        {
                            time_Delete.Stop();
                        }
                        time_Delete.Enabled = true;                                          
                    }
                    else if (isCustomCameraSettings)
                    {
                        oGrid.Regions.RemoveAt(i);
                        m_viewer.isCustomRegionDraw = false;
                        m_viewer.ctrCustom1.MyPropertyGrid.SelectedObject = oGrid.CurrentDrawing;
                        m_viewer.ctrCustom1.MyPropertyGrid.Visible = false;
                    }
                    else if (isMotionDetection)
                    {
                        oGrid.Regions.RemoveAt(i);
                        m_viewer.ctrMotionDetection1.MyPropertyGrid.SelectedObject = oGrid.CurrentDrawing;
                        m_viewer.ctrMotionDetection1.MyPropertyGrid.Visible = false;
                        m_viewer.ctrMotionDetection1.gbSensitivity.Visible = false;
                        m_viewer.ctrMotionDetection1.gbThreshold.Visible = false;
                    }
                    else if (isGeneral)
                    {
                        oGrid.shapeProperties.RemoveAt(i);
                        ShapeProperties objshapeProperties = new ShapeProperties(m_viewer.ParamsPerShape, "", m_viewer.Param1DisplayName, m_viewer.Param1Description, "",
                                                                                m_viewer.Param2DisplayName, m_viewer.Param2Description, "",
                                                                                m_viewer.Param3DisplayName, m_viewer.Param3Description, "",
                                                                                m_viewer.Param4DisplayName, m_viewer.Param4Description, "",
                                                                                m_viewer.Param5DisplayName, m_viewer.Param5Description, "",
                                                                                m_viewer.Param6DisplayName, m_viewer.Param6Description, "",
                                                                                m_viewer.Param7DisplayName, m_viewer.Param7Description, "",
                                                                                m_viewer.Param8DisplayName, m_viewer.Param8Description);
                        m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = objshapeProperties;
                        m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = false;
                        if (m_viewer.ParamsPerShape > 0)
                        {
                            m_viewer.Width = 940;
                        }
                    }
                    break;
                }
            }
            this.Cursor = System.Windows.Forms.Cursors.Default;
            CallOnPaint(true);
        }
 
        /// <summary>
        /// Removes the selected line and its ShapeProperties together, so both lists stay aligned,
        /// and disables the general grid with a blank placeholder.
        /// </summary>
        private void mnuDeleteLine_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < oGrid.lines.Count; i++)
            {
                if (oGrid.lines[i] == CurrentMovingLine)
                {
                    oGrid.lines.RemoveAt(i);
                    CurrentMovingLine = null;
                    oGrid.shapeProperties.RemoveAt(i);
                    ShapeProperties objshapeProperties = new ShapeProperties(m_viewer.ParamsPerShape, "", m_viewer.Param1DisplayName, m_viewer.Param1Description, "",
                                                                                m_viewer.Param2DisplayName, m_viewer.Param2Description, "",
                                                                                m_viewer.Param3DisplayName, m_viewer.Param3Description, "",
                                                                                m_viewer.Param4DisplayName, m_viewer.Param4Description, "",
                                                                                m_viewer.Param5DisplayName, m_viewer.Param5Description, "",
                                                                                m_viewer.Param6DisplayName, m_viewer.Param6Description, "",
                                                                                m_viewer.Param7DisplayName, m_viewer.Param7Description, "",
                                                                                m_viewer.Param8DisplayName, m_viewer.Param8Description);
                    m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = objshapeProperties;
                    m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = false;
                    if (m_viewer.ParamsPerShape > 0)
                    {
                        m_viewer.Width = 940;
                    }
                    break;
                }
            }
            this.Cursor = System.Windows.Forms.Cursors.Default;
            CallOnPaint(true);
        }
       
        /// <summary>
        /// Same removal as for lines; arrows and lines share oGrid.lines and shapeProperties.
        /// </summary>
        private void mnuDeleteArrow_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < oGrid.lines.Count; i++)
            {
                if (oGrid.lines[i] == CurrentMovingLine)
                {
                    oGrid.lines.RemoveAt(i);
                    CurrentMovingLine = null;
                    oGrid.shapeProperties.RemoveAt(i);
                    ShapeProperties objshapeProperties = new ShapeProperties(m_viewer.ParamsPerShape, "", m_viewer.Param1DisplayName, m_viewer.Param1Description, "",
                                                                                m_viewer.Param2DisplayName, m_viewer.Param2Description, "",
                                                                                m_viewer.Param3DisplayName, m_viewer.Param3Description, "",
                                                                                m_viewer.Param4DisplayName, m_viewer.Param4Description, "",
                                                                                m_viewer.Param5DisplayName, m_viewer.Param5Description, "",
                                                                                m_viewer.Param6DisplayName, m_viewer.Param6Description, "",
                                                                                m_viewer.Param7DisplayName, m_viewer.Param7Description, "",
                                                                                m_viewer.Param8DisplayName, m_viewer.Param8Description);
                    m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = objshapeProperties;
                    m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = false;
                    if (m_viewer.ParamsPerShape > 0)
                    {
                        m_viewer.Width = 940;
                    }
                    break;
                }
            }
            this.Cursor = System.Windows.Forms.Cursors.Default;
            CallOnPaint(true);
        }
      
        /// <summary>
        /// Flips Inclusion and Exclusion on the region matched to the selected rectangle; the
        /// repaint redraws it with the pen that setPenColour gives for the new type.
        /// </summary>
        private void mnuChangeRegionType_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < oGrid.rectangles.Count; i++)
            {
                if (oGrid.rectangles[i] == CurrentMovingRectangle)
                {
                    if (oGrid.Regions[i].RegionType == VideoRegionType.Inclusion)
                    {
                        oGrid.Regions[i].RegionType = VideoRegionType.Exclusion;
                    }
                    else
                    {
                        oGrid.Regions[i].RegionType = VideoRegionType.Inclusion;
                    }
                    break;
                }
            }
            this.Cursor = System.Windows.Forms.Cursors.Default;
            CallOnPaint(true);

        }
        //To hide the 'Image Saved'label after 10 seconds .
        private void time_Delete_Elapsed(Object sender, System.Timers.ElapsedEventArgs args)
        {
            m_viewer.ctrPrivateRegion1.lblSavemsg.Visible = false;
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            timer.Stop();
        }
        /// <summary>
        /// Must be called before any paint in a drawing mode, since Paint writes to this object's
        /// bitmap.
        /// </summary>
        public void setVideoDockedControl(VideoControl dxPlay)
        {
            m_play = dxPlay;
        }

        /// <summary>
        /// Clears the selection and resets the active mode's property grid to its placeholder. In
        /// privacy mode on a PTZ camera the panel stays visible. SetResizeRectanglesEmpty clears
        /// the handle rectangles, so hover tests no longer hit them.
        /// </summary>
        public void setLayout()
        {
            if (isPrivacyRegion)
            {
                if (!m_viewer.PTZCompebilities)
                {
                    m_viewer.ctrPrivateRegion1.PnlContent.Visible = false;
                    m_viewer.ctrPrivateRegion1.lblSavemsg.Visible = false;
                }
            }
            else if (isCustomCameraSettings)
            {
                m_viewer.isCustomRegionDraw = false;
                m_viewer.ctrCustom1.MyPropertyGrid.SelectedObject = oGrid.CurrentDrawing;
                m_viewer.ctrCustom1.MyPropertyGrid.Visible = false;
            }
            else if (isMotionDetection)
            {
                m_viewer.ctrMotionDetection1.MyPropertyGrid.SelectedObject = oGrid.CurrentDrawing;
                m_viewer.ctrMotionDetection1.MyPropertyGrid.Visible = false;
                m_viewer.ctrMotionDetection1.gbSensitivity.Visible = false;
                m_viewer.ctrMotionDetection1.gbThreshold.Visible = false;
            }
            else if (isGeneral)
            {
                ShapeProperties objshapeProperties = new ShapeProperties(m_viewer.ParamsPerShape, "", m_viewer.Param1DisplayName, m_viewer.Param1Description, "",
                                                                                        m_viewer.Param2DisplayName, m_viewer.Param2Description, "",
                                                                                        m_viewer.Param3DisplayName, m_viewer.Param3Description, "",
                                                                                        m_viewer.Param4DisplayName, m_viewer.Param4Description, "",
                                                                                        m_viewer.Param5DisplayName, m_viewer.Param5Description, "",
                                                                                        m_viewer.Param6DisplayName, m_viewer.Param6Description, "",
                                                                                        m_viewer.Param7DisplayName, m_viewer.Param7Description, "",
                                                                                        m_viewer.Param8DisplayName, m_viewer.Param8Description);
                m_viewer.ctrGeneral1.MyPropertyGrid.SelectedObject = objshapeProperties;
                m_viewer.ctrGeneral1.MyPropertyGrid.Enabled = false;
                if (m_viewer.ParamsPerShape > 0)
                {
                    m_viewer.Width = 940;
                }
            }
            CurrentMovingRectangle = Rectangle.Empty;
            CurrentMovingLine = null;
            oGrid.SetResizeRectanglesEmpty();
            this.Cursor = System.Windows.Forms.Cursors.Default;
            m_CurrentRegionIndex = -1;
        }
        
        /// <summary>
        /// Runs through the DrawingProperties callback when Resolution changes. Every rectangle is
        /// re-snapped to the new grid, and its region Location is updated at the same index, so one
        /// region per rectangle is expected.
        /// </summary>
        public void ChangeCurrentResolution()
        {
            int iMultiplierOfCurrentResolution = 1;
            int iMultiplierOfPreResolution = 0;
            Resolutions Resolution = oGrid.CurrentDrawing.Resolution;
            switch (Resolution)
            {
                case DxPlay.Resolutions.EightByEight:
                    iMultiplierOfCurrentResolution = 8;
                    break;
                case DxPlay.Resolutions.TwentyFourByTwentyFour:
                    iMultiplierOfCurrentResolution = 24;
                    break;
                case DxPlay.Resolutions.ThirtyTwoBySixteen:
                    iMultiplierOfCurrentResolution = 32;
                    break;
            }
            switch (CurrentResolution)
            {
                case DxPlay.Resolutions.EightByEight:
                    iMultiplierOfPreResolution = 8;
                    break;
                case DxPlay.Resolutions.TwentyFourByTwentyFour:
                    iMultiplierOfPreResolution = 24;
                    break;
                case DxPlay.Resolutions.ThirtyTwoBySixteen:
                    iMultiplierOfPreResolution = 16;
                    break;
            }
            double iMultiplier = (double)iMultiplierOfCurrentResolution / (double)iMultiplierOfPreResolution;
            Rectangle tempRec;
            for (int i = 0; i < oGrid.rectangles.Count; i++)
            {
                tempRec = oGrid.rectangles[i];
                tempRec = oGrid.GetSnappedRectangle(tempRec, m_SnapToGridHeightMultiplier, m_SnapToGridWidthMultiplier, this.Height, this.Width, m_viewer.ViewerSettings, isPrivacyRegion, m_viewer.PTZCompebilities);
                oGrid.rectangles[i] = tempRec;
                oGrid.Regions[i].Location = oGrid.rectangles[i].Location;
            }
            // Stored after re-snapping, so the next call sees this resolution as the previous one.
            CurrentResolution = oGrid.CurrentDrawing.Resolution;
            this.Invalidate();
        }
       
        /// <summary>
        /// Returns "Region" plus the lowest number from 1 upward not already used, ignoring case.
        /// For example, with Region1 and Region3 present, the result is Region2. When 1..Count are
        /// all taken, the result is Region followed by Count + 1. In PTZ privacy mode the working
        /// list holds one zone, so the names taken are those of the stored zones.
        /// </summary>
        public string GetRegionName()
        {
            List<RegionProperties> regions = m_viewer.PTZCompebilities && isPrivacyRegion && oGrid.PTZRegions != null ? oGrid.PTZRegions : oGrid.Regions;
            int iIndex;
            for (iIndex = 1; iIndex <= regions.Count; iIndex++)
            {
                string strCompare = REGION;
                strCompare = strCompare + iIndex.ToString().ToUpper();
                RegionProperties prop = regions.Find(e => e.Name.ToUpper() == strCompare.ToUpper());
                if (prop == null)
                {
                    return strCompare;
                }
            }
            return REGION + iIndex.ToString().ToUpper();
        }

        /// <summary>
        /// false does nothing; true queues a repaint, and Paint then rebuilds the overlay.
        /// </summary>
        private void CallOnPaint(bool bCallPaint)
        {
            if (bCallPaint)
            {
                this.Invalidate();
            }
        }
       
        /// <summary>
        /// Callback from DrawingProperties; a repaint rebuilds the overlay with the current grid
        /// settings.
        /// </summary>
        public void ReDrawSnapGrid()
        {
            this.Invalidate();
        }
       
        /// <summary>
        /// The cursor chosen here works as state: a sizing cursor means resize, Hand means move and
        /// Default means nothing to grab. MouseDown, MouseMove, setCanvas and the size methods all
        /// read it. Rectangle handles are tested before line handles, and the final else resets
        /// only the rectangle direction.
        /// </summary>
        private void ChangeResizeCursor(Point CurrentLocation)
        {
            if (oGrid.NW.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
                CurrentResizeDirection = ResizeDirection.NorthWest;
            }
            else if (oGrid.N.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.SizeNS;
                CurrentResizeDirection = ResizeDirection.North;
            }
            else if (oGrid.NE.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.SizeNESW;
                CurrentResizeDirection = ResizeDirection.NorthEast;
            }
            else if (oGrid.E.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.SizeWE;
                CurrentResizeDirection = ResizeDirection.East;
            }
            else if (oGrid.SE.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
                CurrentResizeDirection = ResizeDirection.SouthEast;
            }
            else if (oGrid.S.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.SizeNS;
                CurrentResizeDirection = ResizeDirection.South;
            }
            else if (oGrid.SW.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.SizeNESW;
                CurrentResizeDirection = ResizeDirection.SouthWest;
            }
            else if (oGrid.W.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.SizeWE;
                CurrentResizeDirection = ResizeDirection.West;
            }
            else if (CurrentMovingRectangle.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.Hand;
                CurrentResizeDirection = ResizeDirection.None;
            }
            else if (oGrid.START.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.SizeAll;
                CurrentResizePoint = ResizePoint.Start;
            }
            else if (oGrid.END.Contains(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.SizeAll;
                CurrentResizePoint = ResizePoint.End;
            }
            else if ((CurrentMovingLine != null) && CurrentMovingLine.PointInObject(CurrentLocation))
            {
                this.Cursor = System.Windows.Forms.Cursors.Hand;
                CurrentResizePoint = ResizePoint.None;
            }
            else
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
                CurrentResizeDirection = ResizeDirection.None;
            }
        }
      
        /// <summary>
        /// Computes the preview rectangle during a drag. A Hand or Default cursor translates the
        /// selected rectangle by the drag vector; a sizing cursor moves only the edges named by
        /// CurrentResizeDirection. The result is snapped before it is returned.
        /// </summary>
        private Rectangle SetDrawingRectangleSize(bool IsMovingorDrawingRectangle)
        {
            Rectangle rec = Rectangle.Empty;
            int x2 = 0;
            int y2 = 0;
            int oRegionWidth = 0;
            int oRegionHeight = 0;
            if (this.Cursor == System.Windows.Forms.Cursors.Hand || this.Cursor == System.Windows.Forms.Cursors.Default)
            {
                int remainder = 0;
                // When the translated right edge stays within CheckWidth and the bottom edge
                // within Height, the rectangle is only translated: X = 100 and Width = 80 dragged
                // from 150 to 170 gives X = 120.
                if (CurrentMovingRectangle.X - startPos.X + currentPos.X + CurrentMovingRectangle.Width <= CheckWidth && CurrentMovingRectangle.Y - startPos.Y + currentPos.Y + CurrentMovingRectangle.Height <= this.Height)
                {
                    rec = new System.Drawing.Rectangle(CurrentMovingRectangle.X - startPos.X + currentPos.X, CurrentMovingRectangle.Y - startPos.Y + currentPos.Y,
                                                        CurrentMovingRectangle.Width, CurrentMovingRectangle.Height);
                }
                else
                {
                    // Otherwise each axis is recomputed on its own: an axis still inside the
                    // control keeps its translated position, and an overflowing axis is replaced
                    // by a grid-aligned value derived from Width or Height.
                    int tempHorizontal = CurrentMovingRectangle.X - startPos.X + currentPos.X + CurrentMovingRectangle.Width;
                    int tempVertical = CurrentMovingRectangle.Y - startPos.Y + currentPos.Y + CurrentMovingRectangle.Height;
                    int Checkremainder = 0;
                    int Grid = 1;
                    int GridHeight = 1;
                    switch (oGrid.CurrentDrawing.Resolution)
                    {
                        case DxPlay.Resolutions.EightByEight:
                            Grid = 8 * m_SnapToGridWidthMultiplier;
                            GridHeight = 8 * m_SnapToGridHeightMultiplier;
                            remainder = 8;
                            break;
                        case DxPlay.Resolutions.TwentyFourByTwentyFour:
                            Grid = 24 * m_SnapToGridWidthMultiplier;
                            GridHeight = 24 * m_SnapToGridHeightMultiplier;
                            remainder = 24;
                            break;
                        case DxPlay.Resolutions.ThirtyTwoBySixteen:
                            Grid = 32 * m_SnapToGridWidthMultiplier;
                            GridHeight = 16 * m_SnapToGridHeightMultiplier;
                            remainder = 32;
                            break;
                        default:
                            Grid = 8 * m_SnapToGridWidthMultiplier;
                            GridHeight = 8 * m_SnapToGridHeightMultiplier;
                            remainder = 8;
                            break;
                    }

                    if (tempHorizontal > this.Width)
                    {
                        tempHorizontal = this.Width + remainder;
                        Checkremainder = tempHorizontal % Grid;
                        if (Checkremainder != 0)
                        {
                            tempHorizontal = tempHorizontal - (tempHorizontal % Grid);
                            if (tempHorizontal < 0)
                            {
                                tempHorizontal = 0;
                            }
                        }
                    }
                    else
                    {
                        tempHorizontal = CurrentMovingRectangle.X - startPos.X + currentPos.X;
                    }
                    if (tempVertical > this.Height)
                    {
                        tempVertical = this.Height;
                        Checkremainder = tempVertical % GridHeight;
                        if (Checkremainder != 0)
                        {
                            tempVertical = tempVertical - (tempVertical % GridHeight);
                            if (tempVertical < 0)
                            {
                                tempVertical = 0;
                            }
                        }
                    }
                    else
                    {
                        tempVertical = CurrentMovingRectangle.Y - startPos.Y + currentPos.Y;
                    }
                    rec = new System.Drawing.Rectangle(tempHorizontal, tempVertical, CurrentMovingRectangle.Width, CurrentMovingRectangle.Height);
                }
            }
            else if (this.CurrentResizeDirection == ResizeDirection.South)
            {
                x2 = CurrentMovingRectangle.X;
                y2 = CurrentMovingRectangle.Y;
                oRegionWidth = CurrentMovingRectangle.Width;
                // South edge: the height grows by the vertical drag with the top fixed, and never
                // drops below 5.
                oRegionHeight = CurrentMovingRectangle.Height + (currentPos.Y - startPos.Y);
                if (oRegionHeight < MINIMUM_HEIGHT)
                {
                    oRegionHeight = MINIMUM_HEIGHT;
                }
                rec = new System.Drawing.Rectangle(x2, y2, oRegionWidth, oRegionHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.North)
            {
                x2 = CurrentMovingRectangle.X;
                y2 = currentPos.Y;
                oRegionWidth = CurrentMovingRectangle.Width;
                // North edge: the bottom stays fixed. For Y = 100 and Height = 60, dragging from
                // 100 to 140 gives Y = 140 and Height = 20. Dragging to 170 gives Height -10,
                // which is clamped to 5 with Y = 160 - 5 = 155.
                oRegionHeight = CurrentMovingRectangle.Height - (currentPos.Y - startPos.Y);
                if (oRegionHeight < MINIMUM_HEIGHT)
                {
                    oRegionHeight = MINIMUM_HEIGHT;
                    y2 = (CurrentMovingRectangle.Y + CurrentMovingRectangle.Height) - MINIMUM_HEIGHT;
                }
                rec = new System.Drawing.Rectangle(x2, y2, oRegionWidth, oRegionHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.East)
            {
                x2 = CurrentMovingRectangle.X;
                y2 = CurrentMovingRectangle.Y;
                // East edge: the width grows by the horizontal drag with the left edge fixed, and
                // never drops below 5.
                oRegionWidth = CurrentMovingRectangle.Width + (currentPos.X - startPos.X);
                oRegionHeight = CurrentMovingRectangle.Height;
                if (oRegionWidth < MINIMUM_WIDTH)
                {
                    oRegionWidth = MINIMUM_WIDTH;
                }
                rec = new System.Drawing.Rectangle(x2, y2, oRegionWidth, oRegionHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.West)
            {
                x2 = currentPos.X;
                y2 = CurrentMovingRectangle.Y;
                // West edge: the right edge stays fixed; when the width would fall below 5, X is
                // set to right - 5.
                oRegionWidth = CurrentMovingRectangle.Width - (currentPos.X - startPos.X);
                oRegionHeight = CurrentMovingRectangle.Height;
                if (oRegionWidth < MINIMUM_WIDTH)
                {
                    oRegionWidth = MINIMUM_WIDTH;
                    x2 = (CurrentMovingRectangle.X + CurrentMovingRectangle.Width) - MINIMUM_WIDTH;
                }
                rec = new System.Drawing.Rectangle(x2, y2, oRegionWidth, oRegionHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.NorthWest)
            {
                y2 = currentPos.Y;
                x2 = currentPos.X;
                // Corner drags combine the two edge rules, and each clamped axis keeps its
                // opposite edge fixed.
                oRegionWidth = CurrentMovingRectangle.Width - (currentPos.X - startPos.X);
                oRegionHeight = CurrentMovingRectangle.Height - (currentPos.Y - startPos.Y);
                if (oRegionHeight < MINIMUM_HEIGHT)
                {
                    oRegionHeight = MINIMUM_HEIGHT;
                    y2 = (CurrentMovingRectangle.Y + CurrentMovingRectangle.Height) - MINIMUM_HEIGHT;
                }
                if (oRegionWidth < MINIMUM_WIDTH)
                {
                    oRegionWidth = MINIMUM_WIDTH;
                    x2 = (CurrentMovingRectangle.X + CurrentMovingRectangle.Width) - MINIMUM_WIDTH;
                }
                rec = new System.Drawing.Rectangle(x2, y2, oRegionWidth, oRegionHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.NorthEast)
            {
                x2 = CurrentMovingRectangle.X;
                y2 = currentPos.Y;
                oRegionWidth = CurrentMovingRectangle.Width + (currentPos.X - startPos.X);
                oRegionHeight = CurrentMovingRectangle.Height - (currentPos.Y - startPos.Y);
                if (oRegionWidth < MINIMUM_WIDTH)
                {
                    oRegionWidth = MINIMUM_WIDTH;
                }
                if (oRegionHeight < MINIMUM_HEIGHT)
                {
                    oRegionHeight = MINIMUM_HEIGHT;
                    y2 = (CurrentMovingRectangle.Y + CurrentMovingRectangle.Height) - MINIMUM_HEIGHT;
                }
                rec = new System.Drawing.Rectangle(x2, y2, oRegionWidth, oRegionHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.SouthEast)
            {
                x2 = CurrentMovingRectangle.X;
                y2 = CurrentMovingRectangle.Y;
                oRegionWidth = CurrentMovingRectangle.Width + (currentPos.X - startPos.X);
                oRegionHeight = CurrentMovingRectangle.Height + (currentPos.Y - startPos.Y);
                if (oRegionHeight < MINIMUM_HEIGHT)
                {
                    oRegionHeight = MINIMUM_HEIGHT;
                }
                if (oRegionWidth < MINIMUM_WIDTH)
                {
                    oRegionWidth = MINIMUM_WIDTH;
                }
                rec = new System.Drawing.Rectangle(x2, y2, oRegionWidth, oRegionHeight);
            }
            else if (CurrentResizeDirection == ResizeDirection.SouthWest)
            {
                x2 = currentPos.X;
                y2 = CurrentMovingRectangle.Y;
                oRegionWidth = CurrentMovingRectangle.Width - (currentPos.X - startPos.X);
                oRegionHeight = CurrentMovingRectangle.Height + (currentPos.Y - startPos.Y);
                if (oRegionHeight < MINIMUM_HEIGHT)
                {
                    oRegionHeight = MINIMUM_HEIGHT;
                }
                if (oRegionWidth < MINIMUM_WIDTH)
                {
                    oRegionWidth = MINIMUM_WIDTH;
                    x2 = (CurrentMovingRectangle.X + CurrentMovingRectangle.Width) - MINIMUM_WIDTH;
                }
                rec = new System.Drawing.Rectangle(x2, y2, oRegionWidth, oRegionHeight);
            }
            else
            {
                rec = new System.Drawing.Rectangle(CurrentMovingRectangle.X - startPos.X + currentPos.X, CurrentMovingRectangle.Y - startPos.Y + currentPos.Y,
                                                      CurrentMovingRectangle.Width, CurrentMovingRectangle.Height);
            }
            // Every preview, whether translated or resized, goes through the same snapping as
            // stored rectangles, so the preview matches what MouseUp will commit.
            rec = oGrid.GetSnappedRectangle(rec, m_SnapToGridHeightMultiplier, m_SnapToGridWidthMultiplier, this.Height, this.Width, m_viewer.ViewerSettings, isPrivacyRegion, m_viewer.PTZCompebilities);
            return rec;
        }
        /// <summary>
        /// Computes the preview line during a drag; CurrentMovingLine must be set. A Hand or
        /// Default cursor translates both ends, and a sizing cursor replaces only the grabbed
        /// endpoint with the pointer.
        /// </summary>
        private Line SetDrawingLineSize()
        {
            Line oLine = null;
            int x, x2, y, y2;
            if (this.Cursor == Cursors.Hand || this.Cursor == Cursors.Default)
            {
                // When the translated start point lies past both CheckWidth and Height, its
                // coordinates are clamped to Width and Height; the end point gets the same
                // treatment in the next branch, and otherwise both ends are simply translated.
                if ((CurrentMovingLine.StartPoint.X - startPos.X + currentPos.X) > CheckWidth && (CurrentMovingLine.StartPoint.Y - startPos.Y + currentPos.Y) > this.Height)
                {
                    x = CurrentMovingLine.StartPoint.X - startPos.X + currentPos.X;
                    y = CurrentMovingLine.StartPoint.Y - startPos.Y + currentPos.Y;
                    if (x > Width)
                    {
                        x = Width;
                    }
                    if (y > Height)
                    {
                        y = Height;
                    }
                    oLine = new Line(x, y, CurrentMovingLine.EndPoint.X - startPos.X + currentPos.X, CurrentMovingLine.EndPoint.Y - startPos.Y + currentPos.Y);
                }

                else if (CurrentMovingLine.EndPoint.X - startPos.X + currentPos.X > CheckWidth && CurrentMovingLine.EndPoint.Y - startPos.Y + currentPos.Y > this.Height)
                {
                    x2 = CurrentMovingLine.EndPoint.X - startPos.X + currentPos.X;
                    y2 = CurrentMovingLine.EndPoint.Y - startPos.Y + currentPos.Y;
                    if (x2 > Width)
                    {
                        x2 = Width;
                    }
                    if (y2 > Height)
                    {
                        y2 = Height;
                    }
                    oLine = new Line(CurrentMovingLine.StartPoint.X - startPos.X + currentPos.X, CurrentMovingLine.StartPoint.Y - startPos.Y + currentPos.Y, x2, y2);
                }
                else
                {
                    oLine = new Line(CurrentMovingLine.StartPoint.X - startPos.X + currentPos.X, CurrentMovingLine.StartPoint.Y - startPos.Y + currentPos.Y,
                                                      CurrentMovingLine.EndPoint.X - startPos.X + currentPos.X, CurrentMovingLine.EndPoint.Y - startPos.Y + currentPos.Y);
                }
            }
            else if (CurrentResizePoint == ResizePoint.Start)
            {
                // Endpoint drags set the grabbed end exactly at the pointer, without offset or
                // clamping, and leave the other end fixed.
                Point StartPointTemp = new Point(currentPos.X, currentPos.Y);
                oLine = new Line(StartPointTemp, CurrentMovingLine.EndPoint);
            }
            else if (CurrentResizePoint == ResizePoint.End)
            {
                Point EndPointTemp = new Point(currentPos.X, currentPos.Y);
                oLine = new Line(CurrentMovingLine.StartPoint, EndPointTemp);
            }
            else
            {
                Point StartpointTemp = new Point(CurrentMovingLine.StartPoint.X - startPos.X + currentPos.X, CurrentMovingLine.StartPoint.Y - startPos.Y + currentPos.Y);
                Point EndpointTemp = new Point(CurrentMovingLine.EndPoint.X - startPos.X + currentPos.X, CurrentMovingLine.EndPoint.Y - startPos.Y + currentPos.Y);
                oLine = new Line(StartpointTemp, EndpointTemp);
            }
            return oLine;
        }

        private bool isCheckZoomBoundary(Size size, Point point)
        {
            int x = point.X;
            int y = point.Y;

            int width = size.Width;
            int height = size.Height;

            this.Size = size;

            if (x > 0 && y > 0)                  //1
            {
                this.Location = new Point(0, 0);
            }
            else if ((x + width) < m_viewerSetting.DefaultSize.Width && y > 0)           //2
            {
                x = m_viewerSetting.DefaultSize.Width - width;
                this.Location = new Point(x, 0);
            }
            else if ((x + width) < m_viewerSetting.DefaultSize.Width && (y + height) < m_viewerSetting.DefaultSize.Height)        //3
            {
                x = m_viewerSetting.DefaultSize.Width - width;
                y = m_viewerSetting.DefaultSize.Height - height;
                this.Location = new Point(x, y);
            }
            else if ((x > 0) && ((y + height) < m_viewerSetting.DefaultSize.Height))         //4
            {
                y = m_viewerSetting.DefaultSize.Height - height;
                this.Location = new Point(0, y);
            }
            else if (x > 0)                    //5
            {
                this.Location = new Point(0, y);
            }
            else if ((x + width) < m_viewerSetting.DefaultSize.Width)           //6
            {
                x = m_viewerSetting.DefaultSize.Width - width;
                this.Location = new Point(x, y);
            }
            else if (y > 0)                       //7
            {
                this.Location = new Point(x, 0);
            }
            else if ((y + height) < m_viewerSetting.DefaultSize.Height)         //8
            {
                y = m_viewerSetting.DefaultSize.Height - height;
                this.Location = new Point(x, y);
            }
            else                                  //9
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a control pixel to a motion-detection tile. With TileWidth 16, video width 1280 and
        /// a display width of 640, ratioX is 8 px per tile; a click at X = 100 with no offset gives
        /// 12.5, truncated to column 12. int.Parse throws FormatException when a granularity string
        /// is not an integer.
        /// </summary>
        private bool checkClickedPointValidated(Point point)
        {
            MotionDetection MD = new MotionDetection(m_viewerSetting);

            int rowGranularity = int.Parse(m_viewerSetting.MotionDetectionSettings.RowGranularity);
            int columnGranularity = int.Parse(m_viewerSetting.MotionDetectionSettings.ColumnGranularity);
            float ratioX = (float)m_viewerSetting.MotionDetectionSettings.TileWidth * this.m_viewerSetting.DefaultSize.Width / this.m_viewerSetting.VideoWidth;
            float ratioY = (float)m_viewerSetting.MotionDetectionSettings.TileHeight * this.m_viewerSetting.DefaultSize.Height / this.m_viewerSetting.VideoHeight;

            float columnOffset = (float)m_viewerSetting.MotionDetectionSettings.ColumnOffset * this.m_viewerSetting.DefaultSize.Width / this.m_viewerSetting.VideoWidth;
            float rowOffset = (float)m_viewerSetting.MotionDetectionSettings.RowOffset * this.m_viewerSetting.DefaultSize.Height / this.m_viewerSetting.VideoHeight;

            // The cast to int truncates toward zero, so a point up to one tile left of or above
            // the offset still maps to column or row 0.
            float idxX = (float)(point.X - columnOffset) / ratioX;
            float idxY = (float)(point.Y - rowOffset) / ratioY;
            return MD.checkPointInRegion(MD.xy2Idx((int)idxX, (int)idxY));
        }

        /// <summary>
        /// Renders all rectangles and lines into a new DefaultSize bitmap that the caller owns. It
        /// also sets the move and resize flags from the cursor, and during a resize it writes the
        /// dragged shape back into the list at m_CurrentRegionIndex.
        /// </summary>
        public Bitmap setCanvas(bool IsMovingorDrawingRectangle)
        {
            try
            {
                Bitmap bmp = new Bitmap(this.m_viewerSetting.DefaultSize.Width, this.m_viewerSetting.DefaultSize.Height, PixelFormat.Format32bppArgb);
                Graphics gfx = Graphics.FromImage(bmp);
                gfx.Clear(Color.DarkGreen);

                Rectangle rec = Rectangle.Empty;
                Line tempLine = null;
                bool isrectangleCurrent = true;
                if (oGrid.CurrentDrawing.DrawGrid)
                {
                    gfx.DrawRectangle(pen, rec);
                    penWhite.Width = 1f;
                    oGrid.penWhite = penWhite;

                    // Videos narrower than 640 px turn on m_play's bilinear filtering and
                    // anti-aliased drawing; only the DrawGrid path touches these settings.
                    if (m_viewerSetting.VideoWidth < 640)
                    {
                        m_play.isBiLinearFiltering = true;
                        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    }
                    else
                    {
                        m_play.isBiLinearFiltering = false;
                    }
                }
                
                // The cursor picks the edit state: Hand or Default clears resizing and turns on
                // moving (moving only for Hand), while a sizing cursor turns on resizing. Lines or
                // rectangles are chosen by whether lines or arrows are allowed, not by the shape
                // under the pointer.
                if (this.Cursor == System.Windows.Forms.Cursors.Hand || this.Cursor == System.Windows.Forms.Cursors.Default)
                {
                    if (m_viewer.MaxLinesAllowed > 0 || m_viewer.MaxArrowsAllowed > 0)
                    {
                        isrectangleCurrent = false;
                        m_IsLineResizing = false;
                        if (this.Cursor == System.Windows.Forms.Cursors.Hand)
                        {
                            m_IsLineMoving = true;
                        }
                    }
                    else
                    {
                        isrectangleCurrent = false;
                        m_IsRectangleResizing = false;
                        if (this.Cursor == System.Windows.Forms.Cursors.Hand)
                        {
                            m_IsRectangleMoving = true;
                        }
                    }
                }
                else
                {
                    if (m_viewer.MaxLinesAllowed > 0 || m_viewer.MaxArrowsAllowed > 0)
                    {
                        isrectangleCurrent = true;
                        m_IsLineResizing = true;
                        m_IsLineMoving = false;
                    }
                    else
                    {
                        isrectangleCurrent = true;
                        m_IsRectangleResizing = true;
                        m_IsRectangleMoving = false;
                    }
                }
                // Each rectangle is logged on every paint, then drawn with a pen for its region
                // type, or LawnGreen in general mode.
                if (oGrid.rectangles.Count > 0)
                {
                    int iCount = 0;
                    foreach (Rectangle oRegion in oGrid.rectangles)
                    {
                        DebugLog.generateLog("VideoDockedControl::setCanvas()", 
                                string.Format("top: {0}, left: {1}, bottom: {2}, right: {3}, width: {4}, height: {5}"
                                , oRegion.Top
                                , oRegion.Left
                                , oRegion.Bottom
                                , oRegion.Right
                                , oRegion.Width
                                , oRegion.Height
                                ));
                        // For PTZ privacy only the first rectangle is drawn.
                        if (!(isPrivacyRegion && m_viewer.PTZCompebilities && iCount > 0))
                        {
                            // The selected rectangle is drawn with handles: the drag preview while
                            // a move is accepted with IsMovingorDrawingRectangle true, otherwise
                            // the stored one. It is skipped while m_DrawResizableRectangle is
                            // false.
                            if (CurrentMovingRectangle != Rectangle.Empty && iCount == m_CurrentRegionIndex)
                            {
                                if (m_IsRectangleMoving || m_IsRectangleResizing)
                                {
                                    if (!m_DrawResizableRectangle)
                                    {
                                        iCount++;
                                        continue;
                                    }
                                    if (IsMouseMove && IsMovingorDrawingRectangle == true)
                                    {
                                        rec = SetDrawingRectangleSize(IsMovingorDrawingRectangle);
                                    }
                                    else
                                    {
                                        rec = oRegion;
                                    }
                                    if (isGeneral)
                                    {
                                        pen = new Pen(Color.LawnGreen);
                                        pen.Width = 2;
                                        gfx.DrawRectangle(pen, rec);
                                        gfx = oGrid.DrawResizeRectangles(gfx, rec, penBlack, false, System.Drawing.Brushes.Red);
                                        
                                    }
                                    else
                                    {
                                        pen = oGrid.setPenColour(oGrid.Regions[iCount].RegionType);
                                        gfx.DrawRectangle(pen, rec);
                                        gfx = oGrid.DrawResizeRectangles(gfx, rec, penBlack, false, System.Drawing.Brushes.Red);
                                       
                                    }
                                    iCount++;
                                    continue;
                                }
                            }
                            if (isGeneral)
                            {
                                pen = new Pen(Color.LawnGreen);
                                pen.Width = 2;
                                gfx.DrawRectangle(pen, oRegion);                                
                            }
                            else
                            {
                                pen = oGrid.setPenColour(oGrid.Regions[iCount].RegionType);
                                gfx.DrawRectangle(pen, oRegion);                                
                            }
                            iCount++;
                        }
                    }
                    // Only a resize writes back here, because isrectangleCurrent is true only
                    // under a sizing cursor; moves are committed in MouseUp. Outside general mode
                    // the region Location follows the rectangle.
                    if (isrectangleCurrent && m_CurrentRegionIndex != -1)
                    {
                        oGrid.rectangles[m_CurrentRegionIndex] = rec;
                        if (!isGeneral && m_CurrentRegionIndex < oGrid.Regions.Count)
                        {
                            oGrid.Regions[m_CurrentRegionIndex].Location = oGrid.rectangles[m_CurrentRegionIndex].Location;
                        }
                    }
                }
                if (oGrid.lines.Count > 0)
                {
                    int iCount = 0;
                    pen = new Pen(Color.LawnGreen);
                    pen.Width = 2;
                    // Arrows are red with a round start cap and a 5 x 5 arrow end cap; plain lines
                    // are LawnGreen, 2 px wide.
                    if (m_viewer.MaxArrowsAllowed > 0)
                    {
                        pen = new Pen(Color.Red);
                        pen.Width = 2;
                        pen.StartCap = System.Drawing.Drawing2D.LineCap.RoundAnchor;
                        AdjustableArrowCap cap = new AdjustableArrowCap(5, 5);
                        pen.CustomEndCap = cap;
                    }
                    foreach (Line oLine in oGrid.lines)
                    {
                        if (CurrentMovingLine != null && iCount == m_CurrentRegionIndex)
                        {
                            if (m_IsLineMoving || m_IsLineResizing)
                            {
                                if (!m_DrawResizableRectangle)
                                {
                                    iCount++;
                                    continue;
                                }
                                if (IsMouseMove)
                                {
                                    tempLine = SetDrawingLineSize();
                                }
                                else
                                {
                                    tempLine = oLine;
                                }
                                gfx.DrawLine(pen, tempLine.StartPoint, tempLine.EndPoint);
                                gfx = oGrid.DrawLineResizeRectangles(gfx, tempLine, penBlack);
                                
                                iCount++;
                                continue;
                            }
                        }
                        gfx.DrawLine(pen, oLine.StartPoint, oLine.EndPoint);                        
                        iCount++;
                    }
                    // The same write-back rule as for rectangles: the list entry is replaced by
                    // the previewed line only while resizing.
                    if (isrectangleCurrent && m_CurrentRegionIndex != -1)
                    {
                        oGrid.lines[m_CurrentRegionIndex] = tempLine;
                    }
                }
                // Rubber band for a new rectangle, snapped the same way MouseUp will snap it and
                // drawn in CurrentDrawingColor.
                if (drawing && !m_DrawResizableRectangle && IsMouseMove == true)
                {
                    if (CurrentMovingRectangle != Rectangle.Empty && m_IsRectangleMoving)
                    {
                        gfx.DrawRectangle(penBlack, rec);
                    }
                    else
                    {
                        pen.Color = CurrentDrawingColor;
                        gfx.DrawRectangle(pen, oGrid.getRectangle(startPos, currentPos, m_SnapToGridHeightMultiplier, m_SnapToGridWidthMultiplier, this.Height, this.Width, m_viewer.ViewerSettings, isPrivacyRegion, m_viewer.PTZCompebilities));
                    }

                }
                else if (m_IsLineDrawing && !m_DrawResizableRectangle && IsMouseMove == true)
                {
                    // Rubber band for a new line, drawn straight from the press point to the
                    // pointer.
                    if (CurrentMovingLine != null && m_IsLineMoving)
                    {
                        gfx.DrawLine(penBlack, tempLine.StartPoint, tempLine.EndPoint);
                    }
                    else
                    {
                        pen.Color = CurrentDrawingColor;
                        if (m_viewer.MaxArrowsAllowed > 0)
                        {
                            pen = new Pen(Color.Red);
                            pen.Width = 2;
                            pen.StartCap = System.Drawing.Drawing2D.LineCap.RoundAnchor;
                            AdjustableArrowCap cap = new AdjustableArrowCap(5, 5);
                            pen.CustomEndCap = cap;
                        }
                        gfx.DrawLine(pen, startPos, currentPos);
                    }
                    
                }
                // Only the Graphics is disposed here; the bitmap goes to the caller.
                gfx.Dispose();
                return bmp;
            }
            catch (System.Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Inclusion is returned when no regions exist or exactly 8 do; Exclusion once four
        /// Inclusion regions are counted; Inclusion otherwise. For example, 3 Inclusion and 2
        /// Exclusion give Inclusion, and 4 Inclusion give Exclusion.
        /// </summary>
        private VideoRegionType SetNewRegionType()
        {
            if (oGrid.Regions.Count == 0)
            {
                return VideoRegionType.Inclusion;
            }
            if (oGrid.Regions.Count == 8)
            {
                return VideoRegionType.Inclusion;
            }
            int iInclusionCount = 0;
            foreach (RegionProperties Region in oGrid.Regions)
            {
                if (Region.RegionType == VideoRegionType.Inclusion)
                {
                    iInclusionCount++;
                }
                if (iInclusionCount == 4)
                {
                    return VideoRegionType.Exclusion;
                }
            }
            return VideoRegionType.Inclusion;
        }
       
        /// <summary>
        /// Privacy editor callback that stores the chosen color in the viewer settings.
        /// </summary>
        private void ChangeCurrentRegionColor(RegionColor CurrentColor)
        {
            m_viewerSetting.PrivacyRegionSettings.PrivacyRegionColor = CurrentColor;
        }
      
        /// <summary>
        /// Privacy editor callback for a change of the current region name. A match, ignoring case,
        /// selects that rectangle with the Hand cursor and drawing set, so it appears movable. An
        /// unknown name clears the selection.
        /// </summary>
        private void ReDrawRegion(string CurrentRegionName)
        {
            int iRegionIndex = oGrid.Regions.FindIndex(delegate(RegionProperties Region) { return Region.Name.Equals(CurrentRegionName.ToString(), StringComparison.CurrentCultureIgnoreCase); });
            if (iRegionIndex >= 0)
            {
                CurrentMovingRectangle = oGrid.rectangles[iRegionIndex];
                m_viewer.ctrPrivateRegion1.MyPropertyGrid.SelectedObject = this.oGrid.PrivacyRegionDrawing;
                m_DrawResizableRectangle = true;
                this.Cursor = System.Windows.Forms.Cursors.Hand;
                drawing = true;
                m_CurrentRegionIndex = iRegionIndex;
                m_viewer.ctrPrivateRegion1.DisablePropertyGridProperty(this.oGrid.PrivacyRegionDrawing, ISACTIVE_PROPERTY, false);
            }
            else
            {
                if (oGrid.PrivacyRegionDrawing != null)
                {
                    setLayout();
                    this.drawing = false;
                    m_viewer.ctrPrivateRegion1.DisablePropertyGridProperty(this.oGrid.PrivacyRegionDrawing, ISACTIVE_PROPERTY, false);
                }
            }
        }
      
        /// <summary>
        /// Privacy editor callback that sets IsActive on the region with the given name; nothing
        /// changes when no name matches.
        /// </summary>
        private void EnableChange(bool IsEnable, string CurrentRegionName)
        {
           int iRegionIndex = oGrid.Regions.FindIndex(delegate(RegionProperties Region) { return Region.Name.Equals(CurrentRegionName.ToString(), StringComparison.CurrentCultureIgnoreCase); });
            if(iRegionIndex>=0)
            {
                oGrid.Regions[iRegionIndex].IsActive = IsEnable; 
            }
        }
        #region motiondetection draw

        /// <summary>
        /// Composes the PTZ overlay. Outside fullscreen with any mode active it starts from the
        /// mode canvas, otherwise from the dashed frame when IsRectangleDraw is set. It then
        /// optionally adds a line from the centre to the pointer and the crosshair image.
        /// </summary>
        public Bitmap setMouseDirection(Point targetPoint, Point centerPoint, bool showMouseMovement)
        {
            Bitmap bmp = new Bitmap(this.m_viewerSetting.DefaultSize.Width, this.m_viewerSetting.DefaultSize.Height, PixelFormat.Format32bppArgb);
            try
            {
                Graphics gfx = Graphics.FromImage(bmp);
                gfx.Clear(Color.DarkGreen);
                gfx.CompositingQuality = CompositingQuality.HighQuality;
                gfx.InterpolationMode = InterpolationMode.High;
                gfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
                gfx.SmoothingMode = SmoothingMode.HighQuality;

                if (((m_viewerSetting.IsZoom && !m_viewerSetting.IsPanTilt) || (m_viewerSetting.IsPanTilt && !m_viewerSetting.IsZoom) || isMotionDetection || isFocusZoom || isPrivacyRegion || isCustomCameraSettings || isGeneral)
                    && !m_viewerSetting.IsFullscreen)
                {
                    // setCanvas(false) still updates the edit flags and may write shapes back,
                    // just as it does from Paint.
                    Bitmap canvas = setCanvas(false);
                    gfx.DrawImage(canvas, new Point(0, 0));
                }
                else
                {
                    if (IsRectangleDraw)
                    {
                        Bitmap bmpBMR = setBMRCanvas();
                        gfx.DrawImage(bmpBMR, new Point(0, 0));
                    }
                }
                if (showMouseMovement)
                {
                    Pen p = new Pen(Color.LawnGreen, 0.5f);
                    // Adding 8 to both stored points undoes the offset applied in Rotate, so the
                    // line joins the real centre and pointer while the crosshair image is drawn at
                    // the offset corner.
                    Point lineStart = new Point(centerPoint.X + 8, centerPoint.Y + 8);
                    Point lineEnd = new Point(traPoint.X + 8, traPoint.Y + 8);
                    gfx.DrawLine(p, lineStart, lineEnd);
                    gfx.DrawImage(DxPlay.Properties.Resources.crosshair, centerPoint);
                }
                gfx.Dispose();
                return bmp;
            }
            catch (System.Exception)
            {

                throw;
            }
        }

        #endregion
       
        /// <summary>
        /// Draws a dashed frame that covers 75 % of the control and is centred in it: for 640 x 480
        /// it is 480 x 360 at (80, 60). The frame size comes from the control, while the bitmap
        /// size comes from DefaultSize.
        /// </summary>
        public Bitmap setBMRCanvas()
        {
            Bitmap bmp = new Bitmap(this.m_viewerSetting.DefaultSize.Width, this.m_viewerSetting.DefaultSize.Height, PixelFormat.Format32bppArgb);
            try
            {
                Graphics gfx = Graphics.FromImage(bmp);
                gfx.Clear(Color.DarkGreen);

                Rectangle rec = Rectangle.Empty;
                int mHeight = this.Height;
                int mWidth = this.Width;
                int rHeight = (mHeight * 75) / 100;
                int rWidth = (mWidth * 75) / 100;
                rec = new Rectangle(((mWidth - rWidth) / 2), ((mHeight - rHeight) / 2), rWidth, rHeight);
                Pen dashPen = new Pen(Color.LightGray, 3);
                dashPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                gfx.DrawRectangle(dashPen, rec);
                gfx.Dispose();
                return bmp;
            }
            catch (System.Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Only requests a repaint; Paint then rebuilds the overlay from the current flags.
        /// </summary>
        public void clearCanvas()
        {
            CallOnPaint(true);
        }

        public void SetRectangleBorderOnSelectedRegionPublic(int RegionNumberSelected, float fZoomDifference)
        {
            // The scale change is applied to the viewer settings' current region and stored there;
            // the invalidate then runs Paint, which redraws the border with no further change.
            m_play.bitmap = SetRectangleBorderOnSelectedRegion(m_viewerSetting.DewarpLibrarySettings.CurrentRegion, fZoomDifference);
           this.Invalidate();
        }

        /// <summary>
        /// Draws the tile border and zoom label for rectilinear fisheye views and throws for any
        /// other view. The zoom difference is added to the stored scale, clamped to 0.7..12 and
        /// written back, so repeated calls add up: 1.5 plus 0.5 is stored as 2.0 and labelled
        /// x2.00.
        /// </summary>
        private Bitmap SetRectangleBorderOnSelectedRegion(int RegionNumberSelected, float fZoomDifference)
        {
            if (m_viewerSetting.DewarpLibrarySettings.FisheyeView != FisheyeViews.RECTILINEAR
                && m_viewerSetting.DewarpLibrarySettings.FisheyeView != FisheyeViews.RECTILINEAR_4R
                && m_viewerSetting.DewarpLibrarySettings.FisheyeView != FisheyeViews.RECTILINEAR_103R
                && m_viewerSetting.DewarpLibrarySettings.FisheyeView != FisheyeViews.RECTILINEAR_108R)
            {
                throw new Exception("Invalid Fisheye Mode selected");
            }
            Bitmap bmp = new Bitmap(this.m_viewerSetting.DefaultSize.Width, this.m_viewerSetting.DefaultSize.Height, PixelFormat.Format32bppArgb);
            try
            {
                Graphics gfx = Graphics.FromImage(bmp);
                gfx.Clear(Color.DarkGreen);

                Rectangle rec = Rectangle.Empty;

                float fAddValue = m_viewerSetting.DewarpLibrarySettings.GetScaleValueForZoomingDisplay(m_viewerSetting.DewarpLibrarySettings.FisheyeView, RegionNumberSelected);
                string strDisplayString = "x";
                fAddValue = fAddValue + fZoomDifference;
                if (fAddValue < 0.7)
                {
                    fAddValue = 0.7f;
                }
                if (fAddValue > 12)
                {
                    fAddValue = 12;
                }
                m_viewerSetting.DewarpLibrarySettings.SetScaleValueForZoomingDisplay(m_viewerSetting.DewarpLibrarySettings.FisheyeView, RegionNumberSelected, fAddValue);

                strDisplayString += string.Format("{0:N2}", fAddValue);
                Rectangle rec4checktext = Rectangle.Empty;
                Font drawFont = new Font("Arial", 16);
                SolidBrush drawBrush = new SolidBrush(Color.LightYellow);

                // The 4R and 103R views use a 2 x 2 layout of 360 px tiles, numbered left to right
                // and then top to bottom; 108R uses a 3 x 3 layout of 240 px tiles. A tile number
                // outside the layout leaves rec empty.
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R)
                {
                    if (RegionNumberSelected == 1)
                    {
                        rec = new Rectangle(0, 0, 360, 360);
                    }
                    else if (RegionNumberSelected == 2)
                    {
                        rec = new Rectangle(360, 0, 360, 360);
                    }
                    else if (RegionNumberSelected == 3)
                    {
                        rec = new Rectangle(0, 360, 360, 360);
                    }
                    else if (RegionNumberSelected == 4)
                    {
                        rec = new Rectangle(360, 360, 360, 360);
                    }
                }
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                {
                    if (RegionNumberSelected == 1)
                    {
                        rec = new Rectangle(0, 0, 240, 240);
                    }
                    else if (RegionNumberSelected == 2)
                    {
                        rec = new Rectangle(240, 0, 240, 240);
                    }
                    else if (RegionNumberSelected == 3)
                    {
                        rec = new Rectangle(480, 0, 240, 240);
                    }
                    else if (RegionNumberSelected == 4)
                    {
                        rec = new Rectangle(0, 240, 240, 240);
                    }
                    else if (RegionNumberSelected == 5)
                    {
                        rec = new Rectangle(240, 240, 240, 240);
                    }
                    else if (RegionNumberSelected == 6)
                    {
                        rec = new Rectangle(480, 240, 240, 240);
                    }
                    else if (RegionNumberSelected == 7)
                    {
                        rec = new Rectangle(0, 480, 240, 240);
                    }
                    else if (RegionNumberSelected == 8)
                    {
                        rec = new Rectangle(240, 480, 240, 240);
                    }
                    else if (RegionNumberSelected == 9)
                    {
                        rec = new Rectangle(480, 480, 240, 240);
                    }
                }
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R || m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                {
                    // The scale label is drawn in every tile except tile 2 of 103R and tile 5 of
                    // 108R; those tiles still get the dashed border.
                    if (!(m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R && RegionNumberSelected == 2)
                        && !(m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R && RegionNumberSelected == 5))
                    {
                        rec4checktext.Location = new Point(rec.X + 5, rec.Y + 5);
                        StringFormat drawFormat = new StringFormat();
                        gfx.DrawString(strDisplayString, drawFont, drawBrush, rec4checktext.Location, drawFormat);
                    }
                    Pen borderPen = new Pen(Color.LightGray, 4);
                    borderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    gfx.DrawRectangle(borderPen, rec);
                }
                else if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR)
                {
                    rec4checktext.Location = new Point(5, 5);
                    StringFormat drawFormat = new StringFormat();
                    gfx.DrawString(strDisplayString, drawFont, drawBrush, rec4checktext.Location, drawFormat);                   
                }

                gfx.Dispose();
                return bmp;
            }
            catch (System.Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Callers pass the index of the selected or of the last region in Regions.
        /// </summary>
        private void BrowsableChange(int RegionIndex)
        {
            // Every call writes a log line. Custom settings mode applies BrowsablrGridProperty to
            // four properties of the region and motion detection to two; RegionIndex must be
            // within Regions.
            DebugLog.generateLog("VideoDockedControl::BrowsableChange", RegionIndex.ToString());

            if (isCustomCameraSettings)
            {
                m_viewer.ctrCustom1.BrowsablrGridProperty(this.oGrid.Regions[RegionIndex], "Sensitivity");
                m_viewer.ctrCustom1.BrowsablrGridProperty(this.oGrid.Regions[RegionIndex], "Threshold");
                m_viewer.ctrCustom1.BrowsablrGridProperty(this.oGrid.Regions[RegionIndex], "Name");
                m_viewer.ctrCustom1.BrowsablrGridProperty(this.oGrid.Regions[RegionIndex], "IsActive");
            }
            else if (isMotionDetection)
            {
                m_viewer.ctrMotionDetection1.BrowsablrGridProperty(this.oGrid.Regions[RegionIndex], "Name");
                m_viewer.ctrMotionDetection1.BrowsablrGridProperty(this.oGrid.Regions[RegionIndex], "IsActive");
            }            
        }

        #region FishEye Zooming Support

        private void AddzoomScaleforFishEye()
        {
           
        }

        #endregion

        /// <summary>
        /// Keeps the stored PTZ zones in step with the one-entry working lists. Add stores the
        /// working rectangle as a new zone; Delete removes it and empties the working lists; Modify
        /// replaces the stored copy, moving it to the end; Assign loads a stored region into the
        /// working Regions and repaints; DeleteAdd removes a zone by name. Action strings are
        /// compared exactly.
        /// </summary>
        public void PTZRegionUpdate(string Action, RegionList RegionAdd)
        {
            if (Action == "Add")
            {
                int tempRegionIndex = 1;
                tempRegionIndex = GetRegionIndex(tempRegionIndex);

                RegionProperties TempRegionProperties = new RegionProperties(RegionAdd.RegionName, new RegionProperties.CheckDuplicate(oGrid.CheckDuplicates),
                                                                                               new RegionProperties.CheckRegionTypeValidation(oGrid.CheckRegionTypeValidation), SetNewRegionType(), tempRegionIndex, new RegionProperties.GetRegionName(GetRegionName));

                oGrid.PTZRegions.Add(TempRegionProperties);
                // Add expects the working rectangles list to hold at least one entry, because it
                // stores element 0.
                oGrid.PTZrectangles.Add(oGrid.rectangles[0]);
            }
            else if (Action == "Delete")
            {
                // Find returns null for a name that is not stored, IndexOf then gives -1, and
                // nothing is removed.
                int tempRegionIndex = oGrid.PTZRegions.IndexOf(oGrid.PTZRegions.Find(t => t.Name == oGrid.Regions[0].Name));
                if (tempRegionIndex >= 0)
                {
                    oGrid.PTZrectangles.RemoveAt(tempRegionIndex);
                    oGrid.PTZRegions.RemoveAt(tempRegionIndex);
                    oGrid.rectangles = new List<Rectangle>();
                    oGrid.Regions = new List<RegionProperties>();
                }
            }
            else if (Action == "Modify")
            {
                int tempRegionIndex = oGrid.PTZRegions.IndexOf(oGrid.PTZRegions.Find(t => t.Name == oGrid.Regions[0].Name));
                if (tempRegionIndex >= 0)
                {
                    oGrid.PTZrectangles.RemoveAt(tempRegionIndex);
                    oGrid.PTZRegions.RemoveAt(tempRegionIndex);

                    oGrid.PTZrectangles.Add(oGrid.rectangles[0]);
                    oGrid.PTZRegions.Add(oGrid.Regions[0]);
                }
            }
            else if (Action == "Assign")
            {
                int tempRegionIndex = oGrid.PTZRegions.IndexOf(oGrid.PTZRegions.Find(t => t.Name == RegionAdd.RegionName));
                if (tempRegionIndex >= 0)
                {
                    // Assign replaces only the working Regions list; the working rectangles are
                    // left as they are before the overlay is rebuilt.
                    RegionProperties tempdata = oGrid.PTZRegions[tempRegionIndex];
                    oGrid.Regions = new List<RegionProperties>();
                    oGrid.Regions.Add(tempdata);

                    m_play.bitmap = setCanvas(false);
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();                 
                }
            }
            else if (Action == "DeleteAdd")
            {
                int tempRegionIndex = oGrid.PTZRegions.IndexOf(oGrid.PTZRegions.Find(t => t.Name == RegionAdd.RegionName));
                if (tempRegionIndex >= 0)
                {
                    oGrid.PTZrectangles.RemoveAt(tempRegionIndex);
                    oGrid.PTZRegions.RemoveAt(tempRegionIndex);
                }

            }
        }
    
        /// <summary>
        /// When ISRegionAdd is true, a single active region is installed with the next free name,
        /// the privacy color from settings and the lowest free PTZ index of 1..4. The working
        /// rectangles are always replaced by one 240 x 240 rectangle centred on (320, 240), which
        /// is (200, 120) before snapping.
        /// </summary>
        public void AddDefaultRegion(bool ISRegionAdd)
        {
            if (ISRegionAdd == true)
            {
                System.Collections.Generic.List<RegionProperties> oList1 = new System.Collections.Generic.List<RegionProperties>();

                int iRegionIndex = 1;
                if (oGrid.PTZRegions != null && oGrid.PTZRegions.Count > 0)
                {
                    for(int i=1;i<=4;i++)
                    {
                        if(oGrid.PTZRegions.Exists(t => { return t.Index == i; }) == false)
                        {
                            iRegionIndex = i;
                            break;
                        }
                    }
                }

                RegionProperties r = new RegionProperties(new RegionProperties.CheckDuplicate(oGrid.CheckDuplicates));
                r.Name = GetRegionName();
                r.IsActive = true;     
                r.Color = this.m_viewerSetting.PrivacyRegionSettings.PrivacyRegionColor;
                r.Index = iRegionIndex;
                oList1.Add(r); 
                oGrid.SetRegions(oList1);
            }
            System.Collections.Generic.List<Rectangle> oList2 = new System.Collections.Generic.List<Rectangle>();
            Rectangle myrect = new Rectangle();
            myrect.Width = 240;
            myrect.Height = 240;
            int center_X = 320;
            int center_Y = 240;
            myrect.X = center_X - (myrect.Width / 2);
            myrect.Y = center_Y - (myrect.Height / 2);

            myrect = oGrid.GetSnappedRectangle(myrect, m_SnapToGridHeightMultiplier, m_SnapToGridWidthMultiplier, this.Height, this.Width, m_viewer.ViewerSettings, isPrivacyRegion, m_viewer.PTZCompebilities);
            oList2.Add(myrect);

            oGrid.SetRectangles(oList2);
        }
        #region motionDection

        /// <summary>
        /// Recomputes the centre from the current control size, reloads the arrow image and rotates
        /// it by the angle that mouseDirection computes from the centre to the pointer. Both points
        /// keep the 8 px offset.
        /// </summary>
        public void Rotate(int lX, int lY)
        {
            centerX = this.Width / 2;
            centerY = this.Height / 2;
            centerPoint = new Point(centerX - 8, centerY - 8);
            traPoint = new Point(lX - 8, lY - 8);
            srcImage = new Bitmap(global::DxPlay.Properties.Resources.small_right_arrow);
            srcImage = (Bitmap)srcImage.Clone();
            srcImage = mouseDirection.RotateImage(srcImage, mouseDirection.calcRotationAngleInDegrees(this.centerPoint, this.traPoint));
        }

        /// <summary>
        /// Sets the initial crosshair corner 8 px up and left of the control centre; Rotate
        /// replaces the point on each later pointer update.
        /// </summary>
        private void loadPictures()
        {
            centerPoint.X = this.Width / 2 - 8;
            centerPoint.Y = this.Height / 2 - 8;

        }

        #endregion motionDection

        /// <summary>
        /// Acts only in PTZ drive mode, that is with no zoom-only, pan/tilt-only, drawing or
        /// camera-setting state. It marks the button as down and pushes the direction overlay, with
        /// the line and crosshair shown only when mouse PTZ is allowed.
        /// </summary>
        private void CursorDown()
        {
            if (!((m_viewerSetting.IsZoom && !m_viewerSetting.IsPanTilt) ||
                (m_viewerSetting.IsPanTilt && !m_viewerSetting.IsZoom) ||
                isMotionDetection ||
                isFocusZoom ||
                isPrivacyRegion ||
                isCustomCameraSettings ||
                this.isCameraSetting ||
                isGeneral))
            {
                isMouseDown = true;
                if (m_play != null)
                {
                    m_play.bitmap = setMouseDirection(this.traPoint, this.centerPoint, m_viewer.IsPTZUsingMouseAllowed);
                    m_play.setDrawingtoVideo();
                }
            }
        }
        /// <summary>
        /// Ends PTZ drive: clears the overlay, stops the timer when mouse PTZ is allowed, and sends
        /// a PanTiltZoom command with all four values set to 0.
        /// </summary>
        private void CursorUp()
        {
            if (!((m_viewerSetting.IsZoom && !m_viewerSetting.IsPanTilt) ||
                (m_viewerSetting.IsPanTilt && !m_viewerSetting.IsZoom) ||
                isMotionDetection ||
                isFocusZoom ||
                isPrivacyRegion ||
                isCustomCameraSettings ||
                this.isCameraSetting ||
                isGeneral))
            {
                isMouseDown = false;
                if (m_play != null)
                {
                    m_play.bitmap = null;
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                }
                if (m_viewer.IsPTZUsingMouseAllowed)
                {
                    Mouse_timer.Stop();
                }

                m_viewer.ctrPtzPrivacy1_PanTiltZoom_button_click(0, 0, 0, 0, "PanTiltZoom");
            }
        }

        private void VideoDockedControl_MouseLeave(object sender, EventArgs e)
        {
            if (m_viewer.PTZCompebilities)
            {
                cursorPosition();
            }
        }

        //According to windows system to find the current mouse's location.
        public void cursorPosition()
        {
            // Cursor.Position is in screen coordinates and is passed to Rotate unchanged. The
            // overlay is refreshed without the direction line, and only while no button is held in
            // drive mode.
            if (!isMouseDown)
            {
                int x, y;
                x = Cursor.Position.X;
                y = Cursor.Position.Y;
                Rotate(x, y);
                if (!((m_viewerSetting.IsZoom && !m_viewerSetting.IsPanTilt) ||
                    (m_viewerSetting.IsPanTilt && !m_viewerSetting.IsZoom) ||
                    isMotionDetection ||
                    isFocusZoom ||
                    isPrivacyRegion ||
                    isCustomCameraSettings ||
                    this.isCameraSetting ||
                    isGeneral))
                {
                    if (m_play != null)
                    {
                        m_play.bitmap = setMouseDirection(this.traPoint, this.centerPoint, false);
                        m_play.isImageSent = false;
                        m_play.setDrawingtoVideo();
                    }
                }
            }
        }
        /// <summary>
        /// Each tick turns the pointer offset from the centre into pan and tilt values through
        /// mouseDirection and sends them with zoom set to 0.
        /// </summary>
        private void Mouse_timer_Tick(object sender, EventArgs e)
        {

            if (IsRequestComplete)
            {
                IsRequestComplete = false;
                 int outX, outY;
                mouseDirection.getLocationPan_Tilt(this.traPoint, this.centerPoint, this);
                outX = mouseDirection.outX;
                outY = mouseDirection.outY;
                m_viewer.ctrPtzPrivacy1_PanTiltZoom_button_click(outX, outY, 0, 0, "PanTiltZoom");
                IsRequestComplete = true;
            }
        }

        #region FishEye Scrolling Support

        /// <summary>
        /// Maps a point to a one-based fisheye tile: 360 px tiles in a 2 x 2 layout for 4R and
        /// 103R, 240 px tiles in a 3 x 3 layout for 108R, and -1 for other views. In 108R, (500,
        /// 250) gives column 2 and row 1, which is tile 6.
        /// </summary>
        private int GetCurrentRegionByPoint(Point ptClicked)
        {
            int iQuadrent = 1;
            int iWholeViewQuadrent = 720;
            int iFourGridQuadrent = 360;
            if (FisheyeViews.RECTILINEAR_4R == m_viewerSetting.DewarpLibrarySettings.FisheyeView
                || FisheyeViews.RECTILINEAR_103R == m_viewerSetting.DewarpLibrarySettings.FisheyeView)
            {
                iQuadrent = iFourGridQuadrent;
            }
            else if (FisheyeViews.RECTILINEAR_108R == m_viewerSetting.DewarpLibrarySettings.FisheyeView)
            {
                iQuadrent = 240;
            }
            else
            {
                iQuadrent = iWholeViewQuadrent;
            }
           
            // Integer division gives the column and row. Any pair not matched below falls to the
            // last tile, so (800, 10) in 4R gives column 2 and maps to tile 4; negative
            // coordinates round toward 0 and count as column or row 0.
            int iWidthQuadrent = ptClicked.X / iQuadrent;
            int iHeightQuadrent = ptClicked.Y / iQuadrent;
            int iRegionIndex=-1;
            if (FisheyeViews.RECTILINEAR_4R == m_viewerSetting.DewarpLibrarySettings.FisheyeView
                || FisheyeViews.RECTILINEAR_103R == m_viewerSetting.DewarpLibrarySettings.FisheyeView)
            {
                // TopLeft, TopRight, BottomLeft, BottomRight
                if (iWidthQuadrent == 0 && iHeightQuadrent == 0)
                {
                    iRegionIndex = 1;
                }
                else if(iWidthQuadrent == 1 && iHeightQuadrent == 0)
                {
                    iRegionIndex = 2;
                }
                else if (iWidthQuadrent == 0 && iHeightQuadrent == 1)
                {
                    iRegionIndex = 3;
                }
                else
                {
                    iRegionIndex = 4;
                }
            }
            else if (FisheyeViews.RECTILINEAR_108R == m_viewerSetting.DewarpLibrarySettings.FisheyeView)
            {
                // 3x3 grid
                if (iWidthQuadrent == 0 && iHeightQuadrent == 0)
                {
                    iRegionIndex = 1;
                }
                else if (iWidthQuadrent == 1 && iHeightQuadrent == 0)
                {
                    iRegionIndex = 2;
                }
                else if (iWidthQuadrent == 2 && iHeightQuadrent == 0)
                {
                    iRegionIndex = 3;
                }
                else if (iWidthQuadrent == 0 && iHeightQuadrent == 1)
                {
                    iRegionIndex = 4;
                }
                else if (iWidthQuadrent == 1 && iHeightQuadrent == 1)
                {
                    iRegionIndex = 5;
                }
                else if (iWidthQuadrent == 2 && iHeightQuadrent == 1)
                {
                    iRegionIndex = 6;
                }
                else if (iWidthQuadrent == 0 && iHeightQuadrent == 2)
                {
                    iRegionIndex = 7;
                }
                else if (iWidthQuadrent == 1 && iHeightQuadrent == 2)
                {
                    iRegionIndex = 8;
                }
                else
                {
                    iRegionIndex = 9;
                }
            }
            return iRegionIndex;
        }   
        #endregion
    }
}
