/*
 * Handles two maintenance tasks for the Web API: restarting the application and storing one login
 * for the "media-api" context. Restart asks the update service to restart the services, waits,
 * then flags a restart and stops the host. The credential methods treat the first record in that
 * context as the only one, so a later save updates it rather than adding another.
 */
#nullable enable

using System;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Serilog;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Reserva.WebAPI.DTOs;
using System.Linq;

namespace Belrofen.Reserva.WebAPI.Services
{
    public class MaintenanceService
    {
        private readonly IHostApplicationLifetime _appLifetime;
        private readonly IUpdateService _updateService;
        private readonly ICredentialsDataStore _credentialsDataStore;
        private readonly IMapper _mapper;

        private const string ContextMediaApi = "media-api";

        public MaintenanceService(IHostApplicationLifetime appLifetime, IUpdateService updateService, ICredentialsDataStore credentialsDataStore, IMapper mapper)
        {
            _appLifetime = appLifetime;
            _updateService = updateService;
            _credentialsDataStore = credentialsDataStore;
            _mapper = mapper;
        }

        /// <summary>
        /// The update service restarts its services first; this host then stops itself with a flag
        /// set so it comes back up.
        /// </summary>
        public async Task Restart(CancellationToken cancellationToken)
        {
            Log.Information("Restarting services...");
            
            await _updateService.RestartServices(cancellationToken);

            // The fixed five-second pause lets the restarted services settle. Cancelling during
            // the pause throws, and the next check also catches a cancel that arrives just after
            // it, so the host is never stopped once the caller has given up.
            await Task.Delay(5000, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            
            // The flag is set before StopApplication so it is already in place when shutdown
            // begins.
            ProgramBase.RestartAftershutdown = true;
            _appLifetime.StopApplication();
        }

        public void SetLegacyMediaCredentials(UserHashCredentialsDTO credentials)
        {
            // A null or empty username or password raises ArgumentNullException. The email may be
            // empty.
            if (credentials == null)
            {
                throw new ArgumentNullException(nameof(credentials));
            }
            if (string.IsNullOrEmpty(credentials.Username))
            {
                throw new ArgumentNullException(nameof(credentials.Username));
            }
            if (string.IsNullOrEmpty(credentials.Password))
            {
                throw new ArgumentNullException(nameof(credentials.Password));
            }

            // Only a hash of the password is stored, never the plain text, and no password change
            // is forced.
            var cred = new UserHashCredentials
            {
                Username = credentials.Username,
                Email = credentials.Email,
                PasswordHash = CredentialsHelper.HashPassword(credentials.Password),
                RequirePasswordChange = false,
                Context = ContextMediaApi
            };

            // Only the first record in the context is read. If it is a UserHashCredentials, its Id
            // is copied so the update overwrites that record instead of adding a duplicate.
            var existing = _credentialsDataStore.GetAllCredentials(ContextMediaApi).FirstOrDefault();
            if (existing is UserHashCredentials uhc)
            {
                cred.Id = uhc.Id;
                _credentialsDataStore.UpdateCredentials(cred);
            }
            else
            {
                _credentialsDataStore.AddCredentials(cred);
            }
        }

        public UserHashCredentialsDTO? GetLegacyMediaCredentials()
        {
            var existing = _credentialsDataStore.GetAllCredentials(ContextMediaApi).FirstOrDefault();
            // Returns null when the context has no record, or when its first record is some other
            // credential type.
            if (existing is not UserHashCredentials uhc)
            {
                return null;
            }

            return _mapper.Map<UserHashCredentialsDTO>(uhc);
        }
    }
}
