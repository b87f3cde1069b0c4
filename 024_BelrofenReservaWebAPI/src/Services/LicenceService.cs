/*
 * Wraps the process-wide licensing manager in LicenseFactory.Instance for the web API, turning its
 * licence records into DTOs and telling an update service when licences are added or removed. The
 * constructor only captures the licence path, the update service and whether the "environment"
 * setting is Development. Initialise must run before any other method, because they all read
 * LicenseFactory.Instance. Records are looked up by UniqueIdentifier and mapped through one
 * private converter. Disposing disposes the shared manager when it is disposable and then clears
 * it, so a later Initialise starts fresh.
 */
namespace Belrofen.Reserva.WebAPI.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Options;
    using Belrofen.Common.Licensing;
    using Belrofen.Model.Configuration;
    using Belrofen.Reserva.Common.Licensing;
    using Belrofen.Reserva.WebAPI.DTOs;

    /// <summary>
    /// Keeps no licence records itself; they all live in the static LicenseFactory.Instance, so
    /// every instance of this service works on the same manager.
    /// </summary>
    public class LicenceService : IDisposable
    {
        private readonly string _licencePath;
        private readonly IUpdateService _updates;
        private readonly bool _isDevelopmentEnv;

        private bool disposedValue;

        public LicenceService(IOptions<LicenceConfiguration> licenceConfig, IConfiguration configuration, IUpdateService updates)
        {
            // A null options object makes the whole expression null, so it ends up here just like
            // an empty path does.
            if (string.IsNullOrEmpty(licenceConfig?.Value.LicencePath))
            {
                throw new ArgumentNullException(nameof(LicenceConfiguration.LicencePath));
            }

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            this._licencePath = licenceConfig.Value.LicencePath;
            this._updates = updates;

            var environment = configuration["environment"];
            // The comparison ignores case, so "development" also counts; a missing key gives null
            // and therefore false.
            this._isDevelopmentEnv = string.Equals(environment, Environments.Development, StringComparison.OrdinalIgnoreCase);
        }

        public void Initialise()
        {
            // Overwrites whatever manager is currently installed in the static slot.
            LicenseFactory.Instance = new BelrofenLicensingManagerReservaImplementation(this._licencePath, true)
            {
                IsDevelopmentEnvironment = this._isDevelopmentEnv,
            };
        }

        public IEnumerable<LicenceDTO> GetLicences()
        {
            var returnList = new List<LicenceDTO>();

            foreach (var record in LicenseFactory.Instance.AllLicenses)
            {
                returnList.Add(LicenceDTOfromRecord(record));
            }

            return returnList;
        }

        public LicenceDTO GetLicence(int id)
        {
            // FirstOrDefault picks the first record with a matching id, or gives null when none
            // match.
            var record = LicenseFactory.Instance.AllLicenses.FirstOrDefault(l => l.UniqueIdentifier == id);
            if (record == null)
            {
                // Callers must check for null; the ! only silences the nullable warning and does
                // not guarantee a value.
                return null!;
            }

            return LicenceDTOfromRecord(record);
        }

        public async Task<int> AddLicence(string licenceText)
        {
            if (string.IsNullOrEmpty(licenceText))
            {
                throw new ArgumentNullException(nameof(licenceText));
            }

            // The update service is notified only after Add returns, so if Add throws, no
            // notification is sent.
            var id = LicenseFactory.Instance.Add(licenceText, false).UniqueIdentifier;
            await this._updates.AddedLicence(id).ConfigureAwait(false);
            return id;
        }

        public LicenceDTO ValidateLicence(string licenceText)
        {
            if (string.IsNullOrEmpty(licenceText))
            {
                throw new ArgumentNullException(nameof(licenceText));
            }

            // Uses the same Add call as AddLicence but passes true and sends no update
            // notification; the record is converted whatever its IsValid state.
            var record = LicenseFactory.Instance.Add(licenceText, true);
            return LicenceDTOfromRecord(record);
        }

        public async Task DeleteLicence(int id)
        {
            // Checking first means an unknown id raises LicenceNotFoundException before Remove or
            // the notification is reached.
            var record = LicenseFactory.Instance.AllLicenses.FirstOrDefault(r => r.UniqueIdentifier == id);
            if (record == null)
            {
                throw new LicenceNotFoundException($"Licence with ID '{id}' not found");
            }

            LicenseFactory.Instance.Remove(id, true);
            await this._updates.DeletedLicence(id).ConfigureAwait(false);
        }

        public ActivationCodeDTO GenerateActivationCode(string text)
        {
            var code = LicenseFactory.Instance.GenerateActivationCode(text);
            // A null or empty code is treated as a failure rather than returned.
            if (string.IsNullOrEmpty(code))
            {
                throw new BelrofenLicensingException("Failed to generate activation code");
            }

            return new ActivationCodeDTO
            {
                Code = code,
                Text = text,
            };
        }

        public ActivationCodeDTO GetActivationCode()
        {
            var code = LicenseFactory.Instance.GetActivationCode();
            if (string.IsNullOrEmpty(code))
            {
                // When no code is stored, the method returns null instead of throwing.
                return null!;
            }

            var returnValue = new ActivationCodeDTO
            {
                Code = code,
            };

            // The checks run in order: the format must decode, the serial-number version is
            // rejected, and only the text-string version is accepted, so any other version fails
            // as unsupported.
            if (!ActivationCodeHelper.DecodeActivationCodeFormat(code, out var version, out var type))
            {
                throw new ActivationCodeInvalidException("Unable to process or decode Activation Code");
            }

            if (version == ActivationCodeHelper.LICENSE_VERSION_FOR_SERIAL_NUMBER)
            {
                throw new ActivationCodeInvalidException("Activation Code is for different product");
            }

            if (version == ActivationCodeHelper.LICENSE_VERSION_FOR_TEXT_STRING)
            {
                // foundVersion is not used afterwards, and type is overwritten by this call.
                if (!ActivationCodeHelper.DecodeActivationCodeWithText(code, out var foundVersion, out type, out var text, out _))
                {
                    throw new ActivationCodeInvalidException("Unable to decode Activation Code for this product");
                }

                returnValue.Text = text;
            }
            else
            {
                throw new ActivationCodeInvalidException("Unsupported Activation Code version");
            }

            return returnValue;
        }

        private LicenceDTO LicenceDTOfromRecord(ILicenseRecord licenceRecord)
        {
            var expiryFeature = licenceRecord.GetLicensedFeature(LicenseProperty.Expiry);
            // Features are keyed by their presentation name, and the ToDictionary call below
            // throws if two features map to the same name.
            var features = licenceRecord.AllLicensedFeatures
                .Select(f => new KeyValuePair<string, string>(LicenseConstants.LicensePropertyAsPresentationName(f.Property), f.ValueAsString));

            // With no expiry feature, default(DateTime) is used, and HasExpiry being false tells
            // callers to ignore ExpiryDate.
            var expiry = expiryFeature?.DateValue ?? default(DateTime);

            return new LicenceDTO
            {
                Id = licenceRecord.UniqueIdentifier,
                Description = licenceRecord.GetLicensedFeature(LicenseProperty.Description)?.StringValue,
                AppliedOn = licenceRecord.AppliedDateTime.ToUniversalTime(),
                HasExpiry = expiryFeature != null,
                ExpiryDate = Belrofen.Common.DateUtils.GetTimeRepresentedAsKind(expiry, null, DateTimeKind.Utc),
                IsValid = licenceRecord.IsValid,
                InvalidReason = licenceRecord.ErrorMessage,
                Features = features.ToDictionary(f => f.Key, f => f.Value),
            };
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The manager is disposed only on the disposing path and only if it implements
                    // IDisposable.
                    if (LicenseFactory.Instance is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                }

                // Null the instance in order to reset on the next startup - makes unit tests easier to write
                LicenseFactory.Instance = null;

                // Setting the flag makes repeated Dispose calls no-ops, so a second call cannot
                // clear a manager that a later Initialise has installed.
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            this.Dispose(disposing: true);
            // Cleanup is already complete here, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
    }
}
