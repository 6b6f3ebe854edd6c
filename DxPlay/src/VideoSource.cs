using DxPlay.Repository;

namespace DxPlay
{
    /// <summary>
    /// Source types past the six single-stream members of VideoSourceType.
    /// </summary>
    public static class VideoSource
    {
        /// <summary>
        /// Both channels of the camera at once.
        /// </summary>
        public const VideoSourceType dual = (VideoSourceType)6;
    }
}
