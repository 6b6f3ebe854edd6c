// Stand-in for the camera's settings groups: the table of groups its HTTP API serves, and the plain
// get/set behaviour (get returns the held document, set merges the uploaded settings into it).
using System.Text;
using System.Xml;

namespace CameraStandIn
{
    public partial class Camera
    {
        #region Registration
        /// <summary>
        /// One Register call per group; the name is the URL path and the data file name. To add a group, put
        /// its document in data/default/&lt;Group&gt;.xml and add Register("&lt;Group&gt;", GetSet()) (or a handler
        /// of its own). The storage groups are added from their own file by implementing RegisterStorageGroups.
        /// </summary>
        private void RegisterGroups()
        {
            Register("StreamingSetting.xml", GetSet());
            Register("SRTPKeySetting.xml", GetSet());
            Register("CameraCapabilities.xml", GetSet());
            Register("MotionDetectionSetting.xml", GetSet());
            Register("PrivacyZoneSetting.xml", PrivacyZone);
            Register("MotorizedLensSetting.xml", MotorizedLens);
            Register("CameraSetting.xml", CameraSetting);
            Register("CameraProfileSetting.xml", GetSet("getCameraSettingsProfile", "setCameraSettingsProfile"));
            Register("PatrolSetting.xml", Patrol);
            Register("PresetSetting.xml", Preset);
            Register("PTZData.xml", PtzData);
            Register("FocusData.xml", FocusData);
            RegisterStorageGroups();
        }

        /// <summary>
        /// Hook for the storage groups, implemented in their own file (e.g. Camera.Storage.cs):
        /// public partial class Camera { partial void RegisterStorageGroups() { Register("TimeSetting.xml", GetSet()); } }
        /// with the document in data/default/TimeSetting.xml.
        /// </summary>
        partial void RegisterStorageGroups();

        private void Register(string group, GroupHandler handler)
        {
            m_groups[group] = handler;
        }
        #endregion

        #region Get and set
        private GroupHandler GetSet(string getAction = "get", string setAction = "set")
        {
            return call => call.Action == getAction ? Document(call.Group) : call.Action == setAction ? Store(call) : null;
        }

        private byte[] Document(string group)
        {
            XmlDocument document;
            return m_documents.TryGetValue(group, out document) ? Encoding.UTF8.GetBytes(document.OuterXml) : Status(4, "Invalid Operation");
        }

        /// <summary>
        /// Each child of the uploaded settings element replaces the held child of the same name (or is
        /// added), so fields an upload leaves out keep their values, and lists are replaced as a whole.
        /// </summary>
        private byte[] Store(Call call)
        {
            XmlElement posted = Payload(call.Body);
            XmlDocument held;
            if (posted == null)
            {
                return Status(5, "Invalid XML Content");
            }
            if (!m_documents.TryGetValue(call.Group, out held))
            {
                m_documents[call.Group] = call.Body;
            }
            else
            {
                XmlElement target = Payload(held);
                if (target == null || target.Name != posted.Name)
                {
                    return Status(5, "Invalid XML Content");
                }
                foreach (XmlElement child in posted.SelectNodes("*"))
                {
                    XmlNode copy = held.ImportNode(child, true);
                    if (target[child.Name] != null)
                    {
                        target.ReplaceChild(copy, target[child.Name]);
                    }
                    else
                    {
                        target.AppendChild(copy);
                    }
                }
            }
            Log("  {0} stored: {1}", call.Group, posted.OuterXml);
            return Ok();
        }
        #endregion

        #region Privacy zones
        /// <summary>
        /// get/set, plus moveToPrivacyZone (Camera.Ptz.cs). On a true PTZ camera a stored region keeps the
        /// pan/tilt/zoom it had, and a new region takes the current position.
        /// </summary>
        private byte[] PrivacyZone(Call call)
        {
            if (call.Action == "moveToPrivacyZone")
            {
                return MoveToPrivacyZone(call);
            }
            XmlDocument before = call.Action == "set" && IsTruePtz ? (XmlDocument)m_documents[call.Group].Clone() : null;
            byte[] reply = GetSet()(call);
            if (before != null)
            {
                foreach (XmlElement entry in m_documents[call.Group].SelectNodes("//PrivacyRegionEntry[not(pan)]"))
                {
                    XmlElement old = (XmlElement)before.SelectSingleNode("//PrivacyRegionEntry[regionIndex='" + int.Parse(entry["regionIndex"].InnerText) + "']");
                    PtzPosition position = old != null && old["pan"] != null ? ReadPosition(old) : Current();
                    WritePosition(entry, position);
                    Log("  privacy region {0} at {1}", entry["regionIndex"].InnerText, position);
                }
            }
            return reply;
        }
        #endregion
    }
}
