/*
 * Lists POP3 connection states, with None as the enum's default zero value.
 */
namespace Pop3
{
    internal enum Pop3ConnectionStateEnumType
    {
        None,
        Disconnected,
        Authorization,
        Connected,
        Closed
    }
}
