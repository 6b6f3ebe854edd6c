// Stand-in for the camera's pan/tilt/zoom head and focus: PTZData.xml moves (momentary and continuous),
// PresetSetting.xml goto/home, PatrolSetting.xml, moveToPrivacyZone, FocusData.xml. The position is kept as a
// start point plus a speed per second since the last command, and computed when read.
using System.Diagnostics;
using System.Globalization;
using System.Xml;

namespace CameraStandIn
{
    public struct PtzPosition
    {
        public double Pan;
        public double Tilt;
        public double Zoom;

        public PtzPosition(double pan, double tilt, double zoom)
        {
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "pan {0:0.##}, tilt {1:0.##}, zoom {2:0.##}", Pan, Tilt, Zoom);
        }
    }

    public partial class Camera
    {
        #region Fields
        private PtzPosition m_ptzStart;
        private PtzPosition m_ptzSpeed;
        private readonly Stopwatch m_ptzSince = Stopwatch.StartNew();
        #endregion

        #region Public
        /// <summary>The current pan/tilt/zoom position (moving on while a continuous move runs).</summary>
        public PtzPosition Position
        {
            get { lock (m_lock) { return Current(); } }
        }

        /// <summary>The speed of the continuous move in progress (all 0 when stopped).</summary>
        public PtzPosition Speed
        {
            get { lock (m_lock) { return m_ptzSpeed; } }
        }

        /// <summary>The last value of FocusData.xml action=focus, or null.</summary>
        public string Focus { get; private set; }
        #endregion

        #region Position
        private bool IsTruePtz
        {
            get { return int.Parse(Payload(m_documents["CameraCapabilities.xml"]).ChildNodes[25].InnerText) != 0; }
        }

        private PtzPosition Current()
        {
            double seconds = m_ptzSince.Elapsed.TotalSeconds;
            return new PtzPosition(m_ptzStart.Pan + m_ptzSpeed.Pan * seconds, m_ptzStart.Tilt + m_ptzSpeed.Tilt * seconds,
                m_ptzStart.Zoom + m_ptzSpeed.Zoom * seconds);
        }

        private void Move(PtzPosition start, PtzPosition speed, string reason)
        {
            m_ptzStart = start;
            m_ptzSpeed = speed;
            m_ptzSince.Restart();
            Log("  PTZ {0}: position {1}; speed {2}", reason, start, speed);
        }

        private static PtzPosition ReadPosition(XmlElement element)
        {
            return new PtzPosition(Number(element, "pan"), Number(element, "tilt"), Number(element, "zoom"));
        }

        private static void WritePosition(XmlElement element, PtzPosition position)
        {
            foreach (string name in new[] { "pan", "tilt", "zoom" })
            {
                XmlElement child = element.OwnerDocument.CreateElement(name);
                double value = name == "pan" ? position.Pan : name == "tilt" ? position.Tilt : position.Zoom;
                child.InnerText = ((int)value).ToString(CultureInfo.InvariantCulture);
                element.AppendChild(child);
            }
        }

        private static double Number(XmlElement element, string path)
        {
            XmlNode node = element.SelectSingleNode(path);
            return node == null ? 0 : double.Parse(node.InnerText, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Groups
        /// <summary>
        /// POST PTZData.xml: momentary moves by speed * duration (ms) at once; continous keeps moving at the
        /// given speeds (units per second) until a 0,0,0 stop.
        /// </summary>
        private byte[] PtzData(Call call)
        {
            if (call.Action != "momentary" && call.Action != "continous")
            {
                return null;
            }
            XmlElement data = Payload(call.Body);
            if (data == null || data.Name != "PTZData")
            {
                return Status(5, "Invalid XML Content");
            }
            PtzPosition speed = ReadPosition(data);
            PtzPosition now = Current();
            if (call.Action == "momentary")
            {
                double seconds = Number(data, "Momentary/duration") / 1000;
                Move(new PtzPosition(now.Pan + speed.Pan * seconds, now.Tilt + speed.Tilt * seconds, now.Zoom + speed.Zoom * seconds),
                    new PtzPosition(), "momentary " + speed + " for " + seconds + " s");
            }
            else
            {
                Move(now, speed, speed.Pan == 0 && speed.Tilt == 0 && speed.Zoom == 0 ? "stop" : "continuous");
            }
            return Ok();
        }

        /// <summary>get/set, goto (to the preset's stored position, by presetID) and gotoHomePosition.</summary>
        private byte[] Preset(Call call)
        {
            if (call.Action == "goto")
            {
                int id = int.Parse(call.Query["presetID"]);
                XmlElement entry = (XmlElement)m_documents[call.Group].SelectSingleNode("//PresetEntry[presetID='" + id + "']");
                if (entry == null)
                {
                    return Status(5, "Invalid Preset");
                }
                Move(ReadPosition(entry), new PtzPosition(), "goto preset " + id + " (" + call.Query["presetName"] + ")");
                return Ok();
            }
            if (call.Action == "gotoHomePosition")
            {
                Move(new PtzPosition(), new PtzPosition(), "home");
                return Ok();
            }
            return GetSet()(call);
        }

        /// <summary>get, and set adding the uploaded patrols to the held list (replacing those of the same patrolID).</summary>
        private byte[] Patrol(Call call)
        {
            if (call.Action != "set")
            {
                return GetSet()(call);
            }
            XmlDocument held = m_documents[call.Group];
            XmlElement list = (XmlElement)held.SelectSingleNode("//PatrolList");
            XmlNodeList posted = call.Body == null ? null : call.Body.SelectNodes("//PatrolEntry");
            if (posted == null || posted.Count == 0)
            {
                return Status(5, "Invalid XML Content");
            }
            foreach (XmlElement entry in posted)
            {
                int id = int.Parse(entry["patrolID"].InnerText);
                XmlNode old = list.SelectSingleNode("PatrolEntry[patrolID='" + id + "']");
                XmlNode copy = held.ImportNode(entry, true);
                if (old != null)
                {
                    list.ReplaceChild(copy, old);
                }
                else
                {
                    list.AppendChild(copy);
                }
                Log("  patrol {0} ({1}) stored with {2} presets", id, entry["patrolName"].InnerText, entry.SelectNodes(".//SequenceEntry").Count);
            }
            return Ok();
        }

        /// <summary>POST PrivacyZoneSetting.xml action=moveToPrivacyZone: to the stored region's position.</summary>
        private byte[] MoveToPrivacyZone(Call call)
        {
            XmlNode index = call.Body == null ? null : call.Body.SelectSingleNode("//PrivacyRegionEntry/regionIndex");
            if (index == null)
            {
                return Status(5, "Invalid XML Content");
            }
            XmlElement entry = (XmlElement)m_documents[call.Group].SelectSingleNode("//PrivacyRegionEntry[regionIndex='" + int.Parse(index.InnerText) + "']");
            if (entry == null || entry["pan"] == null)
            {
                return Status(5, "Invalid Privacy Zone");
            }
            Move(ReadPosition(entry), new PtzPosition(), "to privacy zone " + index.InnerText + " (" + entry["regionName"].InnerText + ")");
            return Ok();
        }

        /// <summary>GET FocusData.xml action=focus&amp;focus=v: keeps the value.</summary>
        private byte[] FocusData(Call call)
        {
            if (call.Action != "focus")
            {
                return null;
            }
            Focus = call.Query["focus"];
            Log("  focus set to {0}", Focus);
            return Ok();
        }
        #endregion
    }
}
