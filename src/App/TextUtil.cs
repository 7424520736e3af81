using System;

/// <summary>Small text helpers used by the MIME parser, the mail processor and the data classes.</summary>
internal static class TextUtil
{
    /// <summary>The text, or the default when it is null or blank.</summary>
    internal static string DefaultIfBlank(string text, string defaultText)
    {
        return string.IsNullOrWhiteSpace(text) ? defaultText : text;
    }

    /// <summary>How many times the character occurs in the text.</summary>
    internal static int CountChar(string text, char c)
    {
        int count = 0;
        // A null text counts as empty and gives 0.
        foreach (char x in text ?? "")
            if (x == c) count++;
        return count;
    }

    /// <summary>The part before the separator; without it, the whole text when wholeIfMissing, else "".</summary>
    internal static string TextBefore(string text, string separator, bool wholeIfMissing)
    {
        int i = (text ?? "").IndexOf(separator, StringComparison.Ordinal);
        // A null text gives "", never null. An empty separator is found at index 0, so the result
        // is "".
        return i < 0 ? (wholeIfMissing ? text ?? "" : "") : text.Substring(0, i);
    }

    /// <summary>The part after the separator; without it, the whole text when wholeIfMissing, else "".</summary>
    internal static string TextAfter(string text, string separator, bool wholeIfMissing)
    {
        int i = (text ?? "").IndexOf(separator, StringComparison.Ordinal);
        // Splits at the first match: the part of "a=b=c" after "=" is "b=c".
        return i < 0 ? (wholeIfMissing ? text ?? "" : "") : text.Substring(i + separator.Length);
    }

    /// <summary>The part between the two markers; without them, the whole text when wholeIfMissing, else "".</summary>
    internal static string TextBetween(string text, string start, string end, bool wholeIfMissing)
    {
        string after = TextAfter(text, start, false);
        int i = after.IndexOf(end, StringComparison.Ordinal);
        // TextAfter returns "" when start is missing, so start is checked on the text itself. The
        // part of "x<a>y" between "<" and ">" is "a".
        if (text != null && text.Contains(start) && i >= 0)
            return after.Substring(0, i);
        return wholeIfMissing ? text ?? "" : "";
    }

    /// <summary>The text made safe inside an SQL string literal.</summary>
    internal static string EscapeSqlQuotes(string text)
    {
        // Only doubles single quotes, so "it's" becomes "it''s"; the caller supplies the enclosing
        // quotes.
        return (text ?? "").Replace("'", "''");
    }

    internal static int ParseInt(string text, int defaultValue)
    {
        int value;
        // Text that doesn't parse, or overflows int, gives the default.
        return int.TryParse(text, out value) ? value : defaultValue;
    }
}
