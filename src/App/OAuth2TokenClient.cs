using System;
using MailKit.Security;

/// <summary>
/// Builds the XOAUTH2 mechanism from the configured user and access token. Getting a new token from the provider with the
/// refresh token and client id is a sign-in service and is not part of this program: the access token must be current.
/// </summary>
internal sealed class OAuth2TokenClient
{
    private readonly string userName;
    private readonly string accessToken;

    internal OAuth2TokenClient(string userName, string password, string accessToken, string refreshToken, string clientId)
    {
        this.userName = userName;
        this.accessToken = accessToken;
    }

    /// <summary>The mechanism for the user and token; the lines are what the caller would log about it.</summary>
    internal SaslMechanismOAuth2 CreateSaslMechanism(string[] logLines)
    {
        if (string.IsNullOrEmpty(accessToken))
            throw new InvalidOperationException("No access token is configured for " + userName + ".");
        return new SaslMechanismOAuth2(userName, accessToken);
    }
}
