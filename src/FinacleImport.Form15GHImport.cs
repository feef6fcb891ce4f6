/*
 * Reads one or more caret-separated text files named in a comma-separated path, validates every
 * basic-detail line and income-detail line of a Form 15G or Form 15H import field by field, and
 * writes the records out in batches only if no line produced an error. A first pass builds
 * Form15HBasic and Form15HIncome objects, adds one entry to errorList for each bad field and sets
 * HasError; the radio buttons choose the form type, which decides which basic columns exist.
 * Customer IDs gathered from the basic file are what the income file is checked against, so the
 * basic file has to come before the income file in path. With any error the error file is
 * generated and false returned; otherwise basic records take their section from matching income
 * rows, and a second pass over the same file names hands batches to BulkImportForm15GHBasic and
 * BulkImportForm15GHIncome, returning false at the first batch that fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Company;
using Jalsano.TDS.BusinessObjects.Employee;
using Jalsano.TDS.BusinessObjects.Client;
using Jalsano.TDS.BusinessObjects.Account;
using Jalsano.TDS.BusinessObjects.Form15GH;
using Jalsano.Framework;
using Finacle_Import;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        /// <summary>
        /// Returns true only when the validation pass records no error and every batch write
        /// reports success. It returns false after generating the error file, or as soon as a bulk
        /// write returns false. errorList is only appended to, so any entries the caller already
        /// put in it are passed to GenerateErrorFileF15GH along with the new ones.
        /// </summary>
        private bool ImportForm15GH(List<ErrorList> errorList, string path)
        {
            // HasError is the one flag both passes rely on: every rejected field sets it, nothing
            // clears it during validation, and it alone decides between the error file and the
            // import. Resetting it here keeps the result of an earlier run from blocking this one.
            HasError = false;
            // path holds full file names joined by commas. Each one is later matched by the part
            // after its last backslash, so a file name that itself contains a comma would be split
            // into two entries.
            string[] CSVFilenames = path.Split(',');
            // Split with StringSplitOptions.None keeps empty fields, so every caret counts: "A^^B"
            // gives three fields, the middle one empty. This keeps each value at its fixed column
            // position even when an optional field is blank.
            string[] delimiter = { "^" };
            // en-GB reads numeric dates day first, so a validated "03/04/..." string is parsed as
            // the third of April, not March the fourth. This provider is used for every
            // DateTime.Parse below.
            IFormatProvider provider = new System.Globalization.CultureInfo("en-GB", true);
            // Both lists collect objects from every matching file in path, including lines that
            // had errors. They are written only when HasError stays false, so a half-filled object
            // never reaches the import.
            List<Form15HBasic> Form15HBasicList = new List<Form15HBasic>();
            List<Form15HIncome> Form15HIncomeList = new List<Form15HIncome>();

            // These three lookups are created outside the file loop, so duplicates are caught
            // across all files in path, not only within one file. Each maps a value to the 1-based
            // line of its first occurrence; only the keys are read below.
            Dictionary<string, int> TorreliaUinDbl = new Dictionary<string, int>();
            // CustomerIdDbl links the two file kinds: the basic pass adds each customer ID,
            // silently allowing repeats, and the income pass rejects any customer ID not found
            // here.
            Dictionary<string, int> CustomerIdDbl = new Dictionary<string, int>();
            // Unlike the other two lookups, the PAN keys ignore case, so "ab..." on one line and
            // "AB..." on another count as the same PAN.
            Dictionary<string, int> PanDbl = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            // Loaded once, before any line is read. Only its values are searched,
            // case-insensitively, for each PAN, so a PAN already stored rejects the line.
            Dictionary<string, string> CaliberPAN = new DB().GetAllPan();
            // The radio buttons decide more than FormTypeGH. rdbF15G adds the PAN status and
            // residential status columns; rdbF15H adds the date of birth column and the check on
            // the fourth character of the PAN. The same file read under the other choice is
            // therefore split into different fields.
            if (rdbF15G.Checked)
                FormTypeGH = Form15GHState.Form15G;
            else
                FormTypeGH = Form15GHState.Form15H;

            // Holds UINs already stored for the selected form type only, so a UIN stored under the
            // other type does not count as a clash here. The values are searched with
            // ContainsValue, which scans every entry for each line.
            Dictionary<string, string> AllUINListForGivenForm15GH = new DB().GetPanUin(FormTypeGH);
            


                // First pass: validation only. Files are taken in path order, and a file whose
                // name matches neither pattern is read by neither block.
                for (int intLoopCounter = 0; intLoopCounter < CSVFilenames.Length; intLoopCounter++)
                {
                    // Exact, case-sensitive match on the name after the last backslash; with no
                    // backslash, LastIndexOf gives -1 and the whole string is compared. Either
                    // basic name is accepted whichever form type is selected, because the column
                    // layout comes from the radio buttons, not from the name.
                    if (CSVFilenames[intLoopCounter].Substring(CSVFilenames[intLoopCounter].LastIndexOf("\\") + 1) == "form15G.txt"
                        || CSVFilenames[intLoopCounter].Substring(CSVFilenames[intLoopCounter].LastIndexOf("\\") + 1) == "form15H.txt")
                    {
                        // _status is set before each ReportProgress call, so the new text is in
                        // place when progress is reported.
                        _status = string.Format("Validating Basic Detail has been initiated");
                        worker.ReportProgress(1);
                        // Every line, including the first, is treated as a record, because no
                        // header line is skipped. Error line numbers are i + 1, counted from 1
                        // within this file.
                        string[] lines = File.ReadAllLines(CSVFilenames[intLoopCounter]);

                        #region Loading Basic Details

                        for (int i = 0; i < lines.Length; i++)
                        {
                            if ((i + 1) % batchCount15GH == 0)
                            {
                                _status = string.Format("Validating Basic Detail record " + (i + 1) + " of " + lines.Length.ToString());
                                worker.ReportProgress(1);
                            }

                            // A fresh object for each line, filled with empty strings, zeros and
                            // DefaultDate, so any field whose check fails keeps a known value.
                            // BranchCode, BranchID, AssessmentYear and TDSSection are not set
                            // here; the branch step, the financial year step and the step after
                            // validation set them.
                            Form15HBasic objForm15HBasic = new Form15HBasic();

                            objForm15HBasic.CustomerID = string.Empty;
                            objForm15HBasic.AssesseeName = string.Empty;
                            objForm15HBasic.AssesseePAN = string.Empty;
                            objForm15HBasic.AssesseeDOB = Jalsano.Framework.Common.DefaultDate;
                            objForm15HBasic.Status = 0;
                            objForm15HBasic.ResStatus = string.Empty;
                            objForm15HBasic.FlatDoorNo = string.Empty;
                            objForm15HBasic.PremisesName = string.Empty;
                            objForm15HBasic.RoadOrStreet = string.Empty;
                            objForm15HBasic.LocalityOrArea = string.Empty;
                            objForm15HBasic.CityOrTownOrDistrict = string.Empty;
                            objForm15HBasic.StateCode = 0;
                            objForm15HBasic.PinCode = string.Empty;
                            objForm15HBasic.EmailID = string.Empty;
                            objForm15HBasic.MobileNo = string.Empty;
                            objForm15HBasic.TaxAssessedFlag = string.Empty;
                            objForm15HBasic.LatestAsstYR = 0;
                            objForm15HBasic.EstimatedINC = 0;
                            objForm15HBasic.EstimatedTotalIncPY = 0;
                            objForm15HBasic.TotalNoOfForm15H = 0;
                            objForm15HBasic.AggregateAMTForm15H = 0;
                            objForm15HBasic.UniqueIDNumber = string.Empty;
                            objForm15HBasic.DeclarationDate = Jalsano.Framework.Common.DefaultDate;
                            objForm15HBasic.AmtToIncPaid = 0;
                            objForm15HBasic.DateIncPaid = Jalsano.Framework.Common.DefaultDate;
                            objForm15HBasic.Forn15GH = string.Empty;
                            objForm15HBasic.STDCode = string.Empty;
                            objForm15HBasic.PhoneNo = string.Empty;

                            // values[j] is read with no bounds check, so each line must carry the
                            // full field count for the selected form type: 28 fields for Form 15G
                            // and 27 for Form 15H.
                            string[] values = lines[i].Split(delimiter, StringSplitOptions.None);

                            // The loop body walks the fields itself, advancing j at the start of
                            // each region after the first, and j + 1 is the 1-based column
                            // reported in each error. With the expected field count, j ends on the
                            // last field and the loop's own increment takes it past the end, so
                            // the body runs once per line.
                            for (int j = 0; j < values.Length; j++)
                            {
                                #region Branch Validation
                                // Column 1. The code must parse as an int but is kept and compared
                                // as text, so "0101" passes TryParse yet matches only a branch
                                // whose Code is exactly "0101", not "101".
                                string BranchCode = values[j].Trim();

                                if (!string.IsNullOrEmpty(BranchCode))
                                {
                                    int branchCode;

                                    if (!int.TryParse(BranchCode, out branchCode))
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i+1,"Basic",(j+1).ToString(), 
                                            "Specify valid Branch Code."));
                                    }
                                    else
                                    {
                                        // The branch lookup is an exact, case-sensitive string
                                        // comparison against the branches list. The same search
                                        // runs again in the else branch to get the ID.
                                        int cntBranchExist = branches.FindIndex(bh => bh.Code == BranchCode);

                                        if (cntBranchExist == -1)
                                        {
                                            HasError = true;

                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Branch Code (" + BranchCode + ") doesn't exist"));
                                        }
                                        else
                                        {
                                            int BranchId = branches[branches.FindIndex(bh => bh.Code == BranchCode)].ID;
                                            objForm15HBasic.BranchCode = BranchCode;
                                            objForm15HBasic.BranchID = BranchId;
                                        }
                                        
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                        "Specify Branch Code."));
                                }

                                #endregion

                                #region TORRELIA_UIN Validation
                                // Column 2. Every later region begins with j++ like this one, so
                                // removing or reordering a region shifts every column after it.
                                j++;
                                string TORRELIA_UIN = values[j].Trim();

                                if (TORRELIA_UIN.Length > 0)
                                {
                                    bool ValidUIN;
                                    // ValidateUIN receives the BranchID set by the branch step;
                                    // when the branch was rejected, it receives whatever BranchID
                                    // the new object already holds. Its returned string becomes
                                    // the error text when ValidUIN is false.
                                    string strTORRELIA_UIN = ValidateUIN(TORRELIA_UIN, objForm15HBasic.BranchID, out ValidUIN);
                                    
                                    if (ValidUIN)
                                    {
                                        // TorreliaUinDbl catches a repeat within the files being
                                        // imported. It stores the 1-based line number of the first
                                        // occurrence.
                                        if (TorreliaUinDbl.ContainsKey(TORRELIA_UIN))
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1,"Basic",(j+1).ToString(), 
                                                "Given UIN is already assinged in Basic Detail"));
                                        }                                        
                                        else
                                        {
                                            // The UIN is recorded before the database check. A UIN
                                            // rejected as already stored therefore still blocks
                                            // the same UIN on a later line, and that later line
                                            // gets the in-file duplicate message instead.
                                            TorreliaUinDbl.Add(TORRELIA_UIN, i + 1);

                                            #region Account Number validation
                                            // A UIN already stored for this form type rejects the
                                            // line; otherwise the UIN is kept. The comparison is
                                            // exact, so a stored UIN that differs only in case is
                                            // not caught here.
                                            if (AllUINListForGivenForm15GH.ContainsValue(TORRELIA_UIN))
                                            {
                                                HasError = true;
                                                errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "UniqueID Number(" + TORRELIA_UIN + ") Already exist in Basic Detail"));
                                            }
                                            else
                                            {
                                                objForm15HBasic.UniqueIDNumber = TORRELIA_UIN;
                                            }

                                            #endregion
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                            strTORRELIA_UIN));
                                    }

                                    
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                        "Specify UniqueIDNumber"));
                                }
                                #endregion

                                #region Customer ID Validation

                                j++;
                                // Column 3. A customer ID may repeat across basic lines without
                                // error; only the first line number is kept. Any ID recorded here
                                // admits income rows in the income pass.
                                string TORRELIA_Customer_ID = values[j].Trim();

                                if (TORRELIA_Customer_ID.Length > 0)
                                {
                                    objForm15HBasic.CustomerID = TORRELIA_Customer_ID;

                                    #region Account Number validation

                                    if (!CustomerIdDbl.ContainsKey(TORRELIA_Customer_ID))
                                    {
                                        CustomerIdDbl.Add(TORRELIA_Customer_ID, i + 1);
                                        
                                    }
                                    #endregion
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                        "Specify Customer ID"));
                                }
                                #endregion

                                #region Name Validation
                                j++;

                                // Column 4. The name must pass ValidateAlphaNumeric and be at most
                                // 75 characters after trimming, so 75 characters are accepted and
                                // 76 are rejected.
                                string TORRELIA_Name = values[j].Trim();

                                if (TORRELIA_Name.Trim().Length > 0)
                                {
                                    if (ValidateAlphaNumeric(TORRELIA_Name))
                                    {
                                        if (TORRELIA_Name.Trim().Length > 75)
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                                "Customer Name should be less than 75 characters"));
                                        }
                                        else
                                        {
                                            objForm15HBasic.AssesseeName = TORRELIA_Name.Trim();
                                        }
                                        
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                            "Specify Valid Customer Name"));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                        "Specify Customer Name"));
                                }

                                #endregion

                                #region PAN validation
                                j++;

                                // Column 5. ValidatePAN returns an empty string when the PAN
                                // passes. Any other result sends the line to "PAN is invalid" with
                                // no further checks.
                                string TORRELIA_Pan = values[j].Trim();

                                if (TORRELIA_Pan.Trim().Length == 0)
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                        "Specify PAN."));

                                }
                                else
                                {
                                    string PanVal = ValidatePAN(TORRELIA_Pan);

                                    if (PanVal.Length == 0)
                                    {
                                        // Form 15G accepts any PAN that passes ValidatePAN. Form
                                        // 15H, in the else branch, also requires the fourth
                                        // character to be "P".
                                        if (rdbF15G.Checked)
                                        {
                                            // The match ignores case; panList keeps the stored
                                            // spellings.
                                            string[] panList = CaliberPAN.Where(q => q.Value.ToUpper() == TORRELIA_Pan.ToUpper()).Select(q => q.Value).ToArray();

                                            if (panList.Count() != 0)
                                            {
                                                if (panList.Contains(TORRELIA_Pan, StringComparer.OrdinalIgnoreCase))
                                                {
                                                    HasError = true;
                                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specified customer detail is already present"));
                                                }
                                            }
                                            else
                                            {
                                                // PanDbl catches the same PAN on two lines of the
                                                // import, in any case.
                                                if (!PanDbl.ContainsKey(TORRELIA_Pan))
                                                {
                                                    // The PAN is stored trimmed and upper-case. When the
                                                    // PAN is rejected, AssesseePAN stays empty, and the
                                                    // PAN status step below relies on that.
                                                    PanDbl.Add(TORRELIA_Pan, i + 1);
                                                    objForm15HBasic.AssesseePAN = TORRELIA_Pan.Trim().ToUpper();
                                                }
                                                else
                                                {
                                                    HasError = true;
                                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                                        "Specified Customer Detail is already present in import file in another line"));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Substring(3, 1) is the fourth character. When it is
                                            // "P" the checks go on exactly as for Form 15G; any
                                            // other character rejects the line as not an
                                            // individual's PAN.
                                            if (TORRELIA_Pan.Trim().ToUpper().Substring(3, 1) == "P")
                                            {
                                                
                                                string[] panList = CaliberPAN.Where(q => q.Value.ToUpper() == TORRELIA_Pan.ToUpper()).Select(q => q.Value).ToArray();

                                                if (panList.Count() != 0)
                                                {
                                                    if (panList.Contains(TORRELIA_Pan, StringComparer.OrdinalIgnoreCase))
                                                    {
                                                        HasError = true;
                                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specified customer detail is already present"));
                                                    }
                                                }
                                                else
                                                {
                                                    if (!PanDbl.ContainsKey(TORRELIA_Pan))
                                                    {
                                                        PanDbl.Add(TORRELIA_Pan, i + 1);
                                                        objForm15HBasic.AssesseePAN = TORRELIA_Pan.Trim().ToUpper();
                                                    }
                                                    else
                                                    {
                                                        HasError = true;
                                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                                            "Specified Customer Detail is already present in import file in another line"));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                HasError = true;
                                                errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                                    "PAN should be of Individual."));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),                                            
                                            "PAN is invalid"));
                                    }
                                }
                                #endregion

                                #region DOB validation
                                // Form 15H only: column 6 is the date of birth. ValidateDOB
                                // returns the text to parse when validDOB is true, and the error
                                // message when it is false.
                                if (rdbF15H.Checked)
                                {
                                    j++;
                                    bool validDOB;
                                    string TORRELIA_DOB = values[j].Trim();
                                    if (TORRELIA_DOB.Trim().Length > 0)
                                    {
                                        string strDOB = ValidateDOB(TORRELIA_DOB, out validDOB);

                                        if (validDOB)
                                        {
                                            objForm15HBasic.AssesseeDOB = DateTime.Parse(strDOB, provider,
                                            System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), strDOB));
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify Date Of Birth"));
                                    }
                                }
  

                                #endregion

                                #region Status Of PAN validation
                                // Form 15G only: column 6 is the PAN status. It is required, but
                                // ValidatePANStatus runs only when the PAN step stored a PAN. A
                                // line whose PAN was rejected gets no status error here, because
                                // the PAN error already marks it.
                                if (rdbF15G.Checked)
                                {
                                    j++;
                                    bool validPANStatus;
                                    string TORRELIA_ResStatus = values[j].Trim();
                                    string TORRELIA_PAN = objForm15HBasic.AssesseePAN;


                                    if (TORRELIA_ResStatus.Trim().Length == 0)
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify PAN Status"));
                                    }
                                    else
                                    {
                                        if (objForm15HBasic.AssesseePAN != "")
                                        {
                                            string PANStatus = ValidatePANStatus(TORRELIA_PAN, TORRELIA_ResStatus, out validPANStatus);

                                            if (validPANStatus)
                                            {
                                                objForm15HBasic.Status = Convert.ToInt32(PANStatus);
                                            }
                                            else
                                            {
                                                HasError = true;
                                                errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), PANStatus));
                                            }

                                        }
                                    }
                                }
                                #endregion

                                #region FinYear validation
                                // Column 7 for both forms. The expected text is the first four
                                // characters of selectedFinYear, a hyphen, and selectedFinYear
                                // plus one. A four-digit year Y gives Y, a hyphen, then Y + 1
                                // written in full, so a two-digit second year is rejected.
                                j++;
                                string TORRELIA_Fin_Year = values[j].Trim();
                                string CurrentYear = selectedFinYear.ToString().Substring(0, 4);
                                string YYYYNext = selectedFinYear.ToString();
                                YYYYNext = Convert.ToString(Convert.ToInt32(YYYYNext) + 1);
                                string Financial_Year = CurrentYear + "-" + YYYYNext;
                                if (TORRELIA_Fin_Year.Trim().Length > 0)
                                {
                                    if (TORRELIA_Fin_Year != Financial_Year)
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify Valid Financial Year"));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify Valid Financial Year"));
                                }
                                // The text is stored even when it was rejected. A rejected line
                                // sets HasError, so nothing from this run is imported.
                                objForm15HBasic.AssessmentYear = TORRELIA_Fin_Year;

                                #endregion

                                #region RES Status validation
                                // Form 15G only: after the financial year comes the residential
                                // status, which must be exactly RES, NRI or NOR in capitals; "res"
                                // is rejected.
                                if (rdbF15G.Checked)
                                {
                                    j++;
                                    string TORRELIA_ResidStatus = values[j].Trim();

                                    if (TORRELIA_ResidStatus.Trim().Length > 0)
                                    {
                                        if (TORRELIA_ResidStatus == "RES"
                                        || TORRELIA_ResidStatus == "NRI"
                                        || TORRELIA_ResidStatus == "NOR")
                                        {
                                            objForm15HBasic.ResStatus = TORRELIA_ResidStatus;
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify Valid Residential Status"));
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify Valid Residential Status"));
                                    }
                                }
                                #endregion

                                #region Flat/DoorNo validation
                                // From here on, Form 15G columns sit one higher than Form 15H
                                // columns: the flat or door number is column 9 for 15G and column
                                // 8 for 15H. This field is required.
                                j++;
                                string TORRELIA_Add1 = values[j].Trim();

                                if (TORRELIA_Add1.Trim().Length > 0)
                                {
                                    if (ValidateLength(TORRELIA_Add1, "ADDRESS"))
                                    {
                                        if (ValidateAlphaNumeric(TORRELIA_Add1))
                                        {
                                            objForm15HBasic.FlatDoorNo = TORRELIA_Add1.Trim();
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                                "Specify Valid Flat/DoorNo."));
                                        }
                                    }
                                    else
                                    {
                                        // A value that ValidateLength rejects is not an error: its
                                        // first 25 characters are kept, trimmed, and the
                                        // alphanumeric check is skipped. The premises, road,
                                        // locality and city steps follow the same rule.
                                        objForm15HBasic.FlatDoorNo = TORRELIA_Add1.Trim().Substring(0,25).Trim();
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify Valid Flat/DoorNo."));
                                }
                                #endregion

                                #region Premises Name validation
                                j++;
                                string TORRELIA_Add2 = values[j].Trim();

                                if (TORRELIA_Add2.Trim().Length > 0)
                                {
                                    if (ValidateLength(TORRELIA_Add2, "ADDRESS"))
                                    {
                                        if (ValidateAlphaNumeric(TORRELIA_Add2))
                                        {
                                            objForm15HBasic.PremisesName = TORRELIA_Add2.Trim();
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify Valid Premises Name"));
                                        }
                                    }
                                    else
                                    {
                                        objForm15HBasic.PremisesName = TORRELIA_Add2.Trim().Substring(0, 25).Trim();
                                    }
                                }
                                else
                                {
                                    // The premises name is optional: a blank value stays empty
                                    // with no error, unlike the flat number, locality and city.
                                    objForm15HBasic.PremisesName = string.Empty;
                                }
                                #endregion

                                #region Road Or Street validation
                                j++;
                                string TORRELIA_Add3 = values[j].Trim();

                                if (TORRELIA_Add3.Trim().Length > 0)
                                {
                                    if (ValidateLength(TORRELIA_Add3, "ADDRESS"))
                                    {
                                        if (ValidateAlphaNumeric(TORRELIA_Add3))
                                        {
                                            objForm15HBasic.RoadOrStreet = TORRELIA_Add3.Trim();
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify Valid Road Or Street"));
                                        }
                                    }
                                    else
                                    {
                                        objForm15HBasic.RoadOrStreet = TORRELIA_Add3.Trim().Substring(0, 25).Trim();
                                    }
                                }
                                else
                                {
                                    // Road or street is optional in the same way as the premises
                                    // name.
                                    objForm15HBasic.RoadOrStreet = string.Empty;
                                }
                                #endregion

                                #region Locality/Area validation
                                j++;
                                string TORRELIA_Add4 = values[j].Trim();

                                if (TORRELIA_Add4.Trim().Length > 0)
                                {
                                    if (ValidateLength(TORRELIA_Add4, "ADDRESS"))
                                    {
                                        if (ValidateAlphaNumeric(TORRELIA_Add4))
                                        {
                                            objForm15HBasic.LocalityOrArea = TORRELIA_Add4.Trim();
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                                "Specify Valid Locality Or Area"));
                                        }
                                    }
                                    else
                                    {
                                        objForm15HBasic.LocalityOrArea = TORRELIA_Add4.Trim().Substring(0, 25).Trim();
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                        "Specify Locality Or Area"));
                                }
                                #endregion

                                #region City validation
                                j++;
                                string TORRELIA_Add5 = values[j].Trim();

                                // City is required but, unlike the other address fields, it is not
                                // passed to ValidateAlphaNumeric.
                                if (TORRELIA_Add5.Trim().Length > 0)
                                {
                                    if (ValidateLength(TORRELIA_Add5, "ADDRESS"))
                                    {
                                        objForm15HBasic.CityOrTownOrDistrict = TORRELIA_Add5.Trim();
                                    }
                                    else
                                    {
                                        objForm15HBasic.CityOrTownOrDistrict = TORRELIA_Add5.Trim().Substring(0, 25).Trim();
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify City"));
                                }
                                #endregion

                                #region StateCode validation
                                j++;
                                string TORRELIA_Add6 = values[j].Trim();

                                if (TORRELIA_Add6.Trim().Length > 0)
                                {
                                    Int32 StateCode;
                                    // The state code must parse as an int and then pass
                                    // ValidateStateCode before it is stored.
                                    if (!int.TryParse(TORRELIA_Add6,out StateCode))
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                            "Specify State Code should be 2 Digits"));
                                    }
                                    else
                                    {
                                        if (ValidateStateCode(StateCode))
                                        {
                                            objForm15HBasic.StateCode = StateCode;
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                                "Specify Valid State Code"));
                                        }
                                    }
                                    
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), "Specify State Code"));
                                }
                                #endregion

                                #region Pin Code validation
                                j++;
                                // Spaces inside the PIN are removed before any check, so "400 001"
                                // becomes "400001".
                                string TORRELIA_Add7 = values[j].Trim().Replace(" ", string.Empty);

                                if (TORRELIA_Add7.Length > 0)
                                {
                                    int PinCode;
                                    // A PIN that does not parse as an int is dropped silently, as
                                    // is a blank one. Only a numeric PIN can raise an error: when
                                    // ValidateLength rejects it or when it is 110000 or less. An
                                    // accepted PIN longer than six characters keeps only its first
                                    // six.
                                    if (int.TryParse(TORRELIA_Add7,out PinCode))
                                    {
                                        if (ValidateLength(TORRELIA_Add7, "Pincode") && PinCode > 110000)
                                        {
                                            if (TORRELIA_Add7.Trim().Length > 6)
                                                objForm15HBasic.PinCode = TORRELIA_Add7.Substring(0, 6);
                                            else
                                                objForm15HBasic.PinCode = TORRELIA_Add7;
                                            
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                            "PIN Code should be of 6 characters long and should not be below 110001"));
                                        }
                                    }
                                    else
                                    {
                                        objForm15HBasic.PinCode = string.Empty;
                                    }
             
                                }
                                else
                                {
                                    objForm15HBasic.PinCode = string.Empty;
                                    
                                }
                                #endregion

                                #region EmailID validation
                                j++;
                                string TORRELIA_EmailID = values[j].Trim();

                                // Email is optional. ValidateEmailID returns an empty string for a
                                // valid address, but a non-empty result raises no error here: the
                                // text is still stored upper-case, cut to its first 75 characters
                                // when longer.
                                if (TORRELIA_EmailID.Trim().Length > 0)
                                {
                                    string ValidEmail = ValidateEmailID(TORRELIA_EmailID);
                                    if (ValidEmail.Length == 0)
                                    {
                                        objForm15HBasic.EmailID = TORRELIA_EmailID.Trim().ToUpper();
                                    }
                                    else
                                    {
                                        if (TORRELIA_EmailID.Trim().Length > 75)
                                            objForm15HBasic.EmailID = TORRELIA_EmailID.Trim().ToUpper().Substring(0, 75);
                                        else
                                            objForm15HBasic.EmailID = TORRELIA_EmailID.Trim().ToUpper();
                                    }
                                }
                                else
                                {
                                    objForm15HBasic.EmailID = string.Empty;
                                }
                                #endregion

                                #region STD Code validation
                                j++;
                                string TORRELIA_STDCode = values[j].Trim();

                                // The STD code never raises an error. It is kept only when it
                                // parses as an int, does not start with "0", and is 2 to 4
                                // characters long, so "22" is kept while "022" and "12345" are
                                // stored empty.
                                if (TORRELIA_STDCode.Trim().Length > 0)
                                {
                                    int STDCode;
                                    if (int.TryParse(TORRELIA_STDCode,out STDCode))
                                    {
                                        if (TORRELIA_STDCode.Substring(0,1) != "0")
                                        {
                                            if (TORRELIA_STDCode.Trim().Length == 2 || TORRELIA_STDCode.Trim().Length == 3 || TORRELIA_STDCode.Trim().Length == 4)
                                            {
                                                objForm15HBasic.STDCode = TORRELIA_STDCode;
                                            }
                                            else
                                            {
                                                objForm15HBasic.STDCode = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            objForm15HBasic.STDCode = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        objForm15HBasic.STDCode = string.Empty;
                                    }
                                }
                                else
                                {
                                    objForm15HBasic.STDCode = string.Empty;
                                }
                                #endregion

                                #region Phone No validation
                                j++;
                                string TORRELIA_PhoneNo = values[j].Trim();
                                // The phone number is kept only when the STD code and the phone
                                // number together are 10 characters. For example, "22" plus
                                // "12345678" gives 10. An STD code blanked above counts as empty.
                                int TelephoneLength = objForm15HBasic.STDCode.Length + TORRELIA_PhoneNo.Trim().Length;

                                // Like the STD code, the phone number never raises an error; a
                                // value that does not parse as a long is also stored empty.
                                if (TORRELIA_PhoneNo.Trim().Length > 0)
                                {
                                    long PhoneNo = 0;
                                    if (long.TryParse(TORRELIA_PhoneNo, out PhoneNo))
                                    {
                                        if (TelephoneLength == 10)
                                        {
                                            objForm15HBasic.PhoneNo = TORRELIA_PhoneNo;
                                        }
                                        else
                                        {
                                            objForm15HBasic.PhoneNo = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        objForm15HBasic.PhoneNo = string.Empty;
                                    }
                                }
                                else
                                {
                                    objForm15HBasic.PhoneNo = string.Empty;
                                }
                                #endregion

                                #region Mobile No validation
                                j++;
                                string TORRELIA_Mobile_No = values[j].Trim();

                                // The mobile number is required and is checked in this order:
                                // first digit not "0", parses as a long, at least 10 characters.
                                // When ValidateLength then rejects it, the first 10 characters are
                                // kept instead of raising an error.
                                if (TORRELIA_Mobile_No.Length > 0)
                                {
                                    if (TORRELIA_Mobile_No.Substring(0, 1) != "0")
                                    {
                                        long MobileNo;
                                        if (long.TryParse(TORRELIA_Mobile_No, out MobileNo))
                                        {
                                            if (TORRELIA_Mobile_No.Trim().Length < 10)
                                            {
                                                HasError = true;
                                                errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                                    "Specify Mobile No. should be at least 10 Digits"));
                                            }
                                            else
                                            {
                                                if (ValidateLength(TORRELIA_Mobile_No, "MobileNo"))
                                                {
                                                    objForm15HBasic.MobileNo = TORRELIA_Mobile_No;
                                                }
                                                else
                                                {
                                                    objForm15HBasic.MobileNo = TORRELIA_Mobile_No.Trim().Substring(0, 10);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                                "Specified Mobile No. is not correct"));
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                            "First Digit of Mobile No. should not be Zero"));
                                    }

                                    
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                        "Specify Mobile No."));
                                }
                                #endregion

                                #region Tax Assessed Flag validation
                                j++;
                                string TORRELIA_Asst_Status = values[j].Trim();
                                if (TORRELIA_Asst_Status.Trim().Length > 0)
                                {
                                    // The tax assessed flag is required and must be exactly "Y" or
                                    // "N", case-sensitive. Its value decides how the next column
                                    // is read.
                                    if (TORRELIA_Asst_Status == "Y"
                                        || TORRELIA_Asst_Status == "N")
                                    {
                                        objForm15HBasic.TaxAssessedFlag = TORRELIA_Asst_Status;
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                            "Specify TAX Assessed Flag."));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                        "Specify TAX Assessed Flag."));
                                }
                                #endregion

                                #region Latest Assesssed Year validation
                                j++;
                                string TORRELIA_Asst_Year = values[j].Trim();
                                // The latest assessed year depends on the flag. With "Y" it is
                                // required and must pass ValidateFinYear, whose returned string
                                // becomes LatestAsstYR on success or the error text on failure.
                                // With any other flag, a non-blank year is an error and a blank
                                // one stores 0.
                                if (TORRELIA_Asst_Year.Length > 0)
                                {
                                    if (TORRELIA_Asst_Status == "Y")
                                    {
                                        bool valfinYear;
                                        string strLatestAsstYear = ValidateFinYear(TORRELIA_Asst_Year, out valfinYear);
                                        if (valfinYear)
                                        {
                                            objForm15HBasic.LatestAsstYR = Convert.ToInt32(strLatestAsstYear);
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                                strLatestAsstYear));
                                        }
                                        
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                            "Specify TAX Assessed Flag."));
                                    }
                                }
                                else
                                {
                                    if (TORRELIA_Asst_Status == "Y")
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                            "Specify Latest Assessed Year."));
                                    }
                                    else
                                    {
                                        objForm15HBasic.LatestAsstYR = 0;
                                    }
                                }
                                #endregion

                                #region EstimatedIncomeCurrentFY validation
                                j++;

                                string TORRELIA_Est_Income = values[j].Trim();

                                // Estimated income must parse as an int, so a value above
                                // 2147483647 fails with the "Specify valid" message rather than
                                // the length message. It must then pass the "Amount" rule of
                                // ValidateLength.
                                if (TORRELIA_Est_Income.Length > 0)
                                {
                                    int EstimatedIncome;
                                    if (int.TryParse(TORRELIA_Est_Income, out EstimatedIncome))
                                    {
                                        if (ValidateLength(TORRELIA_Est_Income, "Amount"))
                                        {
                                            objForm15HBasic.EstimatedINC = EstimatedIncome;
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                                "Estimated Income should be of 9 Digits and not be Zero."));
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                            "Specify valid Estimated Income."));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                        "Specify Estimated Income."));
                                }
                                #endregion

                                #region EstimatedTotalIncPY validation
                                j++;

                                // The previous year's total is parsed as an int and checked with
                                // the same "Amount" rule as the estimated income.
                                string TORRELIA_Est_Tot_Inc_PY = values[j].Trim();

                                if (TORRELIA_Est_Income.Length > 0)
                                {
                                    int EstimatedIncomePY;
                                    if (int.TryParse(TORRELIA_Est_Tot_Inc_PY, out EstimatedIncomePY))
                                    {
                                        if (ValidateLength(TORRELIA_Est_Tot_Inc_PY, "Amount"))
                                        {
                                            objForm15HBasic.EstimatedTotalIncPY = EstimatedIncomePY;
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                                "Estimated Total Income Previous Year should be of 9 Digits and not be Zero."));
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                            "Specify valid Estimated Total Income Previous Year."));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                        "Specify Estimated Total Income Previous Year."));
                                }
                                #endregion

                                #region TotalNoOfForm15H validation
                                j++;
                                // Number of forms: a value that does not parse as an int is stored
                                // as 0 with no error, while a numeric value must pass the "Forms"
                                // rule of ValidateLength.
                                string TORRELIA_Tot_Asst = values[j].Trim();

                                if (TORRELIA_Est_Income.Length > 0)
                                {
                                    int TotalAsst;
                                    if (int.TryParse(TORRELIA_Tot_Asst, out TotalAsst))
                                    {
                                        if (ValidateLength(TORRELIA_Tot_Asst, "Forms"))
                                        {
                                            objForm15HBasic.TotalNoOfForm15H = TotalAsst;
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                                "Estimated Total Income Previous Year should be of 9 Digits."));
                                        }
                                    }
                                    else
                                    {
                                        objForm15HBasic.TotalNoOfForm15H = 0;
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                        "Specify Estimated Total Income Previous Year."));
                                }
                                #endregion

                                #region AggregateAMTForm15H validation
                                j++;
                                string TORRELIA_Agg_Amt = values[j].Trim();
                                // The aggregate amount is read only when the number-of-forms text
                                // is neither empty nor exactly "0". The test is on the text, so
                                // "00" counts as given. Otherwise the aggregate column is skipped
                                // and 0 is stored.
                                if (TORRELIA_Tot_Asst != "" && TORRELIA_Tot_Asst != "0")
                                {
                                    if (TORRELIA_Est_Income.Length > 0)
                                    {
                                        int TotalAmt;
                                        if (int.TryParse(TORRELIA_Agg_Amt, out TotalAmt))
                                        {
                                            // The aggregate uses the "Amount1" rule of
                                            // ValidateLength, not the "Amount" rule used for the
                                            // other sums.
                                            if (ValidateLength(TORRELIA_Agg_Amt, "Amount1"))
                                            {
                                                objForm15HBasic.AggregateAMTForm15H = TotalAmt;
                                            }
                                            else
                                            {
                                                HasError = true;
                                                errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                                    "Estimated Total Income Previous Year should be of 9 Digits."));
                                            }
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                                "Specify valid Estimated Total Income Previous Year."));
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                            "Specify Estimated Total Income Previous Year."));
                                    }
                                }
                                else
                                {
                                    objForm15HBasic.AggregateAMTForm15H = 0;
                                }
                                #endregion

                                #region DeclarationDate validation
                                j++;

                                // The declaration date is required. ValidateDateFormat returns
                                // text that is parsed with the en-GB provider when valid and used
                                // as the error message when not; the same helper handles the date
                                // income was paid.
                                string TORRELIA_Declaration_Date = values[j].Trim();

                                if (TORRELIA_Declaration_Date.Trim().Length > 0)
                                {
                                    bool validDate;
                                    string strDeclarationDate = ValidateDateFormat(TORRELIA_Declaration_Date,
                                        out validDate);
                                    if (validDate)
                                    {
                                        objForm15HBasic.DeclarationDate = DateTime.Parse(strDeclarationDate, provider,
                                           System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), strDeclarationDate));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                        "Specify Declaration Date"));
                                }
                                
                                #endregion

                                #region AmtToIncPaid validation
                                j++;

                                string TORRELIA_Amt_to_Inc_Paid = values[j].Trim();

                                if (TORRELIA_Est_Income.Length > 0)
                                {
                                    int AmountToIncomePaid;
                                    // Amount of income paid: parsed as an int and checked with the
                                    // "Amount" rule, like the estimated income.
                                    if (int.TryParse(TORRELIA_Amt_to_Inc_Paid, out AmountToIncomePaid))
                                    {
                                        if (ValidateLength(TORRELIA_Amt_to_Inc_Paid, "Amount"))
                                        {
                                            objForm15HBasic.AmtToIncPaid = AmountToIncomePaid;
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                                "Amount of Income Paid should be of 9 Digits and not be Zero."));
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), 
                                            "Specify valid Amount of Income Paid."));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                        "Specify Amount of Income Paid."));
                                }
                                #endregion

                                #region DateIncPaid validation
                                j++;

                                // The last column of a basic line. The date income was paid is
                                // required and goes through ValidateDateFormat and the en-GB parse
                                // in the same way as the declaration date.
                                string TORRELIA_Date_Inc_Paid = values[j].Trim();
                                if (TORRELIA_Date_Inc_Paid.Trim().Length > 0)
                                {
                                    bool validIncPaidDate;
                                    string strIncPaidDate = ValidateDateFormat(TORRELIA_Date_Inc_Paid,
                                        out validIncPaidDate);

                                    if (validIncPaidDate)
                                    {
                                        objForm15HBasic.DateIncPaid = DateTime.Parse(strIncPaidDate, provider,
                                            System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(), strIncPaidDate));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Basic", (j + 1).ToString(),
                                        "Specify Date Income Paid"));
                                }

                                #endregion
                            }

                            // The object is added whether or not the line failed. When HasError is
                            // set, the list is never written.
                            Form15HBasicList.Add(objForm15HBasic);
                        }

                        #endregion
                    }

                    // Runs after every file in path, whether or not its name matched. The count
                    // covers all basic files read so far, so an income file also reports the basic
                    // total.
                    _status = "Validated Basic Detail record - " + Form15HBasicList.Count;
                    worker.ReportProgress(1);

                    // Income file names are form15Gacs.txt or form15Hacs.txt, matched in the same
                    // exact way as the basic names. Their layout does not change with the form
                    // type.
                    if (CSVFilenames[intLoopCounter].Substring(CSVFilenames[intLoopCounter].LastIndexOf("\\") + 1) == "form15Gacs.txt"
                        || CSVFilenames[intLoopCounter].Substring(CSVFilenames[intLoopCounter].LastIndexOf("\\") + 1) == "form15Hacs.txt")
                    {
                        #region Income Detail section
                        _status = "Validating Income Detail has been initiated";
                        worker.ReportProgress(1);
                        // Each line is one income row of seven fields: branch, customer ID, an
                        // unread third field, identification number, nature of income, section and
                        // amount.
                        string[] lines = File.ReadAllLines(CSVFilenames[intLoopCounter]);

                        #region Loading Income Details

                        for (int i = 0; i < lines.Length; i++)
                        {
                            if ((i + 1) % batchCount15GH == 0)
                            {
                                _status = string.Format("Validating Income Detail record " + (i + 1) + " of " + lines.Length);
                                worker.ReportProgress(1);
                            }

                            // Each income row starts with empty strings and zeros. BranchCode,
                            // BranchID and CustomerID are set only when their checks pass.
                            Form15HIncome objForm15HIncome = new Form15HIncome();

                            objForm15HIncome.DetailID = 0;
                            objForm15HIncome.DeducteeID = 0;
                            objForm15HIncome.IdentificationNo = string.Empty;
                            objForm15HIncome.NatureOfInc = string.Empty;
                            objForm15HIncome.SectionName = string.Empty;
                            objForm15HIncome.AmtOfInc = 0;

                            // Split on the same caret delimiter, keeping empty fields.
                            string[] values = lines[i].Split(delimiter, StringSplitOptions.None);

                            // As in the basic pass, the body advances j through the fields itself,
                            // so each row must carry all seven fields and a complete row passes
                            // through once.
                            for (int j = 0; j < values.Length; j++)
                            {
                                #region Branch Validation
                                // The branch code is checked exactly as in the basic pass. Income
                                // rows are not matched to a basic line by branch here; only the
                                // customer ID must already be known.
                                string BranchCode = values[j].Trim();

                                if (!string.IsNullOrEmpty(BranchCode))
                                {
                                    int branchCode;

                                    if (!int.TryParse(BranchCode, out branchCode))
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(),
                                            "Specify valid Branch Code."));
                                    }
                                    else
                                    {
                                        int cntBranchExist = branches.FindIndex(bh => bh.Code == BranchCode);

                                        if (cntBranchExist == -1)
                                        {
                                            HasError = true;

                                            errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(), "Branch Code (" + BranchCode + ") doesn't exist"));
                                        }
                                        else
                                        {
                                            objForm15HIncome.BranchCode = BranchCode;
                                            objForm15HIncome.BranchID = branches[branches.FindIndex(bh => bh.Code == BranchCode)].ID;
                                        }

                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(), 
                                        "Specify Branch Code."));
                                }

                                #endregion

                                #region Customer ID Validation
                                j++;

                                string TORRELIA_Customer_ID = values[j].Trim();

                                if (TORRELIA_Customer_ID.Length > 0)
                                {
                                    // Column 2 must be a customer ID added by a basic line read
                                    // earlier. If the income file comes before its basic file in
                                    // path, every row is rejected here.
                                    if (CustomerIdDbl.ContainsKey(TORRELIA_Customer_ID))
                                    {
                                        objForm15HIncome.CustomerID = TORRELIA_Customer_ID;
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(),
                                            "Specified Customer ID should be present in Basic Detail"));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(),
                                        "Specify Customer ID"));
                                }
                                #endregion

                                #region Identification NO. Validation
                                // Two increments: column 3 is skipped and never read, so the
                                // identification number is column 4.
                                j++;
                                j++;

                                string Identification = values[j].Trim();

                                if (Identification.Trim().Length > 0)
                                {

                                    // Identification number and nature of income both use the
                                    // "Nature" rule of ValidateLength, then ValidateAlphaNumeric.
                                    // Failing the length rule is an error here, not a truncation
                                    // as in the basic address fields.
                                    if (ValidateLength(Identification, "Nature"))
                                    {
                                        if (ValidateAlphaNumeric(Identification))
                                        {
                                            objForm15HIncome.IdentificationNo = Identification.Trim();
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(),
                                                "Specify Identification number of relevant investment/account, etc."));
                                        }

                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(),
                                            "Identification number of relevant investment/account, etc. should be of 125 characters"));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(),
                                        "Specify Identification number of relevant investment/account, etc."));
                                }
                                #endregion

                                #region Nature Of Income Validation
                                j++;

                                string NatureOfInc = values[j].Trim();

                                if (NatureOfInc.Trim().Length > 0)
                                {

                                    if (ValidateLength(NatureOfInc, "Nature"))
                                    {
                                        if (ValidateAlphaNumeric(NatureOfInc))
                                        {
                                            objForm15HIncome.NatureOfInc = NatureOfInc.Trim();
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(), 
                                                "Specify Nature of Income."));
                                        }

                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(), 
                                            "Nature of Income should be of 125 characters"));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(), 
                                        "Specify Nature of Income."));
                                }
                                #endregion

                                #region Section Name validation
                                j++;

                                string TORRELIA_Section_Name = values[j].Trim();

                                if (TORRELIA_Section_Name.Trim().Length > 0)
                                {
                                    bool sectionValid;
                                    // Only the out flag of ValidateSection is used; its return
                                    // value is ignored. The section text is stored as given after
                                    // trimming.
                                    ValidateSection(TORRELIA_Section_Name, out sectionValid);
                                    if (sectionValid)
                                    {
                                        objForm15HIncome.SectionName = TORRELIA_Section_Name;
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(), 
                                            "Specify valid Section under Which tax is deductible."));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(), 
                                        "Specify valid Section under Which tax is deductible."));
                                }
                                #endregion

                                #region Amount Of Income validation
                                j++;

                                string TORRELIA_Amt_Inc = values[j].Trim();

                                if (TORRELIA_Amt_Inc.Trim().Length > 0)
                                {
                                    int AmountOfInc;
                                    // Amount of income: parsed as an int, then checked with the
                                    // "Amount" rule, as for the basic amounts.
                                    if (int.TryParse(TORRELIA_Amt_Inc, out AmountOfInc))
                                    {
                                        if (ValidateLength(TORRELIA_Amt_Inc, "Amount"))
                                        {
                                            objForm15HIncome.AmtOfInc = AmountOfInc;
                                        }
                                        else
                                        {
                                            HasError = true;
                                            errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(),
                                                "Amount of income should be of 9 Digits."));
                                        }
                                    }
                                    else
                                    {
                                        HasError = true;
                                        errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(),
                                            "Specify valid Amount of income."));
                                    }
                                }
                                else
                                {
                                    HasError = true;
                                    errorList.Add(CreateErrorF15GH(i + 1, "Income", (j + 1).ToString(), 
                                        "Specify valid Amount of income."));
                                }
                                #endregion
                            }

                            // As in the basic pass, every row is kept whether it failed or not.
                            Form15HIncomeList.Add(objForm15HIncome);
                        }
                        #endregion

                        #endregion
                    }

                    // Like the basic message, this runs after every file and counts income rows
                    // from all files read so far.
                    _status = "Validated Income Detail record - " + Form15HIncomeList.Count;
                    worker.ReportProgress(1);
                }
                // The empty status clears the last message before the outcome is decided.
                _status = "";
                worker.ReportProgress(1);
                // Any error anywhere blocks the whole import: the full errorList goes to
                // GenerateErrorFileF15GH and nothing is written.
                if (HasError)
                {
                    #region Print errror report
                    GenerateErrorFileF15GH(errorList);
                    return false;
                    #endregion
                }
                else
                {
                    #region Import Batch
                    // Before any write, each basic record takes the section of the first income
                    // row with the same BranchCode and CustomerID, compared exactly, or an empty
                    // string when no row matches. For a basic record on branch "101" for customer
                    // "C1" with income rows in sections "A" then "B", TDSSection becomes "A". This
                    // runs once over both full lists, so file order does not affect it.
                    Form15HBasicList.ForEach(b => b.TDSSection = Form15HIncomeList.Where(n => n.BranchCode == b.BranchCode && n.CustomerID == b.CustomerID).Select(n => n.SectionName).FirstOrDefault() ?? string.Empty);
                    // Second pass over the same file names. Each file triggers the import of its
                    // kind, and the data comes from the lists built in the first pass, not from
                    // re-reading the file.
                    for (int intLoopCounter = 0; intLoopCounter < CSVFilenames.Length; intLoopCounter++)
                    {
                        #region Import Form15H Basic Detail
                        if (CSVFilenames[intLoopCounter].Substring(CSVFilenames[intLoopCounter].LastIndexOf("\\") + 1) == "form15G.txt"
                        || CSVFilenames[intLoopCounter].Substring(CSVFilenames[intLoopCounter].LastIndexOf("\\") + 1) == "form15H.txt")
                        {
                            _status = string.Format("Importing Basic Details");
                            worker.ReportProgress(1);
                            // objAClient holds only the key of each basic record (customer ID,
                            // branch code and UIN) in list order. It is paged to choose which full
                            // records go into each batch.
                            List<Form15HBasic> objAClient = (from all in Form15HBasicList select new Form15HBasic { CustomerID = all.CustomerID, BranchCode = all.BranchCode, UniqueIDNumber = all.UniqueIDNumber }).ToList();

                            int start = 0;
                            int count = batchCount15GH;
                            List<Form15HBasic> AClients = null;

                            // Each round takes the next batchCount15GH keys, and the loop ends
                            // once Skip passes the end. With 1200 records and a batch size of 500
                            // there are three rounds, starting at 0, 500 and 1000.
                            while (objAClient.Skip(start).Take(count).Count() > 0)
                            {
                                IEnumerable<Form15HBasic> CListSet = objAClient.Skip(start).Take(count);
                                // Full records are joined back to the current page on upper-case
                                // customer ID, trimmed upper-case branch code and upper-case UIN,
                                // then sorted by customer ID. The result is the batch that
                                // BulkImportForm15GHBasic receives.
                                AClients = (from all in Form15HBasicList
                                            join Customer in CListSet
                                            on new
                                            {
                                                Customer_Number = all.CustomerID.ToUpper(),
                                                Branch_Code = all.BranchCode.Trim().ToUpper(),
                                                HDFCUIN = all.UniqueIDNumber.ToUpper()
                                            } equals new
                                            {
                                                Customer_Number = Customer.CustomerID.ToUpper(),
                                                Branch_Code = Customer.BranchCode.ToUpper(),
                                                HDFCUIN = Customer.UniqueIDNumber.ToUpper()
                                            }
                                            select all).OrderBy(item => item.CustomerID).ToList();
                                // The range shown is start + 1 to start + count even for a short
                                // last batch, so the third round above shows "1001 - 1500" for its
                                // 200 records.
                                _status = string.Format("Importing Basic Detail record " + (start +1) + " - " + (start + count));
                                worker.ReportProgress(1);
                                // A failed batch stops the method at once with false. Batches
                                // already handed to BulkImportForm15GHBasic are not undone here,
                                // and no later batch or file is written.
                                if (!BulkImportForm15GHBasic(AClients))
                                {
                                    return false;
                                }
                                start = start + count;
                            }
                            AClients = null;
                        }

                        #endregion

                        #region Import Form15H Income Detail
                        if (CSVFilenames[intLoopCounter].Substring(CSVFilenames[intLoopCounter].LastIndexOf("\\") + 1) == "form15Gacs.txt"
                        || CSVFilenames[intLoopCounter].Substring(CSVFilenames[intLoopCounter].LastIndexOf("\\") + 1) == "form15Hacs.txt")
                        {
                            _status = string.Format("Importing Income Details");
                            worker.ReportProgress(1);
                            // Income batches are keyed by the customer IDs of the basic records,
                            // not by the income rows. Each slice of customer IDs pulls every
                            // income row for those customers; a customer ID on several basic
                            // lines is taken once.
                            List<string> A_Cust_No = (from all in Form15HBasicList
                                                  select all.CustomerID).Distinct().ToList();

                            int start = 0;
                            int count = batchCount15GH;
                            List<Form15HIncome> AClients = null;

                            // Paging is over distinct customer IDs, so one round can carry more
                            // than batchCount15GH income rows when customers have several rows.
                            // With a batch size of 2 and two customers having 3 rows and 1 row,
                            // the first batch holds 4 rows.
                            while (A_Cust_No.Skip(start).Take(count).Count() > 0)
                            {
                                
                                IEnumerable<string> CListSet = A_Cust_No.Skip(start).Take(count);

                                // Unlike the basic join, this match is exact and case-sensitive,
                                // with no trimming. Rows are sorted by customer ID before
                                // BulkImportForm15GHIncome receives them.
                                AClients = (from all in Form15HIncomeList
                                            join Customer in CListSet
                                            on new
                                            {
                                                Customer_Number = all.CustomerID
                                            } equals new
                                            {
                                                Customer_Number = Customer.ToString()
                                            }
                                            select all).OrderBy(item => item.CustomerID).ToList();

                                // The numbers shown count customer IDs, not income rows.
                                _status = string.Format("Importing Income Detail record " + (start + 1) + " - " + (start + count));
                                worker.ReportProgress(1);
                                // As with basic batches, the first false return ends the method
                                // with false.
                                if (!BulkImportForm15GHIncome(AClients))
                                {
                                    return false;
                                }
                                start = start + count;
                            }
                            AClients = null;
                        }
                        #endregion
                    }
                    // Reached only when every batch of every matched file reported success.
                    return true;
                    #endregion
                }
        }
     }
}
