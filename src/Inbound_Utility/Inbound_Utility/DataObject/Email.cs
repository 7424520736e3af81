using MailKit;
using System.Collections.Generic;

namespace Project.Utility.Email.Inbound.DataObjects
{
    public class Email
    {
        private string _subject;
        private string _body;
        private string _htmlbody;
        private string _bodyType;
        private string _sender;
        private uint _uiid;
        private UniqueId _uniqueId;
        private long _total;
        private List<string> _receivers;
        private List<Attachment> _attachments;

        internal string Subject { get => _subject; set => _subject = value; }
        internal string TextBody { get => _body; set => _body = value; }
        internal string HtmlBody { get => _htmlbody; set => _htmlbody = value; }
        internal string Recipients { get => _bodyType; set => _bodyType = value; }
        internal string FromAddress { get => _sender; set => _sender = value; }
        internal uint Id { get => _uiid; set => _uiid = value; }
        internal UniqueId UniqueId { get => _uniqueId; set => _uniqueId = value; }
        internal long Size { get => _total; set => _total = value; }
        internal List<string> Labels { get => _receivers; set => _receivers = value; }
        internal List<Attachment> Attachments { get => _attachments; set => _attachments = value; }

        internal Email()
        {
            _receivers = new List<string>();
            _attachments = new List<Attachment>();
        }
    }
}
