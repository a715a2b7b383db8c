/*
 * Tests the signing component end to end on temporary PDF files: digesting, signing, PEM encoding,
 * PIN and card checks, and error texts returned as results. Pdf writes a minimal PDF with a unique
 * name, and each test hands it to SPSCOM or the IDocService. The PIN test ends by calling
 * SPProxy.Init with an empty card and PIN so that later signing is not blocked.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TORDALOR;
using Xunit;

namespace TORDALOR.Tests
{
    // One class: SPProxy keeps the expected card and PIN in static fields, so these must not run in parallel.
    public class SigningTests
    {
        static string Pdf(string text)
        {
            // A new GUID in "N" form on each call stops repeated runs from reusing a file. The
            // files are never deleted.
            string path = Path.Combine(Path.GetTempPath(), "tordalor-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(path, "%PDF-1.4\n1 0 obj\n<< /Type /Page >>\nendobj\n% " + text + "\n%%EOF\n");
            return path;
        }

        [Fact]
        public void Signing_a_pdf_gives_its_sha1_digest_and_a_signed_copy()
        {
            string pdf = Pdf("报关单 0001");
            // Under code page 28591 each of the four chars becomes exactly one byte above 0x7F, so
            // the digest covers bytes that a UTF-8 round trip would alter.
            File.AppendAllText(pdf, "%\u00e2\u00e3\u00cf\u00d3\n", Encoding.GetEncoding(28591));   // binary marker, not UTF-8
            ISPSCOM com = new SPSCOM();
            com.InitCard();
            try
            {
                com.SetFilePath(pdf);
                com.SetFileType("00000004", "随附单据");
                string digest = com.GetDigest();
                byte[] source = File.ReadAllBytes(pdf);
                // The expected digest is hex with BitConverter's dashes removed, so "0A-FF"
                // becomes "0AFF".
                Assert.Equal(BitConverter.ToString(SHA1.Create().ComputeHash(source)).Replace("-", ""), digest);
                Assert.Equal("签章成功", com.GetSignedWithinDigest());
                // The signed copy must begin with the original bytes unchanged.
                Assert.Equal(source, com.GetSignedPdfBytes().Take(source.Length));
                Assert.Contains(com.GetSignData_Cert(digest), com.GetSignedPdfString());
                // Latin-1 maps bytes 0–255 one to one onto chars, so this shows the string form
                // loses no byte.
                Assert.Equal(com.GetSignedPdfBytes(), Encoding.GetEncoding(28591).GetBytes(com.GetSignedPdfString()));
                // The signed file puts "signed" before the extension, so tordalor-x.pdf becomes
                // tordalor-xsigned.pdf.
                Assert.True(File.Exists(pdf.Insert(pdf.LastIndexOf('.'), "signed")));
            }
            finally
            {
                com.CloseCard();
            }
        }

        [Fact]
        public void Pem_encoding_fits_short_input()
        {
            string pem;
            Assert.True(SPProxy.EncodePEM("a", out pem), pem);
            // One input byte gives four Base64 chars ending in two padding signs, and four bytes
            // give eight.
            Assert.Equal("YQ==", pem);
            Assert.True(SPProxy.EncodePEM("abcd", out pem), pem);
            Assert.Equal("YWJjZA==", pem);
        }

        [Fact]
        public void Login_keeps_the_ticket_out_of_any_log_file()
        {
            string log = Path.Combine(System.Windows.Forms.Application.StartupPath, "cs_iDocLogs1.txt");
            // Deleting the log first means a file left by an earlier run cannot fail the check.
            File.Delete(log);
            new IDocService.IDocService().Login(new Hashtable { { "ticketUrl", "https://sso.invalid/?ticket=secret" } });
            Assert.False(File.Exists(log), "the single sign-on ticket was written to " + log);
        }

        [Fact]
        public void Pin_and_stored_card_checks_block_signing()
        {
            ISPSCOM com = new SPSCOM();
            Assert.Equal(0, com.VerifyPassword("88888888"));
            Assert.NotEqual(0, com.VerifyPassword("88888889"));
            string sign;
            try
            {
                SPProxy.Init("", "88888889");
                // A wrong PIN is expected to give -300, and the right PIN with a card number set
                // gives -100, so the two checks report different codes.
                Assert.Equal(-300, SPProxy.SignData("x", out sign));
                Assert.Equal("", com.GetSignData_Cert("A9993E36"));
                SPProxy.Init("8900000099999", "88888888");
                Assert.Equal(-100, SPProxy.SignData("x", out sign));
            }
            finally
            {
                // Resetting inside finally means a failed assertion cannot leave the static fields
                // blocking later tests.
                SPProxy.Init("", "");
            }
            Assert.Equal(0, SPProxy.SignData("x", out sign));
        }

        [Fact]
        public void Service_refusals_come_back_as_the_result()
        {
            string pdf = Pdf("never digested");
            ISPSCOM com = new SPSCOM();
            com.SetFilePath(pdf);
            // Asking for a signed digest before GetDigest returns this message with the file name
            // instead of throwing.
            Assert.Equal("没有该文件的摘要，请先取摘要:" + Path.GetFileName(pdf), com.GetSignedDigest("A9993E36"));

            string missing = pdf + ".missing";
            Hashtable ht = new IDocService.IDocService().getDigest(new Hashtable { { "type", "2" }, { "pdfFilePath", missing }, { "cert", "AB" }, { "filename", "x.pdf" } });
            // A missing file comes back as retcode "001" with the full path in the message.
            Assert.Equal("001", ht["retcode"]);
            Assert.Equal("文件不存在或无法读取:" + missing, ht["retmessage"]);

            File.WriteAllText(missing, "not a pdf");
            Assert.Equal("不是有效的PDF文件", com.PdfCheck(missing));
        }
    }
}
