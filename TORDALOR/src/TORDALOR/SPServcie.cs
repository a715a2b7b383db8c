/*
 * Wraps the static SPProxy calls in instance methods that hand back values instead of out
 * parameters, giving SPSCOM a single object to forward to. The out-parameter methods use only what
 * the proxy writes to the out argument and pass nothing else back.
 */
namespace TORDALOR
{
    public class SPServcie
    {
        #region 卡服务功能

        //初始化证书资源
        public void InitCard()
        {
            SPProxy.InitKey();
        }

        //关闭证书资源
        public void CloseCard()
        {
            SPProxy.CloseKey();
        }

        //获取IC卡卡号
        public string GetICCode()
        {
            string cardID = string.Empty;
            // The empty initial value is always replaced, since an out argument must be assigned
            // by the callee, so a null written there is returned as null.
            SPProxy.GetCardID(out cardID);
            return cardID;
        }

        //校验IC卡密码
        public int VerifyPassword(string pass)
        {
            // Only this method and GetErrMsg pass the proxy's return value through to the caller.
            return SPProxy.VerifyPw(pass);
        }

        //签名指定数据
        public string GetSigned(string signData)
        {
            string strSignedData = string.Empty;
            SPProxy.SignData(signData,out strSignedData);
            return strSignedData;
        }

        //签名指定数据pem格式（修改一下，pem格式（包括-----BEGIN和-----END））
        public string GetSignPemData(string signData)
        {
            string strSignedData = string.Empty;
            SPProxy.SignPemData(signData, out strSignedData);
            return strSignedData;
        }

        //私钥签名指定数据，返回P7 带证书 BASE64
        public string GetSignData_Cert(string signData)
        {
            string strSignedData_Cert = string.Empty;
            SPProxy.SignData_Cert(signData, out strSignedData_Cert);
            return strSignedData_Cert;
        }

        //获取证书编号
        public string GetCertNo()
        {
            string certNo = string.Empty;
            SPProxy.GetCertNo(out certNo);
            return certNo;
        }

        //获取证书信息
        public byte[] GetSignCert()
        {
            byte[] cert = null;
            SPProxy.GetSignCert(out cert);
            return cert;
        }
        #endregion

        #region 错误查询
        //根据错误码返回错误信息
        public string GetErrMsg(int code)
        {
            return SPProxy.GetErrMSg(code);
        }
        #endregion

        #region 扩充信息
        //获取申报单位证书编号
        public string GetDeclCode()
        {
            string strCardID = string.Empty;
            // Makes the same GetCardID call as GetICCode, so both methods return the same value.
            SPProxy.GetCardID(out strCardID);
            return strCardID;
        }

        //获取申报单位名称
        public string GetDeclName()
        {
            string strUName = string.Empty;
            SPProxy.GetUName(out strUName);
            return strUName;
        }
        #endregion
    }
}
