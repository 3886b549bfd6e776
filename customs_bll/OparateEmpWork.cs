/*
 * Lists and saves RoutineAid.SYCEmpWork_M records through a CallService created in the
 * constructor. Each record is joined to its employee by UserId.
 */
using System;
using System.Data;
using GlobaVariable;

namespace customs_bll
{
    public class OparateEmpWork
    {
        private CallService Op;


        #region 从界面传过来的where条件拼接成sql语句
        /// <summary>
        /// 从界面传过来的where条件拼接成sql语句
        /// </summary>
        /// <param name="arg_where">拼接好的where条件</param>
        /// <returns>返回一个表</returns>
        public DataTable RetrieveList(string arg_where)
        {
            // Unmatched UserIds leave EmpName and EmpNo null. arg_where must be empty or start
            // with AND.
            string sql = @"select a.*,b.EmpName,b.EmpNo from RoutineAid.SYCEmpWork_M as a
                            left join RoutineAid.SYCUserInfo as b on a.UserId=b.UserId where 1=1 " + arg_where + " order by TableId";
            return Op.ReturnDataTable(sql);
        }
        #endregion

        /// <summary>
        /// Returns 0 when there is nothing to save and -1 on an exception. Changes are accepted
        /// only when ExcStr returns a positive result.
        /// </summary>
        public int SaveData(DataTable Arg_table)
        {
            string SqlStr = "";
            int intResult = 0;
            SqlStr = Op.SaveSql(Arg_table, "RoutineAid.SYCEmpWork_M", "TableId");

            if (SqlStr.Length > 0)
            {
                try
                {
                    intResult = Op.ExcStr(SqlStr);
                    if (intResult > 0)
                    {
                        Arg_table.AcceptChanges();
                    }
                }
                catch (Exception)
                {
                    intResult = -1;
                }
            }
            return intResult;

        }
        public OparateEmpWork()
        {
            Op = new CallService();
        }
    }
}
