// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// Procedures of the interest jobs (deductees keyed by branch code, name and PAN).
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStub
{
    sealed partial class DataSession
    {
        static void RegisterInterest()
        {
            Register("USP_TDS_GETAllPanReferenceBasedOnBranch", (s, a) =>
            {
                var deductees = s.All("DEDUCTEE").ToLookup(d => d.I("BRANCHID"));
                return Read("BRANCHCODE:s, PanReference:s", s.BranchesIn(a.Set("@BRANCHCODES"), false)
                    .Select(b => new object[] { b["BRANCHCODE"], MaxNoPan(deductees[b.I("BRANCHID")]) }));
            });

            // @ISDEDUCTEE 1: customers with a NONEMPLOYEE row; 0: every deductee but employees (includes new, unlinked rows).
            Register("USP_TDS_GetAllDeducteeBasedOnPanAndBranch", (s, a) =>
            {
                var branches = s.BranchesIn(a.Set("@BRANCHCODES"), false).ToDictionary(b => b.I("BRANCHID").Value);
                var pans = a.Set("@PANSTRING");
                return Read("BRANCHCODE:s, DEDUCTEENAME:s, PAN:s, DEDUCTEEID:i", s.Flagged(a.Bool("@ISDEDUCTEE"), "NONEMPLOYEE", "EMPLOYEE")
                    .Where(d => d.I("BRANCHID") != null && branches.ContainsKey(d.I("BRANCHID").Value) && pans.Contains(Key(d.S("PAN"))))
                    .Select(d => new[] { branches[d.I("BRANCHID").Value]["BRANCHCODE"], Text(d["DEDUCTEENAME"]), Text(d["PAN"]), d["DEDUCTEEID"] }));
            });

            // The branch's last NONEMPLOYEE serial (new ones continue at +1).
            Register("USP_TDS_GetAllSerailNoBasedOnPanAndBranch", (s, a) =>
                Read("BRANCHCODE:s, SERIALNO:i", s.NonEmployeeSerials(s.BranchesIn(a.Set("@BRANCHCODES"), false))));

            // The last DEDUCTIONDETAIL serial per branch and form for the quarter; the form comes from the section.
            Register("USP_TDS_GetAllDeductionSerialNo", (s, a) =>
            {
                int? quarter = a.Int("@QUARTER");
                var forms = a.Set("@FORMID");
                var formOfSection = s.All("TAXSECTION").Where(t => t["SECTIONID"] != null)
                    .GroupBy(t => t.I("SECTIONID").Value).ToDictionary(g => g.Key, g => g.First().I("FORMID"));
                var details = s.All("DEDUCTIONDETAIL").Where(d => d.I("QTR") == quarter).ToList();
                var rows = new List<object[]>();
                foreach (var b in s.BranchesIn(a.Set("@BRANCHCODES"), false))
                    foreach (var form in forms.Select(f => int.Parse(f)).Distinct())
                    {
                        int max = MaxInt(details.Where(d => (d.I("BRANCHID") ?? d.I("TAN")) == b.I("BRANCHID")
                            && d.I("SECTIONCODE") != null && formOfSection.ContainsKey(d.I("SECTIONCODE").Value)
                            && formOfSection[d.I("SECTIONCODE").Value] == form), "DEDUCTIONSNO");
                        rows.Add(new object[] { b["BRANCHCODE"], form, max });
                    }
                return Read("BRANCHCODE:s, FORMID:i, SERIALNO:i", rows);
            });
        }

        // One row per branch: BRANCHCODE, the highest NONEMPLOYEE serial of its deductees (0 if none).
        IEnumerable<object[]> NonEmployeeSerials(IEnumerable<R> branches)
        {
            var branchOf = All("DEDUCTEE").ToDictionary(d => d.I("DEDUCTEEID").Value, d => d.I("BRANCHID"));
            var serials = All("NONEMPLOYEE").Where(n => n.I("DEDUCTEEID") != null && branchOf.ContainsKey(n.I("DEDUCTEEID").Value))
                .ToLookup(n => branchOf[n.I("DEDUCTEEID").Value]);
            return branches.Select(b => new object[] { b["BRANCHCODE"], MaxInt(serials[b.I("BRANCHID")], "SERIALNO") }).ToList();
        }
    }
}
