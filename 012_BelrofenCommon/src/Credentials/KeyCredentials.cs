using Newtonsoft.Json;
using Belrofen.Model;

namespace Belrofen.Common.Credentials
{
    /// <summary>
    /// Key Credentials
    /// </summary>
    public class KeyCredentials : BaseCredentials
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public KeyCredentials()
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other"></param>
        public KeyCredentials(KeyCredentials other) : base(other)
        {
            this.KeyId = other.KeyId;
            this.SecondaryId = other.SecondaryId;
            this.Name = other.Name;
            // Decodes and re-encodes the key through the KeyValue property.
            this.KeyValue = other.KeyValue;
            this.Email = other.Email;
        }

        /// <summary>
        /// Key ID
        /// </summary>
        public string KeyId { get; set; }
        /// <summary>
        /// Secondary ID - Optional
        /// </summary>
        public string SecondaryId { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }

        private string _keyValue;
        /// <summary>
        /// Key Value
        /// </summary>
        [JsonProperty("keyValue")]
        public string SerialisedKeyValue
        {
            // Encoded form persisted under "keyValue"; it is never decoded here.
            get { return _keyValue; }
            set
            {
                _keyValue = value;
            }
        }

        /// <summary>
        /// Key Value
        /// </summary>
        [JsonIgnore]
        public string KeyValue
        {
            // Decoded on each read; setting it stores only the encoded form.
            get { return Encryption.Encryption.DecryptToString(_keyValue); }
            set { _keyValue = Encryption.Encryption.EncryptString(value); }
        }

        /// <summary>
        /// Initial Validation
        /// </summary>
        /// <param name="existing"></param>
        public override void MergeSecrets(BaseCredentials existing)
        {
            // An empty incoming key keeps the stored encoded key, so clients can omit the secret
            // on update.
            if (string.IsNullOrEmpty(this._keyValue))
            {
                if (existing is KeyCredentials existingCredentials)
                {
                    this._keyValue = existingCredentials._keyValue;
                }
            }
        }
    }
}
