/*
 * Tests export bills through OparateExport and borrow slips through BorrowLogic against the
 * database. NewExport builds a header with two detail lines and saves them in one call, returning
 * the generated exportid. The export tests then list, reopen, edit, mark as default for a mode and
 * csid, clear and delete those exports. The borrow test takes a slip from new through numbering,
 * lookup and auditing, and checks that DelBill leaves a slip with auditing 2 in place.
 */
using System.Data;
using customs_bll;
using Xunit;

namespace customs.Tests
{
    public class ExportTests : IClassFixture<Db>
    {
        private readonly OparateExport export = new OparateExport();
        private readonly CallService op = new CallService();

        private long NewExport(int csid, string mode)
        {
            DataSet ds = export.AddRow();
            DataRow head = ds.Tables[0].Rows[0];
            head["csid"] = csid;
            head["mode"] = mode;
            for (int i = 1; i <= 2; i++)
            {
                // Detail rows are filled by position: a fresh id, the header's exportid, a text
                // value and a sequence number. The column order of Tables[1] must match this
                // order.
                ds.Tables[1].Rows.Add(op.GetTableId("wt_customs_exportdetail"), head["exportid"], "s", i);
            }
            // Three saved rows means the header plus the two lines.
            Assert.Equal(3, export.SaveData(ds));
            return (long)head["exportid"];
        }

        [Fact]
        public void ExportIsSavedListedOpenedChangedAndDeleted()
        {
            DataSet ds = export.AddRow();
            // A new export starts with csid 1, inputer tester and no detail lines.
            Assert.Equal("1 tester 0", ds.Tables[0].Rows[0]["csid"] + " " + ds.Tables[0].Rows[0]["inputer"] + " " + ds.Tables[1].Rows.Count);
            long id = NewExport(1, "A"), newer = NewExport(1, "A"), elsewhere = NewExport(2, "A");
            DataTable list = export.RetrieveList(" and mode='A'");
            // Three mode A exports exist but only two are listed, so RetrieveList is expected to
            // keep to csid 1 by itself. Rows come newest first, so newer precedes id.
            Assert.Equal(new object[] { newer, id }, new[] { list.Rows[0]["exportid"], list.Rows[1]["exportid"] });
            Assert.Equal(2, list.Rows.Count);
            DataSet open = export.RetrieveRow(id);
            Assert.Equal(2, open.Tables[1].Rows.Count);
            open.Tables[1].Rows[0]["remark"] = "checked";
            // Only the edited detail row is written, so the save reports 1.
            Assert.Equal(1, export.SaveData(open));
            Assert.Equal("1", op.ReturnValue("select count(*) from wt_customs_exportdetail where remark='checked'"));
            export.DelBill(id);
            // Joining the two counts gives 00 only when both the header and its lines are gone.
            Assert.Equal("00", op.ReturnValue("select count(*) from wt_customs_export where exportid=" + id) + op.ReturnValue("select count(*) from wt_customs_exportdetail where exportid=" + id));
        }

        [Fact]
        public void DefaultExportOfAMode()
        {
            long first = NewExport(1, "B"), second = NewExport(1, "B"), other = NewExport(2, "C");
            // Setdef takes mode, csid and exportid. Setting B for csid 1 must leave the C default
            // of csid 2 in place, which is why two rows are flagged in total.
            export.Setdef("C", 2, other);
            export.Setdef("B", 1, second);
            Assert.Equal(second.ToString(), op.ReturnValue("select exportid from wt_customs_export where developalt='1' and mode='B'"));
            Assert.Equal("2", op.ReturnValue("select count(*) from wt_customs_export where developalt='1'"));
            // ClearDef sets developalt back to 0 rather than to null.
            export.ClearDef("B", 1);
            Assert.Equal("0", op.ReturnValue("select developalt from wt_customs_export where exportid=" + second));
        }

        [Fact]
        public void BorrowSlipIsNumberedAuditedAndOnlyUnauditedDeleted()
        {
            BorrowLogic borrow = new BorrowLogic();
            DataSet ds = borrow.InsertRow();
            DataRow dr = ds.Tables[0].Rows[0];
            // A fresh slip is expected to read state 新建, auditing 0 and quantity 1.
            Assert.Equal("新建 0 1", dr["state"] + " " + dr["auditing"] + " " + dr["quantity"]);
            Assert.Equal(1, borrow.SaveData(ds));
            long id = (long)dr["borrowid"];
            Assert.StartsWith("JY", dr["borrowno"].ToString());
            Assert.Equal(1, borrow.Ifexist(dr["borrowno"].ToString()));
            Assert.Equal(id, borrow.RetrieveRowList(" and borrowno='" + dr["borrowno"] + "'").Rows[0]["borrowid"]);
            Assert.Equal(dr["borrowno"], borrow.RetrieveRow(id).Tables[0].Rows[0]["borrowno"]);
            // Auditing is nulled on every slip, and isAuditing is expected to report 9 for a null
            // value.
            op.ExecuteSql("update wt_customs_borrow set auditing=null");
            Assert.Equal("9", borrow.isAuditing(id.ToString()));
            Assert.Equal(1, borrow.SetAuditing(id.ToString(), "2"));
            DataRow audited = borrow.RetrieveRow(id).Tables[0].Rows[0];
            Assert.Equal("2 审核 True", audited["auditing"] + " " + audited["state"] + " " + (audited["auditdate"] is System.DateTime));
            // DelBill is expected to leave this slip in place while its auditing is 2. After
            // auditing is set to 1, the second delete removes it.
            borrow.DelBill(id);
            Assert.Equal(1, borrow.Ifexist(dr["borrowno"].ToString()));
            borrow.SetAuditing(id.ToString(), "1");
            borrow.DelBill(id);
            Assert.Equal(0, borrow.Ifexist(dr["borrowno"].ToString()));
        }
    }
}
