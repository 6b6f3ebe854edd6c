using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DirectShowLib;
using Xunit;

namespace DxPlay.Tests
{
    public class AudioTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// The player object in m_play is scanned field by field. The first private instance field
        /// holding a FilterGraph is returned, and First throws if no field does.
        /// </summary>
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
                // The volume is shifted by one before the logarithm, so 0 maps to -10000. For 50
                // of 0..100, log10(51) / log10(101) ≈ 0.8519, and -10000 + 8519.4 truncates to
                // -1480.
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
                // A second start while the microphone runs is refused with false.
                Assert.False(hv.Viewer.startMic());
                HostedViewer.Pump(800);
                Assert.True(hv.Viewer.stopMic());
                HostedViewer.Pump(100);
                long packets = hv.Camera.RtpPackets;
                Assert.True(packets > 0);
                Assert.Equal(96, hv.Camera.RtpLastPayloadType);
                // 8 kHz mono 16-bit PCM is read in blocks of an eighth of a second: 2000 bytes.
                Assert.Equal(0, hv.Camera.RtpPayloadBytes % 2000);

                // With the microphone stopped, further pumping must not add packets.
                HostedViewer.Pump(300);
                Assert.Equal(packets, hv.Camera.RtpPackets);

                // A start that fails (the camera's name does not resolve) gives the stream lock back.
                string ip = hv.Viewer.ViewerSettings.IP;
                hv.Viewer.ViewerSettings.IP = "camera.invalid";
                Assert.ThrowsAny<Exception>(() => hv.Viewer.startMic());
                Assert.True(LiveVideoTests.LockIsFree(hv.Viewer));
                // Stop still reports true after a start that threw.
                Assert.True(hv.Viewer.stopMic());
                hv.Viewer.ViewerSettings.IP = ip;
            }
        }

        [Fact]
        public void CapturerWritesAWavFileAndStopsWhateverStartOrTheDeviceDid()
        {
            using (HostedViewer hv = new HostedViewer())
            {
                Type type = typeof(Viewer).Assembly.GetType("DxPlay.Business.SoundCapturer");
                // GetMethod without binding flags finds public methods only. Invoke wraps whatever
                // the method throws in a TargetInvocationException, hence ThrowsAny below.
                Action<object, string, object[]> call = (o, name, args) => type.GetMethod(name).Invoke(o, args);

                // A capture written to a file makes a WAV file: its RIFF header, then the PCM data.
                Assert.True(hv.Viewer.startMic());
                object capturer = typeof(Viewer).GetField("m_soundCap", Private).GetValue(hv.Viewer);
                string file = Path.Combine(Path.GetTempPath(), "capture.wav");
                call(capturer, "StartWrite", new object[] { file });
                HostedViewer.Pump(600);
                call(capturer, "StopWrite", new object[0]);
                byte[] wav = File.ReadAllBytes(file);
                File.Delete(file);
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
                // The RIFF size counts everything after the tag and the size field itself, so it
                // is the file length less 8.
                Assert.Equal(wav.Length - 8, BitConverter.ToInt32(wav, 4));
                Assert.Equal("WAVEfmt ", System.Text.Encoding.ASCII.GetString(wav, 8, 8));
                // The sample rate sits at byte 24, inside the format chunk.
                Assert.Equal(8000, BitConverter.ToInt32(wav, 24));
                Assert.Equal("data", System.Text.Encoding.ASCII.GetString(wav, 36, 4));
                // The data size is the file length less the 44-byte header.
                Assert.Equal(wav.Length - 44, BitConverter.ToInt32(wav, 40));
                Assert.True(wav.Length > 44, "wav");

                // The device falls silent (a microphone unplugged): Stop still comes back.
                ((Microsoft.DirectX.DirectSound.CaptureBuffer)type.GetField("applicationBuffer").GetValue(capturer)).Stop();
                HostedViewer.Pump(300);
                // Stop runs on a pool thread, so a hang fails the test after three seconds instead
                // of blocking it.
                Assert.True(Task.Run(() => call(capturer, "Stop", new object[0])).Wait(3000), "stop");
                Assert.True(hv.Viewer.stopMic());

                // A start that fails (the camera's name does not resolve) leaves the capturer to stop.
                object failed = Activator.CreateInstance(type);
                Assert.ThrowsAny<Exception>(() => call(failed, "Start", new object[] { "camera.invalid" }));
                Assert.True(Task.Run(() => call(failed, "Stop", new object[0])).Wait(3000), "failed");
            }
        }
    }
}
