/*
 * Defines user-style credential records whose copy constructors chain through base(other), so each
 * level copies only its own fields. Each secret lives in a private backing field that holds the
 * encrypted text. JSON reads and writes that text as "password", while the Password property,
 * hidden from JSON, decrypts on get and encrypts on set. MergeSecrets lets an incoming record with
 * a blank secret take the stored one from an existing record of the same class, so an update need
 * not resend it. UserDomainCredentials derives from BaseCredentials directly, so it declares its
 * own Username.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Model;

namespace Belrofen.Common.Credentials
{
    /// <summary>
    /// Base user credentials
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public abstract class BaseUserCredentials : BaseCredentials
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BaseUserCredentials()
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other"></param>
        public BaseUserCredentials(BaseUserCredentials other) : base(other)
        {
            // Username and Email are copied here, so the subclass copy constructors only handle
            // their own fields.
            this.Username = other.Username;
            this.Email = other.Email;
        }

        /// <summary>
        /// Username
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// Email address
        /// </summary>
        public string Email { get; set; }
    }

    /// <summary>
    /// UserHash Credentials
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class UserHashCredentials : BaseUserCredentials
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UserHashCredentials()
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other"></param>
        public UserHashCredentials(UserHashCredentials other) : base(other)
        {
            // PasswordHash is copied as stored; this class applies no encryption to it.
            this.PasswordHash = other.PasswordHash;
            this.RequirePasswordChange = other.RequirePasswordChange;
            this.ExpiresOn = other.ExpiresOn;
            this.OneTimePassword = other.OneTimePassword;
        }

        /// <summary>
        /// Password Hash
        /// </summary>
        public string PasswordHash { get; set; }
        /// <summary>
        /// Required Password Change
        /// </summary>
        public bool RequirePasswordChange { get; set; }
        /// <summary>
        /// Expires On
        /// </summary>
        public DateTime? ExpiresOn { get; set; }
        /// <summary>
        /// One-Time Password
        /// </summary>
        public bool OneTimePassword { get; set; }

        /// <summary>
        /// Initial Validation
        /// </summary>
        /// <param name="existing"></param>
        public override void MergeSecrets(BaseCredentials existing)
        {
            // Only a null or empty hash triggers the merge; a non-empty hash on this record, even
            // one made of spaces, is kept.
            if (string.IsNullOrEmpty(this.PasswordHash))
            {
                // A null existing value, or one of another credentials class, fails the pattern
                // and leaves the hash empty.
                if (existing is UserHashCredentials existingCredentials)
                {
                    this.PasswordHash = existingCredentials.PasswordHash;
                }
            }
        }
    }

    /// <summary>
    /// Username & Password
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class UserCredentials : BaseUserCredentials
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UserCredentials()
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other"></param>
        public UserCredentials(UserCredentials other) : base(other)
        {
            // Copying through Password decrypts the other record's value and encrypts it again,
            // rather than copying the backing field.
            this.Password = other.Password;
        }

        /// <summary>
        /// Holds the encrypted form; both SerializedPassword and Password read and write this
        /// field.
        /// </summary>
        private string _password;

        /// <summary>
        /// Serialized Password (encoded)
        /// </summary>
        [JsonProperty("password")]
        public string SerializedPassword
        {
            get { return _password; }
            set
            {
                // Deserialized text is stored unchanged, so it must already be in the encrypted
                // form that Password's getter decrypts.
                _password = value;
            }
        }

        /// <summary>
        /// Password
        /// </summary>
        [JsonIgnore]
        public string Password
        {
            get { return Encryption.Encryption.DecryptToString(_password); }
            set
            {
                // Setting a plain password stores only its encrypted form in _password.
                _password = Encryption.Encryption.EncryptString(value);
            }
        }

        /// <summary>
        /// Initial Validation
        /// </summary>
        /// <param name="existing"></param>
        public override void MergeSecrets(BaseCredentials existing)
        {
            // Checks the encrypted field directly, so no decryption runs when deciding whether to
            // merge.
            if (string.IsNullOrEmpty(this._password))
            {
                if (existing is UserCredentials existingCredentials)
                {
                    // Copies the encrypted text as is; the existing record's Password getter is
                    // never called.
                    this._password = existingCredentials._password;
                }
            }
        }
    }

    /// <summary>
    /// Username, Domain & Password
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class UserDomainCredentials : BaseCredentials
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UserDomainCredentials()
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other"></param>
        public UserDomainCredentials(UserDomainCredentials other) : base(other)
        {
            this.Username = other.Username;
            this.Domain = other.Domain;
            // As in UserCredentials, the password goes through a decrypt-then-encrypt round trip.
            this.Password = other.Password;
        }

        /// <summary>
        /// Username
        /// </summary>
        public string Username { get; set; }

        private string _domain;
        /// <summary>
        /// Domain
        /// </summary>
        public string Domain
        {
            get { return _domain; }
            set
            {
                // Blank input becomes null: "  " and "" both store null, so Domain is either null
                // or holds some non-whitespace text.
                _domain = (string.IsNullOrWhiteSpace(value)) ? null : value;
            }
        }

        private string _password;

        /// <summary>
        /// Serialized Password (encoded)
        /// </summary>
        [JsonProperty("password")]
        public string SerializedPassword
        {
            get { return _password; }
            set
            {
                _password = value;
            }
        }

        /// <summary>
        /// Password
        /// </summary>
        [JsonIgnore]
        public string Password
        {
            get { return Encryption.Encryption.DecryptToString(_password); }
            set { _password = Encryption.Encryption.EncryptString(value); ; }
        }

        /// <summary>
        /// Initial Validation
        /// </summary>
        /// <param name="existing"></param>
        public override void MergeSecrets(BaseCredentials existing)
        {
            // Same merge rule as UserCredentials: only an empty secret is filled, and only from
            // another UserDomainCredentials.
            if (string.IsNullOrEmpty(_password))
            {
                if (existing is UserDomainCredentials existingCredentials)
                {
                    _password = existingCredentials._password;
                }
            }
        }
    }
}
