/*
 * Checks Form 15G/15H import text files and their field values, and bulk-inserts matched income
 * rows. Structure checks count '^'-separated fields per row and flag non-printable characters,
 * appending ErrorList entries to one caller-owned list that every check shares. Value validators
 * return either a normalized value or an error message, with an out flag saying which. The import
 * maps customer IDs and branch codes to deductee IDs, then to detail and section IDs from the
 * database, before one bulk insert. Form state steers all of this: rdbF15G/rdbF15H pick the form,
 * selectedFinYear and selectedQuarter bound dates, and _status with worker report progress.
 */
using Finacle_Import;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Form15GH;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        /// <summary>
        /// Turns parsed income rows into income records and bulk-inserts them into the Form 15G or
        /// Form 15H income table, chosen by rdbF15G. It returns false only when the insert reports
        /// failure. If no row survives the lookups, nothing is inserted and the result is still
        /// true.
        /// </summary>
        private bool BulkImportForm15GHIncome(List<Form15HIncome> IncomeDetailList)
        {
            bool retResult = true;

            // Distinct keys keep the lookup lists short. Customer IDs are upper-cased first, so
            // IDs that differ only by case collapse into one entry.
            var objBranch = IncomeDetailList.Select(line => new { line.BranchCode }).Distinct().ToList();
            var objReferenceNo = IncomeDetailList.Select(line => new { ReferenceNo = line.CustomerID.ToUpper() }).Distinct().ToList();

            // Each key is followed by a comma, so branches B1 and B2 give "B1,B2,". The trailing
            // comma is cut off in the lookup call below.
            string BranchCodes = "";
            foreach (var l in objBranch)
            {
                BranchCodes += l.BranchCode + ",";
            }

            string ReferenceNos = "";
            foreach (var l in objReferenceNo)
            {
                ReferenceNos += l.ReferenceNo + ",";
            }

            // The result must carry REFERENCENO, BRANCHCODE and DEDUCTEEID columns, which the join
            // below reads. An empty input list sends two empty strings.
            DataTable dtDeducteeID = new DB().GetDeducteeIDBasedonReferenceAndBranch(BranchCodes.EndsWith(",") ? BranchCodes.Remove(BranchCodes.Length - 1) : BranchCodes, ReferenceNos.EndsWith(",") ? ReferenceNos.Remove(ReferenceNos.Length - 1) : ReferenceNos, true);

            // Database values and file IDs are both upper-cased, as the basic import stores them.
            var branchList = (from db in dtDeducteeID.AsEnumerable()
                              join add in IncomeDetailList
                              on new { ReferenceNo = db.Field<string>("REFERENCENO").Trim().ToUpper(), BranchCode = db.Field<string>("BRANCHCODE").Trim().ToUpper() } equals
                              new { ReferenceNo = add.CustomerID.ToUpper(), BranchCode = add.BranchCode }
                              select new Branch
                              {
                                  // The file's branch code is compared as given, while the stored
                                  // one is trimmed and upper-cased. A file branch code with
                                  // lower-case letters or spaces therefore finds no deductee, and
                                  // its rows are dropped.
                                  BranchCode = db.Field<string>("BRANCHCODE").Trim().ToUpper(),
                                  DeducteeID = db.Field<int>("DEDUCTEEID"),
                                  ReferenceNo = db.Field<string>("REFERENCENO").Trim().ToUpper()
                              }).Distinct().ToList();


            dtDeducteeID = null;


            // Comma-joined deductee IDs: IDs 7 and 9 give "7,9" once the trailing comma is
            // removed. The string stays empty when no row matched.
            string DeducteeID = string.Empty;
            foreach (Branch l in branchList)
                DeducteeID = DeducteeID + l.DeducteeID + ",";
            if (!string.IsNullOrEmpty(DeducteeID))
                DeducteeID = DeducteeID.Substring(0, (DeducteeID.Length - 1));

            // Every row's section name is added, duplicates included, so the section lookup gets
            // one entry per income row.
            string sections = string.Empty;
            foreach (Form15HIncome c in IncomeDetailList)
                sections = sections + c.SectionName + ",";
            if (!string.IsNullOrEmpty(DeducteeID))
                sections = sections.Substring(0, (sections.Length - 1));

            // Detail rows are fetched for the current quarter, with 1 for Form 15G and 2 for Form
            // 15H. The result must carry DEDUCTEEID and DETAILID columns.
            DataTable dtDetail = new DB().GetDetailIDBasedonDeducteeID(DeducteeID, quarter, rdbF15G.Checked ? 1 : 2);

            // The result must carry SECTIONNAME and SECTIONID columns for the final join.
            DataTable dtSection = new DB().GetSectionIDBasedonSectionName(sections);

            // Three inner joins chain file row to deductee, deductee to detail row, and section
            // name to section ID. A row that misses any lookup is dropped without an error. A
            // deductee with two detail rows yields two records for each of its file rows, because
            // the join pairs every match. Section names must match exactly, case included, since
            // the anonymous-type keys compare their strings with ordinary equality.
            var incomeList = (from c in
                                  (from c in
                                       (from list in IncomeDetailList
                                        join add in branchList
                                        on new { BranchCode = list.BranchCode.ToUpper(), ReferenceNo = list.CustomerID.Trim().ToUpper() }
                                        equals new { BranchCode = add.BranchCode.ToUpper(), ReferenceNo = add.ReferenceNo.Trim().ToUpper() }
                                        select new { list, add })
                                   join detail in dtDetail.AsEnumerable()
                                   on new { DEDUCTEEID = c.add.DeducteeID } equals new { DEDUCTEEID = detail.Field<int>("DEDUCTEEID") }
                                   select new { c, detail })
                              join Section in dtSection.AsEnumerable()
                              on new { SectionName = c.c.list.SectionName } equals new { SectionName = Section.Field<string>("SECTIONNAME") }
                              select new
                              {
                                  // IncomeID and SlNo are zero in every record. DetailID and
                                  // SectionID come from the lookups, and the PAN, nature and
                                  // amount come straight from the file row.
                                  IncomeID = 0,
                                  SlNo = 0,
                                  DetailID = c.detail.Field<int>("DETAILID"),
                                  PanNo = c.c.list.IdentificationNo,
                                  NatureOfIncome = c.c.list.NatureOfInc,
                                  SectionID = Section.Field<int>("SECTIONID"),
                                  AmtOfIncome = c.c.list.AmtOfInc
                              }).ToList();
            
            // The same radio button that chose the detail lookup picks the target table, so lookup
            // and insert always refer to the same form.
            if (incomeList.Count() > 0)
            {
                if (rdbF15G.Checked == true)
                {
                    if (!new DB().BulkInsert(GetTableFromList(incomeList), "FORM15GINCOME"))
                        retResult = false;
                }
                else
                {
                    if (!new DB().BulkInsert(GetTableFromList(incomeList), "FORM15HINCOME"))
                        retResult = false;
                }
            }
            
            dtDeducteeID = null;
            dtSection = null;

            return retResult;
        }


        #region --- VALIDATION ROUTINES ---
        /// <summary>
        /// Builds one ErrorList entry. Detail names the file kind the row came from, such as Basic
        /// or Income, and callers pass "NA" as the column for whole-row errors.
        /// </summary>
        private ErrorList CreateErrorF15GH(Int32 rowNo, string Detail, string columnNo, string description)
        {
            return new ErrorList()
            {
                RowNo = rowNo,
                Detail = Detail,
                Column_No = columnNo,
                Description = description
            };
        }

        /// <summary>
        /// Validates each comma-separated path whose file name, after the last backslash, exactly
        /// matches the basic or income file of the selected form. Names in other letter cases or
        /// spellings are skipped without notice. An empty file or a blank row shows a message box
        /// and ends the whole check with false. Field-count and character errors are collected in
        /// errorList, and scanning continues. After a matched file is checked, the flag is false if
        /// errorList holds any entry, including entries added before this call.
        /// </summary>
        private void ValideFileStructureF15GH(List<ErrorList> errorList, String filePathF15GH, out bool hasValidStruct)
        {
            _status = "Validating Basic Detail File Structure";
            worker.ReportProgress(1);
            hasValidStruct = true;
            bool hasValidIncome;
            string[] allfiles;
            string[] allfilesName = filePathF15GH.Split(',');
            for (int fln = 0; fln < allfilesName.Length; fln++)
            {
                // '^' is the field separator. StringSplitOptions.None keeps empty fields, so
                // "a^^b" counts as three fields.
                string[] validation = { "^" };
                if (rdbF15G.Checked == true)
                {
                    if (allfilesName[fln].Substring(allfilesName[fln].LastIndexOf("\\") + 1) == "form15G.txt")
                    {
                        allfiles = System.IO.File.ReadAllLines(allfilesName[fln]);
                        //Valid File with no Record
                        if (allfiles.Length < 1)
                        {
                            // The return leaves the method, so files later in the path list are
                            // not checked at all.
                            MessageBox.Show("No Record(s) available to Import", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            hasValidStruct = false;
                            return;
                        }
                        for (int row = 0; row < allfiles.Length; row++)
                        {
                            //Check Number of Colimns Present or not
                            string[] values = allfiles[row].Split(validation, StringSplitOptions.None);
                            // The blank-row test trims first, so a row of only spaces stops the
                            // check with a message and adds no ErrorList entry.
                            if (allfiles[row].Trim().Length == 0)
                            {
                                MessageBox.Show("Blank Row is not Accepted." + "Check Row No." + (row + 1), "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                hasValidStruct = false;
                                return;
                            }

                            // A Form 15G basic row must split into exactly 28 fields, that is, 27
                            // '^' separators. A mismatch is recorded with the count found, and
                            // scanning goes on.
                            int lengthOfLine = 28;
                            if (lengthOfLine != values.Length)
                            {
                                errorList.Add(CreateErrorF15GH((row + 1), "Basic", "NA", "Invalid no. of parameters present in Row No." + (row + 1) + ". Excepted parameters(excluding |) are 28. No. of parameters present: " + values.Length));
                                hasValidStruct = false;
                            }

                            // The character in the literal is turned into a space, so it never
                            // counts as unknown on its own. The regex then flags any remaining
                            // character outside printable ASCII (U+0020 to U+007E), such as a tab.
                            allfiles[row] = allfiles[row].Replace('�', ' ');
                            if (System.Text.RegularExpressions.Regex.IsMatch(allfiles[row], @"[^\u0020-\u007E]"))
                            {
                                errorList.Add(CreateErrorF15GH((row + 1), "Basic", "NA", " Unknown characters found"));
                                hasValidStruct = false;
                            }
                        }

                        if (errorList.Count() > 0)
                        {
                            hasValidStruct = false;
                        }
                    }

                    // The income file goes to ValideFileIncome, and its result replaces
                    // hasValidStruct. Because errorList is shared, errors already recorded for the
                    // basic file still make that result false.
                    if (allfilesName[fln].Substring(allfilesName[fln].LastIndexOf("\\") + 1) == "form15Gacs.txt")
                    {
                        ValideFileIncome(errorList, allfilesName[fln], out hasValidIncome);
                        if (hasValidIncome == true)
                            hasValidStruct = true;
                        else
                            hasValidStruct = false;
                    }
                }
                else
                {
                    // The Form 15H branch repeats the Form 15G checks with its own file names.
                    if (allfilesName[fln].Substring(allfilesName[fln].LastIndexOf("\\") + 1) == "form15H.txt")
                    {
                        allfiles = System.IO.File.ReadAllLines(allfilesName[fln]);
                        //Valid File with no Record
                        if (allfiles.Length < 1)
                        {
                            MessageBox.Show("No Record(s) available to Import", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            hasValidStruct = false;
                            return;
                        }
                        for (int row = 0; row < allfiles.Length; row++)
                        {
                            //Check Number of Colimns Present or not                                          
                            string[] values = allfiles[row].Split(validation, StringSplitOptions.None);
                            if (allfiles[row].Trim().Length == 0)
                            {
                                MessageBox.Show("Blank Row is not Accepted." + "Check Row No." + (row + 1), "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                hasValidStruct = false;
                                return;
                            }

                            // A Form 15H basic row must have exactly 27 fields, one fewer than
                            // Form 15G.
                            int lengthOfLine = 27;
                            if (lengthOfLine != values.Length)
                            {
                                errorList.Add(CreateErrorF15GH((row + 1), "Bsice", "NA", "Invalid no. of parameters present in Row No." + (row + 1) + ". Excepted parameters(excluding |) are 27. No. of parameters present: " + values.Length));
                                hasValidStruct = false;
                            }
                            allfiles[row] = allfiles[row].Replace('�', ' ');
                            if (System.Text.RegularExpressions.Regex.IsMatch(allfiles[row], @"[^\u0020-\u007E]"))
                            {
                                errorList.Add(CreateErrorF15GH((row + 1), "Basic", "NA", " Unknown characters found"));
                                hasValidStruct = false;
                            }
                        }

                        if (errorList.Count() > 0)
                        {
                            hasValidStruct = false;
                        }
                    }

                    if (allfilesName[fln].Substring(allfilesName[fln].LastIndexOf("\\") + 1) == "form15Hacs.txt")
                    {
                        ValideFileIncome(errorList, allfilesName[fln], out hasValidIncome);
                        if (hasValidIncome == true)
                            hasValidStruct = true;
                        else
                            hasValidStruct = false;
                    }
                }
            }
        }

        /// <summary>
        /// Checks one income file. It needs at least one line, no empty line, exactly 7
        /// '^'-separated fields per row, and only printable ASCII after the replacement. It appends
        /// Income entries to the shared errorList, and the flag ends false if the list holds any
        /// entry, including entries from other files.
        /// </summary>
        private void ValideFileIncome(List<ErrorList> errorList, String filePath, out bool hasValidIncome)
        {
            _status = "Validating Income Detail File Structure";
            worker.ReportProgress(1);
            hasValidIncome = true;
            string[] validation = { "^" };
            String[] allfiles = System.IO.File.ReadAllLines(filePath);

            if (allfiles.Length < 1)
            {
                MessageBox.Show("No Record(s) available to Import", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                hasValidIncome = false;
                return;
            }

            for (int row = 0; row < allfiles.Length; row++)
            {
                //Check Number of Colimns Present or not                
                string[] values = allfiles[row].Split(validation, StringSplitOptions.None);
                // Unlike the basic-file test, the row is not trimmed. A row of spaces is not
                // stopped here; it falls through to the field-count check, where it counts as one
                // field.
                if (allfiles[row].Length == 0)
                {
                    MessageBox.Show("Blank Row is not Accepted." + "Check Row No." + (row + 1), "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    hasValidIncome = false;
                    return;
                }
                // Seven fields means six '^' separators per row.
                int lengthOfLine = 7;
                if (lengthOfLine != values.Length)
                {
                    errorList.Add(CreateErrorF15GH((row + 1), "Income", "NA", "Invalid no. of parameters present in Row No." + (row + 1) + ". Excepted parameters(excluding ^) are 6." + "No. of parameters present:" + values.Length));
                    hasValidIncome = false;
                }

                allfiles[row] = allfiles[row].Replace('�', ' ');
                if (System.Text.RegularExpressions.Regex.IsMatch(allfiles[row], @"[^\u0020-\u007E]"))
                {
                    errorList.Add(CreateErrorF15GH((row + 1), "Income", "NA", " Unknown characters found"));
                    hasValidIncome = false;
                }
            }

            if (errorList.Count() > 0)
            {
                hasValidIncome = false;
            }
        }

        /// <summary>
        /// Checks a field's length by the rule named in title. For example, PINCODE must be exactly
        /// 6 characters and MobileNo exactly 10 after trimming. A title with no rule, or one in a
        /// different case such as "Name", returns true. NAME, PINCODE and ADDRESS measure the
        /// untrimmed value, so surrounding spaces count toward their limits.
        /// </summary>
        private bool ValidateLength(string value, string title)
        {

            if (title == "NAME")
            {
                if (value.Length > 75)
                    return false;
            }
            if (title == "PINCODE")
            {
                if (value.Length != 6)
                    return false;
            }
            if (title == "ADDRESS")
            {
                if (value.Length > 25)
                    return false;
            }
            if (title == "MobileNo")
            {
                if (value.Trim().Length != 10)
                    return false;
            }
            // Amount and Amount1 both cap the trimmed value at 9 characters, so 999999999 passes
            // and 1000000000 fails.
            if (title == "Amount")
            {
                if (value.Trim().Length > 9 && value != "0")
                    return false;
            }
            if (title == "Amount1")
            {
                if (value.Trim().Length > 9)
                    return false;
            }
            if (title == "Forms")
            {
                if (value.Trim().Length > 4)
                    return false;
            }
            if (title == "Nature")
            {
                if (value.Trim().Length > 125)
                    return false;
            }
            if (title == "Employee")
            {
                if (value.Trim().Length > 20)
                    return false;
            }
            if (title == "Designation")
            {
                if (value.Trim().Length > 20)
                    return false;
            }

            // Phone must be exactly 15 characters after trimming, unlike MobileNo's 10.
            if (title == "Phone")
            {
                if (value.Trim().Length != 15)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the input unchanged when it is valid, or an error message with hasValidUIN
        /// false. A valid value has exactly 10 characters and starts with 'H' when rdbF15H is
        /// checked, otherwise with 'G'. For example, "G000000001" passes for Form 15G. Only the
        /// first character's content is tested.
        /// </summary>
        private string ValidateUIN(string UINValue, int branchID, out bool hasValidUIN)
        {
            hasValidUIN = true;
            if (UINValue.Length == 10)
            {
                string UINPrefix = UINValue.Substring(0, 1);
                string UINNumber = UINValue.Substring(1, 9);
                if (rdbF15H.Checked == true)
                {
                    if (UINPrefix != "H")
                    {
                        hasValidUIN = false;
                        return UINValue = "Specify First Character of UniqueID Number should be 'H'.";
                    }
                }
                else
                {
                    if (UINPrefix != "G")
                    {
                        hasValidUIN = false;
                        return UINValue = "Specify First Character of UniqueID Number should be 'G'.";
                    }
                }
            }
            else
            {
                hasValidUIN = false;
                return UINValue = "Specify UniqueID Number should be of 10 Digits";
            }


            return UINValue;
        }

        /// <summary>
        /// Parses a date of birth and checks that the customer is at least 60 by 31 March of the
        /// year the selected financial year ends. cnt is that year: the first four characters of
        /// selectedFinYear plus one, so "2023-24" gives 2024. On success it returns day/month/year
        /// and sets hasValidDOB. Otherwise it returns a message and leaves the flag false. Empty or
        /// whitespace-only input comes back unchanged with the flag false.
        /// </summary>
        private string ValidateDOB(string hasDOBValue, out bool hasValidDOB)
        {
            hasValidDOB = false;
            string DOBValue = string.Empty;
            int cnt = Convert.ToInt32(selectedFinYear.ToString().Substring(0, 4)) + 1;
            int[] dtTmp2 = new int[3];
            string[] numArray1 = null;
            int partCount = 0;
            DOBValue = hasDOBValue.Trim();

            if (DOBValue.Length > 0)
            {
                // The first separator found after the first character decides the split, tried in
                // the order slash, backslash, dot, hyphen, comma, space. "15-06-1964" splits on
                // '-' into three parts. A string with none of these separators gets the format
                // message.
                if (DOBValue.IndexOf('/') > 0)
                    numArray1 = DOBValue.Split(new char[1] { '/' });
                else if (DOBValue.IndexOf('\\') > 0)
                    numArray1 = DOBValue.Split(new char[1] { '\\' });
                else if (DOBValue.IndexOf('.') > 0)
                    numArray1 = DOBValue.Split(new char[1] { '.' });
                else if (DOBValue.IndexOf('-') > 0)
                    numArray1 = DOBValue.Split(new char[1] { '-' });
                else if (DOBValue.IndexOf(',') > 0)
                    numArray1 = DOBValue.Split(new char[1] { ',' });
                else if (DOBValue.IndexOf(' ') > 0)
                    numArray1 = DOBValue.Split(new char[1] { ' ' });
                else
                {
                    hasDOBValue = "Date should be in dd-MM-yyyy";
                    return hasDOBValue;
                }

                for (int index = 0; index < numArray1.Length; ++index)
                {
                    // dtTmp2 has exactly three slots, so a fourth part, like a non-numeric one, is
                    // reported here.
                    if (numArray1[index].Trim() == "" || partCount == dtTmp2.Length || !int.TryParse(numArray1[index].Trim(), out _))
                    {
                        hasDOBValue = "Date should be in dd-MM-yyyy";
                        return hasDOBValue;
                    }
                    // Parts fill dtTmp2 in order as day, month, year. With only two parts the year
                    // slot stays 0, and the zero check below rejects it.
                    dtTmp2[partCount++] = Convert.ToInt32(numArray1[index].Trim());
                }
                if (dtTmp2.Length != 3)
                {
                    hasDOBValue = "Not a valid date";
                    return hasDOBValue;
                }

                for (int Count = 0; Count < dtTmp2.Length; ++Count)
                {
                    if (dtTmp2[Count] == 0)
                    {
                        hasDOBValue = "Not a valid date";
                        return hasDOBValue;
                    }
                }

                dtTmp2[0] = dtTmp2[0];
                dtTmp2[1] = dtTmp2[1];
                for (int Count1 = 0; Count1 < dtTmp2.Length; ++Count1)
                {
                    if ((Count1 == 0 || Count1 == 1) && dtTmp2[Count1].ToString().Length == 1)
                    {
                        dtTmp2[Count1] = dtTmp2[Count1];
                    }
                    if (Count1 == 2)
                    {
                        if (dtTmp2[Count1].ToString().Length == 1)
                        {
                            dtTmp2[Count1] = 200 + dtTmp2[Count1];
                        }
                        else if (dtTmp2[Count1].ToString().Length == 2)
                        {
                            dtTmp2[Count1] = 20 + dtTmp2[Count1];
                        }
                        else if (dtTmp2[Count1].ToString().Length == 3)
                        {
                            dtTmp2[Count1] = 2 + dtTmp2[Count1];
                        }
                    }
                }
                for (int Count2 = 0; Count2 < dtTmp2.Length; ++Count2)
                {
                    // A customer who turns 60 in the end year passes only if born January to
                    // March. With cnt 2024, 15-06-1964 is rejected and 15-03-1964 is accepted.
                    if ((cnt - dtTmp2[2]) == 60 && dtTmp2[1] > 3)
                    {
                        hasDOBValue = "Specify Customer Age should be 60 year old end of the financial year 31-3-" + cnt;
                        return hasDOBValue;
                    }
                    // The combined test needs age of at least 60, a year from 1900, day 1–31 and
                    // month 1–12. April, June, September and November allow at most 30 days.
                    // February allows 29 days when the year divides by 4, otherwise 28. Any
                    // failure, even a bad calendar date such as 31-04-1950, returns the age
                    // message.
                    if (!((cnt - dtTmp2[2]) >= 60 && dtTmp2[2] >= 1900 && dtTmp2[0] >= 1 && dtTmp2[0] <= 31 && dtTmp2[1] >= 1 && dtTmp2[1] <= 12 &&
                        ((dtTmp2[1] != 1) && (dtTmp2[1] != 3) && (dtTmp2[1] != 5) && (dtTmp2[1] != 7) && (dtTmp2[1] != 8) && (dtTmp2[1] != 10) && (dtTmp2[1] != 12) || dtTmp2[0] <= 31) &&
                        ((dtTmp2[1] != 4) && (dtTmp2[1] != 6) && (dtTmp2[1] != 9) && (dtTmp2[1] != 11) || dtTmp2[0] <= 30) &&
                        (dtTmp2[2] % 4 != 0 || dtTmp2[1] != 2 || dtTmp2[0] <= 29) &&
                        (!(dtTmp2[2] % 4 != 0 && dtTmp2[1] == 2) || dtTmp2[0] <= 28)))
                    {
                        hasDOBValue = "Specify Customer Age should be 60 year old end of the financial year 31-3-" + cnt;
                        return hasDOBValue;
                    }
                }
                // Integer parsing drops zero padding, so "05-03-1964" comes back as "5/3/1964".
                hasDOBValue = Convert.ToString(dtTmp2[0]) + '/' + Convert.ToString(dtTmp2[1]) + '/' + Convert.ToString(dtTmp2[2]);
                hasValidDOB = true;
                return hasDOBValue;
            }
            else
                return hasDOBValue;
        }

        /// <summary>
        /// Maps a PAN status name, in any letter case, to a code: INDIVIDUAL 1, HUF 2, AOP/BOI 3,
        /// AOP(TRUST) 4, LOCAL AUTHORITY 5, ARTIFICIAL JURIDICAL PERSON 6, CO-OPERATIVE SOCIETY 7.
        /// Any other text, empty included, maps to 8. hasValidPanStatus is true on every return.
        /// </summary>
        private string ValidatePANStatus(String panValue, string PanStatus, out bool hasValidPanStatus)
        {
            hasValidPanStatus = false;
            String lastNameChar = panValue == "" ? "" : panValue.Substring(3, 1).ToString();
            hasValidPanStatus = true;
            PanStatus = (PanStatus.ToUpper() == "INDIVIDUAL" ? "1" : PanStatus.ToUpper() == "HUF" ? "2" : PanStatus.ToUpper() == "AOP/BOI" ? "3" : PanStatus.ToUpper() == "AOP(TRUST)" ? "4" : PanStatus.ToUpper() == "LOCAL AUTHORITY" ? "5" : PanStatus.ToUpper() == "ARTIFICIAL JURIDICAL PERSON" ? "6" : PanStatus.ToUpper() == "CO-OPERATIVE SOCIETY" ? "7" : "8");
            return PanStatus;
        }

        /// <summary>
        /// Returns an empty string when the address passes, otherwise a message beginning "EmailID
        /// is not correct. ". The 75-character limit applies to the trimmed value, but the pattern
        /// is matched against the value as given, so leading or trailing spaces fail it. An empty
        /// address fails the pattern and gets the format message.
        /// </summary>
        private string ValidateEmailID(string EmailID)
        {
            string ErrMessage = string.Empty;
            string RetMessage = "EmailID is not correct. ";

            if (EmailID.Trim().Length > 75)
            {
                return RetMessage + "EmailID should be of 75 characters.";
            }
            else
            {
                // Letters match in either case. \A and \Z anchor the whole string.
                Regex regex = new Regex(@"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);

                if (!(regex.IsMatch(EmailID)))
                {
                    ErrMessage = "Check for Email Address is in an valid format.";
                }
                if (!string.IsNullOrEmpty(ErrMessage))
                    ErrMessage = RetMessage + ErrMessage;
                return ErrMessage;
            }
        }

        /// <summary>
        /// Parses a financial year such as "2023-24" and returns its first part, "2023", with
        /// hasValidFinYear true. It takes the same separators as the date checks and needs exactly
        /// two non-empty numeric parts. A zero part, as in "2023-0", gives "Not a valid year".
        /// Empty input is returned unchanged with the flag false.
        /// </summary>
        private string ValidateFinYear(string hasFinYear, out bool hasValidFinYear)
        {
            hasValidFinYear = false;
            string FinYear = string.Empty;
            int cnt = Convert.ToInt32(selectedFinYear.ToString().Substring(0, 4));
            int[] finYear = new int[2];
            string[] numArray = null;
            int partCount = 0;
            FinYear = hasFinYear.Trim();

            if (FinYear.Length > 0)
            {
                if (FinYear.IndexOf('/') > 0)
                    numArray = FinYear.Split(new char[1] { '/' });
                else if (FinYear.IndexOf('\\') > 0)
                    numArray = FinYear.Split(new char[1] { '\\' });
                else if (FinYear.IndexOf('.') > 0)
                    numArray = FinYear.Split(new char[1] { '.' });
                else if (FinYear.IndexOf('-') > 0)
                    numArray = FinYear.Split(new char[1] { '-' });
                else if (FinYear.IndexOf(',') > 0)
                    numArray = FinYear.Split(new char[1] { ',' });
                else if (FinYear.IndexOf(' ') > 0)
                    numArray = FinYear.Split(new char[1] { ' ' });
                else
                {
                    hasFinYear = "Date should be in yyyy-yy";
                    return hasFinYear;
                }

                for (int index = 0; index < numArray.Length; ++index)
                {
                    // finYear has two slots, so a third part, like a non-numeric one, is reported.
                    if (numArray[index].Trim() == "" || partCount == finYear.Length || !int.TryParse(numArray[index].Trim(), out _))
                    {
                        hasFinYear = "Date should be in yyyy-yy";
                        return hasFinYear;
                    }
                    finYear[partCount++] = Convert.ToInt32(numArray[index].Trim());
                }
                if (finYear.Length != 2)
                {
                    hasFinYear = "Not a valid year";
                    return hasFinYear;
                }

                for (int Count = 0; Count < finYear.Length; ++Count)
                {
                    if (finYear[Count] == 0)
                    {
                        hasFinYear = "Not a valid year";
                        return hasFinYear;
                    }
                }

                finYear[0] = finYear[0];
                finYear[1] = finYear[1];
                for (int Count1 = 0; Count1 < finYear.Length; ++Count1)
                {
                    if (Count1 == 0)
                    {
                        if (finYear[Count1].ToString().Length == 4)
                        {
                            finYear[Count1] = finYear[Count1];
                        }
                    }
                    if (Count1 == 1 && finYear[Count1].ToString().Length == 2)
                    {
                        finYear[Count1] = finYear[Count1];
                    }
                }
                for (int Count2 = 0; Count2 < finYear.Length; ++Count2)
                {
                    // The first part is rejected when it is below 1900 and not above cnt, the
                    // first four characters of selectedFinYear; with cnt 2023, "1850-51" fails.
                    // The second part only needs to be numeric and non-zero.
                    if ((cnt >= finYear[0]) && finYear[0] < 1900)
                    {
                        hasFinYear = "Not a Valid year";
                        return hasFinYear;
                    }
                }
                hasFinYear = Convert.ToString(finYear[0]);
                hasValidFinYear = true;
                return hasFinYear;
            }
            else
                return hasFinYear;
        }

        /// <summary>
        /// Parses a day-month-year date with the same separator and part rules as ValidateDOB and
        /// returns day/month/year, so "29-02-2020" gives "29/2/2020". There is no age test. The
        /// year must lie between 1900 and cnt. Empty input is returned unchanged with hasDateFormat
        /// false.
        /// </summary>
        private string ValidateDateFormat(string DateFormat, out bool hasDateFormat)
        {
            hasDateFormat = false;
            string dateFormat = string.Empty;
            int cnt = Convert.ToInt32(selectedFinYear.ToString().Substring(0, 4));
            // With selectedFinYear starting "2023", cnt is 2023 in any other quarter and 2024 in
            // quarter "4", so a 2024 date passes only in quarter 4.
            if (selectedQuarter == "4")
            {
                cnt = cnt + 1;
            }
            int[] dtFormat = new int[3];
            string[] numArray1 = null;
            int partCount = 0;
            dateFormat = DateFormat.Trim();

            if (dateFormat.Length > 0)
            {
                if (dateFormat.IndexOf('/') > 0)
                    numArray1 = dateFormat.Split(new char[1] { '/' });
                else if (dateFormat.IndexOf('\\') > 0)
                    numArray1 = dateFormat.Split(new char[1] { '\\' });
                else if (dateFormat.IndexOf('.') > 0)
                    numArray1 = dateFormat.Split(new char[1] { '.' });
                else if (dateFormat.IndexOf('-') > 0)
                    numArray1 = dateFormat.Split(new char[1] { '-' });
                else if (dateFormat.IndexOf(',') > 0)
                    numArray1 = dateFormat.Split(new char[1] { ',' });
                else if (dateFormat.IndexOf(' ') > 0)
                    numArray1 = dateFormat.Split(new char[1] { ' ' });
                else
                {
                    DateFormat = "Date should be in dd-MM-yyyy";
                    return DateFormat;
                }

                for (int index = 0; index < numArray1.Length; ++index)
                {
                    if (numArray1[index].Trim() == "" || partCount == dtFormat.Length || !int.TryParse(numArray1[index].Trim(), out _))
                    {
                        DateFormat = "Date should be in dd-MM-yyyy";
                        return DateFormat;
                    }
                    dtFormat[partCount++] = Convert.ToInt32(numArray1[index].Trim());
                }

                if (dtFormat.Length != 3)
                {
                    DateFormat = "Not a valid date";
                    return DateFormat;
                }

                for (int Count = 0; Count < dtFormat.Length; ++Count)
                {
                    if (dtFormat[Count] == 0)
                    {
                        DateFormat = "Not a valid date";
                        return DateFormat;
                    }
                }

                dtFormat[0] = dtFormat[0];
                dtFormat[1] = dtFormat[1];
                for (int Count1 = 0; Count1 < dtFormat.Length; ++Count1)
                {
                    if ((Count1 == 0 || Count1 == 1) && dtFormat[Count1].ToString().Length == 1)
                    {
                        dtFormat[Count1] = dtFormat[Count1];
                    }
                    if (Count1 == 2)
                    {
                        if (dtFormat[Count1].ToString().Length == 1)
                        {
                            dtFormat[Count1] = 200 + dtFormat[Count1];
                        }
                        else if (dtFormat[Count1].ToString().Length == 2)
                        {
                            dtFormat[Count1] = 2000 + dtFormat[Count1];
                        }
                        else if (dtFormat[Count1].ToString().Length == 3)
                        {
                            dtFormat[Count1] = 2 + dtFormat[Count1];
                        }
                    }
                }
                for (int Count2 = 0; Count2 < dtFormat.Length; ++Count2)
                {
                    // Day and month follow the same calendar rules as ValidateDOB, with the leap
                    // test using only divisibility by 4. For example, "30-02-2020" gives "Not a
                    // Valid Date".
                    if (!(dtFormat[2] <= cnt && dtFormat[2] >= 1900 && dtFormat[0] >= 1 && dtFormat[0] <= 31 && dtFormat[1] >= 1 && dtFormat[1] <= 12 &&
                        ((dtFormat[1] != 1) && (dtFormat[1] != 3) && (dtFormat[1] != 5) && (dtFormat[1] != 7) && (dtFormat[1] != 8) && (dtFormat[1] != 10) && (dtFormat[1] != 12) || dtFormat[0] <= 31) &&
                        ((dtFormat[1] != 4) && (dtFormat[1] != 6) && (dtFormat[1] != 9) && (dtFormat[1] != 11) || dtFormat[0] <= 30) &&
                        (dtFormat[2] % 4 != 0 || dtFormat[1] != 2 || dtFormat[0] <= 29) &&
                        (!(dtFormat[2] % 4 != 0 && dtFormat[1] == 2) || dtFormat[0] <= 28)))
                    {
                        DateFormat = "Not a Valid Date";
                        return DateFormat;
                    }
                }

                // Output drops zero padding, so "05-03-2021" becomes "5/3/2021".
                DateFormat = Convert.ToString(dtFormat[0]) + '/' + Convert.ToString(dtFormat[1]) + '/' + Convert.ToString(dtFormat[2]);
                hasDateFormat = true;
                return DateFormat;
            }
            else
                return DateFormat;
        }
        #endregion --- VALIDATION ROUTINES ---
    }
}
