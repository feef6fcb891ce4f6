/*
 * Holds one deduction record as a plain mutable object. It covers the deductee and branch, the
 * address, the payment, tax and cess amounts, the dates and several coded fields. Each value sits
 * in a private field behind a get/set property, with no checks and no conversion. Nothing is
 * validated or derived here, so any agreement between amounts, dates and flags has to be kept by
 * the code that fills these objects.
 */
using System;
using System.Windows.Forms;
using Import;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessObjects.Deductee;
using Jalsano.TDS.BusinessObjects.Onlineprocess;
using Microsoft.Win32;
using Jalsano.Framework.Data.DataReferenceHandlers;
using Jalsano.Framework.Base;
using Jalsano.Framework.DC;
using Jalsano.Framework.IC;
using Client.Configuration;
using Jalsano.TDS.BusinessObjects.Common;
using Jalsano.TDS.BusinessObjects.Document;
using Jalsano.TDS.BusinessObjects.Statutory;
using Jalsano.TDS.BusinessObjects.Company;
using Jalsano.TDS.BusinessObjects.VSDF;
using Jalsano.TDS.Reports.Handler.FileTaxStatement.Forms16;

namespace SampleForBulkImport
{
    /// <summary>
    /// A reference type, so a DeductionDetail passed to other code or stored in a collection is
    /// shared, and a change made through one reference is seen through all of them.
    /// </summary>
    public class DeductionDetail
    {
        #region Properties
        private int _RowNo;
        public int RowNo
        {
            get { return _RowNo; }
            set { _RowNo = value; }
        }

        private int _BranchID;
        public int BranchID
        {
            get { return _BranchID; }
            set { _BranchID = value; }
        }
        private int _DeducteeID;
        public int DeducteeID
        {
            get { return _DeducteeID; }
            set { _DeducteeID = value; }
        }

        private string _ReferenceNo;
        public string ReferenceNo
        {
            get { return _ReferenceNo; }
            set { _ReferenceNo = value; }
        }

        private string _DeducteeName;
        public string DeducteeName
        {
            get { return _DeducteeName; }
            set { _DeducteeName = value; }
        }

        private string _PAN;
        public string PAN
        {
            get { return _PAN; }
            set { _PAN = value; }
        }

        /// <summary>
        /// Stored as an int code rather than an enum; any value is accepted, and an unset one reads
        /// as 0.
        /// </summary>
        private int _Gender;
        public int Gender
        {
            get { return _Gender; }
            set { _Gender = value; }
        }

        private int _SeniorCitizen;
        public int SeniorCitizen
        {
            get { return _SeniorCitizen; }
            set { _SeniorCitizen = value; }
        }

        /// <summary>
        /// DateTime is a value type, so an employment date that was never assigned reads as
        /// DateTime.MinValue rather than null; readers must treat that value as missing if the
        /// source can omit it.
        /// </summary>
        private DateTime _EmpFromDate;
        public DateTime EmpFromDate
        {
            get { return _EmpFromDate; }
            set { _EmpFromDate = value; }
        }

        private DateTime _EmpToDate;
        public DateTime EmpToDate
        {
            get { return _EmpToDate; }
            set { _EmpToDate = value; }
        }

        private string _Address1;
        public string Address1
        {
            get { return _Address1; }
            set { _Address1 = value; }
        }

        private string _Address2;
        public string Address2
        {
            get { return _Address2; }
            set { _Address2 = value; }
        }
        private string _Address3;
        public string Address3
        {
            get { return _Address3; }
            set { _Address3 = value; }
        }
        private string _Address4;
        public string Address4
        {
            get { return _Address4; }
            set { _Address4 = value; }
        }
        private string _City;
        public string City
        {
            get { return _City; }
            set { _City = value; }
        }

        private int _StateID;
        public int StateID
        {
            get { return _StateID; }
            set { _StateID = value; }
        }


        /// <summary>
        /// The backing field is _PinCode but the property is Pincode, so code that binds or looks
        /// up by property name must use the lower-case c spelling.
        /// </summary>
        private string _PinCode;
        public string Pincode
        {
            get { return _PinCode; }
            set { _PinCode = value; }
        }
        /// <summary>
        /// Amounts use decimal, so sums of money keep exact decimal fractions without binary
        /// rounding.
        /// </summary>
        private decimal _PaymentMade;
        public decimal PaymentMade
        {
            get { return _PaymentMade; }
            set { _PaymentMade = value; }
        }
        private DateTime _PaymentDate;
        public DateTime PaymentDate
        {
            get { return _PaymentDate; }
            set { _PaymentDate = value; }
        }
        /// <summary>
        /// A plain flag with no link to NonDedReason; setting one does not change the other, so the
        /// caller has to set them together.
        /// </summary>
        private bool _NonDeductionEntry;
        public bool NonDeductionEntry
        {
            get { return _NonDeductionEntry; }
            set { _NonDeductionEntry = value; }
        }

        private decimal _ITAmount;
        public decimal ITAmount
        {
            get { return _ITAmount; }
            set { _ITAmount = value; }
        }

        /// <summary>
        /// CessRate is a double while ITAmount and CessAmount are decimal, so any calculation
        /// between them needs an explicit cast, because C# never converts double to decimal
        /// implicitly.
        /// </summary>
        private double _CessRate;
        public double CessRate
        {
            get { return _CessRate; }
            set { _CessRate = value; }
        }

        private decimal _CessAmount;
        public decimal CessAmount
        {
            get { return _CessAmount; }
            set { _CessAmount = value; }
        }

        private decimal _TaxDeducted;
        public decimal TaxDeducted
        {
            get { return _TaxDeducted; }
            set { _TaxDeducted = value; }
        }

        private DateTime _DeductedDate;
        public DateTime DeductedDate
        {
            get { return _DeductedDate; }
            set { _DeductedDate = value; }
        }

        private int _NonDedReason;
        public int NonDedReason
        {
            get { return _NonDedReason; }
            set { _NonDedReason = value; }
        }

        private int _SectionID;
        public int SectionID
        {
            get { return _SectionID; }
            set { _SectionID = value; }
        }

        #endregion
    }
}
