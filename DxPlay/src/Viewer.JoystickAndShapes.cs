/*
 * Drives camera pan, tilt, zoom and preset moves from joystick state on each timer tick, and
 * converts the grid's rectangles and lines to and from an XML string. The tick handler reads the
 * joystick, moves the docked control's cursor and overlay, and sends a PTZ request only while
 * js.isJoyStickRequestSend is false, then sets that flag. A zero-speed request follows when no
 * input flag is set and a stop is pending. GetData writes shapes in camera coordinates with their
 * parameters, and SetData clears the grid and reads the same layout back by child position,
 * rescaling when the saved resolution differs from the stream's. Both rely on shapeProperties
 * holding rectangle entries first, then line entries, in list order.
 */
using Microsoft.DirectX.DirectSound;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

using DirectShowLib;
using DxPlay.Business;
using DxPlay.Repository;


namespace DxPlay
{
    public partial class Viewer : UserControl, IObjectSafety
    {
        #region Joystick timer

        /**
         * Joystick commands.
         */
        private void joystick_timer_Tick(object sender, EventArgs e)
        {
            // ReadImmediateData runs first so the js flags and x, y, z values used below come from
            // the current poll. Nothing else happens while the docked control reports a mouse
            // button down. The branches are exclusive and checked in order: pan or tilt, then
            // zoom, then a button, then the stop path. A tick with pan and zoom both set sends one
            // combined request carrying js.z and leaves isZoom set.
            js.ReadImmediateData();
            /* Prevents blinking zoom rectangle when full screen and mouse move*/
            if (!m_videoDockedContorl.isMouseDown)
            {
                if (js.isPan || js.isTilt)
                {
                    // js.isJoystick and CheckCursorPos are set on every pan or tilt tick, before
                    // and independent of the request gate below.
                    js.isJoystick = true;
                    CheckCursorPos = true;
                    float newX = 0;
                    float newY = 0;
                    // The two sign branches give the same result as centerX + js.x * 3.2f. For
                    // example, centerX 320 and js.x -10 give 320 - 32 = 288, and js.x 10 gives
                    // 352. Y does the same around centerY with the factor 2.4f.
                    if (js.x < 0)
                    {
                        newX = (-1) * js.x;
                        newX = m_videoDockedContorl.centerX - ((newX) * 3.2f);
                    }
                    else
                    {
                        newX = js.x;
                        newX = m_videoDockedContorl.centerX + ((newX) * 3.2f);
                    }

                    if (js.y < 0)
                    {
                        newY = (-1) * js.y;
                        newY = m_videoDockedContorl.centerY - ((newY) * 2.4f);
                    }
                    else
                    {
                        newY = js.y;
                        newY = m_videoDockedContorl.centerY + ((newY) * 2.4f);
                    }

                    // Convert.ToInt32 rounds the float to the nearest integer, with halves going
                    // to the even one, after defaultCursorDiff is subtracted; newX 288 with
                    // defaultCursorDiff 5 gives cursor X 283.
                    int movedCursorX = Convert.ToInt32((newX - m_videoDockedContorl.defaultCursorDiff));
                    int movedCursorY = Convert.ToInt32((newY - m_videoDockedContorl.defaultCursorDiff));
                    // A negative result is replaced by defaultCursorDiff itself rather than zero,
                    // and no upper bound is applied here.
                    if (movedCursorX < 0)
                    {
                        movedCursorX = m_videoDockedContorl.defaultCursorDiff;
                    }
                    if (movedCursorY < 0)
                    {
                        movedCursorY = m_videoDockedContorl.defaultCursorDiff;
                    }
                    /* Passes/ generates event in viewer control class(Higher layer)*/
                    m_videoDockedContorl.Rotate(movedCursorX, movedCursorY);
                    /* Moves rectangle using mouse while pan and tilt*/
                    if (m_play != null && IsPTZUsingMouseAllowed == true)
                    {
                        // The direction overlay is rebuilt from traPoint and centerPoint only when
                        // mouse-driven PTZ is allowed, and isImageSent is cleared before
                        // setDrawingtoVideo is called.
                        m_play.bitmap = m_videoDockedContorl.setMouseDirection(m_videoDockedContorl.traPoint, m_videoDockedContorl.centerPoint, IsPTZUsingMouseAllowed);
                        m_play.isImageSent = false;
                        m_play.setDrawingtoVideo();
                    }
                    // After the request goes out, the gate flag is true and isPan and isTilt are
                    // cleared, so later ticks skip this block until the flag is cleared again.
                    // Setting isStopRequestSend here is what lets the stop path send zero speeds
                    // once movement ends.
                    if (!js.isJoyStickRequestSend)
                    {
                        isStopRequestSend = true;
                        // In full screen the player's isJoysticrunning mirrors isStopRequestSend,
                        // which is true here while movement is in progress.
                        if (m_play.isFullScreen)
                        {
                            m_play.isJoysticrunning = isStopRequestSend;
                        }
                        DebugLog.generateLog("Viewer_JoystickTimer() Thread", "X: " + js.x);
                        DebugLog.generateLog("Viewer_JoystickTimer() Thread", "Y: " + -(js.y));
                        // Tilt is sent and logged as -(js.y), while the cursor calculation above
                        // used js.y unchanged; js.z goes along, so a zoom set on the same poll is
                        // included.
                        ctrPtzPrivacy1_PanTiltZoom_button_click(js.x, -(js.y), js.z, 0, "PanTiltZoom");
                        js.isJoyStickRequestSend = true;
                        js.isPan = false;
                        js.isTilt = false;
                    }
                }
                else if (js.isZoom)
                {
                    // Zoom on its own sends pan and tilt as 0 with js.z. Like the pan and tilt
                    // path, it sets isStopRequestSend so a stop follows later, and it clears only
                    // isZoom.
                    if (!js.isJoyStickRequestSend)
                    {
                        isStopRequestSend = true;
                        if (m_play.isFullScreen)
                        {
                            m_play.isJoysticrunning = isStopRequestSend;
                        }
                        DebugLog.generateLog("Viewer_JoystickTimer() Thread", "Z: " + js.z);
                        ctrPtzPrivacy1_PanTiltZoom_button_click(0, 0, js.z, 0, "PanTiltZoom");
                        js.isJoyStickRequestSend = true;
                        js.isZoom = false;
                    }
                }
                else if (js.isButtonClick)
                {
                    // A new Configuration is built from m_viewerSetting and its preset list
                    // re-read on each button tick. js.ButtonID indexes that list directly, so
                    // button 0 selects the first preset.
                    Configuration config = new Configuration(m_viewerSetting);
                    List<PresetList> presetList = config.getPresetSetting();
                    // If ButtonID is not below the preset count nothing is sent, and isButtonClick
                    // is left as it is.
                    if (js.ButtonID < presetList.Count)
                    {
                        PresetList selectedItem = new PresetList();
                        selectedItem.PresetId = presetList[js.ButtonID].PresetId;
                        selectedItem.PresetName = presetList[js.ButtonID].PresetName;
                        IsPatrolStart = false;
                        // Only PresetId and PresetName are copied into the new PresetList, and the
                        // goto request goes through m_configuration rather than the Configuration
                        // built above; IsPatrolStart has just been cleared.
                        m_configuration.sendPTZPresetGotoHTTPSrequest(selectedItem);
                        js.isJoyStickRequestSend = true;
                        js.isButtonClick = false;
                    }
                }
                else if (!js.isJoyStickRequestSend || js.sendReq == 1 || isStopRequestSend)
                {
                    // The stop path runs when no move, zoom or button flag is set and any of three
                    // things holds: no request has gone out, js.sendReq is 1, or a move left
                    // isStopRequestSend true. Only the three axis values are logged here.
                    DebugLog.generateLog("Viewer_JoystickTimer() Thread", "Stop Request");
                    DebugLog.generateLog("Viewer_JoystickTimer() Thread", "X: " + js.x);
                    DebugLog.generateLog("Viewer_JoystickTimer() Thread", "Y: " + js.y);
                    DebugLog.generateLog("Viewer_JoystickTimer() Thread", "Z: " + js.z);
                    // The zero-speed request is sent only if the gate flag is already true.
                    // Clearing isStopRequestSend with it means that flag alone will not bring the
                    // next tick back into this branch.
                    if (js.isJoyStickRequestSend)
                    {
                        isStopRequestSend = false;
                        ctrPtzPrivacy1_PanTiltZoom_button_click(0, 0, 0, 0, "PanTiltZoom"); 
                    }
                    // isJoysticrunning takes the current isStopRequestSend, which is false right
                    // after a stop has been sent.
                    if (m_play.isFullScreen)
                        {
                            m_play.isJoysticrunning = isStopRequestSend;
                        }
                    // With the gate set and every motion flag cleared, the next stop is sent only
                    // after a new move sets isStopRequestSend or when js.sendReq is 1.
                    js.isJoyStickRequestSend = true;
                    js.isZoom = false;
                    js.isPan = false;
                    js.isTilt = false;
                    // The first two terms together hold only when IsZoom and IsPanTilt are equal,
                    // both on or both off. Then, if none of the docked control's editing modes is
                    // active, the overlay bitmap is removed; otherwise the direction overlay is
                    // redrawn. For example, IsZoom true with IsPanTilt false goes to the redraw
                    // branch.
                    if ((m_viewerSetting.IsZoom == false || m_viewerSetting.IsPanTilt == true) &&
                        (m_viewerSetting.IsPanTilt == false || m_viewerSetting.IsZoom == true) &&
                        m_videoDockedContorl.isMotionDetection == false &&
                        m_videoDockedContorl.isFocusZoom == false &&
                        m_videoDockedContorl.isPrivacyRegion == false &&
                        m_videoDockedContorl.isCustomCameraSettings == false &&
                        m_videoDockedContorl.isCameraSetting == false)
                    { 
                        if (m_play != null)
                        {
                            // isImageSent is reset only in this branch; the redraw branch below
                            // leaves it unchanged.
                            m_play.bitmap = null;
                            m_play.isImageSent = false;
                            m_play.setDrawingtoVideo();
                        }
                    }
                    else
                    {
                        if (m_play != null)
                        {
                            // This redraw passes false for mouse PTZ, unlike the pan and tilt
                            // path, which passes IsPTZUsingMouseAllowed.
                            m_play.bitmap = m_videoDockedContorl.setMouseDirection(m_videoDockedContorl.traPoint, m_videoDockedContorl.centerPoint, false);
                            m_play.setDrawingtoVideo();
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds the shape XML by string concatenation. It writes a ShapeInfo root holding
        /// VideoSourceInfo with the configured width and height, then a Rectangles section and a
        /// Lines or Arrows section, each left out when its list is empty. Coordinates are converted
        /// from the grid bitmap to camera coordinates before they are written. The child order
        /// written here, four coordinates then the parameters, is the order SetData reads back by
        /// position, so reordering elements breaks loading.
        /// </summary>
        public string GetData()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<ShapeInfo>");
            sb.AppendLine("<VideoSourceInfo>");
            // Width and Height come from m_viewerSetting, the current stream resolution, which
            // SetData later compares with its own settings to decide whether to rescale.
            sb.AppendLine("<Width>" + m_viewerSetting.VideoWidth + "</Width>");
            sb.AppendLine("<Height>" + m_viewerSetting.VideoHeight + "</Height>");
            sb.AppendLine("</VideoSourceInfo>");
            if (m_videoDockedContorl.oGrid.rectangles.Count > 0)
            {
                sb.AppendLine("<Rectangles>");
                for (int iCtr = 0; iCtr < m_videoDockedContorl.oGrid.rectangles.Count; iCtr++)
                {
                    Rectangle oRectangle = m_videoDockedContorl.oGrid.rectangles[iCtr];
                   
                    DebugLog.generateLog("Viewer::GetData()", String.Format("top: {0}, left: {1}, bottom: {2}, right: {3}, width: {4}, height: {5}",
                        oRectangle.Top, oRectangle.Left, oRectangle.Bottom, oRectangle.Right,oRectangle.Width,oRectangle.Height ));
                    // Rectangle is a struct, so oRectangle is a copy and converting it to camera
                    // coordinates leaves the grid's stored bitmap coordinates unchanged.
                    oRectangle = Common.setCordinatesToCamera(oRectangle, m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);
                    DebugLog.generateLog("Viewer::GetData()", string.Format("setCordinatesToPicture top: {0}, left: {1}, bottom: {2}, right: {3}, width: {4}, height: {5}",
                        oRectangle.Top, oRectangle.Left, oRectangle.Bottom, oRectangle.Right, oRectangle.Width, oRectangle.Height));

                    sb.AppendLine("<Rectangle>");
                    sb.AppendLine("<top>" + oRectangle.Top.ToString() + "</top>");
                    sb.AppendLine("<left>" + oRectangle.Left.ToString() + "</left>");
                    sb.AppendLine("<bottom>" + oRectangle.Bottom.ToString() + "</bottom>");
                    sb.AppendLine("<right>" + oRectangle.Right.ToString() + "</right>");
                    // Only the first ParamsPerShape parameters are written, one element per
                    // parameter named by its ParamNDisplayName; the switch has cases 0 to 7, so a
                    // count above 8 writes nothing extra. With ParamsPerShape 2, only Param1 and
                    // Param2 appear. Rectangle iCtr takes its values from shapeProperties[iCtr].
                    for (int paramCtr = 0; paramCtr < ParamsPerShape; paramCtr++)
                    {
                        switch (paramCtr)
                        {
                            case 0:
                                sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param1DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param1));
                                DebugLog.generateLog("Viewer::GetData()", String.Format("param1: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param1));
                                break;
                            case 1:
                                sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param2DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param2));
                                DebugLog.generateLog("Viewer::GetData()", String.Format("param2: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param2));
                                break;
                            case 2:
                                sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param3DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param3));
                                DebugLog.generateLog("Viewer::GetData()", String.Format("param3: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param3));
                                break;
                            case 3:
                                sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param4DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param4));
                                DebugLog.generateLog("Viewer::GetData()", String.Format("param4: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param4));
                                break;
                            case 4:
                                sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param5DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param5));
                                DebugLog.generateLog("Viewer::GetData()", String.Format("param5: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param5));
                                break;
                            case 5:
                                sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param6DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param6));
                                DebugLog.generateLog("Viewer::GetData()", String.Format("param6: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param6));
                                break;
                            case 6:
                                sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param7DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param7));
                                DebugLog.generateLog("Viewer::GetData()", String.Format("param7: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param7));
                                break;
                            case 7:
                                sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param8DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param8));
                                DebugLog.generateLog("Viewer::GetData()", String.Format("param8: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iCtr].Param8));
                                break;
                        }
                    }
                    sb.AppendLine("</Rectangle>");
                }
                sb.AppendLine("</Rectangles>");
            }

            if (m_videoDockedContorl.oGrid.lines.Count > 0)
            {
                // The wrapper and item names depend only on MaxArrowsAllowed: any value above 0
                // writes Arrows and Arrow, otherwise Lines and Line. SetData accepts either
                // wrapper.
                if (MaxArrowsAllowed > 0)
                {
                    sb.AppendLine("<Arrows>");
                }
                else
                {
                    sb.AppendLine("<Lines>");
                }
                // The lines' parameters follow the rectangles' in shapeProperties, as SetData adds
                // them.
                for (int iCtr = 0; iCtr < m_videoDockedContorl.oGrid.lines.Count; iCtr++)
                {
                    Line oLine = m_videoDockedContorl.oGrid.lines[iCtr];
                    // With 2 rectangles and 3 lines, the lines use shapeProperties[2], [3] and
                    // [4]. iProp is computed from iCtr before the null check, so a null line is
                    // skipped but still takes up its slot.
                    int iProp = m_videoDockedContorl.oGrid.rectangles.Count + iCtr;
                    if (oLine != null)
                    {
                        DebugLog.generateLog("Viewer::GetData()", String.Format("startX: {0}, startY: {1}, endX: {2}, endY: {3}",
                            oLine.StartPoint.X, oLine.StartPoint.Y, oLine.EndPoint.X, oLine.EndPoint.Y));
                            // The converted line returned by setCordinatesToCamera replaces oLine
                            // for writing.
                            oLine = Common.setCordinatesToCamera(oLine, m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);
                        DebugLog.generateLog("Viewer::GetData()", string.Format("setCordinatesToPicture startX: {0}, startY: {1}, endX: {2}, endY: {3}",
                            oLine.StartPoint.X, oLine.StartPoint.Y, oLine.EndPoint.X, oLine.EndPoint.Y));

                        if (MaxArrowsAllowed > 0)
                        {
                            sb.AppendLine("<Arrow>");
                        }
                        else
                        {
                            sb.AppendLine("<Line>");
                        }
                        // The start and end points are written as four separate elements in this
                        // order, which are the positions SetData reads.
                        sb.AppendLine("<startX>" + oLine.StartPoint.X.ToString() + "</startX>");
                        sb.AppendLine("<startY>" + oLine.StartPoint.Y.ToString() + "</startY>");
                        sb.AppendLine("<endX>" + oLine.EndPoint.X.ToString() + "</endX>");
                        sb.AppendLine("<endY>" + oLine.EndPoint.Y.ToString() + "</endY>");
                        // The same parameter rule as for rectangles applies, using the line's
                        // iProp slot.
                        for (int paramCtr = 0; paramCtr < ParamsPerShape; paramCtr++)
                        {
                            switch (paramCtr)
                            {
                                case 0:
                                    sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param1DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iProp].Param1));
                                    DebugLog.generateLog("Viewer::GetData()", String.Format("param1: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iProp].Param1));
                                    break;
                                case 1:
                                    sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param2DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iProp].Param2));
                                    DebugLog.generateLog("Viewer::GetData()", String.Format("param2: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iProp].Param2));
                                    break;
                                case 2:
                                    sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param3DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iProp].Param3));
                                    DebugLog.generateLog("Viewer::GetData()", String.Format("param3: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iProp].Param3));
                                    break;
                                case 3:
                                    sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param4DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iProp].Param4));
                                    DebugLog.generateLog("Viewer::GetData()", String.Format("param4: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iProp].Param4));
                                    break;
                                case 4:
                                    sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param5DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iProp].Param5));
                                    DebugLog.generateLog("Viewer::GetData()", String.Format("param5: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iProp].Param5));
                                    break;
                                case 5:
                                    sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param6DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iProp].Param6));
                                    DebugLog.generateLog("Viewer::GetData()", String.Format("param6: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iProp].Param6));
                                    break;
                                case 6:
                                    sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param7DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iProp].Param7));
                                    DebugLog.generateLog("Viewer::GetData()", String.Format("param7: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iProp].Param7));
                                    break;
                                case 7:
                                    sb.AppendLine(String.Format("<{0}>{1}</{0}>", Param8DisplayName, m_videoDockedContorl.oGrid.shapeProperties[iProp].Param8));
                                    DebugLog.generateLog("Viewer::GetData()", String.Format("param8: {0}",
                                    m_videoDockedContorl.oGrid.shapeProperties[iProp].Param8));
                                    break;
                            }
                        }
                        if (MaxArrowsAllowed > 0)
                        {
                            sb.AppendLine("</Arrow>");
                        }
                        else
                        {
                            sb.AppendLine("</Line>");
                        }
                    }
                }
                // The closing tag is chosen by the same test as the opening one, so the wrapper
                // stays balanced.
                if (MaxArrowsAllowed > 0)
                {
                    sb.AppendLine("</Arrows>");
                }
                else
                {
                    sb.AppendLine("</Lines>");
                }
            }
            sb.AppendLine("</ShapeInfo>");
            // AppendLine puts a line break after every element in the returned string.
            return sb.ToString();
        }

        /// <summary>
        /// Replaces the grid's shapes with those in the XML and returns "0" on success or the
        /// exception message on failure. Elements are read by child position, not by name, in the
        /// layout GetData writes. Stored coordinates are taken to be in the saved resolution from
        /// VideoSourceInfo and are mapped to the grid bitmap. A missing VideoSourceInfo shows an
        /// error box and also returns "0", with the grid already emptied.
        /// </summary>
        public string SetData(string xml)
        {
            try
            {
                // All three lists are cleared before parsing, so an exception partway through
                // leaves only the shapes added before it.
                m_videoDockedContorl.oGrid.rectangles.Clear();
                m_videoDockedContorl.oGrid.lines.Clear();
                m_videoDockedContorl.oGrid.shapeProperties.Clear();
                bool isScalingRequired = false;
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external resources the document refers to, such as a DTD, are
                // not fetched while loading.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xml);
                XmlElement xmlElement = xmlDocument.DocumentElement;

                // SelectNodes with a bare name matches direct children of the root, whatever the
                // root is called; only the first VideoSourceInfo is used.
                XmlNodeList xmlNodeList = xmlElement.SelectNodes("VideoSourceInfo");
                int actualWidth = 0, actualHeight = 0;
                if (xmlNodeList.Count > 0)
                {
                    DebugLog.generateLog("Viewer::SetData()", "VideoSourceInfo found");
                    XmlNode videoSourceNode = xmlNodeList[0];
                    // Width and height are taken from the first and second children by position,
                    // matching GetData's Width then Height. A non-numeric value throws, and the
                    // outer catch returns its message.
                    actualWidth = Convert.ToInt32(videoSourceNode.ChildNodes[0].InnerText);
                    actualHeight = Convert.ToInt32(videoSourceNode.ChildNodes[1].InnerText);
                    DebugLog.generateLog("Viewer::SetData()", String.Format("actualwidth: {0}, actualheight: {1}",
                        actualWidth, actualHeight));
                    // The saved resolution is compared with the current one only when
                    // getMainSettings returns true; otherwise no scaling is applied even if the
                    // two differ.
                    bool configMetaDataStatus = m_configuration.getMainSettings();
                    if (configMetaDataStatus)
                    {
                        DebugLog.generateLog("Viewer::SetData()", String.Format("currentwidth: {0}, currentheight: {1}",
                        m_viewerSetting.VideoWidth, m_viewerSetting.VideoHeight));
                        // A difference in either dimension, for example saved 1920x1080 against a
                        // 1280x720 stream, turns on rescaling for every shape, after an
                        // information box is shown.
                        if (actualWidth != m_viewerSetting.VideoWidth || actualHeight != m_viewerSetting.VideoHeight)
                        {
                            isScalingRequired = true;
                            MessageBox.Show(string.Format("Application config resolution {0}x{1} doesn't match with the current stream resolution {2}x{3}. It will be scaled to the current camera resolution.\n\nVerify application settings against the current camera settings and save if required.", actualWidth, actualHeight, m_viewerSetting.VideoWidth, m_viewerSetting.VideoHeight), "Calranex Camera UI Control", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
                else
                {
                    DebugLog.generateLog("Viewer::SetData()", "VideoSourceInfo not found");
                    MessageBox.Show("Invalid XML configuration file. Configure the application settings again.", "Calranex Camera UI Control", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return "0";
                }
                // tmpViewerSetting carries only the saved resolution, so the first conversion to
                // picture coordinates treats the stored values as belonging to that resolution.
                ViewerSetting tmpViewerSetting = new ViewerSetting();
                tmpViewerSetting.VideoHeight = actualHeight;
                tmpViewerSetting.VideoWidth = actualWidth;

                xmlNodeList = xmlElement.SelectNodes("Rectangles");
                if (xmlNodeList.Count > 0)
                {
                    XmlNode rectanglesNode = xmlNodeList[0];
                    foreach (XmlNode rectangleNode in rectanglesNode.ChildNodes)
                    {
                        // Every child of Rectangles is read as a rectangle, whatever its name,
                        // with top, left, bottom and right at positions 0 to 3. Top 10, left 20,
                        // bottom 110 and right 220 place the rectangle at (20, 10) with size 200
                        // by 100.
                        int top = Convert.ToInt32(rectangleNode.ChildNodes[0].InnerText);
                        int left = Convert.ToInt32(rectangleNode.ChildNodes[1].InnerText);
                        int bottom = Convert.ToInt32(rectangleNode.ChildNodes[2].InnerText);
                        int right = Convert.ToInt32(rectangleNode.ChildNodes[3].InnerText);
                        int width = right - left;
                        int height = bottom - top;
                        string param1 = "";
                        string param2 = "";
                        string param3 = "";
                        string param4 = "";
                        string param5 = "";
                        string param6 = "";
                        string param7 = "";
                        string param8 = "";
                        // Parameters sit at children 4 onward. XmlNodeList's indexer returns null
                        // past the last child, so a shape with fewer parameters than
                        // ParamsPerShape throws NullReferenceException at the first missing one.
                        // That exception is logged, and that parameter and all later ones stay
                        // empty strings.
                        try
                        {
                            for (int paramCtr = 0; paramCtr < ParamsPerShape; paramCtr++)
                            {
                                switch (paramCtr)
                                {
                                    case 0:
                                        param1 = rectangleNode.ChildNodes[4].InnerText;
                                        break;
                                    case 1:
                                        param2 = rectangleNode.ChildNodes[5].InnerText;
                                        break;
                                    case 2:
                                        param3 = rectangleNode.ChildNodes[6].InnerText;
                                        break;
                                    case 3:
                                        param4 = rectangleNode.ChildNodes[7].InnerText;
                                        break;
                                    case 4:
                                        param5 = rectangleNode.ChildNodes[8].InnerText;
                                        break;
                                    case 5:
                                        param6 = rectangleNode.ChildNodes[9].InnerText;
                                        break;
                                    case 6:
                                        param7 = rectangleNode.ChildNodes[10].InnerText;
                                        break;
                                    case 7:
                                        param8 = rectangleNode.ChildNodes[11].InnerText;
                                        break;
                                }
                            }
                        }
                        catch(NullReferenceException ex)
                        {
                            DebugLog.generateLog("Viewer::SetData()", String.Format("{0}:{1}",
                            ex.Message, ex.StackTrace));
                        }
                       

                        DebugLog.generateLog("Viewer::SetData()", String.Format("top: {0}, left: {1}, bottom: {2}, right: {3}, width: {4}, height: {5}, param1: {6}, param2:{7}, param3: {8}, param4:{9}",
                            top, left, bottom, right, width, height, param1, param2, param3, param4));
                        Rectangle rectangle = new Rectangle();
                        Point location = new Point(left, top);
                        rectangle.Location = location;
                        Size size = new Size(width, height);
                        rectangle.Size = size;
                        // The stored coordinates are mapped to the grid bitmap using the saved
                        // resolution.
                        rectangle = Common.setCordinatesToPicture(rectangle, tmpViewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);
                       
                        DebugLog.generateLog("Viewer::SetData()", String.Format("setCordinatesToPicture top: {0}, left: {1}, bottom: {2}, right: {3}, width: {4}, height: {5}",
                           rectangle.Top, rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Width, rectangle.Height)); 
               
                        // When the resolutions differ, the bitmap rectangle is converted to camera
                        // coordinates with the current setting and then back to the bitmap with
                        // that same setting.
                        if (isScalingRequired)
                        {

                            rectangle = Common.setCordinatesToCamera(rectangle, m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);
                            rectangle = Common.setCordinatesToPicture(rectangle, m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);
                            DebugLog.generateLog("Viewer::SetData()", String.Format("after scalling to new resolution top: {0}, left: {1}, bottom: {2}, right: {3}, width: {4}, height: {5}",
                                rectangle.Top, rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Width, rectangle.Height));
                        }
                        // Each rectangle and its ShapeProperties are added together, which keeps
                        // index i aligned in both lists; GetData relies on this.
                        m_videoDockedContorl.oGrid.rectangles.Add(rectangle);
                        m_videoDockedContorl.oGrid.shapeProperties.Add(new ShapeProperties(ParamsPerShape, param1, Param1DisplayName, Param1Description, param2, Param2DisplayName, Param2Description, param3, Param3DisplayName, Param3Description, param4, Param4DisplayName, Param4Description, param5, Param5DisplayName, Param5Description, param6, Param6DisplayName, Param6Description, param7, Param7DisplayName, Param7Description, param8, Param8DisplayName, Param8Description));
                    }
                }

                // Lines is searched first and Arrows only when no Lines element exists. The item
                // names inside the wrapper are not checked, so every child node is read as a line.
                xmlNodeList = xmlElement.SelectNodes("Lines");
                if (xmlNodeList.Count == 0)
                {
                    xmlNodeList = xmlElement.SelectNodes("Arrows");
                }
                if (xmlNodeList.Count > 0)
                {
                    XmlNode linesNode = xmlNodeList[0];
                    foreach (XmlNode lineNode in linesNode.ChildNodes)
                    {
                        // Line children are startX, startY, endX and endY at positions 0 to 3,
                        // with parameters from position 4 onward as for rectangles.
                        int startX = Convert.ToInt32(lineNode.ChildNodes[0].InnerText);
                        int startY = Convert.ToInt32(lineNode.ChildNodes[1].InnerText);
                        int endX = Convert.ToInt32(lineNode.ChildNodes[2].InnerText);
                        int endY = Convert.ToInt32(lineNode.ChildNodes[3].InnerText);
                        string param1 = "";
                        string param2 = "";
                        string param3 = "";
                        string param4 = "";
                        string param5 = "";
                        string param6 = "";
                        string param7 = "";
                        string param8 = "";
                        try
                        {
                            for (int paramCtr = 0; paramCtr < ParamsPerShape; paramCtr++)
                            {
                                switch (paramCtr)
                                {
                                    case 0:
                                        param1 = lineNode.ChildNodes[4].InnerText;
                                        break;
                                    case 1:
                                        param2 = lineNode.ChildNodes[5].InnerText;
                                        break;
                                    case 2:
                                        param3 = lineNode.ChildNodes[6].InnerText;
                                        break;
                                    case 3:
                                        param4 = lineNode.ChildNodes[7].InnerText;
                                        break;
                                    case 4:
                                        param5 = lineNode.ChildNodes[8].InnerText;
                                        break;
                                    case 5:
                                        param6 = lineNode.ChildNodes[9].InnerText;
                                        break;
                                    case 6:
                                        param7 = lineNode.ChildNodes[10].InnerText;
                                        break;
                                    case 7:
                                        param8 = lineNode.ChildNodes[11].InnerText;
                                        break;
                                }
                            }
                        }
                        catch(NullReferenceException ex)
                        {
                            DebugLog.generateLog("Viewer::SetData()", String.Format("{0}:{1}",
                            ex.Message, ex.StackTrace));
                        }
                        DebugLog.generateLog("Viewer::SetData()", String.Format("startX: {0}, startY: {1}, endX: {2}, endY: {3}, param1: {4}, param2:{5}, param3: {6}, param4:{7}",
                             startX, startY, endX, endY, param1, param2, param3, param4));

                        Line line = new Line(new Point( startX, startY), new Point(endX, endY));

                       // Lines use the same two-stage mapping as rectangles: from the saved
                       // resolution to the bitmap, then out through camera coordinates and back
                       // with the current setting when scaling is on.
                       line = Common.setCordinatesToPicture(line, tmpViewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);

                        DebugLog.generateLog("Viewer::SetData()", string.Format("setCordinatesToPicture startX: {0}, startY: {1}, endX: {2}, endY: {3}",
                            line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y));
                        if (isScalingRequired)
                        {
                            line = Common.setCordinatesToCamera(line, m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);
                            line = Common.setCordinatesToPicture(line, m_viewerSetting, m_videoDockedContorl.oGrid.BITMAP_HEIGHT, m_videoDockedContorl.oGrid.BITMAP_WIDTH);

                            DebugLog.generateLog("Viewer::SetData()", string.Format("after scalling to new resolution startX: {0}, startY: {1}, endX: {2}, endY: {3}",
                                line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y));
                        }

                        // The properties for lines are appended after those of the rectangles,
                        // where GetData reads them when writing.
                        m_videoDockedContorl.oGrid.lines.Add(line); m_videoDockedContorl.oGrid.shapeProperties.Add(new ShapeProperties(ParamsPerShape, param1, Param1DisplayName, Param1Description, param2, Param2DisplayName, Param2Description, param3, Param3DisplayName, Param3Description, param4, Param4DisplayName, Param4Description, param5, Param5DisplayName, Param5Description, param6, Param6DisplayName, Param6Description, param7, Param7DisplayName, Param7Description, param8, Param8DisplayName, Param8Description));
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.generateLog("Viewer::SetData()", String.Format("{0}:{1}",
                            ex.Message, ex.StackTrace));
                // On failure the exception message is returned instead of "0", so callers tell
                // success from failure by comparing the result with "0".
                return ex.Message;
            }
            return "0";
        }
    }
}
