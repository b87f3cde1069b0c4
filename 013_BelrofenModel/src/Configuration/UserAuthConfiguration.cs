/*
 * Binds the userAuthConfig section, which holds an authentication method plus LDAP settings. The
 * nullable LDAP members let an unset value be told apart from a default. AuthType comes from
 * System.DirectoryServices.Protocols.
 */
using System.DirectoryServices.Protocols;

namespace Belrofen.Model.Configuration
{
    public enum AuthenticationMethod
    {
        /// <summary>
        /// Zero, so an absent or unbound method reads as Undefined.
        /// </summary>
        Undefined = 0,
        Simple,
        Combined
    }

    /// <summary>
    /// Section userAuthConfig.
    /// </summary>
    public class UserAuthConfiguration
    {
        public AuthenticationMethod UserAuthenticationMethod { get; set; }

        public LdapConfig Config { get; set; }
    }

    public class LdapConfig
    {
        public string ServerOrDomain { get; set; }

        public int? Port { get; set; }

        public string BaseDn { get; set; }

        public bool? UseSsl { get; set; }

        public string BindDnPrefix { get; set; }

        public string BindDnSuffix { get; set; }

        public AuthType? AuthType { get; set; }
    }
}
