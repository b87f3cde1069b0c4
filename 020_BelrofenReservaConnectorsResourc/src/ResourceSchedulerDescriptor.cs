using Microsoft.Extensions.FileProviders;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Log = Serilog.Log;

namespace Belrofen.Reserva.Connectors.ResourceScheduler
{
    /// <summary>
    /// Describes the Resource Scheduler connector.
    /// </summary>
    public class ResourceSchedulerDescriptor : AbstractConnectorDescriptor
    {
        /// <summary>
        /// Identifies this connector type; the connector's Guid property returns it, so changing it
        /// detaches existing connections.
        /// </summary>
        public static Guid guid = new Guid("2fa0d377-01e7-47f3-9a8c-69122a301e4a");
        
        /// <summary>
        /// Create a new instance of the Resource Scheduler descriptor.
        /// </summary>
        public ResourceSchedulerDescriptor() : base("ResourceScheduler", "Resource Scheduler", guid, typeof(ResourceSchedulerConnection))
        {
        }
        
        /// <summary>
        /// Factory method to create a new instance of the Resource Scheduler connector.
        /// </summary>
        /// <param name="connectorConfigurationData">Connection data.</param>
        /// <param name="eventDataStore">Event data store.</param>
        /// <param name="credentialsDataStore">Credentials data store.</param>
        /// <param name="_">Throttle string</param>
        /// <param name="logPath">Log directory path</param>
        /// <returns>Instance of connector</returns>
        /// <exception cref="FeatureNotLicensedException"></exception>
        public override IConnector CreateConnector(ConnectionBase connectorConfigurationData, IEventDataStore eventDataStore,
            ICredentialsDataStore credentialsDataStore, string _, string logPath)
        {
            // The licence is checked on every creation, so a lapsed licence blocks new instances
            // but not ones already running.
            if (!IsLicensed)
            {
                throw new FeatureNotLicensedException("Resource Scheduler connector is not licensed");
            }
            // A connection of another type becomes null through "as", which the connector
            // constructor rejects with ArgumentNullException.
            return new ResourceSchedulerConnector(connectorConfigurationData as ResourceSchedulerConnection, eventDataStore, credentialsDataStore, logPath);
        }

        /// <summary>
        /// Returns true if the Resource Scheduler connector is licensed.
        /// </summary>
        public override bool IsLicensed => SisLicensed;

        /// <summary>
        /// Returns true if the Resource Scheduler connector is licensed.
        /// </summary>
        public static bool SisLicensed => LicenceHelper.IsFeatureLicensed(LicenseProperty.ResourceSchedulerConnector);

        /// <summary>
        /// Returns true if the Resource Scheduler connector supports write-back to the configured output web service.
        /// </summary>
        public override bool SupportsWebServiceOutput => true;

        /// <summary>
        /// Returns true if the Resource Scheduler connector supports user authentication (managed by Reserva).
        /// </summary>
        public override bool SupportsUserAuthentication => false;

        /// <summary>
        /// Gets the MIME type of the Resource Scheduler logo.
        /// </summary>
        public override string LogoMimeType => "image/svg+xml";

        /// <summary>
        /// Gets the Resource Scheduler logo data.
        /// </summary>
        public override byte[] LogoData
        {
            get
            {
                var executingAssembly  = System.Reflection.Assembly.GetExecutingAssembly();
                // The namespace must match the assembly's embedded resource prefix, or the logo
                // file is not found.
                var provider           = new EmbeddedFileProvider(executingAssembly, "Belrofen.Reserva.Connectors.ResourceScheduler");
                var fileInfo           = provider.GetFileInfo("FM-logo.svg");
                
                // read the actual data from the file at that location
                using var reader       = new BinaryReader(fileInfo.CreateReadStream());

                // Length is cast to int, which is fine for a logo; a missing file reports a length
                // of -1 and CreateReadStream throws before this line.
                return reader.ReadBytes((int)fileInfo.Length);
            }
        }
    }
}
