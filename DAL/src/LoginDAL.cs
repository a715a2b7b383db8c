/*
 * Reads and writes rows of UserOfJiQiMa keyed by the JiQiMa value passed as PCNO, always through
 * SqlParameter values on the DbHelperSQLP instance built from the "ConnectionString" entry.
 * checkToPCNO stamps LastLogin and then reads the matching row, ADDPCNO inserts a new row, and
 * UpdatePCNO overwrites an existing one.
 */
using System.Linq;
using Maticsoft.DBUtility;
using System.Data;
using System.Data.SqlClient;

namespace DAL
{
    public class LoginDAL
    {
        DbHelperSQLP DbHelperSQLP = new DbHelperSQLP("ConnectionString");
        /// <summary>
        /// Matches on both JiQiMa and Sate = flag. The LastLogin update runs first and its result
        /// is not checked, so a call with no matching row still returns normally, with an empty
        /// table.
        /// </summary>
        public DataTable checkToPCNO(string PCNO, int flag)
        {
            
            string sql = "select [NiCheng],[Phone],[name],[Company] from UserOfJiQiMa where JiQiMa=@JiQiMa and [Sate]=@Sate";
            SqlParameter[] prams = {
                                     new SqlParameter("@JiQiMa",PCNO),
                                     new SqlParameter("@Sate",flag)
                               };
            DbHelperSQLP.ExecuteSql("update UserOfJiQiMa set lastlogin=getdate() where JiQiMa=@JiQiMa and [Sate]=@Sate", prams);
            return DbHelperSQLP.Query(sql, prams).Tables[0];
        }


        /// <summary>
        /// Inserts with Sate 0, KtDate NULL and LastLogin set to now, without checking whether the
        /// code already has a row; txtUser goes to NiCheng and txtuserName to name.
        /// </summary>
        public int ADDPCNO(string PCNO, string txtCompany,string txtPhone,string txtUser,string txtuserName)
        {

            string sql = @"INSERT INTO [dbo].[UserOfJiQiMa]([JiQiMa],[Sate],[KtDate],[LastLogin],[NiCheng],[Phone],[name],[Company])values(@JiQiMa,0,null,getdate(),@NiCheng,@Phone,@name,@Company)";
            SqlParameter[] prams = {
                                     new SqlParameter("@JiQiMa",PCNO),
                                     new SqlParameter("@NiCheng",txtUser),
                                      new SqlParameter("@Phone",txtPhone),
                                       new SqlParameter("@name",txtuserName),
                                        new SqlParameter("@Company",txtCompany)        
                                                     
                               };
            return DbHelperSQLP.ExecuteSql(sql, prams);
         
        }

        /// <summary>
        /// Matches on JiQiMa alone, so every row with that code is changed whatever its Sate, and
        /// LastLogin is refreshed too; the parameter mapping is the same as in ADDPCNO.
        /// </summary>
        public int UpdatePCNO(string PCNO, string txtCompany, string txtPhone, string txtUser, string txtuserName)
        {

            string sql = @"update [dbo].[UserOfJiQiMa] set [LastLogin]=getdate(),[NiCheng]=@NiCheng,[Phone]=@Phone,[name]=@name,[Company]=@Company where JiQiMa=@JiQiMa";
            SqlParameter[] prams = {
                                     new SqlParameter("@JiQiMa",PCNO),
                                     new SqlParameter("@NiCheng",txtUser),
                                      new SqlParameter("@Phone",txtPhone),
                                       new SqlParameter("@name",txtuserName),
                                        new SqlParameter("@Company",txtCompany)        
                                                     
                               };
            return DbHelperSQLP.ExecuteSql(sql, prams);

        }

    }
}
