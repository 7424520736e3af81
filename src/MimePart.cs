/*
 * Holds one part of a MIME message as raw lines and, once Parse runs, splits them into headers and
 * body, reads type, charset, transfer encoding, content id and disposition from the headers, and
 * decodes the body into Text and RawBytes. The constructor only copies the lines and sets
 * defaults, so the parsed properties stay empty or null until Parse is called. TrySaveTo writes
 * whatever RawBytes Parse left behind. RangeClamping, in the same file, bounds integers and
 * nullable decimals to an inclusive range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using System.IO;

internal sealed class MimePart
{
    /// <summary>
    /// Header names map to values; a folded continuation line is appended to the value of the
    /// header read just before it.
    /// </summary>
    private readonly NameValueCollection headers;

    /// <summary>
    /// A copy of the constructor's list, so later changes to the caller's list do not reach Parse.
    /// </summary>
    internal List<String> Lines { get; }
    internal List<String> BodyLines { get; }
    internal String Boundary { get; }
    internal String ContentType { get; private set; }
    internal String FileName { get; private set; }
    internal String MediaSubtype { get; private set; }
    internal String Charset { get; private set; }
    internal String InnerBoundary { get; private set; }
    internal String TransferEncoding { get; private set; }
    internal String ContentId { get; private set; }
    internal String DispositionType { get; private set; }
    internal String Text { get; private set; }
    internal String DispositionFileName { get; private set; }
    internal Int64 SourceLength { get; }
    internal Byte[] RawBytes { get; private set; }
    internal String OutputName { get; private set; }

    internal MimePart(List<String> lines, String boundary)
    {
        this.Lines = new List<String>();
        this.Lines.AddRange(lines);
        this.Boundary = boundary;
        this.BodyLines = new List<String>();
        this.headers = new NameValueCollection();
        this.ContentType = "";
        this.FileName = "";
        this.MediaSubtype = "";
        this.TransferEncoding = "";
        this.ContentId = "";
        this.DispositionType = "";
        this.DispositionFileName = "";
        // Length of all lines joined without separators and then trimmed, so line breaks are not
        // counted; e.g. lines "ab" and " c " give "ab c", length 4.
        this.SourceLength = String.Join("", lines).Trim().Length;
        this.RawBytes = null;
    }

    /// <summary>
    /// Resets Text and BodyLines first, so calling it again on the same Lines gives the same
    /// result. Walks Lines once in two states: header lines until the first empty line, body lines
    /// after it. Returns false only when round-tripping the body through the part's charset throws.
    /// </summary>
    internal Boolean Parse()
    {
        this.Text = "";
        this.BodyLines.Clear();

        Boolean inHeader = true;
        String lastHeaderName = "";

        foreach (String strLine in this.Lines)
        {
            // A line that starts with the first marker and the boundary is skipped, unless it also
            // starts with the second marker and the boundary.
            if (strLine.StartsWith(ResourceStrings.GetString(43232) + this.Boundary, StringComparison.CurrentCultureIgnoreCase)
                && !strLine.StartsWith(ResourceStrings.GetString(43102) + this.Boundary, StringComparison.CurrentCultureIgnoreCase))
            {
                continue;
            }
            // A line made of the marker, the boundary and the marker again stops the scan, so
            // nothing after it is read.
            if (strLine.StartsWith(ResourceStrings.GetString(43232) + this.Boundary + ResourceStrings.GetString(43232), StringComparison.CurrentCultureIgnoreCase))
            {
                break;
            }

            if (inHeader)
            {
                // Only a truly empty line ends the header block; a whitespace-only line is still
                // treated as a header line.
                if (String.IsNullOrEmpty(strLine))
                {
                    inHeader = false;
                    continue;
                }

                // A continuation line, starting with the resource prefix or a tab, is decoded and
                // appended to the previous header. Remove-then-add keeps a single value under that
                // name.
                if (strLine.StartsWith(ResourceStrings.GetString(43553)) || strLine.StartsWith("\t"))
                {
                    String strJoined = this.headers[lastHeaderName] + MimeMessage2.DecodeEncodedWords(strLine);
                    this.headers.Remove(lastHeaderName);
                    this.headers.Add(lastHeaderName, strJoined);
                    continue;
                }

                // Lines without a colon are dropped. The name keeps any spaces before the colon
                // and the value keeps its leading space, e.g. " x"; values are trimmed later,
                // where they are read.
                Int32 colonIndex = strLine.IndexOf(':');
                if (colonIndex < 0)
                {
                    continue;
                }
                String headerName = strLine.Substring(0, colonIndex);
                String headerValue = strLine.Substring(colonIndex + 1);
                this.headers.Add(headerName, headerValue);
                lastHeaderName = headerName;
            }
            else
            {
                this.BodyLines.Add(strLine);
            }
        }

        // Parameters are cut off here, so the name, boundary and charset readers below are given
        // the full header rather than ContentType.
        this.ContentType = TextUtil.DefaultIfBlank(this.headers[ResourceStrings.GetString(42262)], "").Trim();
        this.ContentType = TextUtil.TextBefore(this.ContentType, ResourceStrings.GetString(42311), true);
        this.MediaSubtype = TextUtil.TextAfter(this.ContentType, ResourceStrings.GetString(42309), false);
        this.FileName = MimeMessage2.DecodeEncodedWords(MimeMessage2.GetNameParameter(this.headers[ResourceStrings.GetString(42262)]));
        this.InnerBoundary = MimeMessage2.GetBoundaryParameter(this.headers[ResourceStrings.GetString(42262)]).Trim();

        // Types starting with this prefix end parsing with success, leaving Charset, the encoding
        // fields, OutputName and RawBytes unset and Text empty.
        if (this.ContentType != null && this.ContentType.StartsWith(ResourceStrings.GetString(42305), StringComparison.CurrentCultureIgnoreCase))
        {
            return true;
        }

        this.Charset = MimeMessage2.GetCharsetParameter(this.headers[ResourceStrings.GetString(42262)]).Trim();
        // With no charset parameter, the ASCII encoding's display name is passed to
        // GetCharsetEncoding instead.
        if (String.IsNullOrWhiteSpace(this.Charset))
        {
            this.Charset = Encoding.ASCII.EncodingName;
        }

        this.TransferEncoding = TextUtil.DefaultIfBlank(this.headers[ResourceStrings.GetString(42331)], "").Trim();
        this.ContentId = TextUtil.DefaultIfBlank(this.headers[ResourceStrings.GetString(42191)], "").Trim();
        this.DispositionType = TextUtil.DefaultIfBlank(this.headers[ResourceStrings.GetString(89409)], "").Trim();
        this.DispositionType = TextUtil.TextBefore(this.DispositionType, ResourceStrings.GetString(42311), true);
        this.DispositionFileName = MimeMessage2.DecodeEncodedWords(MimeMessage2.GetFileNameParameter(TextUtil.DefaultIfBlank(this.headers[ResourceStrings.GetString(89409)], "")));

        // The disposition file name wins; when it is empty, the content-type name is used.
        this.OutputName = String.IsNullOrEmpty(this.DispositionFileName) ? this.FileName : this.DispositionFileName;

        Encoding encoding = MimeMessage2.GetCharsetEncoding(this.Charset);
        // Text is joined before leading blank lines are removed, so that removal changes only
        // BodyLines.
        this.Text = String.Join(Environment.NewLine, this.BodyLines);

        while (this.BodyLines.Count > 0 && String.IsNullOrWhiteSpace(this.BodyLines[0]))
        {
            this.BodyLines.RemoveAt(0);
        }

        // For this transfer encoding, DecodeQuotedPrintableText decodes the text, and RawBytes are
        // the result re-encoded in the part's charset.
        if (this.TransferEncoding.Equals(ResourceStrings.GetString(89274), StringComparison.CurrentCultureIgnoreCase))
        {
            this.Text = MimeMessage2.DecodeQuotedPrintableText(encoding, this.Text);
            this.RawBytes = encoding.GetBytes(this.Text);
        }
        else if (this.TransferEncoding.Equals(ResourceStrings.GetString(89094), StringComparison.CurrentCultureIgnoreCase))
        {
            // The base64 text still holds the newlines that Join inserted, which FromBase64String
            // skips as whitespace. If decoding throws, the undecoded text is kept and RawBytes
            // become its ASCII bytes.
            try
            {
                this.RawBytes = Convert.FromBase64String(this.Text);
                this.Text = encoding.GetString(this.RawBytes);
            }
            catch
            {
                this.RawBytes = Encoding.ASCII.GetBytes(this.Text);
                this.Text = Encoding.ASCII.GetString(this.RawBytes);
            }
        }
        else
        {
            try
            {
                // Any other transfer encoding round-trips the text through the charset, so
                // RawBytes are the body's bytes in that charset.
                this.RawBytes = encoding.GetBytes(this.Text);
                this.Text = encoding.GetString(this.RawBytes);
            }
            catch
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Overwrites strFile with RawBytes and reports any exception through error rather than
    /// throwing. RawBytes stays null when Parse has not run or returned early.
    /// </summary>
    internal Boolean TrySaveTo(String strFile, out String error)
    {
        error = "";
        try
        {
            File.WriteAllBytes(strFile, this.RawBytes);
            return true;
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Reads a message file whose path is a resource string and parses it with MimeMessage2.
    /// Succeeds when both Subject and FromAddress come out non-empty; read errors are not caught.
    /// </summary>
    internal static Boolean CanParseTestMail()
    {
        MimeMessage2 message = new MimeMessage2(File.ReadAllText(ResourceStrings.GetString(88514)));
        message.ParseMessage();
        return message.Subject != "" && message.FromAddress != "";
    }
}

internal static class RangeClamping
{
    /// <summary>
    /// Min ve Max arası pickeder denetimi için metod. Sonucun degerini döndürüyor.
    /// </summary>
    /// <param name="compInt">Kontrol edilecek değer.</param>
    /// <param name="valMin">Minumum değer.</param>
    /// <param name="valMax">Maxumum değer.</param>
    internal static Int32 Clamp(Int32 compInt, Int32 valMin, Int32 valMax)
    {
        // The upper check runs after the lower one, so when valMin exceeds valMax the result is
        // valMax; e.g. Clamp(5, 8, 3) becomes 8, then 3.
        if (compInt < valMin)
        {
            compInt = valMin;
        }
        if (compInt > valMax)
        {
            compInt = valMax;
        }
        return compInt;
    }

    /// <summary>
    /// Min ve Max arası pickeder denetimi için metod. Sonucun degerini döndürüyor. Nullable.
    /// </summary>
    /// <param name="compDec">Kontrol edilecek değer. Nullable.</param>
    /// <param name="valMin">Minumum değer. Nullable değil.</param>
    /// <param name="valMax">Maximum değer. Nullable değil.</param>
    internal static Decimal ClampNullable(Decimal? compDec, Decimal valMin, Decimal valMax)
    {
        // ClampNullable(12, 1, 9) gives 9 and ClampNullable(4, 1, 9) gives 4.
        if (compDec.HasValue)
        {
            if (compDec < valMin)
            {
                compDec = valMin;
            }
            if (compDec > valMax)
            {
                compDec = valMax;
            }
            return compDec.Value;
        }

        // A null input yields valMin rather than null; e.g. ClampNullable(null, 1, 9) is 1.
        return valMin;

    }
}
