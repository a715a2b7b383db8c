/*
 * Appends one timestamped line to a daily text file in an Error folder under the application's
 * base directory, creating the folder or the file when missing. The file is named by the current
 * date, so each day starts a new file.
 */
using System;
using System.Linq;
using System.IO;

namespace Portal
{
    /// <summary>
    /// 日志助手
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="strLog">日志内容</param>
        public static void WriteLog(string strLog)
        {
            string sFilePath = AppDomain.CurrentDomain.BaseDirectory + @"\Error";
            string sFileName = (DateTime.Now.ToString("yyyy-MM-dd")) + ".txt";
            string sFileFullName = sFilePath + @"\" + sFileName;
            if (!Directory.Exists(sFilePath))//如果日志目录不存在就创建
            {
                Directory.CreateDirectory(sFilePath);
            }
            FileStream fs;
            if (System.IO.File.Exists(sFileFullName)) //存在日志文件就扩展
            {
                fs = new FileStream(sFileFullName, FileMode.Append, FileAccess.Write);
            }
            else//否则新建
            {
                fs = new FileStream(sFileFullName, FileMode.Create, FileAccess.Write);
            }
            System.IO.StreamWriter m_streamWriter = new System.IO.StreamWriter(fs);
            m_streamWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss -- ") + strLog);
            // Closing the writer flushes the buffered line to the file, and the stream is closed
            // after it.
            m_streamWriter.Close();
            fs.Close();
        }

       
    }
}
