/// 음성 녹음 및 RTP 연동 기능 수행 클래스 구현 파일
/// 


using System;
using Microsoft.DirectX.DirectSound;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.IO;

namespace DxPlay.Business
{
    class SoundCapturer
    {
        public const int NumberRecordNotifications = 16;

        public WaveFormat InputFormat;
        int SampleCount;
        public int NotifySize;
        public int NextCaptureOffset;
        public int CaptureBufferSize;

        bool Capturing;

        public Capture applicationDevice;
        public CaptureBuffer	applicationBuffer;
        Thread NotifyThread;

        public Notify applicationNotify;

        public int SamplesPerSecond
        {
            get
            {
                return _SamplesPerSecond;
            }
            set
            {
                _SamplesPerSecond = value;
            }
        }

        public short Channels
        {
            get
            {
                return _Channels;
            }
            set
            {
                _Channels = value;
            }
        }
    
        /// <summary>
        /// The array has one spare slot. Only the first NumberRecordNotifications entries are
        /// registered.
        /// </summary>
        public BufferPositionNotify[] PositionNotify = new BufferPositionNotify[1 + NumberRecordNotifications];
        public AutoResetEvent NotificationEvent = new AutoResetEvent(false);

        public Guid CaptureDeviceGuid = Guid.Empty;

        // WAV 파일 Write하기 위한 각종 변수 선언
        bool WriterFlag = false;
        FileStream WaveFile;
        BinaryWriter Writer;

        // RTP 전송을 위한 각종 변수 선언
        bool RTPOpenFlag = false;
        bool SenderFlag = false;
        RTPController RTPCtrl;

        // 녹음기 초기화 설정값 기본값 설정
        private int _SamplesPerSecond = 8000;
        private short _Channels = 1;

        // 내부 사용 구조체 선언
        private struct FormatInfo
        {
            public WaveFormat format;

            public override string ToString()
            {
                return ConvertWaveFormatToString(format);
            }
        }

        // 뮤텍스 선언
        private Mutex m_mutex;


        /// <summary>
        /// 생성자 : 초기화
        /// </summary>
        public SoundCapturer()
        {
            m_mutex = new Mutex();
        }

        /// <summary>
        /// 소멸자 : 해제
        /// </summary>
        ~SoundCapturer()
        {
            // The finalizer goes through Stop, which takes m_mutex like any other caller.
            Dispose();
        }

        /// <summary>
        /// 완전히 메모리에 해제
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// 전달받은 WaveFormat 구조체를 String으로 반환
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        private static string ConvertWaveFormatToString(WaveFormat format)
        {
            return format.SamplesPerSecond + " Hz, " + format.BitsPerSample + "-bit " + (format.Channels == 1 ? "Mono" : "Stereo");
        }

        /// <summary>
        /// 녹음 장치를 확인 하고 해당 Device의 GUID와 DirectSound 객체를 생성
        /// </summary>
        private void DevicesInit()
        {
            // 녹음 장치를 확인한다.
            CaptureDevicesCollection captureDevices = new CaptureDevicesCollection();

            // 첫번째 장치의 Guid를 가져와 캡쳐 장치를 초기화 한다.
            CaptureDeviceGuid = captureDevices[0].DriverGuid;

            InitDirectSound();
        }

        /// <summary>
        /// 전달 받은 Device의 GUID를 이용해 DirectSound 객체 생성
        /// </summary>
        private void InitDirectSound()
        {
            CaptureBufferSize = 0;
            NotifySize = 0;

            // 캡처 디바이스 인스턴스를 생성한다. 
            try
            {
                applicationDevice = new Capture(CaptureDeviceGuid);
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// 녹음 해상도 설정
        /// </summary>
        private void FormatInit()
        {
            InputFormat.FormatTag = WaveFormatTag.Pcm;
            InputFormat.SamplesPerSecond = SamplesPerSecond;
            // BitsPerSample is 16, so BlockAlign is Channels *
            // 2, and AverageBytesPerSecond is 16000 at 8000 Hz mono.
            InputFormat.BitsPerSample = 16;
            InputFormat.Channels = Channels;
            InputFormat.BlockAlign = (short)(InputFormat.Channels * (InputFormat.BitsPerSample / 8));
            InputFormat.AverageBytesPerSecond = InputFormat.BlockAlign * InputFormat.SamplesPerSecond;
        }

        /// <summary>
        /// 녹음, 캡쳐 초기화
        /// </summary>
        public void Init()
        {
            // Device 설정 초기화
            DevicesInit();

            // 포맷 설정 초기화
            FormatInit();

           
        }

        /// <summary>
        /// 캡처 장치 포인터 해제
        /// </summary>
        private void DevicesClosing()
        {
        }

        /// <summary>
        /// 포맷 클로징
        /// </summary>
        private void FormatClosing()
        {
        }

        /// <summary>
        /// 마이크 결선에 대한 검사
        /// </summary>
        /// <returns></returns>
        public bool IsMicrophoneAttached()
        {
            CaptureDevicesCollection Devices = new CaptureDevicesCollection();

            if (Devices == null)
            {
                return false;
            }

            if (Devices.Count == 0)
            {
                return false;
            }
            else if (Devices.Count == 1)
            {
                // A single device with an empty driver GUID counts as no microphone.
                if (Devices[0].DriverGuid == Guid.Empty)
                {
                    return false;
                }

                return true;
            }

            return true;
        }

       

        /// <summary>
        /// 캡쳐 시작
        /// </summary>
        public void Start(string IPAddress)
        {
         

            m_mutex.WaitOne();
            try
            {
                // Each start picks the first capture device again and rebuilds the format from
                // SamplesPerSecond and Channels.
                Init();

                StartCapture();

                // Audio is always sent to port 5432 at the given address.
                OpenSendRTP(IPAddress, "5432");
                StartSendRTP();
            }
            finally
            {
                m_mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// 캡쳐 정지
        /// </summary>
        public void Stop()
        {
            m_mutex.WaitOne();

            // RTP is closed before capture stops, so no further packets are sent.
            CloseSendRTP();

            StopCapture();

            DevicesClosing();

            FormatClosing();

            if (null != applicationNotify)
            {
                applicationNotify.Dispose();
                applicationNotify = null;
            }

            if (null != applicationBuffer)
            {
                applicationBuffer.Dispose();
                applicationBuffer = null;
            }

            m_mutex.ReleaseMutex();
        }

        /// <summary>
        /// 캡처 버퍼 생성
        /// </summary>
        private void CreateCaptureBuffer()
        {
            CaptureBufferDescription dscbd = new CaptureBufferDescription();

            // NUll인지 확인한 후 Dispose
            if (null != applicationNotify)
            {
                applicationNotify.Dispose();
                applicationNotify = null;
            }
            // NULL 인지 확인한 후 Dispose
            if (null != applicationBuffer)
            {
                applicationBuffer.Dispose();
                applicationBuffer = null;
            }

            if (InputFormat.Channels == 0)
            {
                return;
            }

            // NotifySize is one eighth of a second of audio, but at least 1024 bytes. At 8000 Hz
            // mono 16-bit that is 16000 / 8 = 2000 bytes.
            NotifySize = (1024 > (InputFormat.AverageBytesPerSecond / 8)) ? 1024 : (InputFormat.AverageBytesPerSecond / 8);
            // Rounds down to whole sample frames so no block splits a frame. With BlockAlign 2,
            // 2000 stays 2000.
            NotifySize -= NotifySize % (InputFormat.BlockAlign);

            // Sixteen blocks make the ring buffer. At the defaults that is 2000 * 16 = 32000
            // bytes, two seconds of audio.
            CaptureBufferSize = NotifySize * NumberRecordNotifications;

            // Create the capture buffer
            dscbd.BufferBytes = CaptureBufferSize;

            InputFormat.FormatTag = WaveFormatTag.Pcm;
            dscbd.Format = InputFormat; // Set the format during creatation

            // audio capture 버퍼 생성
            applicationBuffer = new CaptureBuffer(dscbd, applicationDevice);

            NextCaptureOffset = 0;

            InitNotifications();
        }

        /// <summary>
        /// 버퍼 노티피케이션 생성
        /// </summary>
        private void InitNotifications()
        {
            if (null == applicationBuffer)
            {
                throw new NullReferenceException();
            }

            if (NotifyThread == null)
            {
                NotifyThread = new Thread(new ThreadStart(WaitThread));

                Capturing = true;
                NotifyThread.Start();
           
                // When reached through Start, the new thread blocks on m_mutex until Start
                // releases it. So by its first wait it sees this event, not the one replaced here.
                NotificationEvent = new AutoResetEvent(false);
            }

            for (int i = 0; i < NumberRecordNotifications; i++)
            {
                // Each notification fires at the last byte of its block. With NotifySize 2000 that
                // is 1999, 3999, and so on up to 31999.
                PositionNotify[i].Offset = (NotifySize * i) + NotifySize - 1; ;

                // All positions signal one auto-reset event, so several signals can merge into one
                // wake-up. RecordCapturedData reads every complete block available, so merged
                // signals do not drop data.
                PositionNotify[i].EventNotifyHandle = NotificationEvent.Handle;
            }

            applicationNotify = new Notify(applicationBuffer);

            applicationNotify.SetNotificationPositions(PositionNotify, NumberRecordNotifications);
        }

        /// <summary>
        /// 캡처 시작
        /// </summary>
        public void StartCapture()
        {
            CreateCaptureBuffer();

            applicationBuffer.Start(true);

        }

        /// <summary>
        /// 캡처 정지
        /// </summary>
        public void StopCapture()
        {
            // stop writing
            if (WriterFlag)
            {
                StopWrite();
            }

            if (NotificationEvent != null)
            {
                // Capturing is cleared before the event is set, so the woken thread leaves its
                // loop.
                Capturing = false;
                NotificationEvent.Set();
                NotificationEvent = null;
                // Clearing the thread reference makes the next InitNotifications start a new
                // thread with a new event.
                NotifyThread = null;
            }

            if (null != applicationBuffer)
            {
                if (applicationBuffer.Capturing)
                {
                    applicationBuffer.Stop();
                }
            }
        }

        /// <summary>
        /// WAV 파일 기록 시작
        /// </summary>
        /// <param name="FileName"></param>
        public void StartWrite(string FileName)
        {
            // While a file is being written, a further call is ignored.
            if (WriterFlag == false)
            {
                WaveFile = new FileStream(FileName, FileMode.Create);
                Writer = new BinaryWriter(WaveFile);
                // Room for the 44-byte RIFF header, which StopWrite fills in once the data size is known.
                Writer.Write(new byte[44]);

                WriterFlag = true;
            }
        }

        /// <summary>
        /// WAV 파일 기록 정지
        /// </summary>
        public void StopWrite()
        {
            // The mutex keeps the capture thread from writing while the file is closed.
            m_mutex.WaitOne();
            if (WriterFlag)
            {
                WriterFlag = false;

                // The RIFF header of a PCM WAV file in the captured format, with the data size.
                int DataSize = (int)WaveFile.Length - 44;
                Writer.Seek(0, SeekOrigin.Begin);
                Writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                Writer.Write(36 + DataSize);
                Writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                Writer.Write(16);
                Writer.Write((short)WaveFormatTag.Pcm);
                Writer.Write(InputFormat.Channels);
                Writer.Write(InputFormat.SamplesPerSecond);
                Writer.Write(InputFormat.AverageBytesPerSecond);
                Writer.Write(InputFormat.BlockAlign);
                Writer.Write(InputFormat.BitsPerSample);
                Writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                Writer.Write(DataSize);

                // Closing the BinaryWriter also closes the FileStream under it.
                Writer.Close();

                Writer = null;
                WaveFile = null;
            }
            m_mutex.ReleaseMutex();
        }

        /// <summary>
        /// RTP Open
        /// </summary>
        /// <param name="IPAddress"></param>
        /// <param name="Port"></param>
        public void OpenSendRTP(string IPAddress, string Port)
        {
            // A second open while a controller exists keeps the first address. CloseSendRTP must
            // run before opening a new one.
            if (RTPCtrl == null)
            {
                RTPCtrl = new RTPController();
                RTPCtrl.Open(IPAddress, Port);
                RTPOpenFlag = true;
            }
        }

        /// <summary>
        /// RTP Close
        /// </summary>
        public void CloseSendRTP()
        {
            StopSendRTP();

            RTPOpenFlag = false;

            if (RTPCtrl != null)
            {
                RTPCtrl.Close();
                RTPCtrl = null;
            }
        }

        /// <summary>
        /// RTP 전송 시작 
        /// </summary>
        public void StartSendRTP()
        {
            SenderFlag = true;
        }

        /// <summary>
        /// RTP 전송 정지
        /// </summary>
        public void StopSendRTP()
        {
            SenderFlag = false;
        }

        /// <summary>
        /// 캡처 버퍼를 Lock 하여서 데이터를 활용한다.
        /// </summary>
        private void RecordCapturedData()
        {
            // Lock 하여 Buffer내의 데이터 가져옴
            byte[] CaptureData = null;

            int CapturePosition;
            int ReadPosition;

            applicationBuffer.GetCurrentPosition(out CapturePosition, out ReadPosition);

            // ReadPosition is the end of data the device has finished writing. The distance from
            // NextCaptureOffset to it is the unread span.
            int LockSize = ReadPosition - NextCaptureOffset;

            if (LockSize < 0)
            {
                // The read cursor has wrapped past the buffer end. For example, offset 30000 and
                // ReadPosition 2000 give -28000 + 32000 = 4000 bytes.
                LockSize += CaptureBufferSize;
            }
 
            // 노티파이 사이즈로 분류
            LockSize -= LockSize % NotifySize;

            if (0 == LockSize)
            {
                return;
            }
            
            // 데이터를 Lock해서 사운드 카드의 버퍼로부터 데이터를 읽어온다.
            CaptureData = (byte[])applicationBuffer.Read(NextCaptureOffset, typeof(byte), LockFlag.None, LockSize);

            // Writer 플래그가 true일 경우 WAV 파일 에디팅
            if (WriterFlag)
            {
                // The file receives the raw captured PCM bytes after its header.
                Writer.Write(CaptureData, 0, CaptureData.Length);
            }

            // RTP로 데이터 전송
            if (SenderFlag && RTPOpenFlag && (RTPCtrl != null))
            {
                RTPCtrl.SendPCMRTP(CaptureData);
            }


            SampleCount += CaptureData.Length;

            // 다음 캡처를 위하여 offset을 움직인다.
            NextCaptureOffset += CaptureData.Length;
            // Keeps the offset inside the ring buffer, so reaching 32000 wraps back to 0.
            NextCaptureOffset %= CaptureBufferSize;
        }

        /// <summary>
        /// 캡처 노티프 관련 스레드 생성
        /// </summary>
        private void WaitThread()
        {
            m_mutex.WaitOne();

            while (Capturing)
            {
                // Wait for notification from the system with the mutex let go, so Start and Stop
                // can take it while the device is silent, even when it stops notifying (a
                // microphone unplugged).
                AutoResetEvent Notification = NotificationEvent;
                m_mutex.ReleaseMutex();
                Notification.WaitOne(-1, true);
                m_mutex.WaitOne();

                // The device list is checked on every wake-up, and the buffer is read only while a
                // capture device is present and Stop has not ended the capture meanwhile.
                if(Capturing && IsMicrophoneAttached())
                { 
                    // CaptureData
                    RecordCapturedData();
                }

            }

            m_mutex.ReleaseMutex();
        }
    }
}
