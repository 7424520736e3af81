// Stands in for Microsoft SQL Server (a replacement of a server that can't be had here):
// TDS packet framing and the few response tokens that SqlClient (TDS 7.4) needs.
using System.Buffers.Binary;
using System.Text;

namespace SqlServerStandIn;

// A result column as sent to the client: Kind 'i' = INTN (Size bytes), 'f' = FLTN 8,
// 'd' = DECIMALN(38, Size), 't' = NVARCHAR(MAX) sent as PLP.
record Col(string Name, char Kind, int Size);

static class Packets
{
    // Reads one client message, joining packets until the end-of-message bit; returns type, first status, payload.
    public static (byte Type, byte Status, byte[] Data) Read(Stream s)
    {
        var data = new MemoryStream();
        var header = new byte[8];
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            s.ReadExactly(header);
            if (first) { type = header[0]; status = header[1]; }
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            s.ReadExactly(body);
            data.Write(body);
            if ((header[1] & 0x01) != 0) return (type, status, data.ToArray());
        }
    }

    // Sends a reply (packet type 0x04) split into packets of the negotiated size.
    public static void Write(Stream s, byte[] payload, int packetSize)
    {
        int chunk = packetSize - 8, off = 0;
        for (byte id = 1; ; id++)
        {
            int n = Math.Min(chunk, payload.Length - off);
            bool last = off + n >= payload.Length;
            var packet = new byte[n + 8];
            // The SPID bytes of the header stay zero, where SQL Server puts the session id.
            packet[0] = 0x04; packet[1] = (byte)(last ? 1 : 0); packet[6] = id;
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)(n + 8));
            Array.Copy(payload, off, packet, 8, n);
            s.Write(packet);
            off += n;
            if (last) break;
        }
        s.Flush();
    }
}

// Builds a reply out of tokens (little-endian, as TDS wants).
sealed class Tokens
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    readonly MemoryStream buf = new();
    readonly BinaryWriter w;
    public Tokens() { w = new BinaryWriter(buf); }
    public byte[] ToArray() { w.Flush(); return buf.ToArray(); }

    static byte[] BVarChar(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
    static byte[] BVarByte(byte[] b) => new[] { (byte)b.Length }.Concat(b).ToArray();

    public void PreLogin()
    {
        // option token -> data: VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS
        var options = new (byte, byte[])[] { (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[4]), (4, new byte[] { 0 }) };
        int offset = options.Length * 5 + 1;
        foreach (var (token, data) in options)
        {
            w.Write(token); w.Write(BinaryPrimitives.ReverseEndianness((ushort)offset)); w.Write(BinaryPrimitives.ReverseEndianness((ushort)data.Length));
            offset += data.Length;
        }
        w.Write((byte)0xFF);
        foreach (var (_, data) in options) w.Write(data);
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write((byte)0xE3); w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type); w.Write(newValue); w.Write(oldValue);
    }
    public void EnvChangeCollation() => EnvChange(7, BVarByte(Collation), new byte[1]); // SqlClient needs it for string parameters
    public void EnvChange(byte type, string newValue, string oldValue) => EnvChange(type, BVarChar(newValue), BVarChar(oldValue));
    public void EnvChangeTran(byte type, long descriptor) // 8 = begin (new value), 9 commit / 10 rollback (old value)
    {
        var d = BVarByte(BitConverter.GetBytes(descriptor)); var none = BVarByte(Array.Empty<byte>());
        if (type == 8) EnvChange(type, d, none); else EnvChange(type, none, d);
    }

    public void LoginAck()
    {
        var name = BVarChar("Microsoft SQL Server");
        w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + name.Length + 4));
        w.Write((byte)1); w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); w.Write(name); w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
    }

    public void Error(int number, byte severity, string message, byte state = 1)
    {
        var text = Encoding.Unicode.GetBytes(message); var server = BVarChar("SqlServerStandIn"); var proc = BVarChar("");
        w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + proc.Length + 4));
        w.Write(number); w.Write(state); w.Write(severity);
        w.Write((ushort)message.Length); w.Write(text); w.Write(server); w.Write(proc); w.Write(1);
    }

    // status: 0x01 more results follow, 0x02 error, 0x10 count is valid, 0x20 attention acknowledged.
    public void Done(ushort status, ushort curCmd = 0, long count = 0)
    {
        w.Write((byte)0xFD); w.Write(status); w.Write(curCmd); w.Write(count);
    }

    public void ColMetadata(List<Col> cols)
    {
        w.Write((byte)0x81); w.Write((ushort)cols.Count);
        foreach (var c in cols)
        {
            // Every column is marked nullable, while SQL Server reports each column's real
            // nullability.
            w.Write(0u); w.Write((ushort)0x0001); // user type, flags: nullable (SqlClient needs it)
            switch (c.Kind)
            {
                case 'i': w.Write((byte)0x26); w.Write((byte)c.Size); break;
                case 'f': w.Write((byte)0x6D); w.Write((byte)8); break;
                case 'd': w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write((byte)c.Size); break;
                default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
            }
            w.Write(BVarChar(c.Name));
        }
    }

    // values are already converted to the column's kind: long, double, decimal, string or null.
    public void Row(List<Col> cols, object[] values)
    {
        w.Write((byte)0xD1);
        for (int i = 0; i < cols.Count; i++)
        {
            object v = values[i];
            switch (cols[i].Kind)
            {
                case 'i' when v == null: case 'f' when v == null: case 'd' when v == null: w.Write((byte)0); break;
                case 'i':
                    long x = (long)v; w.Write((byte)cols[i].Size);
                    if (cols[i].Size == 1) w.Write((byte)x); else if (cols[i].Size == 4) w.Write((int)x); else w.Write(x);
                    break;
                case 'f': w.Write((byte)8); w.Write((double)v); break;
                case 'd':
                    decimal m = (decimal)v, scaled = decimal.Truncate(Math.Abs(Math.Round(m, cols[i].Size)) * (decimal)Math.Pow(10, cols[i].Size));
                    int[] bits = decimal.GetBits(scaled);
                    w.Write((byte)17); w.Write((byte)(m < 0 ? 0 : 1)); w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                    break;
                default:
                    if (v == null) { w.Write(ulong.MaxValue); break; } // PLP NULL
                    var text = Encoding.Unicode.GetBytes((string)v);
                    w.Write((ulong)text.Length);
                    if (text.Length > 0) { w.Write((uint)text.Length); w.Write(text); }
                    w.Write(0u); // PLP terminator
                    break;
            }
        }
    }
}

// Reads an RPC parameter's TYPE_INFO and value (as SqlClient sends them) into what SQLite binds: long, double, string or null.
static class RpcValue
{
    public static object Read(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN: BYTE max length, BYTE length + value
            {
                r.ReadByte();
                byte n = r.ReadByte();
                if (n == 0) return null;
                if (type == 0x6D) return n == 4 ? r.ReadSingle() : r.ReadDouble();
                if (type == 0x6F) // days since 1900-01-01, then 1/300 s (8 bytes) or days and minutes (4 bytes)
                    return (n == 8 ? new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() * 10 / 3.0)
                        : new DateTime(1900, 1, 1).AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16())).ToString("yyyy-MM-dd HH:mm:ss.fff");
                return n switch { 1 => (long)r.ReadByte(), 2 => r.ReadInt16(), 4 => r.ReadInt32(), _ => r.ReadInt64() };
            }
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN: BYTE max length, precision, scale; BYTE length, sign, magnitude
            {
                r.ReadBytes(2);
                byte scale = r.ReadByte(), n = r.ReadByte();
                if (n == 0) return null;
                bool positive = r.ReadByte() == 1;
                var magnitude = new System.Numerics.BigInteger(r.ReadBytes(n - 1).Concat(new byte[] { 0 }).ToArray());
                // A decimal becomes a double here and can lose digits, while SQL Server keeps the
                // exact value.
                return (positive ? 1 : -1) * (double)magnitude / Math.Pow(10, scale);
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: // N/VARCHAR, N/CHAR: USHORT max length, collation; USHORT length or PLP
            {
                ushort max = r.ReadUInt16();
                r.ReadBytes(5);
                byte[] bytes = max == 0xFFFF ? Plp(r) : r.ReadUInt16() is var n && n == 0xFFFF ? null : r.ReadBytes(n);
                return Text(type, bytes);
            }
            case 0x63: case 0x23: // NTEXT, TEXT: LONG max length, collation; LONG length
            {
                r.ReadInt32();
                r.ReadBytes(5);
                int n = r.ReadInt32();
                return Text(type, n < 0 ? null : r.ReadBytes(n));
            }
            // Other types, such as VARBINARY, UNIQUEIDENTIFIER or DATETIME2, are refused here,
            // while SQL Server accepts them as parameters.
            default: throw new Exception($"SqlServerStandIn does not support RPC parameters of TDS type 0x{type:X2}.");
        }
    }

    static string Text(byte type, byte[] bytes) => bytes == null ? null : type is 0xE7 or 0xEF or 0x63 ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);

    // PLP: ULONGLONG total length (all ones = NULL), then chunks of ULONG length, ended by a zero length.
    static byte[] Plp(BinaryReader r)
    {
        if (r.ReadUInt64() == ulong.MaxValue) return null;
        var data = new MemoryStream();
        for (uint n; (n = r.ReadUInt32()) != 0;) data.Write(r.ReadBytes((int)n));
        return data.ToArray();
    }
}
