/*
 * Watches a chosen folder for scanned customs documents, uploads them to a web API and renames or
 * moves each file according to the server's reply. The Start button checks the folder and
 * interval, then ThreadRun runs Start on a worker thread: ReadFile builds listDoc from four-digit
 * subfolders, PDFs over the size limits are rebuilt smaller by PDFCompress (split pages, re-render
 * images as JPEGs, BuildPDF), and the files are posted one by one per subfolder. At the end Start
 * re-enables the timer, so each tick starts the next pass. AddRows, AddError, SetTimer and Stop
 * marshal onto the UI thread with Invoke, because the bound tables and the timer belong to the
 * form. The supplier-upload button instead runs on the UI thread: it syncs database rows to a web
 * service and then posts PDFs from a 供应商上传 subfolder.
 */
using BLL;
using DAL;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Xml;

namespace Portal
{
    public partial class frmPortal : DevComponents.DotNetBar.Office2007Form
    {
        #region 文档上传
        /// <summary>
        /// Ends in the platform's directory separator, so file names are appended by plain
        /// concatenation.
        /// </summary>
        string cachePath = AppDomain.CurrentDomain.BaseDirectory + "Cache" + Path.DirectorySeparatorChar;//压缩文件缓存路径
        /// <summary>
        /// Read once from the AttachedUploadUrl app setting; FileUpload posts to it and
        /// DGVAttached_CellContentClick opens it. It is null when the setting is absent.
        /// </summary>
        string _url = System.Configuration.ConfigurationManager.AppSettings["AttachedUploadUrl"];//附件上传路径
        /// <summary>
        /// loginName, icCode and signUnit are copied into every DocAttached that ReadFile builds,
        /// as CreatePerson, CreateCode and CompanyCode.
        /// </summary>
        private string password = "";
        private string icCardPas = "";
        private string declName = "";
        private string icCode = "";
        private string signUnit = "";
        private string loginName = "";
        #region 变量
        public delegate void Handler();
        /// <summary>
        /// The watched folder, always ending in a backslash once btnStart_Click sets it. It is set
        /// on the UI thread before the worker starts, and Start, ReadFile and BuildPDF build every
        /// path from it.
        /// </summary>
        string txtPath = "";

        /// <summary>
        /// The worker running Start. ThreadRun replaces it on each pass, and Stop and
        /// frmMain_FormClosing abort it.
        /// </summary>
        Thread trdAttached;
        /// <summary>
        /// dtAttached feeds DGVAttached with time/result rows. dtClaer has the same columns and
        /// stays empty; AddRows binds it briefly so the grid rebinds. dtError and dtClaerError play
        /// the same roles for DGVError.
        /// </summary>
        DataTable dtAttached = new DataTable();
        DataTable dtClaer = new DataTable();
        DataTable dtError = new DataTable();
        DataTable dtClaerError = new DataTable();
        /// <summary>
        /// Used only by DataSyn to read the local document rows and to update them after the web
        /// service accepts them.
        /// </summary>
        DocAttachedBLL docBll = new DocAttachedBLL();
        int saveState = 0;
        WebBrowser webDocAttached = new WebBrowser();
        Maticsoft.DBUtility.DbHelperSQLP DbHelperSQLP = new Maticsoft.DBUtility.DbHelperSQLP("CustomsRegister");//连接串(含账号)在App.config的CustomsRegister中配置

        /// <summary>
        /// Reset to 0 each time monitoring starts. Start's finally checks it: at 30 or more it
        /// calls Stop instead of re-arming the timer.
        /// </summary>
        int errorCount = 0;//错误扫描次数控制，大于30次自动停止

        #endregion

        public frmPortal()
        {
            // Wires the designer handlers, including frmMain_Load, the timer tick and FormClosing.
            InitializeComponent();
        }

        private void ButBrowseInPath_Click(object sender, EventArgs e)
        {
            // TBInPath changes only when the dialog returns OK. Nothing is persisted until the
            // Save button is pressed.
            if (this.fdrDialog.ShowDialog() == DialogResult.OK)
            {
                this.TBInPath.Text = this.fdrDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Restores the watched path from WatchPath.txt, the small XML file Save writes. It also
        /// gives the four in-memory tables their columns. The names time and result match the
        /// DataPropertyName of the designer columns, which is how the grids show them.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "WatchPath.txt"))
            {
                XmlDocument xd = new XmlDocument();
                // With no resolver, loading the file does not fetch external DTDs or entities it
                // references.
                xd.XmlResolver = null;
                xd.Load(AppDomain.CurrentDomain.BaseDirectory + "WatchPath.txt");
                XmlNode xn = xd.SelectSingleNode("configSchem/WatchPath");
                // Save writes the value on its own line between the tags, so InnerText carries
                // line breaks. Trim drops them before the label prefix Save adds is cut off,
                // leaving only the path.
                if (xn != null)
                    this.TBInPath.Text = xn.InnerText.Trim().Replace("当前监控路径(不允许为空)：", "");
            }
    
            // Both error tables get a single result column, matching DGVError's only column. The
            // empty twin must keep the same shape for the rebinding in AddError.
            dtError.Columns.Add("result");
            dtClaerError.Columns.Add("result");

            dtAttached.Columns.Add("time");
            dtAttached.Columns.Add("result");

            dtClaer.Columns.Add("time");
            dtClaer.Columns.Add("result");

            this.DGVAttached.AutoGenerateColumns = true;
        }

        /// <summary>
        /// 保存基础信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // Only a blank path is rejected here. Whether the folder exists is checked later, in
            // btnStart_Click.
            if (TBInPath.Text.Trim() == "")
            {
                MessageBox.Show("监控清单目录不允许为空", "系统提示");
                return;
            }
            // Save reports its own failure in a message box, so only the success case is handled
            // here.
            if (this.Save())
            {
                MessageBox.Show("保存成功", "系统提示");
            }
        }

        /// <summary>
        /// 保存基础信息
        /// </summary>
        private bool Save()
        {
            // Overwrites WatchPath.txt with a configSchem/WatchPath document. The value line is
            // prefixed with the label that frmMain_Load strips. Any I/O error is shown to the user
            // and turns into false rather than propagating.
            bool result = false;
            try
            {
                // Creates the PublicData folder if it is missing, before the settings file is
                // written.
                if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "PublicData"))
                    Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "PublicData");
                // File.CreateText truncates an existing file, so only the latest path is ever
                // stored.
                using (StreamWriter file = File.CreateText(AppDomain.CurrentDomain.BaseDirectory + "WatchPath.txt"))
                {
                    file.WriteLine("<configSchem>");

                    file.WriteLine("<WatchPath>");
                    file.WriteLine("当前监控路径(不允许为空)：" + this.TBInPath.Text.Trim());
                    file.WriteLine("</WatchPath>");

                    file.WriteLine("</configSchem>");
                    file.Close();
                }
                result = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存失败：" + ex.Message, "系统提示");
                result = false;
            }
            return result;
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            try
            {
                // The button caption is the running/stopped state. 开始 means idle, so the click
                // starts monitoring; any other caption means running, so it stops. Stop sets the
                // caption back.
                if (this.btnStart.Text == "开始")
                {
                    txtPath = this.TBInPath.Text.Trim();
                    if (txtPath == "")
                    {
                        MessageBox.Show("监控清单目录不允许为空", "系统提示");
                        return;
                    }
                    if (!Directory.Exists(txtPath))
                    {
                        MessageBox.Show("监控目录不存在", "系统提示");
                        return;
                    }
                    // Non-numeric interval text passes this check, but Convert.ToInt32 then throws
                    // FormatException, which the outer catch shows in a message box.
                    if (this.txtTime.Text == "")
                    {
                        MessageBox.Show("监控时间间隔未配置", "系统提示");
                        return;
                    }
                    if (Convert.ToInt32(this.txtTime.Text) < 1)
                    {
                        MessageBox.Show("监控时间间隔不能配置分钟以下", "系统提示");
                        return;
                    }
                    // Later code appends names directly to txtPath, as in txtPath + "已压缩文档\\", so
                    // it must end in a separator. For example "D:\\scan" becomes "D:\\scan\\".
                    if (txtPath.Substring(txtPath.Length - 1, 1) != "\\")
                    {
                        txtPath += "\\";
                    }

                    // A fresh start gets a fresh count, so an earlier auto-stop does not stop the
                    // new run at once.
                    errorCount = 0;//错误扫描次数控制，大于30次自动停止

                    // Minutes are converted to milliseconds, for example 30 → 30 × 60 × 1000 =
                    // 1,800,000, the designer's default. The product is an int, so the text must
                    // stay at or below 35791 minutes.
                    this.timerAttached.Interval = Convert.ToInt32(this.txtTime.Text.Trim()) * 60 * 1000;
                    // The timer is not enabled here. Start turns it off at its start and on in its
                    // finally, so each interval counts from the end of the previous pass, not from
                    // this click.
                    ThreadRun();
                    this.btnStart.Text = "停止";
                }
                else
                {
                    Stop();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// 异步执行数据上传
        /// </summary>
        private void ThreadRun()
        {
            // A worker still alive is aborted, also one blocked in a wait such as an Invoke to
            // the UI, so no two runs share listDoc.
            if (trdAttached != null && trdAttached.IsAlive)
            {
                trdAttached.Abort();
            }
            // Clears both grids' tables so each pass shows only its own log. This runs on the UI
            // thread, from a click or a timer tick, so the bound tables are changed on their
            // owning thread.
            dtAttached.Rows.Clear();
            dtError.Rows.Clear();
            // Each pass gets a new thread. Start itself makes no check against running twice; the
            // abort above is what prevents overlap.
            trdAttached = new Thread(new ThreadStart(Start));
            trdAttached.Start();
        }

        /// <summary>
        /// Signature of SetTimer, so the method can invoke itself on the UI thread.
        /// </summary>
        private delegate void InvokeTimer(int i);

        /// <summary>
        /// 控制解析中断时间
        /// </summary>
        /// <param name="i"></param>
        public void SetTimer(int i)
        {
            // A WinForms timer must be toggled on the UI thread, so a call from the worker is
            // marshaled with Invoke. The worker blocks until the UI thread has run it.
            if (this.InvokeRequired)
            {
                InvokeTimer method = new InvokeTimer(SetTimer);
                this.Invoke(method, new object[] { i });
            }
            else
            {
                LogHelper.WriteLog("定时器上传设置：" + i);
                // 0 turns the timer off and any other value turns it on. Enabling it starts a full
                // Interval from now.
                if (i == 0)
                    this.timerAttached.Enabled = false;
                else
                    this.timerAttached.Enabled = true;
            }
        }

        #region 文档上传
        private void Start()
        {
            try
            {
                // Disabling the timer first keeps a tick from calling ThreadRun, which would abort
                // this pass, while it uploads. The finally turns it back on.
                SetTimer(0);

                Encoding encode = Encoding.GetEncoding("utf-8");
                AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "准备检测");
                LogHelper.WriteLog("准备检测");

                List<DocAttached> listReten = new List<DocAttached>();

                var clientWeb = new WebHelper();

                // listDoc is a field that ReadFile only appends to, so it must be emptied or files
                // from the last pass would be sent again.
                listDoc.Clear();
                //读取电子表头
                ReadFile();

                LogHelper.WriteLog("检测完，共" + listDoc.Count + "个文档");
                AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "检测完，共" + listDoc.Count + "个文档");

                if (listDoc.Count > 0)
                {
                    HttpRequestClientEx hcc = new HttpRequestClientEx();
                    // Groups are keyed by the four-digit subfolder name. That key later rebuilds
                    // the folder path of each file, and every file in a group is sent before any
                    // reply is parsed.
                    var list = listDoc.GroupBy(x => x.CustomsCode).ToList();
                    foreach (var item in list)
                    {
                        string m_urlJson = "";

                        // Each file goes in its own one-element list, so each file makes its own
                        // API call. The file bytes come from item2.Path, which PDFCompress may
                        // already have rewritten in place.
                        foreach (var item2 in item)
                        {
                            List<DAL.DeclarationAttach> m_listS = new List<DeclarationAttach>();
                            DAL.DeclarationAttach m_obj = new DeclarationAttach();
                            m_obj.addUserName = item2.CreatePerson;

                            m_obj.pre_entry_id = item2.EntryId;
                            m_obj.fileName = item2.FileName;

                            m_obj.code = DAL.WebAPIUnit.getTypeCode(item2.Type);
                            m_obj.fileType = DAL.WebAPIUnit.getType(item2.Type);

                            m_obj.fileStreambytes = DAL.WebAPIUnit.FileToStream(item2.Path);//文件路径存储的字节文件

                            m_listS.Add(m_obj);

                            // Raw reply texts of the group are concatenated. The parsing below
                            // relies on '|' separating the records inside them.
                            m_urlJson += DAL.WebAPIUnit.ADD_webapi(DAL.WebAPIUnit.urlOne, DAL.WebAPIUnit.getJsonStr(m_listS));

                        }
                        // Removes this XHTML DOCTYPE line from the combined replies, so it does
                        // not become part of the first '|'-separated record.
                        m_urlJson = m_urlJson.Replace("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">", "");
                        // Empty pieces, such as one after a trailing '|', are dropped, so each
                        // remaining entry is one candidate record.
                        string[] urls = m_urlJson.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                        // An exception here abandons the rest of this office's responses and is
                        // logged, but the other offices still run.
                        try
                        {
                            foreach (string pp in urls)
                            {
                                // A record is four comma-separated fields: group 1 is the base
                                // name the file should take (anything, greedy), group 2 the
                                // document number, group 3 a code starting with a word character,
                                // and group 4 OK or NoOK. Entries that do not match are silently
                                // ignored.
                                Match m = Regex.Match(pp, @"(.*),([\w-$_#^+/;()&%*'?\.0-9\u4e00-\u9fa5]+),(\w[\w+\/\=]*),(OK|NoOK)");
                                if (m.Success)
                                {
                                    string fileNo = m.Groups[2].Value;
                                    // The target name is always group 1 plus a lower-case .pdf,
                                    // whatever extension the local file has.
                                    string newName = m.Groups[1].Value + ".pdf";

                                    string fileCode = m.Groups[3].Value;//获取FILECODE

                                    if (m.Groups[4].Value == "OK")
                                    {
                                        LogHelper.WriteLog("提交了 " + fileNo + " 文档！ " + fileCode);
                                        AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "提交了 " + fileNo + " 文档！ " + fileCode);

                                        // First guess at the local file is the target name itself
                                        // inside the same office folder.
                                        string sourceFilePath = System.IO.Path.Combine(txtPath, item.Key, newName);//之前需要重名名的文件                                           
                                        // If that file is missing, every '-' in the path becomes
                                        // '_', covering names ReadFile accepted with an underscore
                                        // separator. For code N0 a still-missing file then has
                                        // every "0.pdf" removed from its path.
                                        if (!File.Exists(sourceFilePath))//处理文件名后缀带0
                                        {
                                            sourceFilePath = sourceFilePath.Replace("-", "_");
                                            if (fileCode == "N0")
                                            {
                                                if (!File.Exists(sourceFilePath))
                                                    sourceFilePath = sourceFilePath.Replace("0.pdf", "");
                                            }
                                        }

                                        // This is the same office folder the file came from, so on
                                        // OK the file is renamed where it lies rather than moved
                                        // away. txtPath already ends in a backslash, so this adds
                                        // a second one.
                                        string destinationPath = txtPath + "\\" + item.Key;//存放路径
                                        if (!Directory.Exists(destinationPath))
                                        {
                                            Directory.CreateDirectory(destinationPath);
                                        }

                                        // Clears the attributes of an existing file with the
                                        // target name, so the overwriting File.Copy is not refused
                                        // because of hidden or read-only attributes.
                                        if (File.Exists(destinationPath + "\\" + newName))//存在则去掉隐藏属性
                                        {
                                            File.SetAttributes(destinationPath + "\\" + newName, FileAttributes.Normal);
                                        }

                                        // Source and destination are the same folder, so copying a
                                        // file onto its own name and then deleting it would lose
                                        // it. The name check keeps a file that already has the
                                        // target name.
                                        if (File.Exists(sourceFilePath) && Path.GetFileName(sourceFilePath) != newName)//已是该名称则保留原文件
                                        {
                                            File.Copy(sourceFilePath, destinationPath + "\\" + newName, true);
                                            File.Delete(sourceFilePath);
                                        }

                                    }
                                    else
                                    {
                                        // Group 4 can only be NoOK in this branch, so the logged
                                        // reason is always that word.
                                        LogHelper.WriteLog("提交 " + fileNo + " 文档失败，失败原因：" + m.Groups[4].Value);
                                        AddError("提交 " + fileNo + " 文档失败，失败原因：" + m.Groups[4].Value);


                                        // Same name lookup as in the OK branch, with only the '-'
                                        // to '_' retry.
                                        string sourceFilePath = System.IO.Path.Combine(txtPath, item.Key, newName);//之前需要重名名的文件                                           
                                        if (!File.Exists(sourceFilePath))//处理文件名后缀带0
                                        {
                                            sourceFilePath = sourceFilePath.Replace("-", "_");
                                        }

                                        //存放路径
                                        string destinationPath = txtPath + "\\校验不成功\\" + item.Key;
                                        // Failed files leave the office folder for 校验不成功\<office>
                                        // under the watched folder. That name is not four digits,
                                        // so ReadFile will not pick them up again.
                                        if (!Directory.Exists(destinationPath))
                                        {
                                            Directory.CreateDirectory(destinationPath);
                                        }



                                        if (File.Exists(destinationPath + "\\" + newName))//存在则去掉隐藏属性
                                        {
                                            File.SetAttributes(destinationPath + "\\" + newName, FileAttributes.Normal);
                                        }

                                        // Unlike the OK branch, source and destination always
                                        // differ here, so copy-then-delete is a plain move. A file
                                        // not found under either name stays where it is.
                                        if (File.Exists(sourceFilePath))
                                        {
                                            File.Copy(sourceFilePath, destinationPath + "\\" + newName, true);
                                            File.Delete(sourceFilePath);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("文档上传异常" + ex.ToString());
                            AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "文档上传异常" + ex.ToString());
                        }
                    }

                }

                LogHelper.WriteLog("文档上传完成");
                AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "文档上传完成");
            }
            catch (WebException wex)
            {
                // Errors outside the per-office block end the pass. This includes ReadFile,
                // grouping and the API calls themselves. They are logged to both the log file and
                // the grid.
                LogHelper.WriteLog("文档上传异常" + wex.ToString());
                AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "文档上传异常" + wex.ToString());
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("文档上传异常" + ex.ToString());
                AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "文档上传异常" + ex.ToString());
            }
            finally
            {
                // The finally runs on every exit, including after exceptions, so a pass always
                // ends by either stopping or re-arming the timer.
                if (errorCount >= 30)
                {
                    LogHelper.WriteLog("扫描次数已达30次，现自动停止监控");
                    AddError("扫描次数已达30次，现自动停止监控");
                    Stop();
                }
                else
                {
                    // Re-arms the timer through Invoke, so the next pass starts one full Interval
                    // after this one ended.
                    SetTimer(1);
                }
            }

        }

        /// <summary>
        /// Filled by ReadFile and consumed by Start, both on the worker thread. It is cleared at
        /// the start of each pass.
        /// </summary>
        List<DocAttached> listDoc = new List<DocAttached>();

        /// <summary>
        /// 读文件
        /// </summary>
        private void ReadFile()
        {
            // Only direct subfolders named by exactly four digits are scanned. "1234" qualifies,
            // while "123", "12a4", 已压缩文档 and 校验不成功 do not. Only files lying directly in those
            // folders are read, not nested ones.
            DirectoryInfo theFolder = new DirectoryInfo(txtPath);
            //遍历海关编号文件夹
            foreach (DirectoryInfo folder in theFolder.GetDirectories())
            {
                string customsCode = folder.Name;
                int code = 0;
                if (customsCode.Length == 4 && int.TryParse(customsCode, out code))
                {
                    //遍历检查文档
                    foreach (FileInfo file in folder.GetFiles())
                    {
                        string fName = file.Name.ToUpper();
                        string ext = file.Extension.ToUpper();
                        // Accepts upper-cased names starting with A0, with a .PDF or .XML
                        // extension, that are either 22 characters long or contain exactly one '-'
                        // or exactly one '_'.
                        if (fName.ToUpper().IndexOf("A0") == 0 && (ext.ToUpper() == ".PDF" || ext.ToUpper() == ".XML") && (fName.Length == 22 || fName.Split('-').Length == 2 || fName.Split('_').Length == 2))
                        {
                            DocAttached doc = new DocAttached();
                            doc.CustomsCode = customsCode;
                            doc.Path = file.FullName;
                            doc.LastWriteTime = file.LastWriteTime;
                            string type = "";
                            string typeName = "";

                            // A 22-character name is taken as an 18-character entry id plus ".PDF"
                            // or ".XML". Everything before the first dot becomes the id, typed N0.
                            // A 22-character name containing a separator also lands here; its id
                            // then has the wrong length and is dropped below.
                            if (fName.Length == 22)
                            {
                                doc.EntryId = fName.Split('.')[0];
                                typeName = "报关单";
                                type = "N0";
                                doc.SeqNo = 2;
                            }
                            else
                            {
                                // '-' wins when both separators occur. For example
                                // "A01234567890123456-L0.PDF" gives EntryId "A01234567890123456"
                                // (18 characters) and suffix "L0". The name was upper-cased, so
                                // "-l0.pdf" matches too.
                                char sp = fName.Contains("-") ? '-' : '_';
                                doc.EntryId = fName.Split(sp)[0];

                                string name = fName.Split(sp)[1].Split('.')[0];
                                // Every document gets SeqNo 2 except an A4 XML that parses, which
                                // gets 1.
                                doc.SeqNo = 2;
                                if (name == "N0")
                                {
                                    type = "N0";
                                    typeName = "报关单";
                                }
                                else if (name == "L0")
                                {
                                    type = "L0";
                                    typeName = "装箱单";
                                }
                                else if (name == "S0")
                                {
                                    type = "S0";
                                    typeName = "结算单";
                                }
                                else if (name == "XY")
                                {
                                    type = "XY";
                                    typeName = "协议、合同";
                                }
                                else if (name == "CF")
                                {
                                    type = "CF";
                                    typeName = "运单";
                                }
                                else if (name == "XX")
                                {
                                    type = "XX";
                                    typeName = "发票";
                                }
                                else if (name == "D0")
                                {
                                    type = "D0";
                                    typeName = "委托书";
                                }
                                else if (name == "TE")
                                {
                                    type = "TE";
                                    typeName = "税单";
                                }
                                else if (name == "A4")
                                {
                                    // The A4 suffix means two things: an XML is an inbound request
                                    // whose DocumentNumber must be read, and a PDF is an outbound
                                    // document with no extra check.
                                    if (ext == ".XML")
                                    {
                                        type = "A4";
                                        typeName = "入库申请单";

                                        #region XML内容解析
                                        try
                                        {
                                            XmlDocument xd = new XmlDocument();
                                            xd.XmlResolver = null;
                                            xd.Load(file.FullName);
                                            XmlNode xn = xd.SelectSingleNode("ConsigneeManifest/DocumentNumber");
                                            if (xn != null)
                                            {
                                                doc.CongignNo = xn.InnerText.Trim();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            AddError(" XML文档解析异常。" + ex.Message);
                                            doc.CongignNo = "";
                                        }
                                        // A missing node, empty text or an XML that will not load
                                        // leaves CongignNo empty, and the file is skipped. It
                                        // stays in the folder and is scanned again on the next
                                        // pass.
                                        if (string.IsNullOrEmpty(doc.CongignNo))//为空直接丢弃不传
                                        {
                                            continue;
                                        }
                                        #endregion
                                        doc.SeqNo = 1;
                                    }
                                    else
                                    {
                                        type = "A4";
                                        typeName = "出库单据";
                                    }
                                }
                                else if (name == "TB")
                                {
                                    // TB and TH get a display name but no type code, so the
                                    // empty-type check below drops them, as it drops any unknown
                                    // suffix.
                                    typeName = "技术备案清单";
                                }
                                else if (name == "TH")
                                {
                                    typeName = "退货单";
                                }
                            }
                            // The entry id must be exactly 18 characters. This also rejects the
                            // odd ids that a 22-character name containing a separator produces.
                            if (doc.EntryId.Length != 18)//报关单号不等于18位，不是合格的文件
                                continue;
                            doc.Type = type;
                            doc.TypeName = typeName;
                            doc.FileName = file.Name;
                            // Each scanned file starts as 未上传, and the creation time is the time
                            // of the scan.
                            doc.State = "未上传";
                            doc.CreateTime = System.DateTime.Now;
                            doc.CreatePerson = loginName;
                            doc.CreateCode = icCode;
                            doc.CompanyCode = signUnit;
                            //原有的PDF，XML文件不符合规范，丢弃不传，只传符合规范的文件
                            if (string.IsNullOrEmpty(type))
                                continue;

                            // Only PDFs are size-checked. Overflow returns true when the file is
                            // still too large after compression or could not be read, and then the
                            // file is skipped this pass. When compression succeeds the file at
                            // doc.Path has already been replaced by the smaller one.
                            if (ext != ".XML" && Overflow(doc.Path, file.Length, doc.FileName))//校验大小
                            {
                                AddError("文件 " + doc.FileName + " 压缩失败，无法上传");
                                continue;
                            }
                            listDoc.Add(doc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 判断是否超量自动压缩
        /// </summary>
        /// <param name="sourcePdfPath"></param>
        /// <param name="fileLength"></param>
        /// <returns></returns>
        public bool Overflow(string sourcePdfPath, long fileLength, string fName)
        {
            bool result = false;
            try
            {
                // Integer division by 1,048,576, so 4,194,303 bytes counts as 3 and passes, while
                // 4,194,304 counts as 4 and triggers compression. The page count is not read in
                // this case.
                if ((fileLength / (1024 * 1024)) >= 4)
                {
                    result = true;
                }
                else
                {
                    PdfReader mpdfReader = new PdfReader(sourcePdfPath);
                    int pageCount = mpdfReader.NumberOfPages;
                    mpdfReader.Close();
                    if (pageCount >= 1)
                    {
                        // Average whole KiB per page. For example, 3 MiB over 10 pages gives 3072
                        // / 10 = 307, which triggers compression, while 300 KiB over 2 pages gives
                        // 150, which does not.
                        if ((fileLength / 1024 / (pageCount)) >= 200)
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        // A PDF reporting no pages is treated as too large to send, after a note
                        // in the log grid.
                        AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "文件不是标准PDF格式,无法压缩，缩则文件内容无法查看 ：" + sourcePdfPath);
                        return true;
                    }
                }
                if (result)
                {
                    AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "文件超过上传标准，开始压缩：" + fName);
                    result = !PDFCompress(sourcePdfPath);
                }

            }
            catch (Exception wex)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Splits the PDF into one-page files in cachePath, each named by a new GUID, and records
        /// each page's number and byte size. While the pages together are 4 MiB or more, or average
        /// 200 KiB or more, the largest page is replaced by a smaller JPEG. Then the file is
        /// rebuilt in place. Returns true only when the rebuild finished.
        /// </summary>
        private bool PDFCompress(string pdfPath)
        {
            bool result = false;

            if (!Directory.Exists(cachePath))
                Directory.CreateDirectory(cachePath);

            PdfReader doc = null;
            Document doc1 = null;
            PdfCopy copy = null;
            PdfImportedPage importedPage = null;
            System.IO.FileStream pageStream = null;
            List<PDFFileClass> pdfs = new List<PDFFileClass>();
            string outFile1 = "";

            try
            {
                doc = new PdfReader(pdfPath);
                int numberOfPages = doc.NumberOfPages;
                // Pages are numbered from 1, and that number becomes the entry's Id, which
                // restores the order before BuildPDF.
                for (int pageCount = 1; pageCount <= numberOfPages; pageCount++)
                {
                    string pdfName = Guid.NewGuid().ToString();
                    outFile1 = System.IO.Path.Combine(cachePath, pdfName + ".pdf");
                    doc1 = new Document();
                    pageStream = new System.IO.FileStream(outFile1, System.IO.FileMode.Create);
                    copy = new PdfCopy(doc1, pageStream);
                    doc1.Open();
                    importedPage = copy.GetImportedPage(doc, pageCount);
                    copy.AddPage(importedPage);
                    doc1.Close();

                    if (File.Exists(outFile1))
                    {
                        FileInfo f = new FileInfo(outFile1);
                        PDFFileClass p = new PDFFileClass();
                        p.Id = pageCount;
                        p.FileName = outFile1;
                        p.Length = f.Length;
                        pdfs.Add(p);
                    }
                }
                doc.Close();
                if (pdfs.Count > 0)
                {
                    bool isCompress = true;
                    long pdfCount = pdfs.Sum(p => p.Length);
                    long imgLength = pdfCount / 1024 / pdfs.Count;
                    // Same limits as Overflow, now measured on the split pages. If they are
                    // already met, no page is changed, but the file is still rebuilt and the
                    // original still moves to 已压缩文档.
                    if ((pdfCount / (1024 * 1024)) < 4 && imgLength < 200)
                    {
                        isCompress = false;
                    }

                    if (isCompress)
                    {
                        while (isCompress)
                        {
                            // Always works on the currently largest entry. That can be a page
                            // already turned into a JPEG, which SetPdf then shrinks further. It is
                            // given the combined size of all other entries and the page count.
                            PDFFileClass pdf = pdfs.OrderByDescending(p => p.Length).First();
                            // A page that cannot be turned into a JPEG, for example one with no
                            // image, ends the whole compression with false. The cache files are
                            // left behind for the next successful run to clear.
                            if (!SetPdf(pdf, pdfCount - pdf.Length, pdfs.Count))
                            {
                                return result;
                            }
                            pdfCount = pdfs.Sum(p => p.Length);
                            imgLength = pdfCount / 1024 / pdfs.Count;
                            if ((pdfCount / (1024 * 1024)) < 4 && imgLength < 200)
                            {
                                isCompress = false;
                            }
                        }
                    }

                    // Rebuilds in original page order, over the path of the source file.
                    BuildPDF(pdfPath, pdfs.OrderBy(p => p.Id).ToList());

                    //缓存目录清空
                    ClearCache();

                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Closes the reader and the last page stream, so the source and that page file are
                // not left open, then reports failure.
                if (doc != null)
                    doc.Close();//释放源文件
                if (pageStream != null)
                    pageStream.Close();//释放分页文件
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Empties cachePath, both files and subfolders, but keeps the folder itself. It runs only
        /// after a successful rebuild.
        /// </summary>
        private void ClearCache()
        {
            if (Directory.Exists(cachePath))
            {
                DirectoryInfo di = new DirectoryInfo(cachePath);
                FileSystemInfo[] files = di.GetFileSystemInfos();

                foreach (var item in files)
                {
                    if (item is DirectoryInfo)
                    {
                        DirectoryInfo dir = new DirectoryInfo(item.FullName);
                        dir.Delete(true);
                    }
                    else
                    {
                        File.Delete(item.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Target size in whole KiB for one re-rendered page. GetThumbnailFrist recomputes it for
        /// each page and GetThumbnail reads it; 197 is only the starting value.
        /// </summary>
        private long sveNum = 197;

        /// <summary>
        /// Scale factor applied to the source image's own dimensions in GetThumbnail. SetPdf resets
        /// it to 0.98 for each page, and every retry lowers it.
        /// </summary>
        private double multiple = 1;

        /// <summary>
        /// Appended to each output file name so every attempt writes a new JPEG. SetPdf resets it
        /// for each page.
        /// </summary>
        private int imgName = 0;//图片自动递增名称

        /// <summary>
        /// pdfCount is the byte total of all other pages and pdfNum the page count. A .pdf entry
        /// first has the first image of its page extracted to a new JPEG; any other entry is
        /// already a JPEG and is re-rendered directly. On success the entry now points at the new
        /// JPEG with its size, which PDFCompress then sums.
        /// </summary>
        public bool SetPdf(PDFFileClass pdf, long pdfCount, int pdfNum)
        {
            multiple = 0.98;
            imgName = 0;
            bool result = false;
            bool isCompress = false;
            string serverImagePath = "";

            if (pdf.FileName.ToLower().IndexOf(".pdf") > -1)
            {
                serverImagePath = Path.Combine(cachePath, Guid.NewGuid().ToString() + ".jpg");
                ExtractImagesFromPDF(pdf.FileName, serverImagePath);
            }
            else
            {
                serverImagePath = pdf.FileName;
                isCompress = true;
            }

            // No image came out of the page, for example because it holds only text or vector
            // drawing, so the page cannot be shrunk this way.
            if (!File.Exists(serverImagePath))
            {
                return result;
            }

            long length = 0;
            string savePath = GetThumbnailFrist(pdf, serverImagePath, Guid.NewGuid().ToString(), pdfCount, pdfNum, isCompress, ref length);

            if (File.Exists(savePath))
            {
                result = true;
                pdf.FileName = savePath;
                pdf.Length = length;
            }

            return result;
        }

        /// <summary>
        /// Looks in the page's Resources/XObject dictionary and returns the first indirect entry
        /// whose subtype is Image. For a Form or Group entry it returns the result of searching
        /// that object's own resources instead.
        /// </summary>
        private static PdfObject FindImageInPDFDictionary(PdfDictionary pg)
        {
            PdfDictionary res =
              (PdfDictionary)PdfReader.GetPdfObject(pg.Get(PdfName.Resources));

            PdfDictionary xObject =
              (PdfDictionary)PdfReader.GetPdfObject(res.Get(PdfName.Xobject));
            if (xObject != null)
            {
                foreach (PdfName name in xObject.Keys)
                {

                    PdfObject obj = xObject.Get(name);
                    if (obj.IsIndirect())
                    {
                        PdfDictionary tg = (PdfDictionary)PdfReader.GetPdfObject(obj);

                        PdfName type =
                          (PdfName)PdfReader.GetPdfObject(tg.Get(PdfName.Subtype));
                        //image at the root of the pdf  
                        if (PdfName.Image.Equals(type))
                        {

                            return obj;
                        }//image inside a form  
                        else if (PdfName.Form.Equals(type))
                            return FindImageInPDFDictionary(tg);
                        //image inside a group  
                        else if (PdfName.Group.Equals(type))
                            return FindImageInPDFDictionary(tg);

                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the image that FindImageInPDFDictionary finds on the first page as a JPEG file at
        /// jpgPath. When the page holds no image, nothing is written.
        /// </summary>
        private static void ExtractImagesFromPDF(string pdfFile, string jpgPath)
        {
            PdfReader pdf = new PdfReader(pdfFile);
            try
            {
                PdfObject obj = FindImageInPDFDictionary(pdf.GetPageN(1));
                if (obj != null)
                {
                    PrStream stream = (PrStream)PdfReader.GetPdfObject(obj);
                    // The raw, still-encoded stream bytes go straight to GDI+, so only encodings
                    // GDI+ can read, such as JPEG data, decode here. Other data makes FromStream
                    // throw, which ends that file's compression in PDFCompress's catch.
                    using (MemoryStream ms = new MemoryStream(PdfReader.GetStreamBytesRaw(stream)))
                    using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                    {
                        img.Save(jpgPath, ImageFormat.Jpeg);
                    }
                }
            }
            finally
            {
                // The reader is closed even when finding or decoding the image throws.
                pdf.Close();
            }
        }

        private static ImageCodecInfo GetImageEncoder(string imageType)
        {
            imageType = imageType.ToUpperInvariant();
            foreach (ImageCodecInfo ie in ImageCodecInfo.GetImageEncoders())
            {
                if (ie.FormatDescription == imageType)
                {
                    return ie;
                }
            }
            return null;
        }

        /// <summary>
        /// First rendering of a page image: fitted onto a white 842×1191 canvas, then saved as a
        /// JPEG. It also sets sveNum for this page. If that JPEG is still at or above sveNum KiB,
        /// multiple is lowered by an amount that grows with the overshoot, and GetThumbnail takes
        /// over.
        /// </summary>
        public string GetThumbnailFrist(PDFFileClass pdf, string serverImagePath, string pdfName, long pdfCount, int pdfNum, bool isCompress, ref long length)
        {
            imgName++;

            System.Drawing.Image imgOriginal = System.Drawing.Image.FromFile(serverImagePath);
            int imgWide = 842;
            int imgHigth = 1191;
            int imgOriginalWide = imgOriginal.Width;
            int imgOriginalHigth = imgOriginal.Height;


            int tempWide = imgOriginalWide;
            int tempHigth = imgOriginalHigth;
            // Only larger images are shrunk, keeping their aspect ratio; smaller ones keep their
            // size and are centred, never enlarged. For example 2000×1000: 2000×1191 > 1000×842,
            // so it is drawn 842×421 at y = (1191 − 421) / 2 = 385.
            if (imgOriginalHigth > imgHigth || imgOriginalWide > imgWide)
            {
                if (imgOriginalWide * imgHigth > imgOriginalHigth * imgWide)
                {
                    tempWide = imgWide;
                    tempHigth = (imgWide * imgOriginalHigth) / imgOriginalWide;
                }
                else
                {
                    tempHigth = imgHigth;
                    tempWide = (imgOriginalWide * imgHigth) / imgOriginalHigth;
                }
            }

            System.Drawing.Image img = new Bitmap(imgWide, imgHigth);
            Graphics g = Graphics.FromImage(img);
            g.InterpolationMode = InterpolationMode.High;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.Clear(System.Drawing.Color.White);
            g.DrawImage(imgOriginal,
                        new System.Drawing.Rectangle((imgWide - tempWide) / 2, (imgHigth - tempHigth) / 2, tempWide, tempHigth)
                        , 0, 0, imgOriginalWide, imgOriginalHigth, GraphicsUnit.Pixel);
            try
            {
                //以jpg格式保存缩略图
                img.Save(cachePath + pdfName + "_" + imgName + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                imgOriginal.Dispose();
                img.Dispose();
                g.Dispose();
            }

            FileInfo fi = new FileInfo(cachePath + pdfName + "_" + imgName + ".jpg");
            length = fi.Length;
            // length / 1024 is integer division done before the conversion to double, so this is
            // whole KiB: 150,000 bytes gives 146.
            double imgLength = length / 1024;

            long pdfLength = pdfCount + length;
            // With a positive DeLength the target is DeLength minus a margin: 6 above 120, 4 above
            // 90, 2 above 50, otherwise nothing. For example 100 gives 96.
            if (pdf.DeLength > 0)
            {
                int i = 0;
                if (pdf.DeLength > 120)
                {
                    i = 6;
                }
                else if (pdf.DeLength > 90)
                {
                    i = 4;
                }
                else if (pdf.DeLength > 50)
                {
                    i = 2;
                }
                sveNum = pdf.DeLength - i;
            }
            else
            {
                // Otherwise the target is a 4096 KiB budget split per page, minus 3, in integer
                // math, clamped to 197 outside 5..197. 40 pages give 102 − 3 = 99, 10 pages give
                // 406 (so 197), and 1000 pages give 1 (so 197).
                sveNum = 4096 / pdfNum - 3;
                if (sveNum > 197 || sveNum < 5)
                {
                    sveNum = 197;
                }
            }

            // Example: 300 KiB against 197 gives j ≈ 1.52, so multiple drops from 0.98 by 0.05 to
            // 0.93. The retry scales the source image itself, not the 842×1191 canvas.
            if (imgLength >= sveNum)
            {
                double j = imgLength / sveNum;
                if (j < 1.1)
                {
                    multiple = multiple - 0.01;
                }
                else if (j < 1.3)
                {
                    multiple = multiple - 0.02;
                }
                else if (j < 1.5)
                {
                    multiple = multiple - 0.04;
                }
                else if (j < 1.7)
                {
                    multiple = multiple - 0.05;
                }
                else if (j < 1.8)
                {
                    multiple = multiple - 0.06;
                }
                else if (j < 2)
                {
                    multiple = multiple - 0.08;
                }
                else
                {
                    multiple = multiple - 0.1;
                }
                return GetThumbnail(serverImagePath, pdfName, pdfCount, pdfNum, ref length);
            }
            else
                return cachePath + pdfName + "_" + imgName + ".jpg";
        }


        /// <summary>
        /// Re-renders the source image at multiple times its own width and height, saves it under
        /// the next imgName, and repeats with a smaller multiple until the size test passes. Each
        /// attempt leaves its own JPEG in cachePath until ClearCache. The result is the path of the
        /// last file written, with its byte count in length.
        /// </summary>
        public string GetThumbnail(string serverImagePath, string pdfName, long pdfCount, int pdfNum, ref long length)
        {
            imgName++;

            System.Drawing.Image imgOriginal = System.Drawing.Image.FromFile(serverImagePath);
            int imgWide = 0;
            int imgHigth = 0;
            int imgOriginalWide = imgOriginal.Width;
            int imgOriginalHigth = imgOriginal.Height;


            // Convert.ToInt32 rounds, so a 2000×3000 source at 0.93 becomes 1860×2790.
            imgWide = Convert.ToInt32((imgOriginalWide) * multiple);
            imgHigth = Convert.ToInt32((imgOriginalHigth) * multiple);

            //计算比例设置多大合适
            int tempWide = imgWide;
            int tempHigth = imgHigth;


            // The canvas is exactly the scaled size and the offsets below are 0, so the whole
            // image is stretched to fill it with no border.
            System.Drawing.Image img = new Bitmap(imgWide, imgHigth);
            Graphics g = Graphics.FromImage(img);
            //设置高质量插值法
            g.InterpolationMode = InterpolationMode.High;
            //设置高质量,低速度呈现平滑程度
            g.SmoothingMode = SmoothingMode.HighQuality;
            //清空画布并以白色背景填充
            g.Clear(System.Drawing.Color.White);
            g.DrawImage(imgOriginal,
                        new System.Drawing.Rectangle((imgWide - tempWide) / 2, (imgHigth - tempHigth) / 2, tempWide, tempHigth)
                        , 0, 0, imgOriginalWide, imgOriginalHigth, GraphicsUnit.Pixel);
            try
            {
                //以jpg格式保存缩略图
                img.Save(cachePath + pdfName + "_" + imgName + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                imgOriginal.Dispose();
                img.Dispose();
                g.Dispose();
            }


            FileInfo fi = new FileInfo(cachePath + pdfName + "_" + imgName + ".jpg");

            length = fi.Length;
            double imgLength = length / 1024;

            long pdfLength = pdfCount + length;
            // Shrinking goes on only while the whole file would still be 4 MiB or more, or average
            // sveNum KiB or more per page, and this image is itself at or above sveNum. Example:
            // other pages 1 MiB, 10 pages, this image 250 KiB: (1,048,576 + 256,000) / 1024 / 10 =
            // 127 < 197, so the 250 KiB image is kept.
            if ((pdfLength / (1024 * 1024)) >= 4 || ((pdfLength / 1024) / pdfNum) >= sveNum)
            {
                if (imgLength >= sveNum)
                {

                    double i = imgLength / sveNum;

                    if (i < 1.1)
                    {
                        multiple = multiple - 0.01;
                    }
                    else if (i < 1.3)
                    {
                        multiple = multiple - 0.02;
                    }
                    else if (i < 1.5)
                    {
                        multiple = multiple - 0.04;
                    }
                    else if (i < 1.7)
                    {
                        multiple = multiple - 0.05;
                    }
                    else if (i < 1.8)
                    {
                        multiple = multiple - 0.06;
                    }
                    else if (i < 2)
                    {
                        multiple = multiple - 0.08;
                    }
                    else if (i < 4)
                    {
                        multiple = multiple - 0.09;
                    }
                    else if (i < 30)
                    {
                        // For ratios from 4 up to 30 the step grows with the overshoot: a ratio of
                        // 10 lowers multiple by 0.25.
                        multiple = multiple - (i * 0.025);
                    }
                    else
                    {
                        multiple = multiple - 0.8;
                    }
                    return GetThumbnail(serverImagePath, pdfName, pdfCount, pdfNum, ref length);
                }
            }
            return cachePath + pdfName + "_" + imgName + ".jpg";
        }

        /// <summary>
        /// Moves the original into 已压缩文档 under the watched folder, overwriting any file of the same
        /// name. It then writes a new PDF at the original path with one page per entry, in list
        /// order. JPEG entries are first wrapped in a one-page A4 PDF in the cache, scaled to fit
        /// with zero margins; PDF entries are imported as they are.
        /// </summary>
        private void BuildPDF(string pdfPath, List<PDFFileClass> pdfs)
        {
            FileInfo f = new FileInfo(pdfPath);
            string savePath = txtPath + "已压缩文档\\";
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            // The original is copied away and deleted before the rewrite, so OpenOrCreate below
            // creates a new file, and the original survives in 已压缩文档 even if the rebuild fails.
            f.CopyTo(savePath + f.Name, true);
            f.Delete();

            Document document = new Document(iTextSharp.text.PageSize.A4, 0, 0, 0, 0);
            System.IO.FileStream output = new System.IO.FileStream(pdfPath, System.IO.FileMode.OpenOrCreate);
            PdfCopy pcopy = new PdfCopy(document, output);
            document.Open();
            try
            {
                foreach (var pg in pdfs)
                {
                    String file1 = pg.FileName;
                    if (pg.FileName.LastIndexOf(".jpg") > -1)
                    {
                        file1 = cachePath + Guid.NewGuid().ToString() + ".pdf";
                        Document mydoc = new Document(iTextSharp.text.PageSize.A4, 0, 0, 0, 0);
                        using (FileStream fs = new FileStream(file1, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                        {
                            PdfWriter pw = PdfWriter.GetInstance(mydoc, fs);
                            mydoc.Open();
                            using (System.IO.FileStream url = new System.IO.FileStream(pg.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                            {
                                var image = iTextSharp.text.Image.GetInstance(url);
                                image.ScaleToFit(PageSize.A4.Width, PageSize.A4.Height);
                                image.Alignment = iTextSharp.text.Element.ALIGN_MIDDLE;
                                mydoc.Add(image);
                            }
                            mydoc.Close();
                        }
                    }

                    PdfReader pr = new PdfReader(file1);
                    // Only page 1 of each entry is taken, which is all a split page or a wrapped
                    // image has.
                    PdfImportedPage page1 = pcopy.GetImportedPage(pr, 1);
                    pcopy.NewPage();
                    pcopy.AddPage(page1);
                    pr.Close();
                }
                document.Close();
            }
            finally
            {
                // The output stream is closed even when an import throws. A file half-written that
                // way stays at the original path.
                output.Close();//出错时也释放输出文件
            }
        }

        #endregion

        /// <summary>
        /// Runs on the UI thread. Start disables the timer for the length of a pass, so ticks only
        /// arrive between passes.
        /// </summary>
        private void timerState_Tick(object sender, EventArgs e)
        {
            LogHelper.WriteLog("Timer定时上传");
            ThreadRun();
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            //关闭线程
            if (trdAttached != null && trdAttached.ThreadState == ThreadState.Running)
            {
                trdAttached.Abort();
            }
        }

        delegate void InvokeHandler(string c1, string c2);

        /// <summary>
        /// Called from both threads. From the worker, Invoke blocks until the UI thread has added
        /// the row, so log lines keep their order.
        /// </summary>
        private void AddRows(string c1, string c2)
        {
            #region 给界面控件添加内容
            if (this.InvokeRequired)
            {
                InvokeHandler method = new InvokeHandler(AddRows);
                this.Invoke(method, new object[] { c1, c2 });
            }
            else
            {
                DataRow dr = dtAttached.NewRow();
                dr[0] = c1;
                dr[1] = c2;

                dtAttached.Rows.Add(dr);

                if (dtAttached != null && dtAttached.Rows.Count > 0)
                {
                    // Binding the empty twin table and then the real one makes the grid rebind and
                    // show the new row. The scroll then keeps the newest row in view.
                    this.DGVAttached.DataSource = dtClaer;
                    this.DGVAttached.DataSource = dtAttached;
                    this.DGVAttached.FirstDisplayedScrollingRowIndex = this.DGVAttached.Rows.Count - 1;
                }
            }
            #endregion
        }

        delegate void InvokeErrorHandler(string c1);

        /// <summary>
        /// Same pattern as AddRows for the error grid: one text column, marshaled with Invoke,
        /// rebound through the empty twin, and scrolled to the last row.
        /// </summary>
        private void AddError(string c1)
        {
            #region 给界面控件添加内容
            if (this.InvokeRequired)
            {
                InvokeErrorHandler method = new InvokeErrorHandler(AddError);
                this.Invoke(method, new object[] { c1 });
            }
            else
            {
                DataRow dr = dtError.NewRow();
                dr[0] = c1;

                dtError.Rows.Add(dr);

                if (dtError != null && dtError.Rows.Count > 0)
                {
                    this.DGVError.DataSource = dtClaerError;
                    this.DGVError.DataSource = dtError;
                    this.DGVError.FirstDisplayedScrollingRowIndex = this.DGVError.Rows.Count - 1;
                }
            }
            #endregion
        }

        delegate string InvokeSigned(string path, string code, string fileType);
        private string Signed(string path, string code, string fileType)
        {
            #region 给界面控件添加内容
            if (this.InvokeRequired)
            {
                InvokeSigned method = new InvokeSigned(Signed);
                return this.Invoke(method, new object[] { path, code, fileType }).ToString();
            }
            else
            {
                string result = "";

                #region 获取文档签名
                try
                {
                    LogHelper.WriteLog("PDF文件路径：" + path + "，代码：" + code + "，类型：" + fileType);
                    LogHelper.WriteLog("0");
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("InvokeSigned方法产生异常：" + ex.ToString());
                    result = "";
                }
                #endregion

                return result;
            }
            #endregion
        }

        delegate void InvokeStop();

        /// <summary>
        /// Runs on the UI thread, marshaling itself there when needed, because it touches the timer
        /// and the button. It is reached both from the button and from the end of a pass on the
        /// worker. Setting the caption back to 开始 lets the next click restart monitoring.
        /// </summary>
        private void Stop()
        {
            #region 给界面控件添加内容
            if (this.InvokeRequired)
            {
                InvokeStop method = new InvokeStop(Stop);
                this.Invoke(method);
            }
            else
            {
                LogHelper.WriteLog("停止");
                timerAttached.Enabled = false;

                // Only a thread reporting exactly Running is aborted. The timer is already off, so
                // no further pass begins either way.
                if (trdAttached != null && trdAttached.ThreadState == ThreadState.Running)
                {
                    trdAttached.Abort();
                }

                this.btnStart.Text = "开始";
            }
            #endregion
        }

        /// <summary>
        /// Runs entirely on the UI thread, so the form does not respond until it finishes. It works
        /// from its own copy of the path, so monitoring does not have to be started. Database rows
        /// are synced first, then the PDFs under the 供应商上传 subfolder are posted one by one.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            var txtMonitioringPath = this.TBInPath.Text.Trim();
            if (txtMonitioringPath == "")
            {
                MessageBox.Show("监控清单目录不允许为空", "系统提示");
                return;
            }

            if (!Directory.Exists(txtMonitioringPath))
            {
                MessageBox.Show("监控目录不存在", "系统提示");
                return;
            }

            if (txtMonitioringPath.Substring(txtMonitioringPath.Length - 1, 1) != "\\")
            {
                txtMonitioringPath += "\\";
            }

            // "D:\\scan" becomes "D:\\scan\\供应商上传". A missing subfolder is not an error; only the
            // sync runs.
            txtMonitioringPath += "供应商上传";

            // Only the log table is cleared. The error grid keeps earlier entries.
            dtAttached.Rows.Clear();
            AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "准备检测");


            try
            {
                DataSyn();

                if (Directory.Exists(txtMonitioringPath))
                {
                    //遍历海关编号文件夹
                    DirectoryInfo theFolder = new DirectoryInfo(txtMonitioringPath);

                    foreach (DirectoryInfo folder in theFolder.GetDirectories())
                    {
                        #region
                        string customsCode = folder.Name;
                        int code = 0;
                        if (customsCode.Length == 4 && int.TryParse(customsCode, out code))
                        {       //遍历检查文档
                            foreach (FileInfo file in folder.GetFiles())
                            {
                                string fName = file.Name.ToUpper();
                                string ext = file.Extension.ToUpper();
                                // Stricter than ReadFile: PDFs only, and the separator must be '-'
                                // or the name 22 characters long. An underscore name is not
                                // accepted.
                                if (fName.ToUpper().IndexOf("A0") == 0 && ext == ".PDF" && (fName.Length == 22 || fName.Split('-').Length == 2) && ext.IndexOf("~") == -1)
                                {
                                    string type = "";
                                    string typeName = "";
                                    string entry_id = "";
                                    // A bare 22-character name and the N0 suffix both map to type
                                    // A8. A4, TB and TH get a display name but no code, so the
                                    // empty-type check skips them.
                                    if (fName.Length == 22 && fName.IndexOf("-") == -1)
                                    {
                                        entry_id = fName.Split('.')[0];
                                        typeName = "入库申请";
                                        type = "A8";
                                    }
                                    else
                                    {
                                        entry_id = fName.Split('-')[0];
                                        string name = fName.Split('-')[1].Split('.')[0];
                                        if (name == "N0")
                                        {
                                            type = "A8";
                                            typeName = "入库申请";
                                        }
                                        else if (name == "L0")
                                        {
                                            type = "L0";
                                            typeName = "装箱单";
                                        }
                                        else if (name == "S0")
                                        {
                                            type = "S0";
                                            typeName = "结算单";
                                        }
                                        else if (name == "XY")
                                        {
                                            type = "XY";
                                            typeName = "协议、合同";
                                        }
                                        else if (name == "CF")
                                        {
                                            type = "CF";
                                            typeName = "运单";
                                        }
                                        else if (name == "XX")
                                        {
                                            type = "XX";
                                            typeName = "发票";
                                        }
                                        else if (name == "D0")
                                        {
                                            type = "D0";
                                            typeName = "委托书";
                                        }
                                        else if (name == "TE")
                                        {
                                            type = "TE";
                                            typeName = "税单";
                                        }
                                        else if (name == "A4")
                                        {
                                            typeName = "入库申请单";
                                        }
                                        else if (name == "TB")
                                        {
                                            typeName = "出库单据";
                                        }
                                        else if (name == "TH")
                                        {
                                            typeName = "换证凭条";
                                        }
                                    }

                                    if (entry_id.Length != 18)//报关单号不等于18位，不是合格的文件
                                        continue;

                                    if (string.IsNullOrEmpty(type))
                                        continue;
                                    // The display name, not the code, is what FileUpload sends as
                                    // TYPE.
                                    FileUpload(entry_id, typeName, file.FullName);
                                }
                            }
                        }
                        #endregion
                    }
                }
            }
            catch (WebException wex)
            {
                AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "文档上传异常【API未开通】");
            }
            catch (Exception ex)
            {
                AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "文档上传异常" + ex.ToString());
            }

            AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "文档上传完成");
        }

        /// <summary>
        /// Sends every row from docBll.GetAll to the web service in one Add call, mapping the
        /// PreEntryId column to EntryId. When the service returns a count above 0, the same rows go
        /// to docBll.Update. A null or empty table sends nothing. A CreateTime that does not parse
        /// as a date throws and ends btnSend_Click at its catch.
        /// </summary>
        private void DataSyn()
        {
            #region 数据同步
            DataTable dt = docBll.GetAll();
            if (dt != null && dt.Rows.Count > 0)
            {
                DocAttachedService.WebAttached da = new DocAttachedService.WebAttached();
                DocAttachedService.ServiceDocAttached[] list = new DocAttachedService.ServiceDocAttached[dt.Rows.Count];

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    DocAttachedService.ServiceDocAttached d = new DocAttachedService.ServiceDocAttached();
                    d.CreatePerson = dr["CreatePerson"].ToString();
                    d.CreateTime = Convert.ToDateTime(dr["CreateTime"].ToString());
                    d.CustomsCode = dr["CustomsCode"].ToString();
                    d.EntryId = dr["PreEntryId"].ToString();
                    d.FileName = dr["FileName"].ToString();
                    d.Path = dr["Path"].ToString();
                    d.State = dr["State"].ToString();

                    d.Type = dr["Type"].ToString();
                    d.CompanyCode = dr["CompanyCode"].ToString();

                    d.CreateCode = dr["CreateCode"].ToString();
                    list[i] = d;
                }


                var result = da.Add(list);
                if (result > 0)
                {
                    docBll.Update(GetAttachedByDT(dt));
                }

            }
            #endregion
        }

        /// <summary>
        /// Maps the same rows as DataSyn to DAL objects, this time including the row Id, for
        /// docBll.Update.
        /// </summary>
        private List<DAL.DocAttached> GetAttachedByDT(DataTable dtDoc)
        {
            List<DAL.DocAttached> listDA = new List<DAL.DocAttached>();
            for (int i = 0; i < dtDoc.Rows.Count; i++)
            {
                DataRow dr = dtDoc.Rows[i];
                DAL.DocAttached d = new DAL.DocAttached();
                d.Id = dr["Id"].ToString();
                d.CreatePerson = dr["CreatePerson"].ToString();
                d.CreateTime = Convert.ToDateTime(dr["CreateTime"].ToString());
                d.CustomsCode = dr["CustomsCode"].ToString();
                d.EntryId = dr["PreEntryId"].ToString();
                d.FileName = dr["FileName"].ToString();
                d.Path = dr["Path"].ToString();
                d.State = dr["State"].ToString();

                d.Type = dr["Type"].ToString();
                d.CompanyCode = dr["CompanyCode"].ToString();

                d.CustomsCode = dr["CustomsCode"].ToString();

                listDA.Add(d);
            }


            return listDA;
        }

        /// <summary>
        /// Posts one file as multipart form data to _url. The fields are TYPE (the display name
        /// passed in), EntryID, empty CreateTime and CreatePerson, and the file bytes under file1.
        /// </summary>
        private void FileUpload(string pId, string type, string fileFullName)
        {
            string result = "";
            FileStream fs = new FileStream(fileFullName, FileMode.Open, System.IO.FileAccess.Read);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();
            fs.Dispose();

            string name = Path.GetFileName(fileFullName);

            HttpRequestClient client = new HttpRequestClient();

            client.SetFieldValue("TYPE", type);
            client.SetFieldValue("EntryID", pId);
            client.SetFieldValue("CreateTime", "");
            client.SetFieldValue("CreatePerson", "");
            client.SetFieldValue("file1", name, "application/octet-stream", bytes);

            client.Upload(_url, out result);

            JavaScriptSerializer js = new JavaScriptSerializer();
            // The reply is wrapped in brackets and read as a JSON list. Success means the first
            // element's result is exactly "ok", case-sensitive. An empty reply gives an empty list
            // and counts as failure. A reply that is not JSON throws into btnSend_Click's catch.
            List<FileResult> lr = js.Deserialize<List<FileResult>>("[" + result + "]");
            if (lr != null && lr.Count > 0 && lr[0].result == "ok")
            {
                AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), name + " 提交成功。");
                // Only accepted files are deleted, so a failed file stays in place and is tried
                // again on the next click.
                File.Delete(fileFullName);
            }
            else
            {
                AddRows(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), name + " 提交异常。");
            }
        }

        #endregion

        private void btnset_Click(object sender, EventArgs e)
        {
        }

        private void DGVAttached_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Reacts only to the first column. When that cell's text contains _url, Internet
            // Explorer is started with _url.
            if (e.ColumnIndex == 0)
            {
                string path = this.DGVAttached.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                if (!string.IsNullOrEmpty(path) && path.IndexOf(_url) > -1)
                    System.Diagnostics.Process.Start("iexplore.exe", _url);
            }
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            PDFCompress(@"C:\Users\user\Desktop\1.pdf");
        }
    }
}
