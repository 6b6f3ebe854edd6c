// Stand-in for Managed DirectX DirectSound capture (Microsoft.DirectX.DirectSound) and the microphone itself:
// one capture device is always present; a started capture buffer fills with silence at its format's
// AverageBytesPerSecond, wrapping, and signals the notification events whose positions it passes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.DirectX.DirectSound
{
    public enum WaveFormatTag : short
    {
        Pcm = 1,
    }

    public enum LockFlag
    {
        None = 0,
    }

    public struct WaveFormat
    {
        public WaveFormatTag FormatTag { get; set; }
        public short Channels { get; set; }
        public int SamplesPerSecond { get; set; }
        public int AverageBytesPerSecond { get; set; }
        public short BlockAlign { get; set; }
        public short BitsPerSample { get; set; }
    }

    public struct BufferPositionNotify
    {
        public int Offset;
        public IntPtr EventNotifyHandle;
    }

    public class DeviceInformation
    {
        public Guid DriverGuid { get; internal set; }
    }

    /// <summary>
    /// The capture devices: the one microphone.
    /// </summary>
    public class CaptureDevicesCollection
    {
        internal static readonly Guid MicrophoneGuid = new Guid("6d696372-6f70-686f-6e65-000000000001");

        /// <summary>
        /// Always reports exactly one device, unlike DirectSound, which enumerates the capture
        /// devices actually present on the system.
        /// </summary>
        public int Count
        {
            get { return 1; }
        }

        public DeviceInformation this[int index]
        {
            get
            {
                if (index != 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return new DeviceInformation { DriverGuid = MicrophoneGuid };
            }
        }
    }

    public class Capture
    {
        public Capture(Guid driverGuid)
        {
            if (driverGuid != CaptureDevicesCollection.MicrophoneGuid)
            {
                throw new ArgumentException("No such capture device", "driverGuid");
            }
        }
    }

    public class CaptureBufferDescription
    {
        public int BufferBytes { get; set; }
        public WaveFormat Format { get; set; }
    }

    public class CaptureBuffer : IDisposable
    {
        private readonly int bufferBytes;
        private readonly WaveFormat format;
        private readonly Stopwatch clock = new Stopwatch();
        private BufferPositionNotify[] notifications = new BufferPositionNotify[0];
        private readonly Dictionary<IntPtr, EventWaitHandle> events = new Dictionary<IntPtr, EventWaitHandle>();
        private Timer timer;
        private long signalled;

        public CaptureBuffer(CaptureBufferDescription description, Capture capture)
        {
            if (description.BufferBytes <= 0 || description.Format.AverageBytesPerSecond <= 0)
            {
                throw new ArgumentException("Invalid capture buffer description", "description");
            }
            bufferBytes = description.BufferBytes;
            format = description.Format;
        }

        public bool Capturing
        {
            get { lock (this) { return clock.IsRunning; } }
        }

        /// <summary>
        /// Starts (or resumes) capturing. The buffer always loops, as the project's caller asks.
        /// </summary>
        public void Start(bool looping)
        {
            lock (this)
            {
                // The looping argument is ignored and capture always wraps, whereas DirectSound
                // started without looping stops capturing at the end of the buffer.
                clock.Start();
                if (timer == null)
                {
                    timer = new Timer(Tick, null, 10, 10);
                }
            }
        }

        public void Stop()
        {
            lock (this)
            {
                clock.Stop();
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public void GetCurrentPosition(out int capturePosition, out int readPosition)
        {
            lock (this)
            {
                // Both positions are the same here, unlike DirectSound, where the read position
                // trails the capture position.
                capturePosition = readPosition = (int)(Captured() % bufferBytes);
            }
        }

        /// <summary>
        /// Reads size elements of the given type at offset: the microphone hears silence, so all zeros.
        /// </summary>
        public Array Read(int offset, Type returnedDataType, LockFlag flag, int size)
        {
            // Returns zeros of the requested type and length and ignores offset and flag, unlike
            // DirectSound, which returns the audio captured at that offset.
            return Array.CreateInstance(returnedDataType, size);
        }

        public void Dispose()
        {
            Stop();
            SetNotifications(new BufferPositionNotify[0], 0);
        }

        internal void SetNotifications(BufferPositionNotify[] positions, int count)
        {
            lock (this)
            {
                notifications = new BufferPositionNotify[count];
                Array.Copy(positions, notifications, count);
                foreach (EventWaitHandle e in events.Values)
                {
                    e.Dispose();
                }
                events.Clear();
            }
        }

        // Bytes captured since creation, in whole blocks.
        private long Captured()
        {
            long bytes = (long)(clock.Elapsed.TotalSeconds * format.AverageBytesPerSecond);
            return bytes - bytes % Math.Max((short)1, format.BlockAlign);
        }

        // Times the byte at offset has been written once total bytes are captured.
        private long Passes(long total, int offset)
        {
            return total > offset ? (total - offset - 1) / bufferBytes + 1 : 0;
        }

        private void Tick(object unused)
        {
            lock (this)
            {
                long now = Captured();
                foreach (BufferPositionNotify n in notifications)
                {
                    if (Passes(now, n.Offset) > Passes(signalled, n.Offset))
                    {
                        Event(n.EventNotifyHandle).Set();
                    }
                }
                signalled = now;
            }
        }

        // The caller passes WaitHandle.Handle: an event wrapped around that handle (not owning it) sets it.
        private EventWaitHandle Event(IntPtr handle)
        {
            EventWaitHandle e;
            if (!events.TryGetValue(handle, out e))
            {
                e = new EventWaitHandle(false, EventResetMode.AutoReset);
                SafeWaitHandle own = e.SafeWaitHandle;
                e.SafeWaitHandle = new SafeWaitHandle(handle, false);
                own.Dispose();
                events[handle] = e;
            }
            return e;
        }
    }

    public class Notify : IDisposable
    {
        private CaptureBuffer buffer;

        public Notify(CaptureBuffer buffer)
        {
            this.buffer = buffer;
        }

        /// <summary>
        /// The buffer signals each of the first count positions' events when capture passes its offset.
        /// </summary>
        public void SetNotificationPositions(BufferPositionNotify[] positions, int count)
        {
            buffer.SetNotifications(positions, count);
        }

        public void Dispose()
        {
            if (buffer != null)
            {
                buffer.SetNotifications(new BufferPositionNotify[0], 0);
                buffer = null;
            }
        }
    }
}
