/*
 * Puts the viewer into its general shape-drawing settings mode, takes it out again, adjusts
 * FFDShow resize parameters, and answers a fisheye graph-restart query. InitSettings first checks
 * the shape limits and copies them to ctrGeneral1. It then turns off the privacy, motion and
 * camera modes and works out the HTTP scheme and port. Next it sends fixed stream values through
 * setSettings, clears drawn shapes and rebuilds the overlay's context menu. Last, it gives m_play
 * a new canvas. disableGeneralX undoes the general-mode flags and hands m_play a null bitmap.
 */
using System;

using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Net.Sockets;

using DirectShowLib;
using FFDShowAPI;
using DxPlay.Repository;
using DxPlay;

namespace DxPlay
{
    public partial class Viewer : UserControl, IObjectSafety
    {
        public delegate void RestartViewerVideo();

        private delegate void SetSettingsCallback(string ip, string version, string sessionID, VideoSourceType videoSourceType, int videoType);

        private enum State { Uninit, Init, Stopped, Paused, Playing };

        /// <summary>
        /// Modes stored in m_Action; InitSettings always leaves it at General.
        /// </summary>
        public enum Action
        {
            MotionDetection = 0,
            PrivacyRegion = 1,
            CameraSetting = 2,
            PatrolSetting = 3,
            General = 4,
        }

        /// <summary>
        /// Returns 0 on success and -1 on failure. A limit outside its range or any exception
        /// counts as failure, and each failure shows a message box first. The limits are checked
        /// before anything is changed, so a rejected limit leaves the controls as they were.
        /// </summary>
        public int InitSettings(string protocol, string host, string port, string sessionid)
        {
            DebugLog.generateLog("Viewer::InitSettings() ", string.Format("ParamsPerShape: {0}, MaxRectanglesAllowed: {1}, Param1DisplayName: {2}, Param1Description: {3}", ParamsPerShape.ToString(), MaxRectanglesAllowed.ToString(), Param1DisplayName, Param1Description));
            try
            {
                // Rectangles, lines and arrows each accept 0 to 4 inclusive. A value of 0 is valid
                // and keeps that shape kind out of the draw menu built below.
                if (MaxRectanglesAllowed < 0 || MaxRectanglesAllowed > 4)
                {
                    MessageBox.Show("Invalid value. Maximum 4 rectangles are allowed.", "Calranex Camera UI Control");
                    return -1;
                }

                if (MaxLinesAllowed < 0 || MaxLinesAllowed > 4)
                {
                    MessageBox.Show("Invalid value. Maximum 4 lines are allowed.", "Calranex Camera UI Control");
                    return -1;
                }

                if (MaxArrowsAllowed < 0 || MaxArrowsAllowed > 4)
                {
                    MessageBox.Show("Invalid value. Maximum 4 arrows are allowed.", "Calranex Camera UI Control");
                    return -1;
                }

                // Accepts 0 to 8, matching the eight display-name and description pairs copied
                // below.
                if (ParamsPerShape < 0 || ParamsPerShape > 8)
                {
                    MessageBox.Show("Invalid value. Maximum 8 parameters are allowed.", "Calranex Camera UI Control");
                    return -1;
                }

                ctrGeneral1.ParamsPerShape = ParamsPerShape;
                ctrGeneral1.MaxRectanglesAllowed = MaxRectanglesAllowed;
                ctrGeneral1.MaxLinesAllowed = MaxLinesAllowed;
                ctrGeneral1.MaxArrowsAllowed = MaxArrowsAllowed;
                ctrGeneral1.Param1DisplayName = Param1DisplayName;
                ctrGeneral1.Param2DisplayName = Param2DisplayName;
                ctrGeneral1.Param3DisplayName = Param3DisplayName;
                ctrGeneral1.Param4DisplayName = Param4DisplayName;
                ctrGeneral1.Param5DisplayName = Param5DisplayName;
                ctrGeneral1.Param6DisplayName = Param6DisplayName;
                ctrGeneral1.Param7DisplayName = Param7DisplayName;
                ctrGeneral1.Param8DisplayName = Param8DisplayName;
                ctrGeneral1.Param1Description = Param1Description;
                ctrGeneral1.Param2Description = Param2Description;
                ctrGeneral1.Param3Description = Param3Description;
                ctrGeneral1.Param4Description = Param4Description;
                ctrGeneral1.Param5Description = Param5Description;
                ctrGeneral1.Param6Description = Param6Description;
                ctrGeneral1.Param7Description = Param7Description;
                ctrGeneral1.Param8Description = Param8Description;

                setPrivacyZone(false);
                setMotionWindow(false);
                setCameraSettings(false);

                // Drops the last character of protocol, so "https:" gives "https". An empty
                // protocol makes Substring throw, and the catch then returns -1.
                m_viewerSetting.HTTPType = protocol.Substring(0, protocol.Length - 1);

                // An empty port gets a default from the scheme, compared case-insensitively: http
                // gives 80 and https gives 443. Any other scheme leaves HTTPPort at its previous
                // value.
                if (port == "")
                {
                    if (m_viewerSetting.HTTPType.ToLower() == "http")
                        m_viewerSetting.HTTPPort = "80";
                    else if (m_viewerSetting.HTTPType.ToLower() == "https")
                        m_viewerSetting.HTTPPort = "443";
                }
                else
                {
                    m_viewerSetting.HTTPPort = port;
                }

                string version = "1.0"; //Major release version
                string ccuaID = "1"; //CCUA slot id
                string webAppType = "Channel1"; //Channel1 or Channel2.
                int width = 1920; //Current width of the video portion of the app
                int height = 1080; //Current height of the video portion of the app
                int maxFramerate = 30; //Maximum fps is 30
                int framerateInterval = 1;
                string playbackOffsetTime = "0"; //If available to set the DVR playback time.
                string svcTempolateID = "2"; //Values from 0 to 4 if SVC is > 1 SVC streams . If SVC is 1, then it should be 0.
                string encode_gop = "8";
                string burstInterval = "2000";

                // The port sent here is the derived one, not the raw argument, so an empty port
                // arrives as 80 or 443.
                setSettings(host, m_viewerSetting.HTTPPort, version, ccuaID, webAppType, width, height, maxFramerate,
                            framerateInterval, sessionid, playbackOffsetTime, svcTempolateID, encode_gop, burstInterval);

                // m_play may be null, so every use of it in this file is guarded.
                if (m_play != null)
                {
                    m_play.isSettingsEnabled = true;
                }

                // Privacy-region mode is switched off both on the overlay and in the settings
                // model, so the two stay in agreement.
                m_videoDockedContorl.isPrivacyRegion = false;
                m_viewerSetting.PrivacyRegionSettings.PrivacyRegionEnabled = false;
                ctrPrivateRegion1.Visible = false;
                // Rectangles, lines and their shape properties are cleared together, so no shape
                // stays behind without its properties.
                m_videoDockedContorl.oGrid.rectangles.Clear();
                m_videoDockedContorl.oGrid.lines.Clear();
                m_videoDockedContorl.oGrid.shapeProperties.Clear();

                m_videoDockedContorl.isFocusZoom = false;
                m_videoDockedContorl.isCustomCameraSettings = false;
                ctrCustom1.Visible = false;

                ctrPtzPrivacy1.Visible = false;

                m_videoDockedContorl.IsRectangleDraw = false;
                // setLayout runs only after the focus-zoom, custom-settings and rectangle-draw
                // flags have been cleared.
                m_videoDockedContorl.setLayout();
                
                ctrMotionDetection1.Visible = false;
                m_videoDockedContorl.isMotionDetection = false;
                m_viewerSetting.MotionDetectionSettings.MotionDetectionEnabled = false;

                // General mode is switched on in five places together: the panel, the overlay
                // flag, the settings flag, grid drawing and m_Action.
                ctrGeneral1.Visible = true;
                m_videoDockedContorl.isGeneral = true;
                m_viewerSetting.GeneralSettings.GeneralEnabled = true;
                m_videoDockedContorl.oGrid.CurrentDrawing.DrawGrid = true;
                m_Action = Action.General;

                // The menu is cleared and rebuilt on every call, so repeated calls don't pile up
                // items. For example, limits of 2 rectangles, 0 lines and 1 arrow add only
                // toolStripMenuItem2 and toolStripMenuItem4.
                m_videoDockedContorl.cmRegionDrawMenu.Items.Clear();

                if (MaxRectanglesAllowed > 0)
                {
                    m_videoDockedContorl.cmRegionDrawMenu.Items.Add(m_videoDockedContorl.toolStripMenuItem2);
                }

                if (MaxLinesAllowed > 0)
                {
                    m_videoDockedContorl.cmRegionDrawMenu.Items.Add(m_videoDockedContorl.toolStripMenuItem3);
                }

                if (MaxArrowsAllowed > 0)
                {
                    m_videoDockedContorl.cmRegionDrawMenu.Items.Add(m_videoDockedContorl.toolStripMenuItem4);
                }

                this.Width = 640;

                // The menu is attached only when at least one shape kind is allowed. Because the
                // limits were already checked to be non-negative, the else-if test is the exact
                // opposite case.
                if (MaxRectanglesAllowed > 0 || MaxLinesAllowed > 0 || MaxArrowsAllowed > 0)
                {
                    m_videoDockedContorl.ContextMenuStrip = m_videoDockedContorl.cmRegionDrawMenu;
                }
                else if (MaxRectanglesAllowed == 0 && MaxLinesAllowed == 0 && MaxArrowsAllowed == 0)
                {
                    m_videoDockedContorl.ContextMenuStrip = null;
                }

                // Regions is not among the collections cleared above, so it can still hold entries
                // at this point.
                if (m_videoDockedContorl.oGrid.Regions.Count > 0)
                {
                    IsRegionNotDrawn = false;
                }
                else
                {
                    IsRegionNotDrawn = true;
                }

                // isImageSent is reset to false before setDrawingtoVideo, paired with the new
                // canvas from setCanvas(false).
                if (m_play != null)
                {
                    m_play.bitmap = m_videoDockedContorl.setCanvas(false);
                    m_play.isImageSent = false;
                    m_play.setDrawingtoVideo();
                }

                return 0;
            }
            catch (Exception err)
            {
                // Steps finished before the exception remain applied; nothing is rolled back.
                MessageBox.Show(err.Message, "Calranex Camera UI Control");
                return -1;
            }
        }

        /// <summary>
        /// Reverses InitSettings' general mode: it resets the width, clears both general flags and
        /// hides the panel. It gives m_play a null bitmap and removes the context menu.
        /// IsRegionNotDrawn is set to false whatever regions exist.
        /// </summary>
        public void disableGeneralX()
        {
            this.Width = 640;

            if (m_play != null)
            {
                m_play.isSettingsEnabled = true;
            }

            m_videoDockedContorl.isGeneral = false;
            m_viewerSetting.GeneralSettings.GeneralEnabled = false;
            ctrGeneral1.Visible = false;

            if (m_play != null)
            {
                m_play.bitmap = null;
                m_play.isImageSent = false;
                m_play.setDrawingtoVideo();
            }

            m_videoDockedContorl.ContextMenuStrip = null;
            IsRegionNotDrawn = false;
        }

        //to disable resizing
        public void DisableFFDShowResizing()
        {
            // Replaces the ffd field with a new lookup each call. A null result only logs a
            // message, so nothing is changed.
            ffd = setFFDShowInstance();

            if (ffd != null)
            {
                // The output size is read before and after the two writes, so the log shows their
                // effect.
                int framewidth = ffd.getIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_dlgOutX);
                int frameheight = ffd.getIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_dlgOutY);
                DebugLog.generateLog("Before Frame size: ", framewidth.ToString());
                DebugLog.generateLog("Before Frame size: ", frameheight.ToString());

                // Sets IDFF_resizeX to 0 and then IDFF_isResizeAllowed to 1.
                ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_resizeX, 0);
                ffd.setIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_isResizeAllowed, 1);

                framewidth = ffd.getIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_dlgOutX);
                frameheight = ffd.getIntParam(FFDShowAPI.FFDShowConstants.FFDShowDataId.IDFF_dlgOutY);
                DebugLog.generateLog("After Frame size: ", framewidth.ToString());
                DebugLog.generateLog("After Frame size: ", frameheight.ToString());
            }
            else
            {
                DebugLog.generateLog("FFDShow", "FFDShow instance found NULL");
            }
        }

        /// <summary>
        /// Returns false for every pair of views and ignores both arguments.
        /// </summary>
        public bool IsGraphRestartRequired(FisheyeViews previousView, FisheyeViews currentView)
        {
            return false;
        }
    }
}
