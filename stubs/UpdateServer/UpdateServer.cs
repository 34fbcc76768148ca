// Stand-in for the maker's update server, on HttpListener at http://localhost:PORT/.
// Usage: UpdateServer.exe PORT RELEASES.xml
//   /update?product=..&version=..&email=..  the releases newer than version, as an UpdateResponse
//   /files/NAME                             a release's setup file
//   /buy                                    the buy page
// The release data is an XML file: <Releases><Release Version="1.1.0.0" Setup="path">notes
// html</Release>...</Releases>; Setup, relative to that file's folder, is left out for a release
// that is to be bought. Registration keys come from the maker's licence service, which this
// stand-in refuses: RegKeyCode and Confirm stay empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using LiveUpdate;

namespace UpdateServer
{
    public class Release
    {
        public Version Version;
        public string NotesHtml;
        public string SetupFile;
    }

    public class UpdateServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;
        private readonly List<Release> releases;

        public UpdateServer(int port, string releasesFile)
        {
            baseUrl = string.Format("http://localhost:{0}/", port);
            string folder = Path.GetDirectoryName(Path.GetFullPath(releasesFile));
            releases = XDocument.Load(releasesFile).Root.Elements("Release").Select(e => new Release
            {
                Version = new Version((string)e.Attribute("Version")),
                NotesHtml = e.Value.Trim(),
                SetupFile = e.Attribute("Setup") == null ? null : Path.GetFullPath(Path.Combine(folder, (string)e.Attribute("Setup")))
            }).ToList();
            listener.Prefixes.Add(baseUrl);
        }

        public static void Main(string[] args)
        {
            UpdateServer server = new UpdateServer(int.Parse(args[0]), args[1]);
            server.Start();
            Console.WriteLine("Update server on " + server.baseUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                Release file = releases.FirstOrDefault(r => r.SetupFile != null && path == "/files/" + Path.GetFileName(r.SetupFile));
                if (path == "/update")
                {
                    Send(response, "text/xml", UpdateXml(context.Request.QueryString["version"]));
                }
                else if (path == "/buy")
                {
                    Send(response, "text/html", Encoding.UTF8.GetBytes("<html><body><h1>Buy</h1><p>This version is to be bought.</p></body></html>"));
                }
                else if (file != null && File.Exists(file.SetupFile))
                {
                    Send(response, "application/octet-stream", File.ReadAllBytes(file.SetupFile));
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                response.StatusCode = 400;
            }
            response.Close();
        }

        private static void Send(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// The releases newer than the version asked for, newest first.
        /// </summary>
        private byte[] UpdateXml(string version)
        {
            Version asked = new Version(version);
            List<Release> newer = releases.Where(r => r.Version > asked).OrderByDescending(r => r.Version).ToList();
            UpdateResponse answer = new UpdateResponse();
            foreach (Release r in newer)
            {
                answer.VersionList.Add(r.Version.ToString());
                answer.WhatsNewHtml += string.Format("<h4>{0}</h4>{1}", r.Version, r.NotesHtml);
            }
            if (newer.Count > 0)
            {
                answer.NewestVersion = newer[0].Version.ToString();
                if (newer[0].SetupFile != null)
                {
                    answer.ExeUrl = baseUrl + "files/" + Path.GetFileName(newer[0].SetupFile);
                }
                else
                {
                    answer.BuyUrl = baseUrl + "buy";
                }
            }
            MemoryStream stream = new MemoryStream();
            new XmlSerializer(typeof(UpdateResponse)).Serialize(stream, answer);
            return stream.ToArray();
        }
    }
}
