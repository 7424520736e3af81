internal sealed class ConnectionSettings
{
    internal const string SmtpHost = @"smtp.office365.com";
    internal const string ImapHost = @"outlook.office365.com";

    private string _host;
    private ushort _port;
    private bool _useSSL;
    private bool _startTLS;
    private string _email;
    private string _password;
    private string _clientId;
    private string _tenantId;
    private string _clientSecret;

    internal string Host { get => _host; set => _host = value; }
    internal ushort Port { get => _port; set => _port = value; }
    internal bool UseSsl { get => _useSSL; set => _useSSL = value; }
    internal bool RequireAuthentication { get => _startTLS; set => _startTLS = value; }
    internal string UserName { get => _email; set => _email = value; }
    internal string Password { get => _password; set => _password = value; }
    internal string AccessToken { get => _clientId; set => _clientId = value; }
    internal string RefreshToken { get => _tenantId; set => _tenantId = value; }
    internal string ClientId { get => _clientSecret; set => _clientSecret = value; }
}
