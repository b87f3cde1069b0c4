namespace Belrofen.Model.Configuration
{
    /// <summary>
    /// Sections webApiConfig and mediaApiConfig.
    /// </summary>
    public class WebServiceConfiguration
    {
        public string PathBase { get; set; }

        public bool UseHsts { get; set; }

        public bool IdServerTestUsers { get; set; }
    }
}
