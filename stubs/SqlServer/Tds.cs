// Stands in for Microsoft SQL Server's network side: the TDS 7.4 messages System.Data.SqlClient sends
// (PRELOGIN, LOGIN7, SQL batch, RPC, transaction manager, attention) and the token stream it reads back.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServer;

/// <summary>One client connection: reads its messages, hands them to its Session, sends the tokens back.</summary>
sealed class TdsConnection
{
    /// <summary>
    /// Reads client messages packet by packet, answers PRELOGIN and LOGIN7 itself, and passes
    /// batches, RPCs and transaction requests to the connection's Session. It then writes the
    /// collected tokens back as tabular-result packets. Unlike SQL Server, it offers no encryption,
    /// reports a fixed version and collation, and finishes each message before it reads the next.
    /// </summary>
    static int _lastSpid = 50;
    readonly TcpClient _client;
    readonly NetworkStream _net;
    readonly Databases _dbs;
    readonly int _spid = Interlocked.Increment(ref _lastSpid);
    Session _session;
    int _packetSize = 4096;
    byte _packetId;

    public TdsConnection(TcpClient client, Databases dbs)
    {
        _client = client;
        _net = client.GetStream();
        _dbs = dbs;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, data) = ReadMessage();
                if (data == null) break;
                var o = new Tokens();
                if (type == 0x12) { SendPrelogin(); continue; }
                if (type == 0x10) { Login(data, o); Send(o.ToArray()); if (_session != null) _packetSize = _session.PacketSize; continue; }
                if (_session == null) break;
                if ((status & 0x18) != 0) _session.Reset();
                switch (type)
                {
                    case 0x01:
                        var sql = Encoding.Unicode.GetString(data, SkipHeaders(data), data.Length - SkipHeaders(data));
                        Console.WriteLine($"[{_spid}] batch: {sql}");
                        _session.RunBatch(sql, o);
                        break;
                    case 0x03: Rpc(data, o); break;
                    case 0x0E: Transaction(data, o); break;
                    case 0x06: o.Done(0xFD, 0x20, 0, 0); break;
                    default:
                        o.Message(true, 0, 16, $"The packet type {type} is not supported.", null);
                        o.Done(0xFD, 2, 0, 0);
                        break;
                }
                Send(o.ToArray());
            }
        }
        catch (IOException) { }
        catch (Exception ex) { Console.Error.WriteLine($"[{_spid}] {ex}"); }
        finally
        {
            _session?.Dispose();
            _client.Close();
        }
    }

    (byte, byte, byte[]) ReadMessage()
    {
        var body = new MemoryStream();
        byte type = 0, status = 0;
        bool first = true;
        var h = new byte[8];
        while (true)
        {
            if (!ReadFull(h)) return (0, 0, null);
            var b = new byte[((h[2] << 8) | h[3]) - 8];
            if (!ReadFull(b)) return (0, 0, null);
            if (first) { type = h[0]; status = h[1]; first = false; }
            body.Write(b);
            if ((h[1] & 1) != 0) return (type, status, body.ToArray());
        }
    }

    bool ReadFull(byte[] b)
    {
        int n = 0;
        while (n < b.Length)
        {
            int r = _net.Read(b, n, b.Length - n);
            if (r <= 0) return false;
            n += r;
        }
        return true;
    }

    /// <summary>Sends a reply as tabular-result packets no larger than the agreed packet size.</summary>
    void Send(byte[] data)
    {
        int off = 0, max = _packetSize - 8;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var p = new byte[n + 8];
            p[0] = 0x04;
            p[1] = (byte)(off + n >= data.Length ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
            p[4] = (byte)(_spid >> 8); p[5] = (byte)_spid;
            p[6] = ++_packetId;
            Array.Copy(data, off, p, 8, n);
            _net.Write(p);
            off += n;
        } while (off < data.Length);
    }

    /// <summary>PRELOGIN answer: version 11.0.2100, encryption not supported, no instance, no MARS.</summary>
    void SendPrelogin()
    {
        byte[][] values = { new byte[] { 11, 0, 0x08, 0x34, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] ids = { 0, 1, 2, 4 };
        var o = new Tokens();
        int off = ids.Length * 5 + 1;
        for (int i = 0; i < ids.Length; i++)
        {
            o.U8(ids[i]); o.U8(off >> 8); o.U8(off); o.U8(0); o.U8(values[i].Length);
            off += values[i].Length;
        }
        o.U8(0xFF);
        foreach (var v in values) o.Bytes(v);
        Send(o.ToArray());
    }

    void Login(byte[] d, Tokens o)
    {
        string Str(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
        int packetSize = BitConverter.ToInt32(d, 8);
        // No password is read from LOGIN7; SQL Server checks it against the login.
        string user = Str(40), db = Str(68);
        Console.WriteLine($"[{_spid}] login {user} database '{db}'");
        var session = new Session(_dbs, _spid, user) { PacketSize = packetSize >= 512 && packetSize <= 32767 ? packetSize : 4096 };
        try
        {
            session.Open(db == "" ? "master" : db, o);
        }
        catch (SqlError)
        {
            session.Dispose();
            o.Message(true, 4060, 11, $"Cannot open database \"{db}\" requested by the login. The login failed.", null);
            o.Message(true, 18456, 14, $"Login failed for user '{user}'.", null);
            o.Done(0xFD, 2, 0, 0);
            return;
        }
        o.EnvChange(7, Tokens.Collation, Array.Empty<byte>());
        o.EnvChange(2, "us_english", "");
        o.LoginAck();
        o.EnvChange(4, session.PacketSize.ToString(), "4096");
        o.Done(0xFD, 0, 0, 0);
        _session = session;
    }

    static int SkipHeaders(byte[] d) => d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0;

    void Rpc(byte[] d, Tokens o)
    {
        var r = new PayloadReader(d, SkipHeaders(d));
        while (r.Pos < d.Length)
        {
            int len = r.U16();
            string name = len == 0xFFFF ? ProcById(r.U16()) : r.Chars(len);
            r.U16();
            var ps = new List<Arg>();
            try
            {
                while (r.Pos < d.Length && d[r.Pos] != 0x80 && d[r.Pos] != 0xFF && d[r.Pos] != 0xFE)
                {
                    string pn = r.Chars(r.U8());
                    byte flags = r.U8();
                    ps.Add(new Arg(pn == "" ? null : pn, r.Value(), (flags & 2) != 0));
                }
            }
            catch (SqlError e)
            {
                o.Message(true, e.Number, 16, e.Message, null);
                o.Done(0xFE, 2, 0, 0);
                return;
            }
            Console.WriteLine($"[{_spid}] rpc: {name} " + string.Join(", ", ps.Select(p => $"{p.Name}={p.Value}")));
            _session.Rpc(name, ps, o);
            if (r.Pos < d.Length) r.Pos++;
        }
    }

    /// <summary>
    /// Only procedure id 10 is known; SQL Server also takes ids 1 to 15 for the cursor and prepare
    /// procedures, such as sp_prepexec and sp_execute.
    /// </summary>
    static string ProcById(int id) => id switch
    {
        10 => "sp_executesql",
        _ => throw new SqlError(2812, $"Could not find stored procedure with id {id}."),
    };

    byte[] _txDescriptor = new byte[8];
    long _lastTx;

    void Transaction(byte[] d, Tokens o)
    {
        // Only the request type is read: the isolation level, transaction names and
        // begin-new-transaction flag that follow it are ignored, unlike SQL Server.
        int request = BitConverter.ToUInt16(d, SkipHeaders(d));
        Console.WriteLine($"[{_spid}] transaction request {request}");
        try
        {
            switch (request)
            {
                case 5:
                    _session.Begin();
                    _txDescriptor = BitConverter.GetBytes(++_lastTx);
                    o.EnvChange(8, _txDescriptor, Array.Empty<byte>());
                    break;
                case 7:
                    _session.Commit();
                    o.EnvChange(9, Array.Empty<byte>(), _txDescriptor);
                    break;
                case 8:
                    _session.Rollback();
                    o.EnvChange(10, Array.Empty<byte>(), _txDescriptor);
                    break;
                // A save-transaction request gets a DONE, but no savepoint is made.
                case 9:
                    break;
                default:
                    throw new SqlError(0, $"The transaction request {request} is not supported.");
            }
            o.Done(0xFD, 0, 0, 0);
        }
        catch (Exception ex)
        {
            var e = Session.ToSqlError(ex);
            o.Message(true, e.Number, 16, e.Message, null);
            o.Done(0xFD, 2, 0, 0);
        }
    }
}

/// <summary>Reads the little-endian fields and typed values of an RPC request.</summary>
sealed class PayloadReader
{
    readonly byte[] _d;
    public int Pos;

    public PayloadReader(byte[] d, int pos) { _d = d; Pos = pos; }

    public byte U8() => _d[Pos++];
    public int U16() { Pos += 2; return BitConverter.ToUInt16(_d, Pos - 2); }
    public int I32() { Pos += 4; return BitConverter.ToInt32(_d, Pos - 4); }
    public long I64() { Pos += 8; return BitConverter.ToInt64(_d, Pos - 8); }
    public byte[] Take(int n) { var b = new byte[n]; Array.Copy(_d, Pos, b, 0, n); Pos += n; return b; }
    public string Chars(int n) { Pos += n * 2; return Encoding.Unicode.GetString(_d, Pos - n * 2, n * 2); }
    long Uint(int n) { long v = 0; for (int i = 0; i < n; i++) v |= (long)_d[Pos++] << (8 * i); return v; }

    /// <summary>A TYPE_INFO and its value, as the .NET value SqlClient encoded (null for NULL).</summary>
    public object Value()
    {
        byte type = U8();
        int n;
        switch (type)
        {
            case 0x1F: return null;
            case 0x30: return (long)U8();
            case 0x32: return U8() != 0;
            case 0x34: return (long)(short)U16();
            case 0x38: return (long)I32();
            case 0x7F: return I64();
            case 0x3B: return (double)BitConverter.ToSingle(Take(4));
            case 0x3E: return BitConverter.ToDouble(Take(8));
            case 0x3D: return DateTimeValue(8);
            case 0x3A: return DateTimeValue(4);
            case 0x3C: return MoneyValue(8);
            case 0x7A: return MoneyValue(4);
            case 0x26:
                U8(); n = U8();
                return n switch { 0 => null, 1 => (long)U8(), 2 => (long)(short)U16(), 4 => (long)I32(), _ => I64() };
            case 0x68:
                U8(); n = U8();
                return n == 0 ? null : U8() != 0;
            case 0x6D:
                U8(); n = U8();
                return n == 0 ? null : n == 4 ? BitConverter.ToSingle(Take(4)) : BitConverter.ToDouble(Take(8));
            case 0x6F:
                U8(); n = U8();
                return n == 0 ? null : DateTimeValue(n);
            case 0x6E:
                U8(); n = U8();
                return n == 0 ? null : MoneyValue(n);
            case 0x24:
                U8(); n = U8();
                return n == 0 ? null : new Guid(Take(16));
            case 0x28:
                n = U8();
                return n == 0 ? null : DateTime.MinValue.AddDays(Uint(3));
            case 0x29:
            {
                int scale = U8(); n = U8();
                return n == 0 ? null : TimeValue(n, scale);
            }
            case 0x2A:
            case 0x2B:
            {
                int scale = U8(); n = U8();
                if (n == 0) return null;
                var time = TimeValue(type == 0x2A ? n - 3 : n - 5, scale);
                var dt = DateTime.MinValue.AddDays(Uint(3)) + time;
                if (type == 0x2A) return dt;
                return new DateTimeOffset(dt, TimeSpan.Zero).ToOffset(TimeSpan.FromMinutes((short)U16()));
            }
            case 0x6A:
            case 0x6C:
            {
                U8(); U8(); int scale = U8(); n = U8();
                if (n == 0) return null;
                int sign = U8();
                var v = (decimal)new BigInteger(Take(n - 1), isUnsigned: true) / (decimal)Math.Pow(10, scale);
                return sign == 1 ? v : -v;
            }
            case 0xE7:
            case 0xEF:
            case 0xA7:
            case 0xAF:
            {
                int max = U16(); Take(5);
                var b = max == 0xFFFF ? Plp() : Short();
                if (b == null) return null;
                return type >= 0xE7 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            }
            case 0xA5:
            case 0xAD:
                return U16() == 0xFFFF ? Plp() : Short();
            case 0x63:
            case 0x23:
            {
                I32(); Take(5);
                n = I32();
                if (n == -1) return null;
                var b = Take(n);
                return type == 0x63 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            }
            case 0x22:
                I32(); n = I32();
                return n == -1 ? null : Take(n);
            // Types without a case here, among them xml, sql_variant, user-defined types and
            // table-valued parameters, are refused with error 8016, though SQL Server accepts
            // them.
            default:
                throw new SqlError(8016, $"The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Type 0x{type:X2} is not supported.");
        }
    }

    byte[] Short()
    {
        int n = U16();
        return n == 0xFFFF ? null : Take(n);
    }

    byte[] Plp()
    {
        if ((ulong)I64() == ulong.MaxValue) return null;
        var m = new MemoryStream();
        for (int n = I32(); n != 0; n = I32()) m.Write(Take(n));
        return m.ToArray();
    }

    DateTime DateTimeValue(int n)
    {
        var baseDate = new DateTime(1900, 1, 1);
        if (n == 4) return baseDate.AddDays(U16()).AddMinutes(U16());
        int days = I32();
        uint ticks = (uint)I32();
        return baseDate.AddDays(days).AddTicks((long)Math.Round(ticks * (TimeSpan.TicksPerSecond / 300.0)));
    }

    decimal MoneyValue(int n)
    {
        long v = n == 4 ? I32() : ((long)I32() << 32) | (uint)I32();
        return v / 10000m;
    }

    TimeSpan TimeValue(int n, int scale) => TimeSpan.FromTicks(Uint(n) * (long)Math.Pow(10, 7 - scale));
}

/// <summary>The token stream of one reply.</summary>
sealed class Tokens
{
    /// <summary>SQL_Latin1_General_CP1_CI_AS: LCID 1033, ignore case/kana/width, sort id 52.</summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly MemoryStream _m = new MemoryStream();

    public byte[] ToArray() => _m.ToArray();
    public void U8(int v) => _m.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void I32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); _m.Write(b); }
    public void I64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); _m.Write(b); }
    public void Bytes(byte[] b) => _m.Write(b);
    public void BVar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    void WithLength(int token, Action<Tokens> body)
    {
        var t = new Tokens();
        body(t);
        var b = t.ToArray();
        U8(token); U16(b.Length); Bytes(b);
    }

    /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF); status 1 more, 2 error, 0x10 count, 0x20 attention.</summary>
    public void Done(int token, int status, int curCmd, long count) { U8(token); U16(status); U16(curCmd); I64(count); }

    public void Message(bool error, int number, int severity, string text, string proc) => WithLength(error ? 0xAA : 0xAB, t =>
    {
        // State and line number are always 1, where SQL Server reports the batch line that raised
        // the message.
        t.I32(number); t.U8(1); t.U8(severity);
        t.UsVar(text); t.BVar(Environment.MachineName); t.BVar(proc ?? ""); t.I32(1);
    });

    public void EnvChange(int type, string newValue, string oldValue) => WithLength(0xE3, t => { t.U8(type); t.BVar(newValue); t.BVar(oldValue); });

    public void EnvChange(int type, byte[] newValue, byte[] oldValue) => WithLength(0xE3, t =>
    {
        t.U8(type); t.U8(newValue.Length); t.Bytes(newValue); t.U8(oldValue.Length); t.Bytes(oldValue);
    });

    /// <summary>LOGINACK: T-SQL, TDS 7.4, "Microsoft SQL Server" 11.0.2100 (SQL Server 2012).</summary>
    public void LoginAck() => WithLength(0xAD, t =>
    {
        t.U8(1); t.Bytes(new byte[] { 0x74, 0, 0, 4 }); t.BVar("Microsoft SQL Server"); t.Bytes(new byte[] { 11, 0, 0x08, 0x34 });
    });

    public void ReturnStatus(int v) { U8(0x79); I32(v); }

    /// <summary>COLMETADATA and one ROW per row.</summary>
    public void Result(ResultSet rs)
    {
        U8(0x81); U16(rs.Names.Count);
        for (int i = 0; i < rs.Names.Count; i++)
        {
            // Every column is described as nullable with user type 0, whatever the source column
            // allows; SQL Server reports each column's real nullability.
            I32(0); U16(1);
            switch (rs.Types[i])
            {
                case ColType.Int: U8(0x26); U8(4); break;
                case ColType.BigInt: U8(0x26); U8(8); break;
                case ColType.SmallInt: U8(0x26); U8(2); break;
                case ColType.TinyInt: U8(0x26); U8(1); break;
                case ColType.Bit: U8(0x68); U8(1); break;
                case ColType.Float: U8(0x6D); U8(8); break;
                // All date and time values go out as 8-byte datetime rounded to 1/300 second, so
                // the client sees datetime where SQL Server would send date, time, datetime2 or
                // datetimeoffset.
                case ColType.Date: U8(0x6F); U8(8); break;
                case ColType.Text: U8(0xE7); U16(rs.Long[i] ? 0xFFFF : 8000); Bytes(Collation); break;
                case ColType.Binary: U8(0xA5); U16(rs.Long[i] ? 0xFFFF : 8000); break;
            }
            var name = rs.Names[i];
            BVar(name.Length > 128 ? name.Substring(0, 128) : name);
        }
        foreach (var row in rs.Rows)
        {
            U8(0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                var v = row[i];
                var type = rs.Types[i];
                if (v == null)
                {
                    if (type != ColType.Text && type != ColType.Binary) U8(0);
                    else if (rs.Long[i]) I64(-1);
                    else U16(0xFFFF);
                    continue;
                }
                switch (type)
                {
                    case ColType.Int: U8(4); I32((int)v); break;
                    case ColType.BigInt: U8(8); I64((long)v); break;
                    case ColType.SmallInt: U8(2); U16((short)v); break;
                    case ColType.TinyInt: U8(1); U8((byte)v); break;
                    case ColType.Bit: U8(1); U8((bool)v ? 1 : 0); break;
                    case ColType.Float: U8(8); I64(BitConverter.DoubleToInt64Bits((double)v)); break;
                    case ColType.Date:
                        var dt = (DateTime)v;
                        var ticks = (long)Math.Round(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                        U8(8); I32((int)(dt.Date - new DateTime(1900, 1, 1)).TotalDays); I32((int)Math.Min(ticks, 25919999));
                        break;
                    default:
                        var b = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                        if (!rs.Long[i]) { U16(b.Length); Bytes(b); break; }
                        I64(b.Length);
                        if (b.Length > 0) { I32(b.Length); Bytes(b); }
                        I32(0);
                        break;
                }
            }
        }
    }
}
