/*
 * Wraps a native document-signing library called through P/Invoke, and each public method follows
 * the same path. It reads named entries from the caller's Hashtable and builds an XML document
 * with a "request" root. xmlToStr turns that document into UTF-8 text, which goes to the matching
 * native function, sometimes with a byte buffer or a file path. The returned pointer is read as an
 * ANSI string, and parseXML2Table flattens the "response" XML into a new Hashtable. WriteLog
 * records the request and reply only when the static openLog switch is on. GetPdfThumb in stream
 * mode makes a second native call to fetch the image bytes, and ExistsCheck adds a nested
 * "pdflist" table built from element attributes.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
//请人就修改此文件中的logPath和openLog的值以及相关调用接口的参数来实现自己的业务功能。
//logPath只有在设置日志开关为true时才起到作用，该路径指定记录日志的文件名，请使用绝对路径。

namespace IDocService
{
 public class IDocService
{
    /// <summary>
    /// Static switch shared by every instance; while it is false, WriteLog returns at once and no
    /// log file is created or opened.
    /// </summary>
    private static bool   openLog = false;

 /// <summary>
 /// Resolved once, when the type is first used, from the executable's startup folder; WriteLog
 /// reads it only when openLog is true.
 /// </summary>
 private static string logPath    = Application.StartupPath + "\\cs_iDocLogs1.txt";

#region IDocService.Dll-DllImport

    /// <summary>
    /// None of these imports sets CharSet, so string arguments are marshaled as ANSI in the system
    /// code page; characters outside that code page cannot pass through unchanged. Each function
    /// returns a pointer to a null-terminated ANSI string, which the wrappers read with
    /// Marshal.PtrToStringAnsi.
    /// </summary>
    [DllImport("IDocService.dll")]
    private static extern IntPtr idocLogin(string ticketUrl);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocLogout();

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocLoginCheck();

    /// <summary>
    /// Stream variants receive the array and a separate size; size is passed as given, so callers
    /// must keep it no larger than the array length.
    /// </summary>
    [DllImport("IDocService.dll")]
    private static extern IntPtr idocPdfViewStream
        (string xmlStr,byte[] buf, int size);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocPdfViewFile(string xmlStr,string filePath);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocPdfCheckStream(string xmlStr, byte[] buf, int size);
    
    [DllImport("IDocService.dll")]
    private static extern IntPtr idocPdfCheckFile(string xmlStr, string filePath);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocGetDigestStream(string xmlStr, byte[] buf, int size);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocGetDigestFile(string xmlStr, string filePath);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocDoSign(string xmlStr);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocUpLoad(string xmlStr);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocDownLoad(string xmlStr);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocRevoke(string xmlStr);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocGetTransTaskStatus(string xmlStr);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocGetClientVersion();

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocGetPdfThumbStream(string xmlStr, byte[] buf, int size);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocGetPdfThumbFile(string xmlStr, string filePath);

    [DllImport("IDocService.dll")]
    private static extern IntPtr idocExistsCheck(string xmlStr);

    /// <summary>
    /// Fills a buffer that the caller has allocated; GetPdfThumb calls it only after
    /// idocGetPdfThumbStream has reported the needed length.
    /// </summary>
    [DllImport("IDocService.dll")]
    private static extern IntPtr idocGetPdfThumbResponse(byte[] buf, int size);

    /// <summary>
    /// Unlike the other imports, it takes two plain strings rather than an XML request.
    /// </summary>
    [DllImport ("IDocService.dll")] 
    private static extern IntPtr idocSetDebugMode(string debugMode,string LogsPath);

    /// <summary>
    /// 获取证书列表
    /// </summary>
    /// <param name="keyPin">配置文件key里ctrlId和ctrlPin组合</param>
    /// <returns>证书字符信息</returns>
    [DllImport ("myepca_demo.dll")] 
    public static extern string iMyCA_GetCert(string keyPin);

    /// <summary>
    /// 签章控件HEX字符编码签章
    /// </summary>
    /// <param name="keyPin">配置文件key里ctrlId和ctrlPin组合</param>
    /// <param name="hexDigest">HEX编码格式的摘要值</param>
    /// <returns>签章成功返回00xSignedValuexSignerDNxTimeStampxP10 </returns>
    [DllImport ("myepca_demo.dll")] 
    public static extern string iMyCA_DoSignHex(string keyPin, string hexDigest);

#endregion

    #region 接口功能

    /************************  客户端单点登录_Login  *****************/

    /// <summary>
    /// 统一认证单点登录(sso功能接口)
    /// </summary>
    /// <param name="htParams">
    /// [参数列表]
    /// key                            value
    ///-------------------------------------------
    /// ticketUrl                      地址串(包括用户的唯一极限)
    /// </param>
    /// <returns>
    // collection返回key/value
    // key                            value
    //----------------------------------------------
    // 返回码                            000-成功
    //                                   001-失败
    // 提示信息
    /// </returns>
    public Hashtable Login(Hashtable htParams)
    {
     // The cast to string means a non-string value under "ticketUrl" throws InvalidCastException
     // before any native call.
     string ticketUrl =(string)htParams["ticketUrl"];
     //建立XML文档结构   
     XmlDocument xd = new XmlDocument();
     // AppendChild returns the node it appended, so the cast yields the root element that the
     // child elements hang from.
     XmlElement  request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));
     request.AppendChild(xd.CreateElement("ticketUrl")).InnerText = ticketUrl;    
     // Login's request is the only one in this class that carries an "optype" attribute on the
     // root.
     request.SetAttribute("optype","login");
     //记录日志
     WriteLog("单点登录Login的请求xml:\r\n"+xmlToStr(xd));
     //核心功能调用
     string ret =Marshal.PtrToStringAnsi(idocLogin(xmlToStr(xd)));
     //记录日志
     WriteLog("单点登录Login的返回xml:\r\n"+ret);
     //转存为hashtable
     Hashtable htResult = parseXML2Table(ret);

     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }

    /************************  用户注销_Logout  **********************/
 
    /// <summary>
    /// 用户注销
    /// </summary>
    /// <returns>
    // collection返回key/value
    // key                            value
    //----------------------------------------------
    // 返回码                            000-成功
    //                                   001-失败
    // 提示信息
    /// </returns>
    public Hashtable Logout()
    {
     //核心功能调用
     string ret =Marshal.PtrToStringAnsi(idocLogout());
     //记录日志
     WriteLog("注销Logout返回xml:"+ret);
     //转存为hashtable
     Hashtable htResult = parseXML2Table(ret);

     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }

    /************************  用户登录状态检查_LoginCheck  **********/
    
    /// <summary>
    /// 用户登录状态检查_LoginCheck
    /// </summary>
    /// <returns>
    /// <collection返回key/value  
    /// --------------------------
    /// key  value
    /// --------------------------
    /// 返回码    000-成功       
    ///              001-失败 
    /// 提示信息
    ///          
    /// </returns>
    public Hashtable LoginCheck()
    {
     //核心功能调用
     string ret =     Marshal.PtrToStringAnsi(idocLoginCheck());
     //记录日志
     WriteLog("登录状态检查LoginCheck返回xml:\r\n"+ret);
     //转存为hashtable
     Hashtable htResult = parseXML2Table(ret);

     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }

    /************************  附件以字节流_查看_PdfView  **********/

    /// <summary>
    /// 附件以字节流_查看_PdfView
    /// </summary>
    /// <returns>
    /// htParams 入参
    //  type     查看方式 1流方式 2文件方式
    //  fileName 查看文档的名称
    //  appendMode    加载模式 是否为二次追加模式
    //                         0表强制刷新 穿透服务端，生成新文档 
    //                         1表从缓存文件中读取，生成本地副本
    //  showMode 显示模式
    //           0普通浏览模式 1表签章浏览模式（弹出验证窗）2批量签章浏览模式（不弹验证窗）
    //  pHandle  外联的窗体句柄
    //  pdfStream 附件的数据流，二进制 
    //  pdfSize   附件的数据流大小
    //  pdfFilePath 附件的本地路径，注意本地路径不能包括中文，建议是英文
    //  
    /// </returns>
    public Hashtable PdfView(Hashtable htParams)
    {
     // Every parameter is cast to string, so callers must store strings (for example "1", not the
     // int 1) or an InvalidCastException is thrown.
     string htType     = (string)htParams["type"];
     string htFileName = (string)htParams["fileName"];
     string htAppendMode = (string)htParams["appendMode"];
     string htShowMode = (string)htParams["showMode"];
     string htPHandle = (string)htParams["pHandle"];

     //建立XML文档结构   
     XmlDocument xd = new XmlDocument();
     XmlElement  request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));
     request.AppendChild(xd.CreateElement("fileName")).InnerText = htFileName;
     request.AppendChild(xd.CreateElement("appendMode")).InnerText = htAppendMode;
     request.AppendChild(xd.CreateElement("showMode")).InnerText = htShowMode;
     request.AppendChild(xd.CreateElement("pHandle")).InnerText = htPHandle;
     // Serialized once for the native call; the log line below serializes the same document again,
     // which gives the same text.
     string xmlStr = xmlToStr(xd);
     //记录日志
     WriteLog("附件查看PdfView请求xml:\r\n"+xmlToStr(xd));
     string ret = null;
     // Only the exact string "1" selects stream mode; "2", null or any other value goes to the
     // file-path branch.
     if(htType == "1")//流方式调用
     {
        byte[] buf = (byte[])htParams["pdfStream"];
        // pdfSize must hold a boxed int; unboxing a long or a string here throws
        // InvalidCastException.
        int size   = (int)htParams["pdfSize"];
        //核心功能调用
        ret = Marshal.PtrToStringAnsi(idocPdfViewStream(xmlStr,buf,size));
     }else//File方式调用 
     {
        string htPdfFilePath = (string)htParams["pdfFilePath"];
        //核心功能调用
        ret = Marshal.PtrToStringAnsi(idocPdfViewFile(xmlStr,htPdfFilePath));
     }
     //记录日志
     WriteLog("附件查看PdfView返回xml:\r\n"+ret);
     //转存为hashtable
     Hashtable htResult = parseXML2Table(ret);
     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }

    /************************  附件_状态检查_PdfCheck  *************/
    /// <summary>
    /// 附件状态检查_PdfCheck
    /// </summary>
    /// <returns>
    /// htParams 入参
    ///  type     检查类型 1流方式 2文件方式
    ///  checkSign是否检查电子签名(0-不检查;1-检查)
    ///  checkValid是否检查有效性(0-不检查;1-检查)
    ///  validPageSize是否检查指定页面数量的有效性(0-不检查;1-检查)
    ///  pdfStream 附件的数据流，二进制 
    ///  pdfSize   附件的数据流大小
    ///  pdfFilePath 附件的本地路径，注意本地路径不能包括中文，建议是英文
    ///  
    /// </returns>
    public Hashtable PdfCheck(Hashtable htParams)
    {
     // Same shape as PdfView: string flags go into the request, and "type" only selects which
     // native entry point receives the PDF.
     string htType   = (string)htParams["type"];
     string htCheckSign = (string)htParams["checkSign"];
     string htCheckValid= (string)htParams["checkValid"];
     string htValidPageSize = (string)htParams["validPageSize"];
     //建立XML文档结构   
     XmlDocument xd = new XmlDocument();
     XmlElement  request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));
     request.AppendChild(xd.CreateElement("checkSign")).InnerText = htCheckSign;   
     request.AppendChild(xd.CreateElement("checkValid")).InnerText = htCheckValid;
     request.AppendChild(xd.CreateElement("validPageSize")).InnerText = htValidPageSize;
     string xmlStr = xmlToStr(xd);
     //记录日志
     WriteLog("附件状态检查PdfCheck请求xml:\r\n"+xmlToStr(xd));
     // Starts as an empty string rather than null; both branches overwrite it, so parsing sees
     // only the native reply.
     string ret = "";
     if(htType == "1")//流方式调用
     {
        byte[] buf = (byte[])htParams["pdfStream"];
        int size   = (int)htParams["pdfSize"];
        //核心功能调用
        ret = Marshal.PtrToStringAnsi(idocPdfCheckStream(xmlStr,buf,size));
     }else//File方式调用 
     {
        string htPdfFilePath = (string)htParams["pdfFilePath"];
        //核心功能调用
        ret = Marshal.PtrToStringAnsi(idocPdfCheckFile(xmlStr,htPdfFilePath));
        // Echoes the reply to the console only in file mode; stream mode writes nothing there.
        Console.WriteLine(ret);
     }
     //记录日志
     WriteLog("附件状态检查PdfCheck返回xml:\r\n"+ret);
     //转存为hashtable
     Hashtable htResult = parseXML2Table(ret);

     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }                         

    /***********************  附件_获取摘要_getDigest  **********/
    
    /// <summary>
    /// 附件获取摘要接口getDigest
    /// </summary>
    /// <returns></returns>
    public Hashtable getDigest(Hashtable htParams)
    {
     // Keys here are lower-case ("filename", "filetypecode"), unlike PdfView's "fileName"; a
     // default Hashtable lookup is case-sensitive, so a wrong case gives null.
     string htType   = (string)htParams["type"];

     string htCert = (string)htParams["cert"];

     string htFilename = (string)htParams["filename"];

     string htResign = (string)htParams["resign"];

     string htSigndatetime = (string)htParams["signdatetime"];

     string htFileTypeCode = (string)htParams["filetypecode"];

     string htFiletype = (string)htParams["filetype"];

     //建立XML文档结构   
     XmlDocument xd = new XmlDocument();
     XmlElement  request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));

     request.AppendChild(xd.CreateElement("cert")).InnerText = htCert;    
     request.AppendChild(xd.CreateElement("filename")).InnerText = htFilename;
     request.AppendChild(xd.CreateElement("resign")).InnerText = htResign;
     request.AppendChild(xd.CreateElement("signdatetime")).InnerText = htSigndatetime;

     request.AppendChild(xd.CreateElement("filetypecode")).InnerText = htFileTypeCode;
     request.AppendChild(xd.CreateElement("filetype")).InnerText = htFiletype;

     string xmlStr = xmlToStr(xd);
     //记录日志
     WriteLog("获取摘要getDigest请求xml:\r\n"+xmlToStr(xd));
     string ret = null;
     if(htType == "1")//流方式调用
     {
        byte[] buf = (byte[])htParams["pdfStream"];
        int size   =  (int)htParams["pdfSize"];
        //核心功能调用
        ret = Marshal.PtrToStringAnsi(idocGetDigestStream(xmlStr,buf,size));
     }else//File方式调用 
     {
        string htPdfFilePath = (string)htParams["pdfFilePath"];
        //核心功能调用
        ret = Marshal.PtrToStringAnsi(idocGetDigestFile(xmlStr,htPdfFilePath));
        // In file mode an empty reply throws at once; stream mode has no such check and depends on
        // the null test after parsing.
        if(ret==null || ret==string.Empty)
        {
           // The exception message is the text of the failing expression, not the native reply.
           throw new Exception("Marshal.PtrToStringAnsi(idocGetDigestFile(xmlStr, pdfFilePath));");
        }
     }
     //记录日志
     WriteLog("获取摘要getDigest返回xml:\r\n"+ret);
     //转存为hashtable
       Hashtable htResult = parseXML2Table(ret);
       // parseXML2Table returns null only for a null or empty reply, so this catches an empty
       // stream-mode result.
       if (htResult == null)
       {
          throw new Exception("Hashtable htResult = parseXML2Table(ret);");
       }
     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }



    /*************************附件加签 doSign**********************/

    
    /// <summary>
    /// 附件加签 doSign
    /// </summary>
    /// <returns></returns>
    public Hashtable doSign(Hashtable htParams)
    {
     string htFileName  = (string)htParams["filename"];
     string htSignedPdfPath = (string)htParams["signedPdfPath"];
     string htSign = (string)htParams["sign"];
     //建立XML文档结构   
     XmlDocument xd = new XmlDocument();
     XmlElement  request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));
     request.AppendChild(xd.CreateElement("filename")).InnerText = htFileName; 
     request.AppendChild(xd.CreateElement("signedPdfPath")).InnerText = htSignedPdfPath;    
     request.AppendChild(xd.CreateElement("sign")).InnerText = htSign;
     //记录日志
     WriteLog("加签doSign请求xml:\r\n"+xmlToStr(xd));
     // Wrapping the native call converts any failure, such as a missing DLL or entry point, into a
     // plain Exception whose message is the call expression; the original exception is not
     // attached as InnerException.
     string ret;
     try
     {
     ret =Marshal.PtrToStringAnsi(idocDoSign(xmlToStr(xd)));
     }
     catch
     {
      throw new Exception("string ret =  Marshal.PtrToStringAnsi(idocDoSign(xmlToStr(xd)));");
     }

     //记录日志
     WriteLog("加签doSign返回xml:\r\n"+ret);
     //转存为hashtable
     Hashtable htResult = parseXML2Table(ret);

     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }


    /*************************附件上传 doUpload**********************/


    /// <summary>
    /// 附件上传 doUpload
    /// </summary>
    /// <returns></returns>
    public Hashtable doUpload(Hashtable htParams)
    {
     string htAppcode= (string)htParams["appcode"];
     string htAssono = (string)htParams["assono"];
     string htOwnercode  = (string)htParams["ownercode"];
     string htReplace = (string)htParams["replace"];
     // Expected to be a Hashtable whose values are Hashtables with "pdfFilePath" and "fileName"; a
     // missing "pdflist" makes the foreach below throw NullReferenceException.
     Hashtable htPdflist = (Hashtable)htParams["pdflist"];
     //建立XML文档结构   
     XmlDocument xd = new XmlDocument();
     XmlElement  request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));
     request.AppendChild(xd.CreateElement("appcode")).InnerText = htAppcode; 
     request.AppendChild(xd.CreateElement("assono")).InnerText = htAssono;    
     request.AppendChild(xd.CreateElement("ownercode")).InnerText = htOwnercode;
     request.AppendChild(xd.CreateElement("replace")).InnerText = htReplace;
     //创建pdflist节点
     XmlElement pdflist= (XmlElement)request.AppendChild(xd.CreateElement("pdflist"));
    
     //遍历Hashtable htPdflist
     foreach (DictionaryEntry de in htPdflist)
     {
      // Each value must itself be a Hashtable; keys of the outer table are ignored. Hashtable
      // enumeration order is not insertion order, so the file elements may come out in any order.
      Hashtable htFiles = (Hashtable)de.Value;
      XmlElement file = (XmlElement)pdflist.AppendChild(xd.CreateElement("file"));
      file.SetAttribute("pdfFilePath",(string)htFiles["pdfFilePath"]);
      file.SetAttribute("fileName",(string)htFiles["fileName"]);
     }
     //记录日志
     WriteLog("附件上传doUpload请求xml:\r\n"+xmlToStr(xd));
     //核心功能调用
     string ret =Marshal.PtrToStringAnsi(idocUpLoad(xmlToStr(xd)));
     //记录日志
     WriteLog("附件下载doUpload返回xml:\r\n"+ret);
     //转存为hashtable
     Hashtable htResult = parseXML2Table(ret);
     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }

    /******************************** 附件下载doDownload *******************/

    public Hashtable doDownload(Hashtable htParams)
    {
     // Same request layout as doUpload, but without the "replace" element.
     string htAppcode= (string)htParams["appcode"];
     string htAssono = (string)htParams["assono"];
     string htOwnercode  = (string)htParams["ownercode"];
     Hashtable htPdflist = (Hashtable)htParams["pdflist"];

     //建立XML文档结构   
     XmlDocument xd = new XmlDocument();
     XmlElement  request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));
     request.AppendChild(xd.CreateElement("appcode")).InnerText = htAppcode; 
     request.AppendChild(xd.CreateElement("assono")).InnerText = htAssono;    
     request.AppendChild(xd.CreateElement("ownercode")).InnerText = htOwnercode;
     //创建Pdflist节点
     XmlElement pdflist= (XmlElement)request.AppendChild(xd.CreateElement("pdflist"));
    
     //遍历Hashtable htPdflist
     foreach (DictionaryEntry de in htPdflist)
     {
      Hashtable htFiles = (Hashtable)de.Value;
      XmlElement file = (XmlElement)pdflist.AppendChild(xd.CreateElement("file"));
      file.SetAttribute("pdfFilePath",(string)htFiles["pdfFilePath"]);
      file.SetAttribute("fileName",(string)htFiles["fileName"]);
     }
     //记录日志
     WriteLog("附件下载doDownload请求xml:\r\n"+xmlToStr(xd));
     //核心功能调用
     string ret =Marshal.PtrToStringAnsi(idocDownLoad(xmlToStr(xd)));
     //记录日志
     WriteLog("附件下载doDownload返回xml:\r\n"+ret);
     //转化为hashtable
     Hashtable htResult = parseXML2Table(ret);
     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }
    
    /************************ 附件撤销_Revoke ****************/
    /// <summary>
    /// 附件申请撤销
    /// </summary>
    /// <returns></returns>
    public Hashtable Revoke(Hashtable htParams)
    {
     string htAppcode= (string)htParams["appcode"];
     string htAssono = (string)htParams["assono"];
     string htOwnercode  = (string)htParams["ownercode"];
     // Revoke sends only file names; any "pdfFilePath" in the inner tables is not read.
     Hashtable htPdflist = (Hashtable)htParams["pdflist"];

     //建立XML文档结构   
     XmlDocument xd = new XmlDocument();
     XmlElement  request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));
     request.AppendChild(xd.CreateElement("appcode")).InnerText = htAppcode; 
     request.AppendChild(xd.CreateElement("assono")).InnerText = htAssono;    
     request.AppendChild(xd.CreateElement("ownercode")).InnerText = htOwnercode;
     //创建Pdflist节点
     XmlElement pdflist= (XmlElement)request.AppendChild(xd.CreateElement("pdflist"));
    
     //遍历Hashtable pdflist
     foreach (DictionaryEntry de in htPdflist)
     {
      Hashtable htFiles = (Hashtable)de.Value;
      XmlElement file = (XmlElement)pdflist.AppendChild(xd.CreateElement("file"));
      file.SetAttribute("fileName",(string)htFiles["fileName"]);
     }
     //记录日志
     WriteLog("附件申请撤销Revoke请求xml:\r\n"+xmlToStr(xd));
     //核心功能调用
     string ret =Marshal.PtrToStringAnsi(idocRevoke(xmlToStr(xd)));

     //记录日志
     WriteLog("附件申请撤销Revoke返回xml:\r\n"+ret);
     //转化为hashtable
     Hashtable htResult = parseXML2Table(ret);
     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }

    /***************客户端文件传输任务状态查询 GetTransTaskStatus *************/
    /// <summary>
    /// 客户端文件传输任务状态查询 GetTransTaskStatus
    /// </summary>
    /// <returns>
    /// collection返回key/value  
    /// key                      value
    ///--------------------------
    /// 是否显示               0-隐藏进度条;1-显示进度条;
    /// 返回码    000-成功
    ///           对应htParams["showUI"]的值应为1
    ///                 011-用户取消传送
    ///                 012-文件下载失败
    ///                 其他-客户端异常
    /// 提示信息                
    /// </returns>
    public Hashtable GetTransTaskStatus(Hashtable htParams)
    {
     // The single input; the return comment above ties a success code to showUI being "1".
     string htShowUI = (string)htParams["showUI"];

     //建立XML文档结构
     XmlDocument xd = new XmlDocument();
     XmlElement request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));
     request.AppendChild(xd.CreateElement("showUI")).InnerText = htShowUI;
     //记录日志
     WriteLog("客户端传输任务状态查询GetTransTaskStatus请求xml:\r\n"+xmlToStr(xd));
     //核心功能调用
     string ret =Marshal.PtrToStringAnsi(idocGetTransTaskStatus(xmlToStr(xd)));
     //记录日志
     WriteLog("客户端传输任务状态查询GetTransTaskStatus返回xml:\r\n"+ret);
     //转化为hashtable
     Hashtable htResult = parseXML2Table(ret);
     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }

    /***************查询客户端控件版本号 GetClientVersion *****************/

    /// <summary>
    /// 查询客户端控件版本号 GetClientVersion
    /// </summary>
    /// <returns></returns>
    public Hashtable GetClientVersion()
    {
     //核心功能调用
     string ret =Marshal.PtrToStringAnsi(idocGetClientVersion());

     //记录日志
     WriteLog("查询客户端控件版本号GetClientVersion返回xml:\r\n"+ret);
     //转化为hashtable
     Hashtable htResult = parseXML2Table(ret);
     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }

    /***************获取附件缩略图 GetPdfThumb *****************/

    /// <summary>
    /// 获取附件缩略图 GetPdfThumb
    /// </summary>
    /// <returns></returns>
    public Hashtable GetPdfThumb(Hashtable htParams)
    {
     // htResult0 holds the final result. htResult1 holds the first stream-mode reply, which is
     // returned as-is when that step fails.
     Hashtable htResult0=null;
     Hashtable htResult1=null;

     string htType   = (string)htParams["type"];
     string htthumbPath = (string)htParams["thumbPath"];
     string htmaxSize = (string)htParams["maxSize"];
     string htjpgQuality = (string)htParams["jpgQuality"];

     //建立XML文档结构
     XmlDocument xd = new XmlDocument();
     XmlElement request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));

     // The caller's "type" value goes to the native side as "returnMode", so the same string both
     // picks the branch below and tells the library which mode to use.
     request.AppendChild(xd.CreateElement("returnMode")).InnerText = htType;
     request.AppendChild(xd.CreateElement("thumbPath")).InnerText = htthumbPath; 
     request.AppendChild(xd.CreateElement("maxSize")).InnerText = htmaxSize;
     request.AppendChild(xd.CreateElement("jpgQuality")).InnerText = htjpgQuality;
     string xmlStr = xmlToStr(xd);
     //记录日志
     WriteLog("获取附件缩略图GetPdfThumb请求xml:\r\n"+xmlToStr(xd));
     string ret;

     // Here "1" means file mode, the opposite of PdfView, PdfCheck and getDigest, where "1" means
     // stream mode.
     if(htType == "1")//File方式调用
     {
      string htPdfFilePath = (string)htParams["pdfFilePath"];
      //核心功能调用
        ret = Marshal.PtrToStringAnsi(idocGetPdfThumbFile(xmlStr,htPdfFilePath));

      Console.WriteLine("返回文件调用xml:"+ret);
      //记录日志
        WriteLog("获取附件缩略图GetPdfThumb文件方式调用返回xml:\r\n"+ret);
        //转存为hashtable
        htResult0 = parseXML2Table(ret);
     } 
     else//流方式调用
     {
      byte[] buf = (byte[])htParams["pdfStream"];
      int size   = (int)htParams["pdfSize"];

      //核心功能调用
        ret = Marshal.PtrToStringAnsi(idocGetPdfThumbStream(xmlStr,buf,size));
        
        Console.WriteLine("返回流调用xml:"+ret);
        //记录日志
        WriteLog("获取附件缩略图GetPdfThumb流方式调用返回xml:\r\n"+ret);
        //转存为hashtable
        htResult1 = parseXML2Table(ret);
        // Requires a reply that contains "retcode"; an empty reply (null table) or a missing code
        // throws NullReferenceException here.
        if(((string)htResult1["retcode"]).Equals("000"))
        {
         // The first reply states the image size, and the second call fills an array of exactly
         // that size. For example, thumbLength "2048" gives a 2048-byte buffer passed with size
         // 2048.
         int thumbLength =Convert.ToInt32(htResult1["thumbLength"]);
         byte[] thumbStream = new byte[thumbLength];
         //核心功能调用
         ret = Marshal.PtrToStringAnsi(idocGetPdfThumbResponse(thumbStream,thumbLength));
         Console.WriteLine("第二次请求返回xml："+ret);
         WriteLog("获取附件缩略图idocGetPdfThumbResponse返回xml:\r\n"+ret);

         // The bytes are written to thumbPath (created or overwritten) before the second reply is
         // parsed, so the file exists even if that parsing then throws.
         writeFile(thumbStream,htthumbPath);
         htResult0 = parseXML2Table(ret);
         //添加键值对
         htResult0.Add("thumbLength",thumbLength);
         htResult0.Add("thumbStream",thumbStream);
        }
        else
        {
         // A failed first step returns its reply directly, skipping the second native call, the
         // file write and the console dump.
         return htResult1;
        }
     }

     // Only prints to the console; in file mode an empty reply leaves htResult0 null and the
     // foreach inside throws NullReferenceException.
     testHashtable(htResult0);
     return htResult0;
    }
                          
    /********************** 检查附件已上传接口 ExistsCheck *****************/
    /// <summary>
    /// 检查附件已上传接口 ExistsCheck
    /// </summary>
    /// <returns></returns>
    public Hashtable ExistsCheck(Hashtable htParams)
    {
     string htAppcode= (string)htParams["appcode"];
     string htAssono = (string)htParams["assono"];
     string htOwnercode  = (string)htParams["ownercode"];
     Hashtable htPdflist = (Hashtable)htParams["pdflist"];

     //建立XML文档结构   
     XmlDocument xd = new XmlDocument();
     XmlElement  request = (XmlElement)xd.AppendChild(xd.CreateElement("request"));
     request.AppendChild(xd.CreateElement("appcode")).InnerText = htAppcode; 
     request.AppendChild(xd.CreateElement("assono")).InnerText = htAssono;    
     request.AppendChild(xd.CreateElement("ownercode")).InnerText = htOwnercode;
     //创建Pdflist节点
     XmlElement pdflist= (XmlElement)request.AppendChild(xd.CreateElement("pdflist"));
    
     //遍历Hashtable htPdflist
     foreach (DictionaryEntry de in htPdflist)
     {
      Hashtable htFiles = (Hashtable)de.Value;
      XmlElement file = (XmlElement)pdflist.AppendChild(xd.CreateElement("file"));
      file.SetAttribute("fileName",(string)htFiles["fileName"]);
     }
     //记录日志
     WriteLog("检查附件已上传接口ExistsCheck请求xml:\r\n"+xmlToStr(xd));
     //核心功能调用
     string ret =Marshal.PtrToStringAnsi(idocExistsCheck(xmlToStr(xd)));
     Console.WriteLine("返回xml："+ret);
     //记录日志
     WriteLog("检查附件已上传接口ExistsCheck返回xml:\r\n"+ret);
     //转化为hashtable
     Hashtable htResult = parseXML2Table(ret);

     // Assumes the reply has a "retcode" element, otherwise ToString on null throws; the per-file
     // list is added only when the code is "000".
     if(htResult["retcode"].ToString()=="000")
     {
        // The raw reply is parsed a second time because the flattening step drops attributes, and
        // the file details are carried as attributes.
        setElementAttr(htResult,ret);
     }   
     //手工解析后并返回结果集Hashtable htResult;
     return htResult;
    }

    /********************** 控制客户端日志功能接口 SetDebugMode *****************/
    public Hashtable SetDebugMode(Hashtable htParams)
    {
        // Key names are case-sensitive: "debugMode" and "LogsPath". Both strings go straight to
        // the native call with no XML wrapping and no WriteLog entry.
        string htdebugMode = (string)htParams["debugMode"];
        string htLogsPath = (string)htParams["LogsPath"];

        //核心功能调用
        string ret = Marshal.PtrToStringAnsi(idocSetDebugMode(htdebugMode,htLogsPath));
        Console.WriteLine("返回的日志："+ret);
        //转化为hashtable
        Hashtable htResult = parseXML2Table(ret);
        //手工解析后并返回结果集Hashtable htResult;
        return htResult;
    }

    #endregion

    #region 日志记录
    /// <summary>
    /// 执行日志记录操作
    /// </summary>
    /// <param name="sMsg">要写入的内容 以 \"n (回车换行)分隔为两行</param>
    /// <seealso cref="StreamWriter.WriteLine(string)"/>
    private void WriteLog(string sMsg)
    {
     // Checked first, so with logging off even an empty message costs nothing.
     if(!openLog)   
         return;   
     //向日志文件写入内容
        if (sMsg!="")
        {
            try
            {
                Console.WriteLine("log文件路径:"+logPath);

                // The file's existence decides between CreateText and AppendText; both write the
                // same block of the current time, a newline, the message and a blank line.
                FileInfo fi = new FileInfo(logPath);
                if( !fi.Exists )
                {
                    //用指定的路径创建StreamWriter类的实例
                    using(StreamWriter f=fi.CreateText())
                    {
                        //注意 要换行显示 采用 + 整理字符串 不能用","
                        //调用指定内容的方法
                        f.WriteLine( DateTime.Now +"\n" + sMsg +"\n");
                        f.Close();
                    }
                }
                else
                {
                    //用指定的路径创建StreamWriter类的实例
                    using(StreamWriter f=fi.AppendText())
                    {
                        //注意 要换行显示 采用 + 整理字符串 不能用","
                        //调用指定内容的方法
                        f.WriteLine( DateTime.Now +"\n" + sMsg +"\n");
                        f.Close();
                    }
                }
            }
            catch(Exception ex)
            {    
                // A failed log write is only shown on the console, so the surrounding interface
                // call still goes on and returns its result.
                Console.WriteLine(ex.Message);
            }
        }
    }

    #endregion

    #region xml <--> hashtable
    /// <summary>
    /// xml doc -> xml string
    /// </summary>
    /// <param name="xmlDoc"></param>
    /// <returns></returns>
    private string xmlToStr(XmlDocument xmlDoc)
    {
        // Bytes are collected in memory and decoded again below. UTF8Encoding(false) writes no
        // byte-order mark, so the returned string does not start with U+FEFF.
        MemoryStream stream=new MemoryStream();      
        //编码为UTF-8，因为默认为UTF-8编码 ，C#内部编码采用的是Unicode编码，XML的编码中有一个干扰属性：encoding="UTF-8"，表示encoding指定为UTF8，此时字符串就是进行UTF-8编码了。 
        System.Text.UTF8Encoding UTF8Encoding=new System.Text.UTF8Encoding(false);
        //保存到xml数据流中
        xmlDoc.Save(new StreamWriter(stream,UTF8Encoding));
        //从xml数据流中读出到xmlStr变量中
        byte[] arr=stream.ToArray();
        stream.Close();
        // The same encoding object decodes the bytes, so the round trip gives the document's text
        // as a .NET string.
        return UTF8Encoding.GetString(arr);
    }


    /// <summary>
    ///xml to hashtable, the child node of response
    /// </summary>
    /// <param name="retXML"></param>
    /// <returns></returns>
    private Hashtable parseXML2Table(string retXML)
    {
     // Every wrapper uses this overload, so replies are always read from a top-level "response"
     // element.
     return parseXML2Table(retXML,"response");
    }

    /// <summary>
    /// xml convert to Hashtable
    /// </summary>
    /// <param name="retXML"></param>
    /// <param name="_xpath"></param>
    /// <returns></returns>
    private Hashtable parseXML2Table(string retXML, string _xpath)
    {
     // A null or empty reply gives null rather than an empty table; callers that index the result
     // then throw NullReferenceException.
     if(retXML==null || retXML=="")
     {
      return null;
     }
     // A null or empty path falls back to "response".
     string _path = "response";
     if(_xpath!=null && _xpath!="")
     {
      _path=_xpath;
     }
     XmlDocument xd=new XmlDocument();
     // With no resolver, external DTDs or entities named in the reply are not fetched during
     // loading.
     xd.XmlResolver = null;
     // A malformed reply raises XmlException, which no wrapper catches.
     xd.LoadXml(retXML);
        
     Hashtable result = new Hashtable();      
     // Returns null when the reply has no matching root; the recursive walk then throws
     // NullReferenceException on node.ChildNodes.
     XmlNode nd = xd.SelectSingleNode(_path);

      setChildElement2Table(nd,result);
            
      return result;

    }    
    
    /// <summary>
    /// 遍历子元素
    /// </summary>
    /// <param name="node"></param>
    /// <param name="ht"></param>
    /// <returns></returns>

    private Hashtable setChildElement2Table(XmlNode node,Hashtable ht)
    {
     // Walks the tree depth-first and stores each text node under its parent element's name, so
     // nesting is lost. For example,
     // <response><retcode>000</retcode><retmsg>ok</retmsg></response> becomes {retcode:"000",
     // retmsg:"ok"}. Attributes and empty elements add no key, and two elements with the same name
     // and text make Add throw ArgumentException.
     XmlNodeList nodelist=node.ChildNodes;
     foreach(XmlNode nd in nodelist)  
     {  
         
      // Only Text nodes count; CDATA sections have a different NodeType and are skipped, and
      // whitespace-only nodes are not kept by LoadXml by default.
      if (nd.NodeType == System.Xml.XmlNodeType.Text && nd.Value!=null)
      {
       ht.Add(nd.ParentNode.Name,nd.Value);
      }

      setChildElement2Table(nd,ht);
     }   // 子列表

        return ht;
    }

    /// <summary>
    /// 解析元素属性
    /// </summary>
    /// <param name="htResult"></param>
    /// <param name="xmlStr"></param>
        
    private void setElementAttr(Hashtable htResult,string xmlStr)
    {
     // Parses the reply again and needs a response/retdata element; without one, nd is null and
     // ChildNodes throws NullReferenceException.
     XmlDocument xd=new XmlDocument();
     xd.XmlResolver = null;
     xd.LoadXml(xmlStr);
     XmlNode nd = xd.SelectSingleNode("response/retdata");
     XmlNodeList nodelist=nd.ChildNodes;
     Hashtable htPdflist = new Hashtable();
     int i=0;
     foreach(XmlNode node in nodelist)
     {
      Hashtable htFiles = new Hashtable();

      // Copies each child element's attributes as name/value pairs, so a child with no attributes
      // yields an empty inner table.
      for(int j=0;j<node.Attributes.Count;j++)
      {
       XmlAttribute xmlAttri = node.Attributes[j];
       htFiles.Add(xmlAttri.Name,xmlAttri.Value);
       Console.WriteLine(xmlAttri.Name+" / "+xmlAttri.Value);
      }
      // Keys are "file0", "file1" and so on, in document order; enumerating the Hashtable later
      // does not keep that order.
      htPdflist.Add("file"+(i++),htFiles);
     }
     // Throws ArgumentException if the flattened reply already holds a "pdflist" key.
     htResult.Add("pdflist",htPdflist);

     // Prints the result for the console only: the nested entries by their fileName, size and xgrq
     // attributes, and other keys as they are.
     foreach(DictionaryEntry de in htResult)
     {
      if((string)de.Key=="pdflist")
      {
       Hashtable htpdflist = (Hashtable)de.Value;
       foreach(DictionaryEntry pdf in htpdflist)
       {
        Hashtable htPdf= (Hashtable)pdf.Value;
        Console.WriteLine("Key -- {0}; Value --{1}; Xgrq --{2}.", htPdf["fileName"],htPdf["size"],htPdf["xgrq"]);
       }
      }
      else
      {
       Console.WriteLine("Key -- {0}; Value --{1}.", de.Key,de.Value);  
      }

     }//end foreach
    }


    private void writeFile(byte[] b,String filePath)
    {
     // FileMode.Create replaces an existing file; a missing folder in filePath throws
     // DirectoryNotFoundException before any bytes are written.
     MemoryStream inMemoryStream = new MemoryStream(b);
     FileStream outStream = new FileStream(filePath,FileMode.Create);
     inMemoryStream.WriteTo(outStream);
     inMemoryStream.Close();
     outStream.Close();
    }

    /// <summary>
    /// Dumps each key and value to the console; it does not change the table, and it throws when
    /// given null.
    /// </summary>
    private void testHashtable(Hashtable ht)
    {
     foreach(DictionaryEntry de in ht)
     {
      Console.WriteLine("Key -- {0}; Value --{1}.", de.Key,de.Value);  
     }
    }
    #endregion
  }
}
