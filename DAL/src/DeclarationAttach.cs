/*
 * Plain data holder for one declaration attachment: file details, the adding user, pre_entry_id
 * and the file content itself; WebAPIUnit.getJsonStr serializes lists of it to JSON.
 */
using System;
using System.Data.SqlClient;

namespace DAL
{
    public class DeclarationAttach
    {
        public string serianumber { get; set; }
        public string filePath { get; set; }
        public String fileName { get; set; }
        public int fileSize { get; set; }
        public String fileType { get; set; }
        public int addUserID { get; set; }
        public string addUserCode { get; set; }
        public string addUserName { get; set; }
        public string pre_entry_id { get; set; }

        public byte[] fileStreambytes { get; set; }

        public int sysType { get; set; }  //系统来源
        public string code { get; set; } //海关编号
    }


}
