/*
 * Drives CsLogic and CallService against a live database and checks each result with raw SQL
 * counts. A service record is taken through insert, a save with nothing pending, an update and a
 * delete. A hand-built table is saved through PublicSaveData, and two CallService instances are
 * checked for repeated ids and bill numbers. A batch of two selects is expected to come back as
 * two tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using customs_bll;
using Xunit;

namespace customs.Tests
{
    public class DataAccessTests : IClassFixture<Db>
    {
        private readonly CsLogic cs = new CsLogic();

        /// <summary>
        /// Concatenates the caller's condition into a count over cs and parses the single scalar
        /// that ReturnValue returns. Callers pass literal conditions such as id=42.
        /// </summary>
        private static long Count(string where)
        {
            return long.Parse(new CallService().ReturnValue("select count(*) from cs where " + where));
        }

        [Fact]
        public void SaveSqlInsertsUpdatesAndDeletesServiceRecords()
        {
            DataSet ds = cs.InsertRow("CS");
            DataRow dr = ds.Tables[0].Rows[0];
            dr["csNum"] = cs.GetCsNo("CS");
            // The new row is one change. After AcceptChanges the same set saves 0 rows, so
            // SaveData writes only rows whose state is not Unchanged.
            Assert.Equal(1, cs.SaveData(ds));
            ds.AcceptChanges();
            Assert.Equal(0, cs.SaveData(ds));
            dr["Type"] = "OP";
            Assert.Equal(1, cs.SaveData(ds));
            Assert.Equal(1, Count("Type='OP' and id=" + dr["Id"]));
            ds.AcceptChanges();
            dr.Delete();
            Assert.Equal(1, cs.SaveData(ds));
            // After Delete the current version of Id can no longer be read, so the lookup uses the
            // Original version. A count of 0 shows the row left cs.
            Assert.Equal(0, Count("id=" + dr["Id", DataRowVersion.Original]));
        }

        [Fact]
        public void SaveSqlLeavesOutColumnsTheTableLacksAndWritesGetdate()
        {
            DataTable t = new DataTable();
            t.Columns.Add("id", typeof(long));
            t.Columns.Add("createdate");
            t.Columns.Add("Customer_name");
            long id = new CallService().GetTableId("cs");
            // createdate carries the text GetDate(), and the assertion below expects today's date
            // to come back. Customer_name travels along unasserted.
            t.Rows.Add(id, "GetDate()", "joined");
            Assert.Equal(1, cs.PublicSaveData(t, "cs", "id"));
            Assert.Equal(DateTime.Today, ((DateTime)cs.RetrieveRow(id).Tables[0].Rows[0]["createdate"]).Date);
        }

        [Fact]
        public void IdsAndBillNumbersNeverRepeat()
        {
            // Two separate services are used, and the table name differs only in case (cs and CS).
            // The ids and numbers are still expected never to collide.
            CallService op = new CallService(), other = new CallService();
            HashSet<long> ids = new HashSet<long>();
            HashSet<string> nos = new HashSet<string>();
            for (int i = 0; i < 5; i++)
            {
                // The non-short-circuit & runs both Add calls on every pass, so a duplicate from
                // either service fails the assertion.
                Assert.True(ids.Add(op.GetTableId("cs")) & ids.Add(other.GetTableId("CS")));
                Assert.True(nos.Add(op.GetBillNo("DM")) & nos.Add(other.GetBillNo("DM")));
            }
            Assert.StartsWith("DM", op.GetBillNo("DM"));
        }

        [Fact]
        public void TwoStatementsGiveTwoTables()
        {
            // Both selects go in one batch with no separator. ReturnDataSet is expected to give
            // one table per result set, in statement order.
            DataSet ds = new CallService().ReturnDataSet("select setupmemo from hrsetup select count(*) from cs");
            Assert.Equal(2, ds.Tables.Count);
            Assert.Equal("Notice", ds.Tables[0].Rows[0][0]);
        }
    }
}
