using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

// The tests share static state (ConfigStore.settings, ConnectionFactory's connection string) and WinForms under Mono:
// they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The settings dialog, opened with the main window's Settings button and driven through its own controls
/// against the local servers (SQL Server stand-in, Dovecot).</summary>
public class SettingsFormTests
{
    /// <summary>
    /// The password is left empty so that tests append "secret" or "wrong"; the port is fixed here,
    /// whereas TestDatabase reads HD_SQL_PORT.
    /// </summary>
    private const string Database = "Data Source=127.0.0.1,14330;Initial Catalog=HelpDesk;User ID=hd;Password=";

    [Fact]
    public void DialogShowsTheStoredSettingsOkSavesThemAndCancelLeavesTheFile()
    {
        // A file of its own per run, so saving never touches a settings file shared with anything
        // else.
        ConfigStore.FilePath = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N") + ".xml");
        ConfigStore.settings = new ConfigStore.Settings();
        var mail = ConfigStore.settings.Mail;
        mail.Protocol = "I";
        mail.Host = "127.0.0.1";
        mail.Port = 10143;
        mail.RequireAuthentication = true;
        mail.AccessToken = "token";
        ConfigStore.settings.Folder.Limit = 7;
        ConfigStore.GetInstance().Save();
        // The bytes are kept to prove below that Cancel writes nothing.
        byte[] stored = File.ReadAllBytes(ConfigStore.FilePath);
        // The dialog then shows values read back from the file, not the object set up above.
        Restart();

        RunDialog(d =>
        {
            Assert.True(Get<RadioButton>(d, "rbImap").Checked);
            Assert.Equal("127.0.0.1", Get<TextBox>(d, "txtHost").Text);
            // NumericUpDown.Value is a decimal, hence the m suffix.
            Assert.Equal(10143m, Get<NumericUpDown>(d, "nudPort").Value);
            Assert.True(Get<CheckBox>(d, "chkRequireAuthentication").Checked);
            Assert.Equal("token", Get<TextBox>(d, "txtAccessToken").Text);
            Assert.Equal(7m, Get<NumericUpDown>(d, "nudFolderLimit").Value);
            Get<TextBox>(d, "txtHost").Text = "changed";
            Click(d, "btnCancel");
        });
        Assert.Equal(stored, File.ReadAllBytes(ConfigStore.FilePath));

        // OK also applies "always on top" to the main window.
        bool topMost = RunDialog(d =>
        {
            Get<RadioButton>(d, "rbPop3").Checked = true;
            Get<NumericUpDown>(d, "nudPort").Value = 10110;
            Get<TextBox>(d, "txtConnectionString").Text = Database + "secret";
            Get<TextBox>(d, "txtFolder").Text = "/srv/files";
            Get<CheckBox>(d, "cbOptionsAlwaysOnTop").Checked = true;
            Click(d, "btnOk");
        });
        Assert.True(topMost);
        Restart();
        // POP3 is stored as "P", IMAP as "I".
        Assert.Equal("P", ConfigStore.settings.Mail.Protocol);
        RunDialog(d =>
        {
            Assert.True(Get<RadioButton>(d, "rbPop3").Checked);
            Assert.Equal(10110m, Get<NumericUpDown>(d, "nudPort").Value);
            Assert.Equal(Database + "secret", Get<TextBox>(d, "txtConnectionString").Text);
            Assert.Equal("/srv/files", Get<TextBox>(d, "txtFolder").Text);
            Assert.True(Get<CheckBox>(d, "cbOptionsAlwaysOnTop").Checked);
            Click(d, "btnCancel");
        });
        File.Delete(ConfigStore.FilePath);
    }

    [Fact]
    public void SwitchingProtocolOrSslSetsTheDefaultPort()
    {
        ConfigStore.settings = new ConfigStore.Settings();
        RunDialog(d =>
        {
            var port = Get<NumericUpDown>(d, "nudPort");
            // Each switch sets the port from the current protocol and SSL: IMAP 143, IMAP with SSL
            // 993, POP3 with SSL 995, POP3 110.
            Get<RadioButton>(d, "rbImap").Checked = true;
            Assert.Equal(143m, port.Value);
            Get<CheckBox>(d, "chkUseSsl").Checked = true;
            Assert.Equal(993m, port.Value);
            Get<RadioButton>(d, "rbPop3").Checked = true;
            Assert.Equal(995m, port.Value);
            Get<CheckBox>(d, "chkUseSsl").Checked = false;
            Assert.Equal(110m, port.Value);
        });
    }

    [Fact]
    public void DatabaseTestSaysOkAndShowsTheServersMessageForAWrongPassword()
    {
        ConfigStore.settings = new ConfigStore.Settings();
        RunDialog(d =>
        {
            Get<TextBox>(d, "txtConnectionString").Text = Database + "secret";
            Test(d, "btnTestDatabase", "checkResultDatabase", true, "Connected to the database");
            Get<TextBox>(d, "txtConnectionString").Text = Database + "wrong";
            // The server's own message is shown, with the result in red.
            Test(d, "btnTestDatabase", "checkResultDatabase", false, "Login failed for user 'hd'");
        });
    }

    [Fact]
    public void MailTestLogsInOverPop3AndImapAlsoWithAnAccessTokenAndShowsErrors()
    {
        ConfigStore.settings = new ConfigStore.Settings();
        RunDialog(d =>
        {
            Get<TextBox>(d, "txtHost").Text = "127.0.0.1";
            Get<TextBox>(d, "txtUserName").Text = "helpdesk";
            foreach (var (radio, port) in new[] { ("rbPop3", 10110), ("rbImap", 10143) })
            {
                Get<RadioButton>(d, radio).Checked = true;
                Get<NumericUpDown>(d, "nudPort").Value = port;
                Get<CheckBox>(d, "chkRequireAuthentication").Checked = false;
                Get<TextBox>(d, "txtPassword").Text = "secret";
                Test(d, "btnTestMail", "checkResultMail", true, "Mailbox test OK: 127.0.0.1:" + port);
                // XOAUTH2: the access token logs in, the password is not used
                Get<CheckBox>(d, "chkRequireAuthentication").Checked = true;
                Get<TextBox>(d, "txtAccessToken").Text = "secret";
                Get<TextBox>(d, "txtPassword").Text = "wrong";
                Test(d, "btnTestMail", "checkResultMail", true, "Mailbox test OK: 127.0.0.1:" + port);
            }
            Get<CheckBox>(d, "chkRequireAuthentication").Checked = false;
            // Without an access token, the password "wrong" is used and the login fails.
            Test(d, "btnTestMail", "checkResultMail", false, "Authentication failed");
            // Port 0 makes the system pick a free port; once the listener is stopped nothing
            // listens there, so the connection is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Get<NumericUpDown>(d, "nudPort").Value = closedPort;
            Test(d, "btnTestMail", "checkResultMail", false, "Connection refused");
        });
    }

    [Fact]
    public void FolderTestSaysOkForAWritableFolderAndShowsTheErrorForAMissingOne()
    {
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"))).FullName;
        ConfigStore.settings = new ConfigStore.Settings();
        RunDialog(d =>
        {
            Get<CheckBox>(d, "chkFolderEnabled").Checked = true;
            Get<TextBox>(d, "txtFolder").Text = folder;
            Test(d, "btnTestFolder", "checkResultFolder", true, "Folder test OK: a file can be written to " + folder);
            Get<TextBox>(d, "txtFolder").Text = Path.Combine(folder, "missing");
            Test(d, "btnTestFolder", "checkResultFolder", false, "Could not find a part of the path");
        });
        // The folder test must leave no file behind.
        Assert.Empty(Directory.GetFileSystemEntries(folder));
        Directory.Delete(folder);
    }

    /// <summary>What a restart does: the settings file is read anew.</summary>
    private static void Restart()
    {
        // Fresh settings first, so that nothing set before survives unless it is in the file.
        ConfigStore.settings = new ConfigStore.Settings();
        ConfigStore.GetInstance().Load();
    }

    /// <summary>Opens the dialog with the main window's Settings button, runs drive on it (Cancel when drive leaves it
    /// open) and returns the main window's TopMost after the dialog closed.</summary>
    private static bool RunDialog(Action<SettingsForm> drive)
    {
        // PerformClick below returns only once the modal dialog has closed, so a timer on the same
        // UI thread drives the dialog from inside its loop.
        Exception failure = null;
        using (var main = new MainForm())
        using (var timer = new Timer { Interval = 50 })
        {
            timer.Tick += (s, e) =>
            {
                // Only a visible dialog counts, as a form can be listed before it is shown.
                var dialog = Application.OpenForms.OfType<SettingsForm>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                // Stopped first so drive runs once and later ticks cannot enter it again while it
                // runs.
                timer.Stop();
                try
                {
                    drive(dialog);
                }
                catch (Exception ex)
                {
                    // Kept and rethrown after the dialog has closed, with its original stack;
                    // throwing inside Tick would not reach the test.
                    failure = ex;
                }
                // Without a result the modal loop never ends and the test hangs.
                if (dialog.DialogResult == DialogResult.None)
                    dialog.DialogResult = DialogResult.Cancel;
            };
            main.Show();
            timer.Start();
            Get<Button>(main, "btnSettings").PerformClick();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
            return main.TopMost;
        }
    }

    /// <summary>Clicks a test button (on its tab) and checks the line its result control shows.</summary>
    private static void Test(Form d, string button, string result, bool ok, string expected)
    {
        Click(d, button);
        // The result control holds its text in a label named ucCheckResult_lbl.
        var label = Get<Label>(Get<Control>(d, result), "ucCheckResult_lbl");
        Assert.Contains(expected, label.Text);
        // Green for success, red for failure.
        Assert.Equal(ok ? Color.Green : Color.Red, label.ForeColor);
    }

    private static void Click(Form d, string name)
    {
        var button = Get<Button>(d, name);
        // Selects every tab page around the button, since PerformClick does nothing for a button
        // that cannot be selected, as on a hidden page.
        for (Control c = button; c != null; c = c.Parent)
        {
            if (c is TabPage page)
                ((TabControl)page.Parent).SelectedTab = page;
        }
        button.PerformClick();
    }

    private static T Get<T>(Control root, string name) where T : Control
    {
        // Searches all descendants; Single fails for a missing or duplicated name, and the cast
        // fails for a control of the wrong type.
        return (T)root.Controls.Find(name, true).Single();
    }
}
