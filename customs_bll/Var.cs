using System.Data;

namespace GlobaVariable
{
    /// <summary>
    /// 登录时由程序设置的会话变量
    /// </summary>
    public static class Var
    {
        /// <summary>当前用户名(写作创建人)</summary>
        public static string Username;
        /// <summary>当前用户ID(聊天)</summary>
        public static string Userid;
        /// <summary>费用代码表: code, Fee_type, fee_name, currency, amount</summary>
        public static DataTable Feetable;
        /// <summary>海关站点ID, 查询中的 @PARM3@</summary>
        public static long Csid = 1;
    }
}
