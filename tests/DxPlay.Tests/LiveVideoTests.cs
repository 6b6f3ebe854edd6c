using System.Reflection;
using DirectShowLib;
using DxPlay.Filters;
using Xunit;

namespace DxPlay.Tests
{
    public class LiveVideoTests
    {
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
        public void WrongSessionLeavesTheViewerWithoutVideo()
        {
            using (HostedViewer hv = new HostedViewer("default", "WrongSession"))
            {
                Assert.Null(Field<VideoControl>(hv.Viewer, "m_play"));
                Assert.True(hv.Host.Visible);
            }
        }
    }
}
