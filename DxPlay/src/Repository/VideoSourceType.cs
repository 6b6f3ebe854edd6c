/*
 * H.264 or MJPEG from file, stream or USB; Unknown is -1.
 */
namespace DxPlay.Repository
{
    public enum VideoSourceType
    {
        Unknown = -1,
        H264_File,
        H264_Stream,
        H264_USB,
        MJPEG_File,
        MJPEG_Stream,
        MJPEG_USB
    }
}
