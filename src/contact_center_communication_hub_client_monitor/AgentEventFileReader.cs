/*
 * Drains a folder of XML agent event files into the agent event repository. Each pass lists the
 * folder, parses each file into a ParsedEventData, copies its fields onto a new repository record,
 * saves it, and deletes the file only when the save succeeds. Files that fail to parse or save
 * stay where they are and are tried again on the next pass. StartWatching runs these passes on a
 * background task with a fixed sleep between them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// Reads agent event messages waiting in files
/// </summary>
internal sealed class AgentEventFileReader
{
    /// <summary>
    /// Agent event messages file name
    /// </summary>
    private const string MessageFileName = "AgentEventMessage.xml";

    /// <summary>
    /// Folder with waiting agent event messages
    /// </summary>
    private readonly string messageFolder = "";


    /// <summary>
    /// Internal constructor
    /// </summary>
    /// <param name="path">Path to files with waiting agent event messages</param>
    internal AgentEventFileReader(string path)
    {
        // The path is not checked here. A missing folder makes Directory.GetFiles throw inside
        // ProcessAllFiles, which then returns false.
        messageFolder = path;
    }

    /// <summary>
    /// Read and parse in agent event message
    /// </summary>
    /// <param name="file">Agent event message file name</param>
    /// <param name="message">Agent event message to fetch</param>
    /// <returns>TRUE if completed successful, FALSE otherwise</returns>
    private bool TryReadMessage(string file, out ParsedEventData message)
    {
        // Assigns the out parameter before anything can throw. On failure, the caller gets every
        // field that was not yet filled as null.
        message = default(ParsedEventData);

        try
        {
            // With DTD processing ignored and no resolver, loading neither processes document type
            // declarations nor fetches external resources.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Ignore,
                XmlResolver = null
            };

            XDocument document;
            // Disposing the reader right after loading releases the file handle, so the file can
            // later be deleted.
            using (XmlReader reader = XmlReader.Create(file, settings))
            {
                document = XDocument.Load(reader);
            }

            // The null-conditional chains turn a missing element or attribute into a null field
            // instead of an exception. Only an unreadable or malformed file, or an exception from
            // the date parsing, leads to the false result.
            message.Sender = document.Element("AgentEventMessages")?.Attribute("DispositionType")?.Value;

            string id = document.Element("AgentEventMessages")?.Attribute("PassageId")?.Value;
            message.Timestamp = UnixTime.ParseDateExact(id);

            message.Recipient = document.Element("AgentEventMessages")?.Element("Parameters")?.Attribute("RemoteUser")?.Value;
            message.Subject = document.Element("AgentEventMessages")?.Element("Parameters")?.Attribute("LocalUser")?.Value;
            message.Body = document.Element("AgentEventMessages")?.Element("Parameters")?.Attribute("OperInit")?.Value;
            message.Priority = document.Element("AgentEventMessages")?.Element("CCEvent")?.Attribute("FirstPositionId")?.Value;
            message.Category = document.Element("AgentEventMessages")?.Element("CCEvent")?.Attribute("CallId")?.Value;
            message.Reference = document.Element("AgentEventMessages")?.Element("CCEvent")?.Attribute("FirstName")?.Value;
            message.Status = document.Element("AgentEventMessages")?.Element("CCEvent")?.Attribute("OperationInit")?.Value;
            message.Source = document.Element("AgentEventMessages")?.Element("CCEvent")?.Attribute("State")?.Value;
            message.Destination = document.Element("AgentEventMessages")?.Element("CCEvent")?.Attribute("Phonenumber")?.Value;
            message.Summary = document.Element("AgentEventMessages")?.Element("Device")?.Attribute("Id")?.Value;
            message.Details = document.Element("AgentEventMessages")?.Element("Device")?.Attribute("Type")?.Value;
            message.Signature = document.Element("AgentEventMessages")?.Element("Device")?.Attribute("Name")?.Value;

            return true;
        }
        catch
        {
            // Any exception is swallowed, and the file stays untouched for a later pass.
            return false;
        }
    }

    /// <summary>
    /// Read and fetch agent event messages waiting in files
    /// </summary>
    /// <returns>TRUE if completed successful, FALSE otherwise</returns>
    internal bool ProcessAllFiles()
    {
        try
        {
            // The file list is taken once per pass. Files that arrive during the pass are handled
            // on a following pass.
            foreach (var file in Directory.GetFiles(messageFolder).ToList())
            {
                // Unparseable files are not deleted, so they are retried on every pass.
                if (!TryReadMessage(file, out ParsedEventData message))
                {
                    continue;
                }

                AgentEventRepository.AgentEventData agentEvent = AgentEventRepository.CreateAgentEvent(false);
                agentEvent.Id = -1;

                // Without a parsed date, the record keeps whatever timestamp CreateAgentEvent gave
                // it.
                if (message.Timestamp != null)
                {
                    agentEvent.Timestamp = UnixTime.ToUnixSeconds(message.Timestamp.Value);
                }

                // The mapping pairs fields by position, not by name. For example, DispositionType
                // travels as Sender into Name, and Phonenumber travels as Destination into Sender.
                agentEvent.Name = message.Sender;
                agentEvent.Title = message.Recipient;
                agentEvent.Notes = message.Subject;
                agentEvent.Source = message.Body;
                agentEvent.Category = message.Priority;
                agentEvent.Code = message.Category;
                agentEvent.Owner = message.Reference;
                agentEvent.Location = message.Status;
                agentEvent.Subject = message.Source;
                agentEvent.Sender = message.Destination;
                agentEvent.Recipient = message.Summary;
                agentEvent.Message = message.Details;
                agentEvent.Details = message.Signature;
                if (AgentEventRepository.Save(agentEvent) == -1)
                {
                    continue; // Skip file, let the service try to process it by later
                }

                FileUtil.DeleteFile(file); // Callcenter event message was successfully processed, delete file
            }

            // Returns true even when some files were skipped. False means an exception escaped,
            // from listing the folder or from the repository, and that aborts the rest of the
            // pass.
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Start processing waiting files periodically in the background
    /// </summary>
    internal void StartWatching()
    {
        // The task is created after the loop object because RunLoop reads its own PollTask.
        // PollTask is assigned before Start, so the loop never sees it as null.
        WatchLoop loop = new WatchLoop { Owner = this, PollTask = null };
        loop.PollTask = new Task(loop.RunLoop);
        loop.PollTask.Start();
    }

    private sealed class WatchLoop
    {
        public AgentEventFileReader Owner;
        public Task PollTask;

        internal void RunLoop()
        {
            // The boolean result of each pass is ignored. A failed pass is simply repeated after
            // the sleep, which is in milliseconds and blocks the task's thread.
            while (!PollTask.IsCanceled)
            {
                Owner.ProcessAllFiles();
                Thread.Sleep(IntConstants.Value(54));
            }
        }
    }

    internal enum RunState
    {
        Inactive = 0,
        Active = 1
    }

    internal enum OutcomeKind
    {
        Success = 0,
        Failure = 1
    }

    internal enum ProcessStage
    {
        Pending = 0,
        Running = 1,
        Paused = 2,
        Stopped = 3
    }

    internal enum LogLevel
    {
        Low = 0,
        Normal = 1,
        High = 2
    }

    /// <summary>
    /// Agent Event message
    /// </summary>
    internal struct ParsedEventData
    {
        /// <summary>
        /// The field names do not match the XML attributes they hold. For example, Sender holds
        /// DispositionType and Priority holds FirstPositionId.
        /// </summary>
        internal string Sender;
        internal DateTime? Timestamp;
        internal string Recipient;
        internal string Subject;
        internal string Body;
        internal string Priority;
        internal string Category;
        internal string Reference;
        internal string Status;
        internal string Source;
        internal string Destination;
        internal string Summary;
        internal string Details;
        internal string Signature;
    }
}
