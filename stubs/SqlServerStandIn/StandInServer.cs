// Part of the SQL Server stand-in: the TDS side (packets, login, SQL batches, RPC calls, results).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Listens on 127.0.0.1 and serves each client on a thread and a database session of its own.
    /// </summary>
    public class StandInServer
    {
        private const byte PKT_SQLBATCH = 0x01, PKT_RPC = 0x03, PKT_REPLY = 0x04;
        private const byte PKT_LOGIN7 = 0x10, PKT_PRELOGIN = 0x12;
        private const byte STATUS_EOM = 0x01, STATUS_RESET = 0x08;
        private const byte TOKEN_COLMETADATA = 0x81, TOKEN_ROW = 0xD1, TOKEN_ERROR = 0xAA, TOKEN_LOGINACK = 0xAD;
        private const byte TOKEN_ENVCHANGE = 0xE3, TOKEN_RETURNSTATUS = 0x79;
        private const byte TOKEN_DONE = 0xFD, TOKEN_DONEPROC = 0xFE, TOKEN_DONEINPROC = 0xFF;
        private const ushort DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10;
        private static readonly byte[] COLLATION = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly Database _database;
        private TcpListener _listener;

        public StandInServer(string dataFolder)
        {
            _database = new Database(dataFolder);
        }

        /// <summary>
        /// Creates the databases from the script (CreateDatabase.sql beside this program) when the
        /// data folder holds none, then listens.
        /// Port 0 takes a free port. Returns the port.
        /// </summary>
        public int Start(int port)
        {
            _database.Create();
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        #region Connection

        private class Connection
        {
            public NetworkStream Stream;
            public int PacketSize = 4096;
            public byte LastStatus;
            public Session Session;
        }

        private void Serve(TcpClient client)
        {
            Connection conn = new Connection { Stream = client.GetStream() };
            try
            {
                while (true)
                {
                    byte type;
                    byte[] message = ReadMessage(conn, out type);
                    if (message == null) break;
                    if ((conn.LastStatus & STATUS_RESET) != 0 && conn.Session != null) conn.Session.Reset();
                    switch (type)
                    {
                        case PKT_PRELOGIN: Send(conn, PreLoginReply()); break;
                        case PKT_LOGIN7:
                            if (!Login(conn, message)) return;
                            break;
                        case PKT_SQLBATCH: Send(conn, Batch(conn, message)); break;
                        case PKT_RPC: Send(conn, Rpc(conn, message)); break;
                        default: return;
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                if (conn.Session != null) conn.Session.Dispose();
                client.Close();
            }
        }

        /// <summary>Reads packets up to the end of one message; null when the client has gone.</summary>
        private static byte[] ReadMessage(Connection conn, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            bool first = true;
            while (true)
            {
                if (!ReadFully(conn.Stream, header, 8)) return null;
                type = header[0];
                if (first) conn.LastStatus = header[1];
                first = false;
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!ReadFully(conn.Stream, body, body.Length)) return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & STATUS_EOM) != 0) return message.ToArray();
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        private static void Send(Connection conn, TdsWriter reply)
        {
            byte[] data = reply.ToArray();
            int chunk = conn.PacketSize - 8;
            int offset = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(chunk, data.Length - offset);
                bool last = offset + n >= data.Length;
                byte[] packet = new byte[n + 8];
                packet[0] = PKT_REPLY;
                packet[1] = last ? STATUS_EOM : (byte)0;
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                // Bytes 4 and 5 of every reply packet, the SPID, are left at zero. SQL Server puts
                // the session's server process ID there.
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                conn.Stream.Write(packet, 0, packet.Length);
                offset += n;
            } while (offset < data.Length);
        }

        #endregion

        #region Login

        /// <summary>VERSION, ENCRYPTION (not supported), INSTOPT, THREADID and MARS (off).</summary>
        private static TdsWriter PreLoginReply()
        {
            TdsWriter w = new TdsWriter();
            byte[][] options = {
                new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 },
                new byte[4], new byte[] { 0x00 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Byte((byte)i);
                w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
                w.Byte(0); w.Byte((byte)options[i].Length);
                offset += options[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] option in options) w.Bytes(option);
            return w;
        }

        /// <summary>
        /// LOGIN7 with SQL Server authentication against the stand-in's logins; anything else
        /// (Windows authentication among it) fails with error 18456, an Initial Catalog that the
        /// stand-in does not hold with 4060, and the connection closes.
        /// </summary>
        private bool Login(Connection conn, byte[] m)
        {
            int packetSize = BitConverter.ToInt32(m, 8);
            bool integrated = (m[25] & 0x80) != 0;
            string user = LoginString(m, 40, false);
            string password = LoginString(m, 44, true);
            string database = LoginString(m, 68, false);
            if (database.Length == 0) database = Database.SettingsName;
            Session session = _database.Open(user);
            bool failed = integrated || password != session.LoginPassword(user);
            if (failed || !Database.Exists(database))
            {
                session.Dispose();
                TdsWriter fail = new TdsWriter();
                if (failed) Error(fail, 18456, 14, string.Format("Login failed for user '{0}'.", user));
                else Error(fail, 4060, 11, string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", database));
                fail.Append(Done(TOKEN_DONE, DONE_ERROR, 0));
                Send(conn, fail);
                return false;
            }
            conn.Session = session;
            if (packetSize >= 512 && packetSize <= 32767) conn.PacketSize = packetSize;

            TdsWriter w = new TdsWriter();
            EnvChange(w, 1, database, "master");
            TdsWriter collation = new TdsWriter();
            collation.Byte(7); collation.Byte((byte)COLLATION.Length); collation.Bytes(COLLATION); collation.Byte(0);
            w.Byte(TOKEN_ENVCHANGE); w.UShort((ushort)collation.Length); w.Append(collation);
            TdsWriter ack = new TdsWriter();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.BVarChar("Microsoft SQL Server");
            ack.Bytes(new byte[] { 11, 0, 0, 0 });
            w.Byte(TOKEN_LOGINACK); w.UShort((ushort)ack.Length); w.Append(ack);
            EnvChange(w, 4, conn.PacketSize.ToString(), "4096");
            w.Append(Done(TOKEN_DONE, 0, 0));
            Send(conn, w);
            return true;
        }

        private static string LoginString(byte[] m, int at, bool password)
        {
            int offset = BitConverter.ToUInt16(m, at), length = BitConverter.ToUInt16(m, at + 2) * 2;
            byte[] b = new byte[length];
            Buffer.BlockCopy(m, offset, b, 0, length);
            if (password)
            {
                for (int i = 0; i < b.Length; i++)
                {
                    int x = b[i] ^ 0xA5;
                    b[i] = (byte)(((x & 0x0F) << 4) | (x >> 4));
                }
            }
            return Encoding.Unicode.GetString(b);
        }

        private static void EnvChange(TdsWriter w, byte type, string newValue, string oldValue)
        {
            TdsWriter e = new TdsWriter();
            e.Byte(type); e.BVarChar(newValue); e.BVarChar(oldValue);
            w.Byte(TOKEN_ENVCHANGE); w.UShort((ushort)e.Length); w.Append(e);
        }

        #endregion

        #region Requests

        private static TdsWriter Batch(Connection conn, byte[] m)
        {
            TdsReader r = new TdsReader(m);
            r.SkipAllHeaders();
            string sql = Encoding.Unicode.GetString(m, r.Position, m.Length - r.Position);
            TdsWriter w = new TdsWriter();
            try
            {
                List<Result> results = conn.Session.ExecuteBatch(sql);
                for (int i = 0; i < results.Count; i++)
                {
                    WriteResult(w, results[i], TOKEN_DONE, i < results.Count - 1);
                }
            }
            catch (SqlError e)
            {
                Error(w, e.Number, e.Class, e.Message);
                w.Append(Done(TOKEN_DONE, DONE_ERROR, 0));
            }
            return w;
        }

        /// <summary>
        /// RPC calls: sp_executesql (the statement, its parameter list, then the parameters) or a
        /// procedure by name, answered with its results, a return status and DONEPROC.
        /// </summary>
        private static TdsWriter Rpc(Connection conn, byte[] m)
        {
            TdsReader r = new TdsReader(m);
            r.SkipAllHeaders();
            TdsWriter w = new TdsWriter();
            while (r.Position < m.Length)
            {
                ushort nameLength = r.UShort();
                // A procedure given by number becomes sp_executesql only for number 10 and an
                // empty name for any other number. SQL Server runs whichever of its special
                // procedures the number names.
                string name = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "") : r.Unicode(nameLength * 2);
                r.UShort();
                List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
                while (r.Position < m.Length && r.Peek() != 0x80 && r.Peek() != 0xFF)
                {
                    string paramName = r.BVarChar();
                    // The parameter's status flags are skipped. An output parameter therefore gets
                    // no RETURNVALUE token back, which SQL Server would send.
                    r.Byte();
                    parameters.Add(new KeyValuePair<string, object>(paramName, r.TypedValue()));
                }
                try
                {
                    int status;
                    List<Result> results = conn.Session.ExecuteRpc(name, parameters, out status);
                    foreach (Result result in results) WriteResult(w, result, TOKEN_DONEINPROC, true);
                    w.Byte(TOKEN_RETURNSTATUS); w.Int(status);
                    w.Append(Done(TOKEN_DONEPROC, 0, 0));
                }
                catch (SqlError e)
                {
                    Error(w, e.Number, e.Class, e.Message);
                    w.Append(Done(TOKEN_DONEPROC, DONE_ERROR, 0));
                }
                if (r.Position < m.Length) r.Byte();
            }
            return w;
        }

        #endregion

        #region Results

        private static void WriteResult(TdsWriter w, Result result, byte doneToken, bool more)
        {
            ushort more_ = more ? DONE_MORE : (ushort)0;
            if (result.Columns == null)
            {
                w.Append(Done(doneToken, (ushort)(more_ | (result.RowsAffected >= 0 ? DONE_COUNT : 0)), Math.Max(0, result.RowsAffected)));
                return;
            }
            w.Byte(TOKEN_COLMETADATA);
            w.UShort((ushort)result.Columns.Count);
            foreach (Column c in result.Columns)
            {
                // Every column is sent with user type 0 and only the nullable flag set, whatever
                // the column's definition is. SQL Server reports the column's real flags.
                w.Int(0); w.UShort(0x0001);
                switch (c.Type)
                {
                    case ColumnType.SmallInt: w.Byte(0x26); w.Byte(2); break;
                    case ColumnType.Int: w.Byte(0x26); w.Byte(4); break;
                    case ColumnType.BigInt: w.Byte(0x26); w.Byte(8); break;
                    case ColumnType.Bit: w.Byte(0x68); w.Byte(1); break;
                    case ColumnType.DateTime: w.Byte(0x6F); w.Byte(8); break;
                    case ColumnType.VarBinary: w.Byte(0xA5); w.UShort(8000); break;
                    default: w.Byte(0xE7); w.UShort(8000); w.Bytes(COLLATION); break;
                }
                w.BVarChar(c.Name);
            }
            foreach (object[] row in result.Rows)
            {
                w.Byte(TOKEN_ROW);
                for (int i = 0; i < row.Length; i++) WriteValue(w, result.Columns[i].Type, row[i]);
            }
            w.Append(Done(doneToken, (ushort)(more_ | DONE_COUNT), result.Rows.Count));
        }

        private static void WriteValue(TdsWriter w, ColumnType type, object value)
        {
            bool isNull = value == null || value is DBNull;
            switch (type)
            {
                case ColumnType.SmallInt:
                case ColumnType.Int:
                case ColumnType.BigInt:
                    int size = type == ColumnType.SmallInt ? 2 : type == ColumnType.Int ? 4 : 8;
                    w.Byte(isNull ? (byte)0 : (byte)size);
                    if (!isNull) w.Bytes(BitConverter.GetBytes(Convert.ToInt64(value)), size);
                    break;
                case ColumnType.Bit:
                    w.Byte(isNull ? (byte)0 : (byte)1);
                    if (!isNull) w.Byte(Convert.ToInt64(value) != 0 ? (byte)1 : (byte)0);
                    break;
                case ColumnType.DateTime:
                    w.Byte(isNull ? (byte)0 : (byte)8);
                    if (!isNull)
                    {
                        DateTime d = (DateTime)value;
                        w.Int((d.Date - new DateTime(1900, 1, 1)).Days);
                        w.Int((int)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    }
                    break;
                case ColumnType.VarBinary:
                    if (isNull) { w.UShort(0xFFFF); break; }
                    byte[] b = (byte[])value;
                    w.UShort((ushort)b.Length); w.Bytes(b);
                    break;
                default:
                    if (isNull) { w.UShort(0xFFFF); break; }
                    byte[] s = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    w.UShort((ushort)s.Length); w.Bytes(s);
                    break;
            }
        }

        private static TdsWriter Done(byte token, ushort status, long count)
        {
            TdsWriter w = new TdsWriter();
            w.Byte(token); w.UShort(status); w.UShort(0); w.Long(count);
            return w;
        }

        private static void Error(TdsWriter w, int number, byte errorClass, string message)
        {
            TdsWriter e = new TdsWriter();
            e.Int(number); e.Byte(1); e.Byte(errorClass);
            e.UShort((ushort)message.Length); e.Unicode(message);
            e.BVarChar("127.0.0.1"); e.BVarChar(""); e.Int(1);
            w.Byte(TOKEN_ERROR); w.UShort((ushort)e.Length); w.Append(e);
        }

        #endregion
    }

    /// <summary>Little-endian TDS writer.</summary>
    internal class TdsWriter
    {
        private readonly MemoryStream _s = new MemoryStream();
        public int Length { get { return (int)_s.Length; } }
        public byte[] ToArray() { return _s.ToArray(); }
        public void Byte(byte b) { _s.WriteByte(b); }
        public void Bytes(byte[] b) { _s.Write(b, 0, b.Length); }
        public void Bytes(byte[] b, int count) { _s.Write(b, 0, count); }
        public void UShort(ushort v) { Bytes(BitConverter.GetBytes(v)); }
        public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }
        public void Unicode(string s) { Bytes(Encoding.Unicode.GetBytes(s)); }
        public void BVarChar(string s) { Byte((byte)s.Length); Unicode(s); }
        public void Append(TdsWriter other) { Bytes(other.ToArray()); }
    }

    /// <summary>Little-endian TDS reader, with the TYPE_INFO values that SqlClient sends.</summary>
    internal class TdsReader
    {
        private readonly byte[] _m;
        public int Position;
        public TdsReader(byte[] m) { _m = m; }
        public byte Peek() { return _m[Position]; }
        public byte Byte() { return _m[Position++]; }
        public ushort UShort() { ushort v = BitConverter.ToUInt16(_m, Position); Position += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(_m, Position); Position += 4; return v; }
        public byte[] Bytes(int n) { byte[] b = new byte[n]; Buffer.BlockCopy(_m, Position, b, 0, n); Position += n; return b; }
        public string Unicode(int byteCount) { string s = Encoding.Unicode.GetString(_m, Position, byteCount); Position += byteCount; return s; }
        public string BVarChar() { return Unicode(Byte() * 2); }

        public void SkipAllHeaders()
        {
            Position += BitConverter.ToInt32(_m, Position);
        }

        /// <summary>TYPE_INFO followed by the value; a table-valued parameter gives a list of rows.</summary>
        public object TypedValue()
        {
            byte type = Byte();
            SkipTypeInfo(type);
            return Value(type);
        }

        /// <summary>
        /// The rest of a TYPE_INFO after its type byte, for the types that SqlClient sends for the
        /// tool's parameters: int and smallint, bit, datetime, nvarchar, binary and varbinary.
        /// </summary>
        private void SkipTypeInfo(byte type)
        {
            switch (type)
            {
                case 0x26:
                case 0x68:
                case 0x6F:
                    Byte();
                    break;
                case 0xE7:
                    UShort();
                    Bytes(5);
                    break;
                case 0xA5:
                case 0xAD:
                    UShort();
                    break;
            }
        }

        private object Value(byte type)
        {
            switch (type)
            {
                case 0x26:
                case 0x68:
                case 0x6F:
                    int length = Byte();
                    if (length == 0) return DBNull.Value;
                    if (type == 0x6F) return ReadDateTime();
                    byte[] b = Bytes(length);
                    if (type == 0x68) return b[0] != 0;
                    return length == 2 ? BitConverter.ToInt16(b, 0) : (object)BitConverter.ToInt32(b, 0);
                case 0xE7:
                    byte[] text = VarBytes();
                    return text == null ? DBNull.Value : (object)Encoding.Unicode.GetString(text);
                case 0xA5:
                case 0xAD:
                    byte[] bin = VarBytes();
                    return bin == null ? DBNull.Value : (object)bin;
                case 0xF3:
                    return TableValue();
                default:
                    // Parameter types outside this list throw NotSupportedException here. SQL
                    // Server accepts every TDS data type as an RPC parameter.
                    throw new NotSupportedException(string.Format("parameter type 0x{0:X2}", type));
            }
        }

        private DateTime ReadDateTime()
        {
            int days = Int();
            uint ticks = (uint)Int();
            return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * (double)TimeSpan.TicksPerSecond / 300));
        }

        private byte[] VarBytes()
        {
            ushort length = UShort();
            return length == 0xFFFF ? null : Bytes(length);
        }

        /// <summary>TVP: type name, column metadata, optional order tokens, then rows.</summary>
        private List<object[]> TableValue()
        {
            BVarChar(); BVarChar(); BVarChar();
            List<byte> columns = new List<byte>();
            ushort count = UShort();
            if (count != 0xFFFF)
            {
                for (int i = 0; i < count; i++)
                {
                    Int(); UShort();
                    byte type = Byte();
                    SkipTypeInfo(type);
                    columns.Add(type);
                    BVarChar();
                }
            }
            while (Peek() == 0x10 || Peek() == 0x11)
            {
                bool unique = Byte() == 0x10;
                int n = UShort();
                Position += n * (unique ? 3 : 2);
            }
            Byte();
            List<object[]> rows = new List<object[]>();
            while (Byte() == 0x01)
            {
                object[] row = new object[columns.Count];
                for (int i = 0; i < columns.Count; i++)
                {
                    row[i] = Value(columns[i]);
                }
                rows.Add(row);
            }
            return rows;
        }
    }
}
