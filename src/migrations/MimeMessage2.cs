/*
 * Turns raw MIME message text into header values, a decoded body, a list of MimePart objects and
 * the first attachment-like part. The constructor splits the text into lines, or LoadFromFile
 * replaces them. ParseMessage must then be called to fill Subject, FromAddress, ContentType,
 * Charset, Body and Parts; until then they hold empty strings. ParseMessage joins continuation
 * lines, reads headers up to the first empty line, then either decodes a single-part body or cuts
 * the rest at boundary lines into MimePart objects and parses each one. Static helpers read header
 * parameters, decode quoted-printable data and encoded header words, and classify content types by
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Класс для конвертации mime-сообщений в простановки email
/// </summary>
internal sealed class MimeMessage2
{
    /// <summary>
    /// Header name - Content-Description.
    /// </summary>
    internal const string ContentDescriptionHeader = "Content-description";
    /// <summary>
    /// Header name - Content-Disposition.
    /// </summary>
    internal const string ContentDispositionHeader = "Content-disposition";
    /// <summary>
    /// Header name - Content-ID
    /// </summary>
    internal const string ContentIdHeader = "Content-id";
    /// <summary>
    /// Header name - Content-Transfer-Encoding.
    /// </summary>
    internal const string ContentTransferEncodingHeader = "Content-transfer-encoding";
    /// <summary>
    /// Header name - Content-Type.
    /// </summary>
    internal const string ContentTypeHeader = "Content-type";
    /// <summary>
    /// Header name - MIME-Version.
    /// </summary>
    internal const string MimeVersionHeader = "Mime-version";
    /// <summary>
    /// Header name - Subject.
    /// </summary>
    internal const string SubjectHeader = "Subject";
    /// <summary>
    /// Header name - Importance.
    /// </summary>
    internal const string ImportanceHeader = "Importance";
    /// <summary>
    /// Header name - Priority.
    /// </summary>
    internal const string PriorityHeader = "Priority";
    /// <summary>
    /// Header name - Message-ID.
    /// </summary>
    internal const string MessageIdHeader = "Message-Id";
    /// <summary>
    /// Header name - From.
    /// </summary>
    internal const string FromHeader = "From";
    /// <summary>
    /// Header name - To.
    /// </summary>
    internal const string ToHeader = "To";
    /// <summary>
    /// Header name - Return-Path.
    /// </summary>
    internal const string ReturnPathHeader = "Return-path";
    /// <summary>
    /// MIME contents - multipart
    /// </summary>
    internal const string MultipartTypeName = "multipart";
    /// <summary>
    /// MIME contents - Mixed
    /// </summary>
    internal const string MixedSubtype = "mixed";
    /// <summary>
    /// MIME contents - Alternative
    /// </summary>
    internal const string AlternativeSubtype = "alternative";
    /// <summary>
    /// MIME contents - multipart/mixed
    /// </summary>
    internal const string MultipartMixedType = "multipart/mixed";
    /// <summary>
    /// MIME contents - alternative/mixed
    /// </summary>
    internal const string AlternativeMixedType = "alternative/mixed";
    /// <summary>
    /// Mime-Type for body part
    /// </summary>
    internal const string TextPlainType = "text/plain";
    /// <summary>
    /// Mime-Type for body part 
    /// </summary>
    internal const string TextHtmlType = "text/html";
    /// <summary>
    /// Mime-Type for body part
    /// </summary>
    internal const string TextRichTextType = "text/richtext";
    /// <summary>
    /// Mime-Type for body part
    /// </summary>
    internal const string TextXmlType = "text/xml";
    internal const string ImageGifType = "image/gif";
    internal const string ImageJpegType = "image/jpeg";
    internal const string ImageTiffType = "image/tiff";
    internal const string ImagePngType = "image/png";
    internal const string ImageTypeName = "image";
    internal const string MessageTypeName = "message";
    internal const string Rfc822SubtypeName = "rfc822";
    internal const string MessageRfc822Type = "message/rfc822";
    internal const string ApplicationTypeName = "application";
    internal const string ApplicationPdfType = "application/pdf";
    internal const string ApplicationDocType = "application/doc";
    internal const string ApplicationWordType = "application/word";
    internal const string ApplicationXlsType = "application/xls";
    internal const string ApplicationExcelType = "application/excel";
    /// <summary>
    /// ASCII 7-bit
    /// </summary>
    internal const string Encoding7Bit = "7bit";
    internal const string Encoding8Bit = "8bit";
    internal const string EncodingBinary = "binary";
    internal const string EncodingBase64 = "base64";
    internal const string EncodingQuotedPrintable = "quoted-printable";
    /// <summary>
    /// Filled with space and tab by the static constructor; ParseMessage trims header values with
    /// it.
    /// </summary>
    internal static readonly char[] TrimChars;

    /// <summary>
    /// One entry per text line; ParseMessage overwrites it in place with the unfolded lines, so a
    /// second call starts from lines that are already joined.
    /// </summary>
    private readonly List<String> lines;
    /// <summary>
    /// The top-level boundary goes in first; nested boundaries found in part headers are appended
    /// without duplicates, and IsBoundaryLine tests a line against every entry.
    /// </summary>
    private readonly List<String> boundaries;
    /// <summary>
    /// Default NameValueCollection, so lookups ignore case, and a repeated header name yields its
    /// values joined by commas.
    /// </summary>
    private readonly NameValueCollection headers;
    private readonly List<MimePart> parts;
    private readonly String preamble;
    private String transferEncoding;
    private String contentType;
    private String charset;
    private readonly String epilogue;
    private String subject;
    private String body;
    private String fromAddress;
    private readonly String importance;
    private readonly String priority;
    private readonly String messageId;
    /// <summary>
    /// Stays null unless ParseMessage finds a text or binary part whose OutputName is non-empty.
    /// </summary>
    private MimePart firstAttachment;

    /// <summary>
    /// Контентная часть письма
    /// </summary>
    internal List<MimePart> Parts
    {
        get
        {
            return parts;
        }
    }
    internal String Preamble
    {
        get
        {
            return preamble;
        }
    }
    internal String TransferEncoding
    {
        get
        {
            return transferEncoding;
        }
        private set
        {
            transferEncoding = value;
        }
    }
    /// <summary>
    /// Content-Type
    /// </summary>
    internal String ContentType
    {
        get
        {
            return contentType;
        }
        private set
        {
            contentType = value;
        }
    }
    /// <summary>
    /// Кодировка письма
    /// </summary>
    internal String Charset
    {
        get
        {
            return charset;
        }
        private set
        {
            charset = value;
        }
    }
    internal String Epilogue
    {
        get
        {
            return epilogue;
        }
    }
    /// <summary>
    /// Тема письма
    /// </summary>
    internal String Subject
    {
        get
        {
            return subject;
        }
        private set
        {
            subject = value;
        }
    }
    /// <summary>
    /// Текст письма
    /// </summary>
    internal String Body
    {
        get
        {
            return body;
        }
        private set
        {
            body = value;
        }
    }
    /// <summary>
    /// Адрес отправителя
    /// </summary>
    internal String FromAddress
    {
        get
        {
            return fromAddress;
        }
        private set
        {
            fromAddress = value;
        }
    }
    internal String Importance
    {
        get
        {
            return importance;
        }
    }
    internal String Priority
    {
        get
        {
            return priority;
        }
    }
    internal String MessageId
    {
        get
        {
            return messageId;
        }
    }
    internal MimePart FirstAttachment
    {
        get
        {
            return firstAttachment;
        }
        private set
        {
            firstAttachment = value;
        }
    }

    private string sourceText = "";

    /// <summary>
    /// Инициализирует новый экземпляр класса конвертации
    /// </summary>
    /// <param name="text">Текст письма</param>
    internal MimeMessage2(string text)
    {
        sourceText = text;
        // Splits on Environment.NewLine exactly, so any other line ending stays inside the
        // resulting lines.
        String[] textLines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
        int lineIndex = 0;
        boundaries = new List<string>();
        lines = new List<string>();
        parts = new List<MimePart>();
        headers = new NameValueCollection();
        for (; lineIndex < textLines.Length; lineIndex++)
        {
            lines.Add(textLines[lineIndex]);
        }
        // Every string property starts as an empty string, so callers reading them before
        // ParseMessage get empty text rather than null.
        preamble = "";
        Charset = "";
        FromAddress = "";
        ContentType = "";
        importance = "";
        messageId = "";
        priority = "";
        TransferEncoding = "";
        epilogue = "";
        Body = "";
        Subject = "";
        FirstAttachment = null;
    }

    /// <summary>
    /// Открывает файл для распознавания
    /// </summary>
    /// <param name="path">Путь к файлу</param>
    /// <returns>Признак, открылся файл или нет.</returns>
    internal bool LoadFromFile(string path)
    {
        // Any exception gives false. Because Clear runs first, a failed read leaves the message
        // with no lines at all.
        try
        {
            lines.Clear();
            // File.ReadAllLines accepts CR, LF and CRLF endings, unlike the constructor's split on
            // Environment.NewLine.
            String[] fileLines = File.ReadAllLines(path);
            for (int i = 0; i < fileLines.Length; i++)
            {
                lines.Add(fileLines[i]);
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Парсинг открытого файла
    /// </summary>
    /// <returns></returns>
    internal bool ParseMessage()
    {
        string currentHeader;
        int index;
        string boundary;
        // Unfolding pass: a line starting with either ResourceStrings marker is glued onto the
        // last unfolded entry. A NewLine is kept between them only when the previous raw line ends
        // with marker 25219. At index 0 such a line is kept on its own.
        List<string> unfolded = new List<string>();
        int count = 0;
        for (int i = 0; i < lines.Count; i++)
        {
            if (lines[i].StartsWith(ResourceStrings.GetString(25011)) || lines[i].StartsWith(ResourceStrings.GetString(25217)))
            {
                if (i > 0)
                {
                    if (lines[i - 1].EndsWith(ResourceStrings.GetString(25219)))
                    {
                        // count - 1 always addresses the last entry in unfolded, because count
                        // grows only when a line is added.
                        unfolded[count - 1] = unfolded[count - 1] + Environment.NewLine + lines[i];
                    }
                    else
                    {
                        unfolded[count - 1] += lines[i];
                    }
                    continue;
                }
            }
            unfolded.Add(lines[i]);
            count++;
        }
        // The later loops read lines, so they must see the joined form; boundaries and headers are
        // reset so a repeated call does not stack values.
        lines.Clear();
        currentHeader = "";
        boundaries.Clear();
        headers.Clear();
        lines.AddRange(unfolded);
        // index is raised before the empty-line test, so after the loop it points just past the
        // blank separator. Example: three header lines then a blank at position 3 give index 4,
        // the first body line. With no blank line, index equals lines.Count and the body is empty.
        index = 0;
        foreach (String line in lines)
        {
            index++;
            if (string.IsNullOrEmpty(line)) break;
            // A continuation line is decoded and appended to the current header's value. Remove
            // followed by Add leaves exactly one stored value for that name.
            if (line.StartsWith(ResourceStrings.GetString(25011)) || line.StartsWith(Convert.ToString('\t')))
            {
                string value = headers[currentHeader] + DecodeEncodedWords(line);
                headers.Remove(currentHeader);
                headers.Add(currentHeader, value);
                continue;
            }
            // Lines without a colon are ignored. The name keeps its written case and any spaces
            // before the colon.
            int colon = line.IndexOf(':');
            if (colon >= 0)
            {
                string name = line.Substring(0, colon);
                string headerValue = line.Substring(colon + 1).Trim(TrimChars);
                headers.Add(name, headerValue);
                currentHeader = name;
            }
        }
        // The same header value is read three times: for the media type (cut by
        // TextUtil.TextBefore at marker 25328), for the boundary and for the charset.
        ContentType = headers[ResourceStrings.GetString(25269)];
        ContentType = TextUtil.TextBefore(ContentType, ResourceStrings.GetString(25328), true);
        boundary = GetBoundaryParameter(headers[ResourceStrings.GetString(25269)]);
        boundaries.Add(boundary);
        Charset = GetCharsetParameter(headers[ResourceStrings.GetString(25269)]);
        // Without a charset parameter, the name of the ASCII encoding is used, so the single-part
        // decoding below still has an encoding name to look up.
        if (string.IsNullOrWhiteSpace(Charset))
        {
            Charset = Encoding.ASCII.EncodingName;
        }
        // DecodeEncodedWords returns an empty string for a missing header, so TransferEncoding and
        // Subject are never null and the Equals calls below cannot throw.
        TransferEncoding = DecodeEncodedWords(headers[ResourceStrings.GetString(25330)]);
        FromAddress = ExtractEmailAddress(TextUtil.DefaultIfBlank(headers[ResourceStrings.GetString(25108)], ""));
        Subject = DecodeEncodedWords(headers[ResourceStrings.GetString(25107)]);
        Body = "";
        // Single-part message: the body runs from index to the first line equal to marker 25139.
        // Each line is followed by NewLine, and the text is decoded according to TransferEncoding.
        // Parts stays empty on this path.
        if (!IsMultipart(ContentType))
        {
            for (int i = index; i < lines.Count; i++)
            {
                if (lines[i] == ResourceStrings.GetString(25139))
                {
                    break;
                }
                Body = Body + lines[i] + Environment.NewLine;
            }
            if (TransferEncoding.Equals(ResourceStrings.GetString(33075), StringComparison.CurrentCultureIgnoreCase))
            {
                Encoding encoding = GetCharsetEncoding(Charset);
                Body = DecodeQuotedPrintableText(encoding, Body);
            }
            else if (TransferEncoding.Equals(ResourceStrings.GetString(33090), StringComparison.CurrentCultureIgnoreCase))
            {
                Encoding encoding = GetCharsetEncoding(Charset);
                try
                {
                    // Convert.FromBase64String skips white space, so the NewLines joined into Body
                    // do not break the decoding. Bad base64 falls to the catch, whose ASCII round
                    // trip turns every non-ASCII character into '?'.
                    Body = encoding.GetString(Convert.FromBase64String(Body));
                }
                catch
                {
                    Body = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(Body));
                }
            }
            else
            {
                try
                {
                    // Round-trips the text through the named charset. An unknown name throws, and
                    // the catch repeats the round trip with UTF-8 instead.
                    Encoding encoding = Encoding.GetEncoding(Charset);
                    Body = encoding.GetString(encoding.GetBytes(Body));
                }
                catch
                {
                    Body = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(Body));
                }
            }
            return true;
        }
        // Skips the preamble up to the first line equal to marker 33115 plus the top-level
        // boundary, ignoring case. If no such line exists, index reaches the end, no parts are
        // built and Body stays empty.
        while (index < lines.Count)
        {
            if (string.Equals(lines[index], ResourceStrings.GetString(33115) + boundary, StringComparison.OrdinalIgnoreCase))
            {
                index++;
                break;
            }
            index++;
        }
        List<string> partLines = new List<string>();
        while (index < lines.Count)
        {
            string line = lines[index++];
            // A content-type line inside a part may declare a nested boundary. It is recorded so
            // that IsBoundaryLine also splits at that boundary's lines.
            if (line.StartsWith(ResourceStrings.GetString(25269), StringComparison.CurrentCultureIgnoreCase))
            {
                string nestedBoundary = GetBoundaryParameter(line);
                if (nestedBoundary != "" && !boundaries.Contains(nestedBoundary))
                {
                    boundaries.Add(nestedBoundary);
                }
            }
            // The look-ahead closes a part on the line just before a boundary line. That line is
            // added, a MimePart is built from the collected lines with the top-level boundary, and
            // collection restarts.
            if (index < lines.Count && IsBoundaryLine(lines[index]))
            {
                partLines.Add(line);
                MimePart part = new MimePart(partLines, boundary);
                Parts.Add(part);
                partLines.Clear();
                // A boundary line not ending in marker 33115 is left for the next iteration, where
                // the check further down drops it. Otherwise it is a closing line: index steps
                // past it and past any following boundary, marker-prefixed or empty lines,
                // stopping at the first other line.
                if (!lines[index].EndsWith(ResourceStrings.GetString(33115)))
                {
                    continue;
                }
                index++;
                for (; index < lines.Count; index++)
                {
                    if (!IsBoundaryLine(lines[index]) && !lines[index].StartsWith(ResourceStrings.GetString(33115)) && !string.IsNullOrEmpty(lines[index]))
                    {
                        break;
                    }
                }
                continue;
            }
            // Opening boundary lines are never part content; a closing-style line that reaches
            // here is kept as content.
            if (IsBoundaryLine(line) && !line.EndsWith(ResourceStrings.GetString(33115)))
            {
                continue;
            }
            partLines.Add(line);
        }
        // Each part is parsed before its ContentType is used. The first text part fills Body while
        // Body is empty and is never an attachment. Later text or binary parts with a non-empty
        // OutputName compete for FirstAttachment, and the earliest one wins.
        foreach (MimePart part in Parts)
        {
            part.Parse();
            if (IsTextPart(part.ContentType) && Body == "")
            {
                Body = part.Text;
                continue;
            }
            if (!IsBinaryPart(part.ContentType) && !IsTextPart(part.ContentType))
            {
                continue;
            }
            if (FirstAttachment == null && !string.IsNullOrEmpty(part.OutputName))
            {
                FirstAttachment = part;
            }
        }
        return true;
    }

    /// <summary>
    /// Возвращает значение параметра заголовка
    /// </summary>
    /// <param name="headerValue">Значение заголовка</param>
    /// <param name="parameterName">Имя параметра</param>
    /// <returns>Значение параметра или пустая строка</returns>
    internal static string GetHeaderParameter(string headerValue, string parameterName)
    {
        // Null or empty input gives an empty string, so callers can pass a missing header straight
        // in.
        if (string.IsNullOrEmpty(headerValue))
        {
            return "";
        }
        // The first ';'-separated segment that merely contains parameterName, ignoring case, wins.
        // That can be the leading media-type segment, or a segment whose own name only contains
        // the wanted one. Its value is the text TextUtil.TextAfter returns for marker 44532, with
        // double quotes trimmed from both ends.
        string[] parameters = headerValue.Split(new char[] { ';' });
        for (int i = 0; i < parameters.Length; i++)
        {
            string parameter = parameters[i];
            if (parameter.IndexOf(parameterName, StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                string value = TextUtil.TextAfter(parameter, ResourceStrings.GetString(44532), false);
                return value.Trim(new char[] { '"' });
            }
        }
        return "";
    }

    /// <summary>
    /// These four wrappers differ only in the parameter name they take from ResourceStrings.
    /// </summary>
    internal static string GetBoundaryParameter(string headerValue)
    {
        return GetHeaderParameter(headerValue, ResourceStrings.GetString(44371));
    }

    internal static string GetNameParameter(string headerValue)
    {
        return GetHeaderParameter(headerValue, ResourceStrings.GetString(44245));
    }

    internal static string GetCharsetParameter(string headerValue)
    {
        return GetHeaderParameter(headerValue, ResourceStrings.GetString(44072));
    }

    internal static string GetFileNameParameter(string headerValue)
    {
        return GetHeaderParameter(headerValue, ResourceStrings.GetString(44776));
    }

    /// <summary>
    /// Выделяет адрес электронной почты из значения заголовка
    /// </summary>
    /// <param name="value">Значение заголовка</param>
    /// <returns>Адрес или пустая строка</returns>
    internal static string ExtractEmailAddress(string value)
    {
        // The text between markers 44574 and 44563 wins when non-empty. Otherwise the whole value
        // is returned, unless it contains marker 44589 or 44590, in which case the result is
        // empty.
        string address = TextUtil.TextBetween(value, ResourceStrings.GetString(44574), ResourceStrings.GetString(44563), false);
        if (address != "")
        {
            return address;
        }
        if (!value.Contains(ResourceStrings.GetString(44589)) && !value.Contains(ResourceStrings.GetString(44590)))
        {
            return value;
        }
        return "";
    }

    internal static string DecodeQuotedPrintableText(Encoding encoding, string text)
    {
        if (encoding == null)
        {
            return text;
        }
        // A null encoding returns the text unchanged. Otherwise marker 44603 is replaced by 44597,
        // and the text is turned into ASCII bytes, where any non-ASCII character becomes '?'. The
        // bytes are decoded and read back through the given encoding.
        return encoding.GetString(DecodeQuotedPrintableBytes(Encoding.ASCII.GetBytes(text.Replace(ResourceStrings.GetString(44603), ResourceStrings.GetString(44597)))));
    }

    internal static byte[] DecodeQuotedPrintableBytes(byte[] data)
    {
        // Null input gives an empty array instead of throwing.
        if (data == null) return new byte[0];

        MemoryStream output = new MemoryStream();
        MemoryStream input = new MemoryStream(data);
        int current;
        for (current = input.ReadByte(); current > -1; current = input.ReadByte())
        {
            // An '=' takes the next two bytes: CR LF is a soft break and is removed, and a hex
            // pair becomes one byte. Example: "=41" yields 0x41, while "=ZZ" fails byte.Parse and
            // is copied back as "=ZZ".
            if (current == '=')
            {
                byte[] code = new byte[2];
                int read = input.Read(code, 0, 2);
                // If the data ends less than two bytes after an '=', the '=' is dropped and only
                // the bytes actually read are written.
                if (read != 2)
                {
                    output.Write(code, 0, read);
                    continue;
                }
                if (code[0] == 0x0D && code[1] == 0x0A)
                {
                    continue;
                }
                try
                {
                    char symbol = Convert.ToChar(code[0]);
                    String high = symbol.ToString();
                    symbol = Convert.ToChar(code[1]);
                    byte value = byte.Parse(high + symbol.ToString(), NumberStyles.HexNumber);
                    output.WriteByte(value);
                }
                catch
                {
                    output.WriteByte((byte)'=');
                    output.Write(code, 0, 2);
                }
            }
            else
            {
                output.WriteByte((byte)current);
            }
        }

        return output.ToArray();
    }

    /// <summary>
    /// Декодирует одно закодированное слово заголовка
    /// </summary>
    /// <param name="word">Закодированное слово</param>
    /// <returns>Раскодированная строка</returns>
    internal static string DecodeEncodedWord(string word)
    {
        string prefix = ResourceStrings.GetString(44632);
        string suffix = ResourceStrings.GetString(44654);
        // Text that is not wrapped in the resource prefix and suffix comes back only trimmed.
        word = word.Trim();
        if (!word.StartsWith(prefix) || !word.EndsWith(suffix))
        {
            return word;
        }
        word = word.Substring(prefix.Length, word.Length - prefix.Length - suffix.Length);
        int separatorIndex = -1;
        int questionMarks = 0;
        // Finds the second '?' inside the stripped text. Example: "cs?X?data" gives separatorIndex
        // 4, fields "cs" and "X", and payload "data". With fewer than two '?', the stripped text
        // is returned as it is.
        for (int i = 0; i < word.Length; i++)
        {
            if (word[i] == '?')
                questionMarks++;

            if (questionMarks == 2)
            {
                separatorIndex = i;
                break;
            }
        }
        if (separatorIndex <= 0)
        {
            return word;
        }
        String[] fields = word.Substring(0, separatorIndex).Split(new char[] { '?' });
        if (fields.Length != 2)
        {
            return word;
        }
        String charsetName = fields[0].Trim();
        String encodingType = fields[1].Trim();
        word = word.Substring(separatorIndex + 1);
        Encoding encoding = GetCharsetEncoding(charsetName);
        // The encoding type is compared in lower case. One value means quoted-printable, with '_'
        // read as space; the other means base64. Any other type returns the payload undecoded.
        if (encodingType.ToLower() == ResourceStrings.GetString(44651))
        {
            return DecodeQuotedPrintableText(encoding, word.Replace('_', ' '));
        }
        if (encodingType.ToLower() != ResourceStrings.GetString(44656))
        {
            return word;
        }
        // Invalid base64 is swallowed, and the undecoded payload is returned.
        try
        {
            word = encoding.GetString(Convert.FromBase64String(word));
        }
        catch (FormatException)
        {
        }
        return word;
    }

    /// <summary>
    /// Возвращает кодировку по имени; неизвестное имя читается как UTF-8
    /// </summary>
    /// <param name="charset">Имя кодировки</param>
    /// <returns>Кодировка</returns>
    internal static Encoding GetCharsetEncoding(string charset)
    {
        try
        {
            // Encoding.GetEncoding throws ArgumentException, or ArgumentNullException for null,
            // which derives from it, for a name it does not know. Both cases fall back to UTF-8,
            // so callers always get an encoding.
            return Encoding.GetEncoding(charset);
        }
        catch (ArgumentException)
        {
            return Encoding.UTF8;
        }
    }

    /// <summary>
    /// Декодирует все закодированные слова в строке заголовка
    /// </summary>
    /// <param name="text">Строка заголовка</param>
    /// <returns>Раскодированная строка</returns>
    internal static string DecodeEncodedWords(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return "";
        }
        string result = "";
        // When the resource regex matches, only the matched pieces are decoded and concatenated,
        // and text between matches is dropped. With no match, the whole string goes through
        // DecodeEncodedWord.
        MatchCollection matches = Regex.Matches(text, ResourceStrings.GetString(43510));
        if (matches.Count <= 0)
        {
            return DecodeEncodedWord(text);
        }
        for (int i = 0; i < matches.Count; i++)
        {
            result += DecodeEncodedWord(matches[i].Value);
        }
        return result;
    }

    /// <summary>
    /// Matches marker 43296 plus any known boundary, or the same with a trailing marker, ignoring
    /// case. Nested boundaries count as soon as ParseMessage has recorded them.
    /// </summary>
    private bool IsBoundaryLine(string line)
    {
        foreach (string boundary in boundaries)
        {
            if (string.Equals(line, ResourceStrings.GetString(43296) + boundary, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(line, ResourceStrings.GetString(43296) + boundary + ResourceStrings.GetString(43296), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The type tests below match by case-insensitive prefix against ResourceStrings values, so any
    /// subtype under a matching prefix counts.
    /// </summary>
    internal static bool IsMultipart(string type)
    {
        return type.StartsWith(ResourceStrings.GetString(43325), StringComparison.CurrentCultureIgnoreCase);
    }

    internal static bool IsTextPart(string type)
    {
        return type.StartsWith(ResourceStrings.GetString(43334), StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// Unlike the prefix tests, this one needs exact, case-sensitive equality with the resource
    /// value.
    /// </summary>
    internal static bool IsPlainTextType(string type)
    {
        return type == ResourceStrings.GetString(43349);
    }

    internal static bool IsImagePart(string type)
    {
        return type.StartsWith(ResourceStrings.GetString(43149), StringComparison.CurrentCultureIgnoreCase);
    }

    internal static bool IsBinaryPart(string type)
    {
        // True when the type starts with either of the two resource prefixes.
        if (!type.StartsWith(ResourceStrings.GetString(43147), StringComparison.CurrentCultureIgnoreCase))
        {
            return type.StartsWith(ResourceStrings.GetString(43167), StringComparison.CurrentCultureIgnoreCase);
        }
        return true;
    }

    static MimeMessage2()
    {
        TrimChars = new char[] { ' ', '\t' };
    }
}
