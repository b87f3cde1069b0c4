/*
 * A user account with identity, contact and name fields, role names, hash-style credentials and
 * any number of authentication tags, each tag recording its id, type and dates.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class UserAuthTagDTO
    {
        public string TagId { get; set; }

        /// <summary>
        /// Defaults to "MIFARE Classic", so a tag read from JSON without tagType keeps that value;
        /// TagTypeInternal has no default.
        /// </summary>
        public string TagType { get; set; } = "MIFARE Classic";

        public string TagTypeInternal { get; set; }

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class UserDTO
    {
        public string Id { get; set; }

        public string SourceId { get; set; }

        public string Username { get; set; }

        public string Email { get; set; }

        public string FullName { get; set; }

        public IEnumerable<UserAuthTagDTO> AuthTags { get; set; }

        /// <summary>
        /// Typed as UserHashCredentialsDTO, so when validated any supplied password must be 8 to
        /// 100 characters.
        /// </summary>
        public UserHashCredentialsDTO Credentials { get; set; }

        public IList<string> Roles { get; set; }

        [JsonProperty("cdate")]
        public DateTime CreationDate { get; set; }
        [JsonProperty("mdate")]
        public DateTime ModifiedDate { get; set; }
    }
}
