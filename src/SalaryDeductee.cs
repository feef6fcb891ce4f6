/*
 * Holds the row number, deductee id, branch id and reference number of a salary deductee in a
 * mutable reference type with unchecked get/set properties and no other behaviour.
 */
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
    /// The int fields read as 0 until assigned and ReferenceNo reads as null, so code that reads a
    /// new instance must treat those defaults as not yet set.
    /// </summary>
    public class SalaryDeductee
    {
        #region Properties
        private int _RowNo;
        public int RowNo
        {
            get { return _RowNo; }
            set { _RowNo = value; }
        }

        private int _DeducteeID;
        public int DeducteeID
        {
            get { return _DeducteeID; }
            set { _DeducteeID = value; }
        }

        private int _BranchID;
        public int BranchID
        {
            get { return _BranchID; }
            set { _BranchID = value; }
        }

        private string _ReferenceNo;
        public string ReferenceNo
        {
            get { return _ReferenceNo; }
            set { _ReferenceNo = value; }
        }

        #endregion
    }
}
