/*
 * Runs an HTTP session against a web portal. HomePage and GetAddPage send a GET and report whether
 * the reply page holds a marked form block. Loagin, Save and Upload POST a UTF-8 body and read
 * values out of the reply text. All requests made by one instance use the same cookie container,
 * so each call carries the cookies received by earlier calls. The private scanners find a marker
 * in the page text, then either cut out a block up to an end marker or copy a short run of
 * characters that sits after the marker.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Net;
using System.Windows.Forms;

namespace Portal
{
    /// <summary>
    /// Every request shares one cookie container, so the session cookies set by Loagin are sent
    /// again by HomePage, GetAddPage, Save and Upload on the same instance.
    /// </summary>
    public class WebHelper
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so a new WebHelper starts with no
        /// cookies and a session lasts only as long as its instance.
        /// </summary>
        private CookieContainer cookieContainer;

        /// <summary>
        /// Holds the message of the last exception caught by Loagin, Save or Upload. Each of these
        /// clears it on entry, so it is empty after a call that did not throw. HomePage and
        /// GetAddPage neither clear nor set it, so an older message survives those calls.
        /// </summary>
        private string errMsg;

        #region construct
        public WebHelper()
        {
            this.errMsg = string.Empty;
            this.cookieContainer = new CookieContainer();
        }
        #endregion

        /// <summary>
        /// Before any POST call this returns the empty string set by the constructor. After a POST
        /// call it returns that call's exception message, or empty if nothing was thrown.
        /// </summary>
        public string GetErrorMessage()
        {
            return this.errMsg;
        }

        /// <summary>
        /// Returns null when either marker is missing. A null content throws from IndexOf, and so
        /// does an end marker closer than 7 characters to the end of the text. For example, a
        /// 405-character page with end=400 asks for a block that ends at 407, and Substring throws.
        /// Loagin and HomePage both catch these exceptions.
        /// </summary>
        private static string getFormLogin(string content)
        {
            int start = content.IndexOf(e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9034));
            string result;
            if (start < 0)
            {
                result = null;
            }
            else
            {
                int end = content.IndexOf(e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9076), start);
                if (end < 0)
                {
                    result = null;
                }
                else
                {
                    // The end marker is searched from start, so one earlier in the page is passed
                    // over. Example: start=100 and end=400 give Substring(100, 307), which runs
                    // through the 7 characters that begin at end.
                    result = content.Substring(start, end + 7 - start);
                }
            }
            return result;
        }

        /// <summary>
        /// Same cut as getFormLogin, using its own start marker and an end marker that getFormXml
        /// shares. GetAddPage and getServiceUploadFromResponse call it.
        /// </summary>
        private static string getFormAddPage(string content)
        {
            int start = content.IndexOf(e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9094));
            string result;
            if (start < 0)
            {
                result = null;
            }
            else
            {
                int end = content.IndexOf(e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9134), start);
                if (end < 0)
                {
                    result = null;
                }
                else
                {
                    result = content.Substring(start, end + 7 - start);
                }
            }
            return result;
        }

        /// <summary>
        /// Cuts the same kind of block as getFormAddPage and parses it. It returns null only when a
        /// marker is missing, and throws when the block cannot be parsed.
        /// </summary>
        private static XmlDocument getFormXml(string content)
        {
            int start = content.IndexOf(e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9152));
            XmlDocument result;
            if (start < 0)
            {
                result = null;
            }
            else
            {
                // This uses the same end marker as getFormAddPage. Only the start marker differs.
                int end = content.IndexOf(e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9134), start);
                if (end < 0)
                {
                    result = null;
                }
                else
                {
                    string text = content.Substring(start, end + 7 - start);
                    XmlDocument xmlDocument = new XmlDocument();
                    // LoadXml throws on text that is not well-formed XML, and nothing here catches
                    // it.
                    xmlDocument.LoadXml(text);
                    result = xmlDocument;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when the marker is absent. It returns an empty string when the first
        /// character it reads is the terminator. Save and Upload treat both results as "no id".
        /// </summary>
        private static string getId(string content)
        {
            int start = content.IndexOf(e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9184));
            string result;
            if (start < 0)
            {
                result = null;
            }
            else
            {
                string text = "";
                // This reads at most 18 characters, beginning 17 past the marker's start, and
                // stops early at the terminator. Example: with the marker at 50 it reads from 67
                // up to 84. If the page ends first, Substring throws. Save and Upload catch that
                // and return an empty string.
                for (int i = 0; i < 18; i++)
                {
                    string ch = content.Substring(start + 17 + i, 1);
                    // The terminator stops the scan and is not added to the result.
                    if (ch == e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(4598))
                    {
                        break;
                    }
                    text += ch;
                }
                result = text;
            }
            return result;
        }

        /// <summary>
        /// Save is the only caller shown. It appends this result after the id, so a null here
        /// leaves just the separator at the end.
        /// </summary>
        private static string getSignTime(string content)
        {
            int start = content.IndexOf(e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9222));
            string result;
            if (start < 0)
            {
                result = null;
            }
            else
            {
                string text = "";
                // Same scan as getId: at most 15 characters, starting 23 past the marker.
                for (int i = 0; i < 15; i++)
                {
                    // Reading past the end of the page throws here too, and Save catches that as a
                    // failed save.
                    string ch = content.Substring(start + 23 + i, 1);
                    if (ch == e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(4598))
                    {
                        break;
                    }
                    text += ch;
                }
                result = text;
            }
            return result;
        }

        /// <summary>
        /// Returns null without its marker. Otherwise it returns up to 17 characters taken from 23
        /// past the marker, cut short by the same terminator that getId uses.
        /// </summary>
        private static string getCode(string content)
        {
            int start = content.IndexOf(e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9272));
            string result;
            if (start < 0)
            {
                result = null;
            }
            else
            {
                string text = "";
                // At most 17 characters, starting 23 past the marker.
                for (int i = 0; i < 17; i++)
                {
                    string ch = content.Substring(start + 23 + i, 1);
                    if (ch == e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(4598))
                    {
                        break;
                    }
                    text += ch;
                }
                result = text;
            }
            return result;
        }

        /// <summary>
        /// Same scan shape as getCode with a different marker and an offset of 27. It throws if the
        /// page ends within the read window.
        /// </summary>
        private static string getFileType(string content)
        {
            int start = content.IndexOf(e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9322));
            string result;
            if (start < 0)
            {
                result = null;
            }
            else
            {
                string text = "";
                // At most 17 characters, starting 27 past the marker.
                for (int i = 0; i < 17; i++)
                {
                    string ch = content.Substring(start + 27 + i, 1);
                    if (ch == e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(4598))
                    {
                        break;
                    }
                    text += ch;
                }
                result = text;
            }
            return result;
        }

        /// <summary>
        /// Returns true when the reply lacks the login form block. If the server sends the login
        /// page back, the marker is found and the result is false. Any exception, including a
        /// failed HTTP status, sets errMsg and gives false.
        /// </summary>
        public bool Loagin(string url, string data)
        {
            bool result;
            try
            {
                this.errMsg = string.Empty;
                // data is sent byte for byte as given. The caller must already have encoded it in
                // the format the ContentType value expects.
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.CookieContainer = this.cookieContainer;
                // With redirects off, a 3xx reply comes back as the response and its body is read.
                // Cookies it sets still go into the shared container.
                httpWebRequest.AllowAutoRedirect = false;
                httpWebRequest.ContentType = e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9380);
                // The length must be the UTF-8 byte count, not data.Length. For example, "é" is 1
                // character but 2 bytes.
                httpWebRequest.ContentLength = bytes.Length;
                httpWebRequest.Method = e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9450);
                // The whole body must be written before GetResponse is called, because
                // ContentLength was fixed to this many bytes.
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
                // For a 4xx or 5xx status, GetResponse throws a WebException, which lands in the
                // catch below. A 3xx reply does not throw here, because redirects are off.
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                // The cookies set by the server are already in the container. This line only
                // copies them onto the response object.
                httpWebResponse.Cookies = httpWebRequest.CookieContainer.GetCookies(httpWebRequest.RequestUri);
                // null (no markers) and "" both count as success, because IsNullOrEmpty treats
                // them alike.
                result = string.IsNullOrEmpty(this.getLoginFromResponse(httpWebResponse));
            }
            catch (Exception ex)
            {
                this.errMsg = ex.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// On success this returns the id, then the separator, then the sign time, all read from
        /// the reply. It returns an empty string when the reply is empty, has no id, or any step
        /// throws.
        /// </summary>
        public string Save(string url, string data)
        {
            string text = "";
            try
            {
                this.errMsg = string.Empty;
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.CookieContainer = this.cookieContainer;
                httpWebRequest.AllowAutoRedirect = false;
                httpWebRequest.ContentType = e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9380);
                httpWebRequest.ContentLength = bytes.Length;
                httpWebRequest.Method = e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9450);
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                httpWebResponse.Cookies = httpWebRequest.CookieContainer.GetCookies(httpWebRequest.RequestUri);
                // The body is always decoded as UTF-8, whatever charset the reply declares.
                string fromResponse = this.getFromResponse(httpWebResponse);
                if (!string.IsNullOrEmpty(fromResponse))
                {
                    // If the id comes back null or empty, text keeps its initial "" and the sign
                    // time is never read.
                    string id = WebHelper.getId(fromResponse);
                    if (!string.IsNullOrEmpty(id))
                    {
                        // If the sign-time marker is missing, getSignTime returns null.
                        // Concatenation treats null as empty, so the result ends with the
                        // separator.
                        text = id + e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9462) + WebHelper.getSignTime(fromResponse);
                    }
                }
            }
            catch (Exception ex)
            {
                this.errMsg = ex.Message;
                text = "";
            }
            return text;
        }

        /// <summary>
        /// Same request as Save, but the result is only the id read from the reply. It is "" on an
        /// empty reply or an exception.
        /// </summary>
        public string Upload(string url, string data)
        {
            string text = "";
            try
            {
                this.errMsg = string.Empty;
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.CookieContainer = this.cookieContainer;
                httpWebRequest.AllowAutoRedirect = false;
                httpWebRequest.ContentType = e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9380);
                httpWebRequest.ContentLength = bytes.Length;
                httpWebRequest.Method = e5d1OZESgxkHKTAiuF.eqqrt5LE3cVaS2s6Kr.e8Z2cyNK3(9450);
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                httpWebResponse.Cookies = httpWebRequest.CookieContainer.GetCookies(httpWebRequest.RequestUri);
                string fromResponse = this.getFromResponse(httpWebResponse);
                if (!string.IsNullOrEmpty(fromResponse))
                {
                    // getId returns null when its marker is absent, so Upload can return null here
                    // as well as an empty string.
                    text = WebHelper.getId(fromResponse);
                }
            }
            catch (Exception ex)
            {
                this.errMsg = ex.Message;
                text = "";
            }
            return text;
        }

        /// <summary>
        /// Reads the whole reply body and disposes the stream. It returns the login form block, or
        /// null if that block is not present.
        /// </summary>
        private string getLoginFromResponse(HttpWebResponse resp)
        {
            string content = null;
            using (Stream responseStream = resp.GetResponseStream())
            {
                using (TextReader textReader = new StreamReader(responseStream, Encoding.UTF8))
                {
                    content = textReader.ReadToEnd();
                    textReader.Close();
                }
                responseStream.Close();
            }
            return WebHelper.getFormLogin(content);
        }

        /// <summary>
        /// Reads the whole body like getLoginFromResponse, but returns the add-page block instead.
        /// Its result depends only on the body text.
        /// </summary>
        private string getServiceUploadFromResponse(HttpWebResponse resp, int flag)
        {
            string content = null;
            using (Stream responseStream = resp.GetResponseStream())
            {
                using (TextReader textReader = new StreamReader(responseStream, Encoding.UTF8))
                {
                    content = textReader.ReadToEnd();
                    textReader.Close();
                }
                responseStream.Close();
            }
            return WebHelper.getFormAddPage(content);
        }

        /// <summary>
        /// Returns the raw body as a string. The three POST methods read the whole body this way
        /// before scanning it.
        /// </summary>
        private string getFromResponse(HttpWebResponse resp)
        {
            string result = null;
            using (Stream responseStream = resp.GetResponseStream())
            {
                using (TextReader textReader = new StreamReader(responseStream, Encoding.UTF8))
                {
                    result = textReader.ReadToEnd();
                    textReader.Close();
                }
                responseStream.Close();
            }
            return result;
        }

        /// <summary>
        /// Sends a GET, the default method of HttpWebRequest, with the shared cookies. It returns
        /// true only for a 200 reply whose body holds the login form block. Every exception is
        /// swallowed and gives false.
        /// </summary>
        public bool HomePage(string url)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.AllowAutoRedirect = false;
                httpWebRequest.CookieContainer = this.cookieContainer;
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                httpWebResponse.Cookies = httpWebRequest.CookieContainer.GetCookies(httpWebRequest.RequestUri);
                // Because redirects are not followed, a redirect reply falls through here and
                // yields false.
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    string content;
                    using (Stream responseStream = httpWebResponse.GetResponseStream())
                    {
                        using (TextReader textReader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            content = textReader.ReadToEnd();
                            textReader.Close();
                        }
                        responseStream.Close();
                    }
                    // content is never null after ReadToEnd, so getFormLogin can only fail through
                    // its markers or through Substring.
                    return !string.IsNullOrEmpty(WebHelper.getFormLogin(content));
                }
                // Closes the response only on the non-200 path; the 200 path has already disposed
                // the body stream through the using blocks.
                httpWebResponse.Close();
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Mirrors HomePage, but checks the body for the add-page block instead of the login block.
        /// Since it sends the shared cookies, its result depends on whatever session earlier calls
        /// such as Loagin set up.
        /// </summary>
        public bool GetAddPage(string url)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.AllowAutoRedirect = false;
                httpWebRequest.CookieContainer = this.cookieContainer;
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                httpWebResponse.Cookies = httpWebRequest.CookieContainer.GetCookies(httpWebRequest.RequestUri);
                // Any status other than 200, including a 3xx that is not followed, skips the body
                // check and returns false.
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    string content;
                    using (Stream responseStream = httpWebResponse.GetResponseStream())
                    {
                        using (TextReader textReader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            content = textReader.ReadToEnd();
                            textReader.Close();
                        }
                        responseStream.Close();
                    }
                    return !string.IsNullOrEmpty(WebHelper.getFormAddPage(content));
                }
                httpWebResponse.Close();
            }
            catch (Exception)
            {
            }
            return false;
        }
	}
}
