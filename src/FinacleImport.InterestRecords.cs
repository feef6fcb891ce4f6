/*
 * Turns one interest line into the values of a DEDUCTIONDETAIL row. Each line is a fixed-width
 * record, cut by the form's field descriptors (StartIndex and Length), followed by µ-separated
 * state, code, pincode and branch values. GetDeducteeRecord reads these into an InterestRecord
 * that keeps the raw record in Line. GetDeductionEntry builds on that record and adds the section,
 * form and country of residence, reading the form's radio buttons. GetDeductionDetail then reads
 * amounts and dates from Line. It needs the entry's BranchID, SectionId and CountryID already set,
 * a data row carrying DEDUCTEEID, and a dynamic serial source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using Relyon.TDS.BusinessObjects;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        /// <summary>
        /// One validated interest line: the record followed by the µ-appended state id, PAN, code,
        /// pincode and branch id. Name and PAN are keyed as Import keys them.
        /// </summary>
        private InterestRecord GetDeducteeRecord(string lines, string branchCode, int sno)
        {
            // Part 0 is the fixed-width record, and the code reads parts 1, 3, 4 and 5. A line
            // with fewer than six µ-separated parts throws IndexOutOfRangeException. Non-numeric
            // text in part 1 or 3, or in part 5 where it is used, throws FormatException from
            // Convert.ToInt32.
            string[] fields = lines.Split('µ');
            string record = fields[0];
            // Every Substring in this method throws ArgumentOutOfRangeException when the record is
            // shorter than a field's StartIndex plus Length. A PAN column reading " nopan "
            // becomes NOPAN and is stored as PANNOTAVBL below.
            string pan = record.Substring(panField.StartIndex, panField.Length).ToUpper().Trim();

            // Under ABConcept a branch that is not a zonal office is filed under its parent, as
            // Import does with the branch code.
            CompanyBranch branch = ABConcept ? brancheswithParent.Find(c => c.BranchCode == Convert.ToInt32(record.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim())) : null;

            // BranchID is the branch's ParentID when a matching branch is found that is not a
            // zonal office: a branch whose parent is 12 is filed under 12. Otherwise, including
            // whenever ABConcept is off and branch is null, BranchID is the id in part 5. The
            // lookup compares CompanyBranch.BranchCode, the number in Code, with the number in the
            // record's branch column, so "000101" matches a Code of "101", and Find takes the
            // first such branch. That column is parsed inside the predicate, so it is read only
            // when the list has branches. Name and PAN are trimmed; the four address fields keep
            // their padding.
            return new InterestRecord
            {
                Sno = sno,
                BranchCode = branchCode,
                DeducteeName = record.Substring(nameField.StartIndex, nameField.Length).ToUpper().Trim(),
                PAN = pan == "NOPAN" ? "PANNOTAVBL" : pan,
                Address1 = record.Substring(address1Field.StartIndex, address1Field.Length),
                Address2 = record.Substring(address2Field.StartIndex, address2Field.Length),
                Address3 = record.Substring(address3Field.StartIndex, address3Field.Length),
                Address4 = record.Substring(address4Field.StartIndex, address4Field.Length),
                State = Convert.ToInt32(fields[1]),
                code = Convert.ToInt32(fields[3]),
                PinCode = fields[4],
                BranchID = branch != null && !branch.IsZonalOffice ? branch.ParentID : Convert.ToInt32(fields[5]),
                Line = record
            };
        }

        /// <summary>
        /// The section of a line: for "Other Than Term Deposit" the section named in the scheme
        /// column, otherwise 195 for the non-resident schemes and 194A for the rest.
        /// </summary>
        private InterestRecord GetDeductionEntry(string lines, string branchCode, IEnumerable<dynamic> sectionList, List<CountryCode> bankCountryCodes)
        {
            // Built with Sno 0; the methods here do not read Sno afterwards.
            InterestRecord entry = GetDeducteeRecord(lines, branchCode, 0);
            // The comparisons below are exact on the untrimmed column text, so they match only
            // when the column is exactly the listed code, case included.
            string scheme = entry.Line.Substring(TDSScheme.StartIndex, TDSScheme.Length);
            string country = entry.Line.Substring(countryCodeField.StartIndex, countryCodeField.Length).Trim().ToUpper();

            // With Other Than Term Deposit selected, the column already holds a section name.
            // Otherwise SBFRO, NROMG, SBGEN, or any scheme whose third character is N, gives 195,
            // and every other scheme gives 194A. For example, "TDNRO" has N third and gives 195,
            // while "TDGEN" has G and gives 194A. The third-character test runs only after the
            // three names fail, and it throws on a column under three characters.
            if (!rdbtnOtherThanTermDeposit.Checked)
                scheme = (scheme == "SBFRO" || scheme == "NROMG" || scheme == "SBGEN" || scheme.Substring(2, 1) == "N") ? "195" : "194A";

            // Both names are trimmed before comparing. First throws InvalidOperationException when
            // no section matches, so every scheme or mapped section must appear in sectionList.
            // The list is dynamic, so SectionName, SectionId and FormType are bound at run time,
            // and a missing member throws RuntimeBinderException.
            dynamic section = sectionList.First(tax => tax.SectionName.Trim() == scheme.Trim());
            entry.SectionId = section.SectionId;
            entry.FormID = section.FormType;

            // The code is trimmed and upper-cased on both sides, so " in " in the line matches a
            // stored "IN". With an empty country column, or no match, CountryID stays null.
            CountryCode countryCode = bankCountryCodes.Find(item => item.BankCountryCode.Trim().ToUpper() == country);
            if (country.Length > 0 && countryCode != null)
                entry.CountryID = countryCode.CountryID;

            return entry;
        }

        /// <summary>
        /// The DEDUCTIONDETAIL row of one entry, numbered per branch and form from the last stored
        /// serial (alls).
        /// </summary>
        private InterestDeduction GetDeductionDetail(InterestRecord ded, DataRow dt1, dynamic alls, int quarter, IFormatProvider provider)
        {
            string line = ded.Line;
            // Amounts and the date are parsed with the caller's provider, so decimal separators
            // and date order follow it. An amount column that is blank after trimming throws
            // FormatException, as does an unparsable date.
            decimal amount = Convert.ToDecimal(line.Substring(amountField.StartIndex, amountField.Length).Trim(), provider);
            decimal tdsAmount = Convert.ToDecimal(line.Substring(tdsAmountField.StartIndex, tdsAmountField.Length).Trim(), provider);
            DateTime paidDate = Convert.ToDateTime(line.Substring(tranDateField.StartIndex, tranDateField.Length).Trim(), provider);

            // TAN carries the branch id. Both serials come from GetDedSNo with the stored serial,
            // branch code and form of alls, differing only in the bool argument; a missing member
            // on alls throws RuntimeBinderException. The two tax fields and the two IsFI tax
            // fields all take the same TDS amount, and both payment fields take the same amount.
            // DateOfDeposit is null when the TDS amount is 0 or less. NonDedReason is 2 only when
            // the non-TDS option is on and the UIN column is non-blank, otherwise 0; with the
            // option off, && keeps the UIN column from being cut at all.
            return new InterestDeduction
            {
                deductionSNo = GetDedSNo((int)alls.SerialNo, (string)alls.BranchCode, true, (int)alls.FormID),
                Qtr = quarter,
                TAN = ded.BranchID,
                EmployeeSno = dt1.Field<int>("DEDUCTEEID"),
                AccountNo = line.Substring(AdditionalField1.StartIndex, AdditionalField1.Length).Trim(),
                ITAmount = tdsAmount,
                ITAmountDedDep = tdsAmount,
                PaymentMade = amount,
                PaymentDate = paidDate,
                DateOfDeposit = tdsAmount > 0 ? paidDate : (DateTime?)null,
                SectionCode = ded.SectionId,
                DeducteeCode = ded.code,
                // A 15G/15H UIN on a non-TDS line gives the no-deduction reason of a declaration.
                NonDedReason = rbtnInterestPaymentNonTDS.Checked && line.Substring(nonTDSUIN.StartIndex, nonTDSUIN.Length).Trim().Length > 0 ? 2 : 0,
                IsFIITAmount = tdsAmount,
                IsFIITAmountDedDep = tdsAmount,
                DepositSNo = GetDedSNo((int)alls.SerialNo, (string)alls.BranchCode, false, (int)alls.FormID),
                IsFIPaymentMade = amount,
                CountryResidence = ded.CountryID,
                BranchID = ded.BranchID
            };
        }

        /// <summary>
        /// Carries one parsed line between the three methods: GetDeducteeRecord fills the deductee
        /// fields, GetDeductionEntry adds FormID, SectionId and CountryID, and GetDeductionDetail
        /// reads them together with Line.
        /// </summary>
        private class InterestRecord
        {
            public int Sno { get; set; }
            public string BranchCode { get; set; }
            public string DeducteeName { get; set; }
            public string PAN { get; set; }
            public string Address1 { get; set; }
            public string Address2 { get; set; }
            public string Address3 { get; set; }
            public string Address4 { get; set; }
            /// <summary>
            /// State comes from µ part 1, and code (below) from part 3.
            /// </summary>
            public int State { get; set; }
            public string PinCode { get; set; }
            public int code { get; set; }
            public int BranchID { get; set; }
            public int FormID { get; set; }
            public int SectionId { get; set; }
            /// <summary>
            /// Null unless the line's country code matched a bank country code; it becomes
            /// CountryResidence.
            /// </summary>
            public int? CountryID { get; set; }
            /// <summary>
            /// The raw fixed-width record without the µ parts. The scheme, country, amount, date,
            /// account and UIN columns are cut from it later.
            /// </summary>
            public string Line { get; set; }
        }

        /// <summary>
        /// DEDUCTIONDETAIL in column order, with the values the salary import writes as defaults.
        /// </summary>
        private class InterestDeduction
        {
            public int deductionSNo { get; set; }
            /// <summary>
            /// GetDeductionDetail never sets FY, so it stays -1, while Qtr comes from the caller.
            /// </summary>
            public int FY { get; set; } = -1;
            public int Qtr { get; set; }
            /// <summary>
            /// Holds the branch id, the same value as BranchID at the end.
            /// </summary>
            public int TAN { get; set; }
            public int PanStatus { get; set; } = 1;
            public int EmployeeSno { get; set; }
            public int DividendNatureSNo { get; set; }
            /// <summary>
            /// Strings start as empty text rather than null, and the nullable columns stay null
            /// unless set. Of those, GetDeductionDetail sets only DateOfDeposit and
            /// CountryResidence.
            /// </summary>
            public string PanReference { get; set; } = "";
            public string PanName { get; set; } = "";
            public string AccountNo { get; set; } = "";
            public string FinanceCharges { get; set; } = "";
            public string Remarks { get; set; } = "";
            public decimal ITAmount { get; set; }
            public int UnderDetection { get; set; }
            public decimal CessAmount { get; set; }
            public decimal ITAmountDedDep { get; set; }
            public decimal PaymentMade { get; set; }
            /// <summary>
            /// Not nullable, so every row carries a payment date, unlike DateOfDeposit.
            /// </summary>
            public DateTime PaymentDate { get; set; }
            public DateTime? DateOfDeposit { get; set; }
            public int SectionCode { get; set; }
            public int CertNo { get; set; }
            public int DeducteeCode { get; set; }
            public double CessRate { get; set; }
            public int DeductedAt { get; set; }
            public int NonDedReason { get; set; }
            public int NatureID { get; set; }
            public int Justification { get; set; }
            public string DeductorRemarks { get; set; } = "";
            public int IsSalaryStatus { get; set; }
            public int IsFIStatus { get; set; } = 1;
            public decimal IsFIITAmount { get; set; }
            public int FIRelatedToIndia_QE { get; set; }
            public decimal IsFICessAmount { get; set; }
            public decimal IsFIITAmountDedDep { get; set; }
            public int DepositSNo { get; set; }
            public decimal IsFIPaymentMade { get; set; }
            public string IsFIRemarks { get; set; } = "";
            public int EntryType { get; set; } = 4;
            public int IsSubmissionFlag { get; set; }
            public int? FIDTAA1_10A_FormData { get; set; }
            public int? FIDTAA2_RPIO { get; set; }
            public int? FIDTAA2_RNB { get; set; }
            public string Deductees206AB { get; set; } = "";
            public int? CountryResidence { get; set; }
            public double? TaxReliefValue { get; set; }
            public double? TDSSkippingAckNo { get; set; }
            public double? TDSSkippingPer { get; set; }
            public DateTime? TDSSkippingFromDt { get; set; }
            public DateTime? TDSSkippingToDt { get; set; }
            public int? DeducteeLowerAmtUtilizedSno { get; set; }
            public int? DeducteeLowerAmtUtilized_F15GSno { get; set; }
            public int Is206ABFlag { get; set; }
            public int? TLAPanStatus { get; set; }
            public int TLANoteworthyRemarks { get; set; }
            public double? RateOfChargeability { get; set; }
            public double? CESSImplicationRate { get; set; }
            public string NatureOfRemittanceRemitDiv { get; set; } = "";
            public DateTime? DateOfRemittance_Upd { get; set; }
            public string TDSProvitionCoveredDTAA { get; set; } = "";
            public string TDSProvitionCoveredDTAAApplicable { get; set; } = "";
            public string IFSC { get; set; } = "";
            public int? IsChkFIIFlgInRFD { get; set; }
            public int? CertIssuanceStatus { get; set; }
            public int? NoTDSCertOrderNo { get; set; }
            public int? AverageDailyPrevMonthTurnOver { get; set; }
            public int AverageDailyYear { get; set; }
            public string DateOfApplication { get; set; } = "";
            public int? ApplicationAck { get; set; }
            public int? AcceptanceAck { get; set; }
            public string CertIssueDt { get; set; } = "";
            public string CertValidDt { get; set; } = "";
            public string Emp10DPanAadharStatusFlag { get; set; } = "";
            public string Emp10DAadhar { get; set; } = "";
            public int BranchID { get; set; }
        }
    }
}
