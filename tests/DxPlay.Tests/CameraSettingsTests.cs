using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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
                // A second Configuration over the viewer's own settings reads back what the menu
                // items stored on the camera.
                Configuration configuration = new Configuration(hv.Viewer.ViewerSettings);

                Menu(hv, "Camera settings", "Night profile: brightness 70");
                XmlDocument profile = new XmlDocument();
                profile.LoadXml(configuration.getCameraSettingProfile());
                Assert.Equal("70", profile.SelectSingleNode("//NightProfile/brightnessLevel").InnerText);
                // Only the night profile changes; the day profile keeps 50.
                Assert.Equal("50", profile.SelectSingleNode("//DayProfile/brightnessLevel").InnerText);
                Assert.Equal("1", profile.SelectSingleNode("//ActiveProfileNight").InnerText);
                Assert.Equal("480", profile.SelectSingleNode("//NightProfile//RegionCoordinatesEntry/positionX").InnerText);

                Menu(hv, "Camera settings", "Patrol: save tour 1");
                XmlNode patrol = hv.Camera.GetDocument("PatrolSetting.xml").SelectSingleNode("//PatrolEntry[patrolID='1']");
                Assert.Equal("Tour", patrol["patrolName"].InnerText);
                Assert.Equal("Gate", patrol.SelectNodes("SequenceList/SequenceEntry/presetName")[1].InnerText);

                PTZData move = new PTZData { Pan = "100" };
                move.Momentary.Duration = "500";
                // A momentary pan of 100 for 500 moves the camera off the origin, and the home
                // command then restores it.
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

        /// <summary>
        /// One frame of a camera that answers the MJPEG request with head and then the first sent
        /// bytes of jpeg; request is the request line the camera got.
        /// </summary>
        private static Bitmap MjpegFrame(string channelName, string head, byte[] jpeg, int sent, out string request)
        {
            // Port 0 lets the system pick a free port, and the client reads it back from
            // LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            StringBuilder received = new StringBuilder();
            Thread camera = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    // The request is read byte by byte up to the blank line that ends its headers,
                    // and only then answered.
                    while (!received.ToString().EndsWith("\r\n\r\n"))
                    {
                        received.Append((char)stream.ReadByte());
                    }
                    byte[] bytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(bytes, 0, bytes.Length);
                    // Only the first sent bytes of the picture go out before the connection
                    // closes.
                    stream.Write(jpeg, 0, sent);
                }
            });
            camera.Start();
            try
            {
                using (MjpegHttpClient client = new MjpegHttpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "1.0", "S1", "2", channelName))
                {
                    return client.displayJPEG(client.TCPConnect(false));
                }
            }
            finally
            {
                // Join comes before reading received, so the request line is complete and the
                // camera thread's writes are seen.
                camera.Join();
                listener.Stop();
                // This keeps only the request line, the text before the first carriage return.
                request = received.ToString().Split('\r')[0];
            }
        }

        [Fact]
        public void MjpegFrameOfAPartWhoseHeadersStartOnTheBoundaryLine()
        {
            byte[] jpeg;
            using (Bitmap bitmap = new Bitmap(320, 240))
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Jpeg);
                jpeg = memory.ToArray();
            }
            // The first part's boundary line follows straight after the response's blank line,
            // with nothing between them.
            string head = "HTTP/1.1 200 OK\r\nContent-Type: multipart/x-mixed-replace; boundary=jpeg_boundary\r\n\r\n" +
                "--jpeg_boundary\r\nContent-Type: image/jpeg\r\nContent-Length: " + jpeg.Length + "\r\n\r\n";
            string request;
            using (new MessageBoxes())
            {
                using (Bitmap frame = MjpegFrame("Front door", head, jpeg, jpeg.Length, out request))
                {
                    Assert.Equal(new Size(320, 240), frame.Size);
                }
                // The space in the channel name goes out escaped as %20.
                Assert.Equal("GET /StreamingSetting?version=1.0&sessionID=S1&action=getHTTPStream&channelID=2&channelName=Front%20door HTTP/1.1", request);

                // The connection closes halfway through the picture.
                Assert.Null(MjpegFrame("stream2", head, jpeg, jpeg.Length / 2, out request));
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
                // Camera settings mode opens with one region already in the grid.
                Assert.Equal(new Rectangle(213, 120, 213, 240), video.oGrid.rectangles.Single());

                // The panel's checkbox is handled, and no slider shows before a region is selected.
                ((CheckBox)viewer.ctrCustom1.Controls.Find("chkEnableMotionDetection", true).Single()).Checked = true;
                Assert.False(viewer.ctrCustom1.gbSensitivity.Visible);

                ShapeAndFocusTests.Draw(video, video.ContextMenuStrip, "Draw Region", new Point(16, 16), new Point(96, 80));
                RegionEditorTests.SetInGrid(viewer.ctrCustom1.MyPropertyGrid, "Region Type", VideoRegionType.Exclusion);
                ((Button)viewer.ctrCustom1.Controls.Find("button_Save", true).Single()).PerformClick();
                Assert.Contains("Camera settings successfully stored on the camera.", hv.Boxes.All);
                XmlElement held = (XmlElement)hv.Camera.GetDocument("CameraSetting.xml").SelectSingleNode("//CameraSetting");
                // Two exposure regions are stored, and only the first has its mask enabled.
                Assert.Equal(new[] { "1", "0" }, held.SelectNodes("ExposureRegionList/ExposureRegionEntry/maskEnabled").Cast<XmlNode>().Select(n => n.InnerText));
                Assert.Equal("0", held["exposureMode"].InnerText);
                Assert.Equal("30", held["minExposureTime"].InnerText);

                viewer.setCameraSettings(false);
                Assert.False(viewer.ctrCustom1.Visible);
            }
        }
    }
}
