/// <summary>
/// Plain mutable holder for mail server connection values: host, port, an SSL flag, whether
/// authentication is required, the account user name, a password, access and refresh tokens, and a
/// client id. Two constants name the Office 365 SMTP and IMAP hosts as fixed strings, and no member
/// of this class reads them. Every property simply reads or writes its backing field without
/// checks.
/// </summary>
internal sealed class ConnectionSettings
{
    internal const string SmtpHost = @"smtp.office365.com";
    internal const string ImapHost = @"outlook.office365.com";

    private string _host;
    private ushort _port;
    private bool _useSSL;
    private bool _requireAuthentication;
    private string _email;
    private string _password;
    private string _accessToken;
    private string _refreshToken;
    private string _clientId;

    internal string Host { get => _host; set => _host = value; }
    internal ushort Port { get => _port; set => _port = value; }
    internal bool UseSsl { get => _useSSL; set => _useSSL = value; }
    internal bool RequireAuthentication { get => _requireAuthentication; set => _requireAuthentication = value; }
    internal string UserName { get => _email; set => _email = value; }
    internal string Password { get => _password; set => _password = value; }
    internal string AccessToken { get => _accessToken; set => _accessToken = value; }
    internal string RefreshToken { get => _refreshToken; set => _refreshToken = value; }
    internal string ClientId { get => _clientId; set => _clientId = value; }
}
