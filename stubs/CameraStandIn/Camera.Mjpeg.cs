// Stand-in for the camera's MJPEG-over-HTTP stream: raw "GET /StreamingSetting?version&sessionID
// &action=getHTTPStream&channelID&channelName HTTP/1.1" with no Host header (HttpListener refuses that, so this
// is a plain TCP listener on MjpegPort), answered by blank JPEG frames at the channel's resolution, each part
// CRLF "--jpeg_boundary" CRLF + headers ending in Content-Length (the client reads the 15 boundary bytes, then
// headers up to the blank line), a few per second until the client disconnects.
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace CameraStandIn
{
    public partial class Camera
    {
        private TcpListener m_mjpegListener;
        private int m_mjpegFrames;

        /// <summary>JPEG frames sent so far, over all MJPEG clients.</summary>
        public int MjpegFramesSent
        {
            get { return m_mjpegFrames; }
        }

        private void StartMjpeg()
        {
            m_mjpegListener = new TcpListener(IPAddress.Loopback, MjpegPort);
            m_mjpegListener.Start();
            StartThread(() =>
            {
                while (m_running)
                {
                    TcpClient client;
                    try
                    {
                        client = m_mjpegListener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    StartThread(() => ServeMjpeg(client));
                }
            });
        }

        private void StopMjpeg()
        {
            m_mjpegListener.Stop();
        }

        private void ServeMjpeg(TcpClient client)
        {
            int frames = 0;
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string line = ReadRequestLine(stream);
                    Log("MJPEG {0}", line);
                    string[] parts = line.Split(' ');
                    string target = parts.Length > 1 ? parts[1] : "";
                    NameValueCollection query = new NameValueCollection();
                    foreach (string pair in target.Substring(target.IndexOf('?') + 1).Split('&'))
                    {
                        query[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
                    }
                    XmlNode channel = null;
                    int channelId;
                    lock (m_lock)
                    {
                        if (int.TryParse(query["channelID"], out channelId))
                        {
                            channel = m_documents["StreamingSetting.xml"].SelectSingleNode("//StreamingChannelEntry[channelID='" + channelId + "']");
                        }
                    }
                    byte[] failure = query["sessionID"] != SessionId ? Status(2, "Illegal Login")
                        : !target.StartsWith("/StreamingSetting?") || query["action"] != "getHTTPStream" ? Status(4, "Invalid Operation")
                        : channel == null ? Status(5, "Invalid Channel") : null;
                    if (failure != null)
                    {
                        Write(stream, "HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: " + failure.Length + "\r\n\r\n");
                        stream.Write(failure, 0, failure.Length);
                        return;
                    }
                    int width = int.Parse(channel.SelectSingleNode("VideoSetting/videoResolutionWidth").InnerText);
                    int height = int.Parse(channel.SelectSingleNode("VideoSetting/videoResolutionHeight").InnerText);
                    int rate = Math.Max(1, Math.Min(5, int.Parse(channel.SelectSingleNode("VideoSetting/maxFrameRate").InnerText)));
                    byte[] jpeg = BlankJpeg(width, height);
                    Log("MJPEG channel {0}: {1}x{2} at {3} frames/s, {4} bytes a frame", channelId, width, height, rate, jpeg.Length);
                    Write(stream, "HTTP/1.1 200 OK\r\nContent-Type: multipart/x-mixed-replace; boundary=jpeg_boundary\r\n\r\n");
                    while (m_running)
                    {
                        Write(stream, "\r\n--jpeg_boundary\r\nContent-Type: image/jpeg\r\nContent-Length: " + jpeg.Length + "\r\n\r\n");
                        stream.Write(jpeg, 0, jpeg.Length);
                        frames++;
                        Interlocked.Increment(ref m_mjpegFrames);
                        Thread.Sleep(1000 / rate);
                    }
                }
                catch (IOException)
                {
                }
            }
            Log("MJPEG client closed after {0} frames", frames);
        }

        /// <summary>Reads the request head up to the blank line and returns its first line.</summary>
        private static string ReadRequestLine(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            int value;
            while ((value = stream.ReadByte()) >= 0 && head.Length < 4096)
            {
                head.Append((char)value);
                if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
                {
                    break;
                }
            }
            return head.ToString().Split('\r')[0];
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static byte[] BlankJpeg(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (MemoryStream jpeg = new MemoryStream())
            {
                graphics.Clear(Color.Gray);
                bitmap.Save(jpeg, ImageFormat.Jpeg);
                return jpeg.ToArray();
            }
        }
    }
}
