using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DxPlay.Business;
using DxPlay.Repository;
using Xunit;

namespace DxPlay.Tests
{
    public class ShapeAndFocusTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        internal static VideoDockedControl Video(Viewer viewer)
        {
            // Searches only the direct children of the viewer, by the name as it is spelt.
            return (VideoDockedControl)viewer.Controls.Find("m_videoDockedContorl", false).Single();
        }

        /// <summary>
        /// Does what the user does: right-clicks, picks the item of the menu, then drags with the left
        /// button (the events the window system raises).
        /// </summary>
        internal static void Draw(Control control, ContextMenuStrip menu, string item, Point from, Point to)
        {
            // The right press and release come first, then the menu item sets the drawing mode,
            // then the left drag runs from one point to the other.
            Mouse(control, "OnMouseDown", from, MouseButtons.Right);
            Mouse(control, "OnMouseUp", from, MouseButtons.Right);
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
            Mouse(control, "OnMouseDown", from, MouseButtons.Left);
            Mouse(control, "OnMouseMove", to, MouseButtons.Left);
            Mouse(control, "OnMouseUp", to, MouseButtons.Left);
        }

        /// <summary>Raises a mouse event as the window system would.</summary>
        internal static void Mouse(Control control, string method, Point at, MouseButtons button)
        {
            // The mouse handlers are protected, so they are called by reflection with one click
            // and no wheel delta. Pump(50) follows each event.
            typeof(Control).GetMethod(method, Private).Invoke(control, new object[] { new MouseEventArgs(button, 1, at.X, at.Y, 0) });
            HostedViewer.Pump(50);
        }

        [Fact]
        public void GeneralShapesComeBackThroughSetData()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                Viewer viewer = hv.Viewer;
                string port = hv.Camera.Port.ToString();
                viewer.MaxArrowsAllowed = 5;
                // Five arrows exceed the limit of four, so InitSettings returns -1 and shows the
                // message.
                Assert.Equal(-1, viewer.InitSettings("http:", "127.0.0.1", port, HostedViewer.SessionID));
                Assert.Contains("Maximum 4 arrows are allowed", hv.Boxes.All);
                viewer.MaxRectanglesAllowed = 2;
                // The chained assignment sets both lines and arrows to zero.
                viewer.MaxLinesAllowed = viewer.MaxArrowsAllowed = 0;
                Assert.Equal(0, viewer.InitSettings("http:", "127.0.0.1", port, HostedViewer.SessionID));

                VideoDockedControl video = Video(viewer);
                Draw(video, video.ContextMenuStrip, "Draw Region", new Point(80, 80), new Point(240, 200));
                ((ShapeProperties)viewer.ctrGeneral1.MyPropertyGrid.SelectedObject).Param1 = "50";
                Draw(video, video.ContextMenuStrip, "Draw Region", new Point(320, 240), new Point(480, 400));
                ((ShapeProperties)viewer.ctrGeneral1.MyPropertyGrid.SelectedObject).Param2 = "Gate";
                string data = viewer.GetData();
                // Screen points scale to camera pixels, 3 across and 2.25 down here: 80 gives 240
                // left and 180 top, 240 gives 720 right, and 200 gives 450 bottom. The tags are
                // joined by \n alone.
                Assert.Contains("<top>180</top>\n<left>240</left>\n<bottom>450</bottom>\n<right>720</right>\n<Speed>50</Speed>\n<Label></Label>", data);
                Assert.Contains("<Speed></Speed>\n<Label>Gate</Label>", data);

                // InitSettings clears the drawn rectangles.
                viewer.InitSettings("http:", "127.0.0.1", port, HostedViewer.SessionID);
                Assert.Empty(video.oGrid.rectangles);
                // SetData returns the string "0" on success, and GetData then gives back the same
                // text.
                Assert.Equal("0", viewer.SetData(data));
                Assert.Equal(data, viewer.GetData());

                // Choosing the mode again drops the arrows drawn before, with their parameters.
                viewer.MaxRectanglesAllowed = 0;
                viewer.MaxArrowsAllowed = 2;
                viewer.InitSettings("http:", "127.0.0.1", port, HostedViewer.SessionID);
                Draw(video, video.ContextMenuStrip, "Draw Arrow", new Point(80, 80), new Point(240, 200));
                viewer.InitSettings("http:", "127.0.0.1", port, HostedViewer.SessionID);
                Draw(video, video.ContextMenuStrip, "Draw Arrow", new Point(320, 240), new Point(480, 400));
                // Only the second arrow remains: 320 × 3 = 960, 240 × 2.25 = 540, 480 × 3 = 1440,
                // 400 × 2.25 = 900.
                Assert.Contains("<Arrows>\n<Arrow>\n<startX>960</startX>\n<startY>540</startY>\n<endX>1440</endX>\n<endY>900</endY>\n<Speed></Speed>\n<Label></Label>\n</Arrow>\n</Arrows>", viewer.GetData());

                // A new arrow may start on the selected one, where the pointer shows the Hand.
                Mouse(video, "OnMouseMove", new Point(400, 320), MouseButtons.None);
                Assert.Equal(Cursors.Hand, video.Cursor);
                video.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Draw Arrow").PerformClick();
                Mouse(video, "OnMouseDown", new Point(400, 320), MouseButtons.Left);
                Mouse(video, "OnMouseMove", new Point(560, 200), MouseButtons.Left);
                Mouse(video, "OnMouseUp", new Point(560, 200), MouseButtons.Left);
                // The new arrow is added beside the selected one.
                Assert.Equal(2, video.oGrid.lines.Count);
                Assert.DoesNotContain("Object reference", hv.Boxes.All);

                // Rectangles and arrows given together keep each their own parameters.
                string both = data.Replace("</ShapeInfo>", "<Arrows>\n<Arrow>\n<startX>960</startX>\n<startY>540</startY>\n<endX>1440</endX>\n<endY>900</endY>\n<Speed>7</Speed>\n<Label>Exit</Label>\n</Arrow>\n</Arrows>\n</ShapeInfo>");
                Assert.Equal("0", viewer.SetData(both));
                Assert.Equal(both, viewer.GetData());
            }
        }

        [Fact]
        public void FocusRegionGoesToTheCameraAndComesBack()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                Viewer viewer = hv.Viewer;
                Assert.True(viewer.getFocusZoomCompebilities());
                viewer.setPartialFocusZoom(true);
                viewer.SpecifyRegionCheckboxChange(true);
                // With specified-region focus on and nothing drawn, AutoFocus refuses and asks for
                // a region.
                Assert.False(viewer.AutoFocusWithSpecifiedRegion());
                Assert.Contains("Draw Specific Region First!", hv.Boxes.All);

                VideoDockedControl video = Video(viewer);
                Draw(video, video.ContextMenuStrip, "Draw Region", new Point(80, 80), new Point(240, 200));
                Rectangle drawn = video.oGrid.rectangles.Single();
                Assert.True(viewer.AutoFocusWithSpecifiedRegion());
                XmlElement lens = (XmlElement)hv.Camera.GetDocument("MotorizedLensSetting.xml").SelectSingleNode("//MotLensResponse");
                Assert.Equal("1", lens["focusRegionSet"].InnerText);
                // The third entry's x is the drawn right edge in camera pixels: 240 × 3 = 720.
                Assert.Equal("720", lens.SelectNodes("//FocusRegionCoordinatesEntry/positionX")[2].InnerText);

                // Turning partial focus off and on again reads the region back from the camera.
                viewer.setPartialFocusZoom(false);
                viewer.setPartialFocusZoom(true);
                Assert.Equal(drawn, video.oGrid.rectangles.Single());
            }
        }

        /// <summary>
        /// Answers the save dialog that opens next as the user does: types the file name and
        /// presses Save.
        /// </summary>
        private static void AnswerSaveDialog(string fileName)
        {
            Timer timer = new Timer { Interval = 100 };
            // A Windows Forms timer ticks through the message loop, which the modal dialog keeps
            // running, so it fires while PerformClick waits for the dialog to close. It must be
            // started before that click.
            timer.Tick += delegate
            {
                // Polls by title every 100 ms until the dialog has opened.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Save As");
                if (dialog != null)
                {
                    // Disposed before answering so it cannot tick again while the dialog closes.
                    timer.Dispose();
                    // The file-name box is the combo box of exactly type ComboBox with the
                    // DropDown style. The exact type check leaves subclasses out.
                    dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                    dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                }
            };
            timer.Start();
        }

        [Fact]
        public void SnapshotIsSavedWithItsSettingsAndReport()
        {
            // A fresh folder per run, which the finally deletes with everything in it.
            string folder = Path.Combine(Path.GetTempPath(), "snapshot-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (HostedViewer hv = new HostedViewer())
                {
                    hv.Viewer.takeSnapMD();
                    Form snap = Application.OpenForms.Cast<Form>().Single(f => f is SnapWindow);
                    AnswerSaveDialog(Path.Combine(folder, "shot.jpg"));
                    snap.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                    Assert.False(snap.Visible);

                    // Frames that never match the configured size end the capture with a message,
                    // and the stream lock is free again.
                    hv.Viewer.ViewerSettings.VideoWidth = 1280;
                    hv.Viewer.takeSnapMD();
                    HostedViewer.Pump(300);
                    Assert.Contains("Unable to take snapshot !", hv.Boxes.All);
                    // The failed capture must release the stream lock.
                    Assert.True(LiveVideoTests.LockIsFree(hv.Viewer));
                }
                using (Image image = Image.FromFile(Path.Combine(folder, "shot.jpg")))
                {
                    // The image is saved at the camera's 1920 × 1080.
                    Assert.Equal(new Size(1920, 1080), image.Size);
                }
                // The settings text and the report tar are written beside the image, named from
                // its file name with _settings.txt and _settingreport.tar.
                string settings = File.ReadAllText(Path.Combine(folder, "shot_settings.txt"));
                Assert.Contains("VideoResolutionWidth = 1920", settings);
                Assert.Contains("isMotorizedFocusZoomSupported = 1", settings);
                byte[] report = File.ReadAllBytes(Path.Combine(folder, "shot_settingreport.tar"));
                Assert.Contains("CameraCapabilities.xml", Encoding.ASCII.GetString(report));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SettingsReportSentInChunksIsSavedWhole()
        {
            // A camera that sends the report chunked, so the reply reports no content length.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            System.Threading.Thread camera = new System.Threading.Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    string head = "";
                    // Reads the request head one byte at a time up to the blank line. The body is
                    // not read.
                    while (!head.EndsWith("\r\n\r\n"))
                    {
                        head += (char)stream.ReadByte();
                    }
                    // Two writes 300 ms apart, so the body arrives in pieces: a 5-byte chunk
                    // "first", a 6-byte chunk "second", then the zero-length chunk that ends it.
                    foreach (string part in new[] { "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n5\r\nfirst\r\n", "6\r\nsecond\r\n0\r\n\r\n" })
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(part);
                        stream.Write(bytes, 0, bytes.Length);
                        System.Threading.Thread.Sleep(300);
                    }
                }
            });
            camera.Start();
            string report = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".tar");
            try
            {
                DebugLog.generateLogFile(); // as the control does when it starts
                ViewerSetting setting = new ViewerSetting { HTTPType = "http", IP = "127.0.0.1", HTTPPort = ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), Version = "1.0", SessionID = "S1" };
                Assert.True(new Configuration(setting).sendDownloadHTTPSRequest(report));
                // The file holds the chunk data alone, without sizes or line breaks.
                Assert.Equal("firstsecond", File.ReadAllText(report));
            }
            finally
            {
                // Joined first so the thread has written its reply before the listener stops.
                camera.Join();
                listener.Stop();
                File.Delete(report);
            }
        }

        [Fact]
        public void SpecifyRegionControlOnAFormWithAnImage()
        {
            string image = Path.Combine(Path.GetTempPath(), "specify-" + Guid.NewGuid().ToString("N") + ".jpg");
            using (Bitmap bitmap = new Bitmap(1280, 960))
            {
                bitmap.Save(image, ImageFormat.Jpeg);
            }
            try
            {
                using (HostedViewer hv = new HostedViewer())
                using (Form form = new Form())
                {
                    ctrSpecifyRegion region = new ctrSpecifyRegion { BitmapFilePath = image };
                    form.Controls.Add(region);
                    region.SetImage();
                    form.Show();
                    PictureBox canvas = region.getPictureBox();
                    // The 1280 × 960 picture is shown at 640 × 480.
                    Assert.Equal(new Size(640, 480), canvas.Image.Size);
                    // The caller's xml: the focus region the camera holds, as MotorizedLensSetting.xml get returns it.
                    // It holds the region in 1920x1080 camera pixels; the canvas shows it at the same place of the picture.
                    Assert.True(hv.Viewer.setFocusAndZoom(4, 2, "0", new Rectangle(1200, 612, 720, 414)));
                    Assert.True(region.setRegion(hv.Viewer.ViewerSettings, hv.Camera.GetDocument("MotorizedLensSetting.xml").OuterXml));
                    // The canvas maps to the 1920 × 1080 camera picture, so the loaded rectangle
                    // is the camera one times these factors, rounded.
                    SizeF scale = new SizeF(canvas.Width / 1920f, canvas.Height / 1080f);
                    Rectangle loaded = Rectangle.Round(new RectangleF(1200 * scale.Width, 612 * scale.Height, 720 * scale.Width, 414 * scale.Height));
                    Assert.Equal(loaded, region.GetRectangles().Single());

                    // The loaded region moves as a drawn one does, and snaps to the 24 by 24 grid.
                    Point centre = new Point(loaded.X + loaded.Width / 2, loaded.Y + loaded.Height / 2);
                    Mouse(canvas, "OnMouseDown", centre, MouseButtons.Left);
                    Mouse(canvas, "OnMouseMove", centre + new Size(100, 50), MouseButtons.Left);
                    Mouse(canvas, "OnMouseUp", centre + new Size(100, 50), MouseButtons.Left);
                    // Rounds to the nearest multiple of 24 by integer division: 35 gives 24, 36
                    // gives 48.
                    Func<int, int> snap = v => (v + 12) / 24 * 24;
                    // Both position and size snap.
                    Assert.Equal(new Rectangle(snap(loaded.X + 100), snap(loaded.Y + 50), snap(loaded.Width), snap(loaded.Height)), region.GetRectangles().Single());

                    // Selected and deleted, it leaves room to draw a new region.
                    Mouse(canvas, "OnMouseDown", centre + new Size(100, 50), MouseButtons.Left);
                    Mouse(canvas, "OnMouseUp", centre + new Size(100, 50), MouseButtons.Left);
                    // The menu handler is called directly with a null sender.
                    typeof(ctrSpecifyRegion).GetMethod("mnuDeleteRegion_Click", Private).Invoke(region, new object[] { null, EventArgs.Empty });
                    Draw(canvas, canvas.ContextMenuStrip, "Draw Region", new Point(48, 48), new Point(192, 144));
                    // The drawn size, 144 × 96, is already a multiple of 24, so it is kept as
                    // drawn.
                    Assert.Equal(new Rectangle(48, 48, 144, 96), region.GetRectangles().Single());

                    // With the grid on, its lines show over the picture, one every 24 pixels.
                    region.CurrentDrawing.DrawGrid = true;
                    Bitmap painted = new Bitmap(canvas.Width, canvas.Height);
                    canvas.DrawToBitmap(painted, new Rectangle(Point.Empty, canvas.Size));
                    // Some pixel in the column at x 24 is white.
                    Assert.Contains(Color.White.ToArgb(), Enumerable.Range(0, canvas.Height).Select(y => painted.GetPixel(24, y).ToArgb()));
                }
            }
            finally
            {
                File.Delete(image);
            }
        }
    }
}
