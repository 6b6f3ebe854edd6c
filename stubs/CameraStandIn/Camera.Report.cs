// Stand-in for the camera's settings report: CameraSetting.xml action=getSensorInformation streams a tar
// (ustar) holding one entry per settings document the camera holds now. CameraSetting.xml get/set are plain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace CameraStandIn
{
    public partial class Camera
    {
        private byte[] CameraSetting(Call call)
        {
            if (call.Action != "getSensorInformation")
            {
                return GetSet()(call);
            }
            call.ContentType = "application/x-tar";
            using (MemoryStream tar = new MemoryStream())
            {
                foreach (KeyValuePair<string, XmlDocument> document in m_documents)
                {
                    byte[] data = Encoding.UTF8.GetBytes(document.Value.OuterXml);
                    byte[] header = TarHeader(document.Key, data.Length);
                    tar.Write(header, 0, header.Length);
                    tar.Write(data, 0, data.Length);
                    tar.Write(new byte[(512 - data.Length % 512) % 512], 0, (512 - data.Length % 512) % 512);
                }
                tar.Write(new byte[1024], 0, 1024);
                Log("  settings report: {0} entries, {1} bytes", m_documents.Count, tar.Length);
                return tar.ToArray();
            }
        }

        /// <summary>A ustar header for a regular file: octal numeric fields, checksum over the header.</summary>
        private static byte[] TarHeader(string name, int size)
        {
            byte[] header = new byte[512];
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            Put(header, 0, name);
            Put(header, 100, "0000644");
            Put(header, 108, "0000000");
            Put(header, 116, "0000000");
            Put(header, 124, Convert.ToString(size, 8).PadLeft(11, '0'));
            Put(header, 136, Convert.ToString(now, 8).PadLeft(11, '0'));
            Put(header, 148, "        ");
            Put(header, 156, "0");
            Put(header, 257, "ustar");
            Put(header, 263, "00");
            Put(header, 265, "camera");
            Put(header, 297, "camera");
            int sum = 0;
            foreach (byte b in header)
            {
                sum += b;
            }
            Put(header, 148, Convert.ToString(sum, 8).PadLeft(6, '0') + "\0 ");
            return header;
        }

        private static void Put(byte[] header, int offset, string text)
        {
            Encoding.ASCII.GetBytes(text, 0, text.Length, header, offset);
        }
    }
}
