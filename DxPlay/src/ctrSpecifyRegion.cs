/*
 * Provides a 640x480 picture-box canvas on which rectangular regions are drawn, selected, moved,
 * resized, snapped to a grid and deleted. Three index-aligned lists hold each region's rectangle,
 * its RegionProperties and its ShapeProperties, and every add, move or delete changes all three at
 * the same index. Mouse-down records the press point and picks a mode, mouse-move tracks the
 * pointer and asks for a repaint, and mouse-up commits the result, while the paint handler
 * computes the live rectangle from the two points. The control's Cursor value doubles as mode
 * state, read by painting and by mouse-down to tell moving from resizing.
 */
using DxPlay.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DxPlay.Repository;
using System.Drawing;

namespace DxPlay
{
    /// <summary>
    /// This class will display the video image and user can draw a rectangle 
    /// </summary>
    public class ctrSpecifyRegion : UserControl
    {
        /// <summary>
        /// Pens reused on every paint: penBlack outlines the selected rectangle and its handles,
        /// penRed and penGreen colour exclusion and other regions, penWhite draws the dotted grid,
        /// and pen starts as its own thin green pen and afterwards points at whichever of red or
        /// green setPenColour last picked.
        /// </summary>
        Pen penBlack;
        Pen penRed;
        Pen penWhite;
        Pen pen;
        Pen penGreen;
        /// <summary>
        /// Press point and latest drag point; every live rectangle, whether new, moved or resized,
        /// is derived from these two.
        /// </summary>
        Point startPos;
        Point currentPos;
        /// <summary>
        /// Set by a press that starts a draw or selects a region and cleared on left release;
        /// mouse-move only tracks the pointer while it is set.
        /// </summary>
        bool drawing;
        /// <summary>
        /// Eight 10x10 handle squares rebuilt each time the selected region is painted and
        /// hit-tested by ChangeResizeCursor and mouse-down, so hit tests use the positions last
        /// drawn.
        /// </summary>
        Rectangle NW; //Resize Rectangle(North West)
        Rectangle N;  //Resize Rectangle(North)
        Rectangle NE; //Resize Rectangle(North East)
        Rectangle W;  //Resize Rectangle(West)
        Rectangle E;  //Resize Rectangle(East)
        Rectangle SW; //Resize Rectangle(South West)
        Rectangle S;  //Resize Rectangle(South)
        Rectangle SE; //Resize Rectangle(South East)

        //constants
        const string REGION = "Region";
        const string DELETE_REGION = "Delete Region";
        const string RESTORE_VALUES = "Restore Values";
        /// <summary>
        /// Values given to the region built by setRegion and to the selected region by the Restore
        /// Values menu item.
        /// </summary>
        const int RESTORE_DEFAULT_SENSITIVITY = 80;
        const int RESTORE_DEFAULT_THRESHHOLD = 20;
        const string ISACTIVE_PROPERTY = "IsActive";
        const int DRAG_HANDLE_SIZE = 10;
        /// <summary>
        /// Lower bounds for a resized side before snapping; snapping afterwards raises any size to
        /// at least one grid cell.
        /// </summary>
        const int MINIMUM_WIDTH = 5;
        const int MINIMUM_HEIGHT = 5;
        /// <summary>
        /// Size of the control and of the canvas, and the size SetImage scales the opened bitmap
        /// to.
        /// </summary>
        const int BITMAP_WIDTH = 640;
        const int BITMAP_HEIGHT = 480;
        
        /// <summary>
        /// Both flags start true, meaning edit mode where a press selects, moves or resizes; both
        /// false means the next press draws a new region. setCanvas updates them from the cursor on
        /// each paint, and every left mouse-up sets both back to true.
        /// </summary>
        bool m_IsRectangleMoving;
        bool m_IsRectangleResizing;
        /// <summary>
        /// Set by mouse-down when the press lands on the selected region's handles or on a region's
        /// body; while set, painting draws that region at its live position with handles.
        /// </summary>
        bool m_DrawResizableRectangle;
        /// <summary>
        /// Index of the selected entry in the three lists, or -1 after a press that hits no region.
        /// </summary>
        int m_CurrentRegionIndex;
        /// <summary>
        /// Which handle is being dragged; None means the drag moves the whole rectangle.
        /// </summary>
        ResizeDirection CurrentResizeDirection;
        /// <summary>
        /// Scale the base grid cell in GetSnappedRectangle and DrawSnapGrid; both are set only to 1
        /// here, so cells are the plain resolution sizes.
        /// </summary>
        int m_SnapToGridWidthMultiplier;
        int m_SnapToGridHeightMultiplier;
        /// <summary>
        /// Copy of the selected rectangle as it was when selected or last committed. The lists are
        /// searched for an entry equal to it by value, and live rectangles are offsets from it;
        /// Rectangle.Empty means nothing is selected.
        /// </summary>
        Rectangle CurrentMovingRectangle;
        /// <summary>
        /// Built anew on each right-click over a selected region, after the previous menu is
        /// disposed.
        /// </summary>
        ContextMenu mnuContextMenu;
        MenuItem mnuDeleteRegion;
        MenuItem mnuRestoreDefault;
        Resolutions CurrentResolution;

        /// <summary>
        /// Holds the grid resolution and the grid toggle; built in the constructor with callbacks
        /// that re-snap stored rectangles and repaint.
        /// </summary>
        public DrawingProperties CurrentDrawing;
        /// <summary>
        /// Entry i of rectangles, Regions and shapeProperties describes the same region, so every
        /// insert or removal must touch all three at one index.
        /// </summary>
        private List<Rectangle> rectangles = new List<Rectangle>();
        private List<RegionProperties> Regions = new List<RegionProperties>();
        private List<ShapeProperties> shapeProperties = new List<ShapeProperties>();
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.PictureBox pctMainCanvas;

        /// <summary>
        /// Reports the flag setCanvas keeps in step with the cursor: a hand cursor or a left
        /// mouse-up sets it, a resize cursor or the Draw Region item clears it.
        /// </summary>
        public bool IsRectangleMoving
        {
            get
            {
                return m_IsRectangleMoving;
            }
        }

        /// <summary>
        /// Cleared by a paint under the hand or default cursor or by the Draw Region item; set by a
        /// paint under a resize cursor and by each left mouse-up.
        /// </summary>
        public bool IsRectangleResizing
        {
            get
            {
                return m_IsRectangleResizing;
            }
        }

        /// <summary>
        /// Stores the caller's list itself, not a copy; it must stay the same length as the lists
        /// given to SetRegions and SetShapeProperties, since painting and mouse-up index all three
        /// together.
        /// </summary>
        public void SetRectangles(List<Rectangle> rects)
        {
            rectangles = rects;
        }

        /// <summary>
        /// Same list-sharing and length rule as SetRegions' siblings; CheckDuplicates searches
        /// whichever list is stored here.
        /// </summary>
        public void SetRegions(List<RegionProperties> regions)
        {
            this.Regions = regions;
        }

        public void SetShapeProperties(List<ShapeProperties> shapeProp)
        {
            shapeProperties = shapeProp;
        }
        /// <summary>
        /// Path of the image file read by SetImage; it must be set before SetImage is called.
        /// </summary>
        public string BitmapFilePath { get; set; }
        public string XMLFilePath { get; set; }
        #region constructors
        /// <summary>
        /// The default Constructor
        /// </summary>
        public ctrSpecifyRegion()
        {
            // InitializeComponent runs first because the canvas it creates is configured at the
            // end of this constructor.
            InitializeComponent();
            CurrentMovingRectangle = Rectangle.Empty;
            SetResizeRectanglesEmpty();
            // Start in edit mode: a press selects, moves or resizes, and drawing a new region
            // needs the Draw Region item.
            m_IsRectangleMoving = m_IsRectangleResizing = true;
            CurrentResizeDirection = ResizeDirection.None;
            // Starts on the 24x24 grid and hands DrawingProperties two callbacks:
            // ChangeCurrentResolution re-snaps stored rectangles and ReDrawSnapGrid repaints the
            // canvas.
            CurrentDrawing = new DrawingProperties(Resolutions.TwentyFourByTwentyFour, new DrawingProperties.ChangeResolution(ChangeCurrentResolution), new DrawingProperties.DrawSnapGrid(ReDrawSnapGrid));
            // Keeps the resolution the rectangles were last snapped to. ChangeCurrentResolution
            // updates it only after the rectangles are re-snapped.
            CurrentResolution = CurrentDrawing.Resolution;
            penBlack = new Pen(Color.Black);
            penGreen = new Pen(Color.LawnGreen);
            penRed = new Pen(Color.Red);
            pen = new Pen(Color.LawnGreen);
            penGreen.Width = 2;
            penBlack.Width = 2;
            penWhite = new Pen(Color.White);
            penWhite.Width = .1F;
            penWhite.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            m_SnapToGridWidthMultiplier = 1;
            m_SnapToGridHeightMultiplier = 1;
            // StretchImage scales any image set on the canvas to its 640x480 size, so rectangles
            // are always held in canvas pixels.
            pctMainCanvas.SizeMode = PictureBoxSizeMode.StretchImage;
        }
        #endregion

        /// <summary>
        /// Releases the components of the control
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; it owns the right-click strip
            // created with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the canvas, its right-click strip with Select Region and Draw Region items, and
        /// wires the canvas mouse and paint events that drive all editing.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrSpecifyRegion));
            this.pctMainCanvas = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pctMainCanvas)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pctMainCanvas
            // 
            this.pctMainCanvas.ContextMenuStrip = this.contextMenuStrip1;
            this.pctMainCanvas.Location = new System.Drawing.Point(0, 0);
            this.pctMainCanvas.Name = "pctMainCanvas";
            this.pctMainCanvas.Size = new System.Drawing.Size(BITMAP_WIDTH, BITMAP_HEIGHT);
            this.pctMainCanvas.TabIndex = 0;
            this.pctMainCanvas.TabStop = false;
            this.pctMainCanvas.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pctMainCanvas_MouseMove);
            this.pctMainCanvas.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pctMainCanvas_MouseDown);
            this.pctMainCanvas.Paint += new System.Windows.Forms.PaintEventHandler(this.pctMainCanvas_Paint);
            this.pctMainCanvas.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pctMainCanvas_MouseUp);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(146, 48);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem1.Image")));
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(145, 22);
            this.toolStripMenuItem1.Text = "Select Region";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem2.Image")));
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(145, 22);
            this.toolStripMenuItem2.Text = "Draw Region";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // ctrSpecifyRegion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pctMainCanvas);
            this.Name = "ctrSpecifyRegion";
            this.Size = new System.Drawing.Size(BITMAP_WIDTH, BITMAP_HEIGHT);
            ((System.ComponentModel.ISupportInitialize)(this.pctMainCanvas)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns the canvas itself, so callers reach its live image and size.
        /// </summary>
        public PictureBox getPictureBox()
        {
            return this.pctMainCanvas;
        }
        /// <summary>
        /// Replaces the lists with one default inclusion region read from an XML reply and returns
        /// whether the reply reports a focus region. When it does but the corners give zero width
        /// or height, the lists stay as they were yet true is still returned.
        /// </summary>
        public bool setRegion(ViewerSetting viewerSetting, String xml)
        {
            try
            {
                List<RegionProperties> regions = new List<RegionProperties>();
                List<Rectangle> rects = new List<Rectangle>();
                // The region gets CheckDuplicates as its name check, which searches whatever
                // Regions list the control holds when it runs.
                RegionProperties region = new RegionProperties(CheckDuplicates);

                region.RegionType = VideoRegionType.Inclusion;
                region.IsActive = true;
                region.Sensitivity = RESTORE_DEFAULT_SENSITIVITY;
                region.Threshold = RESTORE_DEFAULT_THRESHHOLD;
                regions.Add(region);

                XmlDocument doc = new XmlDocument();
                // LoadXml throws on malformed text, and the catch below rethrows, so every parse,
                // lookup or conversion failure reaches the caller unchanged.
                doc.LoadXml(xml);
                XmlNodeList xmlnode = doc.GetElementsByTagName("MotLensResponse");
                // A nonzero fourth child of the first MotLensResponse means a focus region is
                // present. Non-numeric text makes Convert.ToInt32 throw.
                bool exists = Convert.ToInt32(xmlnode[0].ChildNodes[3].InnerText) != 0;

                if (exists)
                {
                    // Only the first and third entries are read, as opposite corners, each giving
                    // x from its first child and y from its second.
                    XmlNodeList focusRegionCoordinate = doc.GetElementsByTagName("FocusRegionCoordinatesEntry");


                    int X = 0, Y = 0, oppositeX = 0, oppositeY = 0, w = 0, h = 0;

                    X = Convert.ToInt32(focusRegionCoordinate[0].ChildNodes[0].InnerText);
                    Y = Convert.ToInt32(focusRegionCoordinate[0].ChildNodes[1].InnerText);
                    oppositeX = Convert.ToInt32(focusRegionCoordinate[2].ChildNodes[0].InnerText);
                    oppositeY = Convert.ToInt32(focusRegionCoordinate[2].ChildNodes[1].InnerText);
                    // Both Y values are flipped against the video height, and the rectangle is
                    // then scaled from camera pixels to the canvas. For example, with a 1920x1080
                    // camera, corners (1200, 468) and (1920, 54) give X 400, Y 272, width 240
                    // and height 184 on the 640x480 canvas.
                    oppositeY = viewerSetting.VideoHeight - oppositeY;
                    Y = viewerSetting.VideoHeight - Y;
                    w = oppositeX - X;
                    h = oppositeY - Y;
                    // A zero width or height leaves the control's lists untouched.
                    if(w != 0 && h !=0)
                    {
                    Rectangle rect = new Rectangle();
                    rect.Location = new Point(X, Y);
                    rect.Size = new Size(w, h);
                    // Converts camera pixels to canvas pixels using the canvas height and width.
                    rect = Common.setCordinatesToPicture(rect, viewerSetting, pctMainCanvas.Height, pctMainCanvas.Width);
                    rects.Add(rect);

                    // The region's location is copied from the scaled rectangle so the region and
                    // its rectangle agree.
                    regions[0].Location = rect.Location;
                    // The three setters run together so the lists stay the same length, one entry
                    // each.
                    SetRectangles(rects);
                    SetRegions(regions);
                    SetShapeProperties(new List<ShapeProperties> { new ShapeProperties() });
                    
               }
                }
                return exists;

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Clears the resize handles of the rectangle
        /// </summary>
        private void SetResizeRectanglesEmpty()
        {
            // Empty handles contain no point, so afterwards hit tests can only match a rectangle
            // body or nothing.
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
        /// Redraws the Snap grid
        /// </summary>
        private void ReDrawSnapGrid()
        {
            // Invalidate queues a Paint; setCanvas draws the grid only while DrawGrid is on.
            pctMainCanvas.Invalidate();
        }

        /// <summary>
        /// Callback for changing resolution
        /// </summary>
        private void ChangeCurrentResolution()
        {
            // Re-snaps every stored rectangle to the new grid and moves its region to match, so
            // Regions needs an entry for each rectangle. For example, (30, 30, 40, 40) re-snapped
            // to 32x16 becomes (32, 32, 32, 48).
            for (int i = 0; i < rectangles.Count; i++)
            {
                Rectangle rect = rectangles[i];
                rect = GetSnappedRectangle(rect);
                rectangles[i] = rect;
                Regions[i].Location = rectangles[i].Location;
            }
            CurrentResolution = CurrentDrawing.Resolution;
            // Repaints so the grid and regions show the new resolution.
            pctMainCanvas.Invalidate();
        }

        /// <summary>
        /// Gets a rectangle which is snapped to the grid
        /// </summary>
        /// <param name="currentRectangle">Rectangle</param>
        /// <returns>Rectangle</returns>
        private Rectangle GetSnappedRectangle(Rectangle currentRectangle)
        {
            // Rounds location and size separately to the nearest grid multiple, halves rounding
            // up; on the 24x24 grid, X 30 becomes 24, X 37 becomes 48 and width 12 becomes 24.
            Rectangle snappedRect = currentRectangle;
            int difference = 0;
            int X = 0, Y = 0, width = 0, height = 0, cellWidth = 1, cellHeight = 1;
            // Cell sizes follow the resolution; any other value falls back to 8x8.
            switch (CurrentDrawing.Resolution)
            {
                case Resolutions.EightByEight:
                    cellWidth = 8 * m_SnapToGridWidthMultiplier;
                    cellHeight = 8 * m_SnapToGridHeightMultiplier;
                    break;
                case Resolutions.TwentyFourByTwentyFour:
                    cellWidth = 24 * m_SnapToGridWidthMultiplier;
                    cellHeight = 24 * m_SnapToGridHeightMultiplier;
                    break;
                case Resolutions.ThirtyTwoBySixteen:
                    cellWidth = 32 * m_SnapToGridWidthMultiplier;
                    cellHeight = 16 * m_SnapToGridHeightMultiplier;
                    break;
                default:
                    cellWidth = 8 * m_SnapToGridWidthMultiplier;
                    cellHeight = 8 * m_SnapToGridHeightMultiplier;
                    break;
            }
            X = snappedRect.Location.X;
            Y = snappedRect.Location.Y;

            // The C# remainder keeps the sign of X, so a negative X with a remainder rounds toward
            // zero and is then clamped: X -30 on a 24 grid gives -24, then 0. An exact negative
            // multiple such as -24 has no remainder and is left as it is.
            difference = X % cellWidth;
            if ((difference != 0) && (difference < cellWidth / 2))
            {
                X = X - (X % cellWidth);
                if (X < 0)
                {
                    X = 0;
                }
            }
            else if (difference != 0)
            {
                // A remainder of half a cell or more moves X up to the next grid line.
                X = X - difference + cellWidth;
            }
            difference = Y % cellHeight;
            if ((difference != 0) && (difference < cellHeight / 2))
            {
                Y = Y - (Y % cellHeight);
                if (Y < 0)
                {
                    Y = 0;
                }
            }
            else if (difference != 0)
            {
                Y = Y - difference + cellHeight;
            }

            snappedRect.Location = new Point(X, Y);

            width = snappedRect.Size.Width;
            height = snappedRect.Size.Height;

            difference = width % cellWidth;
            if ((difference != 0) && (difference < cellWidth / 2))
            {
                width = width - (width % cellWidth);
                if (width < 0)
                {
                    width = 0;
                }
            }
            else if (difference != 0)
            {
                width = width - difference + cellWidth;
            }
            // A size rounded to zero, as from a click without a drag, is raised to one cell, so
            // snapped rectangles are never empty; nothing here limits the right or bottom edge to
            // the canvas.
            if (width == 0) 
            {
                width = cellWidth; 
            }
            difference = height % cellHeight;
            if ((difference != 0) && (difference < cellHeight / 2))
            {
                height = height - (height % cellHeight);
                if (height < 0)
                {
                    height = 0;
                }
            }
            else if (difference != 0)
            {
                height = height - difference + cellHeight;
            }
            if (height == 0) 
            {
                height = cellHeight; 
            }
            snappedRect.Size = new Size(width, height);
           
            return snappedRect;
        }

        /// <summary>
        /// Call the invalidate method of the picture box
        /// </summary>
        /// <param name="bCallPaint">bool, if the value is true then the invalidate method will be called</param>
        private void CallOnPaint(bool bCallPaint)
        {
            // Passing false does nothing, which mouse-up uses to skip the repaint after a press
            // that selected a region.
            if (bCallPaint)
            {
                this.pctMainCanvas.Invalidate();
            }
        }

        /// <summary>
        /// Changes the cursor while resizing and sets the resizedirection variable to appropriate resizedirection enum
        /// </summary>
        /// <param name="CurrentLocation">Point, the current cursor location during mosue_move event</param>
        private void ChangeResizeCursor(Point CurrentLocation)
        {
            // Handles are checked in a fixed order, so where they overlap on a small rectangle the
            // first match wins; the body gives the hand cursor and anything else the default. The
            // cursor chosen here is what setCanvas and mouse-down later read to tell moving from
            // resizing.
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
        /// Gets a rectangle defined by two points
        /// </summary>
        private Rectangle getRectangle()
        {
            // Normalises the press and current points so dragging up or left still gives a
            // positive size, then snaps the result: press (10, 10) and pointer (60, 40) on the
            // 24x24 grid give (0, 0, 48, 24).
            Rectangle rect = new Rectangle(
                Math.Min(startPos.X, currentPos.X),
                Math.Min(startPos.Y, currentPos.Y),
                Math.Abs(startPos.X - currentPos.X),
                Math.Abs(startPos.Y - currentPos.Y));
            rect = GetSnappedRectangle(rect);
            return rect;
        }

        /// <summary>
        /// Checks whether a name already exists in the lists
        /// </summary>
        /// <param name="name">the region name to look for</param>
        /// <returns>true if a region with the name exists</returns>
        public bool CheckDuplicates(string name)
        {
            // A null name is compared as empty; both sides are upper-cased, so Region1 and REGION1
            // count as the same name.
            if (name == null)
            {
                name = string.Empty;
            }

            foreach (RegionProperties region in Regions)
            {
                if (region.Name.ToUpper().Equals(name.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a unique name for the region properties
        /// </summary>
        /// <returns>string</returns>
        private string GetRegionName()
        {
            // Tries Region1 up to RegionN for N regions and returns the first name no region uses,
            // ignoring case; N regions can block at most N of the N+1 candidates, so one is always
            // free. With Region1 and Region3 present it returns Region2.
            int regionCount;
            string strCompare = REGION;

            for (regionCount = 1; regionCount <= this.Regions.Count; regionCount++)
            {
                strCompare = REGION;
                strCompare += regionCount.ToString().ToUpper();
                RegionProperties regProp = Regions.Find(e => e.Name.ToUpper() == strCompare.ToUpper());
                if (regProp == null)
                {
                    return strCompare;
                }
            }
            return REGION + regionCount.ToString().ToUpper();
        }

        #region Event Handlers
        /// <summary>
        /// Draws the grid and rectangles
        /// </summary>
        /// <param name="g">Graphics</param>
        public void setCanvas(Graphics g)
        {
            // Runs on every canvas paint: draws the grid, derives the mode from the cursor, draws
            // each region, and during a resize writes the live rectangle back into the lists.
            Rectangle drawingRect = Rectangle.Empty;
            bool isResizing = true;
            if (CurrentDrawing.DrawGrid)
            {
                g.DrawRectangle(pen, drawingRect);
                DrawSnapGrid(g);
            }
            // The cursor decides the mode for this paint: hand or default clears resizing, and
            // hand also sets moving; any resize cursor sets resizing and clears moving.
            if (this.Cursor == Cursors.Hand || this.Cursor == Cursors.Default)
            {
                isResizing = false;
                m_IsRectangleResizing = false;
                if (this.Cursor == Cursors.Hand)
                {
                    m_IsRectangleMoving = true;
                }
            }
            else
            {
                isResizing = true;
                m_IsRectangleResizing = true;
                m_IsRectangleMoving = false;
            }
            // Computed once from the selected rectangle and the drag offset, then used for the
            // selected region both when drawing it and when storing it.
            drawingRect = SetDrawingRectangleSize();

            if (rectangles.Count > 0)
            {
                int i = 0;
                foreach (Rectangle rect in rectangles)
                {
                    // The selected region is drawn at its live position with handles instead of at
                    // its stored rectangle.
                    if (CurrentMovingRectangle != Rectangle.Empty)
                    {
                        if (i == m_CurrentRegionIndex)
                        {
                            if (m_IsRectangleMoving || m_IsRectangleResizing)
                            {
                                // Unless this press selected the region, its entry is not drawn
                                // here.
                                if (!m_DrawResizableRectangle)
                                {
                                    continue;
                                }
                                setPenColour(this.Regions[i].RegionType);

                                g.DrawRectangle(pen, drawingRect);

                                DrawResizeRectangles(g, drawingRect);

                                i++;
                                continue;
                            }
                        }
                    }
                    setPenColour(this.Regions[i].RegionType);
                    g.DrawRectangle(pen, rect);
                    i++;

                }
                // Under a resize cursor the live rectangle replaces the stored one on each paint,
                // so a resize is held in the lists as soon as it is painted; the index check keeps
                // the -1 of no selection out of the lists.
                if (isResizing)
                {
                    if ((m_CurrentRegionIndex != -1) && m_CurrentRegionIndex < this.Regions.Count)
                    {
                        rectangles[m_CurrentRegionIndex] = drawingRect;
                        this.Regions[m_CurrentRegionIndex].Location = rectangles[m_CurrentRegionIndex].Location;
                    }
                }
            }
            // Drag preview: a move shows the offset selected rectangle in black, and a new draw
            // shows the snapped rectangle between press and pointer in whatever colour pen last
            // held.
            if (drawing)
            {
                if (m_DrawResizableRectangle)
                {
                }
                else
                {
                    if (CurrentMovingRectangle != Rectangle.Empty && m_IsRectangleMoving)
                    {
                        g.DrawRectangle(penBlack, drawingRect);
                    }
                    else
                    {
                        g.DrawRectangle(pen, getRectangle());
                    }
                }
            }
        }
        #region privateMethods

        /// <summary>
        /// Exclusion regions are red and all other types green; the choice stays in the shared pen
        /// field, so later draws that do not call this, such as the new-region preview, reuse the
        /// last colour.
        /// </summary>
        public void setPenColour(VideoRegionType RegionType)
        {
            if (RegionType == VideoRegionType.Exclusion)
            {
                pen = penRed;
            }
            else
            {
                pen = penGreen;
            }
        }

        /// <summary>
        /// Draws the grid overlay
        /// </summary>
        /// <param name="g">Graphics</param>
        private void DrawSnapGrid(Graphics g)
        {
            // Lines go at every cell multiple strictly inside the canvas, none on its edges: on
            // the 640x480 canvas with 24x24 cells that is 26 vertical lines from 24 to 624 and 19
            // horizontal lines from 24 to 456.
            int height = this.pctMainCanvas.Height;
            int width = this.pctMainCanvas.Width;
            int cellWidth = 0, cellHeight = 0, linePosition = 0;
            switch (CurrentDrawing.Resolution)
            {
                case Resolutions.EightByEight:
                    cellWidth = 8;
                    cellHeight = 8;
                    break;
                case Resolutions.TwentyFourByTwentyFour:
                    cellWidth = 24;
                    cellHeight = 24;
                    break;
                case Resolutions.ThirtyTwoBySixteen:
                    cellWidth = 32;
                    cellHeight = 16;
                    break;
                default:
                    cellWidth = 8;
                    cellHeight = 8;
                    break;
            }

            // The same multipliers as GetSnappedRectangle keep the drawn lines on the snap
            // positions.
            cellWidth = cellWidth * m_SnapToGridWidthMultiplier;
            cellHeight = cellHeight * m_SnapToGridHeightMultiplier;
            linePosition = cellWidth;
            while (linePosition < width)
            {

                g.DrawLine(penWhite, new Point(linePosition, 0), new Point(linePosition, this.pctMainCanvas.Height));

                linePosition = linePosition + cellWidth;
            }
            linePosition = cellHeight;
            while (linePosition < height)
            {

                g.DrawLine(penWhite, new Point(0, linePosition), new Point(this.pctMainCanvas.Width, linePosition));
                linePosition = linePosition + cellHeight;
            }
        }

        /// <summary>
        /// Draws the resize handles around the rectangle
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="BaseRectangle">This is the region where the mouse was clicked and the resize rectangles will be shown on its boundary</param>
        private void DrawResizeRectangles(Graphics g, Rectangle BaseRectangle)
        {

            // Each handle is a 10x10 square centred on a corner or edge midpoint of BaseRectangle;
            // for (48, 48, 96, 72), NW sits at (43, 43) and SE at (139, 115). The squares are
            // stored in the fields before drawing so later hit tests use exactly these.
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
        /// Sets the size of the rectangle depending on the CurrentResizeDirection
        /// </summary>
        /// <returns>Rectangle, the rectangle that will be drawn</returns>
        private Rectangle SetDrawingRectangleSize()
        {
            // Derives the live rectangle from CurrentMovingRectangle and the drag from startPos to
            // currentPos, then snaps it. A hand or default cursor moves the whole rectangle by the
            // drag; a resize cursor moves only the edges named by CurrentResizeDirection.
            Rectangle newRect = Rectangle.Empty;
            int X = 0;
            int Y = 0;
            int width = 0;
            int height = 0;
            if (this.Cursor == Cursors.Hand || this.Cursor == Cursors.Default)
            {
                newRect = new Rectangle(CurrentMovingRectangle.X - startPos.X + currentPos.X, CurrentMovingRectangle.Y - startPos.Y + currentPos.Y, CurrentMovingRectangle.Width, CurrentMovingRectangle.Height);
            }
            else
            {
                if (CurrentResizeDirection == ResizeDirection.South)
                {
                    X = CurrentMovingRectangle.X;
                    Y = CurrentMovingRectangle.Y;
                    width = CurrentMovingRectangle.Width;
                    // The bottom edge follows the drag; for (48, 48, 96, 72), dragging down 26
                    // gives height 98, which snaps to 96 on the 24x24 grid.
                    height = CurrentMovingRectangle.Height + (currentPos.Y - startPos.Y);
                    if (height < MINIMUM_HEIGHT)
                    {
                        height = MINIMUM_HEIGHT;
                    }
                    newRect = new Rectangle(X, Y, width, height);
                }
                else if (CurrentResizeDirection == ResizeDirection.North)
                {
                    X = CurrentMovingRectangle.X;
                    // The top edge jumps to the pointer's y and the height shrinks by the drag; if
                    // that leaves less than the minimum, the top is placed so the bottom edge
                    // stays where it was.
                    Y = currentPos.Y;
                    width = CurrentMovingRectangle.Width;
                    height = CurrentMovingRectangle.Height - (currentPos.Y - startPos.Y);
                    if (height < MINIMUM_HEIGHT)
                    {
                        height = MINIMUM_HEIGHT;
                        Y = CurrentMovingRectangle.Y + CurrentMovingRectangle.Height - MINIMUM_HEIGHT;
                    }
                    newRect = new Rectangle(X, Y, width, height);
                }
                else if (CurrentResizeDirection == ResizeDirection.East)
                {
                    X = CurrentMovingRectangle.X;
                    Y = CurrentMovingRectangle.Y;
                    // The right edge follows the drag; (48, 48, 96, 72) dragged from x 144 to 170
                    // gives width 122, which snaps to 120.
                    width = CurrentMovingRectangle.Width + (currentPos.X - startPos.X);
                    height = CurrentMovingRectangle.Height;
                    if (width < MINIMUM_WIDTH)
                    {
                        width = MINIMUM_WIDTH;
                    }
                    newRect = new Rectangle(X, Y, width, height);
                }
                else if (CurrentResizeDirection == ResizeDirection.West)
                {
                    // Mirror of the north case on the x axis: the left edge takes the pointer's x,
                    // and when clamped the right edge stays fixed.
                    X = currentPos.X;
                    Y = CurrentMovingRectangle.Y;
                    width = CurrentMovingRectangle.Width - (currentPos.X - startPos.X);
                    height = CurrentMovingRectangle.Height;
                    if (width < MINIMUM_WIDTH)
                    {
                        width = MINIMUM_WIDTH;
                        X = CurrentMovingRectangle.X + CurrentMovingRectangle.Width - MINIMUM_WIDTH;
                    }
                    newRect = new Rectangle(X, Y, width, height);
                }
                else if (CurrentResizeDirection == ResizeDirection.NorthWest)
                {
                    // Combines the north and west rules, each axis clamped on its own.
                    Y = currentPos.Y;
                    X = currentPos.X;
                    width = CurrentMovingRectangle.Width - (currentPos.X - startPos.X);
                    height = CurrentMovingRectangle.Height - (currentPos.Y - startPos.Y);
                    if (height < MINIMUM_HEIGHT)
                    {
                        height = MINIMUM_HEIGHT;
                        Y = CurrentMovingRectangle.Y + CurrentMovingRectangle.Height - MINIMUM_HEIGHT;
                    }
                    if (width < MINIMUM_WIDTH)
                    {
                        width = MINIMUM_WIDTH;
                        X = CurrentMovingRectangle.X + CurrentMovingRectangle.Width - MINIMUM_WIDTH;
                    }
                    newRect = new Rectangle(X, Y, width, height);
                }
                else if (CurrentResizeDirection == ResizeDirection.NorthEast)
                {
                    // Right edge grows with the drag as in the east case, top edge follows the
                    // pointer as in the north case.
                    X = CurrentMovingRectangle.X;
                    Y = currentPos.Y;
                    width = CurrentMovingRectangle.Width + (currentPos.X - startPos.X);
                    height = CurrentMovingRectangle.Height - (currentPos.Y - startPos.Y);
                    if (width < MINIMUM_WIDTH)
                    {
                        width = MINIMUM_WIDTH;
                    }
                    if (height < MINIMUM_HEIGHT)
                    {
                        height = MINIMUM_HEIGHT;
                        Y = CurrentMovingRectangle.Y + CurrentMovingRectangle.Height - MINIMUM_HEIGHT;
                    }
                    newRect = new Rectangle(X, Y, width, height);
                }
                else if (CurrentResizeDirection == ResizeDirection.SouthEast)
                {
                    X = CurrentMovingRectangle.X;
                    Y = CurrentMovingRectangle.Y;
                    width = CurrentMovingRectangle.Width + (currentPos.X - startPos.X);
                    height = CurrentMovingRectangle.Height + (currentPos.Y - startPos.Y);
                    if (height < MINIMUM_HEIGHT)
                    {
                        height = MINIMUM_HEIGHT;
                    }
                    if (width < MINIMUM_WIDTH)
                    {
                        width = MINIMUM_WIDTH;
                    }
                    newRect = new Rectangle(X, Y, width, height);
                }
                else if (CurrentResizeDirection == ResizeDirection.SouthWest)
                {
                    // Left edge follows the pointer as in the west case, bottom edge grows with
                    // the drag as in the south case.
                    X = currentPos.X;
                    Y = CurrentMovingRectangle.Y;
                    width = CurrentMovingRectangle.Width - (currentPos.X - startPos.X);
                    height = CurrentMovingRectangle.Height + (currentPos.Y - startPos.Y);
                    if (height < MINIMUM_HEIGHT)
                    {
                        height = MINIMUM_HEIGHT;
                    }
                    if (width < MINIMUM_WIDTH)
                    {
                        width = MINIMUM_WIDTH;
                        X = CurrentMovingRectangle.X + CurrentMovingRectangle.Width - MINIMUM_WIDTH;
                    }
                    newRect = new Rectangle(X, Y, width, height);
                }
                else
                {
                    // Any other direction under a resize cursor falls back to moving the whole
                    // rectangle.
                    newRect = new Rectangle(CurrentMovingRectangle.X - startPos.X + currentPos.X, CurrentMovingRectangle.Y - startPos.Y + currentPos.Y, CurrentMovingRectangle.Width, CurrentMovingRectangle.Height);
                }
            }
            // Snapping can raise a size clamped to MINIMUM_WIDTH or MINIMUM_HEIGHT to a full cell
            // and shift the location onto a grid line.
            newRect = GetSnappedRectangle(newRect);
            return newRect;
        }
        #endregion

        #endregion

        #region public methods
        //method is added in order to set image after opening a file only
        public void SetImage()
        {
            System.Drawing.Image i = System.Drawing.Image.FromFile(this.BitmapFilePath);
            // Common.SetImage builds the canvas image from BitmapFilePath at the canvas size, and
            // InitialImage is pointed at that same image.
            this.pctMainCanvas.Image = Common.SetImage(BitmapFilePath, BITMAP_WIDTH, BITMAP_HEIGHT);
            this.pctMainCanvas.InitialImage = this.pctMainCanvas.Image;
            i.Dispose();
        }

        /// <summary>
        /// Returns the live list, so a caller's changes show on the next paint and must be matched
        /// in the region and shape lists.
        /// </summary>
        public List<Rectangle> GetRectangles()
        {
            return this.rectangles;
        }
        #endregion
        /// <summary>
        /// Makes the named property read-only unless the region is an inclusion region, by writing
        /// the private flag of its ReadOnlyAttribute through reflection. The descriptor is looked
        /// up by type, so the flag changes on the attribute the type's descriptor carries, not on
        /// one object.
        /// </summary>
        private void DisablePropertyGridProperty(Object obj, string propertyName)
        {

            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(obj.GetType())[propertyName];

            ReadOnlyAttribute attrib = (ReadOnlyAttribute)
            descriptor.Attributes[typeof(ReadOnlyAttribute)];

            // Tries one private field name and, when it is absent, the backing field of the
            // IsReadOnly auto-property.
            FieldInfo isReadOnly = attrib.GetType().GetField("isReadOnly",

            BindingFlags.Instance | BindingFlags.NonPublic) ?? attrib.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);

            // obj must be a RegionProperties; the cast throws for anything else.
            isReadOnly.SetValue(attrib, !(((RegionProperties)obj).RegionType == VideoRegionType.Inclusion));
        }
        private void pctMainCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            // Handles every press: records the point, then either begins a new draw, picks the
            // handle under a resize cursor, or selects the first region containing the point; a
            // press on nothing clears the selection. The right button takes the same path, so
            // right-clicking a region selects it before its menu opens.
            bool bDrawingRectBasedOnMouseDown = false;
            currentPos = startPos = e.Location;
            m_DrawResizableRectangle = false;
            // Both flags false means Draw Region mode, so the press begins a new rectangle.
            if (!m_IsRectangleMoving && !m_IsRectangleResizing)
            {
                drawing = true;
            }
            else
            {
                // A resize cursor means the pointer was over a handle of the selected region at
                // the last move; the handle is found again here and the selection kept.
                if ((this.Cursor != Cursors.Default && this.Cursor != Cursors.Hand))
                {
                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        // The selected region is found by value equality with
                        // CurrentMovingRectangle; when no entry matches, the press counts as a
                        // miss below.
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
                            m_DrawResizableRectangle = true;
                            drawing = true;
                            bDrawingRectBasedOnMouseDown = true;
                            m_CurrentRegionIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    // Regions are tested in list order and the first one containing the point is
                    // selected, so where regions overlap the earlier entry wins.
                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        if (rectangles[i].Contains(e.Location))
                        {
                            CurrentMovingRectangle = rectangles[i];
                            m_DrawResizableRectangle = true;
                            this.Cursor = Cursors.Hand;
                            drawing = true;
                            bDrawingRectBasedOnMouseDown = true;
                            m_CurrentRegionIndex = i;
                            break;
                        }
                    }
                }
                // Nothing was hit: drop the selection, its handles and its index so painting and
                // hit tests ignore it.
                if (!bDrawingRectBasedOnMouseDown)
                {
                    CurrentMovingRectangle = Rectangle.Empty;
                    SetResizeRectanglesEmpty();
                    this.Cursor = Cursors.Default;

                    m_CurrentRegionIndex = -1;
                }
            }
            CallOnPaint(true);

            // The menu is offered only for a selected region in edit mode; a fresh ContextMenu
            // with Delete Region and Restore Values is built each time, after the previous one is
            // disposed.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (CurrentMovingRectangle != Rectangle.Empty)
                {
                    if (m_IsRectangleMoving || m_IsRectangleResizing)
                    {
                        if (mnuContextMenu != null)
                        {
                            mnuContextMenu.Dispose();
                        }
                        mnuContextMenu = new ContextMenu();

                        mnuDeleteRegion = new MenuItem("mnuDeleteRegion");
                        mnuDeleteRegion.Text = DELETE_REGION;
                        mnuDeleteRegion.Click += new EventHandler(this.mnuDeleteRegion_Click);
                        mnuContextMenu.MenuItems.Add(mnuDeleteRegion);

                        mnuRestoreDefault = new MenuItem("mnuRestoreDefault");
                        mnuRestoreDefault.Text = RESTORE_VALUES;
                        mnuRestoreDefault.Click += new EventHandler(this.mnuRestoreDefault_Click);
                        mnuContextMenu.MenuItems.Add(mnuRestoreDefault);

                        // Show the menu at the clicked point of the canvas
                        mnuContextMenu.Show(this.pctMainCanvas, new Point(e.X, e.Y));

                    }
                }
            }

        }
        private void pctMainCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // With the left button down only an active drag is tracked, each move repainting the
            // live rectangle; with it up, the cursor and resize direction follow the pointer over
            // the selected region's handles and body.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (drawing)
                {
                    currentPos = e.Location;
                    CallOnPaint(true);
                }
            }
            else
            {
                if (CurrentMovingRectangle != Rectangle.Empty)
                {
                    ChangeResizeCursor(e.Location);
                }
            }
        }
        private void pctMainCanvas_MouseUp(object sender, MouseEventArgs e)
        {

            // Commits the drag on left release. getRectangle snaps even a plain click to at least
            // one cell, so the size check below passes for any press, and the mode flags then
            // decide between moving the selected region and adding a new one.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (drawing)
                {
                    drawing = false;
                    Rectangle currentRect = getRectangle();
                    if (currentRect.Width > 0 && currentRect.Height > 0)
                    {
                        if (m_IsRectangleMoving || m_IsRectangleResizing)
                        {
                            // The moved rectangle is the selected one offset by the drag, as in
                            // the hand case of SetDrawingRectangleSize.
                            Rectangle rect = new Rectangle(CurrentMovingRectangle.X - startPos.X + currentPos.X, CurrentMovingRectangle.Y - startPos.Y + currentPos.Y, CurrentMovingRectangle.Width, CurrentMovingRectangle.Height);
                            for (int i = 0; i < rectangles.Count; i++)
                            {
                                // The entry is rebuilt rather than edited: its properties and
                                // shape are copied, it is removed from all three lists at i, and a
                                // new entry is appended, so a moved region ends up last in the
                                // lists.
                                if (rectangles[i] == CurrentMovingRectangle)
                                {
                                    string regionName = this.Regions[i].Name;
                                    Point location = rect.Location;
                                    int sensitivity = this.Regions[i].Sensitivity;
                                    int threshold = this.Regions[i].Threshold;
                                    VideoRegionType regionType = this.Regions[i].RegionType;
                                    bool isActive = this.Regions[i].IsActive;
                                    ShapeProperties shape = new ShapeProperties(
                                        shapeProperties[i].MaxParams,
                                        shapeProperties[i].Param1, 
                                        shapeProperties[i].Param1DisplayName, 
                                        shapeProperties[i].Param1Desc,  
                                        shapeProperties[i].Param2, 
                                        shapeProperties[i].Param2DisplayName, 
                                        shapeProperties[i].Param2Desc,  
                                        shapeProperties[i].Param3, 
                                        shapeProperties[i].Param3DisplayName, 
                                        shapeProperties[i].Param3Desc, 
                                        shapeProperties[i].Param4,
                                        shapeProperties[i].Param4DisplayName,
                                        shapeProperties[i].Param4Desc, 
                                        shapeProperties[i].Param5,
                                        shapeProperties[i].Param5DisplayName,
                                        shapeProperties[i].Param5Desc,
                                        shapeProperties[i].Param6,
                                        shapeProperties[i].Param6DisplayName,
                                        shapeProperties[i].Param6Desc,
                                        shapeProperties[i].Param7, 
                                        shapeProperties[i].Param7DisplayName,
                                        shapeProperties[i].Param7Desc, 
                                        shapeProperties[i].Param8, 
                                        shapeProperties[i].Param8DisplayName, 
                                        shapeProperties[i].Param8Desc);
                                    rectangles.RemoveAt(i);
                                    Regions.RemoveAt(i);
                                    shapeProperties.RemoveAt(i);
                                    // The old name is reused; removing the entry first means
                                    // CheckDuplicates no longer finds it in Regions.
                                    RegionProperties region = new RegionProperties(regionName, CheckDuplicates);
                                    region.Location = location;
                                    region.RegionType = regionType;
                                    region.Sensitivity = sensitivity;
                                    region.Threshold = threshold;
                                    // IsActive is copied only for inclusion regions; other types
                                    // keep whatever a new RegionProperties starts with.
                                    if (regionType == VideoRegionType.Inclusion)
                                    {
                                        region.IsActive = isActive;
                                    }
                                    rect = GetSnappedRectangle(rect);
                                    // CurrentMovingRectangle follows the committed rectangle so
                                    // later searches by value still find this region.
                                    CurrentMovingRectangle = rect;  
                                    region.Location = rect.Location;
                                    
                                    rectangles.Add(rect);
                                    Regions.Add(region);
                                    shapeProperties.Add(shape);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Draw mode: the new region gets the first free RegionN name, the
                            // snapped rectangle and a default ShapeProperties, appended to the
                            // three lists together.
                            RegionProperties region = new RegionProperties(GetRegionName(), CheckDuplicates);
                            currentRect = GetSnappedRectangle(currentRect);
                            region.Location = currentRect.Location;
                            rectangles.Add(currentRect);
                            Regions.Add(region);
                            ShapeProperties shape = new ShapeProperties();
                            shapeProperties.Add(shape);
                        }
                    }
                    this.Cursor = Cursors.Default;
                }
                // The default cursor is read by the next paint as not resizing.
                this.Cursor = Cursors.Default;
                if (!m_DrawResizableRectangle)
                {
                    CallOnPaint(true);
                }
                else
                {
                    CallOnPaint(false);
                }
                // Edit mode is restored after every left release, so one Draw Region click allows
                // one drawn region.
                m_IsRectangleMoving = m_IsRectangleResizing = true;

            }
        }

        private void pctMainCanvas_Paint(object sender, PaintEventArgs e)
        {
            // All drawing lives in setCanvas, so it can also be called with any other Graphics.
            setCanvas(e.Graphics);
        }
        



        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            // Draw mode is entered only while the canvas has no regions; otherwise the click does
            // nothing.
            if (rectangles.Count == 0)
            {
                m_IsRectangleMoving = m_IsRectangleResizing = false;
                CallOnPaint(true);                
            }
        }

        private void mnuRestoreDefault_Click(object sender, EventArgs e)
        {
            // Finds the selected region by value, resets its sensitivity to 80 and threshold to
            // 20, then makes IsActive read-only unless the region is an inclusion region; it does
            // not repaint.
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles[i] == CurrentMovingRectangle)
                {
                    this.Regions[i].Sensitivity = RESTORE_DEFAULT_SENSITIVITY;
                    this.Regions[i].Threshold = RESTORE_DEFAULT_THRESHHOLD;
                    DisablePropertyGridProperty(this.Regions[i], ISACTIVE_PROPERTY);
                    break;
                }
            }
        }

        private void mnuDeleteRegion_Click(object sender, EventArgs e)
        {
            // Removes the selected entry from all three lists at one index, keeping them aligned,
            // then clears the selection and repaints without it.
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles[i] == CurrentMovingRectangle)
                {
                    rectangles.RemoveAt(i);
                    Regions.RemoveAt(i);
                    shapeProperties.RemoveAt(i);
                    CurrentMovingRectangle = Rectangle.Empty;
                    break;
                }
            }
            this.Cursor = Cursors.Default;
            CallOnPaint(true);
        }
    }
}
