// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// Master and lookup procedures.
using System;
using System.Linq;

namespace SqlServerStub
{
    sealed partial class DataSession
    {
        const string BranchColumns = "BRANCHID:i, BRANCHNAME:s, BASEID:i, PARENTBASEID:i, BRANCHCODE:s, PARENTBRANCHID:i, ISZORO:b, NOCHALLANPAY:b, EMAILADDRESS:s";

        static void RegisterMasters()
        {
            Register("USP_TDS_GetCompanyBranchByID", (s, a) =>
            {
                var branches = s.Branches();
                int? id = a.Int("@BRANCHID");
                return Read("BRANCHID:i, PARENTBRANCHID:i, BRANCHNAME:s, BRANCHCODE:s, BASEID:i, PARENTBASEID:i, PARENTBRANCHNAME:s, PARENTBRANCHCODE:s, ISZORO:b, NOCHALLANPAY:b",
                    branches.Values.Where(b => b.I("BRANCHID") == id).Select(b =>
                    {
                        R p = null;
                        if (b.I("PARENTBRANCHID") != null) branches.TryGetValue(b.I("PARENTBRANCHID").Value, out p);
                        return new object[] { b["BRANCHID"], b["PARENTBRANCHID"], b["BRANCHNAME"], b["BRANCHCODE"], b["BASEID"], b["PARENTBASEID"],
                            p == null ? null : p["BRANCHNAME"], p == null ? null : p["BRANCHCODE"], b["ISZORO"] ?? false, b["NOCHALLANPAY"] ?? false };
                    }));
            });

            Register("USP_TDS_GetCompanyBranch", (s, a) =>
                Read(BranchColumns, s.All("COMPANYBRANCH").Select(b => BranchRow(b).ToArray())));

            Register("USP_TDS_GETCOMPANYBRANCHWITHPARENTCODE", (s, a) =>
            {
                var branches = s.Branches();
                return Read(BranchColumns + ", PARENTBRANCHCODE:s", branches.Values.Select(b =>
                {
                    R p = null;
                    if (b.I("PARENTBRANCHID") != null) branches.TryGetValue(b.I("PARENTBRANCHID").Value, out p);
                    return BranchRow(b).Concat(new[] { p == null ? null : p["BRANCHCODE"] }).ToArray();
                }));
            });

            Register("USP_TDS_GetAllCompanyBranch", (s, a) =>
                Read("BRANCHCODE:s, BRANCHID:i", s.All("COMPANYBRANCH").Select(b => new[] { Text(b["BRANCHCODE"]), b["BRANCHID"] })));

            Register("USP_TDS_GetBranchCodes", (s, a) =>
                Scalar("BRANCHCODES", string.Join(",", s.All("COMPANYBRANCH").Select(b => b.S("BRANCHCODE") + "-" + b.S("BRANCHID")))));

            Register("USP_TDS_GetDeductorBranches", (s, a) =>
                Scalar("DEDUCTORBRANCHES", string.Join(",", s.All("COMPANYBRANCH").Where(b => b["CATEGORY"] != null && b["STATEID"] != null)
                    .Select(b => b.S("BRANCHCODE") + "-" + b.S("CATEGORY") + "-" + b.S("STATEID")))));

            Register("USP_TDS_GetStates", (s, a) =>
                Read("STATEID:i, STATENAME:s, EPAYSTATE:s", s.All("STATE").Select(r => new[] { r["STATEID"], r["STATENAME"], r["EPAYSTATE"] })));

            Register("USP_TDS_GetAllTaxSections", (s, a) =>
                Read("SECTIONID:i, TAXNAME:s, FORMID:i, SECTIONNAME:s, FLATVALUE:s",
                    s.All("TAXSECTION").Select(r => new[] { r["SECTIONID"], r["TAXNAME"], r["FORMID"], r["SECTIONNAME"], Text(r["FLATVALUE"]) })));

            Register("USP_TDS_GetAllBankCountryCode", (s, a) =>
                Read("BANKCOUNTRYID:i, COUNTRYID:i, BANKCOUNTRYCODE:s, BANKCOUNTRYNAME:s",
                    s.All("BANKCOUNTRYCODE").Select(r => new[] { r["BANKCOUNTRYID"], r["COUNTRYID"], r["BANKCOUNTRYCODE"], r["BANKCOUNTRYNAME"] })));

            Register("USP_TDS_GetSalarySections", (s, a) =>
                Read("SALARYSECTIONID:i, CATEGORY:i, SECTIONNAME:s", s.All("SALARYSECTION").Select(r => new[] { r["SALARYSECTIONID"], r["CATEGORY"], r["SECTIONNAME"] })));

            Register("USP_TDS_GetCVIA80C", (s, a) =>
                Read("ID:i, DESC:s", s.All("CVIA80C").Select(r => new[] { r["ID"], r["DESC"] })));

            Register("USP_TDS_SaveOltasDetails", (s, a) =>
            {
                s.Log("USP_TDS_SaveOltasDetails", a.Str("@DETAILS"), null, s.db.Name);
                return Changed(1);
            });

            Register("USP_TDS_AlterDataBase", (s, a) =>
            {
                s.Log("USP_TDS_AlterDataBase", null, a.Bool("@ISSTARTED"), a.Raw("@DATABASE") == null ? s.db.Name : a.Str("@DATABASE"));
                return Changed(1);
            });
        }

        static object[] BranchRow(R b)
        {
            return new[] { b["BRANCHID"], b["BRANCHNAME"], b["BASEID"], b["PARENTBASEID"], Text(b["BRANCHCODE"]), b["PARENTBRANCHID"],
                b["ISZORO"] ?? false, b["NOCHALLANPAY"] ?? false, b["EMAILADDRESS"] };
        }
    }
}
