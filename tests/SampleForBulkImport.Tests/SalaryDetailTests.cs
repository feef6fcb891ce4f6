/*
 * Tests the Salary Detail import of 127-field caret lines. Two base employee lines are varied
 * field by field through With, written to the site folder and imported for 2019-20. The stored
 * DEDUCTEE, EMPLOYEE and SALARYDETAIL rows, and the SALARYDETAIL child tables, are then checked
 * against the totals the lines imply. Error cases read ErrorsSalaryDetail.html from the site's
 * text-import folder for the year and check that no employee of the failed file was stored.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace SampleForBulkImport.Tests
{
    [Collection("Site")]
    public class SalaryDetailTests
    {
        readonly TestSite site;
        public SalaryDetailTests(TestSite site) { this.site = site; }

        // The two employees of the notes (127 ^-separated fields each): 80C (PPF) and 80D, Section 10(13A); a senior with 80TTB.
        const string Emp001 = "000101^EMP001^RAVI KUMAR^ABCPK1234L^M^N^01/04/2019^31/03/2020^12 MG ROAD^^^^BENGALURU^15^560001^600000^120000^^2400^0^P.P.F. #^150000^Medical Ins. Prem. (For Self & Dependent) **^25000^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^12130^0^^^^^50000^^10(13A)^60000^HRA EXEMPTION^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^";
        const string Emp002 = "000102^EMP002^ANITA SHARMA^ABCPS5678M^F^SC^01/04/2019^31/03/2020^4 PARK STREET^^^^MUMBAI^19^400001^400000^^^2400^0^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^2380^0^^^^^50000^40000^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^";

        // The line with the given 1-based columns replaced: (column, value) pairs.
        static string With(string line, params object[] changes)
        {
            // The field count check covers both base lines and catches any change that would add
            // or drop a caret.
            var fields = line.Split('^');
            Assert.Equal(127, fields.Length);
            // Pairs are (1-based column, new text); e.g. (2, "EMP201") replaces fields[1], the
            // reference.
            for (int i = 0; i < changes.Length; i += 2)
                fields[(int)changes[i] - 1] = (string)changes[i + 1];
            return string.Join("^", fields);
        }

        // Imports the lines as Salary Detail for 2019-20; returns the closed message box and the form's View Errors link state.
        (Box box, bool link) Import(params string[] lines)
        {
            // Unlike the interest tests, the file is written into the site folder.
            var path = Path.Combine(site.SiteFolder, "salarydetail.txt");
            File.WriteAllText(path, string.Join("\r\n", lines));
            using (var ui = new FormDriver())
            {
                ui.Choose("rbtnSalaryDetail");
                ui.Select("cmbFinYear", 0);
                ui.SetPath(path);
                var box = ui.ClickImport();
                if (box != null)
                    ui.Close(box);
                // Waits again after closing the box, so the link state is read only once the
                // worker is done.
                ui.WaitIdle();
                return (box, ui.Invoke(() => ui.Get<LinkLabel>("lnkViewError").Visible));
            }
        }

        void Imported(params string[] lines) => Assert.Equal("Data Imported Successfully", Import(lines).box?.Text);

        List<Dictionary<string, object>> Rows(string table) => site.Data.Rows("TDS2019", table);

        // The one deductee (with one EMPLOYEE row) of the reference in the branch.
        Dictionary<string, object> Employee(string reference, int branchId)
        {
            // Single fails if a reimport created a second deductee for the reference in that
            // branch.
            var d = Assert.Single(Rows("DEDUCTEE"), r => Equals(r["REFERENCENO"], reference) && Equals(r["BRANCHID"], branchId));
            Assert.Single(Rows("EMPLOYEE"), r => Equals(r["DEDUCTEEID"], d["DEDUCTEEID"]));
            return d;
        }

        // The one SALARYDETAIL row of the deductee, checked against gross, Section 16, Chapter VI-A, taxable income and 87A credit.
        Dictionary<string, object> Salary(object deducteeId, double gross, double section16, double chapter6A, double taxable, double credit87A)
        {
            // Amounts come back as doubles, so the int-looking expectations are passed as double
            // arguments.
            var s = Assert.Single(Rows("SALARYDETAIL"), r => Equals(r["DEDUCTEEID"], deducteeId));
            Assert.Equal(new object[] { gross, section16, chapter6A, taxable, credit87A },
                new[] { s["GROSSSALARY"], s["DEDUCTIONUNDERSECTION16"], s["TOTALDEDUNDERCHAPTER6A"], s["TOTALTAXABLEINCOME"], s["CREDITUS87A"] });
            return s;
        }

        // The child rows of a salary detail (or Chapter VI-A) row as the named columns, sorted.
        string[] Children(string table, string key, object id, params string[] columns) =>
            Rows(table).Where(r => Equals(r[key], id)).Select(r => string.Join("|", columns.Select(c => r[c]))).OrderBy(x => x).ToArray();

        /// <summary>
        /// The 80C row of a salary detail is the CHAPTERVIADETAIL row with SALARYSECTIONID 3; its
        /// CHAPTERVIADETAILID keys the CVIA80CDET children.
        /// </summary>
        object Chapter80C(object salaryDetailId) =>
            Assert.Single(Rows("CHAPTERVIADETAIL"), r => Equals(r["SALARYDETAILID"], salaryDetailId) && Equals(r["SALARYSECTIONID"], 3))["CHAPTERVIADETAILID"];

        [Fact]
        public void CleanFileStoresEmployeesWithTheirSalaryDetails()
        {
            Imported(Emp001, Emp002);

            var ravi = Employee("EMP001", 1);
            Assert.Equal(new object[] { "RAVI KUMAR", "ABCPK1234L", "12 MG ROAD", "BENGALURU", 15, "560001" },
                new[] { ravi["DEDUCTEENAME"], ravi["PAN"], ravi["ADDRESS1"], ravi["ADDRESS5"], ravi["STATEID"], ravi["PINCODE"] });
            // Gross 720000 = 600000 + 120000 (fields 16 and 17). Section 16 = 2400 + 50000 = 52400
            // (fields 19 and 66). Chapter VI-A = 150000 PPF + 25000 medical = 175000. Taxable =
            // 720000 − 52400 − 175000 = 492600. The 87A credit 12130 is field 60.
            var s = Salary(ravi["DEDUCTEEID"], 720000, 52400, 175000, 492600, 12130);
            var id = s["SALARYDETAILID"];
            Assert.Equal(new[] { "3|150000|150000|150000", "6|25000|25000|25000" },
                Children("CHAPTERVIADETAIL", "SALARYDETAILID", id, "SALARYSECTIONID", "GROSSAMOUNT", "QUALIFYINGAMOUNT", "DEDUCTIBLEAMOUNT"));
            Assert.Equal(new[] { "2|2400", "24|50000" }, Children("SECTION16DETAIL", "SALARYDETAILID", id, "SALARYSECTIONID", "AMOUNT"));
            Assert.Equal(new[] { "39|60000|HRA EXEMPTION" }, Children("SECTION10DETAIL", "SALARYDETAILID", id, "SALARYSECTIONID", "AMOUNT", "REMARKS"));
            Assert.Equal(new[] { "2|150000|150000|150000" },
                Children("CVIA80CDET", "CHAPTERVIADETAILID", Chapter80C(id), "CVIA80CID", "GROSSAMOUNT", "QUALIFYINGAMOUNT", "DEDUCTIBLEAMOUNT"));

            // The senior's 80TTB interest is income and deduction at once.
            var anita = Employee("EMP002", 2);
            var e = Assert.Single(Rows("EMPLOYEE"), r => Equals(r["DEDUCTEEID"], anita["DEDUCTEEID"]));
            // Fields 5 (F) and 6 (SC) are stored as 1 and 1.
            Assert.Equal(new object[] { 1, 1 }, new[] { e["GENDER"], e["ISSENIORCITIZEN"] });
            // Anita's 40000 is added as other income and deducted under Chapter VI-A, so taxable =
            // 400000 + 40000 − 52400 − 40000 = 347600.
            s = Salary(anita["DEDUCTEEID"], 400000, 52400, 40000, 347600, 2380);
            Assert.Equal(40000.0, s["OTHERINCOME"]);
            Assert.Equal(new[] { "25|40000|40000|40000" },
                Children("CHAPTERVIADETAIL", "SALARYDETAILID", s["SALARYDETAILID"], "SALARYSECTIONID", "GROSSAMOUNT", "QUALIFYINGAMOUNT", "DEDUCTIBLEAMOUNT"));
        }

        [Fact]
        public void ReimportReplacesTheEmployeesRowsAndUpdatesTheEmployee()
        {
            Imported(Emp001, Emp002);
            var ravi = Employee("EMP001", 1);
            // The id of the first import's salary row, used below to check that its children are
            // gone.
            var old = Assert.Single(Rows("SALARYDETAIL"), r => Equals(r["DEDUCTEEID"], ravi["DEDUCTEEID"]))["SALARYDETAILID"];

            // New name and address, basic 650000, PPF 170000 (80C qualifies 150000), tax 20520, HRA exemption 70000.
            Imported(With(Emp001, 3, "RAVI KUMAR S", 9, "14 MG ROAD", 16, "650000", 22, "170000", 60, "20520", 69, "70000"), Emp002);

            var updated = Employee("EMP001", 1);
            Assert.Equal(new object[] { ravi["DEDUCTEEID"], "RAVI KUMAR S", "14 MG ROAD" }, new[] { updated["DEDUCTEEID"], updated["DEDUCTEENAME"], updated["ADDRESS1"] });
            // Gross 650000 + 120000 = 770000. Chapter VI-A stays 175000 because 80C qualifies only
            // 150000 of the 170000. Taxable = 770000 − 52400 − 175000 = 542600, and the credit is
            // now 0.
            var id = Salary(ravi["DEDUCTEEID"], 770000, 52400, 175000, 542600, 0)["SALARYDETAILID"];
            // The reimport writes a new SALARYDETAIL row instead of updating the old one.
            Assert.NotEqual(old, id);
            // Every child row of the old salary detail has been removed.
            foreach (var table in new[] { "CHAPTERVIADETAIL", "SECTION16DETAIL", "SECTION10DETAIL" })
                Assert.Empty(Children(table, "SALARYDETAILID", old, "SALARYDETAILID"));
            Assert.Equal(new[] { "3|170000|150000|150000", "6|25000|25000|25000" },
                Children("CHAPTERVIADETAIL", "SALARYDETAILID", id, "SALARYSECTIONID", "GROSSAMOUNT", "QUALIFYINGAMOUNT", "DEDUCTIBLEAMOUNT"));
            Assert.Equal(new[] { "39|70000|HRA EXEMPTION" }, Children("SECTION10DETAIL", "SALARYDETAILID", id, "SALARYSECTIONID", "AMOUNT", "REMARKS"));
            // The 80C child keeps the full 170000 in all three amounts, while its parent row caps
            // qualifying and deductible at 150000.
            Assert.Equal(new[] { "2|170000|170000|170000" },
                Children("CVIA80CDET", "CHAPTERVIADETAILID", Chapter80C(id), "CVIA80CID", "GROSSAMOUNT", "QUALIFYINGAMOUNT", "DEDUCTIBLEAMOUNT"));
            // EMP002, imported again in the same file, still has one deductee and one EMPLOYEE
            // row.
            Employee("EMP002", 2);
        }

        [Fact]
        public void DeductionsAreTotalledWhateverTheirColumnOrder()
        {
            // 80D for self and for parents, then PPF after them; conveyance 5000 as a perquisite.
            Imported(With(Emp001, 2, "EMP201", 4, "ABCPK2011L", 21, "Medical Ins. Prem. (For Self & Dependent) **", 22, "30000",
                23, "Medical Insurance Prem. (For Parents) **", 24, "50000", 25, "P.P.F. #", 26, "100000", 62, "5000"));

            var s = Assert.Single(Rows("SALARYDETAIL"), r => Equals(r["DEDUCTEEID"], Employee("EMP201", 1)["DEDUCTEEID"]));
            var id = s["SALARYDETAILID"];
            // Both 80D entries are summed under section 6 (30000 + 50000 = 80000), and PPF given
            // after them still lands under section 3.
            Assert.Equal(new[] { "3|100000|100000|100000", "6|80000|80000|80000" },
                Children("CHAPTERVIADETAIL", "SALARYDETAILID", id, "SALARYSECTIONID", "GROSSAMOUNT", "QUALIFYINGAMOUNT", "DEDUCTIBLEAMOUNT"));
            Assert.Equal(new[] { "2|100000|100000|100000" },
                Children("CVIA80CDET", "CHAPTERVIADETAILID", Chapter80C(id), "CVIA80CID", "GROSSAMOUNT", "QUALIFYINGAMOUNT", "DEDUCTIBLEAMOUNT"));
            // Field 62 is stored as TAXABLEPERQUISITES, and no PF excess is recorded.
            Assert.Equal(new object[] { 5000.0, 0.0 }, new[] { s["TAXABLEPERQUISITES"], s["TAXABLEPFEXCEEDINGRS150000"] });
        }

        [Fact]
        public void MalformedValuesAreListedNotThrown()
        {
            // EMP302 reuses EMP301's PAN in the same branch; the other lines put text where an
            // amount or a date is expected.
            var (box, link) = Import(With(Emp001, 2, "EMP301", 4, "ABCPK3011L"),
                With(Emp001, 2, "EMP302", 4, "ABCPK3011L"),
                With(Emp001, 2, "EMP303", 4, "ABCPK3031L", 16, "ABC"),
                With(Emp001, 2, "EMP304", 4, "ABCPK3041L", 7, "xx/04/2019"),
                With(Emp001, 2, "EMP305", 4, "ABCPK3051L", 69, "abc"));

            // The whole file is refused, EMP301 included, even though it has no error of its own.
            Assert.Equal("Failed During Importing", box?.Text);
            Assert.True(link);
            Assert.DoesNotContain(Rows("DEDUCTEE"), r => ((string)r["REFERENCENO"]).StartsWith("EMP30"));
            // The report is loaded as XML. Each tr after the header gives the row, the 1-based
            // column and the message.
            var html = XDocument.Load(Path.Combine(site.TextImport("2019-20"), "ErrorsSalaryDetail.html"));
            Assert.Equal(new[]
            {
                "2|4|Given PAN (ABCPK3011L) is already Specified to EMP301 'Reference No. in import file for same branch'. 'Reference No.' given in Import file is EMP302.",
                "3|16|Specify Valid Amount",
                "4|7|Specify valid Employment From Date",
                "5|69|Section 10 - Specify Valid Amount",
            }, html.Descendants("tr").Skip(1).Select(tr => string.Join("|", tr.Elements("td").Select(td => td.Value))));
        }

        [Fact]
        public void MistakeIsListedAndNothingImported()
        {
            // Counted first, so the check holds whatever rows earlier tests stored.
            int before = Rows("SALARYDETAIL").Count;
            // Field 66, the standard deduction, is raised to 60000.
            var (box, link) = Import(With(Emp002, 66, "60000"));

            Assert.Equal("Failed During Importing", box?.Text);
            Assert.True(link);
            Assert.Equal(before, Rows("SALARYDETAIL").Count);
            var html = XDocument.Load(Path.Combine(site.TextImport("2019-20"), "ErrorsSalaryDetail.html"));
            var row = Assert.Single(html.Descendants("tr").Skip(1));
            Assert.Equal(new[] { "1", "66", "'Standard Deduction' cannot be more than Rs. 50000" }, row.Elements("td").Select(td => td.Value));
        }
    }
}
