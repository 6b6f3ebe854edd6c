// Stand-in for the network camera the viewer talks to: its HTTP settings API on 127.0.0.1 (GET
// /{Group}?version&sessionID&action, POST multipart upload with the action in a "QueryString" header), its
// MJPEG-over-HTTP stream (Camera.Mjpeg.cs) and its RTP talkback receiver (Camera.Rtp.cs). Settings are the
// XML documents of data/<dataSet>/<Group>.xml (falling back to data/default), kept in memory.
// Usage: mono CameraStandIn.exe <port> <sessionID> [dataSet]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace CameraStandIn
{
    public partial class Camera
    {
        #region Fields
        private delegate byte[] GroupHandler(Call call);

        /// <summary>
        /// One API request: the group (URL path), the action (URL or "QueryString" header), the query and
        /// the uploaded XML (POST only).
        /// </summary>
        private class Call
        {
            public string Group;
            public string Action;
            public NameValueCollection Query;
            public XmlDocument Body;
            public string ContentType = "text/xml";
        }

        private readonly Dictionary<string, GroupHandler> m_groups = new Dictionary<string, GroupHandler>();
        private readonly SortedDictionary<string, XmlDocument> m_documents = new SortedDictionary<string, XmlDocument>();
        private readonly object m_lock = new object();
        private HttpListener m_listener;
        private volatile bool m_running;
        #endregion

        #region Public
        public Camera(int port, string sessionId, string dataSet)
        {
            Port = port;
            MjpegPort = port + 1;
            RtpPort = 5432;
            SessionId = sessionId;
            DataSet = string.IsNullOrEmpty(dataSet) ? "default" : dataSet;
            RegisterGroups();
            LoadDataSet();
        }

        public int Port { get; private set; }
        /// <summary>The MJPEG stream is served on Port + 1 (a plain TCP listener, see Camera.Mjpeg.cs).</summary>
        public int MjpegPort { get; private set; }
        public int RtpPort { get; private set; }
        public string SessionId { get; private set; }
        public string DataSet { get; private set; }

        /// <summary>Names of the groups served, e.g. "StreamingSetting.xml".</summary>
        public string[] Groups
        {
            get { return m_groups.Keys.ToArray(); }
        }

        /// <summary>A copy of the document a group currently holds (what action=get returns), or null.</summary>
        public XmlDocument GetDocument(string group)
        {
            lock (m_lock)
            {
                XmlDocument document;
                return m_documents.TryGetValue(group, out document) ? (XmlDocument)document.Clone() : null;
            }
        }

        public void Start()
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            m_listener.Start();
            m_running = true;
            StartThread(ListenLoop);
            StartMjpeg();
            StartRtp();
            Log("listening on http://127.0.0.1:{0}/ (MJPEG tcp {1}, RTP udp {2}), session {3}, data set {4}", Port, MjpegPort, RtpPort, SessionId, DataSet);
        }

        public void Stop()
        {
            m_running = false;
            m_listener.Close();
            StopMjpeg();
            StopRtp();
            Log("stopped");
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: mono CameraStandIn.exe <port> <sessionID> [dataSet]");
                return 1;
            }
            Camera camera;
            try
            {
                camera = new Camera(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : "default");
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
            camera.Start();
            done.WaitOne();
            camera.Stop();
            return 0;
        }
        #endregion

        #region Data
        private void LoadDataSet()
        {
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            if (!Directory.Exists(Path.Combine(root, DataSet)))
            {
                throw new ArgumentException("unknown data set " + DataSet + " (no folder in " + root + ")");
            }
            XmlReaderSettings settings = new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true };
            foreach (string group in m_groups.Keys)
            {
                string path = Path.Combine(root, DataSet, group);
                if (!File.Exists(path))
                {
                    path = Path.Combine(root, "default", group);
                }
                if (File.Exists(path))
                {
                    XmlDocument document = new XmlDocument();
                    using (XmlReader reader = XmlReader.Create(path, settings))
                    {
                        document.Load(reader);
                    }
                    m_documents[group] = document;
                }
            }
        }

        /// <summary>The settings element of a DeviceInfo document (its first child other than version).</summary>
        private static XmlElement Payload(XmlDocument document)
        {
            return document == null || document.DocumentElement == null ? null
                : document.DocumentElement.SelectSingleNode("*[name()!='version' and name()!='ResponseStatus']") as XmlElement;
        }
        #endregion

        #region HTTP
        private void ListenLoop()
        {
            while (m_running)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(state => Handle((HttpListenerContext)state), context);
            }
        }

        /// <summary>
        /// Dispatch: the URL path names the group and m_groups maps it to its handler. Groups are added by
        /// one Register("Group.xml", handler) call each, in Camera.Groups.cs; groups of another family go in
        /// their own file implementing RegisterStorageGroups() (see there). A handler returns the reply body,
        /// or null for an action it does not know.
        /// </summary>
        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Call call = new Call { Group = request.Url.AbsolutePath.TrimStart('/'), Query = request.QueryString };
            call.Action = call.Query["action"];
            string session = call.Query["sessionID"] ?? request.Headers["sessionID"];
            string header = request.Headers["QueryString"];
            if (header != null && header.StartsWith("action="))
            {
                call.Action = header.Substring("action=".Length);
            }
            Log("{0} {1}{2}", request.HttpMethod, request.RawUrl, header != null ? " [QueryString: " + header + "]" : "");

            int statusCode = 200;
            byte[] reply;
            GroupHandler handler;
            try
            {
                if (session != SessionId)
                {
                    reply = Status(2, "Illegal Login");
                }
                else if (!m_groups.TryGetValue(call.Group, out handler))
                {
                    statusCode = 404;
                    reply = Status(4, "Invalid Operation");
                }
                else
                {
                    if (request.HttpMethod == "POST")
                    {
                        call.Body = ReadUpload(request);
                    }
                    lock (m_lock)
                    {
                        reply = handler(call) ?? Status(4, "Invalid Operation");
                    }
                }
            }
            catch (Exception e)
            {
                Log("  request failed: {0}", e.Message);
                reply = Status(5, "Invalid XML Content");
            }

            HttpListenerResponse response = context.Response;
            response.StatusCode = statusCode;
            response.StatusDescription = statusCode == 200 ? "OK" : "Not Found";
            response.ContentType = call.ContentType;
            response.ContentLength64 = reply.Length;
            response.OutputStream.Write(reply, 0, reply.Length);
            response.Close();
        }

        /// <summary>
        /// The XML of an upload: the part name="file" of a multipart/form-data body (WebClient.UploadFile),
        /// or the whole body when it is not multipart.
        /// </summary>
        private static XmlDocument ReadUpload(HttpListenerRequest request)
        {
            byte[] body;
            using (MemoryStream memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            int start = 0;
            int length = body.Length;
            string contentType = request.ContentType ?? "";
            int boundary = contentType.IndexOf("boundary=");
            if (boundary >= 0)
            {
                string text = Encoding.GetEncoding(28591).GetString(body);
                start = text.IndexOf("\r\n\r\n", text.IndexOf("name=\"file\"")) + 4;
                length = text.IndexOf("\r\n--" + contentType.Substring(boundary + 9).Trim('"'), start) - start;
            }
            XmlDocument document = new XmlDocument();
            document.Load(new MemoryStream(body, start, length));
            return document;
        }

        private byte[] Status(int code, string text)
        {
            if (code != 1)
            {
                Log("  status {0}: {1}", code, text);
            }
            return Encoding.UTF8.GetBytes("<DeviceInfo><ResponseStatus><statusCode>" + code + "</statusCode><statusString>" + text +
                "</statusString></ResponseStatus></DeviceInfo>");
        }

        private byte[] Ok()
        {
            return Status(1, "OK");
        }
        #endregion

        #region Helpers
        private void Log(string format, params object[] args)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [camera " + Port + "] " + string.Format(format, args));
        }

        private static void StartThread(ThreadStart start)
        {
            new Thread(start) { IsBackground = true }.Start();
        }
        #endregion
    }
}
