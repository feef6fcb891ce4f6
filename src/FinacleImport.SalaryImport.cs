/*
 * Validates a caret-separated salary deduction file, one deductee row per line with exactly 23
 * fields, and imports it only if no row fails. The file is copied into a UserFiles folder tree and
 * read from that copy. Each non-blank line becomes a DeductionDetail checked field by field, with
 * PANs compared against master data fetched up front and against earlier rows of the same file.
 * Errors and PAN warnings are collected in lists and written through GenerateErrorFile, and status
 * text is shown through _status, _errorMsg and worker.ReportProgress. A clean file is checked for
 * duplicate PANs and then passed to ImportForm24Deductions in batches of 1000.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Relyon.Framework;
using Relyon.TDS.BusinessObjects;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Diagnostics;
using Finacle_Import;
namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        /// <summary>
        /// Runs the whole validate-then-import pass for one file. In this method quarter is used
        /// only to name the copied file, so quarter 2 gives Salary_Q2.txt. HasError is a single
        /// flag for the whole file, so one bad field in any row stops every row from being
        /// imported.
        /// </summary>
        public void ImportSalary(string filePath, int quarter)
        {
            string Exedir = string.Empty;
            string DataLine;
            string[] DataValue = null;
            string value = string.Empty;
            string branchCode = string.Empty;
            // Physical line counter that supplies the row number in every message. It also rises
            // for blank lines, so a reported row number matches the line number in the file.
            int count = 0;
            // Number of the first record in the current import batch, starting at 1. It is used
            // only in the progress text and grows by each batch's size after that batch succeeds.
            int RefNoCount = 1;
            // File-wide flag: once set by any field of any row, the import step is skipped and the
            // finally block reports errors.
            bool HasError = false;
            // Set only when a row has the wrong field count or non-ASCII text. Both cases stop
            // reading at once, and the finally block then reports with its own status.
            bool HasForm16Error = false;
            // Per-row flag, reset before each PAN check. It becomes true only when a real PAN
            // passes format validation and the master and file conflict checks. If it stays false
            // and tax was deducted, the row gets the NoPAN non-deduction reason.
            bool isExistingPan = false;
            // Fixed field count per line. The field order below, from index 0 (branch code) to
            // index 22 (tax deducted date), depends on this count.
            int totColumns = 23;
            // Collects the date text of each row, for example "4_01/04/2019_31/03/2020_15/07/2019
            // " for row 4. It is written to Error.txt only when reading ends without a structural
            // or unresolved PAN stop.
            StringBuilder sb = new StringBuilder();
            // Holds every row that gets past the branch lookup, including rows with field errors.
            // Those rows never reach the database because HasError blocks the import.
            List<DeductionDetail> list = new List<DeductionDetail>();
            // Receives row errors. After 100 errors it is written out and replaced with a new
            // list, so it holds only errors not yet written.
            List<ErrorList> ErrorList = new List<ErrorList>();
            // Holds PAN mismatches against master data or earlier rows. These do not block the
            // import by themselves; they trigger the Yes/No prompt after the loop.
            List<ErrorList> WarningList = new List<ErrorList>();

            // Section codes in the file are looked up by FlatValue, so the list is narrowed to
            // Form24 sections first.
            List<TaxSections> taxSections = new DB().GetTaxSections();
            taxSections = taxSections.Where(item => item.FormType == FormType.Form24).ToList<TaxSections>();
            // Climbs two levels above the executable's folder. For a startup path like
            // C:\App\bin\Debug this gives C:\App, and the copy goes under C:\App\UserFiles.
            DirectoryInfo dr = Directory.GetParent(Directory.GetParent(Application.StartupPath).FullName);
            // Master lookup keyed by "branch-refno" with the PAN as value. It is used only for the
            // mismatch warnings and needs no database calls inside the loop.
            Dictionary<string, string> EmployeeRefnoAndPanExist = new DB().GetAllPANRefNo();
            // Master lookup keyed by "branch-refno-PAN" with "branch-PAN" as value. This lets one
            // PAN be found under any reference number in a branch through ContainsValue.
            Dictionary<string, string> ExistingPans = new DB().GetAllPans();
            // First PAN seen in this file for each "branch-refno", used to warn when a later row
            // gives the same employee a different PAN.
            Dictionary<string, string> ReferenceNoAndPanExcel = new Dictionary<string, string>();
            // Same key and value shape as ExistingPans, but filled from rows of this file. A PAN
            // already used by another reference number in the same branch is then caught before
            // anything reaches the database.
            Dictionary<string, string> ExistingPansExcel = new Dictionary<string, string>();
            Exedir = dr.FullName;
            // Each CreateFolder call creates one more level, so the copy ends at
            // UserFiles\<FinancialYear>\1\TextImport.
            Exedir = Exedir + @"\UserFiles";
            CreateFolder(Exedir);
            Exedir = Exedir + @"\" + FinancialYear;//FYYYYY
            CreateFolder(Exedir);
            Exedir = Exedir + @"\1";//Quarter No
            CreateFolder(Exedir);
            Exedir = Exedir + @"\TextImport";//Bulk Text File Folder
            CreateFolder(Exedir);
            // Creating and disposing the stream makes the target file exist with no content.
            // File.Copy with overwrite then replaces it with the user's file.
            FileStream fs = new FileStream(Exedir + @"\Salary_Q" + quarter + ".txt", FileMode.Create);
            fs.Dispose();
            File.Copy(filePath, Exedir + @"\Salary_Q" + quarter + ".txt", true);
            StreamReader SR;
            // Reads the copy, not the user's file. This reader is disposed in finally on every path.
            SR = new StreamReader(Exedir + @"\Salary_Q" + quarter + ".txt");

            // Removes error and report files from an earlier run, so old results are not shown for
            // this file.
            if (File.Exists(Application.StartupPath + @"\Salary_Errors.xml"))
            {
                File.Delete(Application.StartupPath + @"\Salary_Errors.xml");
            }
            if (File.Exists(Application.StartupPath + @"\SalaryErrorList.html"))
            {
                File.Delete(Application.StartupPath + @"\SalaryErrorList.html");
            }
            {
                try
                {
                    // Dates in the file are parsed with en-GB rules, so "05/04/2020" means 5 April
                    // 2020, not 4 May. The NoCurrentDateDefault style gives a time-only value the
                    // date 1 January 0001 instead of today's date.
                    IFormatProvider culture = new CultureInfo("en-GB", true);
                    _status = "Validation started..";
                    worker.ReportProgress(1);
                    // Branch and employee tables are loaded once and turned into in-memory lists,
                    // so row lookups make no further database calls.
                    DataTable brDt = new DB().GetAllCompanyBranchDetails();
                    DataTable empDt = new DB().GetAllEmployeeDetail(true, string.Empty);
                    // Branch codes are trimmed but not upper-cased, so the six-character code from
                    // the file must match in case.
                    var brData = brDt.AsEnumerable().Select(branch => new { Code = branch.Field<string>("BRANCHCODE").Trim(), BranchID = branch.Field<int>("BRANCHID") }).ToList();
                    // Reference numbers, names and PANs are trimmed and upper-cased so they
                    // compare directly with the upper-cased values read from the file.
                    var empData = empDt.AsEnumerable().Select(emp => new { REFNO = emp.Field<string>("REFERENCENO").Trim().ToUpper(), BranchCode = emp.Field<string>("BRANCHCODE").Trim(), empId = emp.Field<int>("DEDUCTEEID"), empname = emp.Field<string>("DEDUCTEENAME").Trim().ToUpper(), panNo = emp.Field<string>("PAN").Trim().ToUpper() }).ToList();

                    while ((DataLine = SR.ReadLine()) != null)
                    {
                        int index1 = 0;
                        // A blank line only advances the row counter. It creates no record and no
                        // error.
                        if (DataLine.Trim() == string.Empty)
                        {
                            count = count + 1;
                        }
                        else
                        {
                            // The line is trimmed before splitting on '^', so outer spaces do not
                            // change the field count. A line with 22 separators gives 23 fields.
                            DataValue = DataLine.Trim().Split('^');
                            // A wrong count stops the whole read, not just this row. Rows before
                            // it stay in list, but HasForm16Error keeps the import from running.
                            if (DataValue.Length != totColumns)
                            {
                                HasForm16Error = true;
                                // count has not yet been raised for this line, so count + 1 is its
                                // row number. For example, after one blank line and one good row,
                                // count is 2 and the message names row 3.
                                MessageBox.Show("Invalid no of parameters -> Expected parameters : " + totColumns + ". No of parameters present:" + DataValue.Length + " in row no " + (count + 1));
                                SR.Close();
                                break;
                            }
                            // The character is replaced only in DataLine, after DataValue has been
                            // split, so the replacement affects the check below but not the field
                            // values.
                            DataLine = DataLine.Replace('�', ' ');
                            // Any byte outside space through tilde stops the read, with the same
                            // handling as a wrong field count.
                            if (Regex.IsMatch(DataLine, @"[^\u0020-\u007E]"))//flags all characters outside printable ASCII
                            {
                                HasForm16Error = true;
                                MessageBox.Show("Unknown characters found in row no. " + (count+1));
                                SR.Close();
                                break;
                            }
                            // Text fields start as empty strings and dates as Common.DefaultDate.
                            // This lets later checks, such as the From/To comparison, tell an
                            // unset date from a parsed one.
                            DeductionDetail inc = new DeductionDetail();
                            // count now equals this row's number, and the row is stamped with it
                            // before any field error is logged.
                            count = count + 1;
                            inc.DeducteeName = string.Empty;
                            inc.PAN = string.Empty;
                            inc.Address1 = string.Empty;
                            inc.Address2 = string.Empty;
                            inc.Address3 = string.Empty;
                            inc.Address4 = string.Empty;
                            inc.City = string.Empty;
                            inc.Pincode = string.Empty;
                            inc.CessRate = 0;
                            inc.CessAmount = (decimal)0.00;
                            inc.ITAmount = (decimal)0.00;
                            inc.NonDedReason = 0;
                            inc.DeductedDate = Common.DefaultDate;
                            inc.RowNo = count;
                            // Starts as true, so the tax fields below are skipped unless the Non
                            // Deduction field sets it to false. An invalid value in that field
                            // leaves it true.
                            inc.NonDeductionEntry = true;

                            isExistingPan = false;

                            inc.EmpFromDate = Common.DefaultDate;
                            inc.EmpToDate = Common.DefaultDate;

                            value = DataValue[index1];
                            #region BranchCode
                            int indexBr = 0;
                            // A code of the right length that is not in brData drops the row
                            // entirely through continue, so no later field of that row is checked
                            // or added to list.
                            if (value.Trim().Length == 6)
                            {
                                branchCode = value.Trim();
                                indexBr = brData.FindIndex(branch => branch.Code == branchCode);
                                if (indexBr != -1)
                                {
                                    // A second FindIndex repeats the search just made. It returns
                                    // the same position as indexBr.
                                    inc.BranchID = brData[brData.FindIndex(branch => branch.Code == branchCode)].BranchID;
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Branch Code (" + value.Trim() + " ) does not exist", (index1 + 1).ToString()));
                                    continue;
                                }
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Branch Code should be of 6 characters", (index1 + 1).ToString()));
                            }
                            #endregion //Branch Code
                            index1++;

                            value = DataValue[index1];
                            #region Section
                            int index = 0;
                            if (value.Trim().Length > 0)
                            {
                                // Find returns null when no section matches, and IndexOf(null)
                                // then gives -1, so an unknown section falls into the error branch
                                // below.
                                index = taxSections.IndexOf(taxSections.Find(item => item.FlatValue == value.Trim()));
                                if (index == -1)
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Specify valid Section", (index1 + 1).ToString()));
                                }
                                else inc.SectionID = taxSections[index].SectionId;
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Specify Section", (index1 + 1).ToString()));
                            }
                            #endregion //Section
                            index1++;

                            value = DataValue[index1];
                            #region Person Reference Number
                            // An empty reference number and one longer than 20 characters both get
                            // the same message. ReferenceNo then stays unset, and the PAN keys
                            // below are built with that unset value.
                            if (value.Trim().Length <= 20 && value.Trim().Length > 0)
                            {
                                inc.ReferenceNo = value.Trim().ToUpper();
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Employee ID should be less than or equal to 20 characters", (index1 + 1).ToString()));
                            }
                            #endregion //Reference No.
                            index1++;

                            value = DataValue[index1];
                            #region Name
                            if (value.Trim().Length > 0)
                            {
                                // Only the length check uses the trimmed name;
                                // ValidateAlphaNumeric gets the raw field, surrounding spaces
                                // included.
                                if (ValidateLength(value.Trim(), "NAME"))
                                {
                                    if (ValidateAlphaNumeric(value))
                                    {
                                        inc.DeducteeName = value.Trim();
                                    }
                                    else
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Specify Valid Name", (index1 + 1).ToString()));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Name should be less than or equal to 75 characters", (index1 + 1).ToString()));
                                }
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Specify Name", (index1 + 1).ToString()));
                            }
                            #endregion //Name
                            index1++;

                            // The PAN is trimmed and upper-cased here, so "abcde1234f " and
                            // "ABCDE1234F" are treated the same in every lookup below.
                            value = DataValue[index1].Trim().ToUpper();
                            #region PanNo
                            if (value.Length == 0)
                            {
                                // An empty PAN is treated as the PANNOTAVBL placeholder, so it
                                // takes the placeholder path and is never rejected for being
                                // empty.
                                value = "PANNOTAVBL";
                            }
                            if (value.Length > 0)
                            {
                                // The three placeholders skip format validation and the master and
                                // file checks. They leave isExistingPan false, which later marks
                                // taxed rows with the NoPAN reason.
                                if (value == "PANAPPLIED" || value == "PANNOTAVBL" || value == "PANINVALID")
                                {
                                    isExistingPan = false;
                                    inc.PAN = value;
                                }
                                else
                                {

                                    // ValidatePAN returns an empty string for a valid PAN and the
                                    // message text otherwise. That text becomes the row error as
                                    // it is.
                                    string strError = ValidatePAN(value.Trim());
                                    if (strError == string.Empty)
                                    {
                                        // Looks for this exact branch, reference number and PAN in
                                        // master data. For branch ABC123, reference E1 and PAN
                                        // ABCDE1234F the key is "ABC123-E1-ABCDE1234F".
                                        var masterMatches = ExistingPans.Where(q => q.Key == branchCode + "-" + inc.ReferenceNo + "-" + value).Select(q => q.Value).ToArray();
                                        #region DB
                                        if (masterMatches.Count() == 0)
                                        {
                                            // No exact match, but the PAN already exists in this
                                            // branch under another reference number. For example,
                                            // the key "ABC123-E2-ABCDE1234F" has the value
                                            // "ABC123-ABCDE1234F", so this check is true.
                                            if (ExistingPans.ContainsValue(branchCode + "-" + value))
                                            {
                                                var childs = ExistingPans.Where(q => q.Value == branchCode + "-" + value);
                                                foreach (var child in childs)
                                                {
                                                    // Splitting the master key on '-' gives branch,
                                                    // reference number and PAN. row[1] is the reference
                                                    // number that already holds this PAN, E2 in the
                                                    // example above.
                                                    var row = child.Key.Split('-');
                                                    ErrorList.Add(CreateError(count, "Given PAN (" + value + ") is already Specified to " + row[1] + " 'Reference No.' in master. 'Reference No.' given in Import file is " + inc.ReferenceNo + ".", (index1 + 1).ToString()));
                                                }
                                                HasError = true;
                                            }
                                            else
                                            {
                                                // The PAN is new to this branch in master data, so
                                                // it is accepted. The check against earlier rows of
                                                // the file still follows.
                                                isExistingPan = true;
                                                inc.PAN = value.Trim();
                                            }
                                        }
                                        else
                                        {
                                            isExistingPan = true;
                                            inc.PAN = value.Trim();
                                        }
                                        #endregion //DB

                                        #region Import File
                                        // Repeats the master check against pairs recorded from
                                        // earlier rows of this file, using the same key and value
                                        // shapes as ExistingPans.
                                        var fileMatches = ExistingPansExcel.Where(q => q.Key == branchCode + "-" + inc.ReferenceNo + "-" + value).Select(q => q.Value).ToArray();
                                        if (fileMatches.Count() == 0)
                                        {
                                            // Another row in this file already tied this PAN to a
                                            // different reference number in the same branch. Each
                                            // such row is reported with its reference number.
                                            if (ExistingPansExcel.ContainsValue(branchCode + "-" + value))
                                            {
                                                var childs = ExistingPansExcel.Where(q => q.Value == branchCode + "-" + value);
                                                foreach (var child in childs)
                                                {
                                                    var row = child.Key.Split('-');
                                                    ErrorList.Add(CreateError(count, "Given PAN (" + value + ") is already Specified to " + row[1] + " 'Reference No.' in import file for same branch. 'Reference No.' given in Import file is " + inc.ReferenceNo + ".", (index1 + 1).ToString()));
                                                }
                                                HasError = true;
                                            }
                                            else
                                            {
                                                isExistingPan = true;
                                                inc.PAN = value.Trim();
                                                // Only a pair with no conflict is recorded, so later
                                                // rows are compared only with PANs that were
                                                // accepted.
                                                if (!ExistingPansExcel.ContainsKey(branchCode + "-"+inc.ReferenceNo+"-"+value))
                                                    ExistingPansExcel.Add(branchCode + "-" + inc.ReferenceNo + "-" + value, branchCode + "-" + value);
                                            }
                                        } 
                                                #endregion 
                                        else
                                        {
                                            // The same branch, reference number and PAN already
                                            // appeared in an earlier row. A repeat of that exact
                                            // pair is accepted here.
                                            isExistingPan = true;
                                            inc.PAN = value.Trim();
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, strError, (index1 + 1).ToString()));
                                    }
                                }
                                // Runs for placeholders as well, so a master PAN replaced by
                                // PANNOTAVBL in the file also raises a warning. HasWarningError is
                                // a class field, not a local variable.
                                if (EmployeeRefnoAndPanExist.ContainsKey(branchCode + "-" + inc.ReferenceNo))
                                {
                                    if (EmployeeRefnoAndPanExist[branchCode + "-" + inc.ReferenceNo] != value)
                                    {
                                        WarningList.Add(CreateError(count, "For given Reference No., the PAN given in file is " + value + ". PAN present in master data is: " + EmployeeRefnoAndPanExist[branchCode + "-" + inc.ReferenceNo], (index1 + 1).ToString()));
                                        HasWarningError = true;
                                    }
                                }
                                // The first PAN given for a branch and reference number is
                                // remembered. Later rows with a different PAN warn against that
                                // first value; the stored value does not change.
                                if (ReferenceNoAndPanExcel.ContainsKey(branchCode + "-" + inc.ReferenceNo))
                                {
                                    if (ReferenceNoAndPanExcel[branchCode + "-" + inc.ReferenceNo] != value)
                                    {
                                        WarningList.Add(CreateError(count, "For given Reference No., the PAN given in file is " + value + ". PAN already present in import file for same branch is" + ReferenceNoAndPanExcel[branchCode + "-" + inc.ReferenceNo], (index1 + 1).ToString()));
                                        HasWarningError = true;
                                    }
                                }
                                else
                                {
                                    ReferenceNoAndPanExcel.Add(branchCode + "-" + inc.ReferenceNo, value);
                                }
                            }
                            #endregion //PAN No
                            index1++;

                            int ifind = 0;
                            #region Employee ID
                            // Before 2014 the deductee is matched by branch and reference number;
                            // from 2014 on, by branch and PAN. With no match, DeducteeID is -1.
                            if (finYear < 2014)
                            {
                                ifind = empData.FindIndex(emp => emp.BranchCode == branchCode && emp.REFNO == inc.ReferenceNo);
                                if (ifind != -1)
                                {
                                    inc.DeducteeID = empData[empData.FindIndex(emp => emp.BranchCode == branchCode && emp.REFNO == inc.ReferenceNo)].empId;
                                }
                                else
                                    inc.DeducteeID = -1;
                            }
                            else
                            {
                                // inc.PAN is still empty when the PAN field failed validation or
                                // conflicted. The search then looks for an employee with an empty
                                // PAN in that branch.
                                ifind = empData.FindIndex(emp => emp.BranchCode == branchCode && emp.panNo == inc.PAN);
                                if (ifind != -1)
                                {
                                    inc.DeducteeID = empData[empData.FindIndex(emp => emp.BranchCode == branchCode && emp.panNo == inc.PAN)].empId;
                                }
                                else
                                    inc.DeducteeID = -1;
                            }
                            #endregion //Employee ID

                            value = DataValue[index1];
                            #region Gender
                            if (value.Trim().Length > 0)
                            {
                                // Case is ignored: "m" stores 0 and "f" stores 1. Anything else,
                                // including an empty field, gets the same error.
                                if (value.Trim().ToUpper() == "M" || value.Trim().ToUpper() == "F")
                                    inc.Gender = value.Trim().ToUpper() == "M" ? 0 : 1;
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Specify valid value for Gender", (index1 + 1).ToString()));
                                }
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Specify valid value for Gender", (index1 + 1).ToString()));
                            }
                            #endregion //Gender
                            index1++;

                            value = DataValue[index1];
                            #region Senior Citizen
                            if (value.Trim().Length > 0)
                            {
                                // "N", "SC" and "VSC" map to the matching SeniorCitizen values,
                                // and the enum is stored as an int. Other text gets an error.
                                if (value.Trim().ToUpper() == "N" || value.Trim().ToUpper() == "SC" || value.Trim().ToUpper() == "VSC")
                                    inc.SeniorCitizen = (int)(value.Trim().ToUpper() == "SC" ? SeniorCitizen.SC : value.Trim().ToUpper() == "VSC" ? SeniorCitizen.VSC : SeniorCitizen.N);
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Specify valid value for Senior Citizen", (index1 + 1).ToString()));
                                }
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Specify valid value for Senior Citizen", (index1 + 1).ToString()));
                            }
                            #endregion //Senior Citizen
                            index1++;

                            // The field is trimmed before parsing. A value DateTime.Parse cannot
                            // read throws, which ends reading and goes to the catch block instead
                            // of adding a row error.
                            value = DataValue[index1].Trim();
                            #region Employment From Date
                            if (value.Trim().Length > 0)
                            {
                                // Starts this row's entry in sb with the row number, for example
                                // "4_01/04/2019". The To Date and payment date are appended after
                                // it.
                                sb.Append(count.ToString() + "_" + value.Trim());
                                DateTime dateYear = DateTime.Parse(value, culture, DateTimeStyles.NoCurrentDateDefault);
                                inc.EmpFromDate = dateYear;
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Specify Employment From Date ", (index1 + 1).ToString()));
                            }
                            #endregion //Employment From Date
                            index1++;

                            value = DataValue[index1];
                            #region Employment To Date
                            if (value.Trim().Length > 0)
                            {
                                sb.Append("_" + value.Trim());
                                // A To Date that ValidateEmploymentToDate rejects is not an error.
                                // It is replaced by 31 March of the next year, so FinYear 2019
                                // gives 31/03/2020.
                                DateTime dateYear = DateTime.Parse(value, culture, DateTimeStyles.NoCurrentDateDefault);
                                if (ValidateEmploymentToDate(dateYear))
                                    inc.EmpToDate = dateYear;
                                else
                                {
                                    inc.EmpToDate = new DateTime(Convert.ToInt32(FinYear)+1, 3, 31);
                                }
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Specify Employment To Date ", (index1 + 1).ToString()));
                            }
                            #endregion //Employment To Date
                            index1++;
                            #region Employment To Date > Employment From Date
                            // Compared only when both dates were set, so a missing date does not
                            // also trigger this error. The error is reported against column 8, the
                            // From Date field.
                            if (inc.EmpFromDate != Common.DefaultDate && inc.EmpToDate != Common.DefaultDate)
                            {
                                if (DateTime.Compare(inc.EmpFromDate, inc.EmpToDate) > 0)
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Employment To Date should be greater than From Date.", "8"));
                                }
                            }
                            #endregion //Employment To Date > Employment From Date

                            value = DataValue[index1];
                            #region Address1
                            // The four address lines are optional: an empty field leaves the empty
                            // string set earlier. A filled field must pass
                            // ValidateLength("ADDRESS") and then ValidateAlphaNumeric.
                            if (value.Trim().Length > 0)
                            {
                                if (ValidateLength(value.Trim(), "ADDRESS"))
                                {
                                    if (ValidateAlphaNumeric(value.Trim()))
                                    {
                                        inc.Address1 = value.Trim();
                                    }
                                    else
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Specify Valid Address1", (index1 + 1).ToString()));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Address1 should be of 25 characters long", (index1 + 1).ToString()));
                                }
                            }
                            #endregion //Address 1
                            index1++;

                            value = DataValue[index1];
                            #region Address2
                            if (value.Trim().Length > 0)
                            {
                                if (ValidateLength(value.Trim(), "ADDRESS"))
                                {
                                    if (ValidateAlphaNumeric(value.Trim()))
                                    {
                                        inc.Address2 = value.Trim();
                                    }
                                    else
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Specify Valid Address2", (index1 + 1).ToString()));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Address2 should be of 25 characters long", (index1 + 1).ToString()));
                                }
                            }
                            #endregion //Address 2
                            index1++;

                            value = DataValue[index1];
                            #region Address3
                            if (value.Trim().Length > 0)
                            {
                                if (ValidateLength(value.Trim(), "ADDRESS"))
                                {
                                    if (ValidateAlphaNumeric(value.Trim()))
                                    {
                                        inc.Address3 = value.Trim();
                                    }
                                    else
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Specify Valid Address3", (index1 + 1).ToString()));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Address3 should be of 25 characters long", (index1 + 1).ToString()));
                                }
                            }
                            #endregion //Address 3
                            index1++;

                            value = DataValue[index1];
                            #region Address4
                            if (value.Trim().Length > 0)
                            {
                                if (ValidateLength(value.Trim(), "ADDRESS"))
                                {
                                    if (ValidateAlphaNumeric(value.Trim()))
                                    {
                                        inc.Address4 = value.Trim();
                                    }
                                    else
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Specify Valid Address4", (index1 + 1).ToString()));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Address4 should be of 25 characters long", (index1 + 1).ToString()));
                                }
                            }
                            #endregion //Address 4
                            index1++;

                            value = DataValue[index1];
                            #region City
                            if (value.Trim().Length > 0)
                            {
                                // City is optional and has no length check. As with Name, the
                                // untrimmed value is validated and the trimmed value is stored.
                                if (ValidateAlphaNumeric(value))
                                {
                                    inc.City = value.Trim();
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Specify Valid City", (index1 + 1).ToString()));
                                }
                            }
                            #endregion //City
                            index1++;

                            int stateCode = 0;
                            value = DataValue[index1];
                            #region State Code
                            if (value.Trim().Length > 0)
                            {
                                    // State code is required and must parse as an int.
                                    // ValidateStateCode then decides if that number is allowed,
                                    // and StateID is the number itself.
                                    if (!int.TryParse(value.Trim(),out stateCode))
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Specify only numbers for state code", (index1 + 1).ToString()));
                                    }
                                    else
                                    {
                                        if (ValidateStateCode(stateCode))
                                        {
                                            inc.StateID = stateCode;
                                        }
                                        else
                                        {
                                            HasError = true;
                                            ErrorList.Add(CreateError(count, "Specify Valid State Code", (index1 + 1).ToString()));
                                        }
                                    }
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Specify State Code", (index1 + 1).ToString()));
                            }
                            #endregion //State Code
                            index1++;

                            int pincode = 0;
                            value = DataValue[index1];
                            #region Pincode
                            if (value.Trim().Length > 0)
                            {
                                // Pincode is optional. A value that does not parse as an int adds
                                // no error and leaves Pincode empty. A numeric value must also
                                // pass ValidateLength("PINCODE").
                                if (int.TryParse(value.Trim(),out pincode))
                                {
                                    if (ValidateLength(value.Trim(), "PINCODE"))
                                    {
                                        inc.Pincode = value.Trim();
                                    }
                                    else
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Pincode should be of 6 characters long", (index1 + 1).ToString()));
                                    }
                                }
                            }
                            #endregion //Pincode
                            index1++;

                            decimal amount = 0;
                            value = DataValue[index1].Trim();
                            #region Payment Made
                            // Payment is required and must be above zero. "0" and "-5" both fail,
                            // and an unparsable value gets a separate error.
                            if (value.Length > 0)
                            {
                                if (!decimal.TryParse(value, out amount))
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Specify Valid amount of payment. Specify only numbers.", (index1 + 1).ToString()));
                                }
                                else
                                {
                                    if (amount > (decimal)0.00)
                                    {
                                        inc.PaymentMade = amount;
                                    }
                                    else
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Amount of Payment should be greater than zero", (index1 + 1).ToString()));
                                    }
                                }
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Specify Amount of Payment. Field cannot be empty.", (index1 + 1).ToString()));
                            }
                            #endregion //Payment Made
                            index1++;

                            value = DataValue[index1].Trim();
                            #region Payment Date
                            if (value.Length > 0)
                            {
                                // Adds the payment date and a trailing space, which closes this
                                // row's entry in sb before the next row's number.
                                sb.Append("_" + value.Trim() + " ");
                                DateTime datetime = DateTime.Parse(value, culture, DateTimeStyles.NoCurrentDateDefault);
                                // The payment date must pass ValidateCreditedDate. Like the other
                                // dates, unparsable text throws rather than adding a row error.
                                if (ValidateCreditedDate(datetime))
                                {
                                    inc.PaymentDate = datetime;
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Paid/Credited date should be in selected quarter and financial year", (index1 + 1).ToString()));
                                }
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Specify Paid/Credited Date(DD/MM/YYYY)", (index1 + 1).ToString()));
                            }
                            #endregion //Payment Date
                            index1++;

                            #region Non Deduction Entry
                            value = DataValue[index1];

                            // Compared untrimmed, so " Y" is invalid. "Y" in either case sets
                            // NonDeductionEntry; "N" or an empty field clears it, and only then
                            // are the tax fields read.
                            if (value.ToUpper() == "N" || value.ToUpper() == "Y" || value == string.Empty)
                            {
                                if (value.ToUpper() == "Y")
                                    inc.NonDeductionEntry = true;
                                else
                                    inc.NonDeductionEntry = false;
                            }
                            else
                            {
                                HasError = true;
                                ErrorList.Add(CreateError(count, "Specify Valid Non Deduction Entry", (index1 + 1).ToString()));
                            }
                            #endregion //Non Deduction Flag
                            index1++;

                            #region TaxDeducted
                            decimal tds = 0;
                            // Tax deducted is required when the row is not a non-deduction entry.
                            // Otherwise the field is skipped and TaxDeducted keeps its default.
                            if (!inc.NonDeductionEntry)
                            {
                                value = DataValue[index1].Trim();
                                if (value.Length > 0)
                                {
                                    if (!decimal.TryParse(value, out tds))
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Specify only Numbers", (index1 + 1).ToString()));
                                    }
                                    else
                                    {
                                        inc.TaxDeducted = tds;
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Specify Tax Deducted amount", (index1 + 1).ToString()));
                                }
                            }
                            #endregion //TaxDeducted
                            index1++;

                            #region Cess Rate
                            double dCess = 0;
                            if (!inc.NonDeductionEntry)
                            {
                                value = DataValue[index1].Trim();
                                if (value.Length > 0)
                                {
                                    // A parsed cess rate is kept only when tax deducted is above
                                    // zero, so a rate with zero tax is dropped without an error.
                                    // An empty cess field is allowed.
                                    if (double.TryParse(value, out dCess))
                                    {
                                        if (inc.TaxDeducted > 0)
                                            inc.CessRate = dCess;
                                    }
                                    else
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Specify only Numbers", (index1 + 1).ToString()));
                                    }
                                }
                            }
                            #endregion //Cess Rate
                            index1++;

                            #region IT Amount
                            decimal ItAmount = 0;
                            if (!inc.NonDeductionEntry)
                            {
                                value = DataValue[index1].Trim();
                                if (value.Length > 0)
                                {
                                    // A parsed IT amount is rounded to whole units with
                                    // Math.Round's default to-even rule, so 1234.5 becomes 1234
                                    // and 1235.5 becomes 1236.
                                    if (!decimal.TryParse(value, out ItAmount))
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Specify only Numbers", (index1 + 1).ToString()));
                                    }
                                    else
                                        inc.ITAmount = Math.Round(ItAmount);
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Specify IT Amount", (index1 + 1).ToString()));
                                }
                            }
                            #endregion //Deducted IT Amount
                            index1++;

                            if (!inc.NonDeductionEntry)
                            {
                                // Cess is what is left of the tax after the rounded IT amount.
                                // With tax 1040.40 and IT amount 1000.4, IT rounds to 1000 and
                                // cess is 40.40.
                                inc.CessAmount = inc.TaxDeducted - inc.ITAmount;
                            }

                            #region TaxDeducted = CessAmount + ItAmount && TaxDeducted < AmtPaid
                            if (!inc.NonDeductionEntry)
                            {
                                // Tax is rebuilt from IT amount plus cess and must not exceed the
                                // payment. With 1040.40 tax on a 1000 payment, the row fails.
                                inc.TaxDeducted = inc.ITAmount + inc.CessAmount;
                                if (inc.TaxDeducted > inc.PaymentMade)
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Total tax deducted should be less than or equal to amount of payment", (index1 + 1).ToString()));
                                }
                            }
                            #endregion //TaxDeducted = CessAmount + ItAmount 

                            #region Deduction Date
                            if (!inc.NonDeductionEntry)
                            {
                                // Reads the field after the IT amount, the last of the 23, which
                                // holds the date the tax was deducted.
                                value = DataValue[index1].Trim();
                                if (value.Length > 0)
                                {
                                    // The deducted date must pass ValidateDeductedDate, but it is
                                    // stored only when tax is above zero; otherwise DeductedDate
                                    // stays Common.DefaultDate.
                                    DateTime deductedDate = DateTime.Parse(value, culture, DateTimeStyles.NoCurrentDateDefault);
                                    if (ValidateDeductedDate(deductedDate))
                                    {
                                        if (inc.TaxDeducted > 0)
                                            inc.DeductedDate = deductedDate;
                                    }
                                    else
                                    {
                                        HasError = true;
                                        ErrorList.Add(CreateError(count, "Tax Deducted Date should be in financial year", (index1 + 1).ToString()));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    ErrorList.Add(CreateError(count, "Specify Tax Deducted Date(DD/MM/YYYY)", (index1 + 1).ToString()));
                                }
                            }
                            #endregion //Deducted Date

                            // A taxed row whose PAN was a placeholder, failed validation or hit a
                            // conflict is marked with the NoPAN non-deduction reason.
                            if (!isExistingPan && inc.TaxDeducted > 0)
                            {
                                inc.NonDedReason = (int)TDSNonDeductionReasons.NoPAN;
                            }
                            // Rows are added even when they have errors. Only the HasError check
                            // after the loop keeps them out of the database.
                            list.Add(inc);
                            // Writes errors in batches of 100 during the read and starts a new
                            // list, so a large bad file does not hold every error in memory.
                            // Errors left at the end are written after the loop.
                            if (HasError && ErrorList.Count >= 100)
                            {
                                _errorMsg = "Invalid data found..";
                                _status = "Creating error list for " + ErrorList.Count() + " records..";
                                GenerateErrorFile(Application.StartupPath + @"\Salary_Errors.xml", ErrorList);
                                worker.ReportProgress(1);
                                ErrorList = new List<ErrorList>();
                            }
                        }
                    }
                    // PAN warnings are handled before anything is imported. The warning list is
                    // written and opened, and the user chooses whether the file's PANs should go
                    // ahead.
                    if (HasWarningError)
                    {
                        _status = "Creating Warning Error List for " + WarningList.Count + "records..";
                        worker.ReportProgress(1);
                        GenerateErrorFile(Application.StartupPath + @"\Salary_Errors.xml", WarningList);
                        // The list is set to null after writing, so nothing after this point may
                        // use WarningList.
                        WarningList = null;
                        _status = "Creation of Warning Error List completed...";
                        worker.ReportProgress(1);
                        Process.Start(Application.StartupPath + @"\EmployeeErrorList.html");
                        DialogResult result1 = MessageBox.Show("Following Employee's have PAN difference when compared in existing master records and given import file." + "\n" + "Continuing with import will update the PAN in (from) import file to existing master records." + "\n\n" + "Click \"Yes\", to continue." + "\n\n" + "Click \"No\", to stop import.", "Bulk Import", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        // Choosing No leaves HasWarningError set. This skips the import block
                        // below, and the finally block asks for a PAN review. Any row errors are
                        // written first.
                        if (result1 == DialogResult.No)
                        {
                            if (HasError)
                            {
                                HasWarningError = false;
                                _errorMsg = "Invalid data found..";
                                _status = "Creating error list for " + ErrorList.Count() + " records..";
                                GenerateErrorFile(Application.StartupPath + @"\Salary_Errors.xml", ErrorList);
                                worker.ReportProgress(1);
                            }
                        }
                        else
                        {
                            // Choosing Yes clears the warning state, and the run continues to the
                            // error check and import below.
                            _errorMsg = "";
                            worker.ReportProgress(1);
                            HasWarningError = false;
                        }
                    }
                    // Reached only when reading finished without a structural stop and any PAN
                    // warnings were accepted. Error.txt is then written from the collected dates.
                    if (!HasForm16Error && !HasWarningError)
                    {
                        File.WriteAllText(Application.StartupPath + @"\Error.txt", sb.ToString());
                        // With any row error the remaining errors are written out and nothing is
                        // imported.
                        if (HasError)
                        {
                            _errorMsg = "Invalid data found..";
                            _status = "Creating error list for " + ErrorList.Count() + " records..";
                            GenerateErrorFile(Application.StartupPath + @"\Salary_Errors.xml", ErrorList);
                            worker.ReportProgress(1);
                        }
                        else // check duplicate PAN given in the file
                        {
                            // Duplicate PANs across the whole file are checked only once every row
                            // is valid. This replaces ErrorList with the result of
                            // ValidateDuplicatePAN.
                            ErrorList = this.ValidateDuplicatePAN(list);

                            if (ErrorList.Count > 0)
                            {
                                HasError = true;
                                _errorMsg = "Invalid data found..";
                                _status = "Creating error list for " + ErrorList.Count() + " records..";
                                GenerateErrorFile(Application.StartupPath + @"\Salary_Errors.xml", ErrorList);
                                worker.ReportProgress(1);
                            }
                            else
                            {
                                if (list.Count > 0)
                                {
                                    // Imports in batches of 1000. For 2500 records the progress
                                    // reads 1 - 1000, 1001 - 2000, then 2001 - 2500, and the loop
                                    // ends when Skip runs past the end.
                                    int j = 0;
                                    // For the first batch, Take(1000) followed by Skip(0) gives
                                    // the same first 1000 records as list.Skip(0).Take(1000).
                                    List<DeductionDetail> sublist = list.Take(1000).Skip(j + 0).ToList();
                                    while (sublist.Count > 0)
                                    {
                                        _status = "Importing " + RefNoCount + " - " + (RefNoCount - 1 + sublist.Count) + " records..";
                                        worker.ReportProgress(1);
                                        // Each batch goes to ImportForm24Deductions on its own. A
                                        // failed batch stops the loop, and batches sent before it
                                        // are not revisited here.
                                        if (ImportForm24Deductions(sublist))
                                        {
                                            _status = "Importing successful for " + (RefNoCount - 1 + sublist.Count) + " records..";
                                            worker.ReportProgress(1);
                                            RefNoCount = RefNoCount + sublist.Count();
                                            j = j + 1000;
                                            sublist = list.Skip(j).Take(1000).ToList();
                                        }
                                        else
                                        {
                                            HasError = true;
                                            _status = "Importing Failed..";
                                            worker.ReportProgress(1);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached when the file had only blank lines, or every row was
                                    // dropped by the branch lookup.
                                    MessageBox.Show("No records found to import.");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Also reached when a date field cannot be parsed or a database call throws.
                    // The run is then reported as having errors.
                    HasError = true;
                    MessageBox.Show(ex.Message.ToString());
                }
                finally
                {
                    // The reader may already be closed by the field-count or character checks.
                    // Disposing it again is allowed and does nothing more.
                    if (SR != null)
                        SR.Dispose();
                    // Final status depends on the flags in order: an unresolved PAN warning first,
                    // then a structural stop, then row or import errors. Each outcome reports
                    // progress with its own code.
                    if (!HasWarningError)
                    {
                        if (!HasForm16Error)
                        {
                            if (!HasError)
                            {
                                _errorMsg = string.Empty;
                                _status = "Data imported successfully";
                            }
                            else
                            {
                                _status = "Errors found during import..";
                                ErrorList = new List<ErrorList>();
                            }
                            // These two fields are reset only on the paths that finish the run,
                            // not when the user is sent back to review PANs.
                            dedserialNo = 0;
                            dedbranchID = 0;
                            worker.ReportProgress(4);
                        }
                        else
                        {
                            _status = "Invalid no of parameters found..";
                            worker.ReportProgress(5);
                        }
                    }
                    else
                    {
                        // Reached when the user declined the PAN warnings. No records were
                        // imported, and the file must be corrected and run again.
                        MessageBox.Show("Review the data and provide proper PAN." + "\n" + "After review, import again.", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        _status = "Review the data and provide proper PAN.";
                        worker.ReportProgress(1);
                    }
                }

            }
        }
    }
}
