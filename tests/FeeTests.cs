/*
 * Tests FeeLogic's receivable (Y) and payable (N) fee bills, tied to a declaration by customsid,
 * against seeded tables. The constructor wipes and reseeds one foreign bill with customsid 5,
 * broker 7 and owner 9, so every test sees the same joins. Fees builds fee rows from an inline
 * select, and AddLines moves the detail table for a bill id into that bill's set. The tests then
 * add fees, save, number, list, audit and invalidate bills, and read fee codes, prices and trucks.
 * Some results depend on the global Var.Username and Var.Feetable.
 */
using System;
using System.Data;
using customs_bll;
using GlobaVariable;
using Xunit;

namespace customs.Tests
{
    public class FeeTests : IClassFixture<Db>
    {
        private readonly FeeLogic fee = new FeeLogic();
        private readonly CallService op = new CallService();

        /// <summary>
        /// xUnit creates a new instance for each test, so this reseeding runs before every test.
        /// The deletes and inserts go to the server as one batch.
        /// </summary>
        public FeeTests()
        {
            op.ExecuteSql("delete from BBT_ForeignBill delete from broker delete from BBT_Customer;" +
                "insert into BBT_ForeignBill(customsid,customs_no,Status,Pack_no,Weight,TaxType,Broker_id,Owner_id) values(5,'D5','X',3,40,'A',7,9);" +
                "insert into broker values(7,'Brokers Ltd'); insert into BBT_Customer values(9,'T9','Owner Co','N')");
        }

        private DataRow[] Fees(string name, string code, int total)
        {
            // Returns one row shaped like a fee line, with Amount and Total both set to total. The
            // name is written as an N literal so that non-ASCII names keep their characters.
            return op.ReturnDataTable("select N'" + name + "' fee_name,'CNY' Currency,1 Exchange_rate,1 Fee_rate," + total + " Amount," + total + " Total,0 Locked_Fee,'fee' Fee_type,'" + code + "' Fee_code").Select();
        }

        // the screen adds the new bill's lines table as the set's second table
        private DataTable AddLines(DataSet ds, long id)
        {
            DataSet fr = fee.FeeRetrieveRow(id, "fee");
            DataTable lines = fr.Tables["detail"];
            // A DataTable can belong to only one DataSet, so the table must leave the retrieved
            // set before ds.Tables.Add will accept it.
            fr.Tables.Remove(lines);
            ds.Tables.Add(lines);
            return lines;
        }

        [Fact]
        public void FeeBillIsNumberedSavedListedAndMadeInvalid()
        {
            DataSet ds = fee.InsertRow("Y");
            DataRow head = ds.Tables[0].Rows[0];
            long id = (long)head["Financial_mid"];
            head["Customsid"] = 5;
            DataTable lines = AddLines(ds, id);
            // AddDetail returns the line count after adding. A second F01 still leaves two lines,
            // so a fee code that is already present is not added again.
            Assert.Equal(1, fee.AddDetail(lines, id, Fees("报关费", "F01", 150)));
            Assert.Equal(2, fee.AddTabDetail(lines, id, Fees("商检费", "F02", 80)));
            Assert.Equal(2, fee.AddDetail(lines, id, Fees("报关费", "F01", 150)));
            // The header plus two lines makes 3 saved rows. Financial_no is assigned during this
            // save.
            Assert.Equal(3, fee.SaveData(ds, "Y"));
            string no = head["Financial_no"].ToString();
            Assert.StartsWith("SR0", no);
            Assert.Equal(1, fee.isExists(no));
            ds.AcceptChanges();
            head["Payvouche_no"] = "V1";
            // After AcceptChanges only the header edit is written, and the existing number is
            // kept.
            Assert.Equal(1, fee.SaveData(ds, "Y"));
            Assert.Equal(no, head["Financial_no"]);
            DataSet back = fee.FeeRetrieveRow(id, "fee");
            Assert.Equal(2, back.Tables["detail"].Rows.Count);
            Assert.Equal(id, back.Tables["main"].Rows[0]["Financial_mid"]);
            DataRow listed = fee.RetrieveRowList("Y", " and Financial_mid=" + id).Rows[0];
            // The list joins the seeded foreign bill, so its Pack_no 3, Weight 40 and TaxType A
            // appear on the fee bill row.
            Assert.Equal("3 40 A", listed["Pack_no"] + " " + Convert.ToInt32(listed["Weight"]) + " " + listed["TaxType"]);
            // After DeleFeeRowList the bill is expected to drop out of the list and lose its
            // detail lines.
            fee.DeleFeeRowList(id);
            Assert.Equal(0, fee.RetrieveRowList("Y", " and Financial_mid=" + id).Rows.Count);
            Assert.Equal(0, fee.FeeRetrieveRow(id, "fee").Tables["detail"].Rows.Count);
        }

        [Fact]
        public void DeclarationFeesAreSavedFoundAndMadeInvalid()
        {
            DataSet ds = fee.FeeInsertRow(5, "Y");
            DataRow head = ds.Tables[0].Rows[0];
            long id = (long)head["Fee_mid"];
            // For a declaration fee bill, Fee_mid and Financial_mid hold the same id.
            Assert.Equal(id, head["Financial_mid"]);
            head["Source_type"] = "Y";
            fee.AddDetail(AddLines(ds, id), id, Fees("报关费", "F01", 150));
            // The header plus one line makes 2. Receivable numbers here start with SRF, and the
            // payable bill below gets PFF.
            Assert.Equal(2, fee.SaveFeeData(ds));
            Assert.StartsWith("SRF", head["financial_no"].ToString());
            DataSet tab = fee.TabRetrieveRow(5, "Y");
            Assert.Equal(new[] { 1, 1 }, new[] { tab.Tables[0].Rows.Count, tab.Tables[1].Rows.Count });
            DataSet own = fee.OwnerRetrieveRow(5, "Y");
            Assert.Equal(new[] { 1, 1 }, new[] { own.Tables[0].Rows.Count, own.Tables[1].Rows.Count });
            // OwnerRetrieveRow's result depends on Var.Username. The user is restored before the
            // assertion, so a failure cannot leave the changed global set for later tests.
            Var.Username = "other";
            own = fee.OwnerRetrieveRow(5, "Y");
            Var.Username = "tester";
            Assert.Equal(new[] { 0, 0 }, new[] { own.Tables[0].Rows.Count, own.Tables[1].Rows.Count });
            Assert.Equal(1, fee.isTab(id.ToString()));
            Assert.Equal(1, fee.isFinancial(id.ToString()));
            DataSet payable = fee.FeeInsertRow(5, "N");
            AddLines(payable, (long)payable.Tables[0].Rows[0]["Fee_mid"]);
            fee.SaveFeeData(payable);
            Assert.StartsWith("PFF", payable.Tables[0].Rows[0]["financial_no"].ToString());
            DataRow latest = fee.RetrieveList().Select("customsid=5")[0];
            // The payable bill for customsid 5 is listed with type N, owner text 本公司 and the
            // seeded broker name.
            Assert.Equal("N 本公司 Brokers Ltd", latest["Type"] + " " + latest["OwnerName"] + " " + latest["Broker_Name"]);
            op.ExecuteSql("update BBT_ForeignBill set Status='N'");
            DataTable row = fee.RetrieveRow(5).Tables[0];
            // Once the foreign bill's status is N, RetrieveRow(5) returns two rows carrying the
            // seeded broker and owner names.
            Assert.Equal("2 Brokers Ltd Owner Co", row.Rows.Count + " " + row.Rows[0]["Broker_Name"] + " " + row.Rows[0]["OwnerName"]);
            // DelBill works by customsid. Afterwards the receivable bill no longer counts for
            // isFinancial and has no lines.
            fee.DelBill(5);
            Assert.Equal(0, fee.isFinancial(id.ToString()));
            Assert.Equal(0, fee.TabRetrieveRow(5, "Y").Tables[1].Rows.Count);
        }

        [Fact]
        public void FeeCodesNameAndPriceFees()
        {
            Assert.Equal("报关费,CNY", fee.GetFeeCode("F01", "Y"));
            // An unknown code gives just the separating comma. GetFeeAmt gives 0 for an unknown
            // code.
            Assert.Equal(",", fee.GetFeeCode("ZZ", "Y"));
            Assert.Equal(150, fee.GetFeeAmt("F01", "Y"));
            Assert.Equal(0, fee.GetFeeAmt("ZZ", "Y"));
            // Headers 901 to 903 give customsid 6 three fees with different fee_menu values and
            // codes. The two detail rows under Fee_mid 900 feed GetPayFeeName in their order.
            op.ExecuteSql("insert into BBT_FeePayment(Financial_mid,Fee_mid,Customsid,Invalid,fee_menu,fee_code,orderid) values(901,901,6,'N','N','F02',1),(902,902,6,'N','y','ZZ',2),(903,903,6,'N','n','N9',3);" +
                "insert into BBT_FeePayment_detail(Fee_did,Fee_mid,fee_name,fee_code,Fee_type,Locked_Fee,Invalid,fee_menu,orderid) values(801,900,N'关税','C01','fee',0,'N','y',1),(802,900,N'代理费','F01','fee',0,'N','n',2)");
            // The global fee table gains N9 for type N only, priced 50.
            Var.Feetable.Rows.Add("N9", "N", "payable only", "CNY", 50);
            DataTable pay = fee.GetCustomPayFee(6);
            // Only F02 takes its price, 80. ZZ and N9 come back with rate 0.
            Assert.Equal("F02 80 | 0 | 0", pay.Rows[0]["Fee_code"] + " " + pay.Rows[0]["Fee_rate"] + " |" + pay.Rows[1]["Fee_code"] + " " + pay.Rows[1]["Fee_rate"] + " |" + pay.Rows[2]["Fee_code"] + " " + pay.Rows[2]["Fee_rate"]);
            Assert.Equal(new object[] { "关税", "代理费" }, new[] { fee.GetPayFeeName(900).Rows[0]["fee_name"], fee.GetPayFeeName(900).Rows[1]["fee_name"] });
            DataTable lines = fee.FeeRetrieveRow(901, "fee").Tables["detail"];
            fee.SetRetrieveFee(lines, pay.Select(), 901);
            // Applying the same fees twice still leaves one line, and of the three rows only F02
            // becomes a line.
            fee.SetRetrieveFee(lines, pay.Select(), 901);
            Assert.Equal("1 商检费 CNY 80", lines.Rows.Count + " " + lines.Rows[0]["fee_name"] + " " + lines.Rows[0]["currency"] + " " + lines.Rows[0]["amount"]);
            op.ExecuteSql("insert into BBT_FeePayment_detail(Fee_did,Fee_mid,fee_name,fee_code,Fee_type,Locked_Fee,Invalid) values(803,901,N'关税','C01','fee',0,'N')");
            // GetCsFee is expected to mark the existing line invalid (Y) and add the C01 line
            // stored under Fee_mid 901, which makes two rows.
            fee.GetCsFee(lines, "fee", "'X'", 901);
            Assert.Equal("Y", lines.Rows[0]["Invalid"]);
            Assert.Equal("C01 901", lines.Rows[1]["fee_code"] + " " + lines.Rows[1]["Fee_mid"]);
            Assert.Equal(2, lines.Rows.Count);
        }

        [Fact]
        public void AuditingAndTrucks()
        {
            long id = (long)fee.InsertRow("N").Tables[0].Rows[0]["Fee_mid"];
            op.ExecuteSql("insert into BBT_FeePayment(Financial_mid,Fee_mid,Invalid) values(" + id + "," + id + ",'N');" +
                "insert into BBT_Dispatch_note values('DN1','粤B123',N'王','P','5'),('DN2','粤B456',N'李','X','5')");
            fee.SetAuditing(id.ToString(), "1");
            Assert.Equal("1", fee.isAuditing(id.ToString()));
            // Both dispatch notes belong to 5, but only the one carrying P is returned.
            DataTable trucks = fee.GetTruckNO("5");
            Assert.Equal("1 粤B123 王", trucks.Rows.Count + " " + trucks.Rows[0]["vehicle_no"] + " " + trucks.Rows[0]["main_driver_name"]);
        }
    }
}
