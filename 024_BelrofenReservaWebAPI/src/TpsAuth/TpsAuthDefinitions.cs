/*
 * Shared names for the cookie scheme: the session and user cookies, the identity headers returned
 * by the session validation endpoint, and the permission scopes that the cookie handler turns into
 * roles.
 */
namespace Belrofen.Reserva.WebAPI.TpsAuth
{
    class TpsAuthDefinitions
    {
        public const string CookieAuthenticationScheme = "TpsCookie";
        public const string SessionCookie = "PHPSESSID";
        public const string UserCookie = "user";
        /// <summary>
        /// The session service keeps any response header whose name contains this prefix.
        /// </summary>
        public const string AuthUserPrefix = "X-Authenticated-User-";
        public const string AuthUserIdHeader = "X-Authenticated-User-Id";
        public const string AuthUserNameHeader = "X-Authenticated-User-Name";
        public const string AuthUserEmailHeader = "X-Authenticated-User-Email";
        public const string AuthUserLocaleHeader = "X-Authenticated-User-Locale";
        public const string AuthUserPermissionsHeader = "X-Authenticated-User-Permissions";
        public const string AuthUserScope = "reserva.access";
        public const string AuthAdminScope = "reserva.admin";
        public const string AuthAnalyticsScope = "reserva.analytics";
    }
}
