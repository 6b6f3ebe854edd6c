// Stand-in for DirectShowLib (managed DirectShow interop library): the interfaces DxPlay calls, plus the pin
// plumbing (IBaseFilter.Pins, IPin members) the stand-in filters need between each other.
using System;
using System.Drawing;

namespace DirectShowLib
{
    /// <summary>
    /// DirectShowLib's IPin has no such properties: ConnectedTo and QueryDirection are HRESULT
    /// methods there, and it has no Filter, FrameSize or FrameRate.
    /// </summary>
    public interface IPin
    {
        PinDirection Direction { get; }
        IBaseFilter Filter { get; }
        IPin ConnectedTo { get; set; }
        Size FrameSize { get; }
        int FrameRate { get; }
    }

    public interface IBaseFilter
    {
        IPin[] Pins { get; }
    }

    public interface IReferenceClock
    {
    }

    public interface IFileSourceFilter
    {
        int Load(string pszFileName, object pmt);
    }

    public interface IFilterGraph2
    {
        int AddFilter(IBaseFilter pFilter, string pName);
        int RemoveFilter(IBaseFilter pFilter);
        int Connect(IPin ppinOut, IPin ppinIn);
        int Render(IPin ppinOut);
        int SetDefaultSyncSource();
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
        int GetState(int msTimeout, out FilterState pfs);
    }

    public interface IMediaEvent
    {
        int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout);
        int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2);
    }

    public interface IVideoWindow
    {
        int put_Visible(OABool visible);
        int SetWindowPosition(int left, int top, int width, int height);
    }

    public interface IBasicAudio
    {
        int put_Volume(int lVolume);
        int get_Volume(out int plVolume);
    }

    public interface IMediaPosition
    {
        int put_CurrentPosition(double pllTime);
    }

    public interface IMediaFilter
    {
        int SetSyncSource(IReferenceClock pClock);
    }

    public interface IQualProp
    {
        int get_AvgFrameRate(out int piAvgFrameRate);
        int get_FramesDrawn(out int pcFramesDrawn);
    }

    public interface IVMRFilterConfig9
    {
        int SetNumberOfStreams(int dwMaxStreams);
        int SetRenderingMode(VMR9Mode mode);
    }

    public interface IVMRMixerControl9
    {
        int GetMixingPrefs(out VMR9MixerPrefs pdwMixerPrefs);
        int SetMixingPrefs(VMR9MixerPrefs dwMixerPrefs);
        int GetOutputRect(int dwStreamID, out NormalizedRect pRect);
        int SetOutputRect(int dwStreamID, ref NormalizedRect pRect);
    }

    public interface IVMRWindowlessControl9
    {
        int GetNativeVideoSize(out int lpWidth, out int lpHeight, out int lpARWidth, out int lpARHeight);
        int SetAspectRatioMode(VMR9AspectRatioMode AspectRatioMode);
        int SetVideoClippingWindow(IntPtr hwnd);
        int SetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect);
        int GetCurrentImage(out IntPtr lpDib);
    }

    public interface IVMRMixerBitmap9
    {
        int SetAlphaBitmap(ref VMR9AlphaBitmap pBmpParms);
        int UpdateAlphaBitmapParameters(ref VMR9AlphaBitmap pBmpParms);
    }
}
