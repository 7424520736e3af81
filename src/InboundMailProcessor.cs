/*
 * Polls a POP3 or IMAP mailbox on a timer and turns each message into a new request, a note on an
 * existing request, or a file saved to a folder. SetProcessingEnabled arms the timer. Each tick
 * stops the timer, runs ProcessInbox and restarts it, so the next interval counts from the end of
 * the run. ProcessInbox connects, authenticates and checks the database, then reuses one request,
 * one attachment and one note record across all messages, overwriting per message only the fields
 * it sets. Handled messages are removed through DeleteFromServer, and every outcome is reported
 * through the callback given to SetStatusCallback.
 */
#pragma warning disable 160
#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 618
#pragma warning disable RetargetedType
using Project.Utility.Email.Inbound.DataObjects;
using MailKit.Security;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;

/// <summary>
/// Classe para chamar o serviço responsável por ler caixa de entrada para adicionar uma task para o cliente no sistema
/// </summary>
internal sealed class InboundMailProcessor
{
  /// <summary>
  /// Referência para a funcao utilizada para adicionar uma informação no log exibido na tela de acompanhamento
  /// </summary>
  private MainForm.LogLineHandler statusCallback;

  /// <summary>
  /// Indica se a leitura da caixa de entrada está habilitada
  /// </summary>
  private bool processingEnabled;

  /// <summary>
  /// Objeto responsável pela leitura
  /// </summary>
  private MailRetriever mailRetriever;

  /// <summary>
  /// Timer responsável por executar o serviço a cada X minutos
  /// </summary>
  private readonly System.Timers.Timer timer;

  /// <summary>
  /// Construtor
  /// </summary>
  internal InboundMailProcessor()
  {
    // The timer starts disabled and its handler is attached only here, so nothing runs until
    // SetProcessingEnabled(true) is called.
    this.timer = new System.Timers.Timer() { Enabled = false };
    this.processingEnabled = false;
    this.statusCallback = null;
    this.timer.Elapsed += new ElapsedEventHandler(this.OnTimerElapsed);
  }

  /// <summary>
  /// Seta a referência para addLogInfo
  /// </summary>
  /// <param name="addLogInfo">Referência para a funcao utilizada para adicionar uma informação no log exibido na tela de acompanhamento</param>
  internal void SetStatusCallback(MainForm.LogLineHandler addLogInfo) => this.statusCallback = addLogInfo;

  /// <summary>
  /// Habilita ou desabilita o serviço
  /// </summary>
  /// <param name="enabled">Se o serviço deve ser executado</param>
  internal void SetProcessingEnabled(bool enabled)
  {
    // The interval is rebuilt from the configured value times two constant factors on every call,
    // so a changed setting takes effect the next time the service is enabled.
    this.timer.Interval = ConfigStore.settings.Timers.InboundMailInterval * IntConstants.Value(47) * IntConstants.Value(73);
    this.processingEnabled = enabled;
    this.timer.Enabled = enabled;
  }

  /// <summary>
  /// Lê a caixa de e-mail e adiciona uma task para o cliente no sistema.
  /// </summary>
  internal bool ProcessInbox()
  {
    // Timer ticks keep calling this method, so this flag is what actually stops work when the
    // service has been disabled.
    if (!this.processingEnabled)
      return false;
    // Placeholders in the resource text are replaced one by one with host, port and user name
    // before logging.
    var message = Project.Properties.Resources.ReadingMailbox;
    message = message.Replace(ResourceStrings.GetString(33321), ConfigStore.settings.Mail.Host);
    message = message.Replace(ResourceStrings.GetString(33317), ConfigStore.settings.Mail.Port.ToString());
    message = message.Replace(ResourceStrings.GetString(33337), ConfigStore.settings.Mail.UserName);
    this.statusCallback?.Invoke(message);

    // A missing port falls back to a constant default through GetValueOrDefault.
    ConnectionSettings settings = new ConnectionSettings()
    {
      Host = ConfigStore.settings.Mail.Host,
      Port = ConfigStore.settings.Mail.Port.GetValueOrDefault((ushort)IntConstants.Value(42)),
      UseSsl = ConfigStore.settings.Mail.UseSsl,
      RequireAuthentication = ConfigStore.settings.Mail.RequireAuthentication,
      UserName = ConfigStore.settings.Mail.UserName,
      Password = ConfigStore.settings.Mail.Password,
      AccessToken = ConfigStore.settings.Mail.AccessToken,
      RefreshToken = ConfigStore.settings.Mail.RefreshToken,
      ClientId = ConfigStore.settings.Mail.ClientId,
    };
    // Only an exact match with the resource protocol name selects IMAP; any other value, including
    // null, falls through to POP3.
    if (ConfigStore.settings.Mail.Protocol == ResourceStrings.GetString(33357))
    {
      this.mailRetriever = new ImapInbox(settings, ConfigStore.settings.General.ProtocolLog);
    }
    else
    {
      this.mailRetriever = new Pop3Mailbox(settings, ConfigStore.settings.General.ProtocolLog);
    }

    // The retriever is created before the try block, so the finally block can always call
    // Disconnect, even when Connect fails.
    this.mailRetriever.SetTimeout((short)IntConstants.Value(45));
    // Shared by the database test and the attachment save below; each call overwrites it.
    string errorText;
    try
    {
      // Returning from here still runs the finally block, which logs the end of the read and
      // disconnects.
      if (!this.mailRetriever.Connect())
      {
        message = Project.Properties.Resources.MailServerConnectionFailed;
        message = message.Replace(ResourceStrings.GetString(33321), string.Format(ResourceStrings.GetString(33353), settings.Host, settings.Port, this.mailRetriever.LastError));
        this.statusCallback?.Invoke(message);
        return false;
      }

      if (settings.RequireAuthentication)
      {
        SaslMechanismOAuth2 oauth2;
        // When authentication is required, an OAuth2 token must be obtained first; on failure the
        // log line carries the client id, user name and retriever error, with two positions masked
        // as "***".
        if (!this.mailRetriever.TryGetOAuth2Token(out oauth2))
        {
          string[] parts = new string[11];
          parts[0] = ResourceStrings.GetString(48527);
          parts[1] = "***";
          parts[2] = ResourceStrings.GetString(48583);
          parts[3] = "***";
          parts[4] = ResourceStrings.GetString(48428);
          parts[5] = settings.ClientId;
          parts[6] = ResourceStrings.GetString(48449);
          parts[7] = settings.UserName;
          parts[8] = ResourceStrings.GetString(48471);
          parts[9] = this.mailRetriever.LastError;
          parts[10] = ResourceStrings.GetString(48491);
          message = string.Concat(parts);
          this.statusCallback?.Invoke(message);
          return false;
        }
      }

      // Authenticate runs whether or not RequireAuthentication is set.
      if (!this.mailRetriever.Authenticate())
      {
        string[] parts = new string[5];
        parts[0] = ResourceStrings.GetString(48484);
        parts[1] = settings.UserName;
        parts[2] = ResourceStrings.GetString(48471);
        parts[3] = this.mailRetriever.LastError;
        parts[4] = ResourceStrings.GetString(48491);
        message = string.Concat(parts);
        this.statusCallback?.Invoke(message);
        return false;
      }

      // The connection string is set globally on the factory before the test, so later data calls
      // in this run use the same configuration.
      ConnectionFactory.SetConnectionString(ConfigStore.settings.Database.ConnectionString);
      if (!ConnectionFactory.TestConnection(out errorText))
      {
        message = Project.Properties.Resources.DatabaseConnectionFailed;
        message = message.Replace(ResourceStrings.GetString(33321), ConnectionFactory.GetConnectionString());
        message = message.Replace(ResourceStrings.GetString(33317), errorText);
        this.statusCallback?.Invoke(message);
        return false;
      }

      // Looked up once per run; every new request in this run gets this status and falls back to
      // this default category.
      int statusId = RequestStatusData.GetStatusId(1);
      int defaultCategoryId = RequestCategoryStore.FindIdByCode(ResourceStrings.GetString(48277));

      // Template request with fixed field values, reused for every message. Fields that vary per
      // message are reassigned in the loop, and Id is reset to -1 before each use.
      UserRequestDao.UserRequest request = UserRequestDao.CreateRecord(false);
      request.ParentId = 1;
      request.RequestTypeId = 1;
      request.Kind = ResourceStrings.GetString(48267);
      request.Department = ResourceStrings.GetString(48261);
      request.Resolution = ResourceStrings.GetString(48265);
      request.Source = ResourceStrings.GetString(48265);
      request.Notes = ResourceStrings.GetString(48265);
      request.Channel = ResourceStrings.GetString(48257);
      request.Label = ResourceStrings.GetString(48265);
      request.WaitingMinutes = 0;
      request.CategoryId = -1;
      request.StatusId = statusId;

      // Template attachment record; Id, Path, Length, Owner and Version are overwritten for each
      // saved MIME part.
      AttachmentRepository.AttachmentRecord attachment = AttachmentRepository.CreateRecord(false);
      attachment.DisplayOrder = 1;
      attachment.Name = ResourceStrings.GetString(48267);
      attachment.Category = ResourceStrings.GetString(48259);

      // Template note record used only for messages that carry a request-id tag.
      RequestNote.NoteRecord note = RequestNote.CreateRecord(false);
      note.SecondaryId = 1;
      note.Title = ResourceStrings.GetString(48267);
      note.NoteType = ResourceStrings.GetString(48263);
      note.Reference = ResourceStrings.GetString(48257);

      List<Email> emails = this.mailRetriever.GetEmails();
      // The total of Size over all fetched messages is logged with the count; an empty list logs 0
      // and 0 and the loop does nothing.
      long totalSize = emails.Sum(mail => mail.Size);
      message = Project.Properties.Resources.MailboxCountAndSize;
      message = message.Replace(ResourceStrings.GetString(33321), emails.Count.ToString());
      message = message.Replace(ResourceStrings.GetString(33317), totalSize.ToString());
      this.statusCallback?.Invoke(message);

      // Keyword-to-category pairs are loaded once and scanned against every subject below.
      List<KeyValuePair<int, string>> categoryKeywords = RequestCategoryStore.LoadLookupPairs();
      foreach (Email email in emails)
      {
        // A failure in one message is logged by the inner catch and the loop moves on; that
        // message is not deleted, so it is fetched again on the next run.
        try
        {
          if (ConfigStore.settings.General.Debug)
          {
            // In debug mode the raw message is written to the working folder, named by message id
            // plus a fixed suffix, and DeleteFromServer leaves it on the server.
            File.WriteAllText(Path.Combine(ConfigStore.settings.Paths.WorkingFolder, email.Id.ToString() + ResourceStrings.GetString(48272)), email.RawMessage, Encoding.GetEncoding(IntConstants.Value(60)));
          }

          // Blank raw messages are skipped without being deleted.
          if (string.IsNullOrWhiteSpace(email.RawMessage))
          {
            continue;
          }

          MimeMessage2 mime = new MimeMessage2(email.RawMessage);
          mime.ParseMessage();
          string subject = mime.Subject;
          string body = mime.Body;
          // Subjects starting with either of two prefixes are file drops, not requests: only the
          // first attachment is saved, and no request is created.
          if (subject.StartsWith(ResourceStrings.GetString(48297), StringComparison.CurrentCultureIgnoreCase)
          || subject.StartsWith(ResourceStrings.GetString(48903), StringComparison.CurrentCultureIgnoreCase))
          {
            string folder = "";
            string fileName = mime.FirstAttachment.DispositionFileName;
            // Without an attachment file name the message is skipped and stays on the server.
            if (string.IsNullOrWhiteSpace(fileName))
            {
              continue;
            }

            if (subject.StartsWith(ResourceStrings.GetString(48297), StringComparison.CurrentCultureIgnoreCase))
            {
              folder = Path.Combine(ConfigStore.settings.Folder.Path, ResourceStrings.GetString(43357));
            }
            else if (subject.StartsWith(ResourceStrings.GetString(48903), StringComparison.CurrentCultureIgnoreCase))
            {
              folder = Path.Combine(ConfigStore.settings.Folder.Path, ResourceStrings.GetString(41962));
            }

            // Path.GetFileName keeps only the file-name part of the attachment name, so the file
            // lands directly in the chosen folder.
            string targetPath = Path.Combine(folder, Path.GetFileName(fileName));
            mime.FirstAttachment.TrySaveTo(targetPath, out message);
            if (!string.IsNullOrWhiteSpace(message))
            {
              this.statusCallback?.Invoke(message);
            }

            // The message is deleted even if TrySaveTo reported an error, since that error is only
            // logged.
            this.DeleteFromServer(email);
            continue;
          }

          // These resets are needed because the request record is reused; without them priority,
          // due date and deadline from the previous message would carry over.
          request.CategoryId = defaultCategoryId;
          request.PriorityId = null;
          request.DueDate = null;
          request.Deadline = null;
          // Category resolution order is tag, then configured default code, then the run default,
          // then keyword match. For example, a subject whose tag maps to category 5 but which
          // contains the keyword of category 7 ends with CategoryId 7, because the first matching
          // keyword wins.
          string categoryTag = NotificationMailer.ExtractTaggedValue(subject, ResourceStrings.GetString(41970));
          if (!string.IsNullOrWhiteSpace(categoryTag))
          {
            request.CategoryId = RequestCategoryStore.FindIdByCode(categoryTag);
          }

          // The configured default code only applies when the tag gave nothing, and only if its
          // lookup does not return -1.
          if (request.CategoryId == defaultCategoryId)
          {
            if (!string.IsNullOrWhiteSpace(ConfigStore.settings.General.DefaultCategoryCode))
            {
              int configuredCategoryId = RequestCategoryStore.FindIdByCode(ConfigStore.settings.General.DefaultCategoryCode);
              if (configuredCategoryId != -1)
              {
                request.CategoryId = configuredCategoryId;
              }
            }
          }

          // An unknown tag code yields -1 from the lookup, which is turned back into the run
          // default here.
          if (request.CategoryId == -1)
          {
            request.CategoryId = defaultCategoryId;
          }

          // Case-insensitive substring match in list order; blank keywords are ignored, and the
          // first hit ends the scan.
          if (categoryKeywords.Count > 0)
          {
            foreach (KeyValuePair<int, string> keyword in categoryKeywords)
            {
              if (!string.IsNullOrWhiteSpace(keyword.Value)
              && subject.IndexOf(keyword.Value, StringComparison.CurrentCultureIgnoreCase) >= 0)
              {
                request.CategoryId = keyword.Key;
                break;
              }
            }
          }

          string priorityTag = NotificationMailer.ExtractTaggedValue(subject, ResourceStrings.GetString(41748));
          if (!string.IsNullOrWhiteSpace(priorityTag))
          {
            // The priority code is resolved per category, so the same tag can map to different ids
            // for different categories.
            request.PriorityId = RequestPriorityData.FindIdByCode(priorityTag, request.CategoryId);
            // A failed lookup (-1) becomes null. A null id reads as 0 through GetValueOrDefault,
            // so it is left null.
            if (request.PriorityId.GetValueOrDefault() == -1)
            {
              request.PriorityId = default(int?);
            }
          }

          if (request.CategoryId == -1)
          {
            request.CategoryId = defaultCategoryId;
          }

          // A due date is set only for a non-default category with a known priority; otherwise it
          // stays null from the reset above.
          if (request.CategoryId != defaultCategoryId)
          {
            if (request.PriorityId.HasValue)
            {
              DateTime? dueDate = UserRequestDao.CalculateDueDate(request.CategoryId, request.PriorityId.Value);
              request.DueDate = UnixTime.ToNullableUnixSeconds(dueDate);
            }
          }

          if (request.CategoryId != defaultCategoryId)
          {
            // The deadline adds the category's time to solve, in business minutes, to the current
            // time; categories without a value leave it null.
            int? minutes = RequestCategoryStore.FindTimeToSolve(request.CategoryId);
            if (minutes.HasValue)
            {
              request.Deadline = UnixTime.ToUnixSeconds(RequestPriorityData.AddBusinessMinutes(request.CategoryId, DateTime.Now, minutes.Value));
            }
          }

          // Without a requester tag, the sender address becomes the requester.
          string requester = NotificationMailer.ExtractTaggedValue(subject, ResourceStrings.GetString(41791));
          if (string.IsNullOrWhiteSpace(requester))
          {
            requester = mime.FromAddress;
          }

          // Each of the category, priority and requester tags is removed with a pattern built from
          // a fixed prefix, the tag and a fixed suffix, then the subject is trimmed.
          foreach (string tag in new List<string>()
          {
            ResourceStrings.GetString(41970), ResourceStrings.GetString(41748), ResourceStrings.GetString(41791),
          })
          {
            subject = Regex.Replace(subject,
            string.Concat(ResourceStrings.GetString(41828), tag, ResourceStrings.GetString(41645)), "");
          }

          subject = subject.Trim();

          // A named section is stripped from the body before it is stored.
          body = TemplateSections.StripSection(body, ResourceStrings.GetString(41659));
          request.Id = -1;
          // Blank subjects and bodies get resource defaults, then one fixed string is removed from
          // both.
          request.Subject = TextUtil.DefaultIfBlank(subject, ResourceStrings.GetString(41709));
          request.Subject = request.Subject.Replace(ResourceStrings.GetString(41678), "");
          request.Description = TextUtil.DefaultIfBlank(body, ResourceStrings.GetString(41664));
          request.Description = request.Description.Replace(ResourceStrings.GetString(41678), "");
          request.RequesterEmail = requester;
          // The requester id is looked up by e-mail and also used as the customer id.
          request.RequesterId = UserRequestDao.FindPersonIdByEmail(request.RequesterEmail);
          request.CustomerId = request.RequesterId;
          // The request-id tag is read from the subject after the other tags were removed; it is
          // not in that removal list, so it is still present.
          string requestIdText = NotificationMailer.ExtractTaggedValue(subject, ResourceStrings.GetString(41718));

          // A request-id tag turns the message into a note on that existing request, and no new
          // request is created.
          if (!string.IsNullOrWhiteSpace(requestIdText))
          {
            try
            {
              // A non-numeric tag throws here; the catch only logs it, so the message is not
              // deleted and is retried on later runs.
              int existingRequestId = Convert.ToInt32(requestIdText);
              note.Version = 1;
              note.RequestId = existingRequestId;
              note.Rate = null;
              note.NoteText = body.Trim();
              note.AuthorId = request.CustomerId;
              note.Id = -1;
              note.RecordAuditInfo.RowVersion = 0;
              // The note is cut at the first listed marker that qualifies, checked in list order.
              // Example: if a marker is found at index 120 and body[119] is '\n', NoteText becomes
              // the trimmed first 120 characters.
              foreach (string marker in new List<string>()
              {
                ResourceStrings.GetString(89535), ResourceStrings.GetString(89597), ResourceStrings.GetString(89388),
                ResourceStrings.GetString(89456), ResourceStrings.GetString(89216),
              })
              {
                // Only the first occurrence of each marker is tested; if that occurrence does not
                // qualify, the next marker is tried.
                int markerIndex = body.IndexOf(marker, StringComparison.Ordinal);
                // Markers found at index 0 through 4, or not found (-1), are ignored.
                if (markerIndex >= 5)
                {
                  if (body[markerIndex - 1] == '\n' || body[markerIndex - 1] == IntConstants.Value(22))
                  {
                    note.NoteText = body.Substring(0, markerIndex).Trim();
                    break;
                  }
                }
              }

              // The message is deleted only after the note was submitted without an exception.
              RequestNote.Submit(note);
              this.DeleteFromServer(email);
            }
            catch (Exception ex)
            {
              this.statusCallback?.Invoke(ex.Message);
            }

            continue;
          }

          PersonStore.PersonRecord person;
          PersonStore.InitializeRecord(out person);
          // The person record supplies the remarks, title and solver group copied onto the request
          // below.
          person = PersonStore.LoadPerson(request.RequesterId);
          // The new request id comes from a database counter; a value of 0 or less means the
          // counter failed, so the message is skipped and left on the server.
          request.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(89234), "");
          if (request.Id <= 0)
          {
            this.statusCallback?.Invoke(string.Concat(ResourceStrings.GetString(89285), DatabaseContext.LastError, ResourceStrings.GetString(48491)));
            continue;
          }

          request.RequesterRemarks = person.Remarks;
          request.RequesterTitle = person.Title;
          request.SolverGroupId = person.Level;
          // Save returns -1 on failure, in which case no attachments are stored.
          int savedRequestId = UserRequestDao.Save(request);
          if (savedRequestId != -1)
          {
            foreach (MimePart part in mime.Parts)
            {
              // Parts with an empty or null output name are not attachments and are skipped.
              if (!string.IsNullOrEmpty(part.OutputName))
              {
                attachment.Id = DatabaseContext.GetInstance(true).IncrementCounter(ResourceStrings.GetString(89119), "");
                string partName = part.OutputName;
                // A whitespace-only name passes the outer check, so it is replaced by a default
                // name plus the media subtype when one is present.
                if (string.IsNullOrWhiteSpace(partName))
                {
                  partName = ResourceStrings.GetString(89133);
                  if (!string.IsNullOrWhiteSpace(part.MediaSubtype))
                  {
                    partName = partName + ResourceStrings.GetString(89151) + part.MediaSubtype;
                  }
                }

                // Each attachment gets its own counter id, and the stored file name is built from
                // that id and the part name.
                attachment.Path = AttachmentRepository.BuildFileName(attachment.Id, partName);
                attachment.Length = part.SourceLength;
                attachment.Owner = partName;
                // Version holds the saved request id, which ties the attachment to its request.
                attachment.Version = savedRequestId;
                if (AttachmentRepository.Save(attachment) <= 0)
                {
                  this.statusCallback?.Invoke(string.Concat(ResourceStrings.GetString(89211), DbHelper.LastError, ResourceStrings.GetString(48491)));
                }
                else
                {
                  // The part is written to the working folder first, then copied to the shared
                  // folder under the same relative name.
                  string localPath = Path.Combine(ConfigStore.settings.Paths.WorkingFolder, attachment.Path);
                  string sharedPath = Path.Combine(ConfigStore.settings.Paths.AttachmentShareFolder, attachment.Path);
                  try
                  {
                    part.TrySaveTo(localPath, out errorText);
                    // TrySaveTo reports problems through its text output, so it is turned into an
                    // exception to reach the shared catch below.
                    if (!string.IsNullOrWhiteSpace(errorText))
                    {
                      throw new Exception(errorText);
                    }

                    // An existing shared file is deleted first because File.Copy without overwrite
                    // throws when the target exists.
                    File.Delete(sharedPath);
                    File.Copy(localPath, sharedPath);
                  }
                  catch (Exception ex)
                  {
                    message = Project.Properties.Resources.AttachmentCopyFailed;
                    message = message.Replace(ResourceStrings.GetString(33321), localPath);
                    message = message.Replace(ResourceStrings.GetString(33317), sharedPath);
                    message = message.Replace(ResourceStrings.GetString(33337), ex.Message);
                    this.statusCallback?.Invoke(message);
                  }
                }
              }
            }
          }

          this.statusCallback?.Invoke(string.Format(ResourceStrings.GetString(90079), savedRequestId));
          // After the request is stored, a notification is built for the saved id.
          NotificationMailer.BuildAndSendNotification(savedRequestId, 1, request.Subject, "", "", "", "");
          this.statusCallback?.Invoke(ResourceStrings.GetString(89856));
          // The source message is deleted only after the request and its attachments were handled.
          this.DeleteFromServer(email);
        }
        catch (Exception ex)
        {
          // Logs the error with a fixed prefix and continues with the next message.
          this.statusCallback?.Invoke(ResourceStrings.GetString(89891) + ex.Message);
        }
      }

      // True means the whole mailbox was processed, even if some individual messages failed.
      return true;
    }
    catch (Exception ex)
    {
      this.statusCallback?.Invoke(ex.Message);
      return false;
    }
    finally
    {
      // Runs after every path past the retriever's creation, including early returns and
      // exceptions.
      this.statusCallback?.Invoke(Project.Properties.Resources.MailboxRead);
      this.mailRetriever.Disconnect();
    }
  }

  private bool DeleteFromServer(Email email)
  {
    // In debug mode nothing is deleted and the method reports success, so the same messages are
    // read again on each run.
    if (!ConfigStore.settings.General.Debug)
    {
      // A failed delete is logged with the retriever's last error; the callers ignore the returned
      // false.
      if (!this.mailRetriever.DeleteMessage(email.UniqueId))
      {
        this.statusCallback?.Invoke(this.mailRetriever.LastError);
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// Callback do timer
  /// </summary>
  private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
  {
    // Stopping the timer first keeps it from counting while a run is in progress.
    this.timer.Enabled = false;
    try
    {
      this.ProcessInbox();
    }
    finally
    {
      // Re-enabled in finally so an exception from ProcessInbox does not stop polling.
      this.timer.Enabled = true;
    }
  }
}
#pragma warning restore RetargetedType
#pragma warning restore 618
#pragma warning restore 414
#pragma warning restore 219
#pragma warning restore 160
