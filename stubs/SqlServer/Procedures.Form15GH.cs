// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// Procedures of the Form 15G/15H jobs (customers keyed by branch code and reference number).
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStub
{
    sealed partial class DataSession
    {
        static void RegisterForm15GH()
        {
            // @ISDEDUCTEE 1: customers with a NONEMPLOYEE row; 0: every deductee but employees (includes new, unlinked rows).
            Register("USP_TDS_GetDeducteeIDBasedonReferenceAndBranch", (s, a) =>
            {
                var branches = s.BranchesIn(a.Set("@BRANCHCODES"), false).ToDictionary(b => b.I("BRANCHID").Value);
                var refs = a.Set("@REFERENCENO");
                return Read("BRANCHCODE:s, REFERENCENO:s, DEDUCTEEID:i", s.Flagged(a.Bool("@ISDEDUCTEE"), "NONEMPLOYEE", "EMPLOYEE")
                    .Where(d => branches.ContainsKey(d.I("BRANCHID") ?? 0) && refs.Contains(Key(d.S("REFERENCENO"))))
                    .Select(d => new[] { Text(branches[d.I("BRANCHID").Value]["BRANCHCODE"]), Text(d["REFERENCENO"]), d["DEDUCTEEID"] }));
            });

            Register("USP_TDS_GetAllNonEmployeePanReference", (s, a) =>
            {
                var deductees = s.All("DEDUCTEE").ToLookup(d => d.I("BRANCHID"));
                return Read("BRANCHCODE:s, PanReference:s", s.All("COMPANYBRANCH").Select(b => new object[] { b["BRANCHCODE"], MaxNoPan(deductees[b.I("BRANCHID")]) }));
            });

            Register("USP_TDS_GetNonEmpMaxSrNo", (s, a) =>
                Read("BRANCHCODE:s, SERIALNO:i", s.NonEmployeeSerials(s.BranchesIn(a.Set("@BRANCHCODES"), false))));

            Register("USP_F15GH_GETALLDEDUCTEEIDS", (s, a) =>
            {
                var branches = s.BranchesIn(a.Set("@BRANCHCODES"), false).Select(b => b.I("BRANCHID")).ToList();
                var refs = a.Set("@REFERENCENOS");
                var links = s.All("NONEMPLOYEE").Where(n => n["DEDUCTEEID"] != null).GroupBy(n => n.I("DEDUCTEEID").Value).ToDictionary(g => g.Key, g => g.First());
                return Read("BRANCHID:i, REFERENCENO:s, DEDUCTEEID:i, DEDUCTEECODE:i, NAME:s, PAN:s, PANREFERENCE:s, ADDRESS1:s, ADDRESS2:s, ADDRESS3:s, ADDRESS4:s, ADDRESS5:s, " +
                            "PINCODE:s, STATEID:i, EMAILADDRESS:s, MOBILENO:s",
                    s.All("DEDUCTEE").Where(d => branches.Contains(d.I("BRANCHID")) && refs.Contains(Key(d.S("REFERENCENO"))) && links.ContainsKey(d.I("DEDUCTEEID").Value))
                        .Select(d =>
                        {
                            var n = links[d.I("DEDUCTEEID").Value];
                            return new[] { d["BRANCHID"], Text(d["REFERENCENO"]), d["DEDUCTEEID"], n["DEDUCTEECODE"] ?? 0, Text(d["DEDUCTEENAME"]), d["PAN"], d["PANREFERENCE"],
                                d["ADDRESS1"], d["ADDRESS2"], d["ADDRESS3"], d["ADDRESS4"], d["ADDRESS5"], d["PINCODE"], d["STATEID"], d["EMAILADDRESS"], n["MOBILENO"] };
                        }));
            });

            Register("USP_F15GH_UPDATEEXISTINGDEDUCTEES", (s, a) =>
            {
                int n = 0;
                foreach (var d in s.All("DEDUCTEE").Where(d => d.I("BRANCHID") == a.Int("@BRANCHID") && Key(d.S("REFERENCENO")) == Key(a.Str("@REFNO"))))
                {
                    n++;
                    s.Set(d, "DEDUCTEENAME", a.Raw("@NAME"));
                    s.Set(d, "PAN", a.Raw("@PAN"));
                    s.Set(d, "PANREFERENCE", a.Raw("@PANREFERENCE"));
                    for (int i = 1; i <= 5; i++) s.Set(d, "ADDRESS" + i, a.Raw("@ADDRESS" + i));
                    s.Set(d, "PINCODE", a.Raw("@PINCODE"));
                    s.Set(d, "STATEID", a.Raw("@STATEID"));
                    s.Set(d, "EMAILADDRESS", a.Raw("@EMAILADDRESS"));
                    foreach (var link in s.All("NONEMPLOYEE").Where(l => l.I("DEDUCTEEID") == d.I("DEDUCTEEID")))
                    {
                        s.Set(link, "MOBILENO", a.Raw("@MOBILENO"));
                        s.Set(link, "DEDUCTEECODE", a.Raw("@CODE"));
                    }
                }
                return Changed(n);
            });

            Register("USP_F15GH_GetDetailIDBasedOnDeducteeID", (s, a) =>
            {
                var ids = a.Set("@DEDUCTEEID");
                int? quarter = a.Int("@QUARTER");
                return Read("DEDUCTEEID:i, DETAILID:i", s.All(BasicTable(a.Int("@FORMTYPE")))
                    .Where(r => ids.Contains(r.S("DEDUCTEEID") ?? "") && r.I("QUARTERNO") == quarter)
                    .Select(r => new[] { r["DEDUCTEEID"], r["DETAILID"] }));
            });

            // One row per distinct requested name that the master holds.
            Register("USP_F15GH_GetSectionIDBasedOnSectionName", (s, a) =>
            {
                var names = a.Set("@SECTIONNAME");
                return Read("SECTIONNAME:s, SECTIONID:i", s.All("FORM15GHSECTION").Where(r => names.Contains((r.S("SECTIONNAME") ?? "").Trim()))
                    .GroupBy(r => Key(r.S("SECTIONNAME"))).Select(g => new[] { g.First()["SECTIONNAME"], g.First()["SECTIONID"] }));
            });

            // Numbers the quarter's new declarations (UIN written as 0) after the highest UIN of the form; @BRANCHID -1 = all.
            Register("USP_FI5GH_UPDATEUINFYTAN", (s, a) =>
            {
                int? branch = a.Int("@BRANCHID"), quarter = a.Int("@QUARTER");
                var branchOf = s.All("DEDUCTEE").ToDictionary(d => d.I("DEDUCTEEID").Value, d => d.I("BRANCHID"));
                int n = 0;
                foreach (var table in new[] { "FORM15GBASIC", "FORM15HBASIC" })
                {
                    var rows = s.All(table).ToList();
                    int next = MaxInt(rows, "UIN");
                    foreach (var r in rows.Where(r => (r.I("UIN") ?? 0) == 0 && r.I("QUARTERNO") == quarter
                                                      && (branch == -1 || (r.I("DEDUCTEEID") != null && branchOf.ContainsKey(r.I("DEDUCTEEID").Value) && branchOf[r.I("DEDUCTEEID").Value] == branch))))
                    {
                        s.Set(r, "UIN", ++next);
                        n++;
                    }
                }
                return Changed(n);
            });

            // PAN -> the latest UIN of that form, as the files write it (G or H and nine digits).
            Register("USP_F15GH_GETPANUIN", (s, a) =>
            {
                int? form = a.Int("@FORMTYPE");
                var pans = s.All("DEDUCTEE").ToDictionary(d => d.I("DEDUCTEEID").Value, d => Key(d.S("PAN")));
                return Read("PAN:s, UNIQUEIDNUMBER:s", s.All(BasicTable(form))
                    .Where(r => (r.I("UIN") ?? 0) > 0 && r.I("DEDUCTEEID") != null && pans.ContainsKey(r.I("DEDUCTEEID").Value) && pans[r.I("DEDUCTEEID").Value] != "")
                    .GroupBy(r => pans[r.I("DEDUCTEEID").Value])
                    .Select(g => new object[] { g.Key, (form == 2 ? "H" : "G") + g.Max(r => r.I("UIN").Value).ToString("D9") }));
            });

            // One row per branch: the branch's own PAN as deductor; branches without a PAN are left out.
            Register("USP_F15GH_GETALLPAN", (s, a) =>
                Read("BRANCHID:i, PAN:s", s.All("COMPANYBRANCH").Where(b => Key(b.S("PAN")) != "").Select(b => new[] { b["BRANCHID"], b["PAN"] })));
        }

        static string BasicTable(int? formType) { return formType == 2 ? "FORM15HBASIC" : "FORM15GBASIC"; }

        // The flag of 2.6: 1 = deductees with a row in the own link table; 0 = all but those of the other side.
        IEnumerable<R> Flagged(bool linkedOnly, string own, string other)
        {
            var set = Linked(linkedOnly ? own : other);
            return All("DEDUCTEE").Where(d => set.Contains(d.I("DEDUCTEEID").Value) == linkedOnly);
        }
    }
}
