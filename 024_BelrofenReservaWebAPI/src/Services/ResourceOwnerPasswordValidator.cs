/*
 * Checks resource-owner password grants for IdentityServer against the web-API user repository
 * and, on success, issues a grant whose subject is the credential ID.
 */
using IdentityModel;
using IdentityServer4.Validation;
using Belrofen.Common.Credentials;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belrofen.Reserva.WebAPI.Services
{
    internal class ResourceOwnerPasswordValidator : IResourceOwnerPasswordValidator
    {
        readonly IApiUserRepository _userRepository;

        public ResourceOwnerPasswordValidator(IApiUserRepository userRepository)
        {
            _userRepository = userRepository;
        }

        public Task ValidateAsync(ResourceOwnerPasswordValidationContext context)
        {
            if (_userRepository != null)
            {
                var user = _userRepository.ValidateCredentials(context.UserName, context.Password);
                if (user is not null)
                {
                    Dictionary<string, object> arg = null;
                    // Without a pending password change the custom response stays null; otherwise
                    // it carries a require_password_change entry.
                    if(user.RequirePasswordChange)
                    {
                        arg = new Dictionary<string, object> {
                            { "require_password_change" , true }
                        };
                    }
                    // Result is set only on a match; otherwise the context keeps whatever result
                    // it already held.
                    context.Result = new GrantValidationResult(user.Id, OidcConstants.AuthenticationMethods.Password, null, "local", arg);
                }
            }
            return Task.CompletedTask;
        }
    }
}
