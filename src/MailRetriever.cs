/*
 * Wraps a MailKit IMAP or POP3 client behind Connect, Authenticate and Disconnect calls that
 * return a bool and keep any exception message in LastError instead of throwing. The constructor
 * builds the client at once and, when protocol logging is on, attaches a logger that writes to a
 * per-protocol file in the given log folder. Callers are expected to connect, then authenticate,
 * then use the client, then disconnect. TestConnection runs that whole sequence on an ImapInbox or
 * Pop3Mailbox and disconnects in a finally block whenever a helper was created. Authentication
 * uses an OAuth2 SASL mechanism when the settings require authentication, otherwise user name and
 * password.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Text;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Security;
using MimeKit;
using Project.Utility.Email.Inbound.Abstractions;

/// <summary>
/// Base class of the IMAP/POP3 mail clients.
/// If you want to implement a class for other mail server or make a mock class,
/// you can refer to this class.
/// </summary>
internal partial class MailRetriever : MailSourceBase
{  
    /// <summary>
    /// Each of Connect, Disconnect, Authenticate and TryGetOAuth2Token clears this first, so it is
    /// empty after a successful call and holds the exception message after a failed one.
    /// </summary>
    internal string LastError { get; set; }

    /// <summary>
    /// MailKit client object
    /// </summary>
    internal MailKit.IMailService mailClient;

    /// <summary>
    /// Mail Connection Information Objcect
    /// </summary>
    private readonly ConnectionSettings _connect;


    /// <summary>
    /// Save the log of POP3/IMAP was or not
    /// </summary>
    private readonly bool _protocolLog;

    /// <summary>
    /// Opened only inside CreateMailService when protocol logging is on, and closed in
    /// DisconnectRealize; otherwise it stays null.
    /// </summary>
    private FileStream _protocolLogStream;

    private readonly ProtocolTypeEnum _protocolType = ProtocolTypeEnum.IMAP;

    private readonly string _logFolder = "";

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pProtocolType">ProtocolType (Pop3 or IMAP)</param>
    /// <param name="pConnectOption">Mail Connection Information Objcect</param>
    /// <param name="pLogFolder">the folder of the POP3/IMAP log file</param>
    /// <param name="pProtocolLog">Save the log of POP3/IMAP was or not</param>
    internal MailRetriever(ProtocolTypeEnum pProtocolType, ConnectionSettings pConnectOption, string pLogFolder, bool pProtocolLog)
    {
        this._protocolType = pProtocolType;
        this._connect = pConnectOption;
        this._protocolLog = pProtocolLog;
        // CreateMailService reads _protocolLog, _logFolder and _protocolType and assigns
        // mailClient itself, so these fields must be set before the call below; moving it up would
        // build the client with the field defaults.
        this._protocolLogStream = null; //lazy initialize
        this._logFolder = pLogFolder;
        this.mailClient = CreateMailService(_protocolType);
        this.LastError = "";
    }

    /// <summary>
    /// combine the path+log file name
    /// </summary>
    /// <returns>string</returns>
    private string CreateFullFilePath()
    {
        // The file name depends only on the protocol: with a log folder "logs", an IMAP client
        // writes to logs/imap.log and a POP3 client to logs/pop3.log.
        if (_protocolType == ProtocolTypeEnum.IMAP)
        {
            return (System.IO.Path.Combine(_logFolder, "imap.log"));
        }
        else if (_protocolType == ProtocolTypeEnum.Pop3)
        {
            return (System.IO.Path.Combine(_logFolder, "pop3.log"));
        }

        // Any other protocol type gets an empty path.
        return "";
    }

    /// <summary>
    /// create a instance client, and is decided use
    /// </summary>
    /// <param name="pProtocolType"></param>
    /// <returns></returns>
    public override MailKit.IMailService CreateMailService(ProtocolTypeEnum pProtocolType)
    {
        //if Open Log Function, the instance client will bind MailKit Log Object.
        if (_protocolLog)
        {
            //lazy initial log file stream object
            _protocolLogStream = new FileStream(CreateFullFilePath(), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);

            // The stream above uses FileMode.Create, so an existing log file is truncated each
            // time a client is created, and FileShare.ReadWrite lets other processes open the file
            // while it is being written.
            if (pProtocolType == ProtocolTypeEnum.IMAP)
            {
                mailClient = new ImapClient(new ProtocolLogger(_protocolLogStream, false));
            }
            else if (pProtocolType == ProtocolTypeEnum.Pop3)
            {
                mailClient = new Pop3Client(new ProtocolLogger(_protocolLogStream, false));
            }
        }
        else
        {
            if (pProtocolType == ProtocolTypeEnum.IMAP)
            {
                mailClient = new ImapClient();
            }
            else if (pProtocolType == ProtocolTypeEnum.Pop3)
            {
                mailClient = new Pop3Client();
            }
        }

        // For a protocol type that is neither IMAP nor Pop3 no client is created, and whatever
        // mailClient already held is returned, which is null during construction.
        return mailClient;
    }

    /// <summary>
    /// connect the server for IMAP/POP3
    /// </summary>
    /// <returns></returns>
    public bool Connect()
    {
        return ConnectRealize();
    }

    /// <summary>
    /// Connect to the server with TLS 1.2.
    /// </summary>
    /// <returns></returns>
    private bool ConnectRealize()
    {
        bool isSuccess = false;
        this.LastError = "";

        try
        {
            // Set before Connect because the TLS version only applies to the handshake made when
            // connecting.
            mailClient.SslProtocols = SslProtocols.Tls12;

            // With the boolean overload, true starts TLS as soon as the socket opens, while false
            // lets MailKit upgrade with STARTTLS when the server offers it.
            mailClient.Connect(_connect.Host, _connect.Port, _connect.UseSsl);

            isSuccess = true;
            
        }
        catch (Exception ex)
        {
            // Failures are reported through the false result; the caller reads the reason from
            // LastError.
            this.LastError = ex.Message;
            isSuccess = false;
        }

        return isSuccess;
    }

    /// <summary>
    /// 離開
    /// </summary>
    /// <returns></returns>
    public bool Disconnect()
    {
        return DisconnectRealize();
    }

    private bool DisconnectRealize()
    {
        bool isSuccess = false;
        this.LastError = "";

        try
        {
            // Disconnect(true) sends the protocol's quit command before closing, and Dispose then
            // releases the client, so this instance cannot connect again afterwards and a new
            // MailRetriever is needed.
            mailClient.Disconnect(true);
            mailClient.Dispose();

            //MailKit.Log File Stream close
            _protocolLogStream?.Close();

            isSuccess = true;
        }
        catch (Exception ex)
        {
            this.LastError = ex.Message;
        }

        return isSuccess;
    }

    /// <summary>
    /// 登入
    /// </summary>
    /// <returns></returns>
    public bool Authenticate()
    {
        return AuthenticateRealize();
    }

    private bool AuthenticateRealize()
    {
        this.LastError = "";

        try
        {
            string myProtocolName = "";

            if (_protocolType == ProtocolTypeEnum.IMAP)
            {
                myProtocolName = Resource.Connection_Protocol_IMAP;
            }
            else if (_protocolType == ProtocolTypeEnum.Pop3)
            {
                myProtocolName = Resource.Connection_Protocol_POP3;
            }

            if (_connect.RequireAuthentication)
            {
                // Removes the mechanism named by this resource from the set the server advertised,
                // before authenticating with the explicit mechanism built below.
                mailClient.AuthenticationMechanisms.Remove(Resource.Connection_AuthenticationMechanisms_XOAUTH2);

                // The token client receives every credential field from the settings; the strings
                // passed next are the protocol name and a resource message, each followed by a
                // newline.
                OAuth2TokenClient myServ = new OAuth2TokenClient(_connect.UserName, _connect.Password, _connect.AccessToken, _connect.RefreshToken, _connect.ClientId);

                SaslMechanismOAuth2 oauth2 = myServ.CreateSaslMechanism(new string[]{
                    myProtocolName,
                    Environment.NewLine,
                    Resource.Connection_GoogleAccessToken_WasGenerated,
                    Environment.NewLine}
                );

                mailClient.Authenticate(oauth2);
            }
            else
            {
                mailClient.Authenticate(_connect.UserName, _connect.Password);
            }

            // True only when authentication returned without throwing; an exception from building
            // the token or from the server both end in false with the message in LastError.
            return true;
        }
        catch (Exception ex)
        {
            this.LastError = ex.Message;
        }

        return false;
    }

    /// <summary>
    /// 登入 for X-OAUTH2
    /// Create the XOAUTH2 mechanism from the OAuth2 token.
    /// </summary>
    /// <returns></returns>
    public bool TryGetOAuth2Token(out MailKit.Security.SaslMechanismOAuth2 objSaslMechanismOAuth2)
    {
        return TryGetOAuth2TokenRealize(out objSaslMechanismOAuth2);
    }

    /// <summary>
    /// Builds the same SASL mechanism as AuthenticateRealize but never sends it, so it can check
    /// the token on its own; the out value is null whenever the result is false.
    /// </summary>
    private bool TryGetOAuth2TokenRealize(out MailKit.Security.SaslMechanismOAuth2 objSaslMechanismOAuth2)
    {
        objSaslMechanismOAuth2 = null;
        this.LastError = "";

        try
        {
            string myProctolName = "";
            if (_protocolType == ProtocolTypeEnum.IMAP)
            {
                myProctolName = Resource.Connection_Protocol_IMAP;
            }
            else if (_protocolType == ProtocolTypeEnum.Pop3)
            {
                myProctolName = Resource.Connection_Protocol_POP3;
            }

            OAuth2TokenClient myServ = new OAuth2TokenClient(_connect.UserName, _connect.Password, _connect.AccessToken, _connect.RefreshToken, _connect.ClientId);

            objSaslMechanismOAuth2 = myServ.CreateSaslMechanism(new string[]{
                myProctolName,
                Environment.NewLine, 
                Resource.Connection_GoogleAccessToken_WasGenerated, 
                Environment.NewLine}
            );

            return true;
        }
        catch (Exception ex)
        {
            this.LastError = ex.Message;
        }

        return false;
    }

    #region POP3/IMAP Helpers

    /// <summary>
    /// Write the whole mime mail to a string (UTF-8)
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    protected string MimeToString(MimeMessage item)
    {
        using (var myMstream = new System.IO.MemoryStream())
        {
            item.WriteTo(myMstream);

            // The message is written in its MIME form into memory, and the whole byte array is
            // then decoded as UTF-8.
            return Encoding.UTF8.GetString(myMstream.ToArray());
        }
    }

    /// <summary>
    /// Using Static Method For other Class Call it
    /// </summary>
    /// <param name="pProtocolType"></param>
    /// <param name="pConnect"></param>
    /// <param name="pTimeoutMilliseconds"></param>
    /// <param name="psErrMsg"></param>
    /// <returns></returns>
    internal static bool TestConnection(
        ProtocolTypeEnum pProtocolType,
        ConnectionSettings pConnect,
        short pTimeoutMilliseconds,
        out string psErrMsg
    )
    {
        psErrMsg = "";
        MailRetriever myMailHelper = null;

        try
        {
            if (pProtocolType == ProtocolTypeEnum.IMAP)
            {
                myMailHelper = new ImapInbox(pConnect, true);
            }
            else if (pProtocolType == ProtocolTypeEnum.Pop3)
            {
                myMailHelper = new Pop3Mailbox(pConnect, true);
            }

            // An unknown protocol type returns false with an empty psErrMsg, and the finally block
            // has no helper to disconnect.
            if (myMailHelper == null)
            {
                return false;
            }

            // The parameter is a short, so the longest timeout that can be set is 32767
            // milliseconds.
            myMailHelper.SetTimeout(pTimeoutMilliseconds);

            if (!myMailHelper.Connect())
            {
                psErrMsg = string.Format(
                        "Connect To {0} With Port {1} Have Error." + Environment.NewLine +
                        "{2}",
                        pConnect.Host,
                        pConnect.Port,
                        myMailHelper.LastError
                    );
                return false;
            }

            if (pConnect.RequireAuthentication)
            {
                // When authentication is required the token is built once here so a token failure
                // gets its own message naming the client id; Authenticate below builds it again,
                // and the discard drops this copy.
                if (!myMailHelper.TryGetOAuth2Token(out _))
                {
                    psErrMsg = "Authcate With OAuthClientId[" + pConnect.ClientId + "] UserName[" + pConnect.UserName + "] Have Error." +
                        Environment.NewLine + myMailHelper.LastError;
                    return false;
                }
            }

            if (!myMailHelper.Authenticate())
            {
                psErrMsg = "Authcate With UserName[" + pConnect.UserName + "] Have Error." +
                    Environment.NewLine + myMailHelper.LastError;
                return false;
            }

            // Reading another instance's private field is allowed because the code runs inside
            // MailRetriever.
            if (myMailHelper._protocolType == ProtocolTypeEnum.IMAP)
            {
                //IMAP
                ImapClient myImapClient = myMailHelper.mailClient as ImapClient;
                if (myImapClient?.Inbox == null)
                {
                    psErrMsg = "IMAP Check　is An Exception　Event. The INBOX[CaSe　SensiTive]　can 't　Open. ";
                    return false;
                }

                // Lists the folders in a namespace with '.' as separator and an empty path,
                // including unsubscribed ones; an empty list is treated as a failed check.
                if (myImapClient.GetFolders(new FolderNamespace('.', ""), StatusItems.None, false).Count <= 0)
                {
                    psErrMsg = "IMAP Check　is An Exception　Event.The 　execute the method 'GetFolders(...)'  is 　An Exception　Event. ";
                    return false;
                }
            }

            // The result is not used; the test only requires that fetching runs without throwing.
            myMailHelper.GetEmails();

            return true;
        }
        catch (Exception exp)
        {
            psErrMsg = "An Execption Event happen." + Environment.NewLine + exp.Message;
            return false;
        }
        finally
        {
            // Runs after every return in the try block, including the early failures, so a
            // connected client is always closed; Disconnect clears and may reset LastError, but
            // psErrMsg was already copied from it.
            if (myMailHelper != null)
            {
                myMailHelper.Disconnect();
            }
        }
    }

    /// <summary>
    /// Set a time value for connection timeout
    /// </summary>
    /// <param name="milliseconds"></param>
    public void SetTimeout(short milliseconds)
    {
        #pragma warning disable S2259
        // The short widens to the int Timeout property without loss; the value is in milliseconds.
        mailClient.Timeout = milliseconds;
    }

    /// <summary>
    /// IMAP/POP3 Server Default Port
    /// </summary>
    /// <param name="protocolEnum"></param>
    /// <param name="isSSL"></param>
    /// <returns></returns>
    internal static ushort GetDefaultPort(ProtocolTypeEnum protocolEnum, bool isSSL)
    {
        // Well-known ports: IMAP is 993 with implicit TLS and 143 otherwise, POP3 is 995 with
        // implicit TLS and 110 otherwise.
        if (protocolEnum == ProtocolTypeEnum.IMAP)
        {
            if (isSSL)
                return 993;
            else
                return 143;
        }
        else if (protocolEnum == ProtocolTypeEnum.Pop3)
        {
            if (isSSL)
                return 995;
            else
                return 110;
        }

        // Any other protocol type gets 0.
        return 0;
    }

    #endregion
}
