/*
 * Checks the form's Overflow step on PDFs in a watch folder. An oversized file is rewritten below
 * the per-page limit and its original is kept aside, a small file is left untouched, and an
 * unreadable one is refused. Overflow returns false when a file may go on and true when it is
 * refused.
 */
using System.IO;
using iTextSharp.text.pdf;
using Xunit;
using static Portal.Tests.FormDriver;

namespace Portal.Tests
{
    public class CompressionTests
    {
        [Fact]
        public void Oversized_pdf_is_rebuilt_smaller_and_still_opens()
        {
            string watch = NewFolder();
            string pdf = Path.Combine(watch, "A01234567890123456-CF.pdf");
            WritePdf(pdf, 2, 1200, 1700);
            long before = new FileInfo(pdf).Length;
            // The limit is in kilobytes per page. With two pages the file needs at least 409600
            // bytes: a 500000-byte file gives 488 / 2 = 244, which is over 200.
            Assert.True(before / 1024 / 2 >= 200);

            using (frmPortal form = ShowPortal())
            {
                Set(form, "txtPath", watch + "\\");
                Assert.False(form.Overflow(pdf, before, "A01234567890123456-CF.pdf"));
            }
            long after = new FileInfo(pdf).Length;
            Assert.True(after / 1024 / 2 < 200, "still " + after + " bytes");
            PdfReader reader = new PdfReader(pdf);
            Assert.Equal(2, reader.NumberOfPages);
            reader.Close();
            // The copy kept in the 已压缩文档 folder must still have the original length.
            Assert.Equal(before, new FileInfo(Path.Combine(watch, "已压缩文档", "A01234567890123456-CF.pdf")).Length);
            Assert.Empty(Directory.GetFileSystemEntries(System.AppDomain.CurrentDomain.BaseDirectory + "Cache"));
        }

        [Fact]
        public void Small_pdf_is_left_alone_and_a_broken_one_is_refused()
        {
            string watch = NewFolder();
            string small = Path.Combine(watch, "small.pdf");
            WritePdf(small, 1, 40, 40);
            string broken = Path.Combine(watch, "broken.pdf");
            File.WriteAllText(broken, "not a pdf");
            byte[] original = File.ReadAllBytes(small);

            using (frmPortal form = ShowPortal())
            {
                Set(form, "txtPath", watch + "\\");
                Assert.False(form.Overflow(small, original.Length, "small.pdf"));
                // 9 is the length of the text written into the broken file.
                Assert.True(form.Overflow(broken, 9, "broken.pdf"));
            }
            Assert.Equal(original, File.ReadAllBytes(small));
            Assert.False(Directory.Exists(Path.Combine(watch, "已压缩文档")));
        }
    }
}
