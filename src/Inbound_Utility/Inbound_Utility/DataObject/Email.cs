/*
 * Holds one retrieved message as the IMAP and POP3 readers map it: subject, plain and HTML bodies,
 * raw MIME text, first sender address, numeric id with its MailKit UniqueId, size, and lists of
 * receivers and attachments.
 */
using MailKit;
using System.Collections.Generic;

namespace Project.Utility.Email.Inbound.DataObjects
{
    public class Email
    {
        private string _subject;
        private string _body;
        private string _htmlbody;
        private string _rawMessage;
        private string _sender;
        private uint _id;
        private UniqueId _uniqueId;
        private long _size;
        private List<string> _receivers;
        private List<Attachment> _attachments;

        internal string Subject { get => _subject; set => _subject = value; }
        internal string TextBody { get => _body; set => _body = value; }
        internal string HtmlBody { get => _htmlbody; set => _htmlbody = value; }
        internal string RawMessage { get => _rawMessage; set => _rawMessage = value; }
        internal string FromAddress { get => _sender; set => _sender = value; }
        internal uint Id { get => _id; set => _id = value; }
        internal UniqueId UniqueId { get => _uniqueId; set => _uniqueId = value; }
        internal long Size { get => _size; set => _size = value; }
        /// <summary>
        /// Labels reads and writes the _receivers list; the readers in this code never add to it,
        /// so it stays empty after a fetch.
        /// </summary>
        internal List<string> Labels { get => _receivers; set => _receivers = value; }
        internal List<Attachment> Attachments { get => _attachments; set => _attachments = value; }

        /// <summary>
        /// Both lists start empty so the readers can call Attachments.Add directly, and callers see
        /// null lists only if a setter assigns one.
        /// </summary>
        internal Email()
        {
            _receivers = new List<string>();
            _attachments = new List<Attachment>();
        }
    }
}
