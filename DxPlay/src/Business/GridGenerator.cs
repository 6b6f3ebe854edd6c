/*
 * Holds the state and geometry for drawing rectangular regions on a picture surface, snapped to a
 * grid. The grid step comes from CurrentDrawing.Resolution (8 by 8, 24 by 24 or 32 wide by 16
 * high, with 8 by 8 for any other value), multiplied by width and height multipliers that the
 * caller passes in. DrawSnapGrid draws those lines, and getRectangle and GetSnappedRectangle use
 * the same steps to turn a mouse drag into an aligned rectangle. In privacy-zone mode the snapping
 * also passes through Common's camera and picture coordinate conversions, and TruePtz can move the
 * result to a fixed centre. DrawResizeRectangles and DrawLineResizeRectangles store drag-handle
 * bounds in the compass-named properties, and SetResizeRectanglesEmpty clears them. CurrentDrawing
 * must be set before any snapping or grid call, and Regions must be set before the name and count
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DxPlay.Business
{
    /// <summary>
    /// Class to handle all graphics and grid
    /// </summary>
    public class GridGenerator
    {
        /// <summary>
        /// Side length in pixels of every drag handle. DrawResizeRectangles and
        /// DrawLineResizeRectangles offset each handle by a literal 5, which is half this size. If
        /// this value changes, those offsets must change too, or the handles will no longer be
        /// centred on their points.
        /// </summary>
        const int DRAG_HANDLE_SIZE = 10;
        public Rectangle CurrentMovingRectangle = new Rectangle();
        /// <summary>
        /// The surface defaults to 640 by 480. BITMAP_WIDTH and BITMAP_HEIGHT read and write these
        /// same fields, and the width field can also be reached directly because it is public.
        /// </summary>
        public int _BITMAP_WIDTH = 640;
        int _BITMAP_HEIGHT = 480;
        public int m_CurrentRegionIndex;
        /// <summary>
        /// Resolution that the stored rectangles were last snapped under. ChangeCurrentResolution
        /// reads it and then overwrites it with CurrentDrawing.Resolution. It starts at the enum's
        /// default value.
        /// </summary>
        Resolutions CurrentResolution = new Resolutions();
        private const int MINIMUM_WIDTH = 5;
        private const int MINIMUM_HEIGHT = 5;

        /// <summary>
        /// Class for creating regions
        /// </summary>
        public GridGenerator()
        {
        
        }

        /// <summary>
        /// Bitmap width
        /// </summary>
        public int BITMAP_WIDTH
        {
            get { return _BITMAP_WIDTH; }
            set { _BITMAP_WIDTH = value; }
        }

        public int BITMAP_HEIGHT
        {
            get { return _BITMAP_HEIGHT; }
            set { _BITMAP_HEIGHT = value; }
        }

        /// <summary>
        /// Pens for rendering
        /// </summary>
        public Pen pen
        {
            get; set;
        }

        /// <summary>
        /// Pens for rendering
        /// </summary>
        public Pen penWhite
        {
            get; set;
        }

        /// <summary>
        /// Rectangle for lines
        /// </summary>
        public Rectangle NW
        {
            get;
            set;
        }

        /// <summary>
        /// Rectangle for lines
        /// </summary>
        public Rectangle N
        {
            get;
            set;
        }

        /// <summary>
        /// Rectangle for lines
        /// </summary>
        public Rectangle NE
        {
            get;
            set;
        }

        /// <summary>
        /// Rectangle for lines
        /// </summary>
        public Rectangle W
        {
            get;
            set;
        }
        /// <summary>
        /// Rectangle for lines
        /// </summary>
        public Rectangle E
        {
            get;
            set;
        }
        /// <summary>
        /// Rectangle for lines
        /// </summary>
        public Rectangle SW
        {
            get;
            set;
        }
        /// <summary>
        /// Rectangle for lines
        /// </summary>
        public Rectangle S
        {
            get;
            set;
        }
        /// <summary>
        /// Rectangle for lines
        /// </summary>
        public Rectangle SE
        {
            get;
            set;
        }
        /// <summary>
        /// Rectangle Start for lines
        /// </summary>
        public Rectangle START
        {
            get;
            set;
        }
        /// <summary>
        /// Rectangle end for lines
        /// </summary>
        public Rectangle END
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the current rectangle being drawn
        /// </summary>
        public DrawingProperties CurrentDrawing
        {
            // Every snapping and grid method reads Resolution from this, so it must be assigned
            // before DrawSnapGrid, getRectangle, GetSnappedRectangle or ChangeCurrentResolution
            // runs.
            get; set;
        }

        /// <summary>
        /// rectangles and Regions are used as parallel lists. ChangeCurrentResolution writes the
        /// snapped location of rectangles[i] into Regions[i], so Regions must have at least as many
        /// entries as rectangles.
        /// </summary>
        public List<Rectangle> rectangles { get; set; }
        public List<Line> lines { get; set; }
        public List<RegionProperties> Regions { get; set; }
        public List<ShapeProperties> shapeProperties { get; set; }
        public List<Rectangle> PTZrectangles { get; set; }
        public List<RegionProperties> PTZRegions { get; set; }

        public string BitmapFilePath
        {
            get; set;
        }

        public string XMLFilePath
        {
            get; set;
        }

        public PrivacyRegionProperties PrivacyRegionDrawing
        {
            get;set;
        }

        /// <summary>
        /// Gets List of All Rectangles
        /// </summary>
        /// <returns></returns>
        public List<Rectangle> GetRectangles()
        {
            // Returns the stored list reference itself, so changes the caller makes show up in
            // this object. The other getters work the same way, and the setters keep the reference
            // they are given.
            return rectangles;
        }

        /// <summary>
        /// Gets List of All Regions to present
        /// </summary>
        /// <returns></returns>
        public List<RegionProperties> GetRegionProperties()
        {
            return Regions;
        }

        /// <summary>
        /// Gets List of All Shape Properties to render
        /// </summary>
        /// <returns></returns>
        public List<ShapeProperties> getShapeProperties()
        {
            return shapeProperties;
        }

        /// <summary>
        /// Sets Rectangles to List of Rectangles
        /// </summary>
        /// <param name="rects"></param>
        public void SetRectangles(List<Rectangle> rects)
        {
            rectangles = rects;
        }

        /// <summary>
        /// Sets Regions
        /// </summary>
        /// <param name="regions"></param>
        public void SetRegions(List<RegionProperties> regions)
        {
            Regions = regions;
        }

        /// <summary>
        /// Sets Shape Properties
        /// </summary>
        /// <param name="shapeProp"></param>
        public void SetShapeProperties(List<ShapeProperties> shapeProp)
        {
            shapeProperties = shapeProp;
        }

        /// <summary>
        /// Sets Rectangles to List of Rectangles
        /// </summary>
        /// <param name="rects"></param>
        public void SetPTZRectangles(List<Rectangle> rects)
        {
            PTZrectangles = rects;
        }

        public void SetPTZRegions(List<RegionProperties> regions)
        {
            PTZRegions = regions;
        }

        /// <summary>
        /// Re-snaps every stored rectangle to the grid of the newly selected resolution and copies
        /// each snapped location into the matching region. It then records that resolution as
        /// current, so the next call compares against it. A null rectangles or Regions list throws.
        /// </summary>
        private void ChangeCurrentResolution(int m_SnapToGridHeightMultiplier, int m_SnapToGridWidthMultiplier,int Height, int Width, DxPlay.Repository.ViewerSetting m_viewerSettings, bool PrivacyZone, bool TruePtz)
        {
            int newres = 1;
            int oldres = 0;
            switch(CurrentDrawing.Resolution)
            {
                case Resolutions.EightByEight:
                {
                    newres = 8;
                    break;
                }
                case Resolutions.TwentyFourByTwentyFour:
                {
                    newres = 24;
                    break;
                }
                case Resolutions.ThirtyTwoBySixteen:
                {
                    newres = 32;
                    break;
                }
            }

            switch (CurrentResolution)
            {
                case Resolutions.EightByEight:
                {
                    oldres = 8;
                    break;
                }
                case Resolutions.TwentyFourByTwentyFour:
                {
                    oldres = 24;
                    break;
                }
                case Resolutions.ThirtyTwoBySixteen:
                {
                    oldres = 16;
                    break;
                }
            }

            double div = (double) newres / (double)oldres;
            for (int i = 0; i < rectangles.Count; i++)
            {
                Rectangle shaperect = rectangles[i];
                shaperect = GetSnappedRectangle(shaperect, m_SnapToGridHeightMultiplier, m_SnapToGridWidthMultiplier, Height, Width, m_viewerSettings, PrivacyZone, TruePtz);
                rectangles[i] = shaperect;
                // Only the location is copied into Regions[i]. The snapped size stays in
                // rectangles[i] alone.
                Regions[i].Location = rectangles[i].Location;
            }

            this.CurrentResolution = this.CurrentDrawing.Resolution;
            
        }

        /// <summary>
        /// Draws snapping grid on empty picture box
        /// </summary>
        /// <param name="g">Graphics to be drawn on</param>
        /// <param name="Height">PictureBox Height</param>
        /// <param name="Width">PictureBox Width</param>
        /// <returns>Graphics containing pen renders for grid</returns>
        public Graphics DrawSnapGrid(Graphics g, int Height, int Width, int m_SnapToGridHeightMultiplier, int m_SnapToGridWidthMultiplier)
        {
            int h = Height;
            int w = Width;
            int fJump = 0;
            int fDown = 0;
            int i = 0;
            // Picks the base grid cell for the resolution, with 8 by 8 for any unlisted value. The
            // multipliers below scale this cell into the actual line spacing.
            switch (CurrentDrawing.Resolution)
            {
                case Resolutions.EightByEight: { fJump = 8; fDown = 8; break; }
                case Resolutions.TwentyFourByTwentyFour: { fJump = 24; fDown = 24; break; }
                case Resolutions.ThirtyTwoBySixteen: { fJump = 32; fDown = 16; break; }
                default: { fJump = 8; fDown = 8; break; }
            }
            // Example: with 32 by 16, a width multiplier of 2 and a height multiplier of 1,
            // vertical lines fall every 64 pixels and horizontal lines every 16.
            fJump = fJump * m_SnapToGridWidthMultiplier;
            fDown = fDown * m_SnapToGridHeightMultiplier;
            //Width
            for (i = fJump; i < w; i += fJump)
            {
                // Lines start one step in from the edge and stop before the far edge. No line is
                // drawn along the borders at 0 or at exactly Width or Height.
                g.DrawLine(penWhite, new Point(i, 0), new Point(i, Height));
            }

            //Height
            for (i = fDown; i < h; i += fDown)
            {
                g.DrawLine(penWhite, new Point(0, i), new Point(Width, i));
            }

            // Returns the same Graphics that was passed in, now carrying the grid lines.
            return g;
        }

        /// <summary>
        /// Checks if a Region with the same name as string name already exists in Regions
        /// </summary>
        /// <param name="name">String to be checked against</param>
        /// <returns>Bool</returns>
        public bool CheckDuplicates(string name)
        {
            // A null name is compared as an empty string, so the ToUpper call below cannot fail on
            // it.
            if (name == null)
            {
                name = string.Empty;
            }
            foreach (RegionProperties x in Regions)
            {
                // Both sides are upper-cased with the current culture, so "Zone" and "ZONE" count
                // as duplicates. The first match returns true at once.
                if (x.Name.ToUpper().Equals(name.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a Rectangle based on the current mouse position and the previous mouse down position
        /// </summary>
        /// <param name="startPos">Previous position mouse down happened</param>
        /// <param name="currentPos">Current mouse position</param>
        /// <returns>Rectangle</returns>
        public Rectangle getRectangle(Point startPos, Point currentPos, int m_SnapToGridHeightMultiplier, int m_SnapToGridWidthMultiplier, int Height, int Width, DxPlay.Repository.ViewerSetting m_viewerSettings, bool PrivacyZone, bool TruePtz)
        {
            int _cX = currentPos.X;
            int _cY = currentPos.Y;
            int _sX = startPos.X;
            int _sY = startPos.Y;
            int _divWidth = 1;
            int _divHeight = 1;
            int minJump = 0;
            // Grid steps match those in DrawSnapGrid. minJump is the unscaled cell width and is
            // used only when a drag goes past the right edge.
            switch (CurrentDrawing.Resolution)
            {
                case Resolutions.EightByEight:
                    {
                        _divWidth = (8) * m_SnapToGridWidthMultiplier;
                        _divHeight = (8) * m_SnapToGridHeightMultiplier;
                        minJump = 8;
                        break;
                    }
                    case Resolutions.TwentyFourByTwentyFour:
                    {
                        _divWidth = (24) * m_SnapToGridWidthMultiplier;
                        _divHeight = (24) * m_SnapToGridHeightMultiplier;
                        minJump = 24;
                        break;
                    }
                    case Resolutions.ThirtyTwoBySixteen:
                    {
                        _divWidth = (32) * m_SnapToGridWidthMultiplier;
                        _divHeight = (16) * m_SnapToGridHeightMultiplier;
                        minJump = 32;
                        break;
                    }
                    default:
                    {
                        _divWidth = (8) * m_SnapToGridWidthMultiplier;
                        _divHeight = (8) * m_SnapToGridHeightMultiplier;
                        minJump = 8;
                        break;
                    }
                }
            // A drag beyond the right edge is placed one unscaled cell past Width, while a drag
            // below the bottom is clamped to Height exactly. Only _cX and _cY change here;
            // currentPos keeps its raw values.
            if (currentPos.X > Width)
            {
                _cX = Width + minJump;
            }
            if (currentPos.Y > Height)
            {
                _cY = Height;
            }

            // The start corner is rounded down to the grid line at or before it; for example, a
            // start X of 13 with an 8 pixel step becomes 8. A negative start ends at 0, either
            // because the C# remainder keeps the sign of the dividend or through the clamp.
            int m=startPos.X % _divWidth;
            int n=startPos.Y % _divHeight;

            if (m != 0)
            {
                _sX = _sX - _sX % _divWidth;
                if (_sX < 0)
                {
                    _sX = 0;
                }
            }

            if (n != 0)
            {
                _sY = _sY - _sY % _divHeight;
                if (_sY < 0)
                {
                    _sY = 0;
                }
            }

            // Left and top take the smaller of the snapped start and the raw current position, and
            // width and height use the clamped current position, so dragging up or left also
            // works. Example: 8 by 8, multipliers of 1, a 640 by 480 surface and no privacy zone.
            // Start (13,21) and current (50,40) give (8,16,42,24), which GetSnappedRectangle turns
            // into (8,16,40,24).
            Rectangle dragRectangle = new Rectangle(Math.Min(_sX, currentPos.X), Math.Min(_sY, currentPos.Y), Math.Abs(_sX - _cX), Math.Abs(_sY - _cY));
            dragRectangle = GetSnappedRectangle(dragRectangle, m_SnapToGridHeightMultiplier, m_SnapToGridWidthMultiplier, Height, Width, m_viewerSettings, PrivacyZone, TruePtz);
            return dragRectangle;
        }

        /// <summary>
        /// Uses the current resolution to adjust a rectangle to the grid
        /// </summary>
        /// <param name="currentRectangle">Rectangle to Adjust</param>
        /// <returns>Snapped Rectangle</returns>
        public Rectangle GetSnappedRectangle(Rectangle currentRectangle, int m_SnapToGridHeightMultiplier, int m_SnapToGridWidthMultiplier,int Height, int Width, DxPlay.Repository.ViewerSetting m_viewerSettings, bool PrivacyZone, bool TruePtz)
        {
            Rectangle retRect = Rectangle.Empty;
            retRect = currentRectangle;
            int m = 0;
            int x = 0;
            int y = 0;
                int _divWidth = 1;
            int _divHeight = 1;
            int minJump=0;
            int width = 0;
            int height = 0;

                switch (CurrentDrawing.Resolution)
                {
                    case Resolutions.EightByEight:
                        {
                            _divWidth = (8) * m_SnapToGridWidthMultiplier;
                            _divHeight = (8) * m_SnapToGridHeightMultiplier;
                            minJump = 8;
                            break;
                        }
                    case Resolutions.TwentyFourByTwentyFour:
                        {
                            _divWidth = (24) * m_SnapToGridWidthMultiplier;
                            _divHeight = (24) * m_SnapToGridHeightMultiplier;
                            minJump = 24;
                            break;
                        }
                    case Resolutions.ThirtyTwoBySixteen:
                        {
                            _divWidth = (32) * m_SnapToGridWidthMultiplier;
                            _divHeight = (16) * m_SnapToGridHeightMultiplier;
                            minJump = 32;
                                break;
                        }
                    default:
                        {
                            _divWidth= (8) * m_SnapToGridWidthMultiplier;
                            _divHeight = (8) * m_SnapToGridHeightMultiplier;
                            minJump = 8;
                            break;
                        }
                }
            //Snapping to pic
            m = Width % _divWidth;
            // Width is rounded up to the next grid line, so the right-hand limit sits on the grid;
            // for example, 650 with a 24 pixel step becomes 672. Height is not rounded and is used
            // as given.
            if (m != 0)
            {
                Width = Width+_divWidth;
                Width = Width - (Width % _divWidth);
                if (Width < 0)
                {
                    Width = 0;
                }
            }

            // A location past the right or bottom limit is first pulled back onto that limit. The
            // non-privacy branch then moves it inside by the rectangle's size.
            if (currentRectangle.Location.X > Width)
            {
                x = Width;

            }
            else 
            {
                x = currentRectangle.Location.X;
            }

            if (currentRectangle.Location.Y > Height)
            {
                y = Height;
            }
            else
            {
                y = currentRectangle.Location.Y;
            }

            width = currentRectangle.Size.Width;
            height = currentRectangle.Size.Height;


                // In privacy-zone mode the rectangle is passed through
                // Common.setCordinatesToCameraPZ, and the bounds it returns replace x, y, width
                // and height. The size rounding and edge fitting of the other branch are skipped,
                // but the position snapping below still applies to the returned values.
                if (PrivacyZone)
                {
                    Rectangle clampedRectangle = new Rectangle(x,y,width,height);
                    retRect = Common.setCordinatesToCameraPZ(clampedRectangle, m_viewerSettings, Height, Width, CurrentDrawing.Resolution);
                    x = retRect.X;
                    y = retRect.Y;
                    width = retRect.Width;
                    height = retRect.Height;
                }
                else
                {
                    //If width invalid
                    m = width % _divWidth;
                    // Width is rounded down to a whole number of grid steps, with a minimum of one
                    // step, so a drag narrower than one cell still gives a one-cell rectangle. For
                    // example, with an 8 pixel step, 42 gives 40 and 5 gives 8. Height follows the
                    // same rule below.
                    if (m != 0)
                    {
                        width = width - (width % _divWidth);
                        if (width < 0)
                        {
                            width = 0;
                        }
                    }
                    if (width == 0)
                    {
                        width = _divWidth;
                    }

                    //IF height is invalid
                    m = height % _divHeight;
                    if (m != 0)
                    {
                        height = height - (height % _divHeight);
                        if (height < 0)
                        {
                            height = 0;
                        }
                    }

                    if (height == 0)
                    {
                        height = _divHeight;
                    }

                    // A rectangle that runs past the right or bottom limit is moved, not shrunk.
                    // One larger than the surface can end up with a negative position, which the
                    // clamps below set to 0.
                    if (x + width > Width)
                    {
                        x = Width - width;
                    }

                    if (y+ height > Height)
                    {
                        y = Height - height;
                    }
                }

                // X is rounded up to the next grid line, while Y below is rounded down. With an 8
                // pixel step, an X of 13 becomes 16, but a Y of 13 becomes 8.
                m = x % _divWidth;
                if (m != 0)
                {
                    x = x - (x % _divWidth) + _divWidth;
                    if (x < 0)
                    {
                        x = 0;
                    }
                }


                m = y % _divHeight;
                if (m != 0)
                {
                    y = y - (y % _divHeight);
                    if (y < 0)
                    {
                        y = 0;
                    }
                }

                // Last guard so neither coordinate is negative, whichever branch produced it.
                if (x < 0)
                {
                    x = 0;
                }

                if (y < 0)
                {
                    y = 0;
                }

                retRect.Location = new Point(x,y);
                retRect.Size = new Size(width, height);

                // Privacy zones are then trimmed against the video frame size in m_viewerSettings.
                // When the rectangle runs past the video's right or bottom edge and that dimension
                // is not a multiple of the grid step, the left or top edge moves in by the
                // remainder and the size shrinks by the same amount. This keeps the far edge where
                // it was.
                if (PrivacyZone)
                {
                    if ((retRect.X + retRect.Width) > (m_viewerSettings.VideoWidth))
                    {
                        if ((m_viewerSettings.VideoWidth % _divWidth) != 0)
                        {
                            retRect.X = retRect.X + (m_viewerSettings.VideoWidth % _divWidth);
                            retRect.Width = retRect.Width - (m_viewerSettings.VideoWidth % _divWidth);
                        }
                    }

                    if ((retRect.Y + retRect.Height) > (m_viewerSettings.VideoHeight))
                    {
                        if ((m_viewerSettings.VideoHeight % _divHeight) != 0)
                        {
                            retRect.Y = retRect.Y + (m_viewerSettings.VideoHeight % _divHeight);
                            retRect.Height = retRect.Height - (m_viewerSettings.VideoHeight % _divHeight);
                        }
                    }


                    // The result is converted with Common.setCordinatesToPicture and then shifted
                    // to fit inside the surface. If it is larger than the surface in a dimension,
                    // it is set to cover that whole dimension starting from 0.
                    retRect = Common.setCordinatesToPicture(retRect, m_viewerSettings, Height, Width);

                    if ((retRect.X + retRect.Width) > Width)
                    {
                        retRect.X = Width - retRect.Width;
                        if (retRect.X < 0)
                        {
                            retRect.Width = Width;
                            retRect.X = 0;
                        }
                    }

                    if ((retRect.Y + retRect.Height) > Height)
                    {
                        retRect.Y = Height - retRect.Height;
                        if (retRect.Y < 0 )
                        {
                            retRect.Height = Height;
                            retRect.Y = 0;
                        }
                    }
                    // For TruePtz the rectangle is recentred on the fixed point (320, 240),
                    // whatever Width and Height were passed in. For example, a 100 by 60 rectangle
                    // ends up at (270, 210).
                    if (TruePtz)
                    {
                        int x1 = 320;
                        int y1 = 240;
                        retRect.X = x1 - (retRect.Width / 2);
                        retRect.Y = y1 - (retRect.Height / 2);
                    }
                }

                return retRect;
        }

        /// <summary>
        /// Clears all ten handle rectangles, eight for rectangles and two for lines, so no stale
        /// handle bounds stay in the properties. Rectangle.Empty has zero location and size.
        /// </summary>
        public void SetResizeRectanglesEmpty()
        {
            NW = Rectangle.Empty;
            N = Rectangle.Empty;
            NE = Rectangle.Empty;
            E = Rectangle.Empty;
            SE = Rectangle.Empty;
            S = Rectangle.Empty;
            SW = Rectangle.Empty;
            W = Rectangle.Empty;
            START = Rectangle.Empty;
            END = Rectangle.Empty;
        }

        /// <summary>
        /// Renders shapes onto a graphics for extra rectangles
        /// </summary>
        /// <param name="g">Graphics panel to render the shapes into</param>
        /// <param name="BaseRectangle">Current rectangle being drawn</param>
        /// <param name="penBlack">Black pen to render the shapes in</param>
        /// <returns>Returns modified graphics for Picture box</returns>
        public Graphics DrawResizeRectangles(Graphics g, Rectangle BaseRectangle, Pen penBlack, bool FillRect, Brush FillBrush)
        {
            // Each handle is a DRAG_HANDLE_SIZE square centred on a corner or edge midpoint of
            // BaseRectangle. For a base at (100,50) sized 40 by 20, NW sits at (95,45), E at
            // (135,55) and SE at (135,65), all 10 by 10. The bounds stay in these properties after
            // the call.
            NW = new Rectangle(new Point(BaseRectangle.Location.X - 5, BaseRectangle.Location.Y - 5), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            N = new Rectangle(new Point(BaseRectangle.Location.X + (BaseRectangle.Size.Width / 2) - 5, BaseRectangle.Location.Y - 5), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            NE = new Rectangle(new Point(BaseRectangle.Location.X + BaseRectangle.Size.Width - 5, BaseRectangle.Location.Y - 5), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            E = new Rectangle(new Point(BaseRectangle.Location.X + BaseRectangle.Size.Width - 5, BaseRectangle.Location.Y + (BaseRectangle.Size.Height / 2) - 5), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            SE = new Rectangle(new Point(BaseRectangle.Location.X + BaseRectangle.Size.Width - 5, BaseRectangle.Location.Y + BaseRectangle.Size.Height - 5), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            S = new Rectangle(new Point(BaseRectangle.Location.X + (BaseRectangle.Size.Width / 2) - 5, BaseRectangle.Location.Y + BaseRectangle.Size.Height - 5), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            SW = new Rectangle(new Point(BaseRectangle.Location.X - 5, BaseRectangle.Location.Y + BaseRectangle.Size.Height - 5), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            W = new Rectangle(new Point(BaseRectangle.Location.X - 5, BaseRectangle.Location.Y + (BaseRectangle.Size.Height / 2) - 5), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            // The fill is painted before the handles so it does not cover them. Only the handles
            // are outlined here, not BaseRectangle itself.
            if (FillRect)
            {
                g.FillRectangle(FillBrush, BaseRectangle);
            }
            g.DrawRectangle(penBlack, NW);
            g.DrawRectangle(penBlack, N);
            g.DrawRectangle(penBlack, NE);
            g.DrawRectangle(penBlack, E);
            g.DrawRectangle(penBlack, SE);
            g.DrawRectangle(penBlack, S);
            g.DrawRectangle(penBlack, SW);
            g.DrawRectangle(penBlack, W);

            return g;
        }

        /// <summary>
        /// Renders shapes onto a graphics for lines
        /// </summary>
        /// <param name="g">Graphics panel to render the shapes into</param>
        /// <param name="BaseRectangle">Current rectangle being drawn</param>
        /// <param name="penBlack">Black pen to render the shapes in</param>
        /// <returns>Returns modified graphics for Picture box</returns>
        public Graphics DrawLineResizeRectangles(Graphics g, Line BaseLine, Pen penBlack)
        {
            // Start and end handles are centred on the line's endpoints the same way as the
            // rectangle handles, and their bounds are kept in START and END.
            START = new Rectangle(new Point(BaseLine.StartPoint.X - 5, BaseLine.StartPoint.Y - 5), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            END = new Rectangle(new Point(BaseLine.EndPoint.X - 5, BaseLine.EndPoint.Y - 5), new Size(DRAG_HANDLE_SIZE, DRAG_HANDLE_SIZE));
            g.DrawRectangle(penBlack, START);
            g.DrawRectangle(penBlack, END);

            return g;
        }

        /// <summary>
        /// Sets pen colourns
        /// </summary>
        /// <param name="videoRegionType">videoRegionType</param>
        /// <returns>custom Pen</returns>
        public Pen setPenColour(VideoRegionType RegionType)
        {
            // Each call creates a new Pen, which the caller owns and should dispose. Exclusion
            // gets red and every other region type gets lawn green, both 2 pixels wide.
            Pen pen = null;
            if (RegionType == VideoRegionType.Exclusion)
            {
                pen = new Pen(Color.Red);
                pen.Width = 2;
            }
            else
            {
                pen = new Pen(Color.LawnGreen);
                pen.Width = 2;
            }

            return pen;
        }
        /// <summary>
        /// Checks for validation in Region type
        /// </summary>
        /// <param name="videoRegionType">Selected Video Region Type</param>
        /// <returns>true- if Validation is satisfied / false - if validation is not satisfied</returns>
        public bool CheckRegionTypeValidation(VideoRegionType videoRegionType)
        {
            int exclusionRegionCount = 0;
            int priorityRegionCount = 0;

            // Any region whose type is not Priority is counted as an exclusion region.
            foreach (RegionProperties properties in Regions)
            {
                if (properties.RegionType == VideoRegionType.Priority)
                {
                    priorityRegionCount++;
                }
                else
                {
                    exclusionRegionCount++;
                }
            }

            // A new region is refused only when the existing count of its requested type equals 4.
            // Any other count, or any requested type other than Priority or Exclusion, is
            // accepted.
            if (priorityRegionCount == 4 && videoRegionType == VideoRegionType.Priority)
            {
                return false;
            }
            else if (exclusionRegionCount == 4 && videoRegionType == VideoRegionType.Exclusion)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
