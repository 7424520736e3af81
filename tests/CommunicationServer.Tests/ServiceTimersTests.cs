using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class ServiceTimersTests
{
    /// <summary>
    /// MailsTo reads every file in this folder and nothing empties it, so each test looks only at
    /// addresses that contain its own GUID part.
    /// </summary>
    const string SentFolder = "/tmp/hd-services/sent/new";

    // The mailer's SMTP settings (the values every test here writes) and the given templates, as TApplicationParam rows.
    static List<int> SaveParameters(params string[] nameValues)
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        // Both connection sources point at the test database before any row is saved.
        ConfigStore.settings.Database.ConnectionString = TestDatabase.ConnectionString;
        var ids = new List<int>();
        string[] smtp = { "SMTPServerName", "127.0.0.1", "SMTPServerPort", "10025", "SMTPUseSsl", "N", "EmailAddressFrom", "helpdesk@localhost" };
        string[] all = smtp.Concat(nameValues).ToArray();
        // Arguments go in name, value pairs; an odd count reads past the end of the array.
        for (int i = 0; i < all.Length; i += 2)
        {
            HelpDeskSettings.SettingsRecord record = HelpDeskSettings.CreateSettings();
            record.Summary = "HelpDesk";
            record.Description = all[i];
            record.Notes = all[i + 1];
            ids.Add(HelpDeskSettings.SaveSettings(record));
        }
        // -1 from SaveSettings means a row was not saved.
        Assert.DoesNotContain(-1, ids);
        return ids;
    }

    /// <summary>
    /// An empty id list would give "IN ()", which is not valid SQL.
    /// </summary>
    static void Delete(string table, IEnumerable<int> ids) =>
        DbHelper.ExecuteNonQuery("DELETE FROM " + table + " WHERE ID IN (" + string.Join(", ", ids) + ")");

    static int NewPerson(string email, int category, string kind)
    {
        int id = UserRequestDaoTests.NewId();
        // The values go into the SQL text as they are, so they must hold no apostrophe.
        Assert.Equal(1, DbHelper.ExecuteNonQuery(string.Format(
            "INSERT INTO TPerson (ID, OpyId, LastName, Email, CategoryId, Kind) VALUES ({0}, 1, 'P{0}', '{1}', {2}, '{3}')", id, email, category, kind)));
        return id;
    }

    // The subject and the decoded text of the mails sent to this address.
    static List<string> MailsTo(string address)
    {
        var mails = new List<string>();
        foreach (string file in Directory.GetFiles(SentFolder))
        {
            string raw = File.ReadAllText(file);
            // Keeps only files with a To: line holding the address, in any case.
            if (!Regex.IsMatch(raw, "^To:.*" + Regex.Escape(address), RegexOptions.Multiline | RegexOptions.IgnoreCase))
                continue;
            // The body starts after the first blank line and is one Base64 block; whitespace is
            // removed before decoding.
            string body = raw.Substring(raw.IndexOf("\n\n", StringComparison.Ordinal) + 2);
            // Each entry is "subject\ntext", which is what the StartsWith checks expect.
            mails.Add(Regex.Match(raw, "^Subject: (.*)$", RegexOptions.Multiline).Groups[1].Value.Trim() + "\n"
                + Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, @"\s", ""))));
        }
        return mails;
    }

    [Fact]
    public void DeputyTakesTheAbsentSolversOpenRequestsWithANoteAndAMailAndGivesThemBack()
    {
        string n = Guid.NewGuid().ToString("N").Substring(0, 8);
        // [RequestId] in the subject is replaced, e.g. "Deputy ab12cd34 [RequestId]" becomes
        // "Deputy ab12cd34 5001" for request 5001.
        List<int> parameters = SaveParameters("EmailNotificationRequestDeputyDelegationRecipientRoles", "S",
            "EmailNotificationRequestDeputyDelegationTemplSubject", "Deputy " + n + " [RequestId]", "EmailNotificationRequestDeputyDelegationTempl", "[Remark]");
        // A period ending at today's midnight still counts as running; one ending a day earlier
        // has ended (see below).
        long today = UnixTime.ToUnixSeconds(DateTime.Now.Date);
        int category = UserRequestDaoTests.NewId(), open = UserRequestDaoTests.NewId();
        int solver = NewPerson("solver" + n + "@localhost", category, "S"), deputy = NewPerson("deputy" + n + "@localhost", category, "S");
        UserRequestDao.UserRequest request = UserRequestDaoTests.NewRequest(open, "Processed");
        request.CategoryId = category;
        request.SolverId = solver;
        Assert.True(UserRequestDao.TryUpdate(request));

        DeputyRepository.Record record = DeputyRepository.NewRecord(false);
        record.Id = UserRequestDaoTests.NewId();
        record.ValidFrom = today - 86400;
        record.ValidTo = today;
        record.CategoryId = category;
        record.SolverId = solver;
        record.DeputyId = deputy;
        record.SolverGroupId = 5;
        Assert.Equal(record.Id, DeputyRepository.Insert(record));
        AssignRuleData.AssignRuleRecord other = AssignRuleData.CreateRecord(false);
        other.Id = record.Id;                                       // another rule whose ID is the deputy record's
        Assert.Equal(record.Id, AssignRuleData.Insert(other));
        ResourceMonitor monitor = new ResourceMonitor();
        try
        {
            monitor.SetEnabled(true);
            Assert.True(monitor.RunSync());
            UserRequestDao.UserRequest taken = UserRequestDao.LoadRecord(open);
            // The deputy becomes the solver, the absent solver is kept as previous solver, and the
            // group comes from the deputy record.
            Assert.Equal(new object[] { deputy, solver, 5 }, new object[] { taken.SolverId, taken.PreviousSolverId, taken.SolverGroupId });
            Assert.Equal(1, DbHelper.ExecuteScalarInt("SELECT COUNT(*) FROM THDRequestNote WHERE RequestId = " + open + " AND NoteText = '"
                + Project.Properties.Resources.SolverAbsentNote + "'"));
            string mail = MailsTo("deputy" + n + "@localhost").Single();
            Assert.StartsWith("Deputy " + n + " " + open + "\n", mail);
            Assert.Contains(Project.Properties.Resources.SolverAbsentNote, mail);
            // The sync adds rules that refer to the deputy record through T_Group_Cert_User_Level.
            Assert.True(DbHelper.ExecuteScalarInt("SELECT COUNT(*) FROM MELRILIXAssignRule WHERE T_Group_Cert_User_Level = " + record.Id) > 0);

            record.ValidTo = today - 86400;                           // the period has ended: the request goes back
            Assert.True(DeputyRepository.Update(record));
            Assert.True(monitor.RunSync());
            Assert.Equal(solver, UserRequestDao.LoadRecord(open).SolverId);
            // No request is listed for the deputy record any more.
            Assert.Empty(UserRequestDao.ListIds(record.Id));
            mail = MailsTo("solver" + n + "@localhost").Single();
            Assert.StartsWith("Deputy " + n + " " + open + "\n", mail);
            Assert.Contains(Project.Properties.Resources.DeputyPeriodOverNote, mail);
            Assert.Equal(0, DbHelper.ExecuteScalarInt("SELECT COUNT(*) FROM MELRILIXAssignRule WHERE T_Group_Cert_User_Level = " + record.Id));
            Assert.Equal(1, DbHelper.ExecuteScalarInt("SELECT COUNT(*) FROM MELRILIXAssignRule WHERE ID = " + record.Id));   // the other rule stays
        }
        finally
        {
            // The timer is switched off before the rows it works on are deleted.
            monitor.SetEnabled(false);
            Delete("TApplicationParam", parameters);
            Delete("MELRILIXAssignRule", new[] { record.Id });
            Delete("TDeputy", new[] { record.Id });
        }
    }

    [Fact]
    public void DeputySyncLeavesTheTimerAsSwitched()
    {
        ConfigStore.settings.Database.ConnectionString = TestDatabase.ConnectionString;
        ResourceMonitor monitor = new ResourceMonitor();
        // The timer is a private field read by reflection; renaming WatcherTimer breaks this test.
        var timer = (System.Timers.Timer)typeof(ResourceMonitor).GetField("WatcherTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(monitor);
        try
        {
            monitor.SetEnabled(true);
            monitor.RunSync();
            // After a sync the running timer fires every 60000 ms, i.e. once a minute.
            Assert.Equal((true, 60000.0), (timer.Enabled, timer.Interval));
            monitor.SetEnabled(false);
            // A sync while switched off does not start the timer again.
            monitor.RunSync();
            Assert.False(timer.Enabled);
        }
        finally
        {
            monitor.SetEnabled(false);
        }
    }

    [Fact]
    public void RequestsPastTheirAssignOrCloseTimeGetReminders()
    {
        string n = Guid.NewGuid().ToString("N").Substring(0, 8);
        List<int> parameters = SaveParameters(
            "EmailNotificationRequestAssignTimeoutTemplSubject", "Unassigned " + n + ": [Count]", "EmailNotificationRequestAssignTimeoutTempl", "[Requests]",
            "EmailNotificationRequestCloseTimeoutTemplSubject", "Unclosed " + n + ": [Count]", "EmailNotificationRequestCloseTimeoutTempl", "[Requests]");
        long now = UnixTime.UnixSecondsNow();
        int category = UserRequestDaoTests.NewId();
        int solver = NewPerson("solvers" + n + "@localhost", category, "S"), owner = NewPerson("owner" + n + "@localhost", category, "U");
        var requests = new Dictionary<string, int>();
        // "unassignedLater" is still before its deadline but past its due date, so it gets a close
        // reminder instead of an assign reminder.
        foreach (var (name, status, solverId, deadline, due) in new (string, string, int?, long?, long?)[] {
            ("unassigned", "New", null, now - 60, now - 60), ("unassignedLater", "New", null, now + 3600, now - 60),
            ("unclosed", "Processed", owner, null, now - 60), ("closed", "Resolved", owner, null, now - 60) })
        {
            requests[name] = UserRequestDaoTests.NewId();
            UserRequestDao.UserRequest request = UserRequestDaoTests.NewRequest(requests[name], status);
            request.CategoryId = category;
            request.Subject = name;
            request.SolverId = solverId;
            request.Deadline = deadline;
            request.DueDate = due;
            Assert.True(UserRequestDao.TryUpdate(request));
        }
        // Reminder interval in seconds.
        ConfigStore.settings.Timers.EmailReminderTimerInterval = 60;
        ResourceLoader loader = new ResourceLoader();
        try
        {
            Assert.False(loader.SendReminders());                   // not started
            loader.SetEnabled(true);
            Assert.True(loader.SendReminders());

            // past the deadline without a solver: to the category's solvers, and not again as not closed
            List<string> mails = MailsTo("solvers" + n + "@localhost").OrderBy(m => m).ToList();
            Assert.Equal(2, mails.Count);
            // [Count] is 1 and [Requests] lists "id - subject (" for each request; the rest of the
            // line is not checked.
            Assert.StartsWith("Unassigned " + n + ": 1\n" + requests["unassigned"] + " - unassigned (", mails[0]);
            Assert.StartsWith("Unclosed " + n + ": 1\n" + requests["unassignedLater"] + " - unassignedLater (", mails[1]);
            // past the due date with a solver: to that solver; a closed request gets none
            Assert.StartsWith("Unclosed " + n + ": 1\n" + requests["unclosed"] + " - unclosed (", MailsTo("owner" + n + "@localhost").Single());
        }
        finally
        {
            loader.SetEnabled(false);
            Delete("TApplicationParam", parameters);
            Delete("THDRequest", requests.Values);
        }
    }

    [Fact]
    public void AgentEventFileBecomesARowAndABrokenFileStays()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        string n = Guid.NewGuid().ToString("N").Substring(0, 8), folder = Path.Combine(Path.GetTempPath(), "agent" + n);
        Directory.CreateDirectory(folder);
        try
        {
            // PassageId becomes the event time in Unix seconds; DispositionType, RemoteUser,
            // LocalUser, State and Device Name go to Name, Title, Notes, Subject and Details.
            File.WriteAllText(Path.Combine(folder, "good.xml"), "<AgentEventMessages DispositionType=\"Answered\" PassageId=\"2024-05-06T07:08:09\">"
                + "<Parameters RemoteUser=\"remote\" LocalUser=\"agent7\"/><CCEvent CallId=\"call" + n + "\" State=\"Talking\"/><Device Name=\"Desk\"/></AgentEventMessages>");
            // The XML is left unclosed, yet ProcessAllFiles still returns true.
            File.WriteAllText(Path.Combine(folder, "broken.xml"), "<AgentEventMessages DispositionType=\"Answered\"><CCEvent CallId=\"x" + n + "\">");

            Assert.True(new AgentEventFileReader(folder).ProcessAllFiles());

            // The processed file is removed and the broken one stays for a later run.
            Assert.Equal(new[] { "broken.xml" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            int id = DbHelper.ExecuteScalarInt("SELECT ID FROM TAgentEvent WHERE CallId = 'call" + n + "'", null);
            AgentEventRepository.AgentEventData saved = AgentEventRepository.LoadAgentEvent(id);
            Assert.Equal((UnixTime.ToUnixSeconds(new DateTime(2024, 5, 6, 7, 8, 9)), "Answered", "remote", "agent7", "Talking", "Desk"),
                (saved.Timestamp, saved.Name, saved.Title, saved.Notes, saved.Subject, saved.Details));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
