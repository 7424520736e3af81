/*
 * Reads and deletes messages in the Inbox folder over IMAP, using the client field inherited from
 * the MailRetriever base class. GetEmails opens the Inbox read-write, downloads each message and
 * its size summary, and maps them into Email objects. TryGetUniqueIds lists the folder's UIDs, and
 * DeleteMessage flags one message and expunges the folder. Both Try-style methods catch exceptions
 * and report them through LastError instead of throwing.
 */
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using Project.Utility.Email.Inbound.Abstractions;
using Project.Utility.Email.Inbound.DataObjects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class ImapInbox : MailRetriever
{
    /// <summary>
    /// Passes the application's base directory to the base class, along with the protocol type, the
    /// settings and the protocol-log switch.
    /// </summary>
    internal ImapInbox(ConnectionSettings paramConn, bool protocolLog) : base(ProtocolTypeEnum.Imap, paramConn, AppDomain.CurrentDomain.BaseDirectory, protocolLog) { }

    public override List<Email> GetEmails()
    {
        return FetchEmailsWithImap();
    }

    private List<Email> FetchEmailsWithImap()
    {
        List<Email> fetchedEmails = new List<Email>();
        var mailClient = (IImapClient)this.mailClient;

        // Returns null, not an empty list, when the client has no Inbox, so callers of GetEmails
        // must check for null.
        if (mailClient.Inbox == null)
        {
            return null;
        }

        // Read-write access lets the later flag-and-expunge in DeleteMessage change this same
        // folder.
        mailClient.Inbox.Open(MailKit.FolderAccess.ReadWrite);
        foreach (var uid in mailClient.Inbox.Search(SearchQuery.All))
        {
            var message = mailClient.Inbox.GetMessage(uid);
            // Requests the UID, flags and size summary for just this one UID, so the result holds
            // at most one entry.
            var summaries = mailClient.Inbox.Fetch(new[] { uid }, MessageSummaryItems.UniqueId | MessageSummaryItems.Flags | MessageSummaryItems.Size);
            // A missing size counts as 0, and with a single UID the sum is that message's own
            // size, e.g. one summary of 2048 bytes gives Size 2048.
            long totalSize = summaries.Sum(summary => (long)summary.Size.GetValueOrDefault());

            var email = new Email
            {
                Id = uid.Id,
                UniqueId = uid,
                Subject = message.Subject,
                TextBody = message.GetTextBody(MimeKit.Text.TextFormat.Plain),
                HtmlBody = message.GetTextBody(MimeKit.Text.TextFormat.Html),
                RawMessage = MimeToString(message),
                FromAddress = message.From.Mailboxes.Select(d => d.Address).FirstOrDefault(),
                Size = totalSize,
            };

            // Only each attachment's Content-Id is copied; ContentType and Order keep their
            // default values.
            foreach (var item in message.Attachments)
            {
                var attachment = new Attachment
                {
                    ContentId = item.ContentId
                };
                email.Attachments.Add(attachment);
            }

            fetchedEmails.Add(email);
        }

        return fetchedEmails;
    }

    public override bool TryGetUniqueIds(out List<long> emailIds)
    {
        try
        {
            var mailClient = (IImapClient)this.mailClient;
            // UIDs are uint and are widened to long; if anything throws, the out list is empty and
            // LastError holds the exception message.
            emailIds = mailClient.Inbox.Search(SearchQuery.All).Select(d => Convert.ToInt64(d.Id)).ToList();
            return true;
        }
        catch (Exception ex)
        {
            LastError = ex.Message;
        }

        emailIds = new List<long>();
        return false;
    }

    public override bool DeleteMessage(UniqueId emailId)
    {
        try
        {
            var mailClient = (IImapClient)this.mailClient;
            // Sets the Deleted flag silently; Expunge then permanently removes every message in
            // the folder flagged Deleted, not just this one.
            mailClient.Inbox.AddFlags(emailId, MessageFlags.Deleted, true);
            mailClient.Inbox.Expunge();
            return true;
        }
        catch (Exception ex)
        {
            LastError = ex.Message;
        }

        return false;
    }
}
