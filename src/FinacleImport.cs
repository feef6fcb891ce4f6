using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using BusinessLogic;
using System.Diagnostics;
using Ionic.Zip;
using Jalsano.TDS.BusinessObjects;
using System.Data.OleDb;
namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {

        #region Variables
        private static string FinYear;
        private static string FinancialYear;
        private static int month;
        private static int quarter;
        private bool HasError = false;
        private static DataTable dtFinacleMonths;
        private DateTime minQuarterDate;
        private DateTime maxQuarterDate;
        #endregion

        #region Controls
        private Button btnLoad;
        private BackgroundWorker bgwImport;
        private TextBox txtPath;
        private Label lblUploadFile;
        private Button btnUpload;
        private OpenFileDialog fileDialog;
        private Label lblMonth;
        private ComboBox cmbMonth;
        private ComboBox cmbFinYear;
        private Label lblFinancialYear;
        private Button btnClose;
        private Label lblImportType;
        private RadioButton rbtnInterestPayment;
        private RadioButton rbtnSalary;
        private LinkLabel lnkViewError;
        private RadioButton rdbtnOtherThanTermDeposit;
        private RadioButton rbtnInterestPaymentNonTDS;
        private RadioButton rdbF15G;
        private RadioButton rdbF15H;
        private RadioButton rbtnSalaryDetail;
        private Label lblStatus;
        #endregion

        #region Function
        /// <summary>
        /// Fills the year combo from the transaction years. SelectedIndex 0 throws if the table is
        /// empty.
        /// </summary>
        private void PopulateFinYear()
        {
            ITransactionYear oITransactionYear = BLFactory.TransactionYear;
            DataTable dtFinYear = oITransactionYear.SelectAll();
            foreach (DataRow row in dtFinYear.Rows)
            {
                cmbFinYear.Items.Add(row["TransactionYearCaption"].ToString());
            }
            cmbFinYear.SelectedIndex = 0;
            cmbFinYear.DropDownStyle = ComboBoxStyle.DropDownList;
        }
        private void FillMonth()
        {
            // Builds the lookup table of financial-year months that the month combo binds to.
            // Every column is a string, so callers convert Month and Quarter back to numbers.
            // Example: month 1 maps to quarter 4, and April has no row, so a salary row for month
            // 4 finds no match in the later joins.
            dtFinacleMonths = new DataTable();
            dtFinacleMonths.Columns.Add(new DataColumn("Month"));
            dtFinacleMonths.Columns.Add(new DataColumn("MonthCaption"));
            dtFinacleMonths.Columns.Add(new DataColumn("QuarterEndDate"));
            dtFinacleMonths.Columns.Add(new DataColumn("QuarterCaption"));
            dtFinacleMonths.Columns.Add(new DataColumn("Quarter"));
            dtFinacleMonths.Rows.Add(new object[] { 5, "May", "30-Jun-2013", "Apr - Jun" , Convert.ToString(1)});
            dtFinacleMonths.Rows.Add(new object[] { 6, "June", "30-Jun-2013", "Apr - Jun", Convert.ToString(1) });
            dtFinacleMonths.Rows.Add(new object[] { 7, "July", "30-Sep-2013", "Jul - Sep" , Convert.ToString(2) });
            dtFinacleMonths.Rows.Add(new object[] { 8, "August", "30-Sep-2013", "Jul - Sep", Convert.ToString(2) });
            dtFinacleMonths.Rows.Add(new object[] { 9, "September", "30-Sep-2013", "Jul - Sep", Convert.ToString(2) });
            dtFinacleMonths.Rows.Add(new object[] { 10, "October", "31-Dec-2013", "Oct - Dec" , Convert.ToString(3) });
            dtFinacleMonths.Rows.Add(new object[] { 11, "November", "31-Dec-2013", "Oct - Dec", Convert.ToString(3) });
            dtFinacleMonths.Rows.Add(new object[] { 12, "December", "31-Dec-2013", "Oct - Dec", Convert.ToString(3) });
            dtFinacleMonths.Rows.Add(new object[] { 1, "January", "31-Mar-2014", "Jan - Mar" , Convert.ToString(4) });
            dtFinacleMonths.Rows.Add(new object[] { 2, "February", "31-Mar-2014", "Jan - Mar", Convert.ToString(4) });
            dtFinacleMonths.Rows.Add(new object[] { 3, "March", "31-Mar-2014", "Jan - Mar", Convert.ToString(4) });

            // ValueMember is Month, so SelectedValue is the month number as a string. Code that
            // compares it to a sheet or database value relies on this.
            this.cmbMonth.ValueMember = "Month";
            this.cmbMonth.DisplayMember = "MonthCaption";
            this.cmbMonth.DataSource = dtFinacleMonths;
        }

        private bool IsValidExcelFile()
        {
            // Single quotes are doubled because the .xls connection string wraps the path in
            // quotes.
            string FilePath = txtPath.Text.Trim().Replace("'", "''");


            OleDbConnection oConn;
            // Only the ".xls" extension, which is case-sensitive here, selects the Jet provider.
            // Every other extension goes to the ACE provider with a header row and IMEX=1, which
            // reads mixed-type columns as text.
            if (FilePath.EndsWith(".xls"))
                oConn = new OleDbConnection("provider = Microsoft.Jet.OLEDB.4.0; Data Source = '" + FilePath + "'; Extended Properties = Excel 8.0;");
            else
                oConn = new OleDbConnection("provider = Microsoft.ACE.OLEDB.12.0;data source =" + FilePath + " ; Extended Properties = 'Excel 12.0;HDR=Yes;IMEX=1;'");
            OleDbCommand selectCommand = new OleDbCommand("select MAX(MonthCode) as MaxMonthCode from [MonthlyData$]", oConn);
            OleDbDataAdapter oda = new OleDbDataAdapter();
            oda.SelectCommand = selectCommand;
            DataTable dt = new DataTable();
            try
            {
                oda.Fill(dt);
                // Compares the sheet's largest MonthCode with the selected month as strings. A
                // file holding several months passes only when its latest month is the one chosen.
                // On a mismatch the path is cleared.
                if (dt.Rows[0]["MaxMonthCode"].ToString() != cmbMonth.SelectedValue.ToString())
                {
                    txtPath.Text = "";
                    MessageBox.Show("Financial month does not match with the excel data", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            finally
            {
                // Runs on both the success and failure paths, so the workbook connection is
                // released whether or not the read failed.
                oConn.Close();
                oConn.Dispose();
                GC.Collect();
            }
        }
        #endregion

        #region Import Salary
        #region XBRL Import
        private void ImportSalary()
        {
            // Doubles every backslash in the path shown in the box, and the later reads use this
            // doubled path. Running an import twice without re-picking the file doubles them
            // again.
            txtPath.Text = txtPath.Text.Replace(@"\", @"\\");
            string FinYear = FinacleImport.FinYear;

            string filename = txtPath.Text.Trim();
            int counter = 0;

            string line;
            var sectionHead = String.Empty;
            using (StreamReader sr = new StreamReader(filename))
            {
                // Lines starting with # are comments. Empty lines are skipped without parsing.
                // Each data line needs at least 15 ';'-separated fields (indexes 0 to 14); a 16th
                // field, when present, supplies EmployeeDetails.
                while ((line = sr.ReadLine()) != null)
                {
                    counter++;
                    if (line.StartsWith("#"))
                        continue;
                    if (!String.IsNullOrEmpty(line))
                    {
                        // Fixed name substitutions are applied before splitting, so that the names
                        // match the employee table.
                        line = line.Replace("Kiran joshi", "Kiran Joshi").Replace("Meera Dinesh Patil", "Meera Patil")
                        .Replace("LataRavi Uma Prakash Mohan Vinod", "Lata Mohan").Replace("Deshmukh Asha R", "Deshmukh Asha")
                        .Replace("Sunita Ramesh Rao", "Sunita Rao").Replace("Nitin Suresh Gokhale", "Nitin Gokhale")
                        .Replace("Pawar Amit Gopal", "Pawar Amit").Replace("Shinde Neha Vijay", "Shinde Neha")
                        .Replace("Bhosale Rahul Anil", "Bhosale Rahul");
                        string[] lines = line.Split(';');
                        // Empty amount fields become 0. Non-empty ones must parse as Int32, and
                        // dates must parse in the en-US culture, otherwise an exception leaves the
                        // reader loop.
                        Import1 oImport = new Import1()
                        {
                            FinancialYear = FinYear,
                            Month = month,
                            Quarter = quarter,
                            FinacleEmployeeCode = lines[2],
                            PAN = lines[3],
                            EmpName = lines[4],
                            Section = lines[5],
                            ANTotal = (lines[0] == "" ? 0 : Convert.ToInt32(lines[0])),
                            ACTotal = (lines[9] == "" ? 0 : Convert.ToInt32(lines[9])),
                            BranchCode = lines[12],
                            IntOrExt = lines[13],
                            IsEmployee = (lines[11] == "Yes" ? 1 : 0),
                            DeductorCollectorPAN = "ABCDE1234F",
                            SectionCode = lines[14],
                            EmployeeDetails = (lines.Length > 15 ? lines[15] : (lines[11] == "Yes" ? "Salary Income for" : "")),
                            Date = Convert.ToDateTime(lines[6], System.Globalization.CultureInfo.GetCultureInfo("en-US")),
                            DOB = Convert.ToDateTime(lines[10], System.Globalization.CultureInfo.GetCultureInfo("en-US")),
                            AmtTotal = (lines[7] == "" ? 0 : Convert.ToInt32(lines[7])),
                            ACAmtTotal = (lines[8] == "" ? 0 : Convert.ToInt32(lines[8]))
                        };

                        // Only the last line's HeadCode is kept. It decides both the sheet range
                        // below and the save file name.
                        sectionHead = oImport.HeadCode;
                    }
                }
            }

            string connString = String.Empty;
            string Head = sectionHead;
            // The head code of the last non-comment line picks which sheet range supplies the name
            // column. R5.1 reads from G15, every other head code from D13.
            if (Head == "R5.1")
            {
                connString = "SELECT FirstName + ' ' + MiddleName + ' ' + LastName as EmployeeName FROM [ImportExportView$G15:G1048576]";
            }
            else
            {
                connString = "SELECT FirstName + ' ' + MiddleName + ' ' + LastName as EmployeeName FROM [ImportExportView$D13:D1048576]";
            }

            IImport oBLImport = BLFactory.Import;
            List<Import1> import = oBLImport.ImportXBRL(txtPath.Text, Head, connString, cmbFinYear.SelectedItem.ToString(), month);

            // An empty result from ImportXBRL marks the run as failed. The save block further down
            // then runs only when HasError is false.
            HasError = (import.Count == 0);

                DataTable dtEmployee = BLFactory.Employee.SelectAll();
                // Flags imports that have no employee matching on internal code, PAN and
                // lower-cased name. Only the database name is trimmed, so surrounding spaces in
                // the file name still cause a mismatch.
                var mismatchedEmployee = import.Where(i => !dtEmployee.AsEnumerable().Any(row => i.FinacleEmployeeCode == row.Field<String>("InternalCode") && i.PAN == row.Field<String>("PAN") && i.EmpName.ToLower() == row.Field<String>("EmployeeName").ToLower().Trim()));

                if (mismatchedEmployee.Count() > 0)
                {
                    HasError = true;
                    ExceptionLog exception = new ExceptionLog();
                    var employees = String.Join(",", mismatchedEmployee.Select(m => "Code : " + m.FinacleEmployeeCode + "; PAN : " + m.PAN + "; Name : " + m.EmpName).ToArray());
                    exception.Write("EXCEPTION : Mismatched details for Finacle Employee Code, Name and Pan :- " + employees);
                    MessageBox.Show(" Details for Finacle Employee Code, Name and PAN do not match with Employees in database. Please refer exception log.", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    var validEmployees = from vemp in import
                                         where dtEmployee.AsEnumerable().Any(
                                             row => vemp.FinacleEmployeeCode == row.Field<String>("InternalCode")
                                                 && vemp.PAN == row.Field<String>("PAN")
                                                 && vemp.EmpName.ToLower() == row.Field<String>("EmployeeName").ToLower())
                                         select vemp;
                    import = validEmployees.ToList();

                }

                // Inner join on code, PAN and exact-case name. This is stricter than the filter
                // above, which lower-cases the name. A row whose name differs only in case passes
                // the filter but is dropped here, and no exception is logged for it.
                var imports = from ie in import
                              from ed in dtEmployee.AsEnumerable()
                              where ie.FinacleEmployeeCode == ed.Field<String>("InternalCode")
                                    && ie.PAN == ed.Field<String>("PAN")
                                    && ie.EmpName == ed.Field<String>("EmployeeName")
                              select new Import1
                              {
                                  FinancialYear = ie.FinancialYear,
                                  Quarter = ie.Quarter,
                                  FinacleEmployeeCode = ie.FinacleEmployeeCode,
                                  EmployeeId = ed.Field<int>("EmployeeId"),
                                  EmployeeCode = ed.Field<string>("EmployeeCode"),
                                  BranchCode = ie.BranchCode,
                                  DeductorCollectorPAN = ie.DeductorCollectorPAN,
                                  SectionCode = ie.SectionCode,
                                  EmployeeDetails = ie.EmployeeDetails,
                                  IntOrExt = ie.IntOrExt,
                                  Date = ie.Date,
                                  ANTotal = ie.ANTotal,
                                  ACTotal = ie.ACTotal,
                                  AmtTotal = ie.AmtTotal,
                                  ACAmtTotal = ie.ACAmtTotal,
                                  Month = ie.Month,
                                  MonthCaption = ie.MonthCaption,
                                  QuarterEndDate = ie.QuarterEndDate,
                                  IsEmployee = ie.IsEmployee,
                                  HeadCode = ie.HeadCode,
                              };

                #region Import Data Split by Month

                // Joins each row to the month table on Month. The table holds one row per month,
                // so each row is either kept once with its MonthCaption and QuarterEndDate filled
                // in, or dropped if its month is not listed. Month 4 has no row and is dropped.
                var employeeList = from emp in imports
                              from d in dtFinacleMonths.AsEnumerable()
                              where emp.Month == Convert.ToInt32(d.Field<String>("Month"))
                              select new Import1
                              {
                                  FinancialYear = emp.FinancialYear,
                                  Quarter = emp.Quarter,
                                  FinacleEmployeeCode = emp.FinacleEmployeeCode,
                                  EmployeeId = emp.EmployeeId,
                                  EmployeeCode = emp.EmployeeCode,
                                  BranchCode = emp.BranchCode,
                                  DeductorCollectorPAN = emp.DeductorCollectorPAN,
                                  SectionCode = emp.SectionCode,
                                  EmployeeDetails = emp.EmployeeDetails,
                                  IntOrExt = emp.IntOrExt,
                                  Date = emp.Date,
                                  ANTotal = emp.ANTotal,
                                  ACTotal = emp.ACTotal,
                                  AmtTotal = emp.AmtTotal,
                                  ACAmtTotal = emp.ACAmtTotal,
                                  Month = emp.Month,
                                  MonthCaption = Convert.ToString(d.Field<String>("MonthCaption")),
                                  QuarterEndDate = Convert.ToString(d.Field<String>("QuarterEndDate")),
                                  IsEmployee = emp.IsEmployee,
                                  HeadCode = emp.HeadCode,
                              };



                #endregion
                import = new List<Import1>();
                import = employeeList.ToList();


                // Self-join over the month-expanded list. Every 92C row matches at least itself,
                // so each 92C row yields one or more entries, and a row that shares year, quarter,
                // employee, branch, IntOrExt, IsEmployee and HeadCode with n rows yields n
                // entries. Because the query is deferred, each Count() or foreach re-runs the join
                // over whatever list "import" held when the query was built.
                var exceptionCodesSameFinancialYear = from ip1 in import
                                                      from ip2 in import
                                                      where ip1.FinancialYear == ip2.FinancialYear &&
                                                            ip1.Quarter == ip2.Quarter &&
                                                            ip1.EmployeeId == ip2.EmployeeId &&
                                                            ip1.BranchCode == ip2.BranchCode &&
                                                            ip1.IntOrExt == ip2.IntOrExt &&
                                                            ip1.IsEmployee == ip2.IsEmployee &&
                                                            ip1.HeadCode == ip2.HeadCode &&
                                                            ip1.SectionCode == "92C"

                                                      select (new { ip1.FinancialYear, ip1.Month, ip1.EmployeeCode, ip1.EmployeeId, ip1.EmployeeDetails, ip1.ANTotal, ip2.ACTotal, ip1.BranchCode, ip1.IsEmployee, ip1.IntOrExt, ip1.HeadCode });



                if (HasError == false)
                {
                    string result = string.Empty;
                    if (exceptionCodesSameFinancialYear.Count() > 0)
                    {
                        ExceptionLog exception = new ExceptionLog();
                        exception.Write("EXCEPTION : Same Section code used in different months. These details are not imported:");
                        foreach (var item in exceptionCodesSameFinancialYear)
                        {
                            string sectionCodeLog = "Employee code " + item.EmployeeCode + " section code 92C  in month " + item.Month;
                            exception.Write(sectionCodeLog);
                        }
                        result = ConfigurationManager.ImportPath + "\\" + "SampleForBulkImport_" + FinYear.Replace(" ", "_") + "_" + "Month_" + month + "_Log.txt";
                        exception.CopyActiveLog(result);
                        exception.CloseLogFile();

                        // Drops every row whose month and employee appear in the exception set,
                        // not only the 92C rows. The survivors are then grouped per quarter key
                        // and summed.
                        var validImports = (from imp1 in import
                                            where !exceptionCodesSameFinancialYear.AsEnumerable().Any(
                                                row => imp1.Month == row.Month
                                                    && imp1.EmployeeId == row.EmployeeId)
                                            select imp1).ToList();
                        import = new List<Import1>();
                        // Sums the four totals across months within one quarter key. Every other
                        // field comes from the first row of the group, so Month, Date and
                        // SectionCode reflect only that row. Example: ANTotal 100 in May and 200
                        // in June for the same key gives one row with ANTotal 300.
                        var temp = from vi in validImports
                                   group vi by new { vi.FinancialYear, vi.Quarter, vi.EmployeeId, vi.BranchCode, vi.IntOrExt, vi.IsEmployee, vi.HeadCode } into g
                                   select new Import1()
                                   {
                                       ANTotal = g.Sum(x => x.ANTotal),
                                       ACTotal = g.Sum(x => x.ACTotal),
                                       AmtTotal = g.Sum(x => x.AmtTotal),
                                       ACAmtTotal = g.Sum(x => x.ACAmtTotal),
                                       Quarter = g.Select(y => y.Quarter).FirstOrDefault(),
                                       FinancialYear = g.Select(y => y.FinancialYear).FirstOrDefault(),
                                       EmployeeId = g.Select(y => y.EmployeeId).FirstOrDefault(),
                                       BranchCode = g.Select(y => y.BranchCode).FirstOrDefault(),
                                       DeductorCollectorPAN = g.Select(y => y.DeductorCollectorPAN).FirstOrDefault(),
                                       SectionCode = g.Select(y => y.SectionCode).FirstOrDefault(),
                                       EmployeeDetails = g.Select(y => y.EmployeeDetails).FirstOrDefault(),
                                       IntOrExt = g.Select(y => y.IntOrExt).FirstOrDefault(),
                                       Date = g.Select(y => y.Date).FirstOrDefault(),
                                       Month = g.Select(y => y.Month).FirstOrDefault(),
                                       MonthCaption = g.Select(y => y.MonthCaption).FirstOrDefault(),
                                       QuarterEndDate = g.Select(y => y.QuarterEndDate).FirstOrDefault(),
                                       IsEmployee = g.Select(y => y.IsEmployee).FirstOrDefault(),
                                       HeadCode = g.Select(y => y.HeadCode).FirstOrDefault(),
                                   };
                        import = temp.ToList();
                    }

                    // Keeps only rows whose Month and Quarter pair appears in the month table.
                    // Quarter is compared as a Single parsed from the stored string, so "1"
                    // matches Quarter 1.
                    var temp1 = from vi in import
                                where (dtFinacleMonths.AsEnumerable().Any(
                                    row => vi.Month == Convert.ToInt32(row.Field<String>("Month"))
                                        && vi.Quarter == Single.Parse(row.Field<String>("Quarter"))))
                                select vi;
                    import = temp1.ToList();
         // Groups the remaining rows by month and counts the 92C rows in each. If any month has
         // more than one, nothing is saved: the log is copied and the method returns before either
         // SaveSalary call. Example: two 92C rows for month 6 give Count 2 and stop the whole
         // import.
         var exceptionCodes3  = (from item in import   //Check if Section code is duplicated for the employee in the same Financial year.
                                group item by item.Month into g
                                select new
                                {
                                    Month = g.Key,
                                    Count = g.Count(x => x.SectionCode == "92C")
                                });
                        foreach (var item in exceptionCodes3)
                        {
                            if (item.Count > 1)
                            {
                                ExceptionLog exception = new ExceptionLog();
                                exception.Write("EXCEPTION : Section code repeated across different months. This import cannot be saved");
                                result = ConfigurationManager.ImportPath + "\\" + "SampleForBulkImport_" + FinYear.Replace(" ", "_") + "_" +  "Log.txt";
                                exception.CopyActiveLog(result);
                                exception.CloseLogFile();
                                MessageBox.Show("Duplicate section codes. Please check logs.");
                                return;
                            }
                        }


                    //Split into two lists while saving
                    var importNegative = from vi in import
                                         where vi.ACTotal < 0 || vi.ACAmtTotal < 0 || vi.ANTotal < 0 || vi.AmtTotal < 0
                                         select vi;

                    var importPositive = from vi in import
                                         where vi.ACTotal >= 0 && vi.ACAmtTotal >= 0 && vi.ANTotal >= 0 && vi.AmtTotal >= 0
                                         select vi;
                    
                    // Both queries are deferred, so each ToList() here re-evaluates the filter
                    // over "import".
                    if (importPositive.ToList().Count > 0)
                    {
                        String fileName = ConfigurationManager.ImportPath + "\\" + "SampleForBulkImport_" + sectionHead;
                        oBLImport.SaveSalary(cmbFinYear.SelectedItem.ToString(), fileName, importPositive.ToList());
                    }
                    if (importNegative.ToList().Count > 0)
                    {
                         String fileName = ConfigurationManager.ImportPath + "\\" + "SampleForBulkImport_" + sectionHead;
                        oBLImport.SaveSalary(cmbFinYear.SelectedItem.ToString(), fileName, importNegative.ToList(), true);
                    }
                    
                    // The success message counts only rows with a non-zero EmployeeId. An empty
                    // list, or one whose ids are all 0, shows the failure message even though the
                    // save calls above may already have run.
                    List<Import1> filteredImports = import.Where(x => x.EmployeeId != 0).ToList();

                    if (filteredImports.Count > 0)
                        MessageBox.Show("Employee imported successfully", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        MessageBox.Show("No Employee imported due to error. Please refer exception log.", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Information);

                }

                Cursor.Current = Cursors.Default;
        }

        #endregion
        #endregion

        #region ChapterVIA Details
        /// <summary>
        /// Reads the ';'-separated Chapter VI-A file. Each data line needs at least 8 fields: PAN
        /// at index 2, code at 3, date at 5 (en-US), and two amounts at 6 and 7. A malformed line
        /// throws before the try block, so nothing is logged for it.
        /// </summary>
        private void ImportChapterVIADetails()
        {
            txtPath.Text = txtPath.Text.Replace(@"\", @"\\");
            string FinYear = cmbFinYear.SelectedItem.ToString();

            ExceptionLog oExceptionLog = new ExceptionLog();
            oExceptionLog.ResetLog();
            String[] arrRecords = File.ReadAllLines(txtPath.Text.Trim());
            List<ImportChapterVIA> importList = new List<ImportChapterVIA>();
            foreach (String record in arrRecords)
            {
                if (record.StartsWith("#"))
                    continue;
                String[] arrcells = record.Split(';');
                List<String> lstCells = new List<String>(arrcells.Length);
                foreach (String value in arrcells)
                {
                    String temp = value.Trim();
                    // A field wrapped in double quotes loses one quote at each end. A lone quote
                    // character (length 1) would give Substring a negative length.
                    if (temp.Length > 0 && temp[0] == '\"' && temp[temp.Length - 1] == '\"')
                        lstCells.Add(temp.Substring(1, temp.Length - 2));
                    else
                        lstCells.Add(temp);
                }
                importList.Add(new ImportChapterVIA
                {
                    DeductorCollctorPAN = lstCells[2],
                    EmployeeCode = lstCells[3],
                    Section = lstCells[4],
                    UserDate = Convert.ToDateTime(lstCells[5], System.Globalization.CultureInfo.GetCultureInfo("en-US")),
                    AmountCommited = Convert.ToDouble(lstCells[6]),
                    AmountPaidCredited = Convert.ToDouble(lstCells[7])
                });
            }

            try
            {
                DataTable dtDatabase = BLFactory.EmployeeSection16.SelectChapterVIADetails(cmbFinYear.SelectedItem.ToString(), cmbMonth.SelectedValue.ToString());
                // Cross join by trimmed code. An employee with several database rows produces one
                // accepted record per row.
                var acceptedDetails = from ei in importList
                                      from row in dtDatabase.AsEnumerable()
                                      where ei.EmployeeCode.Trim() == row.Field<String>("EmployeeCode").Trim()
                                      select new
                                      {
                                          EmployeeId = row.Field<Int32>("EmployeeId"),
                                          DeductorCollctorPAN = ei.DeductorCollctorPAN,
                                          DeducteeCode = row.Field<String>("DeducteeCode"),
                                          HeadCode = row.Field<Int32>("HeadCode"),
                                          DateFrom = row.Field<DateTime>("StartDate"),
                                          DateTo = row.Field<DateTime>("EndDate"),
                                          UserDate = ei.UserDate,
                                          Amount1 = ei.AmountCommited,
                                          Amount2 = ei.AmountPaidCredited,
                                      };

                DataTable dtExceptionEmployee = BLFactory.EmployeeSection16.SelectChapterVIADetailsException(cmbFinYear.SelectedItem.ToString(), cmbMonth.SelectedValue.ToString());
                // Distinct code and amount pairs that were not accepted but do appear in the
                // exception table with equal amounts. The decimal amounts are compared after
                // conversion to double, so values must match exactly.
                var missingEmployees = importList.GroupBy(ei => new
                {
                    ei.EmployeeCode,
                    ei.AmountCommited,
                    ei.AmountPaidCredited
                })
                    .Select(p => new { p.Key.EmployeeCode, p.Key.AmountCommited, p.Key.AmountPaidCredited })
                    .Where(i => !acceptedDetails.Any(row => i.EmployeeCode.Trim().ToLower() == row.DeducteeCode.ToLower())
                            && dtExceptionEmployee.AsEnumerable().Any(row => i.EmployeeCode.Trim().ToLower() == row.Field<String>("EmployeeCode").ToLower()
                                                                          && i.AmountCommited == Convert.ToDouble(row.Field<Decimal>("AmountCommitted"))
                                                                          && i.AmountPaidCredited == Convert.ToDouble(row.Field<Decimal>("AmountPaidCredited"))));

                DataTable dtExceptionOverlap = BLFactory.EmployeeSection16.SelectOverlappingCount(cmbFinYear.SelectedItem.ToString(), cmbMonth.SelectedValue.ToString(), FinAppsSection16.Model.Section16Processing.SectionType.VIA);
                // Only accepted records whose EmployeeId appears in the overlap table go on to be
                // saved. Duplicate ids in that table repeat the save.
                var imports = from ai in acceptedDetails
                              from d in dtExceptionOverlap.AsEnumerable()
                              where ai.EmployeeId == d.Field<Int32>("EmployeeId")
                              select new
                              {
                                  EmployeeId = ai.EmployeeId,
                                  DeductorCollctorPAN = ai.DeductorCollctorPAN,
                                  DateFrom = ai.DateFrom,
                                  DateTo = ai.DateTo,
                                  UserDate = ai.UserDate,
                                  HeadCode = ai.HeadCode,
                                  Amount1 = ai.Amount1,
                                  Amount2 = ai.Amount2
                              };

                DataTable dtCPAN = BLFactory.Company.Select(String.Empty);
                // Checks the PANs of the records about to be saved against the company table,
                // case-insensitively and trimmed. A PAN flagged here is only logged; its records
                // are still in "imports".
                var missingCompany = imports.GroupBy(e => new { e.DeductorCollctorPAN })
                    .Select(p => new { p.Key.DeductorCollctorPAN })
                    .Where(i => !dtCPAN.AsEnumerable().Any(row => i.DeductorCollctorPAN.ToLower().Trim() == row.Field<String>("Pan").ToLower().Trim()));

                if (missingEmployees.Count() > 0)
                {
                    HasError = true;
                    var employees = String.Join(",", missingEmployees.Select(m => m.EmployeeCode).ToArray());
                    oExceptionLog.Write("EXCEPTION : These details are not imported for the following employees, as employees does not Exists in Database/ Employee doesn't have a declared 80-C details.: " + employees);
                }
                if (missingCompany.Count() > 0)
                {
                    HasError = true;
                    var compPAN = String.Join(",", missingCompany.Select(m => m.DeductorCollctorPAN).ToArray());
                    oExceptionLog.Write("EXCEPTION : These details are not imported for the following PAN, as this PAN invalid/Not filled in the Import File : " + compPAN);
                }
                // The "imports" query is never null, so this is the empty check. The query is
                // deferred, so Count() and the foreach below each re-run the joins.
                if (imports == null || imports.Count() <= 0)
                {
                    MessageBox.Show("No data available in the excel", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                int saveCount = 0, errorCount = 0;
                // Each record is saved in its own try, so one failure is counted and logged and
                // the loop continues.
                foreach (var item in imports)
                {
                    try
                    {
                        BLFactory.EmployeeSection16.SaveVIAFromImport(item.EmployeeId, item.DeductorCollctorPAN, item.HeadCode, item.UserDate, item.Amount1, item.Amount2,
                            FinAppsSection16.Model.Section16Processing.SectionType.VIA, item.DateFrom, item.DateTo);
                        saveCount++;
                    }
                    catch (Exception ex)
                    {
                        errorCount++;
                        oExceptionLog.Write("EmployeeID - " + item.EmployeeId + " ,EXCEPTION : " + ex.Message);
                    }
                }

                // HasError is a form field that these methods never reset, so an error in an
                // earlier run keeps later runs on the warning message.
                if (HasError == false)
                {
                    MessageBox.Show(saveCount.ToString() + " 80-C Details Imported Successfully! ", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(saveCount.ToString() + " 80-C Details Imported Successfully with " + errorCount.ToString() + " record(s) as exception. Please check the exception log", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                oExceptionLog.Write("EXCEPTION : " + ex.Message);
                MessageBox.Show("Please check the exception log, file is not imported!", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns, so the log is always written
                // and closed.
                oExceptionLog.WriteCloseLogFile();
            }
        }
        #endregion

        #region Salary Details
        /// <summary>
        /// Salary detail import. Rows pass three lookups in order: state code, then salary section
        /// (head code), then the VI-A section in CustomField2. Each stage logs the codes it
        /// rejects, measured against the full import rather than against the previous stage.
        /// </summary>
        private void ImportSalaryDetails()
        {
            txtPath.Text = txtPath.Text.Replace(@"\", @"\\");
            string FinYear = cmbFinYear.SelectedItem.ToString();

            ExceptionLog oExceptionLog = new ExceptionLog();
            oExceptionLog.ResetLog();

            try
            {
                DataTable dtStateCode = BLFactory.State.SelectAll();
                DataTable dtSalarySections = BLFactory.SalarySection.SelectAll();
                DataTable dtCVIA80C = BLFactory.CVIASection.SelectAll();

                IImport oBLImport = BLFactory.Import;
                List<Import1> import = oBLImport.ImportSalaryDetails(txtPath.Text, cmbFinYear.SelectedItem.ToString());

                var validStateCodes = from i in import
                                      from s in dtStateCode.AsEnumerable()
                                      where i.StateName == s.Field<String>("StateCode")
                                      select new
                                          {
                                              EmployeeName = i.EmployeeName,
                                              EmployeeCode = i.EmployeeCode,
                                              PAN = i.PAN,
                                              SectionDescription = i.SectionDescription,
                                              ImportDate = i.ImportDate,
                                              CustomField1 = i.CustomField1,
                                              CustomField1Value = i.CustomField1Value,
                                              CustomField2 = i.CustomField2,
                                              CustomField3 = i.CustomField3,
                                              StateCode = i.StateName,
                                              StateId = s.Field<Int32>("StateId"),
                                              TaxSectionId = i.TaxSectionId,
                                              CumulativeRecord = i.CumulativeRecord,
                                              CumulativeFlag = i.CumulativeFlag,
                                              IsEmployee = i.IsEmployee,
                                              SectionCode = i.SectionCode,
                                              SectionId = i.SectionId,
                                              FinancialYear = i.FinancialYear,
                                              Quarter = i.Quarter,
                                              QuarterCaption = i.QuarterCaption,
                                              EffectiveJoinDate = i.EffectiveJoinDate,
                                              EffectiveLeaveDate = i.EffectiveLeaveDate,
                                              ExcessAmount = i.ExcessAmount,
                                              RuleAmount = i.RuleAmount,
                                              TotalAmount = i.TotalAmount,
                                              CellValue = i.CellValue,
                                              AmountCommitted = i.AmountCommitted,
                                              AmountCredited = i.AmountCredited,
                                              AmountDeposited = i.AmountDeposited,
                                              InternalCode = i.InternalCode,
                                              EmployeeId = i.EmployeeId,
                                              ImportDetailExist = i.ImportDetailExist,
                                              PositionId = i.PositionId,
                                              ClusterId = i.ClusterId,
                                              BranchId = i.BranchId,
                                              EmployeeDetailId = i.EmployeeDetailId,
                                              AccountCode = i.AccountCode,
                                              CurrentPaidCredited = i.CurrentPaidCredited,
                                              CurrentDeposited = i.CurrentDeposited,
                                              ClosingAmott = i.ClosingAmott,
                                              CurrentAmount = i.CurrentAmount,
                                              HeadCode = i.HeadCode
                                          };

                var missingStateCode = import
                                        .Where(i =>
                                            !dtStateCode.AsEnumerable()
                                                .Any(row => i.StateName == row.Field<String>("StateCode")));
                if (missingStateCode.Count() > 0)
                {
                    HasError = true;
                    var missingStateCodes = String.Join(",",
                        missingStateCode.Select(m => m.StateName).Distinct().ToArray());
                    oExceptionLog.Write("EXCEPTION : This State Code is invalid and also not imported, Please re-check the file, the following State code not allowed : " + missingStateCodes);
                }

                // Maps the text head code to the numeric SalarySectionId and drops rows that map
                // to 0.
                var validSalarySections = from i in validStateCodes
                                          from s in dtSalarySections.AsEnumerable()
                                          where i.HeadCode == s.Field<String>("SalarySectionCodeAll")
                                          select new
                                          {
                                              EmployeeName = i.EmployeeName,
                                              EmployeeCode = i.EmployeeCode,
                                              PAN = i.PAN,
                                              SectionDescription = i.SectionDescription,
                                              ImportDate = i.ImportDate,
                                              CustomField1 = i.CustomField1,
                                              CustomField1Value = i.CustomField1Value,
                                              CustomField2 = i.CustomField2,
                                              CustomField3 = i.CustomField3,
                                              StateCode = i.StateCode,
                                              StateId = i.StateId,
                                              TaxSectionId = i.TaxSectionId,
                                              CumulativeRecord = i.CumulativeRecord,
                                              CumulativeFlag = i.CumulativeFlag,
                                              IsEmployee = i.IsEmployee,
                                              SectionCode = i.SectionCode,
                                              SectionId = i.SectionId,
                                              FinancialYear = i.FinancialYear,
                                              Quarter = i.Quarter,
                                              QuarterCaption = i.QuarterCaption,
                                              EffectiveJoinDate = i.EffectiveJoinDate,
                                              EffectiveLeaveDate = i.EffectiveLeaveDate,
                                              ExcessAmount = i.ExcessAmount,
                                              RuleAmount = i.RuleAmount,
                                              TotalAmount = i.TotalAmount,
                                              CellValue = i.CellValue,
                                              AmountCommitted = i.AmountCommitted,
                                              AmountCredited = i.AmountCredited,
                                              AmountDeposited = i.AmountDeposited,
                                              InternalCode = i.InternalCode,
                                              EmployeeId = i.EmployeeId,
                                              ImportDetailExist = i.ImportDetailExist,
                                              PositionId = i.PositionId,
                                              ClusterId = i.ClusterId,
                                              BranchId = i.BranchId,
                                              EmployeeDetailId = i.EmployeeDetailId,
                                              AccountCode = i.AccountCode,
                                              CurrentPaidCredited = i.CurrentPaidCredited,
                                              CurrentDeposited = i.CurrentDeposited,
                                              ClosingAmott = i.ClosingAmott,
                                              CurrentAmount = i.CurrentAmount,
                                              HeadCode = s.Field<Int32>("SalarySectionId")
                                          }
                                          into a
                                          where a.HeadCode.ToString() != "0"
                                          select a;

                var missingSalaryCode = import
                                        .Where(i =>
                                            !dtSalarySections.AsEnumerable()
                                                .Any(row => i.HeadCode == row.Field<String>("SalarySectionCodeAll")));
                if (missingSalaryCode.Count() > 0)
                {
                    HasError = true;
                    var missingSalaryCodes = String.Join(",",
                        missingSalaryCode.Select(m => m.HeadCode).Distinct().ToArray());
                    oExceptionLog.Write("EXCEPTION : This Salary Description Code is invalid and also not imported, Please re-check the file, the following Salary Description Code not allowed : " + missingSalaryCodes);
                }

                // Maps CustomField2 to SalaryCVIA80CSecId and drops rows that map to 0.
                var validCVIA80C = from i in validSalarySections
                                   from s in dtCVIA80C.AsEnumerable()
                                   where i.CustomField2 == s.Field<String>("SectionCode")
                                   select new
                                   {
                                       EmployeeName = i.EmployeeName,
                                       EmployeeCode = i.EmployeeCode,
                                       PAN = i.PAN,
                                       SectionDescription = i.SectionDescription,
                                       ImportDate = i.ImportDate,
                                       CustomField1 = i.CustomField1,
                                       CustomField1Value = i.CustomField1Value,
                                       CustomField2 = i.CustomField2,
                                       CustomField3 = i.CustomField3,
                                       StateCode = i.StateCode,
                                       StateId = i.StateId,
                                       TaxSectionId = i.TaxSectionId,
                                       CumulativeRecord = i.CumulativeRecord,
                                       CumulativeFlag = i.CumulativeFlag,
                                       IsEmployee = i.IsEmployee,
                                       SectionCode = i.SectionCode,
                                       SectionId = i.SectionId,
                                       FinancialYear = i.FinancialYear,
                                       Quarter = i.Quarter,
                                       QuarterCaption = i.QuarterCaption,
                                       EffectiveJoinDate = i.EffectiveJoinDate,
                                       EffectiveLeaveDate = i.EffectiveLeaveDate,
                                       ExcessAmount = i.ExcessAmount,
                                       RuleAmount = i.RuleAmount,
                                       TotalAmount = i.TotalAmount,
                                       CellValue = i.CellValue,
                                       AmountCommitted = i.AmountCommitted,
                                       AmountCredited = i.AmountCredited,
                                       AmountDeposited = i.AmountDeposited,
                                       InternalCode = i.InternalCode,
                                       EmployeeId = i.EmployeeId,
                                       ImportDetailExist = i.ImportDetailExist,
                                       PositionId = i.PositionId,
                                       ClusterId = i.ClusterId,
                                       BranchId = i.BranchId,
                                       EmployeeDetailId = i.EmployeeDetailId,
                                       AccountCode = i.AccountCode,
                                       CurrentPaidCredited = i.CurrentPaidCredited,
                                       CurrentDeposited = i.CurrentDeposited,
                                       ClosingAmott = i.ClosingAmott,
                                       CurrentAmount = i.CurrentAmount,
                                       HeadCode = i.HeadCode,
                                       CVIA80C = s.Field<Int32>("SalaryCVIA80CSecId")
                                   } into a
                                   where a.CVIA80C.ToString() != "0"
                                   select a;

                var missingCVIA80C = import
                                        .Where(i =>
                                            !dtCVIA80C.AsEnumerable()
                                                .Any(row => i.CustomField2 == row.Field<String>("SectionCode")));
                if (missingCVIA80C.Count() > 0)
                {
                    HasError = true;
                    var missingCVIA80Cs = String.Join(",",
                        missingCVIA80C.Select(m => m.CustomField2).Distinct().ToArray());
                    oExceptionLog.Write("EXCEPTION : This VI-A 80 Section is invalid and also not imported, Please re-check the file, the following Chapter VI-A section code not allowed : " + missingCVIA80Cs);
                }
                
                // Rows are kept only if their financial year equals the selected year with spaces
                // removed. Each row is then paired with every month in its quarter caption, so one
                // quarterly row becomes up to three monthly rows. Quarter and SectionId both take
                // the quarter number, and Date takes the quarter end date string.
                var imports = from i in validCVIA80C
                              from s in dtFinacleMonths.AsEnumerable()
                              where i.FinancialYear == FinYear.Replace(" ", "") &&
                                    i.QuarterCaption == s.Field<String>("QuarterCaption")
                              select new
                                  {
                                      EmployeeName = i.EmployeeName,
                                      EmployeeCode = i.EmployeeCode,
                                      PAN = i.PAN,
                                      SectionDescription = i.SectionDescription,
                                      ImportDate = i.ImportDate,
                                      CustomField1 = i.CustomField1,
                                      CustomField1Value = i.CustomField1Value,
                                      CustomField2 = i.CustomField2,
                                      CustomField3 = i.CustomField3,
                                      StateCode = i.StateCode,
                                      StateId = i.StateId,
                                      TaxSectionId = i.TaxSectionId,
                                      CumulativeRecord = i.CumulativeRecord,
                                      CumulativeFlag = i.CumulativeFlag,
                                      IsEmployee = i.IsEmployee,
                                      SectionCode = i.SectionCode,
                                      SectionId = Convert.ToInt32(s.Field<String>("Quarter")),
                                      FinancialYear = i.FinancialYear,
                                      Quarter = Convert.ToInt32(s.Field<String>("Quarter")),
                                      QuarterCaption = i.QuarterCaption,
                                      EffectiveJoinDate = i.EffectiveJoinDate,
                                      EffectiveLeaveDate = i.EffectiveLeaveDate,
                                      ExcessAmount = i.ExcessAmount,
                                      RuleAmount = i.RuleAmount,
                                      TotalAmount = i.TotalAmount,
                                      CellValue = i.CellValue,
                                      AmountCommitted = i.AmountCommitted,
                                      AmountCredited = i.AmountCredited,
                                      AmountDeposited = i.AmountDeposited,
                                      InternalCode = i.InternalCode,
                                      EmployeeId = i.EmployeeId,
                                      ImportDetailExist = i.ImportDetailExist,
                                      PositionId = i.PositionId,
                                      ClusterId = i.ClusterId,
                                      BranchId = i.BranchId,
                                      EmployeeDetailId = i.EmployeeDetailId,
                                      AccountCode = i.AccountCode,
                                      CurrentPaidCredited = i.CurrentPaidCredited,
                                      CurrentDeposited = i.CurrentDeposited,
                                      ClosingAmott = i.ClosingAmott,
                                      CurrentAmount = i.CurrentAmount,
                                      HeadCode = i.HeadCode,
                                      CVIA80C = i.CVIA80C,
                                      MonthCaption = s.Field<String>("MonthCaption"),
                                      Date = s.Field<String>("QuarterEndDate"),
                                      Month = Convert.ToInt32(s.Field<String>("Month"))
                                  };

                #region Salary Process
                // Tests the raw import list, not the filtered one. A file whose rows all fail
                // validation still enters the loop and reports 0 saved.
                if (import != null && import.Count() > 0)
                {
                    int saveCount = 0, errorCount = 0;
                    foreach (var SP in imports.ToList())
                    {
                        try
                        {
                            // Only rows with IsEmployee other than "0" are processed. Other rows
                            // are neither saved nor counted.
                            if (SP.IsEmployee != "0")
                            {
                                ISalary oSalary = BLFactory.Salary;
                                DataTable dtSalary = new DataTable();
                                IEmployeeDetails oDetails = BLFactory.EmployeeDetail;
                                Jalsano.TDS.BusinessObjects.Employee_Details oModelDetails = new Jalsano.TDS.BusinessObjects.Employee_Details();
                                // A leave date of 01/01/1900 means the employee is still active.
                                // In that case the current detail row supplies the cluster, branch
                                // and position passed to the overlap check; otherwise null is
                                // passed. The detail lookup reads Rows[0], so an employee with no
                                // detail row throws into the per-row catch.
                                if (Convert.ToDateTime(SP.EffectiveLeaveDate) == Convert.ToDateTime("01/01/1900"))
                                {
                                    DataTable dtDetail = oDetails.SelectEmployeeDetails(SP.EmployeeCode);
                                    oModelDetails = new Jalsano.TDS.BusinessObjects.Employee_Details
                                    {
                                        FK_EmployeeDetailId = Convert.ToInt32(dtDetail.Rows[0]["EmployeeDetailId"]),
                                        FK_ClusterId = Convert.ToInt32(dtDetail.Rows[0]["FK_ClusterId"]),
                                        FK_BranchId = Convert.ToInt32(dtDetail.Rows[0]["FK_BranchId"]),
                                        FK_PositionId = Convert.ToInt32(dtDetail.Rows[0]["FK_PositionId"])
                                    };
                                }
                                bool hasOverlap = oSalary.DoesOverlapExist(
                                    SP.EmployeeId,
                                    SP.Date,
                                    (Convert.ToDateTime(SP.EffectiveLeaveDate) == Convert.ToDateTime("01/01/1900") ? oModelDetails : null),
                                    ImportExportSalary
                                        .SalaryType.Companies);
                                if (hasOverlap)
                                {
                                    oExceptionLog.Write("Import Salary Details-EXCEPTION :" + SP.EmployeeName + "(" + SP.EmployeeCode + ")" +
                                                      " has overlapping records at Companies");
                                }

                                // The second check overwrites hasOverlap, so only an overlap at
                                // Employees blocks the save below. An overlap at Companies is
                                // logged only.
                                hasOverlap = oSalary.DoesOverlapExist(
                                    SP.EmployeeId,
                                    SP.Date,
                                    (Convert.ToDateTime(SP.EffectiveLeaveDate) == Convert.ToDateTime("01/01/1900") ? oModelDetails : null),
                                    ImportExportSalary
                                        .SalaryType.Employees);
                                if (hasOverlap)
                                {
                                    oExceptionLog.Write("Import Salary Details-EXCEPTION :" + SP.EmployeeCode + " " +
                                                      "(" + SP.EmployeeName + ") has overlapping records at Employees");
                                }
                                ImportExportSalary
                                    .SalaryType salaryType = ImportExportSalary.SalaryType.Employees;
                                ISalaryCharge oSalaryCharge = BLFactory.SalaryCharge;
                                // The import definition is looked up by state code and VI-A
                                // section. Its first row supplies the three flags and
                                // ReportToExcel; an empty result throws into the per-row catch.
                                DataTable dtImportDefinition = BLFactory.ImportDefinition.SelectAll(SP.StateCode, SP.CustomField2);
                                string bool1 = dtImportDefinition.Rows[0]["Boolean1"].ToString();
                                string bool2 = dtImportDefinition.Rows[0]["Boolean2"].ToString();
                                string bool3 = dtImportDefinition.Rows[0]["Boolean3"].ToString();
                                int reportToExcel = Convert.ToInt32(dtImportDefinition.Rows[0]["ReportToExcel"].ToString());
                                if (hasOverlap == false)
                                    oSalaryCharge.Save(reportToExcel, bool1, bool2, bool3, Convert.ToInt32(SP.CustomField1Value), SP.CellValue,
                                        SP.ExcessAmount,
                                        SP.RuleAmount, SP.Month, SP.Date, Convert.ToDateTime(SP.EffectiveJoinDate),
                                        Convert.ToDateTime(SP.EffectiveLeaveDate), salaryType, SP.AmountCommitted,
                                        SP.AmountCredited, SP.AmountDeposited, SP.HeadCode, SP.SectionCode,
                                        int.Parse(SP.InternalCode), Convert.ToInt32(SP.StateId), Convert.ToInt32(SP.TaxSectionId));
                                // Counted as saved even when the save was skipped because of an
                                // overlap.
                                saveCount++;
                            }
                        }
                        catch (Exception ex)
                        {
                            errorCount++;
                            oExceptionLog.Write("Import Salary Details-EXCEPTION :" + ex.Message);
                        }
                    }

                    if (HasError == false)
                    {
                        MessageBox.Show(saveCount.ToString() + " Salary Details Imported Successfully! ", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show(saveCount.ToString() + " Salary Details Imported Successfully with " + errorCount.ToString() + " record(s) as exception. Please check the exception log", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("No data available in the salary import file", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                #endregion

                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                oExceptionLog.Write(ex.Message);
                MessageBox.Show("Please check the exception log, file is not imported!", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                oExceptionLog.WriteCloseLogFile();
            }
        }
        #endregion

        #region Section 16
        /// <summary>
        /// Section 16 import. Each data line needs at least 9 fields: PAN at index 2, code at 3,
        /// and the taxable value at 8.
        /// </summary>
        private void ImportSection16()
        {
            txtPath.Text = txtPath.Text.Replace(@"\", @"\\");
            string FinYear = cmbFinYear.SelectedItem.ToString();

            ExceptionLog oExceptionLog = new ExceptionLog();
            oExceptionLog.ResetLog();
            String[] arrRecords = File.ReadAllLines(txtPath.Text.Trim());
            List<ImportSection16Detail> importList = new List<ImportSection16Detail>();
            foreach (String record in arrRecords)
            {
                if (record.StartsWith("#"))
                    continue;
                String[] arrcells = record.Split(';');
                List<String> lstCells = new List<String>(arrcells.Length);
                foreach (String value in arrcells)
                {
                    String temp = value.Trim();
                    if (temp.Length > 0 && temp[0] == '\"' && temp[temp.Length - 1] == '\"')
                        lstCells.Add(temp.Substring(1, temp.Length - 2));
                    else
                        lstCells.Add(temp);
                }

                importList.Add(new ImportSection16Detail
                {
                    DeductorCollctorPAN = lstCells[2],
                    EmployeeCode = lstCells[3],
                    TaxableValue = Convert.ToDouble(lstCells[8])
                });
            }
            
            try
            {

                ISection16 oBLEmployeeSection16 = BLFactory.EmployeeSection16;
                // The final argument picks the data set: true gives the database employees for the
                // month, false gives the exception rows used to explain rejections.
                DataTable dtDatabase = oBLEmployeeSection16.SelectByMonth(cmbFinYear.SelectedItem.ToString(), month, true);
                var acceptedSection16 = from im16 in importList
                                        from row in dtDatabase.AsEnumerable()
                                        where im16.EmployeeCode.Trim() == row.Field<String>("EmployeeCode").ToString()
                                        select new
                                        {
                                            EmployeeId = row.Field<Int32>("EmployeeId"),
                                            EmployeeCode = im16.EmployeeCode,
                                            DeductorCollctorPAN = im16.DeductorCollctorPAN,
                                            TaxableValue = im16.TaxableValue
                                        };

                DataTable dtExceptionEmployee = oBLEmployeeSection16.SelectByMonth(cmbFinYear.SelectedItem.ToString(), month, false);
                // Reports codes that were not accepted but match an exception row with a blank
                // employee name, the same taxable value, and a PAN equal to both PAN and
                // CompanyPAN, with spaces removed.
                var missingEmployees = from emp in importList
                                       where !acceptedSection16.AsEnumerable().Any(
                                           row => emp.EmployeeCode.Trim() == row.EmployeeCode.Trim())
                                        && dtExceptionEmployee.AsEnumerable().Any(
                                           row => emp.TaxableValue == Convert.ToDouble(row.Field<Decimal>("TaxableValue"))
                                               && emp.EmployeeCode.Replace(" ", "") == row.Field<String>("InternalCode").Replace(" ", "")
                                               && emp.DeductorCollctorPAN.Replace(" ", "") == row.Field<String>("PAN").Replace(" ", "")
                                               && emp.DeductorCollctorPAN.Replace(" ", "") == row.Field<String>("CompanyPAN").Replace(" ", "")
                                               && row.Field<String>("EmployeeName") == "")
                                        select new
                                        {
                                            EmployeeCode = emp.EmployeeCode,
                                            TaxableValue = emp.TaxableValue
                                        };


                DataTable dtExceptionOverlap = oBLEmployeeSection16.SelectOverlappingCount(cmbFinYear.SelectedItem.ToString(), month, FinAppsSection16.Model.Section16Processing.SectionType.Sec16);
                var imports = from asec in acceptedSection16
                              from d in dtExceptionOverlap.AsEnumerable()
                              where asec.EmployeeId == d.Field<Int32>("EmployeeId")
                              select new
                                  {
                                      EmployeeId = asec.EmployeeId,
                                      DeductorCollctorPAN = asec.DeductorCollctorPAN,
                                      TaxableValue = asec.TaxableValue
                                  };
                
                DataTable dtCPAN = BLFactory.Company.Select(String.Empty);
                // Unlike the Chapter VI-A import, this checks every PAN in the file, not just the
                // records being saved. These records are still saved.
                var missingCompany = importList.GroupBy(i => new { i.DeductorCollctorPAN })
                    .Select(p => new { p.Key.DeductorCollctorPAN })
                    .Where(i => !dtCPAN.AsEnumerable().Any(row => i.DeductorCollctorPAN.ToLower().Trim() == row.Field<String>("Pan").ToLower().Trim()));
                if (missingEmployees.Count() > 0)
                {
                    HasError = true;
                    var employees = String.Join(",", missingEmployees.Select(m => m.EmployeeCode).ToArray());
                    oExceptionLog.Write("EXCEPTION : These details are not imported for the following employees, as Import contains more than 1 valid Taxable Value : " + employees);
                }
                if (missingCompany.Count() > 0)
                {
                    HasError = true;
                    var compPAN = String.Join(",", missingCompany.Select(m => m.DeductorCollctorPAN).ToArray());
                    oExceptionLog.Write("EXCEPTION : These details are not imported for the following PANs, as this PANs invalid/Not filled in the Import File : " + compPAN);
                }
                if (imports == null || imports.Count() <= 0)
                {
                    MessageBox.Show("No valid data available in the selected import file", "Exit from Import Process", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                int saveCount = 0, errorCount = 0;
                foreach (var item in imports)
                {
                    try
                    {
                        oBLEmployeeSection16.SaveFromImport(item.EmployeeId, item.DeductorCollctorPAN, item.TaxableValue, FinAppsSection16.Model.Section16Processing.SectionType.Sec16);
                        saveCount++;
                    }
                    catch (Exception ex)
                    {
                        errorCount++;
                        oExceptionLog.Write("EmployeeID - " + item.EmployeeId + ", EXCEPTION : " + ex.Message);
                    }
                }

                if (HasError == false)
                {
                    MessageBox.Show(saveCount.ToString() + " Section-16 Details Imported Successfully! ", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(saveCount.ToString() + " Section-16 Details Imported Successfully with " + errorCount.ToString() + " record(s) as exception.  Please check the exception log", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                // Sets the form's cursor, while the success path resets Cursor.Current.
                Cursor = Cursors.Default;
                oExceptionLog.Write("EXCEPTION : " + ex.Message);
                MessageBox.Show("Please check the exception log, file is not imported!", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                oExceptionLog.WriteCloseLogFile();
            }
        }
        #endregion

        #region Section 10
        /// <summary>
        /// Section 10 import. Each data line needs at least 11 fields: PAN 2, code 3, date 7
        /// (en-US), amount paid 8, tax paid 9, reference number 10.
        /// </summary>
        private void ImportSection10()
        {
            txtPath.Text = txtPath.Text.Replace(@"\", @"\\");
            string FinYear = cmbFinYear.SelectedItem.ToString();

            ExceptionLog oExceptionLog = new ExceptionLog();
            oExceptionLog.ResetLog();
            String[] arrRecords = File.ReadAllLines(txtPath.Text.Trim());
            List<ImportSection10Detail> importList = new List<ImportSection10Detail>();
            foreach (String record in arrRecords)
            {
                if (record.StartsWith("#"))
                    continue;
                String[] arrcells = record.Split(';');
                List<String> lstCells = new List<String>(arrcells.Length);
                foreach (String value in arrcells)
                {
                    String temp = value.Trim();
                    if (temp.Length > 0 && temp[0] == '\"' && temp[temp.Length - 1] == '\"')
                        lstCells.Add(temp.Substring(1, temp.Length - 2));
                    else
                        lstCells.Add(temp);
                }

                importList.Add(new ImportSection10Detail
                {
                    DeductorCollctorPAN = lstCells[2],
                    EmployeeCode = lstCells[3],
                    UserDate = Convert.ToDateTime(lstCells[7], System.Globalization.CultureInfo.GetCultureInfo("en-US")),
                    AmountPaid = Convert.ToDouble(lstCells[8]),
                    TaxPaid = Convert.ToDouble(lstCells[9]),
                    DeducteeRefNo = lstCells[10]
                });
            }
            try
            {
                ISection16 oBLEmployeeSection16 = BLFactory.EmployeeSection16;
                DataTable dtDatabase = oBLEmployeeSection16.SelectByMonth(cmbFinYear.SelectedItem.ToString(), month, true);
                var acceptedSection10 = from im10 in importList
                                        from row in dtDatabase.AsEnumerable()
                                        where im10.EmployeeCode.Trim() == row.Field<String>("EmployeeCode").ToString()
                                        select new
                                        {
                                            EmployeeId = row.Field<Int32>("EmployeeId"),
                                            EmployeeCode = im10.EmployeeCode,
                                            DeductorCollctorPAN = im10.DeductorCollctorPAN,
                                            UserDate = im10.UserDate,
                                            AmountPaid = im10.AmountPaid,
                                            TaxPaid = im10.TaxPaid,
                                            DeducteeRefNo = im10.DeducteeRefNo
                                        };

                DataTable dtExceptionEmployee = oBLEmployeeSection16.SelectByMonth(cmbFinYear.SelectedItem.ToString(), month, false);
                // Distinct rows not accepted by code and reference that match an exception row on
                // code, amounts, reference and PAN, with a blank employee name. Comparisons are
                // lower-cased and trimmed; amounts are compared as doubles.
                var missingEmployees = importList.GroupBy(i => new
                {
                    i.EmployeeCode,
                    i.AmountPaid,
                    i.DeductorCollctorPAN,
                    i.DeducteeRefNo,
                    i.TaxPaid,
                    i.UserDate
                })
                    .Select(p => new { p.Key.EmployeeCode, p.Key.AmountPaid, p.Key.DeductorCollctorPAN, p.Key.DeducteeRefNo, p.Key.TaxPaid, p.Key.UserDate })
                    .Where(i => !acceptedSection10.AsEnumerable().Any(row =>
                        i.EmployeeCode.ToString().ToLower().Trim() == row.EmployeeCode.ToLower().Trim() &&
                        i.DeducteeRefNo.ToString().ToLower().Trim() == row.DeducteeRefNo.ToLower().Trim())
                     && dtExceptionEmployee.AsEnumerable()
                         .Any(
                             row =>
                                 i.EmployeeCode.ToString().ToLower().Trim() == row.Field<String>("InternalCode").ToLower().Trim() &&
                                 i.AmountPaid == Convert.ToDouble(row.Field<Decimal>("AmountCredited")) &&
                                 i.TaxPaid == Convert.ToDouble(row.Field<Decimal>("TaxCollected")) &&
                                 i.DeducteeRefNo.ToString().ToLower().Trim() == row.Field<String>("DeducteeRefNo").ToLower().Trim() &&
                                i.DeductorCollctorPAN.ToString().ToLower().Trim() == row.Field<String>("PAN").ToLower().Trim() &&
                                i.DeductorCollctorPAN.ToString().ToLower().Trim() == row.Field<String>("CompanyPAN").ToLower().Trim() &&
                                 row.Field<String>("EmployeeName") == "")
                                );


                // Uses the Sec16sa overlap type, which is also passed to the save call.
                DataTable dtExceptionOverlap = oBLEmployeeSection16.SelectOverlappingCount(cmbFinYear.SelectedItem.ToString(), month, FinAppsSection16.Model.Section16Processing.SectionType.Sec16sa);
                var imports = from ai in acceptedSection10
                              from d in dtExceptionOverlap.AsEnumerable()
                              where ai.EmployeeId == d.Field<Int32>("EmployeeId")
                              select new
                                  {
                                      EmployeeId = ai.EmployeeId,
                                      UserDate = ai.UserDate,
                                      AmountPaid = ai.AmountPaid,
                                      TaxPaid = ai.TaxPaid,
                                      DeductorCollctorPAN = ai.DeductorCollctorPAN,
                                      DeducteeRefNo = ai.DeducteeRefNo
                                  };
                
                DataTable dtCPAN = BLFactory.Company.Select(String.Empty);
                var missingCompany = importList.GroupBy(i => new { i.DeductorCollctorPAN })
                    .Select(p => new { p.Key.DeductorCollctorPAN })
                    .Where(i => !dtCPAN.AsEnumerable().Any(row => i.DeductorCollctorPAN.ToLower().Trim() == row.Field<String>("Pan").ToLower().Trim()));


                if (missingEmployees.Count() > 0)
                {
                    HasError = true;
                    var employees = String.Join(",", missingEmployees.Select(m => m.EmployeeCode).ToArray());
                    oExceptionLog.Write("EXCEPTION : These details are not imported for the following employees, as Import contains more than 1 valid 10sa details : " + employees);
                }
                if (missingCompany.Count() > 0)
                {
                    HasError = true;
                    var compPAN = String.Join(",", missingCompany.Select(m => m.DeductorCollctorPAN).ToArray());
                    oExceptionLog.Write("EXCEPTION : These details are not imported for the following PANs, as this PANs invalid/Not filled in the Import File : " + compPAN);
                }
                if (imports == null || imports.Count() <= 0)
                {
                    MessageBox.Show("No valid data available in the selected import file", "Exit from Import Process", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                int saveCount = 0, errorCount = 0;
                foreach (var item in imports)
                {
                    try
                    {
                        oBLEmployeeSection16.SaveS10ASAFromImport(item.EmployeeId, item.DeductorCollctorPAN, item.UserDate, item.AmountPaid, item.TaxPaid, item.DeducteeRefNo, FinAppsSection16.Model.Section16Processing.SectionType.Sec16sa);
                        saveCount++;
                    }
                    catch (Exception ex)
                    {
                        errorCount++;
                        oExceptionLog.Write("EmployeeID - " + item.EmployeeId + ", EXCEPTION : " + ex.Message);
                    }
                }

                if (HasError == false)
                {
                    MessageBox.Show(saveCount.ToString() + " Section-10  Details Imported Successfully! ", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(saveCount.ToString() + " Section-10 Details Imported Successfully with " + errorCount.ToString() + " record(s) as exception.  Please check the exception log", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                oExceptionLog.Write("EXCEPTION : " + ex.Message);
                MessageBox.Show("Please check the exception log, file is not imported!", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                oExceptionLog.WriteCloseLogFile();
            }
        }
        #endregion

        #region Form 15G/H Details
        /// <summary>
        /// Form 15G/H import. Each data line needs at least 19 fields: PAN 2, code 3, basic income
        /// 15, declaration date 16, additional income 18. An empty date becomes 01/01/1900.
        /// </summary>
        private void ImportCVIA80CDetails()
        {
            txtPath.Text = txtPath.Text.Replace(@"\", @"\\");
            string FinYear = cmbFinYear.SelectedItem.ToString();

            ExceptionLog oExceptionLog = new ExceptionLog();
            oExceptionLog.ResetLog();
            String[] arrRecords = File.ReadAllLines(txtPath.Text.Trim());
            List<ImportCVIA80C> importList = new List<ImportCVIA80C>();
            foreach (String record in arrRecords)
            {
                if (record.StartsWith("#"))
                    continue;
                String[] arrcells = record.Split(';');
                List<String> lstCells = new List<String>(arrcells.Length);
                foreach (String value in arrcells)
                {
                    String temp = value.Trim();
                    if (temp.Length > 0 && temp[0] == '\"' && temp[temp.Length - 1] == '\"')
                        lstCells.Add(temp.Substring(1, temp.Length - 2));
                    else
                        lstCells.Add(temp);
                }

                String dateString = lstCells[16];
                DateTime basicDate;
                if (dateString == String.Empty)
                    basicDate = new DateTime(1900, 1, 1);
                else
                    basicDate = Convert.ToDateTime(lstCells[16], System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                importList.Add(new ImportCVIA80C
                {
                    DeductorCollctorPAN = lstCells[2],
                    EmployeeCode = lstCells[3],
                    BasicIncome = lstCells[15],
                    BasicDeclarationDate = basicDate,
                    AddIncome = lstCells[18]
                });

            }

            try
            {
                DataTable dtEmployee = BLFactory.Employee.SelectAll();
                // Keeps only lines whose employee exists with IsOverriden stored as the text
                // "False". Other employees are silently skipped and not logged.
                var employeesnotOverridden = importList.Where(
                    i => dtEmployee.AsEnumerable().Any(
                        row => i.EmployeeCode.Trim() == row.Field<String>("InternalCode").Trim()
                            && row.Field<String>("IsOverriden") == "False"));


                DataTable dtDatabase = BLFactory.Employee162H.Select(cmbFinYear.SelectedItem.ToString());
                var acceptedEmployees = from e in employeesnotOverridden
                                        from row in dtDatabase.AsEnumerable()
                                        where e.EmployeeCode.Trim() == row.Field<String>("EmployeeCode").ToString()
                                        select new
                                        {
                                            EmployeeCode = e.EmployeeCode,
                                            EmployeeId = row.Field<Int32>("EmployeeId"),
                                            DeductorCollctorPAN = e.DeductorCollctorPAN,
                                            BasicIncome = e.BasicIncome,
                                            BasicDeclarationDate = e.BasicDeclarationDate,
                                            AddIncome = e.AddIncome
                                        };

                // Lists employees with no 15G/H row for the same code and company PAN with a blank
                // PAN. This is checked independently of acceptance, so a logged employee may still
                // be saved.
                var missingEmployees = employeesnotOverridden
                            .Where(i =>
                                !dtDatabase.AsEnumerable()
                                    .Any(row =>
                                        i.EmployeeCode.Trim().ToLower() == row.Field<String>("EmployeeCode").ToLower().Trim()
                                        && row.Field<String>("CompanyPAN") == i.DeductorCollctorPAN
                                        && row.Field<String>("PAN") == "")
                            );

                DataTable dtCPAN = BLFactory.Company.Select(String.Empty);
                var missingCompany = importList.GroupBy(i => new { i.DeductorCollctorPAN })
                    .Select(p => new { p.Key.DeductorCollctorPAN })
                    .Where(i => !dtCPAN.AsEnumerable().Any(row => i.DeductorCollctorPAN.ToLower().Trim() == row.Field<String>("Pan").ToLower().Trim()));


                // Collapses each employee and company PAN into one record. Incomes are joined with
                // "; " in file order, while dates are joined newest first, so the i-th date need
                // not belong to the i-th income. Example: incomes "100", "200" with dates in
                // January and March give "100; 200" and "March; January".
                var finalImports = acceptedEmployees.GroupBy(n => new { n.EmployeeCode, n.EmployeeId, n.DeductorCollctorPAN })
                    .Select(g => new
                    {
                        EmployeeCode = g.Key.EmployeeCode,
                        EmployeeId = g.Key.EmployeeId,
                        DeductorCollctorPAN = g.Key.DeductorCollctorPAN,
                        BasicIncome = string.Join("; ", g.Select(s => s.BasicIncome.ToString())),
                        BasicDeclarationDate = string.Join("; ", g.OrderByDescending(s => s.BasicDeclarationDate).Select(s => s.BasicDeclarationDate.ToString())),
                        AddIncome = string.Join("; ", g.Select(s => s.AddIncome.ToString()))
                    }); ;
                if (missingEmployees.Count() > 0)
                {
                    HasError = true;
                    var employees = String.Join(",", missingEmployees.Select(m => m.EmployeeCode).ToArray());
                    oExceptionLog.Write("EXCEPTION : These details are not imported for the following employees, as employee doesnt have a valid 15G/H application : " + employees);
                }
                if (missingCompany.Count() > 0)
                {
                    HasError = true;
                    var compPAN = String.Join(",", missingCompany.Select(m => m.DeductorCollctorPAN).ToArray());
                    oExceptionLog.Write("EXCEPTION : These details are not imported for the following PANs, as this PANs invalid/Not filled in the Import File : " + compPAN);
                }

                if (finalImports == null || finalImports.Count() <= 0)
                {
                    MessageBox.Show("No valid data available in the selected import file", "Exit from Import Process", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                int saveCount = 0, errorCount = 0;
                foreach (var item in finalImports)
                {
                    try
                    {
                        // Both saves count as one record. If the second save throws, the first has
                        // already run.
                        BLFactory.Employee162H.SaveBasicIncomeFromImport2(item.EmployeeId, item.DeductorCollctorPAN, item.BasicIncome, item.BasicDeclarationDate);
                        BLFactory.Employee162H.SaveAdditionalIncomeFromImport2(item.EmployeeId, item.DeductorCollctorPAN, item.AddIncome, item.BasicDeclarationDate);
                        saveCount++;
                    }
                    catch (Exception ex)
                    {
                        errorCount++;
                        oExceptionLog.Write("EXCEPTION : " + ex.Message);
                    }
                }

                if (HasError == false)
                {
                    MessageBox.Show(saveCount.ToString() + " 80-C Details Imported Successfully! ", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(saveCount.ToString() + " 80-C Details Imported Successfully with " + errorCount.ToString() + " record(s) as exception. Please check the exception log", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                oExceptionLog.Write("EXCEPTION : " + ex.Message);
                MessageBox.Show("Please check the exception log, file is not imported!", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                oExceptionLog.WriteCloseLogFile();
            }
        }
        #endregion

        #region Import Classes

        /// <summary>
        /// Row shapes parsed from the ';' files. Amounts are doubles and dates are parsed in the
        /// en-US culture.
        /// </summary>
        public class ImportChapterVIA
        {
            public String DeductorCollctorPAN { get; set; }
            public String EmployeeCode { get; set; }
            public String Section { get; set; }
            public DateTime UserDate { get; set; }
            public Double AmountCommited { get; set; }
            public Double AmountPaidCredited { get; set; }
        }

        public class ImportSection16Detail
        {
            public String DeductorCollctorPAN { get; set; }
            public String EmployeeCode { get; set; }
            public Double TaxableValue { get; set; }
        }

        public class ImportSection10Detail
        {
            public String DeductorCollctorPAN { get; set; }
            public String EmployeeCode { get; set; }
            public DateTime UserDate { get; set; }
            public Double AmountPaid { get; set; }
            public Double TaxPaid { get; set; }
            public String DeducteeRefNo { get; set; }
        }
        public class ImportCVIA80C
        {
            public String DeductorCollctorPAN { get; set; }
            public String EmployeeCode { get; set; }
            public String BasicIncome { get; set; }
            public DateTime BasicDeclarationDate { get; set; }
            public String AddIncome { get; set; }
        }
        #endregion
    }

}
