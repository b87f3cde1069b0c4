/*
 * A minimal connector plug-in loaded by the connector factory test. It has one descriptor with a
 * fixed GUID and an unlicensed flag, and uses SampleConnection, whose Url property carries a field
 * description, as its configuration type.
 */
using System;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model;

namespace ReservaCommon.Tests.SampleConnector
{
    public class SampleConnection : ReservaConnectionBase
    {
        [FieldDescription("Address of the calendar")]
        public string Url { get; set; }
    }

    public class SampleDescriptor : AbstractConnectorDescriptor
    {
        /// <summary>
        /// A static readonly GUID, so the base constructor and any caller share one value.
        /// </summary>
        public static readonly Guid SampleGuid = new Guid("6d1f2c4e-8a0b-4f3e-9c57-1b2d3e4f5a60");

        public SampleDescriptor() : base("Sample", "Sample connector", SampleGuid, typeof(SampleConnection))
        {
        }

        /// <summary>
        /// Always false, so the factory reports this connector as unlicensed.
        /// </summary>
        public override bool IsLicensed => false;

        public override IConnector CreateConnector(ConnectionBase connectorConfigurationData, IEventDataStore eventDataStore,
            ICredentialsDataStore credentialsDataStore, string appDataPath, string logPath)
        {
            // No connector is ever created; the plug-in only serves descriptor loading.
            return null;
        }
    }
}
