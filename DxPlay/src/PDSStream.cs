/*
 * Holds stream format fields: buffer size, frequency, channel count, sample bits, and float, SPDIF
 * and DTS flags.
 */
namespace DxPlay
{
    // DirectSoundCaptureStream data structure
    public struct PDSStream
    {
        private int	    Size;
        private int	    Frequency;
        private int	    Channels;
        private int	    Bits;
        private bool	    Float;
        private bool		SPDIF;
        private bool		DTS;
    }
}
