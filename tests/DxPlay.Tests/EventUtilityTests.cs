using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using CameraStandIn;
using EventUtility;
using EventUtility.Business;
using Xunit;

namespace DxPlay.Tests
{
    /// <summary>
    /// EventUtility's jobs through its Configuration, read as its main form reads them
    /// (parseResponseToNodeList), against the camera stand-in's storage groups.
    /// </summary>
    public sealed class EventUtilityTests : IDisposable
    {
        private readonly Camera m_camera;

        public EventUtilityTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            m_camera = new Camera(((IPEndPoint)listener.LocalEndpoint).Port, HostedViewer.SessionID, "default");
            listener.Stop();
            m_camera.Start();
            DebugLog.generateLogFile();
        }

        private Configuration Connect(string sessionID = HostedViewer.SessionID)
        {
            return new Configuration(new StorageSetting { HTTPType = "http", IP = "127.0.0.1", HTTPPort = m_camera.Port.ToString(), SessionID = sessionID });
        }

        private static string[] Texts(Configuration configuration, string responseBody, string tagName, string child)
        {
            // node[child] is null when an entry lacks that child, and InnerText then throws.
            return configuration.parseResponseToNodeList(responseBody, tagName).Cast<XmlNode>().Select(node => node[child].InnerText).ToArray();
        }

        [Fact]
        public void DeletedFileIsGoneFromTheNextFileList()
        {
            Configuration configuration = Connect();
            string[] files = Texts(configuration, configuration.getFileList(), "FileEntry", "fileName");
            Assert.Equal(4, files.Length);
            Assert.True(configuration.DeleteFile(files[1]));
            // The other three files remain, in their former order.
            Assert.Equal(files.Where(file => file != files[1]), Texts(configuration, configuration.getFileList(), "FileEntry", "fileName"));
        }

        [Fact]
        public void EventHistoryHasOnlyTheEventsInsideTheTimeRangeUntilAllIsDeleted()
        {
            Configuration configuration = Connect();
            Assert.Equal(new[] { "2024-05-01 12:10:40", "2024-05-02 09:31:05" },
                Texts(configuration, configuration.getEventFileList("2024-05-01 12:00:00", "2024-05-02 23:59:59", ""), "EventEntry", "time"));
            Assert.True(configuration.DeleteAllFile());
            // Empty start and end times ask for the whole history.
            Assert.Empty(Texts(configuration, configuration.getEventFileList("", "", ""), "EventEntry", "time"));
        }

        [Fact]
        public void EventHistoryIsNullOnceTheDeviceNoLongerAnswers()
        {
            Configuration configuration = Connect();
            Assert.NotNull(configuration.getEventFileList("", "", ""));
            m_camera.Stop();
            // A device that no longer answers gives null, not an exception.
            Assert.Null(configuration.getEventFileList("", "", ""));
        }

        [Fact]
        public void DeviceCertificateIsTakenOnlyWithoutPolicyErrors()
        {
            Assert.True(Configuration.ValidateServerCertificate(null, null, null, System.Net.Security.SslPolicyErrors.None));
            Assert.False(Configuration.ValidateServerCertificate(null, null, null, System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors));
        }

        [Fact]
        public void CurrentUTCTimeIsTheDevicesClock()
        {
            Configuration configuration = Connect();
            XmlNodeList time = configuration.parseResponseToNodeList(configuration.getCurrentUTCTime(), "currentUTCTime");
            // Five seconds either way allow for the request's round trip.
            Assert.InRange(DateTime.Parse(time[0].InnerText), DateTime.UtcNow.AddSeconds(-5), DateTime.UtcNow.AddSeconds(5));
        }

        [Fact]
        public void WrongSessionIdFailsWithTheDevicesMessage()
        {
            Configuration configuration = Connect("wrong");
            Assert.Null(configuration.getFileList());
            Assert.Equal("Illegal Login", configuration.statusMessage);
        }

        public void Dispose()
        {
            // This runs after every test, including one that has already stopped the camera, so
            // Stop must bear a second call.
            m_camera.Stop();
        }
    }
}
