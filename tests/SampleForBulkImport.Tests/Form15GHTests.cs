/*
 * Drives the import form through FormDriver to load Form 15G and 15H zip archives, then checks
 * what reached the TDS2019 tables. Each test builds caret-separated basic and income lines and
 * zips them under the entry names the importer expects. It then picks a radio button and the
 * month, clicks Import and reads the resulting message box. Stored rows are read back two ways:
 * through the application's own DB lookup by branch and reference, and as raw rows from the shared
 * site. Failed jobs are checked through Error.txt in the form's errorPath and by the absence of
 * their customers. All tests share one site database, so each test uses its own customer numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Finacle_Import;
using Ionic.Zip;
using Xunit;

namespace SampleForBulkImport.Tests
{
    /// <summary>
    /// The xUnit collection shares one TestSite fixture among these tests and runs them one after
    /// another, so rows stored by one test are still there in the next.
    /// </summary>
    [Collection("Site")]
    public class Form15GHTests
    {
        /// <summary>
        /// Shared fixture; Rows reads whole tables through its Data.
        /// </summary>
        readonly TestSite site;
        public Form15GHTests(TestSite site) { this.site = site; }

        // A 15G basic line (28 fields) and its income line for customer CUST<n>, UIN GT5G0000<n>, PAN AFGPL<n><n>K.
        static string G(string branch, string n, string flat) =>
            $"{branch}^GT5G0000{n}^CUST{n}^MOHAN LAL^AFGPL{n}{n}K^INDIVIDUAL^2019-2020^RES^{flat}^SUNRISE APARTMENTS^MG ROAD^INDIRANAGAR^BENGALURU^15^560038^" +
            $"mohan@example.com^80^25251234^98765432{n}^N^^150000^140000^0^0^10/04/2019^25000^30/06/2019";
        /// <summary>
        /// Seven fields: branch, customer, the UIN of the basic line it belongs to, an
        /// FD00012345&lt;n&gt; value read back as PANNO, nature of income, section and amount. It
        /// is paired with a G line by customer and UIN.
        /// </summary>
        static string Income(string branch, string n, string uin) => $"{branch}^CUST{n}^{uin}^FD00012345{n}^INTEREST ON FIXED DEPOSIT^194A^25000";

        /// <summary>
        /// Builds a zip in the temp folder from alternating entry-name and content arguments, so
        /// the count must be even; an odd count throws on entries[i + 1]. Any archive of the same
        /// name is removed first, and File.Delete does nothing when there is none.
        /// </summary>
        static string Zip(string name, params string[] entries)
        {
            var path = Path.Combine(Path.GetTempPath(), name);
            File.Delete(path);
            using (var zip = new ZipFile())
            {
                // Steps by two, e.g. ("form15G.txt", basic, "form15Gacs.txt", income) gives two
                // entries.
                for (int i = 0; i < entries.Length; i += 2)
                    zip.AddEntry(entries[i], entries[i + 1]);
                zip.Save(path);
            }
            return path;
        }

        /// <summary>
        /// Sorts mixed lines into the two 15G files by their content, keeping the given order and
        /// joining with CRLF: a line containing ^INTEREST goes to form15Gacs.txt, any other to
        /// form15G.txt. This works only because every Income line here has INTEREST ON FIXED
        /// DEPOSIT as its nature and no G line contains that text.
        /// </summary>
        static string Zip15G(string name, params string[] lines) =>
            Zip(name, "form15G.txt", string.Join("\r\n", lines.Where(l => !l.Contains("^INTEREST"))),
                      "form15Gacs.txt", string.Join("\r\n", lines.Where(l => l.Contains("^INTEREST"))));

        /// <summary>
        /// Returns the box the import raised, still open, or null. The tests expect QUARTERNO 1 on
        /// the stored declarations after month index 1 is chosen.
        /// </summary>
        static Box Import(FormDriver ui, string radio, string zip)
        {
            ui.Choose(radio);
            ui.Select("cmbMonth", 1);
            ui.SetPath(zip);
            return ui.ClickImport();
        }

        /// <summary>
        /// Closing the box lets the same driver run a further import, as the reimport test does.
        /// </summary>
        static void Imported(FormDriver ui, string radio, string zip)
        {
            var box = Import(ui, radio, zip);
            Assert.Equal("Data Imported Successfully", box?.Text);
            ui.Close(box);
        }

        /// <summary>
        /// Re-read on every call, so later calls see rows added since; counts include rows from
        /// earlier tests in the collection.
        /// </summary>
        List<Dictionary<string, object>> Rows(string table) => site.Data.Rows("TDS2019", table);

        [Fact]
        public void Form15GStoresCustomersDeclarationsAndIncome()
        {
            // The driver is disposed, closing the form, before any table is read.
            using (var ui = new FormDriver())
                Imported(ui, "rdbF15G", Zip15G("f15g.zip",
                    G("000101", "11", "12"), G("000102", "12", "45"),
                    Income("000101", "11", "GT5G000011"), Income("000102", "12", "GT5G000012")));

            // Uses the application's own query by branch codes and reference numbers, keyed by the
            // stored REFERENCENO. ToDictionary throws if a reference comes back twice, so this
            // also checks there are no duplicates.
            var found = new DB().GetExistingDeductees("000101,000102", "CUST11,CUST12").Rows.Cast<System.Data.DataRow>()
                .ToDictionary(r => r["REFERENCENO"].ToString());
            var c = found["CUST11"];
            // 000101 is stored as BRANCHID 1, and the flat number (field 9) lands in ADDRESS1 with
            // the next four address fields in ADDRESS2 to ADDRESS5. For n = 11 the PAN is AFGPL +
            // 11 + 11 + K = AFGPL1111K and the mobile is 98765432 + 11.
            Assert.Equal(new object[] { 1, "MOHAN LAL", "AFGPL1111K", "12", "SUNRISE APARTMENTS", "MG ROAD", "INDIRANAGAR", "BENGALURU", 15, "560038", 2, "9876543211" },
                new[] { c["BRANCHID"], c["NAME"], c["PAN"], c["ADDRESS1"], c["ADDRESS2"], c["ADDRESS3"], c["ADDRESS4"], c["ADDRESS5"], c["STATEID"], c["PINCODE"], c["DEDUCTEECODE"], c["MOBILENO"] });
            Assert.Equal(2, found["CUST12"]["BRANCHID"]);

            foreach (var n in new[] { "11", "12" })
            {
                var id = found["CUST" + n]["DEDUCTEEID"];
                // Single fails if the declaration was stored twice or not at all.
                var basic = Assert.Single(Rows("FORM15GBASIC"), r => Equals(r["DEDUCTEEID"], id));
                // 194A appears only on the income line, so TDSSECTION shows that the two files
                // were joined. The date field 10/04/2019 comes back as a date-time string, and
                // AMOUNTPAID and STATUS come back as strings.
                Assert.Equal(new object[] { 2, 1, "2019-2020", "10/04/2019 00:00:00", "194A", "25000", "1" },
                    new[] { basic["DEDUCTEECODE"], basic["QUARTERNO"], basic["YEAR"], basic["PREVIOUSYEAR"], basic["TDSSECTION"], basic["AMOUNTPAID"], basic["STATUS"] });
                // The income row is tied to its declaration by DETAILID, not by customer.
                var income = Assert.Single(Rows("FORM15GINCOME"), r => Equals(r["DETAILID"], basic["DETAILID"]));
                // AMTOFINCOME comes back as a double, hence 25000.0.
                Assert.Equal(new object[] { "FD00012345" + n, "INTEREST ON FIXED DEPOSIT", 4, 25000.0 },
                    new[] { income["PANNO"], income["NATUREOFINCOME"], income["SECTIONID"], income["AMTOFINCOME"] });
            }
        }

        [Fact]
        public void Form15HStoresCustomersDeclarationsAndIncome()
        {
            // Unlike G, there is no status field and field 6 is a date of birth. The flat number
            // is therefore field 8, and the estimated income of 240000 is field 22 of the 27.
            string H(string branch, string n, string dob) =>
                $"{branch}^HT5H0000{n}^CUST{n}^GOPAL RAO^CDEPR{n}{n}N^{dob}^2019-2020^7^SHANTI NIVAS^MG ROAD^INDIRANAGAR^BENGALURU^15^560038^gopal@example.com^80^25255678^98765012{n}^N^^250000^240000^0^0^10/04/2019^40000^30/06/2019";
            // The third field repeats the UIN of the matching H line.
            string HIncome(string branch, string n) => $"{branch}^CUST{n}^HT5H0000{n}^FD00099887{n}^INTEREST ON FIXED DEPOSIT^194A^40000";
            // The 15H files are zipped straight under their expected names instead of through
            // Zip15G.
            using (var ui = new FormDriver())
                Imported(ui, "rdbF15H", Zip("f15h.zip",
                    "form15H.txt", H("000101", "21", "15/01/1955") + "\r\n" + H("000102", "22", "03/03/1950"),
                    "form15Hacs.txt", HIncome("000101", "21") + "\r\n" + HIncome("000102", "22")));

            var found = new DB().GetExistingDeductees("000101,000102", "CUST21,CUST22").Rows.Cast<System.Data.DataRow>()
                .ToDictionary(r => r["REFERENCENO"].ToString());
            // For n = 22 the PAN is CDEPR + 22 + 22 + N = CDEPR2222N, and ADDRESS2 holds the field
            // after the flat number.
            Assert.Equal(new object[] { 2, "GOPAL RAO", "CDEPR2222N", "7", "SHANTI NIVAS", 15, 2, "9876501222" },
                new[] { found["CUST22"]["BRANCHID"], found["CUST22"]["NAME"], found["CUST22"]["PAN"], found["CUST22"]["ADDRESS1"], found["CUST22"]["ADDRESS2"], found["CUST22"]["STATEID"], found["CUST22"]["DEDUCTEECODE"], found["CUST22"]["MOBILENO"] });
            foreach (var n in new[] { "21", "22" })
            {
                var basic = Assert.Single(Rows("FORM15HBASIC"), r => Equals(r["DEDUCTEEID"], found["CUST" + n]["DEDUCTEEID"]));
                // NAMEASPERPAN repeats the customer name from field 4, and ESTIMATEDINCOME is
                // field 22.
                Assert.Equal(new object[] { 1, "2019-2020", "10/04/2019 00:00:00", "194A", "40000", "240000", "GOPAL RAO" },
                    new[] { basic["QUARTERNO"], basic["YEAR"], basic["PREVIOUSYEAR"], basic["TDSSECTION"], basic["AMOUNTPAID"], basic["ESTIMATEDINCOME"], basic["NAMEASPERPAN"] });
                var income = Assert.Single(Rows("FORM15HINCOME"), r => Equals(r["DETAILID"], basic["DETAILID"]));
                Assert.Equal(new object[] { "FD00099887" + n, 4, 40000.0 }, new[] { income["PANNO"], income["SECTIONID"], income["AMTOFINCOME"] });
            }
        }

        [Fact]
        public void ReimportUpdatesKnownCustomerAndAddsNewOne()
        {
            using (var ui = new FormDriver())
            {
                // The first import stores CUST31 and CUST32, each with one declaration.
                Imported(ui, "rdbF15G", Zip15G("f15g-first.zip", G("000101", "31", "12"), G("000102", "32", "45"),
                    Income("000101", "31", "GT5G000031"), Income("000102", "32", "GT5G000032")));
                // CUST31 again, same PAN, a new flat number and a new declaration; CUST33 is new.
                Imported(ui, "rdbF15G", Zip15G("f15g-again.zip", G("000101", "31", "77").Replace("GT5G000031", "GT5G000039"), G("000102", "33", "45"),
                    Income("000101", "31", "GT5G000039"), Income("000102", "33", "GT5G000033")));
            }

            // After both imports CUST31 still has exactly one DEDUCTEE row, so the second import
            // updated it instead of adding a row.
            var again = Assert.Single(Rows("DEDUCTEE"), r => Equals(r["REFERENCENO"], "CUST31"));
            // ADDRESS1 now holds the new flat 77, and the PAN is kept.
            Assert.Equal(new object[] { "77", "AFGPL3131K" }, new[] { again["ADDRESS1"], again["PAN"] });
            var found = new DB().GetExistingDeductees("000101,000102", "CUST31,CUST33").Rows.Cast<System.Data.DataRow>()
                .ToDictionary(r => r["REFERENCENO"].ToString(), r => r["DEDUCTEEID"]);
            // The application's lookup and the raw table agree on the one id.
            Assert.Equal(again["DEDUCTEEID"], found["CUST31"]);
            // Two declarations for CUST31, one per import; the first was kept and not replaced.
            Assert.Equal(2, Rows("FORM15GBASIC").Count(r => Equals(r["DEDUCTEEID"], found["CUST31"])));
            Assert.Single(Rows("FORM15GBASIC"), r => Equals(r["DEDUCTEEID"], found["CUST33"]));
        }

        // The rows of the job's Error.txt, each "line | detail | column | description" with the padding trimmed.
        static string[] ErrorRows(FormDriver ui) =>
            File.ReadAllLines(ui.Get<string>("errorPath") + "\\Error.txt").Skip(2).Where(l => !l.StartsWith("|-"))
                .Select(l => string.Join(" | ", l.Split('|').Skip(1).Take(4).Select(f => f.Trim()))).ToArray();

        [Fact]
        public void IncomeOfLowerCaseOrRepeatedCustomerIsStoredOncePerDeclaration()
        {
            // cust71 in lower case in both files; CUST72 declares twice (two basic lines) and has one income line.
            using (var ui = new FormDriver())
                Imported(ui, "rdbF15G", Zip15G("f15g-join.zip",
                    G("000101", "71", "12").Replace("CUST71", "cust71"), G("000101", "72", "12"), G("000101", "73", "12").Replace("CUST73", "CUST72"),
                    Income("000101", "71", "GT5G000071").Replace("CUST71", "cust71"), Income("000101", "72", "GT5G000072")));

            // found["CUST71"] only resolves if the reference was stored upper-cased, since the
            // dictionary is keyed by the stored REFERENCENO and the files gave cust71.
            var found = new DB().GetExistingDeductees("000101", "CUST71,CUST72").Rows.Cast<System.Data.DataRow>()
                .ToDictionary(r => r["REFERENCENO"].ToString(), r => r["DEDUCTEEID"]);
            // Counts income rows over all of a customer's declarations: for each of its
            // FORM15GBASIC rows, the FORM15GINCOME rows sharing that DETAILID.
            int Incomes(string customer) => Rows("FORM15GBASIC").Where(b => Equals(b["DEDUCTEEID"], found[customer]))
                .Sum(b => Rows("FORM15GINCOME").Count(r => Equals(r["DETAILID"], b["DETAILID"])));
            Assert.Equal(1, Incomes("CUST71"));
            Assert.Equal(2, Rows("FORM15GBASIC").Count(b => Equals(b["DEDUCTEEID"], found["CUST72"])));
            // Two incomes from a single income line: that line is stored once under each of
            // CUST72's two declarations, GT5G000072 and GT5G000073.
            Assert.Equal(2, Incomes("CUST72"));
        }

        [Fact]
        public void MalformedFieldsAreListedNotThrown()
        {
            using (var ui = new FormDriver())
            {
                // The deductor's PAN in lower case, a date of four parts, an assessed year of three parts.
                var box = Import(ui, "rdbF15G", Zip15G("f15g-malformed.zip",
                    G("000101", "81", "12").Replace("AFGPL8181K", "aaacb1234c"),
                    G("000101", "82", "12").Replace("^10/04/2019^", "^10/04/2019/1^"),
                    G("000101", "83", "12").Replace("^N^^150000", "^Y^2018-19-20^150000"),
                    Income("000101", "81", "GT5G000081"), Income("000101", "82", "GT5G000082"), Income("000101", "83", "GT5G000083")));
                // The whole job fails. ErrorRows gives one row per bad line with its 1-based field
                // number: 5 for the PAN, 26 for the declaration date, 21 for the assessed year.
                Assert.Equal("Failed During Importing", box?.Text);
                ui.Close(box);
                Assert.Equal(new[]
                {
                    "1 | Basic | 5 | Specified customer detail is already present",
                    "2 | Basic | 26 | Date should be in dd-MM-yyyy",
                    "3 | Basic | 21 | Date should be in yyyy-yy",
                }, ErrorRows(ui));

                // A 15H date of birth of four parts.
                box = Import(ui, "rdbF15H", Zip("f15h-malformed.zip",
                    "form15H.txt", "000101^HT5H000084^CUST84^GOPAL RAO^CDEPR8484N^15/01/19/55^2019-2020^7^SHANTI NIVAS^MG ROAD^INDIRANAGAR^BENGALURU^15^560038^gopal@example.com^80^25255678^9876501284^N^^250000^240000^0^0^10/04/2019^40000^30/06/2019",
                    "form15Hacs.txt", "000101^CUST84^HT5H000084^FD0009988784^INTEREST ON FIXED DEPOSIT^194A^40000"));
                // For 15H the date of birth is field 6, so the error names column 6.
                Assert.Equal("Failed During Importing", box?.Text);
                ui.Close(box);
                Assert.Equal(new[] { "1 | Basic | 6 | Date should be in dd-MM-yyyy" }, ErrorRows(ui));
            }
            // Checked after the driver is gone: no customer of either failed job reached DEDUCTEE.
            Assert.DoesNotContain(Rows("DEDUCTEE"), r => new[] { "CUST81", "CUST82", "CUST83", "CUST84" }.Contains(r["REFERENCENO"]));
        }

        [Fact]
        public void MistakeIsListedInErrorFileAndNothingIsImported()
        {
            // A lower-case res in field 8 is refused as a residential status.
            var bad = G("000102", "42", "45").Replace("^RES^", "^res^");
            using (var ui = new FormDriver())
            {
                // The valid CUST41 line shares the file with the bad one; the final check shows it
                // was not stored either.
                var box = Import(ui, "rdbF15G", Zip15G("f15g-bad.zip", G("000101", "41", "12"), bad,
                    Income("000101", "41", "GT5G000041"), Income("000102", "42", "GT5G000042")));
                Assert.Equal("Failed During Importing", box?.Text);
                ui.Close(box);
                var link = ui.Get<LinkLabel>("lnkViewError");
                // The View Errors link may show only after the box has closed, so its Visible
                // state is polled on the UI thread for up to 10 seconds.
                for (var end = DateTime.UtcNow.AddSeconds(10); !ui.Invoke(() => link.Visible) && DateTime.UtcNow < end;)
                    Thread.Sleep(100);
                Assert.True(ui.Invoke(() => link.Visible));
                // The link opens errorPath\Error.txt, the file the job wrote.
                var lines = File.ReadAllLines(ui.Get<string>("errorPath") + "\\Error.txt");
                // Error.txt is a fixed-width table: a header row, a border of 190 dashes, then
                // each error row followed by another border. The header's Description is padded
                // with 139 spaces and each description to 150.
                var border = "|" + new string('-', 190) + "|";
                Assert.Equal(new[]
                {
                    "| Line No.   | Detail | Parameter No. | Description" + new string(' ', 139) + "|", border,
                    "| 2          | Basic  | 8             | " + "Specify Valid Residential Status".PadRight(150) + "| ", border
                }, lines);

                // Archive entries named basic.txt and income.txt are refused by name, and the
                // message names the two files it wants.
                box = Import(ui, "rdbF15G", Zip("f15g-names.zip", "basic.txt", G("000101", "43", "12"), "income.txt", Income("000101", "43", "GT5G000043")));
                Assert.Equal("Invalid TXT Files Name. \nFiles Name should be form15G and form15Gacs", box?.Text);
                ui.Close(box);
            }
            // CUST43 is absent as well, so a wrongly named archive stores nothing.
            Assert.DoesNotContain(Rows("DEDUCTEE"), r => new[] { "CUST41", "CUST42", "CUST43" }.Contains(r["REFERENCENO"]));
        }
    }
}
