namespace Belrofen.Model.Configuration
{
    /// <summary>
    /// Section tpsAuth: cookie validation against the TPS server.
    /// </summary>
    public class TpsAuthConfig
    {
        public string ValidateUrl { get; set; }

        public bool DebugTest { get; set; }
    }
}
