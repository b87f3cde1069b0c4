/*
 * Describes the Exchange Server (EWS) connector to the program: the base constructor receives its
 * key, display name, fixed guid and connection type. CreateConnector builds an
 * ExchangeEwsConnector once the licence feature check passes, and the overrides report web service
 * output, user authentication and an SVG logo taken from the assembly's embedded resources.
 */
using Microsoft.Extensions.FileProviders;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using System;
using System.IO;
using System.Reflection;

namespace Belrofen.Reserva.Connectors.ExchangeEws
{
    public class ExchangeEwsDescriptor : AbstractConnectorDescriptor
    {
        /// <summary>
        /// Static, so the licence can be checked without a descriptor instance; IsLicensed returns
        /// this same value.
        /// </summary>
        public static bool SisLicensed => LicenceHelper.IsFeatureLicensed(LicenseProperty.ExchangeConnector, null);

        public static Guid guid = new Guid("32bbaecb-3e9b-4eca-8e8c-726c99ee629b");

        public ExchangeEwsDescriptor() : base("ExchangeEws", "Exchange Server (EWS)", guid, typeof(ExchangeEwsConnection))
        {
        }

        public override IConnector CreateConnector(ConnectionBase connectorConfigurationData, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore, String _1, String _2)
        {
            // Licence is checked before any connector is built, so unlicensed use throws instead.
            if (!IsLicensed)
            {
                throw new FeatureNotLicensedException("Exchange EWS connector is not licensed");
            }
            // A configuration of another type arrives as null, which the connector rejects.
            return new ExchangeEwsConnector(connectorConfigurationData as ExchangeEwsConnection, eventDataStore, credentialsDataStore);
        }

        public override bool IsLicensed => SisLicensed;

        public override bool SupportsWebServiceOutput => true;

        public override bool SupportsUserAuthentication => true;

        public override string LogoMimeType => "image/svg+xml";

        public override byte[] LogoData
        {
            get
            {
                // The base namespace must match the resource's embedded name prefix, or the file
                // is not found.
                var embeddedProvider = new EmbeddedFileProvider(Assembly.GetExecutingAssembly(), "Belrofen.Reserva.Connectors.ExchangeEws");
                var fileInfo = embeddedProvider.GetFileInfo("logo.svg");

                using (var binaryReader = new BinaryReader(fileInfo.CreateReadStream()))
                {
                    // Each get reads the whole embedded file again and returns a new array.
                    return binaryReader.ReadBytes((int)fileInfo.Length);
                }
            }
        }
    }
}
