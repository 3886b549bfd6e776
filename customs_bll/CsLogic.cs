/*
 * Wraps CRUD and lookup queries for the cs table, and for any table named by the caller, around
 * one CallService instance created per CsLogic. Queries are built as SQL strings; user-typed text
 * goes through SqlText before being quoted. A typical edit cycle is InsertRow or RetrieveRow to
 * get a DataSet, UI changes to its first table, then SaveData, which turns the table into SQL
 * through SaveSql and runs it with ExcStr. The Public* members repeat the same steps for other
 * tables and grids. The same class also reads and writes the notice text in hrsetup and the trend
 * messages.
 */
using System;
using System.Data;
using System.Windows.Forms;
using GlobaVariable;

namespace customs_bll
{
    public class CsLogic
    {
        private CallService op;
        public CsLogic()
        {
            op =new CallService(); 
        }

        /// <summary>
        /// Turns null into an empty string and doubles each single quote, so that O'Neil becomes
        /// O''Neil inside a quoted SQL literal.
        /// </summary>
        private static string SqlText(string arg_value)
        {
            return arg_value == null ? "" : arg_value.Replace("'", "''");
        }

        public string GetCsNo(string arg_type)
        {
            // Only the exact string "CS" selects the CS number series; every other value, null
            // included, gets an OP number.
            if (arg_type == "CS")
            {
                return op.GetBillNo("CS");
            }
            else {
                return op.GetBillNo("OP");
            }
        }
        public DataSet InsertRow(string arg_type)//新建
        {
            // The id=-1 query is run for the cs column layout; NewRow takes its schema from that
            // table.
            DataSet ds = op.ReturnDataSet("select * from cs where id=-1 ");
            DataRow dr = ds.Tables[0].NewRow();
            dr["Id"] = op.GetTableId("cs");
            dr["objectstate"] = "1";
            dr["Extra"] = "T";
            dr["Type"] = arg_type;
            ds.Tables[0].Rows.Add(dr);
            return ds;
        }
        public DataTable RetrieveRowList(string arg_type, string arg_where) //查询
        {
            // arg_where must begin with a WHERE clause because " and extra<>'H'" is appended to
            // it: "where csNum like 'A%'" gives "select * from cs where csNum like 'A%'  and
            // extra<>'H' order by createdate desc".
            string str_sql = "select * from cs " + arg_where + "  and extra<>'H' order by createdate desc";
            return op.ReturnDataTable(str_sql);

        }

        public DataTable RetrieveRowList() //初始化
        {
            return op.ReturnDataTable("select * from cs where id=-1 ");
        }

        public DataSet RetrieveRow(long arg_customid) //取出信息
        {
            string str_sql = "select * from cs where id=" + arg_customid.ToString();

            DataSet ds = new DataSet();

            // Copy gives a table that belongs to no DataSet, which Tables.Add needs.
            DataTable arg_table = op.ReturnDataTable(str_sql).Copy();
            ds.Tables.Add(arg_table);
            return ds;
        }

        public void DeleRowList(long arg_tableid) //删除
        {
            string str_sql;
            str_sql = "Delete from cs where id=" + arg_tableid.ToString();
            op.ExecuteSql(str_sql);

        }

        public int SaveData(DataSet arg_set)
        {
            int result = 0;
            string str_sql = "";

            // SaveSql turns the table's rows into SQL; an empty string means there is nothing to
            // run, and the method then returns 0.
            str_sql = op.SaveSql(arg_set.Tables[0], "cs", "id");

            if (str_sql != "")
            {
                result = op.ExcStr(str_sql);
            }
            return result;
        }

        public DataSet PublicRetrieve(string arg_select)
        {
            DataSet ds = new DataSet();
          
            DataTable arg_table = op.ReturnDataTable(arg_select).Copy();
            ds.Tables.Add(arg_table);
            return ds;
        }
        public int PublicInsertRow(DataTable arg_table,string tablename,string keyname,int index,int rowcount)//新建
        {
            int result = 0;
            DataRow dr = arg_table.NewRow();
            dr[keyname] = op.GetTableId(tablename);
            dr["objectstate"] = "1";
            // The new row goes first in an empty grid and otherwise just below the selected row:
            // index 2 with 5 rows inserts at position 3 and returns 3, so the caller can select
            // it.
            if (rowcount == 0)
            {
                result = 0;
            }
            else {
                result = index+1;
            }
            arg_table.Rows.InsertAt(dr, result);
            return result;
        }
        public DataRow PublicAddRow(DataGridView arg_dgv, DataTable arg_table, string tablename, string keyname, bool arg_bool) //grid增加行
        {
            int num = arg_dgv.Rows.Count;

            // The row is appended at the end of arg_table and returned so the caller can fill its
            // other fields before saving.
            DataRow dr = arg_table.NewRow();
            dr[keyname] = op.GetTableId(tablename);
            dr["objectstate"] = "1";
            arg_table.Rows.Add(dr);
            return dr;
        }
        public int PublicSaveData(DataTable arg_table, string tablename, string keyname)
        {
            int result = 0;
            string str_sql = "";

            str_sql = op.SaveSql(arg_table, tablename, keyname);

            if (str_sql != "")
            {
                result = op.ExcStr(str_sql);
            }
            return result;
        }

        public int PublicDeleteRow(string arg_tablename,string arg_colname,long arg_keyvalue)
        {
            string str_sql;
            // The table and column names are placed in the SQL unquoted; only the key is numeric,
            // so "Delete from cstype where id=7" is the kind of text produced.
            str_sql = "Delete from " + arg_tablename + " where "+arg_colname+"=" + arg_keyvalue.ToString();
          return  op.ExecuteSql(str_sql);
        }
        //检查编号是否已使用
        public int IfUsedcs(string arg_csno)
        {
            int result = 0;
            string str_sql = "select count(id) cou from cs where csNum='" + SqlText(arg_csno) + "'";
            // The first cell holds the count, so a result above 0 means the number is already
            // taken.
            result = Int32.Parse(op.ReturnDataTable(str_sql).Rows[0][0].ToString());
            return result;
        }

        public int PublicIfUsedcs(string arg_str)
        {
            int result = 0;
            string str_sql = arg_str;
            // arg_str must be a full query whose first column of the first row parses as an Int32,
            // such as a count.
            result = Int32.Parse(op.ReturnDataTable(str_sql).Rows[0][0].ToString());
            return result;


        }
        public void PublicExecuteSql(string arg_sql)
        {
            op.ExecuteSql(arg_sql);
        }
        /// <summary>
        /// 通知内容
        /// </summary>
        public void SaveZhiDu(string arg_memo)
        {
            // The notice text is stored in setupQty of the hrsetup row whose setupmemo is
            // 'Notice'; if no such row exists, the update changes nothing.
            string str_sql = "update hrsetup set setupQty='" + SqlText(arg_memo) + "' where setupmemo='Notice'";
            op.ExecuteSql(str_sql);
        }
        public string GetZhiDu()
        {
            string strresult;
            string str_sql = "select setupQty from hrsetup where setupmemo='Notice'";
            // Rows[0] fails when the Notice row is missing.
            strresult = op.ReturnDataTable(str_sql).Rows[0][0].ToString();
            return strresult;
        }
        /// <summary>
        /// 保存聊天内容
        /// </summary>
        public void InsertTrend(string arg_tile, string arg_memo)
        {
            // Messages are saved under the signed-in user's id from Var.Userid.
            op.InsertTrend(Var.Userid, arg_tile, arg_memo);
        }

        public DataTable RetrieveTrend()
        {
            DataTable dt_temp;
            // Returns at most the 50 newest entries by id, leaving out the current user's own
            // messages and keeping only those whose Memo2 matches the label.
            string str_sql = "select top 50 * from trend where oId<>'" + Var.Userid.ToString() + "' and Memo2='正式服务器' order by id desc";
            dt_temp = op.ReturnDataTable(str_sql);
            return dt_temp;
        }
        public DataTable RetrieveUsers()
        {
            DataTable dt_temp;
            string str_sql = "select Username from users where memo3='正式服务器' ";
            dt_temp = op.ReturnDataTable(str_sql);
            return dt_temp;
        }
        public bool isExeist(string arg_clientno,string arg_ctype)
        {
            // Only clients with extra='T' are counted; the method returns true for any count other
            // than 0.
            string str = op.ReturnValue("select count(*) from clients where extra='T' and clientNo='" + SqlText(arg_clientno) + "' " );
            if (Int32.Parse(str) == 0)
            { return false; }
            else
            { return true; }
        }
    }
}
