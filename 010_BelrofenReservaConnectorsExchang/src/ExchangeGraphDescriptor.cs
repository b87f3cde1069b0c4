/*
 * Describes the Exchange Online / 365 connector to the host by passing the base its key, display
 * name, fixed identifier and connection type. It refuses to create a connector unless the licence
 * check passes, and reports support for web service output and user authentication. It also serves
 * an SVG logo that is read from an embedded resource each time it is requested.
 */
using Microsoft.Extensions.FileProviders;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using System;
using System.IO;
using System.Reflection;

namespace Belrofen.Reserva.Connectors.ExchangeGraph {
    public class ExchangeGraphDescriptor : AbstractConnectorDescriptor {

        /// <summary>
        /// Static so the licence can be checked without an instance; IsLicensed forwards here.
        /// </summary>
        public static bool SisLicensed {

            get {
                return LicenceHelper.IsFeatureLicensed(LicenseProperty.ConnectorExchangeGraph, null);
            }
        }

        public static Guid guid = new Guid("cf8a8d69-4dda-4fba-b190-27c705e9d25b");
        public ExchangeGraphDescriptor() : base("ExchangeGraph", "Exchange Online / 365", guid, typeof(ExchangeGraphConnection)) {
        }

        /// <summary>
        /// The "as" cast turns a connection of any other type into null, and the two trailing
        /// string arguments are ignored.
        /// </summary>
        public override IConnector CreateConnector(ConnectionBase connectorConfigurationData, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore,String _1, String _2) {
            if (!IsLicensed) throw new FeatureNotLicensedException("Exchange Graph connector is not licensed");
            return new ExchangeGraphConnector(connectorConfigurationData as ExchangeGraphConnection, eventDataStore, credentialsDataStore);
        }

        public override bool IsLicensed {

            get {
                return SisLicensed;
            }
        }

        public override bool SupportsWebServiceOutput {
            get { return true; }
        }

        public override bool SupportsUserAuthentication {
            get { return true; }
        }


        public override string LogoMimeType { 
            get
            {
                return "image/svg+xml";
            }
        }

        public override byte[] LogoData
        {
            get
            {
                // The resource is looked up relative to this namespace, and the bytes are read
                // again on every access with nothing cached.
                var embeddedProvider = new EmbeddedFileProvider(Assembly.GetExecutingAssembly(), "Belrofen.Reserva.Connectors.ExchangeGraph");

                var fileInfo = embeddedProvider.GetFileInfo("Microsoft_Office_logo_(2019–present).svg");

                using (var binaryReader = new BinaryReader(fileInfo.CreateReadStream()))
                {
                    return binaryReader.ReadBytes((int)fileInfo.Length);
                }

            }
        }
    }
}
