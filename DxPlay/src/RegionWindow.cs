using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DxPlay.Repository;
using DxPlay.Business;

namespace DxPlay
{
    public partial class RegionWindow : Form
    {
        /// <summary>
        /// Dialog that shows a camera snapshot with the camera's motion-detection regions drawn
        /// over it. It can post the settings back to the camera. The snapshot file at the given
        /// path is deleted when the dialog closes.
        /// </summary>
        private Bitmap m_bitmap;
        private String fileName;
        private String XMLFilePath;
        private int clientRegionBoderHeight = 80;
        private int maxPanelWidth = 960;
        private int maxPnaelHeight = 540;

        private ViewerSetting m_viewerSetting;

        private int nOpenedWindow = 10000;

        public RegionWindow(String path, String xmlFilePath, ViewerSetting viewerSetting)
        {
            InitializeComponent();

            m_viewerSetting = viewerSetting;
            fileName = path;
            XMLFilePath = xmlFilePath;
            snapDrawer1.BitmapFilePath=fileName;
            snapDrawer1.SetImage();
            ////////////////////////CODE TO READ XML//////////////////////
            ReadNDrawXMLRegion();
        }
        
        /// <summary>
        /// Reads the motion-detection XML from the camera and turns it into region properties and
        /// rectangles for the drawer. Any failure is shown to the user, and the temporary XML file
        /// is removed in every case.
        /// </summary>
        public void ReadNDrawXMLRegion()
        {
            try
            {
                List<RegionProperties> listRegionProperties = new List<RegionProperties>();
                List<Rectangle> listRectProperties = new List<Rectangle>();
                Configuration config = new Configuration(m_viewerSetting);
                String XMLContent = config.getMDSetting();
                // An empty reply shows a message and sets no regions.
                if (String.IsNullOrEmpty(XMLContent))
                {
                    MessageBox.Show("Error in retrieving MotionDetection Setting from camera.", "Error");
                    return;
                }
                XmlDocument xmldoc = new XmlDocument();
                // DTDs are prohibited and no resolver is set, so the reply cannot make the parser
                // load external entities or files.
                xmldoc.XmlResolver = null;
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(new StringReader(XMLContent), readerSettings))
                {
                    xmldoc.Load(reader);
                }
                // The DataSet reads from a file, so the XML is written to XMLFilePath first. The
                // finally block deletes it.
                xmldoc.Save(XMLFilePath);
            
            
                DataSet ds = new DataSet();
                ds.ReadXml(XMLFilePath);
                // The drawer's checkbox starts as the camera's motion detection switch.
                if (ds.Tables.Contains("MotionDetectionSetting"))
                {
                    snapDrawer1.chkEnableMotionDetection.Checked = ds.Tables["MotionDetectionSetting"].Rows[0]["enabled"].ToString() == "1";
                }
                if (ds.Tables.Contains("DetectionRegionEntry"))
                {
                    foreach (DataRow dr in ds.Tables["DetectionRegionEntry"].Rows)
                    {
                        RegionProperties regproperties = new RegionProperties(snapDrawer1.CheckDuplicates);
                        regproperties.Name = dr["regionName"].ToString();
                        if (ds.Tables["DetectionRegionEntry"].Columns.Contains("maskEnabled"))
                        {
                            // maskEnabled "1" makes an exclusion region and leaves IsActive
                            // untouched. Otherwise, or when that column is absent, the region is
                            // inclusion and active only when enabled is "1".
                            if (dr["maskEnabled"].ToString() == "1")
                            {
                                regproperties.RegionType = VideoRegionType.Exclusion;
                            }
                            else
                            {
                                regproperties.RegionType = VideoRegionType.Inclusion;
                                regproperties.IsActive = dr["enabled"].ToString() == "1";
                            }
                        }
                        else
                        {
                            regproperties.RegionType = VideoRegionType.Inclusion;
                            regproperties.IsActive = dr["enabled"].ToString() == "1";
                        }
                        // Exclusion rows carry no sensitivity or threshold.
                        if (regproperties.RegionType != VideoRegionType.Exclusion)
                        {
                            regproperties.Sensitivity = Int32.Parse(dr["sensitivityLevel"].ToString());
                            regproperties.Threshold = Int32.Parse(dr["detectionThreshold"].ToString());
                        }
                        listRegionProperties.Add(regproperties);
                    }//end foreach

                    // Coordinates come four rows per region, in region order, so region 1 uses
                    // rows 4 to 7. Row 0 of each block gives (L, H-B) and row 2 (R, H-T), in camera
                    // pixels with Y from the bottom; rows 1 and 3 are skipped. The rectangle is
                    // flipped to Y from the top and scaled to the snapshot canvas.
                    for (int row = 0; row < listRegionProperties.Count; row++)
                    {
                        int xmin = 0, xmax = 0, ymin = 0, ymax = 0;
                        for (int count = (row * 4); count < ((row + 1) * 4); count++)
                        {
                            if (count % 4 == 0)
                            {
                                xmin = Int32.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[count]["positionX"].ToString());
                                ymin = Int32.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[count]["positionY"].ToString());
                            }
                            else if (count % 4 == 2)
                            {
                                xmax = Int32.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[count]["positionX"].ToString());
                                ymax = Int32.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[count]["positionY"].ToString());
                            }
                        }
                        Rectangle rect = new Rectangle();
                        Point loc = new Point(xmin, m_viewerSetting.VideoHeight - ymax);
                        rect.Location = loc;
                        int width = 0, height = 0;
                        width = xmax - xmin;
                        height = ymax - ymin;
                        Size dimension = new Size(width, height);
                        rect.Size = dimension;
                        rect = Common.setCordinatesToPicture(rect, m_viewerSetting, snapDrawer1.getPictureBox().Height, snapDrawer1.getPictureBox().Width);
                        listRectProperties.Add(rect);
                        listRegionProperties[row].Location = rect.Location;
                    }
                }

                // Both lists are filled in the same order, so rectangle i belongs to region i.
                snapDrawer1.SetRectangles(listRectProperties);
                snapDrawer1.SetRegions(listRegionProperties);

            }//end try
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
                MessageBox.Show("Error in retrieving MotionDetection Setting from camera.", "Error");
            }//end catch
            finally
            {
                if (File.Exists(@XMLFilePath))
                {
                    File.Delete(@XMLFilePath);
                }
            }//end finally
        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            XMLGenerator xmlGeneratorControl = new XMLGenerator();
            Configuration config = new Configuration(m_viewerSetting);
            // Writes the drawer's regions to XMLFilePath, with motion detection on or off as the
            // drawer's checkbox says, and posts it. A message appears only on success.
            m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled = snapDrawer1.chkEnableMotionDetection.Checked;
            xmlGeneratorControl.GenerateRegionsXML(snapDrawer1.GetRectangles(), snapDrawer1.GetRegionProperties(), XMLFilePath, m_viewerSetting, snapDrawer1.getPictureBox().Height, snapDrawer1.getPictureBox().Width);
            bool posted = config.sendMDHTTPSRequest(XMLFilePath);
            if (posted == true)
            {
                MessageBox.Show("MotionDetectionSettings successfully stored on the camera.", "Information");
            }
        }

        /// <summary>
        /// The drawer's own Save: its regions are stored as by the window's Save, with motion
        /// detection on or off as its checkbox says, and the drawer shows the result.
        /// </summary>
        private void snapDrawer1_saveRegion(object sender, EventArgs e, bool enableMotionDetection)
        {
            m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled = enableMotionDetection;
            new XMLGenerator().GenerateRegionsXML(snapDrawer1.GetRectangles(), snapDrawer1.GetRegionProperties(), XMLFilePath, m_viewerSetting, snapDrawer1.getPictureBox().Height, snapDrawer1.getPictureBox().Width);
            snapDrawer1.showResult(new Configuration(m_viewerSetting).sendMDHTTPSRequest(XMLFilePath));
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The drawer's image is disposed first so the snapshot file is no longer in use by it when
        /// deleted.
        /// </summary>
        private void RegionWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                snapDrawer1.DisposeImage();

                if (fileName != "" && fileName != null && File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Error : Closing Snap Window");
            }
        }
    }
}
