/// <summary>
/// Holds metadata for one message attachment; the IMAP and POP3 readers set its ContentId from each
/// MIME attachment.
/// </summary>
internal sealed class Attachment
{
    private string _contentId;
    private string _contentType;
    private int _order;

    internal string ContentId { get => _contentId; set => _contentId = value; }
    internal string ContentType { get => _contentType; set => _contentType = value; }
    internal int Order { get => _order; set => _order = value; }
}
