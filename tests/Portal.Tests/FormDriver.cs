/*
 * Helpers the UI tests share: they open frmPortal, reach private fields and methods by reflection,
 * raise button clicks and collect the message boxes those clicks show, and build test PDFs and
 * SQLite files. Click goes through Answering, which runs the handler on the UI thread while a
 * WinForms timer closes each box. PumpUntil keeps that thread turning while background work
 * finishes. The tests share the form's files, databases and static fields, so the assembly runs
 * them one at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Portal.Tests
{
    /// <summary>
    /// Drives the program's forms as a user would: presses their buttons, answers the message boxes
    /// they show, and pumps the UI thread while a worker runs.
    /// </summary>
    static class FormDriver
    {
        /// <summary>
        /// Lets reflection reach private and protected members, on instances or on types.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static readonly string Root = FindRoot();

        /// <summary>
        /// Walks up from the output folder until one holds Portal.sln. The trailing '/' is trimmed
        /// first because GetDirectoryName of a path ending in a separator returns that same folder
        /// rather than its parent.
        /// </summary>
        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Portal.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>Runs action, closing each message box it shows; returns their texts.</summary>
        public static List<string> Answering(Action action)
        {
            List<string> texts = new List<string>();
            // A WinForms timer ticks only on the UI thread, which a modal message box keeps
            // pumping, so each box is found and closed while action is still waiting on it.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // ToList copies the open forms first because closing a box changes
                // Application.OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.Add((string)box.GetType().GetField("msgbox_text", All).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
        }

        /// <summary>
        /// A Type target calls a static method and anything else an instance method. The inner
        /// exception is rethrown so a test sees the method's own exception rather than the
        /// reflection wrapper.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            try
            {
                return type.GetMethod(method, All).Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Raises the Click of the form's control in the given field, as a press of it does.</summary>
        public static List<string> Click(object form, string control)
        {
            // OnClick is protected, so it is invoked by reflection. The returned list is empty
            // when the click shows no box.
            return Answering(() => Call(Get<Control>(form, control), "OnClick", EventArgs.Empty));
        }

        public static T Get<T>(object target, string field)
        {
            Type type = target as Type ?? target.GetType();
            return (T)type.GetField(field, All).GetValue(target is Type ? null : target);
        }

        public static void Set(object target, string field, object value)
        {
            Type type = target as Type ?? target.GetType();
            type.GetField(field, All).SetValue(target is Type ? null : target, value);
        }

        /// <summary>Pumps the UI thread until done holds, for at most the given seconds.</summary>
        public static void PumpUntil(Func<bool> done, int seconds)
        {
            // The assertion fails with "timed out" once the deadline passes. DoEvents lets timer
            // ticks and results posted back to the UI thread run between checks.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public static frmPortal ShowPortal()
        {
            frmPortal form = new frmPortal();
            // DoEvents handles the messages that Show queued before the test touches the form.
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static List<string> Rows(DataTable table)
        {
            // Each row's text is in the "result" column.
            return table.Rows.Cast<DataRow>().Select(r => r["result"].ToString()).ToList();
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "portal-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A PDF with one page per image; each image is noise of the given size, saved as JPEG.</summary>
        public static void WritePdf(string path, int pages, int width, int height)
        {
            // The seed depends on pages and width, so equal arguments give identical files.
            Random random = new Random(pages * width);
            iTextSharp.text.Document document = new iTextSharp.text.Document();
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                iTextSharp.text.pdf.PdfWriter.GetInstance(document, fs);
                document.Open();
                for (int p = 0; p < pages; p++)
                {
                    using (Bitmap bitmap = new Bitmap(width, height))
                    using (MemoryStream jpg = new MemoryStream())
                    {
                        // Random colours on one pixel in four keep the JPEG from compressing well.
                        // At 1200 by 1700 that is 600 × 850 = 510000 noisy pixels.
                        for (int x = 0; x < width; x += 2)
                            for (int y = 0; y < height; y += 2)
                                bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                        bitmap.Save(jpg, ImageFormat.Jpeg);
                        document.NewPage();
                        iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(jpg.ToArray());
                        // Each image is fitted inside 500 by 700 points so it stays on one page.
                        image.ScaleToFit(500, 700);
                        document.Add(image);
                    }
                }
                document.Close();
            }
        }

        /// <summary>Runs SQL on a SQLite file with its parameters given as name/value pairs.</summary>
        public static DataTable Sql(string file, string sql, params object[] parameters)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                // Parameters come as a name followed by its value, so "@p", pcno makes one
                // parameter @p.
                for (int i = 0; i < parameters.Length; i += 2)
                    command.Parameters.Add(new SqliteParameter((string)parameters[i], parameters[i + 1]));
                DataTable table = new DataTable();
                new SqliteDataAdapter(command).Fill(table);
                return table;
            }
        }

        /// <summary>Makes the SQLite file anew from the shipped schema.</summary>
        public static void FreshDb(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // File.Delete does nothing when the file is missing, so this also creates a first
            // database.
            File.Delete(file);
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                // The whole schema script runs as one command.
                new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")), connection).ExecuteNonQuery();
            }
        }

        public static string LocalDb
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Local.db"); }
        }

        public static string ServerDb
        {
            get { return Path.Combine(Root, "DocAttachedService", "App_Data", "Server.db"); }
        }
    }
}
