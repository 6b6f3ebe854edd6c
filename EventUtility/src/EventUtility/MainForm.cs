using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DxPlay;
using EventUtility.Business;
using EventUtillity.Properties;

namespace EventUtility
{
    /// <summary>
    /// Main window: the storage device's files and its event history between two times
    /// </summary>
    public class MainForm : Form
    {
        #region Private members
        private Configuration m_configuration;
        private DataGridView dgvFiles = new DataGridView();
        private DataGridView dgvRange = new DataGridView();
        private DataGridView dgvEvents = new DataGridView();
        private FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
        private Label lblUTCTime = new Label();
        #endregion Private members

        #region Constructor and destructor
        public MainForm(StorageSetting storageSetting)
        {
            m_configuration = new Configuration(storageSetting);
            InitializeComponent();
        }
        #endregion Constructor and destructor

        #region Private methods
        /// <summary>
        /// Controls are added Fill first and the button panel last: WinForms docks the last-added
        /// control first, so buttons sit on top, then files, then range, and the events grid takes
        /// what is left. Listing waits for Shown so a failure box has a visible owner.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = "Event Utility";
            this.Size = new Size(900, 600);

            dgvFiles.Columns.Add("fileName", "File");
            dgvFiles.Columns.Add("startTime", "Start time");
            dgvFiles.Columns.Add("endTime", "End time");
            dgvFiles.Columns.Add(new DataGridViewColumn(new DataGridViewProgressCell { ProgressBarColor = Color.LimeGreen }) { HeaderText = "Progress" });
            dgvFiles.Columns.Add(new DataGridViewImageColumn { HeaderText = "Status" });
            dgvFiles.ReadOnly = true;
            dgvFiles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvFiles.Height = 220;

            dgvRange.Columns.Add(new CalendarColumn { HeaderText = "Start time" });
            dgvRange.Columns.Add(new CalendarColumn { HeaderText = "End time" });
            dgvRange.Columns.Add("filter", "Filter");
            dgvRange.Rows.Add();
            dgvRange.Height = 50;

            dgvEvents.Columns.Add("time", "Event time");
            dgvEvents.Columns.Add("type", "Type");
            dgvEvents.Columns.Add("description", "Description");
            dgvEvents.ReadOnly = true;

            foreach (DataGridView dgv in new DataGridView[] { dgvFiles, dgvRange, dgvEvents })
            {
                dgv.AllowUserToAddRows = false;
                dgv.RowHeadersVisible = false;
                dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                dgv.Dock = DockStyle.Top;
            }
            dgvEvents.Dock = DockStyle.Fill;

            addButton("Refresh", delegate { return true; });
            addButton("Delete file", delegate { return m_configuration.DeleteFile(selectedFile()); });
            addButton("Delete zero-video-loss file", delegate { return m_configuration.DeleteZeroVideoLossFile(selectedFile(), rangeCell(0), rangeCell(1)); });
            addButton("Delete all event history", delegate { return m_configuration.DeleteAllFile(); });
            addButton("Cancel downloading", delegate { return m_configuration.cancelDownloading() != null; });
            lblUTCTime.AutoSize = true;
            lblUTCTime.Margin = new Padding(10, 8, 0, 0);
            pnlButtons.Controls.Add(lblUTCTime);
            pnlButtons.AutoSize = true;
            pnlButtons.Dock = DockStyle.Top;

            this.Controls.Add(dgvEvents);
            this.Controls.Add(dgvRange);
            this.Controls.Add(dgvFiles);
            this.Controls.Add(pnlButtons);
            this.Shown += delegate { refreshLists(); };
        }

        /// <summary>
        /// A button that runs a request on the device and then lists again
        /// </summary>
        private void addButton(String text, Func<Boolean> request)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += delegate
            {
                // Commits a cell still being edited in the range grid, so rangeCell reads the
                // value just typed rather than the previous one.
                dgvRange.EndEdit();
                // A false result shows the failure and keeps the old lists. Refresh always returns
                // true, and Cancel downloading counts any non-null answer as success.
                if (request())
                {
                    refreshLists();
                }
                else
                {
                    showFailure();
                }
            };
            pnlButtons.Controls.Add(button);
        }

        private String selectedFile()
        {
            // With no current row the empty string is passed on to the delete requests.
            return dgvFiles.CurrentRow == null ? "" : Convert.ToString(dgvFiles.CurrentRow.Cells[0].Value);
        }

        private String rangeCell(int column)
        {
            // Row 0 is the only row, added in InitializeComponent: column 0 is the start, 1 the
            // end, 2 the filter. An empty cell gives "".
            return Convert.ToString(dgvRange.Rows[0].Cells[column].Value);
        }

        /// <summary>
        /// Lists the device's files and its event history, and shows its UTC time
        /// </summary>
        private void refreshLists()
        {
            // Both grids are cleared before any request, so a failure leaves them empty rather
            // than stale.
            dgvFiles.Rows.Clear();
            dgvEvents.Rows.Clear();

            XmlNodeList files = parse(m_configuration.getFileList(), "FileEntry");
            if (files == null)
            {
                // A failed file list also skips the events and the UTC time, and the label keeps
                // its earlier text.
                return;
            }
            foreach (XmlNode file in files)
            {
                // Each FileEntry needs fileName, startTime, endTime, progress and status children;
                // a missing one throws. Progress must parse as Int32. Any status other than
                // Completed or Cancelled shows the animation.
                String status = file["status"].InnerText;
                dgvFiles.Rows.Add(file["fileName"].InnerText, file["startTime"].InnerText, file["endTime"].InnerText,
                    Convert.ToInt32(file["progress"].InnerText), status == "Completed" ? Resources.tick : status == "Cancelled" ? Resources.cross : Resources.Animation);
            }

            XmlNodeList events = parse(m_configuration.getEventFileList(rangeCell(0), rangeCell(1), rangeCell(2)), "EventEntry");
            if (events == null)
            {
                return;
            }
            foreach (XmlNode entry in events)
            {
                dgvEvents.Rows.Add(entry["time"].InnerText, entry["type"].InnerText, entry["description"].InnerText);
            }

            XmlNodeList time = parse(m_configuration.getCurrentUTCTime(), "currentUTCTime");
            if (time != null && time.Count > 0)
            {
                lblUTCTime.Text = "Device UTC time: " + time[0].InnerText;
            }
        }

        /// <summary>
        /// Nodes of a response body, or null after showing why the request failed
        /// </summary>
        private XmlNodeList parse(String responseBody, String tagName)
        {
            // A status message counts as failure even when a body came back.
            if (responseBody == null || m_configuration.statusMessage != null)
            {
                showFailure();
                return null;
            }
            return m_configuration.parseResponseToNodeList(responseBody, tagName);
        }

        private void showFailure()
        {
            String message = m_configuration.statusMessage ?? "The storage device did not answer.";
            // Cleared so that the next failure does not report it again.
            m_configuration.statusMessage = null;
            DebugLog.generateLog("MainForm::showFailure()", message);
            MessageBox.Show(this, message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #endregion Private methods
    }
}
