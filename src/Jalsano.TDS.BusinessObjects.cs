/*
 * Plain data shapes for the TDS imports: master lists (states, bank country codes, tax sections,
 * branches), one employee's salary record with its detail lists, and 15G/15H declarations. Nearly
 * everything is an auto-property with no checks, so values are stored as given and reference
 * properties start null. The only logic sits in CompanyBranch.BranchCode, which reads a number out
 * of Code, and in Form15HBasic, whose alias properties read and write the parsed fields under the
 * names the basic-form import uses. ImportExportSalary pairs an ImportEmployee with its
 * SalaryDetails. Form15HIncome and Form15HBasic both carry BranchCode, BranchID and CustomerID.
 */
using System.Collections.Generic;
using Jalsano.Framework;

namespace Jalsano.TDS.BusinessObjects
{
    /// <summary>
    /// StateID is the numeric key; StateName and EPayStateName are separate texts, and neither is
    /// derived from the other.
    /// </summary>
    public class State
    {
        public int StateID { get; set; }
        public string StateName { get; set; }
        public string EPayStateName { get; set; }
    }

    /// <summary>
    /// BankCountryCode is the text that GetDeductionEntry matches a line's country column against,
    /// trimmed and case-insensitively. CountryID, not BankCountryID, is what that match stores as
    /// CountryResidence.
    /// </summary>
    public class CountryCode
    {
        public int BankCountryID { get; set; }
        public int CountryID { get; set; }
        public string BankCountryCode { get; set; }
        public string BankCountryName { get; set; }
    }

    /// <summary>
    /// SectionName is matched, trimmed, against a line's scheme or its mapped section (194A or
    /// 195), and SectionId then becomes the section code. FormType is an int-based enum, so a
    /// FORMID with no named member still fits.
    /// </summary>
    public class TaxSections
    {
        public int SectionId { get; set; }
        public string TaxName { get; set; }
        public FormType FormType { get; set; }
        public string SectionName { get; set; }
        public string FlatValue { get; set; }
    }

    public enum Gender
    {
        Male = 0,
        Female = 1,
    }

    /// <summary>
    /// Both references start null until the import sets them.
    /// </summary>
    public class ImportExportSalary
    {
        public ImportEmployee employee { get; set; }
        public SalaryDetails salaryDetails { get; set; }
    }

    /// <summary>
    /// Holds the same three amounts as ChapterVIADetails, each a double, with CVIA80CID as the item
    /// key.
    /// </summary>
    public class CVIA80C
    {
        public int CVIA80CID { get; set; }
        public string CVIA80CDESC { get; set; }
        public double GrossAmount { get; set; }
        public double QualifyingAmount { get; set; }
        public double DeductibleAmount { get; set; }
    }

    /// <summary>
    /// SectionColNo is a separate number, not derived from SalarySectionID, and the name travels
    /// beside the id.
    /// </summary>
    public class ChapterVIADetails
    {
        public int SectionColNo { get; set; }
        public string SalarySectionName { get; set; }
        public int SalarySectionID { get; set; }
        public double GrossAmount { get; set; }
        public double QualifyingAmount { get; set; }
        public double DeductibleAmount { get; set; }
    }

    /// <summary>
    /// Remarks stays null unless set; Amount is a double like the other detail amounts.
    /// </summary>
    public class Section10Details
    {
        public string SalarySectionName { get; set; }
        public int SalarySectionID { get; set; }
        public double Amount { get; set; }
        public string Remarks { get; set; }
    }

    public class Section16Details
    {
        public int SalarySectionID { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>
    /// Strings start null, except SerialNumber, which starts empty. Dates start at
    /// DateTime.MinValue and Gender at Male (0) unless set. SeniorCitizen is a plain int here, so
    /// an enum value needs a cast to be stored.
    /// </summary>
    public class ImportEmployee
    {
        public int DeducteeID { get; set; }
        public int EmployeeID { get; set; }
        public int RowNo { get; set; }
        public string DeducteeName { get; set; }
        public int BranchID { get; set; }
        public string EmployeeRefNo { get; set; }
        public string Designation { get; set; }
        /// <summary>
        /// The same FormType enum as TaxSections, so FORMIDs without a named member are kept as
        /// they are.
        /// </summary>
        public FormType FormType { get; set; }
        public int Salutation { get; set; }
        public string PAN { get; set; }
        public int SeniorCitizen { get; set; }
        public string PinCode { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string Address5 { get; set; }
        public Gender Gender { get; set; }
        public System.DateTime EmploymentFrom { get; set; }
        public System.DateTime EmploymentTo { get; set; }
        public int StateID { get; set; }
        public string SerialNumber { get; set; } = "";
    }

    /// <summary>
    /// All values are stored as given. GrossSalary, TotalTaxableIncome, NetTaxPayable and the other
    /// totals are not computed from their parts here, so a caller that changes a part has to set
    /// the totals too.
    /// </summary>
    public class SalaryDetails
    {
        public int SalaryDetailID { get; set; }
        public double BasicSalary { get; set; }
        public double TaxableAllowance { get; set; }
        public double PerkWhereAccIsUnfurnished { get; set; }
        public double PerkFurnishedValue { get; set; }
        public double RentPaidByEmployee { get; set; }
        public double ExemptedAllowances { get; set; }
        public double CostOfFurniture { get; set; }
        public double FurnitureRentals { get; set; }
        public double PerquisiteValueOfFurniture { get; set; }
        public double PerkFurnishedTotal { get; set; }
        public double ValueOfPerquisites { get; set; }
        public double TotalValueOfPerquisite { get; set; }
        public double Conveyance { get; set; }
        public double Remuneration { get; set; }
        public double TaxableLTC { get; set; }
        public double PFInExcessOf12Perc { get; set; }
        public double ExcessInterestCredited { get; set; }
        public double OtherBenefits { get; set; }
        public double TaxablePerquisites { get; set; }
        public double GrossSalary { get; set; }
        public double IncomeFromSalaries { get; set; }
        public double DeductionUnderSection16 { get; set; }
        public bool IsOtherIncomeDetailsOpted { get; set; }
        public double SalaryFromPrevEmployment { get; set; }
        public double IncomeFromBusiness { get; set; }
        public double CapitalGains { get; set; }
        public double IncomeFromHouseProperty { get; set; }
        public double IncomeFormOtherSources { get; set; }
        public double OtherIncome { get; set; }
        public double GrossTotalIncome { get; set; }
        public double TotalDedUnderChapter6A { get; set; }
        public double TotalTaxableIncome { get; set; }
        public double TaxOnTotalIncome { get; set; }
        public double Surcharge { get; set; }
        public double EducationCess { get; set; }
        public double ReliefUnderSection89 { get; set; }
        public double NetTaxPayable { get; set; }
        public double TotalITPayable { get; set; }
        public double TotalTDS { get; set; }
        public double TaxPayable { get; set; }
        public double CreditUS87A { get; set; }
        public double IncomeTaxDeducted { get; set; }
        public double SurchargeDeducted { get; set; }
        public double EducationCessDeducted { get; set; }
        public double PrevEmpSurcharge { get; set; }
        public double ManualSurcharge { get; set; }
        public double PrevEmpIncomeTax { get; set; }
        public double PrevEmpCess { get; set; }
        public double ManualIncomeTax { get; set; }
        public double ManualCess { get; set; }
        /// <summary>
        /// Four PAN and name slots per group; slots left unset stay null.
        /// </summary>
        public string PANLL1 { get; set; }
        public string NameLL1 { get; set; }
        public string PANLL2 { get; set; }
        public string NameLL2 { get; set; }
        public string PANLL3 { get; set; }
        public string NameLL3 { get; set; }
        public string PANLL4 { get; set; }
        public string NameLL4 { get; set; }
        public string PANLend1 { get; set; }
        public string NameLend1 { get; set; }
        public string PANLend2 { get; set; }
        public string NameLend2 { get; set; }
        public string PANLend3 { get; set; }
        public string NameLend3 { get; set; }
        public string PANLend4 { get; set; }
        public string NameLend4 { get; set; }
        /// <summary>
        /// The SAF dates are kept as text and are not parsed or checked here.
        /// </summary>
        public string SAFName { get; set; }
        public string SAFFromDate { get; set; }
        public string SAFToDate { get; set; }
        public double AmtRePaid { get; set; }
        public double SAFTaxRate { get; set; }
        public double SAFTaxDeducted { get; set; }
        /// <summary>
        /// The four lists start null, so adding to one before assigning it throws
        /// NullReferenceException.
        /// </summary>
        public List<ChapterVIADetails> ChapterVIADetails { get; set; }
        public List<Section16Details> Section16Details { get; set; }
        public List<Section10Details> Section10Details { get; set; }
        public List<CVIA80C> C80CDetails { get; set; }
    }
}

namespace Jalsano.TDS.BusinessObjects.Company
{
    /// <summary>
    /// When ABConcept is on, the interest import files a branch that is not a zonal office under
    /// its ParentID, and IsZonalOffice decides which case applies. BaseID is an int, while
    /// ParentBaseID is text.
    /// </summary>
    public class CompanyBranch
    {
        public int ID { get; set; }
        public int ParentID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public int BaseID { get; set; }
        public string ParentBaseID { get; set; }
        public string ParentBranchName { get; set; }
        public string ParentBranchCode { get; set; }
        public bool IsZonalOffice { get; set; }
        public bool ExcludeChallanPay { get; set; }
        public string EmailAddress { get; set; }

        /// <summary>The number in Code ("000101" gives 101), -1 if Code is not numeric.</summary>
        public int BranchCode
        {
            // int.TryParse uses the current culture and allows surrounding spaces and a leading
            // sign: " 101 " gives 101, while "10A" and null give -1. A Code of "-1" also gives -1.
            // "0101" and "101" give the same number, so a lookup by BranchCode takes whichever
            // such branch comes first.
            get { return int.TryParse(Code, out int code) ? code : -1; }
        }
    }
}

namespace Jalsano.TDS.BusinessObjects.Form15GH
{
    /// <summary>
    /// 1 marks Form 15G and 2 Form 15H. They are int constants, not an enum member type.
    /// </summary>
    public static class Form15GHState
    {
        public const int Form15G = 1;
        public const int Form15H = 2;
    }

    /// <summary>
    /// AmtOfInc is an int, so income amounts hold whole numbers only.
    /// </summary>
    public class Form15HIncome
    {
        public int DetailID { get; set; }
        public int DeducteeID { get; set; }
        public int BranchID { get; set; }
        public string IdentificationNo { get; set; }
        public string NatureOfInc { get; set; }
        public string SectionName { get; set; }
        public string BranchCode { get; set; }
        public string CustomerID { get; set; }
        public int AmtOfInc { get; set; }
    }

    /// <summary>
    /// The dates AssesseeDOB, DeclarationDate and DateIncPaid start at DateTime.MinValue unless the
    /// parser sets them, and the strings start null.
    /// </summary>
    public class Form15HBasic
    {
        public string BranchCode { get; set; }
        public int BranchID { get; set; }
        public string CustomerID { get; set; }
        public string AssesseeName { get; set; }
        public string AssesseePAN { get; set; }
        public System.DateTime AssesseeDOB { get; set; }
        public int Status { get; set; }
        public string ResStatus { get; set; }
        public string TaxAssessedFlag { get; set; }
        public string FlatDoorNo { get; set; }
        public string PremisesName { get; set; }
        public string RoadOrStreet { get; set; }
        public string LocalityOrArea { get; set; }
        public string CityOrTownOrDistrict { get; set; }
        public int StateCode { get; set; }
        public string PinCode { get; set; }
        public string EmailID { get; set; }
        public string MobileNo { get; set; }
        public int LatestAsstYR { get; set; }
        public int EstimatedINC { get; set; }
        public int EstimatedTotalIncPY { get; set; }
        public int TotalNoOfForm15H { get; set; }
        public int AggregateAMTForm15H { get; set; }
        public int AmtToIncPaid { get; set; }
        public string UniqueIDNumber { get; set; }
        public System.DateTime DeclarationDate { get; set; }
        public System.DateTime DateIncPaid { get; set; }
        public string Forn15GH { get; set; }
        public string STDCode { get; set; }
        public string PhoneNo { get; set; }

        // The names the basic-form import reads, over the parsed fields above.
        public string CustomerFirstName { get { return AssesseeName; } set { AssesseeName = value; } }
        /// <summary>
        /// An alias stores nothing itself: setting Pan sets AssesseePAN, so the two always read
        /// alike. The same holds for each pair below.
        /// </summary>
        public string Pan { get { return AssesseePAN; } set { AssesseePAN = value; } }
        public string Address1 { get { return FlatDoorNo; } set { FlatDoorNo = value; } }
        public string Address2 { get { return PremisesName; } set { PremisesName = value; } }
        public string Address3 { get { return RoadOrStreet; } set { RoadOrStreet = value; } }
        public string Address4 { get { return LocalityOrArea; } set { LocalityOrArea = value; } }
        public string City { get { return CityOrTownOrDistrict; } set { CityOrTownOrDistrict = value; } }
        /// <summary>
        /// StateID exposes the numeric StateCode under the name the import reads.
        /// </summary>
        public int StateID { get { return StateCode; } set { StateCode = value; } }
        public System.DateTime ReceiptDateOnWhich { get { return DeclarationDate; } set { DeclarationDate = value; } }
        /// <summary>
        /// AmountPaid is AmtToIncPaid, an int, so fractions cannot be held.
        /// </summary>
        public int AmountPaid { get { return AmtToIncPaid; } set { AmtToIncPaid = value; } }
        /// <summary>
        /// EstimateTotalIncome reads EstimatedTotalIncPY, not EstimatedINC.
        /// </summary>
        public int EstimateTotalIncome { get { return EstimatedTotalIncPY; } set { EstimatedTotalIncPY = value; } }

        // Set by ImportForm15GH from the year column and from the customer's income lines.
        public string AssessmentYear { get; set; } = "";
        /// <summary>
        /// Like AssessmentYear, this starts as empty text rather than null.
        /// </summary>
        public string TDSSection { get; set; } = "";

        // Not in the 15G/15H files.
        public int DeducteeCode { get; set; } = 2;
        /// <summary>
        /// These start empty, and DeducteeCode stays 2 unless it is set.
        /// </summary>
        public string SpecifiedPerson { get; set; } = "";
        public string AddressAsPerBank { get; set; } = "";
        public string PANAsPerBank { get; set; } = "";
        public string BankAccountNumber { get; set; } = "";
        /// <summary>
        /// Starts at Relyon's NullDate, the stored empty date, whereas the parsed dates above start
        /// at DateTime.MinValue.
        /// </summary>
        public System.DateTime BankAccountOpeningDate { get; set; } = Relyon.Framework.Common.NullDate;
    }
}
