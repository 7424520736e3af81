internal sealed class Attachment
{
    private string _context;
    private string _contentType;
    private int _contentSize;

    internal string ContentId { get => _context; set => _context = value; }
    internal string ContentType { get => _contentType; set => _contentType = value; }
    internal int Order { get => _contentSize; set => _contentSize = value; }
}
