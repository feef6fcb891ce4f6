// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// COLMETADATA and ROW tokens for result sets built from ColumnDef.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SqlServerStub
{
    internal sealed class TdsColumn
    {
        readonly ColumnDef def;
        readonly bool nullable;
        readonly ushort flags;
        readonly byte type;
        readonly int maxLength;

        bool IsMax { get { return maxLength == 0xFFFF; } }

        // Procedure results are always sent nullable (0009); table metadata keeps the column's
        // nullability and identity, using the fixed-length types for non-nullable columns.
        public TdsColumn(ColumnDef def, IList<object[]> rows, int ordinal, bool tableMetadata)
        {
            this.def = def;
            nullable = !tableMetadata || def.Nullable;
            flags = (ushort)((nullable ? 0x0001 : 0) | 0x0008 | (tableMetadata && def.Identity ? 0x0010 : 0));
            switch (def.Type)
            {
                case ColumnType.Int: type = nullable ? (byte)0x26 : (byte)0x38; maxLength = 4; break;
                case ColumnType.TinyInt: type = nullable ? (byte)0x26 : (byte)0x30; maxLength = 1; break;
                case ColumnType.Bit: type = nullable ? (byte)0x68 : (byte)0x32; maxLength = 1; break;
                case ColumnType.DateTime: type = nullable ? (byte)0x6F : (byte)0x3D; maxLength = 8; break;
                case ColumnType.Float: type = nullable ? (byte)0x6D : (byte)0x3E; maxLength = 8; break;
                case ColumnType.Decimal: type = 0x6A; maxLength = 17; break;
                case ColumnType.VarChar:
                    type = 0xA7;
                    maxLength = def.Length < 0 || def.Length > 8000 ? 0xFFFF : Math.Max(1, def.Length);
                    foreach (object[] row in rows)
                        if (row[ordinal] != null && TdsType.Ansi.GetByteCount(Text(row[ordinal])) > 8000) maxLength = 0xFFFF;
                    break;
                default:
                    type = 0xE7;
                    maxLength = def.Length < 0 || def.Length > 4000 ? 0xFFFF : Math.Max(1, def.Length) * 2;
                    foreach (object[] row in rows)
                        if (row[ordinal] != null && Text(row[ordinal]).Length > 4000) maxLength = 0xFFFF;
                    break;
            }
        }

        public static void WriteMetadata(TdsWriter w, IList<TdsColumn> columns)
        {
            w.Byte(0x81);
            w.UShort(columns.Count);
            foreach (TdsColumn c in columns)
            {
                w.Int(0);
                w.UShort(c.flags);
                w.Byte(c.type);
                switch (c.type)
                {
                    case 0x26: case 0x68: case 0x6F: case 0x6D: w.Byte((byte)c.maxLength); break;
                    case 0x6A: w.Byte(17); w.Byte(c.def.Precision); w.Byte(c.def.Scale); break;
                    case 0xA7: case 0xE7: w.UShort(c.maxLength); w.Bytes(TdsType.Collation); break;
                }
                w.BVarChar(c.def.Name);
            }
        }

        public static void WriteRow(TdsWriter w, IList<TdsColumn> columns, object[] row)
        {
            w.Byte(0xD1);
            for (int i = 0; i < columns.Count; i++) columns[i].WriteValue(w, i < row.Length ? row[i] : null);
        }

        static string Text(object v)
        {
            // Date values in text columns are written as MM/dd/yyyy HH:mm:ss here, unlike SQL
            // Server's default conversion of a datetime to text, which uses a month-name form.
            if (v is DateTime) return ((DateTime)v).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        void WriteValue(TdsWriter w, object v)
        {
            if (v is DBNull) v = null;
            if (type == 0xA7 || type == 0xE7)
            {
                byte[] bytes = v == null ? null : type == 0xA7 ? TdsType.Ansi.GetBytes(Text(v)) : System.Text.Encoding.Unicode.GetBytes(Text(v));
                if (IsMax)
                {
                    if (bytes == null) { w.Long(-1); return; }
                    w.Long(bytes.Length);
                    if (bytes.Length > 0) { w.Int(bytes.Length); w.Bytes(bytes); }
                    w.Int(0);
                }
                else if (bytes == null) w.UShort(0xFFFF);
                else { w.UShort(bytes.Length); w.Bytes(bytes); }
                return;
            }
            if (v == null)
            {
                if (!nullable) throw new InvalidOperationException("NULL in non-nullable column " + def.Name);
                w.Byte(0);
                return;
            }
            var ci = CultureInfo.InvariantCulture;
            switch (def.Type)
            {
                case ColumnType.Int: if (nullable) w.Byte(4); w.Int(Convert.ToInt32(v, ci)); break;
                case ColumnType.TinyInt: if (nullable) w.Byte(1); w.Byte(Convert.ToByte(v, ci)); break;
                case ColumnType.Bit: if (nullable) w.Byte(1); w.Byte((byte)(Convert.ToBoolean(v, ci) ? 1 : 0)); break;
                case ColumnType.DateTime: if (nullable) w.Byte(8); TdsType.WriteDateTime(w, Convert.ToDateTime(v, ci)); break;
                case ColumnType.Float: if (nullable) w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v, ci))); break;
                case ColumnType.Decimal: TdsType.WriteDecimal(w, Convert.ToDecimal(v, ci), def.Scale); break;
            }
        }
    }
}
