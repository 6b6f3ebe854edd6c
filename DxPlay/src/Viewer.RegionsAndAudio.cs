/*
 * Handles the viewer's motion-detection regions, privacy zones and two-way audio. Region work
 * follows one path: the user draws rectangles on m_videoDockedContorl.oGrid, a validate method
 * checks counts, an XMLGenerator writes them to a file, and a Configuration object sends that file
 * to the camera. After a privacy save, the stored zones are read back from the camera and drawn
 * again. Whenever the overlay changes, a bitmap is built from the grid, m_play.isImageSent is
 * cleared and m_play.setDrawingtoVideo is called. The public entry points take m_VideoCtrlMutex
 * and release it on each return path they contain. Audio volume and the talk-back microphone go
 * through m_play and a SoundCapturer held in m_soundCap.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.IO;
using DxPlay.Business;
using DxPlay.Repository;
using System.Linq;
using System.Xml;
using System.Net.Sockets;
using System.Windows.Forms.VisualStyles;

namespace DxPlay
{
    public partial class Viewer : UserControl, IObjectSafety
    {
        /// <summary>
        /// Checks the drawn motion regions before a save and returns true only when at least one
        /// region exists and neither type has more than 4. Inclusion is checked first, so at most
        /// one error box is shown. On success, every non-exclusion region whose threshold slider
        /// was not moved gets previousThresholdValue back as its threshold before the caller
        /// generates XML.
        /// </summary>
        private bool validateRegions()
        {
            if (m_videoDockedContorl.oGrid.Regions.Count > 0)
            {
                // Inclusion and exclusion are counted separately, so 4 of each (8 in all) still
                // passes.
                List<RegionProperties> inclusionRegions = m_videoDockedContorl.oGrid.Regions.FindAll(r => r.RegionType == VideoRegionType.Inclusion);
                List<RegionProperties> exclusionRegions = m_videoDockedContorl.oGrid.Regions.FindAll(r => r.RegionType == VideoRegionType.Exclusion);
                if (inclusionRegions.Count > 4)
                {
                    MessageBox.Show("Maximum 4 inclusion regions allowed", "Save Motion Detection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else if (exclusionRegions.Count > 4)
                {
                    MessageBox.Show("Maximum 4 exclusion regions allowed", "Save Motion Detection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    foreach (RegionProperties region in m_videoDockedContorl.oGrid.Regions)
                    {
                        // Exclusion regions are skipped here; the Region Type handler resets their
                        // threshold to the default.
                        if (!region.IsThresholdTrackbarChanged && region.RegionType != VideoRegionType.Exclusion)
                        {
                            region.Threshold = region.previousThresholdValue;
                        }
                    }
                    return true;
                }
            }
            else
            {
                // With no regions at all, the save is refused rather than sending an empty set.
                MessageBox.Show("Uncheck the enable Motion Detection checkbox or create at least one region to enable Motion Detection", "Save Motion Detection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Reacts to property-grid edits on a motion region; only a change of "Region Type" does
        /// anything. When the new type is "Exclusion", the region being edited is the one whose
        /// rectangle equals oGrid.CurrentMovingRectangle, and the overlay is redrawn for any type
        /// change.
        /// </summary>
        protected void ctrMotionDetection1_property_value_change(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.ChangedItem.Label.Equals("Region Type"))
            {
                if (e.ChangedItem.Value.ToString().Equals("Exclusion"))
                {
                    // rectangles and Regions are parallel lists, so the index of the matching
                    // rectangle also picks the region's properties.
                    for (int i = 0; i < m_videoDockedContorl.oGrid.rectangles.Count; i++)
                    {
                        if (m_videoDockedContorl.oGrid.rectangles[i] == m_videoDockedContorl.oGrid.CurrentMovingRectangle)
                        {
                            // An exclusion region takes the default sensitivity and threshold, and
                            // the property named by ISACTIVE_PROPERTY is disabled in the grid for
                            // it.
                            m_videoDockedContorl.oGrid.Regions[i].Sensitivity = m_videoDockedContorl.RESTORE_DEFAULT_SENSITIVITY;
                            m_videoDockedContorl.oGrid.Regions[i].Threshold = m_videoDockedContorl.RESTORE_DEFAULT_THRESHHOLD;
                            // Reselecting the object makes the property grid show the reset
                            // values.
                            ctrMotionDetection1.MyPropertyGrid.SelectedObject = m_videoDockedContorl.oGrid.Regions[i];
                            ctrMotionDetection1.DisablePropertyGridProperty(m_videoDockedContorl.oGrid.Regions[i], m_videoDockedContorl.ISACTIVE_PROPERTY);
                            // Only the first matching rectangle is handled.
                            break;
                        }
                    }
                }
                CreateGraphics().Dispose();
                if (m_play != null)
                {
                    // setCanvas(true) builds the overlay bitmap; clearing isImageSent before
                    // setDrawingtoVideo is the order used everywhere in this class when the
                    // overlay changes.
                    m_play.bitmap = m_videoDockedContorl.setCanvas(true);
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                }
            }
        }

        /// <summary>
        /// Stores the motion-detection regions on the camera. The enable flag and action are set
        /// first, then the grid's rectangles and region properties are written to XML at
        /// getXMLPath() and sent with sendMDHTTPSRequest. A failure is reported unless the camera
        /// asked for a login redirect. Any exception is shown in a message box and rethrown to the
        /// caller.
        /// </summary>
        public void SaveMDSettings(bool enableMD)
        {
            XMLGenerator oXMLGenerator = null;
            Configuration oConfiguration = null;
            try
            {
                oXMLGenerator = new XMLGenerator();

                m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled = enableMD;
                m_Action = Viewer.Action.MotionDetection;
                // BITMAP_HEIGHT and BITMAP_WIDTH go with the rectangles so the generator can
                // relate drawing coordinates to the bitmap size.
                oXMLGenerator.GenerateRegionsXML(m_videoDockedContorl.oGrid.GetRectangles(), m_videoDockedContorl.oGrid.GetRegionProperties(), getXMLPath(), ViewerSettings, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);
                oConfiguration = new Configuration(ViewerSettings);
                // The request reads the file through xmlFilePath; the generator above wrote to
                // getXMLPath().
                bool status = oConfiguration.sendMDHTTPSRequest(xmlFilePath);
                // The motion panel is enabled again whatever the outcome.
                ctrMotionDetection1.Enabled = true;
                // The redirect flag is copied before the result is checked, because it decides
                // below whether a failure box appears.
                m_viewerSetting.LoginRedirectRequired = oConfiguration.LoginRedirect;
                if (status == true)
                {
                    niViewer.ShowBalloonTip(30000, "Calranex Camera UI Control", "Motion Detection settings successfully stored on the camera.", System.Windows.Forms.ToolTipIcon.Info);
                    MessageBox.Show("Motion Detection settings successfully stored on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    // IsRegionNotDrawn records whether the saved set was empty; the privacy save
                    // handler reads the same flag.
                    if (m_videoDockedContorl.oGrid.Regions.Count > 0)
                    {
                        IsRegionNotDrawn = false;
                    }
                    else
                    {
                        IsRegionNotDrawn = true;
                    }
                }
                else
                {
                    // On failure the whole control is enabled again so the user can retry.
                    this.Enabled = true;
                    if (!m_viewerSetting.LoginRedirectRequired)
                    {
                        MessageBox.Show("Unable to store Motion Detection settings on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // The stored width string is the bitmap width plus the 300-pixel side panel, e.g.
                // 640 becomes "940".
                width = (m_videoDockedContorl.oGrid.BITMAP_WIDTH+300).ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.InnerException);
                // Rethrowing keeps the original stack trace for the caller after the message has
                // been shown.
                throw;
            }
            finally
            {
                oXMLGenerator = null;
                oConfiguration = null; 
            }
        }

        /// <summary>
        /// Enable motion detection events
        /// </summary>
        /// <param name="isEnabled"></param>
        public void enableMotionDetection(bool isEnabled)
        {
            // Every public setting method takes this mutex first so it does not run at the same
            // time as other video-control work.
            m_VideoCtrlMutex.WaitOne();
            // With a dual or higher source and both channels enabled the call does nothing; the
            // mutex is released before the early return.
            if ((m_viewerSetting.VideoSourceType >= VideoSource.dual) && m_viewerSetting.StreamSettings.Channel[0].ChannelEnabled == "1" && m_viewerSetting.StreamSettings.Channel[1].ChannelEnabled == "1")
            {
                m_VideoCtrlMutex.ReleaseMutex();
                return;
            }
            m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled = isEnabled;

            // The sub-settings are fetched at most once: the flag turns true only after a
            // successful fetch, so a failed fetch is tried again on the next enable.
            if (!isGetMotionDetectionSetting)
            {
                if (isEnabled == true)
                {
                    bool getSubSettings = m_configuration.getSubSettings();
                    if (getSubSettings == true)
                    {
                        if (m_play != null)
                        {
                            // After the camera settings arrive, the player turns vertex data into
                            // tiles for display.
                            m_play.doMotionDetectionVertexToTile();
                        }
                        isGetMotionDetectionSetting = !isGetMotionDetectionSetting;
                    }
                }
            }
            m_VideoCtrlMutex.ReleaseMutex();
           
        }

        /// <summary>
        /// Enable full screen motion detection events
        /// </summary>
        /// <param name="isEnabled"></param>
        public void enableFullScreenMotionDectection(bool isEnabled)
        {
            // Same dual-channel guard and lock as enableMotionDetection.
            m_VideoCtrlMutex.WaitOne();
            if ((m_viewerSetting.VideoSourceType >= VideoSource.dual) && m_viewerSetting.StreamSettings.Channel[0].ChannelEnabled == "1" && m_viewerSetting.StreamSettings.Channel[1].ChannelEnabled == "1")
            {
                m_VideoCtrlMutex.ReleaseMutex();
                return;
            }
            m_viewerSetting.MotionDetectionSettings.MotionDetectionFullscreen = isEnabled;

                // The player is called for both enable and disable; only the stored fullscreen
                // flag differs.
                if (m_play != null)
                {
                    m_play.doMotionDectectionFullScreen();
                }
            m_VideoCtrlMutex.ReleaseMutex();
        }

        public void restoreMotionDetectionSettings()
        {
            m_VideoCtrlMutex.WaitOne();
            if ((m_viewerSetting.VideoSourceType >= VideoSource.dual) && m_viewerSetting.StreamSettings.Channel[0].ChannelEnabled == "1" && m_viewerSetting.StreamSettings.Channel[1].ChannelEnabled == "1")
            {
                m_VideoCtrlMutex.ReleaseMutex();
                return;
            }
            m_VideoCtrlMutex.ReleaseMutex();
        }

        /// <summary>
        /// Sends the motion settings held by m_configuration. When a player exists, its tiles are
        /// first turned back into vertices and checked against the 16-point limit. The user may
        /// cancel at that point, and m_play.doMotionDetectionSave runs only when the request
        /// succeeds.
        /// </summary>
        public void saveMotionDetectionSettings()
        {
            bool isRegionClicked = false;
            m_VideoCtrlMutex.WaitOne();
            if ((m_viewerSetting.VideoSourceType >= VideoSource.dual) && m_viewerSetting.StreamSettings.Channel[0].ChannelEnabled == "1" && m_viewerSetting.StreamSettings.Channel[1].ChannelEnabled == "1")
            {
                m_VideoCtrlMutex.ReleaseMutex();
                return;
            }
            if (m_play != null)
            {
                m_play.doMotionDetectionTileToVertex();
                // A true result means a clicked region has more than 16 boundary points, which
                // triggers the warning below.
                isRegionClicked = m_play.doMotionDetectionCheckPointNumber();
                if (isRegionClicked == true)
                {
                    DialogResult btnResult = MessageBox.Show("One of clicked regoins has boundary points which exceed the limit (16 points)\nDo you want to proceed?", "Warning", MessageBoxButtons.YesNo);
                    // Any answer other than Yes cancels; the mutex is released before returning.
                    if (btnResult != DialogResult.Yes)
                    {
                        m_VideoCtrlMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            // Without a player the vertex check is skipped but the request is still sent.
            if (m_configuration != null)
            {
                bool status = m_configuration.sendMDHTTPSRequest();
                if (status)
                {
                    if (m_play != null)
                    {
                        m_play.doMotionDetectionSave();
                    }
                }
            }
            m_VideoCtrlMutex.ReleaseMutex();
        }

        /// <summary>
        /// Shows a balloon tip for 30000 ms with the allowed region counts; the text mentions a
        /// minimum only when detection is being enabled.
        /// </summary>
        protected void ctrMotionDetection1_checkboxEnableMD(bool chkEnableMD)
        {
            if (chkEnableMD)
            {
                niViewer.ShowBalloonTip(30000, "Calranex Camera UI Control", "Minimum 1 and Maximum 4 inclusion and 4 exclusion regions are allowed", ToolTipIcon.Info);
            }
            else
            {
                niViewer.ShowBalloonTip(30000, "Calranex Camera UI Control", "Maximum 4 inclusion and 4 exclusion regions are allowed", ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// Switches the non-PTZ viewer into or out of privacy-zone drawing; PTZ cameras are handed
        /// to setPTZPrivacyZone. Enabling hides the motion, general, custom and PTZ privacy panels
        /// and clears the grid. It then loads the camera's stored zones and widens the control for
        /// the side panel. Disabling restores the default size and removes the overlay.
        /// </summary>
        public void setPrivacyZone(bool enablePZ)
        {
            if (PTZCompebilities == true)
            {
                setPTZPrivacyZone(enablePZ);
            }
            else
            {
                if (enablePZ == true)
                {
                    if (m_play != null)
                    {
                        m_play.isSettingsEnabled = true;
                    }
                    // Motion detection, general and custom modes are switched off both on the
                    // docked control and in the settings, so only privacy drawing stays active.
                    m_videoDockedContorl.isMotionDetection = false;
                    m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled = false;
                    ctrMotionDetection1.Visible = false;
                    m_videoDockedContorl.isGeneral = false;
                    m_viewerSetting.GeneralSettings.GeneralEnabled = false;
                    DebugLog.generateLog("Viewer::setPrivacyZone()", "ctrGeneral1.Visible = false;");

                    ctrGeneral1.Visible = false;

                    #region MotionPTZ
                    m_videoDockedContorl.isCustomCameraSettings = false;
                    ctrCustom1.Visible = false;
                    #endregion

                    ctrPtzPrivacy1.Visible = false;

                    m_videoDockedContorl.IsRectangleDraw = false;

                    //besides motion detection mode, do privacy zone mode
                    m_videoDockedContorl.isPrivacyRegion = true;
                    // The layout is reset before the lists are cleared, so the grid starts empty
                    // before the camera's zones are loaded.
                    m_videoDockedContorl.setLayout();
                    m_videoDockedContorl.oGrid.rectangles.Clear();
                    m_videoDockedContorl.oGrid.Regions.Clear();

                    //to resolve panel size issues at runtime
                    ctrPrivateRegion1.Location = new Point(m_viewerSetting.DefaultSize.Width, ctrPrivateRegion1.Location.Y);
                    // The panel sits just right of the video area and is 10 pixels taller than it.
                    ctrPrivateRegion1.Height = m_viewerSetting.DefaultSize.Height + 10;
                    ctrPrivateRegion1.Visible = true;

                    m_viewerSetting.PrivacyRegionSettings.PrivacyRegionEnabled = true;
                    m_videoDockedContorl.isFocusZoom = false;
                    m_videoDockedContorl.oGrid.CurrentDrawing.DrawGrid = false;
                    m_Action = Action.PrivacyRegion;

                    // Privacy zones use a 32x16 snap grid; disabling goes back to 8x8.
                    m_videoDockedContorl.oGrid.CurrentDrawing = new DrawingProperties(Resolutions.ThirtyTwoBySixteen, m_videoDockedContorl.ChangeCurrentResolution, m_videoDockedContorl.ReDrawSnapGrid);

                    // Fills the grid with the zones stored on the camera; on any error it leaves
                    // the lists empty and writes the message to the console.
                    ReadNDrawXMLPrivacyRegion(m_viewerSetting, getXMLPath());
                    if (m_play != null)
                    {
                        // setCanvas(false) is used for privacy drawing, unlike the motion handler,
                        // which passes true.
                        m_play.bitmap = m_videoDockedContorl.setCanvas(false);
                        m_play.isImageSent = false;
                        m_play.setDrawingtoVideo();
                    }

                    // The extra 300 pixels make room for the privacy panel placed at
                    // DefaultSize.Width.
                    this.Width = m_viewerSetting.DefaultSize.Width + 300;
                    // The region-drawing context menu is available only while privacy mode is on
                    // and is removed when it is turned off.
                    m_videoDockedContorl.ContextMenuStrip = m_videoDockedContorl.cmRegionDrawMenu;

                    m_videoDockedContorl.oGrid.PrivacyRegionDrawing.RegionColors = m_viewerSetting.PrivacyRegionSettings.PrivacyRegionColor;
                    ctrPrivateRegion1.comboBox_setRegionColor.SelectedItem = m_viewerSetting.PrivacyRegionSettings.PrivacyRegionColor;
                    // IsRegionNotDrawn is true when the camera returned no zones; the save handler
                    // later uses it to refuse an empty save.
                    if (m_videoDockedContorl.oGrid.Regions.Count > 0)
                    {
                        IsRegionNotDrawn = false;
                    }
                    else
                    {
                        IsRegionNotDrawn = true;
                    }
                }
                else
                {
                    this.Width = m_viewerSetting.DefaultSize.Width;
                    this.Height = m_viewerSetting.DefaultSize.Height;

                    // Restores the 8x8 grid used outside privacy mode.
                    m_videoDockedContorl.oGrid.CurrentDrawing = new DrawingProperties(Resolutions.EightByEight, m_videoDockedContorl.ChangeCurrentResolution, m_videoDockedContorl.ReDrawSnapGrid);
                    if (m_play != null)
                    {
                        m_play.isSettingsEnabled = true;
                    }

                    //besides motion detection mode, do not privacy zone mode
                    m_videoDockedContorl.isPrivacyRegion = false;
                    ctrPrivateRegion1.Visible = false;

                    //clear the privacy setting graphics
                    if (m_play != null)
                    {
                        // A null bitmap sent to the player removes the privacy overlay from the
                        // video.
                        m_play.bitmap = null;
                        m_play.isImageSent = false;
                        m_play.setDrawingtoVideo();
                    }

                    m_videoDockedContorl.ContextMenuStrip = null;
                    // After leaving privacy mode the "no region drawn" state is cleared.
                    IsRegionNotDrawn = false;
                }
            }
        }

        /// <summary>
        /// Turns privacy drawing on or off on the docked control; turning it on also stops focus
        /// zoom so the two modes do not both take mouse input.
        /// </summary>
        public void setPrivacyRegionDrawing(Boolean enablePrivacyRegion)
        {
            if (enablePrivacyRegion == true)
            {
                m_videoDockedContorl.isPrivacyRegion = true;
                m_videoDockedContorl.isFocusZoom = false;
            }
            else
            {
                m_videoDockedContorl.isPrivacyRegion = false;
            }
        }

        /// <summary>
        /// Loads the privacy zones from the camera into the grid. The XML reply is saved to
        /// XMLFilePath and read back into a DataSet, which builds tables from the element names.
        /// The enable checkbox and colour come from PrivacyZoneSetting, the names from
        /// PrivacyRegionEntry and the corners from RegionCoordinatesEntry. The file is deleted in
        /// finally even after an error or early return.
        /// </summary>
        public void ReadNDrawXMLPrivacyRegion(ViewerSetting m_viewerSetting, string XMLFilePath)
        {
            try
            {
                // Only Regions is cleared here; callers that redraw also clear rectangles before
                // calling.
                m_videoDockedContorl.oGrid.Regions.Clear();
                List<RegionProperties> regionPropertiesList = new List<RegionProperties>();
                List<Rectangle> rectangles = new List<Rectangle>();
                Configuration oConfiguration = new Configuration(m_viewerSetting);
                String strPRSetting = oConfiguration.getPRSetting();
                // An empty or null reply is reported and nothing is drawn.
                if (String.IsNullOrEmpty(strPRSetting))
                {
                    MessageBox.Show("Error in retrieving PrivacyZone Setting from camera.", "Error");
                    return;
                }

                XmlDocument xmlResponseDoc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities named in the
                // reply.
                xmlResponseDoc.XmlResolver = null;
                xmlResponseDoc.LoadXml(strPRSetting);
                xmlResponseDoc.Save(XMLFilePath);
                // Create an empty  new database.
                RegionColor regionColour = RegionColor.Red;
                using (DataSet dSet = new DataSet())
                {
                    //Read the contents of the XML file into the data set.
                    dSet.ReadXml(XMLFilePath);
                    DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", xmlResponseDoc.InnerXml);
                    DebugLog.generateLog("XMLGenerator::FilePath", XMLFilePath);

                    if (dSet.Tables.Contains("PrivacyZoneSetting"))
                    {
                        foreach (DataRow dRowPrivacyRegion in dSet.Tables["PrivacyZoneSetting"].Rows)
                        {
                            // The enabled flag "1" ticks the checkbox on the PTZ or plain privacy
                            // panel, whichever applies.
                            if (dRowPrivacyRegion["enabled"].ToString() == "1")
                            {
                                if (PTZCompebilities == true)
                                {
                                    ctrPtzPrivacy1.chkPrivateRegion.Checked = true;
                                }

                                else
                                {
                                    ctrPrivateRegion1.chkPrivateRegion.Checked = true;
                                }
                                niViewer.ShowBalloonTip(30000, "Calranex Camera UI Control", "Minimum 1 and Maximum 4 regions are allowed", ToolTipIcon.Info);
                            }
                            else
                            {
                                if (PTZCompebilities == true)
                                {
                                    ctrPtzPrivacy1.chkPrivateRegion.Checked = false;
                                }
                                else
                                {
                                    ctrPrivateRegion1.chkPrivateRegion.Checked = false;
                                }                                
                                niViewer.ShowBalloonTip(30000, "Calranex Camera UI Control", "Maximum 4 regions are allowed", ToolTipIcon.Info);
                            }
                            // With several setting rows the last row's colour wins; it is also
                            // stored as the viewer's privacy colour.
                            regionColour = Common.setRegionColour(dRowPrivacyRegion["privacyColor"].ToString());
                            m_viewerSetting.PrivacyRegionSettings.PrivacyRegionColor = regionColour;
                        }
                    }
                    if (dSet.Tables.Contains("PrivacyRegionEntry"))
                    {
                        foreach (DataRow dRowPrivacyRegion in dSet.Tables["PrivacyRegionEntry"].Rows)
                        {
                            // Each region takes the grid's CheckDuplicates callback, plus its
                            // name, active flag, shared colour and index from the row.
                            RegionProperties regionProps = new RegionProperties(m_videoDockedContorl.oGrid.CheckDuplicates);

                            regionProps.Name = dRowPrivacyRegion["regionName"].ToString(); ;
                            regionProps.IsActive = dRowPrivacyRegion["enabled"].ToString() == "1";
                            regionProps.Color = regionColour;
                            regionProps.Index = Convert.ToInt32(dRowPrivacyRegion["regionIndex"]);
                            regionPropertiesList.Add(regionProps);
                        }

                        int pX = 0, pX2 = 0, pY = 0, pY2 = 0, drawnRegionHeight = 0, drawnRegionWidth = 0;
                        // Regions and coordinate rows are matched by position: region n owns rows
                        // 4n to 4n+3, so the coordinate table must list the regions in the same
                        // order.
                        for (int index = 0; index < regionPropertiesList.Count; index++)
                        {
                            for (int i = index * 4; i < (index + 1) * 4; i++)
                            {
                                // Only two opposite corners are read: the row at offset 0 gives x
                                // and the second y, and the row at offset 2 gives the far x and
                                // the first y; offsets 1 and 3 are skipped.
                                if (i % 4 == 0)
                                {
                                    pX = int.Parse(dSet.Tables["RegionCoordinatesEntry"].Rows[i]["positionX"].ToString());
                                    pY2 = int.Parse(dSet.Tables["RegionCoordinatesEntry"].Rows[i]["positionY"].ToString());
                                }
                                else if (i % 4 == 2)
                                {
                                    pX2 = int.Parse(dSet.Tables["RegionCoordinatesEntry"].Rows[i]["positionX"].ToString());
                                    pY = int.Parse(dSet.Tables["RegionCoordinatesEntry"].Rows[i]["positionY"].ToString());
                                }
                            }


                            Rectangle mRect = new Rectangle();

                            // Camera y counts from the bottom, so both values are flipped. With
                            // VideoHeight 480, corners (100,400) and (300,200) become pY2 = 80 and
                            // pY = 280, giving origin (100,80), width 200 and height 200.
                            pY = m_viewerSetting.VideoHeight - pY;
                            pY2 = m_viewerSetting.VideoHeight - pY2;

                            //Region Origin 
                            Point pt = new Point(pX, pY2);
                            mRect.Location = pt;

                            //Region Width
                            drawnRegionWidth = pX2 - pX;

                            //Region Height
                            if (pY > pY2)
                                drawnRegionHeight = pY - pY2;
                            else
                                drawnRegionHeight = pY2 - pY;

                            Size size = new Size(drawnRegionWidth, drawnRegionHeight);
                            mRect.Size = size;
                            // The rectangle is then scaled from video coordinates to the grid
                            // bitmap's height and width.
                            mRect = Common.setCordinatesToPicture(mRect, m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);
                            rectangles.Add(mRect);
                            // The region records the scaled top-left corner so its label is drawn
                            // with the rectangle.
                            regionPropertiesList[index].Location = mRect.Location;
                        }
                    }

                }
                if (PTZCompebilities == true)
                {
                    // PTZ cameras keep their zones in separate lists on the grid.
                    m_videoDockedContorl.oGrid.SetPTZRectangles(rectangles);
                    m_videoDockedContorl.oGrid.SetPTZRegions(regionPropertiesList);
                }
                else
                {
                    m_videoDockedContorl.oGrid.SetRectangles(rectangles);
                    m_videoDockedContorl.oGrid.SetRegions(regionPropertiesList);
                }
            }
            catch (Exception exy)
            {
                // Errors go only to the console; the grid keeps whatever was set before the
                // failure.
                Console.WriteLine(exy.Message);
            }
            finally
            {
                // The temporary file is removed even when loading failed.
                if (File.Exists(XMLFilePath))
                    File.Delete(XMLFilePath);
            }
        }

        /// <summary>
        /// Save handler for the privacy panel. SavePTZSatatus starts false and ends as the
        /// validation result, or as the save result when SavePRSettings runs. The panel is disabled
        /// before SavePRSettings, which enables it again once the camera has replied.
        /// </summary>
        protected void ctrPrivateRegion1_saveRegion(bool enablePrivacyRegion)
        {
            
            SavePTZSatatus = false;
            m_videoDockedContorl.setLayout();

            if (PTZCompebilities == true)
            {
                // For PTZ cameras the working lists are pointed at the PTZ lists, so validation
                // and XML generation below use the PTZ zones.
                m_videoDockedContorl.oGrid.Regions = new List<RegionProperties>();
                m_videoDockedContorl.oGrid.rectangles = new List<Rectangle>();
                m_videoDockedContorl.oGrid.Regions = m_videoDockedContorl.oGrid.PTZRegions;
                m_videoDockedContorl.oGrid.rectangles = m_videoDockedContorl.oGrid.PTZrectangles;
            }
            if (enablePrivacyRegion)
            {
                // Enabling needs 1 to 4 regions.
                bool status = validatePrivacyRegions();
                SavePTZSatatus = status;
                if (status)
                {
                    if (PTZCompebilities == true)
                    {
                        ctrPtzPrivacy1.Enabled = false;
                    }
                    else
                    {
                        ctrPrivateRegion1.Enabled = false;
                    }
                    SavePRSettings(enablePrivacyRegion);
                }
            }
            else
            {
                // When disabling, an empty grid may still be saved unless IsRegionNotDrawn says
                // the camera had no zones to begin with.
                bool status = true;

                if (m_videoDockedContorl.oGrid.Regions.Count > 0)
                {
                    status = validatePrivacyRegions();
                }
                else if (IsRegionNotDrawn == true)
                {
                    MessageBox.Show("Create at least one region to Save Privacy Region changes", "Save Privacy Zone", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    status = false;
                }
                SavePTZSatatus = status;
                if (status)
                {
                    if (PTZCompebilities == true)
                    {
                        ctrPtzPrivacy1.Enabled = false;
                    }
                    else
                    {
                        ctrPrivateRegion1.Enabled = false;
                    }
                    SavePRSettings(enablePrivacyRegion);
                }
            }          
        }
     
        /// <summary>
        /// Handles the privacy property grid. A change of "Current Region" renames the region that
        /// had the old name, matched without regard to case under the current culture. It then
        /// redraws the overlay whether or not such a region was found.
        /// </summary>
        protected void ctrPrivateRegion1_property_value_change(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.ChangedItem.Label.Equals("Current Region"))
            {
                String StrOrgVal = Convert.ToString(e.OldValue);
                m_videoDockedContorl.oGrid.PrivacyRegionDrawing.CurrentRegion = (String)e.ChangedItem.Value;
                int RegionFound = m_videoDockedContorl.oGrid.Regions.FindIndex(delegate(RegionProperties Region)
                {
                    // The old value is used to find the region because the grid has already taken
                    // the new name.
                    return Region.Name.Equals(StrOrgVal.ToString(),StringComparison.CurrentCultureIgnoreCase);
                });
                CreateGraphics().Dispose();
                if (RegionFound >= 0)
                {
                    // The name is written back only when it changed.
                    if (StrOrgVal != (String)e.ChangedItem.Value)
                    {
                        m_videoDockedContorl.oGrid.Regions[RegionFound].Name = (String)e.ChangedItem.Value;
                    }
                    // A matched region is drawn with setCanvas(true); otherwise setCanvas(false)
                    // is used.
                    m_play.bitmap = m_videoDockedContorl.setCanvas(true);
                }
                else
                {
                    m_play.bitmap = m_videoDockedContorl.setCanvas(false);
                }
                m_play.isImageSent = false;
                m_play.setDrawingtoVideo();
            }
            // Reselecting the drawing settings refreshes the grid after any edit, not only a
            // region rename.
            ctrPrivateRegion1.MyPropertyGrid.SelectedObject = m_videoDockedContorl.oGrid.PrivacyRegionDrawing;

        }

        /// <summary>
        /// Balloon tip text for the privacy checkbox; the minimum of 1 is mentioned only when
        /// privacy is being enabled.
        /// </summary>
        protected void ctrPrivateRegion1_checkboxEnablePR(bool chkEnablePR)
        {
            if (chkEnablePR)
            {
                niViewer.ShowBalloonTip(30000, "Calranex Camera UI Control", "Minimum 1 and Maximum 4 regions are allowed", ToolTipIcon.Info);
            }
            else
            {
                niViewer.ShowBalloonTip(30000, "Calranex Camera UI Control", "Maximum 4 regions are allowed", ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// Stores the privacy zones on the camera. The zones are written to XML with the grid
        /// resolution and PTZ flag, then sent with sendPRHTTPSRequest. On success the grid is
        /// cleared and filled again from the camera, so the display shows what the camera stored.
        /// On failure the camera's status message is shown when there is one. Exceptions are shown
        /// and rethrown.
        /// </summary>
        public void SavePRSettings(bool enablePR)
        {
            XMLGenerator oXMLGenerator = null;
            Configuration oConfiguration = null;
            try
            {
                oXMLGenerator = new XMLGenerator();

                m_viewerSetting.PrivacyRegionSettings.PrivacyRegionEnabled = enablePR;
                m_Action = Action.PrivacyRegion;

                // The current snap resolution and PTZ flag are passed so the generator can convert
                // grid rectangles to camera coordinates.
                oXMLGenerator.GeneratePrivacyRegionsXML(m_videoDockedContorl.oGrid.GetRectangles(), m_videoDockedContorl.oGrid.GetRegionProperties(), getXMLPath(), ViewerSettings, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH, m_videoDockedContorl.oGrid.CurrentDrawing.Resolution, PTZCompebilities);

                oConfiguration = new Configuration(ViewerSettings);
                bool status = oConfiguration.sendPRHTTPSRequest(xmlFilePath);
                if (PTZCompebilities == true)
                {
                    // The panel disabled in the save handler is enabled again whatever the result.
                    ctrPtzPrivacy1.Enabled = true;
                }
                else
                {
                    ctrPrivateRegion1.Enabled = true;
                }
                m_viewerSetting.LoginRedirectRequired = oConfiguration.LoginRedirect;
                if (status == true)
                {
                    // Layout reset and list clearing come before the reload, so stale rectangles
                    // are not kept next to the reloaded ones.
                    m_videoDockedContorl.setLayout();
                    m_videoDockedContorl.oGrid.rectangles.Clear();
                    m_videoDockedContorl.oGrid.Regions.Clear();
                    ReadNDrawXMLPrivacyRegion(m_viewerSetting, getXMLPath());
                    

                    m_play.bitmap = m_videoDockedContorl.setCanvas(false);
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();

                    niViewer.ShowBalloonTip(30000, "Calranex Camera UI Control", "Privacy Zone settings successfully stored on the camera.", System.Windows.Forms.ToolTipIcon.Info);
                    MessageBox.Show("Privacy Zone settings successfully stored on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    if (PTZCompebilities == true)
                    {
                        // For PTZ the empty check uses PTZRegions, the list the reload filled.
                        if (m_videoDockedContorl.oGrid.PTZRegions.Count > 0)
                        {
                            IsRegionNotDrawn = false;
                        }
                        else
                        {
                            IsRegionNotDrawn = true;
                        }
                    }
                    else
                    {
                        if (m_videoDockedContorl.oGrid.Regions.Count > 0)
                        {
                            IsRegionNotDrawn = false;
                        }
                        else
                        {
                            IsRegionNotDrawn = true;
                        }
                    }
                }
                else
                {
                    this.Enabled = true;
                    // A status message from the camera takes priority over the generic text;
                    // neither is shown when a login redirect is pending.
                    if ((oConfiguration.statusMessage != String.Empty) && (!m_viewerSetting.LoginRedirectRequired))
                    {
                        MessageBox.Show(oConfiguration.statusMessage, "Unable to store Privacy Zone settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (!m_viewerSetting.LoginRedirectRequired)
                    {

                        MessageBox.Show("Unable to store Privacy Zone settings on the camera.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // This overwrites the value the save handler set from validation with the camera's
                // result.
                SavePTZSatatus = status;
                width = (m_videoDockedContorl.oGrid.BITMAP_WIDTH + 300).ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.InnerException);
                throw;
            }
            finally
            {
                oXMLGenerator = null;
                oConfiguration = null;
            }
        }

        /// <summary>
        /// Enable privacy region events
        /// </summary>
        /// <param name="isEnabled"></param>
        public void enablePrivacyRegion(bool isEnabled)
        {
            // Mirrors enableMotionDetection for privacy regions: the same dual-channel guard, its
            // own one-shot flag, and getPRSubSettings for the fetch.
            m_VideoCtrlMutex.WaitOne();
            if ((m_viewerSetting.VideoSourceType >= VideoSource.dual) && m_viewerSetting.StreamSettings.Channel[0].ChannelEnabled == "1" && m_viewerSetting.StreamSettings.Channel[1].ChannelEnabled == "1")
            {
                m_VideoCtrlMutex.ReleaseMutex();
                return;
            }
            m_viewerSetting.PrivacyRegionSettings.PrivacyRegionEnabled = isEnabled;

            if (!isGetPrivacyRegionSetting)
            {
                if (isEnabled == true)
                {
                    bool getSubSettings = m_configuration.getPRSubSettings();
                    if (getSubSettings == true)
                    {
                        if (m_play != null)
                        {
                            // The same vertex-to-tile conversion as motion detection is used once
                            // the privacy sub-settings arrive.
                            m_play.doMotionDetectionVertexToTile();
                        }
                        isGetPrivacyRegionSetting = !isGetPrivacyRegionSetting;
                    }
                }
            }
            m_VideoCtrlMutex.ReleaseMutex();
        }

        /// <summary>
        /// Returns true for 1 to 4 privacy regions; unlike motion regions, all types count toward
        /// one limit of 4. Zero regions or more than 4 show an error and return false.
        /// </summary>
        private bool validatePrivacyRegions()
        {

            if (m_videoDockedContorl.oGrid.Regions.Count > 0)
            {
                if (m_videoDockedContorl.oGrid.Regions.Count > 4)
                {
                    MessageBox.Show("Maximum 4 regions allowed", "Save Privacy Zone", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                    return true;
            }
            else
            {
                MessageBox.Show("Uncheck the Enable Privacy Region checkbox or create at least one region to Enable Privacy Region", "Save Privacy Zone", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// To set color scheme of privacy region
        /// </summary>
        /// <param name="sender"></param>
        protected void ctrPrivateRegion1_Combo_value_change(RegionColor sender)
        {
            // The new colour is stored on the drawing settings and copied to each region, indexed
            // by the parallel rectangles list.
            m_videoDockedContorl.oGrid.PrivacyRegionDrawing.RegionColors = sender;
            for (int i = 0; i < m_videoDockedContorl.oGrid.rectangles.Count; i++)
            {
                m_videoDockedContorl.oGrid.Regions[i].Color = m_videoDockedContorl.oGrid.PrivacyRegionDrawing.RegionColors;
            }
            if (PTZCompebilities == true)
            {
                // PTZ zones live in their own lists, so they are recoloured separately when any
                // exist.
                if (m_videoDockedContorl.oGrid.PTZrectangles != null && m_videoDockedContorl.oGrid.PTZrectangles.Count > 0)
                {
                    for (int i = 0; i < m_videoDockedContorl.oGrid.PTZrectangles.Count; i++)
                    {
                        m_videoDockedContorl.oGrid.PTZRegions[i].Color = m_videoDockedContorl.oGrid.PrivacyRegionDrawing.RegionColors;
                    }
                }
            }
            CreateGraphics().Dispose();
            // The overlay is redrawn so the new colour shows at once.
            m_play.bitmap = m_videoDockedContorl.setCanvas(false);
            m_play.isImageSent = false;
            m_play.setDrawingtoVideo();
        }

        public void setPTZSettings(bool enablePTZ)
        {
           
        }

        /// <summary>
        /// To set volume/mute/unmute the playback speakers
        /// </summary>
        /// <param name="value"></param>
        public void setVolume(int value,int min, int max)
        {
            // Maps a slider value to a player volume on a log scale. logBase shifts the range so
            // that value == min gives log10(1) = 0, and the fraction is therefore 0 at min and 1
            // at max. For min 0, max 100 and value 10, the fraction is log10(11)/log10(101) ≈ 0.52
            // of the way from minVolume to maxVolume.
            m_VideoCtrlMutex.WaitOne();
            int ntempVolume = 0;
            // Setting the audio volume.
            //Convert value to dB between minVolume and maxVolume
            if (m_viewerSetting.StreamSettings.Channel[0].AudioEnabled == "1")
            {
                double volumeFraction;
                double logBase = 1 - min;
                volumeFraction = Math.Log10(value + logBase) / Math.Log10(max + logBase);
                ntempVolume = (int)(minVolume + volumeFraction * (maxVolume - minVolume));
                currentVolume = ntempVolume;
                if (m_play != null)
                {
                    m_play.setVolume(ntempVolume);
                }
            }
            // With both channels enabled the same value is computed and sent twice.
            if (m_viewerSetting.StreamSettings.Channel[1].AudioEnabled == "1")
            {
                double volumeFraction;
                double logBase = 1 - min;
                volumeFraction = Math.Log10(value + logBase) / Math.Log10(max + logBase);
                ntempVolume = (int)(minVolume + volumeFraction * (maxVolume - minVolume));
                currentVolume = ntempVolume;
                if (m_play != null)
                {
                    m_play.setVolume(ntempVolume);
                }
            }

            // The lock is released only at the end, after the player volume has been set.
            m_VideoCtrlMutex.ReleaseMutex();    
        }

        public void setVolume(int value)
        {
            MessageBox.Show("Viewer::setVolume is deprecated. Call Viewer::_setVolume() instead.");
        }

        public bool IsMicrophoneAttached()
        {
            // A new capturer is made just for the check, so this works whether or not talk-back is
            // running.
            SoundCapturer soundCapturer = new SoundCapturer();
            return soundCapturer.IsMicrophoneAttached();
        }

        /// <summary>
        /// To start Taklking.Called when talk button is pressed.
        /// </summary>
        /// <returns></returns>
        public bool startMic()
        {
            // Starts talk-back only when a player exists and no capture is running; otherwise it
            // returns false and changes nothing.
            m_VideoCtrlMutex.WaitOne();
            if (m_play != null && m_soundCap == null)
            {
                m_soundCap = new SoundCapturer();

                // Channel ID 1 uses the first channel's audio settings (index 0); any other ID
                // uses the second.
                int ChennalID = m_viewerSetting.VideoChannelID;
                if (ChennalID == 1)
                {
                    setInboundAudioSettings(0);
                }
                else
                {
                    setInboundAudioSettings(1);
                }

                // Audio is sent to the camera's IP address. A start that throws gives the lock
                // back; stopMic still stops what of the capture did start.
                try
                {
                    m_soundCap.Start(m_viewerSetting.IP);
                }
                catch
                {
                    m_VideoCtrlMutex.ReleaseMutex();
                    throw;
                }

                m_VideoCtrlMutex.ReleaseMutex();
                return true;
            }
            m_VideoCtrlMutex.ReleaseMutex();
            return false;
        }


        /// <summary>
        /// Copies a channel's audio format to m_soundCap, which must already exist; startMic
        /// creates it first. Compression type code "10" selects two channels and any other value
        /// one.
        /// </summary>
        public void setInboundAudioSettings(int ChennalID)
        {
            if(m_viewerSetting.StreamSettings.Channel[ChennalID].AudioCompressionType == "10")
            {
                m_soundCap.Channels = 2;
            }
            else
	        {
                m_soundCap.Channels = 1;
	        }

            // The rate is stored in kilohertz, so "8" gives 8000 samples per second. An empty
            // string keeps the capturer's own rate, and a non-numeric value makes Convert.ToInt32
            // throw.
            if (m_viewerSetting.StreamSettings.Channel[ChennalID].AudioSamplingRate != "")
            {
                int sampling_rate = Convert.ToInt32(m_viewerSetting.StreamSettings.Channel[ChennalID].AudioSamplingRate);
                //Convert to hertz from Kilohertz
                m_soundCap.SamplesPerSecond = sampling_rate * 1000;
            }
        }

        /// <summary>
        /// To stop talking.Called when talk button released
        /// </summary>
        /// <returns></returns>
        public bool stopMic()
        {
            // Stops talk-back and clears m_soundCap so startMic can create a new capturer. It
            // returns true whenever a player exists, even if nothing was capturing.
            m_VideoCtrlMutex.WaitOne();
            if (m_play != null)
            {
                if (m_soundCap != null)
                {

                    // Stop is called only while a microphone is still attached, but the reference
                    // is cleared either way.
                    if (m_soundCap.IsMicrophoneAttached())
                    {
                        m_soundCap.Stop();
                    }
                    m_soundCap = null;
                }
                m_VideoCtrlMutex.ReleaseMutex();
                return true;
            }
            // Without a player the capturer is left as it is and false is returned.
            m_VideoCtrlMutex.ReleaseMutex();
            return false;
        }
    }//viewer class
}//nmspace dxplay
