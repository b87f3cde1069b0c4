/*
 * Discovers connector descriptors by loading matching DLLs from a folder and keeps them keyed by
 * Guid. It then builds initialised connectors from stored connection settings. LoadDescriptors
 * must run before any lookup or CreateConnector, because the dictionary starts empty and nothing
 * else fills it. For an unknown id, GetDescriptor returns null and IsConnectorLicensed returns
 * false, while CreateConnector throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Belrofen.Common;
using Belrofen.Common.Connections;
using Belrofen.Model;
using Serilog;

namespace Belrofen.Reserva.Common
{
    public class ConnectorFactory : IConnectorFactory
    {
        // ReSharper disable once InconsistentNaming
        private readonly Dictionary<Guid, ConnectorDescriptor> _descriptors = new Dictionary<Guid, ConnectorDescriptor>();
	    /// <summary>
	    /// A null or empty path falls back to the application base directory. Dictionary.Add throws
	    /// on a repeated Guid, so a second call, or two descriptors that share a Guid, stops
	    /// loading with an ArgumentException.
	    /// </summary>
	    public void LoadDescriptors(string connectorPath = null)
        {
            if (string.IsNullOrEmpty(connectorPath))
            {
                connectorPath = AppDomain.CurrentDomain.BaseDirectory;
            }
            Log.Information("Loading connectors from path: {Path}", connectorPath);

            var assemblies = GetSolutionAssemblies(connectorPath);

            // A type is kept only if it implements both AutoDiscoverThisConnector and
            // ConnectorDescriptor and is concrete.
            var connectorTypes = assemblies
                .SelectMany(x => x.GetTypes())
                .Where(x => typeof(AutoDiscoverThisConnector).IsAssignableFrom(x))
                .Where(x => typeof(ConnectorDescriptor).IsAssignableFrom(x))
                .Where(x => !x.IsInterface && !x.IsAbstract)
                .ToList();

            foreach (var type in connectorTypes)
            {
                // The `!` only silences the compiler. A discovered type with no public
                // parameterless constructor makes Invoke run on null and throw a
                // NullReferenceException.
                var descriptor = type.GetConstructor(new Type[0])!.Invoke(new object[0]) as ConnectorDescriptor;
                if (descriptor != null)
                {
                    Log.Information("Adding connector - {Name}", descriptor.Name);
                    _descriptors.Add(descriptor.Guid, descriptor);

                    // Unlicensed descriptors are still registered; they only log a warning, and
                    // IsConnectorLicensed later reports false for them.
                    if (!descriptor.IsLicensed)
                    {
                        Log.Warning("Connector loaded but not licensed - {Name}", descriptor.Name);
                    }
                }
            }
        }

        private static Assembly[] GetSolutionAssemblies(string connectorPath)
        {
            // Searches every subfolder and keeps a DLL when its name without extension ends,
            // case-sensitively, in "Connector" or "Test" and its full path does not contain
            // "netstandard". For example, "plugins/net6.0/ExchangeConnector.dll" loads, while
            // "plugins/netstandard2.0/ExchangeConnector.dll" and "plugins/Helpers.dll" are
            // skipped.
            var assemblies = Directory.GetFiles(connectorPath, "*.dll", SearchOption.AllDirectories)
                .Select(filePath => new {filePath, filename = Path.GetFileNameWithoutExtension(filePath)})
                .Where(f =>
                    (f.filename.EndsWith("Connector") || f.filename.EndsWith("Test")) &&
                    f.filePath.Contains("netstandard") == false)
                .Select(f => f.filePath)
                .Select(f => Assembly.LoadFrom(f)).ToArray();
            return assemblies;
        }

        public IEnumerable<ConnectorDescriptor> GetAllDescriptors()
        {
            // Returns the dictionary's live value collection rather than a snapshot.
            return _descriptors.Values;
        }

        /// <summary>
        /// Gets connector descriptor, with standard meta-data, plus details of configuration fields
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ConnectorDescriptor GetDescriptor(Guid id)
        {
            if(_descriptors.TryGetValue(id, out var descriptor))
            {
                return descriptor;
            }
            return null;
        }

        public bool IsConnectorLicensed(Guid id)
        {
            var descriptor = GetDescriptor(id);

            // Returns false instead of throwing when the id is unknown.
            return descriptor != null && descriptor.IsLicensed;
        }

        public async Task<IConnector> CreateConnector(ConnectionBase connection, IEventDataStore eventDataStore, ICredentialsDataStore credentialsDataStore, string appDataPath, string logPath, CancellationToken token)
        {
            // Dispatches on the connection's ConnectionTypeGuid. A descriptor may return null, and
            // that null is passed back to the caller without being initialised.
            if (_descriptors.ContainsKey(connection.ConnectionTypeGuid))
            {
                var connector = _descriptors[connection.ConnectionTypeGuid].
                    CreateConnector(
                        connection, 
                        eventDataStore,
                        credentialsDataStore,
                        appDataPath, 
                        logPath);
                
                if (connector != null)
                {
                    await connector.Initialise(token);
                }

                return connector;
            }
            throw new ArgumentException("Invalid connection type");
        }
    }
}
