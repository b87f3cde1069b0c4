namespace Belrofen.Model.Configuration
{
    /// <summary>
    /// Sections webApiConfig and mediaApiConfig.
    /// </summary>
    public class WebServiceConfiguration
    {
        public bool UseHsts { get; set; }
    }
}
