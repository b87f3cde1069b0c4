/*
 * Supplies IdentityServer with user claims and an active check, both keyed by the subject id of
 * the signed-in user. Profile requests copy the subject's existing claims, then look up stored
 * credentials to add username, name, email and role claims. The active check marks a user active
 * only when credentials exist for that id. Both methods skip the repository lookup when no
 * repository is injected or the subject id is empty, and IsActive then keeps whatever value the
 * context already held.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belrofen.Common.Credentials;
using Belrofen.Reserva.WebAPI.Services;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Extensions;
using System.Linq;

namespace Belrofen.Reserva.WebAPI.IdentityServer
{
    internal class ProfileService : IProfileService
    {
        readonly IApiUserRepository _userRepository;

        public ProfileService(IApiUserRepository userRepository)
        {
            _userRepository = userRepository;
        }

        /// <summary>Get user profile date in terms of claims when calling /connect/userinfo</summary>
        public Task GetProfileDataAsync(ProfileDataRequestContext context)
        {
            //Copy the user's claims in the results
            context.IssuedClaims.AddRange(context.Subject.Claims);
            if (_userRepository != null)
            {
                string id = context.Subject.GetSubjectId();
                if (!string.IsNullOrEmpty(id))
                {
                    // Returns null for an unknown id; the null-conditional checks below then add
                    // no username, name, email or role claims.
                    UserHashCredentials userInfo = _userRepository.FindBySubjectId(id);
                    List<Claim> claims = new List<Claim>();
                    // Name and email come from a second lookup by username, so they are added only
                    // when the credentials carry a username.
                    if (!string.IsNullOrEmpty(userInfo?.Username))
                    {
                        claims.Add(new Claim("preferred_username", userInfo.Username));
                        var user = _userRepository.GetUserDetails(userInfo.Username);
                        if (!string.IsNullOrEmpty(user?.FullName))
                        {
                            claims.Add(new Claim("name", user.FullName));
                        }
                        if (!string.IsNullOrEmpty(user?.Email))
                        {
                            claims.Add(new Claim("email", user.Email));
                        }
                    }
                    // Roles are added even without a username, one role claim per entry.
                    if (userInfo?.Roles != null && userInfo.Roles.Any())
                    {
                        claims.AddRange(userInfo.Roles.Select(r => new Claim("role", r)));
                    }
                    context.IssuedClaims.AddRange(claims);
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>Determine if a user is active</summary>
        public Task IsActiveAsync(IsActiveContext context)
        {
            if (_userRepository != null)
            {
                string id = context.Subject.GetSubjectId();
                if (!string.IsNullOrEmpty(id))
                {
                    UserHashCredentials userInfo = _userRepository.FindBySubjectId(id);
                    // Active exactly when a credential record exists for the subject id; no other
                    // status is checked.
                    context.IsActive = userInfo != null;
                }
            }
            return Task.CompletedTask;
        }
    }
}
