/*
 * Imports a fixed-width text file: it copies the source into a TextImport folder, reads it line by
 * line and rejects lines that are too short, hold non-printable characters or name a branch not in
 * the database. To each accepted line it appends µ-separated state ID, PAN, a 1/2 flag, pincode
 * and branch ID. Accepted lines go into a 10000-slot buffer that is passed to Import when full and
 * once more after the loop. Errors are collected as ErrorList items and flushed in chunks through
 * GenerateXMLFile. The shared _errorMsg and Errmsg fields decide whether any import runs and
 * whether the run is flagged as invalid.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections.Generic;

using Jalsano.TDS.BusinessObjects;
using Finacle_Import;
using Jalsano.TDS.BusinessObjects.Company;
using Jalsano.Framework;
using System.IO;
using System.Text.RegularExpressions;
using Ionic.Zip;


namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        /// <summary>
        /// Returns true only if at least one call to Import succeeded. The monthID parameter is not
        /// read; file names and the quarter come from the month field instead.
        /// </summary>
        public bool ImportFromTextFile(string filePath, int monthID)
        {
            // status stays false unless an Import call succeeds, so a file with validation errors
            // only, or no valid rows, returns false.
            bool status = false;
            CompanyBranch cb = new DB().GetCompanyBranch(1);
            List<ErrorList> elst = new List<ErrorList>();
            // _errorMsg is cleared here because the import steps further down run only while it is
            // still empty, so a value from an earlier run must not carry over.
            _errorMsg = "";

            string path = string.Empty;
            StreamWriter sw = null;
            List<CountryCode> CountryCodes = new DB().GetAllBankCountryCode();
            List<TaxSections> TaxScheme = new DB().GetTaxSections();
            // The base folder is the grandparent of the startup folder. For example,
            // C:\App\bin\Debug gives C:\App, so files land in
            // C:\App\UserFiles\<FinancialYear>\1\TextImport.
            DirectoryInfo dirinfo = Directory.GetParent(Directory.GetParent(Application.StartupPath).FullName);

            path = dirinfo.FullName;
            path = path + "\\UserFiles";
            CreateFolder(path);
            path = path + "\\" + FinancialYear;
            CreateFolder(path);
            path = path + "\\" + "1";
            CreateFolder(path);
            path = path + "\\" + "TextImport";
            CreateFolder(path);

            string sLogFile = path + "\\Time.txt";

            // The error XML and HTML files from an earlier run are removed from the startup folder
            // so that chunks written by GenerateXMLFile during this run do not mix with old
            // output.
            if (File.Exists(Application.StartupPath + "\\Finacle_Errors.xml"))
                File.Delete(Application.StartupPath + "\\Finacle_Errors.xml");
            if (File.Exists(Application.StartupPath + "\\FinacleErrorList.html"))
                File.Delete(Application.StartupPath + "\\FinacleErrorList.html");
            // The timing log is opened in append mode, so each run adds to Time.txt rather than
            // replacing it.
            sw = new StreamWriter(sLogFile, true);
            sw.Write("Importing starting at :" + System.DateTime.Now);
            sw.Close();
            sw.Dispose();
            bool errorsFound = false;
            bool hasError = false;

            // An empty file is created first, then the source is copied over it. Every later read
            // goes to this copy rather than to the file the user picked.
            FileStream fs1 = new FileStream(path + @"\Finacle_" + month + ".txt", FileMode.Create);
            fs1.Dispose();
            File.Copy(filePath, path + @"\Finacle_" + month + ".txt", true);
            StreamReader reader = new StreamReader(path + @"\Finacle_" + month + ".txt");
            // Sections for FormType.Form27EQ and section ID 15 are left out. Section IDs 23 and 24
            // are listed under the labels "194IA" and "194IB" rather than their stored names,
            // because the file's section field is compared with these labels.
            var tempTaxScheme = TaxScheme.Where(tax => tax.FormType != FormType.Form27EQ && tax.SectionId != 15).Select(tax => new { sectionId = tax.SectionId, section = tax.SectionId == 23 ? "194IA" : tax.SectionId == 24 ? "194IB" : tax.SectionName, formId = (int)tax.FormType }).ToList();

            // records holds accepted lines, and arrayStartIndex is the next free slot. The fixed
            // size of 10000 also sets when a batch import starts.
            string[] records = new string[10000];

            try
            {
                string currentrow;
                List<string> invalidBranchCodes = new List<string>();
                string tempPath = path;
                string errorPath = path;
                if (File.Exists(tempPath + "\\Errors" + cb.Code + ".xml"))
                    File.Delete(tempPath + "\\Errors" + cb.Code + ".xml");

                sw = new StreamWriter(sLogFile, true);
                sw.Write("Validation Starting Time :" + System.DateTime.Now);
                sw.Write("errorFilePath :" + path);
                sw.Close();
                sw.Dispose();
                _status = "Validation Started..";

                worker.ReportProgress(1);
                string logsText = "Finacle file Importing Started by admin on " + System.DateTime.Now.ToString();

                new DB().SaveOltasDetails(logsText);

                DateTime now = DateTime.Now;
                Quarter qtr = FindQuarter(month);
                List<State> getStates = new DB().GetStates();

                string branch = new DB().GetBranchCodes();
                string dedBranch = new DB().GetDeductorBranches();
                string[] braArray = branch.Split(',');
                // GetBranchCodes returns comma-separated "CODE-ID" pairs. For example,
                // "B01-7,B02-9," gives {CODE "B01", ID 7} and {CODE "B02", ID 9}, and the trailing
                // empty entry is dropped.
                var getBranches = braArray.Where(codes => codes != "").Select(codes => new { ID = Convert.ToInt32(codes.Split('-')[1]), CODE = codes.Split('-')[0] }).ToList();
                string[] dedBraArray = dedBranch.Split(',');
                // Deductor branches arrive as "CODE-NAME-STATEID" triples, split the same way.
                // STATEID stays a string until it is used.
                var getDedBranches = dedBraArray.Where(ded => ded != "").Select(ded => new { CODE = ded.Split('-')[0], NAME = ded.Split('-')[1], STATEID = ded.Split('-')[2] }).ToList();
                int stateID = 1;
                int branchQuarter;
                int counter = 0;
                int counter1 = 1;
                int arrayStartIndex = 0;
                branchQuarter = (int)FindQuarter(month);
                bool validation;
                // HasValidData reads the copied file before the main loop. If it reports false, no
                // line is processed and nothing is imported, but the Errmsg check after the loop
                // still runs.
                HasValidData(path + @"\Finacle_" + month + ".txt", cb, braArray, out validation);
                if (validation == true)
                {
                    while ((currentrow = reader.ReadLine()) != null)
                    {
                        // Any character outside printable ASCII (0x20 to 0x7E) becomes a space, so
                        // the line keeps its length and its fixed-width field offsets.
                        currentrow = Regex.Replace(currentrow, @"[^\u0020-\u007E]", " ");
                        hasError = false;
                        // The error list is written out every 100 entries, and again further below
                        // every 50, so the list held in memory stays small on large files.
                        // GenerateXMLFile is given each chunk separately.
                        if (elst.Count % 100 == 0 && elst.Count > 0)
                        {
                            _errorMsg = "Creating Error List...";
                            _status = "Creating Error List for " + elst.Count + "records..";
                            GenerateXMLFile(Application.StartupPath + "\\Finacle_Errors.xml", cb.Code, elst);
                            elst = null;
                            elst = new List<ErrorList>();
                            _status = "Creation of Error List completed...";
                            worker.ReportProgress(1);
                        }
                        _status = "Validating " + counter + " records..";
                        worker.ReportProgress(1);
                        if (currentrow.Trim() == string.Empty)
                        {
                            // Blank lines are not validated but still advance counter, so error
                            // line numbers (counter + 1) keep matching physical lines in the file.
                            counter++;
                        }
                        else
                        {
                            // Lines must be at least 315 characters long, or 331 when the non-TDS
                            // interest option is selected, because that layout adds the 15G/15H
                            // UIN field.
                            int lineLength = 315;
                            if (rbtnInterestPaymentNonTDS.Checked)
                                lineLength = 331;
                            if (currentrow.Length < lineLength)
                            {
                                _errorMsg = "Creating Error List..";
                                errorsFound = true;
                                // additionalField1 is assigned only in the field extraction below,
                                // so this error carries the value it held before this line was
                                // read.
                                elst.Add(CreateError(counter + 1, "Data not as per Format", additionalField1, "NA"));
                                if (!hasError)
                                    hasError = true;
                                counter++;
                            }
                            else
                            {
                                // This runs after the replacement at the top of the loop, so any character
                                // the check below finds is one the earlier replacement did not
                                // catch.
                                currentrow = currentrow.Replace('ú', ' ');
                                if (Regex.IsMatch(currentrow, @"[^\u0020-\u007E]"))
                                {
                                    _errorMsg = "Creating Error List..";
                                    errorsFound = true;
                                    elst.Add(CreateError(counter + 1, "Unknown characters found", additionalField1, "NA"));
                                    if (!hasError)
                                        hasError = true;
                                    counter++;
                                }
                                else
                                {
                                    // Each value is a fixed-width slice taken at the offset and
                                    // length of its field descriptor. Only pan is trimmed here;
                                    // the others are trimmed where they are compared.
                                    additionalField1 = currentrow.Substring(AdditionalField1.StartIndex, AdditionalField1.Length);
                                    pincode = currentrow.Substring(pincodeField.StartIndex, pincodeField.Length);
                                    pan = currentrow.Substring(panField.StartIndex, panField.Length).Trim();
                                    code = currentrow.Substring(codeField.StartIndex, codeField.Length);
                                    branchCode = currentrow.Substring(branchCodeField.StartIndex, branchCodeField.Length);
                                    state = currentrow.Substring(stateField.StartIndex, stateField.Length);
                                    bankCountryCode = currentrow.Substring(countryCodeField.StartIndex, countryCodeField.Length);
                                    // The branch code is trimmed before matching. Lines whose code
                                    // is not found are rejected and never reach records.
                                    var branchIndex = getBranches.FindIndex(item => item.CODE == branchCode.Trim());
                                    if (branchIndex == -1)
                                    {
                                        errorsFound = true;
                                        invalidBranchCodes.Add(branchCode);
                                        elst.Add(CreateError(counter + 1, "Branch Code (" + branchCode + ") doesn't exist", additionalField1, branchCode));
                                        counter++;
                                        worker.ReportProgress(1);
                                        _errorMsg = "Creating Error List..";
                                        hasError = true;
                                    }
                                    else
                                    {
                                        branchID = getBranches[branchIndex].ID;
                                        // stateID is reset to 1 for each line, so a state found
                                        // for an earlier branch is not reused.
                                        stateID = 1;
                                        var branchindex = getDedBranches.FindIndex(item => item.CODE == branchCode.Trim());
                                        if (branchindex != -1)
                                        {
                                            var stateStID = getDedBranches.FindIndex(item => item.CODE == branchCode.Trim());
                                            if (stateStID != -1)
                                            {
                                                stateID = Convert.ToInt32(getDedBranches[branchindex].STATEID);
                                            }
                                        }
                                        if (getStates.Exists(item => item.StateName == state.Trim()))
                                        {
                                            // A state name that matches the State list wins.
                                            // Otherwise the state of the deductor branch is used,
                                            // or 1 if that branch has no entry.
                                            currentrow = currentrow + "µ" + getStates.Find(item => item.StateName == state.Trim()).StateID;
                                        }
                                        else
                                        {
                                            currentrow = currentrow + "µ" + stateID;
                                        }

                                        // A PAN of "NOPAN" or an empty field is stored as
                                        // "PANNOTAVBL". Any other value is stored in upper case.
                                        if (pan == "NOPAN")
                                        {
                                            currentrow = currentrow + "µ" + "PANNOTAVBL";
                                        }
                                        else if (pan == "")
                                        {
                                            currentrow = currentrow + "µ" + "PANNOTAVBL";
                                        }
                                        else
                                        {
                                            currentrow = currentrow + "µ" + pan.ToUpper().Trim();
                                        }
                                        // The flag stored for the code field is 2 only when the
                                        // field is exactly "Y" (any case) and 1 for every other
                                        // value.
                                        if (code.ToUpper() == "Y")
                                        {
                                            currentrow = currentrow + "µ" + "2";
                                        }
                                        else
                                        {
                                            currentrow = currentrow + "µ" + "1";
                                        }
                                        // A pincode is kept only if it is non-blank and
                                        // ValidateNumbers accepts it. Otherwise an empty value is
                                        // appended, so the number of µ-separated values stays the
                                        // same.
                                        if (pincode.Trim() != string.Empty)
                                        {
                                            if (ValidateNumbers(pincode.Trim()))
                                            {
                                                currentrow = currentrow + "µ" + pincode.Trim();
                                            }
                                            else
                                            {
                                                currentrow = currentrow + "µ" + string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            currentrow = currentrow + "µ" + string.Empty;
                                        }

                                        // Values are appended only at the end of currentrow, so
                                        // the TDSScheme slice read here still covers the original
                                        // fixed-width text.
                                        if (rbtnInterestPayment.Checked || rbtnInterestPaymentNonTDS.Checked)
                                        {
                                            // In the interest modes, schemes "SBFRO", "NROMG",
                                            // "SBGEN", or any scheme whose third character is "N"
                                            // (for example "ABNXY"), need a country code. A blank
                                            // country code is accepted, and a non-blank one must
                                            // match a bank country code, compared trimmed and
                                            // case-insensitive.
                                            if (currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length) == "SBFRO" || currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length) == "NROMG" || currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length) == "SBGEN" || currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length).Substring(2, 1) == "N")
                                            {
                                                if (bankCountryCode.Trim().Length > 0)
                                                {
                                                    var countryCodeIndex = CountryCodes.FindIndex(item => item.BankCountryCode.Trim().ToUpper() == bankCountryCode.Trim().ToUpper());
                                                    if (countryCodeIndex == -1)
                                                    {
                                                        errorsFound = true;
                                                        elst.Add(CreateError(counter + 1, "Specified Country Code '" + bankCountryCode + "' not mapped to NSDL Country Code.", additionalField1, branchCode));
                                                        hasError = true;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // In the other modes, the country code is checked only
                                            // when the section field matches a listed section
                                            // whose form is Form27Q.
                                            if (tempTaxScheme.FindIndex(item => item.section == currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length)) != -1)
                                            {
                                                if (tempTaxScheme[tempTaxScheme.FindIndex(item => item.section == currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length))].formId == (int)FormType.Form27Q)
                                                {
                                                    if (bankCountryCode.Trim().Length > 0)
                                                    {
                                                        var countryCodeIndex = CountryCodes.FindIndex(item => item.BankCountryCode.Trim().ToUpper() == bankCountryCode.Trim().ToUpper());
                                                        if (countryCodeIndex == -1)
                                                        {
                                                            errorsFound = true;
                                                            elst.Add(CreateError(counter + 1, "Specified Country Code '" + bankCountryCode + "' not mapped to NSDL Country Code.", additionalField1, branchCode));
                                                            hasError = true;
                                                        }

                                                    }

                                                }
                                            }
                                        }
                                        string sectionCode = currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length);
                                        if (sectionCode.Length > 0)
                                        {
                                            if (rbtnInterestPayment.Checked || rbtnInterestPaymentNonTDS.Checked)
                                            {
                                                // In the interest modes, a scheme passes only if it
                                                // is one of the country-checked schemes above,
                                                // starts with "TD", or is "RDFLX" or "MPLUS". For
                                                // example, "TDABC" passes and "SBXYZ" fails.
                                                if (currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length) != "SBFRO" && currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length) != "NROMG" && currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length) != "SBGEN" && currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length).Substring(2, 1) != "N" && currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length).Substring(0, 2) != "TD" && currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length) != "RDFLX" && currentrow.Substring(TDSScheme.StartIndex, TDSScheme.Length) != "MPLUS")
                                                {
                                                    errorsFound = true;
                                                    elst.Add(CreateError(counter + 1, "Specified Section Not Valid", additionalField1, branchCode));
                                                    hasError = true;
                                                }
                                            }
                                            else
                                            {
                                                // In the other modes, 194A and 195 are refused
                                                // outright. Any other value must match one of the
                                                // section labels in tempTaxScheme.
                                                if (sectionCode.ToUpper() == "194A" || sectionCode.ToUpper() == "195")
                                                {
                                                    errorsFound = true;
                                                    elst.Add(CreateError(counter + 1, "Section should be other than 194A and 195.", additionalField1, branchCode));
                                                    hasError = true;
                                                }
                                                else
                                                {
                                                    var sectionIndex = tempTaxScheme.FindIndex(item => item.section == sectionCode);
                                                    if (sectionIndex == -1)
                                                    {
                                                        errorsFound = true;
                                                        elst.Add(CreateError(counter + 1, "Specify Valid Section", additionalField1, branchCode));
                                                        hasError = true;
                                                    }
                                                }
                                            }
                                        }
                                        if (rbtnInterestPaymentNonTDS.Checked)
                                        {
                                            // The UIN is optional. When present, it must be
                                            // exactly 10 characters. Since the pattern is also 10
                                            // characters long, a match means the whole value fits:
                                            // "G000000001" passes and "X123456789" fails.
                                            var strNonTDSUIN = currentrow.Substring(nonTDSUIN.StartIndex, nonTDSUIN.Length).ToString().Trim();
                                            if (strNonTDSUIN.Length > 0)
                                            {
                                                if (strNonTDSUIN.Length != 10)
                                                {
                                                    errorsFound = true;
                                                    elst.Add(CreateError(counter + 1, "Specify proper 15G/15H UIN", additionalField1, branchCode));
                                                    hasError = true;
                                                }
                                                else
                                                {
                                                    Regex reg = new Regex("[GgHh]{1}[0-9]{9}");
                                                    if (!reg.IsMatch(strNonTDSUIN))
                                                    {
                                                        errorsFound = true;
                                                        elst.Add(CreateError(counter + 1, "Structure is not proper.  First character of UIN should be G or H followed by 9 numbers.  Ex: G000000001", additionalField1, branchCode));
                                                        hasError = true;
                                                    }
                                                    reg = null;
                                                }
                                            }
                                        }
                                        if (!hasError)
                                        {
                                            // branchID is always the last µ-separated value.
                                            // Before it come the state ID, PAN, the 1/2 flag and
                                            // the pincode, appended in that order above. This
                                            // order defines the tail of each stored
                                            // record.
                                            records[arrayStartIndex] = currentrow + "µ" + branchID;
                                            arrayStartIndex++;
                                        }
                                        // Lines rejected for country, section or UIN errors are
                                        // still counted here, but hasError has already kept them
                                        // out of records.
                                        counter++;
                                        _status = "Validated " + counter + " records..";
                                        worker.ReportProgress(1);
                                        // Flushing here also sets Errmsg, which marks the run as
                                        // invalid after the loop even when _errorMsg is still
                                        // empty.
                                        if (elst.Count % 50 == 0 && elst.Count > 0)
                                        {
                                            Errmsg = "Invalid data found..";
                                            _status = "Creating error list for " + elst.Count() + " records..";
                                            GenerateXMLFile(Application.StartupPath + "\\Finacle_Errors.xml", cb.Code, elst);
                                            worker.ReportProgress(1);
                                            _status = "Creation of Error List completed...";
                                            elst = null;
                                            elst = new List<ErrorList>();
                                        }
                                        // _errorMsg is set by the checks above (length,
                                        // character and branch errors) and is only cleared inside
                                        // this block. So once any line fails one of those checks,
                                        // neither the batch import here nor the final import after
                                        // the loop will run. Country, section and UIN errors do
                                        // not set _errorMsg and do not stop the import.
                                        if (_errorMsg == "")
                                        {
                                            // The buffer has exactly 10000 slots, so the non-null
                                            // count is a multiple of 10000 only when every slot is
                                            // filled. The buffer is then imported and replaced
                                            // with an empty one.
                                            if (records.Where(item => item != null).ToArray().Count() % 10000 == 0 && records.Where(item => item != null).Count() > 0)
                                            {
                                                _status = "Importing " + counter1 + " - " + (counter1 + 9999) + " records..";
                                                worker.ReportProgress(1);
                                                if (Import(records))
                                                {
                                                    _status = "Importing successful for " + records.Count() + " records..";
                                                    worker.ReportProgress(1);
                                                    records = new string[10000];
                                                    arrayStartIndex = 0;
                                                    status = true;
                                                    // records.Count() is the length of the new array,
                                                    // 10000, so counter1 moves from 1 to 10001 and the
                                                    // next progress text reads "10001 - 20000".
                                                    counter1 = counter1 + records.Count();
                                                }
                                                else
                                                {
                                                    _status = "Importing Failed..";
                                                    worker.ReportProgress(1);
                                                    // A failed batch import returns at once. The finally
                                                    // block below still disposes the reader and calls
                                                    // DeleteFile.
                                                    return false;
                                                }
                                                _errorMsg = "";
                                            }
                                        }

                                    }
                                }
                            }

                        }
                    }
                    currentrow = null;
                    // Errors still pending after the loop are written out and also set _errorMsg,
                    // which skips the final import below.
                    if (elst.Count > 0)
                    {
                        _errorMsg = "Invalid data found..";
                        Errmsg = "Invalid data found..";
                        _status = "Creating Error List for " + elst.Count + "records..";
                        worker.ReportProgress(1);
                        GenerateXMLFile(Application.StartupPath + "\\Finacle_Errors.xml", cb.Code, elst);
                        elst = null;
                        _status = "Creation of Error List completed...";
                        worker.ReportProgress(1);
                    }
                    if (_errorMsg == "")
                    {
                        // Only filled slots are counted. The array itself, including its unused
                        // null slots, is what gets passed to Import.
                        int arrayCount = records.Where(item => item != null).Count();
                        if (arrayCount >0)
                        {
                            _status = "Importing Started for " + arrayCount + " records..";
                            worker.ReportProgress(1);
                            if (Import(records))
                            {
                                _status = "Importing Completed for " + arrayCount + " records..";
                                worker.ReportProgress(1);
                                status = true;
                                records = null;
                                sw = new StreamWriter(sLogFile, true);
                                sw.Write("Importing successful.." + System.DateTime.Now);
                                sw.Close();
                                sw.Dispose();
                            }
                            else
                            {
                                _status = "Importing Failed.. ";
                                worker.ReportProgress(1);
                                return false;
                            }
                        }
                        string logstext = "Finacle file Completed by admin on " + System.DateTime.Now.ToString();

                        new DB().SaveOltasDetails(logstext);

                        // The success message replaces _status only if the last import step left
                        // an import message there. A file with no accepted rows keeps its last
                        // validation status.
                        if (_status.Contains("Importing successful") || _status.Contains("Importing Completed"))
                        {
                            _status = "Data Imported Successfully.";
                            worker.ReportProgress(1);
                        }
                    }

                }
                // Errmsg is set when errors were flushed every 50 or after the loop, so this marks the run
                // as having invalid data even if _errorMsg was empty.
                if (Errmsg != string.Empty)
                    _errorMsg = "Invalid data found..";
            }
            finally
            {
                if (reader != null)
                    reader.Dispose();
                // DeleteFile runs on every exit path: a normal return, a failed import, or an
                // exception.
                DeleteFile();
            }

            return status;

        }
    }
}
