/*
 * Captures still frames from the playing camera stream, toggles ffdshow flip and mirror, and
 * switches the control between motion-detection and focus/zoom region editing. Most methods that
 * touch m_play hold m_VideoCtrlMutex, and the snapshot methods turn video off with setVideo(false)
 * for non-fisheye cameras and back on before they return. Region settings come from the camera as
 * XML through Configuration. They are turned into RegionProperties and Rectangles, flipped
 * vertically, mapped with Common.setCordinatesToPicture and pushed into
 * m_videoDockedContorl.oGrid. setScreen sets m_Action before it calls getXMLPath, because
 * getXMLPath picks its temp file from m_Action.
 */
namespace DxPlay
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using Microsoft.DirectX.DirectSound;

    using DxPlay.Business;
    using DxPlay.Repository;
    using DxPlay.Properties;
    using FFDShowAPI;

    #endregion

    public partial class Viewer : UserControl, IObjectSafety
    {
        #region Public Methods

        /// <summary>
        /// Grabs frames until four are accepted. The first accepted file's size becomes the
        /// baseline, and the first later frame with a larger file wins at once. If none wins, the
        /// last accepted frame is used. Example: sizes 50,000 then 48,000 then 52,000 bytes give a
        /// 50,000 baseline, add 48,000 to ImageList, then pick 52,000 and stop. The winning frame
        /// is not added to ImageList. Errors are shown in a message box and are not rethrown.
        /// </summary>
        public void takeSnapMD()
        {

            DebugLog.generateLog("Viewer::takeSnapMD()", "BEGIN");
            // Start is the reference for both elapsed-time log lines below.
            DateTime Start = DateTime.Now;

            long filesize = 0;
            int count_error = 0;
            string seleted_img_path = "";
            List<FileInfo> ImageList = new List<FileInfo>();
            SnapWindow sw;
            try
            {
                // The wait is inside the try, so both the normal path and the catch must release
                // the mutex exactly once.
                m_VideoCtrlMutex.WaitOne();

                //deleting tempImages
                if (System.IO.Directory.Exists(System.IO.Path.GetTempPath() + "\\CameraTempImages"))
                {
                    // The true argument removes the folder's files and subfolders as well. Without
                    // it, Delete throws on a non-empty folder and the catch reports a failed
                    // snapshot.
                    System.IO.Directory.Delete(System.IO.Path.GetTempPath() + "\\CameraTempImages", true);
                }

                if (m_play != null)
                {
                    //Stop detection while taking snap
                    if (!m_configuration.IsFishEyeCamera)
                    {
                        // Fisheye cameras keep playing while frames are grabbed.
                        setVideo(false);
                    }
                    string img_path;

                    ImageList = new List<FileInfo>();

                    // This counts accepted frames, not attempts. A wrong-sized frame on a
                    // non-fisheye camera takes back the increment, so the loop keeps grabbing
                    // until four frames match, one wins early or six frames were rejected.
                    for (int i = 0; i < 4; i++)
                    {
                        // takeSnapshot returns a file path. That file's byte length is the only
                        // quality measure used to rank frames.
                        img_path = m_play.takeSnapshot();
                        FileInfo img_file_info = new FileInfo(img_path);

                        // The using block disposes the Image. Image.FromFile keeps the file locked
                        // until then.
                        using (Image image = Image.FromFile(img_file_info.FullName))
                        {
                            // In the normal panorama fisheye view only the width must match.
                            // Fisheye cameras in other views fall through to the else branch and
                            // need both dimensions to match.
                            if (m_configuration.IsFishEyeCamera &&
                                m_viewerSetting.DewarpLibrarySettings.FisheyeView == FisheyeViews.NORMAL_PANORAMA)
                            {
                                if (image.Width == m_viewerSetting.VideoWidth)
                                {
                                    // A filesize of 0 means no baseline yet. A zero-byte file
                                    // would therefore leave it at 0, and the next accepted frame
                                    // would become the baseline instead.
                                    if (filesize == 0)
                                    {
                                        filesize = img_file_info.Length;
                                    }
                                    else
                                    {
                                        if (img_file_info.Length > filesize)
                                        {
                                            seleted_img_path = img_file_info.FullName;
                                            // Breaking here skips ImageList.Add, so the winning
                                            // frame is referenced only through seleted_img_path.
                                            break;
                                        }
                                    }
                                    // Accepted frames that are not larger than the baseline are
                                    // kept only as the fallback choice.
                                    ImageList.Add(img_file_info);
                                }
                            }
                            else
                            {
                                // Frames of any other size are rejected. This branch is the only
                                // one that retries a slot, so a panorama fisheye loop ends after
                                // exactly four grabs.
                                if (image.Height == m_viewerSetting.VideoHeight &&
                                       image.Width == m_viewerSetting.VideoWidth)
                                {
                                    if (filesize == 0)
                                    {
                                        filesize = img_file_info.Length;
                                    }
                                    else
                                    {
                                        if (img_file_info.Length > filesize)
                                        {
                                            seleted_img_path = img_file_info.FullName;
                                            break;
                                        }
                                    }
                                    ImageList.Add(img_file_info);
                                }
                                else
                                {
                                    // Retries the same slot, at most six times in all, as
                                    // takeSnapMD_Old does.
                                    i = i - 1;
                                    // count_error counts rejected frames across the whole call,
                                    // not per slot.
                                    count_error += 1;
                                    if (count_error >= 6)
                                    {
                                        break;
                                    }
                                }
                            }
                            image.Dispose();
                        }

                        img_file_info = null;
                    }

                    {
                        // This block runs whenever m_play is not null, even if every frame was
                        // rejected.
                        DateTime img_count_check = DateTime.Now;
                        TimeSpan ts_img_check = img_count_check - Start;
                        DebugLog.generateLog("Viewer::takeSnapMD()", "Snapshot Ready Time Span: " + ts_img_check.TotalMilliseconds.ToString());

                        // With no frame accepted, ImageList is empty and index -1 throws. The
                        // catch turns that into the "Unable to take snapshot" message.
                        if (seleted_img_path == "")
                        {
                            DebugLog.generateLog("Viewer::takeSnapMD()", "Forcefully select img path");
                            seleted_img_path = ImageList[ImageList.Count - 1].FullName;
                        }
                        DebugLog.generateLog("Viewer::takeSnapMD()", "seleted_img_path: " + seleted_img_path);



                        // SnapWindow is shown modelessly, so the method goes on to resume video
                        // and release the mutex while the window stays open.
                        sw = new SnapWindow(seleted_img_path, currentStream, m_viewerSetting);
                        sw.Show();

                        DateTime snap_dialog_show = DateTime.Now;
                        TimeSpan ts_img_dialog_check = snap_dialog_show - Start;
                        DebugLog.generateLog("Viewer::takeSnapMD()", "Snapshot Time Span With Snap shot Window: " + ts_img_dialog_check.TotalMilliseconds.ToString());
                    }
                }

                // Runs only when nothing above threw; the catch block does the same.
                if (!m_configuration.IsFishEyeCamera)
                {
                    // Video is resumed before the mutex is released, so another caller that takes
                    // the mutex finds the stream already playing.
                    setVideo(true);
                }
                m_VideoCtrlMutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                sw = null;
                ImageList = null;
                seleted_img_path = null;

                DebugLog.generateLog("Viewer::takeSnapMD()", "Error takeSnapshot" + ex.Message);
                // Recovery mirrors the normal path: resume video for non-fisheye cameras, then
                // release the mutex.
                if (!m_configuration.IsFishEyeCamera)
                {
                    setVideo(true);
                }
                m_VideoCtrlMutex.ReleaseMutex();
                // The dialog appears only after the mutex is released, so other camera calls are
                // not blocked while it is open.
                MessageBox.Show("Unable to take snapshot !");
            }
            finally
            {
                sw = null;
                ImageList = null;
                seleted_img_path = null;
            }


            // Logged on both paths, because the catch does not rethrow.
            DebugLog.generateLog("Viewer::takeSnapMD()", "END");
        }

        /// <summary>
        /// Keeps the frame with the largest file seen, deletes the other recorded snapshot files
        /// and rethrows any error. Its log lines use the takeSnapMD name. A frame no larger than
        /// the best so far just advances i. For fisheye cameras each larger frame retries the same
        /// slot, so the loop ends after four frames that are not larger or six larger ones.
        /// Example: fisheye sizes 40k, 45k, 43k keep slot 0 twice, then move on with p pointing at
        /// 45k.
        /// </summary>
        public void takeSnapMD_Old()
        {
            DebugLog.generateLog("Viewer::takeSnapMD()", "BEGIN");

            DateTime start = DateTime.Now;

            // Unlike takeSnapMD, the mutex is taken before the try, so the catch only runs while
            // the mutex is held.
            m_VideoCtrlMutex.WaitOne();
            try
            {
                if (m_play != null)
                {
                    //Stop detection while taking snap
                    if (!m_configuration.IsFishEyeCamera)
                    {
                        setVideo(false);
                        // Waits 180 ms after switching video off, before the temp folder is
                        // cleared and the first frame is grabbed.
                        System.Threading.Thread.Sleep(180);
                    }

                    // Only slots 0 to 3 are written, since i stays below 4. The remaining slots
                    // stay null and the cleanup loop skips them.
                    string[] screenShot = new string[10];
                    long FileSize = 0;
                    // ffd is created lazily here, the same way as in flipVideo and mirrorVideo.
                    if (ffd == null)
                    {
                        ffd = setFFDShowInstance();
                    }

                    string p = string.Empty;

                    //deleting tempImages
                    if (System.IO.Directory.Exists(System.IO.Path.GetTempPath() + "\\CameraTempImages"))
                    {
                        System.IO.Directory.Delete(System.IO.Path.GetTempPath() + "\\CameraTempImages", true);
                    }

                    int count_error = 0;



                    // A retried slot is overwritten, so screenShot keeps only the last path stored
                    // in each slot.
                    for (int i = 0; i < 4; i++)
                    {
                        screenShot[i] = m_play.takeSnapshot();
                        FileInfo file = new FileInfo(screenShot[i]);
                        // The size is read before the image is opened. The dimensions are checked
                        // only when this size beats the current best.
                        long ImgSize = file.Length;

                        using (Image img = Image.FromFile(screenShot[i]))
                        {
                            if (FileSize < ImgSize)
                            {
                                if (m_configuration.IsFishEyeCamera)
                                {
                                    FileSize = ImgSize;
                                    p = screenShot[i];
                                    i = i - 1;
                                    count_error += 1;
                                }
                                else if ((m_viewerSetting.VideoWidth == img.Width && m_viewerSetting.VideoHeight == img.Height))
                                {
                                    // A correctly sized non-fisheye frame becomes the new best and
                                    // advances the slot. A smaller frame never replaces it.
                                    FileSize = ImgSize;
                                    p = screenShot[i];
                                }
                                else
                                {
                                    i = i - 1;
                                    count_error += 1;
                                }
                            }
                        }

                        // Six retries end the loop even if fewer than four slots were filled.
                        if (count_error >= 6)
                        {
                            break;
                        }
                    }

                    // No frame was chosen. The mutex is released and video is switched back on before
                    // the early return.
                    if (p == "" || p == null)
                    {
                        // This path releases the mutex before resuming video, the reverse of
                        // takeSnapMD, and it skips the END log line.
                        m_VideoCtrlMutex.ReleaseMutex();
                        if (!m_configuration.IsFishEyeCamera)
                        {
                            setVideo(true);
                        }
                        return;
                    }
                    else
                    {
                        // p is the largest accepted frame. It is excluded from the deletion below
                        // because SnapWindow displays it.
                        SnapWindow sw = new SnapWindow(p, currentStream, m_viewerSetting);
                        sw.Show();

                        DateTime end = DateTime.Now;
                        TimeSpan ts = end - start;
                        DebugLog.generateLog("Viewer::takeSnapMD()", "Snapshot Time Span: " + ts.TotalMilliseconds.ToString());

                        for (int j = 0; j < screenShot.Length; j++)
                        {
                            // Removes every other path still recorded in the array. Files from
                            // overwritten slots are not in the array and stay on disk.
                            if (screenShot[j] != "" && screenShot[j] != null && screenShot[j].ToString() != p
                                && System.IO.File.Exists(screenShot[j]))
                            {
                                System.IO.File.Delete(screenShot[j]);
                            }
                        }

                        DateTime end2 = DateTime.Now;
                        TimeSpan ts2 = end2 - start;
                        DebugLog.generateLog("Viewer::takeSnapMD()", "Delete Snapshot Time Span: " + ts2.TotalMilliseconds.ToString());
                    }
                }
            }
            catch
            {
                // An unreadable or missing snapshot file must not leave the mutex held or the
                // video switched off.
                m_VideoCtrlMutex.ReleaseMutex();
                if (!m_configuration.IsFishEyeCamera)
                {
                    setVideo(true);
                }
                // A bare throw rethrows the original exception with its stack, so the caller sees
                // the real failure.
                throw;
            }
            m_VideoCtrlMutex.ReleaseMutex();

            if (!m_configuration.IsFishEyeCamera)
            {
                setVideo(true);
            }
            DebugLog.generateLog("Viewer::takeSnapMD()", "END");
        }

        /// <summary>
        /// Shared path: getXMLPath and initializeRegionDetection set it, and setPartialFocusZoom
        /// reads it.
        /// </summary>
        public string xmlFilePath { get; set; }
        /// <summary>
        /// Builds the temp-folder XML path for the current m_Action from the file names in
        /// Settings. For Action.General, or when nothing is playing, it returns whatever
        /// xmlFilePath already held, which is null if it was never set.
        /// </summary>
        public string getXMLPath()
        {
            m_VideoCtrlMutex.WaitOne();
            if (m_play != null && m_Action != Action.General)
            {
                if (m_Action == Action.MotionDetection)
                {
                    xmlFilePath = Path.GetTempPath() + Path.DirectorySeparatorChar + Settings.Default.StoredXMLFileName;
                }
                else if (m_Action == Action.PrivacyRegion)
                {
                    xmlFilePath = Path.GetTempPath() + Path.DirectorySeparatorChar + Settings.Default.StoredPRXMLFileName;
                }
                else if (m_Action == Action.CameraSetting)
                {
                    xmlFilePath = Path.GetTempPath() + Path.DirectorySeparatorChar + Settings.Default.StoredCSXMLFileName;
                }
                else if (m_Action == Action.PatrolSetting)
                {
                    xmlFilePath = Path.GetTempPath() + Path.DirectorySeparatorChar + Settings.Default.StoredPTXMLFileName;
                }
            }
            m_VideoCtrlMutex.ReleaseMutex();
            return xmlFilePath;
        }

        /// <summary>
        /// Takes a snapshot, sets xmlFilePath to the motion-detection file and opens the region
        /// window on the snapshot. The path is set before the empty-snapshot check, so it is
        /// updated even when the snapshot fails.
        /// </summary>
        public void initializeRegionDetection()
        {
            // The mutex covers the temp-folder deletion, the snapshot and the window creation, so
            // no other camera call interleaves with them.
            m_VideoCtrlMutex.WaitOne();
            if (m_play != null)
            {
                //deleting tempImages
                if (System.IO.Directory.Exists(System.IO.Path.GetTempPath() + "\\CameraTempImages"))
                {
                    System.IO.Directory.Delete(System.IO.Path.GetTempPath() + "\\CameraTempImages", true);
                }

                // An empty or null path means no frame was captured. The early return still
                // releases the mutex.
                string screenShot = m_play.takeSnapshot();
                xmlFilePath = Path.GetTempPath() + Path.DirectorySeparatorChar + Settings.Default.StoredXMLFileName;
                if (screenShot == "" || screenShot == null)
                {
                    m_VideoCtrlMutex.ReleaseMutex();
                    return;
                }
                // RegionWindow gets both the frame and the motion-detection XML path, so regions
                // drawn there relate to this snapshot.
                new RegionWindow(screenShot, xmlFilePath, m_viewerSetting).Show();
            }
            m_VideoCtrlMutex.ReleaseMutex();
        }

        /// <summary>
        /// Toggles isFlipped and sends the new state through setFFDFlip. isFlipped therefore
        /// records the last state sent, which restore later resets.
        /// </summary>
        public void flipVideo()
        {
            if (ffd == null)
            {
                ffd = setFFDShowInstance();
            }

            if (isFlipped)
            {
                isFlipped = false;
            }
            else
            {
                isFlipped = true;
            }
            setFFDFlip(isFlipped);
        }

        /// <summary>
        /// Mirror counterpart of flipVideo. isMirror tracks the last state passed to setFFDMirror.
        /// </summary>
        public void mirrorVideo()
        {
            if (ffd == null)
            {
                ffd = setFFDShowInstance();
            }

            if (isMirror)
            {
                isMirror = false;
            }
            else
            {
                isMirror = true;
            }
            setFFDMirror(isMirror);
        }

        /// <summary>
        /// Sets IsZoom only when a stream is playing and the viewer is not fullscreen. Otherwise
        /// the call does nothing. The three sibling methods below follow the same rule.
        /// </summary>
        public void enableZoom()
        {
            if (m_play != null)
            {
                if (m_viewerSetting == null)
                {
                    return;
                }
                if (!m_viewerSetting.IsFullscreen)
                {
                    m_viewerSetting.IsZoom = true;
                }
            }
        }

        public void disableZoom()
        {
            if (m_play != null)
            {
                if (m_viewerSetting == null)
                {
                    return;
                }
                if (!m_viewerSetting.IsFullscreen)
                {
                    m_viewerSetting.IsZoom = false;
                }
            }
        }

        public void enablePanTilt()
        {
            if (m_play != null)
            {
                if (m_viewerSetting == null)
                {
                    return;
                }
                if (!m_viewerSetting.IsFullscreen)
                {
                    m_viewerSetting.IsPanTilt = true;
                }
            }
        }

        public void disablePanTilt()
        {
            if (m_play != null)
            {
                if (m_viewerSetting == null)
                {
                    return;
                }
                if (!m_viewerSetting.IsFullscreen)
                {
                    m_viewerSetting.IsPanTilt = false;
                }
            }
        }

        /// <summary>
        /// Under the mutex, clears zoom and pan-tilt and optionally resets size, location and the
        /// motion-detection screen. It then restores the player. The flip and mirror reset happens
        /// after the mutex is released, and each filter is sent only when it is on.
        /// </summary>
        public void restore(bool SetViewer)
        {
            m_VideoCtrlMutex.WaitOne();
            disableZoom();
            disablePanTilt();

            if (SetViewer)
            {
                setViewerSize();
                setViewerLocation();
                // setScreen(false) leaves motion-detection mode and shrinks the control unless
                // general mode is active.
                setScreen(false);
            }

            if (m_play != null)
            {
                m_play.restore();
            }
            m_VideoCtrlMutex.ReleaseMutex();

            if (ffd == null)
            {
                ffd = setFFDShowInstance();
            }

            if (isFlipped)
            {
                setFFDFlip(false);
                isFlipped = false;
            }
            if (isMirror)
            {
                setFFDMirror(false);
                isMirror = false;
            }
        }

        #region Zoom and Focus
        #region Move Zoom and Focus

        /// <summary>
        /// The m_viewerSetting parameter shadows the field of the same name. If the camera reports
        /// a focus region, its corners are read from coordinate entries 0 and 2. Example:
        /// VideoHeight 1080, corners (100,900) and (500,600) become y 180 and y1 480, giving a
        /// 400x300 rectangle at (100,180) before mapping. It returns the camera flag even when the
        /// rectangle is empty and nothing is drawn.
        /// </summary>
        public bool setRegionFocusZoom(ViewerSetting m_viewerSetting, string xml)
        {
            List<RegionProperties> regions;
            List<Rectangle> rectangles;
            RegionProperties rp;
            bool isFocusRegionSet = false;
            XmlDocument doc;
            try
            {
                regions = new List<RegionProperties>();
                rectangles = new List<Rectangle>();

                // A single default inclusion region carries the focus rectangle, using the docked
                // control's default sensitivity and threshold.
                rp = new RegionProperties(m_videoDockedContorl.oGrid.CheckDuplicates);
                rp.Name = "Region 1";
                rp.RegionType = VideoRegionType.Inclusion;
                rp.IsActive = true;
                rp.Sensitivity = m_videoDockedContorl.RESTORE_DEFAULT_SENSITIVITY;
                rp.Threshold = m_videoDockedContorl.RESTORE_DEFAULT_THRESHHOLD;

                regions.Add(rp);


                doc = new XmlDocument();
                doc.LoadXml(xml);
                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", doc.InnerXml);
                XmlNodeList motLensResponses = doc.GetElementsByTagName("MotLensResponse");
                // The fourth child of the first MotLensResponse holds the flag, and any non-zero
                // number counts as set. A missing node or non-numeric text throws, and the catch
                // rethrows it.
                isFocusRegionSet = Convert.ToInt32(motLensResponses[0].ChildNodes[3].InnerText) != 0;

                if (isFocusRegionSet)
                {
                    XmlNodeList XML_FocusRegionCoordinatesEntry = doc.GetElementsByTagName("FocusRegionCoordinatesEntry");

                    int x = 0, y = 0, x1 = 0, y1 = 0, width = 0, height = 0;

                    x = Convert.ToInt32(XML_FocusRegionCoordinatesEntry[0].ChildNodes[0].InnerText);
                    y = Convert.ToInt32(XML_FocusRegionCoordinatesEntry[0].ChildNodes[1].InnerText);

                    x1 = Convert.ToInt32(XML_FocusRegionCoordinatesEntry[2].ChildNodes[0].InnerText);
                    y1 = Convert.ToInt32(XML_FocusRegionCoordinatesEntry[2].ChildNodes[1].InnerText);

                    //cordinates flip vertically
                    y1 = m_viewerSetting.VideoHeight - y1;
                    y = m_viewerSetting.VideoHeight - y;

                    width = x1 - x;
                    height = y1 - y;

                    // A zero width or height skips drawing, so the grid keeps whatever it held
                    // before.
                    if (height != 0 && width != 0)
                    {
                        Rectangle r = new Rectangle();
                        r.Location = new Point(x, y);
                        r.Size = new Size(width, height);

                        r = Common.setCordinatesToPicture(r, m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);

                        rectangles.Add(r);

                        // The region's location stays in camera coordinates, while the rectangle
                        // added to the grid is in picture coordinates.
                        regions[0].Location = new Point(x, y);

                        m_videoDockedContorl.oGrid.SetRectangles(rectangles);
                        m_videoDockedContorl.oGrid.SetRegions(regions);
                    }
                }

                return isFocusRegionSet;
            }
            catch (Exception)
            {
                throw;
            }
            finally {
                regions = null;
                rectangles=null;
                rectangles=null;
                doc = null;
            }
        }
        /// <summary>
        /// Asks the camera for its capabilities and copies each support flag only when the query
        /// succeeds. On failure the previous values stay.
        /// </summary>
        public bool getFocusZoomCompebilities()
        {
            DebugLog.generateLog("Viewer::getFocusZoomCompebilities", "Begin");
            bool IsValid = false;

            IsValid = m_configuration.getCameraCapabilities();
            if (IsValid)
            {
                zoomCompebilities = m_configuration.IsMotorizedFocusZoomSupported != 0;
                panCompebilities = m_configuration.IsPTZSupported != 0;
                isAutoFocusSupported = m_configuration.isAutoFocusSupported != 0;
                isFullAutoFocusSupported = m_configuration.isFullAutoFocusSupported != 0;
                IsFisheyeCamera = m_configuration.IsFishEyeCamera;
                PTZCompebilities = m_configuration.IsTruePTZSupported != 0;
            }
            DebugLog.generateLog("Viewer::getFocusZoomCompebilities", "Status-" + IsValid);
            DebugLog.generateLog("Viewer::getFocusZoomCompebilities", "END");

            return IsValid;
        }

        /// <summary>
        /// Enabling switches the docked control into focus/zoom mode. It clears the grid, hides the
        /// other setting panels, loads the lens settings and draws the focus region. Disabling
        /// clears the overlay bitmap and leaves the context menu in place while general mode still
        /// needs it.
        /// </summary>
        public void setPartialFocusZoom(bool EnableFocusZoom)
        {
            if (EnableFocusZoom)
            {
                if (m_play != null)
                {
                    m_play.isSettingsEnabled = true;
                }
                m_videoDockedContorl.setLayout();
                m_videoDockedContorl.oGrid.Regions.Clear();
                m_videoDockedContorl.oGrid.rectangles.Clear();
                m_videoDockedContorl.isFocusZoom = true;
                m_videoDockedContorl.isMotionDetection = false;
                m_videoDockedContorl.isGeneral = false;
                m_videoDockedContorl.isPrivacyRegion = false;

                // Undraw existing Grid from display
                m_videoDockedContorl.oGrid.CurrentDrawing.DrawGrid = false;

                // Disable Motion Detection Window from viewing
                this.ctrMotionDetection1.Visible = false;

                // Disable Privacy Region from Viewing
                this.ctrPrivateRegion1.Visible = false;

                //disable ptz Trip Wires
                this.ctrPtzPrivacy1.Visible = false;

                //disable general settings
                ctrGeneral1.Visible = false;
                m_videoDockedContorl.isCustomCameraSettings = false;
                m_videoDockedContorl.IsRectangleDraw = false;

                // ReadFocusZoomXML sets isSpecificRegion as a side effect, so the check below sees
                // the camera's current value. It must run before that check.
                setRegionFocusZoom(m_viewerSetting, ReadFocusZoomXML(xmlFilePath));

                //Enable Context menu - for right click saving options
                if (isSpecificRegion)
                {
                    m_videoDockedContorl.ContextMenuStrip = m_videoDockedContorl.cmRegionDrawMenu;
                    m_videoDockedContorl.isSpecifiedRegion = true;

                    if (m_play != null)
                    {
                        // The overlay bitmap is swapped by setting bitmap, resetting isImageSent
                        // and calling setDrawingtoVideo. Every overlay change in this file uses
                        // this sequence.
                        m_play.bitmap = m_videoDockedContorl.setCanvas(false);
                        m_play.isImageSent = false;
                        m_play.setDrawingtoVideo();
                    }
                }
                else
                {
                    m_videoDockedContorl.isSpecifiedRegion = false;
                }
            }
            else
            {
                m_videoDockedContorl.isFocusZoom = false;
                if (m_play != null)
                {
                    m_play.isSettingsEnabled = false;
                    m_play.bitmap = null;
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                }
                if (!m_videoDockedContorl.isGeneral)
                {
                    m_videoDockedContorl.ContextMenuStrip = null;
                }
            }

        }

        /// <summary>
        /// Fetches the motorized lens XML, sets isSpecificRegion from the fourth child of
        /// MotLensResponse and returns the XML. After the error dialog for an empty reply, LoadXml
        /// still runs and throws. There is no catch, so the exception reaches the caller.
        /// </summary>
        public string ReadFocusZoomXML(string XMLFilePath)
        {

            Configuration configuration;
            XmlDocument xmlDoc;
            try
            {
                configuration = new Configuration(m_viewerSetting);
                string curMLS = configuration.getMotorizedLensSetting();

                if (string.IsNullOrEmpty(curMLS))
                {
                    System.Windows.Forms.MessageBox.Show("Error in retrieving MotorizedLens Setting from camera.", "Error");
                }

                xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(curMLS);

                XmlNodeList motLensResponses = xmlDoc.GetElementsByTagName("MotLensResponse");
                isSpecificRegion = Convert.ToInt32(motLensResponses[0].ChildNodes[3].InnerText) != 0;

                return curMLS;
            }
            finally
            {
                xmlDoc = null;
                configuration = null;
            }
        }

        /// <summary>
        /// Function to handle check/uncheck actions taken by user for "specified region" checkbox
        /// </summary>
        public void SpecifyRegionCheckboxChange(bool chkChecked)
        {
            // Based on action taken, enable/disable drawing action
            if (chkChecked)
            {
                // Turning the option on gives the video a drawing canvas and the save context
                // menu. Turning it off removes both.
                m_videoDockedContorl.isSpecifiedRegion = true;
                if (m_play != null)
                {
                    m_play.bitmap = m_videoDockedContorl.setCanvas(false);
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                }
                m_videoDockedContorl.ContextMenuStrip = m_videoDockedContorl.cmRegionDrawMenu;
            }
            else
            {
                m_videoDockedContorl.isSpecifiedRegion = false;
                if (m_play != null)
                {
                    m_play.bitmap = null;
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                }
                m_videoDockedContorl.ContextMenuStrip = null;
            }
        }

        /// <summary>
        /// Needs exactly one drawn rectangle. The rectangle is mapped back to camera coordinates
        /// and sent as a focus request. isSpecifiedRegion is set to true even when the request
        /// fails or no rectangle exists.
        /// </summary>
        public bool AutoFocusWithSpecifiedRegion()
        {
            m_videoDockedContorl.isSpecifiedRegion = true;
            List<Rectangle> rtRectangles = m_videoDockedContorl.oGrid.GetRectangles();

            if (rtRectangles.Count == 1)
            {
                Rectangle rcFocusZoom = Common.setCordinatesToCamera(rtRectangles[0], m_viewerSetting,
                                        m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);

                if (setFocusAndZoom(4, 2, "0", rcFocusZoom))
                {
                    return true;
                }
                else
                {
                    // setFocusAndZoom has just copied LoginRedirectRequired from the camera reply,
                    // so no error box is shown when a login redirect is pending.
                    if (!m_viewerSetting.LoginRedirectRequired)
                    {
                        System.Windows.Forms.MessageBox.Show("Unable to set specific region !", "Auto Focus - Specify Region", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
            }
            else
            {
                // Show Error Message
                System.Windows.Forms.MessageBox.Show("Draw Specific Region First!", "Auto Focus - Specify Region", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Function to send a focus and zoom request for the given region to the camera
        /// </summary>
        public bool setFocusAndZoom(int Type, int Param1, string Param2, System.Drawing.Rectangle rcFZ)
        {
            try
            {
                //Complete MLSetting settings
                System.String XMLfilePath;
                XMLGenerator generator = new XMLGenerator();
                // The file name is fixed, so each call overwrites the previous request file before
                // it is sent.
                XMLfilePath = Path.GetTempPath() + Path.DirectorySeparatorChar + "MotorizedLensSetting.xml";
                generator.GenerateMotionZoomXML(Type, Param1, Param2, rcFZ, XMLfilePath, m_viewerSetting, true);
                Configuration configuration = new Configuration(m_viewerSetting);
                bool isFocusSet = configuration.sendFocusRequest(XMLfilePath);
                // The redirect flag is read after sendFocusRequest, so it reflects this request's
                // response.
                m_viewerSetting.LoginRedirectRequired = configuration.LoginRedirect;
                return isFocusSet;

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        #region Motion Detection Window
        /// <summary>
        /// Function to setMotionDetectionWindow 
        /// </summary>
        public void setMotionWindow(bool isEnabled)
        {
            try
            {
                setScreen(isEnabled);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Function to enable/ disable motion detection drawing functionality
        /// </summary>
        public void setMotionDetectionDrawing(bool enableMotionDetection)
        {
            if (enableMotionDetection)
            {
                m_videoDockedContorl.isMotionDetection = true;
                m_videoDockedContorl.isFocusZoom = false;

            }
            else
            {
                m_videoDockedContorl.isMotionDetection = false;

            }
        }

        /// <summary>
        /// Function to Read XML File mentioning Motion Detection Regions and Draw those Regions
        /// </summary>
        public void ReadNDrawXMLRegion(ViewerSetting m_viewerSetting, string XMLFilePath)
        {
            try
            {
                // The grid's regions are cleared first, so a failure later still leaves them
                // empty.
                m_videoDockedContorl.oGrid.Regions.Clear();

                List<RegionProperties> regions = new List<RegionProperties>();
                List<Rectangle> rectangles = new List<Rectangle>();

                Configuration configuration = new Configuration(m_viewerSetting);
                string curMD = configuration.getMDSetting();

                if (string.IsNullOrEmpty(curMD))
                {
                    System.Windows.Forms.MessageBox.Show("Error in retrieving MotionDetection Setting from camera.", "Error");
                    // Returning here still runs the finally block, which deletes any file at
                    // XMLFilePath.
                    return;
                }

                // create a new xml document
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(curMD);
                xmlDoc.Save(XMLFilePath);

                using (DataSet ds = new DataSet())
                {
                    ds.ReadXml(XMLFilePath);



                    DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", xmlDoc.InnerXml);
                    DebugLog.generateLog("XMLGenerator::FilePath", XMLFilePath);
                    #region Region toggle flag
                    // The enabled flag of each MotionDetectionSetting row sets the checkbox. The
                    // balloon tip text depends on that flag.
                    if (ds.Tables.Contains("MotionDetectionSetting"))
                    {
                        foreach (DataRow row1 in ds.Tables["MotionDetectionSetting"].Rows)
                        {
                            if (row1["enabled"].ToString() == "1")
                            {
                                ctrMotionDetection1.chkEnableMotionDetection.Checked = true;
                                niViewer.ShowBalloonTip(30000, "Calranex Camera UI Control", "Minimum 1 and Maximum 4 inclusion and 4 exclusion regions are allowed", ToolTipIcon.Info);
                            }
                            else
                            {
                                ctrMotionDetection1.chkEnableMotionDetection.Checked = false;
                                niViewer.ShowBalloonTip(30000, "Calranex Camera UI Control", "Maximum 4 inclusion and 4 exclusion regions are allowed", ToolTipIcon.Info);
                            }
                        }
                    }
                    #endregion

                    if (ds.Tables.Contains("DetectionRegionEntry"))
                    {
                        foreach (DataRow row in ds.Tables["DetectionRegionEntry"].Rows)
                        {

                            // Exclusion regions, marked by maskEnabled "1", keep their default
                            // IsActive, sensitivity and threshold because those columns are not
                            // read for them.
                            RegionProperties rp = new RegionProperties(m_videoDockedContorl.oGrid.CheckDuplicates);

                            rp.Name = row["regionName"].ToString();
                            if (ds.Tables["DetectionRegionEntry"].Columns.Contains("maskEnabled"))
                            {
                                if (row["maskEnabled"].ToString() == "1")
                                {
                                    rp.RegionType = VideoRegionType.Exclusion;
                                }
                                else
                                {
                                    rp.RegionType = VideoRegionType.Inclusion;
                                    rp.IsActive = row["enabled"].ToString() == "1";
                                }
                            }
                            else
                            {
                                rp.RegionType = VideoRegionType.Inclusion;
                                rp.IsActive = row["enabled"].ToString() == "1";
                            }

                            if (rp.RegionType != VideoRegionType.Exclusion)
                            {
                                rp.Sensitivity = int.Parse(row["sensitivityLevel"].ToString());
                                rp.Threshold = int.Parse(row["detectionThreshold"].ToString());

                                rp.previousThresholdValue = rp.Threshold;
                                rp.IsThresholdTrackbarChanged = false;
                            }

                            regions.Add(rp);
                        }

                        // Coordinate rows are taken in blocks of four per region, and rows 4i+1
                        // and 4i+3 give the two corners. For example, region 1 reads rows 5 and 7.
                        // This relies on RegionCoordinatesEntry rows following the region order.
                        for (int i = 0; i < regions.Count; i++)
                        {

                            int x = 0, y = 0, x1 = 0, y1 = 0, width = 0, height = 0;

                            for (int j = i * 4; j < ((i * 4) + 4); j++)
                            {
                                if ((j % 4) == 1)
                                {
                                    x = int.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[j]["positionX"].ToString());
                                    y = int.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[j]["positionY"].ToString());
                                }
                                else if ((j % 4) == 3)
                                {
                                    x1 = int.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[j]["positionX"].ToString());
                                    y1 = int.Parse(ds.Tables["RegionCoordinatesEntry"].Rows[j]["positionY"].ToString());
                                }
                            }

                            Rectangle rt = new Rectangle();

                            //cordinates flip vertically
                            y1 = m_viewerSetting.VideoHeight - y1;
                            y = m_viewerSetting.VideoHeight - y;

                            //Rectangle location
                            Point location = new Point(x, y);
                            rt.Location = location;

                            //Rectangle size
                            width = x1 - x;
                            // Height is taken as an absolute difference whichever corner is lower.
                            // Width is not, so x1 below x gives a negative width.
                            if (y1 > y)
                            {
                                height = y1 - y;
                            }
                            else
                            {
                                height = y - y1;
                            }

                            Size size = new Size(width, height);
                            rt.Size = size;

                            rt = Common.setCordinatesToPicture(rt, m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);

                            rectangles.Add(rt);
                            // Unlike setRegionFocusZoom, the stored location here is the mapped
                            // picture location.
                            regions[i].Location = rt.Location;
                        }
                    }
                }
                m_videoDockedContorl.oGrid.SetRectangles(rectangles);
                m_videoDockedContorl.oGrid.SetRegions(regions);

                // Regions whose names are empty or whitespace get a name from GetRegionName after
                // the grid has taken them.
                for (int i = 0; i < m_videoDockedContorl.oGrid.Regions.Count; i++)
                {
                    if (m_videoDockedContorl.oGrid.Regions[i].Name == string.Empty || m_videoDockedContorl.oGrid.Regions[i].Name.Trim() == "")
                    {
                        m_videoDockedContorl.oGrid.Regions[i].Name = m_videoDockedContorl.GetRegionName();
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // The temp file is removed whether parsing succeeded, failed or returned early.
                if (System.IO.File.Exists(XMLFilePath))
                {
                    System.IO.File.Delete(XMLFilePath);
                }
            }
        }

        #endregion
        #endregion
        #endregion

        #region private method

        /// <summary>
        /// Enabling enters motion-detection mode. It hides the other panels, clears the grid,
        /// places the motion panel beside the video, loads the camera's regions and widens the
        /// control. Disabling hides the panel and clears the overlay, and it restores the default
        /// size only when general mode is off. isSettingsEnabled is set to true in both branches.
        /// </summary>
        public void setScreen(bool IsActionEnable)
        {
            if (IsActionEnable)
            {
                if (m_play != null)
                {
                    m_play.isSettingsEnabled = true;
                }
                m_videoDockedContorl.isPrivacyRegion = false;
                m_viewerSetting.PrivacyRegionSettings.PrivacyRegionEnabled = false;
                ctrPrivateRegion1.Visible = false;
                m_videoDockedContorl.oGrid.rectangles.Clear();
                m_videoDockedContorl.oGrid.Regions.Clear();
                m_videoDockedContorl.isFocusZoom = false;
                m_videoDockedContorl.isCustomCameraSettings = false;
                ctrCustom1.Visible = false;

                //disable ptz privacy trips
                this.ctrPtzPrivacy1.Visible = false;

                m_videoDockedContorl.IsRectangleDraw = false;
                m_videoDockedContorl.setLayout();
                // The panel's x is the video's default width, which puts it just right of the
                // video.
                ctrMotionDetection1.Location = new Point(m_viewerSetting.DefaultSize.Width, ctrMotionDetection1.Location.Y);
                ctrMotionDetection1.Height = m_viewerSetting.DefaultSize.Height + 10;

                ctrMotionDetection1.Visible = true;
                m_videoDockedContorl.isMotionDetection = true;
                m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled = true;

                DebugLog.generateLog("Viewer::setScreen()", "ctrGeneral1.Visible = false;");
                ctrGeneral1.Visible = false;
                m_videoDockedContorl.isGeneral = false;
                m_viewerSetting.GeneralSettings.GeneralEnabled = false;

                m_videoDockedContorl.oGrid.CurrentDrawing.DrawGrid = true;
                // m_Action must be set first, because getXMLPath picks the motion-detection file
                // name from it.
                m_Action = Action.MotionDetection;
                ReadNDrawXMLRegion(m_viewerSetting, getXMLPath());

                // Example: a default width of 640 puts the panel at x 640 and makes the control
                // 940 wide.
                this.Width = m_viewerSetting.DefaultSize.Width + 300;

                // Enable Context menu - for right click saving options
                m_videoDockedContorl.ContextMenuStrip = m_videoDockedContorl.cmRegionDrawMenu;

                //Check if regions are drawn - for 'save' action
                if (m_videoDockedContorl.oGrid.Regions.Count > 0)
                {
                    // ctrMotionDetection_saveRegion reads IsRegionNotDrawn when the user saves
                    // with motion detection disabled.
                    IsRegionNotDrawn = false;
                }
                else
                {
                    IsRegionNotDrawn = true;
                }

                if (m_play != null)
                {
                    m_play.bitmap = m_videoDockedContorl.setCanvas(false);
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                }
            }
            else
            {
                if (!m_videoDockedContorl.isGeneral)
                {
                    this.Width = m_viewerSetting.DefaultSize.Width;
                    this.Height = m_viewerSetting.DefaultSize.Height;
                }
                if (m_play != null)
                {
                    m_play.isSettingsEnabled = true;
                }
                m_videoDockedContorl.isMotionDetection = false;
                m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled = false;
                ctrMotionDetection1.Visible = false;
                if (m_play != null)
                {
                    m_play.bitmap = null;
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                }
                if (!m_videoDockedContorl.isGeneral)
                {
                    m_videoDockedContorl.ContextMenuStrip = null;
                }
                IsRegionNotDrawn = false;
            }
        }
        #endregion

        #region Event Handler implementation
        /// <summary>
        /// Saving with motion detection enabled always validates the regions. Saving with it
        /// disabled validates only when regions exist. With none drawn, saving is blocked only if
        /// IsRegionNotDrawn is set. The panel is disabled just before SaveMDSettings runs.
        /// </summary>
        private void ctrMotionDetection_saveRegion(object sender, EventArgs e, bool enableMotionDtection)
        {
            m_videoDockedContorl.setLayout();

            if (enableMotionDtection)
            {
                bool isValidRegions = validateRegions();

                if (isValidRegions)
                {
                    ctrMotionDetection1.Enabled = false;
                    SaveMDSettings(enableMotionDtection);
                }
            }
            else
            {
                bool isValidRegions = true;
                //if user is saving changes with 'disable' then check if
                //regions are drawn or not through grid-regions count
                if (m_videoDockedContorl.oGrid.Regions.Count > 0)
                {
                    isValidRegions = validateRegions();
                }
                //maintain a boolean variable to know if user has drawn any region at all or not
                else if (IsRegionNotDrawn)
                {
                    System.Windows.Forms.MessageBox.Show("Create at least one region to Save Motion Detection changes.", "Save Motion Detection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    isValidRegions = false;
                }

                if (isValidRegions)
                {
                    ctrMotionDetection1.Enabled = false;
                    SaveMDSettings(enableMotionDtection);
                }
            }
        }


        #endregion
    }
}
