/*
 * Reads and writes employee rows in RoutineAid.SYCUserInfo through one CallService created in the
 * constructor. InsertEmpRow builds an unsaved row in an empty-schema DataSet. The caller edits
 * that row, and SaveEmpData turns the pending changes into SQL through SaveSql. The list and
 * reminder queries append a caller-built fragment after a fixed WHERE clause, so that fragment
 * must be empty or start with AND.
 */
using System;
using System.Data;
using GlobaVariable;

namespace customs_bll
{
    public class OparateEmp
    {
        /// <summary>
        /// Set only in the constructor and shared by every method.
        /// </summary>
        private CallService Op;


        #region 判断是否存在相同的用户名
        /// <summary>
        /// 判断是否存在相同的用户名
        /// </summary>
        /// <param name="Arg_No">用户名</param>
        /// <returns>存在为大于0的个数，不存在为0</returns>
        public int IsExist(string Arg_No)
        {
            // Single quotes in the name are doubled, so O'Neil matches as one literal, and a null
            // name is searched as empty. The returned text is parsed as int, so a non-numeric
            // result throws.
            return int.Parse(Op.ReturnValue(@"select count(*) from RoutineAid.SYCUserInfo where UserName = '" + (Arg_No ?? "").Replace("'", "''") + "'"));
        }
        #endregion

        #region 初始化员工表一行
        /// <summary>
        /// 初始化员工表一行
        /// </summary>
        /// <returns>员工表初始化一行DataSet</returns>
        public DataSet InsertEmpRow()
        {
            Int64 lastTableId = 0;
            // The always-false condition returns no rows but still gives a table with the column
            // schema, which NewRow needs.
            string sql = @"select * from RoutineAid.SYCUserInfo where 1=2";

            DataSet ret = Op.ReturnDataSet(sql);

            DataRow newRow = ret.Tables[0].NewRow();
            // One fresh id fills both TableId and UserId, so the two columns start equal for a new
            // user.
            lastTableId = Op.GetTableId("RoutineAid.SYCUserInfo");
            newRow["TableId"] = lastTableId;
            newRow["UserId"] = lastTableId;
            newRow["Status"] = "0";
            newRow["Remark"] = "";
            newRow["title"] = "职员";
            newRow["PassWord"] = "";
            newRow["Adder"] = GlobaVariable.Var.Username;
            newRow["LogOn"] = "启用";
            newRow["RDate"] = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // The row is only added here, and its Added state is what SaveEmpData later turns into
            // an insert.
            ret.Tables[0].Rows.Add(newRow);

            return ret;
        }
        #endregion

        #region 从表用户列表中获得一行
        /// <summary>
        /// 从表用户列表中获得一行
        /// </summary>
        /// <param name="arg_where">查询语句</param>
        /// <returns>返回一个表</returns>
        public DataTable RetrieveEmpList(string arg_where)
        {
            // The left joins keep users with no department or position, whose DepName and PosName
            // are then null.
            string sql = @"select a.*,b.DepName,c.PosName from RoutineAid.SYCUserInfo a
                    left join RoutineAid.SYCDepart b on a.DepID = b.DepID
                    left join RoutineAid.SYCPosition c on a.PosID=c.PosID where 1=1 " + arg_where;
            return Op.ReturnDataTable(sql);
        }
        #endregion

        #region 员工生日提醒
        /// <summary>
        /// 员工生日提醒
        /// </summary>
        /// <param name="arg_where">查询语句</param>
        /// <returns>返回一个表</returns>
        public DataTable BirthdayRemind(string arg_where)
        {
            // Keeps birthdays in the current month from today's day number up to the day number
            // ten days ahead. On the 25th, day(getdate()+10) wraps to 4 in the next month, so
            // nothing satisfies >=25 and <=4 and the list is empty.
            string sql = @"select a.TableId,a.EmpNo,a.EmpName,a.Sex,b.DepName,convert(varchar(6),datediff(year,BirthDay,getdate())) as age
,BirthDay
from RoutineAid.SYCUserInfo as a
left join RoutineAid.SYCDepart as b on b.DepID = a.DepID
where month(a.Birthday) = month(getdate()) and day(a.Birthday)>=day(getdate()) and day(a.Birthday)<= day(getdate()+10)" + arg_where;
            return Op.ReturnDataTable(sql);
        }
        #endregion

        #region 合同到期提醒
        /// <summary>
        /// 合同到期提醒
        /// </summary>
        /// <param name="arg_where">查询语句</param>
        /// <returns>返回一个表</returns>
        public DataTable EmpContRemind(string arg_where)
        {
            // contract counts days from ContractDateTo to today, so a date 15 days ahead gives -15
            // and an expired one is positive. Null dates are dropped, and only dates within 40
            // days on either side are kept.
            string sql = @"select a.TableId,a.EmpNo,a.EmpName,a.Sex,a.CostReferTo,b.DepName,a.ContractDateTo,convert(varchar(6),datediff(day,ContractDateTo,getdate())) as contract
from RoutineAid.SYCUserInfo as a
left join RoutineAid.SYCDepart as b on b.DepID = a.DepID where a.ContractDateTo is not null and abs(datediff(day,ContractDateTo,getdate())) <40 " + arg_where;
            return Op.ReturnDataTable(sql);
        }
        #endregion

        #region 根据职员表TableID，返回原始所有字段
        /// <summary>
        /// 根据职员表TableID，返回原始所有字段
        /// </summary>
        /// <param name="Arg_TableId">职员表TableID</param>
        public DataSet RetrieveEmpRow(Int64 Arg_TableId)
        {
            string sql = @"select * from RoutineAid.SYCUserInfo where TableId=" + Arg_TableId.ToString();
            DataSet Ret = new DataSet();
            Ret = Op.ReturnDataSet(sql);
            return Ret;
        }
        #endregion

        #region 删除职员
        /// <summary>
        /// 删除职员
        /// </summary>
        /// <param name="arg_Userid">职员TableId</param>
        public void DelUser(Int64 arg_Userid)
        {
            string SQL;
            SQL = "delete from RoutineAid.SYCUserInfo where TableId = " + arg_Userid.ToString();
            Op.ExcStr(SQL);
        }
        #endregion

        /// <summary>
        /// Returns 0 when SaveSql yields no SQL, -1 if execution throws, and otherwise the ExcStr
        /// result. Changes are accepted only on a positive result, so after a failure the rows stay
        /// pending and can be saved again.
        /// </summary>
        public int SaveEmpData(DataSet Arg_Set)
        {
            string SqlStr = "";
            int intResult = 0;
            SqlStr = Op.SaveSql(Arg_Set.Tables[0], "RoutineAid.SYCUserInfo", "TableId");

            if (SqlStr.Length > 0)
            {
                try
                {
                    intResult = Op.ExcStr(SqlStr);
                    if (intResult > 0)
                    {
                        Arg_Set.AcceptChanges();
                    }
                }
                catch (Exception)
                {
                    intResult = -1;
                }
            }
            return intResult;

        }

        public OparateEmp()
        {
            Op = new CallService();
        }
    }
}
