/*
 * Validates a caret-separated salary file row by row and, only when no row fails, passes the
 * parsed employees and salary details to the bulk import in batches. Master lookups for states,
 * salary sections, 80C components, PANs and PAN-by-reference pairs are loaded once before the
 * loop. Each row is then read field by field with a moving column counter, filling an
 * ImportEmployee and a SalaryDetails and computing the derived income, deduction and tax figures.
 * Row errors go into the caller's errorList and set HasError, while PAN mismatches are collected
 * separately as warnings and put to the user in a Yes/No dialog after the loop. The method relies
 * on form members such as branches, selectedFinYear, sdColNo, batchCountSalary, worker, _status
 * and errorPath being set before it is called.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Data.SqlClient;
using System.Linq;
using Ionic.Zip;

using Jalsano.TDS.BusinessObjects;
using Jalsano.Framework;
using Finacle_Import;
#endregion

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {

        /// <summary>
        /// Returns false when any row has an error, after writing the error report, or when a bulk
        /// import batch reports failure. Returns true once every batch has been imported. Row
        /// errors are appended to the errorList passed in, so the caller can read them after the
        /// call. The whole file is validated before any row is imported, so a file with a single
        /// failing row imports nothing.
        /// </summary>
        private bool ImportSalaryDetail(List<ErrorList> errorList, string path)
        {
            // Warnings collected here never go into errorList. They reach the user only through
            // the warning report written from this list after the loop, so they can be accepted
            // without blocking the import.
            var FileErrors = new List<ErrorList>();
            // One entry per non-blank line is added here, whether or not that line had errors. The
            // list is read only by the batching at the end, which runs only when HasError is still
            // false.
            var salaryList = new List<ImportExportSalary>();
            var empList = new List<ImportEmployee>();
            // The en-GB culture is created once and shared by both employment date parses, so the
            // machine's own culture has no say in the order of day and month.
            IFormatProvider ifp = new System.Globalization.CultureInfo("en-GB", true);
            // Each master list is fetched with its own DB instance before the file is read.
            // ToDictionary throws if two master rows share a name, so duplicate state, section or
            // 80C description names in the master stop the method before any row is checked.
            Dictionary<string, int> stateMapping = new DB().GetStates().ToDictionary(n => n.StateName, n => n.StateID);
            // Maps master section names to IDs. The Chapter VI-A loop looks up names here after
            // translating them, while the Section 10 loop looks up the file's own text here
            // directly, so a Section 10 name in the file must match a master name exactly.
            Dictionary<string, int> SalarySectionMapping = new DB().GetSalarySections().ToDictionary(sec => sec.SectionName, sec => sec.SectionID);
            // Names present as keys here count as 80C components in the Chapter VI-A loop. They
            // are collected into C80CDetails and summed into one 80C line instead of becoming
            // entries of their own.
            Dictionary<string, int> CVIA80CMapping = new DB().GetCVIA80C().ToDictionary(sec => sec.CVIA80CDESC, sec => sec.CVIA80CID);
            // Keys are the employee's BranchID, a hyphen and the upper-cased Reference No., for
            // example 12-E1001. The same Reference No. under another branch gives a different key
            // and is allowed.
            Dictionary<string, int> RefNoDuplicationCheck = new Dictionary<string, int>();
            #region Initialize Vars & Mapping
            // Loaded once at the start, so every PAN check in the loop compares against the master
            // as it stood when this call began.
            Dictionary<string, string> allPANData = new DB().GetAllPans();
            // Keyed by branch code and Reference No. joined with a hyphen, with the master PAN as
            // the value. It drives only the PAN mismatch warning, never an error.
            Dictionary<string, string> allPanRefNoData = new DB().GetAllPANRefNo();
            // Receives only real PANs that passed ValidatePAN and the master check. The three
            // placeholder values never reach it.
            Dictionary<string, string> PANds = new Dictionary<string, string>();
            // Keyed by branch code and Reference No. Unlike PANds it also receives the placeholder
            // PANs, so a placeholder on the first row for a branch and Reference No. is what later
            // rows for that pair are compared with.
            Dictionary<string, string> PANs = new Dictionary<string, string>();

            // Translates the section labels used in the file into master section names. Lookups
            // use the default string comparer and are therefore exact and case-sensitive, so a
            // label that differs only in letter case is reported as an invalid section.
            Dictionary<string, string> inputSectionMapping = new Dictionary<string, string>();


            // Labels must include their trailing markers such as # and * exactly as written here,
            // including the spaces before them, or the lookup fails.
            inputSectionMapping.Add("Direct Payment of Life Insurance Premium #", "Life Insurance Premium");
            inputSectionMapping.Add("P.P.F. #", "Public Provident Fund");
            inputSectionMapping.Add("NSC", "Interest on NSC");
            inputSectionMapping.Add("ELSS/MUTUAL FUND/ULIP/Notified Securities", "Mutual Fund");
            inputSectionMapping.Add("Tuition Fee For Children", "Expenditure on Children Education");
            inputSectionMapping.Add("Repayment Of principal Housing Loan *", "Housing Loan Repayment");
            inputSectionMapping.Add("Stamp Duty/Reg Fees,Sukanya Samriddhi yojana & Others", "Sukanya Samriddhi Account Scheme");
            inputSectionMapping.Add("Bank Deposits (Only Tax Saver Schemes)", "Fixed Deposit");
            inputSectionMapping.Add("Provident Fund and Provident Fund Voluntary", "Additional Provident Fund");
            inputSectionMapping.Add("SSS_Policy", "Others");
            inputSectionMapping.Add("Subscription To Pension Fund", "80CCC");
            // Both medical-insurance labels map to 80D. The running 80D total in the Chapter VI-A
            // loop exists so that the second of them is capped together with the first.
            inputSectionMapping.Add("Medical Ins. Prem. (For Self & Dependent) **", "80D");
            inputSectionMapping.Add("Medical Insurance Prem. (For Parents) **", "80D");
            inputSectionMapping.Add("Expenditure For Medical Treatment Of Disabled Dependent", "80DD");
            inputSectionMapping.Add("Expenditure Incurred For Specified Ailments", "80DDB");
            inputSectionMapping.Add("Interest Paid On Higher Education Loan", "80E");
            inputSectionMapping.Add("Interest On Housing Loan", "IHL");
            inputSectionMapping.Add("Monthly House Rent Paid", "80GG");
            inputSectionMapping.Add("Deduction In Case Of Employee With Disability", "80U");
            // This label is the same text the Chapter VI-A loop forces on its pension-scheme pass,
            // so that pass resolves to 80CCD(1B) through this table.
            inputSectionMapping.Add("Subscription to new pension scheme", "80CCD(1B)");

            // Identity entries let a file give the master name itself. Without an entry here a
            // name is rejected as an invalid section even when the master holds it.
            inputSectionMapping.Add("80TTA", "80TTA");
            // 80TTB is also the name forced on the last Chapter VI-A pass, so it needs this entry
            // even if the file never names it.
            inputSectionMapping.Add("80TTB", "80TTB");

            // These Section 10 names are used only when they appear among the Chapter VI-A
            // columns. The Section 10 triplets at the end of the row are matched against
            // SalarySectionMapping without going through this table.
            inputSectionMapping.Add("10(5)", "10(5)");
            inputSectionMapping.Add("10(6)", "10(6)");
            inputSectionMapping.Add("10(7)", "10(7)");
            inputSectionMapping.Add("10(10)", "10(10)");
            inputSectionMapping.Add("10(10A)", "10(10A)");
            inputSectionMapping.Add("10(10AA)", "10(10AA)");
            inputSectionMapping.Add("10(10B)(i)", "10(10B)(i)");
            inputSectionMapping.Add("10(10B)(ii)", "10(10B)(ii)");
            inputSectionMapping.Add("10(10C)", "10(10C)");
            inputSectionMapping.Add("10(10CC)", "10(10CC)");
            inputSectionMapping.Add("10(11)", "10(11)");
            inputSectionMapping.Add("10(12)", "10(12)");
            inputSectionMapping.Add("10(13)", "10(13)");
            inputSectionMapping.Add("10(13A)", "10(13A)");
            inputSectionMapping.Add("10(14)(i)", "10(14)(i)");
            inputSectionMapping.Add("10(14)(ii)", "10(14)(ii)");
            inputSectionMapping.Add("10(16)", "10(16)");
            inputSectionMapping.Add("10(17)", "10(17)");
            inputSectionMapping.Add("10(17A)", "10(17A)");
            inputSectionMapping.Add("10(18)", "10(18)");
            inputSectionMapping.Add("DMDP", "DMDP");
            // 10OTHERS is also the name given to a Section 10 triplet that has an amount but no
            // section, so the master must hold that name for such triplets to pass.
            inputSectionMapping.Add("10OTHERS", "10OTHERS");
            #endregion Initialize Vars & Mapping
            // Set by any failing row and never cleared inside the loop, so one bad line anywhere
            // blocks the import of the whole file.
            bool HasError = false;
            string[] readText;
            // Zero-based index into readText. Every message and RowNo uses lineNo + 1, so the
            // first line of the file is row 1.
            int lineNo = 0;
            int empColNumber = 0;
            string selectedField = "";
            string refNo = "";
            bool importPANAppliedData = false;

            StringBuilder stringBuilder = new StringBuilder();
            // ReadAllLines loads the whole file into memory at once and splits it on line breaks.
            // Each element is one employee row, and nothing is read from the file after this
            // point.
            readText = File.ReadAllLines(path);

            // Both branches of the blank-line test advance lineNo. A path that skipped the
            // increment would keep the loop on the same line without end.
            while (lineNo < readText.Length)
            {
                // Progress is reported once every batchCountSalary lines, counting from 1, so a
                // batch size of 500 reports at lines 500, 1000 and so on.
                if (((lineNo + 1) % batchCountSalary) == 0)
                {
                    // The count shown is the file line number, not a count of valid rows, so blank
                    // lines and failing rows are included in it.
                    _status = "Validated record " + (lineNo + 1) + " of " + readText.Length.ToString();
                    worker.ReportProgress(1);
                }

                //employee details
                ImportExportSalary salary = new ImportExportSalary();
                // Fresh objects are created for every line, before the blank check, so no value
                // from a previous row can carry into the next.
                SalaryDetails salaryDetails = new SalaryDetails();
                ImportEmployee emp = new ImportEmployee();

                var words = readText[lineNo];
                // Split keeps empty fields, so a^^b yields three elements with an empty middle
                // one. Column positions therefore stay fixed even when optional fields are left
                // blank.
                string[] emparray = words.Split(new[] { '^' });
                // Blank lines are skipped but still counted, so the line numbers in error messages
                // match the file.
                if (readText[lineNo].Trim().Length == 0)
                {
                    lineNo += 1;

                }
                else
                {


                    // valueCheck is the out target of the many TryParse calls below and is
                    // overwritten by each of them. Its value is read back only for Education Cess.
                    double valueCheck = 0;
                    DateTime dt = DateTime.Now;
                    // The -1 IDs mean no master record has been matched yet. DeducteeID and
                    // EmployeeID are not assigned anywhere else in this method, so every employee
                    // built here carries -1 for both.
                    emp.DeducteeID = -1;
                    emp.EmployeeID = -1;
                    emp.DeducteeName = string.Empty;
                    emp.BranchID = -1;
                    emp.EmployeeRefNo = string.Empty;
                    emp.Designation = string.Empty;
                    // Every employee built here gets the same form type. Nothing in the row
                    // changes it.
                    emp.FormType = FormType.Category_III;
                    emp.Salutation = 0;

                    emp.PAN = string.Empty;
                    emp.Designation = string.Empty;
                    emp.SeniorCitizen = 0;
                    emp.PinCode = string.Empty;
                    emp.PhoneNumber = string.Empty;
                    emp.EmailAddress = string.Empty;
                    emp.Address1 = string.Empty;
                    emp.Address2 = string.Empty;
                    emp.Address3 = string.Empty;
                    emp.Address4 = string.Empty;
                    emp.Address5 = string.Empty;
                    // The tax figures start at zero. Surcharge and ReliefUnderSection89 are not
                    // read from the file, so they stay zero in the totals computed at the end of
                    // the row.
                    salaryDetails.TotalTaxableIncome = 0;
                    salaryDetails.EducationCess = 0;
                    salaryDetails.Surcharge = 0;
                    salaryDetails.ReliefUnderSection89 = 0;
                    salaryDetails.NetTaxPayable = 0;
                    emp.PhoneNumber = "";
                    salaryDetails.CreditUS87A = 0;

                    #region Initialize
                    // The landlord, lender and fund fields are cleared here and not read from this
                    // file, so every row built here carries them empty or zero.
                    salaryDetails.PANLL1 = string.Empty;
                    salaryDetails.NameLL1 = string.Empty;
                    salaryDetails.PANLL2 = string.Empty;
                    salaryDetails.NameLL2 = string.Empty;
                    salaryDetails.PANLL3 = string.Empty;
                    salaryDetails.NameLL3 = string.Empty;
                    salaryDetails.PANLL4 = string.Empty;
                    salaryDetails.NameLL4 = string.Empty;
                    salaryDetails.PANLend1 = string.Empty;
                    salaryDetails.NameLend1 = string.Empty;
                    salaryDetails.PANLend2 = string.Empty;
                    salaryDetails.NameLend2 = string.Empty;
                    salaryDetails.PANLend3 = string.Empty;
                    salaryDetails.NameLend3 = string.Empty;
                    salaryDetails.PANLend4 = string.Empty;
                    salaryDetails.NameLend4 = string.Empty;
                    salaryDetails.SAFName = string.Empty;
                    salaryDetails.SAFFromDate = string.Empty;
                    salaryDetails.SAFToDate = string.Empty;
                    salaryDetails.AmtRePaid = 0;
                    salaryDetails.SAFTaxRate = 0;
                    salaryDetails.SAFTaxDeducted = 0;
                    #endregion


                    // Reset for each row, so a real PAN on one row cannot earn the 87A rebate for
                    // the next.
                    importPANAppliedData = false;
                    // Columns are tracked by this counter rather than fixed positions. Each block
                    // advances it before reading, so inserting a field means updating every later
                    // block.
                    empColNumber = 0;//this value is used to get the column location where the referred value is found
                    // RowNo uses the same 1-based line number as the error messages, so a stored
                    // row can be matched to its line in the file.
                    emp.RowNo = lineNo + 1;

                    #region Branch Code
                    // Every row must have at least as many caret-separated fields as the highest
                    // column read, including the Section 10 triplets up to 122. Otherwise indexing
                    // throws and stops the import.
                    string branchCode = emparray[empColNumber].Trim();
                    if (!string.IsNullOrEmpty(branchCode))
                    {
                        int branchCodeNumber;
                        if (!int.TryParse(branchCode, out branchCodeNumber))
                        {
                            HasError = true;
                            // Column numbers in messages are 1-based, so the branch code, read
                            // from index 0, is reported as column 1. Every later field follows the
                            // same empColNumber + 1 pattern.
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify valid Branch Code."));
                        }
                        else
                        {
                            // Branch codes are matched as the trimmed text, not the parsed number,
                            // so "007" and "7" are different codes.
                            int branchIndex = branches.FindIndex(n => n.Code == branchCode);
                            if (branchIndex == -1)
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Branch Code (" + branchCode + ") doesn't exist"));
                            }
                            else
                            {
                                // Repeats the lookup with the same code, which returns the element
                                // at branchIndex, and stores that branch's ID on the employee.
                                int branch = branches[branches.FindIndex(n => n.Code == branchCode)].ID;
                                emp.BranchID = branch;
                            }
                        }
                    }
                    else
                    {
                        HasError = true;
                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Branch Code."));
                    }

                    #endregion

                    #region Ref No.
                    empColNumber += 1;
                    // Upper-casing means e1001 and E1001 are the same Reference No. for the
                    // duplicate check, the PAN dictionaries, the master comparison and the
                    // batching at the end.
                    refNo = emparray[empColNumber].Trim().ToUpper();
                    if (refNo.Length > 0)
                    {
                        // The length rule is selected by the Employee key. The message below
                        // states a limit of 20 characters.
                        if (ValidateLength(refNo.Trim(), "Employee"))
                        {
                            // The duplicate key uses BranchID, which stays -1 when the branch code
                            // failed. Rows with bad branch codes are therefore compared with each
                            // other under the same key.
                            if (RefNoDuplicationCheck.ContainsKey(emp.BranchID + "-" + refNo))
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specified Employee ID is already present in import file in same branch"));
                            }
                            else
                            {
                                // The stored value is the 1-based file line of the first
                                // occurrence; only the key's presence is tested.
                                RefNoDuplicationCheck.Add(emp.BranchID + "-" + refNo, lineNo + 1);
                                // EmployeeRefNo is set only on the first occurrence. A duplicate
                                // row keeps the empty default, but its error already blocks the
                                // import.
                                emp.EmployeeRefNo = refNo;
                            }
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Employee ID should be less than or equal to 20 characters"));

                        }

                    }
                    else
                    {
                        HasError = true;
                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Employee Reference Number."));
                    }
                    #endregion
                    #region Name
                    empColNumber += 1;

                    selectedField = emparray[empColNumber].Trim();

                    if (selectedField.Trim().Length > 0)
                    {
                        // The NAME length rule is the one behind the 75-character message below.
                        // The value is trimmed again before it is stored.
                        if (ValidateLength(selectedField.Trim(), "NAME"))
                        {
                            if (ValidateAlphaNumeric(selectedField))
                            {
                                emp.DeducteeName = selectedField.Trim();
                            }
                            else
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Name"));
                            }
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Name should be less than or equal to 75 characters"));
                        }
                    }
                    else
                    {
                        HasError = true;
                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Name"));
                    }
                    #endregion
                    #region PAN
                    empColNumber += 1;
                    string PANoriginal;
                    // PANs are upper-cased before any comparison, so a PAN typed in lower case
                    // matches its upper-case form in every dictionary lookup.
                    PANoriginal = emparray[empColNumber].Trim().ToUpper();
                    if (PANoriginal.Length == 0)
                    {
                        // A blank PAN is treated as "PANNOTAVBL", so the length check below is
                        // always true and placeholder handling takes over.
                        PANoriginal = "PANNOTAVBL";
                    }

                    if (PANoriginal.Length > 0)
                    {
                        // These three placeholders skip format validation and duplicate checks.
                        // They also leave importPANAppliedData false, which later withholds the
                        // 87A rebate.
                        if (PANoriginal == "PANAPPLIED" || PANoriginal == "PANNOTAVBL" || PANoriginal == "PANINVALID")
                        {
                            importPANAppliedData = false;
                            emp.PAN = PANoriginal;
                        }
                        else
                        {
                            // ValidatePAN returns an empty string when the value passes and the
                            // message text otherwise. That text becomes the error message as it
                            // stands.
                            string PANValidate = ValidatePAN(PANoriginal.Trim());
                            if (PANValidate == string.Empty)
                            {
                                // allPANData keys are read as "x-refno-PAN" style strings: the
                                // error below prints the second part as the master Reference No. A
                                // match on "-PAN" anywhere in a key means the PAN is already known
                                // in the master.
                                var PANdRecord = allPANData.Where(q => q.Key.Contains("-" + PANoriginal));
                                // Contains is a substring test, so the PAN found anywhere after a
                                // hyphen in a master key counts as a match. Only the number of
                                // matches is used.
                                string[] PANsArray = PANdRecord.Select(q => q.Value).ToArray();
                                if (PANsArray.Count() == 0)
                                {
                                    // The PAN is not in any master key, but its branch-PAN value
                                    // already exists. That is reported against every master entry
                                    // holding this PAN.
                                    if (allPANData.ContainsValue(branchCode + "-" + PANoriginal))
                                    {
                                        // The value match here is also a substring test. Every
                                        // master entry whose value contains the PAN produces its
                                        // own error line for this row.
                                        var PANRecord = allPANData.Where(q => q.Value.Contains(PANoriginal));
                                        foreach (KeyValuePair<string, string> kif in PANRecord)
                                        {
                                            string[] isy = kif.Key.Split('-');
                                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Given PAN (" + PANoriginal + ") is already Specified to " + isy[1] + " 'Reference No.' in master. 'Reference No.' given in Import file is " + refNo + "."));
                                        }
                                        // HasError is set once after the loop over matches, so
                                        // several matching master entries still count as one
                                        // failing row.
                                        HasError = true;
                                    }
                                    else
                                    {
                                        // Reached when the PAN appears neither in a master key nor
                                        // as this branch's value, so it is new to the master and
                                        // the row qualifies for the rebate.
                                        importPANAppliedData = true;
                                        emp.PAN = PANoriginal.Trim();

                                    }

                                }
                                else
                                {
                                    // A PAN already listed under some master key is accepted at
                                    // this stage. Whether the same PAN was used for another
                                    // Reference No. in this file is still checked below.
                                    importPANAppliedData = true;
                                    emp.PAN = PANoriginal.Trim();

                                }

                                // PANds records each branch-ref-PAN combination seen so far in
                                // this file. It catches the same PAN being given to a different
                                // Reference No. within the file.
                                var PANdsRecord = PANds.Where(q => q.Key.Contains(refNo + "-"));
                                // Looks for keys containing the current Reference No. followed by
                                // a hyphen. If any exist, this employee has already recorded a PAN
                                // earlier in the file and the cross-reference test is skipped.
                                string[] PANdsArray = PANdsRecord.Select(q => q.Value).ToArray();

                                if (PANdsArray.Count() == 0)
                                {
                                    // Otherwise a value equal to branch code, hyphen and PAN means
                                    // another Reference No. in the same branch already used this
                                    // PAN. That is an error, not a warning.
                                    if (PANds.ContainsValue(branchCode + "-" + PANoriginal))
                                    {
                                        // Unlike the substring tests against the master, this
                                        // match is exact on the whole value.
                                        var PANdsReRecord = PANds.Where(q => q.Value == branchCode + "-" + PANoriginal);
                                        foreach (KeyValuePair<string, string> kif in PANdsReRecord)
                                        {
                                            // Keys here are branch code, Reference No. and PAN
                                            // joined with hyphens, so the second part is the other
                                            // Reference No. that already used this PAN.
                                            string[] isy = kif.Key.Split('-');
                                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Given PAN (" + PANoriginal + ") is already Specified to " + isy[1] + " 'Reference No. in import file for same branch'. 'Reference No.' given in Import file is " + refNo + "."));
                                        }
                                        HasError = true;
                                    }
                                    else
                                    {
                                        importPANAppliedData = true;
                                        emp.PAN = PANoriginal.Trim();
                                        if (!PANds.ContainsKey(branchCode + "-" + refNo + "-" + PANoriginal))
                                        {
                                            // Adds the combination only once, so repeated rows for
                                            // the same employee do not throw on a duplicate key.
                                            PANds.Add(branchCode + "-" + refNo + "-" + PANoriginal, branchCode + "-" + PANoriginal);
                                        }
                                    }
                                }
                                else
                                {
                                    // When the Reference No. already has an entry the PAN is
                                    // accepted without the same-branch cross check. Conflicting
                                    // PANs for one employee are caught by the PANs warning below
                                    // instead.
                                    importPANAppliedData = true;
                                    emp.PAN = PANoriginal.Trim();
                                }

                            }
                            else
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), PANValidate));
                            }

                        }
                        // A master PAN that differs for the same branch and Reference No. is only
                        // a warning. It goes to FileErrors and can be accepted in the dialog after
                        // the loop.
                        if (allPanRefNoData.ContainsKey(branchCode + "-" + refNo))
                        {
                            // The comparison uses PANoriginal, so a blank PAN compares as
                            // PANNOTAVBL and differs from any real master PAN, which raises the
                            // warning.
                            if (allPanRefNoData[branchCode + "-" + refNo] != PANoriginal)
                            {
                                FileErrors.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "For given Reference No., the PAN given in file is " + PANoriginal + ". PAN present in master data is: " + allPanRefNoData[branchCode + "-" + refNo]));
                                // HasWarningError is a form member, not a local. It is cleared
                                // only on the dialog paths after the loop.
                                HasWarningError = true;
                            }
                        }
                        // The first PAN seen for a branch and Reference No. is kept. A later row
                        // with a different PAN raises a warning rather than an error.
                        if (PANs.ContainsKey(branchCode + "-" + refNo))
                        {
                            if (PANs[branchCode + "-" + refNo] != PANoriginal)
                            {
                                FileErrors.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "For given Reference No., the PAN given in file is " + PANoriginal + ". PAN already present in import file for same branch is" + PANs[branchCode + "-" + refNo]));
                                HasWarningError = true;
                            }
                        }
                        else
                        {
                            // The first row seen for a branch and Reference No. sets the PAN that
                            // later rows for that pair are compared with.
                            PANs.Add(branchCode + "-" + refNo, PANoriginal);
                        }
                    }
                    #endregion
                    #region Gender
                    empColNumber += 1;

                    // Upper-casing lets m and f pass. Anything other than M or F, including a
                    // blank, gets the same message.
                    selectedField = emparray[empColNumber].Trim().ToUpper();
                    if (selectedField.Trim().Length > 0)
                    {
                        if (selectedField == "M")
                        {
                            emp.Gender = Gender.Male;
                        }
                        else if (selectedField == "F")
                        {
                            emp.Gender = Gender.Female;
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify valid value for Gender"));

                        }
                    }
                    else
                    {
                        HasError = true;
                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify valid value for Gender"));
                    }
                    #endregion

                    #region Senior Citizen
                    empColNumber += 1;

                    // The raw, untrimmed value is kept because the Chapter VI-A caps and the 80TTA
                    // and 80TTB checks trim, upper-case and compare it again later in the row.
                    string seniorCitizen = emparray[empColNumber];
                    if (seniorCitizen.Trim().Length > 0)
                    {
                        // "N", "SC" and "VSC" are stored as 0, 1 and 2. The raw text is reused
                        // later for the 80D, 80DDB, 80TTA and 80TTB rules.
                        if (seniorCitizen.Trim().ToUpper() == "N" || seniorCitizen.Trim().ToUpper() == "SC" || seniorCitizen.Trim().ToUpper() == "VSC")
                            emp.SeniorCitizen = (seniorCitizen.Trim().ToUpper() == "SC" ? 1 : (seniorCitizen.Trim().ToUpper() == "VSC" ? 2 : 0));
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify valid value for Senior Citizen"));

                        }
                    }
                    else
                    {
                        HasError = true;
                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify valid value for Senior Citizen"));
                    }
                    #endregion


                    #region Employment From

                    empColNumber += 1;

                    selectedField = emparray[empColNumber].Trim();
                    if (selectedField.Trim().Length > 0)
                    {
                        // Dates are read as en-GB, day before month, so 05/04/2019 is 5 April.
                        DateTime fromDate;
                        // NoCurrentDateDefault means a value that carries only a time parses to 1
                        // January of year 1 instead of today's date.
                        if (DateTime.TryParse(selectedField, ifp, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out fromDate))
                            emp.EmploymentFrom = fromDate;
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify valid Employment From Date"));
                        }
                    }
                    else
                    {
                        HasError = true;
                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Employment From Date "));
                    }
                    #endregion

                    #region Employment To

                    empColNumber += 1;
                    selectedField = emparray[empColNumber];
                    if (selectedField.Trim().Length > 0)
                    {
                        DateTime toDate;
                        // A parse failure and a rejection by ValidateEmploymentToDate are handled
                        // differently. The first is an error; the second quietly replaces the
                        // date.
                        if (!DateTime.TryParse(selectedField, ifp, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out toDate))
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify valid Employment To Date"));
                        }
                        else if (ValidateEmploymentToDate(toDate))
                        {
                            emp.EmploymentTo = toDate;
                        }
                        else
                        {
                            // A To date rejected by ValidateEmploymentToDate is replaced with 31
                            // March of the next year. For example, a selectedFinYear of "2019"
                            // gives 31 March 2020.
                            emp.EmploymentTo = new DateTime(Convert.ToInt32(selectedFinYear) + 1, 3, 31);
                        }
                    }
                    else
                    {
                        HasError = true;
                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Employment To Date "));
                    }

                    // Moves to Address1 before the date comparison. The comparison error is
                    // reported with "NA" because it involves two columns.
                    empColNumber++;
                    // Compares only when both dates were set. A missing date keeps
                    // Common.DefaultDate and its error was already raised.
                    if (emp.EmploymentFrom != Common.DefaultDate && emp.EmploymentTo != Common.DefaultDate)
                    {
                        // Compare is positive only when From is later than To, so a From date
                        // equal to the To date passes. The To date compared is the 31 March
                        // replacement when ValidateEmploymentToDate rejected the file's value.
                        int compareResult = DateTime.Compare(emp.EmploymentFrom, emp.EmploymentTo);
                        if (compareResult > 0)
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, "NA", "Employment To Date should be greater than From Date."));
                        }
                    }
                    #endregion


                    #region Address
                    //Address1
                    selectedField = emparray[empColNumber];
                    // Address lines are optional. A blank value raises no error and leaves the
                    // field as the empty string set at the top of the row.
                    if (selectedField.Trim().Length > 0)
                    {
                        if (ValidateLength(selectedField.Trim(), "ADDRESS"))
                        {
                            if (ValidateAlphaNumeric(selectedField.Trim()))
                            {
                                emp.Address1 = selectedField.Trim();
                            }
                            else
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Address1"));
                            }
                        }
                        else
                        {
                            HasError = true;
                            // The ADDRESS length rule is shared by all four address lines. The
                            // message text states 25 characters.
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Address1 should be of 25 characters long"));
                        }
                    }

                    //Address2
                    empColNumber += 1;
                    selectedField = emparray[empColNumber];
                    if (selectedField.Trim().Length > 0)
                    {
                        if (ValidateLength(selectedField.Trim(), "ADDRESS"))
                        {
                            if (ValidateAlphaNumeric(selectedField.Trim()))
                            {
                                emp.Address2 = selectedField.Trim();
                            }
                            else
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Address2"));
                            }
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Address2 should be of 25 characters long"));
                        }
                    }

                    //Address3
                    empColNumber += 1;
                    selectedField = emparray[empColNumber];
                    if (selectedField.Trim().Length > 0)
                    {
                        if (ValidateLength(selectedField.Trim(), "ADDRESS"))
                        {
                            if (ValidateAlphaNumeric(selectedField.Trim()))
                            {
                                emp.Address3 = selectedField.Trim();
                            }
                            else
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Address3"));
                            }
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Address3 should be of 25 characters long"));
                        }
                    }

                    //Address4
                    empColNumber += 1;
                    selectedField = emparray[empColNumber];
                    if (selectedField.Trim().Length > 0)
                    {
                        if (ValidateLength(selectedField.Trim(), "ADDRESS"))
                        {
                            if (ValidateAlphaNumeric(selectedField.Trim()))
                            {
                                emp.Address4 = selectedField.Trim();
                            }
                            else
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Address4"));
                            }
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Address4 should be of 25 characters long"));
                        }
                    }
                    //city
                    empColNumber += 1;
                    selectedField = emparray[empColNumber];
                    if (selectedField.Trim().Length > 0)
                    {
                        // City has no length rule, only the alphanumeric check, and is stored in
                        // Address5.
                        if (ValidateAlphaNumeric(selectedField))
                        {
                            emp.Address5 = selectedField.Trim();
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid City"));
                        }
                    }

                    //state
                    empColNumber += 1;
                    selectedField = emparray[empColNumber];
                    int selectedFieldNumber;
                    if (selectedField.Trim().Length > 0)
                    {
                        // The state is given as a number, not a name. A non-numeric value gets its
                        // own message; a number is then judged by ValidateStateCode and stored
                        // directly as StateID.
                        if (!Int32.TryParse(selectedField.Trim(), out selectedFieldNumber))
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify only numbers for state code"));
                        }
                        else
                        {

                            if (ValidateStateCode(selectedFieldNumber))
                            {
                                emp.StateID = selectedFieldNumber;
                            }
                            else
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid State Code"));
                            }

                        }

                    }
                    else
                    {
                        HasError = true;
                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify State Code"));
                    }

                    //Pincode
                    empColNumber += 1;

                    selectedField = emparray[empColNumber];
                    double selectedFieldDouble;

                    if (selectedField.Trim().Length > 0)
                    {
                        // The value is parsed as a number only for the range test; the stored
                        // PinCode is the trimmed text. For example, 560001 passes, while 100001
                        // fails the test for a value above 110000.
                        if (double.TryParse(selectedField.Trim(), out selectedFieldDouble))
                        {
                            // The PIN code must pass the "PINCODE" length rule and be numerically
                            // above 110000. Blank is allowed and leaves PinCode empty.
                            if (ValidateLength(selectedField.Trim(), "PINCODE") && selectedFieldDouble > 110000)
                            {
                                emp.PinCode = selectedField.Trim();
                            }
                            else
                            {
                                HasError = true;
                                // Numeric text that fails either the PINCODE length rule or the
                                // range test gets this one message.
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "PIN Code should be of 6 characters long and should not be below 110001"));
                            }
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid PIN Code"));
                        }
                    }
                    #endregion


                    #region Basic Salary
                    //Basic Salary
                    empColNumber += 1;
                    // Trimming first means a field of spaces counts as blank and becomes 0 through
                    // the else branch.
                    selectedField = emparray[empColNumber].Trim();
                    // A blank amount counts as 0, and zero or negative amounts are stored as 0
                    // rather than rejected. Text that is no number goes on to "Specify Valid Amount".
                    if (selectedField.Length > 0 && (!decimal.TryParse(selectedField, out _) || Convert.ToDecimal(selectedField) > 0))
                    {
                        // Parsing uses the current culture and allows thousands separators, so
                        // under an English culture 25,000.50 reads as 25000.5 before rounding.
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            // Rounded half away from zero: 25000.5 becomes 25001.
                            salaryDetails.BasicSalary = Math.Round(Convert.ToDouble(selectedField), MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        salaryDetails.BasicSalary = 0;
                    }
                    #endregion

                    #region Taxable Allowance
                    //Taxable Allowance
                    empColNumber += 1;
                    selectedField = emparray[empColNumber].Trim();
                    // Same rule as Basic Salary: blank, zero and negative amounts become 0, and
                    // the stored value is rounded half away from zero.
                    if (selectedField.Length > 0 && (!decimal.TryParse(selectedField, out _) || Convert.ToDecimal(selectedField) > 0))
                    {
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            salaryDetails.TaxableAllowance = Math.Round(Convert.ToDouble(selectedField), MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        salaryDetails.TaxableAllowance = 0;
                    }
                    #endregion

                    #region less Section16Details

                    // Rebuilt for each row. It receives up to three entries in column order, which
                    // the sum further down totals.
                    salaryDetails.Section16Details = new List<Section16Details> { };

                    //Entertainment Allowance
                    empColNumber += 1;
                    selectedField = emparray[empColNumber].Trim();
                    if (selectedField.Length > 0 && (!decimal.TryParse(selectedField, out _) || Convert.ToDecimal(selectedField) > 0))
                    {
                        // The entry is created before the amount is parsed and added afterwards,
                        // so a non-numeric amount still adds an entry with no section ID or amount
                        // assigned. The row is already in error in that case.
                        Section16Details addSection16 = new Section16Details();
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            // Section 16 entries use fixed salary-section IDs rather than lookups
                            // in SalarySectionMapping. ID 1 marks the entertainment allowance.
                            addSection16.SalarySectionID = 1;
                            // Unlike Basic Salary, this amount is stored without rounding, so
                            // 2500.75 stays 2500.75.
                            addSection16.Amount = Convert.ToDouble(selectedField);
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Amount"));
                        }
                        salaryDetails.Section16Details.Add(addSection16);
                    }
                    //Entertainment Tax on Employment
                    empColNumber += 1;
                    selectedField = emparray[empColNumber].Trim();
                    if (selectedField.Length > 0 && (!decimal.TryParse(selectedField, out _) || Convert.ToDecimal(selectedField) > 0))
                    {
                        Section16Details addSection16 = new Section16Details();
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            // ID 2 marks the tax on employment, stored unrounded like the
                            // allowance above.
                            addSection16.SalarySectionID = 2;
                            addSection16.Amount = Convert.ToDouble(selectedField);
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Amount"));
                        }
                        salaryDetails.Section16Details.Add(addSection16);
                    }
                    //Standard Deduction
                    empColNumber += 1;
                    // Standard Deduction is read from the fixed column sdColNo, not from
                    // empColNumber. empColNumber is still advanced, and the next read depends on
                    // where it now points.
                    selectedField = emparray[sdColNo].Trim();
                    // Unlike the two columns before it, a blank value here adds no entry, and a
                    // zero or negative value is not dropped but judged in the branches below.
                    if (selectedField.Length > 0)
                    {
                        Section16Details addSection16 = new Section16Details();
                        if (double.TryParse(selectedField, out valueCheck))
                        {

                            // TryParse above only confirms the text is numeric. The comparisons
                            // use Common.ConvertToDouble on the same text.
                            if (Common.ConvertToDouble(selectedField) > 0)
                            {

                                // The deduction may not exceed Basic Salary plus Taxable
                                // Allowance. These are already rounded, so their columns must come
                                // before this one in the row.
                                if ((salaryDetails.BasicSalary + salaryDetails.TaxableAllowance) < Common.ConvertToDouble(selectedField))
                                {
                                    // Errors for this field report sdColNo + 1, the 1-based
                                    // position of the column actually read, not empColNumber.
                                    HasError = true;
                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sdColNo + 1).ToString(), "'Standard Deduction' cannot be more than 'Basic Salary' + 'Taxable Allownace'"));
                                }

                                // The cap depends on the year: 40000 for 2018, 50000 from 2019,
                                // and none allowed before 2018. Only one of these messages can be
                                // raised per row.
                                if (Convert.ToInt32(selectedFinYear) == 2018 && Common.ConvertToDouble(selectedField) > 40000)
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sdColNo + 1).ToString(), "'Standard Deduction' cannot be more than Rs. 40000"));
                                }
                                else if (Convert.ToInt32(selectedFinYear) >= 2019 && Common.ConvertToDouble(selectedField) > 50000)
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sdColNo + 1).ToString(), "'Standard Deduction' cannot be more than Rs. 50000"));
                                }
                                else if (Convert.ToInt32(selectedFinYear) < 2018 && Common.ConvertToDouble(selectedField) > 0)
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sdColNo + 1).ToString(), "'Standard Deduction' is applicable from FY 2018-19"));
                                }

                                // Salary section 24 is the standard deduction. It is still added
                                // with its amount when a limit message was raised, so the row
                                // carries the amount into the report.
                                addSection16.SalarySectionID = 24;
                                // The amount is stored unrounded. Only BasicSalary and
                                // TaxableAllowance were rounded, and the cap test above compared
                                // against those rounded values.
                                addSection16.Amount = Convert.ToDouble(selectedField);
                            }
                            else
                            {
                                // A non-positive number other than "0" is rejected. A zero adds an
                                // empty Section16Details entry that contributes nothing to the
                                // total.
                                if (selectedField.Trim() != "0" && selectedField.Trim() != "")
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sdColNo + 1).ToString(), "Specify Valid 'Standard Deduction' Amount"));
                                }
                            }
                        }
                        else
                        {
                            if (selectedField.Trim() != "0" && selectedField.Trim() != "")
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sdColNo + 1).ToString(), "Specify Valid 'Standard Deduction' Amount"));
                            }
                        }
                        salaryDetails.Section16Details.Add(addSection16);
                    }


                    // Section 16 deduction is the sum of entertainment allowance (ID 1),
                    // professional tax (ID 2) and standard deduction (ID 24). Example: 5000 + 2500
                    // + 50000 = 57500.
                    double deductionUnderSection16 = 0;
                    foreach (Section16Details Section16 in salaryDetails.Section16Details)
                    {
                        deductionUnderSection16 += Section16.Amount;
                    }

                    // Stored once after the sum. IncomeFromSalaries further down subtracts it from
                    // gross salary.
                    salaryDetails.DeductionUnderSection16 = deductionUnderSection16;
                    #endregion

                    #region IncomeFormOtherSources
                    // Income from other sources is read at the column empColNumber reached after
                    // the standard-deduction step, without a further increment.
                    selectedField = emparray[empColNumber].Trim();
                    if (selectedField.Length > 0)
                    {
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            // There is no sign test here, so a negative amount is stored as typed
                            // and reduces OtherIncome later in the row.
                            salaryDetails.IncomeFormOtherSources = Convert.ToDouble(selectedField);
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        salaryDetails.IncomeFormOtherSources = 0;
                    }
                    #endregion

                    #region less Chapter6

                    // Moves past the other-sources column to the first Chapter VI-A section name.
                    empColNumber++;

                    // Rebuilt for each row. It receives the 80C summaries and the other sections
                    // in column order and is grouped by section ID after the loop.
                    salaryDetails.ChapterVIADetails = new List<ChapterVIADetails>();
                    List<CVIA80C> c80CDetails = new List<CVIA80C>();
                    // c80CDetails and salaryDetails.C80CDetails refer to the same list object, so
                    // components added through the local variable are what the 80C summary later
                    // sums.
                    salaryDetails.C80CDetails = c80CDetails;
                    // Running 80C-family total for this row. 80CCC and 80CCD(1B) read it to find
                    // the room left under their ceilings, so the order of the columns affects
                    // their results.
                    double TotalQualifyingAmount80C = 0;
                    // Running qualified 80D amount. It starts at zero for each row, so the 80D cap
                    // never spans two employees.
                    double TotalQualifyingAmount80D = 0;
                    double selectedFieldDoubleC;
                    // Reused as the out target for both mapping tables. A failed TryGetValue sets
                    // it to 0.
                    int salarySectionId;
                    string remarks = string.Empty;
                    // Traced from the branch code at index 0, this block starts at index 20. The
                    // 19 normal passes read indices 20 to 57, the pension-scheme amount comes from
                    // index 58, and the Tax on Total Income read after the loop is at index 59.
                    string tmpSectionName = string.Empty;
                    // The 19-column offset fixes where the file's Chapter VI-A pairs end.
                    // oldEmpColNumber and the pass after it are the two synthetic sections.
                    int oldEmpColNumber = empColNumber + 19;
                    // Walks the Chapter VI-A block in name/amount pairs, then runs two extra
                    // passes that have no column of their own. Each normal pass reads the section
                    // name at empColNumber and the amount in the next column, and the increment at
                    // the end of the loop moves on to the next pair. For example, starting at 40,
                    // the first pass reads 40 and 41 and the next pass starts at 42. The pass
                    // where empColNumberTemp equals oldEmpColNumber forces the section to
                    // "Subscription to new pension scheme". The last pass forces "80TTB" and takes
                    // its amount from the column after sdColNo.
                    for (int empColNumberTemp = empColNumber; empColNumberTemp <= oldEmpColNumber + 1; empColNumberTemp++)
                    {
                        // The final pass takes its amount from sdColNo + 1, a fixed position
                        // outside the moving counter. Moving that column means changing sdColNo,
                        // not the pair layout.
                        if (empColNumberTemp == oldEmpColNumber + 1)
                        {

                            selectedField = "80TTB";
                            remarks = emparray[sdColNo + 1].Trim();
                        }
                        else if (empColNumberTemp == oldEmpColNumber)
                        {
                            selectedField = "Subscription to new pension scheme";
                            // After the 19 normal passes empColNumber points one column past the
                            // last pair's amount. The pension-scheme amount is therefore the
                            // column right after the pairs.
                            remarks = emparray[empColNumber].Trim();
                        }
                        else
                        {
                            // The post-increment is what pairs name and amount. The name comes
                            // from the old index and remarks from the new one, so dropping or
                            // moving the ++ shifts every later section by one column.
                            selectedField = emparray[empColNumber++].Trim();
                            remarks = emparray[empColNumber].Trim();
                        }
                        // A blank section name on a normal pass is skipped with no error, even
                        // when its amount column holds a value.
                        if (selectedField.Length > 0)
                        {
                            // On success tmpSectionName keeps the mapped master name, which the
                            // cap tests below compare against. selectedField is overwritten with
                            // the same value.
                            if (inputSectionMapping.TryGetValue(selectedField, out tmpSectionName))
                            {
                                selectedField = tmpSectionName;
                                // Sections found in CVIA80CMapping are 80C components. They are
                                // only collected here, with gross, qualifying and deductible all
                                // equal to the amount. They are summed into a single 80C line when
                                // the next non-80C section is reached.
                                if (CVIA80CMapping.TryGetValue(selectedField, out salarySectionId))
                                {
                                    // Each 80C component keeps the master ID from CVIA80CMapping
                                    // and its description, so the components can be stored
                                    // alongside the summary.
                                    CVIA80C shaveChapterVIA = new CVIA80C();
                                    shaveChapterVIA.CVIA80CDESC = selectedField;
                                    shaveChapterVIA.CVIA80CID = salarySectionId;
                                    // A blank amount gives a zero component. Text that is not a
                                    // number leaves GrossAmount unassigned and is reported.
                                    if (remarks.Length > 0)
                                    {
                                        if (double.TryParse(remarks, out selectedFieldDoubleC))
                                        {
                                            shaveChapterVIA.GrossAmount = selectedFieldDoubleC;
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, empColNumber.ToString(), "Specify Valid Amount"));
                                        }
                                    }
                                    else
                                    {
                                        shaveChapterVIA.GrossAmount = 0;
                                    }

                                    // No cap applies to a single component. The 150000 limit for
                                    // 80C is applied when the summary is totalled in the
                                    // validation loop after this block.
                                    shaveChapterVIA.DeductibleAmount = shaveChapterVIA.GrossAmount;
                                    shaveChapterVIA.QualifyingAmount = shaveChapterVIA.GrossAmount;


                                    c80CDetails.Add(shaveChapterVIA);
                                }
                                else
                                {

                                    // Reaching a section outside the 80C component list totals
                                    // the components gathered so far into one "80C" entry.
                                    ChapterVIADetails addSection6 = new ChapterVIADetails();
                                    if (c80CDetails != null)
                                    {
                                        double _DeductibleAmount80C = 0;
                                        double _GrossAmount80C = 0;
                                        double _QualifyingAmount80C = 0;
                                        if (SalarySectionMapping.TryGetValue("80C", out salarySectionId))
                                        {
                                            // SectionColNo is what the limit checks below report,
                                            // as SectionColNo + 2. The synthetic pension-scheme
                                            // pass has no column of its own, so it points at
                                            // sdColNo + 2.
                                            addSection6.SectionColNo = empColNumberTemp == oldEmpColNumber ? sdColNo + 2 : empColNumber - 1;
                                            addSection6.SalarySectionName = "80C";
                                            addSection6.SalarySectionID = salarySectionId;
                                        }

                                        foreach (CVIA80C shaveChapterVIA in salaryDetails.C80CDetails)
                                        {
                                            _GrossAmount80C += shaveChapterVIA.GrossAmount;
                                            _QualifyingAmount80C += shaveChapterVIA.QualifyingAmount;
                                            _DeductibleAmount80C += shaveChapterVIA.DeductibleAmount;
                                        }
                                        addSection6.GrossAmount = _GrossAmount80C;
                                        addSection6.QualifyingAmount = _QualifyingAmount80C;
                                        addSection6.DeductibleAmount = _DeductibleAmount80C;
                                        salaryDetails.ChapterVIADetails.Add(addSection6);

                                        // The running 80C total is seeded only while it is still
                                        // zero. Later 80C summaries do not add to it, and 80CCC
                                        // and 80CCD(1B) then extend it.
                                        if (TotalQualifyingAmount80C == 0)
                                            TotalQualifyingAmount80C += _QualifyingAmount80C;
                                    }

                                    // Later 80C components join salaryDetails.C80CDetails too, so
                                    // the next summary totals every component of the row.
                                    c80CDetails = salaryDetails.C80CDetails;


                                    if (remarks.Length > 0)
                                    {
                                        if (SalarySectionMapping.TryGetValue(tmpSectionName, out salarySectionId))
                                        {

                                            if (tmpSectionName != "80C")
                                            {
                                                // A new entry replaces the 80C summary object held
                                                // in addSection6, so the summary already added to
                                                // the list is not changed by the code that follows.
                                                addSection6 = new ChapterVIADetails();
                                                // IHL entries get no section name or ID. The add
                                                // check further down needs a name, so interest on
                                                // housing loan never enters ChapterVIADetails. It is
                                                // only used to set IncomeFromHouseProperty.
                                                if (tmpSectionName != "IHL")
                                                {
                                                    addSection6.SectionColNo = empColNumberTemp == oldEmpColNumber ? sdColNo + 2 : empColNumber - 1;
                                                    addSection6.SalarySectionName = tmpSectionName;
                                                    addSection6.SalarySectionID = salarySectionId;
                                                }

                                                if (remarks.Length > 0)
                                                {

                                                    if (double.TryParse(remarks, out selectedFieldDoubleC))
                                                    {
                                                        // TotalQualifyingAmount80D is the running total of
                                                        // qualified 80D amounts in this row. The self
                                                        // and parents medical rows both map to "80D", so the
                                                        // second one's gross already includes the amount
                                                        // qualified by the first.
                                                        if (tmpSectionName == "80D")
                                                            addSection6.GrossAmount = TotalQualifyingAmount80D + selectedFieldDoubleC;
                                                        else
                                                            addSection6.GrossAmount = selectedFieldDoubleC;

                                                    }
                                                    else
                                                    {
                                                        HasError = true;
                                                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, empColNumberTemp == oldEmpColNumber ? (sdColNo + 2).ToString() : empColNumber.ToString(), "Specify Valid Amount"));
                                                    }
                                                }
                                                else
                                                {
                                                    addSection6.GrossAmount = 0;
                                                }
                                                // 80CCC gets its deductible amount in the
                                                // shared-ceiling block further down, so this branch
                                                // sets nothing.
                                                if (tmpSectionName == "80CCC")
                                                {
                                                }
                                                else if (tmpSectionName == "80D" && seniorCitizen.Trim().ToUpper() == "N")
                                                {
                                                    // The cap is 100000 when Senior Citizen is "N". The
                                                    // gross already holds the running 80D total. Example:
                                                    // a first 80D of 30000 and a second of 50000 give a
                                                    // gross of 80000, within the cap.
                                                    if (addSection6.GrossAmount > 100000)
                                                    {
                                                        addSection6.DeductibleAmount = 100000;
                                                        addSection6.QualifyingAmount = 100000;
                                                    }
                                                    else
                                                    {
                                                        addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                        addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                    }
                                                    // Carries this 80D's qualified amount into the next
                                                    // 80D row's gross and cap test.
                                                    TotalQualifyingAmount80D = addSection6.QualifyingAmount;
                                                }
                                                else if (tmpSectionName == "80D" && seniorCitizen.Trim().ToUpper() != "N")
                                                {
                                                    // For "SC" and "VSC" the combined 80D cap used here
                                                    // is 60000.
                                                    if (addSection6.GrossAmount > 60000)
                                                    {
                                                        addSection6.DeductibleAmount = 60000;
                                                        addSection6.QualifyingAmount = 60000;
                                                    }
                                                    else
                                                    {
                                                        addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                        addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                    }
                                                    TotalQualifyingAmount80D = addSection6.QualifyingAmount;
                                                }
                                                else if (tmpSectionName == "80DD" || tmpSectionName == "80TTB")
                                                {
                                                    if (tmpSectionName == "80DD")
                                                    {
                                                        // 80DD is capped at 125000 regardless of the
                                                        // senior-citizen value. 80TTB passes its gross
                                                        // through unchanged and is limited later in the year
                                                        // checks.
                                                        if (addSection6.GrossAmount > 125000)
                                                        {
                                                            addSection6.DeductibleAmount = 125000;
                                                            addSection6.QualifyingAmount = 125000;
                                                        }
                                                        else
                                                        {
                                                            addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                            addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // For 80TTB, whether the employee is SC or VSC is
                                                        // not looked at here. That rule is tested with the
                                                        // year limits later in the row.
                                                        addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                        addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                    }
                                                }
                                                else if (tmpSectionName == "80DDB" && seniorCitizen.Trim().ToUpper() == "N")
                                                {
                                                    // 80DDB caps depend on the Senior Citizen code:
                                                    // 40000 for "N", 60000 for "SC" and 80000 for "VSC".
                                                    if (addSection6.GrossAmount > 40000)
                                                    {
                                                        addSection6.DeductibleAmount = 40000;
                                                        addSection6.QualifyingAmount = 40000;
                                                    }
                                                    else
                                                    {
                                                        addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                        addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                    }
                                                }
                                                else if (tmpSectionName == "80DDB" && seniorCitizen.Trim().ToUpper() == "SC")
                                                {
                                                    if (addSection6.GrossAmount > 60000)
                                                    {
                                                        addSection6.DeductibleAmount = 60000;
                                                        addSection6.QualifyingAmount = 60000;
                                                    }
                                                    else
                                                    {
                                                        addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                        addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                    }
                                                }
                                                else if (tmpSectionName == "80DDB" && seniorCitizen.Trim().ToUpper() == "VSC")
                                                {
                                                    if (addSection6.GrossAmount > 80000)
                                                    {
                                                        addSection6.DeductibleAmount = 80000;
                                                        addSection6.QualifyingAmount = 80000;
                                                    }
                                                    else
                                                    {
                                                        addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                        addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                    }
                                                }

                                                else if (tmpSectionName == "80E")
                                                {
                                                    // 80E and 80U pass the gross through without a cap
                                                    // at this stage. 80U is limited later by year.
                                                    addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                    addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                }
                                                else if (tmpSectionName == "80GG")
                                                {
                                                    // 80GG is capped at 60000.
                                                    if (addSection6.GrossAmount > 60000)
                                                    {
                                                        addSection6.DeductibleAmount = 60000;
                                                        addSection6.QualifyingAmount = 60000;
                                                    }
                                                    else
                                                    {
                                                        addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                        addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                    }
                                                }
                                                else if (tmpSectionName == "80U")
                                                {
                                                    addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                    addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                }
                                                else if (tmpSectionName == "80CCD(1B)")
                                                {
                                                }
                                            }

                                        }

                                        if (tmpSectionName == "IHL")
                                        {
                                            if (double.TryParse(remarks, out selectedFieldDoubleC))
                                            {
                                                addSection6.GrossAmount = selectedFieldDoubleC;
                                            }
                                            else
                                            {
                                                // On the synthetic passes a blank or non-numeric
                                                // amount is not reported, because those columns are
                                                // optional.
                                                if (empColNumberTemp < oldEmpColNumber)
                                                {
                                                    HasError = true;
                                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, empColNumber.ToString(), "Specify Valid Amount"));

                                                }
                                            }
                                            // Housing loan interest is stored as a negative
                                            // house-property income: an amount of 200000 becomes
                                            // -200000. Zero and negatives are stored as read. The
                                            // guard keeps the two synthetic passes from
                                            // overwriting it.
                                            if (empColNumberTemp < oldEmpColNumber)
                                                salaryDetails.IncomeFromHouseProperty = addSection6.GrossAmount > 0 ? -addSection6.GrossAmount : addSection6.GrossAmount;
                                        }


                                        // 80CCC shares the 80C ceiling of 150000. Example: 80C
                                        // total 140000 and 80CCC gross 20000 give a deductible of
                                        // 10000, and the running total becomes 150000. If 80C is
                                        // already over 150000, nothing is allowed.
                                        if (tmpSectionName == "80CCC" || tmpSectionName == "80CCD(1)")
                                        {
                                            if (TotalQualifyingAmount80C > 150000)
                                            {
                                                addSection6.DeductibleAmount = 0;
                                                addSection6.QualifyingAmount = 0;
                                            }
                                            else
                                            {
                                                if (TotalQualifyingAmount80C + addSection6.GrossAmount > 150000)
                                                {
                                                    addSection6.DeductibleAmount = 150000 - TotalQualifyingAmount80C;
                                                    addSection6.QualifyingAmount = 150000 - TotalQualifyingAmount80C;
                                                }
                                                else
                                                {
                                                    addSection6.DeductibleAmount = addSection6.GrossAmount;
                                                    addSection6.QualifyingAmount = addSection6.GrossAmount;
                                                }
                                            }
                                            // The running total is clamped at 150000 so that
                                            // 80CCD(1B) below measures its room from the capped
                                            // figure.
                                            if (TotalQualifyingAmount80C + addSection6.GrossAmount > 150000)
                                                TotalQualifyingAmount80C = 150000;
                                            else
                                                TotalQualifyingAmount80C += addSection6.GrossAmount;
                                        }


                                        // 80CCD(1B) may take up to 50000, within a combined
                                        // ceiling of 200000 with 80C and 80CCC. Example: with a
                                        // running total of 150000 and a gross of 60000, the room
                                        // left is 50000, so 50000 is allowed. With a running total
                                        // of 180000, only 20000 is allowed.
                                        if (tmpSectionName == "80CCD(1B)")
                                        {
                                            if (TotalQualifyingAmount80C > 200000)
                                            {
                                                addSection6.DeductibleAmount = 0;
                                                addSection6.QualifyingAmount = 0;
                                            }
                                            else
                                            {
                                                if (TotalQualifyingAmount80C + addSection6.GrossAmount > 200000)
                                                {
                                                    addSection6.DeductibleAmount = 200000 - TotalQualifyingAmount80C > 50000 ? 50000 : 200000 - TotalQualifyingAmount80C;
                                                    addSection6.QualifyingAmount = 200000 - TotalQualifyingAmount80C > 50000 ? 50000 : 200000 - TotalQualifyingAmount80C;
                                                }
                                                else
                                                {
                                                    addSection6.DeductibleAmount = addSection6.GrossAmount > 50000 ? 50000 : addSection6.GrossAmount;
                                                    addSection6.QualifyingAmount = addSection6.GrossAmount > 50000 ? 50000 : addSection6.GrossAmount;
                                                }
                                            }
                                            // Clamped like the 80CCC total, so any later 80CCC or
                                            // 80CCD(1B) pass in the row measures its room from at
                                            // most 200000.
                                            if (TotalQualifyingAmount80C + addSection6.GrossAmount > 200000)
                                                TotalQualifyingAmount80C = 200000;
                                            else
                                                TotalQualifyingAmount80C += addSection6.GrossAmount;
                                        }

                                        // Only named entries with a positive gross are kept. This
                                        // drops IHL, blank amounts and zero rows from the
                                        // deduction list.
                                        if (addSection6.SalarySectionName != null && addSection6.GrossAmount > 0)
                                            salaryDetails.ChapterVIADetails.Add(addSection6);
                                    }
                                    else
                                    {
                                        // The synthetic passes stay silent when their amount is
                                        // empty. Only real file columns raise "Specify Valid
                                        // Amount".
                                        if (empColNumberTemp < oldEmpColNumber)
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, empColNumber.ToString(), "Specify Valid Amount"));

                                        }

                                    }

                                }

                            }
                            else
                            {
                                // An unknown section name is an error only for real columns. The
                                // two forced names are always in the mapping anyway.
                                if (empColNumberTemp < oldEmpColNumber)
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, empColNumber.ToString(), "Select valid section"));
                                }

                            }
                        }
                        // Together with the post-increment above, this gives two columns per
                        // normal pass. The synthetic passes still step once each, which is why the
                        // loop is followed by a single decrement.
                        empColNumber++;
                    }
                    // Undoes the extra step of the final pass, so empColNumber lands on the Tax on
                    // Total Income column read next.
                    empColNumber--;
                    // Collapses the list to one entry per SalarySectionID and keeps the last one
                    // added. An 80C summary is appended every time a non-80C section is met, so
                    // only the latest 80C entry for the row survives into the totals below.
                    salaryDetails.ChapterVIADetails = salaryDetails.ChapterVIADetails.GroupBy(o => new { o.SalarySectionID }).Select(o => o.LastOrDefault()).ToList<ChapterVIADetails>();

                    #endregion
                    #region Tax Calculation

                    #region Tax on Total Income
                    // Index 59 when traced from the branch code at index 0. A positive value is
                    // stored as typed, without rounding.
                    selectedField = emparray[empColNumber].Trim();
                    if (selectedField.Length > 0)
                    {
                        // A non-numeric or non-positive tax value is quietly taken as 0, with no
                        // error added.
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            if (Convert.ToDouble(selectedField) > 0)
                            {
                                salaryDetails.TaxOnTotalIncome = Convert.ToDouble(selectedField);
                            }
                            else
                            {
                                salaryDetails.TaxOnTotalIncome = 0;
                            }
                        }
                        else
                        {
                            salaryDetails.TaxOnTotalIncome = 0;
                        }
                    }
                    else
                    {
                        salaryDetails.TaxOnTotalIncome = 0;
                    }
                    #endregion

                    #region Education Cess
                    empColNumber += 1;
                    // Unlike Tax on Total Income, a negative cess parses and is stored as it is.
                    selectedField = emparray[empColNumber].Trim();
                    if (selectedField.Length > 0)
                    {
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            // Cess keeps the parsed value from TryParse. A value that cannot be
                            // parsed becomes 0 without an error.
                            salaryDetails.EducationCess = valueCheck;
                        }
                        else
                        {
                            salaryDetails.EducationCess = 0;
                        }
                    }
                    else
                    {
                        salaryDetails.EducationCess = 0;
                    }
                    #endregion

                    #endregion


                    #region Conveyance
                    empColNumber += 1;
                    selectedField = emparray[empColNumber].Trim();
                    // Conveyance follows the blank, zero and negative to 0 rule of the salary
                    // amounts, but it is stored without rounding.
                    if (selectedField.Length > 0 && (!decimal.TryParse(selectedField, out _) || Convert.ToDecimal(selectedField) > 0))
                    {
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            salaryDetails.Conveyance = Convert.ToDouble(selectedField);
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        salaryDetails.Conveyance = 0;
                    }
                    #endregion

                    #region Other Benefits
                    empColNumber += 1;

                    selectedField = emparray[empColNumber].Trim();

                    // Reset for each row. It holds the sum of the benefit columns read so far.
                    double OtherBenefitsTotal = 0;
                    // Other Benefits is the sum of three consecutive columns. Example: 1000, blank
                    // and 500 give 1500. OtherBenefitsTotal carries the running sum between them.
                    if (selectedField.Length > 0 && (!decimal.TryParse(selectedField, out _) || Convert.ToDecimal(selectedField) > 0))
                    {
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            salaryDetails.OtherBenefits = Convert.ToDouble(selectedField);
                            OtherBenefitsTotal = Convert.ToDouble(selectedField);
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        salaryDetails.OtherBenefits = 0;
                    }

                    empColNumber += 1;

                    selectedField = emparray[empColNumber].Trim();

                    if (selectedField.Length > 0 && (!decimal.TryParse(selectedField, out _) || Convert.ToDecimal(selectedField) > 0))
                    {
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            salaryDetails.OtherBenefits = OtherBenefitsTotal + Convert.ToDouble(selectedField);
                            OtherBenefitsTotal = OtherBenefitsTotal + Convert.ToDouble(selectedField);
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        // When this column is blank, OtherBenefits is restated as the running sum,
                        // so the value from the first column is kept.
                        salaryDetails.OtherBenefits = OtherBenefitsTotal + 0;
                    }

                    empColNumber += 1;

                    selectedField = emparray[empColNumber].Trim();

                    if (selectedField.Length > 0 && (!decimal.TryParse(selectedField, out _) || Convert.ToDecimal(selectedField) > 0))
                    {
                        if (double.TryParse(selectedField, out valueCheck))
                        {
                            salaryDetails.OtherBenefits = OtherBenefitsTotal + Convert.ToDouble(selectedField);
                        }
                        else
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (empColNumber + 1).ToString(), "Specify Valid Amount"));
                        }
                    }
                    else
                    {
                        salaryDetails.OtherBenefits = OtherBenefitsTotal + 0;
                    }

                    // After this step and the two increments below, indices 65 and 66 are passed
                    // over. No field of this method reads them.
                    empColNumber += 1;
                    #endregion


                    #region Section10Details

                    // sectionId receives the master ID when a section name is found. amount holds
                    // the parsed Section 10 amount and is 0 after a failed parse.
                    int sectionId = 0;
                    int sectionColNo = 0;
                    double amount = 0;
                    string Contents = string.Empty;
                    // Rebuilt for each row. A triplet is added only after its section name and
                    // amount have been checked.
                    salaryDetails.Section10Details = new List<Section10Details> { };

                    // Two more columns are passed over before the Section 10 triplets begin.
                    empColNumber++;
                    empColNumber++;
                    // Traced from the branch code at index 0, the triplets start at index 67. The
                    // loop reads triplets starting at 67, 70 and so on up to 118, eighteen in all.
                    sectionColNo = empColNumber;

                    // Section 10 entries are triplets of section, amount and remarks. The loop
                    // advances three columns per step (+= 2, then ++) up to column 120. The row
                    // must therefore reach column 122 or the indexing throws.
                    for (; sectionColNo < 120; sectionColNo += 2, sectionColNo++)
                    {
                        selectedField = emparray[sectionColNo].Trim();
                        // A blank amount is parsed as 0 and the triplet is skipped. A failed parse
                        // also sets amount to 0, so text such as abc raises this error and the
                        // triplet is then skipped as well.
                        if (!double.TryParse(emparray[sectionColNo + 1].Trim() == "" ? "0" : emparray[sectionColNo + 1], out amount))
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 2).ToString(), "Section 10 - Specify Valid Amount"));
                        }
                        // The third column of the triplet is read before the amount test, so the
                        // test below can see it.
                        remarks = emparray[sectionColNo + 2].Trim();

                        // Whatever the remaining terms say, only a non-zero amount lets a triplet
                        // through. Triplets with a zero or blank amount are skipped even if a
                        // section or remarks were given.
                        if (amount != 0 && (amount != 0 || selectedField.Trim() != "" || remarks.Trim() != ""))
                        {

                            // An amount with no section name is booked under "10OTHERS".
                            if (selectedField.Trim() == "" || selectedField.Trim() == string.Empty)
                            {
                                if (amount.ToString().Trim() != "")
                                    selectedField = "10OTHERS";
                            }
                            if (selectedField.Length > 0)
                            {
                                if (amount.ToString().Length > 0)
                                {
                                    Section10Details addSection10 = new Section10Details();
                                    // The section text goes straight to SalarySectionMapping, so
                                    // it must match a master name exactly. An unknown name leaves
                                    // the entry without a section, but the entry is still added
                                    // below.
                                    if (SalarySectionMapping.TryGetValue(selectedField, out sectionId))
                                    {
                                        addSection10.SalarySectionName = selectedField;
                                        addSection10.SalarySectionID = sectionId;
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 1).ToString(), "Section 10 - Select valid section"));
                                    }

                                    // ValidateDecimalNumber sees the parsed amount converted back
                                    // to text, not the file's own text, so formatting such as
                                    // thousands separators is already gone.
                                    if (ValidateDecimalNumber(amount.ToString()))
                                    {

                                        // The length test is on the double's string form. For
                                        // example, 12345678901 has 11 characters and is rejected
                                        // along with any amount of zero or less.
                                        if (amount <= 0 || amount.ToString().Length > 10)
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 2).ToString(), "Section 10 - Specify Valid Amount"));
                                        }
                                        else
                                            addSection10.Amount = amount;
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 2).ToString(), "Section 10 - Specify Valid Amount"));
                                    }

                                    if (remarks.Length > 0)
                                    {
                                        // Remarks longer than 255 characters are an error and
                                        // stored as null, and so are blank remarks. Either way the
                                        // entry is still added so that later processing sees the
                                        // section.
                                        if (remarks.Length > 255)
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 3).ToString(), "Section 10 - Remarks cannot be more than 255 characters length"));
                                            addSection10.Remarks = null;
                                        }
                                        else
                                            addSection10.Remarks = remarks;
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 3).ToString(), "Section 10 - Remarks cannot be blank"));
                                        addSection10.Remarks = null;
                                    }

                                    salaryDetails.Section10Details.Add(addSection10);

                                }
                                else
                                {
                                    if (selectedField.Trim() == "" || selectedField.Trim() == string.Empty)
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 1).ToString(), "Section 10 - Section cannot be blank"));
                                    }
                                    else if (amount.ToString().Trim() == "" || amount.ToString().Trim() == string.Empty)
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 2).ToString(), "Section 10 - Amount cannot be blank"));
                                    }
                                    else if (remarks.Trim() == "" || remarks.Trim() == string.Empty)
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 3).ToString(), "Section 10 - Remarks cannot be blank"));
                                    }
                                }
                            }
                            else
                            {
                                if (remarks.Trim().Length > 0)
                                {
                                    if (selectedField.Trim() == "" || selectedField.Trim() == string.Empty)
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 1).ToString(), "Section 10 - Section cannot be blank"));
                                    }
                                    else if (amount.ToString().Trim() == "" || amount.ToString().Trim() == string.Empty)
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sectionColNo + 2).ToString(), "Section 10 - Amount cannot be blank"));
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    #region Total TDS Calculate

                    salaryDetails.SalaryDetailID = -1;
                    // Total TDS sums the previous-employer and manual tax and cess fields as they
                    // stand on this new SalaryDetails object. This file sets none of them.
                    salaryDetails.TotalTDS = salaryDetails.PrevEmpIncomeTax + salaryDetails.PrevEmpCess + salaryDetails.ManualIncomeTax + salaryDetails.ManualCess;

                    #endregion


                    #region  Validation for Computation of Income.
                    // Furniture perquisite is 10% of cost plus rentals. Example: cost 50000 and
                    // rentals 2000 give 5000 + 2000 = 7000.
                    salaryDetails.PerquisiteValueOfFurniture = salaryDetails.CostOfFurniture * 0.10 + salaryDetails.FurnitureRentals;
                    // The rentals are added once more on top of a value that already contains
                    // them. With cost 50000 and rentals 2000 this gives 7000 + 2000 = 9000.
                    salaryDetails.PerkFurnishedTotal = salaryDetails.PerquisiteValueOfFurniture + salaryDetails.FurnitureRentals;
                    salaryDetails.ValueOfPerquisites = salaryDetails.PerquisiteValueOfFurniture;
                    // TotalValueOfPerquisite and TaxablePerquisites are the same sum. Of its parts
                    // only Conveyance and OtherBenefits come from the file; the rest hold whatever
                    // the new SalaryDetails object starts with. Example: conveyance 12000 and
                    // benefits 1500 with the other parts at zero give 13500.
                    salaryDetails.TotalValueOfPerquisite = salaryDetails.ValueOfPerquisites + salaryDetails.Conveyance + salaryDetails.Remuneration + salaryDetails.TaxableLTC + salaryDetails.OtherBenefits + salaryDetails.PFInExcessOf12Perc + salaryDetails.ExcessInterestCredited;
                    salaryDetails.TaxablePerquisites = salaryDetails.ValueOfPerquisites + salaryDetails.Conveyance + salaryDetails.Remuneration + salaryDetails.TaxableLTC + salaryDetails.OtherBenefits + salaryDetails.PFInExcessOf12Perc + salaryDetails.ExcessInterestCredited;
                    // Gross salary is basic plus taxable allowance plus the perquisite total from
                    // the line above. Example: 300000 + 60000 + 7000 = 367000.
                    salaryDetails.GrossSalary = salaryDetails.BasicSalary + salaryDetails.TaxableAllowance + salaryDetails.TaxablePerquisites;
                    // Example: with the figures above and a Section 16 total of 57500, income from
                    // salaries is 309500.
                    salaryDetails.IncomeFromSalaries = salaryDetails.GrossSalary - salaryDetails.DeductionUnderSection16;

                    // qualifyingAmount gathers the 80C-family deductions for the combined
                    // ceilings. totalQualifyingAmount gathers every deduction for
                    // TotalDedUnderChapter6A. tempSaveAmount keeps the 80CCD(1B) amount.
                    double qualifyingAmount = 0;
                    double totalQualifyingAmount = 0;
                    double tempSaveAmount = 0;

                    // Each entry is checked against the limits for selectedFinYear. A failure adds
                    // an error but leaves the entry's amounts as they are.
                    foreach (ChapterVIADetails shaveChapterVIA in salaryDetails.ChapterVIADetails)
                    {
                        // Checks match by name or by fixed section ID, so a renamed section with
                        // the same ID is still limited. 80D limits by year: 35000 for 2009, 40000
                        // up to 2014, 65000 for 2015 to 2017, and 100000 from 2018.
                        if (shaveChapterVIA.SalarySectionName.Equals("80D") || shaveChapterVIA.SalarySectionID == 6)
                        {
                            // The first test covers 2009 at 35000 and the other years before 2015
                            // at 40000. The message picks its figure with the same 2009 test.
                            if ((shaveChapterVIA.DeductibleAmount > 35000 && selectedFinYear == "2009") || (shaveChapterVIA.DeductibleAmount > 40000 && selectedFinYear != "2009" && Convert.ToInt32(selectedFinYear) < 2015))
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is " + (selectedFinYear == "2009" ? "35000" : "40000")));
                            }
                            else if (shaveChapterVIA.DeductibleAmount > 65000 && (Convert.ToInt32(selectedFinYear) >= 2015 && Convert.ToInt32(selectedFinYear) <= 2017))
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 65000"));
                            }
                            else if (shaveChapterVIA.DeductibleAmount > 100000 && Convert.ToInt32(selectedFinYear) >= 2018)
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 100000"));
                            }

                        }
                        // 80DD limit: 125000 from 2015 and 100000 before.
                        if (shaveChapterVIA.SalarySectionName.Equals("80DD") || shaveChapterVIA.SalarySectionID == 7)
                        {
                            if ((shaveChapterVIA.DeductibleAmount > 125000 && Convert.ToInt32(selectedFinYear) >= 2015))
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 125000"));
                            }
                            else if (shaveChapterVIA.DeductibleAmount > 100000 && Convert.ToInt32(selectedFinYear) < 2015)
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 100000"));
                            }
                        }
                        // 80DDB limit: 60000 before 2015 and 80000 for 2015 to 2017. From 2018
                        // only amounts over 100000 are rejected; the per-age caps applied above
                        // already hold it lower.
                        if (shaveChapterVIA.SalarySectionName.Equals("80DDB") || shaveChapterVIA.SalarySectionID == 8)
                        {
                            if (shaveChapterVIA.DeductibleAmount > 80000 && (Convert.ToInt32(selectedFinYear) >= 2015 && Convert.ToInt32(selectedFinYear) <= 2017))
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 80000"));
                            }
                            else if (shaveChapterVIA.DeductibleAmount > 60000 && Convert.ToInt32(selectedFinYear) < 2015)
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 60000"));
                            }
                            else if (shaveChapterVIA.DeductibleAmount > 100000 && Convert.ToInt32(selectedFinYear) >= 2018)
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 100000"));
                            }
                        }
                        // 80U limit: 125000 from 2015 and 100000 before. Both tests run, but the
                        // year conditions are exclusive.
                        if (shaveChapterVIA.SalarySectionName.Equals("80U") || shaveChapterVIA.SalarySectionID == 14)
                        {
                            if (shaveChapterVIA.DeductibleAmount > 125000 && Convert.ToInt32(selectedFinYear) >= 2015)
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 125000"));
                            }
                            if (shaveChapterVIA.DeductibleAmount > 100000 && Convert.ToInt32(selectedFinYear) < 2015)
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 100000"));

                            }

                        }
                        // 80CCG is limited to 25000 after 2011, tested on QualifyingAmount rather
                        // than DeductibleAmount.
                        if (Convert.ToInt32(selectedFinYear) > 2011 && (shaveChapterVIA.SalarySectionName == "80CCG" || shaveChapterVIA.SalarySectionID == 19))
                        {
                            if (shaveChapterVIA.QualifyingAmount > 25000)
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 25000"));
                            }
                        }
                        // 80TTA is checked against 10000 in every year after 2011. It is refused
                        // outright for "SC" and "VSC" employees, who must use 80TTB.
                        if (Convert.ToInt32(selectedFinYear) > 2011 && (shaveChapterVIA.SalarySectionName == "80TTA" || shaveChapterVIA.SalarySectionID == 18))
                        {
                            if (shaveChapterVIA.QualifyingAmount > 0)
                            {
                                if (shaveChapterVIA.QualifyingAmount > (Convert.ToInt32(selectedFinYear) <= 2018 ? 10000 : 10000))
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is " + (Convert.ToInt32(selectedFinYear) <= 2018 ? 10000 : 10000)));
                                }
                                if (seniorCitizen.Trim().ToUpper() == "VSC" || seniorCitizen.Trim().ToUpper() == "SC")
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, shaveChapterVIA.SectionColNo.ToString(), "Deduction u/s 80TTA is not applicable for employee above 60 years. Use 80TTB to avail deduction on account of interest from Savings Deposit"));
                                }
                            }

                        }
                        // 80TTB errors point at sdColNo + 2 because its amount has no Chapter VI-A
                        // column of its own. It is limited to 50000 and allowed only for "SC" or
                        // "VSC".
                        if (Convert.ToInt32(selectedFinYear) > 2011 && (shaveChapterVIA.SalarySectionName == "80TTB" || shaveChapterVIA.SalarySectionID == 25))
                        {
                            if (shaveChapterVIA.QualifyingAmount > 0)
                            {
                                if (shaveChapterVIA.QualifyingAmount > 50000)
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sdColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 50000"));
                                }
                                if (seniorCitizen.Trim().ToUpper() != "VSC" && seniorCitizen.Trim().ToUpper() != "SC")
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sdColNo + 2).ToString(), "Deduction u/s 80TTB is not applicable for employee below 60 years. Use 80TTA to avail deduction on account of interest from Savings Deposit"));
                                }
                            }
                            else if (shaveChapterVIA.QualifyingAmount < 0)
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (sdColNo + 2).ToString(), "Invalid 80TTB QualifyingAmount"));
                            }
                        }
                        if (shaveChapterVIA.SalarySectionName == "80CCD(1B)")
                        {
                            // Keeps the 80CCD(1B) amount for the 200000 combined check after the
                            // loop. If more than one entry matched, the last one wins.
                            tempSaveAmount = shaveChapterVIA.QualifyingAmount;
                            if (shaveChapterVIA.QualifyingAmount > 50000)
                            {
                                HasError = true;
                                errorList.Add(CreateErrorSalaryDetail(lineNo + 1, (shaveChapterVIA.SectionColNo + 2).ToString(), "For Section " + shaveChapterVIA.SalarySectionName + " maximum deductable amount is 50000"));
                            }
                        }


                        if (shaveChapterVIA.SalarySectionName == "80C")
                        {
                            // Total Chapter VI-A deduction: 80C counts at most 150000 and every
                            // other entry at its deductible amount. Example: 80C 170000 and 80D
                            // 25000 give 175000.
                            totalQualifyingAmount += (shaveChapterVIA.DeductibleAmount > 150000 ? 150000 : shaveChapterVIA.DeductibleAmount);
                        }
                        else
                        {
                            totalQualifyingAmount += shaveChapterVIA.DeductibleAmount;
                        }


                        // qualifyingAmount collects only the 80C-family sections, so the combined
                        // ceilings below can be checked. Before 2011 the plain "80CCD" name counts
                        // too.
                        if (Convert.ToInt32(selectedFinYear) < 2011 && (shaveChapterVIA.SalarySectionName == "80C" || shaveChapterVIA.SalarySectionName == "80CCC" || shaveChapterVIA.SalarySectionName == "80CCD"))
                        {
                            qualifyingAmount += (shaveChapterVIA.DeductibleAmount > 150000 ? 150000 : shaveChapterVIA.DeductibleAmount);
                        }
                        else if (shaveChapterVIA.SalarySectionName == "80C")
                        {
                            qualifyingAmount += (shaveChapterVIA.DeductibleAmount > 150000 ? 150000 : shaveChapterVIA.DeductibleAmount);
                        }
                        else if (shaveChapterVIA.SalarySectionName == "80CCC" || shaveChapterVIA.SalarySectionName == "80CCD(1)" || shaveChapterVIA.SalarySectionName == "80CCD")
                        {
                            // 80CCC and 80CCD(1) were already held to the 150000 ceiling when
                            // their entries were built, so they are added here without a further
                            // cap.
                            qualifyingAmount += shaveChapterVIA.DeductibleAmount;
                        }
                    }
                    // Combined 80C/80CCC/80CCD ceiling by year: 100000 before 2014, and 150000 for
                    // 2014 and later.
                    if (Common.ConvertToInt(selectedFinYear) < 2014)
                        if (qualifyingAmount > 100000)
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, "Total Deduction Under Chapter 6A", "Sum of amount for sections 80C,80CCC " + ((Convert.ToInt32(selectedFinYear) < 2011) ? "and 80CCD" : "and 80CCD(1)") + " should not exceed 100000"));
                        }
                    if (Common.ConvertToInt(selectedFinYear) == 2014)
                        if (qualifyingAmount > 150000)
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, "Total Deduction Under Chapter 6A", "Sum of amount for sections 80C,80CCC " + ((Convert.ToInt32(selectedFinYear) < 2011) ? "and 80CCD" : " and 80CCD(1)") + " should not exceed 150000"));
                        }

                    // The two tests that follow are independent, so a single row can receive both
                    // the 150000 and the 200000 message.
                    if (Common.ConvertToInt(selectedFinYear) >= 2015)
                    {
                        if (qualifyingAmount > 150000)
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, "Total Deduction Under Chapter 6A", "Sum of amount for sections 80C,80CCC and 80CCD(1) should not exceed 150000"));
                        }
                        // From 2015, adding the 80CCD(1B) amount may take the total up to 200000
                        // but no further. Example: 150000 + 50000 is allowed, while 150000 + 60000
                        // is rejected.
                        if ((qualifyingAmount + tempSaveAmount) > 200000)
                        {
                            HasError = true;
                            errorList.Add(CreateErrorSalaryDetail(lineNo + 1, "Total Deduction Under Chapter 6A", "Sum of amount for sections 80C,80CCC,80CCD(1) and 80CCD(1B) should not exceed 200000"));
                        }
                    }

                    // The stored total is the sum from the loop above, with 80C capped at 150000
                    // and every other entry at its deductible amount. It is not reduced when a
                    // limit error was raised.
                    salaryDetails.TotalDedUnderChapter6A = totalQualifyingAmount;
                    // Savings-interest deductions are also added back as other income, using the
                    // 80TTA gross when there is exactly one such entry, otherwise the 80TTB gross.
                    // Example: other sources 20000 and 80TTA 8000 give 28000 before house-property
                    // and other parts are added.
                    if (salaryDetails.ChapterVIADetails.Where(item => item.SalarySectionName == "80TTA").Count() == 1)
                        salaryDetails.OtherIncome = salaryDetails.SalaryFromPrevEmployment + salaryDetails.IncomeFromHouseProperty + salaryDetails.IncomeFromBusiness + salaryDetails.CapitalGains + salaryDetails.IncomeFormOtherSources + salaryDetails.ChapterVIADetails.Where(item => item.SalarySectionName == "80TTA").Sum(item => item.GrossAmount);
                    else if (salaryDetails.ChapterVIADetails.Where(item => item.SalarySectionName == "80TTB").Count() == 1)
                        salaryDetails.OtherIncome = salaryDetails.SalaryFromPrevEmployment + salaryDetails.IncomeFromHouseProperty + salaryDetails.IncomeFromBusiness + salaryDetails.CapitalGains + salaryDetails.IncomeFormOtherSources + salaryDetails.ChapterVIADetails.Where(item => item.SalarySectionName == "80TTB").Sum(item => item.GrossAmount);
                    else
                        salaryDetails.OtherIncome = salaryDetails.SalaryFromPrevEmployment + salaryDetails.IncomeFromHouseProperty + salaryDetails.IncomeFromBusiness + salaryDetails.CapitalGains + salaryDetails.IncomeFormOtherSources;
                    // Continuing the earlier examples with the other income parts at zero: income
                    // from salaries 309500 plus other income 28000 gives a gross total income of
                    // 337500.
                    salaryDetails.GrossTotalIncome = salaryDetails.IncomeFromSalaries + salaryDetails.OtherIncome;

                    // Rounded half away from zero: 412345.5 becomes 412346.
                    salaryDetails.TotalTaxableIncome = Math.Round(salaryDetails.GrossTotalIncome - salaryDetails.TotalDedUnderChapter6A, MidpointRounding.AwayFromZero);

                    // Base rebate under 87A by year: 2000 before 2016, 5000 for 2016, and 2500
                    // from 2017. The block below narrows or clears it.
                    if (Common.ConvertToInt(selectedFinYear) < 2016)

                        salaryDetails.CreditUS87A = 2000;
                    else if (Common.ConvertToInt(selectedFinYear) >= 2016 && Common.ConvertToInt(selectedFinYear) < 2017)
                        salaryDetails.CreditUS87A = 5000;
                    else
                        salaryDetails.CreditUS87A = 2500;



                    // The rebate applies only to rows whose PAN passed validation as a real
                    // number, not the PANAPPLIED, PANNOTAVBL or PANINVALID placeholders, and only
                    // when taxable income is above 200000 and at most 500000. In all other cases
                    // it is zero.
                    if (importPANAppliedData && salaryDetails.TotalTaxableIncome > 200000 && salaryDetails.TotalTaxableIncome <= 500000)
                    {
                        // The three year bands are exclusive. 2015 and 2016 cap the credit by the
                        // tax, 2017 and 2018 also require income of at most 350000, and 2019
                        // onward raises the credit first. For 2014 or earlier none match, so the
                        // credit ends as zero.
                        if (Common.ConvertToInt(selectedFinYear) > 2014 && Common.ConvertToInt(selectedFinYear) < 2017)
                        {
                            // For 2015 and 2016 the rebate never exceeds the tax itself. Example:
                            // tax 1500 against a credit of 2000 gives a credit of 1500.
                            if (salaryDetails.TaxOnTotalIncome < salaryDetails.CreditUS87A)
                                salaryDetails.CreditUS87A = salaryDetails.TaxOnTotalIncome;
                        }
                        else if (Common.ConvertToInt(selectedFinYear) >= 2017 && Common.ConvertToInt(selectedFinYear) <= 2018 && salaryDetails.TotalTaxableIncome <= 350000)
                        {
                            if (salaryDetails.TaxOnTotalIncome < salaryDetails.CreditUS87A)
                                salaryDetails.CreditUS87A = salaryDetails.TaxOnTotalIncome;
                        }
                        else if (Common.ConvertToInt(selectedFinYear) >= 2019 && salaryDetails.TotalTaxableIncome <= 500000)
                        {
                            // From 2019 the rebate rises to 12500, again limited to the tax on
                            // total income.
                            salaryDetails.CreditUS87A = 12500;
                            if (salaryDetails.TaxOnTotalIncome < salaryDetails.CreditUS87A)
                                salaryDetails.CreditUS87A = salaryDetails.TaxOnTotalIncome;
                        }
                        else
                        {
                            // Example: for 2017 with taxable income of 400000, the 350000 test
                            // fails and the credit becomes zero.
                            salaryDetails.CreditUS87A = 0;
                        }

                    }
                    else
                        salaryDetails.CreditUS87A = 0;
                    // Example: tax 20000, rebate 0, surcharge 0 and cess 800 give 20800 payable.
                    salaryDetails.TotalITPayable = salaryDetails.TaxOnTotalIncome - salaryDetails.CreditUS87A + salaryDetails.Surcharge + salaryDetails.EducationCess;
                    // ReliefUnderSection89 is zero from the top of the row, so NetTaxPayable
                    // equals TotalITPayable here: 20800 in the earlier example.
                    salaryDetails.NetTaxPayable = salaryDetails.TotalITPayable - salaryDetails.ReliefUnderSection89;
                    // The balance after TDS is rounded to tens with Math.Round's default
                    // round-half-to-even. Example: 12345 / 10 = 1234.5, which rounds to 1234 and
                    // becomes 12340, while 12355 becomes 12360.
                    salaryDetails.TaxPayable = Math.Round((Common.ConvertToDouble(salaryDetails.NetTaxPayable) - Common.ConvertToDouble(salaryDetails.TotalTDS)) / 10) * 10;
                    #endregion



                    // Rows are added even when they had errors. They are imported only if no row
                    // in the whole file failed.
                    salary.employee = emp;
                    salary.salaryDetails = salaryDetails;
                    salaryList.Add(salary);
                    // This increment belongs to the non-blank path only. The blank path has its
                    // own.
                    lineNo += 1;

                }

            }

            // Warnings are PAN mismatches only. The HTML report is generated and opened before the
            // question, so the user can review it.
            if (HasWarningError)
            {

                // FileErrors.Count is read before the list is set to null below.
                _status = "Creating Warning Error List for " + FileErrors.Count + "records..";
                worker.ReportProgress(1);
                // The warning report is built from FileErrors alone. The row errors in errorList
                // are written separately, by the paths further down.
                GenerateErrorFileSalaryDetail(FileErrors);
                FileErrors = null;
                _status = "Creation of Warning Error List completed...";
                worker.ReportProgress(1);

                // Process.Start returns without waiting for the started process, so the question
                // below is asked while the report can still be read.
                System.Diagnostics.Process.Start(errorPath + "\\ErrorsEmployeeDetail.html");


                // MessageBox.Show blocks until the user answers, and a YesNo box returns only Yes
                // or No.
                DialogResult DialogResult = MessageBox.Show("Following Employee's have PAN difference when compared in existing master records and given import file.\nContinuing with import will update the PAN from import file to existing master records.\n\n" +
             "Click \"Yes\", to continue.\n\nClick \"No\", to stop import.", "Bulk Import", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                switch (DialogResult)
                {
                    // "Yes" continues to the error check and import. The dialog says the file's
                    // PANs will then overwrite the master PANs.
                    case DialogResult.Yes:
                        _errorMsg = "";
                        worker.ReportProgress(1);

                        // Clearing the flag here leaves the HasError check below as the only test
                        // that decides whether the file is imported.
                        HasWarningError = false;

                        break;
                    case DialogResult.No:
                        // "No" with real errors writes the error report and fails. "No" with only
                        // warnings returns true without importing anything.
                        if (HasError)
                        {

                            // Clears the form-level warning flag before leaving, so the next call
                            // does not start with it set.
                            HasWarningError = false;
                            GenerateErrorFileSalaryDetail(errorList);
                            return false;
                        }
                        return true;


                }

            }



            // Any row error blocks the whole file: no row is imported when HasError is set.
            if (HasError)
            {
                // The report written here contains every row error gathered in errorList. The PAN
                // warnings are not included.
                GenerateErrorFileSalaryDetail(errorList);
                return false;
            }
            else
            {
                _status = "Importing Salary Details";
                worker.ReportProgress(1);

                // Batches are formed by distinct Reference No. across all branches. All rows
                // sharing a Reference No. go into the same batch.
                List<string> distinctECode = salaryList.Select(item => item.employee.EmployeeRefNo).Distinct().ToList();
                // i counts distinct Reference Nos., not rows. batchSizeSalary uses the same
                // batchCountSalary that paces the validation progress messages.
                int i = 0; int batchSizeSalary = batchCountSalary;
                List<ImportExportSalary> FinalSalaryDetail = null;
                // Example: 1200 distinct Reference Nos. with a batch size of 500 give slices of
                // 500, 500 and 200, so three batches. The loop ends when Skip passes the end and
                // Take yields nothing.
                while (distinctECode.Skip(i).Take(batchSizeSalary).Count() > 0)
                {
                    var empToProcess = distinctECode.Skip(i).Take(batchSizeSalary);
                    string eList = string.Empty;
                    foreach (var emp in distinctECode.Skip(i).Take(batchSizeSalary)) eList = eList + "," + emp;
                    // The join brings back every salary row whose Reference No. is in this batch,
                    // ordered by Reference No.
                    FinalSalaryDetail = salaryList.Join(empToProcess, all => new { eToProcess = all.employee.EmployeeRefNo }, RefNo => new { eToProcess = RefNo.ToString() }, (all, RefNo) => all).OrderBy(item => item.employee.EmployeeRefNo).ToList();
                    // The range shown is nominal: the last batch may hold fewer Reference Nos.
                    // than the upper number suggests.
                    _status = "Importing Salary Detail record " + (i + 1) + " - " + (i + batchSizeSalary);
                    worker.ReportProgress(1);
                    // A true result from the bulk import stops the run and reports failure.
                    // Batches already sent stay imported.
                    if (BulkImportSalaryDetailList(FinalSalaryDetail))
                    {
                        return false;
                    }
                    i += batchSizeSalary;
                }
                FinalSalaryDetail = null;
                // Reached only when every batch call returned false, so every batch has been sent.
                return true;
            }

        }

    }
}
