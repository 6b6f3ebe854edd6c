// Stand-in for DirectShowLib (managed DirectShow interop library): enums and structures as DxPlay calls them.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public enum FilterState { Stopped = 0, Paused = 1, Running = 2 }

    /// <summary>
    /// StErrStPlaying is 0x08 here, while in DirectShow 0x07 is EC_STREAM_ERROR_STILLPLAYING and
    /// 0x08 is EC_ERROR_STILLPLAYING.
    /// </summary>
    public enum EventCode { Complete = 0x01, StErrStopped = 0x06, StErrStPlaying = 0x08, QualityChange = 0x0B }

    public enum OABool { False = 0, True = -1 }

    public enum PinDirection { Input = 0, Output = 1 }

    [Flags]
    public enum VMR9MixerPrefs { None = 0, NonSquareMixing = 0x00000008 }

    public enum VMR9Mode { Windowed = 1, Windowless = 2, Renderless = 4 }

    public enum VMR9AspectRatioMode { None = 0, LetterBox = 1 }

    [Flags]
    public enum VMR9AlphaBitmapFlags { None = 0, hDC = 0x00000002, SrcColorKey = 0x00000008, FilterMode = 0x00000020 }

    public enum VMRMixerPrefs { None = 0, PointFiltering = 0x00000100, BiLinearFiltering = 0x00000200 }

    public class DsRect
    {
        public int left, top, right, bottom;

        public DsRect(int left, int top, int right, int bottom)
        {
            this.left = left; this.top = top; this.right = right; this.bottom = bottom;
        }

        public DsRect(Rectangle rectangle) : this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom)
        {
        }

        public Rectangle ToRectangle()
        {
            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        public static implicit operator DsRect(Rectangle rectangle)
        {
            return new DsRect(rectangle);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NormalizedRect
    {
        public float left, top, right, bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short Planes;
        public short BitCount;
        public int Compression;
        public int ImageSize;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public int ClrUsed;
        public int ClrImportant;
    }

    public struct VMR9AlphaBitmap
    {
        public VMR9AlphaBitmapFlags dwFlags;
        public IntPtr hdc;
        public DsRect rSrc;
        public NormalizedRect rDest;
        public float fAlpha;
        public int clrSrcKey;
        public VMRMixerPrefs dwFilterMode;
    }
}
