// Stands in for Microsoft SQL Server (a replacement of a server that can't be had here):
// picks the SQL Server type of each result column and converts SQLite's values to it.
using System.Globalization;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

static class Results
{
    // Declared column type (first word, upper case) -> kind and size sent to the client (see Col). Add a type here.
    static readonly Dictionary<string, (char Kind, int Size)> DeclaredTypes = new()
    {
        ["INT"] = ('i', 4), ["INTEGER"] = ('i', 4), ["SMALLINT"] = ('i', 4), ["TINYINT"] = ('i', 1), ["BIGINT"] = ('i', 8),
        ["REAL"] = ('f', 8), ["FLOAT"] = ('f', 8), ["DOUBLE"] = ('f', 8),
        ["DECIMAL"] = ('d', 0), ["NUMERIC"] = ('d', 0), ["MONEY"] = ('d', 4), ["SMALLMONEY"] = ('d', 4),
        ["NVARCHAR"] = ('t', 0), ["VARCHAR"] = ('t', 0), ["NCHAR"] = ('t', 0), ["CHAR"] = ('t', 0), ["TEXT"] = ('t', 0), ["NTEXT"] = ('t', 0),
    };

    // A column with a known declared type gets that type; any other (an expression, or a type not in the table)
    // gets one from its values over the whole result: integers -> int (bigint if one does not fit), reals -> float, else nvarchar.
    public static Col Column(string name, string declared, IEnumerable<object> values)
    {
        var m = Regex.Match(declared ?? "", @"^\W*(\w+)[\]\s]*(?:\(\s*\d+\s*,\s*(\d+)\s*\))?");
        if (DeclaredTypes.TryGetValue(m.Groups[1].Value.ToUpperInvariant(), out var t))
            return new Col(name, t.Kind, t.Kind == 'd' && m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : t.Size);
        var present = values.Where(v => v != null).ToList();
        if (present.Count > 0 && present.All(v => v is long))
            return new Col(name, 'i', present.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? 4 : 8);
        if (present.Count > 0 && present.All(v => v is long || v is double)) return new Col(name, 'f', 8);
        return new Col(name, 't', 0);
    }

    public static object Convert(Col col, object v)
    {
        if (v == null) return null;
        var inv = CultureInfo.InvariantCulture;
        switch (col.Kind)
        {
            case 'i':
                long x = v is string s ? long.Parse(s, inv) : System.Convert.ToInt64(v, inv);
                long min = col.Size == 1 ? 0 : col.Size == 4 ? int.MinValue : long.MinValue, max = col.Size == 1 ? 255 : col.Size == 4 ? int.MaxValue : long.MaxValue;
                if (x < min || x > max) throw new OverflowException($"Arithmetic overflow error converting {x} to column '{col.Name}'.");
                return x;
            case 'f': return System.Convert.ToDouble(v, inv);
            case 'd': return System.Convert.ToDecimal(v, inv);
            default: return System.Convert.ToString(v, inv);
        }
    }
}
