/*
 * Tests OparateEmp and its sibling record classes against the database. Employee saves one
 * employee with a chosen birthday, contract end and department, using E plus the generated TableId
 * as the employee number. The tests cover saving and the refusal of a repeated id, and birthday
 * and contract reminders filtered by department. A theory loads five record classes by name and
 * runs each through save, list, open and an audit that toggles IfEffect. Work records are saved
 * from the list table itself.
 */
using System;
using System.Data;
using customs_bll;
using Xunit;

namespace customs.Tests
{
    public class StaffTests : IClassFixture<Db>
    {
        private readonly OparateEmp emp = new OparateEmp();

        /// <summary>
        /// Missing dates are stored as DBNull. The cast to object lets ?? choose between a boxed
        /// DateTime and DBNull.Value.
        /// </summary>
        private long Employee(string name, DateTime? birthday, DateTime? contractTo, int dep = 1)
        {
            DataSet ds = emp.InsertEmpRow();
            DataRow dr = ds.Tables[0].Rows[0];
            dr["UserName"] = name;
            dr["EmpName"] = name;
            dr["EmpNo"] = "E" + dr["TableId"];
            dr["DepID"] = dep;
            dr["PosID"] = 2;
            dr["BirthDay"] = (object)birthday ?? DBNull.Value;
            dr["ContractDateTo"] = (object)contractTo ?? DBNull.Value;
            Assert.Equal(1, emp.SaveEmpData(ds));
            return (long)dr["TableId"];
        }

        [Fact]
        public void EmployeeIsSavedFoundListedAndRemoved()
        {
            // Department 1 and position 2 are inserted so that the list can show their names.
            new CallService().ExecuteSql("insert into RoutineAid.SYCDepart values(1,N'报关部') insert into [RoutineAid].[SYCPosition] values(2,N'经理')");
            DataRow dr = emp.InsertEmpRow().Tables[0].Rows[0];
            // A new employee starts with status 0, title 职员, LogOn 启用 and adder tester.
            Assert.Equal("0 职员 启用 tester", dr["Status"] + " " + dr["title"] + " " + dr["LogOn"] + " " + dr["Adder"]);
            long id = Employee("wang", null, null);
            Assert.Equal(1, emp.IsExist("wang"));
            DataRow listed = emp.RetrieveEmpList(" and a.UserName='wang'").Rows[0];
            Assert.Equal("报关部 经理", listed["DepName"] + " " + listed["PosName"]);
            Assert.Equal("wang", emp.RetrieveEmpRow(id).Tables[0].Rows[0]["EmpName"]);
            DataSet again = emp.InsertEmpRow();
            again.Tables[0].Rows[0]["TableId"] = id;
            // Saving a set whose TableId already exists returns -1 instead of inserting.
            Assert.Equal(-1, emp.SaveEmpData(again));
            emp.DelUser(id);
            Assert.Equal(0, emp.IsExist("wang"));
        }

        [Fact]
        public void RemindersListOnlyWhomTheirQueriesSay()
        {
            DateTime today = DateTime.Today;
            // 2000 is a leap year, so today's month and day always form a valid date in it, even
            // on 29 February.
            long born = Employee("born today", new DateTime(2000, today.Month, today.Day), null);
            Employee("born yesterday", new DateTime(2000, today.AddDays(-1).Month, today.AddDays(-1).Day), null);
            Employee("born today in 2", new DateTime(2000, today.Month, today.Day), null, 2);
            // Birthdays are expected to be listed only while today plus 10 days falls in the same
            // month. On the 25th of a 30-day month, day 35 falls in the next month, so nothing is
            // expected. Yesterday's birthday is never listed.
            int listed = today.AddDays(10).Month == today.Month ? 1 : 0;
            Assert.Equal(2 * listed, emp.BirthdayRemind("").Rows.Count);
            DataRow[] birthdays = emp.BirthdayRemind(" and a.DepID=1").Select();
            Assert.Equal(listed, birthdays.Length);
            if (birthdays.Length > 0)
            {
                // age is the current year minus 2000.
                Assert.Equal(born + " " + (today.Year - 2000), birthdays[0]["TableId"] + " " + birthdays[0]["age"]);
            }
            Employee("ends soon", null, today.AddDays(10));
            Employee("ended long ago", null, today.AddDays(-100));
            Employee("ends next year", null, today.AddDays(365));
            Employee("ends soon in 2", null, today.AddDays(5), 2);
            // Of the four contracts, only those ending in 10 and in 5 days are listed. The one
            // long ended and the one ending next year are left out.
            Assert.Equal(2, emp.EmpContRemind("").Rows.Count);
            Assert.Equal("ends soon in 2", emp.EmpContRemind(" and a.DepID=2").Rows[0]["EmpName"]);
            DataTable contracts = emp.EmpContRemind(" and a.DepID=1");
            // contract reads -10 for a contract ending in 10 days: the day count from the end date
            // back to today.
            Assert.Equal("1 ends soon -10", contracts.Rows.Count + " " + contracts.Rows[0]["EmpName"] + " " + contracts.Rows[0]["contract"]);
        }

        [Theory]
        [InlineData("Check", "CheckDate")]
        [InlineData("Move", "Date")]
        [InlineData("PayAdj", "Date")]
        [InlineData("Randp", "Date")]
        [InlineData("Train", "Date")]
        public void RecordIsSavedListedOpenedAndAudited(string kind, string dateColumn)
        {
            // Each kind names the class customs_bll.OparateEmp plus kind in the OparateEmp
            // assembly. The instance is used through dynamic, so its method names are bound only
            // at run time.
            dynamic o = Activator.CreateInstance(typeof(OparateEmp).Assembly.GetType("customs_bll.OparateEmp" + kind));
            // The Move class names its save SavData, so the delegate calls that for Move and
            // SaveData for every other kind.
            Func<DataSet, int> save = ds => kind == "Move" ? o.SavData(ds) : o.SaveData(ds);
            DataSet set = o.InsertRow();
            DataRow dr = set.Tables[0].Rows[0];
            // dateColumn names each kind's date column. New records start with dr 0, IfEffect 0
            // and that date set to today.
            Assert.Equal("0 0 " + DateTime.Today, dr["dr"] + " " + dr["IfEffect"] + " " + dr[dateColumn]);
            Assert.Equal(1, save(set));
            long id = (long)dr["TableID"];
            DataSet copy = o.InsertRow();
            copy.Tables[0].Rows[0]["TableID"] = id;
            // A second record with the same TableID returns -1.
            Assert.Equal(-1, save(copy));
            Assert.Equal(1, ((DataTable)o.RetrieveList("where dr=0 and TableID=" + id)).Rows.Count);
            // Audit toggles IfEffect: the first call sets it to 1 and the next sets it back to 0.
            Assert.Equal(1, o.Audit(id.ToString()));
            Assert.Equal("1", ((DataSet)o.RetrieveRow(id)).Tables[0].Rows[0]["IfEffect"]);
            o.Audit(id.ToString());
            Assert.Equal("0", ((DataSet)o.RetrieveRow(id)).Tables[0].Rows[0]["IfEffect"]);
        }

        [Fact]
        public void WorkRecordsAreListedWithTheEmployeeAndSaved()
        {
            long id = Employee("li", null, null);
            OparateEmpWork work = new OparateEmpWork();
            DataTable t = work.RetrieveList(" and a.UserId=" + id);
            // Rows are added by position: a fresh id from GetTableId, the employee id, then the
            // remark.
            t.Rows.Add(new CallService().GetTableId("RoutineAid.SYCEmpWork_M"), id, "night shift");
            t.Rows.Add(new CallService().GetTableId("RoutineAid.SYCEmpWork_M"), id, "late shift");
            Assert.Equal(2, work.SaveData(t));
            // After saving, the rows are back to Unchanged, so a later save writes only new edits.
            Assert.Equal(DataRowState.Unchanged, t.Rows[0].RowState);
            t = work.RetrieveList(" and a.UserId=" + id);
            Assert.Equal("li E" + id + " night shift", t.Rows[0]["EmpName"] + " " + t.Rows[0]["EmpNo"] + " " + t.Rows[0]["Remark"]);
            Assert.Equal("li E" + id + " late shift", t.Rows[1]["EmpName"] + " " + t.Rows[1]["EmpNo"] + " " + t.Rows[1]["Remark"]);
            t.Rows[0]["Remark"] = "day shift";
            // Only the edited row is written.
            Assert.Equal(1, work.SaveData(t));
            Assert.Equal("day shift", work.RetrieveList(" and a.UserId=" + id).Rows[0]["Remark"]);
        }
    }
}
