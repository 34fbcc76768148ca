using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Xml.Serialization;

namespace LiveUpdate
{
    /// <summary>
    /// Asks the update server for its answer and downloads the setup file. Its events come back on
    /// the thread that started the request, the UI thread of the update window.
    /// </summary>
    public class LiveUpdateMgr
    {
        public delegate void LiveUpdateDoneHandler(object sender, bool exception, UpdateResponse response);

        private WebClient client;
        private UpdateResponse updateResponse;
        private string fileName;

        public UpdateResponse UpdateResponse
        {
            get { return updateResponse; }
        }

        /// <summary>
        /// Where the setup file is downloaded: its own file name in the temp folder.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// True while a request or download is under way.
        /// </summary>
        public bool IsBusy
        {
            get { return client != null; }
        }

        public void CheckUpdate(string url, LiveUpdateDoneHandler handler)
        {
            Abort();
            client = new WebClient();
            client.DownloadStringCompleted += delegate(object sender, DownloadStringCompletedEventArgs e)
            {
                if (sender != client)
                {
                    return;
                }
                client = null;
                UpdateResponse response = null;
                if (!e.Cancelled && e.Error == null)
                {
                    try
                    {
                        response = (UpdateResponse)new XmlSerializer(typeof(UpdateResponse)).Deserialize(new StringReader(e.Result));
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                if (response != null)
                {
                    updateResponse = response;
                }
                handler(this, response == null, response);
            };
            client.DownloadStringAsync(new Uri(url));
        }

        public void DownloadUpdateFile(DownloadProgressChangedEventHandler progress, AsyncCompletedEventHandler completed)
        {
            Abort();
            Uri uri = new Uri(updateResponse.ExeUrl);
            fileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(uri.LocalPath));
            client = new WebClient();
            client.DownloadProgressChanged += delegate(object sender, DownloadProgressChangedEventArgs e)
            {
                if (sender == client)
                {
                    progress(this, e);
                }
            };
            client.DownloadFileCompleted += delegate(object sender, AsyncCompletedEventArgs e)
            {
                if (sender == client)
                {
                    client = null;
                    completed(this, e);
                }
            };
            client.DownloadFileAsync(uri, fileName);
        }

        /// <summary>
        /// Cancels the request or download under way; its handlers are then no longer called.
        /// </summary>
        public void Abort()
        {
            WebClient current = client;
            client = null;
            if (current != null)
            {
                current.CancelAsync();
            }
        }
    }
}
