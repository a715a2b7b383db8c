/*
 * Checks that btnSave stores the watch folder where the next frmPortal reads it at start, and that
 * a blank path is refused.
 */
using System;
using System.IO;
using DevComponents.DotNetBar.Controls;
using Xunit;
using static Portal.Tests.FormDriver;

namespace Portal.Tests
{
    public class WatchFolderTests
    {
        [Fact]
        public void Saved_folder_is_restored_on_the_next_start()
        {
            string folder = NewFolder();
            using (frmPortal form = ShowPortal())
            {
                Get<TextBoxX>(form, "TBInPath").Text = folder;
                Assert.Equal(new[] { "保存成功" }, Click(form, "btnSave"));
            }
            // A second form loads the folder the first one saved.
            using (frmPortal form = ShowPortal())
            {
                Assert.Equal(folder, Get<TextBoxX>(form, "TBInPath").Text);
            }
        }

        [Fact]
        public void Empty_folder_is_refused_and_nothing_is_saved()
        {
            string saved = AppDomain.CurrentDomain.BaseDirectory + "WatchPath.txt";
            // WatchPath.txt in the output folder holds the saved path; deleting it first shows
            // that the refusal writes nothing.
            File.Delete(saved);
            using (frmPortal form = ShowPortal())
            {
                // A path of only spaces counts as empty.
                Get<TextBoxX>(form, "TBInPath").Text = "  ";
                Assert.Equal(new[] { "监控清单目录不允许为空" }, Click(form, "btnSave"));
            }
            Assert.False(File.Exists(saved));
        }
    }
}
