// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// Procedures of the annual salary detail job.
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStub
{
    sealed partial class DataSession
    {
        static void RegisterSalaryDetail()
        {
            // Removes the employees' SALARYDETAIL rows and their child rows.
            Register("USP_TDS_SalaryDetailBulkDeleteBasedOnBranch", (s, a) =>
            {
                var ids = s.SalaryDetailsOf(a.Set("@BRANCHID"), a.Set("@REFERENCENO")).Select(x => x.Key.I("SALARYDETAILID").Value).ToList();
                var chapters = new HashSet<int>(s.All("CHAPTERVIADETAIL").Where(c => ids.Contains(c.I("SALARYDETAILID") ?? 0)).Select(c => c.I("CHAPTERVIADETAILID").Value));
                var t = s.db.Table("CVIA80CDET");
                long n = s.Delete(t, r => chapters.Contains((int?)r[t.Ordinal("CHAPTERVIADETAILID")] ?? 0));
                foreach (var name in new[] { "CHAPTERVIADETAIL", "SECTION16DETAIL", "SECTION10DETAIL", "SALARYDETAIL" })
                {
                    t = s.db.Table(name);
                    int ord = t.Ordinal("SALARYDETAILID");
                    n += s.Delete(t, r => ids.Contains((int?)r[ord] ?? 0));
                }
                return Changed(n);
            });

            Register("USP_TDS_GetAllEmployeeBasedOnBranchAndPan", (s, a) =>
                Read("BRANCHID:i, PAN:s, DEDUCTEEID:i", s.EmployeesByPan(a.Set("@BRANCHID"), a.Set("@PAN")).Select(d => new[] { d["BRANCHID"], Text(d["PAN"]), d["DEDUCTEEID"] })));

            Register("USP_TDS_GetEmployeesBasedOnPanAndBranch", (s, a) =>
                Read("DEDUCTEEID:i, REFERENCENO:s", s.EmployeesByPan(a.Set("@BRANCHID"), a.Set("@PAN")).Select(d => new[] { d["DEDUCTEEID"], Text(d["REFERENCENO"]) })));

            Register("USP_TDS_UpdateEmployeeRefDetail", (s, a) =>
            {
                var rows = s.All("DEDUCTEE").Where(d => d.I("DEDUCTEEID") == a.Int("@DEDUCTEEID")).ToList();
                foreach (var d in rows) s.Set(d, "REFERENCENO", a.Raw("@REFERENCENO"));
                return Changed(rows.Count);
            });

            // @ISDEDUCTEE 1: employees; 0: new and existing employees (every deductee but 15G/H and interest customers).
            Register("USP_TDS_GetAllEmployeeBasedOnBranch", (s, a) =>
            {
                var branches = s.BranchesIn(a.Set("@BRANCHID"), true).ToDictionary(b => b.I("BRANCHID").Value);
                var refs = a.Set("@REFERENCENO");
                return Read("DEDUCTEEID:i, BRANCHID:i, BRANCHCODE:s, REFERENCENO:s, PANREFERENCE:s", s.Flagged(a.Bool("@ISDEDUCTEE"), "EMPLOYEE", "NONEMPLOYEE")
                    .Where(d => branches.ContainsKey(d.I("BRANCHID") ?? 0) && refs.Contains(Key(d.S("REFERENCENO"))))
                    .Select(d => new[] { d["DEDUCTEEID"], d["BRANCHID"], Text(branches[d.I("BRANCHID").Value]["BRANCHCODE"]), Text(d["REFERENCENO"]), Text(d["PANREFERENCE"]) }));
            });

            Register("USP_TDS_GetEmployeeBasedOnReferenceAndBranch", (s, a) =>
            {
                var ids = a.Set("@BRANCHID");
                var refs = a.Set("@REFERENCENOS");
                var employees = s.EmployeeLinks();
                return Read("DEDUCTEEID:i, EMPLOYMENTFROM:d, EMPLOYMENTTO:d, ISSENIORCITIZEN:i, GENDER:i, NAME:s, PAN:s, PANREFERENCE:s, ADDRESS1:s, ADDRESS2:s, ADDRESS3:s, " +
                            "ADDRESS4:s, ADDRESS5:s, STATEID:i, PINCODE:s, PHONENO:s, EMAILADDRESS:s",
                    s.All("DEDUCTEE").Where(d => employees.ContainsKey(d.I("DEDUCTEEID").Value) && ids.Contains(d.S("BRANCHID") ?? "") && refs.Contains(Key(d.S("REFERENCENO"))))
                        .Select(d =>
                        {
                            var e = employees[d.I("DEDUCTEEID").Value];
                            return new[] { d["DEDUCTEEID"], e["EMPLOYMENTFROM"], e["EMPLOYMENTTO"], e["ISSENIORCITIZEN"], e["GENDER"], d["DEDUCTEENAME"], d["PAN"], d["PANREFERENCE"],
                                d["ADDRESS1"], d["ADDRESS2"], d["ADDRESS3"], d["ADDRESS4"], d["ADDRESS5"], d["STATEID"], d["PINCODE"], d["PHONENO"], d["EMAILADDRESS"] };
                        }));
            });

            Register("USP_TDS_UpdateImportEmployeeDetail", (s, a) =>
            {
                var rows = s.All("DEDUCTEE").Where(d => d.I("DEDUCTEEID") == a.Int("@DEDUCTEEID")).ToList();
                foreach (var d in rows)
                {
                    s.Set(d, "DEDUCTEENAME", a.Raw("@NAME"));
                    s.Set(d, "PAN", a.Raw("@PAN"));
                    s.Set(d, "PANREFERENCE", a.Raw("@PANREFERENCE"));
                    for (int i = 1; i <= 5; i++) s.Set(d, "ADDRESS" + i, a.Raw("@ADDRESS" + i));
                    s.Set(d, "STATEID", a.Raw("@STATEID"));
                    s.Set(d, "PINCODE", a.Raw("@PINCODE"));
                    s.Set(d, "PHONENO", a.Raw("@PHONENO"));
                    s.Set(d, "EMAILADDRESS", a.Raw("@EMAILADDRESS"));
                    foreach (var e in s.All("EMPLOYEE").Where(e => e.I("DEDUCTEEID") == d.I("DEDUCTEEID")))
                    {
                        s.Set(e, "EMPLOYMENTFROM", a.Raw("@EMPFROMDATE"));
                        s.Set(e, "EMPLOYMENTTO", a.Raw("@EMPTODATE"));
                        s.Set(e, "GENDER", a.Raw("@GENDER"));
                        s.Set(e, "ISSENIORCITIZEN", a.Raw("@ISSENIORCITIZEN"));
                    }
                }
                return Changed(rows.Count);
            });

            Register("USP_TDS_GetEmpMaxSrNoBasedOnBranchID", (s, a) =>
                Read("BRANCHCODE:s, SERIALNO:i", s.EmployeeSerials(s.BranchesIn(a.Set("@BRANCHID"), true)).Select(x => new object[] { Text(x.Key["BRANCHCODE"]), x.Value })));

            // @BRANCHCODES holds branch ids here.
            Register("USP_TDS_GetSalaryDetailsBasedOnReferenceAndBranch", (s, a) =>
                Read("SALARYDETAILID:i, BRANCHID:i, REFERENCENO:s", s.SalaryDetailsOf(a.Set("@BRANCHCODES"), a.Set("@REFERENCENOS"))
                    .Select(x => new[] { x.Key["SALARYDETAILID"], x.Key["BRANCHID"], Text(x.Value["REFERENCENO"]) })));

            // The 80C rows of those employees' Chapter VI-A details (the 80C items attach to them).
            Register("USP_TDS_GETCHAPTERVIABASEDONREFERENCEANDBRANCH", (s, a) =>
            {
                var salary = s.SalaryDetailsOf(a.Set("@BRANCHCODES"), a.Set("@REFERENCENOS")).ToDictionary(x => x.Key.I("SALARYDETAILID").Value);
                var section80C = new HashSet<int?>(s.All("SALARYSECTION").Where(r => Key(r.S("SECTIONNAME")) == "80C").Select(r => r.I("SALARYSECTIONID")));
                return Read("CHAPTERVIADETAILID:i, BRANCHID:i, REFERENCENO:s", s.All("CHAPTERVIADETAIL")
                    .Where(c => salary.ContainsKey(c.I("SALARYDETAILID") ?? 0) && section80C.Contains(c.I("SALARYSECTIONID")))
                    .Select(c =>
                    {
                        var x = salary[c.I("SALARYDETAILID").Value];
                        return new[] { c["CHAPTERVIADETAILID"], x.Key["BRANCHID"], Text(x.Value["REFERENCENO"]) };
                    }));
            });

            Register("USP_TDS_UPDATETDSAMOUNT", (s, a) =>
            {
                s.Log("USP_TDS_UPDATETDSAMOUNT", s.db.Table("SALARYDETAIL").Rows.Count + " salary detail rows", null, s.db.Name);
                return Changed(1);
            });
        }

        // SALARYDETAIL rows (with their deductee) of the given branch ids and references.
        List<KeyValuePair<R, R>> SalaryDetailsOf(HashSet<string> branchIds, HashSet<string> refs)
        {
            var deductees = All("DEDUCTEE").Where(d => refs.Contains(Key(d.S("REFERENCENO")))).ToDictionary(d => d.I("DEDUCTEEID").Value);
            return All("SALARYDETAIL").Where(sd => branchIds.Contains(sd.S("BRANCHID") ?? "") && deductees.ContainsKey(sd.I("DEDUCTEEID") ?? 0))
                .Select(sd => new KeyValuePair<R, R>(sd, deductees[sd.I("DEDUCTEEID").Value])).ToList();
        }

        IEnumerable<R> EmployeesByPan(HashSet<string> branchIds, HashSet<string> pans)
        {
            var employees = Linked("EMPLOYEE");
            return All("DEDUCTEE").Where(d => employees.Contains(d.I("DEDUCTEEID").Value) && branchIds.Contains(d.S("BRANCHID") ?? "") && pans.Contains(Key(d.S("PAN")))).ToList();
        }
    }
}
