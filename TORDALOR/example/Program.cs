/*
 * Drives SPSCOM through the ISPSCOM interface the way a COM caller would. The run opens the card,
 * checks two passwords and signs sample data. For each PDF it sets the file path and type, takes a
 * digest, signs that digest and fetches the signed PDF as bytes, text and base64. It then closes
 * the card and runs IDocService through debug mode, login, upload, existence check, download,
 * thumbnails, revoke and logout. Every result goes through Show. The digests and signatures kept
 * per file are compared at the end, and the first digest is reused for iMyCA_DoSignHex.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using TORDALOR;

namespace TORDALOR.Example
{
    /// <summary>
    /// 像COM组件的调用方一样使用SPSCOM，并调用SPSCOM用不到的IDocService接口，逐项打印结果。
    /// 参数为要签章的PDF文件；不给参数时在临时目录生成两个内容不同的示例PDF。
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string dir = Path.Combine(Path.GetTempPath(), "tordalor-example");
            Directory.CreateDirectory(dir);
            // With arguments, each path is made absolute. Without them, two PDFs that differ only
            // in their line of text are written, so the final comparison has two distinct inputs.
            string[] files = args.Length > 0 ? args.Select(Path.GetFullPath).ToArray()
                : new[] { WriteSamplePdf(dir, "sample1.pdf", "Declaration 0001"), WriteSamplePdf(dir, "sample2.pdf", "Declaration 0002") };

            ISPSCOM com = new SPSCOM();
            com.InitCard();
            Show("InitCard", "ok");
            Show("GetICCode", com.GetICCode());
            // Both passwords are tried and printed side by side. The example does not assert which
            // one the card accepts.
            Show("VerifyPassword(88888888)", com.VerifyPassword("88888888"));
            Show("VerifyPassword(12345678)", com.VerifyPassword("12345678"));
            Show("GetSigned", com.GetSigned("报关单数据"));
            // The PEM-style block wraps the base64 of the UTF-8 bytes of the same string given to
            // GetSigned, so the two signing paths see the same payload.
            Show("GetSignPemData", com.GetSignPemData("-----BEGIN DATA-----\n" + Convert.ToBase64String(Encoding.UTF8.GetBytes("报关单数据")) + "\n-----END DATA-----"));
            Show("GetSignData_Cert", com.GetSignData_Cert("A9993E364706816ABA3E25717850C26C9CD0D89D"));
            byte[] cert = com.GetSignCert();
            // The certificate bytes are read as ASCII, with newlines turned into "; " so the
            // certificate prints on one console line.
            Show("GetSignCert", cert == null ? "null" : cert.Length + " bytes: " + Encoding.ASCII.GetString(cert).Replace("\n", "; "));
            Show("GetCertNo", com.GetCertNo());
            Show("GetDeclCode", com.GetDeclCode());
            Show("GetDeclName", com.GetDeclName());

            // Both arrays outlive the loop: the summary prints them, and digests[0] is signed
            // again by iMyCA_DoSignHex.
            var digests = new string[files.Length];
            var signs = new string[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                Console.WriteLine("==== " + files[i]);
                // SetFilePath and SetFileType come before every digest and signed-output call for
                // this file.
                com.SetFilePath(files[i]);
                com.SetFileType("00000004", "随附单据");
                digests[i] = com.GetDigest();
                signs[i] = com.GetSignData_Cert(digests[i]);
                Show("GetDigest", digests[i]);
                Show("签名值(GetSignData_Cert(摘要))", signs[i]);
                Show("GetSignedDigest", com.GetSignedDigest(digests[i]));
                Show("GetSignedWithinDigest", com.GetSignedWithinDigest());
                byte[] signedPdf = com.GetSignedPdfBytes();
                Show("GetSignedPdfBytes", signedPdf == null ? "null" : signedPdf.Length + " bytes");
                string signedText = com.GetSignedPdfString();
                // Only the text from the "%IDOC-SIGNVALUE" marker onward is shown. If the marker
                // is absent, IndexOf gives -1 and Substring throws.
                Show("GetSignedPdfString", signedText == null ? "null" : signedText.Substring(signedText.IndexOf("%IDOC-SIGNVALUE")).Trim());
                string base64 = com.GetSignedBase64();
                // Prints the first 40 characters plus the total length, so the string must hold at
                // least 40 characters.
                Show("GetSignedBase64", base64 == null ? "null" : base64.Substring(0, 40) + "... (" + base64.Length + " chars)");
                Show("PdfView", com.PdfView(files[i]));
                Show("PdfCheck", com.PdfCheck(files[i]));
            }
            Show("GetComVersion", com.GetComVersion());
            com.CloseCard();
            Show("CloseCard", "ok");

            Console.WriteLine("==== IDocService");
            // The namespace and the class are both named IDocService, hence the doubled name.
            var doc = new IDocService.IDocService();
            // Only the first file is uploaded, downloaded, thumbnailed and revoked.
            string upload = files[0], name = Path.GetFileName(upload);
            Show("SetDebugMode", doc.SetDebugMode(new Hashtable { { "debugMode", "1" }, { "LogsPath", Path.Combine(dir, "logs") } }));
            // Called before Login so the output shows the state both before and after logging in.
            Show("LoginCheck(未登录)", doc.LoginCheck());
            Show("Login", doc.Login(new Hashtable { { "ticketUrl", "http://127.0.0.1/sso?ticket=ST-0001" } }));
            Show("LoginCheck", doc.LoginCheck());
            Show("doUpload", doc.doUpload(Files(upload, name, true)));
            // No local path is needed, because the call only asks whether the named file exists.
            Show("ExistsCheck", doc.ExistsCheck(Files(null, name, false)));
            string downloaded = Path.Combine(dir, "downloaded.pdf");
            Show("doDownload", doc.doDownload(Files(downloaded, name, false)));
            Show("GetTransTaskStatus", doc.GetTransTaskStatus(new Hashtable { { "showUI", "0" } }));
            // ReadAllBytes throws if doDownload wrote no file at the downloaded path.
            Show("下载文件与上传文件相同", File.ReadAllBytes(downloaded).SequenceEqual(File.ReadAllBytes(upload)));
            Show("GetPdfThumb(文件)", doc.GetPdfThumb(new Hashtable { { "type", "1" }, { "pdfFilePath", upload }, { "thumbPath", Path.Combine(dir, "thumb1.pgm") }, { "maxSize", "32" }, { "jpgQuality", "80" } }));
            byte[] pdf = File.ReadAllBytes(upload);
            // Type "2" passes the PDF as a byte array with its length, where type "1" passed a
            // file path.
            Show("GetPdfThumb(流)", doc.GetPdfThumb(new Hashtable { { "type", "2" }, { "pdfStream", pdf }, { "pdfSize", pdf.Length }, { "thumbPath", Path.Combine(dir, "thumb2.pgm") }, { "maxSize", "32" }, { "jpgQuality", "80" } }));
            Show("Revoke", doc.Revoke(Files(null, name, false)));
            // Repeats the download after Revoke so the output shows what a revoked file returns.
            Show("doDownload(已撤销)", doc.doDownload(Files(downloaded, name, false)));
            Show("GetTransTaskStatus", doc.GetTransTaskStatus(new Hashtable { { "showUI", "0" } }));
            Show("GetClientVersion", doc.GetClientVersion());
            Show("Logout", doc.Logout());
            // Both iMyCA calls are static and are made after Logout.
            Show("iMyCA_GetCert", IDocService.IDocService.iMyCA_GetCert("EPCA000112345678").Replace("\n", "; "));
            Show("iMyCA_DoSignHex", IDocService.IDocService.iMyCA_DoSignHex("EPCA000112345678", digests[0]));

            Console.WriteLine("==== 结果");
            for (int i = 0; i < files.Length; i++)
                Console.WriteLine(Path.GetFileName(files[i]) + " 摘要=" + digests[i] + " 签名=" + signs[i]);
            // The comparison only makes sense, and only runs, when there are at least two files.
            if (files.Length > 1)
            {
                Console.WriteLine("摘要不同: " + (digests[0] != digests[1]));
                Console.WriteLine("签名不同: " + (signs[0] != signs[1]));
            }
        }

        /// <summary>
        /// Builds the nested request: fixed app, order and owner codes, replace as "Y" or "N", and
        /// a pdflist holding one entry "file0" with the path and name.
        /// </summary>
        static Hashtable Files(string pdfFilePath, string fileName, bool replace)
        {
            var file = new Hashtable { { "pdfFilePath", pdfFilePath }, { "fileName", fileName } };
            return new Hashtable { { "appcode", "DECL" }, { "assono", "A0001" }, { "ownercode", "3201960001" }, { "replace", replace ? "Y" : "N" },
                { "pdflist", new Hashtable { { "file0", file } } } };
        }

        static void Show(string what, object result)
        {
            var ht = result as Hashtable;
            // A Hashtable prints as key=value pairs sorted by key, and a nested Hashtable prints
            // as {its count}. For example {b=1, a={x,y}} prints "a={2}, b=1". Any other value goes
            // through Convert.ToString, so null prints as an empty string.
            string text = ht == null ? Convert.ToString(result)
                : string.Join(", ", ht.Keys.Cast<object>().Select(k => k.ToString()).OrderBy(k => k).Select(k => k + "=" + (ht[k] is Hashtable ? "{" + ((Hashtable)ht[k]).Count + "}" : ht[k])));
            Console.WriteLine(">> " + what + ": " + text);
        }

        /// <summary>写一个只有一页、一行文字的最小PDF。</summary>
        static string WriteSamplePdf(string dir, string name, string text)
        {
            // The text sits inside a PDF literal string, so it must not contain unbalanced
            // parentheses or backslashes.
            string content = "BT /F1 18 Tf 72 720 Td (" + text + ") Tj ET";
            // Each object's number is its position plus one, so the "2 0 R"-style references
            // depend on this order.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            // Character counts equal byte offsets only because the content is ASCII, which
            // WriteAllText also uses.
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new int[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                // The offset is taken before "N 0 obj" is written, which is where the xref table
                // must point.
                offsets[i] = pdf.Length;
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            // The table has objects.Length + 1 entries, since entry 0 is the required free head
            // "65535 f". Here that is 0 to 5, six entries.
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            // Each offset is padded to exactly 10 digits to fit the fixed-width xref entry.
            foreach (int offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
            return path;
        }
    }
}
