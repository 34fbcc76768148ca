using System.Collections.Generic;

namespace LiveUpdate
{
    /// <summary>
    /// The update server's answer, read from XML with root &lt;UpdateResponse&gt; and one element a
    /// member.
    /// </summary>
    public class UpdateResponse
    {
        public string NewestVersion;
        public string ExeUrl;
        public string BuyUrl;
        public string RegKeyCode;
        public string Confirm;
        public string WhatsNewHtml;
        /// <summary>
        /// The versions newer than the one asked for.
        /// </summary>
        public List<string> VersionList = new List<string>();
    }
}
