// Stand-in for the storage device's groups: LocalStorageSetting.xml (its files: getFileList, deleteFile,
// cancelDownloadFile), EventHRSetting.xml (its event history: getEventHistory between StartTime and EndTime
// with a type Filter, deleteEventHistory) and TimeSetting.xml (getCurrentUTCTime, the real clock). Times are
// "yyyy-MM-dd HH:mm:ss" and compare as text; an empty StartTime, EndTime or Filter does not narrow the list.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Xml;

namespace CameraStandIn
{
    public partial class Camera
    {
        partial void RegisterStorageGroups()
        {
            Register("LocalStorageSetting.xml", LocalStorage);
            Register("EventHRSetting.xml", EventHistory);
            Register("TimeSetting.xml", Time);
        }

        /// <summary>
        /// getFileList returns the held list. deleteFile removes the named file; given StartTime and EndTime,
        /// only if the file lies between them. cancelDownloadFile cancels every file still downloading.
        /// </summary>
        private byte[] LocalStorage(Call call)
        {
            XmlDocument held = m_documents[call.Group];
            if (call.Action == "getFileList")
            {
                return Document(call.Group);
            }
            if (call.Action == "deleteFile")
            {
                XmlElement file = held.SelectNodes("//FileEntry").Cast<XmlElement>().FirstOrDefault(entry => entry["fileName"].InnerText == call.Query["filename"]);
                if (file == null || !Between(file["startTime"].InnerText, call.Query) || !Between(file["endTime"].InnerText, call.Query))
                {
                    return Status(5, "Invalid Parameter");
                }
                file.ParentNode.RemoveChild(file);
                Log("  file {0} deleted", call.Query["filename"]);
                return Ok();
            }
            if (call.Action == "cancelDownloadFile")
            {
                foreach (XmlElement file in held.SelectNodes("//FileEntry[status='Downloading']"))
                {
                    file["status"].InnerText = "Cancelled";
                }
                return Ok();
            }
            return null;
        }

        /// <summary>
        /// getEventHistory returns the held events between StartTime and EndTime whose type is Filter;
        /// deleteEventHistory empties the list.
        /// </summary>
        private byte[] EventHistory(Call call)
        {
            if (call.Action == "deleteEventHistory")
            {
                m_documents[call.Group].SelectSingleNode("//EventList").RemoveAll();
                return Ok();
            }
            if (call.Action != "getEventHistory")
            {
                return null;
            }
            XmlDocument reply = (XmlDocument)m_documents[call.Group].Clone();
            string filter = call.Query["Filter"];
            foreach (XmlElement entry in reply.SelectNodes("//EventEntry").Cast<XmlElement>().ToArray())
            {
                if (!Between(entry["time"].InnerText, call.Query) || !(string.IsNullOrEmpty(filter) || string.Equals(entry["type"].InnerText, filter, StringComparison.OrdinalIgnoreCase)))
                {
                    entry.ParentNode.RemoveChild(entry);
                }
            }
            return Encoding.UTF8.GetBytes(reply.OuterXml);
        }

        private byte[] Time(Call call)
        {
            if (call.Action != "getCurrentUTCTime")
            {
                return null;
            }
            m_documents[call.Group].SelectSingleNode("//currentUTCTime").InnerText = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            return Document(call.Group);
        }

        private static bool Between(string time, NameValueCollection query)
        {
            string start = query["StartTime"];
            string end = query["EndTime"];
            return (string.IsNullOrEmpty(start) || string.CompareOrdinal(time, start) >= 0) && (string.IsNullOrEmpty(end) || string.CompareOrdinal(time, end) <= 0);
        }
    }
}
