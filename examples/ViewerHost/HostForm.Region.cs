namespace ViewerHost
{
    public partial class HostForm
    {
        private void addRegionMenu()
        {
            // Each region kind has items to open, save and close its editor. Save passes true,
            // which the labels show as detection on or enabled.
            addMenu("Regions", "Motion regions: open editor", () => Viewer.setMotionWindow(true));
            addMenu("Regions", "Motion regions: save (detection on)", () => Viewer.SaveMDSettings(true));
            addMenu("Regions", "Motion regions: close editor", () => Viewer.setMotionWindow(false));
            // Same call as the PTZ menu's privacy zones items.
            addMenu("Regions", "Privacy regions: open editor", () => Viewer.setPrivacyZone(true));
            addMenu("Regions", "Privacy regions: save (enabled)", () => Viewer.SavePRSettings(true));
            addMenu("Regions", "Privacy regions: close editor", () => Viewer.setPrivacyZone(false));
            addMenu("Regions", "Tile motion detection: on", () => Viewer.enableMotionDetection(true));
            addMenu("Regions", "Tile motion detection: show full screen", () => Viewer.enableFullScreenMotionDectection(true));
            addMenu("Regions", "Tile motion detection: save", () => Viewer.saveMotionDetectionSettings());
            // This item works on a snapshot rather than the live editors above.
            addMenu("Regions", "Region window on a snapshot", () => Viewer.initializeRegionDetection());
        }
    }
}
