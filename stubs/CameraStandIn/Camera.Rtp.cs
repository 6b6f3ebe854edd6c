// Stand-in for the camera's talkback audio input: an RTP receiver on UDP 127.0.0.1:5432 that checks each
// packet's RTP header (version 2, a payload type outside the RTCP range) and counts packets and payload bytes.
using System;
using System.Net;
using System.Net.Sockets;

namespace CameraStandIn
{
    public partial class Camera
    {
        private UdpClient m_rtp;

        public long RtpPackets { get; private set; }
        public long RtpPayloadBytes { get; private set; }
        public long RtpInvalidPackets { get; private set; }
        public int RtpLastPayloadSize { get; private set; }
        /// <summary>Payload type of the last valid packet, -1 before any.</summary>
        public int RtpLastPayloadType { get; private set; } = -1;

        private void StartRtp()
        {
            try
            {
                m_rtp = new UdpClient(new IPEndPoint(IPAddress.Loopback, RtpPort));
            }
            catch (SocketException e)
            {
                Log("RTP receiver not started on udp {0}: {1}", RtpPort, e.Message);
                return;
            }
            StartThread(ReceiveRtp);
        }

        private void StopRtp()
        {
            if (m_rtp != null)
            {
                m_rtp.Close();
            }
        }

        private void ReceiveRtp()
        {
            IPEndPoint from = null;
            while (m_running)
            {
                byte[] packet;
                try
                {
                    packet = m_rtp.Receive(ref from);
                }
                catch (Exception)
                {
                    break;
                }
                int payload = RtpPayloadSize(packet);
                lock (m_lock)
                {
                    if (payload < 0)
                    {
                        RtpInvalidPackets++;
                        Log("RTP: invalid packet of {0} bytes from {1}", packet.Length, from);
                        continue;
                    }
                    RtpPackets++;
                    RtpPayloadBytes += payload;
                    RtpLastPayloadSize = payload;
                    RtpLastPayloadType = packet[1] & 0x7F;
                    if (RtpPackets == 1 || RtpPackets % 50 == 0)
                    {
                        Log("RTP: {0} packets, {1} payload bytes (last: type {2}, seq {3}, {4} bytes)", RtpPackets, RtpPayloadBytes,
                            RtpLastPayloadType, (packet[2] << 8) | packet[3], payload);
                    }
                }
            }
        }

        /// <summary>Payload size after header, CSRCs, extension and padding; -1 when not a valid RTP packet.</summary>
        private static int RtpPayloadSize(byte[] packet)
        {
            int type = packet.Length > 1 ? packet[1] & 0x7F : -1;
            if (packet.Length < 12 || packet[0] >> 6 != 2 || (type >= 72 && type <= 76))
            {
                return -1;
            }
            int header = 12 + 4 * (packet[0] & 0x0F);
            if ((packet[0] & 0x10) != 0 && packet.Length >= header + 4)
            {
                header += 4 + 4 * ((packet[header + 2] << 8) | packet[header + 3]);
            }
            int padding = (packet[0] & 0x20) != 0 ? packet[packet.Length - 1] : 0;
            int size = packet.Length - header - padding;
            return size >= 0 ? size : -1;
        }
    }
}
