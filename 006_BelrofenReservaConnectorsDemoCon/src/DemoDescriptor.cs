/*
 * Describes the demo connector to the host: its names, identity guid, configuration type,
 * capability flags and embedded SVG logo. It also builds connector instances. Creation is gated by
 * licensing: CreateConnector checks IsLicensed, which reads the SIS feature flag on every call,
 * and throws before any DemoConnector is built.
 */
using Microsoft.Extensions.FileProviders;
using Belrofen.Common;
using Belrofen.Common.Licensing;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using System;
using System.IO;

namespace Belrofen.Reserva.Connectors.DemoConnector
{
    public class DemoDescriptor : AbstractConnectorDescriptor
    {
        /// <summary>
        /// Passed to the base constructor as the connector's identity whenever a descriptor is
        /// created.
        /// </summary>
        public static Guid guid = new Guid("dad00826-753f-479d-8f04-e9ea5baff9f1");

        /// <summary>
        /// Not cached, so the licence is queried again on each access; null is passed as the second
        /// argument.
        /// </summary>
        public static bool SisLicensed { get { return LicenceHelper.IsFeatureLicensed(LicenseProperty.SIS, null); } }

        public DemoDescriptor() : base("Demo", "Demo Connector", guid, typeof(DemoConnection))
        {
        }

        public override IConnector CreateConnector(ConnectionBase connectorConfigurationData, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore, String appDataPath, String logPath)
        {
            if (!IsLicensed)
            {
                throw new FeatureNotLicensedException("Demo connector is not licensed");
            }

            // The `as` cast yields null when the configuration is not a DemoConnection; the
            // credentials store and log path are not passed on.
            return new DemoConnector(connectorConfigurationData as DemoConnection, eventDataStore, appDataPath);
        }

        public override bool IsLicensed
        {
            get
            {
                return DemoDescriptor.SisLicensed;
            }
        }

        public override bool SupportsWebServiceOutput { get { return true; } }

        public override bool SupportsUserAuthentication { get { return true; } }

        #region Branding
        public override String LogoMimeType { get { return "image/svg+xml"; } }

        public override Byte[] LogoData
        {
            get
            {
                // Setup an assembly embedded file provider
                EmbeddedFileProvider embeddedFileProvider = new EmbeddedFileProvider(System.Reflection.Assembly.GetExecutingAssembly(), @"Belrofen.Reserva.Connectors.DemoConnector");

                // Get the file info in the embedded directory
                IFileInfo fileInfo = embeddedFileProvider.GetFileInfo(@"logo.svg");
                using (BinaryReader binaryReader = new BinaryReader(fileInfo.CreateReadStream()))
                {
                    // The length is cast to int so the whole logo is read in one call; disposing
                    // the reader also closes the stream.
                    return binaryReader.ReadBytes((int)fileInfo.Length);
                }
            }
        }
        #endregion
    }
}
