/*
 * Builds, loads, saves and deletes customs export bills (a header table plus a detail table) and
 * borrow records, sending every query through a CallService instance. Each class first fills a
 * DataTable with its columns and then creates a new record as one prefilled row. SaveData later
 * turns the DataSet's tables into SQL through that service. Reads use the wv_ names and writes use
 * the wt_ tables. SaveData finds tables by position, so the DataSet must come from AddRow,
 * InsertRow or RetrieveRow. Several methods join two statements into one SQL string and run them
 * in a single call.
 */
using System;
using System.Data;
using GlobaVariable;
namespace customs_bll
{
    public class OparateExport
    {
        /// <summary>
        /// Each instance has its own CallService, which runs all SQL and supplies new ids, the
        /// server date and bill numbers.
        /// </summary>
        CallService Op = new CallService();

        /// <summary>
        /// Columns.Add throws DuplicateNameException on a repeated name, so call this only once on
        /// a given table.
        /// </summary>
        public   void IniExport(DataTable arg_table)
        {
            arg_table.Columns.Add("exportid", Type.GetType("System.Int64"));
            arg_table.Columns.Add("storeid", Type.GetType("System.String"));
            arg_table.Columns.Add("inputdate", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("itemnumber", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("csid", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("notes", Type.GetType("System.String"));
            arg_table.Columns.Add("actioncode", Type.GetType("System.String"));
            arg_table.Columns.Add("developalt", Type.GetType("System.String"));
            arg_table.Columns.Add("standardsign", Type.GetType("System.String"));
            arg_table.Columns.Add("mode", Type.GetType("System.String"));
            arg_table.Columns.Add("classcode", Type.GetType("System.String"));
            arg_table.Columns.Add("classname1", Type.GetType("System.String"));
            arg_table.Columns.Add("inputer", Type.GetType("System.String"));
            arg_table.Columns.Add("isnormal", Type.GetType("System.String"));
        }
        public   void IniExportdetail(DataTable arg_table)
        {
            arg_table.Columns.Add("exportdetailid", Type.GetType("System.Int64"));
            // exportid ties each detail row to its header row.
            arg_table.Columns.Add("exportid", Type.GetType("System.Int64"));
            arg_table.Columns.Add("storeid", Type.GetType("System.String"));
            arg_table.Columns.Add("itemuqantity", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("packagenumber", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("netweight", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("remark", Type.GetType("System.String"));
            arg_table.Columns.Add("unit1", Type.GetType("System.String"));
            arg_table.Columns.Add("unit2", Type.GetType("System.String"));
            arg_table.Columns.Add("itemname", Type.GetType("System.String"));
            arg_table.Columns.Add("itemmodel", Type.GetType("System.String"));
            arg_table.Columns.Add("isnormal", Type.GetType("System.String"));
        }
        /// <summary>
        /// The header table is added before the detail table so that SaveData's Tables[0] and
        /// Tables[1] match header and detail. The detail table starts empty.
        /// </summary>
        public DataSet AddRow()
        {
            Int64 tableid = 0;
            DateTime dt;


            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.DataTable dtMH_W = new System.Data.DataTable();
            System.Data.DataTable dtMH_R = new System.Data.DataTable();
            IniExport(dtMH_W);
            IniExportdetail(dtMH_R);
            ds.Tables.Add(dtMH_W);
            ds.Tables.Add(dtMH_R);
            DataRow row = dtMH_W.NewRow();

            // The key is fetched before the row is added, so the new row already holds the
            // exportid that SaveData passes as the key column.
            tableid = Op.GetTableId("wt_customs_export");
            
            dt = Op.GetServerDate();
            row["exportid"] = tableid;
            // inputdate is a DateTime column, so the date string is converted when assigned and
            // keeps only the date, at midnight.
            row["inputdate"] = dt.ToString("yyyy-MM-dd");
            row["inputer"] = GlobaVariable.Var.Username;
            row["csid"] = 1;
            row["storeid"] = "s";
            dtMH_W.Rows.Add(row);

            return ds;
        }

        public   System.Data.DataTable RetrieveList(string Arg_where)
        {
            string sql;
            // Arg_where is inserted as written after the csid test, so it must be empty or begin
            // with a clause such as " and mode='A'", which gives "... csid=@PARM3@  and mode='A'
            // order by exportid DESC".
            sql = "select * from wv_customs_export_w where csid=@PARM3@ " + Arg_where + " order by exportid DESC";
            return Op.ReturnDataTable(sql);
        }
        public   System.Data.DataSet RetrieveRow(Int64 Arg_exportID)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            string sql;

            // The header select comes first and the detail select follows, ordered by
            // exportdetailid. The returned tables then keep the header-then-detail order that
            // SaveData relies on.
            sql = "select * from wv_customs_export_w where exportid=" + Arg_exportID.ToString()+ " ";
            sql = sql + " select * from wv_customs_exportdetail_r where exportid=" + Arg_exportID.ToString() + " order by exportdetailid ASC";
            ds = Op.ReturnDataSet(sql);
            return ds;
        }
        public   int DelBill(Int64 arg_ExportID)
        {
            int rtn;
            // The header and its details are deleted in one executed string, and ExcStr's result
            // is returned as is.
            string sql1 = "delete from wt_customs_export where exportid = " + arg_ExportID.ToString();
            sql1 = sql1 + " delete from wt_customs_exportdetail where exportid = " + arg_ExportID.ToString();
            rtn = Op.ExcStr(sql1);

            return rtn;
        }
        public   int ClearDef(string arg_storetype,Int64 arg_csid)
        {
            int rtn;
            // A null arg_storetype is treated as an empty mode. Doubling the quotes keeps the
            // value inside the SQL literal.
            string sql = "update wt_customs_export set developalt = '0' where csid  = " + arg_csid.ToString() + " and mode = '" + (arg_storetype ?? "").Replace("'", "''") + "'";
            rtn = Op.ExcStr(sql);
            return rtn;
        }
        public   int Setdef(string arg_storetype, Int64 arg_csid, Int64 arg_Exportid)
        {
            int rtn;
            // The first statement sets every bill for this csid and mode to '1', and the second
            // sets all of them except arg_Exportid back to '0'. Example: bills 5, 6 and 7 with
            // Exportid 6 end as 0, 1, 0. If arg_Exportid is not in that group, all of them end at
            // '0'.
            string sql = "update wt_customs_export set developalt = '1' where csid  = " + arg_csid.ToString() + " and mode = '" + (arg_storetype ?? "").Replace("'", "''") + "'";
            sql = sql + " update wt_customs_export set developalt = '0' where exportid <> " + arg_Exportid.ToString() + " and csid  = " + arg_csid.ToString() + " and mode = '" + (arg_storetype ?? "").Replace("'", "''") + "'";
            rtn = Op.ExcStr(sql);
            return rtn;
        }
        public   int SaveData(DataSet Arg_Set)
        {
            string sql = "";
            int rtnint = 0;
            // The header SQL comes before the detail SQL in the string. If both are empty, nothing
            // runs and the method returns 0.
            sql = Op.SaveSql(Arg_Set.Tables[0], "wt_customs_export", "exportid");
            sql = sql + Op.SaveSql(Arg_Set.Tables[1], "wt_customs_exportdetail", "exportdetailid");
            if (sql.Length > 0)
            {
                try
                {
                    rtnint = Op.ExcStr(sql);
                    if (rtnint > 0)
                    {
                        // Pending changes are accepted only after a positive result. After 0 or a
                        // failure the rows stay pending for another save.
                        Arg_Set.AcceptChanges();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception turns into -1, so callers can tell a failure from 0, which
                    // means nothing was saved.
                    rtnint = -1;
                }
            }
            return rtnint;
        }
    }
    public class BorrowLogic
    {
        CallService Op=new CallService();

        /// <summary>
        /// inputdatetime, auditdate and auditdatetime are string columns, while inputdate is
        /// DateTime.
        /// </summary>
        public   void IniBorrow(DataTable arg_table)
        {
            arg_table.Columns.Add("borrowid", Type.GetType("System.Int64"));
            arg_table.Columns.Add("itemnumber", Type.GetType("System.Int64"));
            arg_table.Columns.Add("inputdatetime", Type.GetType("System.String"));
            arg_table.Columns.Add("storeid", Type.GetType("System.String"));
            arg_table.Columns.Add("inputdate", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("checkresult", Type.GetType("System.Int32"));
            arg_table.Columns.Add("quantity", Type.GetType("System.Int32"));
            arg_table.Columns.Add("proposer", Type.GetType("System.String"));
            arg_table.Columns.Add("inputer", Type.GetType("System.String"));
            arg_table.Columns.Add("auditer", Type.GetType("System.String"));
            arg_table.Columns.Add("auditdate", Type.GetType("System.String"));
            arg_table.Columns.Add("auditing", Type.GetType("System.String"));
            arg_table.Columns.Add("borrowno", Type.GetType("System.String"));
            arg_table.Columns.Add("auditdatetime", Type.GetType("System.String"));
            arg_table.Columns.Add("notes", Type.GetType("System.String"));
            arg_table.Columns.Add("state", Type.GetType("System.String"));
            arg_table.Columns.Add("cancellationsign", Type.GetType("System.String"));
            arg_table.Columns.Add("borrowstatus", Type.GetType("System.String"));
        }
        public  System.Data.DataSet InsertRow()
        {
            Int64 tableid=0;
            // One server date string fills both inputdatetime and inputdate. In inputdate it is
            // converted to a DateTime.
            string dt = Op.GetServerDate().ToString("yyyy-MM-dd");

            System.Data.DataSet ds=new System.Data.DataSet();
            System.Data.DataTable dtMH_W=new System.Data.DataTable();
            
            IniBorrow(dtMH_W);
                                    
            ds.Tables.Add(dtMH_W);
            
            DataRow row = dtMH_W.NewRow();
            tableid = Op.GetTableId("wt_customs_borrow");
            row["borrowid"] = tableid;
            row["storeid"] = "s";
            row["inputer"] = GlobaVariable.Var.Username;
            // A new record starts with borrowstatus "0", auditing "0", quantity 1 and state "新建".
            row["borrowstatus"] = "0";
            row["inputdatetime"] = dt;
            row["inputdate"] = dt;
            row["state"] = "新建";
            row["auditing"] = "0";
            row["quantity"] = 1;
            dtMH_W.Rows.Add(row);

            return ds;
        }
        public   System.Data.DataTable RetrieveRowList(string arg_where)
        {
            string sql;
            // The always-true '1' = '1' lets arg_where be empty or start with " and ...".
            sql = "select * from wv_customs_borrow where '1' = '1' " + arg_where + " order by borrowid DESC";
            
            return  Op.ReturnDataTable(sql);
        }
        public  System.Data.DataSet RetrieveRow(Int64 arg_Borrowid)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            string sql;

            sql = "select * from wv_customs_borrow where borrowid=" + arg_Borrowid.ToString();
            // A DataTable can belong to only one DataSet, so a copy is added. This avoids an
            // ArgumentException if the returned table already sits in another set.
            System.Data.DataTable dt=Op.ReturnDataTable(sql).Copy();
            ds.Tables.Add(dt);

            return ds;
        }
        public   void DelBill(Int64 arg_Borrowid)
        {
            // Rows with auditing '2' are left in place without notice, and nothing is returned to
            // tell the caller.
            string sql = "delete from wt_customs_borrow where (auditing<>'2' or auditing is null) and borrowid = " + arg_Borrowid.ToString();
            Op.ExecuteSql(sql);
        }
        public int SaveData(DataSet arg_set)
        {
            int rtn = 0;
            string strSql = "";
            // Only row 0 is checked. When its borrowno is DBNull or empty, it gets a number from
            // GetBillNo before the SQL is built. This throws if Tables[0] has no rows.
            string borrowno = arg_set.Tables[0].Rows[0]["borrowno"] != DBNull.Value ? arg_set.Tables[0].Rows[0]["borrowno"].ToString() : "";
            if (borrowno == "")
            {
                arg_set.Tables[0].Rows[0]["borrowno"] = Op.GetBillNo("CustomsBorrow" );
            }
            //更新wt
            strSql = Op.SaveSql(arg_set.Tables[0], "wt_customs_borrow", "borrowid");
            if (strSql.Length > 0)
            {
                rtn = Op.ExcStr(strSql);
            }
            return rtn;
        }
        public   int Ifexist(string arg_Borrowno)
        {

            int rtn = 0;
            string sql = "select count(borrowno) from wt_customs_borrow where borrowno = '" + (arg_Borrowno ?? "").Replace("'", "''") + "' ";
            // The count of rows with that number is parsed from the first cell, so 0 means the
            // number is unused.
            rtn = int.Parse(Op.ReturnDataTable(sql).Rows[0][0].ToString());
            return rtn;
        }
        public   string isAuditing(string arg_ID)
        {
            // isnull maps a NULL auditing to '9'. The borrowid is compared as a quoted string.
            return Op.ReturnValue("Select isnull(auditing,'9') from wt_customs_borrow where borrowid  = '" + (arg_ID ?? "").Replace("'", "''") + "' ");
        }
        public   int SetAuditing(string arg_ID, string arg_status)
        {
            string sql = "update wt_customs_borrow set auditing = '{1}' ,auditdate = getdate(), auditdatetime = getdate(),state='审核'  where borrowid = '{0}' ";
            // {0} takes the escaped id and {1} the escaped status. Both audit date columns come
            // from the server's getdate(), and state is set to "审核".
            sql = string.Format(sql, (arg_ID ?? "").Replace("'", "''"), (arg_status ?? "").Replace("'", "''"));  
            return Op.ExcStr(sql);
        }
    }
}
