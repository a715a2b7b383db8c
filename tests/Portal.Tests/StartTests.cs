/*
 * Covers start-up: fetching missing program files from the update site, starting a copied build
 * without its updater library, and the machine registration kept in the server database. Program's
 * PCNO field and CheckUserState are reached by reflection. UserSubmit posts the application, and
 * when the machine already has one it loads it back and updates it. CheckUserState returns 0 while
 * the registration awaits approval.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static Portal.Tests.FormDriver;

namespace Portal.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Looked up by name; the tests reach its members only by reflection.
        /// </summary>
        static readonly Type Program = typeof(frmPortal).Assembly.GetType("Portal.Program");

        [Fact]
        public void Missing_program_file_is_downloaded_from_the_update_site()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ionic.Zip.dll");
            File.Delete(file);
            Brivora.Brivora.Download("Ionic.Zip.dll", "");
            // The restored file must match the copy served from stubs/update-site byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Root, "stubs", "update-site", "Ionic.Zip.dll")), File.ReadAllBytes(file));
        }

        [Fact]
        public void Start_without_the_updater_library_downloads_it_and_goes_on()
        {
            string dir = NewFolder();
            // The build is copied into a fresh folder, so deleting files here leaves the shared
            // output intact.
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "Portal", "bin", "Debug")))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            File.Delete(Path.Combine(dir, "Iyond.Utility.dll"));
            File.Delete(Path.Combine(dir, "FullPcMsg.xml"));
            using (Process portal = Process.Start(new ProcessStartInfo("mono", "Portal.exe") { WorkingDirectory = dir, UseShellExecute = false }))
            {
                try
                {
                    // The machine check writes FullPcMsg.xml once the update has gone through.
                    DateTime end = DateTime.Now.AddSeconds(60);
                    // Stops on the machine-check file, an early exit, or after 60 seconds.
                    while (!File.Exists(Path.Combine(dir, "FullPcMsg.xml")) && !portal.HasExited && DateTime.Now < end)
                        System.Threading.Thread.Sleep(100);
                    Assert.False(portal.HasExited, "Portal.exe ended at start");
                    Assert.True(File.Exists(Path.Combine(dir, "FullPcMsg.xml")), "no machine check");
                }
                finally
                {
                    // The process is killed here so it never outlives the test.
                    if (!portal.HasExited)
                        portal.Kill();
                }
            }
            // The downloaded library must equal the stub build.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Root, "stubs", "Iyond.Utility", "bin", "Debug", "Iyond.Utility.dll")), File.ReadAllBytes(Path.Combine(dir, "Iyond.Utility.dll")));
        }

        [Fact]
        public void Unknown_machine_applies_and_re_applies_but_stays_unapproved()
        {
            string pcno = Brivora.Brivora.AddKey(Guid.NewGuid().ToString());
            // A new GUID gives a machine number that no earlier test has registered.
            Set(Program, "PCNO", pcno);
            Assert.Equal(0, Call(Program, "CheckUserState"));

            using (UserSubmit form = new UserSubmit(pcno))
            {
                Get<TextBox>(form, "txtCompany").Text = "某某报关行";
                Get<TextBox>(form, "txtuserName").Text = "李四";
                Get<TextBox>(form, "txtPhone").Text = "13800138000";
                Assert.Equal(new[] { "本机申请提交成功,请等待服务器端的审批!" }, Click(form, "btn_submit"));
            }
            using (UserSubmit form = new UserSubmit(pcno))
            {
                Assert.Equal("某某报关行", Get<TextBox>(form, "txtCompany").Text);
                Assert.Equal("李四", Get<TextBox>(form, "txtuserName").Text);
                Assert.Equal("13800138000", Get<TextBox>(form, "txtPhone").Text);
                // The second open loads the stored application back into the form, and txtUser
                // shows Admin.
                Assert.Equal("Admin", Get<TextBox>(form, "txtUser").Text);
                Get<TextBox>(form, "txtPhone").Text = "010-12345678";
                // Submitting again reports an update rather than a new application.
                Assert.Equal(new[] { "再次提交申请信息成功,请等待服务器端的审批!" }, Click(form, "btn_submit"));
            }
            DataTable rows = Sql(ServerDb, "select Sate, Phone from UserOfJiQiMa where JiQiMa = @p", "@p", pcno);
            Assert.Equal(1, rows.Rows.Count);
            // There is still only one row, with Sate 0 and the new phone, so the re-submit updated
            // it in place; 010-12345678 passes the phone check.
            Assert.Equal("0|010-12345678", rows.Rows[0][0] + "|" + rows.Rows[0][1]);
            Assert.Equal(0, Call(Program, "CheckUserState"));
        }

        [Fact]
        public void Application_refuses_empty_fields_and_a_bad_phone_and_goes_through_after_reset()
        {
            string pcno = Brivora.Brivora.AddKey(Guid.NewGuid().ToString());
            using (UserSubmit form = new UserSubmit(pcno))
            {
                Get<TextBox>(form, "txtCompany").Text = "某某报关行";
                Get<TextBox>(form, "txtuserName").Text = "李四";
                // With the phone empty, the form refuses before the phone format is checked.
                Assert.Equal(new[] { "以上信息不能为空！" }, Click(form, "btn_submit"));
                Get<TextBox>(form, "txtPhone").Text = "12345";
                // 12345 fails the phone format check, and neither refusal reaches the server.
                Assert.Equal(new[] { "座机号格式不正确(格式:01080808099)，请重新输入！" }, Click(form, "btn_submit"));
                Assert.Equal(0, Sql(ServerDb, "select * from UserOfJiQiMa where JiQiMa = @p", "@p", pcno).Rows.Count);

                // btn_c clears the three fields without showing a box.
                Assert.Empty(Click(form, "btn_c"));
                Assert.Equal("", Get<TextBox>(form, "txtCompany").Text + Get<TextBox>(form, "txtuserName").Text + Get<TextBox>(form, "txtPhone").Text);
                Get<TextBox>(form, "txtCompany").Text = "另一报关行";
                Get<TextBox>(form, "txtuserName").Text = "王五";
                Get<TextBox>(form, "txtPhone").Text = "13900139000";
                Assert.Equal(new[] { "本机申请提交成功,请等待服务器端的审批!" }, Click(form, "btn_submit"));
            }
            DataTable rows = Sql(ServerDb, "select Company, Phone from UserOfJiQiMa where JiQiMa = @p", "@p", pcno);
            Assert.Equal("另一报关行|13900139000", rows.Rows[0][0] + "|" + rows.Rows[0][1]);
        }
    }
}
