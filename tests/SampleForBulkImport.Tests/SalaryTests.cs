/*
 * Runs the salary import end to end through the form and checks what reaches the SQL Server stub.
 * Each test writes '^'-separated lines to a temp file, drives the form with FormDriver, and
 * answers every message box with a supplied function. It then checks the status label, the box
 * texts and the error HTML. Employees are read back through the program's own DB class, and raw
 * rows come from the stub's TDS2019 tables. The stub's data lasts for the whole collection, so
 * each test uses its own reference numbers, or counts rows before and after.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Finacle_Import;
using Xunit;

namespace SampleForBulkImport.Tests
{
    /// <summary>
    /// Joining the "Site" collection gives the class the one shared TestSite. xUnit runs the
    /// collection's tests one at a time, which matters because they all reuse the same temp file
    /// and error files.
    /// </summary>
    [Collection("Site")]
    public class SalaryTests
    {
        readonly TestSite site;
        public SalaryTests(TestSite site) { this.site = site; }

        // One salary line: 23 '^' fields, year 2019-20, paid in Quarter1.
        static string Line(string branch, string section, string refNo, string name, string pan, string gender, string senior, string from,
                           string address, string city, string state, string pin, string amount, string paid, string tds = null) =>
            string.Join("^", branch, section, refNo, name, pan, gender, senior, from, "31/03/2020", address, "", "", "", city, state, pin, amount, paid,
                tds == null ? "Y^^^^" : "N^" + tds + "^4^" + Math.Round(decimal.Parse(tds) / 1.04m) + "^" + paid);

        // Imports the lines with rbtnSalary for Quarter1 of 2019-20; the boxes shown are answered by the given function.
        static (string status, bool link, List<string> boxes) Import(Func<Box, DialogResult> answer, params string[] lines)
        {
            // The same temp file name is used by every call and is overwritten each time.
            var path = Path.Combine(Path.GetTempPath(), "salary.txt");
            File.WriteAllText(path, string.Join("\r\n", lines));
            var boxes = new List<string>();
            using (var ui = new FormDriver())
            {
                ui.Choose("rbtnSalary");
                ui.Select("cmbMonth", 1);
                ui.SetPath(path);
                // ClickImport returns the first box shown, or null if none appears. WaitIdle
                // returns the next box until the import goes idle. Each text is recorded before
                // the box is closed, so the list keeps the order in which the boxes were shown.
                for (var box = ui.ClickImport(); box != null; box = ui.WaitIdle())
                {
                    boxes.Add(box.Text);
                    ui.Close(box, answer(box));
                }
                // Both control values are read through ui.Invoke while the driver is still open,
                // before the using block disposes it.
                return (ui.Invoke(() => ui.Get<Label>("lblStatus").Text), ui.Invoke(() => ui.Get<LinkLabel>("lnkViewError").Visible), boxes);
            }
        }

        static void Imported(params string[] lines)
        {
            // Every box would be answered with OK, but the next assertion requires that none is
            // shown at all.
            var run = Import(box => DialogResult.OK, lines);
            Assert.Empty(run.boxes);
            Assert.Equal("Data imported successfully", run.status);
        }

        // The employee as the program reads it back (branch code + reference number).
        static DataRow Employee(string branchCode, string refNo) =>
            new DB().GetAllEmployeeDetail(true, "").Rows.Cast<DataRow>().Single(r => (string)r["BRANCHCODE"] == branchCode && (string)r["REFERENCENO"] == refNo);

        /// <summary>
        /// Gives raw stored values from the stub. Employee, by contrast, reads through the
        /// program's DB class.
        /// </summary>
        List<Dictionary<string, object>> Rows(string table) => site.Data.Rows("TDS2019", table);

        [Fact]
        public void CleanFileImportsEmployeesAndDeductionsOfTwoBranches()
        {
            // Arun's tds of 1040 makes his last field "N^1040^4^1000^30/04/2019". Meera has no
            // tds, so hers becomes "Y^^^^".
            Imported(Line("000101", "92B", "SAL001", "ARUN NAIR", "SALPN1111A", "M", "N", "01/04/2019", "1 HILL ROAD", "KOCHI", "32", "682001", "40000", "30/04/2019", "1040"),
                     Line("000102", "92A", "SAL002", "MEERA IYER", "SALPI2222B", "F", "SC", "01/05/2019", "2 LAKE VIEW", "CHENNAI", "33", "600001", "45000", "31/05/2019"));

            var arun = Employee("000101", "SAL001");
            var meera = Employee("000102", "SAL002");
            // Branch 000101 maps to BRANCHID 1, and state "32" is stored as 32. Gender "M" and
            // senior "N" are both stored as 0.
            Assert.Equal(new object[] { 1, "ARUN NAIR", "SALPN1111A", "1 HILL ROAD", "KOCHI", 32, "682001", new DateTime(2019, 4, 1), new DateTime(2020, 3, 31), 0, 0 },
                new[] { "BRANCHID", "DEDUCTEENAME", "PAN", "ADDRESS1", "ADDRESS5", "STATEID", "PINCODE", "EMPLOYMENTFROM", "EMPLOYMENTTO", "GENDER", "ISSENIORCITIZEN" }.Select(c => arun[c]));
            // For Meera, gender "F" and senior "SC" are both stored as 1.
            Assert.Equal(new object[] { 2, "SALPI2222B", new DateTime(2019, 5, 1), 1, 1 },
                new[] { "BRANCHID", "PAN", "EMPLOYMENTFROM", "GENDER", "ISSENIORCITIZEN" }.Select(c => meera[c]));

            string[] columns = { "QTR", "SECTIONCODE", "TAN", "BRANCHID", "PAYMENTMADE", "PAYMENTDATE", "ITAMOUNT", "CESSAMOUNT", "ITAMOUNTDEDDEP", "CESSRATE", "DATEOFDEPOSIT", "NONDEDREASON", "ENTRYTYPE" };
            var d = Assert.Single(Rows("DEDUCTIONDETAIL"), r => Equals(r["EMPLOYEESNO"], arun["DEDUCTEEID"]));
            // The 1040 deducted is split into ITAMOUNT 1000 and CESSAMOUNT 40 at CESSRATE 4.
            // Section 92B gives SECTIONCODE 2.
            Assert.Equal(new object[] { 1, 2, 1, 1, 40000.0, new DateTime(2019, 4, 30), 1000.0, 40.0, 1040.0, 4.0, new DateTime(2019, 4, 30), 0, 4 }, columns.Select(c => d[c]));
            d = Assert.Single(Rows("DEDUCTIONDETAIL"), r => Equals(r["EMPLOYEESNO"], meera["DEDUCTEEID"]));
            // With no tds given, the amounts are 0, DATEOFDEPOSIT is null, and section 92A gives
            // SECTIONCODE 1.
            Assert.Equal(new object[] { 1, 1, 2, 2, 45000.0, new DateTime(2019, 5, 31), 0.0, 0.0, 0.0, 0.0, null, 0, 4 }, columns.Select(c => d[c]));
        }

        [Fact]
        public void ReimportOfKnownEmployeeUpdatesThatEmployeeOnly()
        {
            // Two employees without PAN in one branch: the update must key on the employee matched by reference number.
            Imported(Line("000102", "92B", "SAL003", "ANU DAS", "", "F", "N", "01/04/2019", "4 HILL ROAD", "MUMBAI", "19", "400001", "20000", "30/04/2019"),
                     Line("000102", "92B", "SAL004", "VINOD RAO", "", "M", "N", "01/04/2019", "5 HILL ROAD", "MUMBAI", "19", "400001", "20000", "30/04/2019"));
            // Counted after the first import, so the re-import can be shown to add no deductee.
            var before = Rows("DEDUCTEE").Count;

            // Same branch and reference number with an empty PAN. Seniority, start date and
            // address change.
            Imported(Line("000102", "92B", "SAL004", "VINOD RAO", "", "M", "VSC", "01/05/2019", "8 SEA VIEW", "PUNE", "19", "411001", "20000", "31/05/2019"));

            Assert.Equal(before, Rows("DEDUCTEE").Count);
            // SAL003 also has no PAN, and its unchanged address shows that the update matched on
            // reference number alone.
            Assert.Equal("4 HILL ROAD", Employee("000102", "SAL003")["ADDRESS1"]);
            var vinod = Employee("000102", "SAL004");
            // Seniority "VSC" is stored as 2.
            Assert.Equal(new object[] { "8 SEA VIEW", "PUNE", "411001", new DateTime(2019, 5, 1), 2 },
                new[] { "ADDRESS1", "ADDRESS5", "PINCODE", "EMPLOYMENTFROM", "ISSENIORCITIZEN" }.Select(c => vinod[c]));
        }

        [Fact]
        public void ReimportWithChangedPanImportsNothingOnNoAndUpdatesTheEmployeeOnYes()
        {
            Imported(Line("000101", "92B", "SAL005", "RAJ MENON", "SALPM3333C", "M", "N", "01/04/2019", "3 FORT ROAD", "KOCHI", "32", "682001", "30000", "30/04/2019"));
            var raj = Employee("000101", "SAL005")["DEDUCTEEID"];
            // These counts are taken before either PAN-change run, so both runs can be checked
            // against them.
            int deductees = Rows("DEDUCTEE").Count, deductions = Rows("DEDUCTIONDETAIL").Count;
            // Mono 6.8 cannot shell-open a document but starts an executable file: the PAN warning opens EmployeeErrorList.html.
            var html = Path.Combine(site.ExeFolder, "EmployeeErrorList.html");
            File.WriteAllText(html, "");
            // chmod runs without the shell, and the test waits so the mode is set before the
            // import tries to open the file.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", "755 \"" + html + "\"") { UseShellExecute = false }).WaitForExit();
            var changed = Line("000101", "92B", "SAL005", "RAJ MENON", "SALPM4444D", "M", "N", "01/04/2019", "9 BEACH ROAD", "KOCHI", "32", "682001", "30000", "31/05/2019");
            const string warning = "Following Employee's have PAN difference";

            // Only the PAN-difference warning gets No; any other box gets OK.
            var run = Import(box => box.Text.StartsWith(warning) ? DialogResult.No : DialogResult.OK, changed);
            // After the No, the last box tells the user to review the PAN.
            Assert.Equal("Review the data and provide proper PAN.\nAfter review, import again.", run.boxes.Last());
            Assert.Equal("Review the data and provide proper PAN.", run.status);
            // Declining leaves the stored PAN and address as they were, and the next assertion
            // shows no deduction was added.
            Assert.Equal(new object[] { "SALPM3333C", "3 FORT ROAD" }, new[] { "PAN", "ADDRESS1" }.Select(c => Employee("000101", "SAL005")[c]));
            Assert.Equal(deductions, Rows("DEDUCTIONDETAIL").Count);

            run = Import(box => DialogResult.Yes, changed);
            // With Yes, the warning is the only box shown.
            Assert.StartsWith(warning, Assert.Single(run.boxes));
            Assert.Equal("Data imported successfully", run.status);
            // The same DEDUCTEEID shows the existing employee was updated in place rather than
            // added again.
            Assert.Equal(new object[] { raj, "SALPM4444D", "9 BEACH ROAD" }, new[] { "DEDUCTEEID", "PAN", "ADDRESS1" }.Select(c => Employee("000101", "SAL005")[c]));
            Assert.Equal(deductees, Rows("DEDUCTEE").Count);
            // Raj now has both the April and the May payment. Ordering by date makes the
            // comparison independent of row order.
            Assert.Equal(new object[] { new DateTime(2019, 4, 30), new DateTime(2019, 5, 31) },
                Rows("DEDUCTIONDETAIL").Where(r => Equals(r["EMPLOYEESNO"], raj)).Select(r => r["PAYMENTDATE"]).OrderBy(d => (DateTime)d));
        }

        [Fact]
        public void NameMismatchOfOnePanInABranchIsListedWhenAnotherBranchComesBetween()
        {
            // Only the branch and name vary; PAN and reference number stay fixed.
            string Kiran(string branch, string name) =>
                Line(branch, "92B", "SAL007", name, "SALPK7777E", "M", "N", "01/04/2019", "7 HILL ROAD", "KOCHI", "32", "682001", "30000", "30/04/2019");
            var run = Import(box => DialogResult.OK, Kiran("000101", "KIRAN DEV"), Kiran("000102", "KIRAN DEV"), Kiran("000101", "KIRAN DEVAN"));

            Assert.Equal("Errors found during import..", run.status);
            Assert.Contains("Deductee Name Mismatch Found; For PAN : SALPK7777E in reference line 1, Name given is 'KIRAN DEV'; In line 3 Name is given as 'KIRAN DEVAN'",
                File.ReadAllText(Path.Combine(site.ExeFolder, "SalaryErrorList.html")));
            Assert.DoesNotContain(Rows("DEDUCTEE"), r => Equals(r["REFERENCENO"], "SAL007"));
        }

        [Fact]
        public void MistakeImportsNothingAndListsTheError()
        {
            // Gender "X" is the only invalid value in the line.
            var run = Import(box => DialogResult.OK,
                Line("000102", "92B", "SAL006", "ANITA SHARMA", "SALPS5678M", "X", "SC", "01/04/2019", "4 PARK STREET", "MUMBAI", "19", "400001", "60000", "31/05/2019"));

            Assert.Empty(run.boxes);
            Assert.Equal("Errors found during import..", run.status);
            Assert.True(run.link);
            Assert.Contains("<td>1</td><td>6</td><td>Specify valid value for Gender</td>",
                File.ReadAllText(Path.Combine(site.ExeFolder, "SalaryErrorList.html")));
            // The error blocks the import, so no deductee with reference SAL006 is written.
            Assert.DoesNotContain(Rows("DEDUCTEE"), r => Equals(r["REFERENCENO"], "SAL006"));
        }
    }
}
