/*
 * Plain data holder for one attachment record; Size, State and CreateTime are nullable, so a value
 * never set stays null instead of 0 or DateTime.MinValue.
 */
using System;
using System.Data.SqlClient;
using Maticsoft.DBUtility;

namespace DAL
{
    public   class FileUploader
    {
        public int AttId { get; set; }
        public string PreEntryId { get; set; }
        public string AttName { get; set; }
        public string Path { get; set; }
        public Nullable<int> Size { get; set; }
        public string Remark { get; set; }
        public string AttType { get; set; }
        public Nullable<int> State { get; set; }
        public Nullable<System.DateTime> CreateTime { get; set; }
        public string CreatePerson { get; set; }
    }
}
