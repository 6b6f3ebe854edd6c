using System;
using System.Linq;
using System.Reflection;
using DirectShowLib;
using Xunit;

namespace DxPlay.Tests
{
    public class AudioTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private static FilterGraph Graph(Viewer viewer)
        {
            object play = typeof(Viewer).GetField("m_play", Private).GetValue(viewer);
            return play.GetType().GetFields(Private).Select(f => f.GetValue(play)).OfType<FilterGraph>().First();
        }

        [Fact]
        public void VolumeIsMappedLogarithmicallyOntoTheGraphsAudio()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                FilterGraph graph = Graph(hv.Viewer);
                Assert.Contains(graph.Filters, f => f is AudioRenderer);
                hv.Viewer.setVolume(50, 0, 100);
                Assert.Equal((int)(-10000 + Math.Log10(51) / Math.Log10(101) * 10000), graph.Volume);
                hv.Viewer.setVolume(0, 0, 100);
                Assert.Equal(-10000, graph.Volume);
            }
        }

        [Fact]
        public void MicrophoneSendsRtpToTheCameraUntilStopped()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                Assert.True(hv.Viewer.IsMicrophoneAttached());
                Assert.True(hv.Viewer.startMic());
                Assert.False(hv.Viewer.startMic());
                HostedViewer.Pump(800);
                Assert.True(hv.Viewer.stopMic());
                HostedViewer.Pump(100);
                long packets = hv.Camera.RtpPackets;
                Assert.True(packets > 0);
                Assert.Equal(96, hv.Camera.RtpLastPayloadType);
                // 8 kHz mono 16-bit PCM is read in blocks of an eighth of a second: 2000 bytes.
                Assert.Equal(0, hv.Camera.RtpPayloadBytes % 2000);

                HostedViewer.Pump(300);
                Assert.Equal(packets, hv.Camera.RtpPackets);
            }
        }
    }
}
