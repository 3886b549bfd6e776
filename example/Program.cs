using System;
using System.Data;
using System.IO;
using customs_bll;
using GlobaVariable;

// The library's start: builds the database from the schema script when there is none,
// sets the session as a login would, and saves one service record from end to end.
class Program
{
    static void Main()
    {
        CallService op = new CallService();
        try
        {
            op.ReturnValue("select count(*) from sys_tableid");
        }
        catch (Exception)
        {
            op.ExecuteSql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "customs.sql")));
        }
        Var.Username = "admin";
        Var.Userid = "1";
        Var.Feetable = op.ReturnDataTable("select * from BBT_FeeCode");

        CsLogic cs = new CsLogic();
        DataSet ds = cs.InsertRow("CS");
        DataRow dr = ds.Tables[0].Rows[0];
        dr["csNum"] = cs.GetCsNo("CS");
        dr["createdate"] = op.GetServerDate();
        Console.WriteLine("saved rows: " + cs.SaveData(ds));
        foreach (DataRow r in cs.RetrieveRowList("CS", "where Type='CS'").Rows)
        {
            Console.WriteLine("service record " + r["id"] + "  number " + r["csNum"] + "  created " + r["createdate"]);
        }
    }
}
