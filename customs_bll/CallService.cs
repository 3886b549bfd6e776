/*
 * Wraps ADO.NET access to the database named by the customs connection string, and runs every call
 * on a fresh connection and command from NewCommand that is disposed afterwards. GetTableId and
 * GetBillNo take the next value of a counter row through NextNo, which increments, seeds if needed
 * and reads it back in one transaction. SaveSql turns a DataTable's pending changes into one
 * script of INSERT, UPDATE and DELETE statements, and queues their values in savepara as @p0, @p1
 * and so on. The next ExcStr or ExecuteSql on the same instance binds that queue and clears it, so
 * SaveSql or Para must be followed by exactly that one execution.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Text;
using GlobaVariable;

namespace customs_bll
{
    /// <summary>
    /// 数据访问: 程序配置中名为 customs 的连接字符串及其 providerName
    /// </summary>
    public class CallService
    {
        /// <summary>
        /// Resolved once from the configured providerName, it creates every connection, parameter
        /// and data adapter, so the class names no provider-specific type.
        /// </summary>
        private DbProviderFactory factory;
        private string connstr;
        private List<DbParameter> savepara = new List<DbParameter>();//SaveSql 的参数, 由 ExcStr 绑定

        public CallService()
        {
            // A missing customs entry gives null here, so construction fails at once rather than
            // at the first query.
            ConnectionStringSettings vt = ConfigurationManager.ConnectionStrings["customs"];
            factory = DbProviderFactories.GetFactory(vt.ProviderName);
            connstr = vt.ConnectionString;
        }

        private DbCommand NewCommand(string arg_sql)
        {
            // Each command gets its own unopened connection; callers dispose both with nested
            // using blocks and open it themselves, except in ReturnDataSet, where Fill opens and
            // closes it.
            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = connstr;
            DbCommand cmd = conn.CreateCommand();
            // @PARM3@ is a text macro, not a bound parameter: every occurrence is replaced by
            // Var.Csid before execution.
            cmd.CommandText = arg_sql.Replace("@PARM3@", Var.Csid.ToString());
            return cmd;
        }

        public DateTime GetServerDate()
        {
            // Uses the database server's clock; an empty result string would make
            // Convert.ToDateTime throw FormatException.
            return Convert.ToDateTime(ReturnValue("select getdate()"));
        }

        //取下一个ID
        public long GetTableId(string arg_tablename)
        {
            // Example: a name whose last_id is 41 gets 42; a name not yet in sys_tableid gets a
            // new row with last_id 1 and returns 1.
            return Convert.ToInt64(NextNo("update sys_tableid set last_id=last_id+1 where table_name=@name",
                "insert into sys_tableid(table_name,last_id) values(@name,1)",
                "select last_id from sys_tableid where table_name=@name", arg_tablename)[0]);
        }

        //取下一个单号: 前缀+流水号
        public string GetBillNo(string arg_billtype)
        {
            DataRow dr = NextNo("update sys_billno set last_no=last_no+1 where bill_type=@name",
                "insert into sys_billno(bill_type,prefix,last_no) values(@name,@name,1)",
                "select last_no,prefix from sys_billno where bill_type=@name", arg_billtype);
            // The counter is padded to six digits, so prefix IM and last_no 7 give IM000007. A
            // bill type seen for the first time uses its own name as prefix.
            return dr["prefix"].ToString() + Convert.ToInt64(dr["last_no"]).ToString("000000");
        }

        //在一个事务中加一并取回, 没有计数行时从1开始
        private DataRow NextNo(string arg_update, string arg_insert, string arg_select, string arg_value)
        {
            // All three statements share the single @name parameter, because only CommandText
            // changes between them.
            using (DbCommand cmd = NewCommand(arg_update))
            using (cmd.Connection)
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@name";
                p.Value = arg_value;
                cmd.Parameters.Add(p);
                cmd.Connection.Open();
                cmd.Transaction = cmd.Connection.BeginTransaction();
                // Zero rows affected means there is no counter row for this name yet, so the
                // insert seeds it at 1 and the select still finds a row.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    cmd.CommandText = arg_insert;
                    cmd.ExecuteNonQuery();
                }
                cmd.CommandText = arg_select;
                DataTable dt = new DataTable();
                // The reader is closed before Commit because the connection is still busy while a
                // reader is open on it.
                using (DbDataReader rd = cmd.ExecuteReader())
                {
                    dt.Load(rd);
                }
                cmd.Transaction.Commit();
                // If a step throws, Commit is skipped and the increment is not committed when the
                // connection is disposed.
                return dt.Rows[0];
            }
        }

        public DataSet ReturnDataSet(string arg_sql)
        {
            DataSet ds = new DataSet();
            using (DbCommand cmd = NewCommand(arg_sql))
            using (cmd.Connection)
            {
                // Fill adds one table per result set, so a batch of selects gives several tables.
                DbDataAdapter da = factory.CreateDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(ds);
            }
            return ds;
        }

        public DataTable ReturnDataTable(string arg_sql)
        {
            // Only the first result set is kept. A select that returns no rows still gives a table
            // with its columns.
            return ReturnDataSet(arg_sql).Tables[0];
        }

        public string ReturnValue(string arg_sql)
        {
            using (DbCommand cmd = NewCommand(arg_sql))
            using (cmd.Connection)
            {
                cmd.Connection.Open();
                object vt = cmd.ExecuteScalar();
                // No row gives null, which becomes an empty string; a NULL cell gives DBNull,
                // whose ToString is also empty.
                return vt == null ? "" : vt.ToString();
            }
        }

        //执行, 绑定 SaveSql 留下的参数, 返回影响行数
        public int ExcStr(string arg_sql)
        {
            using (DbCommand cmd = NewCommand(arg_sql))
            using (cmd.Connection)
            {
                // The SQL must use exactly the @pN names queued since the last execution. The list
                // is cleared before running, so naming restarts at @p0 even if this statement
                // throws.
                cmd.Parameters.AddRange(savepara.ToArray());
                savepara.Clear();
                cmd.Connection.Open();
                // The whole batch, possibly many statements from SaveSql, commits as one unit, and
                // the count returned is the total over its statements.
                cmd.Transaction = cmd.Connection.BeginTransaction();
                int vt = cmd.ExecuteNonQuery();
                cmd.Transaction.Commit();
                return vt;
            }
        }

        public int ExecuteSql(string arg_sql)
        {
            return ExcStr(arg_sql);
        }

        private string Para(object arg_value)
        {
            // The text getdate() in any case, with surrounding spaces, is emitted as the SQL
            // function so the server's time is stored; every other value becomes a new parameter.
            if (arg_value is string && ((string)arg_value).Trim().ToLower() == "getdate()")
            {
                return "getdate()";
            }
            DbParameter p = factory.CreateParameter();
            // The first queued value is named @p0, the next @p1.
            p.ParameterName = "@p" + savepara.Count.ToString();
            p.Value = arg_value;
            savepara.Add(p);
            return p.ParameterName;
        }

        //生成保存表变更的SQL: 新增 INSERT, 修改 UPDATE, 删除 DELETE(按主键原值)
        public string SaveSql(DataTable arg_table, string arg_tablename, string arg_keyname)
        {
            // Added rows become INSERT, Modified rows UPDATE, and Deleted rows fall to the last
            // branch; each statement ends with ';' for the next ExcStr.
            StringBuilder ssql = new StringBuilder();
            List<DataColumn> cols = null;
            foreach (DataRow dr in arg_table.Rows)
            {
                if (dr.RowState == DataRowState.Unchanged || dr.RowState == DataRowState.Detached)
                {
                    continue;
                }
                // The column list is built on the first changed row only, so a table with no
                // changes sends no query and returns an empty string.
                if (cols == null)
                {
                    // where 1=2 returns no rows, only the target table's columns; columns missing
                    // from the database are dropped, and names differing only in case are kept
                    // once.
                    DataTable vt_db = ReturnDataTable("select * from " + arg_tablename + " where 1=2");
                    HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    cols = new List<DataColumn>();
                    foreach (DataColumn dc in arg_table.Columns)
                    {
                        if (vt_db.Columns.Contains(dc.ColumnName) && names.Add(dc.ColumnName))
                        {
                            cols.Add(dc);
                        }
                    }
                }
                // Every kept column is written, the key included, so the row must already hold its
                // key value.
                if (dr.RowState == DataRowState.Added)
                {
                    List<string> vt_names = new List<string>(), vt_values = new List<string>();
                    foreach (DataColumn dc in cols)
                    {
                        vt_names.Add("[" + dc.ColumnName + "]");
                        vt_values.Add(Para(dr[dc]));
                    }
                    ssql.Append("insert into " + arg_tablename + "(" + string.Join(",", vt_names) + ") values(" + string.Join(",", vt_values) + ");");
                }
                else if (dr.RowState == DataRowState.Modified)
                {
                    List<string> vt_sets = new List<string>();
                    foreach (DataColumn dc in cols)
                    {
                        vt_sets.Add("[" + dc.ColumnName + "]=" + Para(dr[dc]));
                    }
                    // Example: key id changed from 5 to 6 and name set to x give update t set
                    // [id]=@p0,[name]=@p1 where [id]=@p2, with @p0=6, @p1=x and @p2=5; the key
                    // moves to its new value.
                    ssql.Append("update " + arg_tablename + " set " + string.Join(",", vt_sets) + " where [" + arg_keyname + "]=" + Para(dr[arg_keyname, DataRowVersion.Original]) + ";");
                }
                else
                {
                    // A deleted row can only be read in its Original version, so the key is taken
                    // from it.
                    ssql.Append("delete from " + arg_tablename + " where [" + arg_keyname + "]=" + Para(dr[arg_keyname, DataRowVersion.Original]) + ";");
                }
            }
            return ssql.ToString();
        }

        //保存聊天内容
        public void InsertTrend(string arg_userid, string arg_title, string arg_memo)
        {
            // GetTableId commits in its own transaction before this insert runs, so the id is used
            // up even if the insert fails.
            ExcStr("insert into trend(id,oId,Title,Memo,Memo2,createdate) values(" + Para(GetTableId("trend")) + "," + Para(arg_userid) + ","
                + Para(arg_title) + "," + Para(arg_memo) + "," + Para("正式服务器") + ",getdate())");
        }
    }
}
