/*
 * Tests the fixed-width interest imports (term deposit, other than term deposit and non-TDS) by
 * writing a text file, driving the form for April 2019 and checking the stored rows. Stored checks
 * find each deductee through the application's lookup by branch code and PAN. They then check its
 * DEDUCTEE, NONEMPLOYEE and DEDUCTIONDETAIL rows read raw from TDS2019. Failed imports show no
 * message box and are checked through FinacleErrorList.html and Finacle_Errors.xml in the site's
 * exe folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Finacle_Import;
using Xunit;

namespace SampleForBulkImport.Tests
{
    [Collection("Site")]
    public class InterestTests
    {
        readonly TestSite site;
        public InterestTests(TestSite site) { this.site = site; }

        // One fixed-width record (315 wide; 331 with a non-TDS UIN), paid in April 2019.
        static string Line(string branch, string name, string day, string amount, string tds, string scheme, string pan, string code = " ", string uin = null) =>
            branch + "1234567890123456" + name.PadRight(75) + " 10.00" + day + "/04/2019" + amount.PadLeft(18) + tds.PadLeft(18) +
            "12 MG ROAD".PadRight(20) + "INDIRANAGAR".PadRight(25) + "BENGALURU".PadRight(25) + "".PadRight(23) + "KARNATAKA".PadRight(49) +
            "560038" + scheme + pan.PadRight(10) + code + "  " + (uin == null ? "" : "   " + uin + "   ");

        // Imports the lines with the radio for April 2019-20 and returns the message box, closed.
        static Box Import(string radio, params string[] lines)
        {
            // Every import reuses the same temp path and overwrites it.
            var path = Path.Combine(Path.GetTempPath(), "interest.txt");
            File.WriteAllText(path, string.Join("\r\n", lines));
            using (var ui = new FormDriver())
            {
                ui.Choose(radio);
                ui.Select("cmbMonth", 4);
                ui.SetPath(path);
                // The box is closed before the driver is disposed, and is returned for callers to
                // check. Null means no box appeared, which is what the error tests expect.
                var box = ui.ClickImport();
                if (box != null)
                    ui.Close(box);
                return box;
            }
        }

        static void Imported(string radio, params string[] lines) =>
            Assert.Equal("Data Imported Successfully", Import(radio, lines)?.Text);

        List<Dictionary<string, object>> Rows(string table) => site.Data.Rows("TDS2019", table);

        // The deductee linked under the branch code (read as Import reads it) and its April deduction row.
        Dictionary<string, object> Stored(string branchCode, int branchId, string name, string pan, int section, double paid, double tds, int day)
        {
            // Finds the deductee by branch code and PAN as Import does, then narrows by name,
            // because several tests store names under the same PAN ABCPK1234F. Single fails if the
            // name was stored twice.
            var id = new DB().GetAllDeducteeBasedOnPanAndBranch(branchCode, pan, true).Rows.Cast<DataRow>()
                .Single(r => Equals(r["DEDUCTEENAME"], name))["DEDUCTEEID"];
            var deductee = Rows("DEDUCTEE").Single(r => Equals(r["DEDUCTEEID"], id));
            Assert.Equal(branchId, deductee["BRANCHID"]);
            // A NOPAN line is looked up under PANNOTAVBL, and its PANREFERENCE must be NOPAN
            // followed by five digits.
            if (pan == "PANNOTAVBL")
                Assert.Matches("^NOPAN[0-9]{5}$", (string)deductee["PANREFERENCE"]);
            Assert.Single(Rows("NONEMPLOYEE"), r => Equals(r["DEDUCTEEID"], id));
            var d = Assert.Single(Rows("DEDUCTIONDETAIL"), r => Equals(r["EMPLOYEESNO"], id));
            // QTR 1 for an April payment. TAN and BRANCHID both carry the branch id, e.g. 3 for a
            // 000202 line filed under 000201.
            Assert.Equal(new object[] { 1, section, branchId, branchId, paid, tds, new DateTime(2019, 4, day) },
                new[] { d["QTR"], d["SECTIONCODE"], d["TAN"], d["BRANCHID"], d["PAYMENTMADE"], d["ITAMOUNT"], d["PAYMENTDATE"] });
            return d;
        }

        [Fact]
        public void TermDepositImportsDeducteesLinksAndDeductions()
        {
            // 000202 is not a zonal office: filed under its parent 000201 (id 3).
            Imported("rbtnInterestPayment",
                Line("000202", "TD RAMESH KUMAR", "15", "12500.00", "1250.00", "TDREG", "ABCPK1234F"),
                Line("000102", "TD SITA DEVI", "30", "8000.00", "0.00", "SBGEN", "NOPAN", "Y"));
            // The TDREG scheme is expected as section 10.
            var first = Stored("000201", 3, "TD RAMESH KUMAR", "ABCPK1234F", 10, 12500, 1250, 15);
            Stored("000102", 2, "TD SITA DEVI", "PANNOTAVBL", 30, 8000, 0, 30);

            Imported("rbtnInterestPayment", Line("000202", "TD ANIL RAO", "16", "900.00", "90.00", "TDREG", "ABCPA1111F"));
            var next = Stored("000201", 3, "TD ANIL RAO", "ABCPA1111F", 10, 900, 90, 16);
            // Anil's row is the next one stored under branch id 3, and it takes Ramesh's
            // DEDUCTIONSNO + 1. Sita's row, stored under id 2 in between, does not move that
            // sequence.
            Assert.Equal((int)first["DEDUCTIONSNO"] + 1, next["DEDUCTIONSNO"]);
        }

        [Fact]
        public void OtherThanTermDepositTakesTheSectionFromTheFile()
        {
            // The sections come from the scheme column: 194IA and 194IB are expected as 23 and 24.
            Imported("rdbtnOtherThanTermDeposit",
                Line("000101", "OT RAMESH KUMAR", "15", "5500000.00", "55000.00", "194IA", "ABCPK1234F"),
                Line("000102", "OT SITA DEVI", "30", "60000.00", "3000.00", "194IB", "NOPAN"));
            Stored("000101", 1, "OT RAMESH KUMAR", "ABCPK1234F", 23, 5500000, 55000, 15);
            Stored("000102", 2, "OT SITA DEVI", "PANNOTAVBL", 24, 60000, 3000, 30);
        }

        [Fact]
        public void NonTdsImportsRecordsWithUin()
        {
            // With a UIN each record is 331 wide; TDS is 0.00 on both lines.
            Imported("rbtnInterestPaymentNonTDS",
                Line("000101", "NT RAMESH KUMAR", "15", "12500.00", "0.00", "TDREG", "ABCPK1234F", " ", "G000000001"),
                Line("000102", "NT SITA DEVI", "30", "8000.00", "0.00", "SBGEN", "NOPAN", "Y", "H000000002"));
            Stored("000101", 1, "NT RAMESH KUMAR", "ABCPK1234F", 10, 12500, 0, 15);
            Stored("000102", 2, "NT SITA DEVI", "PANNOTAVBL", 30, 8000, 0, 30);
        }

        [Fact]
        public void BlankLineAndSection194AOutsideInterestAreListed()
        {
            // A blank line in a term deposit file; 194A (padded to the five-character column) in an other than term deposit file.
            Assert.Null(Import("rbtnInterestPayment", Line("000101", "BL RAMESH KUMAR", "15", "12500.00", "1250.00", "TDREG", "ABCPK1234F"), "",
                Line("000102", "BL ANIL RAO", "16", "900.00", "90.00", "TDREG", "ABCPA1111F")));
            // The blank line, row 2, is listed with branch NA and the message for a line not in
            // the format.
            Assert.Contains("<td>2</td><td>NA</td><td>Data not as per Format</td>", File.ReadAllText(Path.Combine(site.ExeFolder, "FinacleErrorList.html")));
            Assert.Null(Import("rdbtnOtherThanTermDeposit", Line("000101", "BL SITA DEVI", "15", "60000.00", "6000.00", "194A ", "BCDPS2345M")));
            Assert.Contains("<td>1</td><td>000101</td><td>Section should be other than 194A and 195.</td>", File.ReadAllText(Path.Combine(site.ExeFolder, "FinacleErrorList.html")));
            // Both files were refused as a whole: even the well-formed lines around the blank were
            // not stored.
            Assert.DoesNotContain(Rows("DEDUCTEE"), r => ((string)r["DEDUCTEENAME"]).StartsWith("BL "));
        }

        [Fact]
        public void DayFirstDatesImportOnAMonthFirstMachine()
        {
            // Sets the default culture for threads that have not set their own to en-US, where
            // 15/04/2019 does not parse month-first. It is restored in finally so later tests run
            // with the machine's culture.
            var culture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                Imported("rbtnInterestPayment", Line("000101", "US RAMESH KUMAR", "15", "12500.00", "1250.00", "TDREG", "ABCPK1234F"));
            }
            finally
            {
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            }
            Stored("000101", 1, "US RAMESH KUMAR", "ABCPK1234F", 10, 12500, 1250, 15);
        }

        [Fact]
        public void RefusedSchemesAreListedAndNothingImported()
        {
            // 50 errors are written by the flush for multiples of 50, which alone must show View Errors.
            var path = Path.Combine(Path.GetTempPath(), "interest.txt");
            // Fifty identical lines with the refused scheme SBXYZ.
            File.WriteAllLines(path, Enumerable.Repeat(Line("000102", "ER SITA DEVI", "30", "8000.00", "0.00", "SBXYZ", "NOPAN", "Y"), 50));
            using (var ui = new FormDriver())
            {
                ui.Choose("rbtnInterestPayment");
                ui.Select("cmbMonth", 4);
                ui.SetPath(path);
                // A failed interest import raises no box, but the link must be visible once the
                // worker is idle.
                Assert.Null(ui.ClickImport());
                Assert.True(ui.Invoke(() => ui.Get<LinkLabel>("lnkViewError").Visible));
            }
            // Each error is an Errors element under the root, with RowNo, BranchCode and
            // Description children.
            var errors = XDocument.Load(Path.Combine(site.ExeFolder, "Finacle_Errors.xml")).Root.Elements("Errors").ToList();
            Assert.Equal(50, errors.Count);
            Assert.Equal(new[] { "1", "000102", "Specified Section Not Valid" },
                new[] { "RowNo", "BranchCode", "Description" }.Select(e => (string)errors[0].Element(e)));
            var html = File.ReadAllText(Path.Combine(site.ExeFolder, "FinacleErrorList.html"));
            Assert.Contains("<td>1</td><td>000102</td><td>Specified Section Not Valid</td>", html);
            // One bad scheme in every line means nothing at all was stored.
            Assert.DoesNotContain(Rows("DEDUCTEE"), r => Equals(r["DEDUCTEENAME"], "ER SITA DEVI"));
        }
    }
}
