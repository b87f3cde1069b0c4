namespace Belrofen.Model
{
    /// <summary>
    /// User details returned by a successful authentication (e.g. LDAP).
    /// </summary>
    public class AuthenticatedUser
    {
        public string Id { get; set; }

        public string Username { get; set; }

        public string Email { get; set; }

        public string FullName { get; set; }

        public string GivenName { get; set; }

        public string MiddleName { get; set; }

        public string Surname { get; set; }

        public string Name { get; set; }
    }
}
