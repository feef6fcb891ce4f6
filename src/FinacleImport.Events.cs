/*
 * Imports bank data files into a per-financial-year database from a Windows Forms screen, with the
 * import run on a background worker. The year combo box decides which connection string is built
 * and handed to DB. The radio buttons decide which import routine runs. btnLoad_Click copies the
 * screen's choices into fields on the UI thread before it starts bgwImport, and DoWork reads those
 * fields. The import code sets _status and _errorMsg, and the progress handler reads them to show
 * the status label and the link to the error file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Relyon.TDS.BusinessObjects.Company;

using Relyon.Framework;
using Finacle_Import;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        /// <summary>
        /// Set from the constructor argument; when it is "1", ReadConnectionString reads a fixed
        /// config path instead of the web.config two folders above the startup folder.
        /// </summary>
        private string codeRun = string.Empty;
        private string query = string.Empty;
        private string _status = string.Empty;
        private string _errorMsg = string.Empty;
        private string deducteeName = string.Empty;
        private string additionalField1 = string.Empty;
        private string address1 = string.Empty;
        private string address2 = string.Empty;
        private string address3 = string.Empty;
        private string address4 = string.Empty;
        private string state = string.Empty;
        private string pincode = string.Empty;
        private string pan = string.Empty;
        private string paymentDate = string.Empty;
        private string tdsRate = string.Empty;
        private string tranDate1 = string.Empty;
        private string amount = string.Empty;
        private string tdsAmount = string.Empty;
        private string code = string.Empty;
        private string branchCode = string.Empty;
        private string accountNo = string.Empty;
        private string errorPath = string.Empty;
        private string selectedFinYear = string.Empty;
        private string selectedQuarter = string.Empty;
        private string sourceFilePath = string.Empty;
        private string fileName = string.Empty;
        private string branchFolder = string.Empty;
        private string filePathF15GH = string.Empty;
        private string tdsScheme = string.Empty;
        private string bankCountryCode = string.Empty;
        private string importingStatus = string.Empty;
        private string Errmsg = string.Empty;
        private int branchID = 0;
        private int FormTypeGH = 0;
        private int total = 1;
        private bool HasWarningError = false;
        /// <summary>
        /// Set by ReadConnectionString: true when the selected year number is greater than 2018,
        /// false otherwise.
        /// </summary>
        private bool ABConcept = false;
        private DateTime transactionDate = default(DateTime);
        /// <summary>
        /// Filled by btnLoad_Click only for the import types that need branch data; the plain
        /// salary import leaves both lists as they were.
        /// </summary>
        private List<CompanyBranch> branches = null;
        private List<CompanyBranch> brancheswithParent = null;
        private BackgroundWorker worker = null;

        /// <summary>
        /// Column layout of a fixed-width record: StartIndex is a zero-based character offset and
        /// Length a character count, so the name occupies positions 22 to 96. The fields run
        /// without gaps up to countryCodeField, which ends at 314; nonTDSUIN starts at 318, so
        /// positions 315 to 317 belong to no field here.
        /// </summary>
        private FieldInfo branchCodeField = new FieldInfo { StartIndex = 0, Length = 6 };
        private FieldInfo AdditionalField1 = new FieldInfo { StartIndex = 6, Length = 16 };
        private FieldInfo nameField = new FieldInfo { StartIndex = 22, Length = 75 };
        private FieldInfo tdsRateField = new FieldInfo { StartIndex = 97, Length = 6 };
        private FieldInfo tranDateField = new FieldInfo { StartIndex = 103, Length = 10 };
        private FieldInfo amountField = new FieldInfo { StartIndex = 113, Length = 18 };
        private FieldInfo tdsAmountField = new FieldInfo { StartIndex = 131, Length = 18 };
        private FieldInfo address1Field = new FieldInfo { StartIndex = 149, Length = 20 };
        private FieldInfo address2Field = new FieldInfo { StartIndex = 169, Length = 25 };
        private FieldInfo address3Field = new FieldInfo { StartIndex = 194, Length = 25 };
        private FieldInfo address4Field = new FieldInfo { StartIndex = 219, Length = 22 };
        private FieldInfo stateField = new FieldInfo { StartIndex = 241, Length = 50 };
        private FieldInfo pincodeField = new FieldInfo { StartIndex = 291, Length = 6 };
        private FieldInfo TDSScheme = new FieldInfo { StartIndex = 297, Length = 5 };
        private FieldInfo panField = new FieldInfo { StartIndex = 302, Length = 10 };
        private FieldInfo codeField = new FieldInfo { StartIndex = 312, Length = 1 };
        private FieldInfo countryCodeField = new FieldInfo { StartIndex = 313, Length = 2 };
        private FieldInfo nonTDSUIN = new FieldInfo { StartIndex = 318, Length = 10 };


        public FinacleImport()
        {
            InitializeComponent();
            FinacleInitialize();
        }

        public FinacleImport(string args)
        {
            InitializeComponent();
            codeRun = args;
            FinacleInitialize();
        }

        /// <summary>
        /// LoadFinYear must run before the connection string is set, because ReadConnectionString
        /// reads the selected item of cmbFinYear. Progress reporting is enabled so the import can
        /// update the status label while it runs.
        /// </summary>
        private void FinacleInitialize()
        {
            bgwImport.WorkerReportsProgress = true;
            bgwImport.WorkerSupportsCancellation = true;
            LoadFinYear();
            LoadMonth();
            lnkViewError.Visible = false;
            new DB().SetConnectionString(ReadConnectionString());
        }

        /// <summary>
        /// The title bar shows the file version of the running executable.
        /// </summary>
        private void FinacleImport_Load(object sender, EventArgs e)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
            string version = fvi.FileVersion;
            this.Text = "VALLARA Bulk Import - Version " + version;
        }

        /// <summary>
        /// Each year has its own connection string, because the year text is appended to the
        /// configured one, so a new selection rebuilds it and sets it on DB again.
        /// </summary>
        private void cmbFinYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            new DB().SetConnectionString(ReadConnectionString());
        }

        /// <summary>
        /// Interest imports are chosen by month, so the combo is relabelled and refilled with
        /// months.
        /// </summary>
        private void rbtnInterestPayment_CheckedChanged(object sender, EventArgs e)
        {
            cmbMonth.Enabled = true;
            lblMonth.Text = "Month";
            LoadMonth();
        }

        /// <summary>
        /// Salary imports are chosen by quarter, so the same combo is refilled with quarters.
        /// </summary>
        private void rbtnSalary_CheckedChanged(object sender, EventArgs e)
        {
            cmbMonth.Enabled = true;
            lblMonth.Text = "Quarter";
            LoadQuarter();
        }

        /// <summary>
        /// Salary detail needs no period, and btnLoad_Click does not read the combo for this type.
        /// </summary>
        private void rbtnSalaryDetail_CheckedChanged(object sender, EventArgs e)
        {
            cmbMonth.Enabled = false;
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            fileDialog.ShowDialog();
            string val = cmbMonth.SelectedValue.ToString();
           
        }

        /// <summary>
        /// Runs only when the user confirms a file, so cancelling the dialog keeps the earlier
        /// path.
        /// </summary>
        private void fileDialog_FileOk(object sender, CancelEventArgs e)
        {
            txtPath.Text = fileDialog.FileName;
        }

        /// <summary>
        /// Copies the choices into fields before the worker starts, because DoWork reads these
        /// fields rather than the controls. Interest types take a month and branches with their
        /// parent. 15G/H take quarter, year, file name and branches. Salary detail takes year and
        /// branches. Any other type, salary, takes only the quarter.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            sourceFilePath = txtPath.Text.Trim();
           
           
            if (Validation())
            {

                if (rbtnInterestPayment.Checked || rdbtnOtherThanTermDeposit.Checked || rbtnInterestPaymentNonTDS.Checked)
                {
                    month = Convert.ToInt32(cmbMonth.SelectedValue.ToString());
                    Month = cmbMonth.Text.ToString();
                    brancheswithParent = new DB().GetCompanyBranchesDetailWithParent();
                }
                else if (rdbF15G.Checked || rdbF15H.Checked)
                {
                    fileName = Path.GetFileName(sourceFilePath);
                    quarter = Convert.ToInt32(cmbMonth.SelectedValue.ToString());
                    selectedFinYear = cmbFinYear.SelectedValue.ToString();
                    selectedQuarter = cmbMonth.SelectedValue.ToString();
                    branches = new DB().GetCompanyBranchesDetail();
                }
                else if(rbtnSalaryDetail.Checked)
                {
                    fileName = Path.GetFileName(sourceFilePath);
                    selectedFinYear = cmbFinYear.SelectedValue.ToString();
                    branches = new DB().GetCompanyBranchesDetail();
                
                }
                else
                {
                    quarter = Convert.ToInt32(cmbMonth.SelectedValue.ToString());
                }
                // RunWorkerAsync throws if the worker is already running, so a second click during
                // an import is ignored.
                if (!bgwImport.IsBusy)
                {
                    bgwImport.RunWorkerAsync();
                }
            }
        }

        private void bgwImport_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cancellation is checked once, before any work; a cancel request during the import is
            // not seen here.
            worker = sender as BackgroundWorker;

            if ((worker.CancellationPending == true))
            {
                e.Cancel = true;
            }
            else
            {
                // Resets the flag that DisplayErrors reads, so a warning from an earlier run does
                // not hide the error link in this one.
                HasWarningError = false;
                SetDefaultValues();
                // A local copy of the path, which shadows the field of the same name.
                string sourceFilePath = this.sourceFilePath;

                if(rbtnInterestPayment.Checked || rdbtnOtherThanTermDeposit.Checked || rbtnInterestPaymentNonTDS.Checked)
                {
                    // Interest and 15G/H imports copy the source file before reading it; the
                    // salary imports do not.
                    CopyFile();
                    ReadAndValidateCBSFile(sourceFilePath, month);
                }
                else if (rdbF15G.Checked || rdbF15H.Checked)
                {
                    CopyFile();
                    ImportTextFile(sourceFilePath);
                }
                else if (rbtnSalary.Checked)
                {
                    ImportSalary(sourceFilePath, quarter);
                }
                else
                {
                    ImportFileSalaryDetail(sourceFilePath);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread for each progress report; an empty string hides the status label
        /// or the error link.
        /// </summary>
        private void bgwImport_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_status == "")
                HideStatus();
            else
                RefreshStatus();

            if (_errorMsg == "")
                HideErrors();
            else
                DisplayErrors();
        }

        /// <summary>
        /// A successful run shows nothing here; only a cancellation or an exception raised in
        /// DoWork produces a message box.
        /// </summary>
        private void bgwImport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                MessageBox.Show("Canceled!");
            }
            else if(e.Error != null)
            {
                MessageBox.Show("Error: " + e.Error.Message);
            }
          
        }

        /// <summary>
        /// The error file depends on the import type: 15G/H and salary detail write under
        /// errorPath, and the other types write to the application's startup folder.
        /// </summary>
        private void lnkViewError_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (rdbF15G.Checked || rdbF15H.Checked)
            {
                Process.Start(errorPath + "\\Error.txt");
            }
            else if (rbtnSalary.Checked)
            {
                Process.Start(Application.StartupPath + "\\SalaryErrorList.html");
            }
            else if (rbtnSalaryDetail.Checked)
            {
                Process.Start(errorPath + "\\ErrorsSalaryDetail.html");
            }
            else
            {
                Process.Start(Application.StartupPath + "\\FinacleErrorList.html");
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();                         // close the form
        }

        #region Bulkimport Methods

        private void RefreshStatus()
        {
            lblStatus.Text = _status;
            lblStatus.Visible = true;
            lblStatus.Refresh();
        }

        private void HideStatus()
        {
            lblStatus.Visible = false;
        }

        private void DisplayErrors()
        {
            // The error link stays hidden while HasWarningError is true.
            if(!HasWarningError)
                lnkViewError.Visible = true;
        }

        private void HideErrors()
        {
            lnkViewError.Visible = false;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Parses the selected year item and builds the connection string for it. It also sets
        /// FinYear, finYear, FinancialYear and ABConcept as side effects.
        /// </summary>
        private string ReadConnectionString()
        {
            string connectionString = cmbFinYear.Items[cmbFinYear.SelectedIndex].ToString();
            // Takes the text between the first character and the first comma. For an item "X2019,
            // 2019-20", FinYear is "2019". The eight characters after the comma, " 2019-20", trim
            // to "2019-20". The parsing sits outside the try, so text with no comma, or with fewer
            // than eight characters after it, throws to the caller.
            FinYear = connectionString.Substring(1, connectionString.IndexOf(',') - 1);
            finYear = Common.ConvertToInt(FinYear);
            FinancialYear = connectionString.Substring(connectionString.IndexOf(',') + 1, 8).Trim();
            string ConnectionString = "";

            ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();

            try
            {
                // Two levels above the startup folder, so the config file is looked for in the
                // grandparent of the executable's folder.
                DirectoryInfo di = Directory.GetParent(Directory.GetParent(Application.StartupPath).FullName);
                string fullName = di.FullName;
                configMap.ExeConfigFilename = fullName + "\\web.config";
                if (codeRun == "1")
                    configMap.ExeConfigFilename = "D:\\Projects\\STW2010\\SaralTDSWeb\\SaralTDS\\web.config";
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
                // The configured string is read from the entry named "System.Data.SqlClient", and
                // the year text is then appended with no separator.
                ConnectionString = config.ConnectionStrings.ConnectionStrings["System.Data.SqlClient"].ConnectionString;
                ConnectionString += FinYear;
                if (finYear > 2018)
                    ABConcept = true;
                else
                    ABConcept = false;
            }
            catch (Exception exception)
            {
                // On any failure the exception is shown and an empty or partly built string is
                // returned; ABConcept keeps its earlier value if the failure comes before it is
                // set.
                MessageBox.Show(exception.ToString());
            }

            return ConnectionString;

        }
        #endregion
    }
}
