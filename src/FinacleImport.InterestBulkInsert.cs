/*
 * Loads raw fixed-width interest lines into three tables in turn: deductees not yet on file go to
 * DEDUCTEE, their links go to NONEMPLOYEE, and one deduction per line goes to DEDUCTIONDETAIL.
 * Branch code, name and PAN are cut from each line at offsets held in class fields. When ABConcept
 * is set, a branch that is not a zonal office is replaced by its parent branch. Each stage
 * re-reads the database so it can join on ids and serial numbers written by the stage before, and
 * a stage runs only while the previous bulk insert reported success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Relyon.Framework;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using Relyon.TDS.DBFunctions;
using Relyon.TDS.SqlProcess.ProcessFunctions;
using Relyon.TDS.BusinessObjects;
using Relyon.TDS.SQLParseData;
using Finacle_Import;

namespace SampleForBulkImport
{
    public partial class FinacleImport : Form
    {
        /// <summary>
        /// Returns true when every stage that had rows inserted them successfully. With no non-null
        /// rows no table gets rows, so the result stays true unless a database call throws.
        /// </summary>
        private bool Import(string[] Rows)
        {
            serialNo = 0;
            dedserialNo = 0;
            bool result = true;
           
           // This lookup and the section list are only consumed by GetDeductionEntry in the last
           // stage. They are built before the try, so an exception here reaches the caller instead
           // of the message box below.
           var bankCountryCodes = new DB().GetAllBankCountryCode();          
           
           var sectionListToUpdate = new DB().GetTaxSections();
           // Keeps sections whose form type is not ThirtyNine and whose id is not 15. Ids 23 and
           // 24 take the names "194IA" and "194IB", and every other section keeps its stored name.
           var sectionList = sectionListToUpdate.Where(tax => tax.FormType != FormType.ThirtyNine && tax.SectionId != 15)
                                .Select(tax => new { SectionId = tax.SectionId, SectionName = tax.SectionId == 23 ? "194IA"
                                    : tax.SectionId == 24 ? "194IB"
                                : tax.SectionName, FormType = (int)tax.FormType }).ToList();
           
            try
            {
                List<Branch> NoSalBranches = new List<Branch>();
                DataTable dt = null; DataTable deducteeinNonEmp = null;

                //Getting Distinct Branch Code, Deductee Name and PAN from RAWFILE in the order of Branch Code.
                var rawFileBranchCodes = Rows.Where(lines => lines != null)
                    .Select(lines => new { BranchCode = ABConcept ? !brancheswithParent[brancheswithParent.FindIndex(c => c.BranchCode == Convert.ToInt32(lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()))].IsZonalOffice ? brancheswithParent[brancheswithParent.FindIndex(a => a.BranchCode == Convert.ToInt32(lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()))].ParentBranchCode : lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim() : lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()})
                    .Distinct().ToList();

                // Builds a comma list for the database queries, e.g. codes 101 and 205 give
                // ",101,205" here.
                string AllBranches = "";

                foreach (var BCode in rawFileBranchCodes)
                {
                    AllBranches += "," + BCode.BranchCode;
                }

                // Drops the leading comma, so ",101,205" becomes "101,205". With no codes IndexOf
                // returns -1, the start index becomes 0, and the string stays empty.
                AllBranches = AllBranches.Substring(AllBranches.IndexOf(',') + 1);

                // In this and the other queries, ABConcept parses the line's code as an int and
                // finds it in brancheswithParent; a non-zonal match yields ParentBranchCode. A
                // code missing from that list makes FindIndex return -1, the indexer throws, and
                // the catch below returns false. A "NOPAN" PAN is stored as "PANNOTAVBL". Distinct
                // and the later Except depend on how Import1 compares.
                var rawfileList = Rows.Where(lines => lines != null)
                   .Select(lines => new Import1
                   {
                       BranchCode = ABConcept ? !brancheswithParent[brancheswithParent.FindIndex(c => c.BranchCode == Convert.ToInt32(lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()))].IsZonalOffice ? brancheswithParent[brancheswithParent.FindIndex(a => a.BranchCode == Convert.ToInt32(lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()))].ParentBranchCode : lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim() : lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim(),
                       DeducteeName = lines.Substring(nameField.StartIndex, nameField.Length).ToUpper().Trim(),
                       PAN = lines.Substring(panField.StartIndex, panField.Length).ToUpper().Trim() == "NOPAN" ? "PANNOTAVBL" : lines.Substring(panField.StartIndex, panField.Length).ToUpper().Trim()
                   }).Distinct().ToList();

                //Serial No based on PAN and Deductee Name(Unique records) in an incremental order.
                int Sno = 0;

                // Sno is incremented inside the lambda, and ToList runs it at once, so each
                // non-null line gets 1, 2, 3… in file order.
                var rawDeductees = Rows.Where(lines => lines != null)
                   .Select(lines => new
                   {
                       lines,
                       BranchCode = ABConcept ? !brancheswithParent[brancheswithParent.FindIndex(c => c.BranchCode == Convert.ToInt32(lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()))].IsZonalOffice ? brancheswithParent[brancheswithParent.FindIndex(a => a.BranchCode == Convert.ToInt32(lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()))].ParentBranchCode : lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim() : lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()
                   })
                   .Select(raw => GetDeducteeRecord(raw.lines, raw.BranchCode, ++Sno))
                   .Distinct().ToList();

                var latestRecords = rawDeductees.GroupBy(c => new { c.BranchCode, c.DeducteeName, c.PAN })
                   .Select(g => new { g, Sno = g.Max(xc => xc.Sno) })
                   .Select(c => new { c.g.Key.PAN, c.g.Key.DeducteeName, c.Sno });

                // Joining back on Sno keeps the full record, including address and state, of that
                // last line only.
                var uniqueDeductees = (from s in rawDeductees
                                       join k in latestRecords.AsEnumerable() on new { s.Sno } equals new { k.Sno }
                                       select new
                                       {
                                           DeducteeName = s.DeducteeName.ToUpper().Trim(),
                                           PAN = s.PAN.ToUpper().Trim(),
                                           s.BranchCode,
                                           s.Address1,
                                           s.Address2,
                                           s.Address3,
                                           s.Address4,
                                           s.State,
                                           s.code,
                                           s.PinCode,
                                           s.BranchID
                                       }).ToList();

                // Rows per branch carrying the PanReference used below for placeholder PANs.
                var panReferences = new DB().GetAllBranchesPanreferncesBasedOnBranch(AllBranches);

                // Despite its name, this collects the distinct PAN values, with the same NOPAN
                // mapping, for the PAN filter of the deductee queries.
                var formList = Rows.Where(lines => lines != null)
                   .Select(lines => new
                   {
                       PanName = lines.Substring(panField.StartIndex, panField.Length).ToUpper().Trim() == "NOPAN" ? "PANNOTAVBL" : lines.Substring(panField.StartIndex, panField.Length).ToUpper().Trim()
                   }).Distinct().ToList();

                string AllForms = "";

                foreach (var Forms in formList)
                {
                    AllForms += "," + Forms.PanName;
                }

                // Same leading-comma trim as for the branch list.
                AllForms = AllForms.Substring(AllForms.IndexOf(',') + 1);
                formList = null;

                // Deductees already stored for these branches and PANs. The true flag is also used
                // for the reload in the last stage.
                dt = new DB().GetAllDeducteeBasedOnPanAndBranch(AllBranches, AllForms, true);
                var dbFileList = dt.AsEnumerable().Select(deductee => new Import1
                {
                    BranchCode = deductee.Field<string>("BranchCode"),
                    DeducteeName = deductee.Field<string>("DEDUCTEENAME").ToUpper().Trim(),
                    PAN = deductee.Field<string>("PAN").ToUpper().Trim()
                }).ToList();

                // Raw-file deductees whose branch, name and PAN have no stored match, i.e. the
                // ones to create.
                var excepts = rawfileList.Except(dbFileList).Distinct().OrderBy(item => item.BranchCode);

                //Insert non existing deductee records into deductee table
                var newDeductees = uniqueDeductees.AsEnumerable().Join(excepts, deductee => new { deductee.BranchCode, deductee.DeducteeName, deductee.PAN }, nonexist => new { nonexist.BranchCode, nonexist.DeducteeName, nonexist.PAN },
                   (deductee, nonexist) => new { deductee, nonexist });

                // The inner join on branch code drops new deductees whose branch has no
                // PAN-reference row. For PANNOTAVBL, PANAPPLIED and PANINVALID a reference comes
                // from GetPanRefernce; other PANs get an empty one. Address lines are cut to 25
                // characters before trimming.
                var before = (from c in newDeductees
                              join pref in panReferences.AsEnumerable() on (c.deductee.BranchCode) equals (pref.Field<string>("BRANCHCODE"))
                              select new
                              {
                                  Sno = -1,
                                  id = c.deductee.BranchID,
                                  Rec_Typ = 0,              // Type of Deductee (Default Value)
                                  DEDUCTEENAME = c.deductee.DeducteeName,
                                  PAN = c.deductee.PAN,
                                  PanRefernce = (c.deductee.PAN == "PANNOTAVBL" ||
                                                c.deductee.PAN == "PANAPPLIED" ||
                                                c.deductee.PAN == "PANINVALID") ? GetPanRefernce(pref.Field<string>("PanReference"), Relyon.Framework.Common.ConvertToInt(pref.Field<string>("BRANCHCODE"))) : string.Empty,
                                  ADD1 = (c.deductee.Address1.Length > 25) ? c.deductee.Address1.Substring(0, 25).Trim() : c.deductee.Address1.Trim(),
                                  ADD2 = (c.deductee.Address2.Length > 25) ? c.deductee.Address2.Substring(0, 25).Trim() : c.deductee.Address2.Trim(),
                                  ADD3 = (c.deductee.Address3.Length > 25) ? c.deductee.Address3.Substring(0, 25).Trim() : c.deductee.Address3.Trim(),
                                  ADD4 = (c.deductee.Address4.Length > 25) ? c.deductee.Address4.Substring(0, 25).Trim() : c.deductee.Address4.Trim(),
                                  ADD5 = string.Empty,
                                  STATE = c.deductee.State,
                                  PIN = c.deductee.PinCode,
                                  EMAIL = "",
                                  MOBILE = string.Empty,
                                  REMARKS = string.Empty,
                                  FLXZ01 = 0,
                                  FLXV01 = ""
                              }).Distinct().ToList();

                DataTable onlyDeducted = GetTableFromList(before.ToList());

                // An empty table skips the insert, and result stays true.
                if (onlyDeducted.Rows.Count > 0)
                {
                    // Each bulk insert in this method is preceded by AlterDataBaseLog(true).
                    new DB().AlterDataBaseLog(true);
                    if (new DB().BulkInsert(onlyDeducted, "DEDUCTEE"))
                        result = true;
                    else
                        result = false;
                    // Resets these class fields to zero after the insert so the next stage starts
                    // from zero.
                    spanReference = 0; sPanBranchCode = 0; onlyDeducted = null;
                }

                if (result)
                {
                    // One entry per branch with a zero serial. An empty AllBranches splits into a
                    // single empty code.
                    foreach (string branch in AllBranches.Split(','))
                    {
                        NoSalBranches.Add(new Branch { BranchCode = branch, SerialNo = 0 });
                    }

                    // Re-read with the false flag after the insert, so the new deductees can be
                    // found with their DEDUCTEEID.
                    deducteeinNonEmp = new DB().GetAllDeducteeBasedOnPanAndBranch(AllBranches, AllForms, false);
                    DataTable branchSerialNos = new DB().GetAllSerailNoBasedOnPanAndBranch(AllBranches, AllForms);
                    // Reset before the join below calls GetSNo.
                    sNoBranchCode = "0";

                    // Left join, so a branch with no stored serial gets 0. Stored 101→12 and
                    // nothing for 205 give {101,12} and {205,0}.
                    var branchSnos = (from r in NoSalBranches
                                      join ui in branchSerialNos.AsEnumerable()
                                      on new { r.BranchCode } equals new { BranchCode = ui.Field<string>("BRANCHCODE") } into g
                                      from ur in g.DefaultIfEmpty()
                                      select new { r.BranchCode, SerialNo = ur == null ? 0 : ur.Field<int>("SERIALNO") }).ToList();

                    // Matches each new deductee to its stored row by branch, name and PAN to get
                    // DEDUCTEEID. It then matches its branch serial, using the branch code from
                    // the except list.
                    var allDeductees = (from c in newDeductees
                                        join dt1 in deducteeinNonEmp.AsEnumerable()
                                        on new { c.deductee.BranchCode, c.deductee.DeducteeName, c.deductee.PAN } equals
                                        new { BranchCode = dt1.Field<string>("BRANCHCODE"), DeducteeName = dt1.Field<string>("DEDUCTEENAME").Trim().ToUpper(), PAN = dt1.Field<string>("PAN").Trim().ToUpper() }
                                        join dts in branchSnos
                                        on new { BranchCode = c.nonexist.BranchCode.Trim() } equals new { BranchCode = dts.BranchCode.Trim() }
                                        select new
                                        {
                                            // GetSNo receives the branch's stored serial and
                                            // branch code for each row.
                                            Sno = GetSNo(dts.SerialNo, dts.BranchCode),
                                            NoSalFlag = 1,
                                            id = dt1.Field<int>("DEDUCTEEID"),
                                            Rec_Typ = c.deductee.code,
                                            DEDUCTIONFLAG = 1,
                                            PANCHECKFLAG = 1,
                                            InputMedia = 0
                                        }).ToList();

                    DataTable nonEmployees = GetTableFromList(allDeductees.ToList());
                    if (nonEmployees.Rows.Count > 0)
                    {
                        new DB().AlterDataBaseLog(true);
                        if (new DB().BulkInsert(nonEmployees, "NONEMPLOYEE"))
                            result = true;
                        else
                            result = false;

                        // Same reset as after the deductee insert.
                        spanReference = 0; sPanBranchCode = 0; nonEmployees = null;
                    }
                }

                // Runs only if both earlier stages succeeded or had nothing to insert.
                if (result)
                {
                    // One entry per non-null line, sorted by BranchID and then FormID before the
                    // joins below.
                    var deductions = Rows.Where(lines => lines != null)
                       .Select(lines => new
                       {
                           lines,
                           BranchCode = ABConcept ? !brancheswithParent[brancheswithParent.FindIndex(c => c.BranchCode == Convert.ToInt32(lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()))].IsZonalOffice ? brancheswithParent[brancheswithParent.FindIndex(a => a.BranchCode == Convert.ToInt32(lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()))].ParentBranchCode : lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim() : lines.Substring(branchCodeField.StartIndex, branchCodeField.Length).Trim()
                       })
                       .Select(raw => GetDeductionEntry(raw.lines, raw.BranchCode, sectionList, bankCountryCodes))
                       .ToList()
                       .OrderBy(len => len.BranchID).ThenBy(len => len.FormID);

                    // The quarter of month selects the existing deduction serials and is passed to
                    // each detail row.
                    int quarter = (int)FindQuarter(month);
                    // The "2,3" filter matches the two form ids paired with each branch below.
                    DataTable branchDeductionSnos = new DB().GetAllBranchesDeductionSnos(quarter, AllBranches, "2,3");
                    // Reloaded with the true flag, after the inserts above, so it includes
                    // deductees created by this run as well as older ones.
                    deducteeinNonEmp = new DB().GetAllDeducteeBasedOnPanAndBranch(AllBranches, AllForms, true);
                    // Both lists are not used after this point.
                    AllBranches = null;
                    AllForms = null;

                    NoSalBranches = new List<Branch>();
                    foreach (var BCode in rawFileBranchCodes)
                    {
                        // Two entries per raw branch code, so branches 101 and 205 give four
                        // branch/form pairs.
                        for (int formId = 2; formId <= 3; formId++)
                        {
                            NoSalBranches.Add(new Branch { BranchCode = BCode.BranchCode, FormID = formId, SerialNo = 0 });
                        }
                    }

                    // Same left-join pattern as the branch serials, now keyed by branch and form;
                    // a missing pair gets serial 0.
                    var formSnos = (from r in NoSalBranches
                                    join ui in branchDeductionSnos.AsEnumerable()
                                    on new { r.BranchCode, r.FormID } equals new { BranchCode = ui.Field<string>("BRANCHCODE"), FormID = ui.Field<int>("FORMID") } into g
                                    from ur in g.DefaultIfEmpty()
                                    select new { r.BranchCode, r.FormID, SerialNo = ur == null ? 0 : ur.Field<int>("SERIALNO") }).ToList();

                    // British culture, passed to GetDeductionDetail with each row.
                    var provider = new CultureInfo("en-GB", true);
                    // Reset before GetDeductionDetail runs in the query below.
                    dedsNoBranchCode = "0";

                    // Lines with no matching stored deductee, or with a FormID other than 2 or 3,
                    // find no join partner and produce no detail row. The final orderby groups the
                    // rows by FormID.
                    var deductionDetails = (from ded in deductions
                                            join dt1 in deducteeinNonEmp.AsEnumerable()
                                            on new { ded.BranchCode, DeducteeName = ded.DeducteeName.Trim().ToUpper(), PAN = ded.PAN.Trim().ToUpper() } equals
                                            new { BranchCode = dt1.Field<string>("BranchCode"), DeducteeName = dt1.Field<string>("DEDUCTEENAME").Trim().ToUpper(), PAN = dt1.Field<string>("PAN").Trim().ToUpper() }
                                            join alls in formSnos.AsEnumerable()
                                            on new { ded.BranchCode, ded.FormID } equals new { alls.BranchCode, alls.FormID }
                                            orderby ded.FormID
                                            select GetDeductionDetail(ded, dt1, alls, quarter, provider)).ToList();

                    // This table is built by ToNullDataTable, while the two earlier tables come
                    // from GetTableFromList.
                    DataTable deductionDetail = ToNullDataTable(deductionDetails.ToList());
                    if (deductionDetail.Rows.Count > 0)
                    {
                        new DB().AlterDataBaseLog(true);
                        if (new DB().BulkInsert(deductionDetail, "DEDUCTIONDETAIL"))
                            result = true;
                        else
                            result = false;

                        spanReference = 0; sPanBranchCode = 0; deductionDetail = null;
                    }
                }
            }
            catch (Exception e) { MessageBox.Show(e.ToString()); result = false; }

            // After a failure, later stages are not run, and rows inserted by earlier stages are
            // not removed here.
            return result;
        }
    }
}
