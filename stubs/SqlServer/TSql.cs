// Stands in for Microsoft SQL Server (a replacement of a server that can't be had here):
// turns T-SQL into SQLite SQL, and keeps the schema's stored procedures for EXEC.
using System.Globalization;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

record Procedure(string Name, string[] Params, object[] Defaults, string Body);

static class TSql
{
    const RegexOptions CI = RegexOptions.IgnoreCase;
    const string IntType = @"\[?INT(?:EGER)?\]?", Identity = @"IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)";

    // Translation rules, applied in order to the statement text with string literals masked
    // (each literal is \x01N\x02 while the rules run) and comments removed. Add a rule here.
    static readonly (string Pattern, string Replacement)[] Rules =
    {
        (@"(?<![\w@#])N(?=\x01)", ""),                                            // N'text' -> 'text'
        ($@"(\[\w+\]|\w+)\s+{IntType}\s+{Identity}\s*(?:NOT\s+NULL\s+)?PRIMARY\s+KEY(?:\s+(?:NON)?CLUSTERED)?",
            "$1 INTEGER PRIMARY KEY AUTOINCREMENT"),                              // ID INT IDENTITY(1,1) PRIMARY KEY
        ($@"(\[\w+\]|\w+)\s+{IntType}\s+(?:NOT\s+NULL\s+)?PRIMARY\s+KEY(?:\s+(?:NON)?CLUSTERED)?\s+{Identity}",
            "$1 INTEGER PRIMARY KEY AUTOINCREMENT"),                              // ID INT PRIMARY KEY IDENTITY(1,1)
        (@"\(\s*MAX\s*\)", ""),                                                   // NVARCHAR(MAX) -> NVARCHAR
        (@"\b(?:NON)?CLUSTERED\b", ""),
        (@"\b(?:TEXTIMAGE_)?ON\s+\[PRIMARY\]", ""),
        (@"\bWITH\s*\(\s*NOLOCK\s*\)", ""),
        (@"\[dbo\]\.|\bdbo\.", ""),
        (@"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')"),
        (@"\bISNULL\s*\(", "IFNULL("),
        (@"\bLEN\s*\(", "LENGTH("),
        (@"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "last_insert_rowid()"),
        (@"\b(BEGIN|COMMIT|ROLLBACK)\s+TRAN\b", "$1 TRANSACTION"),
        (@"^\s*USE\s+[\w\[\]]+\s*;?", ""),                                        // USE db: one database only
        (@"\bSET\s+(?:(?:NOCOUNT|ANSI_\w+|QUOTED_IDENTIFIER|XACT_ABORT|ARITHABORT|CONCAT_NULL_YIELDS_NULL|NUMERIC_ROUNDABORT|IMPLICIT_TRANSACTIONS)(?:\s*,\s*\w+)*\s+(?:ON|OFF)"
            + @"|(?:DATEFORMAT|DATEFIRST|LOCK_TIMEOUT|TEXTSIZE|LANGUAGE|DEADLOCK_PRIORITY|ROWCOUNT)\s+[-\w]+"
            + @"|IDENTITY_INSERT\s+[\w\[\]\.]+\s+(?:ON|OFF)"
            + @"|TRANSACTION\s+ISOLATION\s+LEVEL\s+(?:READ\s+\w+|REPEATABLE\s+READ|SNAPSHOT|SERIALIZABLE))\s*;?", ""), // SET options: ignored
        (@"\bSELECT(\s+DISTINCT)?\s+TOP\s*\(?\s*(\d+)\s*\)?\s+([^;]*?)\s*(?=;|\z)", "SELECT$1 $3 LIMIT $2"), // TOP n -> LIMIT n at the statement's end
    };

    public static string Translate(string sql)
    {
        var literals = new List<string>();
        string s = Regex.Replace(sql, @"'(?:[^']|'')*'|--[^\n]*|/\*.*?\*/", m =>
        {
            if (m.Value[0] != '\'') return " ";
            literals.Add(m.Value);
            return "\x01" + (literals.Count - 1) + "\x02";
        }, RegexOptions.Singleline);
        foreach (var (pattern, replacement) in Rules)
            s = Regex.Replace(s, pattern, replacement, CI | RegexOptions.Multiline);
        return Regex.Replace(s, "\x01(\\d+)\x02", m => literals[int.Parse(m.Groups[1].Value)]);
    }

    // Splits a script into batches on lines that are just GO.
    public static string[] Batches(string script) => Regex.Split(script, @"^[ \t]*GO[ \t]*;?[ \t]*\r?$", CI | RegexOptions.Multiline);

    static readonly Dictionary<string, Procedure> Procedures = new(StringComparer.OrdinalIgnoreCase);
    static string BareName(string name) => name.Replace("[", "").Replace("]", "").Split('.').Last();

    // CREATE PROCEDURE name @p1 TYPE [= default] [OUTPUT], ... AS [BEGIN] body [END]: kept in memory, not sent to SQLite.
    public static bool TryDefineProcedure(string batch)
    {
        var m = Regex.Match(batch, @"^\s*(?:(?:--[^\n]*|/\*.*?\*/)\s*)*CREATE\s+(?:OR\s+ALTER\s+)?PROC(?:EDURE)?\s+([\w\[\]\.]+)(.*?)\bAS\b(.*)$", CI | RegexOptions.Singleline);
        if (!m.Success) return false;
        var ps = Regex.Matches(m.Groups[2].Value, @"(@\w+)\s+[\w\[\]]+(?:\s*\([^)]*\))?(?:\s*=\s*(N?'(?:[^']|'')*'|[-+.\w]+))?", CI);
        string body = Regex.Replace(m.Groups[3].Value, @"^\s*BEGIN\b(.*)\bEND\s*;?\s*$", "$1", CI | RegexOptions.Singleline);
        var name = BareName(m.Groups[1].Value);
        Procedures[name] = new Procedure(name, ps.Select(p => p.Groups[1].Value).ToArray(),
            ps.Select(p => p.Groups[2].Success ? Literal(p.Groups[2].Value) : null).ToArray(), body);
        return true;
    }

    // EXEC name arg, ... (literal arguments, optionally @param = value, optionally OUTPUT): the procedure and its
    // arguments keyed by parameter name; null when the batch is not an EXEC.
    public static (Procedure, Dictionary<string, object>)? ParseExec(string batch)
    {
        var m = Regex.Match(batch, @"^\s*EXEC(?:UTE)?\s+([\w\[\]\.]+)(.*?)\s*;?\s*$", CI | RegexOptions.Singleline);
        if (!m.Success) return null;
        if (!Procedures.TryGetValue(BareName(m.Groups[1].Value), out var proc))
            throw new Exception($"Could not find stored procedure '{BareName(m.Groups[1].Value)}'.");
        var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < proc.Params.Length; i++) args[proc.Params[i]] = proc.Defaults[i];
        int position = 0, parsed = 0;
        foreach (Match a in Regex.Matches(m.Groups[2].Value, @"\G\s*(?:(@\w+)\s*=\s*)?(N?'(?:[^']|'')*'|[^,\s]+)(?:\s+OUT(?:PUT)?)?\s*(?:,|$)", CI))
        {
            if (!a.Groups[1].Success && position >= proc.Params.Length)
                throw new Exception($"Procedure or function {proc.Name} has too many arguments specified.");
            args[a.Groups[1].Success ? a.Groups[1].Value : proc.Params[position++]] = Literal(a.Groups[2].Value);
            parsed += a.Length;
        }
        if (parsed != m.Groups[2].Length) throw new Exception($"Incorrect syntax in the arguments of {proc.Name} (only literals are supported).");
        return (proc, args);
    }

    // A T-SQL literal as a value: 'text' / N'text', NULL, integer, real; an @variable counts as NULL.
    static object Literal(string s)
    {
        if (s.StartsWith("N'", StringComparison.OrdinalIgnoreCase)) s = s.Substring(1);
        if (s.StartsWith('\'')) return s.Substring(1, s.Length - 2).Replace("''", "'");
        if (s.Equals("NULL", StringComparison.OrdinalIgnoreCase) || s.StartsWith('@')) return null;
        if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) return l;
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
        return s;
    }
}
