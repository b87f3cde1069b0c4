namespace Belrofen.Model.Configuration
{
    /// <summary>
    /// Section licenceConfig.
    /// </summary>
    public class LicenceConfiguration
    {
        public string LicencePath { get; set; }
    }
}
