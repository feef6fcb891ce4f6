/*
 * Validates Form 15G/15H declaration fields, writes a fixed-width error report, and runs the
 * salary-detail text import. Each validator returns a string and sets an out flag, and callers
 * must check the flag because the returned string can be either the input or an error message. The
 * error path caps the list, converts it to a DataSet and writes error.txt into errorPath. The
 * import copies the chosen text file into a per-year working folder, then validates, imports or
 * reports errors, and publishes status through worker.ReportProgress.
 */
using Relyon.TDS.BusinessObjects;
using Relyon.Framework.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Relyon.DataAccess.LinqBridge.LinqToSql;
using Ionic.Zip;
namespace SampleForBulkImport
{   
    public partial class FinacleImport : System.Windows.Forms.Form
    {
        /// <summary>
        /// Reads both dates by fixed position (day 0-1, month 3-4, year 6-9), so the separator
        /// characters are ignored. For example, declaration 10/05/2020 and payment 09/05/2020 give
        /// a positive Compare, which clears the flag and returns the message. Malformed strings
        /// throw from Substring, Convert or the DateTime constructor.
        /// </summary>
        private string ValidateDateIncomePaid(string DeclarationDate, string DateIncomePaid, out bool hasDateIncomePaid)
        {
            hasDateIncomePaid = true;
            // An empty declaration date fails with the same message; an empty payment date is not
            // caught here and throws.
            if (DeclarationDate != "")
            {
                int DDDay = Convert.ToInt32(DeclarationDate.Substring(0, 2));
                int DDMonth = Convert.ToInt32(DeclarationDate.Substring(3, 2));
                int DDYear = Convert.ToInt32(DeclarationDate.Substring(6, 4));
                int DIPDay = Convert.ToInt32(DateIncomePaid.Substring(0, 2));
                int DIPMonth = Convert.ToInt32(DateIncomePaid.Substring(3, 2));
                int DIPYear = Convert.ToInt32(DateIncomePaid.Substring(6, 4));
                DateTime DecDate = new DateTime(DDYear, DDMonth, DDDay);
                DateTime IncmDate = new DateTime(DIPYear, DIPMonth, DIPDay);
                int result = DateTime.Compare(DecDate, IncmDate);
                //Payment Date should be same or greater than declaration date
                if (result > 0)
                {
                    // The parameter is reused to carry the message back, so the returned string
                    // alone does not show success.
                    DateIncomePaid = "Payment Date should be same or greater than declaration date ";
                    hasDateIncomePaid = false;
                    return DateIncomePaid;
                }
            }
            else
            {
                DateIncomePaid = "Payment Date should be same or greater than declaration date ";
                hasDateIncomePaid = false;
                return DateIncomePaid;
            }
            return DateIncomePaid;
        }
        /// <summary>
        /// The flag is set only for the listed sections, or for 194D when the year parsed from the
        /// first four characters of selectedFinYear is after 2016. For example, 194D passes with
        /// 2017 but fails with 2016. The section string is returned unchanged in every case.
        /// </summary>
        private string ValidateSection(string Section, out bool hasValidSection)
        {
            hasValidSection = false;

            //Validation 
            int selectedFinYearStart = Convert.ToInt32(selectedFinYear.ToString().Substring(0, 4));

            if (Section == "192A" || Section == "193" || Section == "194" || Section == "194A" || Section == "194DA" || Section == "194EE" || Section == "194I")
            {
                hasValidSection = true;
                return Section;
            }
            else if (selectedFinYearStart > 2016)
            {
                if (Section == "194D")
                {
                    hasValidSection = true;
                    return Section;
                }
            }
            else
                return Section;
            return Section;
        }
        /// <summary>
        /// Sections 194 and 194EE need PanType "P"; any other type clears the flag, and all other
        /// sections pass.
        /// </summary>
        private string ValidateSectionPAN(string PanType, string Section, out bool hasValidSectionPAN)
        {
            hasValidSectionPAN = true;
            if ((Section == "194" || Section == "194EE") && PanType != "P")
            {
                hasValidSectionPAN = false;
                return Section;
            }
            return Section;
        }
        /// <summary>
        /// Lists over 100,000 rows are cut to the first 100,000 after a notice. The element type
        /// comes from the list's generic argument so ListConvertor can build matching columns.
        /// </summary>
        private bool GenerateErrorFileF15GH(List<ErrorList> errorList)
        {
            DataSet dataset;
            if (errorList.Count > 100000)
            {
                MessageBox.Show("Error records are more than 1 Lakh." + "\n" + "Showing First 1 Lakh Errors.", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                dataset = ListConvertor.ConvertToDataSet(errorList.GetType().GetGenericArguments()[0], errorList.GetRange(0, 100000));
            }
            else
            {
                dataset = ListConvertor.ConvertToDataSet(errorList.GetType().GetGenericArguments()[0], errorList);
            }

            DataSet _errordataset = new DataSet();
            // The first table is copied under the name Errors1 into a fresh DataSet that the
            // writer overload reads.
            DataTable _dt = dataset.Tables[0].Copy();
            _dt.TableName = "Errors1";
            _errordataset.Tables.Add(_dt);
            GenerateErrorFileF15GH(_errordataset, errorPath);
            // Returns false in every case, including when the file was written.
            return false;
        }

        /// <summary>
        /// Picks columns by index (2 line number, 11 detail, 7 parameter number, 5 description), so
        /// the layout depends on the column order ListConvertor builds from ErrorList. Reordering
        /// those properties would shift the report.
        /// </summary>
        private void GenerateErrorFileF15GH(DataSet errorset, string filepath)
        {
            string path = filepath;
            if (File.Exists(path + "\\error.txt"))
            {
                File.Delete(path + "\\error.txt");
            }

            StreamWriter Writer = new StreamWriter(path + "\\error.txt");
            string filler = "";
            // The padding of 189 - 50 = 139 spaces stretches the header to match the 190-dash
            // separator lines.
            Writer.WriteLine("| Line No.   | Detail | Parameter No. | Description" + filler.PadRight(189 - 50, ' ') + "|");
            Writer.WriteLine("|" + filler.PadRight(190, '-') + "|");
            foreach (DataRow rows in errorset.Tables[0].Rows)
            {
                filler = "| " + rows[2].ToString().PadRight(11) + "| " + rows[11].ToString().PadRight(7) + "| " + rows[7].ToString().PadRight(14) + "| " + rows[5].ToString().PadRight(150) + "| ";
                Writer.WriteLine(filler);
            }
            filler = "";
            Writer.WriteLine("|" + filler.PadRight(190, '-') + "|");

            Writer.Dispose();
            // Sets the message before reporting progress so the progress handler sees it.
            _errorMsg = "Error Message";
            worker.ReportProgress(1);
        }

        /// <summary>
        /// The filePath argument is overwritten; the source actually read is the sourceFilePath
        /// field.
        /// </summary>
        protected void ImportFileSalaryDetail(String filePath)
        {
            _status = "Importing has been initiated";
            worker.ReportProgress(1);

            bool success;
            string path = string.Empty;
            branchFolder = string.Empty;

            // The base is two levels above the startup folder; UserFiles, FinancialYear, 1 and
            // TextImport are created one level at a time.
            DirectoryInfo info = Directory.GetParent(Directory.GetParent(Application.StartupPath).FullName);
            path = info.FullName;
            branchFolder = path + "\\UserFiles";
            CreateFolder(branchFolder);
            branchFolder = branchFolder + "\\" + FinancialYear;
            CreateFolder(branchFolder);
            branchFolder = branchFolder + "\\" + "1";
            CreateFolder(branchFolder);
            branchFolder = branchFolder + "\\" + "TextImport";
            CreateFolder(branchFolder);
            errorPath = branchFolder;

            if (sourceFilePath.Length > 0)
            {
                // The comparison is case-sensitive, so only ".TXT" or ".txt" pass; ".Txt" is
                // rejected.
                if (Path.GetExtension(sourceFilePath).Equals(".TXT") || Path.GetExtension(sourceFilePath).Equals(".txt"))
                {
                    filePath = branchFolder + "\\" + fileName;

                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    File.Copy(sourceFilePath, filePath, true);
                    List<ErrorList> errorList = new List<ErrorList>();
                    // When validation fails, an error file is written only if errors were
                    // collected; otherwise nothing is shown here.
                    ValideFileStructureSalaryDetail(errorList, filePath, out success);
                    if (success)
                    {
                        if (ImportSalaryDetail(errorList, filePath))
                        {
                            // A warning found during import replaces the success message with a
                            // request to correct PANs and import again.
                            if (HasWarningError)
                            {
                                MessageBox.Show("Review the data and provide proper PAN.\nAfter review, import again.", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                _status = "Review the data and provide proper PAN.";
                                worker.ReportProgress(1);
                            }
                            else
                            {
                                _status = "Data Imported Successfully";
                                worker.ReportProgress(1);
                                MessageBox.Show("Data Imported Successfully", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                        else
                        {
                            _status = "Failed During Importing";
                            worker.ReportProgress(1);
                            MessageBox.Show("Failed During Importing", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        if (errorList.Count > 0)
                        {
                            GenerateErrorFileSalaryDetail(errorList);
                        }
                    }
                    // Runs after every accepted text file, whether import succeeded, failed or
                    // stopped at validation.
                    DeleteFile();
                }
                else
                {
                    MessageBox.Show("Select only TEXT File", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }
        }
    }
}
