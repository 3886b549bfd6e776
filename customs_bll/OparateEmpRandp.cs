/*
 * Works on employee reward and penalty records in Customs_jb_EmpRandp through a per-instance
 * CallService. InsertRow prepares one blank row from the table's schema. Unlike the similar record
 * types, it also presets Result. The caller edits the row and passes it to SaveData, Audit flips
 * IfEffect for one record, and the Retrieve methods read rows back.
 */
using System;
using System.Data;
namespace customs_bll
{
	/// <summary>
	/// 员工奖惩
	/// </summary>
	public class OparateEmpRandp
	{	
		private CallService Op;
		/// <summary>
		/// InsertRow
		/// </summary>
		public DataSet InsertRow()
		{
			string strSql="select * from Customs_jb_EmpRandp where 1<>1";
			DataSet Arg_Set=Op.ReturnDataSet(strSql);
			DataRow Row=Arg_Set.Tables[0].NewRow();
			Row["TableID"]=Op.GetTableId("Customs_jb_EmpRandp");
			Row["dr"]="0";
			// Result is the one column preset here that the other record types do not set.
			Row["Result"]="wasButtongOk";
			Row["IfEffect"]="0";
			Row["Date"]=System.DateTime.Now.ToString("d");
			Arg_Set.Tables[0].Rows.Add(Row);
			return Arg_Set;
		}
		/// <summary>
		/// Audit
		/// </summary>
		public int Audit(string EmpRandpID)
		{
			string strSql;
			strSql = @"update Customs_jb_EmpRandp ";
			// Example: a stored IfEffect of '0' becomes 1, and 1 goes back to 0.
			strSql+=@"set IfEffect=case when IfEffect='0' then 1 else 0 end  ";
			strSql+=@"where TableID='{0}'";
			strSql= string.Format(strSql,(EmpRandpID ?? "").Replace("'","''"));
			return Op.ExcStr(strSql);
			
		}
		/// <summary>
		/// RetrieveList
		/// </summary>
		public DataTable RetrieveList(string arg_where)
		{
			string strSql=@"SELECT *    FROM Customs_jb_EmpRandp   "+arg_where;
			return Op.ReturnDataTable(strSql);
		}
		/// <summary>
		/// RetrieveRow
		/// </summary>
		public DataSet RetrieveRow(Int64 Arg_TableId)
		{
			string strSql=@"SELECT * FROM Customs_jb_EmpRandp where TableId= "+Arg_TableId.ToString();
			DataSet Arg_Set=new DataSet();
			Arg_Set=Op.ReturnDataSet(strSql);
			return Arg_Set;
		}
		/// <summary>
		/// SaveData
		/// </summary>
		public int SaveData(DataSet Arg_Set)
		{
			string strSql="";
			int functionReturnValue =0;
			strSql=Op.SaveSql(Arg_Set.Tables[0],"Customs_jb_EmpRandp","TableID");
			if (strSql.Length>0) 
			{
				try
				{
					// The return value is whatever Op.ExcStr reports, and a positive result is
					// what lets AcceptChanges run.
					functionReturnValue =Op.ExcStr(strSql);
					if (functionReturnValue>0)
					{
						Arg_Set.AcceptChanges();
					}
				}
				catch(Exception) 
				{
					functionReturnValue= -1;
				}
			} 
			return functionReturnValue;
		}
		/// <summary>
		/// 方法的构造函数
		/// </summary>
		public OparateEmpRandp()
		{
			Op=new CallService();
		}
	}
}
