using System;
using System.Text;
using Xunit;

// The project's own MIME parser, fed as InboundMailProcessor feeds it: the mail as MailKit writes it out (lines joined by
// Environment.NewLine, ending with a line break).
public class MimeParserTests
{
    private static MimeMessage2 Parse(params string[] lines)
    {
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

        Assert.Equal(2, mime.Parts.Count);
        MimePart attachment = mime.RootPart;
        Assert.Same(mime.Parts[1], attachment);
        Assert.Equal("application/pdf", attachment.ContentType);
        Assert.Equal("Übersicht.pdf", attachment.DecodedName);
        Assert.Equal("Übersicht.pdf", attachment.OutputName);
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
}
