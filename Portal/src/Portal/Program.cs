/*
 * Starts the Portal client. A wait form is shown while missing dependency files and the config
 * file are downloaded and AutoUpdater runs. If that step fails in any way, a message is shown and
 * the process exits. After a successful update, Threads derives the machine code into PCNO from
 * hardware serials or a local XML fallback. CheckUserState then asks the WebAttached service
 * whether that code is registered: unregistered machines get the UserSubmit dialog, and registered
 * ones run frmPortal.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Iyond.Utility;
using System.Net;
using Portal.Brivora;
using System.Management;
using System.Xml;
namespace Portal
{
    static class Program
    {
        /// <summary>
        /// Set once by Threads and read by CheckUserState, so Threads must assign it before the
        /// check runs.
        /// </summary>
        private static string PCNO = "";
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        /// 
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // No message loop is running yet, so Refresh forces the wait form to paint before the
            // blocking downloads start.
            PleaseWatting empls = new PleaseWatting();
            empls.Show();
            empls.Refresh();
            try
            {
                //如果不存在所需文件 则下载
                if (!File.Exists("Iyond.Utility.dll"))
                {
                    Brivora.Brivora.Download("Iyond.Utility.dll", "");
                }
                if (!File.Exists("Ionic.Zlib.dll"))
                {
                    Brivora.Brivora.Download("Ionic.Zlib.dll", "");
                }
                if (!File.Exists("Ionic.Zip.dll"))
                {
                    Brivora.Brivora.Download("Ionic.Zip.dll", "");
                }
                if (!File.Exists("Http_PHOST.config"))
                {
                    Brivora.Brivora.Download("Http_PHOST.config", "");
                }
                //更新组件在委托中才加载，Main编译时不需要Iyond.Utility.dll，缺少时上面先行下载
                new Action(() => new Iyond.Utility.AutoUpdater().Update())();
                empls.Close();
            }
            catch (WebException webEx)
            {
                empls.Close();
                MessageBox.Show("请确定网络是否正常,或稍候再试!");
                // The process exits with code 0 even on failure.
                System.Environment.Exit(0);
            }
            catch (System.Xml.XmlException xmlEx)
            {
                empls.Close();
                MessageBox.Show(string.Format("Portal.exe文件下载出错(请先结束Portal进程重试)！\n{0}\n", xmlEx.Message), "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                System.Environment.Exit(0);
            }
            catch (NotSupportedException notEx)
            {
                empls.Close();
                MessageBox.Show(string.Format("Portal.exe文件下载出错(请先结束Portal进程重试)！\n{0}", notEx.Message), "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                System.Environment.Exit(0);
            }
            catch (ArgumentException agrEx)
            {
                empls.Close();
                MessageBox.Show(string.Format("Portal.exe文件下载出错(请先结束Portal进程重试)！\n{0}\n", agrEx.Message), "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                System.Environment.Exit(0);
            }
            catch (Exception ex)
            {
                empls.Close();
                MessageBox.Show(string.Format("更新文件过程中出现异常,请重试！\n{0}\n", ex.Message), "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                System.Environment.Exit(0);
            }
            Threads();
        }

        private static void Threads()
        {
            // If GetMNum falls back and PCNO comes out empty, no form is shown and Main returns,
            // which ends the program.
            PCNO = Brivora.Brivora.AddKey(GetMNum());
            if (PCNO != "")
            {
                // When the service finds no rows, the registration dialog is shown. Once it
                // closes, Main returns, so frmPortal does not start in this run.
                if (CheckUserState() == 0)
                {
                    UserSubmit user = new UserSubmit(PCNO);
                    user.ShowDialog();
                }
                else
                {
                    Application.Run(new frmPortal());
                }

            }
        }

        /// <summary>
        /// 获得CPU和硬盘的序列号,确保唯一
        /// </summary>
        public static string GetMNum()
        {
            try
            {
                // The code is the CPU ID followed by drive D's volume serial. Any exception from
                // either lookup, such as a missing D drive, switches to the FullPcMsg.xml
                // fallback.
                string seria = GetCpu() + GetDiskVolumeSerialNumber();
                return seria;
            }
            catch (Exception ex)
            {
                string g = string.Empty;
                XmlDocument XmlDoc = new XmlDocument();
                string userName = System.Environment.UserDomainName;
                // On first use this writes FullPcMsg.xml in the base directory with an empty PcNo.
                // With an empty PcNo, the user is asked to apply for access and an empty code is
                // returned.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "FullPcMsg.xml") == false)
                {
                    if (System.IO.Directory.Exists(System.AppDomain.CurrentDomain.BaseDirectory + "Data\\") == false)//如果不存在就创建Data文件夹　　
                        System.IO.Directory.CreateDirectory(System.AppDomain.CurrentDomain.BaseDirectory + "Data\\");
                    StreamWriter sw = File.CreateText(AppDomain.CurrentDomain.BaseDirectory + "FullPcMsg.xml");
                    sw.WriteLine("<?xml version=\"1.0\"?>");
                    sw.WriteLine("<PcMsg>");
                    sw.WriteLine("<PcNo></PcNo>");
                    sw.WriteLine("</PcMsg>");
                    sw.Close();
                }
                XmlDoc.Load(AppDomain.CurrentDomain.BaseDirectory + "FullPcMsg.xml");
                XmlNode xNode = XmlDoc.SelectSingleNode("PcMsg/PcNo");
                if (xNode != null)
                {
                    if (XmlDoc.SelectSingleNode("PcMsg/PcNo").InnerText != "")
                    {
                        // A non-empty PcNo in the file is returned as the machine code in place of
                        // the hardware serials.
                        return g = XmlDoc.SelectSingleNode("PcMsg/PcNo").InnerText;
                    }
                    else
                    {
                        MessageBox.Show("请先申请Portal访问授权!");
                        return g = "";
                    }
                }
                else
                {
                    // If the PcNo element is missing, an empty code is returned without a message.
                    return g;
                }
            }

        }

        /// <summary>
        /// CPU序列号
        /// </summary>
        /// <returns></returns>
        public static string GetCpu()
        {
            // Starts as null and is overwritten on each processor instance, so the ProcessorId of
            // the last instance wins; with no instances the result is null.
            string strCpu = null;
            ManagementClass myCpu = new ManagementClass("win32_Processor");
            ManagementObjectCollection myCpuConnection = myCpu.GetInstances();
            foreach (ManagementObject myObject in myCpuConnection)
            {
                strCpu = myObject.Properties["Processorid"].Value.ToString();
            }
            return strCpu;
        }

        /// <summary>
        /// 获取硬盘ID
        /// </summary>
        /// <returns></returns>
        public static string GetDiskVolumeSerialNumber()
        {
            ManagementClass mc = new ManagementClass("win32_NetworkAdapterConfiguration");
            // Always queries logical disk D, whatever drive the program runs from.
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + "d" + ":\"");
            disk.Get();
            return disk.GetPropertyValue("VolumeSerialNumber").ToString();
        }

        /// <summary>
        /// 查询授权状态
        /// </summary>
        private static int CheckUserState()
        {
            // The client's address comes from the appSettings entry WebAttachedUrl.
            Portal.DocAttachedService.WebAttached loginBLL = new Portal.DocAttachedService.WebAttached();
            int i = 0;
            // Flag 1 with user "webclient" and its AddKey value passes the service's CheckKey. The
            // return value is the row count, so a rejected key also counts as 0.
            i = loginBLL.checkToPCNO(PCNO, 1, "webclient", Brivora.Brivora.AddKey("webclient")).Rows.Count;
            return i;
        }

    }
}
