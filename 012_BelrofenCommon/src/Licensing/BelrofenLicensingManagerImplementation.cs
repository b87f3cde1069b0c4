/*
 * Loads licence files for this machine's MAC address from a directory, checks each one, and merges
 * the valid ones into a single table of licensed features and a set of tokens. Construction
 * resolves the directory, the MAC-specific activation-code file and the list of MAC addresses,
 * then loads and collates unless told not to. Add, Remove and LoadById change the record lists and
 * set `_collateRequired`, then collate. `CollateLicenseFeatures` rebuilds `_licenseFeatures` only
 * when that flag is set or the count of records whose `IsValid` is true has changed. The public
 * entry points that hold `_lock` run the rebuild inside it, and queries read the merged table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security;
using Serilog;

namespace Belrofen.Common.Licensing
{
    public class BelrofenLicensingManagerImplementation : IBelrofenLicensingManager
    {
         /// <summary>
         /// MAC addresses found on the machine. Each `LicenseRecord` gets this list when it is
         /// built, so it must be filled by `InitialiseMacs` before any licence is loaded or added.
         /// </summary>
         private ReadOnlyCollection<string> _allAvailablesMacs;

        private readonly string _licenseDirectory;
        /// <summary>
        /// Full path of the activation-code file in the licence directory. Its name ends with the
        /// suggested MAC address, so each machine reads and writes its own file.
        /// </summary>
        private readonly string _activationCodeFile;
        /// <summary>
        /// Records that passed validation. This list is the only source for collation,
        /// `AllValidLicenses` and `HaveAnyValidLicenseFeatures`.
        /// </summary>
        private List<ILicenseRecord> _validLicenseRecords = new List<ILicenseRecord>();
        /// <summary>
        /// Records that failed validation. They are kept so that `AllLicenses` can still list them,
        /// and so that `Remove` can drop them by id.
        /// </summary>
        private readonly List<ILicenseRecord> _invalidLicenseRecords = new List<ILicenseRecord>();
        /// <summary>
        /// Checksums of the valid records loaded from disk. A read-only wrapper over this list is
        /// passed to every new `LicenseRecord`, so records built later receive the checksums added
        /// before them.
        /// </summary>
        private readonly List<string> _validChecksums = new List<string>();
        /// <summary>
        /// Merged view of all valid records, keyed by property. It is rebuilt from scratch by
        /// `CollateLicenseFeatures`.
        /// </summary>
        private readonly Dictionary<LicenseProperty, LicenseFeatureInformation> _licenseFeatures= new Dictionary<LicenseProperty,LicenseFeatureInformation>();
        /// <summary>
        /// Tokens from valid records. The comparer is case-insensitive, so "Abc" and "ABC" are
        /// stored as one token and `HasToken` matches either.
        /// </summary>
        private readonly HashSet<string> _tokens = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        //Used to allow multiple instances of this class
        private readonly object _lock = new object();

        /// <summary>
        /// Orders records by `AppliedDateTime` ascending. It is used by the two list properties so
        /// that the oldest licence comes first.
        /// </summary>
        private class LicenseAppliedDateTimeComparer : IComparer<ILicenseRecord>
        {
            public int Compare(ILicenseRecord x, ILicenseRecord y)
            {
                return x.AppliedDateTime.CompareTo(y.AppliedDateTime);
            }
        }

        public bool IsDevelopmentEnvironment { get; set; }

        //-----------------------------------------------------------------
        public BelrofenLicensingManagerImplementation(string licenceFolder, bool loadLicences = true)
        {
            Log.Debug("Creating Licence Manager instance");

            //Allocate file search parameters
            lock (_lock)
            {
 
                var path = licenceFolder ?? "licence";
                _licenseDirectory = Path.GetFullPath(path);

                Log.Information("Licence path: {Path}", _licenseDirectory);

                var macAddress = HardwareInspection.GetSuggestedMacAddress(true);
                 
                // The MAC address is required: without it neither the activation-code file name
                // nor the licence file pattern can be formed, so construction stops here.
                if (!string.IsNullOrEmpty(macAddress))
                {
                    Log.Information("MAC address: {MacAddress}", macAddress);
                }
                else
                {
                    throw new BelrofenLicensingException("No suitable hardware found for licensing");
                }

                _activationCodeFile = Path.Combine(_licenseDirectory, "activation_code_" + macAddress);

                // This must run before `LoadLicences`, because `LoadLicence` passes
                // `_allAvailablesMacs` into every `LicenseRecord` it builds.
                InitialiseMacs();
                if (loadLicences)
                {
                    LoadLicences();
                    CollateLicenseFeatures();
                }
            }
        }

        //-----------------------------------------------------------------
        public BelrofenLicensingManagerImplementation(IEnumerable<ILicenseRecord> licenseRecords)
        {
            Log.Debug("Creating Licence Manager instance");

            if (licenseRecords == null)
            {
                throw new ArgumentNullException(nameof(licenseRecords));
            }
            lock (_lock)
            {
                _validLicenseRecords = licenseRecords.ToList();
                _collateRequired = true;
                CollateLicenseFeatures(); 
            }
        }

        //-----------------------------------------------------------------
        public string GenerateActivationCode(string text)
        {
            var macAddress = HardwareInspection.GetSuggestedMacAddress(false);
            if (string.IsNullOrEmpty(macAddress))
            {
                throw new BelrofenLicensingException("This machine does not meet the minimum specification required to run this application.");
            }

            string result;
            if (!ActivationCodeHelper.CreateActivationCodeWithText(LicenseType.DCE, text, macAddress, out result))
            {
                throw new BelrofenLicensingException("Unable to create new ActivationCode");
            }

            ActivationCodeHelper.WriteActivationCode(result, _activationCodeFile);

            return result;
        }

        //-----------------------------------------------------------------
        public virtual string GetActivationCode()
        {
            if (File.Exists(_activationCodeFile))
            {
                return ActivationCodeHelper.GetActivationCode(_activationCodeFile);
            }
            return string.Empty;
        }

        //-----------------------------------------------------------------
        public virtual int GetSerialNumber()
        {
            int serialNumber;
            LicenseVersion version;
            LicenseType type;
            string additional;
            if (File.Exists(_activationCodeFile))
            {
                var activationCode = ActivationCodeHelper.GetActivationCode(_activationCodeFile);
                if(ActivationCodeHelper.DecodeActivationCodeWithSerialNumber(activationCode,out version,out type,out serialNumber, out additional))
                {
                    return serialNumber;
                }
            }
            return 0;
        }

        //-----------------------------------------------------------------
        public virtual string GetText()
        {
            string text;
            LicenseVersion version;
            LicenseType type;
            string additional;
            if (File.Exists(_activationCodeFile))
            {
                var activationCode = ActivationCodeHelper.GetActivationCode(_activationCodeFile);
                if (ActivationCodeHelper.DecodeActivationCodeWithText(activationCode, out version, out type, out text, out additional))
                {
                    return text;
                }
            }
            return string.Empty;
        }

        //-----------------------------------------------------------------
        public static bool IsProductLicensed()
        {
            var result = false;
            try
            {
                result = LicenseFactory.Instance.HaveAnyValidLicenseFeatures();
            }
            catch (BelrofenLicensingException e)
            {
                Log.Error(e, "Problem with licensing");
            }
            return result;
        }

        //-----------------------------------------------------------------
        private void InitialiseMacs()
        {
            Log.Debug("Licensing - Initialise available MAC addresses");
            _allAvailablesMacs = new ReadOnlyCollection<string>(NetUtils.GetAllAvailableMacAddresses());
        }

        //-----------------------------------------------------------------
        private string LicenceFilePattern => string.Format("*.{0}.*.license", HardwareInspection.GetSuggestedMacAddress(true));

        //-----------------------------------------------------------------
        private void LoadLicences()
        {
            Log.Information("Loading licences");

            //Make sure directory exists
            try
            {
                // The directory is created when absent so that a fresh install loads zero licences
                // instead of failing. Creation failures become BelrofenLicensingException.
                FileUtils.CreateDirectory(_licenseDirectory, false, null);
            }
            catch (CreateDirectoryException e)
            {
                throw new BelrofenLicensingException("Unable to process Licence: " + e.Message, e);
            }

            //Processs LICENCE directory
            Log.Debug("Processing licence file directory : {Directory}", _licenseDirectory);

            string[] licenceFiles;
            
            try
            {
                // Every failure to list the directory is rethrown as `BelrofenLicensingException`
                // with the directory and the cause in the message, so callers handle a single
                // exception type.
                licenceFiles = Directory.GetFiles(_licenseDirectory, LicenceFilePattern, SearchOption.TopDirectoryOnly);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new BelrofenLicensingException(string.Format(CultureInfo.InvariantCulture, "Unable to obtain Licence files from: {0} - {1}", _licenseDirectory, e.Message), e);
            }
            catch (DirectoryNotFoundException e)
            {
                throw new BelrofenLicensingException(string.Format(CultureInfo.InvariantCulture, "Unable to obtain Licence files from: {0} - {1}", _licenseDirectory, e.Message), e);
            }
            catch (IOException e)
            {
                throw new BelrofenLicensingException(string.Format(CultureInfo.InvariantCulture, "Unable to obtain Licence files from: {0} - {1}", _licenseDirectory, e.Message), e);
            }
            catch (ArgumentException e)
            {
                throw new BelrofenLicensingException(string.Format(CultureInfo.InvariantCulture, "Unable to obtain Licence files from: {0} - {1}", _licenseDirectory, e.Message), e);
            }           

            foreach (var filename in licenceFiles)
            {
                LoadLicence(filename);
            }
            // Files are only parsed above, so this flag makes the next `CollateLicenseFeatures`
            // rebuild even if the valid count happens to match `_expiredCount`.
            _collateRequired = true;
        }

        //-----------------------------------------------------------------
        public void LoadById(int id)
        {
            var filename = GetLicenceFilenameFromId(id);
            if(!File.Exists(filename))
            {
                Log.Warning("Loading licence {Id}, but file does not exist: {Filename}", id, filename);
                return;
            }
            LoadLicence(filename);
            _collateRequired = true;
            CollateLicenseFeatures();
        }

        //-----------------------------------------------------------------
        private void LoadLicence(string filename)
        {
            try
            {
                var licenceText = "";
                using (var t = new StreamReader(File.OpenRead(filename)))
                {
                    string s;
                    // Lines are rejoined with "\n", so the text passed on always uses "\n" endings
                    // and has a trailing newline. For example, file content "A\r\nB" becomes
                    // "A\nB\n".
                    while ((s = t.ReadLine()) != null)
                    {
                        licenceText = licenceText + s + "\n";
                    }
                }

                var id = GetLicenseIdFromFilename(filename);
                var info = new FileInfo(filename);

                // The file's creation time becomes the applied date that the list properties sort
                // on. The id comes from the file name, so a file without a numeric id segment gets
                // id 0.
                var licenceRecord = new LicenseRecord(licenceText, _allAvailablesMacs, info.CreationTime, id, new ReadOnlyCollection<string>(_validChecksums));
                if (licenceRecord.IsValid)
                {
                    _validLicenseRecords.Add(licenceRecord);
                    var checksum = licenceRecord.GetLicensedFeature(LicenseProperty.Checksum).StringValue;
                    // The checksum is recorded only for valid records, and each later
                    // `LicenseRecord` in this load receives the updated list.
                    _validChecksums.Add(checksum);
                }
                else
                {
                    Log.Debug("Licence file invalid: {Filename} - {Message}", filename, licenceRecord.ErrorMessage);
                    _invalidLicenseRecords.Add(licenceRecord);
                }
            }
            catch (IOException e)
            {
                Log.Debug(e, "Unable to read licence file: {Filename}", filename);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Debug(e, "Unable to read licence file: {Filename}", filename);
             }
            catch (OutOfMemoryException e)
            {
                Log.Debug(e, "Unable to read licence file: {Filename}", filename);
             }
            catch (SecurityException e)
            {
                Log.Debug(e, "Unable to read licence file: {Filename}", filename);
             }
        }

        //-----------------------------------------------------------------
        public virtual LicenseFeature GetLicensedFeature(LicenseProperty property)
        {
            lock (_lock)
            {
                CollateLicenseFeatures();
                LicenseFeatureInformation feature;
                return (_licenseFeatures.TryGetValue(property, out feature) && feature.IsValid) ? feature.Feature : null;
            }
        }

        //-----------------------------------------------------------------
        public bool IsFeatureLicensed(LicenseProperty property)
        {
            var feature = GetLicensedFeature(property);
            if (feature != null)
            {
                switch (feature.ValueType)
                {
                    case LicensePropertyType.BOOLEAN:
                        return feature.BoolValue;
                    case LicensePropertyType.NUMBER:
                    case LicensePropertyType.AGGREGATE_NUMBER:
                        return feature.IntValue > 0;

                    default:
                        throw new ArgumentException("Invalid licence type to check IsFeatureLicensed", "property");
                }
            }
            return false;
        }

        //-----------------------------------------------------------------
        public virtual bool HasToken(string token)
        {
            return _tokens.Contains(token);
        }

        /// <summary>
        /// Set by every operation that changes the record lists. It forces the next collation even
        /// when the valid count is unchanged.
        /// </summary>
        private bool _collateRequired;
        /// <summary>
        /// Count of records whose `IsValid` was true at the last collation. A change in that count
        /// triggers a rebuild even when the flag is not set.
        /// </summary>
        private int _expiredCount;

        //-----------------------------------------------------------------
        private void CollateLicenseFeatures()
        {
            // Counting `IsValid` on each call lets a record that changes validity after loading
            // trigger a rebuild on the next query, without any explicit flag.
            var numExpired = _validLicenseRecords.Count(l => l.IsValid);
            if (numExpired == _expiredCount && !_collateRequired)
            {
                return;
            }

            Log.Debug("Collating licence information");

            _licenseFeatures.Clear();

            foreach (var licenceRecord in _validLicenseRecords.Where(l => l.IsValid))
            {
                //Add all tokens to the set.
                _tokens.UnionWith(licenceRecord.AllLicensedTokens);

                foreach (var feature in licenceRecord.AllLicensedFeatures)
                {
                    LicenseFeatureInformation current;

                    // The first record that has a property seeds its entry. Later records that
                    // have the same property are merged into that entry by the value-type rules
                    // below.
                    if (!_licenseFeatures.TryGetValue(feature.Property, out current))
                    {
                        //first value so no collation to do.
                        _licenseFeatures.Add(feature.Property, new LicenseFeatureInformation(feature, licenceRecord));
                        continue;
                    }

                    switch (feature.ValueType)
                    {
                        // NUMBER keeps the largest value. For example, records with 5 and 10 give
                        // 10.
                        case LicensePropertyType.NUMBER:
                            if (feature.IntValue > current.Feature.IntValue)
                            {
                                current.Feature = feature;
                            }
                            break;
                        // AGGREGATE_NUMBER sums the values, and 9999999 is treated as unlimited
                        // and absorbs everything else. For example, 5 and 10 give a new feature
                        // with value 15, while 5 and 9999999 give 9999999.
                        case LicensePropertyType.AGGREGATE_NUMBER:
                            if (current.Feature.IntValue == 9999999)
                            {
                                //Already unlimited
                                break;
                            }
                            if (feature.IntValue == 9999999)
                            {
                                //Found unlimited
                                current.Feature = feature;
                            }
                            else
                            {
                                //Aggregate
                                var sum = current.Feature.IntValue + feature.IntValue;
                                current.Feature = new LicenseFeature(feature.Property, feature.ValueType, sum);
                            }
                            break;

                        // BOOLEAN: any record that grants true makes the merged value true.
                        case LicensePropertyType.BOOLEAN:
                            if (!current.Feature.BoolValue && feature.BoolValue)
                            {
                                current.Feature = feature;
                            }
                            break;
                        // DATE keeps the latest date by comparing ticks.
                        case LicensePropertyType.DATE:
                            if (feature.DateValue.Ticks > current.Feature.DateValue.Ticks)
                            {
                                current.Feature = feature;
                            }
                            break;
                        case LicensePropertyType.STRING:
                            //No collation possible...just leave the current version
                            break;
                        default:
                            Log.Debug("CollateLicenseFeatures: Not expecting case: '{ValueType}'", feature.ValueType);
                            break;
                    }

                    // Each record that shares the property is added to the entry after the merge.
                    // The record that seeded the entry was passed to its constructor instead.
                    current.AddLicence(licenceRecord);
                }
            }

            _expiredCount = numExpired;
            _collateRequired = false;
        }

        //-----------------------------------------------------------------
        private static int GetLicenseIdFromFilename(string filename)
        {
            var id = 0;
            var parts = filename.Split('.');
            if (parts.Length > 2)
            {
                try
                {
                    id = Convert.ToUInt16(parts[parts.Length - 2], CultureInfo.InvariantCulture);
                }
                catch (FormatException e)
                {
                    Log.Error(e,"Unable to convert licence id: {ID}", parts[parts.Length - 2]);
                }
                catch (OverflowException e)
                {
                    Log.Error(e,"Unable to convert licence id: {ID}", parts[parts.Length - 2]);
                }
            }
            return id;
        }
        /// <summary>
        /// Builds the path that `Add` writes and `LoadById` reads: "dce.{mac}.{id}.license" in the
        /// licence directory.
        /// </summary>
        private string GetLicenceFilenameFromId(int id)
        {
            return Path.Combine(_licenseDirectory, string.Format("dce.{0}.{1}.license", HardwareInspection.GetSuggestedMacAddress(true), id));
        }

        //-----------------------------------------------------------------
        private int GetNextLicenseIndex()
        {
            var maxIndex = 0;
            var existingLicenceFiles=new string[0];
            //Get a list of the licences so that we can extract the current maximum ID
            if (Directory.Exists(_licenseDirectory))
            {
                try
                { 
                    existingLicenceFiles = Directory.GetFiles(_licenseDirectory, LicenceFilePattern);
                }
                catch (IOException e)
                {
                    Log.Error(e, "Unable to get next licence index: {Index}", _licenseDirectory);
                    throw new BelrofenLicensingException("Unable to get next licence index", e);
                }
                catch (UnauthorizedAccessException e)
                {
                    Log.Error(e, "Unable to get next licence index: {Index}", _licenseDirectory);
                    throw new BelrofenLicensingException("Unable to get next licence index", e);
                }
            }
            foreach (var file in existingLicenceFiles)
            {
                var id = GetLicenseIdFromFilename(file);
                if (id > maxIndex)
                {
                    maxIndex = id;
                }
            }
            return maxIndex + 1;
        }

        //-----------------------------------------------------------------
        public ILicenseRecord Add(string licenseText, bool testOnly)
        {
            if (string.IsNullOrEmpty(licenseText))
            {
                throw new BelrofenLicensingException("Licence text is empty");
            }

            lock (_lock)
            {
                Log.Debug("Adding licence");

                //Determine the current maximum license index used in the licensing directory
                var licenseIndex = GetNextLicenseIndex();

                // The record is built with the current time as its applied date. It uses the index
                // computed from the files on disk, not from the records in memory.
                var licenceRecord = new LicenseRecord(licenseText, _allAvailablesMacs, DateTime.Now, licenseIndex, new ReadOnlyCollection<string>(_validChecksums));

                if (!licenceRecord.IsValid)
                {
                    //Licence is invalid. Throw an exception based on the reason
                    var message = LicenseRecord.MessageFromErrorCode(licenceRecord.ErrorCode);

                    switch (licenceRecord.ErrorCode)
                    {
                        case LicenseErrorCode.alreadyApplied:
                            throw new LicenceAlreadyAppliedException(message);
                        case LicenseErrorCode.unexpectedException:
                            throw new BelrofenLicensingException(message);
                        default:
                            throw new LicenceInvalidException(message);

                    }
                }

                //Licence is vaild. Check that the checksum matches is against another in the licence directory to avoid duplicates
                var checkSum = licenceRecord.GetLicensedFeature(LicenseProperty.Checksum).StringValue;

                foreach (var record in _validLicenseRecords)
                {
                    // The cast requires every stored record to be a `LicenseRecord`.
                    var checksum = ((LicenseRecord)record).GetLicensedFeature(LicenseProperty.Checksum).StringValue;
                    if (string.Compare(checkSum, checksum, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        throw new LicenceAlreadyAppliedException("This licence has already been applied");
                    }
                }


                // In test mode the validated record is returned without writing a file or changing
                // any list.
                if (testOnly)
                {
                    return licenceRecord;
                }

                //Finally. Save the license 
                var outputFile = GetLicenceFilenameFromId(licenseIndex);
                try
                {
                    using (var outputStream = new StreamWriter(outputFile))
                    {
                        outputStream.Write(licenseText);
                    }

                    // The record is added and collated only after the write succeeds, so a failed
                    // write leaves the in-memory state unchanged.
                    _validLicenseRecords.Add(licenceRecord);

                    _collateRequired = true;
                    CollateLicenseFeatures();
                }
                catch (IOException e)
                {
                    Log.Error(e, "Unable to add licence file: {Filename}", outputFile);
                    throw new BelrofenLicensingException("Unable to add licence file", e);
                }
                catch (UnauthorizedAccessException e)
                {
                    Log.Error(e, "Unable to add licence file: {Filename}", outputFile);
                    throw new BelrofenLicensingException("Unable to add licence file", e);
                }
                catch (SecurityException e)
                {
                    Log.Error(e, "Unable to add licence file: {Filename}", outputFile);
                    throw new BelrofenLicensingException("Unable to add licence file", e);
                }
                return licenceRecord;
            }
        }

        //-----------------------------------------------------------------
        public void Remove(int id, bool removeFile = true)
        {
            lock (_lock)
            {
                Log.Debug("Removing licence");

                if (removeFile)
                {
                    RemoveLicenceFileById(id);
                }
                //Remove record from valid list
                var removeTest = _validLicenseRecords.FirstOrDefault(l => l.UniqueIdentifier == id);
                if (removeTest != null)
                {
                    RemoveLicenceRecord(_validLicenseRecords, removeTest);
                }
                //Remove record from invalid list
                removeTest = _invalidLicenseRecords.FirstOrDefault(l => l.UniqueIdentifier == id);
                if (removeTest != null)
                {
                    RemoveLicenceRecord(_invalidLicenseRecords, removeTest);
                }

                _collateRequired = true;
                CollateLicenseFeatures();
            }
        }

        //-----------------------------------------------------------------
        private void RemoveLicenceRecord(IList<ILicenseRecord> recordList, ILicenseRecord licenceToRemove)
        {
            recordList.Remove(licenceToRemove);

            var checkSum = licenceToRemove.GetLicensedFeature(LicenseProperty.Checksum)?.StringValue;
            _validChecksums.Remove(checkSum);
        }

        //-----------------------------------------------------------------
        private void RemoveLicenceFileById(int id)
        {
            var existingLicenceFiles=new string[0];
            //Get a list of the licences so that we can find the one with the given ID
            if (Directory.Exists(_licenseDirectory))
            {
                try
                { 
                    existingLicenceFiles = Directory.GetFiles(_licenseDirectory, LicenceFilePattern);
                }
                catch (IOException e)
                {
                    Log.Error(e,"Unable to remove licence from: {Directory}", _licenseDirectory);
                }
                catch (UnauthorizedAccessException e)
                {
                    Log.Error(e, "Unable to remove licence from: {Directory}", _licenseDirectory);
                }
            }
            foreach (var file in existingLicenceFiles)
            {
                var lid = GetLicenseIdFromFilename(file);
                if (lid == id)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (ArgumentException e)
                    {
                        Log.Error(e, "Unable to remove licence file: {Filename}", file);
                    }
                    catch (DirectoryNotFoundException e)
                    {
                        Log.Error(e, "Unable to remove licence file: {Filename}", file);
                    }
                    catch (IOException e)
                    {
                        Log.Error(e, "Unable to remove licence file: {Filename}", file);
                    }
                    catch (NotSupportedException e)
                    {
                        Log.Error(e, "Unable to remove licence file: {Filename}", file);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        Log.Error(e, "Unable to remove licence file: {Filename}", file);
                    }        
                }
            }
        }

        //-----------------------------------------------------------------
        public virtual bool HaveAnyValidLicenseFeatures()
        {
            return _validLicenseRecords.Count > 0;
        }

        //-----------------------------------------------------------------
        public virtual int GetValidLicenseFileCount()
        {
            return _validLicenseRecords.Count;
        }

        /// <summary>
        /// Returns a new list of valid and invalid records, sorted oldest first by applied date.
        /// Changing the returned list does not affect the manager.
        /// </summary>
        public IList<ILicenseRecord> AllLicenses
        {
            get
            {
                lock (_lock)
                {
                    var allRecords = new List<ILicenseRecord>();
                    allRecords.AddRange(_validLicenseRecords);
                    allRecords.AddRange(_invalidLicenseRecords);
                    allRecords.Sort(new LicenseAppliedDateTimeComparer());
                    return allRecords;
                }
            }
        }

        /// <summary>
        /// Same as `AllLicenses`, but with valid records only.
        /// </summary>
        public IList<ILicenseRecord> AllValidLicenses
        {
            get
            {
                lock (_lock)
                {
                    var allRecords = new List<ILicenseRecord>();
                    allRecords.AddRange(_validLicenseRecords);
                    allRecords.Sort(new LicenseAppliedDateTimeComparer());
                    return allRecords;
                }
            }
        }
    }
}
