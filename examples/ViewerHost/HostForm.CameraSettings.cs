using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using DxPlay;
using DxPlay.Business;

namespace ViewerHost
{
    public partial class HostForm
    {
        private void addCameraSettingsMenu()
        {
            addMenu("Camera settings", "Camera settings on", () => Viewer.setCameraSettings(true));
            addMenu("Camera settings", "Camera settings off", () => Viewer.setCameraSettings(false));
            addMenu("Camera settings", "Night profile: brightness 70", () => saveProfile("Night", "70"));
            addMenu("Camera settings", "Patrol: save tour 1", () => savePatrol());
            // Each item builds its own Configuration from the viewer's current settings.
            addMenu("Camera settings", "PTZ home", () => Console.WriteLine(new Configuration(Viewer.ViewerSettings).sendPTZHomeHTTPSrequest()));
            addMenu("Camera settings", "PTZ focus 50", () => new Configuration(Viewer.ViewerSettings).sendPTZFocusHTTPSrequest("50"));
            addMenu("Camera settings", "MJPEG frame (channel 2)", () => showMjpegFrame());
        }

        /// <summary>
        /// Saves the day or night profile as the camera reports it, with the given brightness and
        /// the centre quarter of the picture as its exposure region.
        /// </summary>
        private void saveProfile(string profile, string brightness)
        {
            // A new Configuration is built for each save, from the viewer's current settings.
            Configuration configuration = new Configuration(Viewer.ViewerSettings);
            XmlDocument reported = new XmlDocument();
            reported.LoadXml(configuration.getCameraSettingProfile());
            // Reads a child of the reported profile, for example "//NightProfile/rGain"; a missing
            // node throws.
            Func<string, string> value = name => reported.SelectSingleNode("//" + profile + "Profile/" + name).InnerText;
            string path = Path.Combine(Path.GetTempPath(), "CameraProfileSetting.xml");
            // 160,120,320,240 is a 320x240 box inset by a quarter on each side of a 640x480
            // picture. Flags reported as "1" become true. Because of &&, the profile is sent only
            // once the XML has been written.
            bool saved = new XMLGenerator().GenerateCameraSettingDayNighProfileXML(new List<Rectangle> { new Rectangle(160, 120, 320, 240) },
                new List<RegionProperties> { new RegionProperties(null) }, path, Viewer.ViewerSettings, 480, 640, value("whiteBalanceMode"), value("rGain"),
                value("bGain"), value("exposureLevel"), value("exposureMode"), value("minExposureTime"), value("maxExposureTime"), value("minExpGainControl"),
                value("maxExpGainControl"), value("irisMode"), value("autoIrisSensitivity"), value("enableLowLightComp"), value("enableDRX"), value("enableGammaCurve"),
                value("expMeasureMode"), value("irisAdj"), value("irisSpeed"), value("drxSensitivity"), value("drxStrength"), value("exposureRatio"),
                value("flickerless") == "1", false, "", profile, "1", brightness, value("contrastLevel"), value("sharpnessLevel"), value("saturationLevel"),
                value("videoFlip") == "1", value("videoMirror") == "1", value("wdrEnable"), value("wdrSensitivity"), value("wdrStrength"), value("aeConvergeSpeed"),
                value("aeSensitivity"), value("aeSpeedLevel"), "")
                && configuration.sendCSProfileHTTPSRequest(path);
            Console.WriteLine(profile + " profile saved: " + saved);
        }

        private void savePatrol()
        {
            string path = Path.Combine(Path.GetTempPath(), "PatrolSetting.xml");
            new XMLGenerator().GeneratePatrolXML(path, "Tour", "1", "0", new[] { "Door", "Gate" }, new[] { "1", "2" }, new[] { "5", "10" });
            Console.WriteLine("Patrol saved: " + new Configuration(Viewer.ViewerSettings).sendPTHTTPSRequest(path));
        }

        /// <summary>
        /// One frame of channel 2's MJPEG stream; the camera stand-in serves it on its HTTP port + 1.
        /// </summary>
        private void showMjpegFrame()
        {
            // int.Parse throws when HTTPPort is not numeric. The client is disposed when the using
            // block ends.
            using (MjpegHttpClient client = new MjpegHttpClient(Viewer.ViewerSettings.IP, int.Parse(Viewer.ViewerSettings.HTTPPort) + 1, Viewer.ViewerSettings.Version,
                Viewer.getSessionID(), "2", "stream2"))
            {
                Stream stream = client.TCPConnect(false);
                // When TCPConnect gives null, no frame is read and "none" is printed.
                Bitmap frame = stream == null ? null : client.displayJPEG(stream);
                Console.WriteLine("MJPEG frame: " + (frame == null ? "none" : frame.Width + "x" + frame.Height));
            }
        }
    }
}
