using System;
using System.Net;
using System.Net.Sockets;

namespace DxPlay
{
    /// <summary>
    /// Sends captured PCM to the camera as RTP over UDP: a 12-byte RTP header (version 2,
    /// dynamic payload type 96) then the samples, one packet per buffer.
    /// </summary>
    internal class RTPController
    {
        private const byte RTP_VERSION = 0x80;
        private const byte PAYLOAD_TYPE_PCM = 96;

        private UdpClient m_udpClient;
        private ushort m_sequenceNumber;
        private uint m_timestamp;
        private uint m_ssrc = (uint)new Random().Next();

        public void Open(string ip, string port)
        {
            DebugLog.generateLog("RTPController::Open()", ip + ":" + port);
            m_udpClient = new UdpClient(ip.Trim('[', ']'), int.Parse(port));
        }

        public void SendPCMRTP(byte[] pcm)
        {
            if (m_udpClient == null || pcm == null)
            {
                return;
            }
            byte[] packet = new byte[12 + pcm.Length];
            packet[0] = RTP_VERSION;
            packet[1] = PAYLOAD_TYPE_PCM;
            writeBigEndian(packet, 2, m_sequenceNumber++, 2);
            writeBigEndian(packet, 4, m_timestamp, 4);
            writeBigEndian(packet, 8, m_ssrc, 4);
            Buffer.BlockCopy(pcm, 0, packet, 12, pcm.Length);
            // 16-bit samples: the timestamp advances by the samples in this packet.
            m_timestamp += (uint)(pcm.Length / 2);
            m_udpClient.Send(packet, packet.Length);
        }

        public void Close()
        {
            DebugLog.generateLog("RTPController::Close()", "");
            if (m_udpClient != null)
            {
                m_udpClient.Close();
                m_udpClient = null;
            }
        }

        private static void writeBigEndian(byte[] buffer, int offset, uint value, int length)
        {
            for (int i = length - 1; i >= 0; i--)
            {
                buffer[offset + i] = (byte)(value & 0xFF);
                value >>= 8;
            }
        }
    }
}
