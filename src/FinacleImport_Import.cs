/*
 * Validates a caret-delimited salary detail file, writes the errors it finds to XML and, when a
 * stylesheet is present, to an HTML report, and computes income tax and cess from slab widths
 * chosen by financial year and age category. Validation adds row-numbered entries to an error list
 * supplied by the caller. GenerateErrorFileSalaryDetail turns that list into a DataSet through
 * ListConvertor and writes it to disk. Progress is reported through worker.ReportProgress after
 * the shared _status or _errorMsg field is set. The static fields hold import state that every
 * instance of the form shares, and InitializeComponent builds the window and wires its events.
 */
using Relyon.Framework;
using Relyon.Framework.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        #region Variables
        /// <summary>
        /// ValideFileStructureSalaryDetail sets this to 65 for every row it checks.
        /// </summary>
        static int sdColNo = 0;
        static string _fileName = string.Empty;
        private static string bsrcode = string.Empty;
        static string filePath = "";
        static string sNoBranchCode = "0";
        static string dedsNoBranchCode = "0";
        static string errorFilePath = "";
        static string Month = string.Empty;
        static int finYear = 0;
        static int _branchID = 0;
        static int serialno = 0;
        static int spanReference = 0;
        static int sPanBranchCode = 0;
        static int serialNo = 0;
        static int dedbranchID = 0;
        static int dedserialNo = 0;
        static int dedformid = 0;
        static int batchCount = 5000;
        static int batchCount15GH = 1000;
        static int batchCountSalary = 1000;
        public partial struct ImportChapterVIA
        {
            public string ReferenceNo { get; set; }
            public int BranchID { get; set; }
        }
        #endregion

        #region  Private Methods

        /// <summary>
        /// Reads the whole file, then checks each line for blank content, the field count and
        /// characters outside printable ASCII. A blank line stops the scan at once with a message
        /// box. Other problems are added to errorList and the scan goes on, so one row can add two
        /// errors. An empty file shows a message and sets false without adding anything to
        /// errorList. Errors the caller had already put in errorList also force false at the end.
        /// </summary>
        private void ValideFileStructureSalaryDetail(List<ErrorList> errorList, string filePath, out bool hasValidStruct)
        {
            _status = "Validating Salary Detail File Structure";
            worker.ReportProgress(1);
            hasValidStruct = true;
            // The whole file is read into memory, and an exception from the read, such as a
            // missing file, goes straight to the caller.
            string[] lines = File.ReadAllLines(filePath);

            string[] delimiter = new string[] { "^" };


            if (lines.Length < 1)
            {
                MessageBox.Show("No Record(s) available to Import", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                hasValidStruct = false;
            }
            else
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    // StringSplitOptions.None keeps empty fields, so "a^^b" gives three values and
                    // a row with 126 carets gives 127 values.
                    string[] values = lines[i].Split(delimiter, StringSplitOptions.None);

                    // A line of only whitespace counts as blank. The early return leaves the
                    // remaining rows unchecked, and any errors already collected stay in the list.
                    // Row numbers in messages start at 1.
                    if (lines[i].Trim().Length == 0)
                    {
                        MessageBox.Show("Blank Row is not Accepted.Check Row No." + (i + 1), "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        hasValidStruct = false;
                        return;
                    }

                    // A row must have exactly 127 values, that is 126 caret separators, even when
                    // trailing fields are empty.
                    int expectedFieldCount = 127;
                    sdColNo = 65;

                    if (expectedFieldCount != values.Length)
                    {
                        errorList.Add(CreateErrorSalaryDetail((i + 1), "NA", "Invalid no. of parameters present in Row No." + (i + 1) + ". Excepted parameters(excluding ^) are " + expectedFieldCount.ToString() + ". No. of parameters present: " + values.Length));
                        hasValidStruct = false;
                    }

                    // Only this in-memory copy of the line changes, turning the Unicode
                    // replacement character into a space so it is not reported below. The file on
                    // disk is not changed.
                    lines[i] = lines[i].Replace('�',' ');
                    // The pattern matches any character outside space through tilde, such as a tab
                    // or an accented letter. A row gets one error however many such characters it
                    // holds.
                    if (System.Text.RegularExpressions.Regex.IsMatch(lines[i], "[^\\u0020-\\u007E]"))
                    {
                        errorList.Add(CreateErrorSalaryDetail((i + 1), "NA", " Unknown characters found"));
                        hasValidStruct = false;
                    }
                }

                if (errorList.Count() > 0)
                {
                    hasValidStruct = false;
                }
            }
        }
        /// <summary>
        /// Validation passes "NA" as the column because its checks apply to the whole row.
        /// </summary>
        private ErrorList CreateErrorSalaryDetail(int rowNo, string columnNo, string description)
        {
            return new ErrorList { RowNo = rowNo, Column_No = columnNo, Description = description };
        }
        /// <summary>
        /// Keeps at most the first 100000 errors, copies them into a table named Errors1 in a new
        /// DataSet and writes the output files. It always returns false.
        /// </summary>
        private bool GenerateErrorFileSalaryDetail(List<ErrorList> errorList)
        {
            DataSet errorSet;

            if (errorList.Count > 100000)
            {
                MessageBox.Show("Error records are more than 1 Lakh.\nShowing First 1 Lakh Errors.", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                // GetRange(0, 100000) takes entries 0 through 99999. A list of exactly 100000
                // errors takes the other branch and is written in full.
                errorSet = ListConvertor.ConvertToDataSet(typeof(ErrorList), errorList.GetRange(0, 100000));
            }
            else
            {
                errorSet = ListConvertor.ConvertToDataSet(typeof(ErrorList), errorList);
            }

            DataSet errorsetcopy = new DataSet();
            // The copy is needed because a DataTable that already belongs to one DataSet cannot be
            // added to another. WriteXml writes each row as an Errors1 element under the
            // DocumentElement root set below.
            DataTable table = errorSet.Tables[0].Copy();
            table.TableName = "Errors1";
            errorsetcopy.Tables.Add(table);

            GenerateErrorFileSalaryDetail(errorsetcopy, this.errorPath);
            return false;
        }
        /// <summary>
        /// Always writes ErrorsSalaryDetail.xml to path. An HTML file is produced only when the
        /// stylesheet exists. _errorMsg is set and progress reported whether or not the HTML was
        /// written.
        /// </summary>
        private void GenerateErrorFileSalaryDetail(DataSet errorset, string path)
        {
            errorset.DataSetName = "DocumentElement";
            errorset.WriteXml(path + "\\ErrorsSalaryDetail.xml");
            // Goes two folders up from the startup folder, so a startup path a\b\c gives a, and
            // the stylesheet is looked for under a\Customization.
            string executablePath = Directory.GetParent(Directory.GetParent(Application.StartupPath).FullName).FullName;
            string xsltFilePath = executablePath + "\\Customization\\SalaryDetail_ErrorList.xsl";
            if (File.Exists(xsltFilePath))
            {
                if (File.Exists(path + "\\ErrorsSalaryDetail.xml"))
                {
                    // The HTML file name depends on HasWarningError. XmlWriter.Create creates the
                    // file before the Exists check on the next line, so that check finds the file
                    // the writer has just opened.
                    using (XmlWriter writer = XmlWriter.Create(path + (HasWarningError ? "\\ErrorsEmployeeDetail.html" : "\\ErrorsSalaryDetail.html")))
                    {
                        if (File.Exists(path + (HasWarningError ? "\\ErrorsEmployeeDetail.html" : "\\ErrorsSalaryDetail.html")))
                        {
                            System.Xml.Xsl.XslCompiledTransform transform = new System.Xml.Xsl.XslCompiledTransform();
                            // EnableScript lets the stylesheet run embedded script blocks during
                            // the transform.
                            System.Xml.Xsl.XsltSettings settings = new System.Xml.Xsl.XsltSettings { EnableScript = true };
                            transform.Load(xsltFilePath, settings, null);
                            System.Xml.XPath.XPathDocument myXPathDoc = new System.Xml.XPath.XPathDocument(path + "\\ErrorsSalaryDetail.xml");
                            transform.Transform(myXPathDoc, writer);
                        }
                    }
                }
            }
            _errorMsg = "Error Message";
            worker.ReportProgress(1);
        }
        /// <summary>
        /// Picks the band widths for FinYear and the age category, adds the tax for each band to a
        /// list and rounds the sum. It then takes a rebate and computes cess from selectedFinYear,
        /// a separate value from FinYear. seniorCitizen 1 means senior and 2 means super senior;
        /// any other value uses the regular bands. Gender matters only in 2011. The cess is
        /// returned through eduCess.
        /// </summary>
        private double CalculateTaxOnTotalIncome(int seniorCitizen, double totalTaxableIncome, int gender, bool IsInvalidPAN, out double eduCess)
        {
            bool rebateIsValid = true;
            bool IsSenior = seniorCitizen == 1;
            bool isSuperSenior = seniorCitizen == 2;
            List<double> assessmentYearTax = new List<double>();

            int finyr = Convert.ToInt32(FinYear);

            double _12toT1 = 0.0;
            double _T1toT2 = 0.0;
            double _T2toT3 = 0.0;
            double _GTT3 = 0.0;
            // Years with no case leave every width at 0, so all income falls in the 30% band. For
            // example, 600000 in 2017 gives 180000.
            switch (finyr)
            {
                case 2011:
                    if (IsSenior)
                    {
                        _12toT1 = 2.5 * 100000;
                        _T1toT2 = 2.5 * 100000;
                        _T2toT3 = 3 * 100000;
                        _GTT3 = 8 * 100000;
                    }
                    else if (isSuperSenior)
                    {
                        _12toT1 = 5 * 100000;
                        _T1toT2 = 3 * 100000;
                        _T2toT3 = 8 * 100000;
                    }
                    else
                    {
                        // In 2011, gender 0 gets a 180000 exemption and any other gender gets
                        // 190000, with the 10% band shrinking to match.
                        if (gender == 0)
                        {
                            _12toT1 = 1.8 * 100000;
                            _T1toT2 = 3.2 * 100000;
                            _T2toT3 = 3 * 100000;
                            _GTT3 = 8 * 100000;
                        }
                        else
                        {
                            _12toT1 = 1.9 * 100000;
                            _T1toT2 = 3.1 * 100000;
                            _T2toT3 = 3 * 100000;
                            _GTT3 = 8 * 100000;
                        }
                    }
                    break;
                case 2012:
                    if (IsSenior)
                    {
                        _12toT1 = 2.5 * 100000;
                        _T1toT2 = 2.5 * 100000;
                        _T2toT3 = 5 * 100000;
                        _GTT3 = 10 * 100000;
                    }
                    else if (isSuperSenior)
                    {
                        _12toT1 = 5 * 100000;
                        _T1toT2 = 5 * 100000;
                        _T2toT3 = 10 * 100000;
                    }
                    else
                    {
                        _12toT1 = 2.0 * 100000;
                        _T1toT2 = 3.0 * 100000;
                        _T2toT3 = 5 * 100000;
                        _GTT3 = 10 * 100000;
                    }
                    break;

                case 2013:
                    if (IsSenior)
                    {
                        _12toT1 = 2.5 * 100000;
                        _T1toT2 = 2.5 * 100000;
                        _T2toT3 = 5 * 100000;
                        _GTT3 = 10 * 100000;
                    }
                    else if (isSuperSenior)
                    {
                        _12toT1 = 5 * 100000;
                        _T1toT2 = 5 * 100000;
                        _T2toT3 = 10 * 100000;
                    }
                    else
                    {
                        _12toT1 = 2.0 * 100000;
                        _T1toT2 = 3.0 * 100000;
                        _T2toT3 = 5 * 100000;
                        _GTT3 = 10 * 100000;
                    }
                    break;
                case 2014:
                case 2015:
                case 2016:
                    if (IsSenior)
                    {
                        _12toT1 = 3 * 100000;
                        _T1toT2 = 2 * 100000;
                        _T2toT3 = 5 * 100000;
                        _GTT3 = 10 * 100000;
                    }
                    else if (isSuperSenior)
                    {
                        _12toT1 = 5 * 100000;
                        _T1toT2 = 5 * 100000;
                        _T2toT3 = 10 * 100000;
                    }
                    else
                    {
                        _12toT1 = 2.5 * 100000;
                        _T1toT2 = 2.5 * 100000;
                        _T2toT3 = 5 * 100000;
                        _GTT3 = 10 * 100000;
                    }
                    break;
                default:
                    break;

            }
            // _T1toT2 and _T2toT3 are the widths of the 10% and 20% bands (the 20% band for a super
            // senior is _T1toT2). Example for a non-senior in 2015 with 600000 income: 350000 is
            // over 250000, so 25000 at 10%, then 100000 at 20% is 20000, for a total of 45000.
            if (IsSenior)
            {
                // Example for a senior in 2015 earning 800000: the amount over 300000 is 500000.
                // The first 200000 of it is taxed at 10% (20000), and the remaining 300000, which
                // is not above 500000, at 20% (60000), for a total of 80000.
                if (totalTaxableIncome > _12toT1)
                {
                    double _T1toE = (totalTaxableIncome - _12toT1);
                    if (_T1toE > _T1toT2)
                    {
                        double _T2toE = _T1toE - _T1toT2;
                        assessmentYearTax.Add((0.1 * _T1toT2));

                        if (_T2toE > _T2toT3)
                        {
                            double GTT3 = _T2toE - _T2toT3;
                            assessmentYearTax.Add((0.2 * _T2toT3));
                            // Income reaching the 30% band clears rebateIsValid. The flag only
                            // blocks the invalid-PAN 20% override below.
                            rebateIsValid = false;
                            assessmentYearTax.Add(GTT3 * .3);
                        }
                        else
                            assessmentYearTax.Add(_T2toE * .2);

                    }
                    else
                        assessmentYearTax.Add(_T1toE * .1);
                }
            }
            else if (isSuperSenior)
            {
                // Example for a super senior in 2015 earning 1200000: the amount over 500000 is
                // 700000. Of that, 500000 is taxed at 20% (100000) and 200000 at 30% (60000), for
                // a total of 160000.
                if (totalTaxableIncome > _12toT1)
                {
                    double _T1toE = (totalTaxableIncome - _12toT1);
                    if (_T1toE > _T1toT2)
                    {
                        double GTT3 = _T1toE - _T1toT2;
                        assessmentYearTax.Add((0.2 * _T1toT2));
                        rebateIsValid = false;
                        assessmentYearTax.Add(GTT3 * .3);
                    }
                    else
                        assessmentYearTax.Add(_T1toE * .2);
                }
            }
            else
            {
                if (totalTaxableIncome > _12toT1)
                {
                    double _T1toE = (totalTaxableIncome - _12toT1);
                    if (_T1toE > _T1toT2)
                    {
                        double _T2toE = _T1toE - _T1toT2;
                        assessmentYearTax.Add((0.1 * _T1toT2));

                        if (_T2toE > _T2toT3)
                        {
                            double GTT3 = _T2toE - _T2toT3;
                            assessmentYearTax.Add((0.2 * _T2toT3));
                            rebateIsValid = false;
                            assessmentYearTax.Add(GTT3 * .3);
                        }
                        else
                            assessmentYearTax.Add(_T2toE * .2);

                    }
                    else
                        assessmentYearTax.Add(_T1toE * .1);
                }
            }

            double finalValue;
            finalValue = Math.Round(assessmentYearTax.Sum());
            double _rebate = 0.0;

            // The rebate is 2000 before 2016 and 5000 in 2016. From 2019 it is 12500 when income
            // is at most 500000. All other cases get 2500, which covers 2017, 2018 and later years
            // above 500000; the latter is zeroed below anyway.
            if (Common.ConvertToInt(selectedFinYear) < 2016)
                _rebate = 2000;
            else if ((Common.ConvertToInt(selectedFinYear) >= 2016 && (Common.ConvertToInt(selectedFinYear) < 2017)))
                _rebate = 5000;
            else if ((Common.ConvertToInt(selectedFinYear) >= 2019 && totalTaxableIncome <= 500000))
                _rebate = 12500;
            else
                _rebate = 2500;

            // The rebate applies only when income is above 200000 and at most 500000. From 2015
            // on, an invalid PAN zeroes it. It is capped at the tax.
            if (totalTaxableIncome > 200000 && totalTaxableIncome <= 500000)
            {
                if ((IsInvalidPAN && Common.ConvertToInt(selectedFinYear) > 2014))
                    _rebate = 0;
                else
                {
                    // Example: a tax of 1500 with a 2000 rebate lowers the rebate to 1500, so the
                    // net tax and cess are zero.
                    if (finalValue < _rebate)
                        _rebate = finalValue;
                }
            }
            else
                _rebate = 0;

            double _percent;
            // Cess is the rounded (tax minus rebate) times 3% before 2018 and 4% from 2018.
            // Example: a tax of 45000 with no rebate in 2018 gives 1800. The test compares income,
            // not tax, with the rebate.
            if (totalTaxableIncome > _rebate)
            {
                _percent = (Common.ConvertToInt(selectedFinYear) < 2018 ? 0.03 : 0.04);
                eduCess = Math.Round((finalValue - _rebate) * _percent, 0);
            }
            else
            {
                eduCess = 0;
            }
            double rebateDisquilification = 0.0;

            // This amount is subtracted from income in the 20% override for an invalid PAN.
            if ((IsInvalidPAN && IsSenior))
            {
                rebateDisquilification = 3 * 100000;
            }
            else if ((IsInvalidPAN && isSuperSenior))
            {
                rebateDisquilification = 5 * 100000;
            }
            else if ((IsInvalidPAN))
            {
                rebateDisquilification = 2.5 * 100000;
            }

            // A zero tax skips both branches and keeps the cess computed above. That cess is 0,
            // because the rebate was capped at the zero tax or set to 0.
            if (finalValue > 0)
            {
                // With an invalid PAN and no 30% band, an effective rate under 20% replaces the tax
                // with 20% of the income above rebateDisquilification and drops cess. Example:
                // 45000 on 600000 is 7.5%, so the tax becomes 20% of 350000, 70000.
                if (((finalValue / totalTaxableIncome) * 100) < 20 && rebateIsValid == true && IsInvalidPAN)
                {
                    eduCess = 0;
                    finalValue = (totalTaxableIncome - rebateDisquilification) * 0.2;
                }
                else
                {
                    _percent = (Common.ConvertToInt(selectedFinYear) < 2018 ? 0.03 : 0.04);
                    eduCess = Math.Round((finalValue - _rebate) * _percent, 0);
                }
            }
            return finalValue;

        }
        /// <summary>
        /// Math.Round uses banker's rounding by default, so 125 becomes 12.5, which rounds to 12,
        /// giving 120, while 135 becomes 13.5, which rounds to 14, giving 140.
        /// </summary>
        private int GetNearestTenRupee(double amount)
        {
            return ((int)Math.Round(amount / 10.0)) * 10;
        }
        /// <summary>
        /// Accepts any text that double.TryParse reads in the current culture as a value from 0 up
        /// to but not including 100000000000. "99999999999.99" passes, while "100000000000",
        /// negative values and null fail. The default styles also accept thousands separators and
        /// exponents such as "1e3".
        /// </summary>
        private bool ValidateDecimalNumber(string decimalNumber)
        {
            double number;
            bool isDecimalNumberValid = false;
            if (double.TryParse(decimalNumber, out number))
            {
                if (number < 100000000000 && number >= 0)
                {
                    isDecimalNumberValid = true;
                }
                else
                {
                    isDecimalNumberValid = false;
                }
            }
            else
            {
                isDecimalNumberValid = false;
            }
            return isDecimalNumberValid;
        }

        #endregion


        /// <summary>
        /// Creates and positions every control and wires their events. The Import Data button and
        /// the background worker's DoWork, ProgressChanged and RunWorkerCompleted handlers drive
        /// the import. All three interest-payment radio buttons share one CheckedChanged handler,
        /// and Salary, Form15G and Form15H share another. Interest Payment starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FinacleImport));
            this.btnLoad = new System.Windows.Forms.Button();
            this.bgwImport = new System.ComponentModel.BackgroundWorker();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.lblUploadFile = new System.Windows.Forms.Label();
            this.btnUpload = new System.Windows.Forms.Button();
            this.fileDialog = new System.Windows.Forms.OpenFileDialog();
            this.lblMonth = new System.Windows.Forms.Label();
            this.cmbMonth = new System.Windows.Forms.ComboBox();
            this.cmbFinYear = new System.Windows.Forms.ComboBox();
            this.lblFinancialYear = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblImportType = new System.Windows.Forms.Label();
            this.rbtnInterestPayment = new System.Windows.Forms.RadioButton();
            this.rbtnSalary = new System.Windows.Forms.RadioButton();
            this.lnkViewError = new System.Windows.Forms.LinkLabel();
            this.rdbtnOtherThanTermDeposit = new System.Windows.Forms.RadioButton();
            this.rbtnInterestPaymentNonTDS = new System.Windows.Forms.RadioButton();
            this.rdbF15G = new System.Windows.Forms.RadioButton();
            this.rdbF15H = new System.Windows.Forms.RadioButton();
            this.rbtnSalaryDetail = new System.Windows.Forms.RadioButton();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnLoad
            // 
            this.btnLoad.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLoad.Location = new System.Drawing.Point(10, 215);
            this.btnLoad.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(140, 30);
            this.btnLoad.TabIndex = 16;
            this.btnLoad.Text = "&Import Data";
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // bgwImport
            // 
            this.bgwImport.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwImport_DoWork);
            this.bgwImport.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwImport_RunWorkerCompleted);
            this.bgwImport.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwImport_ProgressChanged);
            // 
            // txtPath
            // 
            this.txtPath.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.txtPath.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPath.Location = new System.Drawing.Point(136, 162);
            this.txtPath.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(512, 22);
            this.txtPath.TabIndex = 13;
            // 
            // lblUploadFile
            // 
            this.lblUploadFile.AutoSize = true;
            this.lblUploadFile.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUploadFile.Location = new System.Drawing.Point(10, 162);
            this.lblUploadFile.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUploadFile.Name = "lblUploadFile";
            this.lblUploadFile.Size = new System.Drawing.Size(76, 14);
            this.lblUploadFile.TabIndex = 12;
            this.lblUploadFile.Text = "Upload File";
            // 
            // btnUpload
            // 
            this.btnUpload.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpload.Location = new System.Drawing.Point(656, 160);
            this.btnUpload.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(100, 25);
            this.btnUpload.TabIndex = 14;
            this.btnUpload.Text = "&Select File";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // fileDialog
            // 
            this.fileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.fileDialog_FileOk);
            // 
            // lblMonth
            // 
            this.lblMonth.AutoSize = true;
            this.lblMonth.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMonth.Location = new System.Drawing.Point(10, 134);
            this.lblMonth.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMonth.Name = "lblMonth";
            this.lblMonth.Size = new System.Drawing.Size(46, 14);
            this.lblMonth.TabIndex = 10;
            this.lblMonth.Text = "Month\r\n";
            // 
            // cmbMonth
            // 
            this.cmbMonth.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbMonth.FormattingEnabled = true;
            this.cmbMonth.Location = new System.Drawing.Point(136, 134);
            this.cmbMonth.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmbMonth.Name = "cmbMonth";
            this.cmbMonth.Size = new System.Drawing.Size(199, 22);
            this.cmbMonth.TabIndex = 11;
            // 
            // cmbFinYear
            // 
            this.cmbFinYear.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbFinYear.FormattingEnabled = true;
            this.cmbFinYear.Location = new System.Drawing.Point(136, 106);
            this.cmbFinYear.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmbFinYear.Name = "cmbFinYear";
            this.cmbFinYear.Size = new System.Drawing.Size(199, 22);
            this.cmbFinYear.TabIndex = 9;
            this.cmbFinYear.SelectedIndexChanged += new System.EventHandler(this.cmbFinYear_SelectedIndexChanged);
            // 
            // lblFinancialYear
            // 
            this.lblFinancialYear.AutoSize = true;
            this.lblFinancialYear.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinancialYear.Location = new System.Drawing.Point(10, 106);
            this.lblFinancialYear.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFinancialYear.Name = "lblFinancialYear";
            this.lblFinancialYear.Size = new System.Drawing.Size(93, 14);
            this.lblFinancialYear.TabIndex = 8;
            this.lblFinancialYear.Text = "Financial Year";
            // 
            // btnClose
            // 
            this.btnClose.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(616, 215);
            this.btnClose.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(140, 30);
            this.btnClose.TabIndex = 18;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblImportType
            // 
            this.lblImportType.AutoSize = true;
            this.lblImportType.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblImportType.Location = new System.Drawing.Point(10, 10);
            this.lblImportType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblImportType.Name = "lblImportType";
            this.lblImportType.Size = new System.Drawing.Size(37, 14);
            this.lblImportType.TabIndex = 1;
            this.lblImportType.Text = "Type";
            // 
            // rbtnInterestPayment
            // 
            this.rbtnInterestPayment.AutoSize = true;
            this.rbtnInterestPayment.Checked = true;
            this.rbtnInterestPayment.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbtnInterestPayment.Location = new System.Drawing.Point(136, 10);
            this.rbtnInterestPayment.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rbtnInterestPayment.Name = "rbtnInterestPayment";
            this.rbtnInterestPayment.Size = new System.Drawing.Size(222, 18);
            this.rbtnInterestPayment.TabIndex = 2;
            this.rbtnInterestPayment.TabStop = true;
            this.rbtnInterestPayment.Text = "Interest Payment (194A && 195)";
            this.rbtnInterestPayment.UseVisualStyleBackColor = true;
            this.rbtnInterestPayment.CheckedChanged += new System.EventHandler(this.rbtnInterestPayment_CheckedChanged);
            // 
            // rbtnSalary
            // 
            this.rbtnSalary.AutoSize = true;
            this.rbtnSalary.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbtnSalary.Location = new System.Drawing.Point(136, 59);
            this.rbtnSalary.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rbtnSalary.Name = "rbtnSalary";
            this.rbtnSalary.Size = new System.Drawing.Size(210, 18);
            this.rbtnSalary.TabIndex = 4;
            this.rbtnSalary.Text = "Salary Deduction (92A && 92B)";
            this.rbtnSalary.UseVisualStyleBackColor = true;
            this.rbtnSalary.CheckedChanged += new System.EventHandler(this.rbtnSalary_CheckedChanged);
            // 
            // lnkViewError
            // 
            this.lnkViewError.AutoSize = true;
            this.lnkViewError.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkViewError.Location = new System.Drawing.Point(335, 224);
            this.lnkViewError.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lnkViewError.Name = "lnkViewError";
            this.lnkViewError.Size = new System.Drawing.Size(73, 13);
            this.lnkViewError.TabIndex = 17;
            this.lnkViewError.TabStop = true;
            this.lnkViewError.Text = "View Errors";
            this.lnkViewError.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkViewError_LinkClicked);
            // 
            // rdbtnOtherThanTermDeposit
            // 
            this.rdbtnOtherThanTermDeposit.AutoSize = true;
            this.rdbtnOtherThanTermDeposit.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdbtnOtherThanTermDeposit.Location = new System.Drawing.Point(391, 10);
            this.rdbtnOtherThanTermDeposit.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rdbtnOtherThanTermDeposit.Name = "rdbtnOtherThanTermDeposit";
            this.rdbtnOtherThanTermDeposit.Size = new System.Drawing.Size(183, 18);
            this.rdbtnOtherThanTermDeposit.TabIndex = 3;
            this.rdbtnOtherThanTermDeposit.Text = "Other Than Term Deposit";
            this.rdbtnOtherThanTermDeposit.UseVisualStyleBackColor = true;
            this.rdbtnOtherThanTermDeposit.CheckedChanged += new System.EventHandler(this.rbtnInterestPayment_CheckedChanged);
            // 
            // rbtnInterestPaymentNonTDS
            // 
            this.rbtnInterestPaymentNonTDS.AutoSize = true;
            this.rbtnInterestPaymentNonTDS.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbtnInterestPaymentNonTDS.Location = new System.Drawing.Point(136, 34);
            this.rbtnInterestPaymentNonTDS.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rbtnInterestPaymentNonTDS.Name = "rbtnInterestPaymentNonTDS";
            this.rbtnInterestPaymentNonTDS.Size = new System.Drawing.Size(288, 18);
            this.rbtnInterestPaymentNonTDS.TabIndex = 5;
            this.rbtnInterestPaymentNonTDS.Text = "Interest Payment (194A && 195) - Non TDS";
            this.rbtnInterestPaymentNonTDS.UseVisualStyleBackColor = true;
            this.rbtnInterestPaymentNonTDS.CheckedChanged += new System.EventHandler(this.rbtnInterestPayment_CheckedChanged);
            // 
            // rdbF15G
            // 
            this.rdbF15G.AutoSize = true;
            this.rdbF15G.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdbF15G.Location = new System.Drawing.Point(136, 82);
            this.rdbF15G.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rdbF15G.Name = "rdbF15G";
            this.rdbF15G.Size = new System.Drawing.Size(81, 18);
            this.rdbF15G.TabIndex = 6;
            this.rdbF15G.TabStop = true;
            this.rdbF15G.Text = "Form15G";
            this.rdbF15G.UseVisualStyleBackColor = true;
            this.rdbF15G.CheckedChanged += new System.EventHandler(this.rbtnSalary_CheckedChanged);
            // 
            // rdbF15H
            // 
            this.rdbF15H.AutoSize = true;
            this.rdbF15H.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdbF15H.Location = new System.Drawing.Point(391, 82);
            this.rdbF15H.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rdbF15H.Name = "rdbF15H";
            this.rdbF15H.Size = new System.Drawing.Size(81, 18);
            this.rdbF15H.TabIndex = 7;
            this.rdbF15H.TabStop = true;
            this.rdbF15H.Text = "Form15H";
            this.rdbF15H.UseVisualStyleBackColor = true;
            this.rdbF15H.CheckedChanged += new System.EventHandler(this.rbtnSalary_CheckedChanged);
            // 
            // rbtnSalaryDetail
            // 
            this.rbtnSalaryDetail.AutoSize = true;
            this.rbtnSalaryDetail.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbtnSalaryDetail.Location = new System.Drawing.Point(391, 59);
            this.rbtnSalaryDetail.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rbtnSalaryDetail.Name = "rbtnSalaryDetail";
            this.rbtnSalaryDetail.Size = new System.Drawing.Size(161, 18);
            this.rbtnSalaryDetail.TabIndex = 19;
            this.rbtnSalaryDetail.Text = "Salary Detail (Annual)";
            this.rbtnSalaryDetail.UseVisualStyleBackColor = true;
            this.rbtnSalaryDetail.CheckedChanged += new System.EventHandler(this.rbtnSalaryDetail_CheckedChanged);
            // 
            // lblStatus
            // 
            this.lblStatus.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(16, 190);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(740, 19);
            this.lblStatus.TabIndex = 15;
            // 
            // FinacleImport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(766, 251);
            this.Controls.Add(this.rbtnSalaryDetail);
            this.Controls.Add(this.rdbF15H);
            this.Controls.Add(this.rdbF15G);
            this.Controls.Add(this.rbtnInterestPaymentNonTDS);
            this.Controls.Add(this.rdbtnOtherThanTermDeposit);
            this.Controls.Add(this.lnkViewError);
            this.Controls.Add(this.rbtnSalary);
            this.Controls.Add(this.rbtnInterestPayment);
            this.Controls.Add(this.lblImportType);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblFinancialYear);
            this.Controls.Add(this.cmbFinYear);
            this.Controls.Add(this.cmbMonth);
            this.Controls.Add(this.lblMonth);
            this.Controls.Add(this.btnUpload);
            this.Controls.Add(this.lblUploadFile);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnLoad);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.Name = "FinacleImport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VALLARA Bulk Import - Version";
            this.Load += new System.EventHandler(this.FinacleImport_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
