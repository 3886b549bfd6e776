/*
 * Tests CsLogic on service records numbered by type, saved, found, listed and deleted; on editing
 * the clients table through a WinForms DataGridView and the Public helpers; on the notice-board
 * text; and on chat messages between users. Var.Userid is switched in one test and set back to 1
 * before that test's assertions.
 */
using System;
using System.Data;
using System.Windows.Forms;
using customs_bll;
using GlobaVariable;
using Xunit;

namespace customs.Tests
{
    public class CsTests : IClassFixture<Db>
    {
        private readonly CsLogic cs = new CsLogic();

        private long Save(string type, string extra, DateTime created)
        {
            DataSet ds = cs.InsertRow(type);
            DataRow dr = ds.Tables[0].Rows[0];
            dr["csNum"] = cs.GetCsNo(type);
            dr["Extra"] = extra;
            dr["createdate"] = created;
            cs.SaveData(ds);
            return (long)dr["Id"];
        }

        [Fact]
        public void ServiceRecordIsNumberedSavedFoundListedAndDeleted()
        {
            // Matches what GetBillNo gives a type seen for the first time: the type name as prefix
            // plus six digits.
            Assert.Equal("OP000001", cs.GetCsNo("OP"));
            DataRow dr = cs.InsertRow("CS").Tables[0].Rows[0];
            Assert.Equal("1T CS", dr["objectstate"] + "" + dr["Extra"] + " " + dr["Type"]);
            // older is stamped at today's midnight, newer at the current time, and hidden carries
            // Extra H.
            long older = Save("CS", "T", DateTime.Today), newer = Save("CS", "T", DateTime.Now), hidden = Save("CS", "H", DateTime.Now);
            string num = cs.RetrieveRow(newer).Tables[0].Rows[0]["csNum"].ToString();
            Assert.Equal(1, cs.IfUsedcs(num));
            DataTable list = cs.RetrieveRowList("CS", "where Type='CS'");
            // Only the two T records are listed, newest createdate first; hidden is left out
            // though it is newest.
            Assert.Equal(new object[] { newer, older }, new[] { list.Rows[0]["id"], list.Rows[1]["id"] });
            Assert.Equal(2, list.Rows.Count);
            cs.DeleRowList(newer);
            Assert.Equal(0, cs.IfUsedcs(num));
            // The no-argument list is empty here although older still exists, and it still carries
            // the csNum column.
            Assert.Equal(0, cs.RetrieveRowList().Rows.Count);
            Assert.True(cs.RetrieveRowList().Columns.Contains("csNum"));
        }

        [Fact]
        public void GridEditsClients()
        {
            DataTable t = cs.PublicRetrieve("select * from clients").Tables[0];
            using (DataGridView grid = new DataGridView())
            {
                grid.DataSource = t;
                DataRow dr = cs.PublicAddRow(grid, t, "clients", "id", true);
                dr["clientNo"] = "C1";
                dr["extra"] = "T";
            }
            // With index 0 and one row present, the new row is expected at position 1.
            Assert.Equal(1, cs.PublicInsertRow(t, "clients", "id", 0, 1));
            // Two rows are pending: one from PublicAddRow and one from PublicInsertRow.
            Assert.Equal(2, cs.PublicSaveData(t, "clients", "id"));
            Assert.Equal(2, cs.PublicIfUsedcs("select count(*) from clients"));
            Assert.True(cs.isExeist("C1", ""));
            Assert.False(cs.isExeist("C9", ""));
            cs.PublicExecuteSql("update clients set extra='H'");
            // Once extra is H, the client is no longer found.
            Assert.False(cs.isExeist("C1", ""));
            Assert.Equal(1, cs.PublicDeleteRow("clients", "id", (long)t.Rows[0]["id"]));
        }

        [Fact]
        public void PublicInsertRowGoesFirstOnAnEmptyGridElseAfterTheIndex()
        {
            DataTable t = cs.PublicRetrieve("select * from clients where 1=2").Tables[0];
            // On an empty table the index 5 is ignored and the row goes first.
            Assert.Equal(0, cs.PublicInsertRow(t, "clients", "id", 5, 0));
            cs.PublicInsertRow(t, "clients", "id", 0, 1);
            Assert.Equal(2, cs.PublicInsertRow(t, "clients", "id", 1, 2));
            // Ids are expected to ascend in row order.
            Assert.True((long)t.Rows[0]["id"] < (long)t.Rows[1]["id"] && (long)t.Rows[1]["id"] < (long)t.Rows[2]["id"]);
        }

        [Fact]
        public void NoticeBoardKeepsItsText()
        {
            // The apostrophe checks that quoted text is stored and read back intact.
            cs.SaveZhiDu("Closed on Monday's holiday");
            Assert.Equal("Closed on Monday's holiday", cs.GetZhiDu());
        }

        [Fact]
        public void ChatMessageReachesOtherUsersOnly()
        {
            cs.PublicExecuteSql("insert into users(Username,memo3) values('ann','正式服务器'),('bob','测试服务器')");
            for (int i = 0; i < 51; i++) cs.InsertTrend("hello", "message " + i);
            // The sender is expected not to see its own messages.
            Assert.Equal(0, cs.RetrieveTrend().Rows.Count);
            Var.Userid = "2";
            DataTable seen = cs.RetrieveTrend();
            Var.Userid = "1";
            // Another user sees at most 50, newest first: message 50 was inserted last.
            Assert.Equal(50, seen.Rows.Count);
            Assert.Equal("message 50", seen.Rows[0]["Memo"]);
            // ann, whose memo3 is 正式服务器, is the only user listed; bob's memo3 differs.
            Assert.Equal("ann", cs.RetrieveUsers().Rows[0][0]);
            Assert.Equal(1, cs.RetrieveUsers().Rows.Count);
        }
    }
}
