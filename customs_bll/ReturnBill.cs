/*
 * Handles return bills as a header table customs_Return_M and a detail table customs_Return_D,
 * plus some count and flag lookups. InsertRow and RetrieveRow both give a DataSet with the header
 * at index 0 and the details at index 1. AddDetail fills that second table. SaveData depends on
 * this order when it numbers the bill, links the details to the header and builds save SQL for
 * both tables. All database access goes through one CallService made in the constructor.
 */
using System;
using GlobaVariable;
using System.Data;
using System.Data.SqlClient;

namespace customs_bll
{
    public class ReturnBill
    {
        private CallService Op;
        #region 初始化返修单表
        /// <summary>
        /// Header schema for a new bill, which SaveData later passes to SaveSql as
        /// customs_Return_M.
        /// </summary>
        public void IniReturn_M(DataTable arg_table)
        {
            arg_table.Columns.Add("Return_MID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("TableID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("RDate", System.Type.GetType("System.String"));
            arg_table.Columns.Add("Status", System.Type.GetType("System.String"));
            arg_table.Columns.Add("MDate", System.Type.GetType("System.DateTime"));
            arg_table.Columns.Add("CustomsBill", System.Type.GetType("System.Double"));
            arg_table.Columns.Add("No", System.Type.GetType("System.Double"));
            arg_table.Columns.Add("BeginTime", System.Type.GetType("System.String"));
            arg_table.Columns.Add("Adder",System.Type.GetType("System.String"));
            arg_table.Columns.Add("VenpackageDate", System.Type.GetType("System.String"));
            arg_table.Columns.Add("InbondPackageNo", System.Type.GetType("System.String"));
            arg_table.Columns.Add("Remark", System.Type.GetType("System.String"));
            arg_table.Columns.Add("BillNo", System.Type.GetType("System.String"));
            arg_table.Columns.Add("reservation2", System.Type.GetType("System.String"));
            arg_table.Columns.Add("EndTime", System.Type.GetType("System.String"));
            arg_table.Columns.Add("Inaudit", System.Type.GetType("System.String"));
            arg_table.Columns.Add("Auditor", System.Type.GetType("System.String"));
            arg_table.Columns.Add("sl_totalUpdate", System.Type.GetType("System.String"));
        }
        #endregion
        #region 初始化返修单表
        /// <summary>
        /// Detail schema. Return_MID and TableID both link a line to its header, and opd_gNo is the
        /// key AddDetail uses to skip repeats.
        /// </summary>
        public void IniReturn_D(DataTable arg_table)
        {
            arg_table.Columns.Add("Return_GID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("Return_MID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("TableID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("opd_gNo", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("Status", System.Type.GetType("System.String"));
            arg_table.Columns.Add("No", System.Type.GetType("System.Double"));
            arg_table.Columns.Add("Upper_Bound", System.Type.GetType("System.Double"));
            arg_table.Columns.Add("Qty", System.Type.GetType("System.Double"));
            arg_table.Columns.Add("Unit", System.Type.GetType("System.String"));
            arg_table.Columns.Add("reservation1", System.Type.GetType("System.String"));
            arg_table.Columns.Add("Remark", System.Type.GetType("System.String"));
        }
        #endregion
        #region 新增一条初始化数据
        /// <summary>
        /// 新增一张单
        /// </summary>
        /// <returns>所有字段初始化的新的DataSet</returns>
        public DataSet InsertRow()
        {
            //新起的自动生成的账本表Head字段
            Int64 lastTableId;
            // Uses server time, and the same string fills both RDate and MDate.
            string dateTime = (Op.GetServerDate().ToString("yyyy-MM-dd HH:mm:ss"));

            DataSet ds_Result = new DataSet();
            DataTable Return_M = new DataTable();
            DataTable Return_D = new DataTable();

            IniReturn_M(Return_M);
            IniReturn_D(Return_D);
            ds_Result.Tables.Add(Return_M);
            ds_Result.Tables.Add(Return_D);

            DataRow dr_NewRow_M = Return_M.NewRow();
            // One id from GetTableId serves as both Return_MID and TableID, so the two start
            // equal.
            lastTableId = Op.GetTableId("customs_Return_M");
            dr_NewRow_M["Remark"] = "New";
            dr_NewRow_M["No"] = 1;
            dr_NewRow_M["Return_MID"] = lastTableId;
            dr_NewRow_M["TableID"] = lastTableId;
            dr_NewRow_M["Status"] = "0";
            dr_NewRow_M["Adder"] = GlobaVariable.Var.Username;
            dr_NewRow_M["RDate"] = dateTime;
            dr_NewRow_M["MDate"] = dateTime;
            dr_NewRow_M["Inaudit"] = "0";
            dr_NewRow_M["sl_totalUpdate"] = "0";

            // Only the header gets a row; the detail table stays empty until AddDetail fills it.
            Return_M.Rows.Add(dr_NewRow_M);        

            return ds_Result;
        }
        #endregion
        #region 获得单子列表
        public DataTable RetrieveRowList(string arg_where)
        {
            // Newest bills come first. arg_where must be empty or start with AND.
            string sql = "select * from RoutineAid.customs_Return_M where 1=1 " + arg_where + " order by Return_MID desc";
            return Op.ReturnDataTable(sql);
        }
        #endregion
        #region 根据流水单号，返回原始单具体信息
        /// <summary>
        /// 根据流水单号，返回原始单具体信息
        /// </summary>
        public DataSet RetrieveRow(Int64 arg_Return_MID)
        {
            string sqlHead = "select * from RoutineAid.customs_Return_M where Return_MID = " + arg_Return_MID.ToString();
            // Details are found through the header's TableID by a subquery and joined to
            // customs.co_Goods on opd_gNo = g_Gnum. If no header matches, the subquery gives null
            // and no details return.
            string sqlBody = "select * from RoutineAid.customs_Return_D as t1 left join  customs.co_Goods as t2 on t1.opd_gNo = t2.g_Gnum  where TableID = (select TableID from RoutineAid.customs_Return_M where Return_MID = " + arg_Return_MID.ToString() + ")";
            
            DataSet ds_Result = new DataSet();

            // Copy yields tables that belong to no DataSet, as Tables.Add requires.
            DataTable head = Op.ReturnDataTable(sqlHead).Copy();
            DataTable body = Op.ReturnDataTable(sqlBody).Copy();
            head.TableName = "customs_Return_M";
            body.TableName = "customs_Return_D";

            //添加表
            ds_Result.Tables.Add(head);
            ds_Result.Tables.Add(body);

            return ds_Result;
        }
        #endregion

        #region 添加明细信息
        /// <summary>
        /// Copies each source row unless arg_table already holds its opd_gNo, so the same goods are
        /// added only once. The return value is the total row count, not the number added: three
        /// new rows on a table of two gives 5.
        /// </summary>
        public int AddDetail(DataTable arg_table, Int64 arg_Return_Mid, DataRow[] arg_row)
        {
            DataRow[] rows = null;
            DataRow row = null;
            foreach (DataRow dr in arg_row)
            {
                // The filter is opd_gNo=<value> with no quotes, so the value must be numeric text;
                // an empty value makes the expression invalid and throws.
                rows = arg_table.Select("opd_gNo=" + dr["opd_gNo"].ToString());
                if (rows.Length == 0)
                {
                    row = arg_table.NewRow();
                    row["Return_MID"] = arg_Return_Mid;
                    // Each new line draws a fresh Return_GID, and the source rows must carry
                    // g_cusno, upper_bound and g_qty.
                    row["Return_GID"] = Op.GetTableId("customs_Return_D");
                    row["Unit"] = dr["Unit"];
                    row["reservation1"] = dr["g_cusno"];
                    row["Remark"] = dr["Remark"];
                    row["No"] = dr["No"];
                    row["Upper_Bound"] = dr["upper_bound"];
                    row["Qty"] = dr["g_qty"];
                    row["opd_gNo"] = dr["opd_gNo"];
                    row["Status"] = "0";
                    arg_table.Rows.Add(row);
                }
            }
            return arg_table.Rows.Count;
        }
        #endregion
        #region 删除单子
        public void DelBill(Int64 arg_customid)
        {
            string SQL_D;
            string SQL_H = "delete from RoutineAid.customs_Return_M where Return_MID = " + arg_customid.ToString();
            string SQL_B = "delete from RoutineAid.customs_Return_D where Return_MID = " + arg_customid.ToString() + "";
            // Header and details are both removed by Return_MID in one semicolon-joined batch.
            SQL_D = SQL_H + ";" + SQL_B;
            Op.ExecuteSql(SQL_D);
        }  
        #endregion
        #region 保存数据
        /// <summary>
        /// 保存数据(原始单子)
        /// </summary>
        /// <param name="arg_set">数据集</param>
        /// <returns>返回受影响的记录行数</returns>
        public int SaveData(DataSet arg_set)
        {
            int intResult = 0;
            string SqlStr = "";
            //----单据编号生成
            string billno;
            // Row 0 of table 0 is the header. A null or empty BillNo gets a new number from
            // GetBillNo("DM"), and an existing number is kept on later saves.
            billno = arg_set.Tables[0].Rows[0]["BillNo"] != System.DBNull.Value ? arg_set.Tables[0].Rows[0]["BillNo"].ToString() : "";
            if (billno == "")
            {
                arg_set.Tables[0].Rows[0]["BillNo"] = Op.GetBillNo("DM");
            }
            //明细随表头ID(TableID)
            foreach (DataRow dr in arg_set.Tables[1].Select("", "", DataViewRowState.Added))
            {
                dr["TableID"] = arg_set.Tables[0].Rows[0]["TableID"];
            }
            // Header SQL comes first, then detail SQL, run in one ExcStr call. No exception is
            // caught here and AcceptChanges is not called, so the rows keep their pending state.
            SqlStr = Op.SaveSql(arg_set.Tables[0], "customs_Return_M", "Return_MID");
            SqlStr += Op.SaveSql(arg_set.Tables[1], "customs_Return_D","Return_GID");
            if (SqlStr.Length > 0)
            {
                intResult = Op.ExcStr(SqlStr);
            }
            return intResult;
        }
        #endregion
        #region 判断是否已存在
        /// <summary>
        /// 判断是否已存在
        /// </summary>
        public int Ifexist(string arg_g_name)
        {
            int Count = 0;
            // Counts rows matching g_name, with quotes doubled and null treated as empty; 0 means
            // none.
            string sql = "select count(TableID) from  VIEW_PROUCEDUREHEAD where g_name = '" + (arg_g_name ?? "").Replace("'", "''") + "'";
            Count = int.Parse(Op.ReturnDataTable(sql).Rows[0][0].ToString());
            return Count;
        }
        #endregion
        #region  查找是否仍有已审核，但未复核的借用单明细
        /// <summary>
        /// 查找是否仍有已审核，但未复核的借用单明细
        /// </summary>
        /// <param name="arg_BorrowID">借用单ID</param>
        /// <returns>明细个数</returns>
        public int CanIfDeleRowList(Int64 arg_BorrowID)
        {
            DataTable dt;
            // Counts the borrow detail rows whose Status is anything other than 2.
            string strSql = "select count(1) as TotalCount from VIEW_BorrowDetail where Status !='2' and BorrowID =" + arg_BorrowID.ToString() + "";
            dt = Op.ReturnDataTable(strSql);
            return int.Parse(dt.Rows[0]["TotalCount"].ToString());
        }
        #endregion

        #region 还存在的余量
        /// <summary>
        /// 还存在的余量
        /// </summary>
        /// <param name="arg_TableID">表ID</param>
        /// <returns>datatable</returns>
        public DataTable Still_Amt(Int64 arg_TableID)
        {
            // IsNull turns an empty sum into 0, and the aggregate always returns one TotalAmt row.
            string sql = "select IsNull(sum(Upper_Bound),0) as TotalAmt from customs_Return_D where TableID =" + arg_TableID.ToString() + " and Status=0";
            return Op.ReturnDataTable(sql);
        }
        #endregion
        #region 判断是单子是否复核
        /// <summary>
        /// 判断是单子是否复核
        /// </summary>
        /// <param name="arg_ID">表头ID</param>
        public string isAuditing(string arg_ID)
        {
            // Returns the header's Inaudit text, which InsertRow sets to 0.
            return Op.ReturnValue("Select Inaudit from customs_Return_M where TableID='" + (arg_ID ?? "").Replace("'", "''") + "'");
        }
        #endregion

        #region 修改复核标记
        /// <summary>
        /// 修改复核标记
        /// </summary>
        /// <param name="arg_ID">表头ID</param>
        /// <param name="arg_status">0：取消复核  1：复核</param>
        /// <returns></returns>
        public int SetAuditing(string arg_ID,string arg_status)
        {
            string sql;
            // {0} is the header TableId and {1} the new flag. Both are quote-doubled before
            // formatting, and the ExcStr result is returned as is.
            sql = "UPDATE [RoutineAid].[customs_Return_M] SET [Inaudit]='{1}' WHERE TableId= '{0}' ";
            sql = string.Format(sql, (arg_ID ?? "").Replace("'", "''"), (arg_status ?? "").Replace("'", "''"));

            return Op.ExcStr(sql);
        }
        #endregion


        public ReturnBill()
        {
            Op = new CallService();
        }
    }
}
