/*
 * Imports a batch of deduction rows in four ordered database steps: update deductees that already
 * exist, bulk insert new deductees, insert employee rows for those new deductees, then bulk insert
 * one DEDUCTIONDETAIL row per input deduction. Each step's input comes from LINQ joins between the
 * in-memory rows and DataTables loaded for the same comma-separated branch list. Deductees are
 * matched either by branch, name and PAN or by branch and reference number, depending on finYear.
 * Each write runs only after the previous one reports success, so the returned bool is true only
 * when every stage succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Jalsano.TDS.BusinessObjects;
using Jalsano.Framework;
using Ionic.Zip;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        /// <summary>
        /// Returns the result of the final DEDUCTIONDETAIL bulk insert, or false as soon as the
        /// update or either earlier insert returns false. The finYear and quarter members of the
        /// form control the matching key and the quarter written on each deduction row, so both
        /// must be set before calling.
        /// </summary>
        public bool ImportForm24Deductions(List<DeductionDetail> deductions)
        {
            // Branch IDs are deduplicated as strings, so input branches 5, 5 and 7 give the list
            // ["5","7"] and the filter string "5,7" that every DB call below receives.
            List<string> BranchIDList = deductions.Select(item => item.BranchID.ToString()).Distinct().ToList();
            string BranchIDs = string.Join(",", BranchIDList.ToArray());
            // Holds one or more PANREFERENCE values per BRANCHID, fetched before any write. Both
            // the update path and the new-deductee path left-join to it by branch and pass the
            // value to GetPanRefernce.
            DataTable empMaxPanReferenceTable = new Finacle_Import.DB().GetEmployeeMaxPanReference(BranchIDs);
            // Projects only identity, address and employment fields. Amounts and dates are read
            // later from the original deductions list, not from this projection.
            var allDeductionsDetails = (from ded in deductions
                                        select new { ded.DeducteeID, ded.RowNo, ded.BranchID, ded.DeducteeName, ded.PAN, ded.Address1, ded.Address2, ded.Address3, ded.Address4, ded.City, ded.StateID, ded.Pincode, ded.ReferenceNo, ded.EmpFromDate, ded.EmpToDate, ded.Gender, ded.SeniorCitizen }).ToList();
            // The grouping key defines one deductee. From finYear 2013 it is the reference number
            // per branch; before that it is the name plus PAN per branch.
            List<Import1> allDistinctDeductions = null;
            // Each group keeps only its highest RowNo. For example, two rows in branch 5 with the
            // same ReferenceNo and RowNo 3 and 8 collapse to one entry with RowNo 8. That row
            // later supplies the deductee's address data.
            if (finYear < 2013)
            {
                allDistinctDeductions = (from c in allDeductionsDetails
                                         group c by new { c.BranchID, c.DeducteeName, c.PAN } into g
                                         select new Import1() { DeducteeName = g.Key.DeducteeName, PAN = g.Key.PAN, BranchID = g.Key.BranchID, RowNo = g.Max(xc => xc.RowNo) }).ToList();
            }
            else
            {
                allDistinctDeductions = (from c in allDeductionsDetails
                                         group c by new { c.BranchID, c.ReferenceNo } into g
                                         select new Import1() { ReferenceNo = g.Key.ReferenceNo, BranchID = g.Key.BranchID, RowNo = g.Max(xc => xc.RowNo) }).ToList();
            }
            // Existing deductees for the branches, loaded before any write. The true argument
            // selects the same variant that is reloaded before the deduction rows are built.
            DataTable dtEmp = new Finacle_Import.DB().GetAllEmployeeDetail(true, BranchIDs);

            // Joins back on RowNo to recover the full row for each group representative. This
            // query is deferred, not materialized, so each later query that uses it enumerates it
            // again.
            var allEmpTable = from all in allDeductionsDetails
                              join dis in allDistinctDeductions on all.RowNo equals dis.RowNo
                              select all;

            // Left join of every representative row against existing deductees, on trimmed,
            // upper-cased keys. From 2013 the key is the reference number with PAN fixed to "".
            // Before 2013 it is the name plus PAN. Rows without a match get DeducteeID -1 and an
            // empty PanReference.
            var empMatchingRecords = (from all in allEmpTable
                                      join ded in dtEmp.AsEnumerable()
                                      on new
                                      {
                                          // The ternaries keep both sides of the join the same
                                          // anonymous type in either year mode. The same
                                          // three-part key shape is repeated in every later join
                                          // against deductee data.
                                          RefNo = finYear >= 2013 ? all.ReferenceNo.Trim().ToUpper() : all.DeducteeName.Trim().ToUpper(),
                                          PAN = finYear >= 2013 ? "" : all.PAN.Trim().ToUpper(),
                                          all.BranchID
                                      }
                                      equals new
                                      {
                                          RefNo = finYear >= 2013 ? ded.Field<string>("REFERENCENO").Trim().ToUpper() : ded.Field<string>("DeducteeName").Trim().ToUpper(),
                                          PAN = finYear >= 2013 ? "" : ded.Field<string>("PAN").Trim().ToUpper(),
                                          BranchID = ded.Field<int>("BRANCHID")
                                      } into temp
                                      from tbl in temp.DefaultIfEmpty()
                                      select new Import1()
                                      {
                                          // The -1 marker is what later splits rows into existing
                                          // deductees (update) and new deductees (insert).
                                          DeducteeID = tbl == null ? -1 : tbl.Field<int>("DEDUCTEEID"),
                                          ReferenceNo = finYear >= 2013 ? all.ReferenceNo : all.DeducteeName,
                                          PAN = finYear >= 2013 ? "" : all.PAN,
                                          BranchID = all.BranchID,
                                          PanReference = tbl == null ? "" : tbl.Field<string>("PANREFERENCE")
                                      }).ToList();

            // Covers only deductees that already exist. It joins their stored match back to the
            // incoming row to take the new address data, then left-joins the branch's max PAN
            // reference.
            var allEmpTableWithPanReference = (from all in empMatchingRecords.Where(item => item.DeducteeID != -1)
                                               join dis in allEmpTable
                                               on new { RefNo = all.ReferenceNo.Trim().ToUpper(), all.BranchID, all.PAN }
                                               equals new
                                               {
                                                   // The year-dependent key here must produce the same
                                                   // values as the key stored in empMatchingRecords, or
                                                   // the inner join drops the row and the deductee is
                                                   // not updated.
                                                   RefNo = finYear >= 2013 ? dis.ReferenceNo.Trim().ToUpper() : dis.DeducteeName.Trim().ToUpper(),
                                                   dis.BranchID,
                                                   PAN = finYear >= 2013 ? "" : dis.PAN.Trim().ToUpper()
                                               }
                                               join panRef in empMaxPanReferenceTable.AsEnumerable()
                                               on dis.BranchID equals panRef.Field<int>("BRANCHID") into temp
                                               from tbl in temp.DefaultIfEmpty()
                                               let refNo = tbl == null ? "" : tbl.Field<string>("PANREFERENCE")
                                               select new
                                               {
                                                   all.DeducteeID,
                                                   dis.BranchID,
                                                   dis.DeducteeName,
                                                   dis.PAN,
                                                   PANReference = dis.PAN.Trim() == "PANAPPLIED" ||
                                                   dis.PAN.Trim() == "PANINVALID" ||
                                                   dis.PAN.Trim() == "PANNOTAVBL" ||
                                                   dis.PAN.Trim().Length == 0 ? all.PanReference.Length > 0 ? all.PanReference : GetPanRefernce(refNo, all.BranchID)
                                                   : string.Empty,
                                                   dis.Address1,
                                                   dis.Address2,
                                                   dis.Address3,
                                                   dis.Address4,
                                                   dis.City,
                                                   dis.StateID,
                                                   dis.Pincode,
                                                   dis.EmpFromDate,
                                                   dis.EmpToDate,
                                                   dis.Gender,
                                                   dis.SeniorCitizen
                                               }).ToList();

            // GetTableFromList turns the anonymous rows into a DataTable whose columns follow the
            // property order above, as the update call receives it.
            DataTable updateExistanceEmployeeTable = GetTableFromList(allEmpTableWithPanReference);

            // Existing deductees are updated first. When this returns false, no inserts run and
            // the method returns false.
            bool val = new Finacle_Import.DB().UpdateExistingEmployeeDetails(updateExistanceEmployeeTable, BranchIDs);

            if (val)
            {
                // New deductees are the representative rows whose match marker is -1. They are
                // matched back on the same year-dependent key and paired with their branch's max
                // PAN reference.
                var newEmployee = (from allDed in allEmpTable
                                   join dis in empMatchingRecords.Where(item => item.DeducteeID == -1)
                                   on new
                                   {
                                       RefNo = finYear >= 2013 ? allDed.ReferenceNo.Trim().ToUpper() : allDed.DeducteeName.Trim().ToUpper(),
                                       PAN = finYear >= 2013 ? "" : allDed.PAN.Trim().ToUpper(),
                                       allDed.BranchID
                                   }
                                   equals new
                                   {
                                       RefNo = dis.ReferenceNo.Trim().ToUpper(),
                                       PAN = dis.PAN.Trim().ToUpper(),
                                       dis.BranchID
                                   }
                                   join panRef in empMaxPanReferenceTable.AsEnumerable()
                                   on allDed.BranchID equals panRef.Field<int>("BRANCHID") into temp
                                   from tbl in temp.DefaultIfEmpty()
                                   let refNo = tbl == null ? "" : tbl.Field<string>("PANREFERENCE")
                                   select new
                                   {
                                       // DeducteeID -1 and SerialNo 0 are placeholders in the
                                       // insert table; the real DEDUCTEEID is read back from the
                                       // database after the insert.
                                       DeducteeID = -1,
                                       allDed.BranchID,
                                       SerialNo = 0,
                                       EmployeeName = allDed.DeducteeName,
                                       allDed.PAN,
                                       PANReference = allDed.PAN == "PANAPPLIED" ||
                                       allDed.PAN == "PANNOTAVBL" ||
                                       allDed.PAN == "PANINVALID" ? GetPanRefernce(refNo, allDed.BranchID) : string.Empty,
                                       Address1 = allDed.Address1.Length > 25 ? allDed.Address1.Substring(0, 25) : allDed.Address1,
                                       Address2 = allDed.Address2.Length > 25 ? allDed.Address2.Substring(0, 25) : allDed.Address2,
                                       Address3 = allDed.Address3.Length > 25 ? allDed.Address3.Substring(0, 25) : allDed.Address3,
                                       Address4 = allDed.Address4.Length > 25 ? allDed.Address4.Substring(0, 25) : allDed.Address4,
                                       City = allDed.City.Length > 25 ? allDed.City.Substring(0, 25) : allDed.City,
                                       allDed.StateID,
                                       allDed.Pincode,
                                       RefNo = allDed.ReferenceNo
                                   }).ToList();

                DataTable dtDed = GetTableFromList(newEmployee);

                // Bulk insert of new deductees into DEDUCTEE. Employee rows are built only if this
                // succeeds, because they need the DEDUCTEEIDs it creates.
                bool valEmpInsert = new Finacle_Import.DB().BulkInsert(dtDed, "DEDUCTEE");

                if (valEmpInsert)
                {

                    #region "Tab Sl.no 11.00"

                    // Insert SNo in Employee Table Update

                    dtEmp = new Finacle_Import.DB().GetAllEmployeeDetail(false, BranchIDs);

                    // Current employee serial numbers per branch, read after the deductee insert
                    // and before new employee rows are numbered.
                    DataTable empSNoTable = new Finacle_Import.DB().GetAllEmployeeSnos(BranchIDs);

                    // Left join so every imported branch gets an entry. A branch with no SERIALNO
                    // row gets 0. For example, branches 5 and 7 with only 5 present (SERIALNO 12)
                    // give {5,12} and {7,0}.
                    var distinctBranchWise = (from code in BranchIDList.AsEnumerable()
                                              join sno in empSNoTable.AsEnumerable()
                                              on Convert.ToInt32(code) equals sno.Field<int>("BRANCHID") into temp
                                              from no in temp.DefaultIfEmpty()
                                              let SerialNo = no == null ? 0 : no.Field<int>("SERIALNO")
                                              let BranchID = Convert.ToInt32(code)
                                              select new
                                              {
                                                  BranchID = BranchID,
                                                  SerialNo = SerialNo
                                              }).ToList();

                    // Rebuilds the new-deductee set and inner-joins it with the reloaded deductee
                    // table to obtain the DEDUCTEEID each one just received. A new deductee not
                    // found in the reloaded table gets no employee row.
                    var newInsertedEmployee = (from allDed in allEmpTable
                                               join dis in empMatchingRecords.Where(item => item.DeducteeID == -1)
                                               on new
                                               {
                                                   RefNo = finYear >= 2013 ? allDed.ReferenceNo.Trim().ToUpper() : allDed.DeducteeName.Trim().ToUpper(),
                                                   PAN = finYear >= 2013 ? "" : allDed.PAN.Trim().ToUpper(),
                                                   allDed.BranchID
                                               }
                                               equals new
                                               {
                                                   RefNo = dis.ReferenceNo.Trim().ToUpper(),
                                                   PAN = dis.PAN.Trim().ToUpper(),
                                                   dis.BranchID
                                               }
                                               join sno in distinctBranchWise
                                               on allDed.BranchID equals sno.BranchID
                                               join emp in dtEmp.AsEnumerable()
                                               on new
                                               {
                                                   RefNo = finYear >= 2013 ? allDed.ReferenceNo.Trim().ToUpper() : allDed.DeducteeName.Trim().ToUpper(),
                                                   PAN = finYear >= 2013 ? "" : allDed.PAN.Trim().ToUpper(),
                                                   allDed.BranchID
                                               }
                                               equals new
                                               {
                                                   RefNo = finYear >= 2013 ? emp.Field<string>("REFERENCENO").Trim().ToUpper() : emp.Field<string>("DEDUCTEENAME").Trim().ToUpper(),
                                                   PAN = finYear >= 2013 ? "" : emp.Field<string>("PAN").Trim().ToUpper(),
                                                   BranchID = emp.Field<int>("BRANCHID")
                                               }
                                               select new
                                               {
                                                   // GetEmployeeSNo is called once per result row when
                                                   // ToList runs, with the branch ID and that branch's
                                                   // current SERIALNO.
                                                   SerialNo = GetEmployeeSNo(allDed.BranchID, sno.SerialNo),
                                                   EmployeeID = -1,
                                                   DeducteeID = emp.Field<int>("DEDUCTEEID"),
                                                   EmployeeName = string.Empty,
                                                   EmpFromDate = allDed.EmpFromDate,
                                                   EmpToDate = allDed.EmpToDate,
                                                   Gender = allDed.Gender,
                                                   SeniorCitizen = allDed.SeniorCitizen
                                               }).ToList();

                    // Converts the employee rows, in this projection's property order, into the
                    // table bulk-inserted into EMPLOYEE.
                    DataTable dt = GetTableFromList(newInsertedEmployee);

                    // Deduction rows are built only when the employee insert succeeds.
                    bool valEmp = new Finacle_Import.DB().BulkInsert(dt, "EMPLOYEE");

                    #endregion

                    if (valEmp)
                    {
                        // Reloaded after both inserts so that every deduction, whether for a new
                        // or an existing deductee, can be joined to a DEDUCTEEID.
                        dtEmp = new Finacle_Import.DB().GetAllEmployeeDetail(true, BranchIDs);

                        // Current deduction serial numbers per branch, filtered by the form's
                        // quarter value.
                        DataTable depositSno = new Finacle_Import.DB().GetDeductionSnosBranchWise(quarter, BranchIDs);

                        // Same left-join pattern as the employee serials. Every imported branch
                        // gets its SERIALNO for the quarter, or 0 when it has none.
                        var branchDeductionSnos = (from code in BranchIDList.AsEnumerable()
                                                   join sno in depositSno.AsEnumerable()
                                                   on Convert.ToInt32(code) equals sno.Field<int>("BRANCHID") into temp
                                                   from no in temp.DefaultIfEmpty()
                                                   let SerialNo = no == null ? 0 : no.Field<int>("SERIALNO")
                                                   let BranchID = Convert.ToInt32(code)
                                                   select new
                                                   {
                                                       BranchID = BranchID,
                                                       SerialNo = SerialNo
                                                   }).ToList();


                        // Unlike the deductee steps, this uses every input deduction without
                        // deduplication. Because branchDeductionSnos has an entry for each branch
                        // in BranchIDList, each deduction pairs with its branch's serial seed. The
                        // query is deferred until rows is materialized.
                        var dedWithSerialNo = from deduction in deductions
                                              join sno in branchDeductionSnos
                                              on deduction.BranchID equals sno.BranchID
                                              select new
                                              {
                                                  deduction = deduction,
                                                  sno = sno
                                              };

                        // Inner join on the same year-dependent key as the deductee steps. Each
                        // deduction takes its deductee's DEDUCTEEID, and a deduction with no
                        // matching deductee produces no row.
                        var rows = (from ded in dedWithSerialNo
                                    join emp in dtEmp.AsEnumerable()
                                    on new
                                    {
                                        RefNo = finYear >= 2013 ? ded.deduction.ReferenceNo.Trim().ToUpper() : ded.deduction.DeducteeName.Trim().ToUpper(),
                                        PAN = finYear >= 2013 ? "" : ded.deduction.PAN.Trim().ToUpper(),
                                        ded.deduction.BranchID
                                    }
                                    equals new
                                    {
                                        RefNo = finYear >= 2013 ? emp.Field<string>("REFERENCENO").Trim().ToUpper() : emp.Field<string>("DEDUCTEENAME").Trim().ToUpper(),
                                        PAN = finYear >= 2013 ? "" : emp.Field<string>("PAN").Trim().ToUpper(),
                                        BranchID = emp.Field<int>("BRANCHID")
                                    }
                                    select new
                                    {
                                        // Both serials come from GetDeductionSNo with the same
                                        // branch seed, differing only in the bool (true here,
                                        // false for DepositSNo). It is evaluated once per row
                                        // during ToList, in join order.
                                        deductionSNo = GetDeductionSNo(ded.sno.SerialNo, ded.deduction.BranchID, true),
                                        FY = -1,
                                        Qtr = quarter,
                                        TAN = ded.deduction.BranchID,
                                        PanStatus = 1,
                                        EmployeeSno = emp.Field<int>("DEDUCTEEID"),
                                        DividendNatureSNo = 0,
                                        PanReference = "",
                                        PanName = "",
                                        AccountNo = "",
                                        FinanceCharges = "",
                                        Remarks = "",
                                        ITAmount = ded.deduction.ITAmount,
                                        UnderDetection = 0,
                                        CessAmount = ded.deduction.CessAmount,
                                        ITAmountDedDep = ded.deduction.TaxDeducted,
                                        PaymentMade = ded.deduction.PaymentMade,
                                        PaymentDate = ded.deduction.PaymentDate,
                                        DateOfDeposit = GetNullableDate(ded.deduction.DeductedDate),
                                        SectionCode = ded.deduction.SectionID,
                                        CertNo = 0,
                                        DeducteeCode = 0,
                                        CessRate = ded.deduction.CessRate,
                                        DeductedAt = 0,
                                        NonDedReason = ded.deduction.NonDedReason,
                                        NatureID = 0,
                                        Justification = 0,
                                        DeductorRemarks = "",
                                        IsSalaryStatus = 0,
                                        IsFIStatus = 1,
                                        IsFIITAmount = ded.deduction.ITAmount,
                                        FIRelatedToIndia_QE = 0,
                                        IsFICessAmount = ded.deduction.CessAmount,
                                        IsFIITAmountDedDep = ded.deduction.TaxDeducted,
                                        DepositSNo = GetDeductionSNo(ded.sno.SerialNo, ded.deduction.BranchID, false),
                                        IsFIPaymentMade = ded.deduction.PaymentMade,
                                        IsFIRemarks = string.Empty,
                                        EntryType = 4,
                                        IsSubmissionFlag = 0,
                                        FIDTAA1_10A_FormData = GetNullableInt(null),
                                        FIDTAA2_RPIO = GetNullableInt(null),
                                        FIDTAA2_RNB = GetNullableInt(null),
                                        Deductees206AB = "",
                                        CountryResidence = GetNullableInt(null),
                                        TaxReliefValue = GetNullableDouble(null),
                                        TDSSkippingAckNo = GetNullableDouble(null),
                                        TDSSkippingPer = GetNullableDouble(null),
                                        TDSSkippingFromDt = GetNullableDate(null),
                                        TDSSkippingToDt = GetNullableDate(null),
                                        DeducteeLowerAmtUtilizedSno = GetNullableInt(null),
                                        DeducteeLowerAmtUtilized_F15GSno = GetNullableInt(null),
                                        Is206ABFlag = 0,
                                        TLAPanStatus = GetNullableInt(null),
                                        TLANoteworthyRemarks = 0,
                                        RateOfChargeability = GetNullableDouble(null),
                                        CESSImplicationRate = GetNullableDouble(null),
                                        NatureOfRemittanceRemitDiv = "",
                                        DateOfRemittance_Upd = GetNullableDate(null),
                                        TDSProvitionCoveredDTAA = "",
                                        TDSProvitionCoveredDTAAApplicable = "",
                                        IFSC = "",
                                        IsChkFIIFlgInRFD = GetNullableInt(null),
                                        CertIssuanceStatus = GetNullableInt(null),
                                        NoTDSCertOrderNo = GetNullableInt(null),
                                        AverageDailyPrevMonthTurnOver = GetNullableInt(null),
                                        AverageDailyYear = 0,
                                        DateOfApplication = "",
                                        ApplicationAck = GetNullableInt(null),
                                        AcceptanceAck = GetNullableInt(null),
                                        CertIssueDt = "",
                                        CertValidDt = "",
                                        Emp10DPanAadharStatusFlag = "",
                                        Emp10DAadhar = "",
                                        BranchID = ded.deduction.BranchID
                                    }).ToList();

                        // ToNullDataTable is used here rather than GetTableFromList, matching the
                        // many nullable columns in these rows.
                        DataTable dtNew = ToNullDataTable(rows);

                        // The method's result on the full success path is exactly this insert's
                        // outcome.
                        return new Finacle_Import.DB().BulkInsert(dtNew, "DEDUCTIONDETAIL");
                    }
                }
            }
            // Reached when the update, the deductee insert or the employee insert returns false.
            // Writes that already succeeded are not undone here.
            return false;
        }
    }
}
