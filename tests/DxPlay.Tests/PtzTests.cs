using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using CameraStandIn;
using DirectShowLib;
using DxPlay.Business;
using SharpDX.DirectInput;
using Xunit;

namespace DxPlay.Tests
{
    public class PtzTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// This returns the first private instance field of the player holding a
        /// VideoMixingRenderer9. First throws if there is none.
        /// </summary>
        private static VideoMixingRenderer9 Renderer(Viewer viewer)
        {
            object play = typeof(Viewer).GetField("m_play", Private).GetValue(viewer);
            return play.GetType().GetFields(Private).Select(f => f.GetValue(play)).OfType<VideoMixingRenderer9>().First();
        }

        [Fact]
        public void ClickWithPanTiltOnMovesTheCameraTowardsTheClick()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                Control video = ShapeAndFocusTests.Video(hv.Viewer);
                hv.Viewer.enablePanTilt();
                // A click right of and above the centre makes pan and tilt both positive. It moves
                // the position only and leaves the speed at zero.
                ShapeAndFocusTests.Mouse(video, "OnMouseDown", new System.Drawing.Point(video.Width * 3 / 4, video.Height / 4), MouseButtons.Left);
                HostedViewer.Pump(200);
                PtzPosition moved = hv.Camera.Position;
                Assert.True(moved.Pan > 0 && moved.Tilt > 0, moved.ToString());
                Assert.Equal(new PtzPosition(), hv.Camera.Speed);

                hv.Viewer.disablePanTilt();
                // With pan-tilt disabled, a click leaves the camera where it was.
                ShapeAndFocusTests.Mouse(video, "OnMouseDown", new System.Drawing.Point(video.Width / 4, video.Height / 4), MouseButtons.Left);
                HostedViewer.Pump(200);
                Assert.Equal(moved, hv.Camera.Position);
            }
        }

        [Fact]
        public void PressAndHoldMovesTheCameraUntilReleased()
        {
            using (HostedViewer hv = new HostedViewer("ptz"))
            {
                Control video = ShapeAndFocusTests.Video(hv.Viewer);
                // The pointer is moved there first so the press starts from that position.
                ShapeAndFocusTests.Mouse(video, "OnMouseMove", new System.Drawing.Point(video.Width * 3 / 4, video.Height / 2), MouseButtons.None);
                ShapeAndFocusTests.Mouse(video, "OnMouseDown", new System.Drawing.Point(video.Width * 3 / 4, video.Height / 2), MouseButtons.Left);
                HostedViewer.Pump(500);
                Assert.True(hv.Camera.Speed.Pan > 0, hv.Camera.Speed.ToString());
                // The overlay bitmap is fully opaque while the button is held and drops to 0 after
                // release.
                Assert.Equal(1f, Renderer(hv.Viewer).AlphaBitmap.Value.fAlpha);

                PtzPosition right = hv.Camera.Speed;

                ShapeAndFocusTests.Mouse(video, "OnMouseUp", new System.Drawing.Point(video.Width * 3 / 4, video.Height / 2), MouseButtons.Left);
                HostedViewer.Pump(300);
                // Release stops the camera, which keeps the distance it covered.
                Assert.Equal(new PtzPosition(), hv.Camera.Speed);
                Assert.True(hv.Camera.Position.Pan > 0);
                Assert.Equal(0f, Renderer(hv.Viewer).AlphaBitmap.Value.fAlpha);

                // The speed grows with the distance from the centre, alike on both sides.
                ShapeAndFocusTests.Mouse(video, "OnMouseMove", new System.Drawing.Point(video.Width / 4, video.Height / 2), MouseButtons.None);
                ShapeAndFocusTests.Mouse(video, "OnMouseDown", new System.Drawing.Point(video.Width / 4, video.Height / 2), MouseButtons.Left);
                HostedViewer.Pump(500);
                // The mirrored press gives the same pan speed with the sign flipped. A quarter of
                // the width from the centre, halfway to the edge, gives a pan speed near 50 and no
                // tilt.
                Assert.Equal(new PtzPosition(-right.Pan, right.Tilt, 0), hv.Camera.Speed);
                Assert.InRange(right.Pan, 45, 55);
                Assert.Equal(0, right.Tilt);
                ShapeAndFocusTests.Mouse(video, "OnMouseUp", new System.Drawing.Point(video.Width / 4, video.Height / 2), MouseButtons.Left);
            }
        }

        [Fact]
        public void JoystickMovesTheCameraAndItsButtonGoesToAPreset()
        {
            using (HostedViewer hv = new HostedViewer("ptz"))
            {
                try
                {
                    // The stick's Y is inverted: Y = -40 reaches the camera as tilt 40, while X =
                    // 60 passes through as pan 60.
                    Joystick.DeviceState = new JoystickState { X = 60, Y = -40 };
                    HostedViewer.Pump(400);
                    Assert.Equal(new PtzPosition(60, 40, 0), hv.Camera.Speed);

                    Joystick.DeviceState = new JoystickState();
                    HostedViewer.Pump(400);
                    Assert.Equal(new PtzPosition(), hv.Camera.Speed);

                    // Button 2 is the second preset (the list starts with its placeholder).
                    JoystickState button = new JoystickState();
                    // Buttons[1] is the second button, which recalls the preset at 90, -20, 4.
                    button.Buttons[1] = true;
                    Joystick.DeviceState = button;
                    HostedViewer.Pump(400);
                    Assert.Equal(new PtzPosition(90, -20, 4), hv.Camera.Position);

                    // A zoom turned while the tilt is held goes out with the tilt, and so does its return.
                    Joystick.DeviceState = new JoystickState { Y = -40 };
                    HostedViewer.Pump(400);
                    // Z is the zoom axis.
                    Joystick.DeviceState = new JoystickState { Y = -40, Z = 60 };
                    HostedViewer.Pump(400);
                    Assert.Equal(new PtzPosition(0, 40, 60), hv.Camera.Speed);
                    Joystick.DeviceState = new JoystickState { Y = -40 };
                    HostedViewer.Pump(400);
                    Assert.Equal(new PtzPosition(0, 40, 0), hv.Camera.Speed);
                }
                finally
                {
                    // Joystick.DeviceState is static, so it is put back to rest even when an
                    // assertion fails. Otherwise later tests would read this stick.
                    Joystick.DeviceState = new JoystickState();
                }
            }
        }

        [Fact]
        public void JoystickMarksEachReturnToRest()
        {
            PanTiltZoomJoyStick js = new PanTiltZoomJoyStick();
            js.ReleaseDevice();
            // A force-feedback stick's axes are scaled like any other.
            Joystick.AxisFlags = DeviceObjectTypeFlags.AbsoluteAxis | DeviceObjectTypeFlags.ForceFeedbackActuator;
            try
            {
                Assert.True(js.CreateDevice());
                Func<JoystickState, PanTiltZoomJoyStick> read = state => { Joystick.DeviceState = state; js.ReadImmediateData(); return js; };
                Assert.Equal(60, read(new JoystickState { X = 60 }).x);
                // Each return of an axis to rest, whether pan or zoom, sets sendReq to 1.
                Assert.Equal(1, read(new JoystickState()).sendReq);
                read(new JoystickState { Z = 60 });
                Assert.Equal(1, read(new JoystickState()).sendReq);

                // A button held over two reads is no release; letting it go is.
                JoystickState button = new JoystickState();
                button.Buttons[1] = true;
                read(button);
                // While the button stays held, sendReq stays 0 and isButtonClick is set; only the
                // release sets sendReq to 1.
                Assert.Equal(0, read(button).sendReq);
                Assert.True(js.isButtonClick);
                Assert.Equal(1, read(new JoystickState()).sendReq);
            }
            finally
            {
                // AxisFlags is static too, so it goes back to a plain absolute axis.
                Joystick.AxisFlags = DeviceObjectTypeFlags.AbsoluteAxis;
                Joystick.DeviceState = new JoystickState();
                js.ReleaseDevice();
            }
        }

        [Fact]
        public void ZoomClickNarrowsTheViewAndRestoreResetsIt()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                Control video = ShapeAndFocusTests.Video(hv.Viewer);
                VideoMixingRenderer9 renderer = Renderer(hv.Viewer);
                int width = renderer.VideoSize.Width;
                hv.Viewer.enableZoom();
                ShapeAndFocusTests.Mouse(video, "OnMouseDown", new System.Drawing.Point(video.Width / 4, video.Height / 4), MouseButtons.Left);
                // A click at a quarter of the width gives a source window half the video wide that
                // starts at its left edge.
                Assert.Equal(width / 2, renderer.SourceRect.right - renderer.SourceRect.left);
                Assert.Equal(0, renderer.SourceRect.left);

                hv.Viewer.restore(true);
                Assert.Equal(width, renderer.SourceRect.right - renderer.SourceRect.left);
                // Restore brings back the full width and clears IsZoom.
                Assert.False(hv.Viewer.ViewerSettings.IsZoom);
            }
        }

        [Fact]
        public void PtzPrivacyZoneIsShownAtItsPositionAndSaved()
        {
            using (HostedViewer hv = new HostedViewer("ptz"))
            {
                hv.Viewer.setPrivacyZone(true);
                // Opening the privacy editor on the ptz camera drives it to the zone's stored
                // position, 60, -15, 3.
                Assert.Equal(new PtzPosition(60, -15, 3), hv.Camera.Position);
                Assert.True(hv.Viewer.ctrPtzPrivacy1.Visible);

                // Saved again after the camera turned, the shown zone keeps the position it was drawn at.
                hv.Viewer.ctrPtzPrivacy1_PanTiltZoom_button_click(100, 0, 0, 0, "PanTiltZoom");
                HostedViewer.Pump(200);
                // A pan of 100 starts the turn and a pan of 0 stops it, so the camera is away from
                // 60 when the zone is saved.
                hv.Viewer.ctrPtzPrivacy1_PanTiltZoom_button_click(0, 0, 0, 0, "PanTiltZoom");
                Button save = (Button)hv.Viewer.ctrPtzPrivacy1.Controls.Find("button_Save", true).Single();
                save.PerformClick();
                HostedViewer.Pump(300);
                Assert.Contains("successfully stored", hv.Boxes.All);
                XmlNodeList stored = hv.Camera.GetDocument("PrivacyZoneSetting.xml").SelectNodes("//PrivacyRegionEntry");
                Assert.Single(stored);
                Assert.Equal("60", stored[0]["pan"].InnerText);

                // Zones drawn after reopening the editor are added, each under its own name and index.
                VideoDockedControl video = ShapeAndFocusTests.Video(hv.Viewer);
                foreach (int x in new[] { 64, 320 })
                {
                    // The editor is closed and reopened before each draw. The first zone keeps its
                    // name, and each new zone gets the next index and a RegionN name.
                    hv.Viewer.setPrivacyZone(false);
                    hv.Viewer.setPrivacyZone(true);
                    ShapeAndFocusTests.Draw(video, video.ContextMenuStrip, "Draw Region", new System.Drawing.Point(x, 240), new System.Drawing.Point(x + 128, 336));
                    save.PerformClick();
                    HostedViewer.Pump(300);
                }
                stored = hv.Camera.GetDocument("PrivacyZoneSetting.xml").SelectNodes("//PrivacyRegionEntry");
                Assert.Equal(new[] { "1 Privacy 1", "2 Region1", "3 Region2" }, stored.Cast<XmlElement>().Select(e => e["regionIndex"].InnerText + " " + e["regionName"].InnerText));
            }
        }
    }
}
