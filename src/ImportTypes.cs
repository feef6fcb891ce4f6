/*
 * Declares small value types used by the bulk import form. They are a start-and-length span, a
 * matcher that builds branch, reference and PAN key text for predicates, plain records for
 * branches, imported rows and errors, and a quarter enum. Branch, Import1 and ErrorList are
 * structs, so reading one from a list yields a copy, and setting a property on that copy leaves
 * the stored item unchanged. Import1 is the only type here with its own equality and hash logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Ionic.Zip;
using Jalsano.TDS.Core.DA;
using Jalsano.TDS.BusinessObjects.Statutory;
using Jalsano.TDS.Core.BC;
using Jalsano.TDS.BusinessObjects.Form15GH;
using Jalsano.TDS.BusinessObjects.Members;
using Jalsano.TDS.BusinessObjects.Deductee;
using System.Linq;
using Jalsano.TDS.BusinessObjects.Company;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        /// <summary>
        /// Describes a span by its start position and length; neither is checked to be
        /// non-negative.
        /// </summary>
        public struct FieldInfo
        {
            public int StartIndex;
            public int Length;
        }

        /// <summary>
        /// Holds the three parts of a lookup key and exposes predicates suited to List.Find or LINQ
        /// Where, so the fields must be assigned first. IsSameBranch and IsSameBranchCode have
        /// identical bodies and match on Code alone. The key predicates build their text by
        /// concatenation, where a null field becomes empty text.
        /// </summary>
        private sealed class BranchKeyMatcher
        {
            public string branchCode; 
            public string refNo; 
            public string PAN; 
            public bool IsSameBranch(CompanyBranch item)
            {
                return item.Code == this.branchCode;
            }
            public bool IsSameBranchCode(CompanyBranch item)
            {
                return item.Code == this.branchCode;
            }
            /// <summary>
            /// Matches by substring, not equality: with branchCode "B1", refNo "R2" and PAN "P3"
            /// the search text is "B1-R2-P3", which a key such as "B1-R2-P3-X" also contains.
            /// KeyContainsBranchReferencePan performs the same test.
            /// </summary>
            public bool KeyHasBranchReferencePan(KeyValuePair<string, string> q)
            {
                return q.Key.Contains(this.branchCode + "-" + this.refNo + "-" + this.PAN);
            }
            /// <summary>
            /// Searches the entry's value, not its key, for branchCode and PAN joined by a hyphen
            /// with no reference part, for example "B1-P3"; ValueContainsBranchPan returns the same
            /// result.
            /// </summary>
            public bool ValueHasBranchPan(KeyValuePair<string, string> e)
            {
                return e.Value.Contains(this.branchCode + "-" + this.PAN);
            }
            public bool KeyContainsBranchReferencePan(KeyValuePair<string, string> q)
            {
                return q.Key.Contains(this.branchCode + "-" + this.refNo + "-" + this.PAN);
            }

            public bool ValueContainsBranchPan(KeyValuePair<string, string> e)
            {
                return e.Value.Contains(this.branchCode + "-" + this.PAN);
            }
        }
        
    }

    public struct Branch
    {
        private string _Pan;
        private string _ReferenceNo;
        private string _BranchCode;
        private int _DeducteeID;
        private int _FormID;
        private int _SerialNo;
        private int _BranchID;
        public string Pan
        {
            get { return _Pan; }
            set { _Pan = value; }
        }
        public string ReferenceNo
        {
            get { return _ReferenceNo; }
            set { _ReferenceNo = value; }
        }
        public string BranchCode
        {
            get { return _BranchCode; }
            set { _BranchCode = value; }
        }
        public int DeducteeID
        {
            get { return _DeducteeID; }
            set { _DeducteeID = value; }
        }
        public int FormID
        {
            get { return _FormID; }
            set { _FormID = value; }
        }
        public int SerialNo
        {
            get { return _SerialNo; }
            set { _SerialNo = value; }
        }
        public int BranchID
        {
            get { return _BranchID; }
            set { _BranchID = value; }
        }
    }
    /// <summary>
    /// One imported deductee row; RowNo, BranchID and PanReference are carried along but take no
    /// part in Equals or GetHashCode.
    /// </summary>
    public struct Import1
    {
        private string _BranchCode;
        private string _DeducteeName;
        private string _PAN;
        private string _ReferenceNo;
        private int _DeducteeID;
        private int _BranchID;
        private int _RowNo;
        private string _PanReference;
        public string BranchCode
        {
            get { return _BranchCode; }
            set { _BranchCode = value; }
        }
        public string DeducteeName
        {
            get { return _DeducteeName; }
            set { _DeducteeName = value; }
        }
        public string PAN
        {
            get { return _PAN; }
            set { _PAN = value; }
        }
        public string ReferenceNo
        {
            get { return _ReferenceNo; }
            set { _ReferenceNo = value; }
        }
        public int DeducteeID
        {
            get { return _DeducteeID; }
            set { _DeducteeID = value; }
        }
        public int BranchID
        {
            get { return _BranchID; }
            set { _BranchID = value; }
        }
        public int RowNo
        {
            get { return _RowNo; }
            set { _RowNo = value; }
        }
        public string PanReference
        {
            get { return _PanReference; }
            set { _PanReference = value; }
        }

        /// <summary>
        /// Compares five fields with string.Equals, which is ordinal and case-sensitive;
        /// BranchCode, DeducteeName, PAN and ReferenceNo must be non-null on this instance, or the
        /// call throws NullReferenceException.
        /// </summary>
        public bool Equals(Import1 import)
        {
            if (ReferenceEquals(import, null))
                return false;

            if (ReferenceEquals(this, import))
                return false;

            return (BranchCode.Equals(import.BranchCode)
                 && DeducteeName.Equals(import.DeducteeName)
                 && PAN.Equals(import.PAN)
                 && ReferenceNo.Equals(import.ReferenceNo)
                 && DeducteeID.Equals(import.DeducteeID));
        }
        /// <summary>
        /// XORs the hashes of the five fields that Equals compares, with a null string counting as
        /// 0, so rows that Equals treats as equal get the same hash. Swapping the values of two
        /// string fields leaves the hash unchanged.
        /// </summary>
        public override int GetHashCode()
        {
            int hashBranchCode = BranchCode == null ? 0 : BranchCode.GetHashCode();
            int hashDeducteeName = DeducteeName == null ? 0 : DeducteeName.GetHashCode();
            int hashPAN = PAN == null ? 0 : PAN.GetHashCode();
            int hashReferenceNo = ReferenceNo == null ? 0 : ReferenceNo.GetHashCode();
            int hashDeducteeID = DeducteeID.GetHashCode();

            return hashBranchCode
                 ^ hashDeducteeName
                 ^ hashPAN
                 ^ hashReferenceNo
                 ^ hashDeducteeID;
        }
    }
    /// <summary>
    /// Records one validation problem against a row and column; ColumnNo is an int and Column_No is
    /// a separate string, and nothing here keeps them in step.
    /// </summary>
    public struct ErrorList
    {
        private int _ErrorID;
        private int _RowNo;
        private int _ColumnID;
        private string _ColName;
        private string _Description;
        private int _ColumnNo;
        private string _Column_No;
        private string _BranchCode;
        private string _AccountNo;
        private bool _HasCriticalError;
        private string _Detail;
        public int ErrorID
        {
            get { return _ErrorID; }
            set { _ErrorID = value; }
        }
        public int RowNo
        {
            get { return _RowNo; }
            set { _RowNo = value; }
        }
        public int ColumnID
        {
            get { return _ColumnID; }
            set { _ColumnID = value; }
        }
        public string ColName
        {
            get { return _ColName; }
            set { _ColName = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public int ColumnNo
        {
            get { return _ColumnNo; }
            set { _ColumnNo = value; }
        }
        public string Column_No
        {
            get { return _Column_No; }
            set { _Column_No = value; }
        }
        public string BranchCode
        {
            get { return _BranchCode; }
            set { _BranchCode = value; }
        }
        public string AccountNo
        {
            get { return _AccountNo; }
            set { _AccountNo = value; }
        }
        public bool HasCriticalError
        {
            get { return _HasCriticalError; }
            set { _HasCriticalError = value; }
        }
        public string Detail
        {
            get { return _Detail; }
            set { _Detail = value; }
        }
    }

    /// <summary>
    /// Select is 0, so a Quarter that was never set reads as Select, and each real quarter's
    /// numeric value equals its number.
    /// </summary>
    public enum Quarter
    {
        Select = 0,
        Quarter1 = 1,
        Quarter2 = 2,
        Quarter3 = 3,
        Quarter4 = 4,
    }
}
