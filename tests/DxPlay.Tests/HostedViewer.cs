using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using CameraStandIn;
using DxPlay;
using ViewerHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DxPlay.Tests
{
    /// <summary>
    /// A camera stand-in on a free loopback port and the host example's form showing a Viewer
    /// that streams from it, started as the host starts it.
    /// </summary>
    public sealed class HostedViewer : IDisposable
    {
        public const string SessionID = "TestSession";
        public readonly Camera Camera;
        public readonly HostForm Host;
        public readonly MessageBoxes Boxes = new MessageBoxes();

        public HostedViewer(string dataSet = "default", string sessionID = SessionID)
        {
            Camera = new Camera(FreePort(), SessionID, dataSet);
            Camera.Start();
            Host = new HostForm();
            Host.Show();
            Host.Start("http", "127.0.0.1", Camera.Port.ToString(), sessionID);
            Pump(300);
        }

        public Viewer Viewer
        {
            get { return Host.Viewer; }
        }

        /// <summary>
        /// Runs the message loop for a while, as the page's browser would.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Host.Close();
            Host.Dispose();
            Boxes.Dispose();
            Camera.Stop();
        }
    }
}
