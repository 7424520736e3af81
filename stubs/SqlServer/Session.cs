// Stands in for Microsoft SQL Server (a replacement of a server that can't be had here):
// one client connection, served by its own SQLite connection on the data file.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn;

sealed class Session(TcpClient client, Options options)
{
    readonly NetworkStream net = client.GetStream();
    SqliteConnection db;
    int packetSize = 4096;
    long transactionId;

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, data) = Packets.Read(net);
                var reply = new Tokens();
                switch (type)
                {
                    case 0x12: reply.PreLogin(); break;
                    case 0x10: if (!Login(data, reply)) { Send(reply); return; } break;
                    case 0x01: ResetIfAsked(status, reply); Batch(Encoding.Unicode.GetString(data[AllHeaders(data)..]), reply); break;
                    case 0x03: ResetIfAsked(status, reply); Rpc(data, reply); break;
                    case 0x0E: ResetIfAsked(status, reply); TransactionRequest(data, reply); break;
                    case 0x06: reply.Done(0x20); break; // attention: we never run in the background, so just acknowledge
                    default: reply.Error(50000, 16, $"SqlServerStandIn does not support TDS request type 0x{type:X2}."); reply.Done(0x02); break;
                }
                Send(reply);
            }
        }
        catch (Exception e) when (e is IOException or EndOfStreamException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine($"session: {e}"); }
        finally { db?.Dispose(); client.Dispose(); }
    }

    void Send(Tokens reply) => Packets.Write(net, reply.ToArray(), packetSize);
    static int AllHeaders(byte[] data) => BitConverter.ToInt32(data, 0); // ALL_HEADERS starts with its total length

    bool Login(byte[] d, Tokens reply)
    {
        string Field(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
        string user = Field(40), database = Field(68);
        // The password is obfuscated: each byte had its nibbles swapped, then was XORed with 0xA5.
        var pw = d.Skip(BitConverter.ToUInt16(d, 44)).Take(BitConverter.ToUInt16(d, 46) * 2).Select(b => (byte)((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4)).ToArray();
        if (user != options.User || Encoding.Unicode.GetString(pw) != options.Password)
        {
            reply.Error(18456, 14, $"Login failed for user '{user}'.");
            reply.Done(0x02);
            return false;
        }
        db = new SqliteConnection($"Data Source={options.Data};Pooling=False");
        db.Open();
        raw.sqlite3_busy_timeout(db.Handle, 10000);
        int requested = BitConverter.ToInt32(d, 8);
        // Any database name is accepted and reported as the current one. SQL Server instead
        // refuses a login to a database that does not exist.
        reply.EnvChange(1, database.Length > 0 ? database : "master", "master");
        reply.EnvChangeCollation();
        reply.LoginAck();
        if (requested >= 512 && requested <= 32767)
        {
            reply.EnvChange(4, requested.ToString(CultureInfo.InvariantCulture), packetSize.ToString(CultureInfo.InvariantCulture));
            packetSize = requested;
        }
        reply.Done(0);
        return true;
    }

    // A pooled connection handed out again carries the reset bit: like sp_reset_connection, drop an open transaction.
    void ResetIfAsked(byte status, Tokens reply)
    {
        if ((status & 0x08) == 0) return;
        if (raw.sqlite3_get_autocommit(db.Handle) == 0) raw.sqlite3_exec(db.Handle, "ROLLBACK");
        reply.EnvChange(18, new byte[1], new byte[1]); // reset acknowledged (two empty B_VARBYTE values)
    }

    void TransactionRequest(byte[] d, Tokens reply)
    {
        ushort request = BitConverter.ToUInt16(d, AllHeaders(d));
        // Only begin, commit and rollback are handled. The isolation level in a begin request is
        // ignored, and save points are refused, though SQL Server supports both.
        var (sql, env) = request switch { 5 => ("BEGIN IMMEDIATE", (byte)8), 7 => ("COMMIT", (byte)9), 8 => ("ROLLBACK", (byte)10), _ => (null, (byte)0) };
        if (sql == null) { reply.Error(50000, 16, $"Transaction request {request} is not supported."); reply.Done(0x02); return; }
        if (raw.sqlite3_exec(db.Handle, sql) != raw.SQLITE_OK) { reply.Error(50000, 16, raw.sqlite3_errmsg(db.Handle).utf8_to_string()); reply.Done(0x02); return; }
        if (request == 5) transactionId++;
        reply.EnvChangeTran(env, transactionId);
        reply.Done(0);
    }

    void Batch(string text, Tokens reply)
    {
        // Every batch failure is reported as error 2812, whatever its cause. SQL Server sends the
        // number of the actual error.
        try
        {
            var call = TSql.ParseExec(text);
            if (call is var (proc, args)) Execute(TSql.Translate(proc.Body), args, reply);
            else Execute(TSql.Translate(text), null, reply);
        }
        catch (Exception e) { reply.Error(2812, 16, e.Message); reply.Done(0x02); }
    }

    // RPC request: only sp_executesql (proc id 10), as SqlClient sends a text command with parameters:
    // @stmt, @params (the declarations, not needed here), then the values, bound to SQLite by name.
    void Rpc(byte[] d, Tokens reply)
    {
        try
        {
            var r = new BinaryReader(new MemoryStream(d, AllHeaders(d), d.Length - AllHeaders(d)));
            ushort nameLength = r.ReadUInt16();
            if (nameLength != 0xFFFF || r.ReadUInt16() != 10) throw new Exception("SqlServerStandIn supports only sp_executesql as an RPC.");
            r.ReadUInt16(); // option flags
            var values = new List<(string Name, object Value)>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                // Output parameters are never sent back, while SQL Server returns their values to
                // the client.
                r.ReadByte(); // status flags
                values.Add((name, RpcValue.Read(r)));
            }
            var args = values.Skip(2).ToDictionary(v => v.Name, v => v.Value, StringComparer.OrdinalIgnoreCase);
            Execute(TSql.Translate((string)values[0].Value), args, reply);
        }
        catch (Exception e) { reply.Error(50000, 16, e.Message); reply.Done(0x02); }
    }

    // Runs the statements one by one: each gives COLMETADATA/ROW.../DONE or a DONE with its row count.
    // A statement's DONE is written once it is known whether another result follows (DONE_MORE).
    void Execute(string sql, Dictionary<string, object> args, Tokens reply)
    {
        (ushort Status, ushort Cmd, long Count)? pending = null;
        void Flush(ushort more) { if (pending is var (s, c, n)) reply.Done((ushort)(s | more), c, n); pending = null; }
        try
        {
            for (string rest = sql; !string.IsNullOrWhiteSpace(rest);)
            {
                string before = rest;
                if (raw.sqlite3_prepare_v2(db.Handle, before, out sqlite3_stmt stmt, out rest) != raw.SQLITE_OK) throw Failure();
                using (stmt)
                {
                    if (stmt.IsInvalid) continue; // only whitespace or comments were left
                    for (int i = 1; i <= raw.sqlite3_bind_parameter_count(stmt); i++)
                        Bind(stmt, i, args != null && args.TryGetValue(raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string() ?? "", out var v) ? v : null);
                    int n = raw.sqlite3_column_count(stmt), rc;
                    var rows = new List<object[]>();
                    while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                        rows.Add(Enumerable.Range(0, n).Select(i => Value(stmt, i)).ToArray());
                    if (rc != raw.SQLITE_DONE) throw Failure();
                    if (n > 0)
                    {
                        var cols = Enumerable.Range(0, n).Select(i => Results.Column(raw.sqlite3_column_name(stmt, i).utf8_to_string(),
                            raw.sqlite3_column_decltype(stmt, i).utf8_to_string(), rows.Select(r => r[i]))).ToList();
                        foreach (var r in rows) for (int i = 0; i < n; i++) r[i] = Results.Convert(cols[i], r[i]);
                        Flush(0x01);
                        reply.ColMetadata(cols);
                        foreach (var r in rows) reply.Row(cols, r);
                        pending = (0x10, 0xC1, rows.Count); // 0xC1: SELECT, whose count SqlClient leaves out of RecordsAffected
                    }
                    else
                    {
                        Flush(0x01);
                        bool dml = Regex.IsMatch(before, @"^\s*(INSERT|UPDATE|DELETE|REPLACE)\b", RegexOptions.IgnoreCase);
                        pending = ((ushort)(dml ? 0x10 : 0), (ushort)(dml ? 0xC3 : 0), dml ? raw.sqlite3_changes(db.Handle) : 0);
                    }
                }
            }
            if (pending == null) pending = (0, 0, 0);
            Flush(0);
        }
        catch (Exception e)
        {
            Flush(0x01);
            reply.Error(50000, 16, e.Message);
            reply.Done(0x02);
        }
    }

    Exception Failure() => new Exception(raw.sqlite3_errmsg(db.Handle).utf8_to_string());

    static void Bind(sqlite3_stmt stmt, int i, object v)
    {
        if (v is long l) raw.sqlite3_bind_int64(stmt, i, l);
        else if (v is double d) raw.sqlite3_bind_double(stmt, i, d);
        else if (v is string s) raw.sqlite3_bind_text(stmt, i, s);
        else raw.sqlite3_bind_null(stmt, i);
    }

    static object Value(sqlite3_stmt stmt, int i) => raw.sqlite3_column_type(stmt, i) switch
    {
        raw.SQLITE_NULL => null,
        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(stmt, i),
        raw.SQLITE_FLOAT => raw.sqlite3_column_double(stmt, i),
        raw.SQLITE_BLOB => Convert.ToHexString(raw.sqlite3_column_blob(stmt, i)),
        _ => raw.sqlite3_column_text(stmt, i).utf8_to_string(),
    };
}
