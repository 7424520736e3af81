using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Project.Properties;

/// <summary>The monitoring window: a log that any thread may append to, and Start, Stop and Settings for the background services.</summary>
internal sealed class MainForm : Form
{
    internal delegate void LogLineHandler(string text);

    private readonly TextBox txtLog;
    private readonly Button btnStart;
    private readonly Button btnStop;
    private readonly Button btnSettings;
    private readonly InboundMailProcessor inboundMail = new InboundMailProcessor();
    private readonly ResourceMonitor deputySync = new ResourceMonitor();
    private readonly ResourceLoader reminders = new ResourceLoader();
    private AgentEventFileReader agentEvents;

    internal MainForm()
    {
        Text = "Communication Server";
        Icon = Resources.MainFormIcon;
        ClientSize = new Size(760, 460);
        // Buttons are 90 wide and start 98 apart, which leaves an 8-pixel gap between them.
        btnStart = CreateButton("Start", Resources.StartImage, 8, (s, e) => SetServicesEnabled(true));
        btnStop = CreateButton("Stop", Resources.StopImage, 106, (s, e) => SetServicesEnabled(false));
        btnSettings = CreateButton("Settings", Resources.SettingsImage, 204, (s, e) => ShowSettings());
        // Nothing runs at start, so only Start and Settings can be used.
        btnStop.Enabled = false;
        txtLog = new TextBox
        {
            Name = "txtLog",
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Both,
            WordWrap = false,
            Location = new Point(8, 44),
            Size = new Size(744, 408),
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
        };
        Controls.Add(txtLog);
        TopMost = ConfigStore.settings.General.AlwaysOnTop;
        ConfigStore.logger.LineWritten += AddLogLine;
        // On close the services stop and the handler is removed, so later logger lines no longer
        // reach this form.
        FormClosed += (s, e) => { SetServicesEnabled(false); ConfigStore.logger.LineWritten -= AddLogLine; };
    }

    private Button CreateButton(string text, Image image, int left, EventHandler click)
    {
        var button = new Button
        {
            Name = "btn" + text,
            Text = text,
            Image = image,
            ImageAlign = ContentAlignment.MiddleLeft,
            TextAlign = ContentAlignment.MiddleRight,
            Location = new Point(left, 8),
            Size = new Size(90, 28)
        };
        button.Click += click;
        Controls.Add(button);
        return button;
    }

    /// <summary>Appends a time-stamped line to the log; safe from any thread.</summary>
    internal void AddLogLine(string text)
    {
        // A line that arrives after the window is gone is dropped, because BeginInvoke on a
        // disposed form would throw.
        if (IsDisposed)
            return;
        if (InvokeRequired)
        {
            // BeginInvoke queues the call without waiting, so a service thread never blocks on the
            // UI thread. The line is written when AddLogLine runs again on the UI thread.
            BeginInvoke(new LogLineHandler(AddLogLine), text);
            return;
        }
        txtLog.AppendText(text + Environment.NewLine);
    }

    /// <summary>Starts or stops the background services.</summary>
    internal void SetServicesEnabled(bool enabled)
    {
        btnStart.Enabled = !enabled;
        btnStop.Enabled = enabled;
        // Settings can only change while the services are stopped, so the values read below hold
        // for the whole run.
        btnSettings.Enabled = !enabled;
        // This is read again on every start and stop, so a changed connection string applies on
        // the next start.
        ConnectionFactory.SetConnectionString(ConfigStore.settings.Database.ConnectionString);
        // the services' lines go to the log file and, through LineWritten, to the window
        inboundMail.SetStatusCallback(ConfigStore.logger.WriteLog);
        inboundMail.SetProcessingEnabled(enabled);
        deputySync.SetCallback(ConfigStore.logger.WriteLog);
        deputySync.SetEnabled(enabled);
        reminders.SetCallback(ConfigStore.logger.WriteLog);
        reminders.SetEnabled(enabled);
        // the agent-event reader has no stop: it is started once and keeps watching its folder
        if (enabled && agentEvents == null && Directory.Exists(ConfigStore.settings.Paths.AgentEventFolder))
        {
            agentEvents = new AgentEventFileReader(ConfigStore.settings.Paths.AgentEventFolder);
            agentEvents.StartWatching();
        }
        ConfigStore.logger.WriteLog(enabled ? "Services started." : "Services stopped.");
    }

    private void ShowSettings()
    {
        using (var form = new SettingsForm())
        {
            if (form.ShowDialog(this) == DialogResult.OK)
                TopMost = ConfigStore.settings.General.AlwaysOnTop;
        }
    }
}
