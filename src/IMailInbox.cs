/*
 * Declares a mail inbox contract built on MailKit that creates a POP or IMAP service by protocol,
 * reports connection, authentication and open state, and reads or deletes messages.
 */
using Project.Utility.Email.Inbound.Abstractions;
interface IMailInbox
{
        MailKit.IMailService CreateMailService(ProtocolTypeEnum protocolType);
        bool IsConnected();
        bool IsAuthenticated();
        bool IsOpen();
        void SetPort(short port);
        System.Collections.Generic.List<Project.Utility.Email.Inbound.DataObjects.Email> GetEmails();
        /// <summary>
        /// Follows the try pattern: the bool result says whether the OAuth2 mechanism in the out
        /// parameter can be used.
        /// </summary>
        bool TryGetOAuth2Mechanism(out MailKit.Security.SaslMechanismOAuth2 mechanism);
        bool DeleteMessage(MailKit.UniqueId uniqueId);
        Project.Utility.Email.Inbound.DataObjects.Email GetEmail(int index);
        /// <summary>
        /// Hands ids back as plain longs, while DeleteMessage takes a MailKit UniqueId.
        /// </summary>
        bool TryGetUniqueIds(out System.Collections.Generic.List<long> uniqueIds);
}
