//using "System" namespace for classes: Byte, Char, Int32, Boolean, Exception, PlatformNotSupportedException,Array,Convert
using System;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;

using System.Drawing; // for Bitmap
using System.IO;      // for Stream, BufferedStream, MemoryStream
using System.Net.Security;  // for SslStream, RemoteCertificateValidationCallback
using System.Windows.Forms; // for MessageBox
using System.Security.Cryptography.X509Certificates; // for X509Certificate, X509Chain

namespace DxPlay.Business
{
    public class MjpegHttpClient : IDisposable
    {
        private const int bufStreamSize = 100000; // 100KB

        private bool SSLEnabled = false;
        private string srvIP;
        private int srvPort;
        private string REQUEST_TEMPLATE;

        private SslStream sslStream = null;
        private NetworkStream networkStream = null;
        private BufferedStream bufStream = null;

        // constructor
        public MjpegHttpClient(string serverIP, int serverPort,string version, string sessionID, string channelID, string channelName)
        {
            srvIP = serverIP;
            srvPort = serverPort;
            REQUEST_TEMPLATE = "GET /StreamingSetting?" +
                                "version=" + Uri.EscapeDataString(version) + 
                                "&sessionID=" + Uri.EscapeDataString(sessionID) +
                                "&action=getHTTPStream" + 
                                "&channelID=" + Uri.EscapeDataString(channelID) +
                                "&channelName=" + Uri.EscapeDataString(channelName) + 
                                " HTTP/1.1\r\n\r\n";
        }

        public Stream TCPConnect(bool sslValue)
        {
            bool successConnection = false;
            SSLEnabled = sslValue;

            TcpClient client;
            byte[] bufRequestTemplet = Encoding.ASCII.GetBytes(REQUEST_TEMPLATE);

            try
            {
                client = new TcpClient(srvIP, srvPort);
            }
            catch (SocketException e)
            {
                MessageBox.Show(e.Message, "Error");
                return null;
            }

            try
            {
                if (SSLEnabled)
                {
                    sslStream = new SslStream(client.GetStream(), false,
                                new RemoteCertificateValidationCallback(ValidateServerCertificate),
                                (LocalCertificateSelectionCallback)null);
                    sslStream.AuthenticateAsClient(srvIP);

                    // print secure stream infomation
                    if (sslStream.IsAuthenticated)
                    {
                        Console.WriteLine("IsAuthenticated: {0}", sslStream.IsAuthenticated);
                        Console.WriteLine("IsMutuallyAuthenticated: {0}", sslStream.IsMutuallyAuthenticated);
                        Console.WriteLine("IsEncrypted: {0}", sslStream.IsEncrypted);
                        Console.WriteLine("IsSigned: {0}", sslStream.IsSigned);
                        Console.WriteLine("IsServer: {0}", sslStream.IsServer);
                    }

                    sslStream.Write(bufRequestTemplet, 0, bufRequestTemplet.Length);

                    byte[] resposeHTTPHeader = readHTTPResponseHeader(sslStream);
                    if (resposeHTTPHeader == null)
                    {
                        MessageBox.Show("Error read HTTPResponseHeader", "Error");
                        sslStream.Close();
                        return null;
                    }
                    successConnection = true;
                    return sslStream;
                }
                else
                {
                    networkStream = client.GetStream();
                    bufStream = new BufferedStream(networkStream, bufStreamSize);

                    bufStream.Write(bufRequestTemplet, 0, bufRequestTemplet.Length);

                    byte[] resposeHTTPHeader = readHTTPResponseHeader(bufStream);
                    if (resposeHTTPHeader == null)
                    {
                        MessageBox.Show("Error read HTTPResponseHeader", "Error");
                        bufStream.Close();
                        return null;
                    }
                    successConnection = true;
                    return bufStream;
                }
            }
            catch (SocketException e)
            {
                MessageBox.Show(e.Message, "Error");
            }
            catch (ArgumentNullException e)
            {
                MessageBox.Show(e.Message, "Error");
            }
            catch (ArgumentOutOfRangeException e)
            {
                MessageBox.Show(e.Message, "Error");
            }
            catch (System.IO.IOException e)
            {
                MessageBox.Show(e.Message, "Error");
            }
            catch (AuthenticationException e)
            {
                MessageBox.Show(e.Message, "Error");
            }
            finally
            {
                if (!successConnection)
                {
                    if (sslStream != null)
                        sslStream.Close();
                    if (networkStream != null)
                        bufStream.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// display decoded JPEG images
        /// </summary>
        public Bitmap displayJPEG(Stream stream)
        {
            if (readMJPEGBoundary(stream) != 0)
            {
                return null;
            }

            int dataLength = readJPEGContentLength(stream);
            if (dataLength < 0)
            {
                return null;
            }

            // read image data
            byte[] JPEGData = readJPEGData(stream, dataLength);
            if (JPEGData == null)
            {
                return null;
            }

            // convert byte[] to bitmap image
            Bitmap bmIMAGE = (Bitmap)System.Drawing.Image.FromStream(new MemoryStream(JPEGData, 0, JPEGData.Length));
            return bmIMAGE;
        }

        #region private methods

        /// <summary>
        /// read HTTP response header and return it as byte[]
        /// </summary>
        private byte[] readHTTPResponseHeader(Stream stream)
        {
            byte[] buffer = new byte[1024];
            byte[] response;
            try
            {
                // find command terminator: [CRLF][CRLF]
                int i = 0;
                for (; i < 1024; i++)
                {
                    buffer[i] = (byte)stream.ReadByte();
                    if (i >= 3 && buffer[i].Equals(0x0A) && buffer[i - 1].Equals(0x0D) &&
                        buffer[i - 2].Equals(0x0A) && buffer[i - 3].Equals(0x0D))
                    {
                        break;
                    }
                }
                response = new Byte[i + 1];
                Array.Copy(buffer, response, i + 1);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error");
                return null;
            }

            return response;
        }

        private int readMJPEGBoundary(Stream stream)
        {
            string BOUNDARY_STR = "--jpeg_boundary";
            int stringLen = BOUNDARY_STR.Length;
            byte[] mjpegBoundary = new byte[stringLen];

            try
            {
                stream.Read(mjpegBoundary, 0, mjpegBoundary.Length);
                String str = Encoding.ASCII.GetString(mjpegBoundary, 0, mjpegBoundary.Length);
                #if DEBUG
                    Console.Write(str);
                #endif
            }
            catch (IOException e)
            {
                MessageBox.Show(e.Message, "Error");
                Console.WriteLine("readMJPEGBoundary error: The underlying Socket is closed");
                return -1;
            }
            catch (ObjectDisposedException e)
            {
                MessageBox.Show(e.Message, "Error");
                Console.WriteLine("readMJPEGBoundary error: The stream object has been closed");
                return -1;
            }

            return 0;
        }

        private int readJPEGContentLength(Stream stream)
        {
            int contentLength;
            byte[] response = readHTTPResponseHeader(stream);
            if (response == null)
            {
                Console.WriteLine("Error read HTTPResponseHeader.");
                return -1;
            }

            byte[] contentLen = new byte[32];
            int i = 0;
            int j;
            for (j = response.Length - 5; j >= 0; j--)
            {
                if (response[j] == 0x20)
                {
                    // found "Content-Length:[space]" string
                    break;
                }
                contentLen[i] = response[j];
                i++;
            }

            // convert contentLen byte array to content length indicate in Int32
            byte[] contentLength_ = new byte[i];
            Array.Copy(contentLen, contentLength_, i);
            Array.Reverse(contentLength_);
            string jpegConent = Encoding.ASCII.GetString(contentLength_, 0, contentLength_.Length);
            contentLength = Convert.ToInt32(jpegConent);
            return contentLength;
        }

        private byte[] readJPEGData(Stream stream, int dataLength)
        {
            byte[] readBuf = new byte[Math.Min(dataLength, bufStreamSize)];
            int bufReadByte = 0;

            try
            {
                using (MemoryStream JPEGBuf = new MemoryStream())
                {
                    int sizeData;
                    while (bufReadByte < dataLength &&
                           (sizeData = stream.Read(readBuf, 0, Math.Min(readBuf.Length, dataLength - bufReadByte))) > 0)
                    {
                        JPEGBuf.Write(readBuf, 0, sizeData);
                        bufReadByte = bufReadByte + sizeData;
                    }
                    return bufReadByte < dataLength ? null : JPEGBuf.ToArray();
                }
            }
            catch (IOException e)
            {
                MessageBox.Show(e.Message, "Error");
                Console.WriteLine("readJPEGData error: The underlying Socket is closed");
                return null;
            }
            catch (ObjectDisposedException e)
            {
                MessageBox.Show(e.Message, "Error");
                Console.WriteLine("readJPEGData error: The stream object has been closed");
                return null;
            }
        }

        // The following method is invoked by the RemoteCertificateValidationDelegate.
        private static bool ValidateServerCertificate(
              object sender,
              X509Certificate certificate,
              X509Chain chain,
              SslPolicyErrors sslPolicyErrors)
        {
            Console.WriteLine("Server Certificate Issued To: {0}", certificate.Subject);
            Console.WriteLine("Server Certificate Issued By: {0}", certificate.Issuer);

            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                Console.WriteLine("Server Certificate Validation Error");
                Console.WriteLine(sslPolicyErrors.ToString());
                DialogResult res = MessageBox.Show("The remote certificate is invalid according to the validation procedure.\n Do you like to continue anyway?",
                        "Server Authentication Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (res == DialogResult.Yes)
                    return true;
                else if (res == DialogResult.No)
                    return false;
            }
            else
            {
                Console.WriteLine("No Certificate Validation Errors");
                return true;
            }
            return false;
        }

        #endregion




        #region IDisposable Members

        public void Dispose()
        {
            if (sslStream != null)
            {
                sslStream.Close();
            }
            if (networkStream != null)
            {
                networkStream.Close();
            }
            if (bufStream != null)
            {
                bufStream.Close();
            }
        }

        #endregion
    }
}
