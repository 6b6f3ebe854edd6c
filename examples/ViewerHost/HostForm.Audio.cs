using System.Windows.Forms;

namespace ViewerHost
{
    public partial class HostForm
    {
        private void addAudioMenu()
        {
            // setVolume takes the level followed by the bounds of its scale, here 0 to 100.
            addMenu("Audio", "Volume 50 of 0..100", () => Viewer.setVolume(50, 0, 100));
            addMenu("Audio", "Volume 0 (mute)", () => Viewer.setVolume(0, 0, 100));
            addMenu("Audio", "Microphone attached?", () => MessageBox.Show("Microphone attached: " + Viewer.IsMicrophoneAttached()));
            addMenu("Audio", "Start microphone", () => Viewer.startMic());
            addMenu("Audio", "Stop microphone", () => Viewer.stopMic());
        }
    }
}
