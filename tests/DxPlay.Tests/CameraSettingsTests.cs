using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using CameraStandIn;
using DxPlay.Business;
using DxPlay.Repository;
using Xunit;

namespace DxPlay.Tests
{
    public class CameraSettingsTests
    {
        /// <summary>Picks an item of the host's menu.</summary>
        private static void Menu(HostedViewer hv, string menu, string item)
        {
            hv.Host.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(m => m.Text == menu).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
        }

        [Fact]
        public void PublicCallsReachTheCamera()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                Configuration configuration = new Configuration(hv.Viewer.ViewerSettings);

                Menu(hv, "Camera settings", "Night profile: brightness 70");
                XmlDocument profile = new XmlDocument();
                profile.LoadXml(configuration.getCameraSettingProfile());
                Assert.Equal("70", profile.SelectSingleNode("//NightProfile/brightnessLevel").InnerText);
                Assert.Equal("50", profile.SelectSingleNode("//DayProfile/brightnessLevel").InnerText);
                Assert.Equal("1", profile.SelectSingleNode("//ActiveProfileNight").InnerText);
                Assert.Equal("480", profile.SelectSingleNode("//NightProfile//RegionCoordinatesEntry/positionX").InnerText);

                Menu(hv, "Camera settings", "Patrol: save tour 1");
                XmlNode patrol = hv.Camera.GetDocument("PatrolSetting.xml").SelectSingleNode("//PatrolEntry[patrolID='1']");
                Assert.Equal("Tour", patrol["patrolName"].InnerText);
                Assert.Equal("Gate", patrol.SelectNodes("SequenceList/SequenceEntry/presetName")[1].InnerText);

                PTZData move = new PTZData { Pan = "100" };
                move.Momentary.Duration = "500";
                configuration.sendPanTiltHTTPSrequest(move);
                Assert.NotEqual(new PtzPosition(), hv.Camera.Position);
                Menu(hv, "Camera settings", "PTZ home");
                Assert.Equal(new PtzPosition(), hv.Camera.Position);

                Menu(hv, "Camera settings", "PTZ focus 50");
                Assert.Equal("50", hv.Camera.Focus);

                using (MjpegHttpClient client = new MjpegHttpClient("127.0.0.1", hv.Camera.MjpegPort, "1.0", HostedViewer.SessionID, "2", "stream2"))
                using (Bitmap frame = client.displayJPEG(client.TCPConnect(false)))
                {
                    Assert.Equal(new Size(640, 480), frame.Size);
                }
            }
        }

        [Fact]
        public void CameraSettingsModeSavesTheDrawnExposureRegions()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                Viewer viewer = hv.Viewer;
                viewer.setCameraSettings(true);
                Assert.True(viewer.ctrCustom1.Visible);
                VideoDockedControl video = ShapeAndFocusTests.Video(viewer);
                Assert.Equal(new Rectangle(213, 120, 213, 240), video.oGrid.rectangles.Single());

                // The panel's checkbox is handled, and no slider shows before a region is selected.
                ((CheckBox)viewer.ctrCustom1.Controls.Find("chkEnableMotionDetection", true).Single()).Checked = true;
                Assert.False(viewer.ctrCustom1.gbSensitivity.Visible);

                ShapeAndFocusTests.Draw(video, video.ContextMenuStrip, "Draw Region", new Point(16, 16), new Point(96, 80));
                RegionEditorTests.SetInGrid(viewer.ctrCustom1.MyPropertyGrid, "Region Type", VideoRegionType.Exclusion);
                ((Button)viewer.ctrCustom1.Controls.Find("button_Save", true).Single()).PerformClick();
                Assert.Contains("Camera settings successfully stored on the camera.", hv.Boxes.All);
                XmlElement held = (XmlElement)hv.Camera.GetDocument("CameraSetting.xml").SelectSingleNode("//CameraSetting");
                Assert.Equal(new[] { "1", "0" }, held.SelectNodes("ExposureRegionList/ExposureRegionEntry/maskEnabled").Cast<XmlNode>().Select(n => n.InnerText));
                Assert.Equal("0", held["exposureMode"].InnerText);
                Assert.Equal("30", held["minExposureTime"].InnerText);

                viewer.setCameraSettings(false);
                Assert.False(viewer.ctrCustom1.Visible);
            }
        }
    }
}
