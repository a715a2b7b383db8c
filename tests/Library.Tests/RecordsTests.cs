/*
 * Tests the BLL and WebAPIUnit classes against a real SQLite file. The constructor runs before
 * every test: it deletes Library.db in the test's base directory and runs schema.sql against a new
 * file, so no test sees another test's rows. Unsent flattens GetAll into "PreEntryId:Path" strings
 * for comparison.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BLL;
using DAL;
using Mono.Data.Sqlite;
using Xunit;

namespace Library.Tests
{
    /// <summary>
    /// Each test starts from a database file made anew from DAL/schema.sql.
    /// </summary>
    public class RecordsTests
    {
        static readonly string baseDir = AppDomain.CurrentDomain.BaseDirectory;

        public RecordsTests()
        {
            string file = Path.Combine(baseDir, "Library.db");
            // File.Delete does not throw when the file is missing, as on the first run.
            File.Delete(file);
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                // The whole schema script runs as one command.
                using (SqliteCommand command = new SqliteCommand(File.ReadAllText(Path.Combine(baseDir, "schema.sql")), connection))
                    command.ExecuteNonQuery();
            }
        }

        static DocAttached Doc(string entryId, string path)
        {
            // New records start with State "0".
            return new DocAttached { EntryId = entryId, Type = "1", Path = path, FileName = Path.GetFileName(path), State = "0", CreateTime = DateTime.Now };
        }

        static string[] Unsent(DocAttachedBLL bll)
        {
            return bll.GetAll().Rows.Cast<DataRow>().Select(r => r["PreEntryId"] + ":" + r["Path"]).ToArray();
        }

        [Fact]
        public void Local_records_are_added_listed_while_unsent_and_marked_sent()
        {
            DocAttachedBLL bll = new DocAttachedBLL();
            // The apostrophe in the path checks that values containing quotes are stored intact.
            List<DocAttached> docs = new List<DocAttached> { Doc("E1", "/tmp/it's.pdf"), Doc("E2", "/tmp/b.pdf") };
            Assert.Equal(2, bll.Add(docs));
            Assert.Equal(0, bll.Add(new List<DocAttached>()));
            Assert.Equal(new[] { "E1:/tmp/it's.pdf", "E2:/tmp/b.pdf" }, Unsent(bll));

            docs[0].Id = bll.GetAll().Rows[0]["ID"].ToString();
            // "E2" is not a real ID, so Update changes only the first record and returns 1.
            docs[1].Id = "E2";
            Assert.Equal(1, bll.Update(docs));
            Assert.Equal(new[] { "E2:/tmp/b.pdf" }, Unsent(bll));

            docs[0].State = "1";
            // AddWcf returns 1 here but does not change what Unsent lists.
            Assert.Equal(1, bll.AddWcf(docs.Take(1).ToList()));
            Assert.Equal(new[] { "E2:/tmp/b.pdf" }, Unsent(bll));
        }

        [Fact]
        public void Machine_is_registered_found_by_state_and_updated()
        {
            LoginBLL login = new LoginBLL();
            Assert.Equal(0, login.checkToPCNO("PC-1", 0).Rows.Count);
            Assert.Equal(1, login.ADDPCNO("PC-1", "示例公司", "13800000000", "zhangsan", "张三"));
            // Columns come back as user, phone, name and company, in a different order from the
            // ADDPCNO arguments.
            Assert.Equal(new object[] { "zhangsan", "13800000000", "张三", "示例公司" }, login.checkToPCNO("PC-1", 0).Rows[0].ItemArray);
            // The same machine is not found when queried with state 1.
            Assert.Equal(0, login.checkToPCNO("PC-1", 1).Rows.Count);
            Assert.Equal(1, login.UpdatePCNO("PC-1", "示例公司二", "13900000000", "lisi", "李四"));
            Assert.Equal(new object[] { "lisi", "13900000000", "李四", "示例公司二" }, login.checkToPCNO("PC-1", 0).Rows[0].ItemArray);
        }

        [Fact]
        public void Web_api_helpers_name_types_read_files_and_write_json()
        {
            string file = Path.Combine(baseDir, "schema.sql");
            Assert.Equal(File.ReadAllBytes(file), WebAPIUnit.FileToStream(file));
            Assert.Null(WebAPIUnit.FileToStream(file + ".missing"));
            Assert.Equal("T提运单", WebAPIUnit.getType("3"));
            // The short code and its eight-digit zero-padded form give the same name. An unknown
            // code gives "".
            Assert.Equal("T提运单", WebAPIUnit.getType("00000003"));
            Assert.Equal("", WebAPIUnit.getType("10"));
            Assert.Null(WebAPIUnit.getJsonStr(null));
            string json = WebAPIUnit.getJsonStr(new List<DeclarationAttach> { new DeclarationAttach { fileName = "发票.pdf", fileStreambytes = new byte[] { 1, 2, 3 } } });
            Assert.Contains("\"fileName\":\"发票.pdf\"", json);
            // The byte array is written as base64, so bytes 1, 2, 3 appear as "AQID".
            Assert.Contains("\"fileStreambytes\":\"AQID\"", json);
        }
    }
}
