/*
 * Manages the process-wide licensing manager held in LicenseFactory.Instance. The constructor
 * reads the licence path and whether the configured environment is Development, and Initialise
 * builds a manager from them. The two handlers forward licence ids to that shared manager, so
 * Initialise must run before them. Dispose disposes the manager when it implements IDisposable and
 * then clears the shared instance.
 */
using Microsoft.Extensions.Options;
using Belrofen.Model.Configuration;
using System;
using Belrofen.Reserva.Common.Licensing;
using Belrofen.Common.Licensing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Belrofen.Reserva.WorkerService.Services
{
    public class LicenceService : IDisposable
    {
        private readonly string _licencePath;

        private readonly bool _isDevelopmentEnv;

        public LicenceService(IOptions<LicenceConfiguration> licenceConfig, IConfiguration configuration)
        {
            // Both a null options object and a null or empty path make this condition true, and
            // either one throws.
            if (string.IsNullOrEmpty(licenceConfig?.Value.LicencePath))
            {
                throw new ArgumentNullException(nameof(licenceConfig.Value.LicencePath));
            }

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            _licencePath = licenceConfig.Value.LicencePath;
            string environment = configuration["environment"];
            // The match ignores case, so "development" also counts. A missing "environment" key
            // gives false.
            _isDevelopmentEnv = string.Equals(environment, Environments.Development, StringComparison.OrdinalIgnoreCase);
        }

        public void Initialise()
        {
            LicenseFactory.Instance = new BelrofenLicensingManagerReservaImplementation(_licencePath, true)
            { IsDevelopmentEnvironment = _isDevelopmentEnv };
        }

        public void HandleAddedLicence(int id) => LicenseFactory.Instance.LoadById(id);

        public void HandleDeletedLicence(int id) => LicenseFactory.Instance.Remove(id, false);

        #region IDisposable Support

        private bool disposedValue; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (LicenseFactory.Instance is IDisposable disposable)
                        disposable.Dispose();
                }

                // The shared instance is cleared even when disposing is false.
                LicenseFactory.Instance = null;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
