/*
 * Builds, loads, saves and deletes customs bills, each held as one master row plus detail rows,
 * and sends SQL text to a CallService to run it. InsertRow and RetrieveRow both return a DataSet
 * with the master table (customs_bill_m) first and the detail table (customs_bill_d) second.
 * AddDetail appends items to the second table, and SaveData writes both tables back after giving
 * the bill a number if it has none. Text put into SQL goes through SqlText, and ids taken as
 * strings go through SqlNumber. Other methods delete fee records, set the audit and email flags,
 * and run the bill's financial procedure.
 */
using System;
using System.Data;

namespace customs_bll
{
 public class BillLogic
 {
  /// <summary>
  /// Created in the constructor; every query and id or number lookup in this class goes through it.
  /// </summary>
  CallService Op;

  /// <summary>
  /// Defines the master-table schema on an empty table; calling it twice on the same table throws,
  /// because DataColumnCollection.Add rejects duplicate column names.
  /// </summary>
  public  void IniBill_m(System.Data.DataTable arg_table)
   {

    arg_table.Columns.Add("Weight",System.Type.GetType("System.Decimal"));
    arg_table.Columns.Add("NetWeight",System.Type.GetType("System.Decimal"));
    arg_table.Columns.Add("Total_Price",System.Type.GetType("System.Decimal"));
    arg_table.Columns.Add("Bill_mid",System.Type.GetType("System.Int64"));
    arg_table.Columns.Add("Bill_type",System.Type.GetType("System.String"));
    arg_table.Columns.Add("lastup_date",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Bill_no",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Importer",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Exporter",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Currency",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Exchange_rate",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Customs_package",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Checking_date",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Payment_date",System.Type.GetType("System.String"));
    arg_table.Columns.Add("ExType",System.Type.GetType("System.String"));
    arg_table.Columns.Add("lastup_user",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Customs_id",System.Type.GetType("System.String"));
       arg_table.Columns.Add("Traffic_Mode", System.Type.GetType("System.String"));
    arg_table.Columns.Add("Finance_date",System.Type.GetType("System.String"));
       arg_table.Columns.Add("BC_Mode", System.Type.GetType("System.String"));
    arg_table.Columns.Add("Bill_date",System.Type.GetType("System.String"));
       arg_table.Columns.Add("Invoice_date", System.Type.GetType("System.String"));
    arg_table.Columns.Add("Quantity",System.Type.GetType("System.Decimal"));
    arg_table.Columns.Add("status",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Create_date",System.Type.GetType("System.String"));
   }

  /// <summary>
  /// Defines the detail-table schema; Bill_mid links each detail row to its master, and DT_id is
  /// the key that AddDetail uses to skip duplicates.
  /// </summary>
  public void IniBill_d(System.Data.DataTable arg_table)
   {
    arg_table.Columns.Add("Quantity",System.Type.GetType("System.Decimal"));
    arg_table.Columns.Add("Weight",System.Type.GetType("System.Decimal"));
    arg_table.Columns.Add("NetWeight",System.Type.GetType("System.Decimal"));
    arg_table.Columns.Add("Total_Price",System.Type.GetType("System.Decimal"));
    arg_table.Columns.Add("Bill_did",System.Type.GetType("System.Int64"));
    arg_table.Columns.Add("Bill_mid",System.Type.GetType("System.Int64"));
    arg_table.Columns.Add("Context_id",System.Type.GetType("System.Int64"));
    arg_table.Columns.Add("DT_id",System.Type.GetType("System.Int64"));
    arg_table.Columns.Add("Measure_Unit",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Customs_id",System.Type.GetType("System.String"));
    arg_table.Columns.Add("Measure_Unit_Two",System.Type.GetType("System.String"));
    arg_table.Columns.Add("RowNumber",System.Type.GetType("System.String"));
    arg_table.Columns.Add("BCodeItemno", System.Type.GetType("System.String"));
       arg_table.Columns.Add("FileNameNo", System.Type.GetType("System.String"));
       arg_table.Columns.Add("Commodity_Name", System.Type.GetType("System.String"));
       arg_table.Columns.Add("Origin_Dest_country", System.Type.GetType("System.String"));
       arg_table.Columns.Add("Currency", System.Type.GetType("System.String"));
       arg_table.Columns.Add("status", System.Type.GetType("System.String"));
   }

     

  /// <summary>
  /// Builds a new, unsaved bill: a DataSet holding one master row with defaults and an empty detail
  /// table, in the table order that SaveData expects.
  /// </summary>
  public System.Data.DataSet InsertRow(string arg_type)
   {
    long Bill_mid;

    string invoicedate=Op.GetServerDate().ToString("s");//填写日期

    DataSet s_data=new System.Data.DataSet();

    System.Data.DataTable m_table=new System.Data.DataTable();

    System.Data.DataTable d_table=new System.Data.DataTable();

    IniBill_m(m_table);

    IniBill_d(d_table);

    s_data.Tables.Add(m_table);

    s_data.Tables.Add(d_table);

    System.Data.DataRow dr_m=m_table.NewRow(); 


    // The new master id is requested up front, so detail rows added later can carry it as Bill_mid
    // before anything is saved.
    Bill_mid= Op.GetTableId("customs_bill_m");

    dr_m["Bill_mid"]=Bill_mid;

    dr_m["Bill_type"]=arg_type;

    dr_m["status"]="0";

    dr_m["Customs_id"]=GlobaVariable.Var.Username;

    // This stores the literal text "getdate()", not a date value; Bill_date below gets the same
    // kind of text.
    dr_m["Create_date"]="getdate()";

    dr_m["lastup_date"]=invoicedate;

    dr_m["Payment_date"]=invoicedate;
    // The "s" format is yyyy-MM-ddTHH:mm:ss, so the first seven characters leave the year-month
    // part, "yyyy-MM".
    dr_m["Checking_date"]=invoicedate.Substring(0,7);

    dr_m["Finance_date"]=invoicedate;

    dr_m["Bill_date"]="GETDATE()";//创建日期


    m_table.Rows.Add(dr_m);//增加空行

    return s_data;
   }

  /// <summary>
  /// Lists the master rows of one bill type, newest Bill_mid first, with the context name, member
  /// real name and customer name joined in. arg_where is appended as is after the type test, so it
  /// must begin with " AND" or be empty.
  /// </summary>
  public System.Data.DataTable RetrieveRowList(string arg_type,string arg_where)
   {

    string ssql;

    ssql="SELECT customs_bill_m.*"+
    ",customs_context.context_name"+
    ",customs_member.RealName"+
    ",customs_customer.Customer_name"+
    " FROM customs_bill_m"+
    " LEFT JOIN customs_context"+
    " ON customs_bill_m.Context_id=customs_context.context_id"+
    " LEFT JOIN customs_member"+
    " ON customs_bill_m.Customs_id=customs_member.Contacterid"+
    " LEFT JOIN customs_customer"+
    " ON customs_bill_m.Importer=customs_customer.Customer_mid"+
    " WHERE (1=1) AND"+
    " Bill_type='"+SqlText(arg_type)+"'"+
    arg_where+
    " ORDER BY Bill_mid DESC" ;
     
    return Op.ReturnDataTable(ssql);


   }

  /// <summary>
  /// Loads one bill as a DataSet whose master and detail tables are renamed to customs_bill_m and
  /// customs_bill_d, the same order InsertRow returns. Detail rows also bring product, tariff and
  /// special-offer columns through left joins.
  /// </summary>
  public System.Data.DataSet RetrieveRow(long arg_customid)
   {
    string ssql;

    ssql="SELECT customs_bill_m.*"+
    ",customs_context.context_name"+
    ",customs_member.RealName"+
    ",customs_customer.Customer_name"+
    " FROM customs_bill_m"+
    " LEFT JOIN customs_context"+
    " ON customs_bill_m.Context_id=customs_context.context_id"+
    " LEFT JOIN customs_member"+
    " ON customs_bill_m.Customs_id=customs_member.Contacterid"+
    " LEFT JOIN customs_customer"+
    " ON customs_bill_m.Importer=customs_customer.Customer_mid"+
    " WHERE"+
    " (1=1) AND"+
    " Bill_mid="+arg_customid.ToString();

     string ssql_d;

     ssql_d="select *,Product_no"
    +",Product_name"
    +",customs_DT.PromotionLetter"
    +",BCodeno"
    +",Taxation"
    +",VATAdditional"
    +",Adjustment"
    +",MeasureUnit"
    +",MeasureUnitTwo"
    +",Remark"
    +",Import"
    +",Exempt"
    +",Special_TariffNo"
    +",Specification"
    +",SpecialOffer"
    +",Duty_rate"
    +",GST_rate"
    +" from customs_bill_d"
    +" left join customs_DT"
    +" on customs_bill_d.DT_id=customs_DT.DT_id"
    +" left join customs_Product"
    +" on customs_DT.Hgc_id =customs_Product.Hgc_id "
    +" left join customs_special"
    +" on customs_DT.DT_id=customs_special.DT_id"
    +" where Bill_mid="+arg_customid.ToString()+";";
    
    DataSet s_data=new System.Data.DataSet();

    // Each result is copied, so the returned tables can be added to the new DataSet and edited on
    // their own.
    System.Data.DataTable m_table=Op.ReturnDataTable(ssql).Copy();

    System.Data.DataTable d_table=Op.ReturnDataTable(ssql_d).Copy();

    m_table.TableName="customs_bill_m";

    d_table.TableName="customs_bill_d";

    s_data.Tables.Add(m_table);

    s_data.Tables.Add(d_table);

    return s_data;

   }

  /// <summary>
  /// Appends one detail row for each source row whose DT_id is not yet in arg_table, copying the
  /// fields and mapping MeasureUnit to Measure_Unit and KgWeight to Weight. It returns the table's
  /// total row count, not the number added: with 3 rows present and 2 new items, one of them a
  /// duplicate, it returns 4.
  /// </summary>
  public int AddDetail(System.Data.DataTable arg_table,long arg_Bill_mid,System.Data.DataRow[] arg_row)
   {
    
    System.Data.DataRow[] find_dr=null;

    System.Data.DataRow dr=null;
  
    foreach(System.Data.DataRow my_dr in arg_row)
     {
      // DataTable.Select with a filter such as "DT_id=12" finds an item already on the bill; a
      // DT_id that is already present is skipped.
      find_dr=arg_table.Select("DT_id="+my_dr["DT_id"].ToString());

      if(find_dr.Length==0)
       {
        dr=arg_table.NewRow();
  
        dr["Bill_mid"]=arg_Bill_mid;
        dr["Context_id"]=my_dr["Context_id"];
        // Each new detail row gets its own id at once, so SaveData can key it by Bill_did.
        dr["Bill_did"]=Op.GetTableId("customs_bill_d");

        dr["Measure_Unit"]=my_dr["MeasureUnit"];

        dr["BCodeItemno"]=my_dr["BCodeItemno"];

        dr["Measure_Unit_Two"]=my_dr["MeasureUnitTwo"];

        dr["RowNumber"]=my_dr["RowNumber"];

        dr["Currency"]=my_dr["Currency"];

        dr["Quantity"]=my_dr["Quantity"];

        dr["DT_id"]=my_dr["DT_id"];

        dr["Commodity_Name"]=my_dr["Commodity_Name"];

        dr["Origin_Dest_country"]=my_dr["Origin_Dest_country"];

        dr["Weight"]=my_dr["KgWeight"];

        dr["NetWeight"]=my_dr["NetWeight"];

        dr["Total_Price"]=my_dr["Total_Price"];

        dr["status"]="0";

        arg_table.Rows.Add(dr);

       }
     }

    return arg_table.Rows.Count; 
   }

  /// <summary>
  /// Both DELETE statements go out in one batch, removing the master row and all its detail rows by
  /// Bill_mid.
  /// </summary>
  public void DelBill(long arg_Bill_mid)
   {

    string ssql_del;

    String ssql1="DELETE FROM customs_bill_m WHERE Bill_mid="+arg_Bill_mid.ToString();

    String ssql2="DELETE FROM customs_bill_d WHERE Bill_mid="+arg_Bill_mid.ToString()+";";

    ssql_del=ssql1+" "+ssql2;

    Op.ExecuteSql(ssql_del);

   }

  /// <summary>
  /// Removes a fee header and its fee lines in one batch, keyed by fee_mid.
  /// </summary>
  public void DeleFeeRowList(long arg_fee_mid)
   {

    string ssql_del;

    String ssql1="DELETE FROM customs_bill_fee WHERE fee_mid="+arg_fee_mid.ToString();

    String ssql2="DELETE FROM customs_bill_fee_d WHERE fee_mid="+arg_fee_mid.ToString()+";";

    ssql_del=ssql1+" "+ssql2;

    Op.ExecuteSql(ssql_del);

   }

  /// <summary>
  /// Fills in a missing or empty Bill_no, then builds save SQL for the master (keyed by Bill_mid)
  /// and the detail (keyed by Bill_did) and runs both together. It needs Tables[0] to hold at least
  /// one row, and it returns the count from ExcStr, or 0 when no SQL was produced.
  /// </summary>
  public int SaveData(DataSet arg_set,string arg_type)
   {
    int Update_num=0;

    String ssql="";

    string Bill_no=arg_set.Tables[0].Rows[0]["Bill_no"] != System.DBNull.Value ? arg_set.Tables[0].Rows[0]["Bill_no"].ToString():"";

    if(Bill_no=="")
     {
      // Only the exact type "出口" draws from the export numbering series; every other type draws
      // from the import series.
      if(arg_type=="出口")
       {
        arg_set.Tables[0].Rows[0]["Bill_no"] = Op.GetBillNo("报关单_出口");
       }
      else
       {
        arg_set.Tables[0].Rows[0]["Bill_no"] = Op.GetBillNo("报关单_进口");
       }
     }

    ssql=Op.SaveSql(arg_set.Tables[0],"customs_bill_m","Bill_mid");

    ssql+=Op.SaveSql(arg_set.Tables[1],"customs_bill_d","Bill_did");

    if(ssql.Length>0)
     {
      Update_num=Op.ExcStr(ssql);
     }

    return Update_num;
   }


  /// <summary>
  /// Runs Customs_CreateBillFin for the bill, then in the same batch selects the financial master
  /// rows whose fin_m_memo equals the bill id.
  /// </summary>
  public System.Data.DataSet Financial(long arg_Bill_mid)
   {

    string ssql;

    ssql="EXEC Customs_CreateBillFin "+arg_Bill_mid.ToString();

    ssql=ssql+" ;SELECT * FROM customs_bill_Fin_m WHERE fin_m_memo="+arg_Bill_mid.ToString()+";";

    return Op.ReturnDataSet(ssql);

   }

  /// <summary>
  /// Returns how many master rows already use this bill number; 0 means the number is free.
  /// </summary>
  public int Ifexist(string arg_Bill_no)
   {
    int count=0;

    string ssql="SELECT COUNT(*) FROM customs_bill_m WHERE Bill_no='"+SqlText(arg_Bill_no)+"'";

     count=int.Parse(Op.ReturnDataTable(ssql).Rows[0][0].ToString()) ;

    return count;

   }


   /// <summary>
   /// Sums feee over the fee lines and rounds up, so 0.2 gives 1 and no lines give 0 through
   /// isnull. A nonzero result means fee amounts are still recorded.
   /// </summary>
   public int  CanIfDeleRowList(long arg_fee_mid)
   {

    DataTable sql_data;

    string ssql="SELECT isnull(sum(feee),0) FROM customs_bill_fee_d WHERE fee_mid="+arg_fee_mid.ToString()+";";

     sql_data=Op.ReturnDataTable(ssql);

     return (int)Math.Ceiling(decimal.Parse(sql_data.Rows[0][0].ToString()));

   }

   /// <summary>
   /// Sets emailFlag to 1 on the bill and returns the value from ExcStr.
   /// </summary>
   public int UpdateEmail(long arg_bill_mid )
   {

    string ssql;

    ssql="UPDATE customs_bill_m SET emailFlag=1 where bill_mid="+arg_bill_mid.ToString();

       return Op.ExcStr(ssql);
   }


   /// <summary>
   /// Returns the bill's Bill_Auditing value as text; an id that is not a number becomes NULL, and
   /// then no row matches.
   /// </summary>
   public System.String isAuditing(string  arg_ID)
   {
    return  Op.ReturnValue("SELECT Bill_Auditing FROM customs_bill_m WHERE bill_mid="+SqlNumber(arg_ID)+";");
   }


    /// <summary>
    /// In the format, {0} receives the checked id and {1} the quoted status.
    /// </summary>
    public  int SetAuditing(string arg_ID,string arg_status)
   {
    string Form_Sql;

       Form_Sql="UPDATE customs_bill_m SET Bill_Auditing='{1}' WHERE bill_mid={0};";

    Form_Sql=string.Format(Form_Sql,SqlNumber(arg_ID),SqlText(arg_status));

    return  Op.ExcStr(Form_Sql);
   }

  /// <summary>
  /// Doubles each single quote so the value stays inside its quoted SQL literal; for example,
  /// O'Neil becomes O''Neil. Null stays null.
  /// </summary>
  private static string SqlText(string arg_value)
   {
    return arg_value==null ? null : arg_value.Replace("'","''");
   }

  /// <summary>
  /// Trims the input and returns it only if it parses as a long, so " 42 " becomes "42". Any other
  /// input becomes NULL, and a comparison with NULL matches no rows.
  /// </summary>
  private static string SqlNumber(string arg_value)
   {
    long value;

    if(arg_value!=null && long.TryParse(arg_value.Trim(),out value))
     {
      return value.ToString();
     }

    return "NULL";
   }

  public BillLogic()
   {
    Op=new CallService();

   }




 }
}
