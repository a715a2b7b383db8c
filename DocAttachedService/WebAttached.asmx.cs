/*
 * Exposes machine-code registration and attachment storage as SOAP web methods. The three
 * machine-code methods first check the caller's user/key pair with CheckKey, then hand off to a
 * new LoginBLL for each call. A rejected key gets an empty DataTable or 0 instead of an error. Add
 * takes an array of service records, copies each one into a DAL.DocAttached and stores the list
 * through DocAttachedBLL.AddWcf.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.Services;

namespace DocAttachedService
{
    /// <summary>
    /// 附件服务: 本机授权登记与附件入库
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class WebAttached : WebService
    {
        /// <summary>
        /// 校验调用方: key 须为 AddKey(user)
        /// </summary>
        private static bool CheckKey(string user, string key)
        {
            // A null user always fails. Otherwise the key must equal AddKey(user) computed here on
            // the server, so a client passes the same AddKey of the same user string, as the
            // Portal does with "webclient".
            return user != null && key == BaseBrivora.BaseBrivora.AddKey(user);
        }

        /// <summary>
        /// 验证PCNO
        /// </summary>
        [WebMethod]
        public DataTable checkToPCNO(string PCNO, int flag, string user, string key)
        {
            // The empty table has no rows, so a caller that only counts Rows, like the Portal's
            // CheckUserState, treats a rejected key the same as an unregistered machine.
            if (!CheckKey(user, key))
                return new DataTable("UserOfJiQiMa");
            return new BLL.LoginBLL().checkToPCNO(PCNO, flag);
        }

        /// <summary>
        /// 添加PCNO
        /// </summary>
        [WebMethod]
        public int ADDPCNO(string PCNO, string txtCompany, string txtPhone, string txtUser, string txtuserName, string user, string key)
        {
            // A rejected key returns 0 without calling LoginBLL, so nothing is written.
            if (!CheckKey(user, key))
                return 0;
            return new BLL.LoginBLL().ADDPCNO(PCNO, txtCompany, txtPhone, txtUser, txtuserName);
        }

        /// <summary>
        /// 修改PCNO
        /// </summary>
        [WebMethod]
        public int UpdatePCNO(string PCNO, string txtCompany, string txtPhone, string txtUser, string txtuserName, string user, string key)
        {
            if (!CheckKey(user, key))
                return 0;
            return new BLL.LoginBLL().UpdatePCNO(PCNO, txtCompany, txtPhone, txtUser, txtuserName);
        }

        /// <summary>
        /// 附件入库
        /// </summary>
        [WebMethod]
        public int Add(ServiceDocAttached[] list)
        {
            List<DAL.DocAttached> listDoc = new List<DAL.DocAttached>();
            // Each record is copied field by field; an empty array hands an empty list to AddWcf.
            foreach (ServiceDocAttached d in list)
            {
                DAL.DocAttached doc = new DAL.DocAttached();
                doc.CustomsCode = d.CustomsCode;
                doc.EntryId = d.EntryId;
                doc.Type = d.Type;
                doc.Path = d.Path;
                doc.FileName = d.FileName;
                doc.CreatePerson = d.CreatePerson;
                doc.CreateTime = d.CreateTime;
                doc.State = d.State;
                doc.CompanyCode = d.CompanyCode;
                doc.CreateCode = d.CreateCode;
                listDoc.Add(doc);
            }
            return new BLL.DocAttachedBLL().AddWcf(listDoc);
        }
    }
}
