// Stand-in for SQL Server: one client connection speaking TDS 7.4 (PRELOGIN without encryption,
// LOGIN7, SQL batch, RPC, ATTENTION). Replies carry the results that Engine computed in SQLite.
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServer
{
    public class TdsSession
    {
        private const int PacketSize = 4096;
        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly Engine engine;
        private byte packetId;

        public TdsSession(TcpClient client, Engine engine)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.engine = engine;
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] message = ReadMessage(out type);
                    if (message == null) break;
                    switch (type)
                    {
                        case 18: Send(PreLoginReply()); break;
                        // The LOGIN7 message is never read, so any user name and password is
                        // accepted and no requested database is honoured, unlike SQL Server, which
                        // authenticates the login.
                        case 16: Send(LoginReply()); break;
                        case 1: Send(Reply(false, () => RunBatch(message))); break;
                        case 3: Send(Reply(true, () => RunRpc(message))); break;
                        // Requests run to completion before the next message is read, so an
                        // ATTENTION cancels nothing here; the reply only acknowledges it with the
                        // DONE attention bit 0x20.
                        case 6: { var w = new TokenWriter(); w.Done(0xFD, 0x20, 0, 0); Send(w.ToArray()); break; }
                        default: { var w = new TokenWriter(); w.Done(0xFD, 0, 0, 0); Send(w.ToArray()); break; }
                    }
                }
            }
            catch (IOException) { }
            catch (Exception e) { Console.Error.WriteLine(e); }
            client.Close();
        }

        private byte[] ReadMessage(out byte type)
        {
            type = 0;
            var body = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadExactly(header)) return null;
                type = header[0];
                var data = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(data)) return null;
                body.Write(data, 0, data.Length);
                if ((header[1] & 1) == 1) return body.ToArray();
            }
        }

        private bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0) return false;
                read += n;
            }
            return true;
        }

        private void Send(byte[] data)
        {
            int offset = 0;
            do
            {
                int size = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + size >= data.Length;
                var packet = new byte[size + 8];
                packet[0] = 4;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                // Every session reports the same SPID, 51, in its packet headers, unlike SQL
                // Server, which gives each connection its own.
                packet[5] = 51;
                packet[6] = ++packetId;
                Buffer.BlockCopy(data, offset, packet, 8, size);
                stream.Write(packet, 0, packet.Length);
                offset += size;
            } while (offset < data.Length);
        }

        private static byte[] PreLoginReply()
        {
            // Options VERSION, ENCRYPTION (2 = not supported), INSTOPT and MARS, then their values.
            return new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                                16, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 };
        }

        private static byte[] LoginReply()
        {
            var w = new TokenWriter();
            // The database reported after login is fixed, whatever database the connection string
            // names, and every session shares the one engine and its store.
            w.EnvChange(1, "SAM", "master");
            w.EnvChangeCollation(Collation);
            w.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
            var ack = new TokenWriter();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0, 0, 4 });
            ack.BVarChar("SQL Server stand-in");
            ack.Bytes(new byte[] { 16, 0, 0, 0 });
            w.Byte(0xAD);
            w.UShort((ushort)ack.Length);
            w.Bytes(ack.ToArray());
            w.Done(0xFD, 0, 0, 0);
            return w.ToArray();
        }

        /// <summary>Runs the request under the engine's lock; a failure becomes an ERROR token.</summary>
        private byte[] Reply(bool rpc, Func<TokenWriter> run)
        {
            lock (engine.Gate)
            {
                try { return run().ToArray(); }
                catch (Exception e)
                {
                    Console.Error.WriteLine("SQL error: " + e.Message);
                    var w = new TokenWriter();
                    // Errors not raised as SqlError go back with number 50000, and every error
                    // carries class 16 and state 1, unlike SQL Server, whose errors have their own
                    // numbers, classes and states.
                    w.Error(e is SqlError s ? s.Number : 50000, e.Message);
                    w.Done(rpc ? (byte)0xFE : (byte)0xFD, 0x2, 0, 0);
                    return w.ToArray();
                }
            }
        }

        private static int SkipAllHeaders(byte[] m)
        {
            return BitConverter.ToInt32(m, 0);
        }

        private TokenWriter RunBatch(byte[] m)
        {
            int start = SkipAllHeaders(m);
            string sql = Encoding.Unicode.GetString(m, start, m.Length - start);
            var results = engine.RunBatch(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
            var w = new TokenWriter();
            for (int i = 0; i < results.Count; i++) w.Result(results[i], 0xFD, i < results.Count - 1);
            if (results.Count == 0) w.Done(0xFD, 0, 0, 0);
            return w;
        }

        private TokenWriter RunRpc(byte[] m)
        {
            var r = new Reader(m) { Pos = SkipAllHeaders(m) };
            var w = new TokenWriter();
            while (r.Pos < m.Length)
            {
                int nameLength = r.UShort();
                // Only the sp_executesql procedure id 10 is known; any other id becomes ?, which
                // then fails in RunProcedure as a procedure that does not exist, where SQL Server
                // would run the system procedure.
                string name = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "?") : r.Unicode(nameLength * 2);
                r.UShort();
                var args = new List<Argument>();
                while (r.Pos < m.Length && m[r.Pos] != 0xFF && m[r.Pos] != 0x80)
                {
                    string paramName = r.Unicode(r.Byte() * 2);
                    byte status = r.Byte();
                    args.Add(new Argument { Name = paramName, Output = (status & 1) == 1, Value = r.Value(r.TypeInfo()) });
                }
                if (r.Pos < m.Length) r.Pos++;
                List<Result> results;
                if (name == "sp_executesql")
                {
                    var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (var a in args.Skip(2)) vars[a.Name.StartsWith("@") ? a.Name : "@" + a.Name] = a.Value;
                    results = engine.RunBatch((string)args[0].Value, vars);
                    // Clearing the arguments means no OUTPUT parameter of sp_executesql comes
                    // back, unlike SQL Server, which returns them.
                    args.Clear();
                }
                else results = engine.RunProcedure(name, args);
                foreach (var res in results) w.Result(res, 0xFF, true);
                w.Byte(0x79);
                // The RETURNSTATUS token always carries 0, whatever the procedure did, while SQL
                // Server sends the procedure's RETURN value.
                w.Int(0);
                ushort ordinal = 0;
                foreach (var a in args)
                {
                    if (a.Output) w.ReturnValue(ordinal, a.Name, a.Value, engine.ParamType(name, a.Name));
                    ordinal++;
                }
                w.Done(0xFE, r.Pos < m.Length ? (ushort)1 : (ushort)0, 0xE0, 0);
            }
            return w;
        }

        /// <summary>Reads the values of RPC parameters.</summary>
        private class Reader
        {
            private readonly byte[] m;
            public int Pos;
            public Reader(byte[] m) { this.m = m; }

            public byte Byte() { return m[Pos++]; }
            public ushort UShort() { Pos += 2; return BitConverter.ToUInt16(m, Pos - 2); }
            public byte[] Take(int n) { var b = new byte[n]; Buffer.BlockCopy(m, Pos, b, 0, n); Pos += n; return b; }
            public string Unicode(int bytes) { Pos += bytes; return Encoding.Unicode.GetString(m, Pos - bytes, bytes); }

            public int[] TypeInfo()
            {
                int type = Byte();
                switch (type)
                {
                    case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
                        return new[] { type, Byte() };
                    case 0x6A: case 0x6C:
                        return new[] { type, Byte(), Byte(), Byte() };
                    case 0x29: case 0x2A: case 0x2B:
                        return new[] { type, 0, 0, Byte() };
                    case 0xA5: case 0xAD:
                        return new[] { type, UShort() };
                    case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                        { int len = UShort(); Pos += 5; return new[] { type, len }; }
                    case 0x22: case 0x23: case 0x63:
                        { Pos += 4; if (type != 0x22) Pos += 5; return new[] { type, -1 }; }
                    case 0x28:
                        return new[] { type, 0 };
                    default:
                        if (FixedLength(type) < 0) throw new SqlError(8016, "The stand-in does not read parameters of TDS type 0x" + type.ToString("X2") + ".");
                        return new[] { type, FixedLength(type) };
                }
            }

            /// <summary>The value length of a fixed-length type; -1 for the others.</summary>
            private static int FixedLength(int type)
            {
                switch (type)
                {
                    case 0x1F: return 0;
                    case 0x30: case 0x32: return 1;
                    case 0x34: return 2;
                    case 0x38: case 0x3A: case 0x3B: case 0x7A: return 4;
                    case 0x3C: case 0x3D: case 0x3E: case 0x7F: return 8;
                    default: return -1;
                }
            }

            public object Value(int[] ti)
            {
                int type = ti[0];
                byte[] data;
                if (type == 0x22 || type == 0x23 || type == 0x63)
                {
                    int len = BitConverter.ToInt32(m, Pos); Pos += 4;
                    if (len == -1) return null;
                    data = Take(len);
                }
                else if (ti[1] == 0xFFFF && (type == 0xA5 || type == 0xA7 || type == 0xE7))
                {
                    ulong total = BitConverter.ToUInt64(m, Pos); Pos += 8;
                    if (total == ulong.MaxValue) return null;
                    var plp = new MemoryStream();
                    for (int chunk; (chunk = BitConverter.ToInt32(m, Pos)) != 0;) { Pos += 4; plp.Write(Take(chunk)); }
                    Pos += 4;
                    data = plp.ToArray();
                }
                else if (type == 0xA5 || type == 0xA7 || type == 0xE7 || type == 0xAD || type == 0xAF || type == 0xEF)
                {
                    int len = UShort();
                    if (len == 0xFFFF) return null;
                    data = Take(len);
                }
                else if (type == 0x1F) return null;
                else if (FixedLength(type) > 0)
                    data = Take(ti[1]);
                else
                {
                    int len = Byte();
                    if (len == 0) return null;
                    data = Take(len);
                }
                return Decode(type, ti, data);
            }

            private static object Decode(int type, int[] ti, byte[] d)
            {
                switch (type)
                {
                    case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(d);
                    case 0xA7: case 0xAF: case 0x23: return Encoding.Latin1.GetString(d);
                    case 0xA5: case 0xAD: case 0x22: return d;
                    case 0x32: case 0x68: return d[0] != 0;
                    case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
                        return d.Length == 1 ? d[0] : d.Length == 2 ? BitConverter.ToInt16(d) : d.Length == 4 ? BitConverter.ToInt32(d) : (object)BitConverter.ToInt64(d);
                    case 0x3B: case 0x3E: case 0x6D:
                        return d.Length == 4 ? BitConverter.ToSingle(d) : BitConverter.ToDouble(d);
                    case 0x3C: case 0x7A: case 0x6E:
                        return (d.Length == 4 ? BitConverter.ToInt32(d) : ((long)BitConverter.ToInt32(d, 0) << 32) | BitConverter.ToUInt32(d, 4)) / 10000m;
                    case 0x3A: case 0x3D: case 0x6F:
                        return d.Length == 4
                            ? Epoch1900.AddDays(BitConverter.ToUInt16(d)).AddMinutes(BitConverter.ToUInt16(d, 2))
                            : Epoch1900.AddDays(BitConverter.ToInt32(d)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, 4) / 0.3));
                    case 0x6A: case 0x6C:
                        {
                            var magnitude = new BigInteger(d.Skip(1).ToArray(), isUnsigned: true);
                            decimal value = (decimal)magnitude / (decimal)BigInteger.Pow(10, ti[3]);
                            return d[0] == 1 ? value : -value;
                        }
                    case 0x24: return new Guid(d);
                    case 0x28: return DateTime.MinValue.AddDays(d[0] | d[1] << 8 | d[2] << 16);
                    case 0x29: case 0x2A: case 0x2B:
                        {
                            int timeLength = ti[3] <= 2 ? 3 : ti[3] <= 4 ? 4 : 5;
                            long units = 0;
                            for (int i = timeLength - 1; i >= 0; i--) units = units << 8 | d[i];
                            var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - ti[3]));
                            if (type == 0x29) return time;
                            return DateTime.MinValue.AddDays(d[timeLength] | d[timeLength + 1] << 8 | d[timeLength + 2] << 16).Add(time);
                        }
                }
                throw new SqlError(8016, "The stand-in does not read parameters of TDS type 0x" + type.ToString("X2") + ".");
            }
        }

        /// <summary>Writes TDS tokens.</summary>
        private class TokenWriter
        {
            private readonly MemoryStream ms = new MemoryStream();
            private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

            public int Length { get { return (int)ms.Length; } }
            public byte[] ToArray() { return ms.ToArray(); }
            public void Byte(byte b) { ms.WriteByte(b); }
            public void Bytes(byte[] b) { ms.Write(b, 0, b.Length); }
            public void UShort(ushort v) { Bytes(BitConverter.GetBytes(v)); }
            public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
            public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
            public void USVarChar(string s) { UShort((ushort)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

            public void Done(byte token, ushort status, ushort command, long count)
            {
                Byte(token); UShort(status); UShort(command); Bytes(BitConverter.GetBytes(count));
            }

            public void EnvChange(byte type, string newValue, string oldValue)
            {
                Byte(0xE3);
                UShort((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
                Byte(type); BVarChar(newValue); BVarChar(oldValue);
            }

            public void EnvChangeCollation(byte[] collation)
            {
                Byte(0xE3); UShort((ushort)(3 + collation.Length)); Byte(7); Byte((byte)collation.Length); Bytes(collation); Byte(0);
            }

            public void Error(int number, string message)
            {
                var e = new TokenWriter();
                e.Int(number); e.Byte(1); e.Byte(16); e.USVarChar(message); e.BVarChar("127.0.0.1"); e.BVarChar(""); e.Int(1);
                Byte(0xAA); UShort((ushort)e.Length); Bytes(e.ToArray());
            }

            /// <summary>A result set (COLMETADATA, ROWs) or a row count, then its DONE token.</summary>
            public void Result(Result r, byte doneToken, bool more)
            {
                ushort status = (ushort)(0x10 | (more ? 1 : 0));
                if (r.Names == null) { Done(doneToken, status, 0xC3, r.Count); return; }
                var kinds = new string[r.Names.Count];
                Byte(0x81);
                UShort((ushort)r.Names.Count);
                for (int i = 0; i < kinds.Length; i++)
                {
                    kinds[i] = Kind(r.DeclTypes.Count > i ? r.DeclTypes[i] : "", r.Rows.Select(row => row[i]).Where(v => v != null).ToList());
                    Int(0); UShort(1);
                    TypeInfo(kinds[i]);
                    BVarChar(r.Names[i]);
                }
                foreach (var row in r.Rows)
                {
                    Byte(0xD1);
                    for (int i = 0; i < kinds.Length; i++) Value(kinds[i], row[i]);
                }
                Done(doneToken, status, 0xC1, r.Rows.Count);
            }

            public void ReturnValue(ushort ordinal, string name, object value, string declType)
            {
                string kind = Kind(declType, value == null ? new List<object>() : new List<object> { value });
                Byte(0xAC); UShort(ordinal); BVarChar(name); Byte(1); Int(0); UShort(1);
                TypeInfo(kind);
                Value(kind, value);
            }

            /// <summary>The column's type from its declared type, or from its values where it has none or they do not fit.</summary>
            private static string Kind(string decl, List<object> values)
            {
                string d = (decl ?? "").ToUpperInvariant();
                string kind = d.Contains("BIGINT") ? "bigint" : d.StartsWith("BIT") ? "bit" : d.Contains("INT") ? "int"
                    : d.Contains("FLOAT") || d.Contains("REAL") || d.Contains("DOUBLE") ? "float"
                    : d.Contains("DEC") || d.Contains("NUMERIC") || d.Contains("MONEY") ? "decimal"
                    : d.Contains("DATE") || d.Contains("TIME") ? "datetime"
                    : d.Contains("BINARY") || d.Contains("IMAGE") || d.Contains("BLOB") ? "binary"
                    : d.Length > 0 ? "text" : null;
                // Column types come from SQLite's declared types or, where those are missing or do
                // not fit, from the values themselves, so a type can differ from the column's SQL
                // Server type; for example, an expression column whose values are all longs within
                // 32 bits is sent as int.
                if (kind != null && values.All(v => Fits(kind, v))) return kind;
                if (values.Count > 0 && values.All(v => Fits("int", v))) return "int";
                if (values.Count > 0 && values.All(v => Fits("bigint", v))) return "bigint";
                if (values.Count > 0 && values.All(v => Fits("float", v))) return "float";
                if (values.Count > 0 && values.All(v => v is byte[])) return "binary";
                return "text";
            }

            private static bool Fits(string kind, object v)
            {
                switch (kind)
                {
                    case "int": return v is long l && l >= int.MinValue && l <= int.MaxValue;
                    case "bigint": return v is long;
                    case "bit": return v is long b && (b == 0 || b == 1);
                    case "float": case "decimal": return v is long || v is double;
                    case "datetime": return v is string s && DateTime.TryParse(s, Inv, DateTimeStyles.None, out _);
                    case "binary": return v is byte[];
                    default: return true;
                }
            }

            private void TypeInfo(string kind)
            {
                switch (kind)
                {
                    case "int": Byte(0x26); Byte(4); break;
                    case "bigint": Byte(0x26); Byte(8); break;
                    case "bit": Byte(0x68); Byte(1); break;
                    case "float": Byte(0x6D); Byte(8); break;
                    case "decimal": Byte(0x6A); Byte(17); Byte(38); Byte(4); break;
                    case "datetime": Byte(0x6F); Byte(8); break;
                    case "binary": Byte(0xA5); UShort(0xFFFF); break;
                    // All text columns go out as nvarchar(max) and all binary columns as
                    // varbinary(max), unlike SQL Server, which sends each column's declared type
                    // and length.
                    default: Byte(0xE7); UShort(0xFFFF); Bytes(Collation); break;
                }
            }

            private void Value(string kind, object v)
            {
                if (kind == "binary" || kind == "text")
                {
                    if (v == null) { Bytes(BitConverter.GetBytes(ulong.MaxValue)); return; }
                    byte[] data = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, Inv));
                    Bytes(BitConverter.GetBytes((ulong)data.Length));
                    if (data.Length > 0) { Int(data.Length); Bytes(data); }
                    Int(0);
                    return;
                }
                if (v == null) { Byte(0); return; }
                switch (kind)
                {
                    case "int": Byte(4); Int((int)(long)v); break;
                    case "bigint": Byte(8); Bytes(BitConverter.GetBytes((long)v)); break;
                    case "bit": Byte(1); Byte((byte)(long)v); break;
                    case "float": Byte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v, Inv))); break;
                    case "decimal":
                        {
                            // Decimals are always declared as precision 38, scale 4 and rounded to
                            // four places, so 1.23456 is sent as 1.2346 whatever scale the column
                            // has in SQL Server.
                            decimal value = Math.Round(Convert.ToDecimal(v, Inv), 4);
                            var magnitude = new BigInteger(Math.Abs(value) * 10000m).ToByteArray(isUnsigned: true);
                            Byte(17); Byte((byte)(value < 0 ? 0 : 1));
                            var bytes = new byte[16];
                            Buffer.BlockCopy(magnitude, 0, bytes, 0, magnitude.Length);
                            Bytes(bytes);
                            break;
                        }
                    case "datetime":
                        {
                            var d = DateTime.Parse((string)v, Inv);
                            Byte(8);
                            Int((d.Date - Epoch1900).Days);
                            Bytes(BitConverter.GetBytes((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)));
                            break;
                        }
                }
            }
        }
    }
}
