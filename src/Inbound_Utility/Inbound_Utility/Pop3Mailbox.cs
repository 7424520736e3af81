/*
 * Reads and deletes POP3 messages through the base-class client, using ids derived from message
 * position. GetEmails walks the mailbox by zero-based index and downloads each message and its
 * size. It maps each one to an Email whose id is the index plus one. TryGetUniqueIds yields the
 * same one-based ids, and DeleteMessage turns an id back into an index by subtracting one.
 * Exceptions in the Try-style methods are caught and stored in LastError.
 */
using MailKit;
using MailKit.Net.Pop3;
using MailKit.Search;
using Project.Utility.Email.Inbound.Abstractions;
using Project.Utility.Email.Inbound.DataObjects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class Pop3Mailbox : MailRetriever
{
    internal Pop3Mailbox(ConnectionSettings paramConn, bool protocolLog) : base(ProtocolTypeEnum.Pop3, paramConn, AppDomain.CurrentDomain.BaseDirectory, protocolLog) { }

    public override List<Email> GetEmails()
    {
        return FetchEmailsWithPop3();
    }

    private List<Email> FetchEmailsWithPop3()
    {
        var mailClient = (IPop3Client)this.mailClient;
        // Zero-based message index; it is a uint so it can feed the UniqueId constructor, and it
        // is cast to int for client calls.
        uint index = 0;

        List<Email> fetchedEmails = new List<Email>();
        while (index < mailClient.Count)
        {
            var message = mailClient.GetMessage((int)index);
            long messageSize = mailClient.GetMessageSize((int)index);
            // The id is position plus one, e.g. index 0 gives Id 1, which keeps it nonzero because
            // a UniqueId of 0 is invalid in MailKit.
            UniqueId uid = new UniqueId(index + 1);
            var email = new Email
            {
                Id = uid.Id,
                UniqueId = uid,
                Subject = message.Subject,
                TextBody = message.GetTextBody(MimeKit.Text.TextFormat.Plain),
                HtmlBody = message.GetTextBody(MimeKit.Text.TextFormat.Html),
                RawMessage = MimeToString(message),
                FromAddress = message.From.Mailboxes.Select(d => d.Address).FirstOrDefault(),
                Size = messageSize,
            };

            foreach (var item in message.Attachments)
            {
                var attachment = new Attachment
                {
                    ContentId = item.ContentId
                };
                email.Attachments.Add(attachment);
            }

            fetchedEmails.Add(email);
            index++;
        }

        return fetchedEmails;
    }

    public override bool TryGetUniqueIds(out List<long> emailIds)
    {
        try
        {
            var mailClient = (IPop3Client)this.mailClient;
            // Produces 1 through Count, matching the ids GetEmails assigns, e.g. 3 messages give
            // [1, 2, 3]; an empty mailbox gives an empty list.
            emailIds = Enumerable.Range(1, mailClient.Count).Select(d => (long)d).ToList();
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
            var mailClient = (IPop3Client)this.mailClient;
            // Converts the one-based id back to the client's zero-based index, e.g. Id 3 gives
            // index 2, so ids map to positions in the current session's message list.
            mailClient.DeleteMessage((int)emailId.Id - 1);
            return true;
        }
        catch (Exception ex)
        {
            LastError = ex.Message;
        }

        return false;
    }
}
