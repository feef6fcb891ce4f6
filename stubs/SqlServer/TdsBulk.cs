// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// SQL batches (only the two SqlBulkCopy sends) and the BULK LOAD rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStub
{
    internal sealed partial class TdsConnection
    {
        static readonly Regex MetadataQuery = new Regex(@"^\s*select @@trancount; SET FMTONLY ON select \* from (.+?) SET FMTONLY OFF", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex InsertBulk = new Regex(@"^\s*insert bulk (.+?) \((.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex BracketName = new Regex(@"\[((?:[^\]]|\]\])*)\]");

        string bulkTable;
        List<string> bulkColumns;

        static string TableName(string text)
        {
            string last = text.Trim().Split('.').Last();
            return last.Trim('[', ']', '"').Replace("]]", "]");
        }

        void SqlBatch(TdsReader r, TdsWriter w)
        {
            r.AllHeaders();
            string text = r.Unicode(r.Remaining / 2);
            Match m;
            try
            {
                // Only the two batch shapes that SqlBulkCopy sends are recognised here. Any other
                // SQL text gets error 102 back, whereas SQL Server would run the batch.
                if ((m = MetadataQuery.Match(text)).Success) BulkMetadata(w, TableName(m.Groups[1].Value));
                else if ((m = InsertBulk.Match(text)).Success)
                {
                    bulkTable = TableName(m.Groups[1].Value);
                    bulkColumns = BracketName.Matches(m.Groups[2].Value).Cast<Match>().Select(c => c.Groups[1].Value.Replace("]]", "]")).ToList();
                    w.Done(0xFD, 0, 0, 0);
                }
                else throw new SqlErrorException(102, "Only stored procedures are supported; SQL text is not: " + text);
            }
            catch (Exception ex)
            {
                WriteError(w, ex, 0xFD, "batch");
            }
        }

        void BulkMetadata(TdsWriter w, string table)
        {
            var trancount = new ResultSet();
            trancount.Columns.Add(new ColumnDef("", ColumnType.Int));
            trancount.Rows.Add(new object[] { session.InTransaction ? 1 : 0 });
            WriteResultSet(w, trancount, false);
            w.Done(0xFD, 0x0011, 0xC1, 1);

            IList<ColumnDef> columns = session.GetTableColumns(table);
            WriteResultSet(w, new ResultSet { Columns = columns.ToList() }, true);
            w.Done(0xFD, 0x0011, 0xC1, 0);

            var collations = new ResultSet();
            collations.Columns.Add(new ColumnDef("colid", ColumnType.Int));
            collations.Columns.Add(new ColumnDef("name", ColumnType.NVarChar) { Length = 128 });
            collations.Columns.Add(new ColumnDef("tds_collation_100", ColumnType.VarChar) { Length = 5 });
            collations.Columns.Add(new ColumnDef("collation_100", ColumnType.NVarChar) { Length = 128 });
            for (int i = 0; i < columns.Count; i++)
            {
                bool text = columns[i].Type == ColumnType.VarChar || columns[i].Type == ColumnType.NVarChar;
                // Every text column reports the same collation name here, and tds_collation_100 is
                // always null. SQL Server gives each column's own collation in both.
                collations.Rows.Add(new object[] { i + 1, columns[i].Name, null, text ? "SQL_Latin1_General_CP1_CI_AS" : null });
            }
            WriteResultSet(w, collations, false);
            w.Done(0xFD, 0x0010, 0xC1, columns.Count);
            Log("bulk metadata " + table);
        }

        void BulkLoad(TdsReader r, TdsWriter w)
        {
            string table = bulkTable;
            try
            {
                if (table == null) throw new SqlErrorException(4807, "BULK LOAD without insert bulk.");
                if (r.Byte() != 0x81) throw new SqlErrorException(4804, "BULK LOAD without COLMETADATA.");
                int count = r.UShort();
                var types = new List<TdsType>();
                var names = new List<string>();
                for (int i = 0; i < count; i++)
                {
                    r.UInt();
                    r.UShort();
                    types.Add(TdsType.Read(r));
                    names.Add(r.BVarChar());
                }
                if (names.Count == bulkColumns.Count) names = bulkColumns;
                var rows = new List<object[]>();
                for (byte token = r.Byte(); token != 0xFD; token = r.Byte())
                {
                    if (token != 0xD1 && token != 0xD2) throw new SqlErrorException(4804, "Unexpected token 0x" + token.ToString("X2") + " in BULK LOAD.");
                    byte[] nulls = token == 0xD2 ? r.Bytes((count + 7) / 8) : null;
                    var row = new object[count];
                    for (int i = 0; i < count; i++)
                        row[i] = nulls != null && (nulls[i / 8] & (1 << (i % 8))) != 0 ? null : types[i].ReadValue(r);
                    rows.Add(row);
                }
                long stored = session.BulkInsert(table, names, rows);
                w.Done(0xFD, 0x0010, 0, stored);
                Log("bulk " + table + " " + stored + " rows");
            }
            catch (Exception ex)
            {
                w.Stream.SetLength(0);
                WriteError(w, ex, 0xFD, "bulk " + table);
            }
            bulkTable = null;
        }
    }
}
