using System.Data;

namespace BLL
{
    /// <summary>
    /// Login 的摘要说明。
    /// </summary>
    public class LoginBLL
    {
        #region 常规方法
        /// <summary>
        /// Each instance creates its own DAL object, which all the PCNO methods below share.
        /// </summary>
        DAL.LoginDAL dal = new DAL.LoginDAL();

        /// <summary>
        /// 验证PCNO
        /// </summary>
        /// <param name="PCNO"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public DataTable checkToPCNO(string PCNO,int flag)
        {
            // The flag is passed on uninterpreted; the data layer decides its meaning.
            return dal.checkToPCNO(PCNO,flag);
        }

        /// <summary>
        /// 添加PCNO
        /// </summary>
        /// <param name="PCNO"></param>
        /// <param name="txtCompany"></param>
        /// <param name="txtPhone"></param>
        /// <param name="txtUser"></param>
        /// <param name="txtuserName"></param>
        /// <returns></returns>
        public int ADDPCNO(string PCNO, string txtCompany, string txtPhone, string txtUser, string txtuserName)
        {
            // All five arguments are strings and are passed on in this order, so a swapped pair
            // would still compile without error.
            return dal.ADDPCNO(PCNO, txtCompany, txtPhone, txtUser, txtuserName);
        }

        /// <summary>
        /// 修改PCNO
        /// </summary>
        /// <param name="PCNO"></param>
        /// <param name="txtCompany"></param>
        /// <param name="txtPhone"></param>
        /// <param name="txtUser"></param>
        /// <param name="txtuserName"></param>
        /// <returns></returns>
        public int UpdatePCNO(string PCNO, string txtCompany, string txtPhone, string txtUser, string txtuserName)
        {
            return dal.UpdatePCNO(PCNO, txtCompany, txtPhone, txtUser, txtuserName);
        }
        #endregion
    }
}
