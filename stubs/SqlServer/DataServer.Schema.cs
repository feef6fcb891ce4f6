// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// Table definitions (columns in the ordinal order the bulk writers rely on), value conversion, seed file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SqlServerStub
{
    static class Schema
    {
        // name: column type, ... with types I = int identity, i = int, s = varchar, d = datetime, f = float, b = bit.
        static readonly string[] Definitions =
        {
            // Masters (seed.txt)
            "COMPANYBRANCH: BRANCHID i, BRANCHCODE s, BRANCHNAME s, PARENTBRANCHID i, BASEID i, PARENTBASEID i, ISZORO b, NOCHALLANPAY b, EMAILADDRESS s, CATEGORY i, STATEID i, PAN s",
            "STATE: STATEID i, STATENAME s, EPAYSTATE s",
            "TAXSECTION: SECTIONID i, TAXNAME s, FORMID i, SECTIONNAME s, FLATVALUE s",
            "BANKCOUNTRYCODE: BANKCOUNTRYID i, COUNTRYID i, BANKCOUNTRYCODE s, BANKCOUNTRYNAME s",
            "SALARYSECTION: SALARYSECTIONID i, CATEGORY i, SECTIONNAME s",
            "CVIA80C: ID i, DESC s",
            "FORM15GHSECTION: SECTIONID i, SECTIONNAME s",
            // What the side-effect procedures are given
            "PROCEDURELOG: LOGID I, PROCEDURENAME s, DETAILS s, ISSTARTED b, DATABASENAME s, LOGTIME d",
            // Imported data
            "DEDUCTEE: DEDUCTEEID I, BRANCHID i, DEDUCTEETYPE i, DEDUCTEENAME s, PAN s, PANREFERENCE s, ADDRESS1 s, ADDRESS2 s, ADDRESS3 s, ADDRESS4 s, ADDRESS5 s, STATEID i, PINCODE s, REFERENCENO s, PHONENO s, EMAILADDRESS s, MODIFIEDBY i, REMARKS s, LASTMODIFIEDTIME i, EFFECTIVEFROMDATE d, SERIALNUMBER s, FORM12BAID i",
            "NONEMPLOYEE: SERIALNO i, NEEDPAN i, DEDUCTEEID i, DEDUCTEECODE i, NEEDPANCHANGE i, ISMINOR i, NAMEASPERPAN i, DOB s, FATHERNAME s, TAN i, ISDEDUCTEETANAPPLICABLE i, ISALTERIDMETHOD i, OTHERDEDUCTEETYPE i, TANNAME s, PERMACCNO s, NONRESIDENTUIN i, COUNTRYNAME s, BANKNAME s, ACCNO s, BRANCHNAME s, MOBILENO s",
            "EMPLOYEE: SERIALNO i, EMPLOYEEID i, DEDUCTEEID i, DESIGNATION s, EMPLOYMENTFROM d, EMPLOYMENTTO d, GENDER i, ISSENIORCITIZEN i",
            "DEDUCTIONDETAIL: DEDUCTIONSNO i, FY i, QTR i, TAN i, PANSTATUS i, EMPLOYEESNO i, DIVIDENDNATURESNO i, PANREFERENCE s, PANNAME s, ACCOUNTNO s, FINANCECHARGES s, REMARKS s, " +
                "ITAMOUNT f, UNDERDETECTION i, CESSAMOUNT f, ITAMOUNTDEDDEP f, PAYMENTMADE f, PAYMENTDATE d, DATEOFDEPOSIT d, SECTIONCODE i, CERTNO i, DEDUCTEECODE i, " +
                "CESSRATE f, DEDUCTEDAT i, NONDEDREASON i, NATUREID i, JUSTIFICATION i, DEDUCTORREMARKS s, ISSALARYSTATUS i, ISFISTATUS i, " +
                "ISFIITAMOUNT f, FIRELATEDTOINDIA_QE i, ISFICESSAMOUNT f, ISFIITAMOUNTDEDDEP f, DEPOSITSNO i, ISFIPAYMENTMADE f, ISFIREMARKS s, " +
                "ENTRYTYPE i, ISSUBMISSIONFLAG i, FIDTAA1_10A_FORMDATA i, FIDTAA2_RPIO i, FIDTAA2_RNB i, DEDUCTEES206AB s, COUNTRYRESIDENCE i, " +
                "TAXRELIEFVALUE f, TDSSKIPPINGACKNO f, TDSSKIPPINGPER f, TDSSKIPPINGFROMDT d, TDSSKIPPINGTODT d, DEDUCTEELOWERAMTUTILIZEDSNO i, DEDUCTEELOWERAMTUTILIZED_F15GSNO i, " +
                "IS206ABFLAG i, TLAPANSTATUS i, TLANOTEWORTHYREMARKS i, RATEOFCHARGEABILITY f, CESSIMPLICATIONRATE f, NATUREOFREMITTANCEREMITDIV s, DATEOFREMITTANCE_UPD d, " +
                "TDSPROVITIONCOVEREDDTAA s, TDSPROVITIONCOVEREDDTAAAPPLICABLE s, IFSC s, ISCHKFIIFLGINRFD i, CERTISSUANCESTATUS i, NOTDSCERTORDERNO i, AVERAGEDAILYPREVMONTHTURNOVER i, AVERAGEDAILYYEAR i, " +
                "DATEOFAPPLICATION s, APPLICATIONACK i, ACCEPTANCEACK i, CERTISSUEDT s, CERTVALIDDT s, EMP10DPANAADHARSTATUSFLAG s, EMP10DAADHAR s, BRANCHID i",
            "FORM15GBASIC: DEDUCTEEID i, DEDUCTEECODE i, QUARTERNO i, YEAR s, PREVIOUSYEAR s, TDSSECTION s, AMOUNTPAID s, STATUS s, ADDRESSASPERBANK s, PANASPERBANK s, BANKACCOUNTNUMBER s, " +
                "BANKACCOUNTOPENINGDATE s, ADDRESSAVAILABLEINITS s, ADDRESSAVAILABLEINBANK s, UIN i, DETAILID I",
            "FORM15HBASIC: DEDUCTEEID i, DEDUCTEECODE i, QUARTERNO i, YEAR s, PREVIOUSYEAR s, TDSSECTION s, AMOUNTPAID s, ESTIMATEDINCOME s, SPECIFIEDPERSON s, STATUS s, ACCEPTHIGHERRATE s, " +
                "NAMEASPERPAN s, BANKACCOUNTOPENINGDATE s, PANASPERBANK s, ADDRESSAVAILABLEINITS s, ADDRESSAVAILABLEINBANK s, UIN i, DETAILID I",
            "FORM15GINCOME: INCOMEID I, SLNO i, DETAILID i, PANNO s, NATUREOFINCOME s, SECTIONID i, AMTOFINCOME f",
            "FORM15HINCOME: INCOMEID I, SLNO i, DETAILID i, PANNO s, NATUREOFINCOME s, SECTIONID i, AMTOFINCOME f",
            "SALARYDETAIL: SALARYDETAILID I, DEDUCTEEID i, BRANCHID i, BASICSALARY f, TAXABLEALLOWANCE f, PERKWHEREACCISUNFURNISHED f, PERKFURNISHEDVALUE f, COSTOFFURNITURE f, " +
                "FURNITURERENTALS f, PERQUISITEVALUEOFFURNITURE f, PERKFURNISHEDTOTAL f, RENTPAIDBYEMPLOYEE f, VALUEOFPERQUISITES f, CONVEYANCE f, REMUNERATION f, TAXABLELTC f, " +
                "OTHERBENEFITS f, PFINEXCESSOF12PERC f, EXCESSINTERESTCREDITED f, TAXABLEPERQUISITES f, TAXABLEPFEXCEEDINGRS150000 f, EXEMPTEDALLOWANCES f, GROSSSALARY f, " +
                "DEDUCTIONUNDERSECTION16 f, INCOMEFROMSALARY f, ISOTHERINCOMEDETAILSOPTED f, SALARYFROMPREVEMPLOYMENT f, INCOMEFROMHOUSEPROPERTY f, INCOMEFROMBUSINESS f, " +
                "CAPITALGAINS f, INCOMEFROMOTHERSOURCES f, OTHERINCOME f, GROSSTOTALINCOME f, TOTALDEDUNDERCHAPTER6A f, TOTALTAXABLEINCOME f, TAXONTOTALINCOME f, SURCHARGE f, " +
                "EDUCATIONCESS f, TOTALITPAYABLE f, RELIEFUNDERSECTION89 f, NETTAXPAYABLE f, INCOMETAXDEDUCTED f, SURCHARGEDEDUCTED f, EDUCATIONCESSDEDUCTED f, PREVEMPINCOMETAX f, " +
                "PREVEMPSURCHARGE f, PREVEMPCESS f, MANUALINCOMETAX f, MANUALSURCHARGE f, MANUALCESS f, TOTALTDS f, TAXPAYABLE f, MODIFIEDBY i, CREDITUS87A f",
            "CHAPTERVIADETAIL: CHAPTERVIADETAILID I, SALARYDETAILID i, SALARYSECTIONID i, GROSSAMOUNT f, QUALIFYINGAMOUNT f, DEDUCTIBLEAMOUNT f",
            "SECTION16DETAIL: SECTION16DETAILID I, SALARYDETAILID i, SALARYSECTIONID i, AMOUNT f",
            "SECTION10DETAIL: SECTION10DETAILID I, SALARYDETAILID i, SALARYSECTIONID i, AMOUNT f, REMARKS s",
            "CVIA80CDET: CVIA80CDETID I, CHAPTERVIADETAILID i, CVIA80CID i, GROSSAMOUNT f, QUALIFYINGAMOUNT f, MODIFIEDBY b, DEDUCTIBLEAMOUNT f",
        };

        public static List<Table> CreateTables()
        {
            var tables = new List<Table>();
            foreach (var def in Definitions)
            {
                int colon = def.IndexOf(':');
                var columns = def.Substring(colon + 1).Split(',').Select(c =>
                {
                    var p = c.Trim().Split(' ');
                    switch (p[1])
                    {
                        case "I": return new ColumnDef(p[0], ColumnType.Int) { Identity = true, Nullable = false };
                        case "i": return new ColumnDef(p[0], ColumnType.Int);
                        case "d": return new ColumnDef(p[0], ColumnType.DateTime);
                        case "f": return new ColumnDef(p[0], ColumnType.Float);
                        case "b": return new ColumnDef(p[0], ColumnType.Bit);
                        default: return new ColumnDef(p[0], ColumnType.VarChar);
                    }
                }).ToList();
                tables.Add(new Table(def.Substring(0, colon), columns));
            }
            return tables;
        }

        // Converts a value to the column's type as an implicit SQL conversion would; impossible ones fail.
        public static object Convert(object value, ColumnDef column)
        {
            if (value == null || value is DBNull) return null;
            var inv = CultureInfo.InvariantCulture;
            var text = value as string;
            try
            {
                switch (column.Type)
                {
                    case ColumnType.Int:
                    case ColumnType.TinyInt:
                        int n;
                        if (text != null)
                        {
                            // Text too large for an int, such as "3000000000", fails TryParse here
                            // and raises 245, whereas SQL Server reports that case as an overflow,
                            // error 248.
                            if (text.Trim().Length == 0) n = 0;
                            else if (!int.TryParse(text.Trim(), NumberStyles.AllowLeadingSign, inv, out n)) throw Failed(value, "int");
                        }
                        else if (value is bool) n = (bool)value ? 1 : 0;
                        else if (value is DateTime) throw Failed(value, "int");
                        else n = checked((int)System.Convert.ToDecimal(value, inv));
                        if (column.Type == ColumnType.TinyInt) return checked((byte)n);
                        return n;
                    case ColumnType.Bit:
                        if (text != null)
                        {
                            var t = text.Trim();
                            if (t == "1" || t.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
                            if (t == "0" || t == "" || t.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
                            throw Failed(value, "bit");
                        }
                        return System.Convert.ToDecimal(value, inv) != 0;
                    case ColumnType.Float:
                        if (text != null)
                        {
                            double d;
                            if (text.Trim().Length == 0) return 0.0;
                            if (!double.TryParse(text.Trim(), NumberStyles.Float, inv, out d)) throw Failed(value, "float");
                            return d;
                        }
                        if (value is DateTime) throw Failed(value, "float");
                        return System.Convert.ToDouble(value, inv);
                    case ColumnType.Decimal:
                        if (text != null)
                        {
                            decimal m;
                            if (!decimal.TryParse(text.Trim(), NumberStyles.Float, inv, out m)) throw Failed(value, "numeric");
                            return m;
                        }
                        return System.Convert.ToDecimal(value, inv);
                    case ColumnType.DateTime:
                        if (value is DateTime) return value;
                        DateTime dt;
                        // Text that neither the invariant nor the en-GB culture can read is
                        // refused, and an ambiguous day and month is read the invariant way, month
                        // first. SQL Server instead reads such text by the session's date format
                        // and language settings.
                        if (text != null && (DateTime.TryParse(text.Trim(), inv, DateTimeStyles.None, out dt)
                                             || DateTime.TryParse(text.Trim(), new CultureInfo("en-GB"), DateTimeStyles.None, out dt)))
                            return dt;
                        throw new SqlErrorException(241, "Conversion failed when converting date and/or time from character string.");
                    default:
                        if (text != null) return text;
                        if (value is bool) return (bool)value ? "1" : "0";
                        // A datetime becomes text as month/day/year with a 24-hour time. SQL
                        // Server's default conversion instead gives the month's short name and a
                        // 12-hour time with AM or PM.
                        if (value is DateTime) return ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", inv);
                        return System.Convert.ToString(value, inv);
                }
            }
            catch (OverflowException)
            {
                throw new SqlErrorException(8115, "Arithmetic overflow error converting " + value + " to data type " + column.Type.ToString().ToLower() + ".");
            }
        }

        static SqlErrorException Failed(object value, string type)
        {
            return new SqlErrorException(245, "Conversion failed when converting the " + (value is string ? "varchar" : value.GetType().Name.ToLower())
                + " value '" + value + "' to data type " + type + ".");
        }

        // seed.txt: "[TABLE]", then a header line of column names, then rows; fields separated by '|',
        // NULL spelled out, '#' starts a comment line.
        public static Dictionary<string, List<Dictionary<string, string>>> LoadSeed(string file)
        {
            var seed = new Dictionary<string, List<Dictionary<string, string>>>(StringComparer.OrdinalIgnoreCase);
            List<Dictionary<string, string>> rows = null;
            string[] header = null;
            foreach (var raw in File.ReadAllLines(file))
            {
                var line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("["))
                {
                    seed[line.Trim().Trim('[', ']')] = rows = new List<Dictionary<string, string>>();
                    header = null;
                }
                else if (header == null) header = line.Split('|').Select(h => h.Trim()).ToArray();
                else
                {
                    var fields = line.Split('|');
                    var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < header.Length; i++)
                        row[header[i]] = i >= fields.Length || fields[i] == "NULL" ? null : fields[i];
                    rows.Add(row);
                }
            }
            return seed;
        }
    }
}
