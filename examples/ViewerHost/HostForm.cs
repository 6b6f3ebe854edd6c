using System;
using System.Windows.Forms;
using DxPlay;
using DxPlay.Repository;

namespace ViewerHost
{
    /// <summary>
    /// The page: one Viewer, its ActiveX properties set as a page sets them, and a menu whose
    /// items call the Viewer's public methods.
    /// </summary>
    public partial class HostForm : Form
    {
        public readonly Viewer Viewer = new Viewer();
        private readonly MenuStrip m_menu = new MenuStrip();

        public HostForm()
        {
            Text = "Viewer host";
            ClientSize = new System.Drawing.Size(1010, 560);
            // The page area under the menu; the Viewer places itself within it.
            Panel page = new Panel { Dock = DockStyle.Fill };
            page.Controls.Add(Viewer);
            Viewer.SizeChanged += delegate { fitViewer(); };
            Controls.Add(page);
            Controls.Add(m_menu);
            MainMenuStrip = m_menu;
            addRegionMenu();
            addShapeMenu();
            addPTZMenu();
            addAudioMenu();
            addViewMenu();
            addCameraSettingsMenu();
        }

        /// <summary>
        /// Sets the connection and the general-shape properties, reads the camera's capabilities,
        /// then starts the first stream.
        /// </summary>
        public void Start(string protocol, string host, string port, string sessionID)
        {
            Viewer.ParamsPerShape = 2;
            Viewer.Param1DisplayName = "Speed";
            Viewer.Param1Description = "Speed limit in km/h";
            Viewer.Param2DisplayName = "Label";
            Viewer.Param2Description = "Text shown with the shape";
            Viewer.IsPTZUsingMouseAllowed = true;
            Viewer.setProtocolType(protocol, int.Parse(port));
            Viewer.setIPAddress(host);
            Viewer.setVersion("1.0");
            Viewer.setSessionID(sessionID);
            try
            {
                Viewer.getFocusZoomCompebilities();
            }
            catch (Exception e)
            {
                // A page's script sees the same error and goes on.
                Console.Error.WriteLine("getFocusZoomCompebilities: " + e.Message);
            }
            Viewer.setSettings(host, "1.0", sessionID, VideoSourceType.H264_Stream, 1);
        }

        /// <summary>
        /// The Viewer leaves 300 pixels beside the video for its editor panel; where this machine's
        /// fonts make the panel wider, the page gives the Viewer the panel's width.
        /// </summary>
        private void fitViewer()
        {
            foreach (Control panel in Viewer.Controls)
            {
                if (panel.Visible && panel.Right > Viewer.Width)
                {
                    Viewer.Width = panel.Right;
                }
            }
        }

        private void addMenu(string menu, string item, Action action)
        {
            ToolStripMenuItem top = null;
            foreach (ToolStripMenuItem existing in m_menu.Items)
            {
                if (existing.Text == menu)
                {
                    top = existing;
                }
            }
            if (top == null)
            {
                top = new ToolStripMenuItem(menu);
                m_menu.Items.Add(top);
            }
            top.DropDownItems.Add(item, null, delegate { action(); });
        }
    }
}
