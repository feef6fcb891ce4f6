// Stand-in for Microsoft SQL Server (the project's replacement, not the real server).
// One client connection: packet framing, PRELOGIN, LOGIN7, RPC, transactions, attention.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStub
{
    internal sealed partial class TdsConnection
    {
        const byte Reply = 0x04;
        readonly TdsServer server;
        readonly IDataServer data;
        readonly NetworkStream stream;
        readonly int spid;
        int packetSize = 4096;
        IDatabaseSession session;
        long transaction;

        public TdsConnection(TdsServer server, IDataServer data, TcpClient client, int spid)
        {
            this.server = server;
            this.data = data;
            this.spid = spid;
            stream = client.GetStream();
        }

        string Db { get { return session != null ? session.DatabaseName : "-"; } }

        void Log(string text) { Console.WriteLine(Db + " " + text); }

        public void Run()
        {
            try
            {
                byte type, status;
                byte[] message;
                while (ReadMessage(out type, out status, out message))
                {
                    if ((status & 0x08) != 0) ResetConnection();
                    if (!Handle(type, new TdsReader(message))) break;
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (Exception ex) { Console.WriteLine(Db + " connection dropped: " + ex); }
            finally { ResetConnection(); }
        }

        // Joins packets up to EOM. An attention ends any partial message; a message marked
        // "ignore" is dropped.
        bool ReadMessage(out byte type, out byte status, out byte[] message)
        {
            var payload = new MemoryStream();
            type = status = 0;
            bool first = true;
            while (true)
            {
                byte[] header = ReadExactly(8);
                if (header == null) { message = null; return false; }
                int length = header[2] << 8 | header[3];
                byte[] body = ReadExactly(length - 8);
                if (body == null) { message = null; return false; }
                if (header[0] == 0x06) { type = 0x06; status = header[1]; message = new byte[0]; return true; }
                if (first) { type = header[0]; status = header[1]; first = false; }
                payload.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                {
                    if ((header[1] & 0x02) != 0) { payload.SetLength(0); first = true; continue; }
                    message = payload.ToArray();
                    return true;
                }
            }
        }

        byte[] ReadExactly(int n)
        {
            var b = new byte[n];
            for (int got = 0; got < n;)
            {
                int r = stream.Read(b, got, n - got);
                if (r <= 0) return null;
                got += r;
            }
            return b;
        }

        void Send(TdsWriter w)
        {
            byte[] data = w.Stream.ToArray();
            int chunk = packetSize - 8;
            int id = 1;
            int offset = 0;
            do
            {
                int n = Math.Min(chunk, data.Length - offset);
                bool last = offset + n >= data.Length;
                var packet = new byte[n + 8];
                packet[0] = Reply;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8); packet[3] = (byte)(n + 8);
                packet[4] = (byte)(spid >> 8); packet[5] = (byte)spid;
                packet[6] = (byte)id++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            } while (offset < data.Length);
        }

        void ResetConnection()
        {
            bulkTable = null;
            if (session == null) return;
            try { if (session.InTransaction) session.RollbackTransaction(); }
            catch (Exception ex) { Log("reset: " + ex.Message); }
            transaction = 0;
        }

        bool Handle(byte type, TdsReader r)
        {
            var w = new TdsWriter();
            bool keep = true;
            switch (type)
            {
                case 0x12: PreLogin(w); break;
                case 0x10: keep = Login(r, w); break;
                case 0x03: Rpc(r, w); break;
                case 0x01: SqlBatch(r, w); break;
                case 0x0E: TransactionRequest(r, w); break;
                case 0x07: BulkLoad(r, w); break;
                case 0x06: w.Done(0xFD, 0x0020, 0, 0); break;
                default:
                    Log("unsupported TDS message type 0x" + type.ToString("X2"));
                    return false;
            }
            Send(w);
            return keep;
        }

        static void PreLogin(TdsWriter w)
        {
            w.Bytes(new byte[] {
                0x00, 0x00, 0x1A, 0x00, 0x06, 0x01, 0x00, 0x20, 0x00, 0x01, 0x02, 0x00, 0x21, 0x00, 0x01,
                0x03, 0x00, 0x22, 0x00, 0x00, 0x04, 0x00, 0x22, 0x00, 0x01, 0xFF,
                0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02, 0x00, 0x00 });
        }

        /// <summary>
        /// Only the requested packet size and the database name are read from LOGIN7. The user name
        /// and password are never checked, so any credentials log in, unlike SQL Server, which
        /// authenticates them.
        /// </summary>
        bool Login(TdsReader r, TdsWriter w)
        {
            r.Pos = 8;
            int requested = r.Int();
            r.Pos = 68;
            int offset = r.UShort(), chars = r.UShort();
            r.Pos = offset;
            string database = r.Unicode(chars);
            try
            {
                session = data.OpenSession(database);
            }
            catch (SqlErrorException ex)
            {
                Console.WriteLine(database + " login failed: " + ex.Message);
                w.Error(ex.Number, ex.State, ex.Class, ex.Message, ex.Procedure);
                w.Done(0xFD, 0x0002, 0, 0);
                return false;
            }
            if (requested >= 512 && requested <= 32767) packetSize = requested;
            w.EnvChange(1, session.DatabaseName, "master");
            w.Bytes(new byte[] { 0xE3, 0x08, 0x00, 0x07, 0x05 });
            w.Bytes(TdsType.Collation);
            w.Byte(0);
            w.EnvChange(4, packetSize.ToString(), packetSize.ToString());
            w.Bytes(new byte[] { 0xAD, 0x0C, 0x00, 0x01, 0x74, 0x00, 0x00, 0x04, 0x01, (byte)'X', 0x00, 0x0F, 0x00, 0x07, 0xD0 });
            w.Done(0xFD, 0, 0, 0);
            Log("login");
            return true;
        }

        void Rpc(TdsReader r, TdsWriter w)
        {
            r.AllHeaders();
            int nameLength = r.UShort();
            string name = nameLength == 0xFFFF ? "#" + r.UShort() : r.Unicode(nameLength);
            r.UShort();
            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            while (!r.End)
            {
                string pname = r.BVarChar();
                // The parameter's status byte is read past and no output values are sent back, so
                // the client gets no values for output parameters, unlike SQL Server.
                r.Byte();
                TdsType t = TdsType.Read(r);
                parameters[pname] = t.ReadValue(r);
            }
            try
            {
                ExecResult result = session.ExecuteProcedure(name, parameters);
                long rows = 0;
                foreach (ResultSet set in result.ResultSets)
                {
                    WriteResultSet(w, set, false);
                    w.Done(0xFF, 0x0011, 0xC1, set.Rows.Count);
                    rows += set.Rows.Count;
                }
                // The return status written here is always zero, whatever the procedure does,
                // whereas SQL Server sends the procedure's RETURN value.
                w.Byte(0x79); w.Int(0);
                if (result.RowsAffected.HasValue) w.Done(0xFE, 0x0010, 0xC5, result.RowsAffected.Value);
                else w.Done(0xFE, 0, 0xE0, 0);
                Log("exec " + name + " -> " + rows + " rows" +
                    (result.RowsAffected.HasValue ? ", " + result.RowsAffected + " affected" : ""));
            }
            catch (Exception ex)
            {
                w.Stream.SetLength(0);
                WriteError(w, ex, 0xFE, "exec " + name);
            }
        }

        static void WriteResultSet(TdsWriter w, ResultSet set, bool tableMetadata)
        {
            var columns = new List<TdsColumn>();
            for (int i = 0; i < set.Columns.Count; i++) columns.Add(new TdsColumn(set.Columns[i], set.Rows, i, tableMetadata));
            TdsColumn.WriteMetadata(w, columns);
            foreach (object[] row in set.Rows) TdsColumn.WriteRow(w, columns, row);
        }

        void WriteError(TdsWriter w, Exception ex, byte doneToken, string what)
        {
            var sql = ex as SqlErrorException;
            if (sql != null) w.Error(sql.Number, sql.State, sql.Class, sql.Message, sql.Procedure);
            else w.Error(50000, 1, 16, ex.Message, "");
            w.Done(doneToken, 0x0002, doneToken == 0xFE ? 0xE0 : 0, 0);
            Log(what + " -> error " + (sql != null ? sql.Number : 50000) + ": " + ex.Message);
            if (sql == null) Console.WriteLine(ex);
        }

        void TransactionRequest(TdsReader r, TdsWriter w)
        {
            r.AllHeaders();
            int request = r.UShort();
            try
            {
                byte[] descriptor = BitConverter.GetBytes(transaction);
                switch (request)
                {
                    case 5:
                        session.BeginTransaction();
                        transaction = server.NextTransactionId();
                        w.EnvChange(8, BitConverter.GetBytes(transaction), new byte[0]);
                        Log("begin transaction");
                        break;
                    case 7:
                        session.CommitTransaction();
                        transaction = 0;
                        w.EnvChange(9, new byte[0], descriptor);
                        Log("commit");
                        break;
                    case 8:
                        if (session.InTransaction) session.RollbackTransaction();
                        transaction = 0;
                        w.EnvChange(10, new byte[0], descriptor);
                        Log("rollback");
                        break;
                    // Only begin, commit and rollback requests are handled. Other transaction
                    // manager requests, such as save points, get an error here, while SQL Server
                    // serves them.
                    default:
                        throw new SqlErrorException(8509, "Transaction manager request " + request + " is not supported.");
                }
                w.Done(0xFD, 0, 0, 0);
            }
            catch (Exception ex)
            {
                w.Stream.SetLength(0);
                WriteError(w, ex, 0xFD, "transaction request " + request);
            }
        }
    }
}
