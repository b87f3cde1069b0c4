/*
 * Credential shapes for users, domain accounts and keys, all deriving from an empty
 * CredentialsDTO, plus requests to reset or change a password. The limits are DataAnnotations
 * attributes, so they apply only when a validator runs. StringLength and EmailAddress both accept
 * null, so every string field here passes validation when null.
 */
using System;
using System.ComponentModel.DataAnnotations;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    /// <summary>
    /// Carries the camel-case and null-omitting JSON settings but has no members; the derived types
    /// add the actual fields.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class CredentialsDTO
    {

    }

    public class UserCredentialsDTO : CredentialsDTO
    {
        [StringLength(255)]
        public string Username { get; set; }

        [EmailAddress, StringLength(255)]
        public string Email { get; set; }

        public bool PasswordSet { get; set; }

        /// <summary>
        /// DataType(Password) is only a display hint and adds no check, so the 255-character cap is
        /// the only rule here.
        /// </summary>
        [StringLength(255), DataType(DataType.Password)]
        public string Password { get; set; }
    }

    public class UserHashCredentialsDTO : CredentialsDTO
    {
        [StringLength(255)]
        public string Username { get; set; }

        [EmailAddress, StringLength(255)]
        public string Email { get; set; }

        public bool PasswordSet { get; set; }

        /// <summary>
        /// {0} is the property name and {2} the minimum, so a 7-character value fails with "The
        /// Password must be at least 8 characters long.", while 8 to 100 characters pass.
        /// </summary>
        [StringLength(100, ErrorMessage = "The {0} must be at least {2} characters long.", MinimumLength = 8), DataType(DataType.Password)]
        public string Password { get; set; }

        public bool? RequirePasswordChange { get; set; }

        public DateTime? ExpiresOn { get; set; }
    }

    public class UserDomainCredentialsDTO : CredentialsDTO
    {
        [StringLength(255)]
        public string Username { get; set; }

        [StringLength(255)]
        public string Domain { get; set; }

        public bool PasswordSet { get; set; }

        [StringLength(255), DataType(DataType.Password)]
        public string Password { get; set; }
    }

    public class KeyCredentialsDTO : CredentialsDTO
    {
        [StringLength(255)]
        public string KeyId { get; set; }

        // Include a "secondary" id so that the key code and the site code can both be taken into account when authenticating.
        [StringLength(255)]
        public string SecondaryId { get; set; }

        [StringLength(255)]
        public string Name { get; set; }

        [EmailAddress, StringLength(255)]
        public string Email { get; set; }

        public bool KeyValueSet { get; set; }

        /// <summary>
        /// Allows up to 10000 characters, well above the 255-character cap on the other fields.
        /// </summary>
        [StringLength(10000)]
        public string KeyValue { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ResetPasswordDTO
    {
        [StringLength(255)]
        public string Username { get; set; }

        [StringLength(255)]
        public string Email { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ChangePasswordDTO
    {
        [StringLength(100)]
        public string CurrentPassword { get; set; }

        /// <summary>
        /// Uses the same 8-to-100 rule and message as UserHashCredentialsDTO.Password, whereas
        /// CurrentPassword above is only capped at 100.
        /// </summary>
        [StringLength(100, ErrorMessage = "The {0} must be at least {2} characters long.", MinimumLength = 8), DataType(DataType.Password)]
        public string NewPassword { get; set; }

        public DateTime? ExpiresOn { get; set; }
    }
}
