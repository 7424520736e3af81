using System;
using System.IO;
using System.Text;
using Xunit;

// The project's own MIME parser, fed as InboundMailProcessor feeds it: the mail as MailKit writes it out (lines joined by
// Environment.NewLine, ending with a line break).
public class MimeParserTests
{
    private static MimeMessage2 Parse(params string[] lines)
    {
        // Joined as on the production path, with a line break at the end.
        var mime = new MimeMessage2(string.Join(Environment.NewLine, lines) + Environment.NewLine);
        Assert.True(mime.ParseMessage());
        return mime;
    }

    [Fact]
    public void MultipartMailGivesSubjectSenderBodyAndAttachment()
    {
        MimeMessage2 mime = Parse(
            "From: \"Jane Doe\" <jane@example.com>",
            "To: helpdesk@example.com",
            "Subject: =?UTF-8?B?RHJ1Y2tlciBpbSBCw7xybw==?=",
            " =?UTF-8?Q?_kaputt?=",
            "MIME-Version: 1.0",
            "Content-Type: multipart/mixed;",
            "\tboundary=\"XX\"",
            "",
            "This is a multi-part message in MIME format.",
            "--XX",
            "Content-Type: text/plain; charset=utf-8",
            "Content-Transfer-Encoding: quoted-printable",
            "",
            "Gr=C3=BC=",
            "=C3=9Fe, printer_12 in room 3=3D4 is broken and this line is=",
            " long enough to wrap.",
            "",
            "---------- Forwarded message ---------",
            "From: Bob",
            "--XX",
            "Content-Type: application/pdf;",
            " name=\"=?UTF-8?B?w5xiZXJzaWNodC5wZGY=?=\"",
            "Content-Disposition: attachment;",
            " filename=\"=?UTF-8?B?w5xiZXJzaWNodC5wZGY=?=\"",
            "Content-Transfer-Encoding: base64",
            "",
            "JVBERi0x",
            "LjQK",
            "--XX--");

        Assert.Equal("Drucker im Büro kaputt", mime.Subject);
        Assert.Equal("jane@example.com", mime.FromAddress);
        Assert.StartsWith("Grüße, printer_12 in room 3=4 is broken and this line is long enough to wrap.", mime.Body);
        Assert.Contains("---------- Forwarded message ---------", mime.Body);
        Assert.Contains("From: Bob", mime.Body);

        // The text part counts as a part too.
        Assert.Equal(2, mime.Parts.Count);
        MimePart attachment = mime.FirstAttachment;
        Assert.Same(mime.Parts[1], attachment);
        Assert.Equal("application/pdf", attachment.ContentType);
        // The encoded word in the file name is decoded.
        Assert.Equal("Übersicht.pdf", attachment.DispositionFileName);
        Assert.Equal("Übersicht.pdf", attachment.OutputName);
        // The base64 lines are joined before decoding.
        Assert.Equal("%PDF-1.4\n", Encoding.ASCII.GetString(attachment.RawBytes));
    }

    [Fact]
    public void SinglePartBodyIsDecodedByItsTransferEncoding()
    {
        MimeMessage2 base64 = Parse(
            "From: jane@example.com",
            "Subject: Plain",
            "Content-Type: text/plain; charset=\"utf-8\"",
            "Content-Transfer-Encoding: base64",
            "",
            "SGFsbG8gV2VsdCwgw6TDtsO8");
        Assert.Equal("jane@example.com", base64.FromAddress);
        Assert.Equal("Plain", base64.Subject);
        Assert.Equal("Hallo Welt, äöü", base64.Body);
        // A single-part mail has no parts.
        Assert.Empty(base64.Parts);

        MimeMessage2 quoted = Parse(
            "From: Jane <jane@example.com>",
            "Subject: =?iso-8859-1?Q?Gr=FC=DFe_aus_Bern?=",
            "Content-Type: text/plain; charset=iso-8859-1",
            "Content-Transfer-Encoding: quoted-printable",
            "",
            "Gr=FC=DFe=",
            " aus Bern");
        Assert.Equal("Grüße aus Bern", quoted.Subject);
        Assert.StartsWith("Grüße aus Bern", quoted.Body);
    }

    [Fact]
    public void AnUnknownCharsetIsReadAsUtf8()
    {
        // A charset spelled utf8 is read as UTF-8, in the subject and the body.
        MimeMessage2 multipart = Parse(
            "From: jane@example.com",
            "Subject: =?utf8?Q?Gr=C3=BC=C3=9Fe?=",
            "Content-Type: multipart/mixed; boundary=\"XX\"",
            "",
            "--XX",
            "Content-Type: text/plain; charset=utf8",
            "",
            "Grüße",
            "--XX--");
        Assert.Equal("Grüße", multipart.Subject);
        Assert.StartsWith("Grüße", multipart.Body);

        MimeMessage2 quoted = Parse(
            "From: jane@example.com",
            "Subject: =?utf8?B?R3LDvMOfZQ==?=",
            "Content-Type: text/plain; charset=utf8",
            "Content-Transfer-Encoding: quoted-printable",
            "",
            "Gr=C3=BC=C3=9Fe");
        Assert.Equal("Grüße", quoted.Subject);
        Assert.StartsWith("Grüße", quoted.Body);

        MimeMessage2 base64 = Parse(
            "From: jane@example.com",
            "Subject: Plain",
            "Content-Type: text/plain; charset=utf8",
            "Content-Transfer-Encoding: base64",
            "",
            "R3LDvMOfZQ==");
        Assert.Equal("Grüße", base64.Body);
    }

    [Fact]
    public void TextDeclaredBase64ThatIsNotBase64IsKeptAsItIs()
    {
        MimeMessage2 multipart = Parse(
            "From: jane@example.com",
            "Subject: =?UTF-8?B?not base64?=",
            "Content-Type: multipart/mixed; boundary=\"XX\"",
            "",
            "--XX",
            "Content-Type: text/plain",
            "",
            "See the list.",
            "--XX",
            "Content-Type: text/csv; name=\"list.csv\"",
            "Content-Disposition: attachment; filename=\"list.csv\"",
            "Content-Transfer-Encoding: base64",
            "",
            "a;b;c",
            "--XX--");
        // An encoded word that is not valid base64 is kept as its text.
        Assert.Equal("not base64", multipart.Subject);
        Assert.Equal("list.csv", multipart.FirstAttachment.OutputName);
        // An attachment whose content is not base64 keeps its bytes as written; Trim drops the
        // line break after them.
        Assert.Equal("a;b;c", Encoding.ASCII.GetString(multipart.FirstAttachment.RawBytes).Trim());

        MimeMessage2 single = Parse(
            "From: jane@example.com",
            "Subject: Plain",
            "Content-Type: text/plain",
            "Content-Transfer-Encoding: base64",
            "",
            "Printer jam!");
        // The text is kept as written; StartsWith since a line break may follow.
        Assert.StartsWith("Printer jam!", single.Body);
    }

    [Fact]
    public void AMailWithoutSenderHasNoSenderAddress()
    {
        MimeMessage2 mime = Parse(
            "Subject: Anonymous",
            "Content-Type: text/plain",
            "",
            "Hello");
        // No From header gives an empty string, not null.
        Assert.Equal("", mime.FromAddress);
        Assert.Equal("Anonymous", mime.Subject);
    }

    [Fact]
    public void AMailLoadedFromAFileKeepsItsLastPart()
    {
        string path = Path.GetTempFileName();
        try
        {
            // WriteAllLines ends the file with a line break, as the mail is fed on the production
            // path.
            File.WriteAllLines(path, new[]
            {
                "From: jane@example.com",
                "Subject: Logs",
                "Content-Type: multipart/mixed; boundary=\"XX\"",
                "",
                "--XX",
                "Content-Type: text/plain",
                "",
                "See the log.",
                "--XX",
                "Content-Type: application/octet-stream; name=\"app.log\"",
                "Content-Disposition: attachment; filename=\"app.log\"",
                "Content-Transfer-Encoding: base64",
                "",
                "bG9nCg==",
                "--XX--",
            });
            // The empty text is replaced by what LoadFromFile reads.
            var mime = new MimeMessage2("");
            Assert.True(mime.LoadFromFile(path));
            Assert.True(mime.ParseMessage());

            // The part that the closing boundary ends is kept, so the attachment counts.
            Assert.Equal(2, mime.Parts.Count);
            Assert.Equal("app.log", mime.FirstAttachment.OutputName);
            Assert.Equal("log\n", Encoding.ASCII.GetString(mime.FirstAttachment.RawBytes));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
