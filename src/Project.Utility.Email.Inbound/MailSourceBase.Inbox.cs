using System.Collections.Generic;
using MailKit;
using MailKit.Security;
using Project.Utility.Email.Inbound.Abstractions;
using Project.Utility.Email.Inbound.DataObjects;

// The IMailInbox members that the mail sources implement.
internal abstract partial class MailSourceBase
{
    /// <summary>
    /// Each mail source builds its own MailKit service for the protocol it is asked for.
    /// </summary>
    public abstract IMailService CreateMailService(ProtocolTypeEnum protocolType);
    public abstract bool IsConnected();
    public abstract bool IsAuthenticated();
    public abstract bool IsOpen();
    /// <summary>
    /// This takes a signed short, so ports above 32767 cannot be passed as positive values.
    /// </summary>
    public abstract void SetPort(short port);
    public abstract List<Email> GetEmails();
    public abstract bool TryGetOAuth2Mechanism(out SaslMechanismOAuth2 mechanism);
    public abstract Email GetEmail(int index);
    public abstract bool TryGetUniqueIds(out List<long> uniqueIds);
}
