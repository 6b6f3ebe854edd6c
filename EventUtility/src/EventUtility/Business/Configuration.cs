/*
 * Talks to a storage device over HTTP or HTTPS and pulls values out of its XML replies. Each
 * public request method builds a query from the StorageSetting (protocol, host, port, version,
 * session ID) and calls isSendHTTPSRequest, which stores the reply text in m_httpResponseBody.
 * isResponseStatus then reads that same field through parseResponse and decides success from the
 * statusCode element. Every request resets and overwrites the field, so the status check and any
 * use of the body must happen before the next request on the same instance. Failures are reported
 * as null, an empty string or false, with details written to DebugLog.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using DxPlay;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using System.Threading;

namespace EventUtility.Business
{
    public class Configuration
    {
        #region Private members
        /// <summary>
        /// Source of the protocol, host, port, version and session ID for every request URL built
        /// by the public methods.
        /// </summary>
        private StorageSetting m_storageSetting;
        /// <summary>
        /// Body of the most recent reply. isSendHTTPSRequest empties it before each request, so
        /// after a failed request it holds "" rather than the previous reply.
        /// </summary>
        private String m_httpResponseBody = "";
        #endregion Private members

        #region Constructor and destructor
        /// <summary>
        /// Only stores the setting; nothing is sent until a request method runs.
        /// </summary>
        public Configuration(StorageSetting storageSetting)
        {
            m_storageSetting = storageSetting;
        }
        #endregion Constructor and destructor

        #region Public methods
        /// <summary>
        /// Parse response body with Tag name, xml node and OuterXml/InnerXml
        /// </summary>
        /// <param name="responseBody"></param>
        /// <param name="tagName"></param>
        /// <param name="xmlNodeNum"></param>
        /// <param name="isOuterXml">true for OuterXml, false for InnerXml</param>
        /// <returns></returns>
        public String parseResponse(String responseBody, String tagName, int xmlNodeNum, Boolean isOuterXml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNodeList nodeList;

            try
            {
                // Any XML that fails to load, including an empty body, lands in the catch and
                // yields "".
                xmlDoc.LoadXml(responseBody);
                nodeList = xmlDoc.GetElementsByTagName(tagName);

                // The XmlNodeList indexer returns null for an index past the end, so a missing tag
                // or too few matches gives "" instead of an exception.
                if (nodeList[xmlNodeNum] == null)
                    return "";

                // For <statusCode>1</statusCode>, OuterXml is the whole element and InnerXml is
                // "1", which is the form isResponseStatus compares.
                if (isOuterXml)
                    return nodeList[xmlNodeNum].OuterXml;
                else
                    return nodeList[xmlNodeNum].InnerXml;
            }
            catch
            {
                return "";
            }        

        }

        /// <summary>
        /// Find the hex-encoded content between the hex-encoded begin and end tags
        /// </summary>
        /// <param name="responseBody"></param>
        /// <param name="tagName"></param>
        /// <returns>60 characters of content, or empty</returns>
        public String parseResponseForSRTP(String responseBody, String tagName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            
            String tagNameBegin = "<" + tagName + ">";
            String tagNameEnd = "</" + tagName + ">";

            StringBuilder tagNameBeginHex = new StringBuilder();           
            StringBuilder tagNameEndHex = new StringBuilder();
            byte[] tagNameBeginByte;
            byte[] tagNameEndByte;

            int contentBeginPos = -1;
            int contentEndPos = -1;

            String contentValue = "";

            try
            {
                // Tag names are matched as hex text: each byte of the tag under Encoding.Default
                // becomes two uppercase hex digits, so for the ASCII name "key" the begin tag
                // "<key>" becomes the 10-character "3C6B65793E".
                tagNameBeginByte = System.Text.Encoding.Default.GetBytes(tagNameBegin);
                for (int i = 0; i < tagNameBeginByte.Length; i++)
                {
                    tagNameBeginHex.Append(String.Format("{0:X2}", tagNameBeginByte[i]));
                }

                tagNameEndByte = System.Text.Encoding.Default.GetBytes(tagNameEnd);
                for (int i = 0; i < tagNameEndByte.Length; i++)
                {
                    tagNameEndHex.Append(String.Format("{0:X2}", tagNameEndByte[i]));
                }

                // The forward scan finds the first begin tag. The comparison is case-sensitive, so
                // a body written with lowercase hex digits never matches and the result stays "".
                for (int i = 0; i < responseBody.Length - tagNameBeginHex.Length; i++)
                {
                    if (responseBody.Substring(i, tagNameBeginHex.Length) == tagNameBeginHex.ToString())
                    {
                        contentBeginPos = i + tagNameBeginHex.Length;
                        break;
                    }
                }

                // The backward scan finds the last end tag, and contentEndPos is the inclusive
                // index of the last content character. If the body is shorter than a tag, neither
                // loop runs and both positions stay -1.
                for (int i = responseBody.Length - tagNameEndHex.Length; i >= 0; i--)
                {
                    if (responseBody.Substring(i, tagNameEndHex.Length) == tagNameEndHex.ToString())
                    {
                        contentEndPos = i - 1;
                        break;
                    }
                }

                // The content must be exactly 60 characters. Example: a 10-character begin tag at
                // index 0 gives contentBeginPos 10, and an end tag found at index 70 gives
                // contentEndPos 69. Since 69 - 10 + 1 = 60, Substring(10, 60) is returned; any
                // other length returns "".
                if ((contentBeginPos >= 0) && (contentBeginPos < responseBody.Length) && (contentEndPos > 0) && (contentEndPos <= responseBody.Length) && (contentBeginPos < contentEndPos) && (contentEndPos - contentBeginPos + 1 == 60))
                {
                    contentValue = responseBody.Substring(contentBeginPos, 60);
                }                
            }
            catch
            {
                return "";
            }
            finally
            {
                tagNameBeginHex = null;
                tagNameEndHex = null;
            }

            return contentValue;
        }

        /// <summary>
        /// Parse response body with xml tag
        /// </summary>
        /// <param name="responseBody"></param>
        /// <param name="tagName"></param>
        public XmlNodeList parseResponseToNodeList(String responseBody, String tagName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNodeList nodeList;

            try
            {
                // A body that is not well-formed XML returns null. Otherwise the list may be empty
                // when the tag is absent, so callers must check for both.
                xmlDoc.LoadXml(responseBody);
                nodeList = xmlDoc.GetElementsByTagName(tagName);
            }
            catch
            {
                return null;
            }

            return nodeList;          
        }

        #region Communication with CU over HTTP(s) APIs

        /// <summary>
        /// Installed as the process-wide certificate callback. A certificate is accepted only when
        /// the SSL policy check reports no errors at all.
        /// </summary>
        public static bool ValidateServerCertificate(Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Set by isResponseStatus to the device's statusString for the listed error codes. It is
        /// not cleared on success, so it can still hold text from an earlier failed call.
        /// </summary>
        public String statusMessage
        {
            get;
            set;
        }

        /// <summary>
        /// get file list from storage device
        /// </summary>
        /// <returns>正確 file list; Null error</returns>
        public String getFileList()
        {
            StorageSetting storageSetting = m_storageSetting;
            String sessionId = m_storageSetting.SessionID;
            Boolean isRequestSucceeded = false;

            // Returns the raw XML reply only when the transport succeeded, the body is non-empty
            // and the statusCode is "1" or absent. If any of the three fails, the result is null.
            isRequestSucceeded = isSendHTTPSRequest(storageSetting.HTTPType, storageSetting.IP, storageSetting.HTTPPort,
                         "LocalStorageSetting.xml", "?version=" + storageSetting.Version, "&sessionID=" + sessionId,
                         "&action=getFileList", "");

            if (!isRequestSucceeded)
            {
                return null;
            }

            if (m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }
            if (!isResponseStatus())
            {
                return null;
            }

            return m_httpResponseBody;
        }

        /// <summary>
        /// get event history from storage device
        /// </summary>
        /// <returns>response body; Null when the request fails</returns>
        public String getEventFileList(String startTime, String endTime, String filter)
        {
            StorageSetting storageSetting = m_storageSetting;
            String sessionId = m_storageSetting.SessionID;
            Boolean isRequestSucceeded = false;
            // startTime, endTime and filter are appended to the query as given, so callers must
            // pass URL-ready text.
            isRequestSucceeded = isSendHTTPSRequest(storageSetting.HTTPType, storageSetting.IP, storageSetting.HTTPPort,
                            "EventHRSetting.xml", "?version=" + storageSetting.Version, "&sessionID=" + sessionId,
                            "&action=getEventHistory&StartTime=" + startTime + "&EndTime=" + endTime + "&Filter=" + filter, "");

            if (!isRequestSucceeded || m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                    return null;
            }
            // Unlike getFileList, a non-success status still returns the body, so the caller can
            // see the device's statusCode and statusString. Null comes only from a failed request
            // or an empty body.
            if (!isResponseStatus())
            {
                return m_httpResponseBody;
            }

            return m_httpResponseBody;
        }

        /// <summary>
        /// get CU current date and time
        /// </summary>
        /// <returns>正確 date and time (format YYYY-MM-DD HH:MM:SS); Null error</returns>
        public String getCurrentUTCTime()
        {
            StorageSetting storageSetting = m_storageSetting;
            String sessionId = m_storageSetting.SessionID;
            Boolean isRequestSucceeded = false;

            // The whole XML reply is returned, not only the time text, so the time must still be
            // extracted from it, for example with parseResponse.
            isRequestSucceeded = isSendHTTPSRequest(storageSetting.HTTPType, storageSetting.IP, storageSetting.HTTPPort,
                         "TimeSetting.xml", "?version=" + storageSetting.Version, "&sessionID=" + sessionId,
                         "&action=getCurrentUTCTime", "");

            if (!isRequestSucceeded)
            {
                return null;
            }

            if (m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }
            if (!isResponseStatus())
            {
                return null;
            }

            return m_httpResponseBody;
        }


        /// <summary>
        /// cancel downloading on the storage device
        /// </summary>
        /// <returns>正確 response body; Null error</returns>
        public String cancelDownloading()
        {
            StorageSetting storageSetting = m_storageSetting;
            String sessionId = m_storageSetting.SessionID;
            Boolean isRequestSucceeded = false;

            // Uses the same LocalStorageSetting.xml group as file listing and deletion and differs
            // only in the action.
            isRequestSucceeded = isSendHTTPSRequest(storageSetting.HTTPType, storageSetting.IP, storageSetting.HTTPPort,
                         "LocalStorageSetting.xml", "?version=" + storageSetting.Version, "&sessionID=" + sessionId,
                         "&action=cancelDownloadFile", "");

            if (!isRequestSucceeded)
            {
                return null;
            }

            if (m_httpResponseBody == "" || m_httpResponseBody == null)
            {
                return null;
            }
            if (!isResponseStatus())
            {
                return null;
            }

            return m_httpResponseBody;
        }

        /// <summary>
        /// send the control to remove file from storage device
        /// </summary>
        /// <returns>正確 true; Null false</returns>
        public Boolean DeleteFile(String FileName)
        {
            StorageSetting storageSetting = m_storageSetting;
            String sessionId = m_storageSetting.SessionID;
            Boolean isRequestSucceeded = false;

            // FileName is appended unescaped after "&filename=".
            isRequestSucceeded = isSendHTTPSRequest(storageSetting.HTTPType, storageSetting.IP, storageSetting.HTTPPort,
                         "LocalStorageSetting.xml", "?version=" + storageSetting.Version, "&sessionID=" + sessionId,
                         "&action=deleteFile", "&filename=" + FileName);

            if (!isRequestSucceeded)
            {
                return false;
            }

            // There is no empty-body check here. An empty reply fails LoadXml inside
            // parseResponse, so statusCode comes back "". isResponseStatus treats that as success,
            // and DeleteFile returns true.
            if (!isResponseStatus())
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Sends the same deleteFile action as DeleteFile with a StartTime/EndTime range added to
        /// the query. The success rules are the same, including an empty reply counting as success.
        /// </summary>
        public Boolean DeleteZeroVideoLossFile(String FileName,String Starttime,String Endtime)
        {
            StorageSetting storageSetting = m_storageSetting;
            String sessionId = m_storageSetting.SessionID;
            Boolean isRequestSucceeded = false;
            isRequestSucceeded = isSendHTTPSRequest(storageSetting.HTTPType, storageSetting.IP, storageSetting.HTTPPort,
                         "LocalStorageSetting.xml", "?version=" + storageSetting.Version, "&sessionID=" + sessionId,
                         "&action=deleteFile", "&filename=" + FileName + "&StartTime=" + Starttime + "&EndTime=" + Endtime);

            if (!isRequestSucceeded)
            {
                return false;
            }
            if (!isResponseStatus())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// send the control to remove event history from storage device
        /// </summary>
        /// <returns>正確 true; Null false</returns>
        public Boolean DeleteAllFile()
        {
            StorageSetting storageSetting = m_storageSetting;
            String sessionId = m_storageSetting.SessionID;
            Boolean isRequestSucceeded = false;

            // Targets EventHRSetting.xml rather than LocalStorageSetting.xml, the same group
            // getEventFileList reads event history from.
            isRequestSucceeded = isSendHTTPSRequest(storageSetting.HTTPType, storageSetting.IP, storageSetting.HTTPPort,
                         "EventHRSetting.xml", "?version=" + storageSetting.Version, "&sessionID=" + sessionId,
                         "&action=deleteEventHistory", "");

            if (!isRequestSucceeded)
            {
                return false;
            }

            if (!isResponseStatus())
            {
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Check whether response status
        /// </summary>
        /// <returns>true is success, false is error</returns>
        private Boolean isResponseStatus()
        {
            String statusCode, statusString;

            try
            {
                // Reads the first statusCode and statusString elements of the last reply.
                // parseResponse returns "" for unparsable XML or a missing tag.
                statusCode = parseResponse(m_httpResponseBody, "statusCode", 0, false);
                statusString = parseResponse(m_httpResponseBody, "statusString", 0, false);
                // An empty status counts as success, so a reply with no statusCode element, or an
                // empty or non-XML body, passes.
                if (statusCode == "1" || statusCode == string.Empty)
                {
                    return true;
                }
                else
                {
                    // Only the listed codes are logged and copied into statusMessage. Every other
                    // code except "1" still returns false but leaves statusMessage unchanged.
                    switch (statusCode)
                    {
                        case "2": //Module Error
                        case "3": //Function Error
                        case "4": //Command Error
                        case "5": //Invalid Parameter
                        case "6": //No Permission
                        case "16111": //Password is wrong

                            DebugLog.generateLog("Configuration::isResponseStatus()", "statusCode = " + statusCode + ", statusString = " + statusString);
                            Console.WriteLine("statusCode = " + statusCode + ", statusString = " + statusString);
                            statusMessage = statusString;

                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // parseResponse already turns parse errors into "", so this catches failures
                // elsewhere in the block, such as in logging. Any such failure returns false.
                DebugLog.generateLog("Configuration::isResponseStatus()", "Failed to parse response status, error:" + e.Message);
                Console.WriteLine(e.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Send HTTP(s) request 
        /// </summary>
        /// <returns>true request succeed; false request fail</returns>
        private Boolean isSendHTTPSRequest(String httpType, String ip, String httpPort, String group, String version, String session, String action, String parameters)
        {
            String request;

            
            if (httpPort == "")
            {
                request = httpType + "://" + ip + "/" + group + version + session + action + parameters;
            }
            else
            {
                request = httpType + "://" + ip + ":" + httpPort + "/" + group + version + session + action + parameters;
            }           
            // Reset first so that a failed or body-less request never leaves the previous reply
            // for isResponseStatus to read.
            m_httpResponseBody = "";

            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(request);
                httpWebRequest.Credentials = CredentialCache.DefaultCredentials;

                // String.Compare is case-sensitive, so only the exact scheme "https" installs the
                // callback. Because it is set on ServicePointManager, it then applies to all later
                // HTTPS requests in the process.
                if (String.Compare(httpType, "https") == 0)
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);
                }    
        
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "before httpWebRequest.GetResponse");

                // Timeout in getting camera's information. Many reasons: network is slow; AD mapping 
                httpWebRequest.Timeout = 120000;

                // GetResponse blocks for up to the two-minute (120000 ms) timeout set above.
                // HttpWebRequest throws WebException on a timeout and on error HTTP statuses, and
                // the catch below turns that into false.
                HttpWebResponse webResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                if (webResponse == null)
                    DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "Get no HttpWebResponse");
                else
                    DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "HttpWebResponse statusCode = " + webResponse.StatusCode);

                if (webResponse == null)
                {
                        throw new Exception();
                }

                // The status description must be exactly "OK". Any other text closes the response
                // and reaches the generic catch, which returns false.
                if (webResponse.StatusDescription != "OK")
                {
                    DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "webResponse.StatusDescription is " + webResponse.StatusDescription);

                    webResponse.Close();

                        throw new Exception();
                }

                // ContentLength is -1 when the server sends no length header, so such replies are
                // still read. Only an explicit zero length leaves the body as the "" set above.
                if (webResponse.ContentLength != 0 && m_httpResponseBody != null)
                {
                    Stream responseStream = webResponse.GetResponseStream();

                    if (responseStream == null)
                    {
                        throw new Exception("Failed to get responsebody");
                    }

                    // StreamReader decodes the body as UTF-8 unless a byte order mark indicates
                    // another encoding.
                    StreamReader responseStreamReader = new StreamReader(responseStream);
                    m_httpResponseBody = responseStreamReader.ReadToEnd();
                }
                
                webResponse.Close();
            }
            catch (System.Net.ProtocolViolationException p)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "ProtocolViolationException:" + p.Message + "\n\tStack:" + p.StackTrace);

                return false;
            }
            catch (System.NotSupportedException n)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "NotSupportedException:" + n.Message + "\n\tStack:" + n.StackTrace);

                return false;
            }
            catch (System.Net.WebException w)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "WebException:" + w.Message + "\n\tStack:" + w.StackTrace);

                return false;
            }
            catch (System.InvalidOperationException w)
            {
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "InvalidOperationException:" + w.Message + "\n\tStack:" + w.StackTrace);

                return false;
            }
            catch (Exception e)
            {
                // Catches everything else, including the bare exceptions thrown above for a null
                // response or a non-OK status.
                DebugLog.generateLog("Configuration::isSendHTTPSRequest()", "Http(s) connection failed:" + e.Message + "\n\tStack:" + e.StackTrace);
                Console.WriteLine("Http(s) connection failed:" + e.Message);

                return false;
            }

            // True means only that the transport succeeded. The device's own statusCode is checked
            // separately by isResponseStatus.
            return true;
        }      
    }

    #endregion
}
