// Stand-in for the ffdshow video decoder DirectShow filter (CLSID 04FE9017-F873-410E-871E-AB91661A4EF7, used for
// H.264 and MJPEG): one input, one output pin; the decoded frames keep the size and rate of its input, unless its
// parameters (shared with the FFDShowAPI stand-in) resize them or turn on flip or mirror.
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using DirectShowLib;
using DataId = FFDShowAPI.FFDShowConstants.FFDShowDataId;

namespace DxPlay.Filters
{
    [Guid("04FE9017-F873-410E-871E-AB91661A4EF7")]
    public class VideoDecoder : DsFilter
    {
        public VideoDecoder() : base(1, 1)
        {
            OutputPin(0).OutputSize = OutputSize;
            FFDShowAPI.FFDShowAPI.registerDecoder(Parameters);
        }

        #region Parameters shared with FFDShowAPI
        /// <summary>The decoder's parameters by FFDShowDataId, registered with FFDShowAPI while the decoder is in a graph.</summary>
        public readonly IDictionary<int, int> Parameters = new Dictionary<int, int>();

        public int Parameter(DataId id)
        {
            int value;
            lock (Parameters)
            {
                Parameters.TryGetValue((int)id, out value);
            }
            return value;
        }

        /// <summary>Output frames are upside down (flip) and/or left-right reversed (mirror).</summary>
        public RotateFlipType Orientation
        {
            get
            {
                bool flip = Parameter(DataId.IDFF_flip) != 0, mirror = Parameter(DataId.IDFF_mirror) != 0;
                return flip ? (mirror ? RotateFlipType.RotateNoneFlipXY : RotateFlipType.RotateNoneFlipY)
                            : (mirror ? RotateFlipType.RotateNoneFlipX : RotateFlipType.RotateNoneFlipNone);
            }
        }

        /// <summary>The manual size (dlgOutX x dlgOutY) while resize is on in manual mode (0), else the input's size.</summary>
        private Size OutputSize()
        {
            Size output = new Size(Parameter(DataId.IDFF_dlgOutX), Parameter(DataId.IDFF_dlgOutY));
            bool resize = Parameter(DataId.IDFF_resizeX) == 1 && Parameter(DataId.IDFF_isResizeAllowed) == 0;
            return resize && output.Width > 0 && output.Height > 0 ? output : Pins[0].FrameSize;
        }

        protected override void Removed()
        {
            FFDShowAPI.FFDShowAPI.unregisterDecoder(Parameters);
        }
        #endregion
    }
}
