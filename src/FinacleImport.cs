/*
 * A Windows form for bulk import that builds a month lookup for the financial year and checks a
 * chosen Excel workbook against the selected month before importing it. FillMonth binds the lookup
 * table to the month combo, so it must run before IsValidExcelFile, which reads that combo's
 * SelectedValue. The validator compares the workbook's largest MonthCode with the selected month
 * and clears the path on a mismatch. The nested types are plain property holders for imported row
 * data. The fields marked static are shared by every instance of the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using Ionic.Zip;
using Jalsano.TDS.BusinessObjects;
using System.Data.OleDb;
namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {

        #region Variables
        /// <summary>
        /// Static, so one value is shared across all open instances of the form.
        /// </summary>
        private static string FinYear;
        private static string FinancialYear;
        /// <summary>
        /// Static like the lookup table, so the month and quarter persist between form instances.
        /// </summary>
        private static int month;
        private static int quarter;
        /// <summary>
        /// Starts false for each new form instance, because it is an instance field.
        /// </summary>
        private bool HasError = false;
        /// <summary>
        /// Replaced each time FillMonth runs; the combo stays bound to whichever table was assigned
        /// last.
        /// </summary>
        private static DataTable dtFinacleMonths;
        /// <summary>
        /// Holds DateTime.MinValue until it is assigned.
        /// </summary>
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
        private void FillMonth()
        {
            // Builds the lookup table of financial-year months that the month combo binds to.
            // Every column is a string, so callers convert Month and Quarter back to numbers.
            // Example: month 1 maps to quarter 4.
            dtFinacleMonths = new DataTable();
            dtFinacleMonths.Columns.Add(new DataColumn("Month"));
            dtFinacleMonths.Columns.Add(new DataColumn("MonthCaption"));
            dtFinacleMonths.Columns.Add(new DataColumn("QuarterEndDate"));
            dtFinacleMonths.Columns.Add(new DataColumn("QuarterCaption"));
            dtFinacleMonths.Columns.Add(new DataColumn("Quarter"));
            dtFinacleMonths.Rows.Add(new object[] { 4, "April", "30-Jun-2013", "Apr - Jun", Convert.ToString(1) });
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

            // The value and display members are set before DataSource, so the binding uses them as
            // soon as it attaches; SelectedValue then returns the Month cell as a string, such as
            // "4" for April.
            this.cmbMonth.ValueMember = "Month";
            this.cmbMonth.DisplayMember = "MonthCaption";
            this.cmbMonth.DataSource = dtFinacleMonths;
        }

        /// <summary>
        /// Returns true only when the workbook's maximum MonthCode in the MonthlyData sheet equals
        /// the selected month, for example "4" against April; every failure path shows a message
        /// and returns false.
        /// </summary>
        private bool IsValidExcelFile()
        {
            // Each single quote in the path is doubled before the path is placed in the connection
            // string.
            string FilePath = txtPath.Text.Trim().Replace("'", "''");


            OleDbConnection oConn;
            // The check is case-sensitive, so a path ending in ".XLS" uses the ACE provider branch
            // instead of Jet.
            if (FilePath.EndsWith(".xls"))
                oConn = new OleDbConnection("provider = Microsoft.Jet.OLEDB.4.0; Data Source = '" + FilePath + "'; Extended Properties = Excel 8.0;");
            else
                oConn = new OleDbConnection("provider = Microsoft.ACE.OLEDB.12.0;data source =" + FilePath + " ; Extended Properties = 'Excel 12.0;HDR=Yes;IMEX=1;'");
            // Only the highest MonthCode is read, so a sheet that contains earlier months as well
            // still passes if its latest month matches.
            OleDbCommand selectCommand = new OleDbCommand("select MAX(MonthCode) as MaxMonthCode from [MonthlyData$]", oConn);
            OleDbDataAdapter oda = new OleDbDataAdapter();
            oda.SelectCommand = selectCommand;
            DataTable dt = new DataTable();
            try
            {
                // Fill opens and closes the connection itself, so no explicit Open call is needed.
                oda.Fill(dt);
                // Both sides are compared as strings, so the spreadsheet value must format the
                // same way as the combo's Month text.
                if (dt.Rows[0]["MaxMonthCode"].ToString() != cmbMonth.SelectedValue.ToString())
                {
                    // Clearing the path makes the user pick the file again after a mismatch.
                    txtPath.Text = "";
                    MessageBox.Show("Financial month does not match with the excel data", "Bulk import manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Covers a missing file, a missing MonthlyData sheet or column, and a provider
                // that cannot load; each case returns false.
                MessageBox.Show(ex.Message);
                return false;
            }
            finally
            {
                // The finally block runs on every return, so the connection is released whether
                // validation passes, fails or throws.
                oConn.Close();
                oConn.Dispose();
                GC.Collect();
            }
        }
        #endregion







        #region Import Classes

        public partial struct ImportChapterVIA
        {
            public String DeductorCollctorPAN { get; set; }
            public String EmployeeCode { get; set; }
            public String Section { get; set; }
            public DateTime UserDate { get; set; }
            public Double AmountCommited { get; set; }
            public Double AmountPaidCredited { get; set; }
        }

        /// <summary>
        /// A reference type, unlike the two structs, so its null default and assignment semantics
        /// differ from theirs.
        /// </summary>
        public class ImportSection16Detail
        {
            public String DeductorCollctorPAN { get; set; }
            public String EmployeeCode { get; set; }
            public Double TaxableValue { get; set; }
        }

        /// <summary>
        /// A reference type holding paid and tax amounts with a reference number for each employee
        /// row.
        /// </summary>
        public class ImportSection10Detail
        {
            public String DeductorCollctorPAN { get; set; }
            public String EmployeeCode { get; set; }
            /// <summary>
            /// Holds DateTime.MinValue until it is assigned.
            /// </summary>
            public DateTime UserDate { get; set; }
            public Double AmountPaid { get; set; }
            public Double TaxPaid { get; set; }
            public String DeducteeRefNo { get; set; }
        }
        public partial struct ImportCVIA80C
        {
            public String DeductorCollctorPAN { get; set; }
            public String EmployeeCode { get; set; }
            /// <summary>
            /// Kept as a string, unlike the Double amounts in the other types, so its value is not
            /// converted to a number here.
            /// </summary>
            public String BasicIncome { get; set; }
            public DateTime BasicDeclarationDate { get; set; }
            public String AddIncome { get; set; }
        }
        #endregion
    }

}
