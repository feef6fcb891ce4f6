/*
 * Imports a batch of salary records into the database in one pass and returns true when any stage
 * fails and false when every stage succeeds. It first calls DeleteExistingSalaryDetails for the
 * batch's branches and references. It then reconciles employees: lines matched by branch and PAN
 * go to UpdateEmployeeRefDetail, lines matched by branch and reference go to UpdateEmployeeDetail,
 * and unmatched lines are bulk inserted as DEDUCTEE and then EMPLOYEE rows. After each insert that
 * creates ids it re-reads the database to get them, so SALARYDETAIL follows the deductees, the
 * CHAPTERVIADETAIL, SECTION16DETAIL and SECTION10DETAIL rows follow the salary rows, and
 * CVIA80CDET follows the chapter rows. Each lookup call takes the same trimmed comma-joined branch
 * list built at the start.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        /// <summary>
        /// The result is a failure flag, not a success flag: true means a stage failed. Each
        /// writing stage sets breaks from the negated DB result and returns at once if it is true,
        /// so later stages never run after a failed one. This method itself does not undo stages
        /// that already ran.
        /// </summary>
        private bool BulkImportSalaryDetailList(List<ImportExportSalary> SalaryDetailList)
        {
            bool breaks = false;
            // Any exception in any stage lands in the catch below and yields true. That includes a
            // null EmployeeRefNo or PAN reaching ToUpper.
            try
            {
                // Distinct relies on the anonymous type's value equality, giving one entry per
                // branch and upper-cased reference pair. refNo and empPan likewise hold one
                // upper-cased value per distinct reference and PAN.
                var branch = (from line in SalaryDetailList
                              select new { line.employee.BranchID, ReferenceNo = line.employee.EmployeeRefNo.ToUpper() }).Distinct().ToList();
                var refNo = (from line in SalaryDetailList
                           select new { ReferenceNo = line.employee.EmployeeRefNo.ToUpper() }).Distinct().ToList();
                var empPan = (from line in SalaryDetailList
                              select new { PAN = line.employee.PAN.ToUpper() }).Distinct().ToList();

                // branchIds is built from the branch/reference pairs, not from distinct branches,
                // so a branch repeats once per distinct reference. Employees A and B in branch 5
                // give "5,5,".
                string branchIds = "";
                foreach (var itm in branch)
                {
                    branchIds += itm.BranchID + ",";
                }

                // Each list keeps a trailing comma while being built, and every use strips it with
                // the EndsWith/Remove expression, so "R1,R2," becomes "R1,R2". With an empty batch
                // the string stays empty and is passed on unchanged.
                string refNos = "";
                foreach (var itm in refNo)
                {
                    refNos += itm.ReferenceNo + ",";
                }

                // This runs before anything is inserted. A false result ends the import with true
                // before any employee or salary row is touched.
                breaks = (!new Finacle_Import.DB().DeleteExistingSalaryDetails((branchIds.EndsWith(",") ? branchIds.Remove(branchIds.Length - 1) : branchIds), (refNos.EndsWith(",") ? refNos.Remove(refNos.Length - 1) : refNos)));
                if (breaks)
                    return breaks;

                String PANs = "";
                foreach (var itm in empPan)
                {
                    PANs += itm.PAN + ",";
                }
                // The returned table must have BRANCHID, PAN and DEDUCTEEID columns read through
                // Field<T> below. A missing column or type mismatch throws into the catch.
                var DetailsBsePan = new Finacle_Import.DB().GetEmployeesDetailBesedOnPAN((branchIds.EndsWith(",") ? branchIds.Remove(branchIds.Length - 1) : branchIds), (PANs.EndsWith(",") ? PANs.Remove(PANs.Length - 1) : PANs));
                // Both sides are reduced to Branch pairs with upper-cased PANs, the database side
                // also trimmed, so the two lists compare like with like. Whether Intersect
                // compares them by value depends on Branch's equality members.
                var importBseBranch = (from list in SalaryDetailList
                                       select new Branch { BranchID = list.employee.BranchID, Pan = list.employee.PAN.ToUpper() }).Distinct().ToList();
                var DBBseBranch = (from db in DetailsBsePan.AsEnumerable()
                                   select new Branch { BranchID = db.Field<int>("BRANCHID"), Pan = db.Field<string>("PAN").Trim().ToUpper() }).Distinct().ToList();

                // common is a deferred query, so Count() below and the join each re-run the
                // intersection.
                var common = importBseBranch.Intersect(DBBseBranch);



                // This block handles batch lines whose branch and PAN already exist in the
                // database.
                if (common.Count() > 0)
                {
                    // The first join keeps batch lines whose PAN and branch appear in common. The
                    // second pairs each of those with database rows of the same PAN and branch to
                    // pick up DEDUCTEEID. Both joins key on the batch PAN as given, so matching
                    // relies on that text equalling the stored value exactly. Results are ordered
                    // by ReferenceNo.
                    var SalBseBranch = (from sal in SalaryDetailList
                                        join refe in common
                                            on new { PAN = sal.employee.PAN.ToString(), BranchID = Convert.ToInt32(sal.employee.BranchID) }
                                            equals new { PAN = refe.Pan.ToString(), BranchID = refe.BranchID }
                                        select new { sal, refe })
                                        .Join(DetailsBsePan.AsEnumerable(),
                                            c => new { PAN = c.sal.employee.PAN.ToString(), BranchID = c.sal.employee.BranchID },
                                            ded => new { PAN = ded.Field<string>("PAN").ToString(), BranchID = ded.Field<int>("BRANCHID") },
                                            (c, ded) => new
                                            {
                                                DEDUCTEEID = ded.Field<int>("DEDUCTEEID"),
                                                ReferenceNo = c.sal.employee.EmployeeRefNo,
                                                Pan = c.sal.employee.PAN
                                            }).OrderBy(x => x.ReferenceNo).ToList();

                    // The lookup table and the Branch lists are not read again once SalBseBranch
                    // has been materialized by ToList.
                    DetailsBsePan = null;
                    importBseBranch = null;
                    DBBseBranch = null;

                    // BseBranchID actually collects the PANs of the matched rows, comma-joined.
                    // Substring cuts the trailing comma only when the string is non-empty.
                    var BseBranchID = String.Empty;
                    foreach (var itm in SalBseBranch)
                        BseBranchID += itm.Pan + ',';
                    if (!String.IsNullOrEmpty(BseBranchID))
                        BseBranchID = BseBranchID.Substring(0, BseBranchID.Length - 1);

                    // The existing rows fetched by PAN and the new reference rows (DEDUCTEEID,
                    // ReferenceNo, Pan) are handed together to UpdateEmployeeRefDetail. A false
                    // result stops the import.
                    var Details = new Finacle_Import.DB().GetExistingEmployeeBasedOnPan((branchIds.EndsWith(",") ? branchIds.Remove(branchIds.Length - 1) : branchIds), BseBranchID);
                    var refdetail = ToNullDataTable(SalBseBranch);
                    breaks = !new Finacle_Import.DB().UpdateEmployeeRefDetail(refdetail, Details);
                    SalBseBranch = null;
                    if (breaks)
                        return breaks;
                }
                common = null;

                // Reads stored employees by branch and reference list, passing true here. The
                // re-read after the DEDUCTEE insert passes false.
                DataTable DetailsEmployee = new Finacle_Import.DB().GetEmployeesDetail((branchIds.EndsWith(",") ? branchIds.Remove(branchIds.Length - 1) : branchIds), (refNos.EndsWith(",") ? refNos.Remove(refNos.Length - 1) : refNos), true);
                // Batch and database sides are reduced to branch and upper-cased reference pairs,
                // with the database side trimmed. This split decides which lines are updated and
                // which are inserted.
                var importBranch = (from list in SalaryDetailList
                               select new Branch { BranchID = list.employee.BranchID, ReferenceNo = list.employee.EmployeeRefNo.ToUpper() }).Distinct().ToList();
                var branchEmp = (from db in DetailsEmployee.AsEnumerable()
                                 select new Branch { BranchID = db.Field<int>("BRANCHID"), ReferenceNo = db.Field<string>("REFERENCENO").Trim().ToUpper() }).Distinct().ToList();

                // newEmployees and existingEmployees are deferred queries over the two lists
                // materialized above. Enumerated later, even after DEDUCTEE rows are added, they
                // still give the split as it stood before any insert.
                var newEmployees = importBranch.Except(branchEmp);
                var existingEmployees = importBranch.Intersect(branchEmp);

                var updateString = string.Empty;

                // Only lines already stored under the same branch and reference reach this block.
                // validPAN is true when the trimmed PAN is PANNOTAVBL or PANAPPLIED, or when
                // ValidatePAN returns null or empty. The stored PAN becomes PANNOTAVBL when blank.
                // It becomes PANINVALID when it is not one of the three marker values and validPAN
                // is false. Otherwise the trimmed input is kept.
                if (existingEmployees.Count() > 0)
                {
                    // PANREFERENCE is filled only for blank, marker or invalid PANs: the stored
                    // PANREFERENCE if non-empty, else GetPanRefernce from the stored REFERENCENO
                    // and BRANCHCODE. A valid PAN gets an empty reference. So a blank PAN is
                    // stored as PANNOTAVBL and keeps or generates a reference, while a PAN that
                    // ValidatePAN accepts keeps its value with no reference. A blank name is
                    // stored as NO NAME. A database null in PANREFERENCE reaches .Length as null
                    // and throws into the catch.
                    var updateRefNo = (from sal in SalaryDetailList
                                       join refe in existingEmployees
                                           on new { ReferenceNo = sal.employee.EmployeeRefNo.ToString(), BranchID = Convert.ToInt32(sal.employee.BranchID) }
                                           equals new { ReferenceNo = refe.ReferenceNo.ToString(), BranchID = refe.BranchID }
                                       select new { sal, refe })
                                       .Join(DetailsEmployee.AsEnumerable(),
                                           c => new { ReferenceNo = c.sal.employee.EmployeeRefNo.ToString(), BranchID = c.sal.employee.BranchID },
                                           ded => new { ReferenceNo = ded.Field<string>("REFERENCENO").ToString(), BranchID = ded.Field<int>("BRANCHID") },
                                           (c, ded) => new
                                           {
                                               ded,
                                               c.refe,
                                               c.sal
                                           }).Select(c => new
                                           {
                                               row = c,
                                               validPAN = (c.sal.employee.PAN.Trim() == "PANNOTAVBL" || c.sal.employee.PAN.Trim() == "PANAPPLIED") || string.IsNullOrEmpty(ValidatePAN(c.sal.employee.PAN.Trim()))
                                           }).Select(c => new
                                           {
                                               DEDUCTEEID = c.row.ded.Field<int>("DEDUCTEEID"),
                                               DESIGNATION = c.row.sal.employee.Designation,
                                               DEDUCTEENAME = c.row.sal.employee.DeducteeName.Trim().Length == 0 ? "NO NAME" : c.row.sal.employee.DeducteeName.Trim(),
                                               PAN = c.row.sal.employee.PAN.Trim().Length == 0 ? "PANNOTAVBL" : ((c.row.sal.employee.PAN.Trim() != "PANAPPLIED" && c.row.sal.employee.PAN.Trim() != "PANINVALID" && c.row.sal.employee.PAN.Trim() != "PANNOTAVBL") ? (c.validPAN ? c.row.sal.employee.PAN.Trim() : "PANINVALID") : c.row.sal.employee.PAN.Trim().ToUpper()),
                                               PANREFERENCE = (c.row.sal.employee.PAN.Trim() == "PANAPPLIED" || c.row.sal.employee.PAN.Trim() == "PANINVALID" || c.row.sal.employee.PAN.Trim() == "PANNOTAVBL" || c.row.sal.employee.PAN.Trim().Length == 0 || !c.validPAN) ? c.row.ded.Field<string>("PANREFERENCE").Length > 0 ? c.row.ded.Field<string>("PANREFERENCE") : GetPanRefernce(c.row.ded.Field<string>("REFERENCENO").ToString(), Common.ConvertToInt(c.row.ded.Field<string>("BRANCHCODE"))) : string.Empty,
                                               GENDER = (int)c.row.sal.employee.Gender,
                                               SENIORCITIZEN = c.row.sal.employee.SeniorCitizen,
                                               EMPLOYMENTFROM = c.row.sal.employee.EmploymentFrom,
                                               EMPLOYMENTTO = c.row.sal.employee.EmploymentTo,
                                               ADDRESS1 = c.row.sal.employee.Address1,
                                               ADDRESS2 = c.row.sal.employee.Address2,
                                               ADDRESS3 = c.row.sal.employee.Address3,
                                               ADDRESS4 = c.row.sal.employee.Address4,
                                               ADDRESS5 = c.row.sal.employee.Address5,
                                               STATEID = c.row.sal.employee.StateID,
                                               PINCODE = c.row.sal.employee.PinCode,
                                               PHONENUMBER = c.row.sal.employee.PhoneNumber,
                                               EMAILADDRESS = c.row.sal.employee.EmailAddress,
                                               ReferenceNo = c.row.sal.employee.EmployeeRefNo
                                           }).OrderBy(x => x.ReferenceNo).ToList();



                    // updateString lists the references of the updated lines in ReferenceNo order,
                    // trailing comma removed. It is passed with the branch list to
                    // GetExistingEmployees.
                    foreach (var item in updateRefNo)
                    {
                        updateString += item.ReferenceNo + ',';
                    }
                    if (!String.IsNullOrEmpty(updateString))
                        updateString = updateString.Substring(0, updateString.Length - 1);

                    var Details = new Finacle_Import.DB().GetExistingEmployees((branchIds.EndsWith(",") ? branchIds.Remove(branchIds.Length - 1) : branchIds), updateString);
                    // The projected update rows and the currently stored rows go together to
                    // UpdateEmployeeDetail. A false result stops the import before any new
                    // employee is inserted.
                    var refdetail = ToNullDataTable(updateRefNo);
                    breaks = !new Finacle_Import.DB().UpdateEmployeeDetail(refdetail, Details);
                    updateRefNo = null;
                    if (breaks)
                        return breaks;
                }
                DetailsEmployee = null;

                // Each batch line matching a new branch/reference pair gives one DEDUCTEE row, so
                // duplicate lines in the batch insert duplicate rows. DEDUCTEEID -1, empty
                // PASSPORT and REMARKS, MODIFIEDBY 0 and the null LASTMODIFIEDTIME,
                // EFFECTIVEFROMDATE and FORM12BAID fill the columns the batch doesn't supply.
                var AllDetailsNew = (from j1 in SalaryDetailList
                                     join j2 in newEmployees on new { ReferenceNo = j1.employee.EmployeeRefNo.ToString(), BranchID = Convert.ToInt32(j1.employee.BranchID) } equals new { ReferenceNo = j2.ReferenceNo.ToString(), BranchID = j2.BranchID }
                                     select new
                                     {
                                         DEDUCTEEID = -1,
                                         BRANCHID = Convert.ToInt32(j1.employee.BranchID),
                                         SALUTATION = j1.employee.Salutation,
                                         DEDUCTEENAME = j1.employee.DeducteeName,
                                         PAN = j1.employee.PAN,
                                         PASSPORT = "",
                                         ADDRESS1 = j1.employee.Address1,
                                         ADDRESS2 = j1.employee.Address2,
                                         ADDRESS3 = j1.employee.Address3,
                                         ADDRESS4 = j1.employee.Address4,
                                         ADDRESS5 = j1.employee.Address5,
                                         STATEID = j1.employee.StateID,
                                         PINCODE = j1.employee.PinCode,
                                         REFERENCENO = j1.employee.EmployeeRefNo,
                                         PHONENUMBER = j1.employee.PhoneNumber,
                                         EMAILADDRESS = j1.employee.EmailAddress,
                                         MODIFIEDBY = 0,
                                         REMARKS = "",
                                         LASTMODIFIEDTIME = GetNullableInt(null),
                                         EFFECTIVEFROMDATE = GetNullableDate(null),
                                         SERIALNUMBER = j1.employee.SerialNumber,
                                         FORM12BAID = GetNullableInt(null)
                                     }).ToList();


                // Every earlier true has already returned, so breaks is false here. An empty
                // AllDetailsNew therefore leaves it false and the import continues.
                if (AllDetailsNew.Count > 0)
                    breaks = !new Finacle_Import.DB().BulkInsert(ToNullDataTable(AllDetailsNew), "DEDUCTEE");
                if (breaks)
                    return breaks;

                // Re-reads employees after the DEDUCTEE insert so the new rows' DEDUCTEEID and
                // BRANCHCODE are available, this time passing false. SerialNo's rows are matched
                // to deductees by BRANCHCODE below.
                var DeducteeDetails = new Finacle_Import.DB().GetEmployeesDetail((branchIds.EndsWith(",") ? branchIds.Remove(branchIds.Length - 1) : branchIds), (refNos.EndsWith(",") ? refNos.Remove(refNos.Length - 1) : refNos), false);
                var DetailsOfSrno = new Finacle_Import.DB().SerialNo((branchIds.EndsWith(",") ? branchIds.Remove(branchIds.Length - 1) : branchIds));

                // Only new employees are joined, first to their freshly read deductee row and then
                // to the SerialNo row with the same BRANCHCODE. EMPLOYEEID comes from GetSerialNo
                // with that branch code and SERIALNO. Every new employee joined to the same
                // SerialNo row passes the same pair, so distinct EMPLOYEEIDs depend on
                // GetSerialNo. EMPLOYERID is -1 for every row.
                var EmployeeDetails = (from j1 in SalaryDetailList
                                       join j2 in newEmployees on new { ReferenceNo = j1.employee.EmployeeRefNo.ToString(), BranchID = Convert.ToInt32(j1.employee.BranchID) } equals new { ReferenceNo = j2.ReferenceNo.ToString(), BranchID = j2.BranchID }
                                       select new { j1, j2 })
                                           .Join(DeducteeDetails.AsEnumerable(),
                                               c => new { ReferenceNo = c.j1.employee.EmployeeRefNo.ToString(), BranchID = c.j1.employee.BranchID },
                                               ded => new { ReferenceNo = ded.Field<string>("REFERENCENO"), BranchID = ded.Field<int>("BRANCHID") },
                                               (c, ded) => new
                                               {
                                                   ded,
                                                   c.j2,
                                                   c.j1
                                               }).Join(DetailsOfSrno.AsEnumerable(),
                                                   c => new { BRANCHCODE = c.ded.Field<string>("BRANCHCODE") },
                                                   srno => new { BRANCHCODE = srno.Field<string>("BRANCHCODE") },
                                                   (c, srno) => new
                                                   {
                                                       EMPLOYEEID = GetSerialNo(srno.Field<string>("BRANCHCODE"), srno.Field<int>("SERIALNO")),
                                                       EMPLOYERID = -1,
                                                       DEDUCTEEID = c.ded.Field<int>("DEDUCTEEID"),
                                                       DESIGNATION = c.j1.employee.Designation,
                                                       EMPLOYMENTFROM = c.j1.employee.EmploymentFrom,
                                                       EMPLOYMENTTO = c.j1.employee.EmploymentTo,
                                                       GENDER = (int)c.j1.employee.Gender,
                                                       SENIORCITIZEN = c.j1.employee.SeniorCitizen
                                                   }).ToList();

                // The EMPLOYEE insert needs the DEDUCTEEIDs created by the DEDUCTEE insert, which
                // is why the deductees are re-read between the two.
                if (EmployeeDetails.Count > 0)
                    breaks = !new Finacle_Import.DB().BulkInsert(ToNullDataTable(EmployeeDetails), "EMPLOYEE");

                AllDetailsNew = null;
                EmployeeDetails = null;
                if (breaks)
                    return breaks;


                // Salary rows are built for every batch line with a stored deductee under the same
                // branch and reference, existing and new alike. DeleteExistingSalaryDetails ran
                // for the same lists before these inserts. Values are copied from salaryDetails,
                // with SALARYDETAILID -1 and MODIFIEDBY null.
                var SalaryDetailsDetails = (from j1 in SalaryDetailList
                                            join j2 in DeducteeDetails.AsEnumerable()
                                                on new { ReferenceNo = j1.employee.EmployeeRefNo.ToString(), BranchID = Convert.ToInt32(j1.employee.BranchID) } equals new { ReferenceNo = j2.Field<string>("REFERENCENO"), BranchID = j2.Field<int>("BRANCHID") }
                                            select new
                                            {
                                                SALARYDETAILID = -1,
                                                DEDUCTEEID = j2.Field<int>("DEDUCTEEID"),
                                                BRANCHID = j2.Field<int>("BRANCHID"),
                                                BASICSALARY = j1.salaryDetails.BasicSalary,
                                                TAXABLEALLOWANCE = j1.salaryDetails.TaxableAllowance,
                                                PERKWHEREACCISUNFURNISHED = j1.salaryDetails.PerkWhereAccIsUnfurnished,
                                                PERKFURNISHEDVALUE = j1.salaryDetails.PerkFurnishedValue,
                                                COSTOFFURNITURE = j1.salaryDetails.CostOfFurniture,
                                                FURNITURERENTALS = j1.salaryDetails.FurnitureRentals,
                                                PERQUISITEVALUEOFFURNITURE = j1.salaryDetails.PerquisiteValueOfFurniture,
                                                PERKFURNISHEDTOTAL = j1.salaryDetails.PerkFurnishedTotal,
                                                RENTPAIDBYEMPLOYEE = j1.salaryDetails.RentPaidByEmployee,
                                                VALUEOFPERQUISITES = j1.salaryDetails.ValueOfPerquisites,
                                                CONVEYANCE = j1.salaryDetails.Conveyance,
                                                REMUNERATION = j1.salaryDetails.Remuneration,
                                                TAXABLELTC = j1.salaryDetails.TaxableLTC,
                                                OTHERBENEFITS = j1.salaryDetails.OtherBenefits,
                                                PFINEXCESSOF12PERC = j1.salaryDetails.PFInExcessOf12Perc,
                                                EXCESSINTERESTCREDITED = j1.salaryDetails.ExcessInterestCredited,
                                                TAXABLEPERQUISITES = j1.salaryDetails.TaxablePerquisites,
                                                TAXABLEPFEXCEEDINGRS150000 = j1.salaryDetails.PFInExcessOf12Perc,
                                                EXEMPTEDALLOWANCES = j1.salaryDetails.ExemptedAllowances,
                                                GROSSSALARY = j1.salaryDetails.GrossSalary,
                                                DEDUCTIONUNDERSECTION16 = j1.salaryDetails.DeductionUnderSection16,
                                                INCOMEFROMSALARY = j1.salaryDetails.IncomeFromSalaries,
                                                ISOTHERINCOMEDETAILSOPTED = j1.salaryDetails.IsOtherIncomeDetailsOpted,
                                                SALARYFROMPREVEMPLOYMENT = j1.salaryDetails.SalaryFromPrevEmployment,
                                                INCOMEFROMHOUSEPROPERTY = j1.salaryDetails.IncomeFromHouseProperty,
                                                INCOMEFROMBUSINESS = j1.salaryDetails.IncomeFromBusiness,
                                                CAPITALGAINS = j1.salaryDetails.CapitalGains,
                                                INCOMEFROMOTHERSOURCES = j1.salaryDetails.IncomeFormOtherSources,
                                                OTHERINCOME = j1.salaryDetails.OtherIncome,
                                                GROSSTOTALINCOME = j1.salaryDetails.GrossTotalIncome,
                                                TOTALDEDUNDERCHAPTER6A = j1.salaryDetails.TotalDedUnderChapter6A,
                                                TOTALTAXABLEINCOME = j1.salaryDetails.TotalTaxableIncome,
                                                TAXONTOTALINCOME = j1.salaryDetails.TaxOnTotalIncome,
                                                SURCHARGE = j1.salaryDetails.Surcharge,
                                                EDUCATIONCESS = j1.salaryDetails.EducationCess,
                                                TOTALITPAYABLE = j1.salaryDetails.TotalITPayable,
                                                RELIEFUNDERSECTION89 = j1.salaryDetails.ReliefUnderSection89,
                                                NETTAXPAYABLE = j1.salaryDetails.NetTaxPayable,
                                                INCOMETAXDEDUCTED = j1.salaryDetails.IncomeTaxDeducted,
                                                SURCHARGEDEDUCTED = j1.salaryDetails.SurchargeDeducted,
                                                EDUCATIONCESSDEDUCTED = j1.salaryDetails.EducationCessDeducted,
                                                PREVEMPINCOMETAX = j1.salaryDetails.PrevEmpIncomeTax,
                                                PREVEMPSURCHARGE = j1.salaryDetails.PrevEmpSurcharge,
                                                PREVEMPCESS = j1.salaryDetails.PrevEmpCess,
                                                MANUALINCOMETAX = j1.salaryDetails.ManualIncomeTax,
                                                MANUALSURCHARGE = j1.salaryDetails.ManualSurcharge,
                                                MANUALCESS = j1.salaryDetails.ManualCess,
                                                TOTALTDS = j1.salaryDetails.TotalTDS,
                                                TAXPAYABLE = j1.salaryDetails.TaxPayable,
                                                MODIFIEDBY = GetNullableInt(null),
                                                CREDITUS87A = j1.salaryDetails.CreditUS87A
                                            }).ToList();
                // A false result stops the import before any section rows are written, since those
                // rows need the SALARYDETAILIDs from this insert.
                if (SalaryDetailsDetails.Count > 0)
                    breaks = !new Finacle_Import.DB().BulkInsert(ToNullDataTable(SalaryDetailsDetails), "SALARYDETAIL");

                SalaryDetailsDetails = null;
                DeducteeDetails = null;
                DetailsOfSrno = null;
                if (breaks)
                    return breaks;

                // Re-reads salary details after the insert to get each SALARYDETAILID by branch
                // and reference. The CHAPTERVIADETAIL, SECTION16DETAIL and SECTION10DETAIL rows
                // all join to this one table.
                var SALARYDETAILSEEDetails = new Finacle_Import.DB().GetSalaryDetails((branchIds.EndsWith(",") ? branchIds.Remove(branchIds.Length - 1) : branchIds), (refNos.EndsWith(",") ? refNos.Remove(refNos.Length - 1) : refNos));

                // Flattens each line's ChapterVIADetails into one list carrying the line's
                // reference and branch, so the nested items can be joined to SALARYDETAILID.
                List<ImportChapterVIA> listVia = new List<ImportChapterVIA>();
                foreach (var iExpSal in SalaryDetailList)
                {
                    foreach (var chpItem in iExpSal.salaryDetails.ChapterVIADetails)
                    {
                        listVia.Add(new ImportChapterVIA()
                        {
                            ReferenceNo = iExpSal.employee.EmployeeRefNo,
                            BranchID = iExpSal.employee.BranchID,
                            SalarySectionID = chpItem.SalarySectionID,
                            GrossAmount = chpItem.GrossAmount,
                            QualifyingAmount = chpItem.QualifyingAmount,
                            DeductibleAmount = chpItem.DeductibleAmount
                        });
                    }
                }
                // Only items with GrossAmount above zero are stored. For SalarySectionID 3,
                // QualifyingAmount and DeductibleAmount are each capped at 150000: 180000 becomes
                // 150000, 120000 stays, and other sections keep their amounts. An item joins to
                // every salary detail row returned for its reference and branch.
                var ListExistReferatbl = (from existVIA in listVia.Where(item => item.GrossAmount > 0)
                                          join tbl in SALARYDETAILSEEDetails.AsEnumerable()
                                              on new { ReferenceNo = existVIA.ReferenceNo, BranchID = Convert.ToInt32(existVIA.BranchID) } equals new { ReferenceNo = tbl.Field<string>("REFERENCENO"), BranchID = tbl.Field<int>("BRANCHID") }
                                          select new
                                          {
                                              CHAPTERVIADETAILID = -1,
                                              SALARYDETAILID = tbl.Field<int>("SALARYDETAILID"),
                                              SALARYSECTIONID = existVIA.SalarySectionID,
                                              GROSSAMOUNT = existVIA.GrossAmount,
                                              QUALIFYINGAMOUNT = (existVIA.SalarySectionID == 3) ? existVIA.QualifyingAmount > 150000 ? 150000 : existVIA.QualifyingAmount : existVIA.QualifyingAmount,
                                              DEDUCTIBLEAMOUNT = (existVIA.SalarySectionID == 3) ? existVIA.DeductibleAmount > 150000 ? 150000 : existVIA.DeductibleAmount : existVIA.DeductibleAmount
                                          }).ToList();

                if (ListExistReferatbl.Count > 0)
                    breaks = !new Finacle_Import.DB().BulkInsert(ToNullDataTable(ListExistReferatbl), "CHAPTERVIADETAIL");

                ListExistReferatbl = null;
                listVia = null;

                if (breaks)
                    return breaks;


                // Section16Details are flattened the same way. Items with Amount zero or below are
                // dropped before joining to SALARYDETAILID.
                List<ImportSection16> listFif = new List<ImportSection16>();
                foreach (var iExpSal in SalaryDetailList)
                {
                    foreach (var chpItem in iExpSal.salaryDetails.Section16Details)
                    {
                        listFif.Add(new ImportSection16()
                        {
                            SalarySectionID = chpItem.SalarySectionID,
                            ReferenceNo = iExpSal.employee.EmployeeRefNo,
                            BranchID = iExpSal.employee.BranchID,
                            Amount = chpItem.Amount
                        });
                    }
                }
                var ListExistReferatblFif = (from existVIA in listFif.Where(item => item.Amount > 0)
                                             join tbl in SALARYDETAILSEEDetails.AsEnumerable()
                                                 on new { ReferenceNo = existVIA.ReferenceNo, BranchID = Convert.ToInt32(existVIA.BranchID) } equals new { ReferenceNo = tbl.Field<string>("REFERENCENO"), BranchID = tbl.Field<int>("BRANCHID") }

                                             select new
                                             {
                                                 SECTION16DETAILID = -1,
                                                 SALARYDETAILID = tbl.Field<int>("SALARYDETAILID"),
                                                 SALARYSECTIONID = existVIA.SalarySectionID,
                                                 AMOUNT = existVIA.Amount
                                             }).ToList();

                // SECTION16DETAIL is inserted and checked before the section 10 rows are built.
                if (ListExistReferatblFif.Count > 0)
                    breaks = !new Finacle_Import.DB().BulkInsert(ToNullDataTable(ListExistReferatblFif), "SECTION16DETAIL");
                if (breaks)
                    return breaks;


                // Section10Details follow the same pattern and also carry Remarks through to
                // SECTION10DETAIL.
                List<ImportSection10> listSection = new List<ImportSection10>();
                foreach (var iExpSal in SalaryDetailList)
                {
                    foreach (var chpItem in iExpSal.salaryDetails.Section10Details)
                    {
                        listSection.Add(new ImportSection10()
                        {
                            SalarySectionID = chpItem.SalarySectionID,
                            ReferenceNo = iExpSal.employee.EmployeeRefNo,
                            BranchID = iExpSal.employee.BranchID,
                            Amount = chpItem.Amount,
                            Remarks = chpItem.Remarks
                        });
                    }
                }
                var ListExistReferatblSection = (from existVIA in listSection.Where(item => item.Amount > 0)
                                                 join tbl in SALARYDETAILSEEDetails.AsEnumerable()
                                                     on new { ReferenceNo = existVIA.ReferenceNo, BranchID = Convert.ToInt32(existVIA.BranchID) } equals new { ReferenceNo = tbl.Field<string>("REFERENCENO"), BranchID = tbl.Field<int>("BRANCHID") }

                                                 select new
                                                 {
                                                     SECTION10DETAILID = -1,
                                                     SALARYDETAILID = tbl.Field<int>("SALARYDETAILID"),
                                                     SALARYSECTIONID = existVIA.SalarySectionID,
                                                     AMOUNT = existVIA.Amount,
                                                     REMARKS = existVIA.Remarks
                                                 }).ToList();

                if (ListExistReferatblSection.Count > 0)
                    breaks = !new Finacle_Import.DB().BulkInsert(ToNullDataTable(ListExistReferatblSection), "SECTION10DETAIL");

                listFif = null;
                ListExistReferatblFif = null;
                listSection = null;
                ListExistReferatblSection = null;
                SALARYDETAILSEEDetails = null;

                if (breaks)
                    return breaks;

                // Re-reads after the CHAPTERVIADETAIL insert so the new CHAPTERVIADETAILIDs exist.
                // The 80C rows attach to those ids, not to SALARYDETAILID.
                DataTable chapterVIADetails = new Finacle_Import.DB().GetchapterVIADetails((branchIds.EndsWith(",") ? branchIds.Remove(branchIds.Length - 1) : branchIds), (refNos.EndsWith(",") ? refNos.Remove(refNos.Length - 1) : refNos));


                // C80CDetails are flattened with the line's reference and branch.
                List<ImportCVIA80C> listC2 = new List<ImportCVIA80C>();
                foreach (var iExpSal in SalaryDetailList)
                {
                    foreach (var C80CItem in iExpSal.salaryDetails.C80CDetails)
                    {
                        listC2.Add(new ImportCVIA80C()
                        {
                            ReferenceNo = iExpSal.employee.EmployeeRefNo,
                            BranchID = iExpSal.employee.BranchID,
                            CVIA80CID = C80CItem.CVIA80CID,
                            GrossAmount = C80CItem.GrossAmount,
                            QualifyingAmount = C80CItem.QualifyingAmount,
                            DeductibleAmount = C80CItem.DeductibleAmount
                        });
                    }
                }

                // The join key is only reference and branch, so each 80C item with GrossAmount
                // above zero pairs with every row GetchapterVIADetails returns for that employee.
                // Amounts are copied without the 150000 cap applied to section 3 above.
                var ListExistReferatbl2 = (from existVIA in listC2.Where(item => item.GrossAmount > 0)
                                           join tbl in chapterVIADetails.AsEnumerable()
                                               on new { ReferenceNo = existVIA.ReferenceNo, BranchID = Convert.ToInt32(existVIA.BranchID) } equals new { ReferenceNo = tbl.Field<string>("REFERENCENO"), BranchID = tbl.Field<int>("BRANCHID") }

                                           select new
                                           {
                                               CVIA80CDETID = -1,
                                               CHAPTERVIADETAILID = tbl.Field<int>("CHAPTERVIADETAILID"),
                                               CVIA80CID = existVIA.CVIA80CID,
                                               GROSSAMOUNT = existVIA.GrossAmount,
                                               QUALIFYINGAMOUNT = existVIA.QualifyingAmount,
                                               MODIFIEDBY = GetNullableBool(null),
                                               DEDUCTIBLEAMOUNT = existVIA.DeductibleAmount
                                           }).ToList();

                if (ListExistReferatbl2.Count > 0)
                    breaks = !new Finacle_Import.DB().BulkInsert(ToNullDataTable(ListExistReferatbl2), "CVIA80CDET");

                ListExistReferatbl2 = null;
                listC2 = null;
                if (breaks)
                    return breaks;
                chapterVIADetails = null;
                branchIds = "";
                refNos = "";
                // UpdateTDSAmount runs last, after all inserts. Its result is not checked, so the
                // method returns false from here unless it throws.
                new Finacle_Import.DB().UpdateTDSAmount();
            }
            catch (Exception)
            {
                // Any exception, whether from a DB call, a Field<T> cast or a null member, becomes
                // a true failure flag. The exception itself is discarded.
                breaks = true;
            }
            return breaks;
        }
    }
}
