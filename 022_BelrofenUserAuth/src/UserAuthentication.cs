using System;
using System.Net.Mail;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Model.Configuration;

namespace Belrofen.UserAuth
{
    public class UserAuthentication
    {
        private readonly IAuthenticator _authenticator;

        /// <summary>
        /// An injected authenticator overrides the configured method. Simple and Combined both
        /// build an LdapAuthenticator. Undefined leaves none, so every later Authenticate call
        /// throws NoAuthenticatorConfiguredException, and any other value fails here.
        /// </summary>
        public UserAuthentication(UserAuthConfiguration authConfig, IAuthenticator authenticator = null)
        {
            if (authenticator != null)
            {
                _authenticator = authenticator;
                return;
            }

            switch (authConfig.UserAuthenticationMethod)
            {
                case AuthenticationMethod.Simple:
                    _authenticator = new LdapAuthenticator(AuthenticationMethod.Simple, authConfig.Config);
                    break;
                case AuthenticationMethod.Combined:
                    _authenticator = new LdapAuthenticator(AuthenticationMethod.Combined, authConfig.Config);
                    break;
                case AuthenticationMethod.Undefined:
                    break;
                default:
                    throw new NotSupportedException("AuthenticatedUser: Authentication method not supported");
            }
        }

        public AuthenticatedUser Authenticate(string username, string password)
        {
            if (_authenticator == null)
            {
                throw new NoAuthenticatorConfiguredException("AuthenticatedUser: Not authenticator configured");
            }

            // Empty strings are rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException(nameof(username));
            }

            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            string domain = null;
            MailAddress email = NetUtils.GetEmail(username);
            if (email == null)
            {
                // 'CORP\jdoe' gives domain 'CORP' and user 'jdoe', 'jdoe' stays a bare user with
                // no domain, and 'a\b\c' splits into three parts and is rejected. Only this path
                // trims the name; a name that GetEmail accepts is passed on untouched, with domain
                // null.
                string[] lanDomain = username.Trim().Split('\\');
                if (lanDomain.Length > 2)
                {
                    throw new ArgumentException("Username does not validate as valid format", nameof(username));
                }

                if (lanDomain.Length == 1)
                {
                    username = lanDomain[0];
                }
                else
                {
                    domain = lanDomain[0];
                    username = lanDomain[1];
                }
            }

            var authenticatedUser = _authenticator.Authenticate(username, password, domain);
            if (authenticatedUser != null)
            {
                // The address comes from the returned Email, or else from Username when GetEmail
                // accepts it. If neither parses, an otherwise successful login fails with
                // ItemNotFoundException. Email is then replaced with the parsed Address.
                MailAddress resolvedEmail = null;
                if (!string.IsNullOrEmpty(authenticatedUser.Email))
                {
                    resolvedEmail = NetUtils.GetEmail(authenticatedUser.Email);
                }

                if (resolvedEmail == null)
                {
                    resolvedEmail = NetUtils.GetEmail(authenticatedUser.Username);
                    if (resolvedEmail == null)
                    {
                        throw new ItemNotFoundException("Cannot resolve email address for user");
                    }
                }
                authenticatedUser.Email = resolvedEmail?.Address;
            }

            return authenticatedUser;
        }
    }
}
