/*
 * Tests of process startup, credential secrets, password hashing and data-store path expansion.
 * ProgramBase.Initialise reads command-line arguments, environment variables and a settings file
 * into static configuration and sets up Serilog logging. The constructor sets ProgramBase.Args
 * under a fresh temporary root and initialises before every test. A test that needs other inputs
 * overwrites Args and calls Initialise again. Dispose flushes the logger, so the log file is
 * released before the root folder is deleted.
 */
using Belrofen.Common.Credentials;
using Belrofen.Common.Encryption;
using Belrofen.Model.Configuration;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace Belrofen.Common.Tests
{
    /// <summary>
    /// ProgramBase and the credential secrets share static state (configuration, the key read
    /// from the app data folder), so these tests run one at a time in one class.
    /// </summary>
    public class StartupAndSecretsTests : IDisposable
    {
        /// <summary>
        /// Unique per test, since xUnit builds a new instance of the class for each test.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "common-" + Guid.NewGuid());

        private string AppData => Path.Combine(_root, "data");
        private string Logs => Path.Combine(_root, "logs");

        public StartupAndSecretsTests()
        {
            // Flags without values (--httpLog, --useKestrel) sit directly before options that take
            // one. Initialise_KeepsOptionsGivenAfterFlags depends on this order to check that a
            // flag never swallows the next option.
            ProgramBase.Args = new[] { "--httpLog", "--appDataPath", AppData, "--useKestrel", "--logPath", Logs, "--environment", "Development", "--urls", "http://127.0.0.1:5999" };
            // Initialise returns true on success; every test relies on this having run.
            Assert.True(ProgramBase.Initialise("common_tests", true));
        }

        public void Dispose()
        {
            // The log file stays open until the logger is flushed and closed; deleting the folder
            // before that can fail with the file in use.
            Serilog.Log.CloseAndFlush();
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        [Fact]
        public void Initialise_KeepsOptionsGivenAfterFlags()
        {
            // Each option is stored under its name without the leading dashes.
            Assert.Equal(AppData, ProgramBase.Config["appDataPath"]);
            Assert.Equal(Logs, ProgramBase.Config["logPath"]);
            Assert.Equal("Development", ProgramBase.Config["environment"]);
            Assert.Equal("http://127.0.0.1:5999", ProgramBase.Config["urls"]);
            // The --useKestrel flag selects WebEngine.Kestrel.
            Assert.Equal(WebEngine.Kestrel, ProgramBase.UseWebEngine);
            // Initialise creates the app data folder when it does not exist.
            Assert.True(Directory.Exists(AppData));

            // The host builder reads the same arguments: a flag must not take the next option as
            // its value.
            var hostConfig = new ConfigurationBuilder().AddCommandLine(ProgramBase.Args).Build();
            // The host configuration is built from ProgramBase.Args as Initialise leaves it: each
            // flag must read as "true", and the option after it must keep its own value.
            Assert.Equal("true", hostConfig["useKestrel"]);
            Assert.Equal("true", hostConfig["httpLog"]);
            Assert.Equal(AppData, hostConfig["appDataPath"]);
            Assert.Equal(Logs, hostConfig["logPath"]);

            // The log file name starts with the application name passed to Initialise. It only
            // appears complete after the flush, hence the close before the check.
            Serilog.Log.Information("written to the log file");
            Serilog.Log.CloseAndFlush();
            Assert.Contains(Directory.GetFiles(Logs), f => Path.GetFileName(f).StartsWith("common_tests"));
        }

        [Fact]
        public void Initialise_DefaultsFromEnvironmentAndSettingsFile()
        {
            // The settings file lives at config/config.json under the app data path; its nested
            // keys are read with a colon, as in "licenceConfig:licencePath".
            Directory.CreateDirectory(Path.Combine(AppData, "config"));
            File.WriteAllText(Path.Combine(AppData, "config", "config.json"), "{ \"licenceConfig\": { \"licencePath\": \"lic\" } }");
            // With no --appDataPath argument, APP_DATA_PATH supplies the app data path. The
            // variable is process-wide, so the finally block clears it for the other tests.
            Environment.SetEnvironmentVariable("APP_DATA_PATH", AppData);
            try
            {
                ProgramBase.Args = new[] { "--logPath", Logs };
                Assert.True(ProgramBase.Initialise("common_tests", false));
                Assert.Equal(AppData, ProgramBase.Config["appDataPath"]);
                Assert.Equal("lic", ProgramBase.Config["licenceConfig:licencePath"]);
                // An environment value is filled in even though no --environment argument is
                // given.
                Assert.False(string.IsNullOrEmpty(ProgramBase.Config["environment"]));
            }
            finally
            {
                Environment.SetEnvironmentVariable("APP_DATA_PATH", null);
            }
        }

        [Fact]
        public void CredentialSecrets_RoundTripAndAreNotStoredAsPlainText()
        {
            // Password is the plain value; SerializedPassword holds the encrypted form that
            // serialisation writes.
            var credentials = new UserCredentials { Username = "svc", Password = "S3cret-pa55" };

            Assert.Equal("S3cret-pa55", credentials.Password);
            Assert.DoesNotContain("S3cret-pa55", credentials.SerializedPassword);
            Assert.DoesNotContain("S3cret-pa55", JsonConvert.SerializeObject(credentials));

            // What is stored reads back in another instance, as after a restart.
            var stored = JsonConvert.DeserializeObject<UserCredentials>(JsonConvert.SerializeObject(credentials));
            Assert.Equal("S3cret-pa55", stored.Password);

            var key = new KeyCredentials { KeyId = "k", KeyValue = "api-key-value" };
            // The copy constructor hands over a usable secret, while SerialisedKeyValue holds only
            // the encrypted form.
            Assert.Equal("api-key-value", new KeyCredentials(key).KeyValue);
            Assert.NotEqual("api-key-value", key.SerialisedKeyValue);

            // Same text, different stored value (random nonce).
            Assert.NotEqual(Encryption.Encryption.EncryptString("x"), Encryption.Encryption.EncryptString("x"));
            // Empty input encrypts to null, and null decrypts to null, so a blank secret is stored
            // as nothing.
            Assert.Null(Encryption.Encryption.EncryptString(""));
            Assert.Null(Encryption.Encryption.DecryptToString(null));

            // An empty incoming secret keeps the stored one.
            var update = new UserCredentials { Username = "svc" };
            update.MergeSecrets(credentials);
            Assert.Equal("S3cret-pa55", update.Password);
        }

        [Fact]
        public void PasswordHash_VerifiesOnlyThePassword()
        {
            // The hash string embeds its own salt, which is why verification needs only the hash
            // and the candidate.
            var hash = CredentialsHelper.HashPassword("correct horse");

            Assert.DoesNotContain("correct horse", hash);
            Assert.True(CredentialsHelper.VerifyHashedPassword(hash, "correct horse"));
            // No trimming: a single trailing space fails verification.
            Assert.False(CredentialsHelper.VerifyHashedPassword(hash, "correct horse "));
            Assert.False(CredentialsHelper.VerifyHashedPassword(hash, ""));
            // Text that is not a valid hash gives false instead of throwing.
            Assert.False(CredentialsHelper.VerifyHashedPassword("not-a-hash", "correct horse"));
            // Salted: the same password hashes differently.
            Assert.NotEqual(hash, CredentialsHelper.HashPassword("correct horse"));
        }

        [Fact]
        public void ExpandPaths_PutsFileStoresUnderAppData()
        {
            // A relative name for a file-based store is joined to the app data path, so
            // "config/users.db" becomes <AppData>/config/users.db with the platform's separator.
            var liteDb = new DataStore { DataStoreType = DataStoreType.LiteDb, DataStoreName = "config/users.db" }.ExpandPaths(AppData);
            Assert.Equal(Path.Combine(AppData, "config", "users.db"), liteDb.DataStoreName);

            var folder = new DataStore { DataStoreType = DataStoreType.FileStore, DataStoreName = "files" }.ExpandPaths(AppData);
            Assert.Equal(Path.Combine(AppData, "files"), folder.DataStoreName);

            var absolute = Path.Combine(_root, "elsewhere.db");
            // An absolute path is kept as given, ":memory:" is never made into a path, and a
            // Memory store name is left alone.
            Assert.Equal(absolute, new DataStore { DataStoreType = DataStoreType.Sqlite, DataStoreName = absolute }.ExpandPaths(AppData).DataStoreName);
            Assert.Equal(":memory:", new DataStore { DataStoreType = DataStoreType.LiteDb, DataStoreName = ":memory:" }.ExpandPaths(AppData).DataStoreName);
            Assert.Equal("cache", new DataStore { DataStoreType = DataStoreType.Memory, DataStoreName = "cache" }.ExpandPaths(AppData).DataStoreName);
        }
    }
}
