/*
 * Describes a connector through fixed identity metadata and a configuration type, and builds a
 * default configuration by reflection on that type. It implements AutoDiscoverThisConnector, so
 * the factory's folder scan picks up its concrete subclasses when they have a public parameterless
 * constructor. Subclasses supply the licence check and the connector instance. The feature flags
 * default to false and the logo to null unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Belrofen.Common;
using Belrofen.Common.Connections;
using Belrofen.Model;

namespace Belrofen.Reserva.Common
{
    public abstract class AbstractConnectorDescriptor : ConnectorDescriptor, AutoDiscoverThisConnector
    {
        protected AbstractConnectorDescriptor(
            string name,
            string displayName,
            Guid guid,
            Type dataType)
        {
            Name = name;
            DisplayName = displayName;
            Guid = guid;
            DataType = dataType;
        }

        public string Name { get; }
        public string DisplayName { get; }
        public Guid Guid { get; }
        public Type DataType { get; }

        public virtual ConnectionBase GetDefaultConfiguration()
        {
            // Looks only for a public parameterless constructor of DataType, and throws below if
            // there is none. If the built object is not a ConnectionBase, the `as` cast returns
            // null instead of throwing.
            var ctor = DataType.GetConstructor(new Type[0]);
            if (ctor != null)
            {
                return ctor.Invoke(new object[] { }) as ConnectionBase;       
            }
            throw new ApplicationException("Could not find constructor for _dataType");
        }

        /// <summary>
        /// The fields are extracted from DataType again on every read, with no caching here.
        /// </summary>
        public virtual IEnumerable<ConnectionFieldData> ConfigurationFields => ConnectionFieldData.Extract(DataType);

        public virtual bool HasExternalSchema => false;
        public virtual bool SupportsWebServiceOutput => false;
        public virtual bool SupportsUserAuthentication => false;
        public virtual bool WebServiceReadOnly => false;

        public virtual string LogoMimeType => null;
        public virtual byte[] LogoData => null;
        
        public abstract bool IsLicensed { get; }

        /// <summary>
        /// The factory calls this with the stored connection and then initialises the result, but
        /// only when the result is not null.
        /// </summary>
        public abstract IConnector CreateConnector(
            ConnectionBase connectorConfigurationData,
            IEventDataStore eventDataStore,
            ICredentialsDataStore credentialsDataStore,
            string appDataPath,
            string logPath
            );
    }
}
