using System;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common.Licensing;

namespace Belrofen.Reserva.MediaAPI.Services
{
   /// <summary>
   /// Owns the process-wide licence manager. Initialise sets it up and Dispose tears it down.
   /// </summary>
   public class LicenceService : IDisposable
   {
      private readonly string _licencePath;
      private readonly bool _isDevelopmentEnv;
      private bool disposedValue;

      public LicenceService(IOptions<LicenceConfiguration> licenceConfig, IConfiguration configuration)
      {
         // An empty path is rejected the same way as a missing one.
         if (string.IsNullOrEmpty(licenceConfig?.Value.LicencePath))
         {
            throw new ArgumentNullException(nameof(LicenceConfiguration.LicencePath));
         }

         if (configuration == null)
         {
            throw new ArgumentNullException(nameof(configuration));
         }

         _licencePath = licenceConfig.Value.LicencePath;
         string environment = configuration["environment"];
         // Development mode is on only when the "environment" setting equals "Development",
         // ignoring case.
         _isDevelopmentEnv = string.Equals(environment, Environments.Development, StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>
      /// Initialise the Licence handling
      /// </summary>
      public void Initialise()
      {
         var mgr =
            new BelrofenLicensingManagerReservaImplementation(_licencePath, true)
               {
                  IsDevelopmentEnvironment = _isDevelopmentEnv
               };

         // This replaces the shared instance that the handlers below use.
         LicenseFactory.Instance = mgr;
      }

      /// <summary>
      /// Handle a licence being added to the DB, which might need us to read it in 
      /// </summary>
      /// <param name="id"></param>
      public void HandleAddedLicence(int id)
      {
         // Initialise must have run, and Dispose not yet, or Instance is null.
         LicenseFactory.Instance.LoadById(id);
      }

      /// <summary>
      /// Handle a licence being deleted from the DB, which might means that we need to remove it from our cached list
      /// </summary>
      /// <param name="id"></param>
      public void HandleDeletedLicence(int id)
      {
         LicenseFactory.Instance.Remove(id);
      }

      #region IDisposable

      protected virtual void Dispose(bool disposing)
      {
         if (!disposedValue)
         {
            if (disposing)
            {
               // The manager is disposed only when it implements IDisposable.
               if (LicenseFactory.Instance is IDisposable d)
               {
                  d.Dispose();
               }
            }

            //Reset the instance
            LicenseFactory.Instance = null;

            disposedValue = true;
         }
      }

      public void Dispose()
      {
         // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
         Dispose(disposing: true);
         GC.SuppressFinalize(this);
      }

      #endregion
   }
}
