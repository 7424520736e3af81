/// <summary>Texts of the mail connection.</summary>
internal static class Resource
{
    internal const string Connection_Protocol_IMAP = "IMAP";
    internal const string Connection_Protocol_POP3 = "POP3";
    internal const string Connection_AuthenticationMechanisms_XOAUTH2 = "XOAUTH2";
    internal const string Connection_GoogleAccessToken_WasGenerated = "The access token was taken from the settings.";
}
