/*
 * Turns camera settings held by the viewer into XML request documents and writes each one to disk.
 * Every builder method follows the same skeleton: it creates a fresh XmlDocument, adds the
 * declaration and DeviceInfo with its version child, builds one payload element in memory,
 * attaches it last, then saves. The PTZ, motion and focus builders that take a data object return
 * the path of a shared temp file. The region, lens, patrol and camera-setting builders write to a
 * path the caller passes in. The two camera-setting builders first fetch the camera's current
 * settings through Configuration, parse that reply with a DataSet, merge in the caller's values
 * and save the result over the same path. Because each call builds its own document, calls depend
 * on one another only through the files they write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using DxPlay.Repository;

using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace DxPlay.Business
{
    /// <summary>
    /// Builds the XML request bodies for the camera, each under a DeviceInfo root with a version
    /// child, and saves them to disk. On-screen rectangles are mapped to camera coordinates with Y
    /// counted from the bottom of the video.
    /// </summary>
    public class XMLGenerator
    {
        /// <summary>
        /// Names of the exposure and image fields that the camera setting methods handle.
        /// </summary>
        private string[] CamerasettingParam = { "whiteBalanceMode", "rGain", "bGain", "exposureLevel", "exposureMode", "minExposureTime",
        "maxExposureTime", "minExpGainControl", "maxExpGainControl", "irisMode", "autoIrisSensitivity", "enableLowLightComp", 
            "enableDRX", "enableGammaCurve", "expMeasureMode", "irisAdj", "irisSpeed", "drxSensitivity", "drxStrength", "flickerless",
            "noiseFilterMode", "exposureRatio",  "wdrEnable", "wdrSensitivity", "wdrStrength","aeConvergeSpeed","aeSensitivity","aeSpeedLevel"};

        /// <summary>
        /// Builds a PTZData request from the PTZ fields, saves it to the shared temp file and
        /// returns that path. The payload holds encoderPort, pan, tilt, zoom and Momentary/duration
        /// in that order, and each one is present only when its value is non-empty. A null ptzData
        /// or a null Momentary throws inside the try, so the caller gets a message box and a null
        /// return rather than an exception.
        /// </summary>
        public string fillInPTZData(PTZData ptzData)
        {
                        
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                // The declaration is created first so it can be placed ahead of DeviceInfo.
                // XmlDocument.Save writes it at the top of the file and uses its UTF-8 encoding
                // when writing.
                XmlDeclaration xmldecl;
                xmldecl = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = xmldoc.DocumentElement;
                // The document is still empty here, so DocumentElement is null and InsertBefore
                // with a null reference node appends the declaration. This makes it the first
                // child.
                xmldoc.InsertBefore(xmldecl, root);

                // DeviceInfo is created with an empty prefix and namespace URI, so the saved XML
                // carries no namespace declarations and element names appear exactly as written.
                XmlElement deviceInfoNode = xmldoc.CreateElement("", "DeviceInfo", "");
                xmldoc.AppendChild(deviceInfoNode);

                // The version text is the same fixed string in every method here that builds a
                // document from scratch. It is appended before the payload, so version is always
                // DeviceInfo's first child.
                XmlElement versionNode = xmldoc.CreateElement("", "version", "");
                versionNode.InnerText = "0.0.1";
                // Child 0 of the document is the XML declaration and child 1 is DeviceInfo. That
                // only holds because the declaration is inserted before DeviceInfo is appended.
                // Reordering these steps would attach version and the payload to the wrong node.
                xmldoc.ChildNodes.Item(1).AppendChild(versionNode);
                               
                // The root variable is reused for the payload element from here on, and it no
                // longer refers to the document element. The payload is attached to DeviceInfo
                // only after all of its children exist.
                root = xmldoc.CreateElement("", "PTZData", "");

                // Each PTZ field is written only when it is non-empty. A call with all fields
                // blank still produces an empty PTZData element.
                if (ptzData.EncoderPort != null && ptzData.EncoderPort != "")
                {
                    // Field text is copied as given, with no trimming or validation. A value made
                    // only of spaces is not equal to the empty string, so it is written.
                    XmlElement encoderPortNode = xmldoc.CreateElement("", "encoderPort", "");
                    encoderPortNode.InnerText = ptzData.EncoderPort;
                    root.AppendChild(encoderPortNode);
                }

                if (ptzData.Pan != null && ptzData.Pan != "")
                {
                    XmlElement panNode = xmldoc.CreateElement("", "pan", "");
                    panNode.InnerText = ptzData.Pan;
                    root.AppendChild(panNode);
                }
                if (ptzData.Tilt != null && ptzData.Tilt != "")
                {
                    XmlElement tiltNode = xmldoc.CreateElement("", "tilt", "");
                    tiltNode.InnerText = ptzData.Tilt;
                    root.AppendChild(tiltNode);
                }

                if (ptzData.Zoom != null && ptzData.Zoom != "")
                {
                    XmlElement zoomNode = xmldoc.CreateElement("", "zoom", "");
                    zoomNode.InnerText = ptzData.Zoom;
                    root.AppendChild(zoomNode);
                }

                // Momentary must be non-null. Only its duration decides whether the element is
                // written.
                if (ptzData.Momentary.Duration != null && ptzData.Momentary.Duration != "")
                {
                    // Momentary is the only nested element in this payload, and it wraps a single
                    // duration child.
                    XmlElement momentryNode = xmldoc.CreateElement("", "Momentary", "");

                    XmlElement durationNode = xmldoc.CreateElement("", "duration", "");
                    durationNode.InnerText = ptzData.Momentary.Duration;
                    momentryNode.AppendChild(durationNode);
                    root.AppendChild(momentryNode);
                }

                // Attaching PTZData last puts it after version, so DeviceInfo ends up with exactly
                // two children: version, then PTZData.
                xmldoc.ChildNodes.Item(1).AppendChild(root);

                // GetTempPath already ends with a separator; Windows path handling tolerates the
                // doubled one. PTZ, motion and focus data all share this one temp.xml, so each
                // call overwrites the previous file, and the returned path must be consumed before
                // the next call.
                string filepath = System.IO.Path.GetTempPath() + @"\temp.xml";
                // Save replaces any existing file at this path. An IO failure such as a locked
                // file throws and lands in the catch below.
                xmldoc.Save(filepath);

                // The generated XML text and the path are both handed to the debug log before the
                // path is returned.
                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", xmldoc.InnerXml);
                DebugLog.generateLog("XMLGenerator::FilePath", filepath);
                return filepath;
            }
            catch
            {
                // The bare catch takes every exception raised while building or saving. The user
                // sees a modal message box, and execution falls through to the null return.
                MessageBox.Show("Failed to write PTZData.xml", "Error");
            }

            // Any failure while building or saving shows a message box and returns null instead of
            // a path.
            return null; ;
        }

        /// <summary>
        /// Writes motion detection settings from an already-scanned region result.
        /// </summary>
        public string fillInMotionDetectionSetting(MotionDetectionSetting mdSetting)
        {
                        
            // The output is DeviceInfo, then version, then MotionDetectionSetting with enabled,
            // the optional granularity, interval and trigger fields, and finally
            // DetectionRegionList. Nothing is written until the whole tree is built, so a failure
            // midway leaves the previous temp.xml as it was.
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = xmldoc.DocumentElement;
                xmldoc.InsertBefore(xmldecl, root);

                XmlElement deviceInfoNode = xmldoc.CreateElement("", "DeviceInfo", "");
                xmldoc.AppendChild(deviceInfoNode);

                XmlElement versionNode = xmldoc.CreateElement("", "version", "");
                versionNode.InnerText = "0.0.1";
                xmldoc.ChildNodes.Item(1).AppendChild(versionNode);
                               
                // GenerateRegionsXML produces the same MotionDetectionSetting layout. This method
                // differs in taking both the settings and the regions from one
                // MotionDetectionSetting object and in saving to the shared temp file.
                root = xmldoc.CreateElement("", "MotionDetectionSetting", "");

                XmlElement enabledNode = xmldoc.CreateElement("", "enabled", "");
                // The enabled flag is always sent, as "1" or "0". The granularity, interval and
                // trigger times are omitted when empty.
                enabledNode.InnerText = mdSetting.MotionDetectionEnabled==true ? "1": "0";
                root.AppendChild(enabledNode);

                // A null or empty string leaves the element out of the document entirely instead
                // of sending an empty element.
                if (mdSetting.RowGranularity != null && mdSetting.RowGranularity != "")
                {
                    XmlElement rowGranularityNode = xmldoc.CreateElement("", "rowGranularity", "");
                    rowGranularityNode.InnerText = mdSetting.RowGranularity;
                    root.AppendChild(rowGranularityNode);
                }

                if (mdSetting.ColumnGranularity != null && mdSetting.ColumnGranularity != "")
                {
                    XmlElement columnGranularityNode = xmldoc.CreateElement("", "columnGranularity", "");
                    columnGranularityNode.InnerText = mdSetting.ColumnGranularity;
                    root.AppendChild(columnGranularityNode);
                }
                if (mdSetting.SamplingInterval != null && mdSetting.SamplingInterval != "")
                {
                    XmlElement samplingIntervalNode = xmldoc.CreateElement("", "samplingInterval", "");
                    samplingIntervalNode.InnerText = mdSetting.SamplingInterval;
                    root.AppendChild(samplingIntervalNode);
                }
                if (mdSetting.StartTriggerTime != null && mdSetting.StartTriggerTime != "")
                {
                    XmlElement startTriggerTimeNode = xmldoc.CreateElement("", "startTriggerTime", "");
                    startTriggerTimeNode.InnerText = mdSetting.StartTriggerTime;
                    root.AppendChild(startTriggerTimeNode);
                }
                if (mdSetting.EndTriggerTime != null && mdSetting.EndTriggerTime != "")
                {
                    XmlElement endTriggerTimeNode = xmldoc.CreateElement("", "endTriggerTime", "");
                    endTriggerTimeNode.InnerText = mdSetting.EndTriggerTime;
                    root.AppendChild(endTriggerTimeNode);
                }

                //regions
                XmlElement mainNode = xmldoc.CreateElement("", "DetectionRegionList", "");
                // With no regions, an empty DetectionRegionList is still sent.
                if (mdSetting.NewScanResult.size > 0)
                {
                    // The regions are walked from last to first, and regionIndex is size - i. The
                    // last list entry is therefore sent as index 1 and the first as index size.
                    // For example, with size 3, i = 2, 1, 0 give indexes 1, 2, 3.
                    for (int i = mdSetting.NewScanResult.size-1; i >=0 ; i--)
                    {

                        // The loop indexes regionList with positions from size - 1 down to 0, so
                        // regionList must hold at least size entries. A shorter list throws, and
                        // the error ends in the catch with a null return.
                        XmlElement subNode = xmldoc.CreateElement("", "DetectionRegionEntry", "");


                        // Each entry starts with regionIndex, then holds either maskEnabled alone
                        // or the enabled, sensitivityLevel and detectionThreshold trio, and always
                        // ends with RegionCoordinatesList.
                        XmlElement mdRegionidxNode = xmldoc.CreateElement("", "regionIndex", "");
                        mdRegionidxNode.InnerText = (mdSetting.NewScanResult.size - i).ToString();
                        subNode.AppendChild(mdRegionidxNode);
                        // A masked region sends only maskEnabled. An unmasked region sends
                        // enabled, sensitivityLevel and detectionThreshold. The two sets are
                        // mutually exclusive per entry.
                        if (mdSetting.NewScanResult.regionList[i].maskEnabledFlag)
                        {
                            
                            // mdRegionidxNode is reused as a scratch variable once regionIndex has
                            // been attached. Each reassignment creates a new element, so the
                            // children already appended are not affected.
                            mdRegionidxNode = xmldoc.CreateElement("", "maskEnabled", "");
                            mdRegionidxNode.InnerText = mdSetting.NewScanResult.regionList[i].maskEnabled.ToString();
                            subNode.AppendChild(mdRegionidxNode);
                        }
                        else
                        {
                            mdRegionidxNode = xmldoc.CreateElement("", "enabled", "");
                            mdRegionidxNode.InnerText = mdSetting.NewScanResult.regionList[i].enabled.ToString();
                            subNode.AppendChild(mdRegionidxNode); 
                            mdRegionidxNode = xmldoc.CreateElement("", "sensitivityLevel", "");
                            mdRegionidxNode.InnerText = mdSetting.NewScanResult.regionList[i].sensitivity.ToString();
                            subNode.AppendChild(mdRegionidxNode);  
                            mdRegionidxNode = xmldoc.CreateElement("", "detectionThreshold", "");
                            mdRegionidxNode.InnerText = mdSetting.NewScanResult.regionList[i].threshold.ToString();
                            subNode.AppendChild(mdRegionidxNode);
                        }

                        mdRegionidxNode = xmldoc.CreateElement("", "RegionCoordinatesList", "");

                        // Points here are written exactly as stored. Unlike the rectangle paths,
                        // they get no coordinate conversion or Y flip.
                        for (int j = 0; j < mdSetting.NewScanResult.regionList[i].pointList.Count; j++)
                        {
                            // Each stored point becomes one RegionCoordinatesEntry holding
                            // positionX then positionY, in the point list's own order. An empty
                            // point list produces an empty RegionCoordinatesList.
                            XmlElement mdRegionidxSubNode = xmldoc.CreateElement("", "RegionCoordinatesEntry", "");
                            XmlElement mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionX", "");
                            mdRegionidxSubNode1.InnerText = mdSetting.NewScanResult.regionList[i].pointList[j].X.ToString();
                            mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                            mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionY", "");
                            mdRegionidxSubNode1.InnerText = mdSetting.NewScanResult.regionList[i].pointList[j].Y.ToString();
                            mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                            mdRegionidxNode.AppendChild(mdRegionidxSubNode);
                        }

                        // The coordinates list is appended after the flag elements, so it is
                        // always the last child of its entry.
                        subNode.AppendChild(mdRegionidxNode);

                        // Entries are appended in loop order, so the document lists them by
                        // ascending regionIndex. The entry with index 1, built from the last list
                        // element, comes first.
                        mainNode.AppendChild(subNode);
                    }
                }
                root.AppendChild(mainNode);

                xmldoc.ChildNodes.Item(1).AppendChild(root);

                string filepath = System.IO.Path.GetTempPath() + @"\temp.xml";
                xmldoc.Save(filepath);

                // Unlike the PTZ and focus methods, only the XML text is logged here and the path
                // is not.
                DebugLog.generateLog("XMLGenerator::fillInMotionDetectionSetting", xmldoc.InnerXml);

                return filepath;
            }
            catch
            {
                MessageBox.Show("Failed to write MotionDetectionSetting.xml", "Error");
            }

            return null; ;
        }
        
        /// <summary>
        /// Writes motion detection settings from rectangles drawn on screen, using the current
        /// viewer settings for the global fields.
        /// </summary>
        public void GenerateRegionsXML(List<Rectangle> rectangles,List<RegionProperties> regionProperties, string filepath, ViewerSetting viewerSetting, int Height, int Width)
        {

            // The global fields come from viewerSetting.MotionDetectionSettings rather than a
            // parameter, so they reflect whatever the viewer holds at call time. The result is
            // saved to the caller's filepath and nothing is returned, so a failure shows only as
            // the message box and as a file that was not rewritten.
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = xmldoc.DocumentElement;
                xmldoc.InsertBefore(xmldecl, root);

                XmlElement deviceInfoNode = xmldoc.CreateElement("", "DeviceInfo", "");
                xmldoc.AppendChild(deviceInfoNode);

                XmlElement versionNode = xmldoc.CreateElement("", "version", "");
                versionNode.InnerText = "0.0.1";
                xmldoc.ChildNodes.Item(1).AppendChild(versionNode);

                // Up to the region list, the layout matches fillInMotionDetectionSetting. Each
                // entry here also carries regionName, which that method never writes.
                root = xmldoc.CreateElement("", "MotionDetectionSetting", "");

                XmlElement enabledNode = xmldoc.CreateElement("", "enabled", "");
                enabledNode.InnerText = viewerSetting.MotionDetectionSettings.MotionDetectionEnabled == true ? "1" : "0";
                root.AppendChild(enabledNode);

                if (viewerSetting.MotionDetectionSettings.RowGranularity != null && viewerSetting.MotionDetectionSettings.RowGranularity != "")
                {
                    XmlElement rowGranularityNode = xmldoc.CreateElement("", "rowGranularity", "");
                    rowGranularityNode.InnerText = viewerSetting.MotionDetectionSettings.RowGranularity;
                    root.AppendChild(rowGranularityNode);
                }

                if (viewerSetting.MotionDetectionSettings.ColumnGranularity != null && viewerSetting.MotionDetectionSettings.ColumnGranularity != "")
                {
                    XmlElement columnGranularityNode = xmldoc.CreateElement("", "columnGranularity", "");
                    columnGranularityNode.InnerText = viewerSetting.MotionDetectionSettings.ColumnGranularity;
                    root.AppendChild(columnGranularityNode);
                }
                if (viewerSetting.MotionDetectionSettings.SamplingInterval != null && viewerSetting.MotionDetectionSettings.SamplingInterval != "")
                {
                    XmlElement samplingIntervalNode = xmldoc.CreateElement("", "samplingInterval", "");
                    samplingIntervalNode.InnerText = viewerSetting.MotionDetectionSettings.SamplingInterval;
                    root.AppendChild(samplingIntervalNode);
                }
                if (viewerSetting.MotionDetectionSettings.StartTriggerTime != null && viewerSetting.MotionDetectionSettings.StartTriggerTime != "")
                {
                    XmlElement startTriggerTimeNode = xmldoc.CreateElement("", "startTriggerTime", "");
                    startTriggerTimeNode.InnerText = viewerSetting.MotionDetectionSettings.StartTriggerTime;
                    root.AppendChild(startTriggerTimeNode);
                }
                if (viewerSetting.MotionDetectionSettings.EndTriggerTime != null && viewerSetting.MotionDetectionSettings.EndTriggerTime != "")
                {
                    XmlElement endTriggerTimeNode = xmldoc.CreateElement("", "endTriggerTime", "");
                    endTriggerTimeNode.InnerText = viewerSetting.MotionDetectionSettings.EndTriggerTime;
                    root.AppendChild(endTriggerTimeNode);
                }

                //regions
                XmlElement mainNode = xmldoc.CreateElement("", "DetectionRegionList", "");
                // regionIndex is 1-based and follows list order. regionProperties[i] must describe
                // rectangles[i], so both lists need the same length and order.
                if (rectangles.Count > 0)
                {
                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        // Each rectangle is logged twice, before and after conversion, with top,
                        // left, bottom, right, width and height. This lets the view and camera
                        // coordinate spaces be compared side by side in the log.
                        DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", String.Format("top: {0}, left: {1}, bottom: {2}, right: {3}, width: {4}, height: {5}", rectangles[i].Top, rectangles[i].Left, rectangles[i].Bottom, rectangles[i].Right, rectangles[i].Width, rectangles[i].Height));
                        // Rectangles come in view coordinates of the given Height and Width and
                        // are mapped to camera coordinates before the Y flip below.
                        Rectangle tempRect = Common.setCordinatesToCamera(rectangles[i], viewerSetting, Height, Width);

                        DebugLog.generateLog("XMLGenerator::GenerateRegionsXML() setCordinatesToCamera", String.Format("top: {0}, left: {1}, bottom: {2}, right: {3}, width: {4}, height: {5}", tempRect.Top, tempRect.Left, tempRect.Bottom, tempRect.Right, tempRect.Width, tempRect.Height));
                        XmlElement subNode = xmldoc.CreateElement("", "DetectionRegionEntry", "");

                        XmlElement mdRegionidxNode = xmldoc.CreateElement("", "regionIndex", "");
                        // Example: with three rectangles, the indexes are 1, 2 and 3 in list
                        // order. This runs the opposite way from fillInMotionDetectionSetting,
                        // where the first list element gets the highest index.
                        mdRegionidxNode.InnerText = (i + 1).ToString();
                        subNode.AppendChild(mdRegionidxNode);

                        mdRegionidxNode = xmldoc.CreateElement("", "regionName", "");
                        // The name is written as given. The DOM escapes markup characters such as
                        // < and & in InnerText when it saves, so names need no escaping here.
                        mdRegionidxNode.InnerText = regionProperties[i].Name;
                        subNode.AppendChild(mdRegionidxNode);

                        // Inclusion regions report their own active flag. Any other type is sent
                        // as a mask that is always on.
                        if (regionProperties[i].RegionType == VideoRegionType.Inclusion)
                        {

                            mdRegionidxNode = xmldoc.CreateElement("", "enabled", "");
                            mdRegionidxNode.InnerText = Convert.ToInt32(regionProperties[i].IsActive).ToString();
                            subNode.AppendChild(mdRegionidxNode);
                        }
                        else
                        {
                            // An Exclusion region therefore ends up with only regionIndex,
                            // regionName, maskEnabled and its coordinates, because the sensitivity
                            // block below also skips it.
                            mdRegionidxNode = xmldoc.CreateElement("", "maskEnabled", "");
                            mdRegionidxNode.InnerText = "1";//always enabled
                            subNode.AppendChild(mdRegionidxNode);
                        }

                        // Every region type except Exclusion carries sensitivity and threshold,
                        // including types that are neither Inclusion nor Exclusion.
                        if (regionProperties[i].RegionType != VideoRegionType.Exclusion)
                        {
                            mdRegionidxNode = xmldoc.CreateElement("", "sensitivityLevel", "");
                            mdRegionidxNode.InnerText = regionProperties[i].Sensitivity.ToString();
                            subNode.AppendChild(mdRegionidxNode);

                            mdRegionidxNode = xmldoc.CreateElement("", "detectionThreshold", "");
                            mdRegionidxNode.InnerText = regionProperties[i].Threshold.ToString();
                            subNode.AppendChild(mdRegionidxNode);
                        }

                        // Corner order is (L, H-B), (L, H-T), (R', H-T), (R', H-B), with H =
                        // VideoHeight. Subtracting from VideoHeight moves the origin from the
                        // top-left of the image to the bottom-left. For example, with VideoHeight
                        // 480, Top 40 becomes 440 and Bottom 200 becomes 280.
                        mdRegionidxNode = xmldoc.CreateElement("", "RegionCoordinatesList", "");

                        // Example: with VideoHeight 480 and a converted rectangle with Left 10,
                        // Top 40 and Bottom 200, the four corners are (10, 280), (10, 440), (R',
                        // 440) and (R', 280). R' is the text setRectengleWidth returns for the
                        // right edge.
                        XmlElement mdRegionidxSubNode = xmldoc.CreateElement("", "RegionCoordinatesEntry", "");
                        XmlElement mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionX", "");
                        mdRegionidxSubNode1.InnerText = tempRect.Left.ToString();
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionY", "");
                        // The camera's Y axis counts up from the bottom of the image, so the
                        // rectangle's bottom edge gives the smaller Y.
                        mdRegionidxSubNode1.InnerText = (viewerSetting.VideoHeight - tempRect.Bottom).ToString();
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxNode.AppendChild(mdRegionidxSubNode);

                        mdRegionidxSubNode = xmldoc.CreateElement("", "RegionCoordinatesEntry", "");

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionX", "");
                        // The second corner keeps the left X and takes its Y from the top edge, so
                        // the first two corners run up the left side.
                        mdRegionidxSubNode1.InnerText = tempRect.Left.ToString();
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionY", "");
                        mdRegionidxSubNode1.InnerText = (viewerSetting.VideoHeight - tempRect.Top).ToString();
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxNode.AppendChild(mdRegionidxSubNode);

                        mdRegionidxSubNode = xmldoc.CreateElement("", "RegionCoordinatesEntry", "");
                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionX", "");
                        // The right-edge X is the string returned by setRectengleWidth, while the
                        // left-edge X is the converted Left printed directly. The two X values are
                        // therefore formatted by different code.
                        mdRegionidxSubNode1.InnerText = Common.setRectengleWidth(viewerSetting, tempRect.Right);

                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionY", "");
                        mdRegionidxSubNode1.InnerText = (viewerSetting.VideoHeight - tempRect.Top).ToString();
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxNode.AppendChild(mdRegionidxSubNode);

                        mdRegionidxSubNode = xmldoc.CreateElement("", "RegionCoordinatesEntry", "");
                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionX", "");
                        mdRegionidxSubNode1.InnerText = Common.setRectengleWidth(viewerSetting, tempRect.Right);

                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionY", "");
                        mdRegionidxSubNode1.InnerText = (viewerSetting.VideoHeight - tempRect.Bottom).ToString();
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);
                        mdRegionidxNode.AppendChild(mdRegionidxSubNode);

                        subNode.AppendChild(mdRegionidxNode);

                        mainNode.AppendChild(subNode);
                    }
                }
                root.AppendChild(mainNode);

                // Attaching the finished MotionDetectionSetting last keeps version ahead of it
                // inside DeviceInfo.
                xmldoc.ChildNodes.Item(1).AppendChild(root);


                // The file is saved to the caller's path without logging the generated XML.
                xmldoc.Save(filepath);

            }
            catch
            {
                MessageBox.Show("Failed to write MotionDetectionSetting.xml", "Error");
            }
        }

        /// <summary>
        /// Builds a FocusData request that carries a single focus value and saves it to the shared
        /// temp file. It returns the path, or null after a message box on failure. The value is
        /// written as given, so any non-empty string, including one made only of spaces, produces a
        /// focus element.
        /// </summary>
        public string fillInFocusData(string focusData)
        {

            XmlDocument xmldoc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = xmldoc.DocumentElement;
                xmldoc.InsertBefore(xmldecl, root);

                XmlElement deviceInfoNode = xmldoc.CreateElement("", "DeviceInfo", "");
                xmldoc.AppendChild(deviceInfoNode);

                XmlElement versionNode = xmldoc.CreateElement("", "version", "");
                versionNode.InnerText = "0.0.1";
                xmldoc.ChildNodes.Item(1).AppendChild(versionNode);

                root = xmldoc.CreateElement("", "FocusData", "");

                // A null or empty focus value produces an empty FocusData element, and the file is
                // still written.
                if (focusData != null && focusData != "")
                {
                    XmlElement focusNode = xmldoc.CreateElement("", "focus", "");
                    focusNode.InnerText = focusData;
                    root.AppendChild(focusNode);
                }

                // FocusData is appended after version, so DeviceInfo always holds version then
                // FocusData, whether or not focus is present.
                xmldoc.ChildNodes.Item(1).AppendChild(root);

                string filepath = System.IO.Path.GetTempPath() + @"\temp.xml";
                xmldoc.Save(filepath);

                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", xmldoc.InnerXml);
                DebugLog.generateLog("XMLGenerator::FilePath", filepath);
                return filepath;
            }
            catch
            {
                MessageBox.Show("Failed to write FocusData.xml", "Error");
            }

            return null; ;
        }

        /// <summary>
        /// Writes a motorized lens command with its operation type, two parameters and a focus
        /// region.
        /// </summary>
        public void GenerateMotionZoomXML(int Type, int Param1,string Param2, Rectangle rcSR, string filepath, ViewerSetting viewerSetting,bool specifyRegion)
        {
            // The finished document is DeviceInfo, then version, then MotorizedLensSetting holding
            // one MotLensControl. MotLensControl contains motLensOpType, motLensOpParams1,
            // motLensOpParams2 and FocusRegionCoordinatesList, in that order. Several nodes are
            // attached early and moved later, and the final tree is decided by each node's last
            // AppendChild, not its first.
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = xmldoc.DocumentElement;
                xmldoc.InsertBefore(xmldecl, root);

                XmlElement deviceInfoNode = xmldoc.CreateElement("", "DeviceInfo", "");
                xmldoc.AppendChild(deviceInfoNode);

                XmlElement versionNode = xmldoc.CreateElement("", "version", "");
                versionNode.InnerText = "0.0.1";
                xmldoc.ChildNodes.Item(1).AppendChild(versionNode);

                root = xmldoc.CreateElement("", "MotorizedLensSetting", "");
        
                XmlElement mainNode = xmldoc.CreateElement("", "MotLensControl", "");

                XmlElement mdRegionidxNode = xmldoc.CreateElement("", "motLensOpType", "");
                // Type and Param1 are ints, so their text is the plain number. Param2 is sent as
                // the caller's string.
                mdRegionidxNode.InnerText = Type.ToString();
                mainNode.AppendChild(mdRegionidxNode);

                mdRegionidxNode = xmldoc.CreateElement("", "motLensOpParams1", "");
                mdRegionidxNode.InnerText = Param1.ToString();
                mainNode.AppendChild(mdRegionidxNode);

                mdRegionidxNode = xmldoc.CreateElement("", "motLensOpParams2", "");
                // Param2 is already a string, and a null Param2 throws here and ends in the catch.
                mdRegionidxNode.InnerText = Param2.ToString();
                mainNode.AppendChild(mdRegionidxNode);

                root.AppendChild(mainNode);

                // root is attached to DeviceInfo here and again below. Appending a node that is
                // already in the tree moves it instead of copying it, so DeviceInfo ends up with a
                // single MotorizedLensSetting.
                xmldoc.ChildNodes.Item(1).AppendChild(root);

                // The coordinates list is filled by one of the two branches below. It is attached
                // to MotLensControl only at the end, after the three operation fields.
                XmlElement focusRegionSubNode = xmldoc.CreateElement("", "FocusRegionCoordinatesList", "");
                XmlElement focusRegionEntryNode, mdRegionidxSubNode;

                // Only operation type 4 with specifyRegion set sends camera-style coordinates,
                // with Y measured from the bottom. Every other call sends rcSR's raw
                // Left/Top/Right/Bottom unchanged.
                if (Type == 4 && specifyRegion!=false)
                {

                    // Example: with VideoHeight 1080 and rcSR Left 10, Top 100, Right 200 and
                    // Bottom 300, this branch writes (10, 980), (10, 780), (R', 780) and (R',
                    // 980). R' is the text setRectengleWidth returns for 200. No
                    // setCordinatesToCamera step is applied to rcSR in either branch, so only the
                    // Y flip and the right-edge formatting change it.
                    mdRegionidxSubNode = xmldoc.CreateElement("", "FocusRegionCoordinatesEntry", "");

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionX", "");
                    focusRegionEntryNode.InnerText = rcSR.Left.ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionY", "");
                    focusRegionEntryNode.InnerText = (viewerSetting.VideoHeight - rcSR.Top).ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionSubNode.AppendChild(mdRegionidxSubNode);

                    // Appending the same entry again only moves it to the end of the same list, so
                    // each corner appears once.
                    focusRegionSubNode.AppendChild(mdRegionidxSubNode);

                    // The second corner shares the first one's X and takes its Y from the bottom
                    // edge, so the first two entries run down the left side.
                    mdRegionidxSubNode = xmldoc.CreateElement("", "FocusRegionCoordinatesEntry", "");

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionX", "");
                    focusRegionEntryNode.InnerText = rcSR.Left.ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionY", "");
                    focusRegionEntryNode.InnerText = (viewerSetting.VideoHeight - rcSR.Bottom).ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    // An entry appended to root and then to the coordinates list ends up only in
                    // the list, because a node has one parent.
                    root.AppendChild(mdRegionidxSubNode);

                    focusRegionSubNode.AppendChild(mdRegionidxSubNode);

                    mdRegionidxSubNode = xmldoc.CreateElement("", "FocusRegionCoordinatesEntry", "");

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionX", "");
                    // The third corner moves to the right edge at the bottom Y, and its X is
                    // formatted by setRectengleWidth, as in the region methods.
                    focusRegionEntryNode.InnerText = Common.setRectengleWidth(viewerSetting, rcSR.Right);

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionY", "");
                    focusRegionEntryNode.InnerText = (viewerSetting.VideoHeight - rcSR.Bottom).ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    root.AppendChild(mdRegionidxSubNode);

                    focusRegionSubNode.AppendChild(mdRegionidxSubNode);

                    mdRegionidxSubNode = xmldoc.CreateElement("", "FocusRegionCoordinatesEntry", "");

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionX", "");
                    focusRegionEntryNode.InnerText = Common.setRectengleWidth(viewerSetting, rcSR.Right);

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionY", "");
                    // The fourth corner closes the loop at the right edge and top Y. This entry is
                    // appended directly to the list and never passes through root.
                    focusRegionEntryNode.InnerText = (viewerSetting.VideoHeight - rcSR.Top).ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionSubNode.AppendChild(mdRegionidxSubNode);

                }
                else
                {
                    // Corner order here is (L, T), (L, B), (R, B), (R, T), all in rcSR's own
                    // coordinates.
                    mdRegionidxSubNode = xmldoc.CreateElement("", "FocusRegionCoordinatesEntry", "");

                    // Example: the same rcSR with Left 10, Top 100, Right 200 and Bottom 300 gives
                    // (10, 100), (10, 300), (200, 300) and (200, 100). Here the right edge is
                    // plain ToString output, not setRectengleWidth.
                    focusRegionEntryNode = xmldoc.CreateElement("", "positionX", "");
                    focusRegionEntryNode.InnerText = rcSR.Left.ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionY", "");
                    focusRegionEntryNode.InnerText = rcSR.Top.ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionSubNode.AppendChild(mdRegionidxSubNode);

                    focusRegionSubNode.AppendChild(mdRegionidxSubNode);

                    mdRegionidxSubNode = xmldoc.CreateElement("", "FocusRegionCoordinatesEntry", "");

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionX", "");
                    focusRegionEntryNode.InnerText = rcSR.Left.ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionY", "");
                    focusRegionEntryNode.InnerText = rcSR.Bottom.ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    // As in the other branch, this entry moves from root into the coordinates list
                    // on the next line, so root keeps none of these entries.
                    root.AppendChild(mdRegionidxSubNode);

                    focusRegionSubNode.AppendChild(mdRegionidxSubNode);

                    mdRegionidxSubNode = xmldoc.CreateElement("", "FocusRegionCoordinatesEntry", "");

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionX", "");
                    focusRegionEntryNode.InnerText = rcSR.Right.ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionY", "");
                    focusRegionEntryNode.InnerText = rcSR.Bottom.ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    root.AppendChild(mdRegionidxSubNode);

                    focusRegionSubNode.AppendChild(mdRegionidxSubNode);

                    mdRegionidxSubNode = xmldoc.CreateElement("", "FocusRegionCoordinatesEntry", "");

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionX", "");
                    focusRegionEntryNode.InnerText = rcSR.Right.ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionEntryNode = xmldoc.CreateElement("", "positionY", "");
                    focusRegionEntryNode.InnerText = rcSR.Top.ToString();

                    mdRegionidxSubNode.AppendChild(focusRegionEntryNode);

                    focusRegionSubNode.AppendChild(mdRegionidxSubNode);
                    
                }

                // The coordinates list is added after the three operation fields, so
                // MotLensControl always ends with FocusRegionCoordinatesList, even when the region
                // is not used.
                mainNode.AppendChild(focusRegionSubNode);
                // mainNode is already a child of root, so this moves it to root's last position.
                // By this point every entry that was briefly under root has moved into the
                // coordinates list, so MotLensControl is root's only child.
                root.AppendChild(mainNode);
                // root is likewise already under DeviceInfo and is only moved to the end, after
                // version.
                xmldoc.ChildNodes.Item(1).AppendChild(root);

                // The document is saved to the caller's path. Nothing is returned, so a failure
                // shows only as the message box.
                xmldoc.Save(filepath);
                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", xmldoc.InnerXml);
                DebugLog.generateLog("XMLGenerator::FilePath", filepath);
            }
            catch
            {
                MessageBox.Show("Failed to write MotionDetectionSetting.xml", "Error");
            }
        }

        /// <summary>
        /// Writes privacy zone settings, including the mask colour and every region rectangle.
        /// </summary>
        public void GeneratePrivacyRegionsXML(List<Rectangle> rectangles, List<RegionProperties> regionProperties, string filepath, ViewerSetting viewerSetting, int Height, int Width, Resolutions CurrentResolution, Boolean IsPtz)
        {

            // The document is DeviceInfo, then version, then PrivacyZoneSetting with enabled,
            // privacyColor and PrivacyRegionList. Each entry holds regionIndex, regionName,
            // enabled and a RegionCoordinatesList of four corners. Height, Width and
            // CurrentResolution go straight to the conversion helper for each rectangle, and
            // regionProperties must line up with rectangles by position.
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = xmldoc.DocumentElement;
                xmldoc.InsertBefore(xmldecl, root);

                XmlElement deviceInfoNode = xmldoc.CreateElement("", "DeviceInfo", "");
                xmldoc.AppendChild(deviceInfoNode);

                XmlElement versionNode = xmldoc.CreateElement("", "version", "");
                versionNode.InnerText = "0.0.1";
                xmldoc.ChildNodes.Item(1).AppendChild(versionNode);

                root = xmldoc.CreateElement("", "PrivacyZoneSetting", "");

                XmlElement enabledNode = xmldoc.CreateElement("", "enabled", "");
                // Only this global enabled flag and the colour come from viewerSetting. Every
                // per-region value comes from the two lists.
                enabledNode.InnerText = viewerSetting.PrivacyRegionSettings.PrivacyRegionEnabled == true ? "1" : "0";
                root.AppendChild(enabledNode);

                XmlElement colorNode = xmldoc.CreateElement("", "privacyColor", "");
                // The colour is written in the hex form produced by setColourHEXValue.
                colorNode.InnerText = Common.setColourHEXValue(viewerSetting.PrivacyRegionSettings.PrivacyRegionColor);
                root.AppendChild(colorNode);

                //regions
                XmlElement mainNode = xmldoc.CreateElement("", "PrivacyRegionList", "");
                if (rectangles.Count > 0)
                {
                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        
                        // Privacy regions use the resolution-aware conversion, unlike the motion
                        // and exposure paths.
                        Rectangle tempRect = Common.setCordinatesToCameraPZ(rectangles[i], viewerSetting, Height, Width, CurrentResolution);
                        XmlElement subNode = xmldoc.CreateElement("", "PrivacyRegionEntry", "");

                        XmlElement mdRegionidxNode = xmldoc.CreateElement("", "regionIndex", "");
                        // PTZ cameras receive each region's stored Index. Other models are
                        // renumbered 1..n by list position, so removing a region shifts the
                        // indexes of the ones after it.
                        if (IsPtz)
                        {
                            // Example: on a PTZ camera, regions stored with Index 2 and 5 are sent
                            // as 2 and 5. On another model, the same two regions are sent as 1 and
                            // 2.
                            mdRegionidxNode.InnerText =Convert.ToString(regionProperties[i].Index);
                        }
                        else
                        {
                            mdRegionidxNode.InnerText = (i + 1).ToString();
                        }
                        subNode.AppendChild(mdRegionidxNode);

                        mdRegionidxNode = xmldoc.CreateElement("", "regionName", "");
                        mdRegionidxNode.InnerText = regionProperties[i].Name;
                        subNode.AppendChild(mdRegionidxNode);

                        mdRegionidxNode = xmldoc.CreateElement("", "enabled", "");
                        // Every privacy region sends its own enabled flag from IsActive. There is
                        // no mask or sensitivity branch like the one in motion detection.
                        mdRegionidxNode.InnerText = Convert.ToInt32(regionProperties[i].IsActive).ToString();
                        subNode.AppendChild(mdRegionidxNode);

                        // Corner order for privacy regions is (L, H-T), (L, H-B), (R', H-B), (R',
                        // H-T), which differs from the motion-detection order.
                        mdRegionidxNode = xmldoc.CreateElement("", "RegionCoordinatesList", "");

                        XmlElement mdRegionidxSubNode = xmldoc.CreateElement("", "RegionCoordinatesEntry", "");
                        XmlElement mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionX", "");
                        // X values are written without clamping. Only the Y values below are
                        // limited to zero.
                        mdRegionidxSubNode1.InnerText = tempRect.Left.ToString();
                       
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionY", "");
                        // A result at or below zero is sent as "0", so a rectangle that reaches
                        // past VideoHeight never produces a negative Y. For example, with
                        // VideoHeight 576 and Top 600, "0" is sent instead of -24.
                        mdRegionidxSubNode1.InnerText = viewerSetting.VideoHeight - tempRect.Top > 0 ? (viewerSetting.VideoHeight - tempRect.Top).ToString() : "0";
                        
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxNode.AppendChild(mdRegionidxSubNode);

                        mdRegionidxSubNode = xmldoc.CreateElement("", "RegionCoordinatesEntry", "");
                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionX", "");
                        mdRegionidxSubNode1.InnerText = tempRect.Left.ToString();
                      
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionY", "");
                        // Example: with VideoHeight 576, Top 100 and Bottom 300, the four Y values
                        // are 476, 276, 276 and 476 in corner order. None of them reaches the zero
                        // clamp.
                        mdRegionidxSubNode1.InnerText = viewerSetting.VideoHeight - tempRect.Bottom > 0 ? (viewerSetting.VideoHeight - tempRect.Bottom).ToString() : "0";
                        
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxNode.AppendChild(mdRegionidxSubNode);

                        mdRegionidxSubNode = xmldoc.CreateElement("", "RegionCoordinatesEntry", "");
                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionX", "");
                        // The right-edge X goes through setRectengleWidth, which returns the text
                        // written here.
                        mdRegionidxSubNode1.InnerText = Common.setRectengleWidth(viewerSetting, tempRect.Right);
                      
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionY", "");
                        mdRegionidxSubNode1.InnerText = viewerSetting.VideoHeight - tempRect.Bottom > 0 ? (viewerSetting.VideoHeight - tempRect.Bottom).ToString() : "0";
                      
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxNode.AppendChild(mdRegionidxSubNode);

                        mdRegionidxSubNode = xmldoc.CreateElement("", "RegionCoordinatesEntry", "");
                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionX", "");
                        mdRegionidxSubNode1.InnerText = Common.setRectengleWidth(viewerSetting, tempRect.Right);
                       
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "positionY", "");
                        mdRegionidxSubNode1.InnerText = viewerSetting.VideoHeight - tempRect.Top > 0 ? (viewerSetting.VideoHeight - tempRect.Top).ToString() : "0";
                       
                        mdRegionidxSubNode.AppendChild(mdRegionidxSubNode1);
                        mdRegionidxNode.AppendChild(mdRegionidxSubNode);

                        subNode.AppendChild(mdRegionidxNode);

                        mainNode.AppendChild(subNode);
                    }
                }
                root.AppendChild(mainNode);

                // PrivacyZoneSetting is attached last, after version, once every entry has been
                // built.
                xmldoc.ChildNodes.Item(1).AppendChild(root);


                xmldoc.Save(filepath);
                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", xmldoc.InnerXml);
                DebugLog.generateLog("XMLGenerator::FilePath", filepath);
            }
            catch
            {
                MessageBox.Show("Failed to write PrivacyZoneSetting.xml", "Error");
            }
        }

        /// <summary>
        /// Merges the caller's exposure and image values with the camera's current settings,
        /// fetched fresh, and writes the complete CameraSetting document to filepath.
        /// </summary>
        public Boolean GenerateCameraSettingXML(List<Rectangle> rectangles, List<RegionProperties> regionProperties, string filepath, ViewerSetting viewerSetting, int Height, int Width, string whiteBalanceMode, string rGain, string bGain, string exposureLevel, string exposureMode, string minExposureTime, string maxExposureTime, string minExpGainControl, string maxExpGainControl, string irisMode,string autoIrisSensitivity, string enableLowLightComp, string enableDRX, string enableGammaCurve, string expMeasureMode, string irisAdj, string irisSpeed, string drxSensitivity, string drxStrength, string exposureRatio, Boolean flickerless, bool isPTZCameraModel, string day2NightThreshold,
             Boolean videoFlip, Boolean videoMirror, string wdrEnable, string wdrSensitivity, string wdrStrength, string aeConvergeSpeed, string aeSensitivity, string aeSpeedLevel, string mountType,string cameraDewarpMode)
        {
            // Configuration is built from viewerSetting and asked for the camera's current
            // settings as XML text. This request and the checks after it run before the try block,
            // so an exception thrown by getCameraSetting itself is not caught here and reaches the
            // caller.
            Configuration conf = new Configuration(viewerSetting);
            string camcongigxml = conf.getCameraSetting();
            // This method returns false only when the camera reply contains "Illegal Login", so
            // callers can tell a rejected login apart from other failures. An empty reply and any
            // exception below both show a message box and still return true.
            if (String.IsNullOrEmpty(camcongigxml))
            {
                MessageBox.Show("Error in retrieving Camera Setting from camera.", "Error");
                return true;
            }
            else if (camcongigxml.IndexOf("Illegal Login", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                return false;
            }

            // xmldoc1 is the document being built, while the camera reply lives in a separate
            // xmldoc inside the try. root and ExposureRegionListNode are declared out here because
            // they are filled inside the using block and still used after it ends.
            XmlDocument xmldoc1 = new XmlDocument();

            Boolean iscamconfigxmlnull = false;
            XmlElement root;
            XmlElement ExposureRegionListNode;
            try
            {
                // The reply is loaded into a DOM and written straight to filepath so DataSet.ReadXml
                // can parse it from disk. The same file is overwritten by the new document at the end,
                // so filepath holds the camera's current settings only until the rebuild succeeds.
                // Clearing XmlResolver keeps LoadXml from fetching any external entities or DTDs the
                // reply refers to.
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(camcongigxml);
                xmldoc.Save(filepath);

                // The DataSet infers its tables from the saved file. Each element with child
                // elements, such as CameraSetting and the DayNightFilter nested in it, becomes a
                // table whose columns are its simple child elements, and values are read from row
                // 0. The using block disposes the DataSet once the camera-sourced fields and the
                // region list are built.
                using (DataSet ds = new DataSet())
                {

                    ds.ReadXml(filepath);

                    // When the reply has no CameraSetting table, or the table has no rows, every
                    // camera-sourced field below falls back to its fixed default instead of
                    // indexing Rows[0]. That avoids an IndexOutOfRange on an empty reply.
                    if (!(ds.Tables.Contains("CameraSetting")) || ds.Tables["CameraSetting"].Rows.Count <= 0)
                    {
                        iscamconfigxmlnull = true;
                    }


                    // The declaration and the DeviceInfo/version skeleton are built the same way
                    // as in the methods above. They are created inside the using block while the
                    // DataSet is still available for field values.
                    XmlDeclaration xmldecl;
                    xmldecl = xmldoc1.CreateXmlDeclaration("1.0", "UTF-8", null);
                    root = xmldoc1.DocumentElement;
                    xmldoc1.InsertBefore(xmldecl, root);

                    XmlElement deviceInfoNode = xmldoc1.CreateElement("", "DeviceInfo", "");
                    xmldoc1.AppendChild(deviceInfoNode);

                    XmlElement versionNode = xmldoc1.CreateElement("", "version", "");
                    versionNode.InnerText = "0.0.1";
                    xmldoc1.ChildNodes.Item(1).AppendChild(versionNode);

                    root = xmldoc1.CreateElement("", "CameraSetting", "");
                    // Fields are written in a fixed order that interleaves camera-sourced and
                    // caller-supplied values, starting with powerLineFrequencyMode. Each
                    // camera-sourced field follows one rule: a fixed default when there is no
                    // CameraSetting row, the value from row 0 when the column exists, and the same
                    // default when it does not.
                    XmlElement powerLineFrequencyModeNode = xmldoc1.CreateElement("", "powerLineFrequencyMode", "");
                    if (iscamconfigxmlnull)
                    {
                        powerLineFrequencyModeNode.InnerText = "2";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("powerLineFrequencyMode"))
                        {
                            // Only Rows[0] is read. A DBNull value prints as an empty string,
                            // which is then sent as an empty element.
                            powerLineFrequencyModeNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["powerLineFrequencyMode"].ToString();
                        }
                        else
                        {
                            powerLineFrequencyModeNode.InnerText = "2";
                        }

                    }
                    root.AppendChild(powerLineFrequencyModeNode);
                    XmlElement whiteBalanceModeNode = xmldoc1.CreateElement("", "whiteBalanceMode", "");
                    // The caller-supplied fields follow one rule: a blank or whitespace value
                    // falls back to the fixed default in the else branch, and anything else is
                    // sent as given. Calling Trim on a null argument throws, and the outer catch
                    // turns that into a message box and a return of true.
                    if (whiteBalanceMode.Trim() != "")
                    {
                        whiteBalanceModeNode.InnerText = whiteBalanceMode;
                    }
                    else
                    {
                        whiteBalanceModeNode.InnerText = "1";
                    }
                    root.AppendChild(whiteBalanceModeNode);
                    // whiteBalanceLevel is echoed from the camera, while whiteBalanceMode just
                    // above comes from the caller, so the two are set independently.
                    XmlElement whiteBalanceLevelNode = xmldoc1.CreateElement("", "whiteBalanceLevel", "");
                    if (iscamconfigxmlnull)
                    {
                        whiteBalanceLevelNode.InnerText = "50";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("whiteBalanceLevel"))
                        {
                            whiteBalanceLevelNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["whiteBalanceLevel"].ToString();
                        }
                        else
                        {
                            whiteBalanceLevelNode.InnerText = "50";
                        }

                    }
                    root.AppendChild(whiteBalanceLevelNode);
                    XmlElement exposureModeNode = xmldoc1.CreateElement("", "exposureMode", "");
                    // Example: an exposureMode of three spaces trims to empty and is sent as "2".
                    // An exposureMode of " 4" is not blank and is sent as " 4" untrimmed, because
                    // only the test trims the value.
                    if (exposureMode.Trim() != "")
                    {
                        exposureModeNode.InnerText = exposureMode;
                    }
                    else
                    {
                        exposureModeNode.InnerText = "2";
                    }
                    root.AppendChild(exposureModeNode);
                    XmlElement gainLevelNode = xmldoc1.CreateElement("", "gainLevel", "");

                    if (iscamconfigxmlnull)
                    {
                        gainLevelNode.InnerText = "0";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("gainLevel"))
                        {
                            gainLevelNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["gainLevel"].ToString();
                        }
                        else
                        {
                            gainLevelNode.InnerText = "0";
                        }

                    }
                    root.AppendChild(gainLevelNode);
                    // brightness, contrast, sharpness, saturation and hue are not parameters of
                    // this method. They are echoed from the camera, so this path never changes
                    // them.
                    XmlElement brightnessLevelNode = xmldoc1.CreateElement("", "brightnessLevel", "");

                    if (iscamconfigxmlnull)
                    {
                        brightnessLevelNode.InnerText = "5";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("brightnessLevel"))
                        {
                            brightnessLevelNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["brightnessLevel"].ToString();
                        }
                        else
                        {
                            brightnessLevelNode.InnerText = "5";
                        }
                    }
                    root.AppendChild(brightnessLevelNode);
                    XmlElement contrastLevelNode = xmldoc1.CreateElement("", "contrastLevel", "");
                    if (iscamconfigxmlnull)
                    {
                        contrastLevelNode.InnerText = "5";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("contrastLevel"))
                        {
                            contrastLevelNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["contrastLevel"].ToString();
                        }
                        else
                        {
                            contrastLevelNode.InnerText = "5";
                        }

                    }
                    root.AppendChild(contrastLevelNode);
                    XmlElement sharpnessLevelNode = xmldoc1.CreateElement("", "sharpnessLevel", "");
                    if (iscamconfigxmlnull)
                    {
                        sharpnessLevelNode.InnerText = "50";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("sharpnessLevel"))
                        {
                            sharpnessLevelNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["sharpnessLevel"].ToString();
                        }
                        else
                        {
                            sharpnessLevelNode.InnerText = "50";
                        }

                    }
                    root.AppendChild(sharpnessLevelNode);
                    XmlElement saturationLevelNode = xmldoc1.CreateElement("", "saturationLevel", "");
                    if (iscamconfigxmlnull)
                    {
                        saturationLevelNode.InnerText = "50";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("saturationLevel"))
                        {
                            saturationLevelNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["saturationLevel"].ToString();
                        }
                        else
                        {
                            saturationLevelNode.InnerText = "50";
                        }
                    }
                    root.AppendChild(saturationLevelNode);
                    XmlElement hueLevelNode = xmldoc1.CreateElement("", "hueLevel", "");
                    if (iscamconfigxmlnull)
                    {
                        hueLevelNode.InnerText = "50";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("hueLevel"))
                        {
                            hueLevelNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["hueLevel"].ToString();
                        }
                        else
                        {
                            hueLevelNode.InnerText = "50";
                        }
                    }
                    root.AppendChild(hueLevelNode);
                    // autoIrisEnabled is echoed from the camera, while autoIrisSensitivity right
                    // after it comes from the caller with a default of "4".
                    XmlElement autoIrisEnabledNode = xmldoc1.CreateElement("", "autoIrisEnabled", "");
                    if (iscamconfigxmlnull)
                    {
                        autoIrisEnabledNode.InnerText = "1";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("autoIrisEnabled"))
                        {
                            autoIrisEnabledNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["autoIrisEnabled"].ToString();
                        }
                        else
                        {
                            autoIrisEnabledNode.InnerText = "1";
                        }

                    }
                    root.AppendChild(autoIrisEnabledNode);
                    XmlElement autoIrisSensitivityNode = xmldoc1.CreateElement("", "autoIrisSensitivity", "");
                    if (autoIrisSensitivity.Trim() != "")
                    {
                        autoIrisSensitivityNode.InnerText = autoIrisSensitivity;
                    }
                    else
                    {
                        autoIrisSensitivityNode.InnerText = "4";
                    }
                    root.AppendChild(autoIrisSensitivityNode);
                    XmlElement videoFlipNode = xmldoc1.CreateElement("", "videoFlip", "");
                    if (iscamconfigxmlnull)
                    {
                        videoFlipNode.InnerText = "0";
                    }
                    else
                    {
                        // The caller's flip and mirror flags are applied only when the camera
                        // reports the field. A camera without it always gets "0".
                        if (ds.Tables["CameraSetting"].Columns.Contains("videoFlip"))
                        {
                            videoFlipNode.InnerText = videoFlip ? "1" : "0";
                        }
                        else
                        {
                            videoFlipNode.InnerText = "0";
                        }
                    }
                    root.AppendChild(videoFlipNode);
                    XmlElement videoMirrorNode = xmldoc1.CreateElement("", "videoMirror", "");
                    if (iscamconfigxmlnull)
                    {
                        videoMirrorNode.InnerText = "0";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("videoMirror"))
                        {
                            videoMirrorNode.InnerText = videoMirror ? "1" : "0";
                        }
                        else
                        {
                            videoMirrorNode.InnerText = "0";
                        }
                    }
                    root.AppendChild(videoMirrorNode);
                    // fieldOfView is echoed from the camera with a default of "1". No parameter of
                    // this method changes it.
                    XmlElement fieldOfViewNode = xmldoc1.CreateElement("", "fieldOfView", "");

                    if (iscamconfigxmlnull)
                    {
                        fieldOfViewNode.InnerText = "1";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("fieldOfView"))
                        {
                            fieldOfViewNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["fieldOfView"].ToString();
                        }
                        else
                        {
                            fieldOfViewNode.InnerText = "1";
                        }
                    }
                    root.AppendChild(fieldOfViewNode);

                    XmlElement irLEDEnabledNode = xmldoc1.CreateElement("", "irLEDEnabled", "");
                    if (iscamconfigxmlnull)
                    {
                        irLEDEnabledNode.InnerText = "0";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("irLEDEnabled"))
                        {
                            // The camera can report 255 for irLEDEnabled, and that value is sent
                            // back as "0" instead of being echoed.
                            if (ds.Tables["CameraSetting"].Rows[0]["irLEDEnabled"].ToString() != "255")
                            {
                                irLEDEnabledNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["irLEDEnabled"].ToString();
                            }
                            else
                            {
                                irLEDEnabledNode.InnerText = "0";
                            }
                        }
                        else
                        {
                            irLEDEnabledNode.InnerText = "0";
                        }
                    }
                    root.AppendChild(irLEDEnabledNode);

                    // isFixCurrentValueEnabled follows the same echo-or-default rule, with "0" as
                    // its fallback in both default cases.
                    XmlElement isFixCurrentValueEnabledNode = xmldoc1.CreateElement("", "isFixCurrentValueEnabled", "");
                    if (iscamconfigxmlnull)
                    {
                        isFixCurrentValueEnabledNode.InnerText = "0";
                    }
                    else
                    {
                        if (ds.Tables["CameraSetting"].Columns.Contains("isFixCurrentValueEnabled"))
                        {
                            isFixCurrentValueEnabledNode.InnerText = ds.Tables["CameraSetting"].Rows[0]["isFixCurrentValueEnabled"].ToString();
                        }
                        else
                        {
                            isFixCurrentValueEnabledNode.InnerText = "0";
                        }

                    }
                    root.AppendChild(isFixCurrentValueEnabledNode);
                    // rGain and bGain each default to "50" when blank. They are checked
                    // separately, so one can be sent while the other falls back.
                    XmlElement rGainNode = xmldoc1.CreateElement("", "rGain", "");
                    if (rGain.Trim() != "")
                    {
                        rGainNode.InnerText = rGain;
                    }
                    else
                    {
                        rGainNode.InnerText = "50";
                    }
                    root.AppendChild(rGainNode);
                    XmlElement bGainNode = xmldoc1.CreateElement("", "bGain", "");
                    if (bGain.Trim() != "")
                    {
                        bGainNode.InnerText = bGain;
                    }
                    else
                    {
                        bGainNode.InnerText = "50";
                    }
                    root.AppendChild(bGainNode);
                    XmlElement irisModeNode = xmldoc1.CreateElement("", "irisMode", "");
                    if (irisMode.Trim() != "")
                    {
                        irisModeNode.InnerText = irisMode;
                    }
                    else
                    {
                        irisModeNode.InnerText = "0";
                    }
                    root.AppendChild(irisModeNode);

                    // minExpGainControl, maxExposureTime, day2NightThreshold and the
                    // WDR/AE/mount/dewarp fields are optional. When blank they are left out
                    // entirely, so the camera keeps its own value, instead of being given a
                    // default.
                    if (minExpGainControl.Trim() != "")
                    {
                        // When minExpGainControl is present it sits between irisMode and
                        // maxExpGainControl. When it is absent, maxExpGainControl directly follows
                        // irisMode.
                        XmlElement minExpGainControlNode = xmldoc1.CreateElement("", "minExpGainControl", "");
                        minExpGainControlNode.InnerText = minExpGainControl;
                        root.AppendChild(minExpGainControlNode);

                    }

                    XmlElement maxExpGainControlNode = xmldoc1.CreateElement("", "maxExpGainControl", "");
                    // This check uses IsNullOrEmpty rather than Trim, so a whitespace-only value
                    // is sent as it is and a null one becomes "0".
                    if (!string.IsNullOrEmpty(maxExpGainControl))
                    {
                        maxExpGainControlNode.InnerText = maxExpGainControl;
                    }
                    else
                    {
                        maxExpGainControlNode.InnerText = "0";
                    }
                    root.AppendChild(maxExpGainControlNode);

                    // irisAdj and irisSpeed both fall back to "1", exposureLevel to "6" and
                    // minExposureTime to "5" when the caller leaves them blank.
                    XmlElement irisAdjNode = xmldoc1.CreateElement("", "irisAdj", "");
                    if (irisAdj.Trim() != "")
                    {
                        irisAdjNode.InnerText = irisAdj;
                    }
                    else
                    {
                        irisAdjNode.InnerText = "1";
                    }
                    root.AppendChild(irisAdjNode);
                    XmlElement irisSpeedNode = xmldoc1.CreateElement("", "irisSpeed", "");
                    if (irisSpeed.Trim() != "")
                    {
                        irisSpeedNode.InnerText = irisSpeed;
                    }
                    else
                    {
                        irisSpeedNode.InnerText = "1";
                    }
                    root.AppendChild(irisSpeedNode);
                    XmlElement exposureLevelNode = xmldoc1.CreateElement("", "exposureLevel", "");
                    if (exposureLevel.Trim() != "")
                    {
                        exposureLevelNode.InnerText = exposureLevel;
                    }
                    else
                    {
                        exposureLevelNode.InnerText = "6";
                    }
                    root.AppendChild(exposureLevelNode);
                    // This path sends minExposureTime as given or as "5". setMinExpoWDRSetting is
                    // not applied here.
                    XmlElement minExposureTimeNode = xmldoc1.CreateElement("", "minExposureTime", "");
                    if (minExposureTime.Trim() != "")
                    {
                        minExposureTimeNode.InnerText = minExposureTime;
                    }
                    else
                    {
                        minExposureTimeNode.InnerText = "5";
                    }
                    root.AppendChild(minExposureTimeNode);


                    // When maxExposureTime is omitted here, this path behaves like the PTZ case of
                    // the profile method: the camera's own value stays in force.
                    if (maxExposureTime.Trim() != "")
                    {
                        XmlElement maxExposureTimeNode = xmldoc1.CreateElement("", "maxExposureTime", "");
                        maxExposureTimeNode.InnerText = maxExposureTime;
                        root.AppendChild(maxExposureTimeNode);
                    }


                    //////DayNightFilter


                    XmlElement DayNightFilterNode = xmldoc1.CreateElement("", "DayNightFilter", "");                                                       

                    // Only the CameraSetting table was checked for presence. When it has rows, the
                    // DayNightFilter table is used directly, so a reply without that table makes
                    // ds.Tables return null and the exception ends in the catch. A DayNightFilter
                    // table without rows ends there as well.
                    XmlElement DayNightFilterTypeNode = xmldoc1.CreateElement("", "dayNightFilterType", "");
                    if (iscamconfigxmlnull)
                    {
                        DayNightFilterTypeNode.InnerText = "3";
                    }
                    else
                    {
                        // With manual exposure mode "4" on a PTZ model, the filter type is forced
                        // to "1" in place of the camera's value. In every other case the camera's
                        // value is kept.
                        if (ds.Tables["DayNightFilter"].Columns.Contains("dayNightFilterType"))
                        {
                            //force to baw in ptzmodel and manual mode
                            if (exposureMode == "4" && isPTZCameraModel == true)
                            {
                                // The comparison is exact, so exposureMode must be the string "4"
                                // with no surrounding spaces for this override to apply.
                                DayNightFilterTypeNode.InnerText = "1";
                            }
                            else
                            {
                            DayNightFilterTypeNode.InnerText = ds.Tables["DayNightFilter"].Rows[0]["dayNightFilterType"].ToString();
                          }
                        }
                        else
                        {
                            DayNightFilterTypeNode.InnerText = "3";
                        }
                    }
                    DayNightFilterNode.AppendChild(DayNightFilterTypeNode);

                    XmlElement switchScheduleEnabledNode = xmldoc1.CreateElement("", "switchScheduleEnabled", "");
                    if (iscamconfigxmlnull)
                    {
                        switchScheduleEnabledNode.InnerText = "0";
                    }
                    else
                    {
                        if (ds.Tables["DayNightFilter"].Columns.Contains("switchScheduleEnabled"))
                        {
                            switchScheduleEnabledNode.InnerText = ds.Tables["DayNightFilter"].Rows[0]["switchScheduleEnabled"].ToString();
                        }
                        else
                        {
                            switchScheduleEnabledNode.InnerText = "0";
                        }
                    }
                    DayNightFilterNode.AppendChild(switchScheduleEnabledNode);


                    // beginHour, beginMinute, endHour and endMinute are all echoed from the camera
                    // with a default of "0", so this method never edits the switch schedule.
                    XmlElement beginHourNode = xmldoc1.CreateElement("", "beginHour", "");
                    if (iscamconfigxmlnull)
                    {
                        beginHourNode.InnerText = "0";
                    }
                    else
                    {
                        if (ds.Tables["DayNightFilter"].Columns.Contains("beginHour"))
                        {
                            beginHourNode.InnerText = ds.Tables["DayNightFilter"].Rows[0]["beginHour"].ToString();
                        }
                        else
                        {
                            beginHourNode.InnerText = "0";
                        }
                    }
                    DayNightFilterNode.AppendChild(beginHourNode);


                    XmlElement beginMinuteNode = xmldoc1.CreateElement("", "beginMinute", "");
                    if (iscamconfigxmlnull)
                    {
                        beginMinuteNode.InnerText = "0";
                    }
                    else
                    {
                        if (ds.Tables["DayNightFilter"].Columns.Contains("beginMinute"))
                        {
                            beginMinuteNode.InnerText = ds.Tables["DayNightFilter"].Rows[0]["beginMinute"].ToString();
                        }
                        else
                        {
                            beginMinuteNode.InnerText = "0";
                        }
                    }
                    DayNightFilterNode.AppendChild(beginMinuteNode);

                    XmlElement endHourNode = xmldoc1.CreateElement("", "endHour", "");
                    if (iscamconfigxmlnull)
                    {
                        endHourNode.InnerText = "0";
                    }
                    else
                    {
                        if (ds.Tables["DayNightFilter"].Columns.Contains("endHour"))
                        {
                            endHourNode.InnerText = ds.Tables["DayNightFilter"].Rows[0]["endHour"].ToString();
                        }
                        else
                        {
                            endHourNode.InnerText = "0";
                        }
                    }
                    DayNightFilterNode.AppendChild(endHourNode);

                    XmlElement endMinuteNode = xmldoc1.CreateElement("", "endMinute", "");
                    if (iscamconfigxmlnull)
                    {
                        endMinuteNode.InnerText = "0";
                    }
                    else
                    {
                        if (ds.Tables["DayNightFilter"].Columns.Contains("endMinute"))
                        {
                            endMinuteNode.InnerText = ds.Tables["DayNightFilter"].Rows[0]["endMinute"].ToString();
                        }
                        else
                        {
                            endMinuteNode.InnerText = "0";
                        }
                    }
                    DayNightFilterNode.AppendChild(endMinuteNode);

                    XmlElement day2NightThresholdNode = xmldoc1.CreateElement("", "day2NightThreshold", "");

                    // The day-to-night threshold element is created up front but only attached
                    // when a value is supplied. The DayNightFilter children then follow the order
                    // they are appended in.
                    if (day2NightThreshold.Trim() != "")
                    {
                        day2NightThresholdNode.InnerText = day2NightThreshold;
                        DayNightFilterNode.AppendChild(day2NightThresholdNode);
                    }


                    // The input port falls back to "1" and the output port to "0". Both are echoed
                    // from the camera when it reports them.
                    XmlElement inputIOPortNode = xmldoc1.CreateElement("", "inputIOPort", "");
                    if (iscamconfigxmlnull)
                    {
                        inputIOPortNode.InnerText = "1";
                    }
                    else
                    {
                        if (ds.Tables["DayNightFilter"].Columns.Contains("inputIOPort"))
                        {
                            inputIOPortNode.InnerText = ds.Tables["DayNightFilter"].Rows[0]["inputIOPort"].ToString();
                        }
                        else
                        {
                            inputIOPortNode.InnerText = "1";
                        }

                    }
                    DayNightFilterNode.AppendChild(inputIOPortNode);


                    XmlElement outputIOPortNode = xmldoc1.CreateElement("", "outputIOPort", "");
                    if (iscamconfigxmlnull)
                    {
                        outputIOPortNode.InnerText = "0";
                    }
                    else
                    {
                        if (ds.Tables["DayNightFilter"].Columns.Contains("outputIOPort"))
                        {
                            outputIOPortNode.InnerText = ds.Tables["DayNightFilter"].Rows[0]["outputIOPort"].ToString();
                        }
                        else
                        {
                            outputIOPortNode.InnerText = "0";
                        }
                    }
                    DayNightFilterNode.AppendChild(outputIOPortNode);

                    // DayNightFilter is appended to CameraSetting even when every one of its
                    // children came from defaults.
                    root.AppendChild(DayNightFilterNode);


                    // Gamma, low-light compensation, DRX, DRX sensitivity and DRX strength all
                    // default to "0" when blank, and expMeasureMode defaults to "2".
                    XmlElement enableGammaCurveNode = xmldoc1.CreateElement("", "enableGammaCurve", "");
                    if (enableGammaCurve.Trim() != "")
                    {
                        enableGammaCurveNode.InnerText = enableGammaCurve;
                    }
                    else
                    {
                        enableGammaCurveNode.InnerText = "0";
                    }
                    root.AppendChild(enableGammaCurveNode);
                    XmlElement enableLowLightCompNode = xmldoc1.CreateElement("", "enableLowLightComp", "");

                    if (enableLowLightComp.Trim() != "")
                    {
                        enableLowLightCompNode.InnerText = enableLowLightComp;
                    }
                    else
                    {
                        enableLowLightCompNode.InnerText = "0";
                    }
                    root.AppendChild(enableLowLightCompNode);
                    XmlElement enableDRXNode = xmldoc1.CreateElement("", "enableDRX", "");
                    if (enableDRX.Trim() != "")
                    {
                        enableDRXNode.InnerText = enableDRX;
                    }
                    else
                    {
                        enableDRXNode.InnerText = "0";
                    }
                    root.AppendChild(enableDRXNode);

                    XmlElement drxSensitivityNode = xmldoc1.CreateElement("", "drxSensitivity", "");
                    if (drxSensitivity.Trim() != "")
                    {
                        drxSensitivityNode.InnerText = drxSensitivity;
                    }
                    else
                    {
                        drxSensitivityNode.InnerText = "0";
                    }
                    root.AppendChild(drxSensitivityNode);
                    XmlElement drxStrengthNode = xmldoc1.CreateElement("", "drxStrength", "");

                    if (drxStrength.Trim() != "")
                    {
                        drxStrengthNode.InnerText = drxStrength;
                    }
                    else
                    {
                        drxStrengthNode.InnerText = "0";
                    }
                    root.AppendChild(drxStrengthNode);
                    XmlElement expMeasureModeNode = xmldoc1.CreateElement("", "expMeasureMode", "");
                    if (expMeasureMode.Trim() != "")
                    {
                        expMeasureModeNode.InnerText = expMeasureMode;
                    }
                    else
                    {
                        expMeasureModeNode.InnerText = "2";
                    }
                    root.AppendChild(expMeasureModeNode);


                    ExposureRegionListNode = xmldoc1.CreateElement("", "ExposureRegionList", "");
                    // Exposure regions are sent as four corners in bottom-origin camera
                    // coordinates: (L, H-T), (L, H-B), (R', H-B), (R', H-T). H is VideoHeight and
                    // R' is the right edge as formatted by setRectengleWidth. For example, with
                    // VideoHeight 1080 and a rectangle Top 100, Bottom 300, the Y values are 980,
                    // 780, 780, 980.
                    if (rectangles.Count > 0)
                    {
                        for (int i = 0; i < rectangles.Count; i++)
                        {
                            // Exposure rectangles go through the same setCordinatesToCamera helper
                            // as motion regions, with the same Height and Width.
                            Rectangle tempRect = Common.setCordinatesToCamera(rectangles[i], viewerSetting, Height, Width);

                            XmlElement ExposureRegionEntryNode = xmldoc1.CreateElement("", "ExposureRegionEntry", "");


                            XmlElement maskEnabledNode = xmldoc1.CreateElement("", "maskEnabled", "");
                            // Inclusion regions get maskEnabled "1" and every other region type
                            // gets "0". regionProperties must have at least as many entries as
                            // rectangles.
                            if (regionProperties[i].RegionType == VideoRegionType.Inclusion)
                            {
                                maskEnabledNode.InnerText = "1";
                            }
                            else
                            {
                                maskEnabledNode.InnerText = "0";
                            }

                            ExposureRegionEntryNode.AppendChild(maskEnabledNode);
                            // Each ExposureRegionEntry is maskEnabled followed by
                            // RegionCoordinatesList. Unlike motion and privacy entries, it carries
                            // no index or name.
                            XmlElement RegionCoordinatesListNode = xmldoc1.CreateElement("", "RegionCoordinatesList", "");

                            XmlElement RegionCoordinatesEntryNode = xmldoc1.CreateElement("", "RegionCoordinatesEntry", "");
                            XmlElement positionXNode = xmldoc1.CreateElement("", "positionX", "");
                            positionXNode.InnerText = tempRect.Left.ToString();
                            RegionCoordinatesEntryNode.AppendChild(positionXNode);

                            XmlElement positionYNode = xmldoc1.CreateElement("", "positionY", "");
                            positionYNode.InnerText = (viewerSetting.VideoHeight - tempRect.Top).ToString();
                            RegionCoordinatesEntryNode.AppendChild(positionYNode);

                            RegionCoordinatesListNode.AppendChild(RegionCoordinatesEntryNode);



                            RegionCoordinatesEntryNode = xmldoc1.CreateElement("", "RegionCoordinatesEntry", "");
                            positionXNode = xmldoc1.CreateElement("", "positionX", "");
                            positionXNode.InnerText = tempRect.Left.ToString();
                            RegionCoordinatesEntryNode.AppendChild(positionXNode);

                            positionYNode = xmldoc1.CreateElement("", "positionY", "");
                            positionYNode.InnerText = (viewerSetting.VideoHeight - tempRect.Bottom).ToString();
                            RegionCoordinatesEntryNode.AppendChild(positionYNode);

                            RegionCoordinatesListNode.AppendChild(RegionCoordinatesEntryNode);

                            RegionCoordinatesEntryNode = xmldoc1.CreateElement("", "RegionCoordinatesEntry", "");
                            positionXNode = xmldoc1.CreateElement("", "positionX", "");
                            // The right-edge X is the text setRectengleWidth returns, while the
                            // left edge is the converted Left printed directly.
                            positionXNode.InnerText = Common.setRectengleWidth(viewerSetting, tempRect.Right);
                            RegionCoordinatesEntryNode.AppendChild(positionXNode);
                            positionYNode = xmldoc1.CreateElement("", "positionY", "");
                            positionYNode.InnerText = (viewerSetting.VideoHeight - tempRect.Bottom).ToString();
                            RegionCoordinatesEntryNode.AppendChild(positionYNode);
                            RegionCoordinatesListNode.AppendChild(RegionCoordinatesEntryNode);

                            RegionCoordinatesEntryNode = xmldoc1.CreateElement("", "RegionCoordinatesEntry", "");
                            positionXNode = xmldoc1.CreateElement("", "positionX", "");
                            positionXNode.InnerText = Common.setRectengleWidth(viewerSetting, tempRect.Right);
                            RegionCoordinatesEntryNode.AppendChild(positionXNode);
                            positionYNode = xmldoc1.CreateElement("", "positionY", "");
                            positionYNode.InnerText = (viewerSetting.VideoHeight - tempRect.Top).ToString();
                            RegionCoordinatesEntryNode.AppendChild(positionYNode);
                            RegionCoordinatesListNode.AppendChild(RegionCoordinatesEntryNode);

                            ExposureRegionEntryNode.AppendChild(RegionCoordinatesListNode);
                            ExposureRegionListNode.AppendChild(ExposureRegionEntryNode);

                        }

                    }
                }
                // The region list is appended even when it is empty, so the camera receives an
                // explicit empty ExposureRegionList.
                root.AppendChild(ExposureRegionListNode);

                // exposureRatio and the fields after it are attached outside the using block. They
                // read only method parameters, so the disposed DataSet is no longer needed.
                if (exposureRatio.Trim() != "")
                {
                    XmlElement exposureRatioNode = xmldoc1.CreateElement("", "exposureRatio", "");
                    exposureRatioNode.InnerText = exposureRatio;
                    root.AppendChild(exposureRatioNode);
                }

                // Non-PTZ models always send flickerless, as "1" or "0". PTZ models never send it.
                if (!isPTZCameraModel)
                {
                    // The flickerless parameter is a bool and is written as "1" or "0" directly,
                    // without the Trim check used for the string parameters.
                    XmlElement flickerlessNode = xmldoc1.CreateElement("", "flickerless", "");
                    flickerlessNode.InnerText = flickerless == true ? "1" : "0";
                    root.AppendChild(flickerlessNode);
                }

                // These optional elements are appended after the exposure regions in this order:
                // exposureRatio, flickerless, wdrEnable, wdrSensitivity, wdrStrength,
                // aeConvergeSpeed, aeSpeedLevel, aeSensitivity, mountType, cameraDewarpMode.
                // aeSpeedLevel comes before aeSensitivity here, although the parameter list has
                // them the other way round.
                if (wdrEnable.Trim() != "")
                {
                    XmlElement wdrEnableNode = xmldoc1.CreateElement("", "wdrEnable", "");
                    wdrEnableNode.InnerText = wdrEnable;
                    root.AppendChild(wdrEnableNode);
                }

                if (wdrSensitivity.Trim() != "")
                {
                    XmlElement wdrSensitivityNode = xmldoc1.CreateElement("", "wdrSensitivity", "");
                    wdrSensitivityNode.InnerText = wdrSensitivity;
                    root.AppendChild(wdrSensitivityNode);
                }

                if (wdrStrength.Trim() != "")
                {
                    XmlElement wdrStrengthNode = xmldoc1.CreateElement("", "wdrStrength", "");
                    wdrStrengthNode.InnerText = wdrStrength;
                    root.AppendChild(wdrStrengthNode);
                }

                if (aeConvergeSpeed.Trim() != "")
                {
                    XmlElement aeConvergeSpeedNode = xmldoc1.CreateElement("", "aeConvergeSpeed", "");
                    aeConvergeSpeedNode.InnerText = aeConvergeSpeed;
                    root.AppendChild(aeConvergeSpeedNode);
                }

                if (aeSpeedLevel.Trim() != "")
                {
                    XmlElement aeSpeedLevelNode = xmldoc1.CreateElement("", "aeSpeedLevel", "");
                    aeSpeedLevelNode.InnerText = aeSpeedLevel;
                    root.AppendChild(aeSpeedLevelNode);
                }

                if (aeSensitivity.Trim() != "")
                {
                    XmlElement aeSensitivityNode = xmldoc1.CreateElement("", "aeSensitivity", "");
                    aeSensitivityNode.InnerText = aeSensitivity;
                    root.AppendChild(aeSensitivityNode);
                }

                if (mountType.Trim() != "")
                {
                    XmlElement mountTypeNode = xmldoc1.CreateElement("", "mountType", "");
                    mountTypeNode.InnerText = mountType;
                    root.AppendChild(mountTypeNode);
                }

                if (cameraDewarpMode.Trim() != "")
                {
                    XmlElement cameraDewarpModeNode = xmldoc1.CreateElement("", "cameraDewarpMode", "");
                    cameraDewarpModeNode.InnerText = cameraDewarpMode;
                    root.AppendChild(cameraDewarpModeNode);
                }


                // Elements are attached in the order they are appended above. Moving an
                // AppendChild changes the field order in the document sent to the camera.
                xmldoc1.ChildNodes.Item(1).AppendChild(root);

                xmldoc1.Save(filepath);
                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", xmldoc1.InnerXml);
                DebugLog.generateLog("XMLGenerator::FilePath", filepath);
                // true at this point means filepath now holds the rebuilt CameraSetting document
                // instead of the camera's reply.
                return true;
            }
            catch (Exception ex)
            {
                // generateLogFile is called first. The exception message and inner exception then
                // go to the debug log, and the message alone is shown to the user.
                DebugLog.generateLogFile();
                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", "Save camera setting" + ex.Message + " " + ex.InnerException);
                MessageBox.Show(ex.Message, "Error");
                return true;
            }
        }

        /// <summary>
        /// Writes a single patrol with its ordered preset sequence.
        /// </summary>
        public void GeneratePatrolXML(string filepath, string PatrolName, string PatrolID, string ResumeType, string[] PresetName, string[] PresetId, string[] Delay)
        {
            // The document is DeviceInfo, then version, then PatrolSetting holding a PatrolList
            // with at most one PatrolEntry made of patrolName, patrolID and a SequenceList. The
            // three arrays are parallel, so position i of PresetName, PresetId and Delay together
            // describe the i-th stop.
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = xmldoc.DocumentElement;
                xmldoc.InsertBefore(xmldecl, root);

                XmlElement deviceInfoNode = xmldoc.CreateElement("", "DeviceInfo", "");
                xmldoc.AppendChild(deviceInfoNode);

                XmlElement versionNode = xmldoc.CreateElement("", "version", "");
                versionNode.InnerText = "0.0.1";
                xmldoc.ChildNodes.Item(1).AppendChild(versionNode);

                root = xmldoc.CreateElement("", "PatrolSetting", "");

                XmlElement PatrolListNode = xmldoc.CreateElement("", "PatrolList", "");
                XmlElement PatrolEntryNode, mdRegionidxSubNode, SequenceEntryNode, mdRegionidxSubNode1;

                // With no presets, an empty PatrolList is sent and the patrol name and ID are
                // dropped. PresetId and Delay are indexed by PresetName's length, so each must be
                // at least that long.
                if (PresetName.Length > 0)
                {
                    PatrolEntryNode = xmldoc.CreateElement("", "PatrolEntry", "");

                    mdRegionidxSubNode = xmldoc.CreateElement("", "patrolName", "");

                  

                    mdRegionidxSubNode.InnerText = PatrolName;

                    PatrolEntryNode.AppendChild(mdRegionidxSubNode);

                    mdRegionidxSubNode = xmldoc.CreateElement("", "patrolID", "");

                  

                    // PatrolID is already a string, so ToString returns the same text. A null
                    // PatrolID throws here and ends in the catch.
                    mdRegionidxSubNode.InnerText = PatrolID.ToString();

                    PatrolEntryNode.AppendChild(mdRegionidxSubNode);

                    mdRegionidxSubNode = xmldoc.CreateElement("", "SequenceList", "");

                    // Sequence entries keep array order, which is the order the tour visits the
                    // presets.
                    for (int i = 0; i < PresetName.Length; i++)
                    {
                        SequenceEntryNode = xmldoc.CreateElement("", "SequenceEntry", "");

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "presetName", "");
                        // Example: PresetName {"Gate", "Door"}, PresetId {"3", "7"} and Delay
                        // {"10", "20"} give two SequenceEntry elements, Gate/3/10 then Door/7/20.
                        // A null array element throws on ToString and ends in the catch.
                        mdRegionidxSubNode1.InnerText = PresetName[i].ToString();
                        SequenceEntryNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "presetID", "");
                        mdRegionidxSubNode1.InnerText = PresetId[i].ToString();
                        SequenceEntryNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode1 = xmldoc.CreateElement("", "delay", "");
                        mdRegionidxSubNode1.InnerText = Delay[i].ToString();
                        SequenceEntryNode.AppendChild(mdRegionidxSubNode1);

                        mdRegionidxSubNode.AppendChild(SequenceEntryNode);
                    }

                    PatrolEntryNode.AppendChild(mdRegionidxSubNode);

                    PatrolListNode.AppendChild(PatrolEntryNode);
                }

                // PatrolList is attached whether or not it holds an entry, so PatrolSetting always
                // has exactly one PatrolList child.
                root.AppendChild(PatrolListNode);
                xmldoc.ChildNodes.Item(1).AppendChild(root);

                xmldoc.Save(filepath);
                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", xmldoc.InnerXml);
                DebugLog.generateLog("XMLGenerator::FilePath", filepath);
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to write PatrolSetting.xml", "Error");
            }
        }

        /// <summary>
        /// Writes a privacy region list that holds only index and name, for PTZ goto requests.
        /// </summary>
        public void GenerateGotoPTZRegionsXML( List<RegionProperties> regionProperties, string filepath)
        {

            // The document is DeviceInfo, then version, then PrivacyZoneSetting holding only
            // PrivacyRegionList. Unlike GeneratePrivacyRegionsXML, it writes no enabled flag or
            // privacyColor at setting level either.
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                XmlDeclaration xmldecl;
                xmldecl = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = xmldoc.DocumentElement;
                xmldoc.InsertBefore(xmldecl, root);

                XmlElement deviceInfoNode = xmldoc.CreateElement("", "DeviceInfo", "");
                xmldoc.AppendChild(deviceInfoNode);

                XmlElement versionNode = xmldoc.CreateElement("", "version", "");
                versionNode.InnerText = "0.0.1";
                xmldoc.ChildNodes.Item(1).AppendChild(versionNode);

                root = xmldoc.CreateElement("", "PrivacyZoneSetting", "");

                //regions
                XmlElement mainNode = xmldoc.CreateElement("", "PrivacyRegionList", "");
                // Only index and name are sent for each region; coordinates and the enabled flag
                // are never sent here.
                if (regionProperties.Count > 0)
                {
                    // Example: regions stored with Index 4 and 9 produce two entries with
                    // regionIndex 4 and 9, in list order.
                    for (int i = 0; i < regionProperties.Count; i++)
                    {
                        XmlElement subNode = xmldoc.CreateElement("", "PrivacyRegionEntry", "");

                        XmlElement mdRegionidxNode = xmldoc.CreateElement("", "regionIndex", "");
                        // The stored Index is sent, not the list position, so it identifies the
                        // region on the camera.
                        mdRegionidxNode.InnerText = Convert.ToString(regionProperties[i].Index);

                        subNode.AppendChild(mdRegionidxNode);

                        mdRegionidxNode = xmldoc.CreateElement("", "regionName", "");
                        mdRegionidxNode.InnerText = regionProperties[i].Name;
                        subNode.AppendChild(mdRegionidxNode);

                       

                        mainNode.AppendChild(subNode);
                    }
                }
                root.AppendChild(mainNode);

                xmldoc.ChildNodes.Item(1).AppendChild(root);


                xmldoc.Save(filepath);
                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", xmldoc.InnerXml);
                DebugLog.generateLog("XMLGenerator::FilePath", filepath);
            }
            catch
            {
                MessageBox.Show("Failed to write PrivacyZoneSetting.xml", "Error");
            }
        }

        /// <summary>
        /// Returns newMinExposureTime when it is one of the allowed values for the standard,
        /// otherwise the standard's first allowed value. VideoStandardType "1" is treated as NTSC
        /// and everything else as PAL. For example, on NTSC "60" is kept and "15" becomes "120"; on
        /// PAL "30" becomes "100".
        /// </summary>
        private string setMinExpoWDRSetting(string videostandardtype,string newMinExposureTime)
        {
            // The test is an exact string match on videostandardtype, so a value such as " 1" goes
            // to the PAL branch.
            if (videostandardtype == "1")
            {
                //NTSC
                //find other value than below fps then manually set it to 120
                string[] valueexp = {"120" ,"60","30"};

                // Array.IndexOf uses exact string equality, so "060" or " 60" is not found and is
                // replaced by the first allowed value.
                int findid = Array.IndexOf(valueexp, newMinExposureTime);

                if (findid == -1)
                {
                    newMinExposureTime = "120";
                }
            }
            else
            {
                //PAL
                //find other value than below fps then manually set it to 100

                string[] valueexp = { "100", "50", "25" };

                int findid = Array.IndexOf(valueexp, newMinExposureTime);

                if (findid == -1)
                {
                    newMinExposureTime = "100";
                }
            }

            // A value that already matched is returned unchanged, so applying the method twice
            // gives the same result as applying it once.
            return newMinExposureTime;
        }

        /// <summary>
        /// Updates the day or night profile inside the camera's own profile document, leaves every
        /// field not set here as the camera reported it, and saves the result to filepath.
        /// </summary>
        public Boolean GenerateCameraSettingDayNighProfileXML(List<Rectangle> rectangles, List<RegionProperties> regionProperties, string filepath, ViewerSetting viewerSetting, int Height, int Width, string whiteBalanceMode, string rGain, string bGain, string exposureLevel, string exposureMode, string minExposureTime, string maxExposureTime, string minExpGainControl, string maxExpGainControl, string irisMode,string autoIrisSensitivity,
            string enableLowLightComp, string enableDRX, string enableGammaCurve, string expMeasureMode, string irisAdj, string irisSpeed, string drxSensitivity, string drxStrength,
            string exposureRatio, Boolean flickerless, bool isPTZCameraModel, string day2NightThreshold, string CurrentSaveProfile, string ActiveProfile,
            string brightnessLevel, string contrastLevel, string sharpnessLevel, string saturationLevel,
            Boolean videoFlip, Boolean videoMirror,string wdrEnable,string wdrSensitivity,string wdrStrength,string aeConvergeSpeed, string aeSensitivity, string aeSpeedLevel, string mountType)
        {
            // The profile document is fetched with getCameraSettingProfile outside the try, so an
            // exception from the request itself reaches the caller. The empty-reply and Illegal
            // Login checks follow the same return rules as GenerateCameraSettingXML.
            Configuration conf = new Configuration(viewerSetting);
            string camcongigxml = conf.getCameraSettingProfile();
            if (String.IsNullOrEmpty(camcongigxml))
            {
                MessageBox.Show("Error in retrieving Camera Setting from camera.", "Error");
                return true;
            }
            else if (camcongigxml.IndexOf("Illegal Login", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                return false;
            }

            XmlDocument xmldoc1 = new XmlDocument();
            try
            {
                // The reply is saved to filepath and read back into a DataSet, which infers tables
                // such as CameraProfile, DayProfile, NightProfile and DayNightFilter from the
                // nested elements. Edits go into row 0 of those tables, and the DataSet is then
                // turned back into XML.
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(camcongigxml);
                xmldoc.Save(filepath);

                DataSet ds = new DataSet();

                ds.ReadXml(filepath);

                // SaveProfileName names the DataSet table to edit. It starts as DayProfile and
                // changes only in the night branch.
                string SaveProfileName = "DayProfile";
                // Any CurrentSaveProfile other than "Day" is treated as the night profile. Both
                // ActiveProfileNight and the NightProfile table are then the ones changed.
                if (CurrentSaveProfile == "Day")
                {
                    // Assigning through the DataRow indexer requires the column to exist. If
                    // CameraProfile lacks the column being set here or in the flip, mirror and
                    // mount lines below, an ArgumentException is thrown and ends in the catch.
                    ds.Tables["CameraProfile"].Rows[0]["ActiveProfileDay"] = ActiveProfile;
                }
                else
                {
                    ds.Tables["CameraProfile"].Rows[0]["ActiveProfileNight"] = ActiveProfile;
                    SaveProfileName = "NightProfile";
                }

                // Flip and mirror are written both at CameraProfile level and inside the saved
                // profile (when it has those columns), so the two copies agree.
                ds.Tables["CameraProfile"].Rows[0]["videoFlip"] = videoFlip == true ? "1" : "0";
                ds.Tables["CameraProfile"].Rows[0]["videoMirror"] = videoMirror == true ? "1" : "0";

                // An empty mountType leaves the camera's value in place, and any other value
                // replaces it.
                if (mountType != string.Empty)
                {
                    ds.Tables["CameraProfile"].Rows[0]["mountType"] = mountType;
                }
                //SetMinExposuretime value when WDR enable
                //NTSC 120,30,60
                //PAL 100,25,50
                if (wdrEnable == "1")
                {
                    // When wdrEnable is "1", the minExposureTime of the profile not being saved is
                    // snapped to an allowed value for channel 0's video standard. Example: saving
                    // Day on NTSC with NightProfile minExposureTime "15" rewrites it to "120",
                    // while "30" stays "30". The saved profile's own minExposureTime is set from
                    // the caller further below.
                    if (CurrentSaveProfile == "Day")
                    {
                        // The loop with a single case only checks that NightProfile has a
                        // minExposureTime column before rewriting it. A profile without that
                        // column is left alone.
                        for (int k = 0; k < ds.Tables["NightProfile"].Columns.Count; k++)
                        {
                            switch (ds.Tables["NightProfile"].Columns[k].ToString())
                            {
                                case "minExposureTime":

                                    ds.Tables["NightProfile"].Rows[0]["minExposureTime"] = setMinExpoWDRSetting(viewerSetting.StreamSettings.Channel[0].VideoStandardType.ToString(), ds.Tables["NightProfile"].Rows[0]["minExposureTime"].ToString());

                                    break;
                            }
                        }
                    }
                    else
                    {
                        for (int k = 0; k < ds.Tables["DayProfile"].Columns.Count; k++)
                        {
                            switch (ds.Tables["DayProfile"].Columns[k].ToString())
                            {
                                case "minExposureTime":

                                    ds.Tables["DayProfile"].Rows[0]["minExposureTime"] = setMinExpoWDRSetting(viewerSetting.StreamSettings.Channel[0].VideoStandardType.ToString(), ds.Tables["DayProfile"].Rows[0]["minExposureTime"].ToString());
                                    

                                    break;
                            }
                        }
                    }
                }

                // Only columns the camera already reported are assigned. A setting the camera does
                // not expose is never added, and the DataSet schema comes entirely from the reply.
                for (int i = 0; i < ds.Tables[SaveProfileName].Columns.Count; i++)
                {
                    // For most fields, the caller's value is stored as passed, blank or not. Only
                    // minExpGainControl, maxExposureTime and the WDR and AE fields skip blank
                    // input and keep the camera's value.
                    switch (ds.Tables[SaveProfileName].Columns[i].ToString())
                    {
                        case "whiteBalanceMode":
                            ds.Tables[SaveProfileName].Rows[0]["whiteBalanceMode"] = whiteBalanceMode;
                            break;

                        case "exposureMode":
                            // Example: an exposureMode of "" is stored here as an empty value,
                            // where the flat CameraSetting path would send its default "2".
                            ds.Tables[SaveProfileName].Rows[0]["exposureMode"] = exposureMode;
                            break;
                        case "brightnessLevel":
                           
                            ds.Tables[SaveProfileName].Rows[0]["brightnessLevel"] = brightnessLevel;
                            break; 
                        case "contrastLevel":

                            ds.Tables[SaveProfileName].Rows[0]["contrastLevel"] = contrastLevel;
                            break;
                        case "sharpnessLevel":

                            ds.Tables[SaveProfileName].Rows[0]["sharpnessLevel"] = sharpnessLevel;
                            break;
                        case "saturationLevel":

                            ds.Tables[SaveProfileName].Rows[0]["saturationLevel"] = saturationLevel;
                            break;

                        case "autoIrisSensitivity":

                            ds.Tables[SaveProfileName].Rows[0]["autoIrisSensitivity"] = autoIrisSensitivity;
                            break;

                        case "rGain":

                            ds.Tables[SaveProfileName].Rows[0]["rGain"] = rGain;
                            break;
                        case "bGain":

                            ds.Tables[SaveProfileName].Rows[0]["bGain"] = bGain;
                            break;
                        case "minExpGainControl":
                            // minExpGainControl keeps the camera's value when blank, but
                            // maxExpGainControl just below is assigned even when blank.
                            if (minExpGainControl.Trim()!="")
                            {
                                ds.Tables[SaveProfileName].Rows[0]["minExpGainControl"] = minExpGainControl;
                            }
                            break;
                        case "maxExpGainControl":

                            ds.Tables[SaveProfileName].Rows[0]["maxExpGainControl"] = maxExpGainControl;
                            break;
                        case "irisAdj":
                            ds.Tables[SaveProfileName].Rows[0]["irisAdj"] = irisAdj;
                            break;
                        case "irisSpeed":
                            ds.Tables[SaveProfileName].Rows[0]["irisSpeed"] = irisSpeed;
                            break;
                        case "exposureLevel":
                            ds.Tables[SaveProfileName].Rows[0]["exposureLevel"] = exposureLevel;
                            break;
                        case "minExposureTime":
                            ds.Tables[SaveProfileName].Rows[0]["minExposureTime"] = minExposureTime;
                            break;
                        case "maxExposureTime":
                            // On PTZ models, and whenever the field is blank, maxExposureTime
                            // keeps the camera's existing value.
                            if (isPTZCameraModel == false && maxExposureTime.Trim() != "")
                            {
                                ds.Tables[SaveProfileName].Rows[0]["maxExposureTime"] = maxExposureTime;
                            }
                            break;
                        
                        case "enableGammaCurve":
                            ds.Tables[SaveProfileName].Rows[0]["enableGammaCurve"] = enableGammaCurve;
                            break;

                        case "enableLowLightComp":
                            ds.Tables[SaveProfileName].Rows[0]["enableLowLightComp"] = enableLowLightComp;
                            break;
                        case "enableDRX":
                            ds.Tables[SaveProfileName].Rows[0]["enableDRX"] = enableDRX;
                            break;
                        case "drxSensitivity":
                            ds.Tables[SaveProfileName].Rows[0]["drxSensitivity"] = drxSensitivity;
                            break;
                        case "drxStrength":
                            ds.Tables[SaveProfileName].Rows[0]["drxStrength"] = drxStrength;
                            break;
                        case "expMeasureMode":
                            ds.Tables[SaveProfileName].Rows[0]["expMeasureMode"] = expMeasureMode;
                            break;
                        case "flickerless":
                            // flickerless is written for PTZ and non-PTZ models alike whenever the
                            // profile has the column, whereas the flat path leaves it out on PTZ
                            // models.
                            ds.Tables[SaveProfileName].Rows[0]["flickerless"] = flickerless == true ? "1" : "0";
                            break;


                        case "exposureRatio":

                            ds.Tables[SaveProfileName].Rows[0]["exposureRatio"] = exposureRatio;
                            break;
                        case "irisMode":

                            ds.Tables[SaveProfileName].Rows[0]["irisMode"] = irisMode;
                            break;


                        case "irLEDEnabled":

                                  // The camera's 255 value for irLEDEnabled is written back as 0,
                                  // the same mapping the flat CameraSetting path uses. Any other
                                  // value is kept as reported.
                                  if (ds.Tables[SaveProfileName].Rows[0]["irLEDEnabled"].ToString() == "255")
                                  {
                                      ds.Tables[SaveProfileName].Rows[0]["irLEDEnabled"] = "0";
                                 }
                            break;
                        //videoFlip and videoMirror

                        case "videoFlip":
                            // These profile-level copies take the same flags as the
                            // CameraProfile-level copies set earlier.
                            ds.Tables[SaveProfileName].Rows[0]["videoFlip"] = videoFlip == true ? "1" : "0";
                            break;
                        case "videoMirror":
                            ds.Tables[SaveProfileName].Rows[0]["videoMirror"] = videoMirror == true ? "1" : "0";
                            break;

                        case "wdrEnable":

                            if (wdrEnable.Trim() != "")
                            {
                                ds.Tables[SaveProfileName].Rows[0]["wdrEnable"] = wdrEnable;
                            }
                            break;
                        case "wdrSensitivity":

                            if (wdrSensitivity.Trim() != "")
                            {
                                ds.Tables[SaveProfileName].Rows[0]["wdrSensitivity"] = wdrSensitivity;
                            }
                            break;
                        case "wdrStrength":

                            if (wdrStrength.Trim() != "")
                            {
                                ds.Tables[SaveProfileName].Rows[0]["wdrStrength"] = wdrStrength;
                            }
                            break;
                        case "aeConvergeSpeed":

                            if (aeConvergeSpeed.Trim() != "")
                            {
                                ds.Tables[SaveProfileName].Rows[0]["aeConvergeSpeed"] = aeConvergeSpeed;
                            }
                            break;

                        case "aeSpeedLevel":

                            if (aeSpeedLevel.Trim() != "")
                            {
                                ds.Tables[SaveProfileName].Rows[0]["aeSpeedLevel"] = aeSpeedLevel;
                            }
                            break;
                        case "aeSensitivity":

                            if (aeSensitivity.Trim() != "")
                            {
                                ds.Tables[SaveProfileName].Rows[0]["aeSensitivity"] = aeSensitivity;
                            }
                            break;
                    }
                }

                // DataSet.GetXml returns the data without an XML declaration, so one is prepended
                // before the text is reparsed into a DOM that can be reordered and saved.
                string dsxml = ds.GetXml();
                dsxml = "<?xml version=\"1.0\"?>" + dsxml;
                // Reparsing into xmldoc1 gives a document whose nodes can be found by path and
                // moved.
                xmldoc1.LoadXml(dsxml);

                // These paths assume the reply's root is DeviceInfo with CameraProfile directly
                // under it. SelectSingleNode returns the first match or null, and only the
                // DayNightFilter move below checks its results for null.
                XmlNode CameraProfileNode = xmldoc1.SelectSingleNode("DeviceInfo/CameraProfile");
                XmlNode enableProfileNode = xmldoc1.SelectSingleNode("DeviceInfo/CameraProfile/enableProfile");
                XmlNode ProfileNode = xmldoc1.SelectSingleNode("DeviceInfo/CameraProfile/Profile");
                // When the DataSet serialises a row, it writes the simple columns first and the
                // nested child tables after them. Profile therefore comes back after every scalar
                // field, and it is moved back to sit directly after enableProfile. InsertAfter
                // needs enableProfileNode to still be a child of CameraProfileNode.
                CameraProfileNode.RemoveChild(ProfileNode);
                CameraProfileNode.InsertAfter(ProfileNode, enableProfileNode);

                //reposition DayNightFilter node after videoMirror

                XmlNode videomirrorNode = xmldoc1.SelectSingleNode("DeviceInfo/CameraProfile/videoMirror");
                // DayNightFilter is moved only when both it and videoMirror exist. A reply lacking
                // either keeps the order the DataSet produced.
                XmlNode daynightRemovefilterNode = xmldoc1.SelectSingleNode("DeviceInfo/CameraProfile/DayNightFilter");
                if (videomirrorNode != null && daynightRemovefilterNode != null)
                {
                    CameraProfileNode.RemoveChild(daynightRemovefilterNode);
                    CameraProfileNode.InsertAfter(daynightRemovefilterNode, videomirrorNode);
                }

                XmlNode saveProfileNode;
                XmlNode ExposureRegionListNode;
                // The profile node and its ExposureRegionList are chosen with the same Day test as
                // SaveProfileName, so they always belong to the profile that was edited.
                if (CurrentSaveProfile == "Day")
                {
                    saveProfileNode = xmldoc1.SelectSingleNode("DeviceInfo/CameraProfile/Profile/DayProfile");
                    ExposureRegionListNode = xmldoc1.SelectSingleNode("DeviceInfo/CameraProfile/Profile/DayProfile/ExposureRegionList");
                }
                else
                {
                    saveProfileNode = xmldoc1.SelectSingleNode("DeviceInfo/CameraProfile/Profile/NightProfile");
                    ExposureRegionListNode = xmldoc1.SelectSingleNode("DeviceInfo/CameraProfile/Profile/NightProfile/ExposureRegionList");
                }

                // The saved profile's old exposure regions are dropped and rebuilt from the
                // current rectangles. Regions from the camera never mix with the on-screen ones,
                // and an empty rectangle list clears them all.
                saveProfileNode.RemoveChild(ExposureRegionListNode);

                // ExposureRegionListNode1 is a new element. The loop builds entries exactly as
                // GenerateCameraSettingXML does: maskEnabled, then the four corners (L, H-T), (L,
                // H-B), (R', H-B), (R', H-T).
                XmlElement ExposureRegionListNode1 = xmldoc1.CreateElement("", "ExposureRegionList", "");
                if (rectangles.Count > 0)
                {
                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        // Example: with VideoHeight 720 and a converted rectangle with Top 120 and
                        // Bottom 360, the Y values are 600, 360, 360 and 600 in corner order.
                        Rectangle tempRect = Common.setCordinatesToCamera(rectangles[i], viewerSetting, Height, Width);

                        XmlElement ExposureRegionEntryNode = xmldoc1.CreateElement("", "ExposureRegionEntry", "");


                        XmlElement maskEnabledNode = xmldoc1.CreateElement("", "maskEnabled", "");
                        if (regionProperties[i].RegionType == VideoRegionType.Inclusion)
                        {
                            maskEnabledNode.InnerText = "1";
                        }
                        else
                        {
                            maskEnabledNode.InnerText = "0";
                        }

                        ExposureRegionEntryNode.AppendChild(maskEnabledNode);
                        XmlElement RegionCoordinatesListNode = xmldoc1.CreateElement("", "RegionCoordinatesList", "");

                        XmlElement RegionCoordinatesEntryNode = xmldoc1.CreateElement("", "RegionCoordinatesEntry", "");
                        XmlElement positionXNode = xmldoc1.CreateElement("", "positionX", "");
                        positionXNode.InnerText = tempRect.Left.ToString();
                        RegionCoordinatesEntryNode.AppendChild(positionXNode);

                        XmlElement positionYNode = xmldoc1.CreateElement("", "positionY", "");
                        positionYNode.InnerText = (viewerSetting.VideoHeight - tempRect.Top).ToString();
                        RegionCoordinatesEntryNode.AppendChild(positionYNode);

                        RegionCoordinatesListNode.AppendChild(RegionCoordinatesEntryNode);



                        RegionCoordinatesEntryNode = xmldoc1.CreateElement("", "RegionCoordinatesEntry", "");
                        positionXNode = xmldoc1.CreateElement("", "positionX", "");
                        positionXNode.InnerText = tempRect.Left.ToString();
                        RegionCoordinatesEntryNode.AppendChild(positionXNode);

                        positionYNode = xmldoc1.CreateElement("", "positionY", "");
                        positionYNode.InnerText = (viewerSetting.VideoHeight - tempRect.Bottom).ToString();
                        RegionCoordinatesEntryNode.AppendChild(positionYNode);

                        RegionCoordinatesListNode.AppendChild(RegionCoordinatesEntryNode);

                        RegionCoordinatesEntryNode = xmldoc1.CreateElement("", "RegionCoordinatesEntry", "");
                        positionXNode = xmldoc1.CreateElement("", "positionX", "");
                        positionXNode.InnerText = Common.setRectengleWidth(viewerSetting, tempRect.Right);
                        RegionCoordinatesEntryNode.AppendChild(positionXNode);
                        positionYNode = xmldoc1.CreateElement("", "positionY", "");
                        positionYNode.InnerText = (viewerSetting.VideoHeight - tempRect.Bottom).ToString();
                        RegionCoordinatesEntryNode.AppendChild(positionYNode);
                        RegionCoordinatesListNode.AppendChild(RegionCoordinatesEntryNode);

                        RegionCoordinatesEntryNode = xmldoc1.CreateElement("", "RegionCoordinatesEntry", "");
                        positionXNode = xmldoc1.CreateElement("", "positionX", "");
                        positionXNode.InnerText = Common.setRectengleWidth(viewerSetting, tempRect.Right);
                        RegionCoordinatesEntryNode.AppendChild(positionXNode);
                        positionYNode = xmldoc1.CreateElement("", "positionY", "");
                        positionYNode.InnerText = (viewerSetting.VideoHeight - tempRect.Top).ToString();
                        RegionCoordinatesEntryNode.AppendChild(positionYNode);
                        RegionCoordinatesListNode.AppendChild(RegionCoordinatesEntryNode);

                        ExposureRegionEntryNode.AppendChild(RegionCoordinatesListNode);
                        ExposureRegionListNode1.AppendChild(ExposureRegionEntryNode);

                    }
                }

                // The new list becomes the saved profile's last child, after every field the
                // DataSet wrote. Its position can therefore differ from where the removed list
                // used to sit.
                saveProfileNode.AppendChild(ExposureRegionListNode1);
                // The updated profile document replaces the camera reply saved to filepath at the
                // start of the method.
                xmldoc1.Save(filepath);
                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", xmldoc1.InnerXml);
                DebugLog.generateLog("XMLGenerator::FilePath", filepath);
                return true;
            }
            catch (Exception ex)
            {
                // As in the flat method, the exception details go to the debug log and the message
                // goes to the user, and the method still returns true.
                DebugLog.generateLogFile();
                DebugLog.generateLog("XMLGenerator::GenerateRegionsXML()", "Save camera setting" + ex.Message + " " + ex.InnerException);
                MessageBox.Show(ex.Message, "Error");
                return true;
            }
        }
    }
}
