using System.Data;
using customs_bll;
using Xunit;

namespace customs.Tests
{
    public class BillTests : IClassFixture<Db>
    {
        private readonly BillLogic bill = new BillLogic();
        private readonly CallService op = new CallService();

        public BillTests()
        {
            // The first deletes have no ';' between them, and the inserts use N'' literals and
            // multi-row VALUES; the whole string is one ExecuteSql call and so one transaction.
            op.ExecuteSql("delete from customs_DT delete from customs_Product delete from customs_special delete from customs_context delete from customs_member delete from customs_customer;" +
                "insert into customs_DT(DT_id,Hgc_id,Context_id,MeasureUnit,Quantity,Commodity_Name,KgWeight,Total_Price,PromotionLetter) values(1,10,3,'kg',5,N'钢管',12.5,100,'P1'),(2,10,3,'pc',1,N'阀门',2,40,'P2');" +
                "insert into customs_Product(Hgc_id,Product_no,Product_name,Duty_rate) values(10,'7304','pipe',0.05);" +
                "insert into customs_special(DT_id,Special_TariffNo) values(1,'S1');" +
                "insert into customs_context values(3,'contract 3'); insert into customs_member values('tester','Tess'); insert into customs_customer values(8,'ACME')");
        }

        private DataSet NewBill(string type)
        {
            DataSet ds = bill.InsertRow(type);
            ds.Tables[0].Rows[0]["Importer"] = 8;
            bill.AddDetail(ds.Tables[1], (long)ds.Tables[0].Rows[0]["Bill_mid"], op.ReturnDataTable("select * from customs_DT").Select());
            // Three rows are expected: the head plus the two seeded goods lines.
            Assert.Equal(3, bill.SaveData(ds, type));
            return ds;
        }

        [Fact]
        public void NewBillWithGoodsIsNumberedAndSaved()
        {
            DataSet ds = bill.InsertRow("进口");
            DataRow head = ds.Tables[0].Rows[0];
            Assert.Equal("进口 0 tester", head["Bill_type"] + " " + head["status"] + " " + head["Customs_id"]);
            Assert.Equal(0, ds.Tables[1].Rows.Count);
            DataRow[] goods = op.ReturnDataTable("select * from customs_DT").Select();
            Assert.Equal(2, bill.AddDetail(ds.Tables[1], (long)head["Bill_mid"], goods));
            // Adding the same goods again still reports 2, and the save below still writes 3 rows,
            // so repeated goods are not expected as extra lines.
            Assert.Equal(2, bill.AddDetail(ds.Tables[1], (long)head["Bill_mid"], goods));
            Assert.Equal(12.5m, ds.Tables[1].Rows[0]["Weight"]);
            Assert.Equal(3, bill.SaveData(ds, "进口"));
            // Import bills are expected to get the IM prefix, and export bills EX.
            Assert.StartsWith("IM", head["Bill_no"].ToString());
            Assert.Equal(1, bill.Ifexist(head["Bill_no"].ToString()));
            Assert.StartsWith("EX", NewBill("出口").Tables[0].Rows[0]["Bill_no"].ToString());
        }

        [Fact]
        public void BillIsListedOpenedChangedAndKeepsItsNumber()
        {
            DataSet ds = NewBill("进口");
            long id = (long)ds.Tables[0].Rows[0]["Bill_mid"];
            long newer = (long)NewBill("进口").Tables[0].Rows[0]["Bill_mid"];
            // The list is expected newest first, so the second bill created heads it; the filter
            // text begins with and.
            Assert.Equal(newer, bill.RetrieveRowList("进口", " and Importer=8").Rows[0]["Bill_mid"]);
            DataSet open = bill.RetrieveRow(id);
            DataRow line = open.Tables[1].Select("DT_id=1")[0];
            Assert.Equal("7304 P1 S1", line["Product_no"] + " " + line["PromotionLetter"] + " " + line["Special_TariffNo"]);
            open.Tables[0].Rows[0]["Context_id"] = 3;
            line["Quantity"] = 7;
            // Only the head's Context_id and one line's Quantity changed, so two rows are written.
            Assert.Equal(2, bill.SaveData(open, "进口"));
            DataRow listed = bill.RetrieveRowList("进口", " and customs_bill_m.Context_id=3").Rows[0];
            Assert.Equal("contract 3 Tess ACME", listed["context_name"] + " " + listed["RealName"] + " " + listed["Customer_name"]);
            // Saving an opened bill must keep its first bill number.
            Assert.Equal(ds.Tables[0].Rows[0]["Bill_no"], listed["Bill_no"]);
            Assert.Equal(7m, bill.RetrieveRow(id).Tables[1].Select("DT_id=1")[0]["Quantity"]);
        }

        [Fact]
        public void FlagsFinanceAndDelete()
        {
            long id = (long)NewBill("进口").Tables[0].Rows[0]["Bill_mid"];
            bill.SetAuditing(id.ToString(), "1");
            Assert.Equal("1", bill.isAuditing(id.ToString()));
            Assert.Equal(1, bill.UpdateEmail(id));
            Assert.Equal(id.ToString(), bill.Financial(id).Tables[0].Rows[0]["fin_m_memo"]);
            bill.DelBill(id);
            // The two counts are concatenated, so 00 means neither head nor detail rows remain.
            Assert.Equal("00", op.ReturnValue("select count(*) from customs_bill_m where Bill_mid=" + id) + op.ReturnValue("select count(*) from customs_bill_d where Bill_mid=" + id));
        }

        [Fact]
        public void BillFeesAreSummedAndDeleted()
        {
            op.ExecuteSql("insert into customs_bill_fee values(5); insert into customs_bill_fee_d values(5,30),(5,12.5)");
            Assert.Equal(43, bill.CanIfDeleRowList(5));
            Assert.Equal(0, bill.CanIfDeleRowList(6));
            bill.DeleFeeRowList(5);
            Assert.Equal(0, bill.CanIfDeleRowList(5));
            Assert.Equal("0", op.ReturnValue("select count(*) from customs_bill_fee_d where fee_mid=5"));
            Assert.Equal("0", op.ReturnValue("select count(*) from customs_bill_fee"));
        }
    }
}
