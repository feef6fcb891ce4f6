/*
 * Value types nested in the FinacleImport form that hold bulk-import rows: Chapter VI-A, Section
 * 16 and Section 10 salary lines and 80C deduction details. ImportChapterVIA, ImportSection16 and
 * ImportSection10 each define an Equals over their serial number, section ID and amounts. Each
 * pairs it with a GetHashCode that XORs the same fields, so rows with equal values hash alike.
 * ImportCVIA80C is declared here with properties only.
 */
using System;
using System.Windows.Forms;
using Relyon.TDS.BusinessObjects;
using Section16 = Relyon.TDS.BusinessObjects.Section16;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        #region ToImortDetails
        #region Structure

        public partial struct ImportChapterVIA
        {
            public int SerialNo { get; set; }            
            public int SalarySectionID { get; set; }
            public double GrossAmount { get; set; }
            public double QualifyingAmount { get; set; }
            public double DeductibleAmount { get; set; }
            /// <summary>
            /// Compare Salary Object to each property
            /// </summary>            
            public bool Equals(ImportChapterVIA salary)
            {
                if (Object.ReferenceEquals(salary, null)) return false;
                if (Object.ReferenceEquals(this, salary)) return false;
                // All five stored values must match. The doubles use ==, so amounts must be
                // bit-for-bit equal: 100.0 and 100.0000001 count as different rows.
                return SerialNo == salary.SerialNo && SalarySectionID == salary.SalarySectionID &&
                       GrossAmount == salary.GrossAmount && QualifyingAmount == salary.QualifyingAmount && DeductibleAmount == salary.DeductibleAmount;
            }
            /// <summary>
            /// Check GetHashCode () method sum  same as Equals ()
            /// </summary>            
            public override int GetHashCode()
            {
                // XOR of the field hashes. Int32 hashes are the values themselves, so SerialNo 3
                // and SalarySectionID 5 contribute 3 ^ 5 = 6. Swapping the two values gives the
                // same hash.
                return SerialNo.GetHashCode() ^ SalarySectionID.GetHashCode() ^ GrossAmount.GetHashCode() ^ QualifyingAmount.GetHashCode() ^ DeductibleAmount.GetHashCode();
            }
        }
        public struct ImportSection16
        {
            public int SerialNo { get; set; }
            public string ReferenceNo { get; set; }
            public int BranchID { get; set; }            
            public int SalarySectionID { get; set; }
            public double Amount { get; set; }
            /// <summary>
            /// Compare Salary Object to each property
            /// </summary>            
            public bool Equals(ImportSection16 salary)
            {
                if (Object.ReferenceEquals(salary, null)) return false;
                if (Object.ReferenceEquals(this, salary)) return false;
                // ReferenceNo and BranchID are not compared. Two rows from different branches with
                // the same serial, section and amount are therefore equal.
                return SerialNo == salary.SerialNo && SalarySectionID == salary.SalarySectionID &&
                       Amount == salary.Amount;
            }
            /// <summary>
            /// Check GetHashCode () method sum  same as Equals ()
            /// </summary>            
            public override int GetHashCode()
            {
                // Hashes only the three fields Equals compares, so rows that Equals treats as
                // equal always get the same hash.
                return SerialNo.GetHashCode() ^ SalarySectionID.GetHashCode() ^ Amount.GetHashCode();
            }
        }
        public struct ImportSection10
        {
            public int SerialNo { get; set; }
            public string ReferenceNo { get; set; }
            public int BranchID { get; set; }
            public int SalarySectionID { get; set; }
            public double Amount { get; set; }
            public string Remarks { get; set; }
            /// <summary>
            /// Compare Salary Object to each property
            /// </summary>            
            public bool Equals(ImportSection10 salary)
            {
                if (Object.ReferenceEquals(salary, null)) return false;
                if (Object.ReferenceEquals(this, salary)) return false;
                // Remarks, ReferenceNo and BranchID take no part in the comparison. Rows that
                // differ only in these are equal.
                return SerialNo == salary.SerialNo && SalarySectionID == salary.SalarySectionID &&
                       Amount == salary.Amount;
            }
            /// <summary>
            /// Check GetHashCode () method sum  same as Equals ()
            /// </summary>            
            public override int GetHashCode()
            {
                // Built from the same three fields Equals checks, so it stays consistent with that
                // comparison.
                return SerialNo.GetHashCode() ^ SalarySectionID.GetHashCode() ^ Amount.GetHashCode();
            }
        }
        public partial struct ImportCVIA80C
        {
            public string ReferenceNo { get; set; }
            public int BranchID { get; set; }
            public int COMID { get; set; }
            public string CVIA80CDESC { get; set; }
            public int CVIA80CDetID { get; set; }
            public int CVIA80CID { get; set; }
            public double DeductibleAmount { get; set; }
            public double GrossAmount { get; set; }
            public bool IsOriginal { get; set; }
            public double QualifyingAmount { get; set; }
        }
        #endregion
        #endregion
    }
}
