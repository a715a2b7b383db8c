// 示例程序：像调用方一样调用 BaseBrivora 的辅助方法和 BLL 的记录方法，逐项打印结果。
// 运行：cd BaseBrivora/example/bin/Debug && MONO_IOMAP=all xvfb-run -a mono BaseBrivoraExample.exe
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BaseBrivora;
using BLL;
using DAL;
using DevComponents.DotNetBar.Controls;
using Mono.Data.Sqlite;
using Brivora = BaseBrivora.BaseBrivora;

namespace BaseBrivoraExample
{
    /// <summary>
    /// 打印配置（调用方自己的配置类，由 PrintSetConfigListCollection 存取）
    /// </summary>
    public class PrintSetConfig
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public bool IsPrintIndex { get; set; }
        /// <summary>
        /// Names of grid columns handed to PrintDGV as the columns to print; the example sets
        /// ColID, ColFileName and ColAmount.
        /// </summary>
        public string[] ColumnNames { get; set; }
    }

    /// <summary>
    /// 不经打印机，把每一页画进 PNG 文件的 PrintDocument（Mono 的预览也要求装有打印机）
    /// </summary>
    public class PngPrintDocument : PrintDocument
    {
        /// <summary>
        /// Runs the protected OnBeginPrint, OnPrintPage and OnEndPrint directly instead of Print,
        /// so PrintPage handlers draw onto a bitmap Graphics. It keeps rendering pages while the
        /// handler sets HasMorePages and returns the saved file paths in page order.
        /// </summary>
        public List<string> PrintToPng(string prefix)
        {
            List<string> files = new List<string>();
            OnBeginPrint(new PrintEventArgs());
            PrintPageEventArgs e;
            do
            {
                // Each page is a fresh white 827×1169 bitmap. A margin of 100 on every side gives
                // margin bounds of 627×969 (827−200, 1169−200). PageSettings is null, so handlers
                // must not read it.
                using (Bitmap page = new Bitmap(827, 1169))
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    e = new PrintPageEventArgs(g, new Rectangle(100, 100, 627, 969), new Rectangle(0, 0, 827, 1169), null);
                    OnPrintPage(e);
                    // Files are numbered from 1, so the first page is saved as prefix + "1.png" in
                    // the current directory.
                    string file = Path.Combine(Environment.CurrentDirectory, prefix + (files.Count + 1) + ".png");
                    page.Save(file, System.Drawing.Imaging.ImageFormat.Png);
                    files.Add(file);
                }
            } while (e.HasMorePages);
            OnEndPrint(new PrintEventArgs());
            return files;
        }
    }

    static class Program
    {
        /// <summary>
        /// 下一个保存对话框要填入的文件
        /// </summary>
        static string savePath;
        /// <summary>
        /// Forms already answered; a dialog still open on the next 200 ms tick is skipped instead
        /// of being clicked again.
        /// </summary>
        static readonly List<Form> answered = new List<Form>();

        /// <summary>
        /// 应答模态对话框：保存对话框填入 savePath，消息框按默认按钮
        /// </summary>
        static void AnswerDialogs(object sender, EventArgs e)
        {
            // Iterates over a copy of OpenForms rather than the live collection.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                Button accept = form.AcceptButton as Button;
                // Only modal forms whose accept button is a Button qualify. This skips the
                // example's own form, which is never shown.
                if (!form.Modal || accept == null || answered.Contains(form))
                    continue;
                answered.Add(form);
                // The first ComboBox with DropDown style is taken as the file-name field. Message
                // boxes have none, so for them only the accept button is pressed.
                ComboBox fileName = form.Controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (fileName != null)
                    fileName.Text = savePath;
                Console.WriteLine("    对话框[" + form.Text + "] 按 " + accept.Text + (fileName != null ? " -> " + savePath : ""));
                // BeginInvoke queues the click to run after this tick handler returns, inside the
                // dialog's own message loop.
                form.BeginInvoke((MethodInvoker)accept.PerformClick);
            }
        }

        static void Show(string name, object value)
        {
            Console.WriteLine(name + " = " + (value == null ? "null" : value.ToString()));
        }

        [STAThread]
        static void Main()
        {
            // This Windows Forms timer only ticks while messages are pumped. Main never calls
            // Application.Run, so AnswerDialogs only runs inside the modal loops of dialogs that
            // the helpers open.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += AnswerDialogs;
            timer.Start();
            // The instance is needed for instance members such as convertUpperChinses, GetValue,
            // PrintDGV and its paging counters; the other helpers are called statically through
            // the alias.
            Brivora brivora = new Brivora();

            Console.WriteLine("== 密钥、配置、加解密、转码 ==");
            Show("AddKey(\"admin\")", Brivora.AddKey("admin"));
            Show("SplitChar（App.config）", Brivora.SplitChar);
            // Mono 的 RefreshSection 不重新读取配置，运行中的 AppSettings 仍是启动时的值，故从配置文件读回
            Brivora.EditSectionValue("SplitChar", "#");
            Show("EditSectionValue(\"SplitChar\", \"#\") 后配置文件中的 SplitChar", SavedSetting("SplitChar"));
            // The property setter is checked the same way as EditSectionValue, by reading the
            // saved file rather than the property.
            Brivora.SplitChar = "|";
            Show("SplitChar = \"|\" 后配置文件中的 SplitChar", SavedSetting("SplitChar"));
            string secret = Brivora.Encrypt("Brivora8", "报关单附件 2024");
            Show("Encrypt(\"Brivora8\", \"报关单附件 2024\")", secret);
            Show("Decrypt(\"Brivora8\", …)", Brivora.Decrypt("Brivora8", secret));
            // Prints True only when decrypting with a different key returns an empty string.
            Show("Decrypt(\"WrongKey\", …) 为空", Brivora.Decrypt("WrongKey", secret) == "");
            string hex = Brivora.Hex("附件A\t1", "gb2312");
            Show("Hex(\"附件A\\t1\", \"gb2312\")", hex);
            // The tab and the Chinese characters test that the round trip through gb2312 hex gives
            // back the exact input.
            Show("UnHex(…, \"gb2312\") 还原", Brivora.UnHex(hex, "gb2312") == "附件A\t1");
            // The inputs cover a fraction, round amounts of growing size, a zero digit inside the
            // fraction, zero and a non-numeric string.
            foreach (string money in new string[] { "1234.56", "100", "100000", "100000000", "10.05", "0", "abc" })
                Show("convertUpperChinses(\"" + money + "\")", brivora.convertUpperChinses(money));
            // Quotes are added so that an empty result is visible in the output.
            Show("GetValue(DBNull)", "\"" + brivora.GetValue(DBNull.Value) + "\"");
            Show("GetValue(\"2024-03-05 10:20:30\")", brivora.GetValue("2024-03-05 10:20:30"));
            Show("GetValue(12.5)", brivora.GetValue(12.5));
            Show("GetDecimalValue(\"12.50\")", brivora.GetDecimalValue("12.50"));
            Show("GetDecimalValue(\"abc\")", brivora.GetDecimalValue("abc"));

            Console.WriteLine("== 表格 ==");
            Form form = new Form();
            form.Name = "FrmExample";
            DataGridViewX dgv = new DataGridViewX();
            dgv.Name = "dgvDoc";
            // Without the new-row placeholder, the grid holds exactly the four rows added below,
            // and every loop over Rows sees only those.
            dgv.AllowUserToAddRows = false;
            form.Controls.Add(dgv);
            Panel panel = new Panel();
            form.Controls.Add(panel);
            TextBox txtAmount = new TextBox();
            form.Controls.Add(txtAmount);
            AddColumn(dgv, new DataGridViewCheckBoxColumn(), "ColCheck", "选择", "Check", typeof(bool));
            AddColumn(dgv, new DataGridViewTextBoxColumn(), "ColID", "编号", "ID", typeof(string));
            AddColumn(dgv, new DataGridViewTextBoxColumn(), "ColFileName", "文件名", "FileName", typeof(string));
            AddColumn(dgv, new DataGridViewTextBoxColumn(), "ColAmount", "金额", "Amount", typeof(decimal));
            AddColumn(dgv, new DataGridViewTextBoxColumn(), "ColCreateTime", "创建时间", "CreateTime", typeof(DateTime));
            AddColumn(dgv, new DataGridViewTextBoxColumn(), "ColRowType", "行类型", "RowType", typeof(string));
            dgv.Rows.Add(true, "1", "发票|副本.pdf", 120.50m, "2024-03-05 10:20:30", "0");
            dgv.Rows.Add(false, "2", "装箱单.pdf", 80m, "2024-03-06 09:00:00", "1");
            dgv.Rows.Add(true, "3", "提运单.pdf", 19.5m, "2024-03-07 15:30:00", "3");
            dgv.Rows.Add(false, "合计", "", 220m, "", "2");
            int selCount;
            // CanDel reads the check column and the ID column by name, and returns the IDs it
            // finds along with a count through selCount.
            string[] ids = Brivora.CanDel(dgv, "ColCheck", "ColID", out selCount);
            Show("CanDel(dgv, \"ColCheck\", \"ColID\")", string.Join(",", ids) + "（" + selCount + " 行）");
            Brivora.SetDataGridViewRowStyle(dgv);
            foreach (DataGridViewRow row in dgv.Rows)
                Show("SetDataGridViewRowStyle 第" + (row.Index + 1) + "行(ColRowType=" + row.Cells["ColRowType"].Value + ")",
                    (row.DefaultCellStyle.ForeColor.IsEmpty ? "默认" : row.DefaultCellStyle.ForeColor.Name) + (row.DefaultCellStyle.Font != null && row.DefaultCellStyle.Font.Bold ? " 粗体" : ""));

            DataGridViewColumnSetConfig columnSet = Brivora.GetDefaultDataGridViewColumnObjectSet(dgv);
            Show("GetDefaultDataGridViewColumnObjectSet(dgv)", string.Join(",", columnSet.ListDataGridViewColumnObject.Select(c => c.FullName + ":" + c.IsVisiable)));
            columnSet.ListDataGridViewColumnObject.First(c => c.ColumnName == "ColCreateTime").IsVisiable = false;
            Show("SetDefaultDataGridViewColumnObjectSet（隐藏 ColCreateTime）", Brivora.SetDefaultDataGridViewColumnObjectSet(columnSet.ListDataGridViewColumnObject));
            // The column set is fetched again rather than reusing columnSet, so the printout
            // reflects what was saved.
            BindingList<DataGridViewColumnObject> savedColumns = Brivora.GetDefaultDataGridViewColumnObjectSet(dgv).ListDataGridViewColumnObject;
            Show("读回 DATAGRIDVIEWXSETCONFIG.XML", string.Join(",", savedColumns.Select(c => c.ColumnName + ":" + c.IsVisiable)));
            Brivora.SetDataGridViewColumnVisiable(dgv, savedColumns);
            Show("SetDataGridViewColumnVisiable 后可见列", string.Join(",", dgv.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name)));

            PrintSetConfig printSet = PrintSetConfigListCollection<PrintSetConfig>.GetPrintSetConfig();
            // On a first run the title can be null; Show prints that as "null".
            Show("GetPrintSetConfig() 原有标题", printSet.Title);
            printSet.Title = "报关单附件清单";
            printSet.Author = "张三";
            printSet.IsPrintIndex = true;
            printSet.ColumnNames = new string[] { "ColID", "ColFileName", "ColAmount" };
            Show("SetPrintSetConfig(…)", PrintSetConfigListCollection<PrintSetConfig>.SetPrintSetConfig(printSet));
            printSet = PrintSetConfigListCollection<PrintSetConfig>.GetPrintSetConfig();
            Show("读回 PRINTSETCONFIG.XML", printSet.Title + "/" + printSet.Author + "/" + printSet.IsPrintIndex + "/" + string.Join(",", printSet.ColumnNames));

            BindingListCollection<DataGridViewColumnObject> sorted = Brivora.ConvertToBindingCollectionList(savedColumns);
            // Sorts by the ColumnName property descriptor in descending order.
            sorted.Sort(TypeDescriptor.GetProperties(typeof(DataGridViewColumnObject))["ColumnName"], ListSortDirection.Descending);
            Show("BindingListCollection.Sort(ColumnName 降序)", string.Join(",", sorted.Select(c => c.ColumnName)));
            ((IBindingList)sorted).ApplySort(TypeDescriptor.GetProperties(typeof(DataGridViewColumnObject))["HeadText"], ListSortDirection.Ascending);
            Show("IBindingList.ApplySort(HeadText 升序)", string.Join(",", sorted.Select(c => c.HeadText)) + "（IsSorted=" + ((IBindingList)sorted).IsSorted + "）");

            // ColCheck is exported and ColRowType is not.
            string[] exportColumns = new string[] { "ColCheck", "ColID", "ColFileName", "ColAmount", "ColCreateTime" };
            // savePath must be set before the export, because the timer types it into the save
            // dialog. Deleting any older file first, which does nothing if the file is absent,
            // makes sure the listing below shows this run's output.
            savePath = Path.Combine(Environment.CurrentDirectory, "export.xls");
            File.Delete(savePath);
            Brivora.SaveAsToExcel(dgv, exportColumns);
            Console.WriteLine("SaveAsToExcel 写出 " + savePath + ":");
            // Tabs are shown as <TAB> so the column separators in the Excel export are visible.
            foreach (string line in File.ReadAllLines(savePath))
                Console.WriteLine("    " + line.Replace("\t", "<TAB>"));
            savePath = Path.Combine(Environment.CurrentDirectory, "export.txt");
            File.Delete(savePath);
            Brivora.SaveAsToTxt(dgv, exportColumns, ",");
            Console.WriteLine("SaveAsToTxt(…, \",\") 写出 " + savePath + ":");
            foreach (string line in File.ReadAllLines(savePath))
                Console.WriteLine("    " + line);

            PngPrintDocument printDocument = new PngPrintDocument();
            // The handler passes the document as sender; brivora keeps the row and page position
            // between calls, which is what lets PrintDGV continue across pages.
            printDocument.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                brivora.PrintDGV(sender, e, dgv, printSet.Title, printSet.ColumnNames, printSet.IsPrintIndex, printSet.Author);
            };
            List<string> pages = printDocument.PrintToPng("print_page");
            // The paging counters are read after printing to show how far PrintDGV got.
            Show("PrintDGV 打印页", string.Join(",", pages.Select(p => Path.GetFileName(p))) + "（已打印 " + brivora.Currentrowpos + " 行，下一页号 " + brivora.CurrentPagePos + "）");

            BindingList<AmountColumn> amounts = new BindingList<AmountColumn>();
            AmountColumn amount = new AmountColumn();
            amount.ColName = "ColAmount";
            amount.ProName = "Amount";
            // Sums ColAmount over the rows whose RowType is not "2": 120.50 + 80 + 19.5 = 220.00,
            // which matches the total row.
            amount.DispValue = dgv.Rows.Cast<DataGridViewRow>().Where(r => r.Cells["ColRowType"].Value.ToString() != "2")
                .Sum(r => brivora.GetDecimalValue(r.Cells["ColAmount"].Value)).ToString("0.00");
            amounts.Add(amount);
            // AddAmountRow places a label for each AmountColumn in the panel; the label for
            // ColAmount is found below under the name "LAB" + ColName.
            Brivora.AddAmountRow(amounts, dgv, panel);
            Show("AddAmountRow 后 AmountGrid/PanelAmount", Brivora.AmountGrid.Name + "/" + Brivora.PanelAmount.Controls.Count + " 个标签");
            Label labAmount = (Label)Brivora.PanelAmount.Controls["LABColAmount"];
            Show("LABColAmount", labAmount.Text + " left=" + labAmount.Left + " width=" + labAmount.Width);
            // Changing the column width and reading the label width again shows whether the label
            // follows its column.
            dgv.Columns["ColAmount"].Width = 150;
            Show("ColAmount 宽度改为 150 后 LABColAmount 宽度", labAmount.Width);

            txtAmount.Text = "12.5";
            // The text already contains a dot, so '.' tests a second decimal point; (char)8 is
            // backspace. Handled true means the key was blocked.
            foreach (char key in new char[] { '7', 'a', '.', (char)8 })
            {
                KeyPressEventArgs press = new KeyPressEventArgs(key);
                Brivora.Control_KeyPress(txtAmount, press, null, typeof(decimal));
                Show("Control_KeyPress('" + (key == (char)8 ? "退格" : key.ToString()) + "', decimal) 拦截", press.Handled);
            }
            // With the format {0:0.00}, string.Format turns 12.5 into 12.50; the default "0.00" is
            // passed for input that is not a valid decimal.
            Brivora.Control_Leave(txtAmount, EventArgs.Empty, typeof(decimal), "0.00", "{0:0.00}");
            Show("Control_Leave(\"12.5\", decimal, \"{0:0.00}\")", txtAmount.Text);
            txtAmount.Text = "12x";
            // "12x" is not an int, so this call tests the default value "0".
            Brivora.Control_Leave(txtAmount, EventArgs.Empty, typeof(int), "0", "{0}");
            Show("Control_Leave(\"12x\", int, 默认 \"0\")", txtAmount.Text);

            Console.WriteLine("== 附件记录与机器注册 ==");
            // Must run before any BLL call so the tables exist.
            CreateDatabase();
            string stamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            List<DocAttached> docs = new List<DocAttached>();
            docs.Add(NewDoc(stamp, "1", Path.Combine(Environment.CurrentDirectory, "export.txt")));
            docs.Add(NewDoc(stamp, "2", Path.Combine(Environment.CurrentDirectory, "export.xls")));
            DocAttachedBLL docBll = new DocAttachedBLL();
            Show("DocAttachedBLL.Add(2 条)", docBll.Add(docs));
            DataTable unsent = docBll.GetAll();
            // The DataTable names this column PreEntryId, while the object property is EntryId.
            DataRow[] mine = unsent.Select("PreEntryId = '" + stamp + "'");
            Show("GetAll() 未发送", unsent.Rows.Count + " 条，本次 " + string.Join(",", mine.Select(r => r["ID"] + ":" + r["FileName"] + ":" + r["State"])));
            for (int i = 0; i < mine.Length; i++)
                docs[i].Id = mine[i]["ID"].ToString();
            // Only the first record is updated, so the next listing should still contain the
            // second.
            Show("Update(第1条) 标记已发送", docBll.Update(docs.Take(1).ToList()));
            Show("GetAll() 本次仍未发送", string.Join(",", docBll.GetAll().Select("PreEntryId = '" + stamp + "'").Select(r => r["ID"] + ":" + r["FileName"])));
            Show("AddWcf(2 条) 写入服务器库", docBll.AddWcf(docs));

            LoginBLL loginBll = new LoginBLL();
            string pcno = Brivora.AddKey(Environment.MachineName + stamp);
            Show("checkToPCNO(新机器码, 0) 行数", loginBll.checkToPCNO(pcno, 0).Rows.Count);
            Show("ADDPCNO(…)", loginBll.ADDPCNO(pcno, "示例公司", "13800000000", "zhangsan", "张三"));
            Show("checkToPCNO(机器码, 0)", RowText(loginBll.checkToPCNO(pcno, 0)));
            Show("checkToPCNO(机器码, 1) 行数", loginBll.checkToPCNO(pcno, 1).Rows.Count);
            Show("UpdatePCNO(…)", loginBll.UpdatePCNO(pcno, "示例公司二", "13900000000", "lisi", "李四"));
            Show("checkToPCNO(机器码, 0)", RowText(loginBll.checkToPCNO(pcno, 0)));

            List<DeclarationAttach> attaches = new List<DeclarationAttach>();
            // Only the first record is converted; its type code picks both the code and the file
            // type.
            foreach (DocAttached doc in docs.Take(1))
            {
                DeclarationAttach attach = new DeclarationAttach();
                attach.pre_entry_id = doc.EntryId;
                attach.fileName = doc.FileName;
                attach.code = WebAPIUnit.getTypeCode(doc.Type);
                attach.fileType = WebAPIUnit.getType(doc.Type);
                attach.fileStreambytes = WebAPIUnit.FileToStream(doc.Path);
                attach.fileSize = attach.fileStreambytes.Length;
                attaches.Add(attach);
            }
            Show("getType(\"3\") / getType(\"00000008\")", WebAPIUnit.getType("3") + " / " + WebAPIUnit.getType("00000008"));
            Show("FileToStream(export.txt) 字节数", attaches[0].fileSize);
            // Show prints "null" if FileToStream returns null for a path that does not exist.
            Show("FileToStream(不存在的文件)", WebAPIUnit.FileToStream(Path.Combine(Environment.CurrentDirectory, "missing.pdf")));
            Show("getJsonStr(…)", WebAPIUnit.getJsonStr(attaches));
            // The timer is stopped once no more dialogs can open.
            timer.Stop();
        }

        /// <summary>
        /// The Name set here is the key used by Cells["..."], the CanDel column arguments and the
        /// saved column set; DataPropertyName and ValueType are set alongside it.
        /// </summary>
        static void AddColumn(DataGridView dgv, DataGridViewColumn column, string name, string header, string property, Type valueType)
        {
            column.Name = name;
            column.HeaderText = header;
            column.DataPropertyName = property;
            column.ValueType = valueType;
            dgv.Columns.Add(column);
        }

        /// <summary>
        /// Builds an attachment with State "0", the state of the records that GetAll then lists as
        /// unsent.
        /// </summary>
        static DocAttached NewDoc(string entryId, string type, string path)
        {
            DocAttached doc = new DocAttached();
            doc.EntryId = entryId;
            doc.CustomsCode = "2201";
            doc.Type = type;
            doc.Path = path;
            doc.FileName = Path.GetFileName(path);
            doc.CreatePerson = "张三";
            doc.CreateTime = DateTime.Now;
            doc.State = "0";
            doc.CompanyCode = "3302960001";
            doc.CreateCode = "zhangsan";
            return doc;
        }

        static string SavedSetting(string key)
        {
            // Opens the exe configuration again from disk on every call. If the key is missing,
            // Settings[key] is null and .Value throws.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key].Value;
        }

        static string RowText(DataTable table)
        {
            // Each row's values are joined with commas and the rows with " | "; a table with no
            // rows gives an empty string.
            return string.Join(" | ", table.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));
        }

        /// <summary>
        /// 数据库文件不存在时按 schema.sql 建立
        /// </summary>
        static void CreateDatabase()
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(ConfigurationManager.AppSettings["ConnectionString"]);
            // The DataSource from the ConnectionString setting is combined with the base
            // directory; Path.Combine returns an absolute DataSource unchanged.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, builder.DataSource);
            // An existing file is left untouched, so schema.sql only runs when the database is
            // first created and later schema changes are not applied to an existing file.
            if (File.Exists(file))
                return;
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                // The whole of schema.sql is sent as one command text.
                using (SqliteCommand command = new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")), connection))
                    command.ExecuteNonQuery();
            }
            Console.WriteLine("按 schema.sql 建立 " + file);
        }
    }
}
