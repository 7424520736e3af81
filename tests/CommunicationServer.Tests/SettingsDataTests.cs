using System;
using System.Collections.Generic;
using Xunit;

public class SettingsDataTests
{
    /// <summary>
    /// Summary holds the category, Description the name and Notes the value.
    /// </summary>
    internal static int Save(string category, string name, string value)
    {
        HelpDeskSettings.SettingsRecord record = HelpDeskSettings.CreateSettings();
        record.Summary = category;
        record.Description = name;
        record.Notes = value;
        return HelpDeskSettings.SaveSettings(record);
    }

    [Fact]
    public void ApplicationParametersAreLoadedByName()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        string n = Guid.NewGuid().ToString("N").Substring(0, 8);
        // Stays within short (max 32767) and differs from run to run, so a stale row is unlikely
        // to match.
        short port = (short)new Random().Next(20000, 30000);
        var ids = new List<int>();
        try
        {
            ids.Add(Save("HelpDesk", "SMTPServerName", "127.0.0.1"));
            ids.Add(Save("HelpDesk", "SMTPServerPort", port.ToString()));
            ids.Add(Save("HelpDesk", "SMTPUseSsl", "Y"));
            ids.Add(Save("HelpDesk", "EmailAddressFrom", "desk" + n + "@localhost"));
            Assert.DoesNotContain(-1, ids);

            HelpDeskSettings.ApplicationParameters p = HelpDeskSettings.LoadApplicationParameters();
            // "Y" reads as true and the port text is parsed into a short.
            Assert.Equal(("127.0.0.1", port, true, "desk" + n + "@localhost"), (p.SmtpServerName, p.SmtpServerPort, p.SmtpUseSsl, p.EmailAddressFrom2));
            Assert.Equal("desk" + n + "@localhost", HelpDeskSettings.GetParameterText(HelpDeskSettings.HdApplicationParametersEnumType.EmailAddressFrom));
            Assert.True(HelpDeskSettings.IsParameterTrue(HelpDeskSettings.HdApplicationParametersEnumType.SMTPUseSsl));

            // A value counts only when its category holds the name once; UpdateSettings changes the value.
            string category = "Test" + n;
            ids.Add(Save(category, "Flag", "N"));
            Assert.True(HelpDeskSettings.HasNamedValue(category, "Flag"));
            Assert.False(HelpDeskSettings.IsNamedValueTrue(category, "Flag"));
            // ids[4] is the first Flag row, because four HelpDesk rows were saved before it;
            // changing that order breaks this index.
            HelpDeskSettings.SettingsRecord record = HelpDeskSettings.LoadSettings(ids[4]);
            record.Notes = "Y";
            Assert.True(HelpDeskSettings.UpdateSettings(record));
            Assert.True(HelpDeskSettings.IsNamedValueTrue(category, "Flag"));
            ids.Add(Save(category, "Flag", "Y"));
            // A second Flag row in the same category makes the name ambiguous, so the value no
            // longer counts.
            Assert.False(HelpDeskSettings.HasNamedValue(category, "Flag"));

            ids.Add(Save("HelpDesk", "SMTPServerUserName", "user" + n));
            HelpDeskSettings.SmtpSettings smtp = HelpDeskSettings.LoadSmtpSettings();   // the SSL flag is not the user name
            Assert.Equal(("127.0.0.1", port, "user" + n), (smtp.SmtpServerName, smtp.SmtpServerPort, smtp.SmtpServerUserName));
        }
        finally
        {
            DbHelper.ExecuteNonQuery("DELETE FROM TApplicationParam WHERE ID IN (" + string.Join(", ", ids) + ")");
        }
    }
}
