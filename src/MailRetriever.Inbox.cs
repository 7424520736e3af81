using MailKit.Net.Imap;
using MailKit.Security;
using Project.Utility.Email.Inbound.DataObjects;

// MailRetriever's IMailInbox members that ImapInbox and Pop3Mailbox share.
internal abstract partial class MailRetriever
{
    public override bool IsConnected() => mailClient.IsConnected;

    public override bool IsAuthenticated() => mailClient.IsAuthenticated;

    /// <summary>
    /// POP3 has no open folder, so it counts as open once authenticated.
    /// </summary>
    public override bool IsOpen() => (mailClient as ImapClient)?.Inbox?.IsOpen ?? mailClient.IsAuthenticated;

    /// <summary>
    /// The cast wraps negative values, e.g. -1 becomes 65535.
    /// </summary>
    public override void SetPort(short port) => _connect.Port = (ushort)port;

    public override bool TryGetOAuth2Mechanism(out SaslMechanismOAuth2 mechanism) => TryGetOAuth2Token(out mechanism);

    public override Email GetEmail(int index) => GetEmails()[index];
}
