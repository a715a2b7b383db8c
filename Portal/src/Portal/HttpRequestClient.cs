/*
 * Assembles a multipart/form-data request body in memory and posts it. Each SetFieldValue call
 * appends one encoded part to bytesArray, in call order, under the instance's boundary. Upload
 * appends the closing boundary, joins all parts into one body, sends it with WebClient and decodes
 * the reply as UTF-8. Every field must be set before Upload, because the closing boundary goes
 * into the same list and each instance serves a single upload.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;

namespace Portal
{
    /// <summary>
    /// Builds a multipart/form-data body from text fields and files, and posts it with WebClient.
    /// A failed request raises WebException to the caller.
    /// </summary>
    public class HttpRequestClient
    {
        /// <summary>
        /// Holds byte[] items only, and Upload casts each item back to byte[]; parts are written in
        /// the order they were added.
        /// </summary>
        ArrayList bytesArray;                              //表单各部分的字节
        Encoding encoding;                                 //文本编码
        string boundary;                                   //分隔符

        public HttpRequestClient()
        {
            bytesArray = new ArrayList();
            encoding = Encoding.UTF8;
            // The boundary is the current tick count in hex, so it differs between instances
            // created at different ticks. It also goes into the Content-Type header in Upload.
            boundary = DateTime.Now.Ticks.ToString("x");
        }

        /// <summary>
        /// 文本字段
        /// </summary>
        public void SetFieldValue(string fieldName, string fieldValue)
        {
            string httpRow = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}\r\n";
            // A text part is the boundary line, its Content-Disposition header, a blank line, then
            // the value and a closing CRLF, all encoded as UTF-8.
            bytesArray.Add(encoding.GetBytes(string.Format(httpRow, fieldName, fieldValue)));
        }

        /// <summary>
        /// 文件字段
        /// </summary>
        public void SetFieldValue(string fieldName, string filename, string contentType, byte[] fileBytes)
        {
            // A file part adds filename and Content-Type to the header; the raw file bytes follow
            // as a separate item, and a separate CRLF item ends the part.
            string httpRow = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
            bytesArray.Add(encoding.GetBytes(string.Format(httpRow, fieldName, filename, contentType)));
            bytesArray.Add(fileBytes);
            bytesArray.Add(encoding.GetBytes("\r\n"));
        }

        /// <summary>
        /// 上传表单，返回服务器的应答文本
        /// </summary>
        public void Upload(string requestUrl, out string responseText)
        {
            MemoryStream body = new MemoryStream();
            // The closing boundary is the boundary with a trailing "--", added after every field
            // part.
            bytesArray.Add(encoding.GetBytes("--" + boundary + "--\r\n"));
            foreach (byte[] b in bytesArray)
            {
                body.Write(b, 0, b.Length);
            }
            WebClient client = new WebClient();
            client.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);
            // UploadData sends the joined body as a POST and returns the reply bytes. A failed
            // request throws WebException out of this method, and responseText is not set.
            responseText = encoding.GetString(client.UploadData(requestUrl, body.ToArray()));
        }
    }
}
