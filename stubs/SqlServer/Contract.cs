// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// The seam between the TDS protocol part (TdsServer) and the in-memory data part (DataServer).
using System;
using System.Collections.Generic;

namespace SqlServerStub
{
    public enum ColumnType { Int, Bit, TinyInt, VarChar, NVarChar, DateTime, Float, Decimal }

    public sealed class ColumnDef
    {
        public string Name;
        public ColumnType Type;
        public int Length = 8000;       // characters for VarChar/NVarChar; -1 = max
        public bool Identity;
        public bool Nullable = true;
        public byte Precision = 38, Scale = 4;

        public ColumnDef(string name, ColumnType type) { Name = name; Type = type; }
    }

    public sealed class ResultSet
    {
        public List<ColumnDef> Columns = new List<ColumnDef>();
        // Values: null (SQL NULL), int, bool, byte, string, DateTime, double, decimal.
        public List<object[]> Rows = new List<object[]>();
    }

    public sealed class ExecResult
    {
        public List<ResultSet> ResultSets = new List<ResultSet>();
        // Rows changed by an update/insert/delete procedure; null = no count sent.
        public long? RowsAffected;
    }

    // Raised as an SQL ERROR token (class 16 unless set).
    public sealed class SqlErrorException : Exception
    {
        public int Number;
        public byte Class = 16;
        public byte State = 1;
        public string Procedure = "";

        public SqlErrorException(int number, string message) : base(message) { Number = number; }
    }

    // One per client connection. Calls arrive one at a time per session; the data part locks
    // across sessions itself.
    public interface IDatabaseSession
    {
        string DatabaseName { get; }
        // Parameter names keep their '@'; the dictionary is case-insensitive. Values as in ResultSet
        // (null for NULL), long strings already joined from their PLP chunks.
        ExecResult ExecuteProcedure(string name, IDictionary<string, object> parameters);
        // The table's columns in ordinal order; unknown table: SqlErrorException 208.
        IList<ColumnDef> GetTableColumns(string table);
        // Rows for the named destination columns (identity columns are never among them). Returns rows stored.
        long BulkInsert(string table, IList<string> columns, IList<object[]> rows);
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        bool InTransaction { get; }
    }

    public interface IDataServer
    {
        // Unknown database: SqlErrorException 4060.
        IDatabaseSession OpenSession(string database);
    }
}
