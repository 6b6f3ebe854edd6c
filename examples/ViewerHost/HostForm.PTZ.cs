namespace ViewerHost
{
    public partial class HostForm
    {
        private void addPTZMenu()
        {
            addMenu("PTZ", "Pan/tilt by click on", () => Viewer.enablePanTilt());
            addMenu("PTZ", "Pan/tilt by click off", () => Viewer.disablePanTilt());
            addMenu("PTZ", "Digital zoom on", () => Viewer.enableZoom());
            addMenu("PTZ", "Digital zoom off", () => Viewer.disableZoom());
            // The same call as the View menu's Restore.
            addMenu("PTZ", "Restore", () => Viewer.restore(true));
            // The same setPrivacyZone call that opens and closes the privacy region editor in the
            // Regions menu.
            addMenu("PTZ", "PTZ privacy zones on", () => Viewer.setPrivacyZone(true));
            addMenu("PTZ", "PTZ privacy zones off", () => Viewer.setPrivacyZone(false));
        }
    }
}
