// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// The data part: one in-memory database per catalog (TDS2015 ... TDS2019), sessions with undo logs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStub
{
    public sealed class DataServer : IDataServer
    {
        internal readonly object Sync = new object();
        readonly Dictionary<string, Database> databases = new Dictionary<string, Database>(StringComparer.OrdinalIgnoreCase);

        public DataServer(string seedFile)
        {
            var seed = Schema.LoadSeed(seedFile);
            // Each server always holds exactly these five catalogs, all filled from the same seed
            // file, whereas SQL Server holds whichever databases have been created.
            for (int year = 2015; year <= 2019; year++)
                databases["TDS" + year] = new Database("TDS" + year, seed);
        }

        public IDatabaseSession OpenSession(string database)
        {
            Database db;
            if (database == null || !databases.TryGetValue(database, out db))
                throw new SqlErrorException(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.") { Class = 11 };
            return new DataSession(this, db);
        }

        // A snapshot for tests: one dictionary per row, keyed by column name (case-insensitive).
        public List<Dictionary<string, object>> Rows(string database, string table)
        {
            lock (Sync)
            {
                var t = databases[database].Table(table);
                return t.Rows.Select(r =>
                {
                    var d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < t.Columns.Count; i++) d[t.Columns[i].Name] = r[i];
                    return d;
                }).ToList();
            }
        }
    }

    sealed class Table
    {
        public readonly string Name;
        public readonly List<ColumnDef> Columns;
        public readonly List<object[]> Rows = new List<object[]>();
        public int NextIdentity = 1;
        readonly Dictionary<string, int> ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public Table(string name, List<ColumnDef> columns)
        {
            Name = name;
            Columns = columns;
            for (int i = 0; i < columns.Count; i++) ordinals[columns[i].Name] = i;
        }

        public int Ordinal(string column)
        {
            int i;
            if (!ordinals.TryGetValue(column, out i))
                throw new SqlErrorException(207, "Invalid column name '" + column + "'.");
            return i;
        }

        public object[] NewRow()
        {
            var row = new object[Columns.Count];
            for (int i = 0; i < Columns.Count; i++)
                if (Columns[i].Identity) row[i] = NextIdentity++;
            return row;
        }
    }

    sealed class Database
    {
        public readonly string Name;
        readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);

        public Database(string name, Dictionary<string, List<Dictionary<string, string>>> seed)
        {
            Name = name;
            foreach (var t in Schema.CreateTables()) tables[t.Name] = t;
            foreach (var entry in seed)
            {
                var t = Table(entry.Key);
                foreach (var values in entry.Value)
                {
                    var row = t.NewRow();
                    foreach (var v in values)
                    {
                        int i = t.Ordinal(v.Key);
                        row[i] = Schema.Convert(v.Value, t.Columns[i]);
                    }
                    foreach (var c in t.Columns.Where(c => c.Identity))
                        t.NextIdentity = Math.Max(t.NextIdentity, (int)row[t.Ordinal(c.Name)] + 1);
                    t.Rows.Add(row);
                }
            }
        }

        public Table Table(string name)
        {
            Table t;
            // Only spaces and surrounding brackets are stripped, so a schema-qualified name such
            // as dbo.DEDUCTEE gives error 208 here, where SQL Server resolves it.
            if (name == null || !tables.TryGetValue(name.Trim().Trim('[', ']'), out t))
                throw new SqlErrorException(208, "Invalid object name '" + name + "'.");
            return t;
        }
    }

    // One per client connection; every call runs under the server's lock.
    sealed partial class DataSession : IDatabaseSession
    {
        readonly DataServer server;
        readonly Database db;
        List<Action> undo;

        public DataSession(DataServer server, Database db) { this.server = server; this.db = db; }

        public string DatabaseName { get { return db.Name; } }
        public bool InTransaction { get { return undo != null; } }

        public ExecResult ExecuteProcedure(string name, IDictionary<string, object> parameters)
        {
            Func<DataSession, Args, ExecResult> proc;
            if (name == null || !Registry.TryGetValue(name.Trim(), out proc))
                throw new SqlErrorException(2812, "Could not find stored procedure '" + name + "'.");
            // One lock per server runs every session's work one call at a time, whereas SQL Server
            // runs sessions concurrently under its own locking.
            lock (server.Sync)
                return proc(this, new Args(parameters));
        }

        public IList<ColumnDef> GetTableColumns(string table)
        {
            lock (server.Sync)
                return db.Table(table).Columns.ToList();
        }

        public long BulkInsert(string table, IList<string> columns, IList<object[]> rows)
        {
            lock (server.Sync)
            {
                var t = db.Table(table);
                var ords = columns.Select(c => t.Ordinal(c)).ToArray();
                var converted = rows.Select(src =>
                {
                    var values = new object[ords.Length];
                    for (int i = 0; i < ords.Length; i++)
                        values[i] = Schema.Convert(i < src.Length ? src[i] : null, t.Columns[ords[i]]);
                    return values;
                }).ToList();
                foreach (var values in converted)
                {
                    var row = t.NewRow();
                    for (int i = 0; i < ords.Length; i++)
                        if (!t.Columns[ords[i]].Identity) row[ords[i]] = values[i];
                    Insert(t, row);
                }
                return converted.Count;
            }
        }

        /// <summary>
        /// A second begin replaces the undo list and loses the earlier steps, whereas SQL Server
        /// nests transactions.
        /// </summary>
        public void BeginTransaction() { lock (server.Sync) undo = new List<Action>(); }

        public void CommitTransaction() { lock (server.Sync) undo = null; }

        public void RollbackTransaction()
        {
            lock (server.Sync)
            {
                // With no open transaction this returns quietly, whereas SQL Server reports an
                // error.
                if (undo == null) return;
                for (int i = undo.Count - 1; i >= 0; i--) undo[i]();
                undo = null;
            }
        }

        // Writes, each with its undo step when a transaction is open.
        void Insert(Table t, object[] row)
        {
            t.Rows.Add(row);
            if (undo != null) undo.Add(() => t.Rows.Remove(row));
        }

        void Update(object[] row, int ordinal, object value)
        {
            var old = row[ordinal];
            row[ordinal] = value;
            if (undo != null) undo.Add(() => row[ordinal] = old);
        }

        int Delete(Table t, Func<object[], bool> match)
        {
            int n = 0;
            for (int i = t.Rows.Count - 1; i >= 0; i--)
            {
                if (!match(t.Rows[i])) continue;
                var row = t.Rows[i];
                int at = i;
                t.Rows.RemoveAt(i);
                if (undo != null) undo.Add(() => t.Rows.Insert(at, row));
                n++;
            }
            return n;
        }
    }
}
