/*
 * Gives the host this connector's fixed Guid, the FacilitorConnection settings type and an SVG
 * logo read from the assembly's embedded files on each get; CreateConnector checks the licence
 * first, so an unlicensed install never gets a connector.
 */
using Microsoft.Extensions.FileProviders;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.Common;

namespace Belrofen.Reserva.Connectors.Facilitor
{
    /// <summary>
    /// Describes the Facilitor connector and builds it only when the FacilitorConnector licence
    /// feature is present.
    /// </summary>
    public class FacilitorDescriptor : AbstractConnectorDescriptor
    {
        /// <summary>
        /// Identifies this connector type; stored connections refer to it.
        /// </summary>
        public static Guid guid = new Guid("f4121702-8651-428a-9b05-3125f888f038");

        public static bool SisLicensed => LicenceHelper.IsFeatureLicensed(LicenseProperty.FacilitorConnector);

        public FacilitorDescriptor() : base("Facilitor", "Facilitor", guid, typeof(FacilitorConnection))
        {
        }

        public override IConnector CreateConnector(ConnectionBase connectorConfigurationData, IEventDataStore eventDataStore,
            ICredentialsDataStore credentialsDataStore, string appDataPath, string logPath)
        {
            if (!IsLicensed)
            {
                throw new FeatureNotLicensedException("Facilitor connector is not licensed");
            }
            // A config of another type becomes null here, and the FacilitorConnector constructor
            // then throws ArgumentNullException.
            return new FacilitorConnector(connectorConfigurationData as FacilitorConnection, eventDataStore, credentialsDataStore);
        }

        /// <summary>
        /// Gives the same answer as the static SisLicensed, which code without a descriptor
        /// instance can call.
        /// </summary>
        public override bool IsLicensed => SisLicensed;

        public override bool SupportsWebServiceOutput => true;

        public override string LogoMimeType => "image/svg+xml";

        public override byte[] LogoData
        {
            get
            {
                // Embedded names are looked up as this base namespace plus the file name, so
                // FM-logo.svg is found only when it was embedded under that prefix.
                var provider = new EmbeddedFileProvider(System.Reflection.Assembly.GetExecutingAssembly(), "Belrofen.Reserva.Connectors.Facilitor");
                var fileInfo = provider.GetFileInfo("FM-logo.svg");
                using var reader = new BinaryReader(fileInfo.CreateReadStream());
                return reader.ReadBytes((int)fileInfo.Length);
            }
        }
    }
}
