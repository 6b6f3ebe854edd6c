/*
 * Reads and writes a camera's settings over HTTP or HTTPS and keeps a ViewerSetting object filled
 * with stream, SRTP key, motion detection and privacy zone data. Every read builds a URL from the
 * scheme, IP, port, version and session ID and stores the reply in one shared body field. The
 * typed readers then check the reply's status element through isResponseStatus and pick out values
 * with parseResponse, which parses the whole body again for each tag. Writes post a generated or
 * caller-supplied XML file, carry the action in a request header, delete that file, and then check
 * the reply status. Calls on one instance must not overlap, because most requests overwrite the
 * shared body that the status check and the parsers read. Motion detection settings must be loaded
 * before privacy zone settings, because the privacy zone reader copies their tile geometry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;
using System.IO;
using System.Text;
using System.Drawing;

using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace DxPlay.Business
{
    /// <summary>
    /// Its public methods share m_httpResponseBody, statusMessage and LoginRedirect. A value left
    /// by one call can therefore be read, or replaced, by the next call on the same instance.
    /// </summary>
    public class Configuration
    {
        //Configuration internal object
        private Repository.ViewerSetting m_viewerSetting;
        /// <summary>
        /// Holds the body of the most recent request and is shared by every method here.
        /// isResponseStatus and the parsers read it, so status must be checked before another
        /// request overwrites it. It starts as an empty string because the readers only refresh it
        /// while it is not null.
        /// </summary>
        private string m_httpResponseBody = "";
        /// <summary>
        /// Turns PTZ data and motion detection settings into files and returns their paths. The
        /// send methods post those files and delete them afterward.
        /// </summary>
        private XMLGenerator m_xmlGenerator;

        /// <summary>
        /// The generator is created once and reused for every PTZ and motion detection upload.
        /// </summary>
        public Configuration(Repository.ViewerSetting viewerSetting)
        {
            // Every method that takes no settings argument reads the scheme, IP, port, version and
            // session ID from this field at the moment it is called. A change the caller makes to
            // these values is picked up by the next request.
            m_viewerSetting = viewerSetting;
            m_xmlGenerator = new XMLGenerator();
        }

        // Get all necessary settings for live view
        public bool getMainSettings()
        {
            // Stream settings are fetched first, so a stream failure means the SRTP request is
            // never sent. Either failure first stores a fresh empty object and then throws. After
            // this method returns, neither property is left null, whatever the outcome.
            try
            {
                // getStreamSetting writes into the existing StreamSettings object and returns that
                // same object. On success this assignment keeps the same instance in place.
                m_viewerSetting.StreamSettings = getStreamSetting(m_viewerSetting);
                if (m_viewerSetting.StreamSettings == null)
                {
                    m_viewerSetting.StreamSettings = new Repository.StreamSetting();
                    // The empty object replaces the one that a failed parse may have half filled.
                    // Callers therefore see defaults rather than a mix of old and new channel
                    // values.
                    throw new ArgumentException("Failed to get StreamSettings");
                }

                // The SRTP fetch uses its own reader, which stores the reply as hex digits. Each
                // call builds a new SRTPKeySetting that holds only MasterKey.
                m_viewerSetting.SRTPKeySettings = this.getSRTPSetting(m_viewerSetting);
                if (m_viewerSetting.SRTPKeySettings == null)
                {
                    m_viewerSetting.SRTPKeySettings = new Repository.SRTPKeySetting();
                    throw new ArgumentException("Failed to get SRTPKeySettings");
                }
            }
            catch (System.ArgumentException e)
            {
                // Failures reach the caller only as false and a console line. statusMessage and
                // LoginRedirect may have been set by isResponseStatus during the fetch, and they
                // carry the camera's reason.
                Console.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        // Get all necessary settings for live view
        public bool getSubSettings()
        {
            // On a first call MotionDetectionSettings may still be null, which makes getMDSetting
            // return null. The fresh object stored below then gives a later call a non-null source
            // to copy geometry from.
            try
            {
                // getMDSetting copies offsets, tile sizes and borders from the current
                // MotionDetectionSettings before this assignment replaces it. Those values
                // therefore carry over unchanged on every reload.
                m_viewerSetting.MotionDetectionSettings = this.getMDSetting(m_viewerSetting);
                if (m_viewerSetting.MotionDetectionSettings == null)
                {
                    m_viewerSetting.MotionDetectionSettings = new Repository.MotionDetectionSetting();
                    throw new ArgumentException("Failed to get MotionDetectionSetting");
                }
            }
            catch (System.ArgumentException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same pattern for privacy zones. This relies on MotionDetectionSettings already being
        /// loaded, because getPRSetting reads its geometry.
        /// </summary>
        public bool getPRSubSettings()
        {
            // A failure stores an empty PrivacyRegionSetting. That also gives the next call the
            // non-null previous settings that getPRSetting reads its enabled and fullscreen flags
            // from.
            try
            {
                m_viewerSetting.PrivacyRegionSettings = this.getPRSetting(m_viewerSetting);
                if (m_viewerSetting.PrivacyRegionSettings == null)
                {
                    m_viewerSetting.PrivacyRegionSettings = new Repository.PrivacyRegionSetting();
                    throw new ArgumentException("Failed to get PrivacyZoneSetting");
                }

            }
            catch (System.ArgumentException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get MotionDetection setting from the camera
        /// </summary>
        public Repository.MotionDetectionSetting getMDSetting(Repository.ViewerSetting viewerSetting)
        {
            Repository.ViewerSetting tempViewerSetting = viewerSetting;
            String sessionID = viewerSetting.SessionID;
            Repository.MotionDetectionSetting mdSetting = new Repository.MotionDetectionSetting();

            XmlNodeList detectionRegionList;
            XmlNodeList regionCoordinatesEntrykList;
            
            bool ret = false;

            // The action travels in the URL and the reply lands in m_httpResponseBody. Every parse
            // below reads that field, so no other request may run on this instance until parsing
            // ends.
            ret = isSendHTTPSRequest(
                    tempViewerSetting.HTTPType,
                    tempViewerSetting.IP,
                    tempViewerSetting.HTTPPort,
                    "MotionDetectionSetting.xml",
                    "?version=" + tempViewerSetting.Version,
                    "&sessionID=" + sessionID,
                    "&action=get",
                    ""
                    );

            // A zero-length reply is treated like a transport failure. The reader clears the body
            // before reading, so an empty reply leaves an empty string here.
            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            // Any exception in this block is swallowed and turned into a null result. That
            // includes int.Parse on a missing or non-numeric field and an index past the region
            // array.
            try
            {
                //Parse response body
                ////ResponseStatus
                if (this.parseResponse(m_httpResponseBody, "ResponseStatus", 0,false) != "")
                {
                    // This is reached only when a ResponseStatus element with content exists. A
                    // reply without one goes straight to field parsing with no status check.
                    DebugLog.generateLog("Configuration::getMDSetting()::parseResponse()", "Response status:" + this.parseResponse(m_httpResponseBody, "ResponseStatus", 0,false));
                    if (!isResponseStatus())
                    {
                        return null;
                    }
                }

                // Tile geometry and flags are carried over from the settings already held. This
                // requires viewerSetting.MotionDetectionSettings to be non-null; otherwise the
                // catch below returns null.
                mdSetting.MotionDetectionEnabled = viewerSetting.MotionDetectionSettings.MotionDetectionEnabled;
                mdSetting.MotionDetectionFullscreen = viewerSetting.MotionDetectionSettings.MotionDetectionFullscreen;
                mdSetting.ColumnOffset = viewerSetting.MotionDetectionSettings.ColumnOffset;
                mdSetting.RowOffset = viewerSetting.MotionDetectionSettings.RowOffset;
                mdSetting.TileWidth = viewerSetting.MotionDetectionSettings.TileWidth;
                mdSetting.TileHeight = viewerSetting.MotionDetectionSettings.TileHeight;
                mdSetting.BorderWidth = viewerSetting.MotionDetectionSettings.BorderWidth;
                mdSetting.BorderHeight = viewerSetting.MotionDetectionSettings.BorderHeight;

                // Detection is reported as enabled whenever the camera answers, whatever the flag
                // copied above said.
                mdSetting.MotionDetectionEnabled = true;

                ////rowGranularity
                mdSetting.RowGranularity = this.parseResponse(m_httpResponseBody, "rowGranularity", 0,false);
                ////columnGranularity
                mdSetting.ColumnGranularity = this.parseResponse(m_httpResponseBody, "columnGranularity", 0,false);
                ////samplingInterval
                mdSetting.SamplingInterval = this.parseResponse(m_httpResponseBody, "samplingInterval", 0,false);
                ////startTriggerTime
                mdSetting.StartTriggerTime = this.parseResponse(m_httpResponseBody, "startTriggerTime", 0,false);
                ////endTriggerTime
                mdSetting.EndTriggerTime = this.parseResponse(m_httpResponseBody, "endTriggerTime", 0,false);

                //store default value
                if (mdSetting.RowGranularity == "0" || mdSetting.ColumnGranularity == "0" ||
                    mdSetting.RowGranularity != "8" || mdSetting.ColumnGranularity != "12")
                {
                    // The reply's values are kept only when rows are exactly "8" and columns
                    // exactly "12". Any other pair, such as "4" and "6", is replaced by the
                    // granularities of a freshly built MotionDetectionSetting. With 8 and 12 the
                    // grid below has 96 cells.
                    mdSetting.RowGranularity = new Repository.MotionDetectionSetting().RowGranularity;
                    mdSetting.ColumnGranularity = new Repository.MotionDetectionSetting().ColumnGranularity;
                }

                //parse node list
                detectionRegionList = this.parseResponseToNodeList(m_httpResponseBody, "DetectionRegionEntry");

                // parseResponseToNodeList returns null only when the body fails to load. A reply
                // with no DetectionRegionEntry gives an empty list, which still builds a grid,
                // sets its size to 0 and assigns it.
                if (detectionRegionList != null)
                {
                    //prepare regiosn and points
                    int rGran = int.Parse(mdSetting.RowGranularity);
                    // Both values are either "8" and "12" from the reply or the defaults of a
                    // fresh settings object. They set how many region slots are built.
                    int cGran = int.Parse(mdSetting.ColumnGranularity);

                    //make all region points and set all region information
                    int dimension = rGran * cGran;
                    // Example: 8 rows by 12 columns gives a dimension of 96. Then 96 region slots
                    // are built, each with a 96-entry lumaIdx array, enabled set to "0" and an
                    // empty point list.
                    Repository.SscanResult result = new Repository.SscanResult();
                    result.size = 0;
                    result.regionList = new Repository.Sregion[dimension];
                    for (int i = 0; i < dimension; i++)
                    {
                        result.regionList[i].lumaIdx = new int[rGran * cGran];
                        result.regionList[i].enabled = "0";
                        result.regionList[i].pointList = new List<Point>();
                    }

                    // Counts every DetectionRegionEntry, including the ones skipped below. A reply
                    // with more entries than rGran*cGran indexes past the array, which throws, is
                    // caught, and makes the method return null.
                    result.size = detectionRegionList.Count;
                    //let's retrieve region information and points (8 * 12 or 4 * 6)

                    for (int i = 0; i < detectionRegionList.Count; i++)
                    {
                        // Each entry's outer XML is parsed on its own, so the lookups stay inside
                        // that entry. Both flags are read before the branch, because an entry is
                        // classified by which of the two holds 0 or 1.
                        String enableString = this.parseResponse(detectionRegionList[i].OuterXml, "enabled", 0, false);
                        String maskEnableString = this.parseResponse(detectionRegionList[i].OuterXml, "maskEnabled", 0, false);

                        // An entry carrying an enabled flag of 0 or 1 is a detection region.
                        // Otherwise an entry whose maskEnabled is 0 or 1 is a mask. An entry with
                        // neither is skipped, keeps its defaults, and gets no points.
                        if (enableString == "1" || enableString == "0")
                        {
                            // A detection region keeps maskEnabledFlag false and stores its
                            // enabled text, sensitivity and threshold. If sensitivityLevel or
                            // detectionThreshold is missing, parseResponse gives an empty string,
                            // int.Parse throws, and the method returns null.
                            result.regionList[i].maskEnabledFlag = false;
                            ////enableFlagInScan
                            result.regionList[i].enabled = this.parseResponse(detectionRegionList[i].OuterXml, "enabled", 0, false);
                            ////sensitivityInScan
                            result.regionList[i].sensitivity = int.Parse(this.parseResponse(detectionRegionList[i].OuterXml, "sensitivityLevel", 0, false));
                            ////thresholdInScan
                            result.regionList[i].threshold = int.Parse(this.parseResponse(detectionRegionList[i].OuterXml, "detectionThreshold", 0, false));
                        }
                        else if (maskEnableString == "1" || maskEnableString == "0")
                        {
                            // A mask stores only its maskEnabled text. Its sensitivity and
                            // threshold are not assigned.
                            result.regionList[i].maskEnabledFlag = true;
                            ////maskEnabledFlagInScan
                            result.regionList[i].maskEnabled = this.parseResponse(detectionRegionList[i].OuterXml, "maskEnabled", 0, false);
                        }
                        else
                        {
                            continue; 
                        }
                        ////parse RegionCoordinatesEntry
                        regionCoordinatesEntrykList = this.parseResponseToNodeList(detectionRegionList[i].OuterXml, "RegionCoordinatesEntry");

                        // The list is null only when the entry's XML fails to load. An entry with
                        // no RegionCoordinatesEntry adds no points to its region.
                        if (regionCoordinatesEntrykList != null)
                        {
                            for (int j = 0; j < regionCoordinatesEntrykList.Count; j++)
                            {
                                Point tmpPoint = new Point();
                                // Points are appended in the order the camera lists them, which
                                // keeps each region's outline in that order. A coordinate missing
                                // positionX or positionY makes int.Parse throw, and the method
                                // then returns null.
                                tmpPoint.X = int.Parse(this.parseResponse(regionCoordinatesEntrykList[j].OuterXml, "positionX", 0, false));
                                tmpPoint.Y = int.Parse(this.parseResponse(regionCoordinatesEntrykList[j].OuterXml, "positionY", 0, false));
                                result.regionList[i].pointList.Add(tmpPoint);
                            }
                        }
                    }
                    // NewScanResult is assigned from the same scan as ScanResult, so after a load
                    // both describe the camera's current regions.
                    mdSetting.ScanResult = result;
                    mdSetting.NewScanResult = result;
                }
            }
            catch
            {
                // A parse failure discards everything read so far. getSubSettings then stores an
                // empty setting in its place.
                return null;
            }

            return mdSetting;
           
        }

        /// <summary>
        /// Get PrivacyRegion setting from the camera
        /// </summary>
        public Repository.PrivacyRegionSetting getPRSetting(Repository.ViewerSetting viewerSetting)
        {
            Repository.ViewerSetting tempViewerSetting = viewerSetting;
            String sessionID = viewerSetting.SessionID;
            Repository.PrivacyRegionSetting prSetting = new Repository.PrivacyRegionSetting();

            bool ret = false;

            // Only the status is read from this reply. None of the zone data in the body goes into
            // prSetting, which takes all its fields from the settings already held.
            ret = isSendHTTPSRequest(
                    tempViewerSetting.HTTPType,
                    tempViewerSetting.IP,
                    tempViewerSetting.HTTPPort,
                    "PrivacyZoneSetting.xml",
                    "?version=" + tempViewerSetting.Version,
                    "&sessionID=" + sessionID,
                    "&action=get",
                    ""
                    );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            try
            {
                //Parse response body
                ////ResponseStatus
                if (this.parseResponse(m_httpResponseBody, "ResponseStatus", 0, false) != "")
                {
                    // As in getMDSetting, the status check runs only when ResponseStatus has
                    // content.
                    DebugLog.generateLog("Configuration::getMDSetting()::parseResponse()", "Response status:" + this.parseResponse(m_httpResponseBody, "ResponseStatus", 0, false));
                    if (!isResponseStatus())
                    {
                        return null;
                    }
                }

                // Geometry is taken from the motion detection settings, so those must be loaded
                // (getSubSettings) before this runs. A null MotionDetectionSettings throws, is
                // caught, and makes the method return null.
                prSetting.PrivacyRegionEnabled = viewerSetting.PrivacyRegionSettings.PrivacyRegionEnabled;
                // The previous PrivacyRegionSettings must also be non-null. The read just above
                // throws otherwise, and the catch below turns that into null.
                prSetting.PrivacyRegionFullscreen = viewerSetting.PrivacyRegionSettings.PrivacyRegionFullscreen;
                prSetting.ColumnOffset = viewerSetting.MotionDetectionSettings.ColumnOffset;
                prSetting.RowOffset = viewerSetting.MotionDetectionSettings.RowOffset;
                prSetting.TileWidth = viewerSetting.MotionDetectionSettings.TileWidth;
                prSetting.TileHeight = viewerSetting.MotionDetectionSettings.TileHeight;
                prSetting.BorderWidth = viewerSetting.MotionDetectionSettings.BorderWidth;
                prSetting.BorderHeight = viewerSetting.MotionDetectionSettings.BorderHeight;

                // The privacy zone is always reported as enabled and red after a successful read,
                // regardless of the values copied above.
                prSetting.PrivacyRegionEnabled = true;
                prSetting.PrivacyRegionColor = RegionColor.Red;


                
            }
            catch
            {
                // Null here makes getPRSubSettings store an empty PrivacyRegionSetting and return
                // false.
                return null;
            }

            return prSetting;

        }

        /// <summary>
        /// Returns the raw XML body, or null when the request fails or the body is empty. The raw
        /// getters below follow the same contract.
        /// </summary>
        public string getMotorizedLensSetting()
        {
            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;

            // The body is returned without parsing and its status element is not checked. An error
            // reply from the camera therefore still comes back as a non-null string.
            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "MotorizedLensSetting.xml",
                   "?version=" +
                   tempViewerSetting.Version,
                   "&sessionID=" + sessionID,
                   "&action=get",
                   ""
               );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            return this.m_httpResponseBody;
        }

        /// <summary>
        /// The capability properties below are set only by getCameraCapabilities() and keep their
        /// previous values until it succeeds.
        /// </summary>
        public int IsMotorizedFocusZoomSupported
        {
            get;
            set;
        }

        public int isAutoFocusSupported
        {
            get;
            set;
        }

        public int isFullAutoFocusSupported
        {
            get;
            set;
        }

        public int IsPTZSupported
        {
            get;
            set;
        }
        public bool IsFishEyeCamera
        { get; set; }
        public int maxZoomSteps
        {
            get;
            set;
        }
        public int maxFocusSteps
        {
            get;
            set;
        }
        public int autoFocusTime
        {
            get;
            set;
        }
        public int lensResetTime
        {
            get;
            set;
        }
        public int IsTruePTZSupported
        {
            get;
            set;
        }

        /// <summary>
        /// One capability, holding an element name and its text exactly as returned.
        /// </summary>
        public class CameraCapabilities
        {
            public string Property { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Returns every child of the first CameraCapabilities element as a name and text pair, in
        /// document order. Returns null when the request fails. Malformed XML or a missing
        /// CameraCapabilities element throws.
        /// </summary>
        public List<CameraCapabilities> getCameraCapabilitiesList()
        {
            // Connection details and the session ID are read from the shared settings, not passed
            // in. The reply replaces the shared body, as with the other getters.
            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;

            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "CameraCapabilities.xml",
                   "?version=" +
                   tempViewerSetting.Version,
                   "&sessionID=" + sessionID,
                   "&action=get",
                   ""
               );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            XmlDocument xml = new XmlDocument();
            // A null resolver keeps the parser from fetching external DTDs or entities named in
            // the camera's reply.
            xml.XmlResolver = null;
            xml.LoadXml(m_httpResponseBody);
            XmlNodeList cameraCapabilitiesList = xml.GetElementsByTagName("CameraCapabilities");
            List<CameraCapabilities> ccl = new List<CameraCapabilities>();
            // ChildNodes includes comment and text nodes as well as elements. A comment inside
            // CameraCapabilities therefore shows up as an entry named "#comment", and loose text
            // as "#text".
            foreach (XmlNode xn in cameraCapabilitiesList[0].ChildNodes)
            {
                CameraCapabilities cc = new CameraCapabilities();
                cc.Property = xn.Name;
                cc.Value = xn.InnerText;
                ccl.Add(cc);
            }
            return ccl;
        }

        /// <summary>
        /// Fills the capability properties from the camera. It returns false only when the request
        /// fails or the body is empty. Parse errors propagate to the caller as exceptions.
        /// </summary>
        public bool getCameraCapabilities()
        {
            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;

            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "CameraCapabilities.xml",
                   "?version=" +
                   tempViewerSetting.Version,
                   "&sessionID=" + sessionID,
                   "&action=get",
                   ""
               );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return false;
            }

            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.LoadXml(m_httpResponseBody);
            XmlNodeList cameraCapabilitiesList = xml.GetElementsByTagName("CameraCapabilities");
            // The children of the first CameraCapabilities element are read by position, not by
            // name. This depends on the camera returning its elements in a fixed order with at
            // least 33 children. A missing node or non-numeric text throws out of this method,
            // because nothing here catches it.
            this.IsMotorizedFocusZoomSupported = Convert.ToInt32(cameraCapabilitiesList[0].ChildNodes[5].InnerText);
            // The assignments run in order. If one throws, the properties set before it already
            // hold new values and the later ones keep their old values.
            this.IsPTZSupported = Convert.ToInt32(cameraCapabilitiesList[0].ChildNodes[6].InnerText);
            // Any non-zero value counts as a fisheye camera.
            this.IsFishEyeCamera = Convert.ToInt32(cameraCapabilitiesList[0].ChildNodes[32].InnerText) != 0;
            // The positions count every child node, including comments, so one comment inside
            // CameraCapabilities shifts each index by one. Convert.ToInt32 also throws
            // FormatException on empty text.
            this.maxZoomSteps = Convert.ToInt32(cameraCapabilitiesList[0].ChildNodes[7].InnerText);
            this.maxFocusSteps = Convert.ToInt32(cameraCapabilitiesList[0].ChildNodes[8].InnerText);
            this.lensResetTime = Convert.ToInt32(cameraCapabilitiesList[0].ChildNodes[10].InnerText);
            this.autoFocusTime = Convert.ToInt32(cameraCapabilitiesList[0].ChildNodes[11].InnerText);
            this.isFullAutoFocusSupported = Convert.ToInt32(cameraCapabilitiesList[0].ChildNodes[29].InnerText);
            this.isAutoFocusSupported = Convert.ToInt32(cameraCapabilitiesList[0].ChildNodes[9].InnerText);
            this.IsTruePTZSupported = Convert.ToInt32(cameraCapabilitiesList[0].ChildNodes[25].InnerText);
            return true;
        }
		/// <summary>
		/// This sends the same get request as the typed getMDSetting but returns the raw XML body.
		/// It does not check the status, and MotionDetectionSettings is left untouched.
		/// </summary>
		public string getMDSetting()
		{
			Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
			String sessionID = m_viewerSetting.SessionID;
			bool ret = false;

			ret = isSendHTTPSRequest(
				   tempViewerSetting.HTTPType,
				   tempViewerSetting.IP,
				   tempViewerSetting.HTTPPort,
				   "MotionDetectionSetting.xml",
				   "?version=" +
				   tempViewerSetting.Version,
				   "&sessionID=" + sessionID,
				   "&action=get",
				   ""
			   );

			if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
			{
				return null;
			}

			return this.m_httpResponseBody;
		}
        /// <summary>
        /// Get SRTP settings from the camera
        /// </summary>
        public Repository.SRTPKeySetting getSRTPSetting(Repository.ViewerSetting viewerSetting)
        {
            String sessionID = viewerSetting.SessionID;
            Repository.ViewerSetting tempViewerSetting = viewerSetting;
            Repository.SRTPKeySetting streamSSetting = new Repository.SRTPKeySetting();

            bool ret = false;

            DebugLog.generateLog("Configuration::getSRTPSetting()", "Get SRTP settings");

            // The SRTP reader stores the reply as uppercase hex digits rather than text. masterKey
            // is therefore found by matching hex-encoded tags instead of parsing XML.
            ret = isSendHTTPSRequestForSRTP(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "SRTPKeySetting.xml",
                   "?version=" +
                   tempViewerSetting.Version,
                   "&sessionID=" + sessionID,
                   "&action=get",
                   ""
               );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            // When the reader stored a hex body, LoadXml rejects it and parseResponse returns an
            // empty string. In that case the ResponseStatus check below is skipped.
            try
            {
                //Parse response body
                ////ResponseStatus
                if (this.parseResponse(m_httpResponseBody, "ResponseStatus", 0, false) != "")
                {
                    DebugLog.generateLog("Configuration::getSRTPSetting()::parseResponse()", "Response status:" + this.parseResponse(m_httpResponseBody, "ResponseStatus", 0, false));
                    if (!isResponseStatus())
                    {
                        return null;
                    }
                }

                // ref to target value 
                streamSSetting.MasterKey = this.parseResponseForSRTP(m_httpResponseBody, "masterKey");

            }
            catch
            {
                return null;
            }

            // MasterKey is an empty string when the tags are missing or the value is not exactly
            // 60 hex digits. The object is still returned, and getMainSettings counts that as
            // success.
            return streamSSetting;
        }

        /// <summary>
        /// Get StreamSetting from the camera
        /// </summary>
        public Repository.StreamSetting getStreamSetting(Repository.ViewerSetting viewerSetting)
        {
            String sessionID = viewerSetting.SessionID;
            Repository.ViewerSetting tempViewerSetting = viewerSetting;
            // The caller's existing StreamSettings is filled in place instead of a new object
            // being built. It must be non-null and hold a Channel array of at least two entries.
            // Otherwise the first assignment throws, the catch returns null, and any fields
            // already written stay on the old object.
            Repository.StreamSetting streamSetting = viewerSetting.StreamSettings;

            bool ret = false;
            String channelXIPString = "";
            String transportSettingString = "";
            String networkString = "";

            DebugLog.generateLog("Configuration::getStreamSetting()", "Get streaming settings");

            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "StreamingSetting.xml",
                   "?version=" +
                   tempViewerSetting.Version,
                   "&sessionID=" + sessionID,
                   "&action=get",
                   ""
               );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            try
            {
                //Parse response body

                ////ResponseStatus
                if (this.parseResponse(m_httpResponseBody, "ResponseStatus", 0,false) != "")
                {
                    // As in the other typed readers, a reply without a ResponseStatus element
                    // skips this status check.
                    DebugLog.generateLog("Configuration::getStreamSetting()::parseResponse()", "Response status:" + this.parseResponse(m_httpResponseBody, "ResponseStatus", 0,false));
                    if (!isResponseStatus())
                    {
                        return null;
                    }
                }
                //StreamingChannelList
                //Channel[0..1]

                int i;
                // Only the first two StreamingChannelEntry elements are read. Further channels in
                // the reply are ignored.
                int channelSize = 2;

                // i indexes both the StreamingChannelEntry element and Channel[i]. Entry 0 fills
                // Channel[0] and entry 1 fills Channel[1].
                for (i = 0; i < channelSize; i++)
                {
                    // With the outer-XML flag set, each section is passed on as a complete element
                    // string and reparsed for its own children. Nested tags such as "enabled"
                    // therefore resolve within that section only.
                    channelXIPString = this.parseResponse(m_httpResponseBody, "StreamingChannelEntry", i,true);
                    // An empty string means the reply has fewer channels than this index. That
                    // channel's fields keep the values they held before this call.
                    // GetElementsByTagName searches every depth in document order, so
                    // ChannelEnabled takes the first enabled element anywhere in the entry. That
                    // is the channel's own flag only if it comes before the nested sections.
                    if (channelXIPString != "")
                    {
                        ////identityString
                        streamSetting.Channel[i].ChannelID = this.parseResponse(channelXIPString, "channelID", 0,false);

                        ////channelName
                        streamSetting.Channel[i].ChannelName = this.parseResponse(channelXIPString, "channelName", 0,false);

                        ////channelEnabled
                        streamSetting.Channel[i].ChannelEnabled = this.parseResponse(channelXIPString, "enabled", 0,false);

                        ////encoderPort
                        streamSetting.Channel[i].EncoderPort = this.parseResponse(channelXIPString, "encoderPort", 0,false);

                        ////streamingTransportType
                        streamSetting.Channel[i].StreamingTransportType = this.parseResponse(channelXIPString, "streamingTransportType", 0,false);

                        ////TransportSetting
                        transportSettingString = this.parseResponse(channelXIPString, "TransportSetting", 0,true);
                        // TransportSetting, VideoSetting and AudioSetting are each optional. A
                        // missing section leaves its group of fields as they were.
                        if (transportSettingString != "")
                        {
                            ////rtspPortNo
                            streamSetting.Channel[i].RtspPortNo = this.parseResponse(transportSettingString, "rtspPortNo", 0,false);

                            ////maxPacketSize
                            streamSetting.Channel[i].MaxPacketSize = this.parseResponse(transportSettingString, "maxPacketSize", 0,false);

                            ////audioPacketLength
                            streamSetting.Channel[i].AudioPacketLength = this.parseResponse(transportSettingString, "audioPacketLength", 0,false);

                            ////audioInboundPacketLength
                            streamSetting.Channel[i].AudioInboundPacketLength = this.parseResponse(transportSettingString, "audioInboundPacketLength", 0,false);

                            ////audioInboundPortNo
                            streamSetting.Channel[i].AudioInboundPortNo = this.parseResponse(transportSettingString, "audioInboundPortNo", 0,false);

                            ////videoSourcePortNo
                            streamSetting.Channel[i].VideoSourcePortNo = this.parseResponse(transportSettingString, "videoSourcePortNo", 0,false);

                            ////audioSourcePortNo
                            streamSetting.Channel[i].AudioSourcePortNo = this.parseResponse(transportSettingString, "audioSourcePortNo", 0,false);

                            //UnicastSetting
                            networkString = this.parseResponse(transportSettingString, "UnicastSetting", 0,true);
                            // networkString is reused for the unicast, multicast and security
                            // sections. Each lookup replaces the previous section string before
                            // that section's fields are read.
                            if (networkString != "")
                            {
                                ////videoDestPortNo
                                streamSetting.Channel[i].UnicastVideoDestPortNo = this.parseResponse(networkString, "videoDestPortNo", 0,false);

                                ////audioDestPortNo
                                streamSetting.Channel[i].UnicastAudioDestPortNo = this.parseResponse(networkString, "audioDestPortNo", 0,false);

                                ////destIPAddress
                                streamSetting.Channel[i].UnicastDestIPAddress = this.parseResponse(networkString, "destIPAddress", 0,false);

                                ////destIPv6Address
                                streamSetting.Channel[i].UnicastDestIPv6Address = this.parseResponse(networkString, "destIPv6Address", 0,false);
                            }

                            //MulticastSetting
                            networkString = this.parseResponse(transportSettingString, "MulticastSetting", 0,true);
                            // MulticastSetting has its own enabled element. It is read from this
                            // section's XML alone, so it cannot pick up the channel or video
                            // flags.
                            if (networkString != "")
                            {
                                ////multicastEnabled
                                streamSetting.Channel[i].MulticastEnabled = this.parseResponse(networkString, "enabled", 0,false);

                                ////userTriggerThreshold
                                streamSetting.Channel[i].UserTriggerThreshold = this.parseResponse(networkString, "userTriggerThreshold", 0,false);

                                ////videoDestPortNo
                                streamSetting.Channel[i].MulticastVideoDestPortNo = this.parseResponse(networkString, "videoDestPortNo", 0,false);

                                ////audioDestPortNo
                                streamSetting.Channel[i].MulticastAudioDestPortNo = this.parseResponse(networkString, "audioDestPortNo", 0,false);

                                ////destIPAddress
                                streamSetting.Channel[i].MulticastDestIPAddress = this.parseResponse(networkString, "destIPAddress", 0,false);

                                ////destIPv6Address
                                streamSetting.Channel[i].MulticastDestIPv6Address = this.parseResponse(networkString, "destIPv6Address", 0,false);

                                ////ttl
                                streamSetting.Channel[i].Ttl = this.parseResponse(networkString, "ttl", 0,false);
                            }

                            //Security
                            networkString = this.parseResponse(transportSettingString, "SecuritySetting", 0,true);
                            if (transportSettingString != "")
                            {
                                streamSetting.Channel[i].SecurityEnabled = this.parseResponse(networkString, "enabled", 0,false);
                            }
                        }

                        ////VideoSetting
                        transportSettingString = this.parseResponse(channelXIPString, "VideoSetting", 0,true);
                        // The section string is VideoSetting's own outer XML, so VideoEnabled
                        // comes from the first enabled element inside it, not from the channel
                        // flag.
                        if (transportSettingString != "")
                        {
                            ////videoEnabled
                            streamSetting.Channel[i].VideoEnabled = this.parseResponse(transportSettingString, "enabled", 0,false);

                            ////videoStandardType
                            streamSetting.Channel[i].VideoStandardType = this.parseResponse(transportSettingString, "videoStandardType", 0,false);

                            ////codecType
                            streamSetting.Channel[i].VideoCodecType = this.parseResponse(transportSettingString, "videoCodecType", 0,false);

                            ////scanType
                            streamSetting.Channel[i].VideoScanType = this.parseResponse(transportSettingString, "videoScanType", 0,false);

                            ////videoResolutionWidth
                            streamSetting.Channel[i].VideoResolutionWidth = this.parseResponse(transportSettingString, "videoResolutionWidth", 0,false);

                            ////videoResolutionHeight
                            streamSetting.Channel[i].VideoResolutionHeight = this.parseResponse(transportSettingString, "videoResolutionHeight", 0,false);

                            ////qualityControlType
                            streamSetting.Channel[i].VideoQualityControlType = this.parseResponse(transportSettingString, "videoQualityControlType", 0,false);

                            ////constantBitRate
                            streamSetting.Channel[i].ConstantBitRate = this.parseResponse(transportSettingString, "constantBitRate", 0,false);

                            ////fixedQuality
                            streamSetting.Channel[i].FixedQuality = this.parseResponse(transportSettingString, "fixedQuality", 0,false);

                            ////vbrUpperCap
                            streamSetting.Channel[i].VbrUpperCap = this.parseResponse(transportSettingString, "vbrUpperCap", 0,false);

                            ////vbrLowerCap
                            streamSetting.Channel[i].VbrLowerCap = this.parseResponse(transportSettingString, "vbrLowerCap", 0,false);

                            ////maxFrameRate
                            streamSetting.Channel[i].MaxFrameRate = this.parseResponse(transportSettingString, "maxFrameRate", 0,false);

                            ////keyFrameInterval
                            streamSetting.Channel[i].KeyFrameInterval = this.parseResponse(transportSettingString, "keyFrameInterval", 0,false);

                            ////rotationDegree
                            streamSetting.Channel[i].RotationDegree = this.parseResponse(transportSettingString, "rotationDegree", 0,false);

                            ////snapshotImageType
                            streamSetting.Channel[i].SnapShotImageType = this.parseResponse(transportSettingString, "snapShotImageType", 0,false);
                        }

                        ////AudioSetting
                        transportSettingString = this.parseResponse(channelXIPString, "AudioSetting", 0,true);
                        // AudioEnabled likewise comes from the first enabled element inside
                        // AudioSetting.
                        if (transportSettingString != "")
                        {
                            ////audioEnabled
                            streamSetting.Channel[i].AudioEnabled = this.parseResponse(transportSettingString, "enabled", 0,false);

                            ////audioCompressionType
                            streamSetting.Channel[i].AudioCompressionType = this.parseResponse(transportSettingString, "audioCompressionType", 0,false);

                            ////audioInboundCompressionTypeFlag
                            streamSetting.Channel[i].AudioInboundCompressionType = this.parseResponse(transportSettingString, "audioInboundCompressionType", 0,false);

                            ////audioSampling
                            streamSetting.Channel[i].AudioSamplingRate = this.parseResponse(transportSettingString, "audioSamplingRate", 0,false);

                            ////audioResolution
                            streamSetting.Channel[i].AudioResolution = this.parseResponse(transportSettingString, "audioResolution", 0,false);
                        }
                    }
                }
            }
            catch
            {
                // Returning null here leads getMainSettings to replace StreamSettings with an
                // empty object, which drops the values this call had already written.
                DebugLog.generateLog("Configuration::getStreamSetting()", "Failed to parse streaming settings");
                return null;
            }

            return streamSetting;

        }

        /// <summary>
        /// Send pantilt request
        /// </summary>
        public void sendPanTiltHTTPSrequest(Repository.PTZData ptzData)
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;
            string xmlDataString;
            String queryString = "";
            ////////////
            string filePath = "";

            //prepare data String request
            if ((ptzData.Momentary.Duration == null) ||
                (ptzData.Momentary.Duration == ""))
                queryString = "action=continous";
            else
                queryString = "action=momentary";

            // The URL carries only the version and session ID. The action chosen above travels in
            // the QueryString header added by the upload helper. Example: an empty Duration gives
            // action=continous, and a Duration of "2" gives action=momentary.
            filePath = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort +
                "/PTZData.xml?version=" +
                tempViewerSetting.Version + "&sessionID=" + sessionID;


            // fillInPTZData returns the path of the file to upload. The file is deleted afterward
            // whether or not the upload succeeded. A null path skips the upload and leaves ret
            // false, and File.Exists returns false for null, so the cleanup does nothing.
            xmlDataString = this.m_xmlGenerator.fillInPTZData(ptzData);

            if (xmlDataString != null)
            {
                ret = isSendHTTPSRequest(
                       filePath,
                       tempViewerSetting.Version,
                       sessionID,
                       queryString,
                       xmlDataString
                   );
            }

            //Delete files
            if (File.Exists(xmlDataString)) File.Delete(xmlDataString);

            // Only transport success is checked here. The camera's status element is not examined,
            // unlike sendPTZPanTiltZoomHTTPSrequest.
            if (!ret)
            {
                Console.WriteLine("Pan/Tilt failed");
                return;
            }
        }

        /// <summary>
        /// Send Motin detection request
        /// </summary>
        public bool sendMDHTTPSRequest()
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            Repository.MotionDetectionSetting tempMDSetting = m_viewerSetting.MotionDetectionSettings;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;
            string xmlDataString;
            String queryString = "";
            ////////////
            string filePath = "";

            //prepare data String request
            queryString = "action=set";
            filePath = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort + "/MotionDetectionSetting.xml?version=" +
                tempViewerSetting.Version + "&sessionID=" + sessionID;
            // The motion detection settings are serialized as they stand at call time. The
            // returned path is posted and then deleted.
            xmlDataString = this.m_xmlGenerator.fillInMotionDetectionSetting(tempMDSetting);

			if (xmlDataString != null)
			{
				ret = isSendHTTPSRequest(
					   filePath,
					   tempViewerSetting.Version,
					   sessionID,
					   queryString,
					   xmlDataString
				   );
			}
            //Delete files
            if (File.Exists(xmlDataString)) File.Delete(xmlDataString);

            // Success requires both a completed upload and status code "1" in the reply.
            if (!ret || !isResponseStatus())
            {
                Console.WriteLine("Failed to set Motion Detecttion");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Send Motin detection request
        /// </summary>
        public bool sendMDHTTPSRequest(String filePath)
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;
            String queryString = "";
            String filePathString = "";

            //prepare data String request
            queryString = "action=set";
            filePathString = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort + "/MotionDetectionSetting.xml?version=" +
                tempViewerSetting.Version + "&sessionID=" + sessionID;
			// The caller's file is posted as it is and then deleted, even when the upload fails.
			// Callers must not reuse the path afterward.
			if (filePath != null)
			{
				ret = isSendHTTPSRequest(
					   filePathString,
					   tempViewerSetting.Version,
					   sessionID,
					   queryString,
					   filePath
				   );
			}
            //Delete files
            if (File.Exists(filePath)) File.Delete(filePath);

            if (!ret || !isResponseStatus())
            {
                Console.WriteLine("Failed to set Motion Detecttion");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Send motorized lens request
        /// </summary>
        public bool sendFocusRequest(String filePath)
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;
            String queryString = "";
            String filePathString = "";

            //prepare data String request
            queryString = "action=set";
            // The caller's file is posted to MotorizedLensSetting.xml, with action=set in the
            // header. Like the other file senders, this method deletes the file afterward and
            // needs status code "1" to succeed.
            filePathString = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort + "/MotorizedLensSetting.xml?version=" +
                tempViewerSetting.Version + "&sessionID=" + sessionID;
			if (filePath != null)
			{

				ret = isSendHTTPSRequest(
					   filePathString,
					   tempViewerSetting.Version,
					   sessionID,
					   queryString,
					   filePath
				   );
			}
            //Delete files
            if (File.Exists(filePath)) File.Delete(filePath);

            if (!ret || !isResponseStatus())
            {
                Console.WriteLine("Failed to set Motion Detection");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parse response body
        /// </summary>
        public String parseResponse(String responseBody, String tagName, int xmlNodeNum, Boolean isOuterXml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            XmlNodeList xmlNodeList;
            try
            {
                // The body is parsed from scratch on every call, so reading N fields costs N full
                // parses. Malformed XML, an empty string or null all end in the catch, which
                // returns an empty string.
                xmlDoc.LoadXml(responseBody);

                // Matching is by qualified name at any depth, in document order. An xmlNodeNum of
                // 1 picks the second matching element wherever it sits.
                xmlNodeList = xmlDoc.GetElementsByTagName(tagName);
                // The XmlNodeList indexer returns null for an out-of-range index instead of
                // throwing.
                if (xmlNodeList[xmlNodeNum] == null)
                {
                    return "";
                }

                if (isOuterXml == true)
                {
                    // OuterXml keeps the element's own tags, so the result can be fed back into
                    // parseResponse as a standalone document. Example: for <A><b>1</b></A>, the
                    // outer XML of A is the whole string and its inner XML is "<b>1</b>".
                    return xmlNodeList[xmlNodeNum].OuterXml;
                }
            }
            catch
            {
                return "";
            }
            // InnerXml keeps markup and escapes. An element holding the text a&b comes back as
            // "a&amp;b", and an element with children comes back with their tags.
            return xmlNodeList[xmlNodeNum].InnerXml;
        }

        /// <summary>
        /// Parse response for SRTP setting
        /// </summary>
        public String parseResponseForSRTP(String responseBody, String tagName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            String startTag = "<" + tagName + ">";
            String endTag = "</" + tagName + ">";
            StringBuilder startTagHex = new StringBuilder();
            StringBuilder endTagHex = new StringBuilder();
            Byte[] strByte;
            int start = -1;
            int end = -1;
            String ret = "";

            try
            {

                //Convert string to hex string.
                strByte = System.Text.Encoding.Default.GetBytes(startTag);
                // The tags are turned into the same two-digit uppercase hex form as the body, so
                // they can be matched against it as plain substrings. Example: the three
                // characters "<a>" encode to bytes 0x3C 0x61 0x3E and become "3C613E".
                for (int i = 0; i < strByte.Length; i++)
                {
                    startTagHex.Append(string.Format("{0:X2}", strByte[i]));
                }

                strByte = System.Text.Encoding.Default.GetBytes(endTag);
                for (int i = 0; i < strByte.Length; i++)
                {
                    endTagHex.Append(string.Format("{0:X2}", strByte[i]));
                }

                //Calculate the index of start tag and end tag in response body
                for (int i = 0; i < responseBody.Length - startTagHex.Length; i++)
                {
                    // start points to the first hex digit after the opening tag's hex pattern.
                    if (responseBody.Substring(i, startTagHex.Length) == startTagHex.ToString())
                    {
                        start = i + startTagHex.Length;
                        break;
                    }
                }

                // Scans backward, so the last closing tag in the body wins. The forward scan above
                // takes the first opening tag.
                for (int i = responseBody.Length - endTagHex.Length; i >= 0; i--)
                {
                    if (responseBody.Substring(i, endTagHex.Length) == endTagHex.ToString())
                    {
                        // The end index points at the last hex digit before the closing tag, which
                        // is why the length test below adds 1.
                        end = i - 1;
                        break;
                    }
                }

                //Parse the response body to get hex target value
                if (start >= 0 && start < responseBody.Length && end > 0 && end <= responseBody.Length && start < end && end - start + 1 == 60)
                {
                    // The value must be exactly 60 hex digits, which is 30 raw bytes. Example:
                    // "<masterKey>" has 11 characters and so 22 hex digits. If it is found at 100,
                    // start is 122. A closing tag found at 182 gives end 181, and 181 - 122 + 1 =
                    // 60, so the 60 digits from 122 are returned. Any other length returns an
                    // empty string.
                    ret = responseBody.Substring(start, 60);
                }
            }
            catch
            {
                return "";
            }
            finally
            {
                startTagHex = null;
                endTagHex = null;
            }

            return ret;
        }

        /// <summary>
        /// Parse response body to XML node list
        /// </summary>
        public XmlNodeList parseResponseToNodeList(String responseBody, String tagName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            XmlNodeList xmlNodeList;
            try
            {
                xmlDoc.LoadXml(responseBody);

                // The list belongs to the document built here, and callers index it directly. It
                // is empty, not null, when no element matches.
                xmlNodeList = xmlDoc.GetElementsByTagName(tagName);

            }
            catch
            {
                return null;
            }
            return xmlNodeList;
        }


        /// <summary>
        /// validation
        /// </summary>
        public static Boolean ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Returning false for any policy error makes the request throw a WebException, which
            // the helpers turn into false. A camera whose certificate has a name mismatch or an
            // untrusted chain therefore cannot be reached over HTTPS.
            return sslPolicyErrors == SslPolicyErrors.None;
        }


		
        public bool sendPRHTTPSRequest(String filePath)
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;
            String queryString = "";
            String filePathString = "";

            //prepare data String request
            queryString = "action=set";
            // The caller's privacy zone file is posted with action=set. The file is deleted
            // afterward, and success needs status code "1".
            filePathString = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort + "/PrivacyZoneSetting.xml?version=" +
                tempViewerSetting.Version + "&sessionID=" + sessionID;
			if (filePath != null)
			{
				ret = isSendHTTPSRequest(
					   filePathString,
					   tempViewerSetting.Version,
					   sessionID,
					   queryString,
					   filePath
				   );
			}
            //Delete files
            if (File.Exists(filePath)) File.Delete(filePath);

            if (!ret || !isResponseStatus())
            {
                Console.WriteLine("Failed to set Privacy Zone");
                return false;
            }
            return true;

        }

        /// <summary>
        /// This is the raw counterpart of the typed getPRSetting. It sends the same request but
        /// returns the body unparsed and unchecked, and stores nothing in the settings.
        /// </summary>
        public string getPRSetting()
        {
            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;

            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "PrivacyZoneSetting.xml",
                   "?version=" +
                   tempViewerSetting.Version,
                   "&sessionID=" + sessionID,
                   "&action=get",
                   ""
               );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            return this.m_httpResponseBody;
        }
        public string getCameraSetting()
        {
            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;

            // CameraSetting.xml comes back as text. Checking its status element is left to the
            // caller.
            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "CameraSetting.xml",
                   "?version=" +
                   tempViewerSetting.Version,
                   "&sessionID=" + sessionID,
                   "&action=get",
                   ""
               );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            return this.m_httpResponseBody;
        }

        public string getCameraSettingProfile()
        {
            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;

            // The profile is fetched with its own action, getCameraSettingsProfile, instead of
            // get.
            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "CameraProfileSetting.xml",
                   "?version=" +
                   tempViewerSetting.Version,
                   "&sessionID=" + sessionID,
                   "&action=getCameraSettingsProfile",
                   ""
               );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            return this.m_httpResponseBody;
        }

        public bool sendCSHTTPSRequest(String filePath)
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;
            String queryString = "";
            String filePathString = "";

            //prepare data String request
            queryString = "action=set";
            // The caller's camera settings file is posted with action=set in the header. The file
            // is deleted afterward, and success needs status code "1".
            filePathString = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort + "/CameraSetting.xml?version=" +
                tempViewerSetting.Version + "&sessionID=" + sessionID;
			if (filePath != null)
			{
				ret = isSendHTTPSRequest(
					   filePathString,
					   tempViewerSetting.Version,
					   sessionID,
					   queryString,
					   filePath
				   );
			}
            //Delete files
            if (File.Exists(filePath)) File.Delete(filePath);

            if (!ret || !isResponseStatus())
            {
                Console.WriteLine("Failed to set Camera Setting");
                return false;
            }
            return true;
        }

        public bool sendCSProfileHTTPSRequest(String filePath)
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;
            String queryString = "";
            String filePathString = "";

            //prepare data String request
            queryString = "action=setCameraSettingsProfile";
            // The header action is setCameraSettingsProfile, while the URL names
            // CameraProfileSetting.xml. The failure message matches sendCSHTTPSRequest, so the
            // console line alone does not tell the two apart.
            filePathString = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort + "/CameraProfileSetting.xml?version=" +
                tempViewerSetting.Version + "&sessionID=" + sessionID;
			if (filePath != null)
			{
				ret = isSendHTTPSRequest(
					   filePathString,
					   tempViewerSetting.Version,
					   sessionID,
					   queryString,
					   filePath
				   );
			}
            //Delete files
            if (File.Exists(filePath)) File.Delete(filePath);

            if (!ret || !isResponseStatus())
            {
                Console.WriteLine("Failed to set Camera Setting");
                return false;
            }
            return true;
        }

        public bool sendPTHTTPSRequest(String filePath)
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;
            String queryString = "";
            String filePathString = "";

            //prepare data String request
            queryString = "action=set";
            // The caller's patrol file is posted to PatrolSetting.xml with action=set. The file is
            // deleted afterward.
            filePathString = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort + "/PatrolSetting.xml?version=" +
                tempViewerSetting.Version + "&sessionID=" + sessionID;
			if (filePath != null)
			{
				ret = isSendHTTPSRequest(
					   filePathString,
					   tempViewerSetting.Version,
					   sessionID,
					   queryString,
					   filePath
				   );
			}
            //Delete files
            if (File.Exists(filePath)) File.Delete(filePath);

            if (!ret || !isResponseStatus())
            {
                Console.WriteLine("Failed to set Patrol Setting");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Send PTZ request
        /// </summary>
        public void sendPTZPanTiltZoomHTTPSrequest(Repository.PTZData ptzData)
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;
            string xmlDataString;
            String queryString = "";
            ////////////
            string filePath = "";

            //prepare data String request
            queryString = "action=continous";
            // This always sends action=continous, whatever Duration holds. Unlike
            // sendPanTiltHTTPSrequest, it also checks the reply status before treating the move as
            // done.
            filePath = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort + "/PTZData.xml?version=" +
                tempViewerSetting.Version + "&sessionID=" + sessionID;

            xmlDataString = this.m_xmlGenerator.fillInPTZData(ptzData);

            if (xmlDataString != null)
            {
                ret = isSendHTTPSRequest(
                       filePath,
                       tempViewerSetting.Version,
                       sessionID,
                       queryString,
                       xmlDataString
                   );
            }

            if (File.Exists(xmlDataString)) File.Delete(xmlDataString);

            if (!ret || !isResponseStatus())
            {
                Console.WriteLine("Pan/Tilt failed");
                return;
            }
        }

        /// <summary>
        /// Returns the raw reply body, or null on failure. The status element is left for the
        /// caller to check.
        /// </summary>
        public string sendPTZHomeHTTPSrequest()
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;

            // The URL-only helper never changes the request method, so this goes out as a GET with
            // gotoHomePosition in the query.
            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "PresetSetting.xml",
                   "?version=" +
                   tempViewerSetting.Version,
                   "&sessionID=" + sessionID,
                   "&action=gotoHomePosition",
                   ""
               );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            return this.m_httpResponseBody;
        }

        /// <summary>
        /// The focus value is appended to the query as given. Only transport success is checked.
        /// </summary>
        public void sendPTZFocusHTTPSrequest(string FocusData)
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;

            // The focus value is appended as given. Example: FocusData "5" ends the URL with
            // &action=focus&focus=5.
            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "FocusData.xml",
                   "?version=" + tempViewerSetting.Version,
                    "&sessionID=" + sessionID,
                    "&action=focus",
                    "&focus=" + FocusData
               );

            if (!ret)
            {
                Console.WriteLine("Focus failed");
                return;
            }
        }

        /// <summary>
        /// The list always begins with a "Select One" placeholder whose id is -1. Real presets
        /// follow, scanning PresetEntry indexes 0 to 99, so at most 100 are read.
        /// </summary>
        public List<PresetList> getPresetSetting()
        {
            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            List<PresetList> PresetsList = new List<PresetList>();
            bool ret = false;
            string presetString = "";

            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "PresetSetting.xml",
                   "?version=" + tempViewerSetting.Version,
                   "&sessionID=" + sessionID,
                   "&action=get",
                   ""
               );

            if (!ret || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }

            try
            {
                // A reply without ResponseStatus content skips the status check, as in the other
                // typed readers.
                if (this.parseResponse(m_httpResponseBody, "ResponseStatus", 0, false) != "")
                {
                    if (!isResponseStatus())
                    {
                        return null;
                    }
                }

                // The placeholder always comes first, so index 0 of the returned list is never a
                // real preset.
                PresetList presets = new PresetList();
                presets.PresetName = "Select One";
                presets.PresetId = -1;
                PresetsList.Add(presets);
                // Each index parses the whole body again. Indexes past the last entry give an
                // empty string and are skipped, so the loop always runs 100 times.
                for (int j = 0; j <= 99; j++)
                {
                    //Get PresetEntry
                    presetString = this.parseResponse(m_httpResponseBody, "PresetEntry", j, true);
                    if (presetString != "")
                    {
                        //Get presetName
                        presets = new PresetList();
                        // A preset without presetID gives an empty string, which Convert.ToInt32
                        // rejects with a FormatException. The catch then discards the whole list
                        // and returns null.
                        presets.PresetName = this.parseResponse(presetString, "presetName", 0, false);

                        //Get presetID
                        presets.PresetId = Convert.ToInt32(this.parseResponse(presetString, "presetID", 0, false));
                        PresetsList.Add(presets);
                    }

                }
            }
            catch
            {
                return null;
            }

            return PresetsList;
        }

        public void sendPTZPresetGotoHTTPSrequest(PresetList PresetsData)
        {
            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;

            // The name and ID both go into the URL without encoding. Example: PresetName "Door"
            // with PresetId 3 adds &presetName=Door&presetID=3.
            ret = isSendHTTPSRequest(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "PresetSetting.xml",
                   "?version=" + tempViewerSetting.Version,
                    "&sessionID=" + sessionID,
                    "&action=goto",
                    "&presetName=" + PresetsData.PresetName + "&presetID=" + Convert.ToString(PresetsData.PresetId)
               );

            // Failure is only written to the console. The caller gets no result to check.
            if (!ret || !isResponseStatus())
            {
                Console.WriteLine("Preset failed");
                return;
            }
        }


        public bool sendPTZRegionGotoHTTPSRequest(String filePath)
        {

            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;
            String queryString = "";
            String filePathString = "";

            //prepare data String request
            queryString = "action=moveToPrivacyZone";
            // The caller's file is posted to PrivacyZoneSetting.xml with the moveToPrivacyZone
            // action in the header. The file is deleted afterward.
            filePathString = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort + "/PrivacyZoneSetting.xml?version=" +
                tempViewerSetting.Version + "&sessionID=" + sessionID;
			if (filePath != null)
			{
				ret = isSendHTTPSRequest(
					   filePathString,
					   tempViewerSetting.Version,
					   sessionID,
					   queryString,
					   filePath
				   );
			}
            //Delete files
            if (File.Exists(filePath)) File.Delete(filePath);

            if (!ret || !isResponseStatus())
            {
                Console.WriteLine("Failed to set Privacy Zone");
                return false;
            }
            return true;

        }

        /// <summary>
        /// Saves sensor information to filePath. It returns false on any request or write failure.
        /// </summary>
        public bool sendDownloadHTTPSRequest(String filePath)
        {
            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String sessionID = m_viewerSetting.SessionID;
            bool ret = false;

            // The reply is written to filePath and never reaches m_httpResponseBody. statusMessage
            // and LoginRedirect are not updated, and no reply status is checked.
            ret = isSendHTTPSRequestForwriteStream(
                   tempViewerSetting.HTTPType,
                   tempViewerSetting.IP,
                   tempViewerSetting.HTTPPort,
                   "CameraSetting.xml",
                   "?version=" + tempViewerSetting.Version,
                    "&sessionID=" + sessionID,
                    "&action=getSensorInformation",
                    "",
                    filePath
               );

            if (!ret)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Whether or not response status is normal
        /// </summary>
        private bool isResponseStatus()
        {
            String statusCodeString;
            String statusStringString;

            try
            {
                // Both values come from the shared body, so this must run right after the request
                // whose status is wanted. A missing statusCode gives an empty string, which falls
                // to the default case and returns false without setting statusMessage.
                statusCodeString = this.parseResponse(m_httpResponseBody, "statusCode", 0,false);
                statusStringString = this.parseResponse(m_httpResponseBody, "statusString", 0,false);
                // LoginRedirect is recomputed on every status check, so it reflects only the
                // latest response.
                if(statusStringString.IndexOf( "Illegal Login", StringComparison.CurrentCultureIgnoreCase ) != -1)
                {
                    LoginRedirect = true;                
                }
                else
                {
                    LoginRedirect = false;
                }
                // Example: statusCode "1" returns true. Code "4" with statusString "Illegal Login"
                // sets LoginRedirect and statusMessage and returns false. Code "7", or any code
                // not listed, returns false and leaves statusMessage unchanged.
                switch (statusCodeString)
                {
                    case "1":
                        return true;

                    case "2":
                        DebugLog.generateLog("Configuration::isResponseStatus()", "statusCode = " + statusCodeString + ", statusString = " + statusStringString);
                        Console.WriteLine("statusCode = " + statusCodeString + ", statusString = " + statusStringString);
                        statusMessage = statusStringString;
                        return false;

                    case "3":
                        DebugLog.generateLog("Configuration::isResponseStatus()", "statusCode = " + statusCodeString + ", statusString = " + statusStringString);
                        Console.WriteLine("statusCode = " + statusCodeString + ", statusString = " + statusStringString);
                        statusMessage = statusStringString;
                        return false;

                    case "4":
                        DebugLog.generateLog("Configuration::isResponseStatus()", "statusCode = " + statusCodeString + ", statusString = " + statusStringString);
                        Console.WriteLine("statusCode = " + statusCodeString + ", statusString = " + statusStringString);
                        statusMessage = statusStringString;
                        return false;

                    case "5":
                        DebugLog.generateLog("Configuration::isResponseStatus()", "statusCode = " + statusCodeString + ", statusString = " + statusStringString);
                        Console.WriteLine("statusCode = " + statusCodeString + ", statusString = " + statusStringString);
                        statusMessage = statusStringString;
                        return false;

                    case "6":
                        DebugLog.generateLog("Configuration::isResponseStatus()", "statusCode = " + statusCodeString + ", statusString = " + statusStringString);
                        Console.WriteLine("statusCode = " + statusCodeString + ", statusString = " + statusStringString);
                        statusMessage = statusStringString;
                        return false;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                DebugLog.generateLog("Configuration::isResponseStatus()", "Failed to parse response status, error:" + e.Message);
                Console.WriteLine(e.Message);
                return false;
            }

            return false;
        }


        // Send HTTP/HTTPs Request
        private bool isSendHTTPSRequest(NameValueCollection mdNameValueCollection)
        {
            Repository.ViewerSetting tempViewerSetting = m_viewerSetting;
            String url = "";

            //MD
            url = tempViewerSetting.HTTPType + "://" +
                tempViewerSetting.IP + ":" +
                tempViewerSetting.HTTPPort + "/MotionDetectionSetting.xml";

            // The URL always includes ":port", even when HTTPPort is empty. The reply is
            // discarded, so the shared body is not updated.
            try
            {
                using (WebClient client = new WebClient())
                {

                    // UploadValues posts the pairs as a form with POST. No certificate callback is
                    // installed here, so HTTPS uses whatever callback an earlier call left in
                    // place.
                    client.UploadValues(url, mdNameValueCollection);
                }
            }
            catch
            {
                Console.WriteLine("Http(s) connection failed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the URL by plain concatenation: version, session, action and parameters must
        /// carry their own "?" and "&amp;" prefixes. An empty port leaves ":port" out. Nothing is
        /// URL-encoded.
        /// </summary>
        private bool isSendHTTPSRequest(
           string httpType,
           string ip,
           string httpPort,
           string group,
           string version,
           string session,
           string action,
           string parameters
           )
        {
            String url = "";

            if (httpPort == "")
                url = httpType + "://" + ip + "/" + group + version + session + action + parameters;
            else
                url = httpType + "://" + ip + ":" + httpPort + "/" + group + version + session + action + parameters;

            try
            {

                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                // DefaultCredentials offers the identity the process runs under. It is sent only
                // when the server challenges for integrated Windows authentication.
                webRequest.Credentials = CredentialCache.DefaultCredentials;

                if (String.Compare(httpType, "https") == 0)
                {
                    // This callback is process-wide. Once set, it applies to every HTTPS request
                    // in the application, not just this one. It accepts only certificates with no
                    // policy errors.
                    ServicePointManager.ServerCertificateValidationCallback
                       = new RemoteCertificateValidationCallback(ValidateServerCertificate);

                }
                
                // 10000 ms gives a 10-second limit on the request.
                webRequest.Timeout = 10000;
                // Expect100Continue is set on the ServicePoint for this host and port. It
                // therefore also changes later requests to the same endpoint, including those made
                // by the other helpers.
                webRequest.ServicePoint.Expect100Continue = false;

                // GetResponse throws a WebException for non-success HTTP statuses, timeouts and
                // connection failures. The catches below turn each of these into false.
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                if( webResponse == null )
                {
                    DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "Get no HttpWebResponse");
                }
                else
                {
                    DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "HttpWebResponse statusCode = " + webResponse.StatusCode.ToString());
                }


                if (webResponse == null)
                {
                    throw new Exception();
                }
                else
                {
                    // Anything other than the exact status description "OK" is turned into an
                    // exception and reported as false.
                    if (webResponse.StatusDescription != "OK")
                    {
                        DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "webResponse.StatusDescription is " + webResponse.StatusDescription);
                        webResponse.Close();
                        throw new Exception();
                    }
                    else
                    {
                        // The body is cleared before reading. A zero-length reply therefore leaves
                        // an empty string, and the callers' empty-body checks report failure.
                        m_httpResponseBody = "";
                        if (webResponse.ContentLength != 0 && m_httpResponseBody != null)
                        {
                            Stream stream = webResponse.GetResponseStream();
                            if (stream == null)
                            {
                                throw new Exception("Failed to get responsebody");
                            }

                            using (StreamReader reader = new StreamReader(stream))
                            {
                                // StreamReader decodes as UTF-8 unless a byte order mark says
                                // otherwise.
                                m_httpResponseBody = reader.ReadToEnd();
                            }
                        }

                    }
                    webResponse.Close();
                }
            }
            catch (System.Net.ProtocolViolationException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "ProtocolViolationException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (System.NotSupportedException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "NotSupportedException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (System.Net.WebException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "WebException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (System.InvalidOperationException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "InvalidOperationException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (Exception e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "Http(s) connection failed:" + e.Message + "\n\tStack:" + e.StackTrace);
                Console.WriteLine("Http(s) connection failed:" + e.Message);
                return false;
            }

            return true;
        }

        private bool isSendHTTPSRequestForSRTP(
           string httpType,
           string ip,
           string httpPort,
           string group,
           string version,
           string session,
           string action,
           string parameters
           )
        {
            String url = "";

            if (httpPort == "")
                url = httpType + "://" + ip + "/" + group + version + session + action + parameters;
            else
                url = httpType + "://" + ip + ":" + httpPort + "/" + group + version + session + action + parameters;

            try
            {


                // The URL follows the same rules as the text helper, including the optional port
                // and no encoding.
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Credentials = CredentialCache.DefaultCredentials;

                if (String.Compare(httpType, "https") == 0)
                {
                    ServicePointManager.ServerCertificateValidationCallback
                       = new RemoteCertificateValidationCallback(ValidateServerCertificate);

                }
                // Unlike the text helper, this request leaves Expect100Continue unchanged.
                webRequest.Timeout = 10000;

                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                if (webResponse == null)
                {
                    DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "Get no HttpWebResponse" );
                }
                else
                {
                    DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "HttpWebResponse statusCode = " + webResponse.StatusCode.ToString());
                }


                if (webResponse == null)
                {
                    throw new Exception();
                }
                else
                {
                    if (webResponse.StatusDescription != "OK")
                    {
                        DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "webResponse.StatusDescription is " + webResponse.StatusDescription);
                        webResponse.Close();
                        throw new Exception();
                    }
                    else
                    {
                        // This read runs only when the camera sends a non-zero content length and
                        // the body field is not null. A zero-length reply leaves the previous
                        // request's body in place, so the caller then checks a stale body.
                        if (webResponse.ContentLength != 0 && m_httpResponseBody != null)
                        {
                            Stream stream = webResponse.GetResponseStream();
                            int value = 0;
                            int responseCode = -1;
                            StringBuilder keyHex = new StringBuilder();

                            if (stream == null)
                            {
                                throw new Exception("Failed to get responsebody");
                            }

                            // Reads raw bytes until ReadByte returns -1 at end of stream. Each
                            // byte becomes two uppercase hex digits, so a 3-byte body of 0x3C 0x61
                            // 0x3E is stored as "3C613E". The body is therefore a hex string, not
                            // XML, and only parseResponseForSRTP can read it.
                            value = stream.ReadByte();
                            while (value != responseCode)
                            {
                                keyHex.Append(string.Format("{0:X2}", value));
                                value = stream.ReadByte();
                            }
                            // Example: a 30-byte reply becomes a 60-character hex string in the
                            // shared body.
                            m_httpResponseBody = keyHex.ToString();
                        }

                    }
                    webResponse.Close();
                }
            }
            catch (System.Net.ProtocolViolationException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "ProtocolViolationException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (System.NotSupportedException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "NotSupportedException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (System.Net.WebException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "WebException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (System.InvalidOperationException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "InvalidOperationException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (Exception e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "Http(s) connection failed:" + e.Message + "\n\tStack:" + e.StackTrace);
                Console.WriteLine("Http(s) connection failed:" + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Streams the response body straight into Filename. FileMode.Create truncates an existing
        /// file. Nothing is kept in the shared body.
        /// </summary>
        private bool isSendHTTPSRequestForwriteStream(
               string httpType,
               string ip,
               string httpPort,
               string group,
               string version,
               string session,
               string action,
               string parameters,
               string Filename
               )
        {
            String url = "";

            if (httpPort == "")
                url = httpType + "://" + ip + "/" + group + version + session + action + parameters;
            else
                url = httpType + "://" + ip + ":" + httpPort + "/" + group + version + session + action + parameters;

            try
            {


                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Credentials = CredentialCache.DefaultCredentials;

                if (String.Compare(httpType, "https") == 0)
                {
                    ServicePointManager.ServerCertificateValidationCallback
                       = new RemoteCertificateValidationCallback(ValidateServerCertificate);

                }
                // Same timeout as the other helpers. The download must finish within 10 seconds.
                webRequest.Timeout = 10000;

                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                if (webResponse == null)
                {
                    DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "Get no HttpWebResponse");
                }
                else
                {
                    DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "HttpWebResponse statusCode = " + webResponse.StatusCode.ToString());
                }


                if (webResponse == null)
                {
                    throw new Exception();
                }
                else
                {
                    if (webResponse.StatusDescription != "OK")
                    {
                        DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "webResponse.StatusDescription is " + webResponse.StatusDescription);
                        webResponse.Close();
                        throw new Exception();
                    }
                    else
                    {
                        if (webResponse.ContentLength != 0 && m_httpResponseBody != null)
                        {
                            Stream stream = webResponse.GetResponseStream();
                            // FileMode.Create with ReadWrite opens the target for writing and
                            // empties any existing content before the first chunk arrives.
                            FileStream fileStream = new FileStream(Filename, FileMode.Create, FileAccess.ReadWrite);
                            if (stream == null)
                            { throw new Exception("Failed to get responsebody"); }
                            // True means the finally block must close the file, the stream and the
                            // response. It is cleared only after the normal close path has run.
                            bool cleanedup = true;// will be 'true' to dispose fileStream and stream.Close webResponse

                            try
                            {
                                // Reads in 1048576-byte chunks, which is 1 MiB. Copying stops when
                                // a read returns 0 or when the bytes written reach the reported
                                // content length, if the reply reports one.
                                byte[] bfr = null; byte[] rbfr = new byte[1048576]; int input = 0; double valu
                                = 0;
                                do
                                {
                                    // A new MemoryStream for each chunk copies exactly the bytes
                                    // just read. bfr then holds input bytes, so no data from an
                                    // earlier chunk reaches the file.
                                    MemoryStream wrt = new MemoryStream();
                                    input = stream.Read(rbfr, 0, rbfr.Length);
                                    wrt.Write(rbfr, 0, input);
                                    bfr = wrt.ToArray();
                                    fileStream.Write(bfr, 0, bfr.Length);
                                    wrt.Close();
                                    // Example: with a ContentLength of 2,500,000 and full reads,
                                    // chunks of 1,048,576, 1,048,576 and 402,848 bytes bring valu
                                    // to 2,500,000 and the loop ends. With an unknown length of
                                    // -1, it runs until Read returns 0.
                                    valu += bfr.Length;
                                }
                                while (input != 0 && (webResponse.ContentLength < 0 || valu < webResponse.ContentLength));
                                fileStream.Close();
                                stream.Close();
                                // Clearing the flag tells the finally block that the file and
                                // stream are already closed. The response is then closed by the
                                // outer code.
                                cleanedup = false;

                            }
                            catch (Exception )
                            {
                                // A failed copy leaves a partial file on disk.
                                return false;
                            }
                            finally
                            {
                                if (cleanedup)
                                {
                                    if (fileStream != null) // cleanup
                                    {
                                        fileStream.Close();
                                    }
                                    if (stream != null)
                                    {
                                        stream.Close();
                                    }
                                    webResponse.Close();
                                }
                            }

                        }

                    }
                    // On the normal path the response is closed here. When ContentLength is 0, no
                    // file is created at all, yet the method still returns true.
                    webResponse.Close();
                }
            }
            catch (System.Net.ProtocolViolationException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "ProtocolViolationException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (System.NotSupportedException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "NotSupportedException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (System.Net.WebException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "WebException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (System.InvalidOperationException e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "InvalidOperationException:" + e.Message + "\n\tStack:" + e.StackTrace);
                return false;
            }
            catch (Exception e)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequestForSRTP()", "Http(s) connection failed:" + e.Message + "\n\tStack:" + e.StackTrace);
                Console.WriteLine("Http(s) connection failed:" + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the file at xmlDataPath as an upload and decodes the reply as ASCII into the
        /// shared body. A null path posts an empty string instead. Version, session ID and the
        /// action also go out as request headers, alongside the same values in the URL.
        /// </summary>
        private bool isSendHTTPSRequest(String url,
                 String version,
                 String sessionID,
                 String queryString,
                 String xmlDataPath)
        {
            // The text before the first colon is the scheme. It decides whether the certificate
            // callback is installed.
            string[] header = url.Split(':');
            using (WebClient client = new WebClient())
            {
                try
                {

                    // A fresh header collection replaces the client's headers, so these three
                    // custom headers go out along with those WebClient adds itself. Example:
                    // queryString "action=set" arrives as a header named QueryString with that
                    // value.
                    WebHeaderCollection myWebHeaderCollection = new WebHeaderCollection();
                    myWebHeaderCollection.Add("version", version);
                    myWebHeaderCollection.Add("sessionID", sessionID);
                    myWebHeaderCollection.Add("QueryString", queryString);
                    client.Headers = myWebHeaderCollection;

                    if (String.Compare( header[0], "https" ) == 0)
                    {
                        ServicePointManager.ServerCertificateValidationCallback
                           = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                    }

                    // UploadString and UploadFile both use POST by default, and UploadFile wraps
                    // the file in a multipart/form-data body. The reply bytes are decoded as
                    // ASCII, so any byte above 127 becomes '?'.
                    if (xmlDataPath == null) m_httpResponseBody = client.UploadString(url, "");
                    else m_httpResponseBody = System.Text.Encoding.ASCII.GetString(client.UploadFile(url, xmlDataPath));

                }
                catch (System.Net.WebException e)
                {
                    // Only WebException is caught here. Any other exception type leaves this
                    // method and reaches the caller.
                    Console.WriteLine("Http(s) connection failed:" + e.Message);
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Holds the statusString from the last reply whose code was 2 to 6.
        /// </summary>
        public string statusMessage
        {
            // A successful reply does not clear it, so it may still describe an older failure.
            get;
            set;
        }
        /// <summary>
        /// Set whenever a statusString contains "Illegal Login", ignoring case. Cleared on every
        /// other status check.
        /// </summary>
        public bool LoginRedirect
        { get; set; }
    }
}
