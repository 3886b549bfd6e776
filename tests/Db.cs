using System;
using System.IO;
using customs_bll;
using GlobaVariable;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace customs.Tests
{
    // Each test class starts from a fresh database built from the schema script, logged in as "tester".
    public class Db
    {
        public Db()
        {
            File.Delete("customs-test.db");
            new CallService().ExecuteSql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "customs.sql")));
            Var.Username = "tester";
            Var.Userid = "1";
            Var.Csid = 1;
            Var.Feetable = new CallService().ReturnDataTable("select * from BBT_FeeCode");
        }
    }
}
