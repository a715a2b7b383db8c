/*
 * Gathers WinForms helpers used by the wider program: app-setting edits, hashing and DES string
 * encryption, hex text conversion, key and leave handlers for numeric entry boxes, grid row
 * styling, delimited text export, paged grid printing, conversion of amounts to Chinese uppercase
 * currency words, and a footer panel of total labels kept aligned with a grid's columns. Column
 * display settings live in an XML file. The loaders create that file on first use and merge it
 * with a grid's live columns, and the save method overwrites it. Printing keeps its row and page
 * cursor in instance fields across PrintPage calls. The footer machinery keeps one grid and one
 * panel in static fields that its event handlers read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using DevComponents.DotNetBar.Controls;
using System.ComponentModel;
using DevComponents.DotNetBar;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

namespace BaseBrivora
{
	/// <summary>
	/// 基础辅助类过滤掉用不到的属性和方法
	/// </summary>
	public class BaseBrivora
	{
	    /// <summary>
	    /// Index of the next grid row PrintDGV will draw. It advances across pages and PrintDGV
	    /// never resets it, so a new print run starts where the last one stopped unless the caller
	    /// sets Currentrowpos back to 0.
	    /// </summary>
	    private int currentrowpos = 0;
	    /// <summary>
	    /// One-based number of the page PrintDGV draws next. PrintDGV increments it after every
	    /// page, so it must also be set back to 1 before printing again with the same instance.
	    /// </summary>
	    private int currentpagepos = 1;
        /// <summary>
        /// Grid registered by AddAmountRow. It is static, so one footer grid is tracked per
        /// process, and a later AddAmountRow call replaces the earlier one for all three scroll and
        /// width handlers.
        /// </summary>
        private static DataGridViewX dgvx = new DataGridViewX();
        public static DataGridViewX AmountGrid
        {
            get { return BaseBrivora.dgvx; }
            set { BaseBrivora.dgvx = value; }
        }
        /// <summary>
        /// Footer panel paired with AmountGrid; the label-alignment code looks up labels named
        /// "LAB" plus a column name inside it.
        /// </summary>
        private static System.Windows.Forms.Panel panelamount = new System.Windows.Forms.Panel();
        public static System.Windows.Forms.Panel PanelAmount
        {
            get { return BaseBrivora.panelamount; }
            set { BaseBrivora.panelamount = value; }
        }
        /// <summary>
        /// Fixed eight-byte initialization vector used by both Encrypt and Decrypt; a ciphertext
        /// decrypts only with the same key and these same bytes.
        /// </summary>
        private static byte[] IV = new byte[]{18, 52, 86, 120, 144, 171, 205, 239};
		/// <summary>
		/// 编辑app.cofing实时生效
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public static void EditSectionValue(string key, string value)
		{
			// Opens the configuration file of the running executable rather than a per-user file,
			// so the change applies to every user of that install.
			Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None); 
			
			// Removing first and then adding works whether or not the key already exists, and
			// leaves exactly one entry holding the new value.
			configuration.AppSettings.Settings.Remove(key); 
			configuration.AppSettings.Settings.Add(key, value);

			// Saving with Modified writes only changed sections. RefreshSection then drops the
			// cached appSettings, so later ConfigurationManager.AppSettings reads (such as the
			// SplitChar getter) see the new value without a restart.
			configuration.Save(ConfigurationSaveMode.Modified); 
			ConfigurationManager.RefreshSection("appSettings");
		}
		
		/// <summary>
		/// 系统主键密钥
		/// </summary>
		/// <param name="unSafeString"></param>
		/// <returns></returns>
        public static string AddKey(string unSafeString)
        {
            // Starts as null; string concatenation treats null as empty, so the first += yields
            // just the two hex digits of the first byte.
            string strResult=null;
            System.Security.Cryptography.MD5 md; 
            Encoding encoding; 
            // ASCII encoding turns every non-ASCII character into a question-mark byte, so
            // different non-ASCII inputs of equal length produce the same hash.
            encoding = Encoding.ASCII; 
            byte[] buffer = encoding.GetBytes(unSafeString); 
            md = System.Security.Cryptography.MD5.Create(); 
            byte[] hash = md.ComputeHash(buffer); 
            // Each of the 16 hash bytes becomes two lowercase hex digits, giving a 32-character
            // string; for example a byte of 10 becomes "0a".
            foreach(byte b in hash) 
            { 
                strResult += b.ToString("x2"); 
            } 
   　　	md.Clear();    
   　　	return strResult; 
        }
        
        //表头筛选时根据chcek判断需要删除的行,不考虑多表头panel
        /// <summary>
        /// 根据DGV的筛选条件，筛选中需要删除的行
        /// </summary>
        /// <param name="dgv"></param>
        /// <param name="colcheckName"></param>
        /// <param name="primaryKeyColName"></param>
        /// <param name="selrowCount"></param>
        /// <returns></returns>
        public static string[] CanDel(DataGridView dgv, string colcheckName, string primaryKeyColName, out int selrowCount)
        {
		    //用于取得需要删除的ISID
		    string delids = "";
		    // selrowCount is the reliable count of checked rows. When nothing is checked, the
		    // returned array still holds one empty string, because splitting an empty string
		    // yields one element.
		    selrowCount = 0;
		    for (int i = 0; i < dgv.Rows.Count; i++)
		    {
		        // A row counts as checked when its check cell text is "1", "true" in any letter
		        // case, or the mark "√". A null cell converts to an empty string and counts as
		        // unchecked.
		        if (Convert.ToString(dgv[colcheckName, i].Value) == "1" || Convert.ToString(dgv[colcheckName, i].Value).ToUpper() == "TRUE" || Convert.ToString(dgv[colcheckName, i].Value).ToUpper() == "√")
		        {
		            // The primary key cell of every checked row must be non-null, since ToString
		            // is called on it directly. Keys are joined with commas, so a key that
		            // contains a comma comes back as two entries.
		            delids = delids + dgv[primaryKeyColName, i].Value.ToString() + ",";
		            selrowCount++;
		        }
		    }
		    // Trimming the trailing comma before splitting keeps an empty last element out of the
		    // result; for example keys 7 and 9 build "7,9," and return {"7","9"}.
		    string[] ids = delids.TrimEnd(',').Split(',');
		    return ids;
		}
		
		/// <summary>
		/// 打印报表
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <param name="printdgv">被打印的表格</param>
		/// <param name="printtitle">打印表头标题</param>
		/// <param name="colName">DGV中需要打印的列名</param>
		/// <param name="isPrintIndex">是否打印序号</param>
		/// <param name="author">打印人姓名</param>
		public void PrintDGV(object sender, PrintPageEventArgs e, DataGridView printdgv, string printtitle, string[] colName,bool isPrintIndex,string author)
        {
            // Each printed row, including the header row, is 25 units tall in the page units of
            // the print Graphics.
            const int RowHeight = 25;
            int pageheight = e.MarginBounds.Height;
            // Rows that fit in the margin height, rounded down. For example, a margin height of
            // 1000 gives 40 rows per page, one of which is the header.
            int rowcountofThispage = Convert.ToInt32(Math.Floor(Convert.ToDecimal(pageheight) / Convert.ToDecimal(RowHeight)));
            int totalcount = 0;
            // With only one row per page the general formula would divide by zero through
            // rowcountofThispage - 1, so this branch counts one header row for every data row
            // instead.
            if (rowcountofThispage == 1)
            {
                totalcount = printdgv.RowCount * 2;
            }
            else
            {
                // Total printed rows are the data rows plus one header per page. For example, 100
                // data rows at 40 rows per page need ceil(100 / 39) = 3 headers, so totalcount is
                // 103.
                totalcount = printdgv.RowCount + Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(printdgv.RowCount) /
                    Convert.ToDecimal(rowcountofThispage - 1)));            
            }
            // Continuing the example, ceil(103 / 40) gives 3 pages; with an empty grid, totalcount
            // and pagecount are both 0.
            int pagecount = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(totalcount) / Convert.ToDecimal(rowcountofThispage)));
            // Drawing starts 60 units inside the physical page edge, not the margin rectangle,
            // while the row budget above comes from the margin height.
            int leftpos = e.PageBounds.Location.X + 60;
            int toppos = e.PageBounds.Location.Y + 60;
            // Width reserved for the sequence-number column; setting it to 0 when no index is
            // printed shifts every data column left.
            int indexpos = 60;
            if (!isPrintIndex)
            {
                indexpos = 0;
            }
            //打印数据
            Font font = new Font("宋体", 10);
            Font fontpagetitle = new Font("宋体", 12, FontStyle.Bold);
            Font fonttitle = new Font("宋体", 10, FontStyle.Bold);
            Pen pen = new Pen(Brushes.Black);

            int printrowcount = rowcountofThispage;
            // The last page draws only the remaining rows. In the 103-row example, page 3 gets 103
            // - 2 * 40 = 23 rows: one header plus 22 data rows. Pages 1 and 2 carry 39 data rows
            // each, which totals 100.
            if (CurrentPagePos == pagecount)
            {
                printrowcount = totalcount - (CurrentPagePos - 1) * rowcountofThispage;
            }
            // An empty grid still draws a one-row frame so the column headers appear.
            if (printdgv.RowCount == 0)
            {
                printrowcount = 1;
            }
            //1.打印DGV的标题
            if (CurrentPagePos == 1)
            {
                // The report title is drawn only on the first page, 30 units above the grid frame.
                e.Graphics.DrawString(printtitle, fontpagetitle, Brushes.Black, new Point(leftpos, toppos - 30));
            }
            //2.水平表格的横向线
            int dgvcellwidth = 0;
            // Every name in colName must be a column of printdgv; for an unknown name the indexer
            // returns no column and reading Width cannot succeed.
            for (int i = 0; i < colName.Length; i++)
            {
                dgvcellwidth += printdgv.Columns[colName[i]].Width;
            }
            dgvcellwidth += indexpos;
            // printrowcount rows need printrowcount + 1 horizontal lines: one above every row plus
            // the bottom edge.
            for (int i = 0; i < printrowcount + 1; i++)
            {
                e.Graphics.DrawLine(pen, new Point(leftpos, toppos + i * RowHeight), new Point(leftpos + dgvcellwidth, toppos + i * RowHeight));
            }
            //3.水平表格的纵向线
            int totalheight = printrowcount * RowHeight;
            // Left border of the table and right edge of the index column; when no index is
            // printed the two lines coincide.
            e.Graphics.DrawLine(pen, new Point(leftpos, toppos), new Point(leftpos, toppos + totalheight));
            e.Graphics.DrawLine(pen, new Point(leftpos + indexpos, toppos), new Point(leftpos + indexpos, toppos + totalheight));
            int dgvcellwidthtotal = 0;
            // Column i's right edge is the sum of the widths of columns 0 through i plus the
            // offsets. For example, widths 80 and 100 with an index column give lines at left +
            // 140 and left + 240.
            for (int i = 0; i < colName.Length; i++)
            {
                for (int j = 0; j < i + 1; j++)
                {
                    dgvcellwidthtotal += printdgv.Columns[colName[j]].Width;
                }
                dgvcellwidthtotal = dgvcellwidthtotal + leftpos + indexpos;
                e.Graphics.DrawLine(pen, new Point(dgvcellwidthtotal, toppos), new Point(dgvcellwidthtotal, toppos + totalheight));
                // Reset so the next column's sum starts from zero; the header and cell loops below
                // repeat the same pattern.
                dgvcellwidthtotal = 0;
            }
            //4.打印标题
            if(isPrintIndex)
                e.Graphics.DrawString("序号", fonttitle, Brushes.Black, new Point(leftpos + 5, toppos + 5));
            dgvcellwidthtotal = 0;
            // Summing only the columns before i gives each column's left edge, so with widths 80
            // and 100 the headers start at left + 60 and left + 140.
            for (int i = 0; i < colName.Length; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    dgvcellwidthtotal += printdgv.Columns[colName[j]].Width;
                }
                dgvcellwidthtotal = dgvcellwidthtotal + leftpos + indexpos;
                // Header text goes through GetValue like the cell values, so it gets the same null
                // and date handling.
                e.Graphics.DrawString(GetValue(printdgv.Columns[colName[i]].HeaderText), fonttitle, 
                    Brushes.Black, new Point(dgvcellwidthtotal,toppos+ 10));
                dgvcellwidthtotal = 0;
            }
            //5.打印表格具体内容
            dgvcellwidthtotal = 0;
            // Counting starts at 1 because row 0 of each page is the header band. The loop stops
            // at printrowcount, so a page holds printrowcount - 1 data rows.
            int printrow = 1;
            // Currentrowpos carries over between calls, so each PrintPage call continues from the
            // first row not yet printed.
            while (Currentrowpos < printdgv.RowCount)
            {
                if (printrow >= printrowcount)
                    break;
                if(isPrintIndex)
                    e.Graphics.DrawString(Convert.ToString(Currentrowpos + 1), font, Brushes.Black,
                    new Point(leftpos + 10, toppos + 10 + printrow * RowHeight));
                for (int j = 0; j < colName.Length; j++)
                {
                    for (int k = 0; k < j; k++)
                    {
                        dgvcellwidthtotal += printdgv.Columns[colName[k]].Width;
                    }
                    dgvcellwidthtotal = dgvcellwidthtotal + leftpos + indexpos;
                    // EditedFormattedValue gives the text as the grid formats it for display
                    // rather than the raw bound value.
                    e.Graphics.DrawString(GetValue(printdgv[colName[j], Currentrowpos].EditedFormattedValue), font, Brushes.Black,
                        new Point(dgvcellwidthtotal, toppos + 10 + printrow * RowHeight));
                    dgvcellwidthtotal = 0;
                }
                printrow++;
                Currentrowpos += 1;
            }
            // The footer under the table shows the author and "page x of y", using the page number
            // before it is advanced at the end of this call.
            e.Graphics.DrawString("制单人:"+author+"    当前" + CurrentPagePos.ToString() + "页,共" + pagecount.ToString() +
                "页     ",
                font, Brushes.Black, new Point(leftpos, toppos + totalheight + 5));
            // Tells the print framework to raise PrintPage again. Because CurrentPagePos is
            // compared before the increment below, the last page ends the sequence.
            if (CurrentPagePos < pagecount)
            {
                e.HasMorePages = true;
            }
            else
            {
                e.HasMorePages = false;
            }
            // Fonts and the pen are created for every page and released here, so no drawing
            // resources outlive a call.
            font.Dispose();
            fontpagetitle.Dispose();
            fonttitle.Dispose();
            pen.Dispose();
            // Advanced last, so every check above used the number of the page being drawn.
            CurrentPagePos += 1;
        }
        /// <summary>
        /// 打印
        /// </summary>
        public int Currentrowpos
        {
            get { return currentrowpos; }
            set { currentrowpos = value; }
        }
        /// <summary>
        /// 当前打印页数
        /// </summary>
        public int CurrentPagePos
        {
            get { return currentpagepos; }
            set { currentpagepos = value; }
        }
        /// <summary>
        /// 获取打印值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string GetValue(object obj)
        {
            DateTime dt;
            // DBNull and null both print as an empty string.
            if (obj == System.DBNull.Value || obj == null)
            {
                return "";
            }
            else if (DateTime.TryParse(obj.ToString(), out dt) && obj.ToString().IndexOf("-")>=0)
            {
                // Text counts as a date only when it parses as a DateTime and contains a hyphen;
                // text without a hyphen keeps its original form. Matching values print in the
                // current culture's short date pattern, which drops any time part.
                return Convert.ToDateTime(obj.ToString()).ToShortDateString();
            }
            else
            {
                return obj.ToString();
            }
        }
        /// <summary>
        /// 获取dgv可用作数据库列明的列头
        /// </summary>
        /// <param name="dgv"></param>
        /// <returns></returns>
        public string[] GetDGVColumnNameStack(DataGridView dgv)
        {
            // A column qualifies only when it is visible, bound to a data property and not
            // boolean, which leaves out checkbox columns and unbound display columns.
            string resultColumns = "";
            string[] result=new string[]{};
            for (int i = 0; i < dgv.Columns.Count; i++)
            {
                if(dgv.Columns[i].Visible && !String.IsNullOrEmpty(dgv.Columns[i].DataPropertyName)
                    && dgv.Columns[i].ValueType != typeof(bool))
                resultColumns =resultColumns+  dgv.Columns[i].Name + ",";
            }
            // With no qualifying column the result is a one-element array holding an empty string,
            // not an empty array.
            result= resultColumns.TrimEnd(',').Split(',');
            return result;
        }
        /// <summary>
        /// 取得decima
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public decimal GetDecimalValue(object value)
        {
            decimal result = 0.00m;
            // DBNull, null and any text that decimal.TryParse rejects all give 0. A value that
            // parses is then converted by Convert.ToDecimal on the original object.
            if (value == System.DBNull.Value)
            {
                return 0.00m;
            }
            else if (value == null)
            {
                return 0.00m;
            }
            else
            {
                if (!decimal.TryParse(value.ToString(), out result))
                {
                    return 0.00m;
                }
                else
                {
                    return Convert.ToDecimal(value);
                }
            }
        }
        /// <summary>   
        /// 解码方法   
        /// </summary>   
        /// <param name="hex">编码后的字符串</param>   
        /// <param name="charset">字符集</param>   
        /// <returns>解码的字符串</returns>   
        public static string UnHex(string hex, string charset)
        {
            // Commas, line feeds, backslashes and spaces between hex pairs are stripped before
            // pairing, and NUL characters become the digit '0'.
            if (hex == null) throw new ArgumentNullException("hex");
            hex = hex.Replace(",", "");
            hex = hex.Replace("\n", "");
            hex = hex.Replace("\\", "");
            hex = hex.Replace(" ", "");
            hex = hex.Replace("\0","0");
            if (hex.Length % 2 != 0)
            {
                hex += "20";//空格
            }
            // 需要将 hex 转换成 byte 数组。   
            byte[] bytes = new byte[hex.Length / 2];

            // The byte count is half the cleaned length by integer division, and character pairs
            // are read from the start of the text.
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each two-character slice is parsed as one hexadecimal byte; a non-hex pair
                // surfaces as an ArgumentException naming the hex parameter instead of a
                // FormatException.
                try
                {
                    // 每两个字符是一个 byte。   
                    bytes[i] = byte.Parse(hex.Substring(i * 2, 2),
                    System.Globalization.NumberStyles.HexNumber);
                }
                catch
                {
                    // Rethrow an exception with custom message.   
                    throw new ArgumentException("hex is not a valid hex number!", "hex");
                }
            }
            // The bytes are decoded with the named charset, so UnHex and Hex round-trip only when
            // both use the same charset; an unknown charset name makes GetEncoding throw.
            System.Text.Encoding chs = System.Text.Encoding.GetEncoding(charset);
            string str = chs.GetString(bytes);
            return str;
        }
        /// <summary>   
        /// 转码方法   
        /// </summary>   
        /// <param name="hex">要编码的字符串</param>   
        /// <returns>转码建成的字符串</returns>   
        public static string Hex(string hex, string charset)
        {
            // Each character is encoded on its own and its bytes are appended as two lowercase hex
            // digits, so a character that needs several bytes in the charset contributes several
            // pairs. For example, "A" in an ASCII-compatible charset yields "41".
            char[] chars = hex.ToCharArray();
            string str = string.Empty;
            for (int i = 0; i < chars.Length; i++)
            {
                byte[] bytes = System.Text.Encoding.GetEncoding(charset).GetBytes(chars[i].ToString());
                for (int j = 0; j < bytes.Length; j++)
                {
                    str += bytes[j].ToString("x2");
                }
            }
            return str;
        }
        /// <summary>
        /// 控件键盘技巧
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="control"></param>
        /// <param name="type"></param>
        public static void Control_KeyPress(object sender, KeyPressEventArgs e, Control control, Type type)
        {
            Control control1 = sender as Control;
            // Enter with no target control sends a Tab keystroke, so focus moves to the next
            // control in tab order; the Enter key itself is left unhandled.
            if (e.KeyChar == '\r' && control == null)
            {
                SendKeys.Send("{Tab}");
            }
            else if (e.KeyChar == '\r' && control != null)
            {
                // With a target control, Enter jumps straight to it instead of following the tab
                // order.
                control.Focus();
                control.Select();
            }
            else if (e.KeyChar ==(char)8)
            {
                // Character 8 is backspace, which is always let through so the user can delete in
                // numeric boxes.
                e.Handled = false;
            }
            else if (type == typeof(string))
            {
                // The string type allows every character; the checks below apply only to numeric
                // types.
                e.Handled = false;
            }
            else if (!char.IsNumber(e.KeyChar.ToString(), 0) &&
                !(type == typeof(decimal) && (e.KeyChar.ToString().ToUpper() == "." && control1.Text.IndexOf(".") < 0))
                )
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }
        
        /// <summary>
        /// 离开的时候判断格式是否符合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="type"></param>
        /// <param name="defaultText"></param>
        /// <param name="format"></param>
        public static void Control_Leave(object sender, EventArgs e, Type type, string defaultText
            ,string format)
        {
            Control control1 = sender as Control;
            // On leave, decimal text that fails to parse is replaced by defaultText, and valid
            // text is rewritten through format; for example a format of "{0:0.00}" turns "3.5"
            // into "3.50".
            if(type==typeof(decimal))
            {
                decimal result = new decimal(0);
                if(!decimal.TryParse(control1.Text,out result))
                {
                    control1.Text = defaultText;
                }
                else
                {
                    // The text is trimmed before Convert.ToDecimal, while TryParse above already
                    // accepted surrounding white space under its default number style.
                    control1.Text = string.Format(format, Convert.ToDecimal(control1.Text.Trim()));
                }
            }
            else if (type == typeof(int))
            {
                // Integer boxes follow the same rule: unparsable text becomes defaultText and
                // parsable text is reformatted. Types other than decimal and int are left alone.
                int result = 0;
                if (!int.TryParse(control1.Text, out result))
                {
                    control1.Text = defaultText;
                }
                else
                {
                    control1.Text = string.Format(format, Convert.ToInt32(control1.Text.Trim()));
                }
            }
        }
		/// <summary>
		/// DataGrid行风格--对账规则相关
		/// </summary>
        public static DataGridViewCellStyle RowStyleLittleAccount
        { 
            get 
            { 
                // Every read of this property builds a new style and a new Font, so rows assigned
                // from separate reads never share one style object.
                DataGridViewCellStyle style = new DataGridViewCellStyle(); 
                style.ForeColor = Color.Red;  
                style.BackColor = Color.FromKnownColor(KnownColor.MenuBar);  
                style.SelectionForeColor = Color.Red; 
                style.SelectionBackColor = Color.FromKnownColor(KnownColor.MenuBar); 
                style.Font = new Font("宋体", 10, FontStyle.Bold);
                return style;
            } 
        }
		/// <summary>
		/// DataGrid行风格--总计匹配规则相关
		/// </summary>
        public static DataGridViewCellStyle RowStyleTotal
        { get
            { 
                // Same colors and font as RowStyleLittleAccount; each of the two properties
                // returns its own fresh style.
                DataGridViewCellStyle style = new DataGridViewCellStyle(); 
                style.ForeColor = Color.Red;  
                style.BackColor = Color.FromKnownColor(KnownColor.MenuBar);  
                style.SelectionForeColor = Color.Red; 
                style.SelectionBackColor = Color.FromKnownColor(KnownColor.MenuBar); 
                style.Font = new Font("宋体", 10, FontStyle.Bold);
                return style;
            } 
        }
		/// <summary>
		/// DataGrid行风格--标题匹配规则相关
		/// </summary>
        public static DataGridViewCellStyle RowStyleTitle
        { 
            get 
            { 
                // Title rows use black text on the button-face color, unlike the red text of the
                // account and total styles.
                DataGridViewCellStyle style=new DataGridViewCellStyle();
                style.ForeColor = Color.Black;
                style.BackColor = Color.FromKnownColor(KnownColor.ButtonFace);
                style.SelectionForeColor = Color.Black;
                style.SelectionBackColor = Color.FromKnownColor(KnownColor.ButtonFace);
                style.Font = new Font("宋体", 10,FontStyle.Bold);
                return style;
            } 
        }
        /// <summary>
        /// 根据标志位去定义主体的风格格式
        /// </summary>
        /// <param name="dgv"></param>
        public static void SetDataGridViewRowStyle(DataGridView dgv)
        {
            int count = dgv.Rows.Count;
            // Grids without a ColRowType column are left untouched.
            if (dgv.Columns["ColRowType"] != null)
            {
                for (int i = 0; i < count; i++)
                {
                    // Every row's ColRowType value must be non-null, since ToString is called on
                    // it. "1", "2" and "3" choose the account, total and title styles; any other
                    // value keeps the row's existing style.
                    if (dgv["ColRowType",i].Value.ToString() == "1")//小账
                    {
                        dgv.Rows[i].DefaultCellStyle = RowStyleLittleAccount;
                    }
                    else if (dgv["ColRowType", i].Value.ToString() == "2")//总计
                    {
                        dgv.Rows[i].DefaultCellStyle = RowStyleTotal;
                    }
                    else if (dgv["ColRowType", i].Value.ToString() == "3")//标题
                    {
                        dgv.Rows[i].DefaultCellStyle = RowStyleTitle;
                    }
                }
            }
        }
        /// <summary>
        /// 将一个BindingList的值复制到一个BindingListCollection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listT"></param>
        /// <returns></returns>
        public static BindingListCollection<T> ConvertToBindingCollectionList<T>(BindingList<T> listT)
        {
            BindingListCollection<T> result = new BindingListCollection<T>();
            // A null source yields an empty collection rather than null; items are copied in list
            // order.
            if (listT != null)
            {
                foreach (T t in listT)
                {
                    result.Add(t);
                }
            }
            return result;
        }
        /// <summary>
        /// 导出到Excel,注意传入的columnName中不能有重复列
        /// </summary>
        /// <param name="dgv"></param>
        /// <param name="columnName"></param>
        public static void SaveAsToExcel(DataGridView dgv, string[] columnName)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            // The file gets an .xls name but its content is plain text: one header line and one
            // line per grid row, with columns separated by tabs.
            saveFileDialog.Filter = "Execl files (*.xls)|*.xls";
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.RestoreDirectory = true;
            // CreatePrompt asks the user before creating a file that does not yet exist.
            saveFileDialog.CreatePrompt = true;
            saveFileDialog.Title = "导出文件到Excel文件";
            saveFileDialog.FileName = "data";

            if (DialogResult.OK == saveFileDialog.ShowDialog())
            {
                Stream myStream;
                myStream = saveFileDialog.OpenFile();
                // Code page 0 selects the system's default code page, so characters outside that
                // code page cannot be written as they are.
                StreamWriter sw = new StreamWriter(myStream, System.Text.Encoding.GetEncoding(0));
                string str = "";
                try
                { //写标题   
                    int addcolnum = 0;
                    for (int i = 0; i < columnName.Length; i++)
                    {
                        // A column is written only when its name exists in the grid and it is
                        // visible, bound to a data property and not boolean, the same filter as
                        // GetDGVColumnNameStack. A name listed twice writes that column twice.
                        if (dgv.Columns.IndexOf(dgv.Columns[columnName[i]]) >= 0)
                            if (dgv.Columns[columnName[i]].Visible && !String.IsNullOrEmpty(dgv.Columns[columnName[i]].DataPropertyName)
                                && dgv.Columns[columnName[i]].ValueType != typeof(bool))
                            {
                                // addcolnum counts written columns so that a tab goes only between
                                // columns, never before the first.
                                if (addcolnum > 0)
                                {
                                    str += "\t";
                                }
                                // Line breaks and the configured SplitChar value are removed from
                                // header text. The SplitChar app setting must exist and be
                                // non-empty, because String.Replace rejects a null or empty search
                                // string.
                                str += dgv.Columns[columnName[i]].HeaderText.Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Replace(SplitChar, "");

                                addcolnum++;
                            }
                    }
                    sw.WriteLine(str);
                    //写内容   
                    for (int j = 0; j < dgv.Rows.Count; j++)
                    {
                        string tempStr = "";
                        addcolnum = 0;
                        for (int k = 0; k < columnName.Length; k++)
                        {
                            // Cell lines apply the same column filter as the header line, so every
                            // value lands under its header.
                            if (dgv.Columns.IndexOf(dgv.Columns[columnName[k]]) >= 0)
                                if (dgv.Columns[columnName[k]].Visible && !String.IsNullOrEmpty(dgv.Columns[columnName[k]].DataPropertyName)
                                    && dgv.Columns[columnName[k]].ValueType != typeof(bool))
                                {
                                    if (addcolnum > 0)
                                    {
                                        tempStr += "\t";
                                    }
                                    // Null cells convert to an empty string, and line breaks are
                                    // removed so one grid row stays one text line.
                                    tempStr += Convert.ToString(dgv[columnName[k], j].Value).Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Replace(SplitChar, "");
                                    addcolnum++;
                                }
                        }
                        sw.WriteLine(tempStr);
                    }
                    // Closing the writer flushes buffered text to the file before the success
                    // message appears; the finally block closes both streams again on every path.
                    sw.Close();
                    myStream.Close();

                    MessageBox.Show("导出已成功！", "注意", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                catch (Exception e)
                {
                    // Any failure while writing is shown in a message box with the full exception
                    // text instead of reaching the caller.
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    sw.Close();
                    myStream.Close();
                }
            }

        }
        /// <summary>
        /// 导出到记事本,列之间用传入的分隔符分开
        /// </summary>
        /// <param name="dgv"></param>
        /// <param name="columnName"></param>
        /// <param name="splitChar">列分隔符</param>
        public static void SaveAsToTxt(DataGridView dgv, string[] columnName, string splitChar)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "Txt files (*.txt)|*.txt";
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.CreatePrompt = true;
            saveFileDialog.Title = "导出文件到记事本文件";
            saveFileDialog.FileName = "data";

            if (DialogResult.OK == saveFileDialog.ShowDialog())
            {
                // Works like SaveAsToExcel, except that columns are joined with the splitChar
                // argument and the file gets a .txt name.
                Stream txtStream = saveFileDialog.OpenFile();
                StreamWriter writer = new StreamWriter(txtStream, System.Text.Encoding.GetEncoding(0));
                string headLine = "";
                try
                {
                    //写标题
                    int colCount = 0;
                    for (int i = 0; i < columnName.Length; i++)
                    {
                        DataGridViewColumn col = dgv.Columns[columnName[i]];
                        // The column is looked up once per name, and the same filter as the Excel
                        // export decides which columns are written.
                        if (dgv.Columns.IndexOf(col) >= 0 && col.Visible && !String.IsNullOrEmpty(col.DataPropertyName)
                            && col.ValueType != typeof(bool))
                        {
                            if (colCount > 0)
                            {
                                headLine += splitChar;
                            }
                            // Header and cell text lose line breaks and the configured SplitChar
                            // app setting value; the splitChar argument is used only to join
                            // columns.
                            headLine += col.HeaderText.Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Replace(SplitChar, "");
                            colCount++;
                        }
                    }
                    writer.WriteLine(headLine);
                    //写内容
                    for (int row = 0; row < dgv.Rows.Count; row++)
                    {
                        string line = "";
                        colCount = 0;
                        for (int i = 0; i < columnName.Length; i++)
                        {
                            DataGridViewColumn col = dgv.Columns[columnName[i]];
                            if (dgv.Columns.IndexOf(col) >= 0 && col.Visible && !String.IsNullOrEmpty(col.DataPropertyName)
                                && col.ValueType != typeof(bool))
                            {
                                if (colCount > 0)
                                {
                                    line += splitChar;
                                }
                                line += Convert.ToString(dgv[columnName[i], row].Value).Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Replace(SplitChar, "");
                                colCount++;
                            }
                        }
                        writer.WriteLine(line);
                    }
                    writer.Close();
                    txtStream.Close();

                    MessageBox.Show("导出已成功！", "注意", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
                finally
                {
                    writer.Close();
                    txtStream.Close();
                }
            }
        }
        /// <summary>
        /// 分割符
        /// </summary>
        public static string SplitChar
        {
            // Reads the app setting on every access. The setter persists a new value through
            // EditSectionValue, which writes it to the executable's config file and makes it
            // visible here at once.
            get { return System.Configuration.ConfigurationManager.AppSettings["SplitChar"]; }
            set { EditSectionValue("SplitChar",value); }
        }
        
        #region 将数字转换成rmb的文字
        private bool isString(string checkString)
        {
            // Returns true only for text that parses as a decimal greater than zero, so zero,
            // negatives and non-numbers are all rejected.
            try
            {
                decimal result=decimal.Parse(checkString);
                if (result > 0)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception er)
            {
                return false;
            }
        }
        /// <summary>
        /// 分解小数点前和小数点后 
        /// </summary>
        /// <param name="convertString">传入数字形式的字符串</param>
        /// <returns>rmb的中文</returns>
        public string convertUpperChinses(string convertString)
        {
            string resultString = "";
            // Zero, negative or non-numeric input and amounts above 999999999999 all return the
            // literal "0.00" instead of Chinese words.
            if (!isString(convertString))
            {
                return "0.00";
            }
            if (double.Parse(convertString) > 999999999999)
            {
                return "0.00";
            }
            string[] beforeSpac = null;
            // The integer part and the fraction are converted separately. For example, "12.34"
            // gives "壹拾贰" + "圆" + "叁角肆分" + "整" = "壹拾贰圆叁角肆分整", and "12" gives "壹拾贰圆整".
            beforeSpac = convertString.Split('.');
            if (beforeSpac.Length == 1)
            {
                return convertBefore(beforeSpac[0]) + "圆整";
            }
            else
            {
                resultString = convertBefore(beforeSpac[0]) + "圆";
                resultString = resultString + convertAfter(beforeSpac[1]) + "整";
                return resultString;
            }
        }
        /// <summary>
        /// 转换小数点前
        /// </summary>
        /// <param name="before">传入小数点前的字符串</param>
        /// <returns></returns>
        private string convertBefore(string before)
        {
            int beforeIndex = before.Length;
            string fourDigitString = "";
            string resultBefore = "";
            // Integer parts of up to 4 digits go straight to convertDigit. Parts of 5 to 8 digits
            // split into a 万 group and a final group of four, and parts of 9 to 12 digits add a 亿
            // group in front.
            if (beforeIndex > 4)
            {
                if (beforeIndex <= 8)
                {
                    // Example "10005": the last four digits "0005" become "零伍" and the leading "1"
                    // becomes "壹万", giving "壹万零伍".
                    fourDigitString = convertFourDigit(before.Substring(beforeIndex - 4, 4));
                    resultBefore = fourDigitString;
                    fourDigitString = convertDigit(before.Substring(0, beforeIndex - 4)) + "万";
                    resultBefore = fourDigitString + resultBefore;
                    // Clean-up passes over the joined groups; in the "10005" example neither
                    // pattern occurs and the text stays "壹万零伍".
                    resultBefore = resultBefore.Replace("零万", "零");
                    resultBefore = resultBefore.Replace("零零", "零");
                    return resultBefore;
                }
                if (beforeIndex <= 12)
                {
                    // For 9 to 12 digits the middle four digits always pass through
                    // convertFourDigit. An all-zero middle group converts to an empty string,
                    // leaving "万" directly after "亿", and replacing "亿万" with "亿" removes it.
                    fourDigitString = convertFourDigit(before.Substring(beforeIndex - 4, 4));
                    resultBefore = fourDigitString;
                    fourDigitString = convertFourDigit(before.Substring(beforeIndex - 8, 4)) + "万";
                    resultBefore = fourDigitString + resultBefore;
                    fourDigitString = convertDigit(before.Substring(0, beforeIndex - 8)) + "亿";
                    resultBefore = fourDigitString + resultBefore;
                    resultBefore = resultBefore.Replace("零亿", "亿");
                    resultBefore = resultBefore.Replace("零万", "万");
                    resultBefore = resultBefore.Replace("亿万", "亿");
                    resultBefore = resultBefore.Replace("零零", "零");
                    resultBefore = resultBefore.Replace("零零", "零");
                    return resultBefore;
                }
            }
            else
            {
                return convertDigit(before);
            }
            return resultBefore;
        }
        /// <summary>
        /// 当字符串的长度不为4的时候，调用此方法
        /// </summary>
        /// <param name="convertMiddFour">传入的字符串</param>
        /// <returns></returns>
        private string convertDigit(string convertMiddFour)
        {
            // Chooses the converter by digit count; a string of any other length, including an
            // empty one, yields an empty result.
            int indexMiddFour = convertMiddFour.Length;
            string resultStringMiddFour = "";
            switch (indexMiddFour)
            {
                case 4:
                    resultStringMiddFour = convertFourDigit(convertMiddFour);
                    break;
                case 3:
                    resultStringMiddFour = convertThreeDigit(convertMiddFour);
                    break;
                case 2:
                    resultStringMiddFour = convertTwoDigit(convertMiddFour);
                    break;
                case 1:
                    resultStringMiddFour = convertChinese(convertMiddFour);
                    break;
                default:
                    break;
            }
            return resultStringMiddFour;
        }
        /// <summary>
        /// 当字符串的长度为四的时候调用此方法
        /// </summary>
        /// <param name="fourDigit">传入字符串</param>
        /// <returns></returns>
        private string convertFourDigit(string fourDigit)
        {
            // Each digit gets its place word, then a zero followed by its place word collapses to
            // "零". For example, "1020" becomes "壹仟零佰贰拾零", then "壹仟零贰拾零", and trimming trailing
            // zeros gives "壹仟零贰拾".
            string resultFourDigit = convertChinese(fourDigit.Substring(0, 1)) + "仟";
            resultFourDigit = resultFourDigit + convertChinese(fourDigit.Substring(1, 1)) + "佰";
            resultFourDigit = resultFourDigit + convertChinese(fourDigit.Substring(2, 1)) + "拾";
            resultFourDigit = resultFourDigit + convertChinese(fourDigit.Substring(3, 1));
            resultFourDigit = resultFourDigit.Replace("零仟", "零");
            resultFourDigit = resultFourDigit.Replace("零佰", "零");
            resultFourDigit = resultFourDigit.Replace("零拾", "零");
            // Repeated because Replace does not revisit merged text: "零零零" becomes "零零" after one
            // pass and "零" after the next.
            resultFourDigit = resultFourDigit.Replace("零零", "零");
            resultFourDigit = resultFourDigit.Replace("零零", "零");
            resultFourDigit = resultFourDigit.Replace("零零", "零");
            // Trailing zeros are trimmed so round amounts end on a place word; for example "2000"
            // becomes "贰仟".
            return resultFourDigit.TrimEnd('零');
        }
        private string convertThreeDigit(string fourDigit)
        {
            // Three-digit version of the same scheme; for example "105" becomes "壹佰零伍".
            string resultFourDigit = convertChinese(fourDigit.Substring(0, 1)) + "佰";
            resultFourDigit = resultFourDigit + convertChinese(fourDigit.Substring(1, 1)) + "拾";
            resultFourDigit = resultFourDigit + convertChinese(fourDigit.Substring(2, 1));
            resultFourDigit = resultFourDigit.Replace("零佰", "零");
            resultFourDigit = resultFourDigit.Replace("零拾", "零");
            resultFourDigit = resultFourDigit.Replace("零零", "零");
            resultFourDigit = resultFourDigit.Replace("零零", "零");
            return resultFourDigit.TrimEnd('零');
        }
        private string convertTwoDigit(string fourDigit)
        {
            // Two-digit version: "20" becomes "贰拾" once the trailing zero is trimmed, and "12"
            // becomes "壹拾贰".
            string resultFourDigit = convertChinese(fourDigit.Substring(0, 1)) + "拾";
            resultFourDigit = resultFourDigit + convertChinese(fourDigit.Substring(1, 1));
            resultFourDigit = resultFourDigit.Replace("零拾", "零");
            resultFourDigit = resultFourDigit.Replace("零零", "零");
            return resultFourDigit.TrimEnd('零');
        }
        /// <summary>
        /// 处理小数点以后的数字
        /// </summary>
        /// <param name="after">传入传入小数点后的数字</param>
        /// <returns>返回rmb的中文书写格式</returns>
        private string convertAfter(string after)
        {
            int index = after.Length;
            string resultAfter = "";
            // A single fraction digit becomes only the 角 part, with no zero removal.
            if (index == 1)
            {
                resultAfter = convertChinese(after) + "角";
            }
            // Only the first two fraction digits are read, so extra digits are dropped without
            // rounding. A zero in either place removes that unit; for example "05" gives "伍分".
            if (index > 1)
            {
                resultAfter = convertChinese(after.Substring(0, 1)) + "角";
                resultAfter = resultAfter + convertChinese(after.Substring(1, 1)) + "分";
                resultAfter = resultAfter.Replace("零角", "");
                resultAfter = resultAfter.Replace("零分", "");
            }
            return resultAfter;
        }
        /// <summary>
        /// 将传入的数字顺序转换成中文的顺序
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private string convertChinese(string number)
        {
            string resultNumber = "";
            // Maps a single digit to its uppercase financial numeral; any other string maps to an
            // empty string.
            switch (number)
            {
                case "0":
                    resultNumber = "零";
                    break;
                case "1":
                    resultNumber = "壹";
                    break;
                case "2":
                    resultNumber = "贰";
                    break;
                case "3":
                    resultNumber = "叁";
                    break;
                case "4":
                    resultNumber = "肆";
                    break;
                case "5":
                    resultNumber = "伍";
                    break;
                case "6":
                    resultNumber = "陆";
                    break;
                case "7":
                    resultNumber = "柒";
                    break;
                case "8":
                    resultNumber = "捌";
                    break;
                case "9":
                    resultNumber = "玖";
                    break;
                default:
                    break;
            }
            return resultNumber;
        }
        #endregion
        /// <summary>
        /// datagridview宽度改变时，与之关联的底部统计panel调整宽度
        /// </summary>
        /// <param name="dgv"></param>
        /// <param name="panlab"></param>
        /// <param name="sender"></param>
        public static void DgvColumnWidthChanged(DataGridViewX dgv, System.Windows.Forms.Panel panlab, object sender)
        {
            // Labels start just right of the row headers and are shifted left by the grid's
            // horizontal scroll offset so they stay under their columns.
            int position = dgv.RowHeadersWidth;
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                // Only visible columns that have a matching "LAB" + name label in the panel
                // advance the running position, so a visible column without a label reserves no
                // width.
                if(column.Visible && panlab.Controls.Find("LAB" + column.Name,false).Count()>0)
                {
                    Label labCol = panlab.Controls.Find("LAB" + column.Name, false).First() as Label;
                    // For example, a row-header width of 40, a first column of 100 and a scroll
                    // offset of 30 put the first label at left 10 with width 100, and the next at
                    // 110.
                    labCol.Left = position - dgv.HorizontalScrollingOffset;
                    labCol.Width = column.Width;
                    position += column.Width;
                }
            }
        }
        /// <summary>
        /// 底部上升高度，避免同步scroll可能出现的不同步的问题
        /// </summary>
        /// <param name="panlab"></param>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DgvScroll(DevComponents.DotNetBar.PanelEx panlab, object sender, ScrollEventArgs e)
        {
            // Only horizontal scroll events are mirrored, and the new value must differ from the
            // old one and lie within the panel's scroll range.
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                if (e.NewValue != e.OldValue && e.NewValue >= panlab.HorizontalScroll.Minimum && e.NewValue <= panlab.HorizontalScroll.Maximum)
                {
                    // The panel is set to the old value and then to the new one before refreshing,
                    // so it ends at exactly the grid's new offset.
                    panlab.HorizontalScroll.Value = e.OldValue;
                    panlab.HorizontalScroll.Value = e.NewValue;               
                    panlab.Refresh();
                }
            }
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="Key">密钥必须为8位</param>
        /// <param name="str">需加密的字符串</param>
        /// <returns>加密后的字符串</returns>
        public static string Encrypt(string Key, string str)
        {
            // Only the first 8 characters of Key are used. A shorter key makes Substring throw
            // here, outside the try block, so the exception reaches the caller.
            byte[] key = Encoding.UTF8.GetBytes(Key.Substring(0, 8));
            byte[] iv = IV;
            byte[] dataByteArray = Encoding.UTF8.GetBytes(str);

            try
            {
                // DES takes an 8-byte key. If those 8 characters encode to more than 8 UTF-8
                // bytes, the encryptor cannot be created and the method returns an empty string.
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                cs.Write(dataByteArray, 0, dataByteArray.Length);
                // FlushFinalBlock writes the padded last block, without which the ciphertext would
                // be incomplete; the bytes are then returned as Base64 text.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
                // Any cryptographic failure yields an empty string, which callers cannot tell
                // apart from encrypting an empty input.
                return string.Empty;
            }
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="Key">密钥必须为8位</param>
        /// <param name="DecryptStr">需解密的字符串</param>
        /// <returns>解密后的字符串</returns>
        public static string Decrypt(string Key, string DecryptStr)
        {

            try
            {
                // Unlike in Encrypt, key extraction sits inside the try, so a short key also
                // returns an empty string.
                byte[] key = Encoding.UTF8.GetBytes(Key.Substring(0, 8));
                byte[] iv = IV;
                // Input must be Base64 text as Encrypt produces it. Invalid Base64, a different
                // key or altered data all end in the catch and return an empty string.
                byte[] dataByteArray = Convert.FromBase64String(DecryptStr);

                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, iv), CryptoStreamMode.Write);
                cs.Write(dataByteArray, 0, dataByteArray.Length);
                cs.FlushFinalBlock();
                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 根据DataGridViewX的列生成DataGridViewColumnObject列表
        /// </summary>
        public static BindingList<DataGridViewColumnObject> GetListDataGridViewColumnObjectByDataGridViewX(DataGridViewX dgv)
        {
            DataGridViewColumnObject dgvobjectchild;
            BindingList<DataGridViewColumnObject> innerresult = new BindingList<DataGridViewColumnObject>();
            foreach (DataGridViewColumn dgvco in dgv.Columns)
            {
                // Every bound, non-boolean column is listed whether or not it is currently
                // visible, and IsOut, IsPrint and IsVisiable all start true.
                if (!String.IsNullOrEmpty(dgvco.DataPropertyName)
                                && dgvco.ValueType != typeof(bool))
                {
                    dgvobjectchild = new DataGridViewColumnObject();
                    dgvobjectchild.ColumnName = dgvco.Name;
                    //将dgvx转成    FORMNAME.DGVXNAME
                    dgvobjectchild.DataGridViewName = dgv.FindForm().Name.ToUpper() + "." + dgv.Name.ToUpper();
                    // The grid must sit on a form, since FindForm's result is dereferenced. Names
                    // are upper-cased into FORM.GRID.COLUMN form, so later FullName matches ignore
                    // the original letter case.
                    dgvobjectchild.FullName = dgv.FindForm().Name.ToUpper() + "." + dgv.Name.ToUpper() + "." + dgvco.Name.ToUpper();
                    dgvobjectchild.HeadText = dgvco.HeaderText;
                    dgvobjectchild.IsOut = true;
                    dgvobjectchild.IsPrint = true;
                    dgvobjectchild.IsVisiable = true;
                    dgvobjectchild.ValueType = dgvco.ValueType.ToString();
                    innerresult.Add(dgvobjectchild);
                }
            }
            return innerresult;
        }
        public static DataGridViewColumnSetConfig GetDefaultDataGridViewColumnObjectSet()
        {
            // The file name is relative, so it resolves against the process's current directory.
            string filename = "DATAGRIDVIEWXSETCONFIG.XML";
            XmlSerializer x = new XmlSerializer(typeof(DataGridViewColumnSetConfig));
            DataGridViewColumnSetConfig dgvcsc = new DataGridViewColumnSetConfig();
            //首先判断XML是否存在，如果不存在需重新创建该XML
            if (!File.Exists(filename))
            {
                // On first use an empty configuration is written, so the read below always finds a
                // file.
                dgvcsc.ColumnCount = 0;
                dgvcsc.CreateDate = DateTime.Now;
                dgvcsc.LastEditDate = DateTime.Now;
                dgvcsc.ListDataGridViewColumnObject = new BindingList<DataGridViewColumnObject>();
                //此时数据文件没有，需要向是文件中新插入最基本的结构
                StreamWriter sw = new StreamWriter(filename);
                x.Serialize(sw, dgvcsc);
                sw.Close();
            }
            FileStream fs = new FileStream(filename, FileMode.Open);
            XmlTextReader reader = new XmlTextReader(fs);
            // DTD processing is prohibited and no resolver is set, so the configuration file
            // cannot pull in external entities.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            reader.XmlResolver = null;
            DataGridViewColumnSetConfig dgvcscresult;
            try
            {
                // The file stream is closed even when deserialization throws; the exception still
                // reaches the caller.
                dgvcscresult = (DataGridViewColumnSetConfig)(x.Deserialize(reader));
            }
            finally
            {
                fs.Close();
            }
            return dgvcscresult;
        }
		/// <summary>
		/// 获取文件配置文件
		/// </summary>
		/// <param name="dgv"></param>
		/// <returns></returns>
        public static DataGridViewColumnSetConfig GetDefaultDataGridViewColumnObjectSet(DataGridViewX dgv)
        {
            string filename = "DATAGRIDVIEWXSETCONFIG.XML";
            XmlSerializer x = new XmlSerializer(typeof(DataGridViewColumnSetConfig));
            DataGridViewColumnSetConfig dgvcsc = new DataGridViewColumnSetConfig();
            // The grid's live columns are collected first; when no file exists yet they seed the
            // new file.
            BindingList<DataGridViewColumnObject> temp = GetListDataGridViewColumnObjectByDataGridViewX(dgv);
            //首先判断XML是否存在，如果不存在需重新创建该XML
            if (!File.Exists(filename))
            {
                dgvcsc.ColumnCount = 0;
                dgvcsc.CreateDate = DateTime.Now;
                dgvcsc.LastEditDate = DateTime.Now;
                dgvcsc.ListDataGridViewColumnObject =temp;
                //此时数据文件没有，需要向是文件中新插入最基本的结构
                StreamWriter sw = new StreamWriter(filename);
                x.Serialize(sw, dgvcsc);
                sw.Close();
            }
            FileStream fs = new FileStream(filename, FileMode.Open);
            XmlTextReader reader = new XmlTextReader(fs);
            reader.DtdProcessing = DtdProcessing.Prohibit;
            reader.XmlResolver = null;
            try
            {
                dgvcsc = (DataGridViewColumnSetConfig)(x.Deserialize(reader));
            }
            finally
            {
                fs.Close();
            }
            //现在需要将收集到的datagridview的完整DataGridViewColumnObject的列表进行整合
            //1.若发现datagridview中的每一列都不在datagridview列表中，则可以直接添加
            foreach (DataGridViewColumnObject dgvcochild in temp)
            {
                // Grid columns whose FullName is absent from the file are appended with
                // IsVisiable, IsOut and IsPrint set to true; the match ignores case and
                // surrounding spaces.
                IEnumerable<DataGridViewColumnObject> q = from j in dgvcsc.ListDataGridViewColumnObject
                                                          where j.FullName.Trim().ToUpper() == dgvcochild.FullName.Trim().ToUpper()
                                                          select j;
                if (!(q.Count() > 0))
                {
                    dgvcochild.IsVisiable = true;
                    dgvcochild.IsOut = true;
                    dgvcochild.IsPrint = true;
                    dgvcsc.ListDataGridViewColumnObject.Add(dgvcochild);
                }
            }
            //2.将其他datagridview中已有，而此datagridview没有的列全部删除掉
            string datagridviewname = dgv.FindForm().Name.ToUpper() + "." + dgv.Name.ToUpper();
            // Entries that belong to this grid but no longer match any live column are removed;
            // entries of other grids stay in the loaded list.
            for (int i = 0; i < dgvcsc.ListDataGridViewColumnObject.Count; i++)
            {
                IEnumerable<DataGridViewColumnObject> q = from j in temp
                                                          where j.FullName.Trim().ToUpper() == dgvcsc.ListDataGridViewColumnObject[i].FullName.Trim().ToUpper()
                                                          select j;
                if (!(q.Count() > 0) && dgvcsc.ListDataGridViewColumnObject[i].DataGridViewName.Trim().ToUpper() == datagridviewname.Trim().ToUpper())
                {
                    dgvcsc.ListDataGridViewColumnObject.RemoveAt(i);
                    // Stepping back after RemoveAt keeps the entry that shifted into index i from
                    // being skipped.
                    i--;
                }
            }
            //只保留属于此datagridview的列
            IEnumerable<DataGridViewColumnObject> c = from j in dgvcsc.ListDataGridViewColumnObject
                                                      where j.DataGridViewName.Trim().ToUpper() == datagridviewname.ToUpper().Trim()
                                                      select j;
            // The returned list holds only this grid's entries. ColumnCount and the dates stay as
            // read from the file, and the merged result is not written back here.
            BindingList<DataGridViewColumnObject> result = new BindingList<DataGridViewColumnObject>();
            foreach (DataGridViewColumnObject dgvc in c)
            {
                if (dgvc.DataGridViewName.Trim().ToUpper() == datagridviewname.ToUpper().Trim())
                {
                    result.Add(dgvc);
                }
            }
            dgvcsc.ListDataGridViewColumnObject = result;
            return dgvcsc;
        }
        /// <summary>
        /// 更新DataGridViewColumnSetting
        /// </summary>
        public static int SetDefaultDataGridViewColumnObjectSet(BindingList<DataGridViewColumnObject> listDataGridViewColumnObject)
        {
            // Loads the whole file, covering every grid, so saving one grid's list keeps the
            // entries of all other grids.
            DataGridViewColumnSetConfig dgvcsc = GetDefaultDataGridViewColumnObjectSet();
            foreach (DataGridViewColumnObject dgvco in listDataGridViewColumnObject)
            {
                // Existing entries are matched by trimmed FullName with letter case kept, unlike
                // the case-insensitive match in the loader. A matching entry has every field
                // overwritten; otherwise the entry is appended.
                if (dgvcsc.ListDataGridViewColumnObject.Where(g => g.FullName.Trim() == dgvco.FullName.Trim()).Count() > 0)
                {
                    dgvcsc.ListDataGridViewColumnObject.Where(g => g.FullName.Trim() == dgvco.FullName.Trim()).First().ColumnName = dgvco.ColumnName;
                    dgvcsc.ListDataGridViewColumnObject.Where(g => g.FullName.Trim() == dgvco.FullName.Trim()).First().DataGridViewName = dgvco.DataGridViewName;
                    dgvcsc.ListDataGridViewColumnObject.Where(g => g.FullName.Trim() == dgvco.FullName.Trim()).First().HeadText = dgvco.HeadText;
                    dgvcsc.ListDataGridViewColumnObject.Where(g => g.FullName.Trim() == dgvco.FullName.Trim()).First().IsOut = dgvco.IsOut;
                    dgvcsc.ListDataGridViewColumnObject.Where(g => g.FullName.Trim() == dgvco.FullName.Trim()).First().IsPrint = dgvco.IsPrint;
                    dgvcsc.ListDataGridViewColumnObject.Where(g => g.FullName.Trim() == dgvco.FullName.Trim()).First().IsVisiable = dgvco.IsVisiable;
                    dgvcsc.ListDataGridViewColumnObject.Where(g => g.FullName.Trim() == dgvco.FullName.Trim()).First().ValueType = dgvco.ValueType;
                }
                else
                {
                    dgvcsc.ListDataGridViewColumnObject.Add(dgvco);
                }
            }
            // ColumnCount is recomputed from the merged list before the file is rewritten.
            dgvcsc.ColumnCount = dgvcsc.ListDataGridViewColumnObject.Count;
            dgvcsc.LastEditDate = DateTime.Now;
            try
            {
                string filename = "DATAGRIDVIEWXSETCONFIG.XML";
                XmlSerializer x = new XmlSerializer(typeof(DataGridViewColumnSetConfig));
                // With append set to false the file is overwritten with the full merged
                // configuration.
                StreamWriter sw1 = new StreamWriter(filename, false);
                x.Serialize(sw1, dgvcsc);
                sw1.Close();
            }
            catch (Exception er)
            {
                MessageBox.Show(er.ToString());
                // Returns 0 after showing the error when writing fails, and 1 on success; failures
                // while loading happen before this try and reach the caller.
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// 设置显示配置
        /// </summary>
        /// <param name="dgv"></param>
        public static void SetDataGridViewColumnVisiable(DataGridViewX dgv, BindingList<DataGridViewColumnObject> listDataGridViewColumnObject)
        {
            IEnumerable<DataGridViewColumnObject> q;
            foreach (DataGridViewColumn dgvc in dgv.Columns)
            {
                // Columns are matched by ColumnName alone, ignoring case, so the list should hold
                // one grid's entries. The first match wins, and unmatched columns keep their
                // current visibility.
                q = from j in listDataGridViewColumnObject
                    where j.ColumnName.Trim().ToUpper() == dgvc.Name.Trim().ToUpper()
                    select j;
                if (q.Count() > 0)
                {
                    dgvc.Visible = q.First().IsVisiable;
                }
            }
        }
        /// <summary>
        /// 将此datagridview的数量跟底部添加到行首的panel中（父容器中的左边panel）
        /// allowcolumnreorder=false，rowheadervisiable=false，dgv.borderstyle=none
        /// </summary>
        /// <param name="listAmountColumn"></param>
        /// <param name="dgv"></param>
        /// <param name="panel"></param>
        public static void AddAmountRow(BindingList<AmountColumn> listAmountColumn, DataGridViewX dgv, Panel panel)
        {
            // The grid and panel are stored statically for the event handlers, and the panel's
            // existing labels are cleared.
            AmountGrid = dgv;
            PanelAmount = panel;
            PanelAmount.Controls.Clear();
            //根据行头的宽度先添加一个label（行头宽度）和一个label（序号的宽度）,直接后退一个单位白白底
            int position = 0;
            // A first, unnamed label as wide as the row headers fills the space left of the first
            // column; without a "LAB" name, DgvColumnWidthChanged never moves it.
            Label labtemp = new Label();
            labtemp.Left = position - AmountGrid.HorizontalScrollingOffset;
            labtemp.Width = AmountGrid.RowHeadersWidth;
            position = labtemp.Width;
            panel.Controls.Add(labtemp);
            // labcol tracks the last label added. It starts as the row-header label, so the scroll
            // maximum set after the loop (total width minus last label width) is defined even when
            // no column is visible. For example, row headers of 40 and columns of 100 and 80 give
            // 220 - 80 = 140.
            Label labcol = labtemp;
            //根据dgv的列来画label
            foreach (DataGridViewColumn dgvc in AmountGrid.Columns)
            {
                if (dgvc.Visible)
                {
                    // Each visible column gets a label named "LAB" plus the column name, matching
                    // the lookup in DgvColumnWidthChanged.
                    labcol = new Label();
                    labcol.Font = new Font("宋体", 10, FontStyle.Bold);
                    labcol.Margin = new Padding(0);
                    labcol.Name = "LAB" + dgvc.Name;
                    labcol.Width = dgvc.Width;
                    labcol.Left = position - AmountGrid.HorizontalScrollingOffset;
                    labcol.BorderStyle = BorderStyle.Fixed3D;
                    labcol.BackColor = Color.Transparent;
                    position += labcol.Width;
                    labcol.TextAlign = ContentAlignment.MiddleCenter;
                    // The label shows the DispValue of the first AmountColumn whose trimmed
                    // ColName equals the column name exactly; columns without one get a blank,
                    // borderless label.
                    if (listAmountColumn.Where(g => g.ColName.Trim() == dgvc.Name).Count() > 0)
                    {
                        labcol.Text = listAmountColumn.Where(g => g.ColName.Trim() == dgvc.Name).First().DispValue;
                    }
                    else
                    {
                        labcol.Text = "";
                        labcol.BorderStyle = BorderStyle.None;
                    }
                    panel.Controls.Add(labcol);
                }
            }
            //这里不能去minus，而应该是水平滚动条的滚动幅度，不然会出现可视化列不能滚动，可是超过了尽可能的滚动幅度而出现的问题
            PanelAmount.HorizontalScroll.Maximum = position - labcol.Width;
            // The handlers are added on every call, so calling AddAmountRow again for the same
            // grid subscribes them again.
            AmountGrid.ColumnWidthChanged += new DataGridViewColumnEventHandler(dgv_ColumnWidthChanged);
            AmountGrid.RowHeadersWidthChanged += new EventHandler(dgv_RowHeadersWidthChanged);
            AmountGrid.Scroll += new ScrollEventHandler(dgv_Scroll);
        }
        /// <summary>
        /// All three handlers realign the footer labels of the grid and panel last passed to
        /// AddAmountRow, whichever grid raised the event.
        /// </summary>
        protected static void dgv_Scroll(object sender, ScrollEventArgs e)
        {
            BaseBrivora.DgvColumnWidthChanged(AmountGrid, PanelAmount, sender);
        }

        protected static void dgv_RowHeadersWidthChanged(object sender, EventArgs e)
        {
            BaseBrivora.DgvColumnWidthChanged(AmountGrid, PanelAmount, sender);
        }

        protected static void dgv_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            BaseBrivora.DgvColumnWidthChanged(AmountGrid, PanelAmount, sender);
        }
    }
}
