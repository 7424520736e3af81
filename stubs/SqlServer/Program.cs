// Stands in for Microsoft SQL Server (a replacement of a server that can't be had here):
// a TDS listener that hands every statement to SQLite.
// Usage: SqlServerStandIn --port 14330 --user hd --password secret --schema HelpDesk.sql --data helpdesk.db
using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

record Options(int Port, string User, string Password, string Schema, string Data);

static class Program
{
    static int Main(string[] args)
    {
        var a = Enumerable.Range(0, args.Length / 2).ToDictionary(i => args[2 * i].TrimStart('-').ToLowerInvariant(), i => args[2 * i + 1]);
        if (!new[] { "port", "user", "password", "schema", "data" }.All(a.ContainsKey))
        {
            Console.Error.WriteLine("usage: SqlServerStandIn --port N --user NAME --password PW --schema FILE.sql --data FILE.db");
            return 2;
        }
        var options = new Options(int.Parse(a["port"]), a["user"], a["password"], a["schema"], a["data"]);
        LoadSchema(options);
        var listener = new TcpListener(IPAddress.Loopback, options.Port);
        listener.Start();
        Console.WriteLine($"listening on 127.0.0.1:{options.Port}");
        Console.Out.Flush();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            new Thread(new Session(client, options).Run) { IsBackground = true }.Start();
        }
    }

    // The schema's procedures are always kept in memory. Its other batches (tables, indexes, seed rows) are run
    // only when the data file holds no table yet, so restarting on an existing file does not create anything twice.
    // A batch that SQLite rejects is reported on stderr and skipped.
    static void LoadSchema(Options options)
    {
        using var db = new SqliteConnection($"Data Source={options.Data};Pooling=False");
        db.Open();
        using (var wal = db.CreateCommand()) { wal.CommandText = "PRAGMA journal_mode=WAL"; wal.ExecuteScalar(); }
        using var count = db.CreateCommand();
        count.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table'";
        bool fresh = (long)count.ExecuteScalar() == 0;
        foreach (var batch in TSql.Batches(File.ReadAllText(options.Schema)))
        {
            if (TSql.TryDefineProcedure(batch) || !fresh || string.IsNullOrWhiteSpace(batch)) continue;
            try
            {
                using var command = db.CreateCommand();
                command.CommandText = TSql.Translate(batch);
                command.ExecuteNonQuery();
            }
            catch (SqliteException e) { Console.Error.WriteLine($"schema batch skipped ({e.Message}): {batch.Trim()}"); }
        }
    }
}
