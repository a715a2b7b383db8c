/*
 * Exposes card signing and a PDF signing workflow as a serviced component: card calls pass
 * straight to one shared SPServcie, while the PDF methods drive IDocService through Hashtable
 * parameters. The PDF flow keeps its state in static fields, so every instance in the process sees
 * the same path, file type, digest and signed-file path. Callers set the path and type, call
 * GetDigest, then GetSignedWithinDigest or GetSignedDigest, and finally read the result through
 * GetSignedPdfBytes, GetSignedPdfString or GetSignedBase64. Because the fields are static, a
 * second client that sets a new path between these steps changes the file the first client's later
 * steps use.
 */
using System;
using System.IO;
using System.EnterpriseServices;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using IDocService;

namespace TORDALOR
{    
    
    [Guid("CB9A3249-F567-43a5-B4C6-14EDF0B41D0E")]
    public class SPSCOM : System.EnterpriseServices.ServicedComponent,ISPSCOM
    {
        /// <summary>
        /// Shared by every SPSCOM instance; all card and signing calls go through this one object.
        /// </summary>
        static SPServcie m_objService = new SPServcie();
        /// <summary>
        /// Set only by SetFilePath and read by GetDigest and GetSignedDigest; a path to no existing
        /// file makes both skip their service call.
        /// </summary>
        static string m_strFilePath = string.Empty;
        /// <summary>
        /// Written by GetSignedDigest before signing; the three read methods return null while no
        /// file exists at this path.
        /// </summary>
        static string m_strFilePathSigned = string.Empty; 
        /// <summary>
        /// Holds the last digest GetDigest received; GetSignedWithinDigest signs it, and returns
        /// empty while it is still empty.
        /// </summary>
        static string m_strDigest = string.Empty;
        /// <summary>
        /// Both type fields are sent unchanged in the GetDigest request and stay empty until
        /// SetFileType is called.
        /// </summary>
        static string m_strFileType = string.Empty;
        static string m_strFileTypeCode = string.Empty;
        public SPSCOM()
        {
           
        }
                
        //初始化证书资源
        public void InitCard()
        {
            m_objService.InitCard();
        }

        //关闭证书资源
        public void CloseCard()
        {
            m_objService.CloseCard();
        }

        //获取IC卡卡号
        public string GetICCode()
        {
            return m_objService.GetICCode();
        }

        //校验IC卡密码
        public int VerifyPassword(string pass)
        {
            return m_objService.VerifyPassword(pass);
        }

        //签名指定数据
        public string GetSigned(string signData)
        {
           return m_objService.GetSigned(signData);
        }

        //签名指定数据
        public string GetSignPemData(string signData)
        {
            return m_objService.GetSignPemData(signData);
        }

        //私钥签名指定数据，返回P7 带证书 BASE64
        public string GetSignData_Cert(string signData)
        {
            return m_objService.GetSignData_Cert(signData);
        }
        
        //获取签名证书信息
        public byte[] GetSignCert()
        {
            return m_objService.GetSignCert();
        }

        //获取签名证书编号
        public string GetCertNo()
        {
            return m_objService.GetCertNo();
        }

        public void SetFilePath(string filePath)
        {
            m_strFilePath = filePath;
        }

        public void SetFileType(string filetypecode,string filetype)
        {
            m_strFileTypeCode = filetypecode;
            m_strFileType = filetype;
        }

        /// <summary>
        /// 导出摘要值
        /// </summary>
        /// <returns></returns>
        public string GetDigest()
        {
            string strCert = string.Empty;
            try
            {
                // The certificate is sent as uppercase hex; any failure fetching it is rethrown
                // with a prefix so the caller sees which step failed.
                strCert = this.SignCertToString(m_objService.GetSignCert());
            }
            catch (Exception e)
            {
                throw new Exception("取证书错误:" + e.Message);
            }

            // SignCertToString returns empty for a null certificate, so a missing certificate ends
            // here as an exception rather than as an empty request.
            if (strCert == null || strCert == string.Empty)
            {
                throw new Exception("证书为空");
            }

            try
            {
                // A path with no existing file skips the request and falls through to the empty
                // return at the end.
                FileInfo fiSource = new FileInfo(m_strFilePath);
                if (fiSource.Exists)
                {
                    IDocService.IDocService iDocService = new IDocService.IDocService();
                    Hashtable htParams = new Hashtable();
                    htParams["type"] = "2";
                    htParams["pdfFilePath"] = fiSource.FullName;
                    htParams["cert"] = strCert;
                    htParams["filename"] = fiSource.Name;
                    htParams["resign"] = "Y";
                    // Fourteen-digit local timestamp taken at the moment the digest is requested.
                    htParams["signdatetime"] = System.DateTime.Now.ToString("yyyyMMddHHmmss");
                    htParams["filetypecode"] = m_strFileTypeCode;
                    htParams["filetype"] = m_strFileType;
                    // Only the digest entry is read from the reply; a reply without it yields an
                    // empty string and leaves the stored digest unchanged.
                    Hashtable htRet = iDocService.getDigest(htParams);
                    try
                    {
                        if(htRet != null && htRet.Contains("digest") && htRet["digest"] != null)
                        {
                            m_strDigest = htRet["digest"].ToString();
                            return htRet["digest"].ToString();
                        }
                        else
                        {
                            return string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        // This exception is thrown inside the outer try, so it reaches the caller
                        // wrapped a second time with the digest-error prefix.
                        throw new Exception("htRet[\"digest\"]" + ex.Message);
                    }
                    
                }
            }
            catch (Exception e)
            {
                throw new Exception("取摘要错误:" + e.Message);
            }
            return string.Empty;
        }

        //获取申报单位证书编号
        public string GetDeclCode()
        {
            return m_objService.GetDeclCode();
        }

        //获取申报单位名称
        public string GetDeclName()
        {
            return m_objService.GetDeclName();
        }

        //签名摘要
        public string GetSignedDigest(string digest)
        {
            string strDigest = digest;
            FileInfo fiSource = new FileInfo(m_strFilePath);
            if (fiSource.Exists)
            {
                // The signed copy sits beside the source with signed inserted before the last dot,
                // so C:\docs\a.pdf becomes C:\docs\asigned.pdf; a full path with no dot gives
                // LastIndexOf -1 and Insert throws.
                m_strFilePathSigned = fiSource.FullName.Insert(fiSource.FullName.LastIndexOf("."), "signed");
                IDocService.IDocService iDocService = new IDocService.IDocService();
                System.Collections.Hashtable htParams = new Hashtable();
                htParams["filename"] = fiSource.Name;
                htParams["signedPdfPath"] = m_strFilePathSigned;
                // The digest is signed as a certificate-carrying P7 in Base64 before doSign is
                // called; this step is outside the try, so its exceptions reach the caller.
                htParams["sign"] = m_objService.GetSignData_Cert(strDigest);
                Hashtable htRet; 
                try
                {
                    htRet = iDocService.doSign(htParams);
                }
                catch (Exception e)
                {
                    // A doSign failure comes back as a returned string rather than an exception,
                    // so callers receive it the same way as a reply message.
                    return "Hashtable htRet = iDocService.doSign(htParams);  "+e.Message;
                }
                // Returns the service's retmessage as is; a missing source file or a reply with no
                // message gives an empty string.
                if (htRet != null && htRet["retmessage"] != null)
                {
                    return htRet["retmessage"].ToString();
                }
            }
            return "";
        }

        //调用电子签章接口 根据返回的摘要签章 无需调用GetDigest
        public string GetSignedWithinDigest()
        {
            // Relies on a prior successful GetDigest; the stored digest persists, so repeated
            // calls sign the same digest again until GetDigest replaces it.
            if (m_strDigest == string.Empty)
            {
                return string.Empty;
            }
            else
            {
                return this.GetSignedDigest(m_strDigest);
            }
            
        }

        //获取签名后的 PDF文件内容为字节数组
        public byte[] GetSignedPdfBytes()
        {
            // Reads whatever file the last GetSignedDigest named; null means no file exists at
            // that path yet.
            if (File.Exists(m_strFilePathSigned))
            {
                byte[] result= GetFileByte(m_strFilePathSigned);
                return result;
            }
            else
            {
                return null;
            }
        }



        //获取签名后的PDF文件内容为字符串
        public string GetSignedPdfString()
        {
            if (File.Exists(m_strFilePathSigned))
            {
                // FileShare.Read lets other readers keep the file open while this one reads it.
                using (FileStream fs = new FileStream(m_strFilePathSigned, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    //ISO-8859-1每个字节对应一个字符，二进制内容不丢失
                    using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding(28591)))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
            else
            {
                return null;
            }
        }

        //获取签名后的PDF文件内容为字符串（BASE64）
        public string GetSignedBase64()
        {
            // Reuses GetSignedPdfBytes, so null here has the same meaning: no signed file at the
            // stored path.
            byte[] result = this.GetSignedPdfBytes();
            if (result != null)
            {
                return System.Convert.ToBase64String(result); ;
            }
            else
            {
                return null;
            }
        }


        //打开PDF文件
        public string PdfView(string filePath)
        {
            // Returns empty on success or when the file is missing, and the exception message only
            // when the service call throws.
            string strResult = "";
            FileInfo fiSource = new FileInfo(filePath);
            if (fiSource.Exists)
            {
                IDocService.IDocService iDocService = new IDocService.IDocService();
                Hashtable htParams = new Hashtable();
                htParams["type"] = "2";
                htParams["pdfFilePath"] = fiSource.FullName;
                htParams["appendMode"] = "Y";
                htParams["showMode"] = "1";//open Mode
                // With showMode fixed at 1 this test is false, so pHandle is never set.
                if(htParams["showMode"].ToString()=="0")
                {
                    htParams["pHandle"] = "1";
                }
                htParams["fileName"] = fiSource.Name;
                try
                {
                    Hashtable htRet = iDocService.PdfView(htParams);
                    htRet.ToString();
                }
                catch (Exception e)
                {
                    strResult = e.Message;
                }
            }
            return strResult;
        }

        //检查PDF文件
        public string PdfCheck(string filePath)
        {
            string strResult = string.Empty;
            FileInfo fiSource = new FileInfo(filePath);
            if (fiSource.Exists)
            {
                // The limit is 4 * 1024 * 1024 = 4,194,304 bytes; a file of exactly that size
                // passes and one byte more is rejected before any service call.
                if (fiSource.Length > 4*1024*1024)
                {
                    strResult = "pdf文件大小超过4MBytes";
                    return strResult;
                }
                IDocService.IDocService iDocService = new IDocService.IDocService();
                Hashtable htParams = new Hashtable();
                htParams["type"] = "2";
                htParams["pdfFilePath"] = fiSource.FullName;
                htParams["checkSign"] = "N";
                htParams["checkValid"] = "Y";
                htParams["validPageSize"] = "204800";
                try
                {
                    Hashtable htRet = iDocService.PdfCheck(htParams);
                    // Retcode 000 with validStatus 1 gives the success text; otherwise validMsg,
                    // then retmessage, then the generic failure text is chosen in that order, and
                    // a null reply throws here and its message is returned by the catch.
                    if (htRet["retcode"] != null && htRet["retcode"].ToString() == "000")
                    {
                        if (htRet["validStatus"] != null && htRet["validStatus"].ToString() == "1")
                        {
                            strResult = "验证成功";
                        }
                        else if (htRet["validMsg"] != null)
                        {
                            strResult = htRet["validMsg"].ToString();
                        }
                        else if (htRet["retmessage"] != null)
                        {
                            strResult = htRet["retmessage"].ToString();
                        }
                        else
                        {
                            strResult = "验证失败";
                        }
                    }
                    else if (htRet["retmessage"] != null)
                    {
                        strResult = htRet["retmessage"].ToString();
                    }
                    else
                    {
                        strResult = "验证失败";
                    }
                }
                catch (Exception e)
                {
                    strResult = e.Message;
                }
            }
            else
            {
                strResult = "pdf文件不存在";
            }
            return strResult;
        }

        //获取组件版本号
        public string GetComVersion()
        {
            // Returns a constant; nothing else in the class reads it.
            return "1.4";
        }

        #region private func
        /// <summary>
        /// 证书字节转化成string
        /// </summary>
        /// <param name="signCert"></param>
        /// <returns></returns>
        private string SignCertToString(byte[] signCert)
        {
            string strCert = string.Empty;
            StringBuilder builder = new StringBuilder();

            // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives 0AFF; a null array
            // yields an empty string, which GetDigest treats as a missing certificate.
            if (signCert != null)
            {
                for (int i = 0; i < signCert.Length; i++)
                {
                    builder.Append(signCert[i].ToString("X2"));
                }
            }

            strCert = builder.ToString();

            return strCert;
        }

        /// <summary>
        /// 返回字符文件流
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private byte[] GetFileByte(string filePath)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The buffer is sized from the stream length, so the whole file is held in memory;
                // GetSignedPdfBytes only calls this after checking the file exists.
                byte[] result = new byte[fs.Length];
                fs.Read(result, 0, result.Length);
                return result;
            }
        }
        #endregion
    }
}
