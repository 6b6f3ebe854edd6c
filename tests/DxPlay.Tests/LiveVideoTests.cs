using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml;
using DirectShowLib;
using DxPlay.Filters;
using DxPlay.Repository;
using Xunit;

namespace DxPlay.Tests
{
    public class LiveVideoTests
    {
        /// <summary>
        /// This reads a private instance field declared on the owner's runtime type. A wrong name
        /// gives a null FieldInfo and then a NullReferenceException.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void HostStartsTheCamerasStreamInARunningGraph()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                VideoControl play = Field<VideoControl>(hv.Viewer, "m_play");
                FilterGraph graph = Field<FilterGraph>(play, "m_FilterGraph");
                Assert.Equal(FilterState.Running, graph.State);

                int width, height, arWidth, arHeight;
                Field<VideoMixingRenderer9>(play, "videoRenderer").GetNativeVideoSize(out width, out height, out arWidth, out arHeight);
                Assert.Equal(new[] { 1920, 1080 }, new[] { width, height });

                PushSource source = Field<PushSource>(play, "pushSource");
                Assert.Equal("rtsp://127.0.0.1:554/StreamingSetting?version=1.0&sessionID=" + HostedViewer.SessionID
                    + "&action=getRTSPStream&ChannelID=1&ChannelName=stream1&EncoderPort=0", source.StreamURL);
            }
        }

        [Fact]
        public void ChannelWithoutAudioTypePlaysWithoutAudio()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                // The camera reports no audio compression type for channel 1; the page starts it again.
                XmlDocument streaming = hv.Camera.GetDocument("StreamingSetting.xml");
                streaming.SelectSingleNode("//StreamingChannelEntry[channelID='1']//audioCompressionType").InnerText = "";
                new WebClient().UploadString("http://127.0.0.1:" + hv.Camera.Port + "/StreamingSetting.xml?version=1.0&sessionID="
                    + HostedViewer.SessionID + "&action=set", streaming.OuterXml);
                hv.Viewer.setSettings(hv.Viewer.ViewerSettings.IP, "1.0", HostedViewer.SessionID, VideoSourceType.H264_Stream, 1);
                VideoControl play = Field<VideoControl>(hv.Viewer, "m_play");
                Assert.Equal(FilterState.Running, Field<FilterGraph>(play, "m_FilterGraph").State);
            }
        }

        /// <summary>
        /// True when another thread can take the Viewer's stream lock (getXMLPath takes it) within
        /// two seconds, as the restart and joystick threads must.
        /// </summary>
        internal static bool LockIsFree(Viewer viewer)
        {
            // The thread is a background thread, so a lock that is never freed does not keep the
            // test process alive. Join returns false after two seconds.
            Thread thread = new Thread(() => viewer.getXMLPath()) { IsBackground = true };
            thread.Start();
            return thread.Join(2000);
        }

        [Fact]
        public void UnknownStreamTypeStartsNothingAndFreesTheStreamLock()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                hv.Viewer.setSettings("127.0.0.1", "554", "1.0", "1", "stream1", 1920, 1080, 30, 3,
                    HostedViewer.SessionID, "0", "1", "8000", "4000");
                // No player is made for these settings, yet the lock taken for the start is given
                // back.
                Assert.Null(Field<VideoControl>(hv.Viewer, "m_play"));
                Assert.True(LockIsFree(hv.Viewer));
            }
        }

        [Fact]
        public void WrongSessionLeavesTheViewerWithoutVideo()
        {
            using (HostedViewer hv = new HostedViewer("default", "WrongSession"))
            {
                Assert.Null(Field<VideoControl>(hv.Viewer, "m_play"));
                // A refused session still leaves the host window shown.
                Assert.True(hv.Host.Visible);
            }
        }
    }
}
