/*
 * Tests ReturnBill, a header-and-lines return bill, and TurnMoneyLogic's advance transfer against
 * the database. NewBill creates a header, adds two goods lines from an inline select and saves
 * them together, returning the Return_MID. The other tests list, reopen, total, audit and delete
 * bills made this way. Goods names shown on lines come from customs.co_Goods rows that each test
 * inserts first.
 */
using System;
using System.Data;
using customs_bll;
using Xunit;

namespace customs.Tests
{
    public class ReturnTests : IClassFixture<Db>
    {
        private readonly ReturnBill bill = new ReturnBill();
        private readonly CallService op = new CallService();

        private long NewBill()
        {
            DataSet ds = bill.InsertRow();
            DataRow head = ds.Tables[0].Rows[0];
            // Two goods lines: number 1 with upper bound 10 and quantity 5, and number 2 with
            // upper bound 4 and quantity 3.
            DataRow[] goods = op.ReturnDataTable("select 1 opd_gNo,'kg' Unit,'C1' g_cusno,'' Remark,1 No,10 upper_bound,5 g_qty union all select 2,'kg','C2','',2,4,3").Select();
            Assert.Equal(2, bill.AddDetail(ds.Tables[1], (long)head["Return_MID"], goods));
            // Adding the same goods again still leaves two lines, so AddDetail skips goods already
            // on the table.
            Assert.Equal(2, bill.AddDetail(ds.Tables[1], (long)head["Return_MID"], goods));
            // The header plus two lines makes 3 saved rows.
            Assert.Equal(3, bill.SaveData(ds));
            return (long)head["Return_MID"];
        }

        [Fact]
        public void ReturnBillIsNumberedListedOpenedAndDeleted()
        {
            op.ExecuteSql("insert into customs.co_Goods values(1,N'钢管','C1',5)");
            DataSet ds = bill.InsertRow();
            DataRow head = ds.Tables[0].Rows[0];
            // A new bill starts with status 0, adder tester, Inaudit 0 and no lines.
            Assert.Equal("0 tester 0 0", head["Status"] + " " + head["Adder"] + " " + head["Inaudit"] + " " + ds.Tables[1].Rows.Count);
            long id = NewBill(), newer = NewBill();
            DataTable list = bill.RetrieveRowList(" and Return_MID in (" + id + "," + newer + ")");
            // Rows come newest first, so newer precedes id.
            Assert.Equal(new object[] { newer, id }, new[] { list.Rows[0]["Return_MID"], list.Rows[1]["Return_MID"] });
            Assert.StartsWith("DM", list.Rows[1]["BillNo"].ToString());
            DataSet open = bill.RetrieveRow(id);
            Assert.Equal(id, open.Tables[0].Rows[0]["Return_MID"]);
            Assert.Equal("钢管", open.Tables[1].Select("opd_gNo=1")[0]["g_name"]);
            Assert.Equal(new object[] { id, id }, new[] { open.Tables[1].Rows[0]["Return_MID"], open.Tables[1].Rows[1]["Return_MID"] });
            // Each bill's lines carry only its own Return_MID, so lines do not cross between the
            // two bills.
            Assert.Equal(new object[] { newer, newer }, new[] { bill.RetrieveRow(newer).Tables[1].Rows[0]["Return_MID"], bill.RetrieveRow(newer).Tables[1].Rows[1]["Return_MID"] });
            bill.DelBill(id);
            Assert.Equal(0, bill.RetrieveRowList(" and Return_MID=" + id).Rows.Count);
            Assert.Equal("0", op.ReturnValue("select count(*) from customs_Return_D where Return_MID=" + id));
        }

        [Fact]
        public void ReturnBillChecks()
        {
            op.ExecuteSql("insert into customs.co_Goods values(2,N'阀门','C2',3)");
            // The count is taken first because rows already in the table also count toward it.
            int named = bill.Ifexist("阀门");
            long id = NewBill(), other = NewBill();
            // TotalAmt 14 is the two upper bounds, 10 + 4.
            Assert.Equal(14.0, Convert.ToDouble(bill.Still_Amt(id).Rows[0]["TotalAmt"]));
            op.ExecuteSql("update customs_Return_D set Status='1' where Return_MID=" + id + " and opd_gNo=1");
            Assert.Equal("4 14", Convert.ToDouble(bill.Still_Amt(id).Rows[0]["TotalAmt"]) + " " + Convert.ToDouble(bill.Still_Amt(other).Rows[0]["TotalAmt"]));
            // An id with no lines still returns a row, with total 0.
            Assert.Equal(0.0, Convert.ToDouble(bill.Still_Amt(999).Rows[0]["TotalAmt"]));
            bill.SetAuditing(id.ToString(), "1");
            Assert.Equal("1 0", bill.isAuditing(id.ToString()) + " " + bill.isAuditing(other.ToString()));
            // Each new bill carries one C2 line, so the two bills raise the count by 2.
            Assert.Equal(named + 2, bill.Ifexist("阀门"));
            op.ExecuteSql("insert into wt_customs_borrow(borrowid,auditing) values(5,'1'),(6,'2')");
            // CanIfDeleRowList reads the auditing of a borrow slip: slip 5 with auditing 1 gives
            // 1, and slip 6 with auditing 2 gives 0.
            Assert.Equal(1, bill.CanIfDeleRowList(5));
            Assert.Equal(0, bill.CanIfDeleRowList(6));
        }

        [Fact]
        public void AdvanceTransferIsNumberedListedAuditedAndDeleted()
        {
            TurnMoneyLogic turn = new TurnMoneyLogic();
            DataSet ds = turn.InsertRow();
            DataRow dr = ds.Tables[0].Rows[0];
            Assert.Equal(1, turn.SaveData(ds));
            string no = dr["turnDoc"].ToString();
            long id = (long)dr["id"];
            Assert.StartsWith("YJFC", no);
            Assert.Equal(1, turn.Ifexist(no));
            DataSet older = turn.InsertRow();
            // The second transfer is dated a day earlier, so it sorts after the first.
            older.Tables[0].Rows[0]["modifydate"] = DateTime.Today.AddDays(-1);
            turn.SaveData(older);
            // This RetrieveRowList takes a whole from clause, not just a condition. The newest
            // modifydate comes first.
            Assert.Equal(id, turn.RetrieveRowList(" from turnmoney where Creator='tester'").Rows[0]["id"]);
            Assert.Equal("T tester", turn.RetrieveRow(id).Tables[0].Rows[0]["Extra"] + " " + turn.RetrieveRow(id).Tables[0].Rows[0]["Creator"]);
            turn.SetAuditing(id.ToString(), "1");
            // SetAuditing with 1 is read back as 1.
            Assert.Equal("1", turn.isAuditing(id.ToString()));
            turn.DelBill(id);
            // After DelBill the transfer number no longer exists.
            Assert.Equal(0, turn.Ifexist(no));
        }
    }
}
