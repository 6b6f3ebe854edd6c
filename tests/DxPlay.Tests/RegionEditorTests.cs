using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace DxPlay.Tests
{
    public class RegionEditorTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Find searches nested controls, and Single fails unless exactly one control has the name.
        /// Pump follows the click before the caller asserts.
        /// </summary>
        private static void Click(Control panel, string button)
        {
            ((Button)panel.Controls.Find(button, true).Single()).PerformClick();
            HostedViewer.Pump(200);
        }

        /// <summary>
        /// Types a value into the row of the panel's property grid that has this label.
        /// </summary>
        internal static void SetInGrid(PropertyGrid grid, string label, object value)
        {
            // The selected row can sit at any depth, so climbing to the item with no parent
            // reaches the top of the grid.
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            // Looks two levels below the root, category then property, so the label must be unique
            // across all categories. Single throws on none or on two.
            GridItem item = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Single(i => i.Label == label);
            // Read before SetValue, so the event carries the previous value.
            object old = item.Value;
            item.PropertyDescriptor.SetValue(grid.SelectedObject, value);
            // Raises PropertyValueChanged through the protected method, so the handlers hooked to
            // the grid run as they would after typing. Setting the descriptor alone does not raise
            // the event.
            typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", Private).Invoke(grid, new object[] { new PropertyValueChangedEventArgs(item, old) });
        }

        private static string[] Regions(VideoDockedControl video)
        {
            // One string per region, for example "Door Inclusion 60 40 Red": name, type,
            // sensitivity, threshold, colour.
            return video.oGrid.Regions.Select(r => r.Name + " " + r.RegionType + " " + r.Sensitivity + " " + r.Threshold + " " + r.Color).ToArray();
        }

        [Fact]
        public void MotionRegionsAreSavedToTheCameraAndComeBack()
        {
            using (HostedViewer hv = new HostedViewer("noregions"))
            {
                Viewer viewer = hv.Viewer;
                ctrMotionDetection panel = viewer.ctrMotionDetection1;
                viewer.setMotionWindow(true);
                // With no region, the save is refused with a message and the camera gets no
                // DetectionRegionEntry.
                Click(panel, "button_Save");
                Assert.Contains("create at least one region to enable Motion Detection", hv.Boxes.All);
                Assert.Empty(hv.Camera.GetDocument("MotionDetectionSetting.xml").SelectNodes("//DetectionRegionEntry"));

                VideoDockedControl video = ShapeAndFocusTests.Video(viewer);
                ShapeAndFocusTests.Draw(video, video.ContextMenuStrip, "Draw Region", new Point(96, 96), new Point(248, 200));
                SetInGrid(panel.MyPropertyGrid, "Name", "Door");
                // The track bars act on the selected region, Door, before the next one is drawn.
                panel.tbSensitivity.Value = 60;
                panel.tbThreshold.Value = 40;
                ShapeAndFocusTests.Draw(video, video.ContextMenuStrip, "Draw Region", new Point(296, 248), new Point(448, 344));
                SetInGrid(panel.MyPropertyGrid, "Name", "Window");
                SetInGrid(panel.MyPropertyGrid, "Region Type", VideoRegionType.Exclusion);
                // An exclusion region goes back to the default sensitivity and threshold.
                Assert.Equal("Window Exclusion 80 20 Red", Regions(video)[1]);
                // Copied before the save so the reload can be compared with what was drawn.
                Rectangle[] drawn = video.oGrid.rectangles.ToArray();
                Click(panel, "button_Save");
                Assert.Contains("Motion Detection settings successfully stored on the camera.", hv.Boxes.All);

                // Turning the window off and on again reloads the regions from the camera.
                viewer.setMotionWindow(false);
                viewer.setMotionWindow(true);
                Assert.Equal(new[] { "Door Inclusion 60 40 Red", "Window Exclusion 80 20 Red" }, Regions(video));
                Assert.Equal(drawn, video.oGrid.rectangles);

                // The overlay reaches the renderer through the gdi32 stand-in: the outlines of the regions read back, over the frame.
                Bitmap shown = new Bitmap(video.Width, video.Height);
                video.DrawToBitmap(shown, new Rectangle(Point.Empty, video.Size));
                // The outline colour is not the Color column: Door reads Red in the grid, but its
                // inclusion outline is LawnGreen while the exclusion Window is Red.
                Assert.Equal(Color.LawnGreen.ToArgb(), shown.GetPixel(drawn[0].Left, drawn[0].Top + 20).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(drawn[1].Left, drawn[1].Top + 20).ToArgb());
                // Twenty pixels inside the outline the frame shows black, so regions are drawn as
                // outlines only.
                Assert.Equal(Color.Black.ToArgb(), shown.GetPixel(drawn[0].Left + 20, drawn[0].Top + 20).ToArgb());
                XmlNodeList entries = hv.Camera.GetDocument("MotionDetectionSetting.xml").SelectNodes("//DetectionRegionEntry");
                Assert.Equal("Door", entries[0]["regionName"].InnerText);
                // Entries keep the drawing order, and the exclusion region is stored with
                // maskEnabled 1.
                Assert.Equal("1", entries[1]["maskEnabled"].InnerText);
            }
        }

        [Fact]
        public void PrivacyRegionsAreMovedSavedWithTheirColourAndComeBack()
        {
            using (HostedViewer hv = new HostedViewer("noregions"))
            {
                Viewer viewer = hv.Viewer;
                viewer.setPrivacyZone(true);
                Click(viewer.ctrPrivateRegion1, "button_Save");
                Assert.Contains("create at least one region to Enable Privacy Region", hv.Boxes.All);

                VideoDockedControl video = ShapeAndFocusTests.Video(viewer);
                ShapeAndFocusTests.Draw(video, video.ContextMenuStrip, "Draw Region", new Point(64, 64), new Point(200, 150));
                ShapeAndFocusTests.Draw(video, video.ContextMenuStrip, "Draw Region", new Point(320, 192), new Point(480, 300));
                // Selecting a region to move it sets its grid rows read-only through reflection.
                ShapeAndFocusTests.Draw(video, video.ContextMenuStrip, "Select Region", new Point(100, 100), new Point(164, 132));
                Rectangle[] moved = video.oGrid.rectangles.ToArray();
                // The moved region, first drawn at (64, 64), ends last in the list at (128, 100).
                Assert.Equal(new Point(128, 100), moved.Last().Location);
                viewer.ctrPrivateRegion1.comboBox_setRegionColor.SelectedItem = RegionColor.Blue;
                Click(viewer.ctrPrivateRegion1, "button_Save");
                // The save after a move must not bring up a null-reference message.
                Assert.DoesNotContain("Object reference", hv.Boxes.All);
                Assert.Contains("Privacy Zone settings successfully stored on the camera.", hv.Boxes.All);

                viewer.setPrivacyZone(false);
                viewer.setPrivacyZone(true);
                // The camera keeps privacy regions on its 16-line grid.
                Assert.Equal(new[] { moved[0], new Rectangle(128, 107, 149, 92) }, video.oGrid.rectangles);
                // Names stay with their regions, so Region1, the moved one, now comes second. One
                // colour pick applies to every privacy region.
                Assert.Equal(new[] { "Region2 Inclusion 80 20 Blue", "Region1 Inclusion 80 20 Blue" }, Regions(video));
                // Blue is stored as the hex RGB string 0000FF.
                Assert.Equal("0000FF", hv.Camera.GetDocument("PrivacyZoneSetting.xml").SelectSingleNode("//privacyColor").InnerText);
            }
        }

        [Fact]
        public void TileSensitivityIsSavedToTheCameraWithTheTileMarks()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                Viewer viewer = hv.Viewer;
                viewer.enableMotionDetection(true);
                viewer.enableFullScreenMotionDectection(true);
                viewer.setMotionWindow(true);
                VideoDockedControl video = ShapeAndFocusTests.Video(viewer);
                // A right press on the video with full-screen detection on opens exactly one
                // MDWindow. Single fails on none or on two.
                typeof(Control).GetMethod("OnMouseDown", Private).Invoke(video, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 200, 200, 0) });
                MDWindow window = Application.OpenForms.OfType<MDWindow>().Single();
                TrackBar sensitivity = (TrackBar)window.Controls.Find("trackBar_SetSensitivity", true).Single();
                sensitivity.Value = 55;
                // The MouseUp handler is called by reflection after Value is set, with null event
                // args, as releasing the thumb would.
                typeof(MDWindow).GetMethod("trackBar_SetSensitivity_MouseUp", Private).Invoke(window, new object[] { sensitivity, null });
                // The arrow keys and the mouse wheel move a track bar with Scroll and no MouseUp.
                TrackBar threshold = (TrackBar)window.Controls.Find("trackBar_SetThreshold", true).Single();
                threshold.Value = 33;
                typeof(TrackBar).GetMethod("OnScroll", Private).Invoke(threshold, new object[] { System.EventArgs.Empty });
                // An empty place between two typed digits is refused like a value out of range.
                MaskedTextBox typed = (MaskedTextBox)window.Controls.Find("mktxt_SetSensitivity", true).Single();
                typed.Text = "1 5";
                typeof(MDWindow).GetMethod("mktxt_SetSensitivity_KeyPress", Private).Invoke(window, new object[] { typed, new KeyPressEventArgs('\r') });
                // The refused entry puts back 55, the last value taken.
                Assert.Equal("55", typed.Text);
                window.Close();

                viewer.saveMotionDetectionSettings();
                Assert.Equal("55", hv.Camera.GetDocument("MotionDetectionSetting.xml").SelectSingleNode("//sensitivityLevel").InnerText);
                Assert.Equal("33", hv.Camera.GetDocument("MotionDetectionSetting.xml").SelectSingleNode("//detectionThreshold").InnerText);
                Repository.MotionDetectionSetting saved = viewer.ViewerSettings.MotionDetectionSettings;
                Assert.NotNull(saved.TileMarks);
                // The tile sensitivity is also kept on the first scanned region of the saved
                // settings.
                Assert.Equal(55, saved.ScanResult.regionList[0].sensitivity);
            }
        }

        [Fact]
        public void RegionWindowShowsTheCameraRegionsOnASnapshotAndSavesEdits()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                hv.Viewer.initializeRegionDetection();
                RegionWindow window = Application.OpenForms.OfType<RegionWindow>().Single();
                SnapDrawer drawer = (SnapDrawer)typeof(RegionWindow).GetField("snapDrawer1", Private).GetValue(window);
                Assert.Equal(new[] { "Region 1 Inclusion 80", "Region 2 Exclusion 80" }, drawer.GetRegionProperties().Select(r => r.Name + " " + r.RegionType + " " + r.Sensitivity));
                // Region 1 covers x 160..800 and y 120..600 of the 1920x1080 camera picture.
                PictureBox canvas = drawer.getPictureBox();
                // Left is 160 of 1920, a twelfth of the width, so Left × 12 must land within one
                // scaled step of the canvas width. Top is 120 of 1080, a ninth.
                Assert.InRange(drawer.GetRectangles()[0].Left * 12, canvas.Width - 12, canvas.Width + 12);
                Assert.InRange(drawer.GetRectangles()[0].Top * 9, canvas.Height - 9, canvas.Height + 9);

                ((ToolStripButton)typeof(SnapDrawer).GetField("btnDraw", Private).GetValue(drawer)).PerformClick();
                foreach (string e in new[] { "OnMouseDown", "OnMouseMove", "OnMouseUp" })
                {
                    typeof(Control).GetMethod(e, Private).Invoke(canvas, new object[] { new MouseEventArgs(MouseButtons.Left, 1, e == "OnMouseDown" ? 400 : 500, e == "OnMouseDown" ? 60 : 120, 0) });
                }
                // Find searches nested controls and more than one button has this name, so the one
                // whose parent is a TableLayoutPanel is taken.
                Button save = (Button)window.Controls.Find("button_Save", true).First(b => b.Parent is TableLayoutPanel);
                save.PerformClick();
                HostedViewer.Pump(200);
                Assert.Contains("MotionDetectionSettings successfully stored on the camera.", hv.Boxes.All);
                XmlNodeList entries = hv.Camera.GetDocument("MotionDetectionSetting.xml").SelectNodes("//DetectionRegionEntry");
                // The region drawn here is named Region1, with no space, after the camera's own
                // Region 1 and Region 2.
                Assert.Equal(new[] { "Region 1", "Region 2", "Region1" }, entries.Cast<XmlElement>().Select(x => x["regionName"].InnerText));
                // Detection stays on as the camera had it, and goes off once the box is unticked.
                Assert.Equal("1", hv.Camera.GetDocument("MotionDetectionSetting.xml").SelectSingleNode("//MotionDetectionSetting/enabled").InnerText);
                ((CheckBox)drawer.Controls.Find("chkEnableMotionDetection", true).Single()).Checked = false;
                save.PerformClick();
                Assert.Equal("0", hv.Camera.GetDocument("MotionDetectionSetting.xml").SelectSingleNode("//MotionDetectionSetting/enabled").InnerText);

                // A picked region that is not the last one leaves the others drawn as they are.
                Rectangle[] shown = drawer.GetRectangles().ToArray();
                foreach (string e in new[] { "OnMouseDown", "OnMouseUp" })
                {
                    // Down and up 10 pixels inside the first region's corner pick it.
                    ShapeAndFocusTests.Mouse(canvas, e, shown[0].Location + new Size(10, 10), MouseButtons.Left);
                }
                Bitmap painted = new Bitmap(canvas.Width, canvas.Height);
                canvas.DrawToBitmap(painted, new Rectangle(Point.Empty, canvas.Size));
                Assert.Equal(Color.Red.ToArgb(), painted.GetPixel(shown[1].Left, shown[1].Top + shown[1].Height / 2).ToArgb());
                // Made an exclusion region, it leaves IsActive editable for the inclusion region picked next.
                SetInGrid((PropertyGrid)typeof(SnapDrawer).GetField("MyPropertyGrid", Private).GetValue(drawer), "Region Type", VideoRegionType.Exclusion);
                // The flag is read from the type's descriptors, not from one region, so it holds
                // for every RegionProperties until a pick changes it.
                Assert.True(TypeDescriptor.GetProperties(typeof(RegionProperties))["IsActive"].IsReadOnly);
                foreach (string e in new[] { "OnMouseDown", "OnMouseUp" })
                {
                    ShapeAndFocusTests.Mouse(canvas, e, shown[2].Location + new Size(10, 10), MouseButtons.Left);
                }
                // Picking the inclusion region makes IsActive editable again.
                Assert.False(TypeDescriptor.GetProperties(typeof(RegionProperties))["IsActive"].IsReadOnly);
                window.Close();
            }
        }
    }
}
