using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Serilog;

namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// One licence: a text of lines "Token value value ...", read with the token table in
    /// LicenseConstants. The Checksum line holds the signature of the other lines
    /// (PublicSignature), and the ActivationCode names the machine (MAC address) the licence is
    /// for. A record is valid only when it parses, it is for one of this machine's MAC addresses,
    /// its signature verifies, it is not applied already and it has not expired.
    /// </summary>
    public class LicenseRecord : ILicenseRecord
    {
        private readonly Dictionary<LicenseProperty, LicenseFeature> _features = new Dictionary<LicenseProperty, LicenseFeature>();
        private readonly List<string> _tokens = new List<string>();
        private readonly LicenseErrorCode? _errorCode;

        public LicenseRecord(string licenceText, ReadOnlyCollection<string> machineMacs, DateTime appliedTime, int id, ReadOnlyCollection<string> validChecksums)
        {
            UniqueIdentifier = id;
            AppliedDateTime = appliedTime;

            // Only BelrofenLicensingException is turned into an error code. Any other exception
            // from Check leaves the constructor.
            try
            {
                _errorCode = Check(licenceText, machineMacs, validChecksums);
            }
            catch (BelrofenLicensingException e)
            {
                Log.Debug(e, "Licence {Id} could not be verified", id);
                _errorCode = LicenseErrorCode.unexpectedException;
            }

            if (_errorCode.HasValue)
            {
                Log.Debug("Licence {Id} invalid: {Error}", id, _errorCode.Value);
            }
        }

        /// <summary>
        /// Expiry is not part of Check. It is read on each call, so a record that passed Check can
        /// still become invalid later.
        /// </summary>
        public bool IsValid => !_errorCode.HasValue && !IsExpired;

        public string ErrorMessage => IsValid ? null : MessageFromErrorCode(ErrorCode);

        /// <summary>
        /// A valid record reports the enum's default value.
        /// </summary>
        public LicenseErrorCode ErrorCode => _errorCode ?? (IsExpired ? LicenseErrorCode.expired : default);

        public int UniqueIdentifier { get; }

        public DateTime AppliedDateTime { get; }

        /// <summary>
        /// Read on every call, so a licence stops being valid on the day after its expiry date.
        /// </summary>
        private bool IsExpired => _features.TryGetValue(LicenseProperty.Expiry, out var expiry) && expiry.DateValue.Date < DateTime.Today;

        public LicenseFeature GetLicensedFeature(LicenseProperty property)
        {
            return _features.TryGetValue(property, out var feature) ? feature : null;
        }

        public ReadOnlyCollection<LicenseFeature> AllLicensedFeatures => _features.Values.ToList().AsReadOnly();

        public IEnumerable<string> AllLicensedTokens => _tokens.AsReadOnly();

        public static string MessageFromErrorCode(LicenseErrorCode errorCode)
        {
            switch (errorCode)
            {
                case LicenseErrorCode.parseContent:
                    return "Unable to read the licence content";
                case LicenseErrorCode.contentInvalid:
                    return "The licence content is not valid";
                case LicenseErrorCode.checksumError:
                    return "The licence checksum is not valid";
                case LicenseErrorCode.activationCodeError:
                    return "The licence is not for this machine";
                case LicenseErrorCode.alreadyApplied:
                    return "This licence has already been applied";
                case LicenseErrorCode.maxNTBs:
                    return "The maximum number of licences has been reached";
                case LicenseErrorCode.expired:
                    return "The licence has expired";
                default:
                    return "Unexpected error while reading the licence";
            }
        }

        /// <summary>
        /// Reads the text into the features and returns the first check that fails, or null.
        /// </summary>
        private LicenseErrorCode? Check(string licenceText, ReadOnlyCollection<string> machineMacs, ReadOnlyCollection<string> validChecksums)
        {
            if (string.IsNullOrWhiteSpace(licenceText))
            {
                return LicenseErrorCode.parseContent;
            }

            // The signed text: every line but the Checksum line, trimmed, blank lines left out,
            // each ended by "\n".
            var signedText = "";
            string[] checksumValues = null;

            foreach (var rawLine in licenceText.Split('\n'))
            {
                var line = rawLine.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                // A null separator splits on any whitespace.
                var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                var token = parts[0];
                var values = parts.Skip(1).ToArray();

                if (string.Equals(token, LicenseConstants.TOKEN_CHECKSUM, StringComparison.OrdinalIgnoreCase))
                {
                    // A second Checksum line makes the whole licence invalid.
                    if (checksumValues != null)
                    {
                        return LicenseErrorCode.contentInvalid;
                    }
                    checksumValues = values;
                }
                else
                {
                    signedText += line + "\n";
                }

                // The Checksum line does not stop here; it goes through the table and becomes a
                // feature like any other line.
                var parseInfo = LicenseConstants.LICENSE_PROPERTY_PARSE_INFO
                    .Where(p => string.Equals(p.PropertyName, token, StringComparison.OrdinalIgnoreCase))
                    .Select(p => (LicenseConstants.LicensePropertyParseInfo?)p)
                    .FirstOrDefault();

                // Unknown lines are still part of the signed text, so the signature covers them.
                if (parseInfo == null)
                {
                    // A token this version doesn't know: kept as a token only.
                    _tokens.Add(token);
                    continue;
                }

                var info = parseInfo.Value;
                // A negative ExpectedValueCount accepts any number of values.
                if (info.ExpectedValueCount >= 0 && values.Length != info.ExpectedValueCount)
                {
                    return LicenseErrorCode.parseContent;
                }
                // A repeated known token is refused. A repeated unknown token is only listed
                // twice.
                if (_features.ContainsKey(info.Property))
                {
                    return LicenseErrorCode.contentInvalid;
                }

                string value;
                if (info.Property == LicenseProperty.Checksum)
                {
                    // The checksum values are joined without spaces before unformat. For example,
                    // "AB CD" becomes "ABCD".
                    value = LicensingConversions.unformat(string.Concat(values));
                }
                else
                {
                    value = values.Length == 0 ? null : string.Join(" ", values);
                }

                try
                {
                    _features.Add(info.Property, new LicenseFeature(info.Property, info.PropertyType, value));
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
                {
                    return LicenseErrorCode.parseContent;
                }
                _tokens.Add(info.PropertyName);
            }

            var checksum = GetLicensedFeature(LicenseProperty.Checksum)?.StringValue;
            var activationCode = GetLicensedFeature(LicenseProperty.ActivationCode)?.StringValue;
            // Both a checksum and an activation code are required. The checks below return the
            // first that fails, in this order: machine, signature, already applied.
            if (string.IsNullOrEmpty(checksum) || string.IsNullOrEmpty(activationCode))
            {
                return LicenseErrorCode.contentInvalid;
            }

            if (!IsForThisMachine(activationCode, machineMacs))
            {
                return LicenseErrorCode.activationCodeError;
            }

            // The id, as decimal text, goes to Verify along with the signed text.
            if (!PublicSignature.Verify(UniqueIdentifier.ToString(), signedText, checksum))
            {
                return LicenseErrorCode.checksumError;
            }

            // A checksum found in validChecksums, in any letter case, means this licence has been
            // applied already.
            if (validChecksums != null && validChecksums.Any(c => string.Equals(c, checksum, StringComparison.OrdinalIgnoreCase)))
            {
                return LicenseErrorCode.alreadyApplied;
            }

            return null;
        }

        private static bool IsForThisMachine(string activationCode, ReadOnlyCollection<string> machineMacs)
        {
            // With no MAC addresses, no licence is ever for this machine.
            if (machineMacs == null || machineMacs.Count == 0)
            {
                return false;
            }

            string hardwareId;
            try
            {
                // The text form is tried first, then the serial number form. Only the hardware id
                // is used.
                if (!ActivationCodeHelper.DecodeActivationCodeWithText(activationCode, out _, out _, out _, out hardwareId)
                    && !ActivationCodeHelper.DecodeActivationCodeWithSerialNumber(activationCode, out _, out _, out _, out hardwareId))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // A code that decodes to garbage (e.g. text that does not decompress).
                Log.Debug(e, "Licence activation code could not be read");
                return false;
            }

            // Each MAC is unformatted and stripped of colons, then compared with the hardware id
            // ignoring case.
            return machineMacs.Any(m => string.Equals(LicensingConversions.unformat(m).Replace(":", ""), hardwareId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
