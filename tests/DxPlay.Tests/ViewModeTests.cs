using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DirectShowLib;
using DxPlay.Filters;
using DxPlay.Repository;
using Xunit;

namespace DxPlay.Tests
{
    public class ViewModeTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>The filter of type T in the graph the Viewer plays.</summary>
        private static T Filter<T>(Viewer viewer)
        {
            object play = typeof(Viewer).GetField("m_play", Private).GetValue(viewer);
            // Reads the fields on every call, so after a replay the new graph's filter is found.
            // First throws if no field holds a T.
            return play.GetType().GetFields(Private).Select(f => f.GetValue(play)).OfType<T>().First();
        }

        /// <summary>Raises a control's input event as the window system would (OnKeyPress, OnMouseDown, ...).</summary>
        private static void Raise(Control control, string method, EventArgs e)
        {
            // Calls the protected handler directly, so it runs at once without going through the
            // message loop.
            typeof(Control).GetMethod(method, Private).Invoke(control, new object[] { e });
        }

        private static void Replay(Viewer viewer)
        {
            viewer.setSettings("127.0.0.1", "1.0", HostedViewer.SessionID, VideoSourceType.H264_Stream, 1);
        }

        [Fact]
        public void FullScreenIsRefusedWhileZoomingAndAKeyReturnsTheVideo()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                VideoMixingRenderer9 renderer = Filter<VideoMixingRenderer9>(hv.Viewer);
                // Kept so the test can check that leaving full screen hands the video back to the
                // docked window.
                IntPtr docked = renderer.ClippingWindow;
                hv.Viewer.enableZoom();
                // While zoom is on this call must not open a full screen window.
                hv.Viewer.setFullScreen();
                Assert.Empty(Application.OpenForms.OfType<FullscreenWindow>());
                hv.Viewer.disableZoom();

                hv.Viewer.setFullScreen();
                HostedViewer.Pump(200);
                FullscreenWindow window = Application.OpenForms.OfType<FullscreenWindow>().Single();
                Assert.Equal(Screen.FromControl(hv.Viewer).Bounds, window.Bounds);
                Assert.Equal(window.Handle, renderer.ClippingWindow);

                // Any key press, here 'q', should close the full screen window.
                Raise(window, "OnKeyPress", new KeyPressEventArgs('q'));
                HostedViewer.Pump(100);
                Assert.True(window.IsDisposed);
                Assert.False(hv.Viewer.ViewerSettings.IsFullscreen);
                Assert.Equal(docked, renderer.ClippingWindow);
            }
        }

        [Fact]
        public void FlipMirrorAndResizeReachTheRunningDecoder()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                hv.Viewer.flipVideo();
                hv.Viewer.mirrorVideo();
                // Flip plus mirror gives FlipXY. Flipping again clears Y and leaves FlipX. Restore
                // clears both.
                Assert.Equal(RotateFlipType.RotateNoneFlipXY, Filter<VideoDecoder>(hv.Viewer).Orientation);
                hv.Viewer.flipVideo();
                Assert.Equal(RotateFlipType.RotateNoneFlipX, Filter<VideoDecoder>(hv.Viewer).Orientation);
                hv.Viewer.restore(true);
                Assert.Equal(RotateFlipType.RotateNoneFlipNone, Filter<VideoDecoder>(hv.Viewer).Orientation);

                // A new graph's decoder is found, not the one of the stopped graph.
                Replay(hv.Viewer);
                hv.Viewer.flipVideo();
                Assert.Equal(RotateFlipType.RotateNoneFlipY, Filter<VideoDecoder>(hv.Viewer).Orientation);

                // Square sizes only, capped at 720x720.
                VideoMixingRenderer9 renderer = Filter<VideoMixingRenderer9>(hv.Viewer);
                hv.Viewer.setVideo(1920, 1920, true);
                // A 1920x1920 request is capped at 720x720.
                Assert.Equal(new Size(720, 720), renderer.VideoSize);
                hv.Viewer.DisableFFDShowResizing();
                // With resizing disabled, the renderer shows the stream's own 1920x1080.
                Assert.Equal(new Size(1920, 1080), renderer.VideoSize);
            }
        }

        [Fact]
        public void FisheyeViewWheelAndDragReachTheDewarper()
        {
            using (HostedViewer hv = new HostedViewer("fisheye"))
            {
                hv.Viewer.ViewerSettings.DewarpLibrarySettings.FisheyeView = FisheyeViews.RECTILINEAR_4R;
                hv.Viewer.ViewerSettings.DewarpLibrarySettings.MountType = MountTypes.WALL;
                Replay(hv.Viewer);
                // Gives the fisheye graph time to start and resize the viewer to 720x720.
                HostedViewer.Pump(2500);
                Assert.Equal(new Size(720, 720), hv.Viewer.Size);
                Dewarper dewarper = Filter<Dewarper>(hv.Viewer);
                Assert.Equal(4, dewarper.View);
                Assert.Equal(1, dewarper.MountType);

                // Press in the top right region, drag by (5,-3), one wheel step in.
                Control video = hv.Viewer.Controls.OfType<VideoDockedControl>().Single();
                // Point (400,100) lies in the top right of the 720x720 view, which is region 2.
                Raise(video, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 400, 100, 0));
                Raise(video, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 405, 97, 0));
                Raise(video, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 405, 97, 120));
                Assert.Equal(2, dewarper.CurrentRegion);
                // The drag from (400,100) to (405,97) gives a scroll of (5,-3).
                Assert.Equal(new PointF(5, -3), new PointF(dewarper.XScroll, dewarper.YScroll));
                // A wheel delta of 120 is one notch, which gives scale 1.
                Assert.Equal(1, dewarper.Scale);
            }
        }
    }
}
