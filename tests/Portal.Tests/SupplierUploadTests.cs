/*
 * Covers btnSend, which first sends the local database's pending rows to the server and then
 * uploads the PDFs under 供应商上传 in the watch folder to the upload API. Local.db is rebuilt for each
 * test, and entry ids come from the clock so rows and files on the shared server never collide
 * between runs. A sent file is removed, while a file with a bad name or no content stays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BLL;
using DAL;
using DevComponents.DotNetBar.Controls;
using Xunit;
using static Portal.Tests.FormDriver;

namespace Portal.Tests
{
    public class SupplierUploadTests
    {
        static string NewEntryId()
        {
            // 2 + 16 = 18 characters, the entry id length the form accepts. Ticks has at least 18
            // digits, so the substring fits.
            return "A0" + DateTime.Now.Ticks.ToString().Substring(2, 16);
        }

        [Fact]
        public void Send_syncs_local_rows_and_uploads_valid_pdfs()
        {
            FreshDb(LocalDb);
            string entry = NewEntryId();
            // Two rows with State 0 that the send must push to the server.
            new DocAttachedBLL().Add(new List<DocAttached>
            {
                new DocAttached { CustomsCode = "1234", EntryId = entry, Type = "N0", Path = "c:\\d\\a.pdf", FileName = "a.pdf", CreatePerson = "张三", CreateTime = DateTime.Now, State = "0", CompanyCode = "C1", CreateCode = "IC1" },
                new DocAttached { CustomsCode = "1234", EntryId = entry, Type = "L0", Path = "c:\\d\\b.pdf", FileName = "b.pdf", CreatePerson = "张三", CreateTime = DateTime.Now, State = "0", CompanyCode = "C1", CreateCode = "IC1" },
            });
            string watch = NewFolder();
            string office = Path.Combine(watch, "供应商上传", "1234");
            Directory.CreateDirectory(office);
            string named = Path.Combine(office, entry + "-N0.pdf");
            string plain = Path.Combine(office, entry + ".pdf");
            string badName = Path.Combine(office, "A0123-N0.pdf");
            string empty = Path.Combine(office, entry + "-L0.pdf");
            WritePdf(named, 1, 40, 40);
            WritePdf(plain, 1, 40, 40);
            WritePdf(badName, 1, 40, 40);
            // A zero-byte file under a valid name, which is reported as 提交异常 and kept.
            File.WriteAllBytes(empty, new byte[0]);

            using (frmPortal form = ShowPortal())
            {
                Get<TextBoxX>(form, "TBInPath").Text = watch;
                Assert.Empty(Click(form, "btnSend"));
                List<string> rows = Rows(Get<System.Data.DataTable>(form, "dtAttached"));
                Assert.Contains(entry + "-N0.pdf 提交成功。", rows);
                Assert.Contains(entry + ".pdf 提交成功。", rows);
                Assert.Contains(entry + "-L0.pdf 提交异常。", rows);
                Assert.Equal("文档上传完成", rows.Last());
            }
            // Both local rows are marked 1 once sent, and the server holds them with State 0.
            Assert.Equal(new[] { "1", "1" }, Sql(LocalDb, "select State from Attached").Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
            Assert.Equal(2L, Sql(ServerDb, "select count(*) from Attached where PreEntryId = @p and State = '0'", "@p", entry).Rows[0][0]);
            Assert.False(File.Exists(named) || File.Exists(plain));
            Assert.True(File.Exists(badName) && File.Exists(empty));
            string received = Path.Combine(Root, "run", "received", entry);
            // Both PDFs came from WritePdf with the same arguments, so equal sizes show the
            // received copies are whole.
            Assert.Equal(File.ReadAllBytes(Path.Combine(received, entry + ".pdf")).Length, new FileInfo(Path.Combine(received, entry + "-N0.pdf")).Length);
        }

        [Fact]
        public void Multipart_client_sends_a_file_the_upload_endpoint_can_read()
        {
            string name = NewEntryId() + ".pdf";
            // Any bytes will do; the test only checks that they arrive unchanged.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 " + name);
            HttpRequestClientEx client = new HttpRequestClientEx();
            client.SetFieldValue("file1", name, "application/pdf", bytes);
            string reply;
            // FileName is sent as an extra form field next to the file part; the reply text
            // becomes the assertion message on failure.
            Assert.True(client.UploadEx("http://127.0.0.1:8703/api/AttachedUpload", out reply, "FileName", name), reply);
            Assert.Equal("{\"result\": \"ok\"}", reply);
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Root, "run", "received", name)));
        }

        [Fact]
        public void Send_refuses_a_missing_folder_and_reports_an_unreachable_api()
        {
            FreshDb(LocalDb);
            string watch = NewFolder();
            string office = Path.Combine(watch, "供应商上传", "1234");
            Directory.CreateDirectory(office);
            string file = Path.Combine(office, NewEntryId() + "-N0.pdf");
            WritePdf(file, 1, 40, 40);
            using (frmPortal form = ShowPortal())
            {
                TextBoxX path = Get<TextBoxX>(form, "TBInPath");
                path.Text = "";
                Assert.Equal(new[] { "监控清单目录不允许为空" }, Click(form, "btnSend"));
                path.Text = Path.Combine(watch, "missing");
                Assert.Equal(new[] { "监控目录不存在" }, Click(form, "btnSend"));

                path.Text = watch;
                // Nothing listens at this endpoint, so the upload fails.
                Set(form, "_url", "http://127.0.0.1:1/api/AttachedUpload");
                Assert.Empty(Click(form, "btnSend"));
                // There are exactly three rows: the start, the API error, and the completion row,
                // which is written even after a failure.
                Assert.Equal(new[] { "准备检测", "文档上传异常【API未开通】", "文档上传完成" }, Rows(Get<System.Data.DataTable>(form, "dtAttached")));
            }
            Assert.True(File.Exists(file));
        }
    }
}
