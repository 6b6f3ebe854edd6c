using DxPlay;
using DxPlay.Repository;

namespace ViewerHost
{
    public partial class HostForm
    {
        private void addViewMenu()
        {
            addMenu("View", "Full screen (any key returns)", () => Viewer.setFullScreen());
            addMenu("View", "Flip", () => Viewer.flipVideo());
            addMenu("View", "Mirror", () => Viewer.mirrorVideo());
            addMenu("View", "Restore", () => Viewer.restore(true));
            addMenu("View", "Decoder resize on", () => Viewer.setVideo(true));
            // Unlike the item above, this passes an explicit 720x720 size.
            addMenu("View", "Decoder resize to 720x720", () => Viewer.setVideo(720, 720, true));
            addMenu("View", "Decoder resize off", () => Viewer.DisableFFDShowResizing());
            addMenu("Fisheye", "Fisheye view, ceiling", () => setFisheyeView(FisheyeViews.FISH_EYE, MountTypes.CEILING));
            addMenu("Fisheye", "Panorama view, wall", () => setFisheyeView(FisheyeViews.NORMAL_PANORAMA, MountTypes.WALL));
            addMenu("Fisheye", "Four region view, ceiling", () => setFisheyeView(FisheyeViews.RECTILINEAR_4R, MountTypes.CEILING));
            // The fisheye items act on whichever view was last set above. Scale +1 zooms in and -1
            // zooms out; scroll 20,0 moves right only.
            addMenu("Fisheye", "Select region 1", () => Viewer.SetCurrentRegion(1));
            addMenu("Fisheye", "Zoom in", () => Viewer.SendFisheyeScaleValues(1));
            addMenu("Fisheye", "Zoom out", () => Viewer.SendFisheyeScaleValues(-1));
            addMenu("Fisheye", "Scroll right", () => Viewer.SendFisheyeScrollValues(20, 0));
        }

        /// <summary>
        /// Sets the dewarp view and mount type, then plays the stream again: the graph applies them
        /// to the dewarper when it is built.
        /// </summary>
        private void setFisheyeView(FisheyeViews view, MountTypes mountType)
        {
            // Both values must be set before setSettings, because the graph reads them only when
            // it is built. Changing them alone leaves the playing view unchanged.
            Viewer.ViewerSettings.DewarpLibrarySettings.FisheyeView = view;
            Viewer.ViewerSettings.DewarpLibrarySettings.MountType = mountType;
            // Replays with the current IP, version and session as an H.264 stream, so the graph is
            // rebuilt with the new dewarp settings.
            Viewer.setSettings(Viewer.ViewerSettings.IP, Viewer.ViewerSettings.Version, Viewer.getSessionID(), VideoSourceType.H264_Stream, 1);
        }
    }
}
