/*
 * Names two inbound mail protocols; Pop3 and IMAP are aliases that share the values of Pop and
 * Imap.
 */
namespace Project.Utility.Email.Inbound.Abstractions
{
    public enum ProtocolTypeEnum
    {
        Pop,
        Imap,
        Pop3 = Pop,
        IMAP = Imap
    }
}
