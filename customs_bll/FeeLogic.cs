/*
 * Reads, builds and saves fee bills made of one header row in BBT_FeePayment and detail lines in
 * BBT_FeePayment_detail, both linked to a customs record through Customsid and Fee_mid. Every
 * database call goes through the CallService held in Op, which assigns ids, issues bill numbers,
 * returns tables and runs SQL. New headers and lines are built in memory with ids from GetTableId
 * and are written only when SaveData or SaveFeeData turns both tables into SQL and runs them
 * together. Rows are never physically removed: deletion sets Invalid to '*', and almost every
 * query filters those rows out.
 */
using System;
using System.Data;
using System.Text;

namespace customs_bll
{
    public class FeeLogic
    {
        /// <summary>
        /// The one data-access object for this instance; every method below reads and writes
        /// through it, so its connection and id sources are shared by all of them.
        /// </summary>
        private CallService Op;

        public FeeLogic()
        {
            Op = new CallService();
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null stays null, which string.Format and concatenation turn into an
        /// empty literal.
        /// </summary>
        private static string SqlText(string arg_value)
        {
            return arg_value == null ? null : arg_value.Replace("'", "''");
        }

        /// <summary>
        /// Passes only whole numbers into SQL: "42" gives "42", while null, "" or "12a" give NULL,
        /// so a filter such as fee_mid=NULL matches no row and the count queries below return 0.
        /// </summary>
        private static string SqlNumber(string arg_value)
        {
            long vt;
            return long.TryParse(arg_value, out vt) ? vt.ToString() : "NULL";
        }

        //插入一行記錄
        public DataSet InsertRow(string arg_type)
        {
            long vt_id;
            // The server's date, not the client clock, is stored as yyyy/MM/dd text in both the
            // create and last-modify columns.
            string vt_Servdate = Op.GetServerDate().ToString("yyyy/MM/dd");
            StringBuilder sb = new StringBuilder();
            sb.Append(" select * from BBT_FeePayment where Invalid='N' ");
            sb.Append(" and Financial_no='-1' ");
            // The query supplies the column layout for NewRow; the row built below is added in
            // memory only, beside any rows the query matched, and nothing is saved here.
            DataSet vt2 = Op.ReturnDataSet(sb.ToString());
            DataRow dr = vt2.Tables[0].NewRow();
            // One id from GetTableId fills both Financial_mid and Fee_mid, so the header's key and
            // its link to detail lines start out equal.
            vt_id = Op.GetTableId("BBT_FeePayment");
            dr["Financial_mid"] = vt_id;
            dr["Fee_mid"] = vt_id;
            dr["Type"] = arg_type;
            dr["Invalid"] = "N";
            dr["Createby"] = GlobaVariable.Var.Username;
            dr["Createdate"] = vt_Servdate;
            dr["Lastmodifydate"] = vt_Servdate;
            dr["Pay_type"] = "N";
            dr["Pay_status"] = "1";
            vt2.Tables[0].Rows.Add(dr);
            return vt2;
        }

        //查詢
        public DataTable RetrieveRowList(string arg_type, string arg_where)
        {
            string strFormat = "select BBT_FeePayment.*,BBT_ForeignBill.Pack_no," + 
                " BBT_ForeignBill.Weight,BBT_ForeignBill.TaxType,BBT_ForeignBill.TaxType2," +
                " BBT_ForeignBill.TaxType3 from BBT_FeePayment " +
                " left join BBT_ForeignBill on BBT_ForeignBill.Customsid=BBT_FeePayment.customsid " +
                " where BBT_FeePayment.invalid<>'*' and BBT_FeePayment.type='{0}' {1}";
            // arg_type is quoted, while arg_where is appended as it stands, so the caller must
            // pass complete SQL beginning with a connector such as " and ...".
            string strSQL = string.Format(strFormat, SqlText(arg_type), arg_where);

            return Op.ReturnDataTable(strSQL);
        }

        //根據customs_ID查找出此客戶所有的應收付費用
        public DataSet RetrieveRow(long arg_customid)
        {
            StringBuilder sb = new StringBuilder();
            // The customs id appears twice, in the join and in the WHERE clause; only customs
            // records with status 'N' and fee rows not voided are returned, grouped by fee type
            // and then broker name.
            sb.Append(@" select bb.customs_no,bb.customsid,bb.Ori_no,bb.Sail_date,bb.Broker_id,Ba.Company_Name  as Broker_Name,
                                bb.BE_Code,bb.pack_no,bb.weight,bb.cabin_class,bb.Packlist_flag,bb.Decltype,bb.TaxType,bb.TaxType2,
                                bb.TaxType3,bb.Entry_date, bf.Fee_mid, bf.Type, bf.Pay_type, bf.Financial_no,bf.Customs_deta_rate,
                                bf.Status, bf.Pay_status, bf.Lastmodifydate,bc.S_Tax_No as OwnerCode,bc.S_Full_Name as OwnerName
                                from BBT_ForeignBill bb 
                                inner join BBT_FeePayment bf on bb.customsid=bf.customsid  and bb.customsid= " + arg_customid.ToString());
            sb.Append( " left join broker ba on bb.Broker_id=ba.broker_mid left join BBT_Customer bc on bb.owner_id=bc.PSTemplate_ID and bc.Invalid ='N'   where  bb.status ='N' and bf.invalid <>'*' and bf.customsid= " + arg_customid.ToString() + "  order by bf.type,ba.company_name");
            DataSet vt = Op.ReturnDataSet(sb.ToString());
            return vt;
        }

        //新增明細
        public int AddDetail(DataTable arg_table, long arg_financial_mid, DataRow[] arg_row)
        {
            DataRow[] dr = null;
            DataRow vt_NewRow = null;
            // A selected row is copied only when no row in arg_table already has the same fee_name
            // and Fee_type, so calling twice with the same selection adds nothing the second time.
            foreach (DataRow dr1 in arg_row)
            {
                dr = arg_table.Select("fee_name='" + dr1["fee_name"].ToString().Replace("'", "''") + "' and Fee_type='" + dr1["Fee_type"].ToString().Replace("'", "''") + "'");
                if (dr.Length == 0)
                {
                    vt_NewRow = arg_table.NewRow();
                    vt_NewRow["Financial_mid"] = arg_financial_mid;
                    vt_NewRow["fee_name"] = dr1["fee_name"];
                    vt_NewRow["Fee_mid"] = arg_financial_mid;
                    // Each copied line gets a fresh Fee_did, and Fee_mid and Financial_mid both
                    // take the header id passed in.
                    vt_NewRow["Fee_did"] = Op.GetTableId("BBT_FeePayment_detail");
                    vt_NewRow["Currency"] = dr1["Currency"];
                    vt_NewRow["Exchange_rate"] = dr1["Exchange_rate"];
                    vt_NewRow["Fee_rate"] = dr1["Fee_rate"];
                    vt_NewRow["Amount"] = dr1["Amount"];
                    vt_NewRow["Total"] = dr1["Total"];
                    vt_NewRow["Locked_Fee"] = dr1["Locked_Fee"];
                    vt_NewRow["Fee_type"] = dr1["Fee_type"];
                    vt_NewRow["Fee_code"] = dr1["Fee_code"];
                    vt_NewRow["Invalid"] = "N";
                    arg_table.Rows.Add(vt_NewRow);
                }
            }
            // Returns the table's total row count, not the number added: with 3 existing rows and
            // 2 selected, one a duplicate, the result is 4.
            return arg_table.Rows.Count;
        }

        //增加固定項目費用
        public int AddTabDetail(DataTable arg_table, long arg_financial_mid, DataRow[] arg_row)
        {
            DataRow[] dr = null;
            DataRow vt_NewRow = null;
            foreach (DataRow dr1 in arg_row)
            {
                // Same duplicate check as AddDetail; this version copies the same columns except
                // Fee_rate.
                dr = arg_table.Select("fee_name='" + dr1["fee_name"].ToString().Replace("'", "''") + "' and Fee_type='" + dr1["Fee_type"].ToString().Replace("'", "''") + "'");
                if (dr.Length == 0)
                {
                    vt_NewRow = arg_table.NewRow();
                    vt_NewRow["Financial_mid"] = arg_financial_mid;
                    vt_NewRow["fee_name"] = dr1["fee_name"];
                    vt_NewRow["Fee_mid"] = arg_financial_mid;
                    vt_NewRow["Fee_did"] = Op.GetTableId("BBT_FeePayment_detail");
                    vt_NewRow["Currency"] = dr1["Currency"];
                    vt_NewRow["Amount"] = dr1["Amount"];
                    vt_NewRow["Total"] = dr1["Total"];
                    vt_NewRow["Locked_Fee"] = dr1["Locked_Fee"];
                    vt_NewRow["Exchange_rate"] = dr1["Exchange_rate"];
                    vt_NewRow["Fee_type"] = dr1["Fee_type"];
                    vt_NewRow["Fee_code"] = dr1["Fee_code"];
                    vt_NewRow["Invalid"] = "N";
                    arg_table.Rows.Add(vt_NewRow);
                }
            }
            return arg_table.Rows.Count;
        }

        //刪除整張帳單
        public void DelBill(long arg_customid)
        {
            string vt;
            // Soft delete: the header and its lines are marked '*' in one batch. The detail update
            // finds its lines through a subquery that does not filter on Invalid, so it still
            // matches after the header update runs first.
            string vt1 = "update BBT_FeePayment set Invalid='*' where Customsid=" + arg_customid.ToString();
            string vt2 = "update BBT_FeePayment_detail set invalid='*' where fee_mid in (select fee_mid from BBT_FeePayment where customsid=" +
                arg_customid.ToString() + ")";
            vt = vt1 + " " + vt2;
            Op.ExecuteSql(vt);
        }

        //刪除一行
        public void DeleFeeRowList(long arg_fee_mid)
        {
            string vt;
            // Same soft delete as DelBill, but for a single header chosen by fee_mid instead of
            // every header of a customs record.
            string vt1 = "update BBT_FeePayment set Invalid='*' where fee_mid=" + arg_fee_mid.ToString();
            string vt2 = "update BBT_FeePayment_detail set invalid='*' where fee_mid in (select fee_mid from BBT_FeePayment where Fee_mid=" +
                arg_fee_mid.ToString() + ")";
            vt = vt1 + " " + vt2;
            Op.ExecuteSql(vt);
        }

        //保存主表
        public int SaveData(DataSet arg_set, string arg_type)
        {
            int vt = 0;
            string vt1 = "";
            // Only the first header row is checked and numbered; a missing or empty Financial_no
            // gets a new bill number, and an existing one is kept on later saves.
            string vt2 = (arg_set.Tables[0].Rows[0]["Financial_no"] != DBNull.Value)
                             ? arg_set.Tables[0].Rows[0]["Financial_no"].ToString()
                             : "";
            if (vt2 == "")
            {
                // Type "Y" draws from the SYS_SR_BILL_NO sequence; every other value, including
                // null, draws from SYS_PF_BILL_NO.
                if (arg_type == "Y")
                {
                    arg_set.Tables[0].Rows[0]["Financial_no"] = Op.GetBillNo("SYS_SR_BILL_NO");
                }
                else
                {
                    arg_set.Tables[0].Rows[0]["Financial_no"] = Op.GetBillNo("SYS_PF_BILL_NO");
                }
            }
            // Tables[0] must hold header rows and Tables[1] detail lines, the order TabRetrieveRow
            // returns; the SQL for both is joined and run as one batch.
            vt1 = Op.SaveSql(arg_set.Tables[0], "BBT_FeePayment", "Financial_mid");
            vt1 += Op.SaveSql(arg_set.Tables[1], "BBT_FeePayment_detail", "Fee_did");

            // When SaveSql produces no SQL the database is not called and 0 is returned; otherwise
            // the result is whatever ExcStr returns.
            if (vt1.Length > 0)
            {
                vt = Op.ExcStr(vt1);
            }

            return vt;
        }

        //是否存在
        public int isExists(string arg_financial_no)
        {
            int vt = 0;
            // Counts non-voided bills with this number whose pay_status is not '2'; a result above
            // 0 means such a bill is on file.
            string vt1 = "select count(*) from BBT_FeePayment where financial_no='" + SqlText(arg_financial_no) +
                         "' and invalid<>'*' and pay_status<>'2'";
            vt = int.Parse(Op.ReturnDataTable(vt1).Rows[0][0].ToString());
            return vt;
        }

        //查詢一行詳細資料——maintab
        /// <param name="arg_fee_mid">父對象</param>
        public DataSet FeeRetrieveRow(long arg_fee_mid, string arg_feetype)
        {
            string vt1, vt2;
            DataSet vt3;
            DataTable vt_Ds;
            DataTable vt_Dt;
            // Rows with fee_mid 0 are excluded, and only lines of the requested fee type are
            // returned.
            vt1 = " select * from BBT_FeePayment_detail where fee_mid<>0 and  invalid<>'*' and fee_mid=" + arg_fee_mid.ToString() +
                  " and fee_type='" + SqlText(arg_feetype) + "'";
            // The header query adds a constant dse column of 1 and a blank Financial_no in place
            // of the stored one.
            vt2 = "select 1 dse,'' Financial_no,Financial_mid, Type,Pay_type,Customsid,Customs_deta_rate,Pay_status,source_type, " +
                  "COD_Postage,COD_Commission,COD_Fees,COD_Risk_Amt,Toll,Entry_port,Payvouche_no   from BBT_FeePayment where Financial_mid=" +
                arg_fee_mid.ToString() + " and invalid<>'*'";

            vt3 = new DataSet();
            // Copies are added because a DataTable can belong to only one DataSet at a time, and
            // the returned tables may already belong to one.
            vt_Ds = Op.ReturnDataTable(vt1).Copy();
            vt_Dt = Op.ReturnDataTable(vt2).Copy();
            vt_Ds.TableName = "detail";
            vt_Dt.TableName = "main";
            vt3.Tables.Add(vt_Ds);
            vt3.Tables.Add(vt_Dt);
            return vt3;
        }

        //新增一行詳細資料——maintab
        /// <param name="arg_customid">父對象</param>
        /// <param name="arg_feetype">Y:應收，N:應付</param>
        public DataSet FeeInsertRow(long arg_customid, string arg_feetype)
        {
            StringBuilder vt2 = new StringBuilder();
            string vt_Servdate = Op.GetServerDate().ToString("yyyy/MM/dd");

            //頭文件
            vt2.Append(@" select a.customs_no, a.declaration_no, a.pack_no, a.justice_no, a.weight,a.tax_rate, a.tax,
                a.Entry_port,a.Entry_port2, a.customs_deta_rate,a.sail_date, a.ratify_no,bb.id_number,comp_id, bb.ship_name,b.Company_Name as owner_name, a.* ,
                '' Source_type,'N' Pay_type,0 fee_cost,0 fee_rate,0 amount,'' Financial_no,0 Financial_mid ");
            // The filter customsid=-1 is used to obtain the column set of the bill query joined
            // with booker and broker data, plus the constant columns added above, as the shape for
            // a new row.
            vt2.Append(@" from bbt_foreignbill a left join BBT_Booker bb on a.Owner_id=Booker_mid left join BBT_Broker b on a.Owner_id=b.Broker_mid 
                where a.customsid=-1");

            DataSet vt3 = Op.ReturnDataSet(vt2.ToString());
            DataRow vt4 = vt3.Tables[0].NewRow();
            vt4["Customsid"] = arg_customid;
            // The chained assignment stores one new id in both Financial_mid and Fee_mid, as
            // InsertRow does.
            vt4["Financial_mid"] = vt4["Fee_mid"] = Op.GetTableId("BBT_FeePayment");
            vt4["Type"] = arg_feetype;
            vt4["Invalid"] = "N";
            vt4["Createby"] = GlobaVariable.Var.Username;
            vt4["Createdate"] = vt_Servdate;
            vt4["Lastmodifydate"] = vt_Servdate;
            vt4["Status"] = "1";
            // The exchange rate starts at 1 and Status at "1"; nothing is written to the database
            // until SaveFeeData runs.
            vt4["Customs_deta_rate"] = 1;

            vt3.Tables[0].Rows.Add(vt4);
            return vt3;
        }

        //保存主表
        public int SaveFeeData(DataSet arg_set)
        {
            int vt = 0;
            StringBuilder vt1 = new StringBuilder();
            // Works like SaveData, but source_type rather than the bill type picks the number
            // sequence: "Y" uses SYS_SRF_BILL_NO and anything else uses SYS_PFF_BILL_NO.
            string vt2 = (arg_set.Tables[0].Rows[0]["source_type"] != DBNull.Value)
                             ? arg_set.Tables[0].Rows[0]["source_type"].ToString()
                             : "";
            string vt3 = (arg_set.Tables[0].Rows[0]["financial_no"] != DBNull.Value)
                             ? arg_set.Tables[0].Rows[0]["financial_no"].ToString()
                             : "";
            if (vt3 == "")
            {
                if (vt2 == "Y")
                {
                    arg_set.Tables[0].Rows[0]["financial_no"] = Op.GetBillNo("SYS_SRF_BILL_NO");
                }
                else
                {
                    arg_set.Tables[0].Rows[0]["financial_no"] = Op.GetBillNo("SYS_PFF_BILL_NO");
                }
            }


            vt1.Append(Op.SaveSql(arg_set.Tables[0], "BBT_FeePayment", "Financial_mid"));
            vt1.Append(Op.SaveSql(arg_set.Tables[1], "BBT_FeePayment_detail", "Fee_did"));


            if (vt1.Length > 0)
            {
                vt = Op.ExcStr(vt1.ToString());
            }
            return vt;
        }

        //查詢帳單——maintab
        /// <param name="arg_customid">父對象</param>
        /// <param name="arg_feetype">Y:應收，N:應付</param>
        public DataSet TabRetrieveRow(long arg_customid, string arg_feetype)
        {
            StringBuilder vt1 = new StringBuilder();
            // Two SELECT statements in one batch give a DataSet whose first table holds headers
            // and whose second holds their lines, the order the save methods read by index.
            vt1.Append(@" select * from BBT_FeePayment where customsid=" +
                arg_customid.ToString() + " and type='" + SqlText(arg_feetype) + "' and invalid<>'*'");
            vt1.Append(@" select * from BBT_FeePayment_detail where invalid<>'*' and fee_mid 
                in (select fee_mid from BBT_FeePayment where customsid=" +
                arg_customid.ToString() + " and type='" + SqlText(arg_feetype) + "' and invalid<>'*')");

            return Op.ReturnDataSet(vt1.ToString());
        }

        //查詢貨主帳單
        public DataSet OwnerRetrieveRow(long arg_customid, string arg_feetype)
        {
            string vt1, vt2;
            DataSet vt3;
            DataTable vt_Ds;
            DataTable vt_Dt;
            // Only bills created by the current user, per GlobaVariable.Var.Username, are
            // returned, and detail lines with a Total of 0 are left out.
            vt1 = " select * from BBT_FeePayment where  invalid<>'*' and customsid=" + arg_customid.ToString() +
                  " and type='" + SqlText(arg_feetype) + "' and Createby='" + SqlText(GlobaVariable.Var.Username) + "'";
            vt2 = " select b.* from BBT_FeePayment a " +
                "join BBT_FeePayment_detail b on a.fee_mid=b.fee_mid where a.invalid<>'*' and b.invalid<>'*' " +
                "and a.customsid=" + arg_customid.ToString() + " and a.type='" + SqlText(arg_feetype) +
                "' and b.Total<>0 and a.Createby='" + SqlText(GlobaVariable.Var.Username) + "'";
            // The header query fills the first table and the line query the second, with the table
            // names set as shown.
            vt3 = new DataSet();
            vt_Ds = Op.ReturnDataTable(vt1).Copy();
            vt_Dt = Op.ReturnDataTable(vt2).Copy();
            vt_Ds.TableName = "detail";
            vt_Dt.TableName = "main";
            vt3.Tables.Add(vt_Ds);
            vt3.Tables.Add(vt_Dt);
            return vt3;
        }
        /// <summary>
        /// 多幣調關稅見相關稅見
        /// </summary>
        public void GetCsFee(DataTable arg_fee, string arg_feetype, string csfeetype, long arg_fee_mid)
        {
            DataRow vt_Dr = null;
            string vt = @" select * from BBT_FeePayment_Detail where fee_type='{0}' and locked_fee<>1 and not 
                fee_code in  ({1})and fee_code in(select fee_code from feemap where Fee_type='Custom') and fee_mid={2}";
            // csfeetype is placed inside NOT IN ( ) as it stands, so it must already be a SQL list
            // such as 'A','B'; fee codes must also appear in feemap with type Custom and not be
            // locked.
            vt = string.Format(vt, SqlText(arg_feetype), csfeetype, arg_fee_mid);
            DataTable vt1 = Op.ReturnDataTable(vt);
            // Every row already in arg_fee is marked Invalid "Y" before the new lines are
            // appended, so the appended lines, with Invalid "N", are the only ones left unmarked.
            foreach (DataRow dr in arg_fee.Rows)
            {
                dr["Invalid"] = "Y";
            }
            // The filter changes only what the default view shows; rows stay in the table, and the
            // table needs a state_flag column or setting the filter throws.
            arg_fee.DefaultView.RowFilter = "state_flag='Y'";
            foreach (DataRow dr1 in vt1.Rows)
            {
                vt_Dr = arg_fee.NewRow();
                vt_Dr["Fee_did"] = Op.GetTableId("BBT_FeePayment_Detail");
                vt_Dr["Fee_mid"] = arg_fee_mid;
                vt_Dr["Financial_mid"] = arg_fee_mid;
                vt_Dr["fee_name"] = dr1["fee_name"];
                vt_Dr["fee_code"] = dr1["fee_code"];
                vt_Dr["currency"] = dr1["currency"];
                vt_Dr["amount"] = dr1["amount"];
                // Copied lines take exchange rate 1 and a total equal to the amount, e.g. an
                // amount of 250 gives a total of 250, and are tagged fee_menu "csfee" and fee_type
                // "fee".
                vt_Dr["Exchange_rate"] = 1;
                vt_Dr["total"] = dr1["amount"];
                vt_Dr["fee_menu"] = "csfee";
                vt_Dr["invalid"] = "N";
                vt_Dr["fee_type"] = "fee";

                arg_fee.Rows.Add(vt_Dr);
            }
        }

        //Get每個費用的金額,費用碼
        public DataTable GetCustomPayFee(long arg_customsid)
        {
            // Rows are read in orderid order; the changes made below stay in this in-memory table
            // and are not saved.
            DataTable vt = Op.ReturnDataTable(" select * from bbt_feepayment where invalid <>'*' and fee_menu in('n','y') and customsid="
                                              + arg_customsid.ToString() + " order by orderid");
            string vt_FeeCode;
            DataRow[] vt_Dr;
            foreach (DataRow dr in vt.Rows)
            {
                vt_FeeCode = dr["fee_code"].ToString();
                // A code matches only when the shared fee table has it with Fee_type 'Y'; a match
                // gets exchange rate 1 and the default amount from GetFeeAmt, and no match clears
                // Fee_code and sets Fee_rate to 0.
                vt_Dr = GlobaVariable.Var.Feetable.Select("code='" + vt_FeeCode.Replace("'", "''") + "' and Fee_type='Y'");
                if (vt_Dr.Length > 0)
                {
                    dr["Fee_code"] = dr["fee_code"];
                    dr["Exchange_rate"] = 1;
                    dr["Fee_rate"] = GetFeeAmt(vt_FeeCode, "Y");
                }
                else
                {
                    dr["Fee_code"] = "";
                    dr["Fee_rate"] = 0;
                }
            }

            return vt;
        }

        //Get費用名稱
        public DataTable GetPayFeeName(long arg_fee_mid)
        {
            // Returns the menu, name, rate, code, amount, exchange rate and lock flag of
            // non-voided lines with fee_menu 'n' or 'y', in orderid order.
            DataTable vt = Op.ReturnDataTable(@"select fee_menu,fee_type,fee_name,fee_rate,fee_code,amount,exchange_rate,
                        lock_flag from bbt_feepayment_detail where invalid <>'*' and fee_menu in ('n','y') and fee_mid="
                                              + arg_fee_mid.ToString() + " order by orderid");
            return vt;
        }

        //獲取預設繳納費用名稱
        public void SetRetrieveFee(DataTable arg_fee, DataRow[] arg_selectrow, long arg_fee_mid)
        {
            DataRow vt_Dr = null;
            string vt_FeeCode;
            DataRow[] vt;
            foreach (DataRow dr in arg_selectrow)
            {
                vt_FeeCode = dr["fee_code"].ToString();
                // Rows with an empty fee_code are skipped, and a code already in arg_fee is not
                // added again.
                if (vt_FeeCode != "")
                {
                    vt = arg_fee.Select("fee_code='" + vt_FeeCode.Replace("'", "''") + "'");
                    if (vt.Length == 0)
                    {
                        vt_Dr = arg_fee.NewRow();
                        vt_Dr["Fee_did"] = Op.GetTableId("BBT_FeePayment_Detail");
                        vt_Dr["Fee_mid"] = arg_fee_mid;
                        vt_Dr["Financial_mid"] = arg_fee_mid;
                        vt_Dr["fee_code"] = vt_FeeCode;
                        vt_Dr["Exchange_rate"] = 1;
                        vt_Dr["invalid"] = "N";
                        vt_Dr["fee_type"] = "fee";
                        vt_Dr["fee_name"] = "請選擇";
                        // GetFeeCode returns "name,currency" or "," when the code is unknown; ","
                        // splits into two empty strings, so index 1 always exists and the
                        // placeholder name set just above is overwritten even then.
                        string[] vt_NameCurrency = GetFeeCode(vt_FeeCode, "Y").Split(',');
                        vt_Dr["fee_name"] = vt_NameCurrency[0];
                        vt_Dr["currency"] = vt_NameCurrency[1];
                        // The selected row's fee_rate becomes both the amount and the total of the
                        // new line.
                        vt_Dr["amount"] = dr["fee_rate"];
                        vt_Dr["total"] = dr["fee_rate"];
                        arg_fee.Rows.Add(vt_Dr);
                    }
                }
            }
        }

        //取得代號
        public string GetFeeCode(string arg_feecode, string feetype)
        {
            string vt = arg_feecode.Replace("'", "''");
            DataTable vt1 = GlobaVariable.Var.Feetable;
            // Only arg_feecode has its quotes doubled; feetype goes into the filter as it stands.
            DataRow[] vt2 = vt1.Select("code='" + vt + "' and Fee_type='" + feetype + "'");
            if (vt2.Length == 0)
            {
                // An unknown code gives "," so callers that split on the comma always get two
                // parts.
                return ",";
            }
            // A DBNull value also becomes an empty string through ToString, so a row with no name
            // or currency still yields "name," or ",currency".
            string vt_CFee = vt2[0]["fee_name"] == null ? "" : vt2[0]["fee_name"].ToString();
            string vt_CU = vt2[0]["currency"] == null ? "" : vt2[0]["currency"].ToString();
            return vt_CFee + "," + vt_CU;
        }

        //取得預設金額
        public double GetFeeAmt(string arg_feecode, string feetype)
        {
            string vt = arg_feecode.Replace("'", "''");
            double vt_Amt = 0;

            try
            {
                DataTable vt1 = GlobaVariable.Var.Feetable;
                DataRow[] vt2 = vt1.Select("code='" + vt + "' and Fee_type='" + feetype + "'");
                if (vt2.Length == 0)
                {
                    vt_Amt = 0;
                }
                else
                {
                    vt_Amt = double.Parse(vt2[0]["amount"].ToString());
                }
            }
            catch (Exception)
            {
                vt_Amt = 0;
            }
            return vt_Amt;
        }

        /// <summary>
        /// 查詢應收，應付帳單
        /// </summary>
        public DataTable RetrieveList()
        {
            string vt;

            // The inner join keeps, for each customs record, only the non-voided header with the
            // highest Fee_mid, so each record appears once.
            vt = @" select bb.customs_no,bb.customsid,bb.Ori_no,bb.Sail_date,bb.Broker_id, ba.company_name as Broker_Name,
                    bb.BE_Code,bb.pack_no,bb.weight,bb.TaxType,bb.TaxType2,bb.TaxType3,bb.Entry_date, INFO.Fee_mid, 
                    INFO.Type, INFO.Pay_type, INFO.Financial_no,INFO.Customs_deta_rate, INFO.Status, INFO.Pay_status, 
                    INFO.Lastmodifydate,INFO.source_type, INFO.Toll, INFO.Income, INFO.Customs_Fee ,'' as taxname,0 Tax,
                    (case INFO.type when 'N' then (select gvalue from BBT_Variable where gname='_cscompany' and Invalid <>'*') "
                +
                "  else bb.S_Full_Name end) as OwnerName,Isunaudit " +
                " from  bbt_foreignbill bb join (select ff.* from (select customsid,max(Fee_mid) as  Fee_mid from  bbt_feepayment  where Invalid <> '*' group by customsid) A join BBT_FeePayment  ff   on " +
                "A.customsid=ff.customsid and A.Fee_mid=ff.Fee_mid) INFO on bb.customsid=INFO.customsid " +
                " left join broker ba on bb.Broker_id=ba.broker_mid  where bb.status <>'N'  and INFO.Invalid <> '*' ";

            return Op.ReturnDataTable(vt);
        }

        //是否有整替明細
        public int isTab(string arg_fee_mid)
        {
            int vt = 0;
            // Counts lines of type 'fee' under the header, voided ones included; an id that is not
            // a number gives 0.
            string vt1 = "select count(*) from BBT_FeePayment_detail where fee_mid=" + SqlNumber(arg_fee_mid) + " and fee_type='fee'";
            vt = int.Parse(Op.ReturnDataTable(vt1).Rows[0][0].ToString());
            return vt;
        }

        public int isFinancial(string arg_fee_mid)
        {
            int vt = 0;
            // Counts non-voided headers with this fee_mid; a non-numeric id gives 0.
            string vt1 = "select count(*) from BBT_FeePayment where fee_mid=" + SqlNumber(arg_fee_mid) + " and invalid <>'*'";
            vt = int.Parse(Op.ReturnDataTable(vt1).Rows[0][0].ToString());
            return vt;
        }

        //判斷是否有核單
        public string isAuditing(string arg_ID)
        {
            // Returns the Isunaudit value of the non-voided header; a non-numeric id makes the
            // query match nothing.
            return Op.ReturnValue("select Isunaudit from BBT_FeePayment where Fee_mid=" + SqlNumber(arg_ID) + " and Invalid <>'*'");
        }

        //更改核單狀態
        public int SetAuditing(string arg_ID, string arg_status)
        {
            // Placeholder {1} takes the quoted status and {0} the numeric id; a non-numeric id
            // becomes NULL, so no row is updated.
            string vt = "update BBT_FeePayment set Isunaudit = '{1}' where Fee_mid = {0}";
            vt = string.Format(vt, SqlNumber(arg_ID), SqlText(arg_status));
            return Op.ExcStr(vt);
        }

        //錯誤，是取車號的
        public DataTable GetTruckNO(string Customsid)
        {
            string vt;
            // The same id fills both {0} placeholders; part a has a constant Place_mid of 1, is
            // left joined to the type '1' associate places, and only a's columns are returned.
            vt = @" select a.*  from (Select 1 Place_mid,  Dispatch_note_no,vehicle_no,main_driver_name  from BBT_Dispatch_note where 
                Forward_Flag='P' and  Forward_no ='{0}') a left join  (Select Asc_Place_mid ,Turn_Car_code , 
                Turn_Car_name ,turn_Driver_name from [BBT_AssociatePlace] where Place_type='1'  and Associaton_mid ='{0}') b 
                on a.Place_mid =b.Asc_Place_mid";
            vt = string.Format(vt, SqlText(Customsid));
            return Op.ReturnDataTable(vt);
        }
    }
}
