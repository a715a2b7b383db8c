/*
 * Business-layer wrapper for attached document records. Each public method passes its argument
 * unchanged to one method of a DocAttachedDAL instance and returns that call's result, with no
 * checks or logic of its own.
 */
using System.Collections.Generic;
using System.Data;

namespace BLL
{
    /// <summary>
    /// docAttached 的摘要说明。
    /// </summary>
    public class DocAttachedBLL
    {
        /// <summary>
        /// One data-layer instance is created per DocAttachedBLL object and shared by all of its
        /// methods.
        /// </summary>
        DAL.DocAttachedDAL dal = new DAL.DocAttachedDAL();
        #region 修改WCF接口

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="listAttached"></param>
        /// <returns></returns>
        public int Add(System.Collections.Generic.List<DAL.DocAttached> listAttached)
        {
            return dal.Add(listAttached);
        }

        #endregion

        #region 电子协议
        /// <summary>
        /// 3.1.电子协议
        /// </summary>
        /// <returns></returns>
        public DataTable GetAll()
        {
            return dal.GetAll();
        }
        #endregion

        #region 入库

        /// <summary>
        /// 增加数据
        /// </summary>
        public int AddWcf(System.Collections.Generic.List<DAL.DocAttached> listDoc)
        {
           // This calls the data layer's AddWcf rather than its Add, so it is a separate insert
           // path from Add above.
           return dal.AddWcf(listDoc);
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        public int Update(System.Collections.Generic.List<DAL.DocAttached> listDoc)
        {
         return dal.Update(listDoc);
        }
        #endregion
    }
}
