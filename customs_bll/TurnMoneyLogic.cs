/*
 * Builds, reads, saves, deletes and audits turnmoney records through one CallService instance.
 * InsertRow builds an in-memory table with IniTurnMoney's columns and returns a one-row DataSet
 * with defaults. SaveData gives the first row a YJFC document number when it has none, then passes
 * the table to SaveSql and ExcStr. The other members run single SQL statements, with string
 * arguments escaped by SqlText.
 */
using System;
using System.Data;
using GlobaVariable;
namespace customs_bll
{
    public class TurnMoneyLogic
    {
        private CallService Op;
        public TurnMoneyLogic()
        {
            Op = new CallService();
        }

        /// <summary>
        /// Doubles single quotes and maps null to empty, so the value can be put between quotes in
        /// SQL.
        /// </summary>
        private static string SqlText(string arg_value)
        {
            return arg_value == null ? "" : arg_value.Replace("'", "''");
        }

        /// <summary>
        /// Adds the column schema that InsertRow's blank row needs; this must be called on an empty
        /// table, because adding a column name that already exists fails.
        /// </summary>
        public void IniTurnMoney(DataTable arg_table) //初始化表格表头
        {
            arg_table.Columns.Add("id", Type.GetType("System.Int64"));
            arg_table.Columns.Add("objectstate", Type.GetType("System.String"));
            arg_table.Columns.Add("createdate", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("modifydate", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("SendNum", Type.GetType("System.Double"));
            arg_table.Columns.Add("DecBalance", Type.GetType("System.Double"));
            arg_table.Columns.Add("YunFei", Type.GetType("System.String"));
            arg_table.Columns.Add("ShuanXianfY", Type.GetType("System.String"));
            arg_table.Columns.Add("Creator", Type.GetType("System.String"));
            arg_table.Columns.Add("TarifF", Type.GetType("System.String"));
            arg_table.Columns.Add("Vat", Type.GetType("System.String"));
            arg_table.Columns.Add("turnDoc", Type.GetType("System.String"));
            arg_table.Columns.Add("Extra", Type.GetType("System.String"));
            arg_table.Columns.Add("surtaX", Type.GetType("System.String"));
            arg_table.Columns.Add("Consultfee", Type.GetType("System.String"));
            arg_table.Columns.Add("Clearfee", Type.GetType("System.String"));
            arg_table.Columns.Add("extra", Type.GetType("System.String"));
        }

        public DataSet InsertRow()
        {
            long id_num;
           
            // The date comes from the server, not the local clock; the yyyy-MM-dd string is
            // converted when it is stored in the DateTime columns.
            string str_date = Op.GetServerDate().ToString("yyyy-MM-dd");
            DataSet arg_set = new DataSet();  //新行的dataset

            DataTable arg_table = new DataTable(); //增加的空白行
            IniTurnMoney(arg_table);//初始化表头
            arg_set.Tables.Add(arg_table);//增加一个table
            DataRow new_row = arg_table.NewRow();//创建行

            id_num = Op.GetTableId("turnmoney");
            new_row["id"] = id_num;
            new_row["objectstate"] = "1";
            new_row["Creator"] = GlobaVariable.Var.Username;
            new_row["extra"] = "H";
            new_row["Createdate"] = str_date;
            new_row["Modifydate"] = str_date;
            new_row["Extra"] = "T";
            // Creator comes from the signed-in Var.Username, and SendNum starts at 1.
            new_row["SendNum"] = 1;

            arg_table.Rows.Add(new_row);

            return arg_set;
        }

        public DataTable RetrieveRowList(string arg_where)
        {
            string str_sql = "select [turnmoney].* ";
            // arg_where must supply the FROM clause and any filter itself, for example "from
            // turnmoney where Auditing='1'", because only "select [turnmoney].* " precedes it.
            str_sql = str_sql + arg_where + " order by [modifydate] DESC ";

            return Op.ReturnDataTable(str_sql);
        }
        public DataSet RetrieveRow(long arg_TurnMoneyid)
        {
            string str_sql = "select * from turnmoney where id=" + arg_TurnMoneyid.ToString();

            DataSet ds = new DataSet();

            DataTable arg_table = Op.ReturnDataTable(str_sql).Copy();
            ds.Tables.Add(arg_table);

            return ds;
        }

        public void DelBill(long arg_TurnMoneyid)
        {
            string str_sql = "delete from turnmoney where id =" + arg_TurnMoneyid.ToString();
            Op.ExecuteSql(str_sql);
            
        }
        public int SaveData(DataSet arg_set)
        {
            int result = 0;
            
            string str_sql = "";
            // A DBNull or empty turnDoc counts as missing.
            string str_turnDoc =arg_set.Tables[0].Rows[0]["turnDoc"]!=DBNull.Value?arg_set.Tables[0].Rows[0]["turnDoc"].ToString():"";
            if (str_turnDoc == "")
            {
                // The number is written into the caller's row before saving, so the caller's
                // DataSet shows it after SaveData returns.
                arg_set.Tables[0].Rows[0]["turnDoc"] = Op.GetBillNo("YJFC");
            }

            str_sql = Op.SaveSql(arg_set.Tables[0], "turnmoney", "id");
            // When SaveSql returns nothing to execute, no SQL runs and 0 is returned.
            if (str_sql.Length > 0)
            {
                result = Op.ExcStr(str_sql);
            }
            return result;
        }
        public int Ifexist(string arg_billno)
        {
            int result = 0;
            // Returns how many turnmoney rows already use this document number; 0 means it is
            // free.
            string str_sql = "select count(id) cou from turnmoney where turnDoc='" + SqlText(arg_billno) + "'";
            result = Int32.Parse(Op.ReturnDataTable(str_sql).Rows[0][0].ToString());
            return result;
        }
        
       public string isAuditing(string arg_ID)
        {
            // The id is compared as a quoted string, and the Auditing value comes back as text
            // from ReturnValue.
            return Op.ReturnValue("select Auditing from turnmoney where id='" + SqlText(arg_ID) + "'");
        }
       public int SetAuditing(string arg_ID, string arg_status)
       {
           string str_sql = "update turnmoney set Auditing='{1}' where id='{0}';";

           // {0} takes the id and {1} the status: "12" and "1" give update turnmoney set
           // Auditing='1' where id='12';
           str_sql = string.Format(str_sql, SqlText(arg_ID), SqlText(arg_status));
           return Op.ExcStr(str_sql);
       }

    }
}
