/*
 * Imports a batch of Form 15G or 15H basic records. It splits the uploaded customer rows into
 * branch/reference pairs that are already stored as deductees and pairs that are new. It updates
 * the stored deductees and bulk-inserts the new ones into DEDUCTEE and NONEMPLOYEE. It then
 * bulk-inserts one form row per input line into FORM15GBASIC or FORM15HBASIC, chosen by the
 * rdbF15G radio button. Each stage queries through a new DB instance, so later queries see rows
 * written by earlier stages. The form step depends on the deductee inserts having run first, and
 * the method reads and resets form-level fields such as quarter, spanReference and serialno.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using CATTDS.WriteFiles;
using CATTDS.BusinessObjects;
using CATTDS.BusinessObjects.Base;
using Relyon.Framework;
using Ionic.Zip;
using Relyon.TDS.DataComponent;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using CommonLayers;
using Relyon.TDS.BusinessObjects;
using Relyon.TDS.BusinessComponents;
using Finacle_Import;

using System.Net.NetworkInformation;
using MD5_Validation;
using Relyon.TDS.BusinessObjects.Form15GH;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        #region BulkForm15G
        /// <summary>
        /// Takes the parsed upload rows, where each row carries a branch, a CustomerID used as the
        /// reference number and the form figures. Returns false when the deductee update or any
        /// bulk insert reports failure, though the form detail insert still runs after an earlier
        /// failure.
        /// </summary>
        private Boolean BulkImportForm15GHBasic(List<Form15HBasic> BasicDetailList)
        {
            Boolean success = true;
            // Anonymous types compare by value, so Distinct yields each branch code once. The
            // reference list below works the same way, with CustomerID uppercased first so "ab1"
            // and "AB1" count as one.
            var BranchList = BasicDetailList.Select(line => new
            {
                BranchCode = line.BranchCode
            }).ToList().Distinct();
            var ReferenceNoList = BasicDetailList.Select(line => new
            {
                ReferenceNo = line.CustomerID.ToUpper()
            }).ToList().Distinct();
            // Both strings are built with a trailing comma, e.g. branches 101 and 102 give
            // "101,102,". Every call below strips the last comma before passing the list to the
            // database.
            string paraBranchcode = "";
            string paraReferenceno = "";
            foreach (var branch in BranchList)
            {
                paraBranchcode += branch.BranchCode + ",";
            }
            foreach (var referenceno in ReferenceNoList)
            {
                paraReferenceno += referenceno.ReferenceNo + ",";
            }
            // With the flag true, this lookup returns the BRANCHCODE/REFERENCENO pairs already
            // stored. The same query is repeated with false after the inserts.
            DataTable dtDeducteeids = new DB().GetDeducteeIDBasedonReferenceAndBranch(paraBranchcode.EndsWith(",") ? paraBranchcode.Remove(paraBranchcode.Length - 1) : paraBranchcode, paraReferenceno.EndsWith(",") ? paraReferenceno.Remove(paraReferenceno.Length - 1) : paraReferenceno, true);
            // Pairs from the upload. Only ReferenceNo is uppercased here, while the database side
            // below is trimmed and uppercased, so a branch code must already match the stored form
            // exactly. Distinct, Except and Intersect all depend on how Branch defines equality.
            IEnumerable<Branch> BranchReferenceList = BasicDetailList.Select(list => new Branch
            {
                BranchCode = list.BranchCode,
                ReferenceNo = list.CustomerID.ToUpper()
            }).ToList().Distinct();

            var lstExistingDeductees = dtDeducteeids.AsEnumerable().Select(db => new Branch
            {
                BranchCode = db.Field<string>("BRANCHCODE").Trim().ToUpper(),
                ReferenceNo = db.Field<string>("REFERENCENO").Trim().ToUpper()
            }).ToList();
            // Except gives the upload pairs with no stored deductee, which are to be inserted.
            // Intersect gives those already stored, which are to be updated. Both are deferred and
            // run again each time they are enumerated.
            IEnumerable<Branch> lstNotUpdatedreferencenos = BranchReferenceList.Except(lstExistingDeductees);
            IEnumerable<Branch> lstUpdatedreferencenos = BranchReferenceList.Intersect(lstExistingDeductees);
            string existingreferenceno = string.Empty;
            // Holds a PanReference value per BRANCHCODE. The inner joins on it below drop any row
            // whose branch has no entry here.
            DataTable dtPanRef = new DB().GetNonEmployeeMaxPanReference();
            // The update path runs only when at least one uploaded pair already exists.
            if (lstUpdatedreferencenos.Count() > 0)
            {
                var lstBranchCodeAndReferenceNo = lstUpdatedreferencenos.Select(l => new
                {
                    BranchCode = l.BranchCode,
                    ReferenceNo = l.ReferenceNo,
                }).ToList();
                int updatecount = 0;
                // Numbers every input row 1..n in upload order via the captured counter. That
                // number is what later picks one row per pair.
                var lstMaxIdentities = BasicDetailList.Select(l => new
                {
                    SlNo = ++updatecount,
                    ReferenceNo = l.CustomerID,
                    BranchId = l.BranchID,
                    BranchCode = l.BranchCode,
                    Name = l.CustomerFirstName,
                    Pan = l.Pan,
                    PanRef = string.Empty,
                    DeducteeCode = l.DeducteeCode,
                    Address1 = l.Address1,
                    Address2 = l.Address2,
                    Address3 = l.Address3,
                    Address4 = l.Address4,
                    City = l.City,
                    StateID = l.StateID,
                    PinCode = l.PinCode,
                    EmailID = l.EmailID,
                    MobileNo = l.MobileNo
                }).ToList();
                // Groups rows by branch and reference and keeps the highest serial, which is the
                // last occurrence. Example: rows 3 and 7 both for branch 101, customer C9, so SlNo
                // 7 is kept and row 3 is discarded. DeducteeCode is the largest code in the group.
                var duplicatededucteedetails = (from distinct in lstMaxIdentities
                                                group distinct by new { distinct.BranchCode, distinct.ReferenceNo } into sl
                                                let SlNo = sl.Max(item => item.SlNo)
                                                select new
                                                {
                                                    BranchCode = sl.Key.BranchCode,
                                                    ReferenceNo = sl.Key.ReferenceNo,
                                                    DeducteeCode = sl.Max(item => item.DeducteeCode),
                                                    SlNo
                                                }).ToList();
                // Joining back on SlNo turns the groups into one full row per pair. The join on
                // dtPanRef by branch code then supplies that branch's PanReference.
                var Updatedeductees = (from distinct in lstMaxIdentities
                                       join add in duplicatededucteedetails on distinct.SlNo equals add.SlNo
                                       join PanRef in dtPanRef.AsEnumerable() on new { add.BranchCode } equals new { BranchCode = PanRef.Field<string>("BRANCHCODE") }
                                       select new
                                       {
                                           // A PanRef is generated only when the trimmed PAN is
                                           // blank or one of PANAPPLIED, PANINVALID or PANNOTAVBL;
                                           // a real PAN leaves PanRef empty. GetPanRefernce
                                           // receives the branch's stored PanReference and the
                                           // branch code converted to int.
                                           ReferenceNo = distinct.ReferenceNo.ToUpper(),
                                           Name = distinct.Name,
                                           Pan = distinct.Pan,
                                           PanRef = distinct.Pan.Trim() == "PANAPPLIED"
                                                                                 || distinct.Pan.Trim() == "PANINVALID"
                                                                                 || distinct.Pan.Trim() == "PANNOTAVBL"
                                                                                     || distinct.Pan.Trim().Length <= 0
                                                                                         ? GetPanRefernce(PanRef.Field<string>("PanReference"), Common.ConvertToInt(PanRef.Field<string>("BRANCHCODE")))
                                                                                         : string.Empty,
                                           Address1 = distinct.Address1,
                                           Address2 = distinct.Address2,
                                           Address3 = distinct.Address3,
                                           Address4 = distinct.Address4,
                                           City = distinct.City,
                                           StateID = distinct.StateID,
                                           PinCode = distinct.PinCode,
                                           DeducteeCode = distinct.DeducteeCode,
                                           BranchID = distinct.BranchId,
                                           EmailAddress = distinct.EmailID,
                                           MobileNO = distinct.MobileNo
                                       }).ToList();
                // These form-level fields are reset after Updatedeductees has already been
                // materialised by ToList. Any code that reads them from here on, including the
                // insert path below, starts from these values. The reset happens only when this
                // update path runs.
                spanReference = 0;
                sPanBranchCode = 0;
                serialno = 0;
                dedserialNo = 0;
                dedsNoBranchCode = "0";
                dedformid = 0;
                bsrcode = "";

                // Reference numbers are joined with commas for the stored-deductee lookup. The
                // same reference in two branches appears twice.
                foreach (var deductee in Updatedeductees)
                {
                    existingreferenceno = existingreferenceno + deductee.ReferenceNo + ',';
                }
                if (!string.IsNullOrEmpty(existingreferenceno))
                {

                    existingreferenceno = existingreferenceno.Substring(0, existingreferenceno.Length - 1);
                }
                // Fetches the stored deductee rows for these branches and references, which
                // UpdateExistingDeductees receives alongside the new values.
                DataTable dtexistingDeductee = new DB().GetExistingDeductees(paraBranchcode.EndsWith(",") ? paraBranchcode.Remove(paraBranchcode.Length - 1) : paraBranchcode, existingreferenceno);
                // ToNullDataTable converts the anonymous update rows into a DataTable for the
                // database call.
                DataTable dtUpdatedDeductees = ToNullDataTable(Updatedeductees);
                if (success)
                {
                    // success is still true at this point in every case, so the update always
                    // runs. A false result here also blocks both deductee inserts below.
                    success = new DB().UpdateExistingDeductees(dtUpdatedDeductees,dtexistingDeductee);
                }
                // Cleared because the same variable is appended to again before the form detail
                // lookup. Left filled, that list would start with these references.
                existingreferenceno = string.Empty;
                lstUpdatedreferencenos = null;
            }
            // Clearing this variable does not affect the deferred Except and Intersect, which keep
            // the list object they were built from.
            lstExistingDeductees = null;
            var lstBranchCodeAndRefrencanceNo = lstNotUpdatedreferencenos.Select(l => new
            {
                BranchCode = l.BranchCode,
                ReferenceNo = l.ReferenceNo,
            }).ToList();
            int insertcount = 0;

            // Uses the same numbering and last-row-wins grouping as the update path. Here
            // ReferenceNo is uppercased before grouping, and STDCode and PhoneNo start empty.
            var lstMaxIdentity = BasicDetailList.Select(l => new
            {
                SlNo = ++insertcount,
                ReferenceNo = l.CustomerID.ToUpper(),
                BranchId = l.BranchID,
                BranchCode = l.BranchCode,
                Name = l.CustomerFirstName,
                Pan = l.Pan,
                PanRef = string.Empty,
                DeducteeCode = l.DeducteeCode,
                Address1 = l.Address1,
                Address2 = l.Address2,
                Address3 = l.Address3,
                Address4 = l.Address4,
                City = l.City,
                StateID = l.StateID,
                PinCode = l.PinCode,
                STDCode = string.Empty,
                PhoneNo = string.Empty,
                EmailID = l.EmailID,
                MobileNO = l.MobileNo
            }).ToList();
            var duplicatededucteedetail = (from distinct in lstMaxIdentity
                                           group distinct by new { distinct.BranchCode, distinct.ReferenceNo } into sl
                                           let SlNo = sl.Max(item => item.SlNo)
                                           select new
                                           {
                                               BranchCode = sl.Key.BranchCode,
                                               ReferenceNo = sl.Key.ReferenceNo,
                                               DeducteeCode = sl.Max(item => item.DeducteeCode),
                                               SlNo
                                           }).ToList();
            // One row per branch/reference pair, the last uploaded one. It also supplies
            // DeducteeCode and mobile number for the NONEMPLOYEE rows later.
            var bulkDeductees = (from distinct in lstMaxIdentity
                                 join add in duplicatededucteedetail on distinct.SlNo equals add.SlNo

                                 select new
                                 {
                                     ReferenceNo = distinct.ReferenceNo,
                                     BranchID = distinct.BranchId,
                                     BranchCode = distinct.BranchCode,
                                     Name = distinct.Name,
                                     Pan = distinct.Pan,
                                     PanRef = distinct.PanRef,
                                     Address1 = distinct.Address1,
                                     Address2 = distinct.Address2,
                                     Address3 = distinct.Address3,
                                     Address4 = distinct.Address4,
                                     City = distinct.City,
                                     StateID = distinct.StateID,
                                     PinCode = distinct.PinCode,
                                     STDCode = distinct.STDCode,
                                     PhoneNo = distinct.PhoneNo,
                                     DedcteeCode = distinct.DeducteeCode,
                                     EmailID = distinct.EmailID,
                                     MobileNO = distinct.MobileNO
                                 }).ToList();
            duplicatededucteedetail = null;
            // lstNotUpdatedreferencenos is a deferred query. Each join that uses it runs the
            // Except again against lstExistingDeductees as it stood when the query was built.
            var lstbulkDeductees = (from distinct in bulkDeductees
                                    join lstnotup in lstNotUpdatedreferencenos on new { ReferenceNo = distinct.ReferenceNo.ToString(), distinct.BranchCode } equals new { ReferenceNo = lstnotup.ReferenceNo.ToString(), lstnotup.BranchCode }
                                    join PanRef in dtPanRef.AsEnumerable() on new { lstnotup.BranchCode } equals new { BranchCode = PanRef.Field<string>("BRANCHCODE") }

                                    select new
                                    {
                                        // Only pairs in the Except result become new DEDUCTEE
                                        // rows, with SlNo 1 and DeducteeCode 0 as fixed values.
                                        // Text fields are trimmed, ReferenceNo is trimmed and
                                        // uppercased, and PhoneNo is STDCode followed by PhoneNo,
                                        // both empty here. PanRef follows the same placeholder
                                        // rule as the update path.
                                        SlNo = 1,
                                        BranchID = distinct.BranchID,
                                        DeducteeCode = 0,
                                        Name = distinct.Name,
                                        PAN = distinct.Pan,
                                        PanRef = distinct.Pan.Trim() == "PANAPPLIED"
                                                                              || distinct.Pan.Trim() == "PANINVALID"
                                                                              || distinct.Pan.Trim() == "PANNOTAVBL"
                                                                                  || distinct.Pan.Trim().Length <= 0
                                                                                      ? GetPanRefernce(PanRef.Field<string>("PanReference"), Common.ConvertToInt(PanRef.Field<string>("BRANCHCODE")))
                                                                                      : string.Empty,
                                        Address1 = distinct.Address1.Trim(),
                                        Address2 = distinct.Address2.Trim(),
                                        Address3 = distinct.Address3.Trim(),
                                        Address4 = distinct.Address4.Trim(),
                                        City = distinct.City.Trim(),
                                        StateID = distinct.StateID,
                                        PinCode = distinct.PinCode,
                                        ReferenceNo = distinct.ReferenceNo.ToString().Trim().ToUpper(),
                                        PhoneNo = distinct.STDCode.ToString() + distinct.PhoneNo.ToString(),
                                        EmailId = distinct.EmailID
                                    }).ToList();
            lstBranchCodeAndRefrencanceNo = null;
            if (success)
            {
                // The DEDUCTEE insert is skipped if the update failed. Its own failure sets
                // success to false and blocks the NONEMPLOYEE insert.
                if (!new DB().BulkInsert(GetTableFromList(lstbulkDeductees), "DEDUCTEE"))
                    success = false;
            }
            lstbulkDeductees = null;
            // Repeats the first lookup with the flag false after the insert, so the newly created
            // deductees and their DEDUCTEEID values can be found.
            DataTable dtempDeductees = new DB().GetDeducteeIDBasedonReferenceAndBranch(paraBranchcode.EndsWith(",") ? paraBranchcode.Remove(paraBranchcode.Length - 1) : paraBranchcode, paraReferenceno.EndsWith(",") ? paraReferenceno.Remove(paraReferenceno.Length - 1) : paraReferenceno, false);
            // SerialNoTable supplies a SERIALNO per BRANCHCODE, which GetSerialNo receives
            // together with the branch code for each NONEMPLOYEE row.
            DataTable dtempDedID = new DB().SerialNoTable(paraBranchcode.EndsWith(",") ? paraBranchcode.Remove(paraBranchcode.Length - 1) : paraBranchcode);
            // Builds one NONEMPLOYEE row per new pair. DEDUCTEEID comes from the fresh lookup,
            // SlNo from the branch serial table, and DeducteeCode and mobile number from
            // bulkDeductees; the remaining columns are fixed flags or empty strings. A pair is
            // dropped if any of the three joins finds no match.
            var lstnonEmployee = (from li in lstNotUpdatedreferencenos
                                  join dedID in dtempDeductees.AsEnumerable() on new { BranchCode = li.BranchCode.ToUpper(), ReferenceNo = li.ReferenceNo.Trim().ToUpper() } equals new { BranchCode = dedID.Field<string>("BRANCHCODE").ToUpper(), ReferenceNo = dedID.Field<string>("ReferenceNo").Trim().ToUpper() }
                                  join srno in dtempDedID.AsEnumerable() on new { BranchCode = dedID.Field<string>("BRANCHCODE") } equals new { BranchCode = srno.Field<string>("BRANCHCODE") }

                                  join dedCode in bulkDeductees on new { BranchCode = li.BranchCode.ToUpper(), ReferenceNo = li.ReferenceNo.Trim().ToUpper() } equals new { BranchCode = dedCode.BranchCode, ReferenceNo = dedCode.ReferenceNo.ToString().ToUpper() }

                                  select new
                                  {
                                      // GetSerialNo is called once per row as ToList materialises
                                      // the list, in enumeration order.
                                      SlNo = GetSerialNo(srno.Field<string>("BRANCHCODE"), srno.Field<int>("SERIALNO")),
                                      NeedPan = 1,
                                      DeducteeID = dedID.Field<int>("DEDUCTEEID"),
                                      DeducteeCode = dedCode.DedcteeCode,
                                      NeedPANChange = 1,
                                      ISMinor = 1,
                                      NameAsperPan = 0,
                                      DOB = string.Empty,
                                      FatherName = string.Empty,
                                      Tan = 0,
                                      IsDeducteeTanApplicable = 0,
                                      IsAlterIDMethod = 0,
                                      OtherDeducteeType = 0,
                                      TanName = string.Empty,
                                      PermAccNo = string.Empty,
                                      NonResidentuin = 0,
                                      CountryName = string.Empty,
                                      BankName = string.Empty,
                                      AccNo = string.Empty,
                                      BranchName = string.Empty,
                                      Mobile = dedCode.MobileNO
                                  }).ToList();
            dtempDeductees = null;
            paraReferenceno = null;
            dtempDedID = null;
            if(success)
            {
                // Gated by success like the DEDUCTEE insert.
                if (!new DB().BulkInsert(GetTableFromList(lstnonEmployee), "NONEMPLOYEE"))
                    success = false;
            }
            // The quarter field is copied once and stamped on every form detail row.
            int QuarterValue = quarter;
            // Keeps distinct references only. Branch is left out here, and the branch list is
            // passed separately to the lookup.
            IEnumerable<Branch> referenceNoList = BasicDetailList.Select(list => new Branch
            {
                ReferenceNo = list.CustomerID.ToUpper()
            }).ToList().Distinct();
            // Appends to existingreferenceno, which is empty at this point either from its
            // initialiser or from the reset in the update path.
            foreach (Branch branch in referenceNoList)
            {
                existingreferenceno = existingreferenceno + branch.ReferenceNo + ',';
            }
            if (!string.IsNullOrEmpty(existingreferenceno))
            {

                existingreferenceno = existingreferenceno.Substring(0, existingreferenceno.Length - 1);
            }

            // Queried after the deductee inserts, so both stored and newly created deductees
            // supply DEDUCTEEID and DEDUCTEECODE.
            DataTable dtExistingform15GDetails = new DB().GetExistingDeductees(paraBranchcode.EndsWith(",") ? paraBranchcode.Remove(paraBranchcode.Length - 1) : paraBranchcode, existingreferenceno);
           
            // The rdbF15G radio button picks which form table receives the rows.
            if (rdbF15G.Checked)
            {
                // Every input row, not one per pair, is joined with the stored deductees on
                // BranchID as text and on the trimmed, uppercased reference. A customer with two
                // upload lines gives two FORM15GBASIC rows, and rows with no stored deductee are
                // dropped.
                var lstForm15GDetails = (from list in BasicDetailList
                                         join add in dtExistingform15GDetails.AsEnumerable() on new { BranchCode = list.BranchID.ToString(), ReferenceNo = list.CustomerID.Trim().ToUpper() } equals new { BranchCode = add.Field<int>("BRANCHID").ToString(), ReferenceNo = add.Field<string>("ReferenceNo").Trim().ToUpper() }
                                         select new
                                         {
                                             DeducteeId = add.Field<int>("DEDUCTEEID"),
                                             DeducteeCode = add.Field<int>("DEDUCTEECODE"),
                                             QuarterNo = QuarterValue,
                                             Year = list.AssessmentYear,
                                             PreviousYear = list.ReceiptDateOnWhich,
                                             TDSSection = list.TDSSection,
                                             AmountPaid = list.AmountPaid,
                                             Status = list.Status,
                                             AddressasperBank = list.AddressAsPerBank,
                                             PANasperBank = list.PANAsPerBank,
                                             BankAccountNumber = list.BankAccountNumber,
                                             BankAccountOpeningDate = list.BankAccountOpeningDate,
                                             AddressAvilableInITS = Common.NullDate,
                                             AddressAvilableInBank = Common.NullDate,
                                             UIN = 0

                                         }).ToList();
                // This insert is not gated by success, so it runs even after an earlier failure.
                // Only its own result changes success.
                if (lstForm15GDetails.Count() > 0)
                {
                    if (!new DB().BulkInsert(GetTableFromList(lstForm15GDetails), "FORM15GBASIC"))
                        success = false;
                    else
                    {
                        // After a successful insert, UpdateUIN is called with -1 and the current
                        // quarter.
                        new DB().UpdateUIN(-1, quarter);
                    }
                }

            }
            else
            {
                // Uses the same join and rules as the 15G branch. The 15H row also carries
                // estimated income, SpecifiedPerson, the stored NAME as NameasperPAN,
                // AcceptHigherRate set from AmountPaid, and a null bank account opening date.
                var lstForm15HDetails = (from list in BasicDetailList
                                         join add in dtExistingform15GDetails.AsEnumerable() on new { BranchCode = list.BranchID.ToString(), ReferenceNo = list.CustomerID.Trim().ToUpper() } equals new { BranchCode = add.Field<int>("BranchID").ToString(), ReferenceNo = add.Field<string>("ReferenceNo").Trim().ToUpper() }
                                         select new
                                         {
                                             DeducteeId = add.Field<int>("DEDUCTEEID"),
                                             DeducteeCode = add.Field<int>("DEDUCTEECODE"),
                                             QuarterNo = QuarterValue,
                                             Year = list.AssessmentYear,
                                             PreviousYear = list.ReceiptDateOnWhich,
                                             TDSSection = list.TDSSection,
                                             AmountPaid = list.AmountPaid,
                                             EstimatedIncom = list.EstimateTotalIncome,
                                             SpecifiedPerson = list.SpecifiedPerson,
                                             Status = list.Status,
                                             AcceptHigherRate = list.AmountPaid,
                                             NameasperPAN = add.Field<string>("NAME"),
                                             BankAccountOpeningDate = Common.NullDate,
                                             PANasperBank = list.PANAsPerBank,
                                             AddressAvilableInITS = Common.NullDate,
                                             AddressAvilableInBank = Common.NullDate,
                                             UIN = 0

                                         }).ToList();
                if (lstForm15HDetails.Count() > 0)
                {
                    // As in the 15G branch, this insert is not gated by success. A successful
                    // insert is followed by UpdateUIN(-1, quarter).
                    if (!new DB().BulkInsert(GetTableFromList(lstForm15HDetails), "FORM15HBASIC"))
                        success = false;
                    else
                    {
                        new DB().UpdateUIN(-1, quarter);
                    }
                }
                dtExistingform15GDetails = null;
            }

            // True only if no executed update or insert reported failure.
            return success;
        }
        #endregion

    }
}
