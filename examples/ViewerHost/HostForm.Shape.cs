using System;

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
            addMenu("Snapshot", "Take snapshot", () => Viewer.takeSnapMD());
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
