using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>The program's settings, read from one XML file beside the program at start and written back by Save().</summary>
public sealed class ConfigStore
{
    public sealed class GeneralSection
    {
        public bool AlwaysOnTop;
        /// <summary>Debug switch: save every raw mail to the working folder and keep it on the server.</summary>
        public bool Debug;
        /// <summary>Writes the POP3/IMAP protocol log.</summary>
        public bool ProtocolLog;
        /// <summary>Category code given to a new request when its subject names none.</summary>
        public string DefaultCategoryCode = "";
    }

    public sealed class DatabaseSection
    {
        public string ConnectionString = "";
    }

    public sealed class MailSection
    {
        public string Protocol = "P";
        public bool UseSsl;
        public bool RequireAuthentication;
        public string Host = "";
        public ushort? Port = 110;
        public string UserName = "";
        public string Password = "";
        public string AccessToken = "";
        public string RefreshToken = "";
        public string ClientId = "";
    }

    public sealed class FolderSection
    {
        public bool Enabled;
        public string Path = "";
        public int? Limit;
        public string Pattern = "";
        public bool CleanupEnabled;
        public int? CleanupValue;
    }

    public sealed class PathsSection
    {
        public string DefaultFolder = "";
        /// <summary>Local working folder for raw mails and attachments.</summary>
        public string WorkingFolder = "";
        /// <summary>Share folder the attachments are copied to.</summary>
        public string AttachmentShareFolder = "";
        /// <summary>Folder whose XML files become agent events.</summary>
        public string AgentEventFolder = "";
    }

    public sealed class TimersSection
    {
        /// <summary>Minutes between two reads of the mailbox.</summary>
        public int InboundMailInterval = 5;
        /// <summary>Minutes between two reminder runs.</summary>
        public int EmailReminderTimerInterval = 60;
    }

    public sealed class Settings
    {
        public GeneralSection General = new GeneralSection();
        public DatabaseSection Database = new DatabaseSection();
        public MailSection Mail = new MailSection();
        public FolderSection Folder = new FolderSection();
        public PathsSection Paths = new PathsSection();
        public TimersSection Timers = new TimersSection();
    }

    internal static string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommunicationServer.settings.xml");
    internal static Settings settings = new Settings();
    internal static readonly LogWriter logger = new LogWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommunicationServer.log"));
    private static readonly ConfigStore instance = new ConfigStore();

    internal static ConfigStore GetInstance()
    {
        return instance;
    }

    /// <summary>Loads the settings file; a missing file leaves the defaults.</summary>
    internal void Load()
    {
        if (!File.Exists(FilePath))
            return;
        using (var stream = File.OpenRead(FilePath))
            settings = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
    }

    internal void Save()
    {
        using (var stream = File.Create(FilePath))
            new XmlSerializer(typeof(Settings)).Serialize(stream, settings);
    }
}

/// <summary>Appends time-stamped lines to the log file and hands each line to the window's log.</summary>
public sealed class LogWriter
{
    private readonly string path;
    private readonly object sync = new object();

    internal event Action<string> LineWritten;

    internal LogWriter(string path)
    {
        this.path = path;
    }

    internal void WriteLog(string text) => Write("INFO", text);
    internal void WriteError(string text) => Write("ERROR", text);
    internal void LogWarning(string text) => Write("WARN", text);
    internal void LogError(string text) => Write("ERROR", text);

    private void Write(string level, string text)
    {
        string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + level + " " + text;
        lock (sync)
            File.AppendAllText(path, line + Environment.NewLine);
        LineWritten?.Invoke(line);
    }
}
