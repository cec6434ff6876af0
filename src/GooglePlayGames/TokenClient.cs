using UnityEngine;

namespace GooglePlayGames
{
    /// <summary>
    /// Gets the local user's identity and tokens. An OAuth2 authorization code or ID token is
    /// issued for the given server client identifier.
    /// </summary>
    internal interface TokenClient
    {
        /// <summary>
        /// Returns the signed-in user's email address.
        /// </summary>
        string GetEmail();

        /// <summary>
        /// Gets an OAuth2 access token for the local user.
        /// </summary>
        string GetAccessToken();

        /// <summary>
        /// Gets an OAuth2 server authorization code for the local user.
        /// </summary>
        /// <returns>The authorization code.</returns>
        /// <param name="serverClientId">Server client identifier.</param>
        string GetAuthorizationCode(string serverClientId);

        /// <summary>
        /// Gets an OAuth2 ID token for the local user.
        /// </summary>
        /// <returns>The ID token.</returns>
        /// <param name="serverClientId">Server client identifier.</param>
        string GetIdToken(string serverClientId);
    }
}
