// Stand-in for Maticsoft.DBUtility (the code generator's data helpers, not served by any registry).
// It runs the given SQL Server / Access SQL on SQLite through Debian's Mono.Data.Sqlite: "[dbo]."
// is dropped, getdate() is a SQLite function, and @name parameters are passed on by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Mono.Data.Sqlite;

namespace Maticsoft.DBUtility
{
    public class CommandInfo
    {
        public string CommandText;
    }

    [SqliteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
    public class GetDateFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    /// <summary>SQL Server helper; here every call opens the SQLite file its connection names.</summary>
    public class DbHelperSQLP
    {
        private readonly string connectionString;

        static DbHelperSQLP()
        {
            SqliteFunction.RegisterFunction(typeof(GetDateFunction));
        }

        /// <summary>A name of an appSettings entry is looked up; other text is the connection string itself.</summary>
        public DbHelperSQLP(string connectionString)
        {
            this.connectionString = ConfigurationManager.AppSettings[connectionString] ?? connectionString;
        }

        internal SqliteConnection Open()
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(connectionString);
            if (!Path.IsPathRooted(builder.DataSource))
                builder.DataSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, builder.DataSource);
            SqliteConnection connection = new SqliteConnection(builder.ToString());
            connection.Open();
            return connection;
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, SqlParameter[] cmdParms)
        {
            SqliteCommand command = new SqliteCommand(sql.Replace("[dbo].", ""), connection);
            if (cmdParms != null)
            {
                foreach (SqlParameter parm in cmdParms)
                    command.Parameters.Add(new SqliteParameter(parm.ParameterName, parm.Value ?? DBNull.Value));
            }
            return command;
        }

        public int ExecuteSql(string SQLString, params SqlParameter[] cmdParms)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, SQLString, cmdParms))
            {
                return command.ExecuteNonQuery();
            }
        }

        public DataSet Query(string SQLString, params SqlParameter[] cmdParms)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, SQLString, cmdParms))
            {
                DataSet ds = new DataSet();
                new SqliteDataAdapter(command).Fill(ds);
                return ds;
            }
        }

        /// <summary>Runs the statements in one transaction and returns the rows they changed; on an error nothing is kept.</summary>
        internal int ExecuteSqlTran(IEnumerable<string> sqlList)
        {
            using (SqliteConnection connection = Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                int count = 0;
                foreach (string sql in sqlList)
                {
                    using (SqliteCommand command = Command(connection, sql, null))
                    {
                        command.Transaction = transaction;
                        count += command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
                return count;
            }
        }

        public int ExecuteSqlTran(List<CommandInfo> cmdList)
        {
            return ExecuteSqlTran(cmdList.ConvertAll(c => c.CommandText));
        }
    }

    /// <summary>Access helper of the local database (the ConnectionString setting); here a SQLite file.</summary>
    public static class DbHelperOleDb
    {
        private static DbHelperSQLP Helper
        {
            get { return new DbHelperSQLP("ConnectionString"); }
        }

        public static DataSet Query(string SQLString)
        {
            return Helper.Query(SQLString);
        }

        public static int ExecuteSqlTran(ArrayList SQLStringList)
        {
            List<string> list = new List<string>();
            foreach (object sql in SQLStringList)
                list.Add(sql.ToString());
            return Helper.ExecuteSqlTran(list);
        }
    }
}
