/*
 * Helpers shared by the bulk import form. They check and unpack uploaded zip archives of
 * fixed-width text files, validate records and PANs, hand out running serial numbers per branch,
 * and write collected errors to an XML file that is then rendered to HTML through an XSL
 * stylesheet. The serial counters, the PAN reference counter and the current branch markers live
 * in form fields, so each helper's result depends on the calls made before it in the same run.
 * SetDefaultValues resets only some of those fields. ImportTextFile drives the Form 15G/15H path:
 * it prepares a working folder, copies and unzips the archive, checks the file names, validates
 * the structure, imports, and removes the app_offline.htm marker that CopyFile places.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Relyon.Framework;
using Relyon.TDS.BusinessObjects;
using Relyon.TDS.BusinessObjects.Company;
using Relyon.TDS.BusinessObjects.Masters;
using System.IO;
using Relyon.TDS.BusinessObjects.CrossTabReports;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using System.Reflection;
using Relyon.TDS.BusinessObjects.TDS;
using Relyon.TDS.BusinessObjects.TDS.TCS;
using System.ComponentModel;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {

        #region Common Methods

        /// <summary>
        /// Maps the sentinel Common.DefaultDate to null so that an unset date is stored as no
        /// value; any other date passes through unchanged. A plain DateTime argument binds to this
        /// overload rather than the DateTime? one further down.
        /// </summary>
        private DateTime? GetNullableDate(DateTime date)
        {
            return date == Common.DefaultDate ? (DateTime?)null : date;
        }

        /// <summary>
        /// Hands out consecutive numbers within one code and restarts from no whenever the code
        /// changes. Starting from cleared fields, ("A", 5) returns 6. A second ("A", 5) returns 7,
        /// because no is ignored while the code stays the same, and ("B", 2) then returns 3. The
        /// serialno counter is shared with GetEmployeeSNo, so mixing the two in one run makes each
        /// continue the other's count.
        /// </summary>
        private int GetSerialNo(string code, int no)
        {
            // An empty bsrcode with a zero counter is the state SetDefaultValues leaves behind.
            // After this block the code matches, so the next check does not fire as well.
            if (bsrcode == "" && serialno == 0)
            {
                bsrcode = code;
                serialno = no;
            }

            if (code != bsrcode)
            {
                bsrcode = code;
                serialno = no;
            }

            return ++serialno;
        }

        /// <summary>
        /// Uses the same scheme as GetSerialNo, keyed by branch ID instead of a code, with 0 as the
        /// unset marker. For example, (7, 10) returns 11, (7, 10) returns 12 and (8, 0) returns 1.
        /// </summary>
        private int GetEmployeeSNo(int branchID, int no)
        {
            if (_branchID == 0 && serialno == 0)
            {
                _branchID = branchID;
                serialno = no;
            }
            if (_branchID != branchID)
            {
                _branchID = branchID;
                serialno = no;

            }

            return ++serialno;
        }

        /// <summary>
        /// Builds an error entry for the Finacle record checks, which identify a row by account and
        /// branch. GenerateXMLFile writes RowNo, BranchCode and Description from it.
        /// </summary>
        private ErrorList CreateError(int rowID, string description, string AccountNo, string BranchCode)
        {
            return new ErrorList
            {
                RowNo = rowID,
                Description = description,
                AccountNo = AccountNo,
                BranchCode = BranchCode
            };
        }

        /// <summary>
        /// Overload for column-level errors. The column goes into ColName, which GenerateErrorFile
        /// writes as "1" when it is null.
        /// </summary>
        private ErrorList CreateError(int rowID, string description, string columnNo)
        {
            return new ErrorList
            {
                RowNo = rowID,
                ColName = columnNo,
                Description = description
            };
        }

        /// <summary>
        /// Appends one Errors element per entry to the XML file at filePath, so errors from earlier
        /// runs stay in the file. If the file does not exist, it is first created with an empty
        /// DocumentElement root. ID_PK is always the text 1, and null branch codes or descriptions
        /// become empty text. After saving, the file is rendered to FinacleErrorList.html through
        /// WriteToHTMLFile.
        /// </summary>
        private void GenerateXMLFile(String filePath, string branchCode, List<ErrorList> errorList)
        {
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities referenced by the
            // file.
            xmldoc.XmlResolver = null;

            string xmlFileName = filePath;
            XmlTextWriter textWriter;
            // Load needs an existing document with a root element, so a missing file is first
            // written as an empty DocumentElement.
            if (File.Exists(xmlFileName) == false)
            {
                textWriter = new XmlTextWriter(xmlFileName, null);
                textWriter.WriteStartDocument();
                textWriter.WriteStartElement("DocumentElement");
                textWriter.WriteEndElement();
                textWriter.Close();
            }

            xmldoc.Load(xmlFileName);

            foreach (var item in errorList)
            {
                // ID_PK Element
                XmlElement ID_PK_Element = xmldoc.CreateElement("Errors");
                XmlElement ID_PK_Element_ID = xmldoc.CreateElement("ID_PK");
                XmlText ID_PK_Info = xmldoc.CreateTextNode("1");
                ID_PK_Element_ID.AppendChild(ID_PK_Info);
                ID_PK_Element.AppendChild(ID_PK_Element_ID);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);

                XmlElement rowNo_Element = xmldoc.CreateElement("RowNo");
                XmlText rowNo_Info = xmldoc.CreateTextNode(item.RowNo.ToString());
                rowNo_Element.AppendChild(rowNo_Info);
                ID_PK_Element.AppendChild(rowNo_Element);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);

                XmlElement code_Element = xmldoc.CreateElement("BranchCode");
                XmlText code_Info = xmldoc.CreateTextNode(item.BranchCode == null ? "" : item.BranchCode.ToString());
                code_Element.AppendChild(code_Info);
                ID_PK_Element.AppendChild(code_Element);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);

                XmlElement description_Element = xmldoc.CreateElement("Description");
                XmlText description_Info = xmldoc.CreateTextNode(item.Description == null ? "" : item.Description.ToString());
                description_Element.AppendChild(description_Info);
                ID_PK_Element.AppendChild(description_Element);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);
            }

            xmldoc.Save(xmlFileName);

            WriteToHTMLFile(filePath, xmlFileName, true);
        }

        /// <summary>
        /// Works like GenerateXMLFile but records the full column-level detail of each entry:
        /// ErrorID, RowNo, ColName ("1" when null), Description, ColumnNo, BranchCode and
        /// AccountNo. Null strings are written as empty text. An existing file is appended to, and
        /// the result is rendered through the Salary.xsl stylesheet.
        /// </summary>
        private void GenerateErrorFile(String filePath, List<ErrorList> errorList)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;

            string xmlFileName = filePath;

            XmlTextWriter textWriter;
            if (File.Exists(xmlFileName) == false)
            {
                textWriter = new XmlTextWriter(xmlFileName, null);
                textWriter.WriteStartDocument();
                textWriter.WriteStartElement("DocumentElement");
                textWriter.WriteEndElement();
                textWriter.Close();
            }

            xmldoc.Load(xmlFileName);

            foreach (var item in errorList)
            {
                // ID_PK Element
                XmlElement ID_PK_Element = xmldoc.CreateElement("Errors");
                XmlElement ID_PK_Element_ID = xmldoc.CreateElement("ID_PK");
                XmlText ID_PK_Info = xmldoc.CreateTextNode("1");
                ID_PK_Element_ID.AppendChild(ID_PK_Info);
                ID_PK_Element.AppendChild(ID_PK_Element_ID);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);

                XmlElement errorID_Element = xmldoc.CreateElement("ErrorID");
                XmlText errorID_Info = xmldoc.CreateTextNode(item.ErrorID.ToString());
                errorID_Element.AppendChild(errorID_Info);
                ID_PK_Element.AppendChild(errorID_Element);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);

                XmlElement rowNo_Element = xmldoc.CreateElement("RowNo");
                XmlText rowNo_Info = xmldoc.CreateTextNode(item.RowNo.ToString());
                rowNo_Element.AppendChild(rowNo_Info);
                ID_PK_Element.AppendChild(rowNo_Element);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);

                XmlElement colName_Element = xmldoc.CreateElement("ColName");
                XmlText colName_Info = xmldoc.CreateTextNode(item.ColName == null ? "1" : item.ColName.ToString());
                colName_Element.AppendChild(colName_Info);
                ID_PK_Element.AppendChild(colName_Element);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);

                XmlElement description_Element = xmldoc.CreateElement("Description");
                XmlText description_Info = xmldoc.CreateTextNode(item.Description == null ? "" : item.Description.ToString());
                description_Element.AppendChild(description_Info);
                ID_PK_Element.AppendChild(description_Element);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);

                XmlElement columnNo_Element = xmldoc.CreateElement("ColumnNo");
                XmlText columnNo_Info = xmldoc.CreateTextNode(item.ColumnNo.ToString());
                columnNo_Element.AppendChild(columnNo_Info);
                ID_PK_Element.AppendChild(columnNo_Element);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);

                XmlElement branchCode_Element = xmldoc.CreateElement("BranchCode");
                XmlText branchCode_Info = xmldoc.CreateTextNode(item.BranchCode == null ? "" : item.BranchCode.ToString());
                branchCode_Element.AppendChild(branchCode_Info);
                ID_PK_Element.AppendChild(branchCode_Element);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);

                XmlElement accountNo_Element = xmldoc.CreateElement("AccountNo");
                XmlText accountNo_Info = xmldoc.CreateTextNode(item.AccountNo == null ? "" : item.AccountNo.ToString());
                accountNo_Element.AppendChild(accountNo_Info);
                ID_PK_Element.AppendChild(accountNo_Element);
                xmldoc.DocumentElement.AppendChild(ID_PK_Element);
            }

            xmldoc.Save(xmlFileName);
            WriteToHTMLFile(filePath, xmlFileName, false);
        }

        /// <summary>
        /// Renders the error XML to HTML in the folder that contains filePath. The Finacle flag
        /// picks ParkedAmount.xsl and FinacleErrorList.html. Otherwise Salary.xsl is used, and
        /// HasWarningError chooses between EmployeeErrorList.html and SalaryErrorList.html. Nothing
        /// is transformed when the stylesheet beside the executable or the XML file is missing.
        /// </summary>
        private void WriteToHTMLFile(string filePath, string xmlFilePath, bool IsFinacle)
        {
            string xslFilePath = Application.StartupPath + (IsFinacle ? "\\ParkedAmount.xsl" : "\\Salary.xsl");
            DirectoryInfo extentedPath = Directory.GetParent(filePath);
            string restOfpath = extentedPath.FullName;
            if (File.Exists(xslFilePath))
            {
                if (File.Exists(xmlFilePath))
                {
                    // XmlWriter.Create creates or overwrites the HTML file here, so the existence
                    // check below succeeds whenever creation did.
                    using (XmlWriter writer = XmlWriter.Create(restOfpath + (IsFinacle ? "\\FinacleErrorList.html" : (HasWarningError ? "\\EmployeeErrorList.html" : "\\SalaryErrorList.html"))))
                    {
                        if (File.Exists(restOfpath + (IsFinacle ? "\\FinacleErrorList.html" : (HasWarningError ? "\\EmployeeErrorList.html" : "\\SalaryErrorList.html"))))
                        {
                            // Compiled stylesheet:
                            System.Xml.Xsl.XslCompiledTransform xslt = new System.Xml.Xsl.XslCompiledTransform();




                            // The arguments disable the XSLT document() function and enable
                            // embedded script blocks in the stylesheet.
                            System.Xml.Xsl.XsltSettings settings = new System.Xml.Xsl.XsltSettings(false, true);
                            xslt.Load(xslFilePath, settings, null);
                            System.Xml.XPath.XPathDocument document = new System.Xml.XPath.XPathDocument(xmlFilePath);

                            xslt.Transform(document, writer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a calendar month to the quarter of a year that starts in April: 8 gives Quarter2
        /// and 11 gives Quarter3. Every month outside 4 to 12 falls into Quarter4, including 1 to 3
        /// and any out-of-range value such as 0 or 13.
        /// </summary>
        private Quarter FindQuarter(int Month)
        {
            Quarter quarter;

            #region Find Quarters

            if (Month >= 4 && Month <= 6)
            {
                quarter = Quarter.Quarter1;
            }
            else if (Month >= 7 && Month <= 9)
            {
                quarter = Quarter.Quarter2;
            }
            else if (Month >= 10 && Month <= 12)
            {
                quarter = Quarter.Quarter3;
            }
            else
            {
                quarter = Quarter.Quarter4;
            }

            #endregion Find Quarters

            return quarter;
        }

        /// <summary>
        /// Returns true when the text holds only the digits 0 to 9. The star lets an empty string
        /// match, so "" passes, while "12a" or " 12" fail. A null argument makes IsMatch throw.
        /// </summary>
        private bool ValidateNumbers(string stringToCheck)
        {
            #region Check numbers

            bool result;
            Regex regExp = new Regex("^[0-9]*$");
            result = regExp.IsMatch(stringToCheck);
            regExp = null;

            #endregion Check numbers
            return result;
        }
        /// <summary>
        /// Returns the next placeholder reference, NOPAN followed by a five-digit counter, for a
        /// record without PAN. The counter lives in spanReference and the last branch in
        /// sPanBranchCode, where 0 means no branch yet. On the first call, or when the branch
        /// changes, a panReference starting with NOPAN reseeds the counter from the five characters
        /// after the prefix, plus one. Within the same branch the counter simply goes up and
        /// panReference is ignored.
        /// </summary>
        public string GetPanRefernce(string panReference, int branchCode)
        {
            if (panReference == null)
                panReference = string.Empty;

            if (sPanBranchCode != 0)
            {
                if (sPanBranchCode != branchCode)
                {
                    sPanBranchCode = branchCode;
                    if (panReference != string.Empty)
                    {
                        if (panReference.IndexOf("NOPAN") == 0)
                        {
                            // For example, "NOPAN00041" gives 42 and the result "NOPAN00042". A
                            // reference starting with NOPAN must have at least ten characters, or
                            // Substring throws.
                            spanReference = panReference.Substring(5, 5).ConvertToInt() + 1;
                        }
                        else
                        {
                            spanReference = spanReference + 1;
                        }
                    }
                    else
                    {
                        // Only a change to a new branch with no reference restarts the counter at
                        // 1. On the very first call, an empty reference instead continues from the
                        // current counter.
                        spanReference = 1;
                    }
                }
                else
                {
                    spanReference = spanReference + 1;
                }
            }
            else
            {
                sPanBranchCode = branchCode;
                if (panReference != string.Empty)
                {
                    if (panReference.IndexOf("NOPAN") == 0)
                    {
                        spanReference = panReference.Substring(5, 5).ConvertToInt() + 1;
                    }
                    else
                    {
                        spanReference = spanReference + 1;
                    }
                }
                else
                {
                    spanReference = spanReference + 1;
                }
            }

            string reference = spanReference.ConvertToString();

            // Left-pads to five digits, so 7 becomes 00007. A counter past 99999 keeps all its
            // digits, and the reference grows longer.
            while (reference.Length < 5)
            {
                reference = "0" + reference;
            }

            reference = "NOPAN" + reference;

            return reference;
        }
        /// <summary>
        /// Builds a DataTable with one column per property of T, described through TypeDescriptor,
        /// and one row per item. A property of Nullable type makes Columns.Add throw, because
        /// DataColumn does not accept Nullable&lt;T&gt;; ToNullDataTable unwraps such types
        /// instead.
        /// </summary>
        public static DataTable GetTableFromList<T>(IList<T> data)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable();

            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                table.Columns.Add(prop.Name, prop.PropertyType);
            }

            object[] values = new object[props.Count];
            foreach (T item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }
                table.Rows.Add(values);
            }
            return table;
        }

        /// <summary>
        /// Works like GetTableFromList, but reads public instance properties by reflection and
        /// gives a Nullable&lt;X&gt; property a column of type X, so types with nullable members
        /// can be loaded. The table is named after T.
        /// </summary>
        public static DataTable ToNullDataTable<T>(IEnumerable<T> items)
        {
            DataTable dataTable = new DataTable(typeof(T).Name);
            //Get all the properties by using reflection   
            PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo prop in Props)
            {
                Type columnType = prop.PropertyType;
                if ((columnType.IsGenericType) && (columnType.GetGenericTypeDefinition() == typeof(Nullable<>)))
                    columnType = new NullableConverter(columnType).UnderlyingType;
                dataTable.Columns.Add(prop.Name, columnType);
            }
            foreach (T item in items)
            {
                var values = new object[Props.Length];
                for (var i = 0; i < Props.Length; i++)
                    values[i] = Props[i].GetValue(item, null);
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }

        /// <summary>
        /// Uses the same restart-on-change scheme as GetSerialNo with its own fields, treating the
        /// string "0" as the unset marker for sNoBranchCode. For example, (10, "X") returns 11,
        /// (10, "X") returns 12 and (3, "Y") returns 4. sNo is only read when the code is new.
        /// </summary>
        private int GetSNo(int sNo, string code)
        {

            if (sNoBranchCode == "0")
            {
                sNoBranchCode = code;
                serialNo = sNo;
                serialNo += 1;
                return serialNo;
            }
            if (code != sNoBranchCode)
            {
                sNoBranchCode = code;
                serialNo = sNo;
                serialNo += 1;
            }
            else
            {
                return ++serialNo;
            }
            return serialNo;
        }

        /// <summary>
        /// Numbers deductions per branch ID, with 0 as the unset marker. With increment false it
        /// returns the current dedserialNo unchanged. Otherwise (4, 12) returns 5, (4, 12) again
        /// returns 6, and (4, 13) returns 1. The dedserialNo counter is shared with GetDedSNo.
        /// </summary>
        private int GetDeductionSNo(int sNo, int branchID, bool increment)
        {
            if (!increment)
                return dedserialNo;
            if (dedbranchID == 0)
            {
                dedbranchID = branchID;
                dedserialNo = sNo;
                dedserialNo += 1;
                return dedserialNo;
            }
            if (branchID != dedbranchID)
            {
                dedbranchID = branchID;
                dedserialNo = sNo;
                dedserialNo += 1;
            }
            else
            {
                return ++dedserialNo;
            }
            return dedserialNo;
        }

        /// <summary>
        /// Numbers deductions by branch code and form ID, sharing dedserialNo with GetDeductionSNo.
        /// A new code restarts at sNo + 1 and records the form. Under the same code, a different
        /// form also restarts at sNo + 1, while a first form ID is only recorded and the count
        /// continues. For example, (0, "K", true, 1) gives 1, (0, "K", true, 1) gives 2 and (5,
        /// "K", true, 2) gives 6. With increment false, the current value comes back unchanged.
        /// </summary>
        private int GetDedSNo(int sNo, string code, bool increment, int formid)
        {
            if (!increment)
                return dedserialNo;
            if (dedsNoBranchCode == "0")
            {
                dedsNoBranchCode = code;
                dedformid = formid;
                dedserialNo = sNo;
                dedserialNo += 1;
                return dedserialNo;
            }
            if (code != dedsNoBranchCode)
            {
                dedsNoBranchCode = code;
                dedformid = formid;
                dedserialNo = sNo;
                dedserialNo += 1;
            }
            else
            {
                if (dedformid != 0)
                {
                    if (dedformid != formid)
                    {
                        dedformid = formid;
                        dedserialNo = sNo;
                    }
                }
                else
                {
                    dedformid = formid;
                }
                return ++dedserialNo;
            }
            return dedserialNo;
        }

        #region Fill ListBox

        /// <summary>
        /// Fills cmbMonth with the Month enum and selects index 0, which Validation treats as no
        /// choice made.
        /// </summary>
        private void LoadMonth()
        {
            DataTable dtMonth = GetDataFromEnum(typeof(Month));
            cmbMonth.DataSource = dtMonth;
            cmbMonth.DisplayMember = "text";
            cmbMonth.ValueMember = "value";
            cmbMonth.SelectedIndex = 0;
        }
        /// <summary>
        /// Binds the Quarter enum to the same cmbMonth control, replacing any month list, so the
        /// control shows quarters after this runs.
        /// </summary>
        private void LoadQuarter()
        {
            DataTable dtQuarter = GetDataFromEnum(typeof(Quarter));
            cmbMonth.DataSource = dtQuarter;
            cmbMonth.DisplayMember = "text";
            cmbMonth.ValueMember = "value";
            cmbMonth.SelectedIndex = 0;
        }

        /// <summary>
        /// Each entry pairs the starting year, used as the selected value, with its label. The
        /// first pair added is selected.
        /// </summary>
        private void LoadFinYear()
        {
            Dictionary<int, string> data = new Dictionary<int, string>();
            data.Add(2019, "2019-20");
            data.Add(2018, "2018-19");
            data.Add(2017, "2017-18");
            data.Add(2016, "2016-17");
            data.Add(2015, "2015-16");
            cmbFinYear.DataSource = data.ToList();
            cmbFinYear.DisplayMember = "Value";
            cmbFinYear.ValueMember = "key";
            cmbFinYear.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns a two-column table of the enum's numeric values and names for binding.
        /// Enum.GetValues and Enum.GetNames both list members in order of their underlying values,
        /// so index i of each refers to the same member.
        /// </summary>
        private DataTable GetDataFromEnum(Type type)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("value", typeof(int)));
            dt.Columns.Add(new DataColumn("text", typeof(string)));
            DataRow dr;

            Array arrValue = Enum.GetValues(type);
            Array arrName = Enum.GetNames(type);

            for (int i = 0; i <= arrName.GetUpperBound(0); i++)
            {
                dr = dt.NewRow();
                dr["value"] = arrValue.GetValue(i);
                dr["text"] = arrName.GetValue(i);
                dt.Rows.Add(dr);
            }


            return dt;
        }
        #endregion

        /// <summary>
        /// Checks the screen before an import and shows a message for the first problem found.
        /// Index 0 in cmbMonth counts as no choice except for the salary detail option. The message
        /// asks for a Quarter for Form 15G, 15H and salary, and for a Month otherwise. Only the two
        /// interest payment options require a .txt path, and the extension is compared in any
        /// letter case.
        /// </summary>
        private bool Validation()
        {
            if ((cmbMonth.SelectedIndex == 0) && (!rbtnSalaryDetail.Checked))
            {
                if (rdbF15G.Checked || rdbF15H.Checked || rbtnSalary.Checked)
                {
                    MessageBox.Show("Select Quarter.");
                    return false;
                }
                MessageBox.Show("Select Month.");
                return false;
            }

            if (txtPath.Text.Trim().Length == 0)
            {
                MessageBox.Show("Select a File to Import.");
                return false;
            }

            if ((Path.GetExtension(txtPath.Text.Trim()).ToUpper() != ".TXT") && (rbtnInterestPayment.Checked || rbtnInterestPaymentNonTDS.Checked))
            {
                MessageBox.Show("Select .txt files only.");
                return false;
            }
            return true;
        }

        /*
         *     /*
    P - For individual,
    H - For HUF,
    C - For Company,
    J - For Artificial Judicial Person,
    
    F - For Firms,
    A - For Association of people (AOP),
    T - Trusts (A particular person who is managing the trusts should take a PAN giving status as trust),
    B - For Body of Individual (BOI),
    L - For local authority,
    G - For Government
         * */

        private string ValidatePAN(string panNumber)
        {
            // Returns an empty string for a valid PAN, otherwise a message. Length and space
            // problems return at once, while the pattern and fourth-character checks add up, so
            // one message can report both.
            string panNumberResult = string.Empty;
            string panCharacter = string.Empty;
            string panMessage = "PAN entered is not correct.\n";

            // Length is tested after Trim, so a 10-character PAN with a trailing space passes here
            // and is caught by the space check next. A null argument throws at Trim.
            if (panNumber.Trim().Length != 10)
                return panMessage + "PAN should be of 10 characters.";

            if (panNumber.Contains(" "))
                return panMessage + "PAN should not contain blank space(s).";

            #region Check regular expression

            // Requires five letters, four digits and one letter, in either case. The pattern has
            // no anchors, so any such run inside the text satisfies it.
            Regex regExp = new Regex("[A-Za-z]{5}\\d{4}[A-Za-z]{1}");
            if (!regExp.IsMatch(panNumber))
            {
                panNumberResult = "Check for First 5 characters to be alphabets, characters in position from 6 to 9 should be numbers and 10th character should be alphabet";
            }
            #endregion Check regular expression

            #region panPosition

            // Index 3 is the fourth character, compared upper-cased against the ten allowed status
            // letters. For example, "ABCXE1234F" fails here because of the X.
            panCharacter = panNumber.Substring(3, 1);

            if (panCharacter.ToUpper() != "P" && panCharacter.ToUpper() != "H" && panCharacter.ToUpper() != "C" && panCharacter.ToUpper() != "J" && panCharacter.ToUpper() != "F" && panCharacter.ToUpper() != "A" && panCharacter.ToUpper() != "T" && panCharacter.ToUpper() != "B" && panCharacter.ToUpper() != "L" && panCharacter.ToUpper() != "G")
            {
                panNumberResult += "Fourth character of PAN should be either one of these\r\n"
                                 + "                                P - Personal/Individual, \r\n"
                                 + "                                H - HUF, \r\n"
                                 + "                                C - Company, \r\n"
                                 + "                                J - Artificial Judicial Person, \r\n"
                                 + "                                F - Firms, \r\n"
                                 + "                                A - Association of People, \r\n"
                                 + "                                T - Trusts, \r\n"
                                 + "                                B - Body of Individual, \r\n"
                                 + "                                L - Local Authority, \r\n"
                                 + "                                G - Government";
            }
            #endregion panPosition

            if (!(string.IsNullOrEmpty(panNumberResult)))
                panNumberResult = panMessage + panNumberResult;

            return panNumberResult;
        }

        /// <summary>
        /// Restricts the user to import into TDS Components screen if any user was importing the data. 
        /// </summary>
        private void CopyFile()
        {
            // Copies app_offline_BulkImport.htm from the executable's folder to app_offline.htm
            // two folder levels above it, overwriting any copy already there. Nothing happens when
            // the source page is missing.
            string sourceFilePath = Application.StartupPath + "\\app_offline_BulkImport.htm";

            DirectoryInfo dirInfo = Directory.GetParent(Directory.GetParent(Application.StartupPath).FullName);
            string baseAppPath = dirInfo.FullName;
            if (File.Exists(sourceFilePath))
            {
                File.Copy(sourceFilePath, baseAppPath + "\\app_offline.htm", true);
            }
        }

        /// <summary>
        /// Lifts the import restriction placed on the TDS Components screen.
        /// </summary>
        private void DeleteFile()
        {
            // Looks in the same folder CopyFile writes to, two levels above the executable's
            // folder, and does nothing when no marker exists.
            DirectoryInfo dirInfo = Directory.GetParent(Directory.GetParent(Application.StartupPath).FullName);
            string baseAppPath = dirInfo.FullName;
            if (File.Exists(baseAppPath + "\\app_offline.htm"))
            {
                File.Delete(baseAppPath + "\\app_offline.htm");
            }
        }

        /// <summary>
        /// April to December returns the calendar year. January to March returns the year before, so
        /// a date in February 2020 gives "2019", the year that financial year starts in.
        /// </summary>
        string GetFinYear(DateTime currentDate)
        {
            int currentYear = currentDate.Year;
            int currentMonth = currentDate.Month;
            if (currentMonth >= 4 && currentMonth <= 12)
                return currentYear.ToString();
            else
                return (currentYear - 1).ToString();
        }

        /// <summary>
        /// Creates the folder, with any missing parents, only when it does not already exist.
        /// </summary>
        void CreateFolder(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Returns "sucess" after extraction. It returns an empty string when the extension check
        /// fails, when any entry would land outside outputFolder, or when the archive holds other
        /// than one or two entries. It returns the exception text if reading fails. Callers treat
        /// anything but "sucess" as failure.
        /// </summary>
        public static string UnZipFiles(string zipPathAndFile, string outputFolder, string password, bool deleteZipFile, out string fileName)
        {
            string result = string.Empty;
            // CheckExtension opens the archive first and passes back the entry names cut at their
            // first dot, comma-joined for two entries. When it fails, the archive is neither
            // extracted nor deleted.
            if (FinacleImport.CheckExtension(zipPathAndFile, "txt", out fileName))
            {
                try
                {
                    using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(zipPathAndFile))
                    {
                        int totfilesInFolder = zip.Entries.Count;

                        // Every entry is checked before anything is extracted, so a single entry
                        // whose path resolves outside outputFolder stops the whole archive.
                        foreach (Ionic.Zip.ZipEntry entry in zip.Entries)
                        {
                            if (!IsEntryInsideFolder(outputFolder, entry.FileName))
                            {
                                return result;
                            }
                        }

                        // Counts of one and two are handled the same way; any other count returns
                        // before extraction.
                        if (totfilesInFolder == 1)
                        {
                            zip.ExtractAll(outputFolder, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                            result = "sucess";
                        }
                        else if (totfilesInFolder == 2)
                        {
                            zip.ExtractAll(outputFolder, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                            result = "sucess";
                        }
                        else
                        {
                            return result;
                        }
                    }
                }
                catch (Exception ex)
                {
                    result = ex.ToString();
                }
                finally
                {
                    // Runs on every path once the extension check has passed, including the early
                    // returns inside the try. The archive is therefore removed whether extraction
                    // worked or not.
                    File.Delete(zipPathAndFile);
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves the entry against outputFolder, or the current directory when that is empty,
        /// and accepts it only if the full result still starts with that folder. The separator
        /// appended to the base keeps a sibling such as out2 from matching out. An entry like
        /// ../a.txt resolves above the base and is rejected. Any path error counts as outside.
        /// </summary>
        private static bool IsEntryInsideFolder(string outputFolder, string entryName)
        {
            try
            {
                string basePath = Path.GetFullPath(string.IsNullOrEmpty(outputFolder) ? "." : outputFolder);
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    basePath += Path.DirectorySeparatorChar;
                string targetPath = Path.GetFullPath(Path.Combine(basePath, (entryName ?? string.Empty).Replace('/', Path.DirectorySeparatorChar)));
                return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Reports whether the archive holds a .txt entry and passes back entry names cut at their
        /// first dot. One entry form15G.txt gives "form15G"; two entries give "form15G,form15Gacs,"
        /// with a trailing comma. With two entries, either one ending in TXT is enough. _fileName
        /// takes the text before the first slash. Archives of other sizes return false, and an
        /// exception is swallowed, returning the flag reached so far.
        /// </summary>
        public static bool CheckExtension(string zipPathAndFile, string ext, out string fileName)
        {
            fileName = string.Empty;
            bool isValidExtension = false;
            try
            {
                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(zipPathAndFile))
                {
                    int totfilesInFolder = zip.Entries.Count;

                    if (totfilesInFolder == 1)
                    {
                        string name = zip.Entries.ElementAt(0).FileName;
                        string[] nameNExt = name.Split('.');
                        int extInd = nameNExt.Length;
                        fileName = nameNExt[0].ToString();
                        _fileName = fileName.Split('/')[0];
                        if (nameNExt[extInd - 1].ToUpper() == "TXT")
                        {
                            isValidExtension = true;
                        }
                    }
                    else if (totfilesInFolder == 2)
                    {
                        foreach (Ionic.Zip.ZipEntry item in zip.Entries)
                        {
                            string name = item.FileName;
                            string[] nameNExt = name.Split('.');
                            int extInd = nameNExt.Length;
                            fileName += nameNExt[0].ToString() + ",";
                            _fileName = fileName.Split('/')[0];
                            if (nameNExt[extInd - 1].ToUpper() == "TXT")
                            {
                                isValidExtension = true;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
            }
            return isValidExtension;
        }

        /// <summary>
        /// Clears the branch marker, serial counter and code used by GetSerialNo and
        /// GetEmployeeSNo, plus the query and the status and error texts. The other counters keep
        /// their values, including those of GetSNo, the deduction numbers and the PAN reference.
        /// </summary>
        private void SetDefaultValues()
        {
            _branchID = 0;
            serialno = 0;
            bsrcode = "";
            query = "";
            _status = "";
            _errorMsg = "";
        }

        /// <summary>
        /// These nullable overloads pass a value through and keep null as null. Unlike
        /// GetNullableDate(DateTime), they map no sentinel.
        /// </summary>
        private int? GetNullableInt(int? value)
        {
            return value == null ? (int?)null : Convert.ToInt32(value);
        }

        private bool? GetNullableBool(bool? value)
        {
            return value == null ? (bool?)null : Convert.ToBoolean(value);
        }

        private double? GetNullableDouble(double? value)
        {
            return value == null ? (double?)null : Convert.ToDouble(value);
        }

        private DateTime? GetNullableDate(DateTime? date)
        {
            return date == null ? (DateTime?)null : Convert.ToDateTime(date);
        }

        /// <summary>
        /// First pass over a fixed-width text file. Each line must be at least 315 characters long,
        /// or 331 for the non-TDS interest option, and its branch code, cut from branchCodeField,
        /// must appear among branchCodesandIDs. Failing lines are recorded with their 1-based row
        /// number, and the loop reads to the end so every bad line is listed. Any error sets
        /// hasValidStruct to false, and all errors go into Finacle_Errors.xml beside the
        /// executable, rendered to HTML.
        /// </summary>
        private void HasValidData(string filePath, CompanyBranch CurrentBranch, string[] branchCodesandIDs, out bool hasValidStruct)
        {
            hasValidStruct = true;
            using (StreamReader file = new StreamReader(filePath))
            {
                // Each non-empty entry has the form CODE-ID: the part before the first hyphen is
                // the code, and the part after it is parsed as the ID. An entry without a hyphen
                // makes this throw.
                var branchIDandCodes = branchCodesandIDs.Where(codes => codes != "").Select(codes => new { ID = Convert.ToInt32(codes.Split('-')[1]), CODE = codes.Split('-')[0] }).ToList();
                var errorList = new List<ErrorList>();
                string line;
                int totalCount = 0;
                while ((line = file.ReadLine()) != null)
                {
                    _status = "Validating Structure and Branch Codes " + (totalCount + 1) + " records..";

                    worker.ReportProgress(1);

                    int TotalFieldLen;
                    TotalFieldLen = 315;
                    if (rbtnInterestPaymentNonTDS.Checked)
                        TotalFieldLen = 331;

                    // A short line is not cut for a branch code, since Substring could run past
                    // its end. It is counted and the loop moves on.
                    if (line.Length < TotalFieldLen)
                    {
                        _errorMsg = "Creating Error List..";
                        hasValidStruct = false;
                        errorList.Add(CreateError(totalCount + 1, "Data not as per Format", additionalField1, "NA"));
                        totalCount++;
                        continue;
                    }

                    branchCode = line.Substring(branchCodeField.StartIndex, branchCodeField.Length);


                    // Codes are compared after trimming the padded field, but the error keeps the
                    // untrimmed value.
                    int exists = branchIDandCodes.FindIndex(item => item.CODE == branchCode.Trim());
                    if (exists == -1)
                    {
                        _errorMsg = "Creating Error List..";
                        hasValidStruct = false;
                        errorList.Add(CreateError(totalCount + 1, "Branch Code (" + branchCode + ") doesn't exist", additionalField1, branchCode));
                    }


                    totalCount++;
                }
                if (errorList.Count > 0)
                {
                    _status = "Creating error list for " + errorList.Count() + " records..";
                    GenerateXMLFile(Application.StartupPath + "\\Finacle_Errors.xml", CurrentBranch.Code, errorList);
                    worker.ReportProgress(1);
                    _status = "Creation of Error List completed...";
                    errorList = null;
                    errorList = new List<ErrorList>();
                }
            }

        }

        /// <summary>
        /// Runs the Form 15G/15H import. It prepares the working folder, unzips the chosen archive
        /// into it, and checks that the archive holds the main and acs files for the selected form.
        /// It then sets filePathF15GH to the two file paths joined by a comma, which the structure
        /// check and the import read. When the structure check fails, errors go to an error file
        /// instead.
        /// </summary>
        protected void ImportTextFile(string filePath)
        {
            _status = "Importing has been initiated";
            worker.ReportProgress(1);
            #region Declaration
            bool hasValidStruct;
            string drivePath = string.Empty;
            branchFolder = string.Empty;
            // The working folder is UserFiles, then the financial year, then 1, then TextImport,
            // under the folder two levels above the executable. Each level is created if missing.
            DirectoryInfo dirInfo = Directory.GetParent(Directory.GetParent(Application.StartupPath).FullName);
            drivePath = dirInfo.FullName;
            branchFolder = drivePath + "\\UserFiles";
            CreateFolder(branchFolder);
            branchFolder = branchFolder + "\\" + FinancialYear;
            CreateFolder(branchFolder);
            branchFolder += "\\1";
            CreateFolder(branchFolder);
            branchFolder += "\\TextImport";
            CreateFolder(branchFolder);
            errorPath = branchFolder;
            #endregion Declaration
            // With no source path the steps below are skipped, and the checks run on whatever
            // filePathF15GH already holds.
            if (sourceFilePath.Length > 0)
            {
                // The extension comparison is case-sensitive, so only a lower-case .zip is
                // accepted.
                if ((Path.GetExtension(sourceFilePath)).Equals(".zip"))
                {
                    filePath = branchFolder + "\\" + fileName;
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    // The archive is copied into the working folder because UnZipFiles deletes the
                    // file it reads, which leaves the user's original in place.
                    File.Copy(sourceFilePath, filePath, true);

                    string fileRes;

                    string result = FinacleImport.UnZipFiles(branchFolder + "\\" + fileName, branchFolder + "\\", "", false, out fileRes);
                    if (result != "sucess")
                    {
                        MessageBox.Show("Invalid Zip File", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                    // For two entries fileRes ends with a comma, so the split yields a trailing
                    // empty element. Because both names are required below, any archive that gets
                    // past the check had two entries, and indexes 0 and 1 exist.
                    string[] fileArry = fileRes.Split(',');
                    // Any state other than Form 15G checked is treated as Form 15H.
                    if (rdbF15G.Checked)
                    {
                        if (!fileArry.Contains("form15G") || !fileArry.Contains("form15Gacs"))
                        {
                            MessageBox.Show("Invalid TXT Files Name. \nFiles Name should be form15G and form15Gacs", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                    }
                    else
                    {
                        if (!fileArry.Contains("form15H") || !fileArry.Contains("form15Hacs"))
                        {
                            MessageBox.Show("Invalid TXT Files Name. \nFiles Name should be form15H and form15Hacs", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                    }
                    // For example, fileRes "form15Hacs,form15H," takes the main file form15H.txt
                    // from index 1 and then the acs file form15Hacs.txt from index 0.
                    // filePathF15GH becomes the folder path plus \form15H.txt, a comma, and the
                    // folder path plus \form15Hacs.txt. The main file comes first whatever the
                    // order in the archive.
                    if (fileArry[0] == "form15H" || fileArry[0] == "form15G")
                    {
                        fileRes = fileArry[0] + ".txt";
                    }
                    if (fileArry[1] == "form15H" || fileArry[1] == "form15G")
                    {
                        fileRes = fileArry[1] + ".txt";
                    }
                    filePath = branchFolder + "\\" + fileRes + ",";
                    if (fileArry[0] == "form15Hacs" || fileArry[0] == "form15Gacs")
                    {
                        fileRes = fileArry[0] + ".txt";
                    }
                    if (fileArry[1] == "form15Hacs" || fileArry[1] == "form15Gacs")
                    {
                        fileRes = fileArry[1] + ".txt";
                    }
                    filePathF15GH = filePath + branchFolder + "\\" + fileRes;

                }
                else
                {
                    MessageBox.Show("Select only Zip File", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }
            // The structure check fills errorList and sets hasValidStruct. The import runs only on
            // a clean file, and the error file is written only when errors were collected.
            List<ErrorList> errorList = new List<ErrorList>();
            ValideFileStructureF15GH(errorList, filePathF15GH, out hasValidStruct);
            if (hasValidStruct)
            {
                if (ImportForm15GH(errorList, filePathF15GH))
                {
                    MessageBox.Show("Data Imported Successfully", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("Failed During Importing", "Bulk Import", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else if (errorList.Count > 0)
            {
                GenerateErrorFileF15GH(errorList);
            }
            // Removes the app_offline.htm marker at the end of a run that got past the checks
            // above.
            DeleteFile();
        }
        #endregion
    }
}
