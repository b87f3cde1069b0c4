namespace Belrofen.Model
{
    /// <summary>
    /// Reference by Id to stored credentials of type T.
    /// </summary>
    public class CredentialsRef<T> : CredentialsRefBase where T : BaseCredentials, new()
    {
        public override BaseCredentials CreateDefault()
        {
            return new T();
        }
    }
}
