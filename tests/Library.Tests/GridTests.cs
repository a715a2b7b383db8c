/*
 * Tests the BaseBrivora grid helpers, the print settings store and BindingListCollection against
 * real WinForms grids. xUnit builds a new GridTests for every test, so each test runs with its own
 * temporary current directory, and Dispose restores the old directory and deletes the temporary
 * one. NewGrid builds the same four-column, two-row grid on a form whose Name identifies it.
 * Answering drives the modal dialogs the export methods open, supplying the file name and
 * accepting each dialog. Parallel runs are switched off because the current directory is
 * process-wide.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BaseBrivora;
using DevComponents.DotNetBar.Controls;
using Xunit;
using Brivora = BaseBrivora.BaseBrivora;

// GridTests moves the current directory, so no test may run beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Library.Tests
{
    public class PrintSet
    {
        public string Title { get; set; }
        public string Author { get; set; }
    }

    /// <summary>
    /// The settings files are written to the current directory, here a fresh temporary one.
    /// </summary>
    public class GridTests : IDisposable
    {
        /// <summary>
        /// The old directory is captured before the constructor changes it, so Dispose can restore
        /// it. The GUID makes the directory unique per test.
        /// </summary>
        readonly string oldDir = Environment.CurrentDirectory;
        readonly string dir = Path.Combine(Path.GetTempPath(), "Library.Tests." + Guid.NewGuid().ToString("N"));

        public GridTests()
        {
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDir;
            Directory.Delete(dir, true);
        }

        static DataGridViewX NewGrid(string formName)
        {
            // The form's Name is what separates stored column settings: the round-trip test keeps
            // FrmOther and FrmDoc apart.
            Form form = new Form();
            form.Name = formName;
            DataGridViewX dgv = new DataGridViewX();
            dgv.Name = "dgvDoc";
            // Off by default, so the grid holds exactly the two added rows. Tests that switch it
            // on also get the empty new-row line.
            dgv.AllowUserToAddRows = false;
            form.Controls.Add(dgv);
            foreach (DataGridViewColumn column in new DataGridViewColumn[] { new DataGridViewCheckBoxColumn(), new DataGridViewTextBoxColumn(),
                new DataGridViewTextBoxColumn(), new DataGridViewTextBoxColumn() })
                dgv.Columns.Add(column);
            string[] names = { "ColCheck", "ColID", "ColFileName", "ColAmount" };
            string[] headers = { "选择", "编号", "文件名", "金额" };
            Type[] types = { typeof(bool), typeof(string), typeof(string), typeof(decimal) };
            for (int i = 0; i < names.Length; i++)
            {
                dgv.Columns[i].Name = names[i];
                dgv.Columns[i].HeaderText = headers[i];
                // The data property is the column name without its "Col" prefix, e.g.
                // "ColFileName" becomes "FileName".
                dgv.Columns[i].DataPropertyName = names[i].Substring(3);
                dgv.Columns[i].ValueType = types[i];
            }
            // The "|" in the file name is expected to vanish on export. The amount 120.50m keeps
            // its two decimals and exports as "120.50".
            dgv.Rows.Add(true, "1", "发票|副本.pdf", 120.50m);
            dgv.Rows.Add(false, "2", "装箱单.pdf", 80m);
            return dgv;
        }

        [Fact]
        public void Column_settings_round_trip_per_grid()
        {
            DataGridViewX other = NewGrid("FrmOther");
            // Saves FrmOther's columns first, so the store holds two grids when FrmDoc is saved.
            Brivora.SetDefaultDataGridViewColumnObjectSet(Brivora.GetDefaultDataGridViewColumnObjectSet(other).ListDataGridViewColumnObject);
            BindingList<DataGridViewColumnObject> columns = Brivora.GetDefaultDataGridViewColumnObjectSet(NewGrid("FrmDoc")).ListDataGridViewColumnObject;
            // The check column is not part of the returned column list.
            Assert.Equal(new[] { "ColID", "ColFileName", "ColAmount" }, columns.Select(c => c.ColumnName));
            columns.First(c => c.ColumnName == "ColFileName").IsVisiable = false;
            Assert.Equal(1, Brivora.SetDefaultDataGridViewColumnObjectSet(columns));

            DataGridViewX reopened = NewGrid("FrmDoc");
            Brivora.SetDataGridViewColumnVisiable(reopened, Brivora.GetDefaultDataGridViewColumnObjectSet(reopened).ListDataGridViewColumnObject);
            // ColCheck stays visible even though it is absent from the list. Only ColFileName,
            // marked invisible, is hidden.
            Assert.Equal(new[] { "ColCheck", "ColID", "ColAmount" }, reopened.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name));
            reopened.Columns.Remove("ColAmount");
            // After ColAmount is removed, the list follows the grid's current columns rather than
            // the saved set.
            Assert.Equal(new[] { "ColID", "ColFileName" }, Brivora.GetDefaultDataGridViewColumnObjectSet(reopened).ListDataGridViewColumnObject.Select(c => c.ColumnName));
            // 6 is FrmOther's three columns plus FrmDoc's three.
            Assert.Equal(6, Brivora.GetDefaultDataGridViewColumnObjectSet().ColumnCount);
        }

        [Fact]
        public void Print_settings_round_trip()
        {
            // Before anything is saved, the returned object has a null Title.
            Assert.Null(PrintSetConfigListCollection<PrintSet>.GetPrintSetConfig().Title);
            PrintSetConfigListCollection<PrintSet>.SetPrintSetConfig(new PrintSet { Title = "报关单附件清单", Author = "张三" });
            PrintSet read = PrintSetConfigListCollection<PrintSet>.GetPrintSetConfig();
            Assert.Equal("报关单附件清单/张三", read.Title + "/" + read.Author);
            Assert.True(File.Exists(Path.Combine(dir, "PRINTSET.XML")));
        }

        /// <summary>
        /// Runs export, typing file into its save dialog and accepting every box it shows; returns the captions.
        /// </summary>
        static List<string> Answering(string file, Action export)
        {
            List<Form> answered = new List<Form>();
            // A WinForms Timer ticks on the UI thread while any message loop runs, including the
            // loop of a modal dialog. It therefore fires while export is blocked in ShowDialog.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    Button accept = form.AcceptButton as Button;
                    // Each modal form with a Button as AcceptButton is answered once. Forms
                    // already in the list are skipped on later ticks.
                    if (!form.Modal || accept == null || answered.Contains(form))
                        continue;
                    answered.Add(form);
                    // A DropDown-style combo box is taken to be the file-name box of a save
                    // dialog.
                    foreach (ComboBox fileName in form.Controls.OfType<ComboBox>().Where(c => c.DropDownStyle == ComboBoxStyle.DropDown))
                        fileName.Text = file;
                    // BeginInvoke queues the click, so the tick handler returns before the dialog
                    // closes and its loop ends.
                    form.BeginInvoke((MethodInvoker)accept.PerformClick);
                }
            };
            timer.Start();
            try
            {
                export();
            }
            finally
            {
                // The timer is disposed even when export throws, so it cannot answer dialogs of
                // later tests.
                timer.Dispose();
            }
            return answered.Select(f => f.Text).ToList();
        }

        [Fact]
        public void Export_writes_visible_data_columns_without_split_char()
        {
            DataGridViewX dgv = NewGrid("FrmDoc");
            // ColNone is not a column of the grid, and ColCheck is listed but absent from the
            // expected output.
            string[] columns = { "ColCheck", "ColNone", "ColID", "ColFileName", "ColAmount" };
            string txt = Path.Combine(dir, "out.txt");
            dgv.Columns["ColAmount"].Visible = false;
            Assert.Contains("注意", Answering(txt, () => Brivora.SaveAsToTxt(dgv, columns, ",")));
            Assert.Equal(new[] { "编号,文件名", "1,发票副本.pdf", "2,装箱单.pdf" }, File.ReadAllLines(txt));

            string xls = Path.Combine(dir, "out.xls");
            dgv.Columns["ColAmount"].Visible = true;
            dgv.AllowUserToAddRows = true;
            Assert.Contains("注意", Answering(xls, () => Brivora.SaveAsToExcel(dgv, columns)));
            // With the new-row line on, its empty cells give the final "\t\t" line.
            Assert.Equal(new[] { "编号\t文件名\t金额", "1\t发票副本.pdf\t120.50", "2\t装箱单.pdf\t80", "\t\t" }, File.ReadAllLines(xls));
        }

        [Fact]
        public void Delete_selection_takes_checked_rows_past_the_new_row_line()
        {
            DataGridViewX dgv = NewGrid("FrmDoc");
            dgv.AllowUserToAddRows = true;
            dgv.Rows.Add(true, "3", "合同.pdf", 1m);
            int count;
            // Rows 1 and 3 are checked. The third row was added while the new-row line was on.
            Assert.Equal(new[] { "1", "3" }, Brivora.CanDel(dgv, "ColCheck", "ColID", out count));
            Assert.Equal(2, count);
        }

        [Fact]
        public void Sorting_puts_null_values_first()
        {
            BindingListCollection<PrintSet> list = new BindingListCollection<PrintSet>
            {
                new PrintSet { Title = "B" }, new PrintSet(), new PrintSet { Title = "A" }
            };
            // Sorts through the PropertyDescriptor of Title.
            list.Sort(TypeDescriptor.GetProperties(typeof(PrintSet))["Title"], ListSortDirection.Ascending);
            Assert.Equal(new[] { null, "A", "B" }, list.Select(p => p.Title));
        }
    }
}
