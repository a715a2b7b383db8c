/*
 * Wraps the native SPSecureAPI.dll library in static methods for signing, signature and
 * certificate checks, digital envelopes, PEM coding, SHA-1 digests and reading identity fields
 * from the device. A session is opened by InitKey, which takes a named system mutex and starts the
 * native environment with a priority string. It is closed by CloseKey, which clears the
 * environment and releases the mutex; SignData_Cert runs that whole cycle by itself. The signing
 * methods and GetSignCert first check the card code and password stored by Init or Code: they
 * return -100 when the card ID differs and -300 when the PIN check fails. Most native calls fill a
 * fixed-size or input-sized buffer and report the written length through a ref argument, which the
 * wrappers use to copy out a trimmed result. Status codes come back as ints, with 0 treated as
 * success, and GetErrMsg turns them into text.
 */
using System;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace TORDALOR
{
    /// <summary>
    /// Every member is static, so the card code, password, priority and mutex are shared by all
    /// callers in the process, and the mutex is also shared across processes because it is named.
    /// </summary>
    public class SPProxy
    {
        /// <summary>
        /// This priority string is passed to SpcSetInitEnvPriority whenever no custom priority has
        /// been stored, and DefaultPriority exposes it.
        /// </summary>
        private const String DEFT_PRIORITY = "BCAHGEFLM";


        /// <summary>
        /// Each import binds by name to SPSecureAPI.dll, and every wrapper below treats an int
        /// result of 0 as success and anything else as a status code to pass back.
        /// </summary>
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcChangePIN(byte[] szOldPIN, uint nOldPINLen, byte[] szNewPIN, uint nNewPINLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcClearEnv();
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcDecodePEM(byte[] szInData, uint nInDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szOutData, ref uint nOutDataLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcEncodePEM(byte[] szInData, uint nInDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szOutData, ref uint nOutDataLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcGetCardID(byte[] szCardID, ref uint nCardIDLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcGetCertNo([MarshalAs(UnmanagedType.LPArray)] byte[] szCertNo, ref uint nCertNoLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcGetEntID([MarshalAs(UnmanagedType.LPArray)] byte[] szEntID, ref uint nEntIDLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcGetEntMode([MarshalAs(UnmanagedType.LPArray)] byte[] szEntMode, ref uint nEntModeLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcGetEntName([MarshalAs(UnmanagedType.LPArray)] byte[] szEntName, ref uint nEntNameLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern string SpcGetErrMsg(int errCode);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcGetModuleVer(StringBuilder szVersion);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcGetRandom(byte[] szRandom, uint nRandomLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcGetSignCert(byte[] szCert, ref uint nCertLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcGetUName([MarshalAs(UnmanagedType.LPArray)] byte[] szUserName, ref uint nUserNameLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcGetValidTimeFromCert(byte[] szCert, uint nCertLen, StringBuilder szStartTime, StringBuilder szEndTime);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcInitEnvEx();
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcOpenEnvelope(byte[] szInData, uint nInDataLen, byte[] szOutData, ref uint nOutDataLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcSealEnvelope(byte[] szCert, uint nCertLen, byte[] szInData, uint nInDataLen, byte[] szOutData, ref uint nOutDataLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcSetInitEnvPriority(string szInitEnvPriority);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcSHA1Digest(byte[] szInfo, uint nInfoLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szSha1, ref uint nSha1Len);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcSignData(byte[] szInData, uint nInDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szSignData, ref uint nSIgnDataLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcSignDataNoHash(byte[] szInData, uint nInDataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szSignData, ref uint nSIgnDataLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcVerifyCert(byte[] szRootCert, uint nRootCertLen, byte[] szCert, uint nCertLen, byte[] szTime);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcVerifyPIN(byte[] szPIN, uint nPINLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcVerifySignData(byte[] szCert, uint nCertLen, byte[] szInData, uint nInDataLen, byte[] szSignData, uint nSignDataLen);
        [DllImport("SPSecureAPI.dll")]
        private static extern int SpcVerifySignDataNoHash(byte[] szCert, uint nCertLen, byte[] szInData, uint nInDataLen, byte[] szSignData, uint nSignDataLen);

        /// <summary>
        /// Because the mutex is named, every process that opens the same name shares it; InitKey
        /// acquires it and CloseKey releases it. A Mutex belongs to the thread that acquired it, so
        /// CloseKey has to run on the thread that called InitKey for the release to take effect.
        /// </summary>
        private static Mutex ikeyMutex = new Mutex(false, "EPORT_IKEY_MUTEX");
        /// <summary>
        /// This is the default capacity for buffers the native calls fill, and also the slack added
        /// to input-sized buffers; GetSignCert doubles it to 2048.
        /// </summary>
        private static uint INIT_LEN = 1024;
        /// <summary>
        /// An empty value here means InitKey falls back to DEFT_PRIORITY; SetInitEnvPriority
        /// replaces null or empty input with DEFT_PRIORITY, so it never stores an empty value.
        /// </summary>
        private static String initEnvPriority = string.Empty;

        /// <summary>
        /// When this is non-empty, every signing method and GetSignCert first require the card ID
        /// read from the device to equal it, and otherwise return -100.
        /// </summary>
        private static String m_icCode = string.Empty;
        /// <summary>
        /// When this is non-empty, it is verified as the PIN before each signing operation and
        /// before GetSignCert, and a nonzero result gives -300. Only Init sets it.
        /// </summary>
        private static String m_password = string.Empty;


        /// <summary>
        /// This is the number of milliseconds InitKey waits for the mutex before it gives up and
        /// returns -1.
        /// </summary>
        private static int timeout = 30000;

        /// <summary>
        /// The property is write-only. Unlike Init, it changes the card code without touching the
        /// password, and an empty value turns the card check off.
        /// </summary>
        public static string Code
        {
            set { m_icCode = value; }
        }


        public static String DefaultPriority
        {
            get { return DEFT_PRIORITY; }
        }

        /// <summary>
        /// Both PINs must be exactly 8 characters long, or -1 is returned without calling the
        /// library; otherwise the native status is returned unchanged.
        /// </summary>
        public static int ChangePIN(String OldPIN, String NewPIN)
        {
            if (OldPIN.Length != 8 || NewPIN.Length != 8)
                return -1;
            byte[] pOldPIN = Encoding.Default.GetBytes(OldPIN);
            byte[] pNewPIN = Encoding.Default.GetBytes(NewPIN);

            return SpcChangePIN(pOldPIN, (uint)OldPIN.Length, pNewPIN, (uint)NewPIN.Length);
        }

        /// <summary>
        /// SpcClearEnv runs first, so the environment is cleared even when this thread does not
        /// hold the mutex. ReleaseMutex throws when the current thread is not the owner, for
        /// example after a timed-out InitKey or a second CloseKey. That exception is discarded, so
        /// the status of the clear is what gets returned.
        /// </summary>
        public static int CloseKey()
        {
            int ret = SpcClearEnv();
            try
            {
                ikeyMutex.ReleaseMutex();
            }
            catch
            {

            }
            return ret;
        }

        /// <summary>
        /// PemData holds the decoded text when the result is true and an error message when it is
        /// false, so callers must check the result before using it. The text is converted through
        /// UTF-8 in both directions.
        /// </summary>
        public static bool DecodePEM(String InputData, out String PemData)
        {
            if (InputData == null || InputData == string.Empty)
            {
                PemData = "输入数据为空,无法进行PEM解码";
                return false;
            }
            byte[] data = DecodePEM(Encoding.UTF8.GetBytes(InputData), out PemData);
            if (data == null)
                return false;
            PemData = Encoding.UTF8.GetString(data);
            return true;
        }

        /// <summary>
        /// Decoding makes Base64 text shorter, so an output buffer as long as the input is enough:
        /// 400 characters decode to at most 300 bytes. The result is null, with ErrMsg set, on
        /// empty input, on a native error or on an exception.
        /// </summary>
        public static byte[] DecodePEM(byte[] InputData, out String ErrMsg)
        {
            try
            {
                if (InputData == null || InputData.Length == 0)
                {
                    ErrMsg = "输入数据为空,无法进行PEM编码";
                    return null;
                }
                ErrMsg = String.Empty;

                uint OutputDataLen = (uint)InputData.Length;
                byte[] OutputData = new byte[OutputDataLen];

                int ret = 0;

                // OutputDataLen goes in as the buffer capacity and comes back as the number of
                // bytes written, and only that many bytes are copied into the result.
                ret = SpcDecodePEM(InputData, (uint)InputData.Length, OutputData, ref OutputDataLen);

                if (ret == 0)
                {
                    byte[] result = new byte[OutputDataLen];
                    Array.Copy(OutputData, result, OutputDataLen);
                    return result;
                }
                else
                {
                    ErrMsg = SpcGetErrMsg(ret);
                    return null;
                }
            }
            catch (Exception e)
            {
                ErrMsg = "数据PEM解码错误[IKey.EncodePEM]:" + e.Message;
                return null;
            }
        }

        /// <summary>
        /// This is the byte form of the PEM encoder. It returns null with ErrMsg set on empty
        /// input, a native error or an exception, and otherwise returns the encoded bytes trimmed
        /// to the length the library reported.
        /// </summary>
        public static byte[] EncodePEM(byte[] InputData, out String ErrMsg)
        {
            try
            {
                if (InputData == null || InputData.Length == 0)
                {
                    ErrMsg = "输入数据为空,无法进行PEM编码";
                    return null;
                }
                ErrMsg = String.Empty;

                // Base64 grows data by 4/3, and the buffer allows 3/2 plus 4 for the last group's
                // padding. 300 input bytes get a 454-byte buffer for 400 Base64 characters, and 1
                // byte gets 5 for its 4.
                uint OutputDataLen = (uint)(InputData.Length + InputData.Length / 2 + 4);

                byte[] OutputData = new byte[OutputDataLen];

                int ret = 0;

                // OutputDataLen goes in as the buffer size and comes back as the number of bytes
                // written.
                ret = SpcEncodePEM(InputData, (uint)InputData.Length, OutputData, ref OutputDataLen);

                if (ret == 0)
                {
                    byte[] result = new byte[OutputDataLen];
                    Array.Copy(OutputData, result, OutputDataLen);
                    return result;
                }
                else
                {
                    ErrMsg = SpcGetErrMsg(ret);
                    return null;
                }
            }
            catch (Exception e)
            {
                ErrMsg = "数据PEM编码错误[IKey.EncodePEM]:" + e.Message;
                return null;
            }
        }

        /// <summary>
        /// This follows the same contract as the string DecodePEM: PemData is the encoded text when
        /// the result is true and an error message when it is false.
        /// </summary>
        public static bool EncodePEM(String InputData, out String PemData)
        {
            if (InputData == null || InputData == string.Empty)
            {
                PemData = "输入数据为空,无法进行PEM编码";
                return false;
            }
            byte[] data = EncodePEM(Encoding.UTF8.GetBytes(InputData), out PemData);
            if (data == null)
                return false;
            PemData = Encoding.UTF8.GetString(data);
            return true;
        }

        /// <summary>
        /// The card ID is read into a 1024-byte buffer, trimmed to the reported length and decoded
        /// as UTF-8; on failure CardID is null. The signing guards compare this string with
        /// m_icCode using ordinal equality.
        /// </summary>
        public static int GetCardID(out string CardID)
        {
            UInt32 CardIDLen = INIT_LEN;
            byte[] pCardID = new byte[INIT_LEN];

            int ret = SpcGetCardID(pCardID, ref CardIDLen);
            if (ret == 0)
            {
                byte[] cardResult = new byte[CardIDLen];
                Array.Copy(pCardID, cardResult, CardIDLen);
                CardID = Encoding.UTF8.GetString(cardResult);
                return ret;
            }
            else
            {
                CardID = null;
                return ret;
            }
        }

        /// <summary>
        /// This uses the same buffer-and-trim pattern as GetCardID, but the bytes are decoded as
        /// GB2312, as are the enterprise fields and the user name read below.
        /// </summary>
        public static int GetCertNo(out string CertNo)
        {
            UInt32 CertNoLen = INIT_LEN;
            byte[] pCertNo = new byte[INIT_LEN];

            int ret = SpcGetCertNo(pCertNo, ref CertNoLen);

            if (ret == 0)
            {
                byte[] certNoResult = new byte[CertNoLen];
                Array.Copy(pCertNo, certNoResult, CertNoLen);
                CertNo = Encoding.GetEncoding("gb2312").GetString(certNoResult);
                return ret;
            }
            else
            {
                CertNo = null;
                return ret;
            }
        }

        /// <summary>
        /// EntID is null on any nonzero status, so callers must check the return code before using
        /// the out value.
        /// </summary>
        public static int GetEntID(out string EntID)
        {

            UInt32 EntIDLen = INIT_LEN;
            byte[] pEntID = new byte[INIT_LEN];

            int ret = SpcGetEntID(pEntID, ref EntIDLen);
            if (ret == 0)
            {
                byte[] entidResult = new byte[EntIDLen];
                Array.Copy(pEntID, entidResult, EntIDLen);
                EntID = Encoding.GetEncoding("gb2312").GetString(entidResult);
                return ret;
            }
            else
            {
                EntID = null;
                return ret;
            }
        }

        public static int GetEntMode(out string EntMode)
        {
            UInt32 EntModeLen = INIT_LEN;
            byte[] pEntMode = new byte[INIT_LEN];

            int ret = SpcGetEntMode(pEntMode, ref EntModeLen);
            if (ret == 0)
            {
                byte[] entModeResult = new byte[EntModeLen];
                Array.Copy(pEntMode, entModeResult, EntModeLen);
                EntMode = Encoding.GetEncoding("gb2312").GetString(entModeResult);
                return ret;
            }
            else
            {
                EntMode = null;
                return ret;
            }
        }

        public static int GetEntName(out String EntName)
        {
            UInt32 EntNameLen = INIT_LEN;
            byte[] pEntName = new byte[INIT_LEN];

            int ret = SpcGetEntName(pEntName, ref EntNameLen);
            if (ret == 0)
            {
                byte[] entNameResult = new byte[EntNameLen];
                Array.Copy(pEntName, entNameResult, EntNameLen);
                EntName = Encoding.GetEncoding("gb2312").GetString(entNameResult);
                return ret;
            }
            else
            {
                EntName = null;
                return ret;
            }
        }

        /// <summary>
        /// Codes -100, -200 and -300 are produced inside this class, not by the library, so they
        /// get fixed local texts. They cover a card mismatch, a PEM decode failure before signing,
        /// and a failed PIN check before signing. Any other code is passed to the library's message
        /// lookup.
        /// </summary>
        public static void GetErrMsg(int errCode, out String errMsg)
        {
            errMsg = string.Empty;
            try
            {
                switch (errCode)
                {
                    case -300:
                        errMsg = "IC卡信息:加签前验证登录时密码失败，可能已经换卡";
                        return;
                    case -200:
                        errMsg = "IC卡信息:加签前PEM解码失败";
                        return;
                    case -100:
                        errMsg = "IC卡信息:加签失败,IC卡设备更换";
                        return;
                    default:
                        errMsg = SPProxy.GetErrMSg(errCode);
                        break;
                }
            }
            catch (System.Exception e)
            {
                errMsg = "IC/IKey 驱动程序版本错误: " + e.Message;
            }
        }

        /// <summary>
        /// This is a thin pass-through: unlike GetErrMsg, it neither catches exceptions nor knows
        /// the local codes -100, -200 and -300.
        /// </summary>
        public static string GetErrMSg(int ErrCode)
        {
            return SpcGetErrMsg(ErrCode);
        }

        /// <summary>
        /// The native call writes into a StringBuilder with an initial capacity of 8, and Version
        /// is taken from it whatever status is returned.
        /// </summary>
        public static int GetModuleVersion(out String Version)
        {
            Version = string.Empty;
            int ret = 0;

            StringBuilder strVer = new StringBuilder(8);

            ret = SpcGetModuleVer(strVer);

            Version = strVer.ToString();

            return ret;

        }

        /// <summary>
        /// Length is the number of random bytes requested, and the out value is their Base64 form
        /// at 4 characters per 3 bytes, so 16 bytes give 24 characters.
        /// </summary>
        public static int GetRandom(out string Random, uint Length)
        {
            int ret = 0;

            Random = string.Empty;

            byte[] RandBuffer = new byte[Length];

            ret = SpcGetRandom(RandBuffer, Length);

            Random = Convert.ToBase64String(RandBuffer);

            return ret;
        }

        /// <summary>
        /// The same card and PIN guard as the signing methods runs before the certificate is read.
        /// SignCert stays null unless the native call returns 0.
        /// </summary>
        public static int GetSignCert(out byte[] SignCert)
        {
            int ret = 0;
            SignCert = null;
            if (m_icCode != null && m_icCode != string.Empty)
            {
                String code;
                ret = GetCardID(out code);
                if (ret != 0)
                    return ret;
                // This is an ordinal comparison; a different card gives -100, a code GetErrMsg
                // knows.
                if (code != m_icCode)
                    return -100;
            }
            if (m_password != null && m_password != string.Empty)
            {
                if (0 != VerifyPw(m_password))
                {
                    return -300;
                }
            }

            // The buffer is twice INIT_LEN, so certificates of up to 2048 bytes fit.
            UInt32 CertLen = INIT_LEN * 2;
            byte[] pCert = new byte[INIT_LEN * 2];

            ret = SpcGetSignCert(pCert, ref CertLen);

            if (ret == 0)
            {
                SignCert = new byte[CertLen];
                Array.Copy(pCert, SignCert, CertLen);
            }

            return ret;
        }

        public static int GetUName(out String UserName)
        {
            UInt32 UserNameLen = INIT_LEN;
            byte[] pUserName = new byte[INIT_LEN];

            int ret = SpcGetUName(pUserName, ref UserNameLen);
            if (ret == 0)
            {
                byte[] namre = new byte[UserNameLen];
                Array.Copy(pUserName, namre, UserNameLen);
                UserName = Encoding.GetEncoding("gb2312").GetString(namre);
                return ret;
            }
            else
            {
                UserName = null;
                return ret;
            }
        }

        /// <summary>
        /// Each validity bound is read back from a 14-character buffer in yyyyMMddHHmmss form
        /// (4+2+2+2+2+2 digits) and converted by parseData. Both outputs start as
        /// DateTime.MinValue, so MinValue means the call failed or that string did not parse.
        /// </summary>
        public static int GetValidTimeFromCert(byte[] Cert, out DateTime StartTime, out DateTime EndTime)
        {

            StringBuilder szStartTime = new StringBuilder(14);

            StringBuilder szEndTime = new StringBuilder(14);
            StartTime = DateTime.MinValue;
            EndTime = DateTime.MinValue;
            int ret = SpcGetValidTimeFromCert(Cert, (uint)Cert.Length, szStartTime, szEndTime);

            if (ret == 0)
            {
                StartTime = parseData(szStartTime.ToString(), "yyyyMMddHHmmss");
                EndTime = parseData(szEndTime.ToString(), "yyyyMMddHHmmss");
            }

            return ret;
        }

        /// <summary>
        /// Both values are stored only when both are non-null. Passing empty strings turns the card
        /// and PIN checks off, while a null argument leaves the earlier values in place.
        /// </summary>
        public static void Init(string icCode, string password)
        {
            if (icCode != null && password != null)
            {
                m_icCode = icCode;
                m_password = password;
            }
        }

        /// <summary>
        /// InitKey must come before native operations and be paired with CloseKey. The wait returns
        /// -1 after the timeout. If another thread or process exited while holding the mutex,
        /// WaitOne throws AbandonedMutexException instead of returning false, and the current
        /// thread then owns the mutex.
        /// </summary>
        public static int InitKey()
        {
            if(false == ikeyMutex.WaitOne(timeout, true))
            {
                return -1;   
            }

            // A priority stored through SetInitEnvPriority takes precedence. The status of setting
            // the priority is not checked; only the status of SpcInitEnvEx is returned.
            if (initEnvPriority != string.Empty)
            {
                SpcSetInitEnvPriority(initEnvPriority);
            }
            else
            {
                SpcSetInitEnvPriority(DEFT_PRIORITY);
            }
            return SpcInitEnvEx();
        }

        /// <summary>
        /// The output buffer is the input length plus 1024 bytes, and DecryptedData stays null on
        /// any nonzero status.
        /// </summary>
        public static int OpenEnvelope(byte[] Source, out byte[] DecryptedData)
        {
            int ret = 0;

            UInt32 DecryptedDataLen = (uint)Source.Length + INIT_LEN;

            byte[] pDecryptedData = new byte[Source.Length + INIT_LEN];

            DecryptedData = null;

            ret = SpcOpenEnvelope(Source, (uint)Source.Length, pDecryptedData, ref DecryptedDataLen);
            if (ret == 0)
            {
                DecryptedData = new byte[DecryptedDataLen];

                Array.Copy(pDecryptedData, DecryptedData, DecryptedDataLen);

                return 0;
            }
            else
            {
                return ret;
            }
        }

        /// <summary>
        /// The string is parsed with the en-US culture, and white space around it is allowed. Any
        /// parse exception, including one thrown for a null string, yields DateTime.MinValue.
        /// </summary>
        private static DateTime parseData(string DateStr, string ExpectedFormat)
        {
            try
            {
                IFormatProvider iFormat = new CultureInfo("en-US", true);

                return DateTime.ParseExact(DateStr, ExpectedFormat, iFormat, DateTimeStyles.AllowWhiteSpaces);
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// The recipient certificate is read from CertFile with one Read call. Source is then
        /// sealed into a buffer of Source.Length + 1024 bytes, and the result is trimmed to the
        /// length the library reported.
        /// </summary>
        public static int SealEnvelope(byte[] Source, out byte[] EncryptedData, string CertFile)
        {
            int ret = 0;

            UInt32 EncryptedDataLen = (uint)Source.Length + INIT_LEN;

            byte[] pEncryptedData = new byte[Source.Length + INIT_LEN];

            byte[] cert = null;

            EncryptedData = null;
            FileStream f = null;
            try
            {
                f = File.OpenRead(CertFile);

                cert = new byte[f.Length];
                f.Read(cert, 0, cert.Length);
            }
            catch
            {

            }
            finally
            {
                // The stream is closed on every path, including when Read throws.
                if (null != f)
                {
                    f.Close();
                }
            }
            ret = SpcSealEnvelope(cert, (uint)cert.Length, Source, (uint)Source.Length, pEncryptedData, ref EncryptedDataLen);

            if (ret == 0)
            {
                EncryptedData = new byte[EncryptedDataLen];

                Array.Copy(pEncryptedData, EncryptedData, EncryptedDataLen);

                return 0;
            }
            else
            {
                return ret;
            }
        }

        /// <summary>
        /// Null or empty input resets the stored priority to DEFT_PRIORITY; the stored value is
        /// applied at the next InitKey.
        /// </summary>
        public static void SetInitEnvPriority(String strEnvPriority)
        {
            if (strEnvPriority != null && strEnvPriority != string.Empty)
            {
                initEnvPriority = strEnvPriority;
            }
            else
            {
                initEnvPriority = DEFT_PRIORITY;
            }
        }

        /// <summary>
        /// SHA-1 produces 20 bytes, so the Source.Length + 1024 buffer is far larger than needed.
        /// Digest is trimmed to the reported length and stays null on failure.
        /// </summary>
        public static int Sha1Digest(byte[] Source, out byte[] Digest)
        {
            int ret = 0;
            UInt32 DigestLen = (uint)Source.Length + INIT_LEN;
            Digest = null;
            byte[] pDigest = new byte[Source.Length + INIT_LEN];
            ret = SpcSHA1Digest(Source, (uint)Source.Length, pDigest, ref DigestLen);

            if (ret == 0)
            {
                byte[] digest = new byte[DigestLen];
                Array.Copy(pDigest, digest, DigestLen);
                Digest = digest;
            }

            return ret;
        }
        /// <summary>
        /// 获取数据的签名,返回签名的base64串
        /// </summary>
        public static int SignData(String Data, out String Sign)
        {
            // This follows the same guard order as the other signers: the card ID is checked
            // first, then the PIN, and each check is skipped when its stored value is empty.
            Sign = null;
            int ret;
            if (m_icCode != null && m_icCode != string.Empty)
            {
                String code;
                ret = GetCardID(out code);
                if (ret != 0)
                    return ret;
                if (code != m_icCode)
                    return -100;
            }
            if (m_password != null && m_password != string.Empty)
            {
                if (0 != VerifyPw(m_password))
                {
                    return -300;
                }
            }
            // The text is signed as UTF-8, and the signature buffer is its UTF-8 byte length plus
            // 1024.
            byte[] pData = Encoding.UTF8.GetBytes(Data);
            byte[] pSign = new byte[pData.Length + INIT_LEN];
            UInt32 SignLen = (uint)pData.Length + INIT_LEN;

            ret = SpcSignData(Encoding.UTF8.GetBytes(Data), (uint)Encoding.UTF8.GetBytes(Data).Length, pSign, ref SignLen);

            if (ret == 0)
            {
                byte[] sign = new byte[SignLen];
                Array.Copy(pSign, sign, SignLen);
                // Only the signature bytes the library reported are Base64-encoded.
                Sign = Convert.ToBase64String(sign);
            }
            return ret;
        }


        /// <summary>
        /// This parses the hex string into bytes and signs them inside a full InitKey/CloseKey
        /// session. The signature comes back as uppercase hex in digest. Any signing failure,
        /// including a failed InitKey, becomes 999, and success returns 0.
        /// </summary>
        public static int SignData_Cert(String Digest, out String digest)
        {
            byte[] Sign = null;

            // Only uppercase hex pairs match, and other characters are skipped. So "0A1B" gives
            // {0x0A, 0x1B}, "ABC" gives {0xAB}, and "0a1b" gives no bytes at all.
            MatchCollection mc = Regex.Matches(Digest,"[A-F0-9]{2}");
            byte[] Data = new byte[mc.Count];
            for (int i = 0; i < mc.Count; i++)
            {
                Data[i] = byte.Parse(mc[i].Value, System.Globalization.NumberStyles.HexNumber);
            }

            digest = "";

            int signResult = SignDataNoHashNoPEM_CERT(Data, out Sign);
            if (signResult != 0)
            {
                return 999;
            }
            if(Sign!=null)
            {
                for (int i = 0; i < Sign.Length; i++)
                {
                    // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} becomes "0AFF".
                    digest += Sign[i].ToString("X2");
                }
            }

            return 0;
        }

        /// <summary>
        /// 获取数据的签名,返回签名的base64串
        /// </summary>
        public static int SignDataNoHash(byte[] Data, out String Sign)
        {
            Sign = null;
            int ret;

            if (m_icCode != null && m_icCode != string.Empty)
            {
                String code;
                ret = GetCardID(out code);
                if (ret != 0)
                    return ret;
                if (code != m_icCode)
                    return -100;
            }
            if (m_password != null && m_password != string.Empty)
            {
                if (0 != VerifyPw(m_password))
                {
                    return -300;
                }
            }

            // Data is passed to the library as given, and the signature buffer is its length plus
            // 1024.
            byte[] pSign = new byte[Data.Length + INIT_LEN];

            UInt32 SignLen = (uint)Data.Length + INIT_LEN;

            ret = SpcSignDataNoHash(Data, (uint)Data.Length, pSign, ref SignLen);

            if (ret == 0)
            {
                byte[] sign = new byte[SignLen];

                Array.Copy(pSign, sign, SignLen);

                Sign = Convert.ToBase64String(sign);
            }

            return ret;
        }

        /// <summary>
        /// Returns 1 when InitKey fails; otherwise it returns the status of SignDataNoHashNoPEM.
        /// </summary>
        private static int SignDataNoHashNoPEM_CERT(byte[] Data, out byte[] Sign)
        {
            string ErrorMessage = "";
            Sign = null;
            // CloseKey runs on every path, also when InitKey fails or anything throws. If
            // environment setup failed or the wait found the mutex abandoned, the mutex is held
            // and must be released. If the wait timed out, the failed release is absorbed inside
            // CloseKey.
            try
            {
                if (SPProxy.InitKey() != 0)
                {
                    return 1;
                }

                // The card and PIN guard inside this call runs after InitKey, so the card ID is
                // read from an initialized environment.
                int k = SPProxy.SignDataNoHashNoPEM(Data, out Sign);
                if (k != 0)
                {
                    SPProxy.GetErrMsg(k, out ErrorMessage);
                }
                return k;
            }
            finally
            {
                SPProxy.CloseKey();
            }
        }

        /// <summary>
        /// This behaves like SignDataNoHash but returns the raw signature bytes, trimmed to the
        /// reported length, instead of Base64. Sign stays null unless the status is 0.
        /// </summary>
        public static int SignDataNoHashNoPEM(byte[] Data, out byte[] Sign)
        {
            Sign = null;
            int ret;

            if (m_icCode != null && m_icCode != string.Empty)
            {
                String code;
                ret = GetCardID(out code);
                if (ret != 0)
                    return ret;
                if (code != m_icCode)
                    return -100;
            }
            if (m_password != null && m_password != string.Empty)
            {
                if (0 != VerifyPw(m_password))
                {
                    return -300;
                }
            }

            byte[] pSign = new byte[Data.Length + INIT_LEN];

            UInt32 SignLen = (uint)Data.Length + INIT_LEN;

            ret = SpcSignDataNoHash(Data, (uint)Data.Length, pSign, ref SignLen);

            if (ret == 0)
            {
                Sign = new byte[SignLen];

                Array.Copy(pSign, Sign, SignLen);
            }

            return ret;
        }

        /// <summary>
        /// Data is treated as PEM text: its UTF-8 bytes are decoded, and the decoded bytes, not the
        /// text, are signed. A decode failure gives -200, which GetErrMsg knows.
        /// </summary>
        public static int SignPemData(String Data, out String Sign)
        {
            Sign = null;
            int ret;

            if (m_icCode != null && m_icCode != string.Empty)
            {
                String code;
                ret = GetCardID(out code);
                if (ret != 0)
                    return ret;
                if (code != m_icCode)
                    return -100;
            }
            if (m_password != null && m_password != string.Empty)
            {
                if (0 != VerifyPw(m_password))
                {
                    return -300;
                }
            }
            // The GB2312 byte count of the text is used here only to size the signature buffer, as
            // that count plus 1024.
            byte[] pData = Encoding.GetEncoding("gb2312").GetBytes(Data);
            byte[] pSign = new byte[pData.Length + INIT_LEN];
            UInt32 SignLen = (uint)pData.Length + INIT_LEN;
            String errMsg = string.Empty;

            byte[] pPemData = DecodePEM(Encoding.UTF8.GetBytes(Data), out errMsg);
            if (pPemData == null)
            {
                return -200;
            }
            ret = SpcSignData(pPemData, (uint)pPemData.Length, pSign, ref SignLen);

            if (ret == 0)
            {
                byte[] sign = new byte[SignLen];

                Array.Copy(pSign, sign, SignLen);
                Sign = Convert.ToBase64String(sign);
            }
            return ret;
        }

        /// <summary>
        /// Both certificates are passed with their array lengths, and the Time bytes go straight
        /// through; the value returned is the native status.
        /// </summary>
        public static int VerifyCert(byte[] RootCert, byte[] Cert, int CertLen, byte[] Time)
        {
            return SpcVerifyCert(RootCert, (uint)RootCert.Length, Cert, (uint)Cert.Length, Time);
        }

        /// <summary>
        /// The signer certificate is read from CertFile, Data and Sign are Base64-decoded, and the
        /// signature is checked over the decoded data. Convert.FromBase64String throws
        /// FormatException for text that is not valid Base64, and that exception is not caught
        /// here.
        /// </summary>
        public static int VerifyData(String Data, String Sign, String CertFile)
        {

            byte[] cert = null;
            FileStream f = null;
            try
            {
                f = File.OpenRead(CertFile);

                cert = new byte[f.Length];
                f.Read(cert, 0, cert.Length);
            }
            catch
            {

            }
            finally
            {
                if (null != f)
                {
                    f.Close();
                }
            }

            byte[] pData = Convert.FromBase64String(Data);
            byte[] pSign = Convert.FromBase64String(Sign);

            return SpcVerifySignData(cert, (uint)cert.Length, pData, (uint)pData.Length, pSign, (uint)pSign.Length);
        }

        /// <summary>
        /// This follows the same flow as VerifyData but calls SpcVerifySignDataNoHash.
        /// </summary>
        public static int VerifyDataNoHash(String Data, String Sign, String CertFile)
        {

            byte[] cert = null;
            FileStream f = null;
            try
            {
                f = File.OpenRead(CertFile);

                cert = new byte[f.Length];
                f.Read(cert, 0, cert.Length);
            }
            catch
            {

            }
            finally
            {
                if (null != f)
                {
                    f.Close();
                }
            }

            byte[] pData = Convert.FromBase64String(Data);
            byte[] pSign = Convert.FromBase64String(Sign);

            return SpcVerifySignDataNoHash(cert, (uint)cert.Length, pData, (uint)pData.Length, pSign, (uint)pSign.Length);
        }

        /// <summary>
        /// The certificate is taken as bytes instead of a file path, and Data and Sign must both be
        /// Base64.
        /// </summary>
        public static int VerifyDataWithCert(String Data, String Sign, byte[] UserCert)
        {
            byte[] pData = Convert.FromBase64String(Data);
            byte[] pSign = Convert.FromBase64String(Sign);
            return SpcVerifySignData(UserCert, (uint)UserCert.Length, pData, (uint)pData.Length, pSign, (uint)pSign.Length);
        }
        
        /// <summary>
        /// The PIN is sent as UTF-8 together with its UTF-8 byte count. The signing guards call
        /// this with m_password and turn any nonzero result into -300.
        /// </summary>
        public static int VerifyPw(String PassWord)
        {
            return SpcVerifyPIN(Encoding.UTF8.GetBytes(PassWord), (uint)Encoding.UTF8.GetByteCount(PassWord));

        }

        /// <summary>
        /// This follows the same flow as VerifyDataWithCert but calls SpcVerifySignDataNoHash.
        /// </summary>
        public static int VerifySignDataNoHashWithCert(String Data, String Sign, byte[] UserCert)
        {
            byte[] pData = Convert.FromBase64String(Data);
            byte[] pSign = Convert.FromBase64String(Sign);
            return SpcVerifySignDataNoHash(UserCert, (uint)UserCert.Length, pData, (uint)pData.Length, pSign, (uint)pSign.Length);
        }
    }
}
