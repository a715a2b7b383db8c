/*
 * Builds a multipart/form-data body holding a single file part and posts it with WebClient.
 * SetFieldValue must run first: it resets the part list and stores one byte array with the part
 * header, the file bytes and a CRLF. UploadEx then calls MergeContent, which appends the closing
 * marker and joins every stored array into one buffer. It sends that buffer under a Content-Type
 * carrying the boundary made in the constructor. On a WebException it returns false, with the
 * server's error body in responseText, or the exception message when there is no response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;


namespace Portal
{
    public class HttpRequestClientEx : HttpRequestClient
    {
        ArrayList bytesArray;                              //用于定位头文件和文本内容，是一个byte[]数组
        Encoding encoding;                                 //使用文本编码
        string boundary;                                   //区分文本框
        Hashtable hashTable;
        Dictionary<string, string> headerDic;


        public HttpRequestClientEx()
        {
            encoding = Encoding.UTF8;
            boundary = string.Empty;
            headerDic = new Dictionary<string, string>();
            bytesArray = new ArrayList();
            hashTable = new Hashtable();
            // The boundary comes from the current tick count in hex; with hex "abc" the header
            // says boundary=--abc and the body delimiters read ----abc and ----abc--, because each
            // delimiter adds another leading "--".
            string formDataBoundary = DateTime.Now.Ticks.ToString("x");//使用表单数据
            boundary = "--" + formDataBoundary;

        }

        /// <summary>
        /// Adding a key that already exists replaces its value instead of throwing.
        /// </summary>
        public void addHeader(string key, string val)
        {
            if (headerDic.ContainsKey(key))
            {
                headerDic[key] = val;
            }
            else
            {
                headerDic.Add(key, val);
            }

        }


        private byte[] MergeContent()
        {
            int c = 0, d = 0;
            string c1 = "--" + boundary + "--";//生成结束符
            byte[] c2 = encoding.GetBytes(c1);
            bytesArray.Add(c2);
            // The first pass sums the lengths to size the buffer, and the second copies each array
            // at the running offset d.
            foreach (byte[] b in bytesArray)  //合成一个byte[]
            {
                c += b.Length;
            }
            byte[] buffer = new byte[c];
            foreach (byte[] b in bytesArray)
            {
                b.CopyTo(buffer, d);
                d += b.Length;
            }
            return buffer;
        }

        public bool UploadEx(string requestUrl, out string responseText, string filename, string filetype)
        {
            System.Net.WebClient client = new System.Net.WebClient();
            client.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);
            client.Headers.Add(filename, filetype);
            byte[] buffer;
            byte[] postData = MergeContent();
            try
            {
                buffer = client.UploadData(requestUrl, postData);
                // A successful response is decoded as UTF-8, whatever charset the server names.
                responseText = System.Text.Encoding.UTF8.GetString(buffer);
                return true;
            }
            catch (WebException webEx)
            {
                // A null Response means no server reply was received, so the exception message is
                // returned instead of a body.
                if (webEx.Response == null)
                {
                    responseText = webEx.Message;
                    return false;
                }
                Stream stream = webEx.Response.GetResponseStream();
                // The whole error body is read, however many chunks it comes in, and the response
                // is closed so that it frees its connection.
                using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                {
                    responseText = reader.ReadToEnd();
                }
                webEx.Response.Close();
                return false;
            }
        }



        public void SetFieldValue(string fieldName, string filename, string contentType, byte[] fileBytes)
        {
            // Replacing the list drops any earlier part, so only the file from the last call is
            // sent.
            bytesArray = new ArrayList();  //开始一个新的数组
            string h = "\r\n";
            string split = "--" + boundary + "\r\n" + "Content-Disposition: form-data; name=\"{0}\";filename=\"{1}\"" + "\r\n" + "Content-Type: {2}" + "\r\n\r\n";
            string c = string.Format(split, fieldName, filename, contentType);
            byte[] b = encoding.GetBytes(c);
            byte[] h1 = encoding.GetBytes(h);

            // Layout is part header ending in a blank line, then file bytes, then CRLF before the
            // closing marker.
            byte[] hh = new byte[b.Length + fileBytes.Length + h1.Length];

            b.CopyTo(hh, 0);
            fileBytes.CopyTo(hh, b.Length);
            h1.CopyTo(hh, b.Length + fileBytes.Length);

            bytesArray.Add(hh);
        }
    }
}
