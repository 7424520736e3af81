using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The inbound mail service end to end: mails written into the Dovecot mailbox, one ProcessInbox as the timer calls it
// (status lines to the log file, as the main window passes them), then the rows, the files and the notifications that
// the SMTP server stored.
public class InboundMailTests : IDisposable
{
    /// <summary>
    /// Without HD_SERVICES the services are looked for under /tmp.
    /// </summary>
    static readonly string Services = Environment.GetEnvironmentVariable("HD_SERVICES") ?? "/tmp/hd-services";
    static readonly string Maildir = Path.Combine(Services, "mail/helpdesk/Maildir");
    /// <summary>
    /// Each test instance gets its own number, so addresses, subjects and codes match only this
    /// test's rows and mails.
    /// </summary>
    readonly string n = UserRequestDaoTests.NewId().ToString();
    readonly string work = Path.Combine(Path.GetTempPath(), "inbound-" + Guid.NewGuid().ToString("N"));
    readonly List<int> parameters = new List<int>();
    readonly List<string> log = new List<string>();
    /// <summary>
    /// Tests replace the shared static settings; Dispose puts these back.
    /// </summary>
    readonly ConfigStore.Settings saved = ConfigStore.settings;
    bool result;

    public InboundMailTests()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        // Mails left by an earlier test would otherwise become requests of this run.
        EmptyMaildir();
        // The mail server reads and moves the files as the mail user, so they must belong to it.
        Process.Start("chown", "-R mail:mail " + Maildir).WaitForExit();
        foreach (string folder in new[] { "raw", "share", "storage/Upload", "storage/Archive" })
            Directory.CreateDirectory(Path.Combine(work, folder));
        ConfigStore.settings = new ConfigStore.Settings();
        // Unsubscribed in Dispose, otherwise this list would keep collecting the lines of later
        // tests.
        ConfigStore.logger.LineWritten += log.Add;
    }

    public void Dispose()
    {
        ConfigStore.logger.LineWritten -= log.Add;
        ConfigStore.settings = saved;
        // Parameter rows exist only once Run has saved them.
        if (parameters.Count > 0)
            DbHelper.ExecuteNonQuery("DELETE FROM TApplicationParam WHERE ID IN (" + string.Join(", ", parameters) + ")");
        Directory.Delete(work, true);
    }

    static void EmptyMaildir()
    {
        foreach (string folder in new[] { "new", "cur", "tmp" })
        {
            Directory.CreateDirectory(Path.Combine(Maildir, folder));
            foreach (string file in Directory.GetFiles(Path.Combine(Maildir, folder)))
                File.Delete(file);
        }
    }

    static void Deliver(string from, string subject, string body, params string[] attachments)
    {
        string text = "From: " + from + "\nTo: helpdesk@localhost\n" + (subject == null ? "" : "Subject: " + subject + "\n")
            + "MIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"B\"\n\n--B\nContent-Type: text/plain; charset=utf-8\n\n" + body + "\n";
        foreach (string name in attachments)
            text += "--B\nContent-Type: application/octet-stream; name=\"" + name + "\"\nContent-Disposition: attachment; filename=\"" + name
                + "\"\nContent-Transfer-Encoding: base64\n\n" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("content of " + name)) + "\n";
        string path = Path.Combine(Maildir, "new", DateTime.UtcNow.Ticks + "." + Guid.NewGuid().ToString("N") + ".localhost");   // in the order of delivery
        File.WriteAllText(path, text + "--B--\n");
        // Each new file needs the same owner as the folder, or the mail server cannot take it.
        Process.Start("chown", "mail:mail " + path).WaitForExit();
    }

    /// <summary>
    /// A mail that the server has seen but not deleted moves from new to cur, so both count as
    /// still on the server.
    /// </summary>
    static int MailCount() => Directory.GetFiles(Path.Combine(Maildir, "new")).Length + Directory.GetFiles(Path.Combine(Maildir, "cur")).Length;

    // Points the settings at the local servers (protocol P = POP3, I = IMAP, X = IMAP with the XOAUTH2 access token) and
    // the help-desk parameters at the SMTP server; returns the ids of the requests that the run logged as saved.
    List<int> Run(string protocol, Action<ConfigStore.Settings> change = null)
    {
        // The parameters are saved once per test instance; a second Run reuses them and Dispose
        // deletes them by these ids.
        if (parameters.Count == 0)
            foreach (var p in new[] { ("SMTPServerName", "127.0.0.1"), ("SMTPServerPort", "10025"), ("EmailAddressFrom", "desk" + n + "@localhost"),
                ("EmailNotificationSubject", "Request [RequestId]: [Subject]"), ("EmailNotificationBody", "[Description]"),
                ("EmailNotificationNewRequestRecipientRoles", "RS") })
                parameters.Add(SettingsDataTests.Save("HelpDesk", p.Item1, p.Item2));
        var s = ConfigStore.settings;
        s.Database.ConnectionString = TestDatabase.ConnectionString;
        // X reads by IMAP as well; only the login differs.
        s.Mail.Protocol = protocol == "P" ? "P" : "I";
        s.Mail.Host = "127.0.0.1";
        s.Mail.Port = (ushort)(protocol == "P" ? 10110 : 10143);
        s.Mail.UserName = "helpdesk";
        // For X the login goes by the access token, with authentication required and no password.
        s.Mail.Password = protocol == "X" ? "" : "secret";
        s.Mail.RequireAuthentication = protocol == "X";
        s.Mail.AccessToken = protocol == "X" ? "secret" : "";
        s.Paths.WorkingFolder = Path.Combine(work, "raw");
        s.Paths.AttachmentShareFolder = Path.Combine(work, "share");
        s.Folder.Path = Path.Combine(work, "storage");
        s.Timers.InboundMailInterval = 10000;
        change?.Invoke(s);

        // Only the lines of this run are looked at below.
        int first = log.Count;
        var processor = new InboundMailProcessor();
        processor.SetStatusCallback(ConfigStore.logger.WriteLog);
        processor.SetProcessingEnabled(true);
        try
        {
            result = processor.ProcessInbox();
        }
        finally
        {
            // Switched off even when ProcessInbox throws.
            processor.SetProcessingEnabled(false);
        }
        // This line comes before connecting, so even the runs that cannot reach the server log it.
        Assert.Contains(log.Skip(first), line => line.EndsWith("Reading the mailbox 127.0.0.1:" + s.Mail.Port + " as helpdesk"));
        // The ids come from the log lines; a negative id matches too.
        return log.Skip(first).Select(line => System.Text.RegularExpressions.Regex.Match(line, @"Mail saved as request (-?\d+)\.$"))
            .Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).ToList();
    }

    /// <summary>
    /// Rows[0] throws when the id has no request.
    /// </summary>
    static DataRow Request(int id) => DbHelper.ExecuteDataTable(DbHelper.BuildSelectById("THDRequest", id)).Rows[0];

    static int Person(string mail, string kind = "U", int? category = null)
    {
        int id = UserRequestDaoTests.NewId();
        // Without a category the column gets NULL.
        Assert.Equal(1, DbHelper.ExecuteNonQuery("INSERT INTO TPerson (ID, OpyId, Email, Kind, CategoryId) VALUES (" + id + ", 1, '" + mail + "', '"
            + kind + "', " + (category?.ToString() ?? "NULL") + ")"));
        return id;
    }

    [Theory]
    [InlineData("P", false)]
    [InlineData("I", false)]
    [InlineData("X", false)]
    [InlineData("I", true)]
    public void PlainMailBecomesANewRequestWithANotification(string protocol, bool debug)
    {
        int category = CategoryPriorityTests.SaveCategory(UserRequestDaoTests.NewId(), "C" + n, null, null);
        int requester = Person("req" + n + "@localhost");
        Person("solver" + n + "@localhost", "S", category);
        Deliver("Jane <req" + n + "@localhost>", "Printer jam " + n, "The printer in room " + n + " is jammed.");

        // Single fails if the mail made no request or more than one; the default category is the
        // one whose solver was just added.
        int id = Run(protocol, s => { s.General.DefaultCategoryCode = "C" + n; s.General.Debug = debug; }).Single();

        DataRow row = Request(id);
        // A new request gets StatusId 1.
        Assert.Equal(new object[] { "Printer jam " + n, "The printer in room " + n + " is jammed.", "req" + n + "@localhost", requester, category, 1 },
            new object[] { row["Subject"], row["Description"], row["RequesterEmail"], row["RequesterId"], row["CategoryId"], row["StatusId"] });
        // The SMTP test server stores every mail it receives there; the subject with this
        // request's id picks this test's notification.
        string sent = Directory.GetFiles(Path.Combine(Services, "sent/new")).Select(File.ReadAllText).Single(t => t.Contains("Request " + id + ": Printer jam " + n));
        Assert.Contains("req" + n + "@localhost", sent);
        Assert.Contains("solver" + n + "@localhost", sent);
        // without the debug switch the mail is gone from the server; with it the raw mail is saved and kept
        Assert.Equal(debug ? 1 : 0, MailCount());
        Assert.Equal(debug, Directory.GetFiles(Path.Combine(work, "raw"), "*.eml").Any(f => File.ReadAllText(f).Contains("Printer jam " + n)));
    }

    [Fact]
    public void SubjectTagsSetCategoryPriorityDueDateAndRequester()
    {
        int category = CategoryPriorityTests.SaveCategory(UserRequestDaoTests.NewId(), "HW" + n, null, 120);
        int priority = CategoryPriorityTests.SavePriority(UserRequestDaoTests.NewId(), "P" + n, 90);
        int requester = Person("boss" + n + "@localhost");
        Deliver("assistant" + n + "@localhost", "Laptop broken ##Category:HW" + n + "## ##Priority:P" + n + "## ##Email:boss" + n + "@localhost##", "Screen is black.");
        Deliver("assistant" + n + "@localhost", "Mouse broken", "No tags.");

        long before = UnixTime.UnixSecondsNow();
        List<int> ids = Run("I");
        long after = UnixTime.UnixSecondsNow();
        DataRow row = Request(ids[0]), untagged = Request(ids[1]);

        Assert.Equal(new object[] { "Laptop broken", category, priority, "boss" + n + "@localhost", requester },
            new object[] { row["Subject"], row["CategoryId"], row["PriorityId"], row["RequesterEmail"], row["RequesterId"] });
        // The priority sets the due date 90 minutes ahead: 90 * 60 = 5400 seconds after a moment
        // between before and after.
        Assert.InRange((long)row["DueDate"], before + 90 * 60, after + 90 * 60);
        // The deadline comes from the category's 120 minutes: 7200 seconds.
        Assert.InRange((long)row["Deadline"], before + 120 * 60, after + 120 * 60);
        // the next mail of the same run keeps nothing of them
        Assert.Equal(new object[] { "Mouse broken", "assistant" + n + "@localhost", DBNull.Value, DBNull.Value, DBNull.Value },
            new object[] { untagged["Subject"], untagged["RequesterEmail"], untagged["PriorityId"], untagged["DueDate"], untagged["Deadline"] });
    }

    [Fact]
    public void AttachmentsAreSavedAndCopiedToTheShare()
    {
        Deliver("att" + n + "@localhost", "Logs " + n, "See the files.", "a" + n + ".txt", "b" + n + ".log");

        int id = Run("P").Single();

        DataTable rows = DbHelper.ExecuteDataTable("SELECT * FROM THDAttachment WHERE RequestId = " + id + " ORDER BY FileName");
        // Both attachments are stored under their own file names.
        Assert.Equal(new[] { "a" + n + ".txt", "b" + n + ".log" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["FileName"]));
        foreach (DataRow row in rows.Rows)
        {
            string content = "content of " + row["FileName"];
            // Description holds the stored file name, the same in the working folder and on the
            // share.
            Assert.Equal(content, File.ReadAllText(Path.Combine(work, "raw", (string)row["Description"])));
            Assert.Equal(content, File.ReadAllText(Path.Combine(work, "share", (string)row["Description"])));
        }
    }

    [Fact]
    public void ReplyWithARequestIdBecomesANoteWithoutTheQuote()
    {
        int id = UserRequestDaoTests.NewId();
        UserRequestDaoTests.NewRequest(id, "New");
        Deliver("reply" + n + "@localhost", "RE: Printer ##RequestId:" + id + "##", "Works again, thanks.\n\n-----Original Message-----\nFrom: desk\nOld text");

        // A reply makes no new request; the text from the quoted header on is cut off.
        Assert.Empty(Run("I"));

        DataTable notes = DbHelper.ExecuteDataTable("SELECT NoteText FROM THDRequestNote WHERE RequestId = " + id);
        Assert.Equal("Works again, thanks.", Assert.Single(notes.Rows.Cast<DataRow>())["NoteText"]);
        // The handled reply is deleted from the server.
        Assert.Equal(0, MailCount());
    }

    [Fact]
    public void UploadSubjectStoresTheAttachmentInTheUploadFolder()
    {
        // The word after # names the storage folder; such a mail makes no request.
        Deliver("up" + n + "@localhost", "#UPLOAD prices", "", "prices" + n + ".csv");

        Assert.Empty(Run("P"));

        Assert.Equal("content of prices" + n + ".csv", File.ReadAllText(Path.Combine(work, "storage", "Upload", "prices" + n + ".csv")));
        Assert.Equal(0, MailCount());

        // a name that carries the sender's folder is stored by its file name
        Deliver("up" + n + "@localhost", "#ARCHIVE report", "", "2024/report" + n + ".pdf");
        Assert.Empty(Run("P"));
        // The content still carries the full name it was written with; only the stored name loses
        // the folder.
        Assert.Equal("content of 2024/report" + n + ".pdf", File.ReadAllText(Path.Combine(work, "storage", "Archive", "report" + n + ".pdf")));
    }

    [Fact]
    public void AProtocolOtherThanImapReadsByPop3AsTheSettingsDialogShowsIt()
    {
        Deliver("pop" + n + "@localhost", "Scanner " + n, "Scanner offline.");

        int id = Run("P", s => s.Mail.Protocol = "POP3").Single();

        Assert.Equal("Scanner " + n, Request(id)["Subject"]);
        Assert.Equal(0, MailCount());
    }

    [Fact]
    public void ImapSizesAreThoseOfEachMail()
    {
        Deliver("a" + n + "@localhost", "Short " + n, "Short.");
        Deliver("b" + n + "@localhost", "Long " + n, new string('x', 500));
        // The server counts CRLF line ends, so each line of the file adds one byte to the size it
        // reports.
        long bytes = Directory.GetFiles(Path.Combine(Maildir, "new")).Sum(f => (long)File.ReadAllText(f).Replace("\n", "\r\n").Length);

        Assert.Equal(2, Run("I").Count);

        Assert.Contains(log, line => line.EndsWith("2 mail(s) in the mailbox, " + bytes + " bytes"));
    }

    [Fact]
    public void Pop3UniqueIdsAreTheIdsOfTheMails()
    {
        Deliver("a" + n + "@localhost", "One " + n, "First.");
        Deliver("b" + n + "@localhost", "Two " + n, "Second.");
        var mailbox = new Pop3Mailbox(new ConnectionSettings { Host = "127.0.0.1", Port = 10110, UserName = "helpdesk", Password = "secret" }, false);
        try
        {
            Assert.True(mailbox.Connect() && mailbox.Authenticate(), mailbox.LastError);
            Assert.True(mailbox.TryGetUniqueIds(out List<long> ids), mailbox.LastError);
            // The unique ids come in the same order as the mails.
            Assert.Equal(mailbox.GetEmails().Select(mail => (long)mail.Id), ids);
        }
        finally
        {
            mailbox.Disconnect();
        }
    }

    [Theory]
    [InlineData("P", "pop3.log")]
    [InlineData("I", "imap.log")]
    public void WithTheProtocolLogTheSessionEndsAndHandledMailIsDeleted(string protocol, string logName)
    {
        Deliver("log" + n + "@localhost", "Logged " + n, "Protocol log on.");

        // Exactly one request is made with the protocol log on too.
        Run(protocol, s => s.General.ProtocolLog = true).Single();

        Assert.Equal(0, MailCount());
        string logged;
        // The log file may still be open for writing, so it is read with ReadWrite sharing.
        using (var reader = new StreamReader(new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, logName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            logged = reader.ReadToEnd();
        // QUIT or LOGOUT in the log shows the session was ended, which the deletion of handled
        // mail depends on.
        Assert.Contains(protocol == "P" ? "QUIT" : "LOGOUT", logged);
    }

    [Fact]
    public void AMailTheServerCannotHandOutFailsTheRunWithItsError()
    {
        Deliver("lost" + n + "@localhost", "Unreadable " + n, "Text.");
        foreach (string file in Directory.GetFiles(Path.Combine(Maildir, "new")))
            Process.Start("chmod", "000 " + file).WaitForExit();
        int first = log.Count;
        try
        {
            Assert.Empty(Run("I"));

            Assert.False(result);
            // The mail that failed stays on the server.
            Assert.Equal(1, MailCount());
            Assert.Contains(log.Skip(first), line => line.Contains("FETCH"));
        }
        finally
        {
            EmptyMaildir(); // the unreadable mail would stop the next mailbox logins of other tests
        }
    }

    [Fact]
    public void ErrorsAreLoggedAndTheNextRunTakesTheMailWithDefaultTexts()
    {
        // With no default category code the request goes to the category coded MAIL; it is created
        // when the database has none.
        int mailCategory = RequestCategoryStore.FindIdByCode("MAIL");
        if (mailCategory == -1)
            mailCategory = CategoryPriorityTests.SaveCategory(UserRequestDaoTests.NewId(), "MAIL", null, null);
        Deliver("empty" + n + "@localhost", null, "");
        string logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommunicationServer.log");

        // Wrong port, wrong password and an unreachable database: each run fails, logs its error
        // and leaves the mail on the server.
        Assert.Empty(Run("I", s => s.Mail.Port = 10199));
        Assert.Empty(Run("P", s => s.Mail.Password = "wrong"));
        Assert.Empty(Run("I", s => s.Database.ConnectionString = "Data Source=127.0.0.1,14339;User ID=hd;Password=secret;Connect Timeout=3"));
        string[] errors = { "Cannot connect to the mail server 127.0.0.1:10199", "Cannot log in as helpdesk (error: ", "Cannot connect to the database Data Source=127.0.0.1,14339" };
        foreach (string error in errors)
        {
            Assert.Contains(log, line => line.Contains(error));
            // The errors reach the log file as well as the status lines.
            Assert.Contains(File.ReadAllLines(logFile), line => line.Contains(error));
        }
        Assert.Equal(1, MailCount());

        // The fourth run takes the mail; a missing subject and an empty body get default texts.
        DataRow row = Request(Run("I").Single());
        Assert.Equal(new object[] { "(no subject)", "(no text)", mailCategory }, new object[] { row["Subject"], row["Description"], row["CategoryId"] });
    }
}
