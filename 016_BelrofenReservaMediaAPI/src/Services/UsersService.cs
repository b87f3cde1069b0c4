/*
 * Looks up users for the media API, checks their credentials and links access tags to them.
 * AuthenticateUser tries a local account first, by email and then by username, and falls back to
 * the configured directory. LinkTag reuses AuthenticateUser, then adds the tag to an existing
 * stored user or creates a new one. GetUsers reads through a cache, and the cached entry is
 * dropped when the users store reports a LastUpdate different from the one seen on the previous
 * read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using AutoMapper;
using Microsoft.Extensions.Options;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.MediaAPI.DTOs;
using Belrofen.Reserva.MediaAPI.Requests;
using Belrofen.UserAuth;
using LazyCache;
using Belrofen.Commom;

namespace Belrofen.Reserva.MediaAPI.Services
{
    public class UsersService
    {
        public IUsersDataStore UsersData { get; private set; }

        private readonly CredentialsService _credentialsService;
        private readonly UserAuthConfiguration _userAuthConfig;
        private readonly UserAuthentication _userAuthentication;
        private readonly IMapper _mapper;
        private readonly IAppCache _cache;

        /// <summary>
        /// For each cache key, holds the store's LastUpdate value seen at the previous read; a
        /// change means the cached entry is stale.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _userDataTimeStamp = new();

        /// <summary>
        /// Only the auth options are null-checked; the directory authenticator is built once from
        /// them here.
        /// </summary>
        public UsersService(IUsersDataStore usersDataStore, CredentialsService credentialsService, IOptions<UserAuthConfiguration> userAuthConfig, IMapper mapper, IAppCache cache)
        {
            _userAuthConfig = userAuthConfig?.Value ?? throw new ArgumentNullException(nameof(userAuthConfig));
            UsersData = usersDataStore;
            _credentialsService = credentialsService;
            _userAuthentication = new UserAuthentication(_userAuthConfig);
            _mapper = mapper;
            _cache = cache;
        }

        public IEnumerable<UserDTO> GetUsers()
        {
            return CacheGetOrAdd("GetUsers", () => _mapper.Map<IEnumerable<UserDTO>>(UsersData?.GetUsers()));
        }

        public UserDTO AuthenticateUser(AuthenticateRequest authenticateRequest)
        {
            if (authenticateRequest == null) throw new ArgumentNullException(nameof(authenticateRequest));

            // Use email or username to lookup user details, vendor call should prefer email, but might use username

            var usernameEmail = authenticateRequest.Email;

            // Email is preferred and an empty Email falls back to Username. The chosen string is
            // then tried as an email and as a username, so either field may hold either form.
            if (string.IsNullOrEmpty(usernameEmail)) usernameEmail = authenticateRequest.Username;

            var user = UsersData.FindByEmail(usernameEmail);

            if (user == null) user = UsersData.FindByUsername(usernameEmail);

            if (user != null)
            {
                // Checks the password against the stored username, whichever identifier found the
                // user.
                var validPw = _credentialsService.VerifyCredentials(user.Username, authenticateRequest.Password);

                if (validPw)
                {
                    // Both dates are stamped with the current time, not read from the stored user.
                    var now = DateTime.UtcNow;

                    return new UserDTO
                    {
                        Id = user.Id,
                        Email = user.Email?.ToLowerInvariant(),
                        Name = user.FullName,
                        Type = UserTypeDTO.Endpoint,
                        CreationDate = now,
                        ModifiedDate = now
                    };
                }
            }

            // Reached both when no local user exists and when the local password fails, so a local
            // account can still sign in through the directory. Without a directory, the local check decides.
            if (_userAuthConfig.UserAuthenticationMethod == AuthenticationMethod.Undefined)
            {
                return null;
            }

            // The directory receives the submitted identifier, not the local user's name.
            var authUser = _userAuthentication.Authenticate(usernameEmail, authenticateRequest.Password);

            if (authUser != null)
            {
                var now = DateTime.UtcNow;

                return new UserDTO
                {
                    Id = authUser.Id,
                    Email = authUser.Email?.ToLowerInvariant(),
                    Name = authUser.FullName,
                    Type = UserTypeDTO.Endpoint,
                    CreationDate = now,
                    ModifiedDate = now
                };
            }

            // Null covers unknown users and wrong passwords alike.
            return null;
        }

        public UserDTO LinkTag(LinkTagRequest linkTagRequest)
        {
            // A null request or an empty TagId throws before any credential check.
            if (linkTagRequest == null) throw new ArgumentNullException(nameof(linkTagRequest));
            if (string.IsNullOrEmpty(linkTagRequest.TagId)) throw new ArgumentNullException(nameof(linkTagRequest.TagId));

            // Tags are linked only for callers who pass the same checks as AuthenticateUser; on
            // failure the method returns null without touching the store.
            var authUser = AuthenticateUser(linkTagRequest);

            if (authUser != null)
            {
                if (string.IsNullOrEmpty(linkTagRequest.TagType))
                {
                    // If tag type is not specified, assume it is MIFARE Classic by default
                    linkTagRequest.TagType = "MIFARE Classic";
                }

                // The stored tag keeps the normalised id and the common type, plus the raw type
                // string as given or defaulted.
                var tagId = AuthTagMapping.FormatTagId(linkTagRequest.TagId);

                var tagType = AuthTagMapping.MapTypeToCommonType(linkTagRequest.TagType);

                var authTag = new UserTag
                {
                    TagId = tagId,
                    TagType = tagType,
                    TagTypeInternal = linkTagRequest.TagType
                };

                // authUser.Id may come from a local user or from the directory; a newly added user
                // records it as SourceId.
                var user = UsersData.FindUser(authUser.Id, authUser.Email);

                if (user != null)
                {
                    user = UsersData.AddTagToUser(user.Id, authTag);
                }
                else
                {
                    user = UsersData.AddUser(new User
                    {
                        SourceId = authUser.Id,
                        Email = authUser.Email,
                        FullName = authUser.Name,
                        AuthTags = new[] { authTag },
                    });
                }

                // Returns the user the store hands back, mapped to a DTO, rather than the
                // authentication result.
                return _mapper.Map<UserDTO>(user);
            }

            return null;
        }

        public User FindFirstByEmail(string email)
        {
            return UsersData.FindUser(email: email);
        }

        /// <summary>
        /// Staleness is checked before GetOrAdd, so an evicted entry is rebuilt by the factory
        /// within the same call.
        /// </summary>
        private T CacheGetOrAdd<T>(string key, Func<T> addItemFactory)
        {
            CheckCacheState(key);

            return _cache.GetOrAdd(key, addItemFactory);
        }

        private void CheckCacheState(string key)
        {
            var lastUpdate = UsersData.LastUpdate;

            // A key seen before with a different LastUpdate is evicted: with T1 recorded and the
            // store now at T2, the entry is removed and T2 is recorded. A first read only records
            // the value.
            if (_userDataTimeStamp.TryGetValue(key, out var prevUpdate) && prevUpdate != lastUpdate)
            {
                _cache.Remove(key);

                _userDataTimeStamp.AddOrUpdate(key, lastUpdate, (k, val) => lastUpdate);
            }
            else
            {
                _userDataTimeStamp.AddOrUpdate(key, lastUpdate, (k, val) => lastUpdate);
            }
        }
    }
}
