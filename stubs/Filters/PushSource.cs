// Stand-in for the camera's RTSP push source DirectShow filter (CLSID 1FC28EFE-A859-42ea-9240-2A38DD5A6306):
// keeps the configuration it is given through IBralaniaMainProp/IBralaniaStreamProp/IBralaniaUSBProp and offers
// output pins (0 H264, 1 MJPEG, 2 AAC, 3 PCM, 4 G711) whose video frames have the size its size index names.
// It does not connect to the stream.
using System;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace DxPlay.Filters
{
    [Guid("1FC28EFE-A859-42ea-9240-2A38DD5A6306")]
    public class PushSource : DsFilter, IBralaniaMainProp, IBralaniaStreamProp, IBralaniaUSBProp, IReferenceClock
    {
        #region Size tables (index -> width x height, as VideoControl.setH264VideoType / setMJPEGVideoType map them)
        private static readonly Size[] H264Sizes =
        {
            new Size(1920, 1080), new Size(1280, 720), new Size(720, 480), new Size(704, 576), new Size(704, 480),
            Size.Empty, Size.Empty, Size.Empty, Size.Empty,
            new Size(352, 288), new Size(352, 240), new Size(720, 576), new Size(1920, 1920), new Size(1536, 1536),
            new Size(1280, 1280), new Size(1056, 1056), new Size(768, 768), new Size(512, 512), new Size(384, 384),
            new Size(256, 256), new Size(192, 192), new Size(1536, 864), new Size(1472, 832), new Size(1024, 576),
            new Size(960, 544), new Size(768, 432), new Size(704, 400), new Size(640, 368), new Size(352, 208),
            new Size(320, 192), new Size(160, 96), new Size(192, 112)
        };

        private static readonly Size[] MJPEGSizes =
        {
            new Size(720, 480), new Size(640, 576), new Size(640, 288), new Size(352, 576), new Size(352, 480),
            new Size(352, 288), new Size(352, 240), new Size(320, 240), new Size(720, 576), new Size(704, 576),
            new Size(704, 480), new Size(960, 544), new Size(640, 368), new Size(1024, 576), new Size(160, 96),
            new Size(192, 112), new Size(320, 192), new Size(352, 208), new Size(768, 432), new Size(704, 400),
            new Size(2560, 1920), new Size(1920, 1080), new Size(1536, 864), new Size(1472, 832), new Size(1280, 1024),
            new Size(1280, 960), new Size(1280, 720), new Size(1280, 800), new Size(1024, 768), new Size(800, 600),
            new Size(640, 480), new Size(480, 360), new Size(240, 184), new Size(160, 120), new Size(768, 768),
            new Size(512, 512), new Size(384, 384), new Size(256, 256), new Size(192, 192), new Size(1920, 1920),
            new Size(1536, 1536), new Size(1280, 1280), new Size(1056, 1056)
        };
        #endregion

        #region Configuration (as set by the caller)
        public int Channel, OutputEnable, OutputMask, OutputSeq;
        public string OutputDir = "";
        public string StreamURL = "";
        public int SRTPEnabled, G711Mode, TCPEnabled;
        public string SRTPKey = "";
        public int EncodeFormat, FrameRate, H264Size, MJPEGSize, H264Bitrate, OSD, OSDDefault, AppendHeader;
        public int AudioEncType, AudioSampleRate, AudioChannelNum;
        #endregion

        public PushSource() : base(0, 5)
        {
            OutputPin(0).OutputSize = () => SizeOf(H264Sizes, H264Size);
            OutputPin(1).OutputSize = () => SizeOf(MJPEGSizes, MJPEGSize);
            for (int i = 0; i < 5; i++)
            {
                OutputPin(i).OutputRate = () => FrameRate;
                if (i > 1)
                    OutputPin(i).OutputSize = () => Size.Empty;
            }
        }

        private static Size SizeOf(Size[] table, int index)
        {
            return (index >= 0 && index < table.Length) ? table[index] : Size.Empty;
        }

        private static void Log(string name, string value)
        {
            Console.WriteLine("PushSource::" + name + "(): " + value);
        }

        private static void Set<T>(ref T field, T value, string name)
        {
            field = value;
            Log(name, name == "SetSRTPKey" ? "length " + (value as string ?? "").Length : value + "");
        }

        private static void Copy(string value, StringBuilder target, int size)
        {
            target.Length = 0;
            target.Append(value.Length < size ? value : value.Substring(0, Math.Max(size - 1, 0)));
        }

        protected override void SetState(FilterState state)
        {
            if (state == FilterState.Running && State != FilterState.Running)
                Log("Run", "URL=" + StreamURL + " SRTP=" + SRTPEnabled + " key length=" + SRTPKey.Length
                    + " H264 size=" + H264Size + " MJPEG size=" + MJPEGSize + " fps=" + FrameRate
                    + " bitrate=" + H264Bitrate + " encode format=" + EncodeFormat + " G711 mode=" + G711Mode);
            base.SetState(state);
        }

        #region IBralaniaMainProp
        public void GetChannel(out int source) => source = Channel;
        public void SetChannel(int source) => Set(ref Channel, source, "SetChannel");
        public void GetOutputEnable(out int enabled) => enabled = OutputEnable;
        public void SetOutputEnable(int enabled) => Set(ref OutputEnable, enabled, "SetOutputEnable");
        public void GetOutputMask(out int mask) => mask = OutputMask;
        public void SetOutputMask(int mask) => Set(ref OutputMask, mask, "SetOutputMask");
        public void GetOutputDir(StringBuilder dir, int size) => Copy(OutputDir, dir, size);
        public void SetOutputDir(string dir) => Set(ref OutputDir, dir ?? "", "SetOutputDir");
        public void GetOutputSeq(out int seq) => seq = OutputSeq;
        public void SetOutputSeq(int seq) => OutputSeq = seq;
        #endregion

        #region IBralaniaStreamProp
        public void GetStreamURL(StringBuilder url, int size) => Copy(StreamURL, url, size);
        public void SetStreamURL(string url) => Set(ref StreamURL, url ?? "", "SetStreamURL");
        public void GetSRTPEnabled(out int enabled) => enabled = SRTPEnabled;
        public void SetSRTPEnabled(int enabled) => Set(ref SRTPEnabled, enabled, "SetSRTPEnabled");
        public void GetSRTPKey(StringBuilder key, int size) => Copy(SRTPKey, key, size);
        public void SetSRTPKey(string key) => Set(ref SRTPKey, key ?? "", "SetSRTPKey");
        public void GetG711Mode(out int mode) => mode = G711Mode;
        public void SetG711Mode(int mode) => Set(ref G711Mode, mode, "SetG711Mode");
        public void GetTCPEnabled(out int enabled) => enabled = TCPEnabled;
        public void SetTCPEnabled(int enabled) => TCPEnabled = enabled;
        #endregion

        #region IBralaniaUSBProp
        public void GetEncodeFormat(out int enc_fmt) => enc_fmt = EncodeFormat;
        public void SetEncodeFormat(int enc_fmt) => Set(ref EncodeFormat, enc_fmt, "SetEncodeFormat");
        public void GetFrameRate(out int rate) => rate = FrameRate;
        public void SetFrameRate(int rate) => Set(ref FrameRate, rate, "SetFrameRate");
        public void GetH264Size(out int h264_size) => h264_size = H264Size;
        public void SetH264Size(int h264_size) => Set(ref H264Size, h264_size, "SetH264Size");
        public void GetMJPEGSize(out int mjpeg_size) => mjpeg_size = MJPEGSize;
        public void SetMJPEGSize(int mjpeg_size) => Set(ref MJPEGSize, mjpeg_size, "SetMJPEGSize");
        public void GetH264Bitrate(out int bitrate) => bitrate = H264Bitrate;
        public void SetH264Bitrate(int bitrate) => Set(ref H264Bitrate, bitrate, "SetH264Bitrate");
        public void GetOSD(out int osd) => osd = OSD;
        public void SetOSD(int osd) => OSD = osd;
        public void GetOSDDefault(out int def) => def = OSDDefault;
        public void SetOSDDefault(int def) => OSDDefault = def;
        public void GetAppendHeader(out int append) => append = AppendHeader;
        public void SetAppendHeader(int append) => AppendHeader = append;
        public void GetAudioParam(out int enc_type, out int sample_rate, out int channel_num)
        {
            enc_type = AudioEncType; sample_rate = AudioSampleRate; channel_num = AudioChannelNum;
        }
        public void SetAudioParam(int enc_type, int sample_rate, int channel_num)
        {
            AudioEncType = enc_type; AudioSampleRate = sample_rate; AudioChannelNum = channel_num;
        }
        #endregion
    }
}
