using System;
using System.Data;
using System.Linq;
using Finacle_Import;
using Xunit;

namespace SampleForBulkImport.Tests
{
    // DB.cs's own methods against the SQL Server stand-in. They use TDS2016, which the job tests leave alone.
    [Collection("Site")]
    public class DatabaseTests
    {
        readonly TestSite site;

        public DatabaseTests(TestSite site)
        {
            this.site = site;
            // The connection string is set on a throwaway DB instance, and each test then creates
            // fresh DB objects, so the tests depend on this setting reaching those instances.
            new DB().SetConnectionString("Data Source=127.0.0.1," + site.Port + ";User ID=sa;Password=x;Initial Catalog=TDS2016");
        }

        /// <summary>
        /// Each spec entry is a type letter followed by a name: i gives int, d gives DateTime and
        /// any other letter gives string. For example, iBranchID becomes an int column BranchID and
        /// sName a string column Name. Row values must follow the spec's order.
        /// </summary>
        static DataTable Table(string columns, params object[][] rows)
        {
            var table = new DataTable();
            foreach (var c in columns.Split(','))
                table.Columns.Add(c.Substring(1), c[0] == 'i' ? typeof(int) : c[0] == 'd' ? typeof(DateTime) : typeof(string));
            foreach (var row in rows) table.Rows.Add(row);
            return table;
        }

        // DEDUCTEE as the salary writer (5.cs) sends it: ordinal 0 is the identity's dummy.
        int InsertDeductee(int branchId, string name, string pan, string referenceNo)
        {
            var table = Table("iSno,iBranchID,iSerialNo,sName,sPAN,sPanRef,sA1,sA2,sA3,sA4,sCity,iState,sPin,sRef",
                new object[] { -1, branchId, 0, name, pan, "", "1 MAIN ROAD", "", "", "", "CHENNAI", 29, "600004", referenceNo });
            Assert.True(new DB().BulkInsert(table, "Deductee"));
            return (int)site.Data.Rows("TDS2016", "DEDUCTEE").Last()["DEDUCTEEID"];
        }

        [Fact]
        public void BranchListsCarryCodesAndParentCode()
        {
            var branches = new DB().GetCompanyBranchesDetail();
            Assert.Contains(branches, b => b.Code == "000101" && b.ID == 1);
            Assert.Contains(branches, b => b.Code == "000102" && b.ID == 2);

            var withParent = new DB().GetCompanyBranchesDetailWithParent();
            var child = withParent.Single(b => b.Code == "000202");
            var parent = withParent.Single(b => b.ID == child.ParentID);
            Assert.Equal("000201", parent.Code);
            Assert.Equal(parent.Code, child.ParentBranchCode);
            Assert.False(child.IsZonalOffice);
        }

        [Fact]
        public void NewDeducteeIsReadBackAndCountsAsLinkedAfterNonEmployeeInsert()
        {
            // Its iid value 2 is the branch ID that the branch test pairs with code 000102, which
            // is why the lookup by 000102 finds this deductee.
            var interest = Table("iSno,iid,iRec_Typ,sName,sPAN,sPanRefernce,sA1,sA2,sA3,sA4,sA5,iSTATE,sPIN,sEMAIL,sMOBILE,sREMARKS,iFLXZ01,sFLXV01",
                new object[] { -1, 2, 0, "SITA DEVI", "PANNOTAVBL", "NOPAN00001", "4 LINK ROAD", "ANDHERI WEST", "MUMBAI", "", "", 19, "400053", "", "", "", 0, "" });
            Assert.True(new DB().BulkInsert(interest, "Deductee"));

            var unlinked = new DB().GetAllDeducteeBasedOnPanAndBranch("000102", "PANNOTAVBL", false);
            var row = unlinked.AsEnumerable().Single(r => r.Field<string>("DEDUCTEENAME") == "SITA DEVI");
            int id = row.Field<int>("DEDUCTEEID");
            Assert.Equal(id, (int)site.Data.Rows("TDS2016", "DEDUCTEE").Single(r => (string)r["DEDUCTEENAME"] == "SITA DEVI")["DEDUCTEEID"]);
            Assert.Equal("000102", row.Field<string>("BRANCHCODE"));
            Assert.DoesNotContain(new DB().GetAllDeducteeBasedOnPanAndBranch("000102", "PANNOTAVBL", true).AsEnumerable(), r => r.Field<int>("DEDUCTEEID") == id);

            // Linking the deductee through a NONEMPLOYEE row with its ID moves it from the false
            // list to the true list. Its iSerialNo of 1 is what the serial number query is
            // expected to return.
            var link = Table("iSerialNo,iNoSalFlag,iid,iRec_Typ,iDEDUCTIONFLAG,iPANCHECKFLAG,iInputMedia", new object[] { 1, 1, id, 2, 1, 1, 0 });
            Assert.True(new DB().BulkInsert(link, "NONEMPLOYEE"));
            Assert.Contains(new DB().GetAllDeducteeBasedOnPanAndBranch("000102", "PANNOTAVBL", true).AsEnumerable(), r => r.Field<int>("DEDUCTEEID") == id);
            Assert.Equal(1, new DB().GetAllSerailNoBasedOnPanAndBranch("000102", "PANNOTAVBL").AsEnumerable().Single().Field<int>("SERIALNO"));
        }

        [Fact]
        public void ReferenceUpdateIsCommittedAndSeenByTheNextRead()
        {
            int id = InsertDeductee(4, "KAMALA IYER", "DEFPI4567P", "OLD01");
            var employee = Table("iSerialNo,iEmployeeID,iDeducteeID,sDesignation,dFrom,dTo,iGender,iSenior",
                new object[] { 1, -1, id, "", new DateTime(2019, 4, 1), new DateTime(2020, 3, 31), 1, 2 });
            Assert.True(new DB().BulkInsert(employee, "EMPLOYEE"));

            var destination = new DB().GetExistingEmployeeBasedOnPan("4", "DEFPI4567P");
            Assert.Equal("OLD01", destination.AsEnumerable().Single().Field<string>("REFERENCENO"));
            var source = Table("iDEDUCTEEID,sREFERENCENO", new object[] { id, "EMP102" });
            // The source pairs the deductee ID with a new reference. After the update, a lookup by
            // EMP102 finds the employee under branch code 000202, and a lookup by OLD01 finds
            // nothing.
            Assert.True(new DB().UpdateEmployeeRefDetail(source, destination));

            var read = new DB().GetEmployeesDetail("4", "EMP102", true).AsEnumerable().Single();
            Assert.Equal(id, read.Field<int>("DEDUCTEEID"));
            Assert.Equal("000202", read.Field<string>("BRANCHCODE"));
            Assert.Empty(new DB().GetEmployeesDetail("4", "OLD01", true).AsEnumerable());
        }
    }
}
