/*
 * Drives the monitoring side of frmPortal. Start checks its inputs, scans the office folders under
 * the watch folder, posts each document and sorts it by the reply, while ReadFile turns file names
 * into DocAttached entries. The watch folder holds one subfolder per office code, and each file
 * name is an 18-character entry id plus a type suffix. Results are read from the rows the form
 * appends to its dtAttached and dtError tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DAL;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using Xunit;
using static Portal.Tests.FormDriver;

namespace Portal.Tests
{
    public class MonitoringTests
    {
        /// <summary>
        /// {0} takes the document number carried by the XML document.
        /// </summary>
        const string Xml = "<ConsigneeManifest><DocumentNumber>{0}</DocumentNumber></ConsigneeManifest>";

        [Fact]
        public void Start_posts_each_document_and_files_it_by_the_reply()
        {
            string watch = NewFolder();
            string office = Path.Combine(watch, "1234");
            Directory.CreateDirectory(office);
            WritePdf(Path.Combine(office, "A01234567890123456-N0.pdf"), 1, 40, 40);
            WritePdf(Path.Combine(office, "A01234567890123456-L0.pdf"), 1, 40, 40);
            File.WriteAllText(Path.Combine(office, "A01234567890123456-A4.xml"), string.Format(Xml, "WT001"));
            // The X makes the entry id invalid, so this is the file expected in the error table
            // and in the 校验不成功 folder.
            WritePdf(Path.Combine(office, "A0123456789012345X-XX.pdf"), 1, 40, 40);   // refused: not a valid entry id

            using (frmPortal form = ShowPortal())
            {
                Get<TextBoxX>(form, "TBInPath").Text = watch;
                // The interval is in minutes; 1 becomes the 60000 ms timer interval checked below.
                Get<TextBoxX>(form, "txtTime").Text = "1";
                Assert.Empty(Click(form, "btnStart"));
                // The button text switches to 停止 while monitoring runs and back to 开始 when it
                // stops.
                Assert.Equal("停止", Get<ButtonX>(form, "btnStart").Text);
                DataTable rows = Get<DataTable>(form, "dtAttached");
                // Done once the upload-complete row is present and the timer is enabled again for
                // the next round.
                PumpUntil(() => Rows(rows).Contains("文档上传完成") && Get<Timer>(form, "timerAttached").Enabled, 60);

                List<string> results = Rows(rows);
                // Four files are counted, including the refused one.
                Assert.Contains("检测完，共4个文档", results);
                // The three files of the valid entry each produce the same row, whose reply ends
                // in 00000001.
                Assert.Equal(3, results.Count(r => r == "提交了 A01234567890123456 文档！ 00000001"));
                Assert.Equal(new[] { "提交 A0123456789012345X 文档失败，失败原因：NoOK" }, Rows(Get<DataTable>(form, "dtError")));
                // The grid shows at least every row of the result table.
                Assert.True(Get<DataGridViewX>(form, "DGVAttached").Rows.Count >= results.Count);
                Assert.Equal(60000, Get<Timer>(form, "timerAttached").Interval);

                Assert.Empty(Click(form, "btnStart"));
                Assert.Equal("开始", Get<ButtonX>(form, "btnStart").Text);
                Assert.False(Get<Timer>(form, "timerAttached").Enabled);
            }
            Assert.True(new FileInfo(Path.Combine(office, "A01234567890123456-N0.pdf")).Length > 0);
            Assert.True(new FileInfo(Path.Combine(office, "A01234567890123456-L0.pdf")).Length > 0);
            Assert.True(File.Exists(Path.Combine(office, "A01234567890123456-A4.xml")));
            // The refused file is moved out of the office folder into 校验不成功 under the same office
            // code; the sent files stay where they were.
            Assert.False(File.Exists(Path.Combine(office, "A0123456789012345X-XX.pdf")));
            Assert.True(File.Exists(Path.Combine(watch, "校验不成功", "1234", "A0123456789012345X-XX.pdf")));
        }

        [Fact]
        public void Start_refuses_a_missing_folder_or_a_bad_interval()
        {
            using (frmPortal form = ShowPortal())
            {
                TextBoxX path = Get<TextBoxX>(form, "TBInPath");
                TextBoxX time = Get<TextBoxX>(form, "txtTime");
                path.Text = "";
                // Checks run in this order: empty folder, missing folder, empty interval, interval
                // under one minute, then a non-numeric interval, whose FormatException text
                // appears in one message box.
                Assert.Equal(new[] { "监控清单目录不允许为空" }, Click(form, "btnStart"));
                path.Text = Path.Combine(NewFolder(), "missing");
                Assert.Equal(new[] { "监控目录不存在" }, Click(form, "btnStart"));
                path.Text = NewFolder();
                time.Text = "";
                Assert.Equal(new[] { "监控时间间隔未配置" }, Click(form, "btnStart"));
                time.Text = "0";
                Assert.Equal(new[] { "监控时间间隔不能配置分钟以下" }, Click(form, "btnStart"));
                time.Text = "abc";
                Assert.Contains("FormatException", Click(form, "btnStart").Single());
                // After every refusal, monitoring has not started.
                Assert.Equal("开始", Get<ButtonX>(form, "btnStart").Text);
            }
        }

        [Fact]
        public void ReadFile_classifies_by_suffix_and_drops_what_it_cannot_send()
        {
            string watch = NewFolder();
            string office = Path.Combine(watch, "1234");
            Directory.CreateDirectory(office);
            Directory.CreateDirectory(Path.Combine(watch, "abcd"));
            // abcd is not read as an office folder, so this file is skipped.
            WritePdf(Path.Combine(watch, "abcd", "A01234567890123456-N0.pdf"), 1, 40, 40);   // not an office folder
            WritePdf(Path.Combine(office, "A01234567890123456.pdf"), 1, 40, 40);             // 22 characters: N0
            WritePdf(Path.Combine(office, "A01234567890123456_S0.pdf"), 1, 40, 40);
            WritePdf(Path.Combine(office, "A01234567890123456-A4.pdf"), 1, 40, 40);
            File.WriteAllText(Path.Combine(office, "A01234567890123456-A4.xml"), string.Format(Xml, " WT002 "));
            File.WriteAllText(Path.Combine(office, "A01234567890123457-A4.xml"), "<ConsigneeManifest/>");
            WritePdf(Path.Combine(office, "A012345-N0.pdf"), 1, 40, 40);                     // entry id not 18
            WritePdf(Path.Combine(office, "A01234567890123456-TB.pdf"), 1, 40, 40);
            WritePdf(Path.Combine(office, "A01234567890123456-TH.pdf"), 1, 40, 40);
            WritePdf(Path.Combine(office, "B01234567890123456-N0.pdf"), 1, 40, 40);

            using (frmPortal form = ShowPortal())
            {
                // ReadFile takes txtPath with a trailing separator.
                Set(form, "txtPath", watch + "\\");
                Call(form, "ReadFile");
                List<DocAttached> docs = Get<List<DocAttached>>(form, "listDoc");
                string found = string.Join(";", docs.OrderBy(d => d.FileName, StringComparer.Ordinal)
                    .Select(d => d.FileName + "=" + d.Type + "/" + d.TypeName + "/" + d.SeqNo + "/" + d.CongignNo));
                // Ordinal order puts '-' before '.' before '_', giving A4.pdf, A4.xml, the
                // suffixless file, then _S0. The XML gets sequence 1 and its number with the
                // spaces trimmed; the PDFs get sequence 2. The XML without a DocumentNumber, the
                // short id, TB, TH and the B-prefixed file are all dropped.
                Assert.Equal("A01234567890123456-A4.pdf=A4/出库单据/2/;A01234567890123456-A4.xml=A4/入库申请单/1/WT002;"
                    + "A01234567890123456.pdf=N0/报关单/2/;A01234567890123456_S0.pdf=S0/结算单/2/", found);
                Assert.All(docs, d => Assert.Equal("A01234567890123456", d.EntryId));
                Assert.All(docs, d => Assert.Equal("1234", d.CustomsCode));
            }
        }
    }
}
