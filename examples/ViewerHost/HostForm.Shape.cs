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
            addMenu("Shapes", "General shapes (InitSettings)", () => Console.WriteLine("InitSettings: " + Viewer.InitSettings(Viewer.ViewerSettings.HTTPType + ":",
                Viewer.ViewerSettings.IP, Viewer.ViewerSettings.HTTPPort, Viewer.getSessionID())));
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
    }
}
