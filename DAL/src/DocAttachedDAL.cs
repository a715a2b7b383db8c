/*
 * Keeps attachment records in the Attached table. DocAttached carries one record's values.
 * DocAttachedDAL turns each record into SQL text by filling quoted placeholders with string.Format
 * and escaping values with SqlText, then runs a list's statements as one batch through
 * ExecuteSqlTran. Add, GetAll and Update go through the static DbHelperOleDb helper, while AddWcf
 * goes through the SQL helper built on the "ConnectionString" entry. GetAll lists rows whose State
 * is '0', and Update sets State to '1' for the given ids, so updated rows drop out of later GetAll
 * results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Maticsoft.DBUtility;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace DAL
{
    /// <summary>
    /// 预录入附件
    /// </summary>
    public class DocAttached
    {
        /// <summary>
        /// Update reads only Id, and the INSERT statements write CustomsCode, EntryId (as
        /// PreEntryId), Type, Path, CreatePerson, CreateTime, State, CompanyCode, CreateCode and
        /// FileName; TypeName and LastWriteTime are not written by DocAttachedDAL.
        /// </summary>
        private string _id;
        private string _entryId;
        private string _customsCode;
        private string _type;
        private string _path;
        private string _fileName;
        private string _createPerson;
        private DateTime _createTime;
        private string _state;
        private string _createCode;
        private string _companyCode;
        private string _typeName;
        private DateTime _lastWriteTime;

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string EntryId
        {
            get { return _entryId; }
            set { _entryId = value; }
        }
        public string CustomsCode
        {
            get { return _customsCode; }
            set { _customsCode = value; }
        }
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        public string CreatePerson
        {
            get { return _createPerson; }
            set { _createPerson = value; }
        }
        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }
        public string State
        {
            get { return _state; }
            set { _state = value; }
        }
        public string CreateCode
        {
            get { return _createCode; }
            set { _createCode = value; }
        }
        public string CompanyCode
        {
            get { return _companyCode; }
            set { _companyCode = value; }
        }
        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }
        public DateTime LastWriteTime
        {
            get { return _lastWriteTime; }
            set { _lastWriteTime = value; }
        }

        /// <summary>
        /// CongignNo and SeqNo are not part of any statement DocAttachedDAL builds.
        /// </summary>
        private string _congignNo;
        /// <summary>
        /// 委托编号
        /// </summary>
        public string CongignNo
        {
            set { _congignNo = value; }
            get { return _congignNo; }
        }
        private int _seqNo;
        /// <summary>
        /// 序号
        /// </summary>
        public int SeqNo
        {
            set { _seqNo = value; }
            get { return _seqNo; }
        }
    }

    /// <summary>
    /// 预录入附件
    /// </summary>
    public class DocAttachedDAL
    {
        DbHelperSQLP DbHelperSQLP = new DbHelperSQLP("ConnectionString");

        /// <summary>
        /// 转义SQL字符串值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        #region 保存
        /// <summary>
        /// 保存多个
        /// </summary>
        /// <param name="listDoc"></param>
        /// <returns></returns>
        public int Add(List<DocAttached> listDoc)
        {
            ArrayList commandTextArrayList = new ArrayList();
            string sql = @"INSERT INTO Attached (CustomsCode,PreEntryId,Type,Path,CreatePerson,CreateTime,State,CompanyCode,CreateCode,FileName) VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}')";
            foreach (DocAttached doc in listDoc)
            {
                // CreateTime is formatted by DateTime.ToString under the current culture and
                // inserted as a quoted string, so the database must accept that text as a date.
                commandTextArrayList.Add(string.Format(sql, SqlText(doc.CustomsCode), SqlText(doc.EntryId), SqlText(doc.Type), doc.Path.Replace("'", "''"), SqlText(doc.CreatePerson), doc.CreateTime, SqlText(doc.State), SqlText(doc.CompanyCode), SqlText(doc.CreateCode), SqlText(doc.FileName)));
            }
            return DbHelperOleDb.ExecuteSqlTran(commandTextArrayList);
        }
        #endregion
        #region 查询

        /// <summary>
        /// 返回数据集
        /// </summary>
        /// <returns></returns>
        public DataTable GetAll()
        {
            // Returns the first table of the query's DataSet, with every column of Attached.
            string sql = "Select * from Attached where State = '0'";
            DataSet ds = DbHelperOleDb.Query(sql);
            return ds.Tables[0];
        }

        #endregion
        #region 保存
        /// <summary>
        /// 保存多个
        /// </summary>
        /// <param name="listDoc"></param>
        /// <returns></returns>
        public int AddWcf(List<DocAttached> listDoc)
        {
            List<Maticsoft.DBUtility.CommandInfo> commandTextArrayList = new List<Maticsoft.DBUtility.CommandInfo>();
            string sql = @"INSERT INTO Attached (CustomsCode,PreEntryId,Type,Path,CreatePerson,CreateTime,State,CompanyCode,CreateCode,FileName) VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}')";
            foreach (DocAttached doc in listDoc)
            {
                Maticsoft.DBUtility.CommandInfo cm = new Maticsoft.DBUtility.CommandInfo();
                cm.CommandText = string.Format(sql, SqlText(doc.CustomsCode), SqlText(doc.EntryId), SqlText(doc.Type), doc.Path.Replace("'", "''"), SqlText(doc.CreatePerson), doc.CreateTime, SqlText(doc.State), SqlText(doc.CompanyCode), SqlText(doc.CreateCode), SqlText(doc.FileName));
                commandTextArrayList.Add(cm);
            }
            return DbHelperSQLP.ExecuteSqlTran(commandTextArrayList);
        }
        #endregion
        #region 修改
        /// <summary>
        /// 批量
        /// </summary>
        /// <returns></returns>
        public int Update(List<DocAttached> listDoc)
        {
            ArrayList commandTextArrayList = new ArrayList();
            string sql = "Update Attached set State = '{0}' where ID ={1} ";
            foreach (DocAttached doc in listDoc)
            {
                long id;
                // Ids that do not parse as long are skipped silently, and parsing means only a
                // number reaches the SQL text: Id "42" gives "Update Attached set State = '1'
                // where ID =42 ", while Id "abc" adds nothing. If every Id is skipped, an empty
                // batch is still passed on.
                if (!long.TryParse(doc.Id, out id))
                {
                    continue;
                }
                commandTextArrayList.Add(string.Format(sql, "1", id));
            }
            return DbHelperOleDb.ExecuteSqlTran(commandTextArrayList);
        }
        #endregion
    }
}
