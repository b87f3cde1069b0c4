/*
 * Authenticates a user against an LDAP directory and loads their profile. Authenticate opens a
 * connection from LdapConfig and binds with the user's credentials. It then finds a search base
 * from the server's RootDSE (or the configured BaseDn) and looks the user up by userPrincipalName,
 * then by sAMAccountName, on that same bound connection. The escape helpers stop the username from
 * changing the search filter or the bind DN. LDAP errors become a null return for bad credentials,
 * or one of the project's own exceptions otherwise.
 */
using System.DirectoryServices.Protocols;
using System.Net;
using System.Text;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Serilog;
using Log = Serilog.Log;

namespace Belrofen.UserAuth
{
    public class LdapAuthenticator : IAuthenticator
    {
        /// <summary>
        /// Result code of a failed bind that Authenticate turns into a null return instead of an
        /// exception.
        /// </summary>
        private const int LdapErrorInvalidCredentials = 49;
        /// <summary>
        /// Error code mapped to AuthServerUnvailableException, so callers can tell an unreachable
        /// server from other failures.
        /// </summary>
        private const int LdapServerUnavailable = 81;
        /// <summary>
        /// Only compared against Simple, in AuthenticateUser. Any other method, combined with a
        /// non-empty BaseDn, switches the bind to a constructed DN.
        /// </summary>
        private readonly AuthenticationMethod _authMethod;
        /// <summary>
        /// May be null. Each read goes through ?. or follows a non-empty check, and defaults fill
        /// in the gaps.
        /// </summary>
        private readonly LdapConfig _ldapConfig;

        public LdapAuthenticator(AuthenticationMethod authMethod, LdapConfig ldapConfig)
        {
            _authMethod = authMethod;
            _ldapConfig = ldapConfig;
        }

        /// <summary>
        /// Returns null for wrong credentials and the user's details on success. It throws
        /// UnableToAuthenticateException when the bind succeeds but no entry is found, or when any
        /// other LDAP or directory error occurs.
        /// </summary>
        public AuthenticatedUser Authenticate(string username, string password, string userdomain = null)
        {
            Log.Debug("LDAP Authenticate user: {username}, {userdomain}", username, userdomain);
            try
            {
                // The connection is disposed when the try block ends, including when an exception
                // escapes to the catch clauses.
                using var connection = GetConnection();
                // Bind comes first because the RootDSE query and the user search are sent
                // afterwards on this connection, under the identity just bound. A failed bind
                // throws LdapException, which the catch below maps.
                AuthenticateUser(connection, username, password, userdomain);
                string rootDn = GetRootDn(connection);
                var authenticatedUser = GetAuthenticatedUser(connection, rootDn, username);
                if (authenticatedUser == null)
                {
                    throw new UnableToAuthenticateException(
                        $"Unable to find user details for : Username: {username}, Domain: {userdomain}");
                }

                return authenticatedUser;
            }
            catch (LdapException lex)
            {
                if (lex.ErrorCode == LdapErrorInvalidCredentials)
                {
                    return null;
                }

                if (lex.ErrorCode == LdapServerUnavailable)
                {
                    Log.Error(lex, lex.Message);
                    throw new AuthServerUnvailableException(lex.Message);
                }

                // Any other LDAP error code is logged with the user and domain, then wrapped with
                // the original kept as the inner exception.
                Log.Error(lex, "Error authenticating LDAP user: Username: {Username}, Domain: {Domain}", username, userdomain);
                throw new UnableToAuthenticateException($"Error authenticating LDAP user: {lex.Message}", lex);
            }
            catch (DirectoryOperationException e)
            {
                // Thrown by SendRequest when the server answers a request with an error result, as
                // opposed to connection or bind failures.
                Log.Error(e, "Error fetching LDAP user details: Username: {Username}, Domain: {Domain}", username, userdomain);
                throw new UnableToAuthenticateException($"Error fetching LDAP user details: {e.Message}", e);
            }
        }

        /// <summary>
        /// Works out the search base for the user lookup. It reads the RootDSE (empty base, base
        /// scope) and takes the first non-empty value of defaultNamingContext, rootNamingContext
        /// and namingContexts. If none of these yields a value, it falls back to the configured
        /// BaseDn, and it returns null when that is empty too. GetStringValue reads only the first
        /// value, so a server listing several namingContexts contributes just the first one.
        /// </summary>
        private string GetRootDn(LdapConnection connection)
        {
            string rootDn = null;
            var rootDseRequest = new SearchRequest("", "(objectClass=*)", SearchScope.Base, "defaultNamingContext",
                "rootNamingContext", "namingContexts", "dnsHostName");
            if (connection.SendRequest(rootDseRequest) is SearchResponse rootDseResponse &&
                rootDseResponse.Entries.Count != 0)
            {
                // dnsHostName is only logged and plays no part in the result.
                string dnsHostName = rootDseResponse.Entries[0].GetStringValue("dnsHostName");
                if (!string.IsNullOrEmpty(dnsHostName))
                {
                    Log.Debug("LDAP DNS Host: {dnsHostName}", dnsHostName);
                }

                // Check for Domain mode
                rootDn = rootDseResponse.Entries[0].GetStringValue("defaultNamingContext");
                if (string.IsNullOrEmpty(rootDn))
                {
                    // Must be Master mode
                    rootDn = rootDseResponse.Entries[0].GetStringValue("rootNamingContext");
                }

                if (string.IsNullOrEmpty(rootDn))
                {
                    rootDn = rootDseResponse.Entries[0].GetStringValue("namingContexts");
                }
            }
            else
            {
                Log.Debug("LDAP Unable to fetch RootDSE information for LDAP server");
            }

            if (string.IsNullOrEmpty(rootDn))
            {
                if (!string.IsNullOrEmpty(_ldapConfig?.BaseDn))
                {
                    Log.Debug("LDAP Failed to find RootDSE DN, using config BaseDn: {baseDn}", _ldapConfig.BaseDn);
                    rootDn = _ldapConfig.BaseDn;
                }
                else
                {
                    Log.Debug("LDAP Failed to find RootDSE DN");
                }
            }
            else
            {
                Log.Debug("LDAP RootDSE DN: {rootDn}", rootDn);
            }

            return rootDn;
        }

        private static AuthenticatedUser GetAuthenticatedUser(LdapConnection connection, string rootDn, string username)
        {
            var attributes = new[]
            {
                "objectGUID", "userPrincipalName", "mail", "displayName", "givenName", "middleName", "sn", "name"
            };
            // Both filters use this escaped value, so input such as 'a*' is matched literally
            // instead of acting as a wildcard over other accounts.
            string filterUsername = EscapeFilterValue(username);
            var searchRequest = new SearchRequest(rootDn,
                $"(&(objectClass=user)(objectCategory=person)(userPrincipalName={filterUsername}))",
                SearchScope.Subtree, attributes);
            var response = connection.SendRequest(searchRequest) as SearchResponse;
            if (response == null || response.Entries.Count == 0)
            {
                searchRequest = new SearchRequest(rootDn,
                    $"(&(objectClass=user)(objectCategory=person)(sAMAccountName={filterUsername}))",
                    SearchScope.Subtree, attributes);
                response = connection.SendRequest(searchRequest) as SearchResponse;
            }

            if (response != null && response.Entries.Count > 0)
            {
                SearchResultEntry entry = response.Entries[0];
                string id = entry.GetGuidValue("objectGUID")?.ToString();
                var userPrincipalName = entry.GetStringValue("userPrincipalName");
                string email = entry.GetStringValue("mail");
                string displayName = entry.GetStringValue("displayName");
                string givenName = entry.GetStringValue("givenName");
                string middleName = entry.GetStringValue("middleName");
                string lastName = entry.GetStringValue("sn");
                string userName = entry.GetStringValue("name");

                Log.Debug("LDAP fetched user details for {username}", username);

                // Id falls back to userPrincipalName when objectGUID is absent, and Email falls
                // back to it when mail is empty. Username is null if the entry has no
                // userPrincipalName.
                return new AuthenticatedUser
                {
                    Id = !string.IsNullOrEmpty(id) ? id : userPrincipalName,
                    Username = userPrincipalName,
                    Email = !string.IsNullOrEmpty(email) ? email : userPrincipalName,
                    FullName = displayName,
                    GivenName = givenName,
                    MiddleName = middleName,
                    Surname = lastName,
                    Name = userName
                };
            }

            Log.Debug("LDAP no user details found for {username}", username);
            return null;
        }

        /// <summary>
        /// Replaces characters that carry meaning in an LDAP search filter with a backslash and two
        /// hex digits. For example, 'a*b(c)' becomes 'a\2ab\28c\29'. Null or empty input is
        /// returned unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder(value.Length);
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\':
                        builder.Append("\\5c");
                        break;
                    case '*':
                        builder.Append("\\2a");
                        break;
                    case '(':
                        builder.Append("\\28");
                        break;
                    case ')':
                        builder.Append("\\29");
                        break;
                    case '\0':
                        builder.Append("\\00");
                        break;
                    default:
                        builder.Append(ch);
                        break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Escapes a value for use inside a DN: special characters get a preceding backslash, NUL
        /// becomes \00, and a leading space or '#' or a trailing space is backslash-prefixed. For
        /// example, 'doe, j' becomes 'doe\, j' and '#a ' becomes '\#a\ '. Null or empty input is
        /// returned unchanged.
        /// </summary>
        private static string EscapeDnValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char ch = value[i];
                switch (ch)
                {
                    case '\\':
                    case ',':
                    case '+':
                    case '"':
                    case '<':
                    case '>':
                    case ';':
                    case '=':
                        builder.Append('\\').Append(ch);
                        break;
                    case '\0':
                        builder.Append("\\00");
                        break;
                    default:
                        // The position checks use the original index, so only the first and last
                        // characters qualify. A single ' ' is both first and last, but still gets
                        // only one backslash.
                        if ((i == 0 && (ch == ' ' || ch == '#')) || (i == value.Length - 1 && ch == ' '))
                        {
                            builder.Append('\\');
                        }

                        builder.Append(ch);
                        break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Chooses the target in this order: ServerOrDomain (with Port when set), then BaseDn used
        /// as the identifier string, then an empty string. The connection is only configured here,
        /// and the server is first contacted at Bind.
        /// </summary>
        private LdapConnection GetConnection()
        {
            LdapDirectoryIdentifier identifier;
            if (!string.IsNullOrEmpty(_ldapConfig?.ServerOrDomain))
            {
                Log.Debug("LDAP connecting to server or domain: {server}, port: {port}", _ldapConfig.ServerOrDomain, _ldapConfig.Port);
                if (_ldapConfig.Port.HasValue)
                {
                    identifier = new LdapDirectoryIdentifier(_ldapConfig.ServerOrDomain, _ldapConfig.Port.Value);
                }
                else
                {
                    identifier = new LdapDirectoryIdentifier(_ldapConfig.ServerOrDomain);
                }
            }
            else if (!string.IsNullOrEmpty(_ldapConfig?.BaseDn))
            {
                identifier = new LdapDirectoryIdentifier(_ldapConfig.BaseDn);
            }
            else
            {
                // Default connection
                Log.Debug("LDAP connecting to default server");
                identifier = new LdapDirectoryIdentifier(string.Empty);
            }

            // Uses LDAP version 3 and does not chase referrals, so referrals returned by the
            // searches are not followed to other servers. SSL is on only when UseSsl is true, and
            // off when the config is null.
            return new LdapConnection(identifier)
            {
                SessionOptions =
                    {
                        ProtocolVersion = 3,
                        ReferralChasing = ReferralChasingOptions.None,
                        SecureSocketLayer = _ldapConfig?.UseSsl ?? false
                    }
            };
        }

        /// <summary>
        /// Binds the connection with the user's credentials. When the method is not Simple and
        /// BaseDn is set, the login becomes a full DN built from a prefix (default 'uid='), the
        /// DN-escaped username, and a suffix (default 'ou=People,' plus BaseDn), and userdomain is
        /// ignored. For example, 'jdoe' with BaseDn 'dc=example,dc=org' binds as
        /// 'uid=jdoe,ou=People,dc=example,dc=org'. Otherwise username, password and domain go into
        /// the credential unchanged.
        /// </summary>
        private void AuthenticateUser(LdapConnection connection, string username, string password, string userdomain)
        {
            string baseDn = _ldapConfig?.BaseDn;
            NetworkCredential credential;
            if (_authMethod != AuthenticationMethod.Simple && !string.IsNullOrEmpty(baseDn))
            {
                string bindDnPrefix =
                    !string.IsNullOrEmpty(_ldapConfig?.BindDnPrefix) ? _ldapConfig.BindDnPrefix : "uid=";
                string bindDnSuffix = !string.IsNullOrEmpty(_ldapConfig?.BindDnSuffix)
                    ? _ldapConfig.BindDnSuffix
                    : $"ou=People,{baseDn}";
                string userDn = $"{bindDnPrefix}{EscapeDnValue(username)},{bindDnSuffix}";
                Log.Debug("LDAP Authenticate userDn: {userDn}", userDn);
                credential = new NetworkCredential(userDn, password);
            }
            else
            {
                Log.Debug("LDAP Authenticate user: {username}", username);
                credential = new NetworkCredential(username, password, userdomain);
            }

            // A configured AuthType wins; otherwise it is Negotiate on Windows and Basic
            // elsewhere. It has to be set before Bind, which uses it.
            connection.AuthType = _ldapConfig?.AuthType ?? (SystemInfo.IsWindows() ? AuthType.Negotiate : AuthType.Basic);
            Log.Debug("LDAP Auth type: {authType}", connection.AuthType);
            connection.Bind(credential);
        }
    }
}
