using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DxPlay;
using DxPlay.Business;

namespace ViewerHost
{
    public partial class HostForm
    {
        /// <summary>
        /// The ShapeInfo XML of the last "Get data": the page keeps it and gives it back to SetData.
        /// </summary>
        private string m_shapeData = "";

        private void addShapeMenu()
        {
            // With lines or arrows allowed the control draws those only, so the page offers the kinds apart.
            addMenu("Shapes", "General shapes: rectangles (InitSettings)", () => initGeneral(2, 0, 0));
            addMenu("Shapes", "General shapes: arrows (InitSettings)", () => initGeneral(0, 0, 2));
            addMenu("Shapes", "Get data", () => Console.WriteLine(m_shapeData = Viewer.GetData()));
            addMenu("Shapes", "Set data (last get)", () => Console.WriteLine("SetData: " + Viewer.SetData(m_shapeData)));
            addMenu("Shapes", "Leave general shapes", () => Viewer.disableGeneralX());
            addMenu("Focus", "Focus and zoom capabilities", () => Console.WriteLine("getFocusZoomCompebilities: " + Viewer.getFocusZoomCompebilities()));
            addMenu("Focus", "Focus region on", () => Viewer.setPartialFocusZoom(true));
            addMenu("Focus", "Focus region off", () => Viewer.setPartialFocusZoom(false));
            addMenu("Focus", "Specify region", () => Viewer.SpecifyRegionCheckboxChange(true));
            addMenu("Focus", "Auto focus on the region", () => Console.WriteLine("AutoFocusWithSpecifiedRegion: " + Viewer.AutoFocusWithSpecifiedRegion()));
            addMenu("Focus", "Specify region on the last snapshot", () => showSpecifyRegion());
            addMenu("Snapshot", "Take snapshot", () => Viewer.takeSnapMD());
        }

        /// <summary>
        /// A form holding a ctrSpecifyRegion on the control's last snapshot (kept while its window is
        /// open), with the camera's stored focus region; on closing, the drawn rectangles are printed.
        /// </summary>
        private void showSpecifyRegion()
        {
            DirectoryInfo snapshots = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "CameraTempImages"));
            FileInfo last = snapshots.Exists ? snapshots.GetFiles("*.jpg").OrderBy(f => f.LastWriteTime).LastOrDefault() : null;
            if (last == null)
            {
                Console.WriteLine("Specify region: take a snapshot first");
                return;
            }
            ctrSpecifyRegion region = new ctrSpecifyRegion { BitmapFilePath = last.FullName };
            Form form = new Form { Text = "Specify region", ClientSize = region.Size };
            form.Controls.Add(region);
            region.SetImage();
            region.setRegion(Viewer.ViewerSettings, new Configuration(Viewer.ViewerSettings).getMotorizedLensSetting());
            form.FormClosed += delegate
            {
                foreach (Rectangle rectangle in region.GetRectangles())
                {
                    Console.WriteLine("Specify region: " + rectangle);
                }
            };
            form.Show();
        }

        private void initGeneral(int rectangles, int lines, int arrows)
        {
            Viewer.MaxRectanglesAllowed = rectangles;
            Viewer.MaxLinesAllowed = lines;
            Viewer.MaxArrowsAllowed = arrows;
            Console.WriteLine("InitSettings: " + Viewer.InitSettings(Viewer.ViewerSettings.HTTPType + ":",
                Viewer.ViewerSettings.IP, Viewer.ViewerSettings.HTTPPort, Viewer.getSessionID()));
        }
    }
}
