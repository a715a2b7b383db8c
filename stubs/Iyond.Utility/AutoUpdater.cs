// Stand-in for Iyond.Utility.AutoUpdater (an outside updater library that no registry serves).
// Update() reads the update site's address from Http_PHOST.config in the current folder, fetches
// the update list there (UpdateList.xml) and downloads each listed file that is missing or older
// than the time the list gives. A site that cannot be reached raises WebException.
using System;
using System.IO;
using System.Net;
using System.Xml;

namespace Iyond.Utility
{
    public class AutoUpdater
    {
        public void Update()
        {
            XmlDocument config = new XmlDocument();
            config.Load("Http_PHOST.config");
            string url = config.SelectSingleNode("config/url").InnerText.Trim().TrimEnd('/') + "/";
            using (WebClient client = new WebClient())
            {
                XmlDocument list = new XmlDocument();
                list.LoadXml(client.DownloadString(url + "UpdateList.xml"));
                foreach (XmlElement file in list.SelectNodes("files/file"))
                {
                    string name = file.GetAttribute("name");
                    DateTime time = DateTime.Parse(file.GetAttribute("time"), null, System.Globalization.DateTimeStyles.AdjustToUniversal);
                    if (File.Exists(name) && File.GetLastWriteTimeUtc(name) >= time)
                        continue;
                    client.DownloadFile(url + name, name);
                    File.SetLastWriteTimeUtc(name, time);
                }
            }
        }
    }
}
