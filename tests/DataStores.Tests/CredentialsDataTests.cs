/*
 * Tests of the credentials store: secrets are written only in encrypted form, a blank secret on
 * merge keeps the stored one, and user-hash lookups ignore other credential types that have the
 * same user name.
 */
using System.Linq;
using Belrofen.Common;
using Belrofen.Common.Credentials;
using Belrofen.Credentials.Data;
using Belrofen.Model.Configuration;
using LiteDB;

namespace DataStores.Tests
{
    public class CredentialsDataTests
    {
        [Fact]
        public void SecretsAreStoredEncryptedAndKeptOnMerge()
        {
            using var tmp = new TempDb();
            var file = tmp.File("credentials.db");
            // The test reads this file back with LiteDatabase, so this store type writes a LiteDB
            // file.
            var store = new CredentialsData(DataStoreType.File, file);

            var id = store.AddCredentials(new UserCredentials { Username = "svc", Password = "s3cret", Context = "conn" });
            using (var db = new LiteDatabase($"filename={file};Connection=shared"))
            {
                var doc = db.GetCollection("credentials").FindById(id);
                // No plain Password field is stored; SerializedPassword holds ciphertext, and the
                // secret appears nowhere in the document.
                Assert.False(doc.ContainsKey("Password"));
                Assert.NotEqual("s3cret", doc["SerializedPassword"].AsString);
                Assert.DoesNotContain("s3cret", doc.ToString());
            }

            // A blank password on update keeps the stored secret.
            store.MergeCredentials(id, new UserCredentials { Username = "svc2", Context = "conn" });
            var merged = Assert.IsType<UserCredentials>(store.GetCredentials(id));
            Assert.Equal("svc2", merged.Username);
            Assert.Equal("s3cret", merged.Password);
            // The network credential built from the stored record carries the decrypted password
            // as well.
            Assert.Equal("s3cret", store.GetNetworkCredential(id).Password);
        }

        [Fact]
        public void UserHashLookupSkipsDomainCredentialsOfSameName()
        {
            using var tmp = new TempDb();
            var store = new CredentialsData(DataStoreType.File, tmp.File("credentials.db"));
            store.AddCredentials(new UserDomainCredentials { Username = "carol", Domain = "D", Password = "p" });
            store.AddCredentials(new UserHashCredentials { Username = "carol", PasswordHash = "h", Context = "web-api" });

            // The name lookup ignores case and returns only hash credentials, skipping the domain
            // credential of the same name.
            Assert.Equal("h", store.FindUserHashCredentials("CAROL").Single().PasswordHash);
            // A second hash credential with the same user name and context is refused, whether or
            // not the caller supplies its own Id.
            Assert.Throws<CredentialsExistsException>(() => store.AddCredentials(new UserHashCredentials { Username = "carol", Context = "web-api" }));
            Assert.Throws<CredentialsExistsException>(() => store.AddCredentials(new UserHashCredentials { Id = "given-id", Username = "carol", Context = "web-api" }));
        }
    }
}
