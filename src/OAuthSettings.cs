/*
 * Groups the four values an OAuth sign-in needs: the authorization page URL, the client key, the
 * redirect URL and the permission scope, all set by the constructor.
 */
using Xamarin.Forms;

namespace LanbeVik
{
    public class OAuthSettings
    {
        /// <summary>
        /// The URL to the OAuth Authorization page.
        /// </summary>
        public string AuthorizeUrl;

        /// <summary>
        /// Your client key.  This identifies you and is given to facebook.
        /// </summary>
        public string ClientId;

        /// <summary>
        /// The URL to redirect after success.    http://www.facebook.com/connect/login_success.html
        /// </summary>
        public string RedirectUrl;

        /// <summary>
        /// The permission scope you wish to access. https://developers.facebook.com/docs/facebook-login/permissions/
        /// </summary>
        public string Scope;


        /// <summary>
        /// Constructs OAuth Settings with the values we need for OAuth.
        /// </summary>
        /// <param name="authorizeUrl">The URL to the OAuth Authorization page.</param>
        /// <param name="clientId">Your client key.  This identifies you and is given to facebook.</param>
        /// <param name="redirectUrl">The URL to redirect after success.    http://www.facebook.com/connect/login_success.html</param>
        /// <param name="scope">The permission scope you wish to access. https://developers.facebook.com/docs/facebook-login/permissions/</param>
        public OAuthSettings(string clientId, string scope, string authorizeUrl, string redirectUrl)
        {
            // The parameters come in the order clientId, scope, authorizeUrl, redirectUrl, which
            // differs from both the field order and the documented order, so positional callers
            // must follow this signature. The fields stay public and writable after construction.
            ClientId = clientId;
            Scope = scope;
            AuthorizeUrl = authorizeUrl;
            RedirectUrl = redirectUrl;
        }

    }
}
