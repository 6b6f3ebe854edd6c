// Stand-in for DirectShowLib's VideoMixingRenderer9 (the VMR-9 video renderer) in windowless mode: paints a blank
// (black) frame of the video reaching its input pin into the clipping window's destination rectangle, with the
// alpha bitmap (the overlay) over it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DirectShowLib
{
    public class VideoMixingRenderer9 : DsFilter, IVMRFilterConfig9, IVMRWindowlessControl9, IVMRMixerControl9, IVMRMixerBitmap9, IQualProp
    {
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);

        private Control m_window;
        private Bitmap m_alphaImage;

        public VideoMixingRenderer9() : base(1, 0)
        {
            for (int i = 0; i < OutputRects.Length; i++)
                OutputRects[i] = new NormalizedRect { left = 0, top = 0, right = 1, bottom = 1 };
        }

        public int NumberOfStreams { get; private set; }
        public VMR9Mode RenderingMode { get; private set; }
        public VMR9AspectRatioMode AspectRatioMode { get; private set; }
        public VMR9MixerPrefs MixingPrefs { get; private set; }
        public IntPtr ClippingWindow { get; private set; }
        public DsRect SourceRect { get; private set; }
        public DsRect DestinationRect { get; private set; }
        public readonly NormalizedRect[] OutputRects = new NormalizedRect[16];
        /// <summary>The alpha bitmap last given by SetAlphaBitmap/UpdateAlphaBitmapParameters (null if none).</summary>
        public VMR9AlphaBitmap? AlphaBitmap { get; private set; }

        /// <summary>Size of the frames reaching the input pin.</summary>
        public Size VideoSize
        {
            get { return Pins[0].FrameSize; }
        }

        #region IVMRFilterConfig9
        public int SetNumberOfStreams(int dwMaxStreams)
        {
            if (dwMaxStreams < 1 || dwMaxStreams > OutputRects.Length)
                return E_INVALIDARG;
            NumberOfStreams = dwMaxStreams;
            return 0;
        }

        public int SetRenderingMode(VMR9Mode mode)
        {
            RenderingMode = mode;
            return 0;
        }
        #endregion

        #region IVMRWindowlessControl9
        public int GetNativeVideoSize(out int lpWidth, out int lpHeight, out int lpARWidth, out int lpARHeight)
        {
            Size size = VideoSize;
            lpWidth = lpARWidth = size.Width;
            lpHeight = lpARHeight = size.Height;
            return 0;
        }

        public int SetAspectRatioMode(VMR9AspectRatioMode AspectRatioMode)
        {
            this.AspectRatioMode = AspectRatioMode;
            Repaint();
            return 0;
        }

        public int SetVideoClippingWindow(IntPtr hwnd)
        {
            if (m_window != null)
                m_window.Paint -= Window_Paint;
            ClippingWindow = hwnd;
            m_window = Control.FromHandle(hwnd);
            if (m_window != null)
                m_window.Paint += Window_Paint;
            Repaint();
            return 0;
        }

        public int SetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect)
        {
            if (lpSRCRect != null)
                SourceRect = lpSRCRect;
            if (lpDSTRect != null)
                DestinationRect = lpDSTRect;
            Repaint();
            return 0;
        }

        /// <summary>Returns a packed bottom-up 32-bit DIB (BITMAPINFOHEADER, pixels) of the current, blank frame.</summary>
        public int GetCurrentImage(out IntPtr lpDib)
        {
            lpDib = IntPtr.Zero;
            Size size = VideoSize;
            if (size.Width <= 0 || size.Height <= 0)
                return VFW_E_NOT_CONNECTED;
            BitmapInfoHeader bih = new BitmapInfoHeader();
            bih.Size = Marshal.SizeOf(typeof(BitmapInfoHeader));
            bih.Width = size.Width;
            bih.Height = size.Height;
            bih.Planes = 1;
            bih.BitCount = 32;
            bih.ImageSize = size.Width * size.Height * 4;
            lpDib = Marshal.AllocCoTaskMem(bih.Size + bih.ImageSize);
            Marshal.StructureToPtr(bih, lpDib, false);
            int[] pixels = new int[size.Width * size.Height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = Color.Black.ToArgb();
            Marshal.Copy(pixels, 0, lpDib + bih.Size, pixels.Length);
            return 0;
        }
        #endregion

        #region IVMRMixerControl9
        public int GetMixingPrefs(out VMR9MixerPrefs pdwMixerPrefs)
        {
            pdwMixerPrefs = MixingPrefs;
            return 0;
        }

        public int SetMixingPrefs(VMR9MixerPrefs dwMixerPrefs)
        {
            MixingPrefs = dwMixerPrefs;
            return 0;
        }

        public int GetOutputRect(int dwStreamID, out NormalizedRect pRect)
        {
            pRect = new NormalizedRect();
            if (dwStreamID < 0 || dwStreamID >= OutputRects.Length)
                return E_INVALIDARG;
            pRect = OutputRects[dwStreamID];
            return 0;
        }

        public int SetOutputRect(int dwStreamID, ref NormalizedRect pRect)
        {
            if (dwStreamID < 0 || dwStreamID >= OutputRects.Length)
                return E_INVALIDARG;
            OutputRects[dwStreamID] = pRect;
            Repaint();
            return 0;
        }
        #endregion

        #region IVMRMixerBitmap9
        /// <summary>
        /// Copies the bitmap selected into the memory DC at once (the caller frees DC and bitmap after the call);
        /// the gdi32 stand-in (stubs/gdi32) keeps the selected object in the DC's first word. The overlay is
        /// drawn straight away, as the renderer presents it without a repaint request of the window.
        /// </summary>
        public int SetAlphaBitmap(ref VMR9AlphaBitmap pBmpParms)
        {
            if ((pBmpParms.dwFlags & VMR9AlphaBitmapFlags.hDC) == 0 || pBmpParms.hdc == IntPtr.Zero)
                return E_INVALIDARG;
            Bitmap previous = m_alphaImage;
            m_alphaImage = Image.FromHbitmap(Marshal.ReadIntPtr(pBmpParms.hdc));
            if (previous != null)
                previous.Dispose();
            AlphaBitmap = pBmpParms;
            PaintNow();
            return 0;
        }

        /// <summary>Takes new parameters (placement, colour key, alpha) for the bitmap already given.</summary>
        public int UpdateAlphaBitmapParameters(ref VMR9AlphaBitmap pBmpParms)
        {
            AlphaBitmap = pBmpParms;
            PaintNow();
            return 0;
        }
        #endregion

        #region IQualProp
        /// <summary>Frames per second x 100 while running, at the frame rate reaching the input pin.</summary>
        public int get_AvgFrameRate(out int piAvgFrameRate)
        {
            piAvgFrameRate = State == FilterState.Running ? Pins[0].FrameRate * 100 : 0;
            return 0;
        }

        public int get_FramesDrawn(out int pcFramesDrawn)
        {
            pcFramesDrawn = (int)(RunningTime.TotalSeconds * Pins[0].FrameRate);
            return 0;
        }
        #endregion

        #region Painting
        protected internal override void Removed()
        {
            SetVideoClippingWindow(IntPtr.Zero);
        }

        private void Repaint()
        {
            Control window = m_window;
            if (window == null || !window.IsHandleCreated)
                return;
            if (window.InvokeRequired)
                window.BeginInvoke((MethodInvoker)window.Invalidate);
            else
                window.Invalidate();
        }

        private void PaintNow()
        {
            Control window = m_window;
            if (window == null || !window.IsHandleCreated)
                return;
            if (window.InvokeRequired)
            {
                window.BeginInvoke((MethodInvoker)PaintNow);
                return;
            }
            using (Graphics graphics = window.CreateGraphics())
                Window_Paint(window, new PaintEventArgs(graphics, window.ClientRectangle));
        }

        private void Window_Paint(object sender, PaintEventArgs e)
        {
            if (DestinationRect != null)
            {
                PaintFrame(e.Graphics, DestinationRect.ToRectangle());
                PaintAlphaBitmap(e.Graphics, DestinationRect.ToRectangle());
            }
        }

        /// <summary>
        /// Draws the alpha bitmap's source rectangle over the frame, at its normalized place in the destination,
        /// leaving out the pixels of the source colour key and blending the rest with fAlpha.
        /// </summary>
        private void PaintAlphaBitmap(Graphics graphics, Rectangle destination)
        {
            if (m_alphaImage == null || !AlphaBitmap.HasValue || AlphaBitmap.Value.fAlpha <= 0)
                return;
            VMR9AlphaBitmap parameters = AlphaBitmap.Value;
            Rectangle source = parameters.rSrc.ToRectangle();
            Rectangle place = Rectangle.FromLTRB(
                destination.Left + (int)(parameters.rDest.left * destination.Width),
                destination.Top + (int)(parameters.rDest.top * destination.Height),
                destination.Left + (int)(parameters.rDest.right * destination.Width),
                destination.Top + (int)(parameters.rDest.bottom * destination.Height));
            using (ImageAttributes attributes = new ImageAttributes())
            {
                if ((parameters.dwFlags & VMR9AlphaBitmapFlags.SrcColorKey) != 0)
                {
                    Color key = ColorTranslator.FromWin32(parameters.clrSrcKey);
                    attributes.SetColorKey(key, key);
                }
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = Math.Min(parameters.fAlpha, 1) });
                graphics.DrawImage(m_alphaImage, place, source.X, source.Y, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        /// <summary>Draws the current frame (blank) into the destination rectangle of the clipping window.</summary>
        protected virtual void PaintFrame(Graphics graphics, Rectangle destination)
        {
            graphics.FillRectangle(Brushes.Black, destination);
        }
        #endregion
    }
}
