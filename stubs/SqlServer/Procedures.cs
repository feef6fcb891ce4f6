// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// The stored-procedure registry and the helpers the procedures share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SqlServerStub
{
    sealed partial class DataSession
    {
        static readonly Dictionary<string, Func<DataSession, Args, ExecResult>> Registry =
            new Dictionary<string, Func<DataSession, Args, ExecResult>>(StringComparer.OrdinalIgnoreCase);

        static DataSession()
        {
            RegisterMasters();
            RegisterInterest();
            RegisterForm15GH();
            RegisterSalary();
            RegisterSalaryDetail();
        }

        static void Register(string name, Func<DataSession, Args, ExecResult> proc) { Registry.Add(name, proc); }

        // Parameters by name (case-insensitive), comma lists as trimmed, case-insensitive sets.
        sealed class Args
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            public Args(IDictionary<string, object> parameters)
            {
                if (parameters != null)
                    foreach (var p in parameters) values[p.Key.StartsWith("@") ? p.Key : "@" + p.Key] = p.Value;
            }

            public object Raw(string name) { object v; return values.TryGetValue(name, out v) ? v : null; }
            public string Str(string name) { var v = Raw(name); return v == null ? "" : Convert.ToString(v, CultureInfo.InvariantCulture); }
            public int? Int(string name) { var v = Raw(name); return v == null ? (int?)null : (int)Schema.Convert(v, new ColumnDef(name, ColumnType.Int)); }
            public bool Bool(string name) { var v = Raw(name); return v != null && (bool)Schema.Convert(v, new ColumnDef(name, ColumnType.Bit)); }
            public DateTime? Date(string name) { var v = Raw(name); return v == null ? (DateTime?)null : (DateTime)Schema.Convert(v, new ColumnDef(name, ColumnType.DateTime)); }

            public HashSet<string> Set(string name)
            {
                return new HashSet<string>(Str(name).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0), StringComparer.OrdinalIgnoreCase);
            }
        }

        // A result set from "NAME:type, ..." (i int, s varchar, d datetime, f float, b bit) and rows.
        static ResultSet Result(string columns, IEnumerable<object[]> rows)
        {
            var rs = new ResultSet();
            foreach (var c in columns.Split(','))
            {
                var p = c.Trim().Split(':');
                var type = p[1] == "i" ? ColumnType.Int : p[1] == "d" ? ColumnType.DateTime : p[1] == "f" ? ColumnType.Float : p[1] == "b" ? ColumnType.Bit : ColumnType.VarChar;
                rs.Columns.Add(new ColumnDef(p[0], type));
            }
            rs.Rows.AddRange(rows);
            return rs;
        }

        static ExecResult Read(string columns, IEnumerable<object[]> rows)
        {
            var r = new ExecResult();
            r.ResultSets.Add(Result(columns, rows));
            return r;
        }

        static ExecResult Scalar(string column, string value)
        {
            return Read(column + ":s", value == null ? new object[0][] : new[] { new object[] { value } });
        }

        static ExecResult Changed(long rows) { return new ExecResult { RowsAffected = rows }; }

        // Row access by column name.
        sealed class R
        {
            public readonly Table T;
            public readonly object[] Row;
            public R(Table t, object[] row) { T = t; Row = row; }
            public object this[string column] { get { return Row[T.Ordinal(column)]; } }
            public string S(string column) { var v = this[column]; return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture); }
            public int? I(string column) { var v = this[column]; return v == null ? (int?)null : Convert.ToInt32(v); }
        }

        IEnumerable<R> All(string table)
        {
            var t = db.Table(table);
            return t.Rows.Select(r => new R(t, r)).ToList();
        }

        void Set(R r, string column, object value)
        {
            int i = r.T.Ordinal(column);
            Update(r.Row, i, Schema.Convert(value, r.T.Columns[i]));
        }

        void Log(string procedure, string details, bool? started, string database)
        {
            var t = db.Table("PROCEDURELOG");
            var row = t.NewRow();
            row[t.Ordinal("PROCEDURENAME")] = procedure;
            row[t.Ordinal("DETAILS")] = details;
            row[t.Ordinal("ISSTARTED")] = started;
            row[t.Ordinal("DATABASENAME")] = database;
            row[t.Ordinal("LOGTIME")] = DateTime.Now;
            Insert(t, row);
        }

        // Branch id -> branch row.
        Dictionary<int, R> Branches()
        {
            return All("COMPANYBRANCH").ToDictionary(b => b.I("BRANCHID").Value);
        }

        // Branches named by a comma list of codes (or of ids when byId).
        List<R> BranchesIn(HashSet<string> list, bool byId)
        {
            return All("COMPANYBRANCH").Where(b => list.Contains(byId ? b.S("BRANCHID") : b.S("BRANCHCODE").Trim())).ToList();
        }

        /// <summary>
        /// Trims both ends and upper-cases before comparing. SQL Server's default case-insensitive
        /// collation ignores only trailing spaces in an equality test, so here a value with a
        /// leading space matches one without it, which a plain comparison in SQL Server would not.
        /// </summary>
        static string Key(string s) { return (s ?? "").Trim().ToUpperInvariant(); }

        static object Text(object v) { return v ?? ""; }

        HashSet<int> Linked(string table)
        {
            return new HashSet<int>(All(table).Where(r => r["DEDUCTEEID"] != null).Select(r => r.I("DEDUCTEEID").Value));
        }

        // The branch's highest NOPANnnnnn reference over the given deductees.
        static string MaxNoPan(IEnumerable<R> deductees)
        {
            return deductees.Select(d => (d.S("PANREFERENCE") ?? "").Trim())
                .Where(p => p.Length >= 10 && p.StartsWith("NOPAN", StringComparison.OrdinalIgnoreCase) && p.Substring(5, 5).All(char.IsDigit))
                .OrderByDescending(p => int.Parse(p.Substring(5, 5))).FirstOrDefault();
        }

        static int MaxInt(IEnumerable<R> rows, string column)
        {
            return rows.Select(r => r.I(column) ?? 0).DefaultIfEmpty(0).Max();
        }
    }
}
