/*
 * Reports deductee-name conflicts among deduction rows that share a PAN within one branch. Rows
 * whose PAN is one of three placeholder values are dropped, the rest are sorted by PAN and branch,
 * and one pass compares each row's name with the first row of its PAN-and-branch run. Each
 * mismatch becomes an error entry; empty input gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Ionic.Zip;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SampleForBulkImport
{
	public partial class FinacleImport : Form
	{
		private List<ErrorList> ValidateDuplicatePAN(List<DeductionDetail> deductions)
		{
			List<ErrorList> errlist = new List<ErrorList>();
			if (deductions.Count > 0) {
				// Collects the placeholder-PAN rows so the next line can remove them, keeping them
				// from being grouped as one shared PAN.
				List<DeductionDetail> dtDuplicatePAN = deductions.Where(item => item.PAN == "PANNOTAVBL" || item.PAN == "PANAPPLIED" || item.PAN == "PANINVALID").OrderBy(item => item.PAN).ToList();
				// Sorting by PAN and branch puts equal PANs of a branch next to each other, so one
				// pass can compare each row with the first row of its run.
				dtDuplicatePAN = deductions.Except(dtDuplicatePAN).OrderBy(item => item.PAN).ThenBy(item => item.BranchID).ToList();
				// Needed because run tracking below starts from index 0; if every row had a
				// placeholder PAN, nothing is checked.
				if(dtDuplicatePAN.Count>0)
				{
					int RowNumber = Convert.ToInt32(dtDuplicatePAN[0].RowNo);
					string DeducteeName = dtDuplicatePAN[0].DeducteeName;
					string previousPAN = dtDuplicatePAN[0].PAN;
                    int BranchID = Convert.ToInt32(dtDuplicatePAN[0].BranchID);
					// Starting at 0 compares the first row with itself, which always matches and
					// adds nothing.
					for (int cntDP = 0; cntDP < dtDuplicatePAN.Count ; cntDP++)
                    {
                        if (previousPAN == dtDuplicatePAN[cntDP].PAN && BranchID == dtDuplicatePAN[cntDP].BranchID)
                        {
                            if (DeducteeName != dtDuplicatePAN[cntDP].DeducteeName)
                            {
                                errlist.Add(new ErrorList()
                                {
                                    RowNo = Convert.ToInt32(dtDuplicatePAN[cntDP].RowNo),
                                    ColName = "3",
                                    Description = String.Format(" Deductee Name Mismatch Found; For PAN : {0} in reference line {1}, Name given is '{2}'; In line {3} Name is given as '{4}'",
                                                                 previousPAN,
                                                                 RowNumber,
                                                                 DeducteeName,
                                                                 dtDuplicatePAN[cntDP].RowNo,
                                                                 dtDuplicatePAN[cntDP].DeducteeName)
                                });
                            }
                        }
                        else
                        {
                            // A new PAN or branch starts a new run, whose first row becomes the
                            // reference.
                            RowNumber = Convert.ToInt32(dtDuplicatePAN[cntDP].RowNo);
                            DeducteeName = dtDuplicatePAN[cntDP].DeducteeName;
                            previousPAN = dtDuplicatePAN[cntDP].PAN;
                            BranchID = Convert.ToInt32(dtDuplicatePAN[cntDP].BranchID);
                            
                        }
                    }
                    
				}
			}
			// Errors come in PAN-and-branch order, not input row order.
			return errlist;
			
		}
	}
}
