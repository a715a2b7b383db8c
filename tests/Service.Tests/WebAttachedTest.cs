/*
 * Calls the WebAttached service through Portal's client and checks its SQL Server tables directly
 * with DbHelperSQLP. xUnit makes a new instance for each test, so the schema script runs before
 * every test and each test gets its own machine number, pcno. Every call passes the client name
 * "webclient" with Key. The last test shows that a wrong key or client gets no rows and changes
 * nothing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Maticsoft.DBUtility;
using Portal.DocAttachedService;
using Xunit;

namespace Service.Tests
{
    /// <summary>The WebAttached service through Portal's client, against the running host and its database.</summary>
    public class WebAttachedTest
    {
        private static readonly string Key = BaseBrivora.BaseBrivora.AddKey("webclient");
        private readonly DbHelperSQLP db = new DbHelperSQLP("ConnectionString");
        private readonly WebAttached service = new WebAttached();
        private readonly string pcno = Guid.NewGuid().ToString("N");

        public WebAttachedTest()
        {
            // The schema script is found relative to the output folder, four levels up, in DAL.
            db.ExecuteSql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../DAL/schema.sql")));
        }

        private DataTable Rows(string sql)
        {
            // Every query binds @p to this test's pcno.
            return db.Query(sql, new SqlParameter("@p", pcno)).Tables[0];
        }

        [Fact]
        public void ADDPCNO_adds_a_registration_awaiting_approval()
        {
            Assert.Equal(1, service.ADDPCNO(pcno, "公司", "13800000000", "昵称", "姓名", "webclient", Key));
            DataRow row = Rows("select * from UserOfJiQiMa where JiQiMa=@p").Rows[0];
            // Sate 0 marks a registration awaiting approval and is read back as a long.
            Assert.Equal(new object[] { 0L, "公司", "13800000000", "昵称", "姓名" },
                new[] { row["Sate"], row["Company"], row["Phone"], row["NiCheng"], row["name"] });
        }

        [Fact]
        public void UpdatePCNO_changes_the_registration()
        {
            service.ADDPCNO(pcno, "公司", "13800000000", "昵称", "姓名", "webclient", Key);
            Assert.Equal(1, service.UpdatePCNO(pcno, "新公司", "010-88888888", "新昵称", "新姓名", "webclient", Key));
            DataRow row = Rows("select * from UserOfJiQiMa where JiQiMa=@p").Rows[0];
            Assert.Equal(new object[] { "新公司", "010-88888888", "新昵称", "新姓名" },
                new[] { row["Company"], row["Phone"], row["NiCheng"], row["name"] });
        }

        [Fact]
        public void checkToPCNO_returns_the_rows_of_the_flag_and_records_the_login()
        {
            service.ADDPCNO(pcno, "公司", "13800000000", "昵称", "姓名", "webclient", Key);
            // LastLogin is cleared so the check below proves that checkToPCNO writes it.
            db.ExecuteSql("update UserOfJiQiMa set LastLogin=null where JiQiMa=@p", new SqlParameter("@p", pcno));
            // Flag 1 matches no row, because the new registration has Sate 0.
            Assert.Equal(0, service.checkToPCNO(pcno, 1, "webclient", Key).Rows.Count);
            DataTable pending = service.checkToPCNO(pcno, 0, "webclient", Key);
            Assert.Equal("公司", pending.Rows[0]["Company"]);
            Assert.Equal(1, pending.Rows.Count);
            Assert.NotEqual(DBNull.Value, Rows("select LastLogin from UserOfJiQiMa where JiQiMa=@p").Rows[0][0]);
        }

        [Fact]
        public void Add_stores_each_attachment()
        {
            // The apostrophe in Path checks that the value is stored intact.
            ServiceDocAttached doc = new ServiceDocAttached { CustomsCode = pcno, EntryId = "E1", Type = "T", Path = @"D:\it's\a.pdf", FileName = "a.pdf", CreateTime = new DateTime(2024, 1, 2), State = "0" };
            ServiceDocAttached other = new ServiceDocAttached { CustomsCode = pcno, EntryId = "E2", Path = "b.pdf", CreateTime = DateTime.Now };
            Assert.Equal(2, service.Add(new[] { doc, other }));
            DataTable rows = Rows("select * from Attached where CustomsCode=@p order by ID");
            // EntryId is stored in the PreEntryId column.
            Assert.Equal(new object[] { "E1", "E2" }, new[] { rows.Rows[0]["PreEntryId"], rows.Rows[1]["PreEntryId"] });
            Assert.Equal(@"D:\it's\a.pdf", rows.Rows[0]["Path"]);
            Assert.Equal(new DateTime(2024, 1, 2), Convert.ToDateTime(rows.Rows[0]["CreateTime"]));
        }

        [Fact]
        public void A_wrong_key_gets_no_data_and_changes_nothing()
        {
            // The row is inserted directly so it exists without a call that needs a valid key.
            db.ExecuteSql("insert into UserOfJiQiMa (JiQiMa,Sate,Company) values (@p,0,'公司')", new SqlParameter("@p", pcno));
            Assert.Equal(0, service.checkToPCNO(pcno, 0, "webclient", "wrong").Rows.Count);
            // Here the key differs only in case, and the next call uses another client name.
            Assert.Equal(0, service.UpdatePCNO(pcno, "新公司", "13800000000", "u", "n", "webclient", Key.ToUpper()));
            Assert.Equal(0, service.ADDPCNO(pcno, "公司", "13800000000", "u", "n", "other", Key));
            DataTable rows = Rows("select * from UserOfJiQiMa where JiQiMa=@p");
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal("公司", rows.Rows[0]["Company"]);
            // LastLogin still being null shows the refused check recorded no login.
            Assert.Equal(DBNull.Value, rows.Rows[0]["LastLogin"]);
        }
    }
}
