/*
 * Validates a fixed-width bank text file of interest and deposit rows for a chosen month and
 * financial year, then imports the rows that pass in batches. ReadAndValidateCBSFile copies the
 * input into a working folder and reads it line by line. It cuts fields at fixed offsets, checks
 * them according to which radio button is checked, and appends derived values to each row after a
 * µ separator. Errors are collected as ErrorList entries and written to an XML file in chunks.
 * Only when no errors remain are batchCount-sized slices handed to ImportTermDeposit, which calls
 * Import and logs completion. Progress is reported through the shared _status and _errorMsg fields
 * and worker.ReportProgress, and the per-row field values are form fields that are overwritten for
 * each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.IO;
using Ionic.Zip;
using System.Text.RegularExpressions;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        #region Extractor

        /// <summary>
        /// Validate employment to date, falls within the financial year.
        /// </summary>
        private bool ValidateEmploymentToDate(DateTime value)
        {
            // FinYear is held as text and must convert to an integer year N, or Convert throws.
            // The accepted range is 1 April N through 31 March N+1, inclusive at both ends.
            int finYearCode = Convert.ToInt32(FinYear);

            DateTime minFinalYear = new DateTime(finYearCode, 4, 1);
            // The upper bound is midnight at the start of 31 March, so a value carrying a time of
            // day later on that date falls outside the range.
            DateTime maxFinalYear = new DateTime(finYearCode + 1, 3, 31);

            if (value >= minFinalYear && value <= maxFinalYear)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Validate credited date, falls within the quarter and is not in the future.
        /// </summary>
        private bool ValidateCreditedDate(DateTime value)
        {
            // quarter selects a three-month window of financial year N: 1 is April to June, 2 is
            // July to September, 3 is October to December, and 4 is January to March of N+1.
            int finYearCode = Convert.ToInt32(FinYear);

            DateTime currentDate = DateTime.Now;

            // minQuarterDate and maxQuarterDate are form fields, not locals. For a quarter outside
            // 1 to 4 none of these branches runs, and the check uses whatever window was stored
            // last.
            if (quarter == 1)
            {
                minQuarterDate = new DateTime(finYearCode, 4, 1);
                maxQuarterDate = new DateTime(finYearCode, 6, 30);
            }
            else if (quarter == 2)
            {
                minQuarterDate = new DateTime(finYearCode, 7, 1);
                maxQuarterDate = new DateTime(finYearCode, 9, 30);
            }
            else if (quarter == 3)
            {
                minQuarterDate = new DateTime(finYearCode, 10, 1);
                maxQuarterDate = new DateTime(finYearCode, 12, 31);
            }
            else if (quarter == 4)
            {
                minQuarterDate = new DateTime(finYearCode + 1, 1, 1);
                maxQuarterDate = new DateTime(finYearCode + 1, 3, 31);
            }

            // The date must be inside the quarter and also not later than the current clock time.
            // A quarter that is still running therefore accepts only dates up to now.
            if (value >= minQuarterDate && value <= maxQuarterDate && value <= currentDate)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Validate deducted date, falls within the financial year and is not in the future.
        /// </summary>
        private bool ValidateDeductedDate(DateTime value)
        {
            // The window is the same April-to-March range as ValidateEmploymentToDate, with an
            // added requirement that the date is not in the future.
            int finYearCode = Convert.ToInt32(FinYear);
            DateTime minDateRange = new DateTime(finYearCode, 4, 1);
            DateTime maxDateRange = new DateTime(finYearCode + 1, 3, 31);
            DateTime currentDateRange = DateTime.Now;

            if (value >= minDateRange && value <= maxDateRange && value <= currentDateRange)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validate state code from provided valid code
        /// </summary>
        private bool ValidateStateCode(int code)
        {
            // Codes 1 to 36 inclusive and the single extra code 99 are accepted. For example, 37
            // and 0 are rejected. The & here evaluates both comparisons, which gives the same
            // result as &&.
            if ((code >= 1 & code <= 36) || code == 99)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Validate alpha numaric fields.
        /// </summary>
        private bool ValidateAlphaNumeric(string value)
        {
            // The only character rejected is a caret. Every other string passes, including an
            // empty one.
            if ((value.IndexOf("^") > -1))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true only when HasValidData accepted the file, every row validated, and every
        /// import batch succeeded. Error rows are written to Finacle_Errors.xml under the startup
        /// path, and their existence is signalled through _errorMsg and Errmsg.
        /// </summary>
        private bool ReadAndValidateCBSFile(string filePath, int monthID)
        {
            _errorMsg = "";

            string bpath = "";

            List<string> takedataList = new List<string>();

            List<ErrorList> errorList = new List<ErrorList>();

            List<Jalsano.TDS.BusinessObjects.CountryCode> countryCodes;
            // The country codes and tax sections are loaded once per run and reused for every row.
            countryCodes = new Finacle_Import.DB().GetAllBankCountryCode();

            List<Jalsano.TDS.BusinessObjects.TaxSections> taxSectionInfo;
            taxSectionInfo = new Finacle_Import.DB().GetTaxSections();

            // The working root is two directory levels above the startup path. Under it the path
            // UserFiles, then the financial year, then 1, then TextImport is created one level at
            // a time, so each parent exists before its child.
            DirectoryInfo d = Directory.GetParent(Directory.GetParent(Application.StartupPath).FullName);
            bpath = d.FullName;

            bpath += @"\UserFiles";
            CreateFolder(bpath);

            bpath = bpath + @"\" + FinancialYear;
            CreateFolder(bpath);

            bpath = bpath + @"\1";
            CreateFolder(bpath);

            bpath += @"\TextImport";
            CreateFolder(bpath);

            // Time.txt is opened in append mode each time, so timestamps from successive runs
            // accumulate in one file.
            string textPath = bpath + @"\" + "Time.txt";

            // Error files left by an earlier run are removed first, so a later check or display
            // does not pick up stale errors.
            if (File.Exists(Application.StartupPath + "\\Finacle_Errors.xml"))
                File.Delete(Application.StartupPath + "\\Finacle_Errors.xml");

            if (File.Exists(Application.StartupPath + "\\FinacleErrorList.html"))
                File.Delete(Application.StartupPath + "\\FinacleErrorList.html");

            StreamWriter sw = new StreamWriter(textPath, true);
            sw.Write("Importing starting at :" + DateTime.Now);
            sw.Close();
            sw.Dispose();

            bool isError = false;
            bool Fileflag = false;

            // The FileStream creates or truncates the target, and File.Copy then overwrites it
            // with the input. All later reading uses this copy, not filePath.
            FileStream fs = new FileStream(bpath + "\\Finacle_" + month + ".txt", FileMode.Create);
            fs.Dispose();

            File.Copy(filePath, bpath + "\\Finacle_" + month + ".txt", true);

            // The reader is opened before the try block, and the finally block disposes it.
            StreamReader p_file = new StreamReader(bpath + "\\Finacle_" + month + ".txt");

            // isbLast is the method's eventual result. Any row error or failed import batch clears
            // it.
            bool isbLast = true; //this will avoid redundancy in importing.

            // FORM15CA sections and section id 15 are excluded. Section ids 23 and 24 are renamed
            // to 194IA and 194IB, other sections keep their database name, and formId is the
            // numeric FormType. Row sections are later matched against these names.
            var taxForms = taxSectionInfo.Where(tax => tax.FormType != Jalsano.Framework.FormType.FORM15CA && tax.SectionId != 15).Select(tax => new { sectionId = tax.SectionId, section = (tax.SectionId == 23) ? "194IA" : (tax.SectionId == 24 ? "194IB" : tax.SectionName), formId = (int)tax.FormType }).ToList();
            try
            {
                List<string> takeoutList = new List<string>();

                // Branch record 1 supplies the code that names the per-branch error file and is
                // passed to GenerateXMLFile and ImportTermDeposit.
                Jalsano.TDS.BusinessObjects.Company.CompanyBranch cpf = new Finacle_Import.DB().GetCompanyBranch(1);

                string errorPath = bpath;

                if (File.Exists(errorPath + @"\" + "Errors" + cpf.Code + ".xml")) File.Delete(errorPath + @"\" + "Errors" + cpf.Code + ".xml");

                //Start Processing
                sw = new StreamWriter(textPath, true);
                sw.Write("Validation Starting Time :" + DateTime.Now);
                sw.Write("errorFilePath :" + bpath);
                sw.Close();
                sw.Dispose();

                _status = "Validation Started..";
                worker.ReportProgress(1);

                string logMessage = "Finacle file Importing Started by admin on " + DateTime.Now.ToString();
                // A start entry is logged through SaveOltasDetails, and ImportTermDeposit writes a
                // matching completion entry.
                new Finacle_Import.DB().SaveOltasDetails(logMessage);

                List<Jalsano.TDS.BusinessObjects.State> states = new Finacle_Import.DB().GetStates();
                string branchCodes = new Finacle_Import.DB().GetBranchCodes();
                string depBranchCodes = new Finacle_Import.DB().GetDeductorBranches();
                // branchCodes is a comma list of CODE-ID pairs with empty entries dropped. For
                // example, "B01-5,B02-7," yields {ID 5, CODE "B01"} and {ID 7, CODE "B02"}. An
                // entry without a numeric part after the dash throws.
                var valBranchCodes = branchCodes.Split(',').Where(codes => codes != "").Select(codes => new { ID = Convert.ToInt32(codes.Split('-')[1]), CODE = codes.Split('-')[0] }).ToList();
                // Deductor entries have the form CODE-CATEGORY-STATEID. The category and state id
                // stay as text and are converted only when a row's branch matches.
                var deductorCodes = depBranchCodes.Split(',').Where(ded => ded != "").Select(ded => new { CODE = ded.Split('-')[0], CATEGORY = ded.Split('-')[1], STATEID = ded.Split('-')[2] }).ToList();
                // statecode is reset to 1 for each row, and a category 2 deductor branch sets it.
                int statecode = 1, count = 0;
                int branchQuarter = (int)FindQuarter(month);
                string currentRow;

                // HasValidData reports through its out parameter whether the file is worth
                // processing. When it reports false, no row is read and the method returns false.
                HasValidData(bpath + "\\Finacle_" + month + ".txt", cpf, branchCodes.Split(','), out Fileflag);
                isbLast = Fileflag;
                if (Fileflag)
                {
                    while ((currentRow = p_file.ReadLine()) != null)
                    {
                        isError = false;

                        // Each time the error count reaches a positive multiple of 100, the batch
                        // is written to XML and a fresh list is started, which keeps the list from
                        // growing without limit on bad files.
                        if (errorList.Count % 100 == 0 && errorList.Count > 0)
                        {
                            _errorMsg = "Creating Error List...";
                            _status = "Creating Error List for " + errorList.Count + "records..";

                            GenerateXMLFile(Application.StartupPath + @"\Finacle_Errors.xml", cpf.Code, errorList);

                            errorList = null;
                            errorList = new List<ErrorList>();

                            _status = "Creation of Error List completed...";
                            worker.ReportProgress(1);
                        }

                        _status = "Validating " + count + " records..";
                        worker.ReportProgress(1);

                        // Blank lines are counted so that error line numbers stay aligned with the
                        // file, but they are otherwise skipped.
                        if (currentRow.Trim() == string.Empty)
                        {
                            count++;
                            continue;
                        }

                        // The minimum row length is 315, or 331 in non-TDS interest mode, whose
                        // layout has the extra UIN columns. Shorter rows are rejected before any
                        // Substring call.
                        int length = 315;

                        if (rbtnInterestPaymentNonTDS.Checked)
                        {
                            length = 331;
                        }


                        if (currentRow.Length < length)
                        {
                            _errorMsg = "Creating Error List..";
                            Fileflag = true;

                            // count + 1 converts the zero-based counter into the one-based line
                            // number shown in the error list.
                            errorList.Add(CreateError(count + 1, "Data not as per Format", additionalField1, "NA"));


                            if (!isError)
                                isError = true;
                            isbLast = false;
                            count++;
                            continue;
                        }

                        // The Unicode replacement character is turned into a space before the
                        // printable-ASCII check, so it is not reported as unknown.
                        currentRow = currentRow.Replace('�', ' ');

                        // Tabs are widened to two spaces for this test only. Any other character
                        // outside space through tilde marks the row as an error, but validation of
                        // the row continues.
                        if (Regex.IsMatch(currentRow.Replace("\t", "  "), @"[^\u0020-\u007E]"))
                        {
                            _errorMsg = "Creating Error List..";
                            Fileflag = true;
                            errorList.Add(CreateError(count + 1, "Unknown characters found", additionalField1, "NA"));
                            if (!isError)
                                isError = true;
                        }

                        // The extracted values go into form fields, so each row overwrites the
                        // previous row's values. The Trim on the PAN means a blank PAN becomes an
                        // empty string.
                        additionalField1 = currentRow.Substring(AdditionalField1.StartIndex, AdditionalField1.Length);
                        pincode = currentRow.Substring(pincodeField.StartIndex, pincodeField.Length);
                        pan = currentRow.Substring(panField.StartIndex, panField.Length).Trim();
                        code = currentRow.Substring(codeField.StartIndex, codeField.Length);
                        branchCode = currentRow.Substring(branchCodeField.StartIndex, branchCodeField.Length);
                        state = currentRow.Substring(stateField.StartIndex, stateField.Length);
                        bankCountryCode = currentRow.Substring(countryCodeField.StartIndex, countryCodeField.Length);
                        #region "Logic for data validation"

                        // The branch is matched on its trimmed code with exact case. An unknown
                        // branch records an error and skips every remaining check for the row.
                        int id = valBranchCodes.FindIndex(item => item.CODE == branchCode.Trim());

                        if (id == -1)
                        {
                            Fileflag = true;
                            takeoutList.Add(branchCode);
                            errorList.Add(CreateError(count + 1, "Branch Code (" + branchCode + ") doesn't exist", additionalField1, branchCode));
                            count++;
                            worker.ReportProgress(1);
                            _errorMsg = "Creating Error List..";
                            isError = true;
                            isbLast = false;
                            continue;
                        }
                        else
                        {
                            branchID = valBranchCodes[id].ID;
                            statecode = 1;

                            int idx = deductorCodes.FindIndex(item => item.CODE == branchCode.Trim());

                            if (idx != -1)
                            {
                                // The matched deductor entry has to be of category 2.
                                int idx1 = Convert.ToInt32(deductorCodes[idx].CATEGORY) == 2 ? idx : -1;

                                if (idx1 != -1)
                                    statecode = Convert.ToInt32(deductorCodes[idx].STATEID);
                            }

                            // The state is matched by trimmed name with exact case. When no name
                            // matches, the fallback statecode is used instead. Appending after µ
                            // leaves the fixed offsets of the original columns unchanged.
                            if (states.Exists(item => item.StateName == state.Trim()))
                            {
                                currentRow = currentRow + "µ" + states.Find(item => item.StateName == state.Trim()).StateID;
                            }
                            else
                            {
                                currentRow = currentRow + "µ" + statecode;
                            }

                            // Every row gets exactly one PAN slot. Both the literal NOPAN and a
                            // blank value map to PANNOTAVBL.
                            if (pan == "NOPAN")
                                currentRow = currentRow + "µPANNOTAVBL";
                            else if (pan == "")
                                currentRow = currentRow + "µPANNOTAVBL";
                            else
                                currentRow = currentRow + "µ" + pan.ToUpper().Trim();

                            // A Y in the code column, in either case, maps to 2, and anything else
                            // maps to 1.
                            if (code.ToUpper() == "Y")
                                currentRow = currentRow + "µ2";
                            else
                                currentRow = currentRow + "µ1";

                            // The pincode slot is always appended, and it is left empty when the
                            // value is blank or fails ValidateNumbers. This keeps the number of µ
                            // fields the same on every row.
                            if (pincode.Trim() != string.Empty)
                            {
                                if (ValidateNumbers(pincode.Trim()))
                                    currentRow = currentRow + "µ" + pincode.Trim();
                                else
                                    currentRow = currentRow + "µ" + string.Empty;
                            }
                            else
                            {
                                currentRow = currentRow + "µ" + string.Empty;
                            }

                            if ((rbtnInterestPayment.Checked == true) || (rbtnInterestPaymentNonTDS.Checked == true))
                            {
                                // The scheme codes SBFRO, NROMG and SBGEN, or any scheme whose
                                // third character is N, need a country check. A blank country code
                                // skips it.
                                if ((currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length) == "SBFRO") ||
                                    (currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length) == "NROMG") ||
                                    (currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length) == "SBGEN") ||
                                    (currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length).Substring(2, 1) == "N"))
                                {
                                    if (bankCountryCode.Trim().Length > 0)
                                    {
                                        int c_id = countryCodes.FindIndex(item => item.BankCountryCode.Trim().ToUpper() == bankCountryCode.Trim().ToUpper());
                                        if (c_id == -1)
                                        {
                                            Fileflag = true;
                                            errorList.Add(CreateError(count + 1, "Specified Country Code '" + bankCountryCode + "' not mapped to NSDL Country Code.", additionalField1, branchCode));
                                            isError = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Outside the interest modes, the country check depends on
                                // taxForms holding a formId 2 entry and reads the entry found for
                                // formId 3.
                                if (taxForms.FindIndex(obj => obj.formId == 2) != -1)
                                {
                                    if (taxForms[taxForms.FindIndex(obj => obj.formId == 3)].formId == 3)
                                    {
                                        if (bankCountryCode.Trim().Length > 0)
                                        {
                                            int c_id = countryCodes.FindIndex(item => item.BankCountryCode.Trim().ToUpper() == bankCountryCode.Trim().ToUpper());
                                            if (c_id == -1)
                                            {
                                                Fileflag = true;
                                                errorList.Add(CreateError(count + 1, "Specified Country Code '" + bankCountryCode + "' not mapped to NSDL Country Code.", additionalField1, branchCode));
                                                isError = true;
                                            }
                                        }
                                    }
                                }
                            }


                            // The same columns hold a scheme code in the interest modes and a tax
                            // section name in the other modes.
                            string section = currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length);

                            if (section.Length > 0)
                            {
                                if (rbtnInterestPayment.Checked == true || rbtnInterestPaymentNonTDS.Checked == true)
                                {
                                    // A scheme is accepted when it is SBFRO, NROMG, SBGEN, RDFLX
                                    // or MPLUS, has N as its third character, or starts with TD.
                                    // For example, a scheme starting TD passes through the prefix
                                    // test alone.
                                    if ((currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length) != "SBFRO") &&
                                    (currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length) != "NROMG") &&
                                    (currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length) != "SBGEN") &&
                                    (currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length).Substring(2, 1) != "N") &&
                                    (currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length).Substring(0, 2) != "TD") &&
                                    (currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length) != "RDFLX") &&
                                    (currentRow.Substring(TDSScheme.StartIndex, TDSScheme.Length) != "MPLUS"))
                                    {
                                        Fileflag = true;
                                        errorList.Add(CreateError(count + 1, "Specified Section Not Valid", additionalField1, branchCode));
                                        isError = true;
                                    }
                                }
                                else
                                {
                                    // 194A and 195 are rejected in any letter case. Any other
                                    // section must appear among the taxForms names.
                                    if (section.Trim().ToUpper() == "194A" || section.Trim().ToUpper() == "195")
                                    {
                                        Fileflag = true;
                                        errorList.Add(CreateError(count + 1, "Section should be other than 194A and 195.", additionalField1, branchCode));
                                        isError = true;
                                    }
                                    else
                                    {
                                        // The comparison is case-sensitive against the names built
                                        // in taxForms, both trimmed.
                                        int idx2 = taxForms.FindIndex(obj => obj.section.Trim() == section.Trim());

                                        if (idx2 == -1)
                                        {
                                            Fileflag = true;
                                            errorList.Add(CreateError(count + 1, "Specify Valid Section", additionalField1, branchCode));
                                            isError = true;
                                        }
                                    }
                                }
                            }

                            if (rbtnInterestPaymentNonTDS.Checked == true)
                            {
                                // The UIN is optional. When it is present it must be exactly 10
                                // characters.
                                string uin = currentRow.Substring(nonTDSUIN.StartIndex, nonTDSUIN.Length).ToString().Trim();

                                if (uin.Length > 0)
                                {

                                    if (uin.Length != 10)
                                    {
                                        Fileflag = true;
                                        errorList.Add(CreateError(count + 1, "Specify proper 15G/15H UIN", additionalField1, branchCode));
                                        isError = true;
                                    }
                                    else
                                    {
                                        // The pattern is not anchored, but it spans ten characters
                                        // and the input is exactly ten long, so the whole UIN must
                                        // match. G000000001 passes, and X123456789 fails.
                                        Regex ItemRegex = new Regex("[GgHh]{1}[0-9]{9}");

                                        if (!ItemRegex.IsMatch(uin))
                                        {
                                            Fileflag = true;
                                            errorList.Add(CreateError(count + 1, "Structure is not proper.  First character of UIN should be G or H followed by 9 numbers.  Ex: G000000001", additionalField1, branchCode));
                                            isError = true;
                                        }

                                        ItemRegex = null;
                                    }
                                }
                            }

                            if (rbtnInterestPayment.Checked == true)
                            {
                                // The paid date is required in interest payment mode, and its
                                // error entries carry the date text in place of additionalField1.
                                paymentDate = currentRow.Substring(tranDateField.StartIndex, tranDateField.Length).Trim().ToString();

                                if (paymentDate.Length > 0)
                                {
                                    // Any text that DateTime.TryParse accepts as an en-GB date
                                    // passes here. The format argument is not applied.
                                    if (!TryParseExactFormat(paymentDate, "dd/MM/yyyy"))
                                    {
                                        Fileflag = true;
                                        errorList.Add(CreateError(count + 1, "Paid/Credited date should be in DD/MM/YYYY format", paymentDate, branchCode));
                                        isError = true;
                                    }
                                    else
                                    {
                                        // The parsed date must fall in the selected calendar
                                        // month. The year in the message is finYear for months 4
                                        // to 12 and finYear + 1 for months 1 to 3.
                                        if (!ValidatePaidDate(Convert.ToDateTime(paymentDate, new System.Globalization.CultureInfo("en-GB"))))
                                        {
                                            Fileflag = true;
                                            errorList.Add(CreateError(count + 1, "Paid/Credited date should be of " + Month + "/" + (month >= 4 ? finYear.ToString() : (finYear + 1).ToString()), paymentDate, branchCode));
                                            isError = true;
                                        }
                                    }
                                }
                                else
                                {
                                    Fileflag = true;
                                    errorList.Add(CreateError(count + 1, "Specify Paid/Credited date", paymentDate, branchCode));
                                    isError = true;
                                }
                            }

                            // Only rows without errors are kept for import, with the branch id
                            // appended as the final µ field.
                            if (!isError)
                            {
                                takedataList.Add(currentRow + "µ" + branchID);
                            }
                            else
                            {
                                isbLast = false;
                            }
                            count++;

                            _status = "Validated " + count + " records..";
                            worker.ReportProgress(1);
                        }
                        #endregion
                    }

                    // The import runs only when the last row set no error and errorList is empty.
                    if (!isError && errorList.Count == 0)
                    {
                        int skip = 0;
                        // Rows are sliced into groups of batchCount. With 250 rows and a
                        // batchCount of 100, the labels read 1 - 100, 101 - 200 and 201 - 300, and
                        // the last slice holds 50 rows. A batchCount of 0 yields no slices.
                        int take = batchCount;
                        while (takedataList.Skip(skip).Take(take).Count() > 0)
                        {
                            List<string> takeData = takedataList.Skip(skip).Take(take).ToList();
                            this._status = "Importing record " + (skip + 1) + " - " + (skip + take);
                            worker.ReportProgress(1);
                            if (!ImportTermDeposit(takeData, errorList, cpf.Code, textPath)) isbLast = false;
                            skip += take;
                        }
                        if (isbLast)
                        {
                            MessageBox.Show("Data Imported Successfully", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            MessageBox.Show("Failed During Importing", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }

                        takedataList = null;

                        // total is reset to 1 after the import loop.
                        total = 1;
                    }
                    else
                    {
                        // When the count is a positive multiple of 50 the list is written and
                        // cleared, so the following block, which writes any remainder, then finds
                        // it empty.
                        if (errorList.Count % 50 == 0 && errorList.Count > 0)
                        {
                            _errorMsg = "Invalid data found..";
                            _status = "Creating error list for " + errorList.Count().ToString() + " records..";

                            GenerateXMLFile(Application.StartupPath + @"\Finacle_Errors.xml", cpf.Code, errorList);

                            worker.ReportProgress(1);
                            _status = "Creation of Error List completed...";
                            errorList = null;
                            errorList = new List<ErrorList>();
                        }

                        if (errorList.Count > 0)
                        {
                            _errorMsg = "Invalid data found..";
                            Errmsg = "Invalid data found..";
                            _status = "Creating Error List for " + errorList.Count + "records..";

                            worker.ReportProgress(1);
                            GenerateXMLFile(Application.StartupPath + @"\Finacle_Errors.xml", cpf.Code, errorList);

                            errorList = null;
                            _status = "Creation of Error List completed...";
                            worker.ReportProgress(1);
                        }
                    }
                }
            }
            finally
            {
                // The finally block runs after an exception as well, so the copy's reader is
                // always released and DeleteFile is always called before the method returns.
                if (p_file != null)
                    p_file.Dispose();

                DeleteFile();
            }
            return isbLast;
        }

        /// <summary>
        /// This function tryparseexact is used for if the value is DateTime or not
        /// </summary>
        private bool TryParseExactFormat(string date, string format)
        {
            // The format argument is not used. Only parseability as an en-GB (day-first) date is
            // tested, whatever the machine's culture.
            DateTime result;
            if (DateTime.TryParse(date, new System.Globalization.CultureInfo("en-GB"), System.Globalization.DateTimeStyles.None, out result))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// month chooses a calendar month inside financial year finYear. Months 4 to 12 fall in
        /// finYear and months 1 to 3 in finYear + 1, with both bounds inclusive.
        /// </summary>
        private bool ValidatePaidDate(DateTime date)
        {
            // For a month value outside 1 to 12 no case runs and the date is accepted.
            bool status = true;
            DateTime minrange;
            DateTime maxrange;

            // The bounds are at midnight. Dates parsed without a time are also at midnight, so a
            // last-day date still passes.
            switch (month)
            {
                case 4:
                    minrange = new DateTime(finYear, 4, 1);
                    maxrange = new DateTime(finYear, 4, 30);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 5:
                    minrange = new DateTime(finYear, 5, 1);
                    maxrange = new DateTime(finYear, 5, 31);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 6:
                    minrange = new DateTime(finYear, 6, 1);
                    maxrange = new DateTime(finYear, 6, 30);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 7:
                    minrange = new DateTime(finYear, 7, 1);
                    maxrange = new DateTime(finYear, 7, 31);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 8:
                    minrange = new DateTime(finYear, 8, 1);
                    maxrange = new DateTime(finYear, 8, 31);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 9:
                    minrange = new DateTime(finYear, 9, 1);
                    maxrange = new DateTime(finYear, 9, 30);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 10:
                    minrange = new DateTime(finYear, 10, 1);
                    maxrange = new DateTime(finYear, 10, 31);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 11:
                    minrange = new DateTime(finYear, 11, 1);
                    maxrange = new DateTime(finYear, 11, 30);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 12:
                    minrange = new DateTime(finYear, 12, 1);
                    maxrange = new DateTime(finYear, 12, 31);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 1:
                    minrange = new DateTime(finYear + 1, 1, 1);
                    maxrange = new DateTime(finYear + 1, 1, 31);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 2:
                    minrange = new DateTime(finYear + 1, 2, 1);
                    // February ends on the 29th only when finYear + 1 is a leap year, and
                    // otherwise on the 28th.
                    maxrange = new DateTime(finYear + 1, 2, DateTime.IsLeapYear(finYear + 1) ? 29 : 28);
                    status = date >= minrange && date <= maxrange;
                    break;

                case 3:
                    minrange = new DateTime(finYear + 1, 3, 1);
                    maxrange = new DateTime(finYear + 1, 3, 31);
                    status = date >= minrange && date <= maxrange;
                    break;
            }
            return status;
        }

        #endregion

        #region Import

        /// <summary>
        /// The import fuction for term deposit, applies the data to the credentials.
        /// </summary>
        public bool ImportTermDeposit(List<string> takedataList, List<ErrorList> errorList, string CurrentBranch, string textPath)
        {
            // A row slice is imported through Import, at most once per call, and a completion log
            // entry is written. The result is true only when an Import call succeeded. If
            // _errorMsg is non-empty, nothing is imported or logged and the result is false.
            string[] takeList;
            bool flag = false;
            StreamWriter sw = null;
            takeList = takedataList.ToArray();

            if (_errorMsg == "")
            {
                // When the non-null row count is a positive multiple of batchCount, the whole
                // slice is imported here. For example, with a batchCount of 100 and 100 rows, this
                // branch runs.
                if (takeList.Where(item => item != null).ToArray().Count() % batchCount == 0 && takeList.Where(item => item != null).Count() > 0)
                {
                    if (Import(takeList))
                    {
                        // takeList is replaced by an array of batchCount nulls, so total grows by
                        // batchCount. The second block then counts zero rows and does not import
                        // again.
                        takeList = new string[batchCount];
                        flag = true;
                        total = total + takeList.Count();
                    }
                    else
                    {
                        this._status = "Importing Failed..";
                        worker.ReportProgress(1);
                        return false;
                    }
                    _errorMsg = "";
                }
            }

            // When the slice was not a multiple of batchCount, such as 50 rows with a batchCount
            // of 100, this block performs the single import.
            if (_errorMsg == "")
            {
                int count = takeList.Where(item => item != null).Count();
                if (count > 0)
                {
                    //Import the remaining.
                    if (Import(takeList))
                    {
                        flag = true;
                        takeList = null;
                        sw = new StreamWriter(textPath, true);
                        sw.Write("Importing successful.." + DateTime.Now);
                        sw.Close();
                        sw.Dispose();
                    }
                    else
                    {
                        this._status = "Importing Failed.. ";
                        worker.ReportProgress(1);
                        return false;
                    }
                }

                //**********************Log Message**********************//

                string logMessage = "Finacle file Completed by admin on " + DateTime.Now.ToString();

                // The completion entry is logged whenever _errorMsg is empty, even if there were
                // no rows to import.
                new Finacle_Import.DB().SaveOltasDetails(logMessage);

                //**********************End Log Message**********************//

                if (flag)
                {
                    this._status = "Data Imported Successfully.";
                    worker.ReportProgress(1);
                }
            }
            // A false result makes the caller clear isbLast and report that importing failed.
            return flag;
        }

        #endregion
    }
}
