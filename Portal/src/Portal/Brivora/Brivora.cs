using System;
using System.Configuration;
using System.IO;
using System.Net;

namespace Portal.Brivora
{
    /// <summary>
    /// The helpers of BaseBrivora, and the download of the program's files from the update site.
    /// </summary>
    public class Brivora : BaseBrivora.BaseBrivora
    {
        /// <summary>
        /// Fetches fileName from the update site (appSettings UpdateUrl) into the program folder, or
        /// into its subfolder path. A site that cannot be reached raises WebException.
        /// </summary>
        public static void Download(string fileName, string path)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(ConfigurationManager.AppSettings["UpdateUrl"].TrimEnd('/') + "/" + fileName, Path.Combine(folder, fileName));
            }
        }
    }
}
