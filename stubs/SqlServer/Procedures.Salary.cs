// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// Procedures of the salary (Form 24) job and the PAN lists both salary jobs read.
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStub
{
    sealed partial class DataSession
    {
        static void RegisterSalary()
        {
            // @VALUE 1: employees (deductees with an EMPLOYEE row); 0: every deductee but 15G/H and interest customers.
            // @BRANCHID '' = all branches.
            Register("USP_TDS_GetAllEmployeeDetail", (s, a) =>
            {
                var ids = a.Set("@BRANCHID");
                var branches = s.Branches();
                var employees = s.EmployeeLinks();
                return Read("DEDUCTEEID:i, BRANCHID:i, BRANCHCODE:s, REFERENCENO:s, DEDUCTEENAME:s, PAN:s, PANREFERENCE:s, ADDRESS1:s, ADDRESS2:s, ADDRESS3:s, ADDRESS4:s, ADDRESS5:s, " +
                            "PINCODE:s, STATEID:i, EMPLOYMENTFROM:d, EMPLOYMENTTO:d, GENDER:i, ISSENIORCITIZEN:i",
                    s.Flagged(a.Bool("@VALUE"), "EMPLOYEE", "NONEMPLOYEE")
                        .Where(d => d["BRANCHID"] != null && branches.ContainsKey(d.I("BRANCHID").Value) && (ids.Count == 0 || ids.Contains(d.S("BRANCHID"))))
                        .Select(d =>
                        {
                            R e;
                            employees.TryGetValue(d.I("DEDUCTEEID").Value, out e);
                            return new[] { d["DEDUCTEEID"], d["BRANCHID"], Text(branches[d.I("BRANCHID").Value]["BRANCHCODE"]), Text(d["REFERENCENO"]), Text(d["DEDUCTEENAME"]),
                                Text(d["PAN"]), Text(d["PANREFERENCE"]), d["ADDRESS1"], d["ADDRESS2"], d["ADDRESS3"], d["ADDRESS4"], d["ADDRESS5"], d["PINCODE"], d["STATEID"],
                                e == null ? null : e["EMPLOYMENTFROM"], e == null ? null : e["EMPLOYMENTTO"], e == null ? null : e["GENDER"], e == null ? null : e["ISSENIORCITIZEN"] };
                        }));
            });

            Register("USP_TDS_GetEmployeeMaxPanReference", (s, a) =>
            {
                var deductees = s.All("DEDUCTEE").ToLookup(d => d.I("BRANCHID"));
                return Read("BRANCHID:i, PANREFERENCE:s", s.BranchesIn(a.Set("@BRANCHID"), true).Select(b => new object[] { b["BRANCHID"], MaxNoPan(deductees[b.I("BRANCHID")]) }));
            });

            Register("USP_TDS_GetMaxEmpSerailNo", (s, a) =>
                Read("BRANCHID:i, SERIALNO:i", s.EmployeeSerials(s.BranchesIn(a.Set("@BRANCHID"), true)).Select(x => new object[] { x.Key["BRANCHID"], x.Value })));

            Register("USP_TDS_GetMaxDeductionSerialNoBranchWise", (s, a) =>
            {
                int? quarter = a.Int("@QUARTER");
                var details = s.All("DEDUCTIONDETAIL").Where(d => d.I("QTR") == quarter).ToLookup(d => d.I("BRANCHID") ?? d.I("TAN"));
                return Read("BRANCHID:i, SERIALNO:i", s.BranchesIn(a.Set("@BRANCHID"), true).Select(b => new object[] { b["BRANCHID"], MaxInt(details[b.I("BRANCHID")], "DEDUCTIONSNO") }));
            });

            // The employee's deductee row (name, PAN, address, state, pin) and EMPLOYEE row (dates, gender, senior citizen).
            Register("USP_TDS_UpdateExistingEmployeeDetails", (s, a) =>
            {
                int n = 0;
                foreach (var d in s.All("DEDUCTEE").Where(d => d.I("DEDUCTEEID") == a.Int("@DEDUCTEEID") && d.I("BRANCHID") == a.Int("@BRANCHID")))
                {
                    n++;
                    s.Set(d, "DEDUCTEENAME", a.Raw("@NAME"));
                    s.Set(d, "PAN", a.Raw("@PAN"));
                    for (int i = 1; i <= 5; i++) s.Set(d, "ADDRESS" + i, a.Raw("@ADDRESS" + i));
                    s.Set(d, "PINCODE", a.Raw("@PINCODE"));
                    s.Set(d, "STATEID", a.Raw("@STATEID"));
                    foreach (var e in s.All("EMPLOYEE").Where(e => e.I("DEDUCTEEID") == d.I("DEDUCTEEID")))
                    {
                        s.Set(e, "EMPLOYMENTFROM", a.Raw("@EMPFROMDATE"));
                        s.Set(e, "EMPLOYMENTTO", a.Raw("@EMPTODATE"));
                        s.Set(e, "GENDER", a.Raw("@GENDER"));
                        s.Set(e, "ISSENIORCITIZEN", a.Raw("@SENIORCITIZEN"));
                    }
                }
                return Changed(n);
            });

            // Key "<BRANCHCODE>-<REFERENCENO>-<PAN>" (read as BRANCHID), value "<BRANCHCODE>-<PAN>".
            Register("USP_TDS_GETALLPANCBI", (s, a) =>
                Read("BRANCHID:s, PAN:s", s.EmployeePans().Select(x => new object[] { x[0] + "-" + x[1] + "-" + x[2], x[0] + "-" + x[2] })
                    .GroupBy(x => (string)x[0]).Select(g => g.First())));

            // Key "<BRANCHCODE>-<REFERENCENO>" (read as REFERENCENO), value the PAN.
            Register("USP_TDS_GETPANREFNOANDBRANCH", (s, a) =>
                Read("REFERENCENO:s, PAN:s", s.EmployeePans().Select(x => new object[] { x[0] + "-" + x[1], x[2] })));
        }

        // DEDUCTEEID -> its EMPLOYEE row.
        Dictionary<int, R> EmployeeLinks()
        {
            return All("EMPLOYEE").Where(e => e["DEDUCTEEID"] != null).GroupBy(e => e.I("DEDUCTEEID").Value).ToDictionary(g => g.Key, g => g.First());
        }

        // Branch -> its highest EMPLOYEE serial (0 if none).
        List<KeyValuePair<R, int>> EmployeeSerials(IEnumerable<R> branches)
        {
            var branchOf = All("DEDUCTEE").ToDictionary(d => d.I("DEDUCTEEID").Value, d => d.I("BRANCHID"));
            var serials = All("EMPLOYEE").Where(e => e.I("DEDUCTEEID") != null && branchOf.ContainsKey(e.I("DEDUCTEEID").Value))
                .ToLookup(e => branchOf[e.I("DEDUCTEEID").Value]);
            return branches.Select(b => new KeyValuePair<R, int>(b, MaxInt(serials[b.I("BRANCHID")], "SERIALNO"))).ToList();
        }

        // Trimmed upper-case (branch code, reference, PAN) of each employee with a PAN.
        List<string[]> EmployeePans()
        {
            var branches = Branches();
            var employees = Linked("EMPLOYEE");
            return All("DEDUCTEE").Where(d => employees.Contains(d.I("DEDUCTEEID").Value) && Key(d.S("PAN")) != "" && d["BRANCHID"] != null && branches.ContainsKey(d.I("BRANCHID").Value))
                .Select(d => new[] { Key(branches[d.I("BRANCHID").Value].S("BRANCHCODE")), Key(d.S("REFERENCENO")), Key(d.S("PAN")) }).ToList();
        }
    }
}
