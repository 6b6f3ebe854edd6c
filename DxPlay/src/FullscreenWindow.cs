/*
 * Runs a borderless full-screen form for fisheye camera video. It turns mouse input into region
 * selection, panning and zoom steps for the Viewer, and builds a zoom-label and border overlay
 * bitmap for the VideoControl. A press picks the region under the cursor with
 * GetCurrentRegionByPoint, tells the Viewer, and starts a drag. Later moves send small scroll
 * steps, and each one resets the drag origin. The drag ends on release or when the cursor enters
 * another region. Per-region zoom values live in DewarpLibrarySettings, and any key press or loss
 * of focus leaves full screen.
 */
using System;
using System.Windows.Forms;
using DirectShowLib;
using DxPlay.Business;
using DxPlay.Repository;
using FFDShowAPI;
using System.Drawing;

namespace DxPlay
{
    public partial class FullscreenWindow : Form
    {
        private IVMRWindowlessControl9 m_vmrWindowlessCtrl;
        private Control  m_originalControl;
        private ViewerSetting m_viewerSetting;
        private Viewer m_viewer;
        private Configuration m_config;
        private VideoControl m_videoControl;
        FFDShowAPI.FFDShowAPI ffd = null;
        /// <summary>
        /// Drag origin in client pixels; MouseDown sets it and every MouseMove replaces it with the
        /// current point, so each step is measured from the previous event, not from the press.
        /// </summary>
        private Point FishEyeScrolling_Begin = new Point();
        private Point FishEyeScrolling_Move = new Point();

        /// <summary>
        /// Region number under the last mouse press: 1-based and row-major in the grid views, or -1
        /// when nothing is selected.
        /// </summary>
        int iCurrentRegionSelected;
        /// <summary>
        /// True from a qualifying mouse press until release or until the cursor leaves the pressed
        /// region; only while true do moves send scroll values.
        /// </summary>
        bool IsFishEyeScrolling;
        /// <summary>
        /// Pixel offset of the most recent drag step along X, sent to the Viewer together with the
        /// Y offset.
        /// </summary>
        float iXScrollDistance;
        float iYScrollDistance;

        public FullscreenWindow(ViewerSetting setting, Viewer viewer, VideoControl videoControl, Configuration configuration)
        {
            InitializeComponent();
            m_config = configuration;
            // A null setting disposes the form at once; the assignments below still run
            // afterwards.
            if(setting == null)
            {
                Dispose();
            }

            m_viewerSetting = setting;
            m_viewer        = viewer;
            m_videoControl  = videoControl;

            // No region is selected until the first qualifying mouse press.
            iCurrentRegionSelected = -1;
        }

        public void setOriginalCtl(Control orgCtl)
        {
            m_originalControl = orgCtl;
        }

        public void setVMRWindowlessCtl(IVMRWindowlessControl9 windowlessCtl)
        {
            m_vmrWindowlessCtrl = windowlessCtl;
        }

        /// <summary>
        /// Leaving full screen is two steps: the Viewer is told first, then this form is disposed,
        /// so the form cannot be shown again afterwards.
        /// </summary>
        public void disableFullscreen()
        {
            if(m_viewer != null)
            {
                m_viewer.disableFullscreen();
            }
            
            Dispose();
        }

        /// <summary>
        /// Losing focus, for example by switching to another window, ends full screen.
        /// </summary>
        private void FullscreenWindow_Deactivate(object sender, EventArgs e)
        {
            disableFullscreen();
        }

        /// <summary>
        /// Any character key ends full screen, whatever key it is.
        /// </summary>
        private void FullscreenWindow_KeyPress(object sender, KeyPressEventArgs e)
        {
            disableFullscreen();
        }

        /// <summary>
        /// Handles presses only for fisheye cameras in a panorama or rectilinear view. In the
        /// single-view modes GetCurrentRegionByPoint returns -1, so the Viewer gets -1 there.
        /// </summary>
        private void FullscreenWindow_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_config.IsFishEyeCamera)
            {
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.NORMAL_PANORAMA ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.DUAL_PANORAMA ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                {
                    iCurrentRegionSelected = GetCurrentRegionByPoint(new Point(e.X, e.Y));
                    // Grid views redraw the overlay with a zoom change of 0, which moves the
                    // dashed border to the pressed cell and shows that cell's current scale.
                    if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R ||
                        m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R ||
                        m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                    {
                        m_videoControl.bitmap = SetRectangleBorderOnSelectedRegion(iCurrentRegionSelected,0);
                        this.Invalidate();
                    }

                    m_viewer.SetCurrentRegion(iCurrentRegionSelected);
                    IsFishEyeScrolling = true;
                    // Recording the press point makes the first move send the offset from the
                    // press itself.
                    FishEyeScrolling_Begin = new Point(e.X, e.Y);
                }
            }
        }

        private void FullscreenWindow_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_viewer != null && m_config.IsFishEyeCamera)
            {
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.NORMAL_PANORAMA ||
                   m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.DUAL_PANORAMA ||
                   m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR ||
                   m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R ||
                   m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R ||
                   m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                {
                    if (IsFishEyeScrolling)
                    {
                        IsFishEyeScrolling = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sends drag offsets incrementally. For example, with origin (100,50), a move to (104,47)
        /// sends (4,-3), and the origin becomes (104,47) for the next move.
        /// </summary>
        private void FullscreenWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_viewer != null && m_config.IsFishEyeCamera)
            {
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.NORMAL_PANORAMA ||
                   m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.DUAL_PANORAMA ||
                   m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR ||
                   m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R ||
                   m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R ||
                   m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                {
                    if (IsFishEyeScrolling)
                    {
                        int RegionCurrent;
                        RegionCurrent = GetCurrentRegionByPoint(new Point(e.X, e.Y));
                        // Crossing into another cell stops the drag and clears the Viewer's region
                        // to -1, so a drag never pans a cell it did not start in.
                        if (RegionCurrent != iCurrentRegionSelected)
                        {
                            IsFishEyeScrolling = false;
                            m_viewer.SetCurrentRegion(-1);
                            return;
                        }
                        FishEyeScrolling_Move = new Point(e.X, e.Y);
                        iXScrollDistance = FishEyeScrolling_Move.X - FishEyeScrolling_Begin.X;
                        iYScrollDistance = FishEyeScrolling_Move.Y - FishEyeScrolling_Begin.Y;
                        FishEyeScrolling_Begin = FishEyeScrolling_Move;
                        m_viewer.SendFisheyeScrollValues(iXScrollDistance, iYScrollDistance);
                    }
                }
            }
        }

        /// <summary>
        /// Zoom works only in rectilinear views and only one step per event.
        /// </summary>
        private void FullscreenWindow_MouseWheel(object sender, MouseEventArgs e)
        {
            if (m_viewer != null && m_config.IsFishEyeCamera)
            {
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                {
                    // Only a delta of exactly one standard wheel notch (±120) gives a step of +1
                    // or -1; larger or finer deltas are ignored.
                    if (120 == e.Delta)
                    {
                        m_viewer.SendFisheyeScaleValuesFullScreen(1);
                    }
                    else if (-120 == e.Delta)
                    {
                        m_viewer.SendFisheyeScaleValuesFullScreen(-1);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a client point to a cell number. The client area is cut into a 2×2 grid for 4R and
        /// 103R, a 3×3 grid for 108R, and one cell otherwise. Cells are numbered 1 to n left to
        /// right, then top to bottom.
        /// </summary>
        private int GetCurrentRegionByPoint(Point ptClicked)
        {
            int nWidthScale = 1;
            int nHeightScale = 1;
            int xFrame;
            int yFrame;
            int nRegion = -1;

            if (FisheyeViews.RECTILINEAR_4R == m_viewerSetting.DewarpLibrarySettings.FisheyeView ||
                FisheyeViews.RECTILINEAR_103R == m_viewerSetting.DewarpLibrarySettings.FisheyeView)
            {
                nWidthScale = this.ClientRectangle.Width / 2;
                nHeightScale = this.ClientRectangle.Height / 2;
            }
            else if (FisheyeViews.RECTILINEAR_108R == m_viewerSetting.DewarpLibrarySettings.FisheyeView)
            {
                nWidthScale = this.ClientRectangle.Width / 3;
                nHeightScale = this.ClientRectangle.Height / 3;
            }
            else
            {
                // Other views use the whole client size as one cell; no region is assigned for
                // them, so the result stays -1.
                nWidthScale = this.ClientRectangle.Width;
                nHeightScale = this.ClientRectangle.Height;
            }

            // Integer division gives the column and row. For example, a 1280×720 client in 108R
            // has cells of 426×240, so (900,300) gives column 2, row 1, which is region 6.
            xFrame = (ptClicked.X) / nWidthScale;
            yFrame = (ptClicked.Y) / nHeightScale;

            if (FisheyeViews.RECTILINEAR_4R == m_viewerSetting.DewarpLibrarySettings.FisheyeView ||
                FisheyeViews.RECTILINEAR_103R == m_viewerSetting.DewarpLibrarySettings.FisheyeView)
            {
                if (xFrame == 0 && yFrame == 0)
                {
                    nRegion = 1;
                }
                else if (xFrame == 1 && yFrame == 0)
                {
                    nRegion = 2;
                }
                else if (xFrame == 0 && yFrame == 1)
                {
                    nRegion = 3;
                }
                else
                {
                    // Any pair not matched above, including points in leftover pixels past the
                    // last full cell, falls to the last cell.
                    nRegion = 4;
                }
            }
            else if (FisheyeViews.RECTILINEAR_108R == m_viewerSetting.DewarpLibrarySettings.FisheyeView)
            {
                if (xFrame == 0 && yFrame == 0)
                {
                    nRegion = 1;
                }
                else if (xFrame == 1 && yFrame == 0)
                {
                    nRegion = 2;
                }
                else if (xFrame == 2 && yFrame == 0)
                {
                    nRegion = 3;
                }
                else if (xFrame == 0 && yFrame == 1)
                {
                    nRegion = 4;
                }
                else if (xFrame == 1 && yFrame == 1)
                {
                    nRegion = 5;
                }
                else if (xFrame == 2 && yFrame == 1)
                {
                    nRegion = 6;
                }
                else if (xFrame == 0 && yFrame == 2)
                {
                    nRegion = 7;
                }
                else if (xFrame == 1 && yFrame == 2)
                {
                    nRegion = 8;
                }
                else
                {
                    // As in the 2×2 case, anything unmatched, such as x = 1279 when 1280/3 leaves
                    // 2 spare pixels, counts as the bottom-right cell 9.
                    nRegion = 9;
                }
            }
            return nRegion;
        }

        /// <summary>
        /// Redraws the overlay from the outside (for example after a zoom change), always for the
        /// region stored as CurrentRegion in the dewarp settings, then repaints so the new bitmap
        /// is applied.
        /// </summary>
        public void SetRectangleBorderOnSelectedRegionPublic(int RegionNumberSelected,float fZoomDifference)
        {
            m_videoControl.bitmap = SetRectangleBorderOnSelectedRegion(m_viewerSetting.DewarpLibrarySettings.CurrentRegion,fZoomDifference);
            this.Invalidate();
        }

        /// <summary>
        /// Builds a new overlay bitmap of the viewer's default size and applies a zoom change to
        /// the region. The stored scale plus fZoomDifference is clamped to 0.7–12, written back to
        /// the settings, and shown as "x" with two decimals. The caller takes the returned bitmap.
        /// </summary>
        private Bitmap SetRectangleBorderOnSelectedRegion(int RegionNumberSelected,float fZoomDifference)
        {
            if (m_viewerSetting.DewarpLibrarySettings.FisheyeView != FisheyeViews.RECTILINEAR &&
                m_viewerSetting.DewarpLibrarySettings.FisheyeView != FisheyeViews.RECTILINEAR_4R &&
                m_viewerSetting.DewarpLibrarySettings.FisheyeView != FisheyeViews.RECTILINEAR_103R &&
                m_viewerSetting.DewarpLibrarySettings.FisheyeView != FisheyeViews.RECTILINEAR_108R)
            {
                // Panorama views have no overlay, so calling this for them is an error rather than
                // a silent empty bitmap.
                throw new System.Exception("Invalid Fisheye Mode selected");
            }
            Size size = m_viewerSetting.DefaultSize;
            Bitmap bmpReturnBitmap = new Bitmap(size.Width,
                                          m_viewerSetting.DefaultSize.Height,
                                          System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            try
            {
                
                Graphics graphics = Graphics.FromImage(bmpReturnBitmap);
                // The whole canvas is first filled with one solid colour; only the label and
                // border are drawn on top of it.
                graphics.Clear(Color.DarkGreen);
                Rectangle rectRegion = System.Drawing.Rectangle.Empty;

                float fScaleValue;
                string strScaleValue = "x";
                fScaleValue = m_viewerSetting.DewarpLibrarySettings.GetScaleValueForZoomingDisplay(m_viewerSetting.DewarpLibrarySettings.FisheyeView,RegionNumberSelected);

                // For example, a stored scale of 1.50 with a change of 0.25 gives "x1.75", and a
                // stored 0.80 with -0.30 is clamped to 0.7 and shows "x0.70".
                fScaleValue = fScaleValue + fZoomDifference;

                if (fScaleValue < 0.7)
                {
                    fScaleValue = (float)0.7;
                }
                if (fScaleValue > 12)
                {
                    fScaleValue = 12;
                }

                // The clamped value is saved before drawing, so later calls start from it and
                // repeated steps cannot push the scale past the limits.
                m_viewerSetting.DewarpLibrarySettings.SetScaleValueForZoomingDisplay(m_viewerSetting.DewarpLibrarySettings.FisheyeView, RegionNumberSelected, fScaleValue);
                strScaleValue += string.Format("{0:N2}", fScaleValue);

                Rectangle ZoomingRect = System.Drawing.Rectangle.Empty;
                Font drawFont = new System.Drawing.Font("Arial", 16);
                SolidBrush drawBrush = new SolidBrush(Color.LightYellow);

                // Cell rectangles are fixed canvas pixels that assume a 720×720 overlay: 360-pixel
                // cells for the 2×2 views and 240-pixel cells for 3×3. A region number outside the
                // grid leaves the rectangle empty at (0,0).
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R)
                {
                    if (RegionNumberSelected == 1)
                    {
                        rectRegion = new Rectangle(0, 0, 360, 360);
                    }
                    else if (RegionNumberSelected == 3)
                    {
                        rectRegion = new Rectangle(0, 360, 360, 360);
                    }
                    else if (RegionNumberSelected == 2)
                    {
                        rectRegion = new Rectangle(360, 0, 360, 360);
                    }
                    else if (RegionNumberSelected == 4)
                    {
                        rectRegion = new Rectangle(360, 360, 360, 360);
                    }
                }

                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                {
                    if (RegionNumberSelected == 1)
                    {
                        rectRegion = new Rectangle(0, 0, 240, 240);
                    }
                    else if (RegionNumberSelected == 2)
                    {
                        rectRegion = new Rectangle(240, 0, 240, 240);
                    }
                    else if (RegionNumberSelected == 3)
                    {
                        rectRegion = new Rectangle(480, 0, 240, 240);
                    }
                    else if (RegionNumberSelected == 4)
                    {
                        rectRegion = new Rectangle(0, 240, 240, 240);
                    }
                    else if (RegionNumberSelected == 5)
                    {
                        rectRegion = new Rectangle(240, 240, 240, 240);
                    }
                    else if (RegionNumberSelected == 6)
                    {
                        rectRegion = new Rectangle(480, 240, 240, 240);
                    }
                    else if (RegionNumberSelected == 7)
                    {
                        rectRegion = new Rectangle(0, 480, 240, 240);
                    }
                    else if (RegionNumberSelected == 8)
                    {
                        rectRegion = new Rectangle(240, 480, 240, 240);
                    }
                    else if (RegionNumberSelected == 9)
                    {
                        rectRegion = new Rectangle(480, 480, 240, 240);
                    }
                }
                //draw border based on selected region.
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                {
                    // No scale label is drawn in region 2 of 103R or in the centre cell 5 of 108R;
                    // every other grid cell gets the label 5 pixels inside its top-left corner.
                    if ((m_viewerSetting.DewarpLibrarySettings.FisheyeView != FisheyeViews.RECTILINEAR_103R || RegionNumberSelected != 2) &&
                        (m_viewerSetting.DewarpLibrarySettings.FisheyeView != FisheyeViews.RECTILINEAR_108R || RegionNumberSelected != 5))
                    {
                        ZoomingRect.Location = new Point((rectRegion.X + 5), (rectRegion.Y + 5));
                        StringFormat format1 = new StringFormat();
                        graphics.DrawString(strScaleValue, drawFont, drawBrush, ZoomingRect.Location, format1);
                    }
                    Pen selPen = new Pen(Color.LightGray, 4);
                    selPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    // The dashed light-grey border marks the selected cell; it is drawn in every
                    // grid view, even where the label is skipped.
                    graphics.DrawRectangle(selPen, rectRegion);
                    selPen.Dispose();
                }
                else if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR)
                {
                    // A single rectilinear view has no cells, so only the label at the top-left
                    // corner is drawn and no border.
                    ZoomingRect.Location = new Point(5,5);
                    StringFormat format1 = new StringFormat();
                    graphics.DrawString(strScaleValue, drawFont, drawBrush, ZoomingRect.Location, format1);
                }

                drawFont.Dispose();
                drawBrush.Dispose();
                graphics.Dispose();
                return bmpReturnBitmap;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// On every repaint in a grid view, the video control is marked as not having sent its
        /// image and asked to apply its drawing again, so the overlay assigned before Invalidate
        /// reaches the video.
        /// </summary>
        private void FullscreenWindow_Paint(object sender, PaintEventArgs e)
        {
            if (m_viewer != null && m_config.IsFishEyeCamera)
            {
                if (m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_4R ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_103R ||
                    m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.RECTILINEAR_108R)
                {
                    m_videoControl.isImageSent = false;
                    m_videoControl.setDrawingtoVideo();
                }
            }
        }
    }
}
