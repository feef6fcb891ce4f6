// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// Reading and writing TDS payloads: integers, strings, types and values.
using System;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStub
{
    internal sealed class TdsReader
    {
        readonly byte[] buffer;
        public int Pos;

        public TdsReader(byte[] buffer) { this.buffer = buffer; }

        public bool End { get { return Pos >= buffer.Length; } }
        public int Remaining { get { return buffer.Length - Pos; } }

        public byte[] Bytes(int n)
        {
            if (n < 0 || Pos + n > buffer.Length) throw new InvalidDataException("TDS message is too short");
            var b = new byte[n];
            Buffer.BlockCopy(buffer, Pos, b, 0, n);
            Pos += n;
            return b;
        }

        public byte Byte() { return Bytes(1)[0]; }
        public ushort UShort() { return BitConverter.ToUInt16(Bytes(2), 0); }
        public int Int() { return BitConverter.ToInt32(Bytes(4), 0); }
        public uint UInt() { return BitConverter.ToUInt32(Bytes(4), 0); }
        public long Long() { return BitConverter.ToInt64(Bytes(8), 0); }
        public ulong ULong() { return BitConverter.ToUInt64(Bytes(8), 0); }
        public string Unicode(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }
        public string BVarChar() { return Unicode(Byte()); }
        public void Skip(int n) { Bytes(n); }

        // ALL_HEADERS: returns the transaction descriptor (0 when absent).
        public long AllHeaders()
        {
            int start = Pos;
            int total = Int();
            long descriptor = 0;
            while (Pos < start + total)
            {
                int length = Int();
                int type = UShort();
                // Only the transaction descriptor header is read here. Every other ALL_HEADERS
                // entry, such as a query notification or trace activity header, is stepped over
                // and has no effect, whereas SQL Server acts on them.
                if (type == 2) descriptor = Long();
                Pos = Pos - 6 + length;
            }
            Pos = start + total;
            return descriptor;
        }
    }

    internal sealed class TdsWriter
    {
        public readonly MemoryStream Stream = new MemoryStream();

        public void Byte(byte b) { Stream.WriteByte(b); }
        public void Bytes(byte[] b) { Stream.Write(b, 0, b.Length); }
        public void UShort(int v) { Bytes(BitConverter.GetBytes((ushort)v)); }
        public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }
        public void Unicode(string s) { Bytes(Encoding.Unicode.GetBytes(s)); }
        public void BVarChar(string s) { Byte((byte)s.Length); Unicode(s); }
        public void UsVarChar(string s) { UShort(s.Length); Unicode(s); }

        public void Done(byte token, int status, int curcmd, long count)
        {
            Byte(token); UShort(status); UShort(curcmd); Long(count);
        }

        public void Error(int number, byte state, byte cls, string message, string procedure)
        {
            var body = new TdsWriter();
            body.Int(number); body.Byte(state); body.Byte(cls);
            // The server name is always SqlServerStub and the line number is always 1, whereas SQL
            // Server sends its own instance name and the line the error was raised on.
            body.UsVarChar(message ?? ""); body.BVarChar("SqlServerStub"); body.BVarChar(procedure ?? ""); body.Int(1);
            Byte(0xAA); UShort((int)body.Stream.Length); Bytes(body.Stream.ToArray());
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3); UShort(3 + newValue.Length + oldValue.Length);
            Byte(type);
            Byte((byte)newValue.Length); Bytes(newValue);
            Byte((byte)oldValue.Length); Bytes(oldValue);
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Byte(0xE3); UShort(3 + 2 * (newValue.Length + oldValue.Length));
            Byte(type); BVarChar(newValue); BVarChar(oldValue);
        }
    }

    // A TYPE_INFO as the client sends it, and the values it describes.
    internal sealed class TdsType
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public static readonly Encoding Ansi = Encoding.GetEncoding(1252);
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);

        public byte Type;
        public int MaxLength;
        public byte Precision, Scale;

        public bool IsPlp { get { return MaxLength == 0xFFFF && (Type == 0xE7 || Type == 0xA7 || Type == 0xA5); } }
        bool IsUnicode { get { return Type == 0xE7 || Type == 0xEF; } }
        bool IsAnsi { get { return Type == 0xA7 || Type == 0xAF; } }

        public static TdsType Read(TdsReader r)
        {
            var t = new TdsType { Type = r.Byte() };
            switch (t.Type)
            {
                case 0x1F: case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F:
                case 0x3A: case 0x3B: case 0x3C: case 0x3D: case 0x3E: case 0x7A:
                    break;
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    t.MaxLength = r.Byte();
                    break;
                case 0x6A: case 0x6C:
                    t.MaxLength = r.Byte(); t.Precision = r.Byte(); t.Scale = r.Byte();
                    break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    // The five collation bytes the client sends are skipped. The ANSI values of
                    // these types are then always decoded with code page 1252 in Decode, whereas
                    // SQL Server reads them by the code page of that collation.
                    t.MaxLength = r.UShort(); r.Skip(5);
                    break;
                case 0xA5: case 0xAD:
                    t.MaxLength = r.UShort();
                    break;
                default:
                    // Any type byte not listed above throws. SQL Server also accepts parameters of
                    // further types, such as date, time, xml or table-valued parameters.
                    throw new NotSupportedException("TDS type 0x" + t.Type.ToString("X2") + " is not supported");
            }
            return t;
        }

        public object ReadValue(TdsReader r)
        {
            switch (Type)
            {
                case 0x1F: return null;
                case 0x30: return r.Byte();
                case 0x32: return r.Byte() != 0;
                case 0x34: return (int)BitConverter.ToInt16(r.Bytes(2), 0);
                case 0x38: return r.Int();
                case 0x7F: return r.Long();
                case 0x3B: return (double)BitConverter.ToSingle(r.Bytes(4), 0);
                case 0x3E: return BitConverter.ToDouble(r.Bytes(8), 0);
                case 0x3D: return ReadDateTime(r);
                case 0x3A: return Epoch.AddDays(r.UShort()).AddMinutes(r.UShort());
                case 0x3C: return ReadMoney(r);
                case 0x7A: return r.Int() / 10000m;
            }
            if (IsPlp)
            {
                ulong total = r.ULong();
                if (total == ulong.MaxValue) return null;
                var data = new MemoryStream();
                for (uint chunk = r.UInt(); chunk != 0; chunk = r.UInt()) data.Write(r.Bytes((int)chunk), 0, (int)chunk);
                return Decode(data.ToArray());
            }
            if (Type == 0xA7 || Type == 0xAF || Type == 0xE7 || Type == 0xEF || Type == 0xA5 || Type == 0xAD)
            {
                int length = r.UShort();
                return length == 0xFFFF ? null : Decode(r.Bytes(length));
            }
            int n = r.Byte();
            if (n == 0) return null;
            switch (Type)
            {
                case 0x26:
                    if (n == 1) return r.Byte();
                    if (n == 2) return (int)BitConverter.ToInt16(r.Bytes(2), 0);
                    if (n == 4) return r.Int();
                    return r.Long();
                case 0x68: return r.Byte() != 0;
                case 0x6D: return n == 4 ? (double)BitConverter.ToSingle(r.Bytes(4), 0) : BitConverter.ToDouble(r.Bytes(8), 0);
                case 0x6E: return n == 4 ? r.Int() / 10000m : ReadMoney(r);
                case 0x6F: return n == 4 ? Epoch.AddDays(r.UShort()).AddMinutes(r.UShort()) : ReadDateTime(r);
                case 0x24: return new Guid(r.Bytes(16));
                default: // 0x6A, 0x6C
                    bool positive = r.Byte() == 1;
                    var magnitude = new BigInteger(Concat(r.Bytes(n - 1), new byte[] { 0 }));
                    var value = (decimal)magnitude / (decimal)BigInteger.Pow(10, Scale);
                    return positive ? value : -value;
            }
        }

        object Decode(byte[] bytes)
        {
            if (IsUnicode) return Encoding.Unicode.GetString(bytes);
            if (IsAnsi) return Ansi.GetString(bytes);
            return bytes;
        }

        static byte[] Concat(byte[] a, byte[] b)
        {
            var c = new byte[a.Length + b.Length];
            a.CopyTo(c, 0); b.CopyTo(c, a.Length);
            return c;
        }

        static decimal ReadMoney(TdsReader r)
        {
            long high = r.Int();
            long low = r.UInt();
            return ((high << 32) | low) / 10000m;
        }

        static DateTime ReadDateTime(TdsReader r)
        {
            int days = r.Int();
            uint ticks = r.UInt();
            return Epoch.AddDays(days).AddMilliseconds((int)(ticks / 0.3 + 0.5));
        }

        public static void WriteDateTime(TdsWriter w, DateTime value)
        {
            int days = (value.Date - Epoch).Days;
            int ticks = (int)(value.TimeOfDay.Ticks / (double)TimeSpan.TicksPerMillisecond * 0.3 + 0.5);
            if (ticks >= 300 * 86400) { days++; ticks = 0; }
            w.Int(days); w.Int(ticks);
        }

        public static void WriteDecimal(TdsWriter w, decimal value, byte scale)
        {
            decimal rounded = Math.Round(value, Math.Min((int)scale, 28), MidpointRounding.AwayFromZero);
            int[] bits = decimal.GetBits(rounded);
            int current = (bits[3] >> 16) & 0xFF;
            BigInteger m = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
            m *= BigInteger.Pow(10, scale - current);
            var bytes = new byte[16];
            byte[] mb = m.ToByteArray();
            Buffer.BlockCopy(mb, 0, bytes, 0, Math.Min(mb.Length, 16));
            // The value is always sent as 17 bytes with a 16-byte magnitude, whatever the column's
            // precision, whereas SQL Server sends a shorter value for lower precisions.
            w.Byte(17); w.Byte((byte)(rounded < 0 ? 0 : 1)); w.Bytes(bytes);
        }
    }
}
