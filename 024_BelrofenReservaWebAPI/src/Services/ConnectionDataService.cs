using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using AutoMapper;
using Newtonsoft.Json.Linq;
using Belrofen.Common;
using Belrofen.Connection.Data;
using Belrofen.Credentials.Data;
using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Model.RoomFacilities;
using Belrofen.Reserva.WebAPI.DTOs;
using Serilog.Context;

namespace Belrofen.Reserva.WebAPI.Services
{
    public class ConnectionDataService : IConnectionDataService
    {
        private readonly IConnectionDataStore _connectionData;
        private readonly ICredentialsDataStore _credentialsStore;
        private readonly IMapper _mapper;
        private readonly IConnectorFactory _connectorFactory;
        private readonly string _appDataPath;
        private readonly string _logPath;
        private readonly IUpdateService _updates;

        public ConnectionDataService(
            IConnectionDataStore connectionDataStore,
            ICredentialsDataStore credentialsDataStore,
            IMapper mapper,
            IConfiguration config,
            IConnectorFactory connectorFactory,
            IUpdateService updates)
        {
            _connectionData = connectionDataStore;
            _credentialsStore = credentialsDataStore;
            _connectorFactory = connectorFactory;
            _mapper = mapper;
            _updates = updates;
            _appDataPath = config?["appDataPath"] ?? "";
            _logPath = config?["logPath"] ?? "";
        }

        /// <summary>
        /// Get connection configurations, mapped to DTOs.
        /// </summary>
        /// <param name="connectionTypeGuid"></param>
        /// <returns></returns>
        public IEnumerable<Dictionary<string, object>> GetConnections(Guid? connectionTypeGuid = null)
        {
            // Connections are stored with credential references 
            // we need to build the raw data with credential data.
            var connections = _mapper.Map<IEnumerable<Dictionary<string, object>>>(_connectionData.GetConnections(connectionTypeGuid));
            foreach (var connection in connections)
            {
                LoadCredentials(connection);
            }

            return connections;
        }

        /// <summary>
        /// Get the connection by Id, mapped to a DTO.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Dictionary<string, object> GetConnection(string id)
        {
            var connection = _connectionData.GetConnection(id);
            if (connection == null)
            {
                return null;
            }
            var connectionData = _mapper.Map<Dictionary<string, object>>(connection);

            LoadCredentials(connectionData);

            return connectionData;
        }

        /// <summary>
        /// Retrieve the configuration data from the connection store and return the concrete type to the caller.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ConnectionBase GetConnectionBaseData(string id)
        {
            return _connectionData.GetConnection(id);
        }

        /// <summary>
        /// Use the requested connector object to retrieve the resource list and return it as connection resources DTO.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<ConnectionResourcesDTO> GetResources(string id, CancellationToken token)
        {
            // An unknown Id, a missing connector or a null resource list all end in a null result;
            // only a disabled connection throws.
            if (_connectionData.GetConnection(id) is { } cb)
            {
                if (!cb.Enabled)
                {
                    throw new ConnectionNotEnabledException("Connection not enabled - " + cb.Name);
                }
                if (await _connectorFactory.CreateConnector(cb, null, _credentialsStore, _appDataPath, _logPath, token) is { } conn)
                {
                    // The connection Id and name are pushed into the log context, so log lines
                    // written while fetching carry them.
                    using (LogContext.PushProperty("Reserva-ConnectionId", conn.ConnectionId))
                    using (LogContext.PushProperty("Reserva-ConnectionName", conn.ConnectionName))
                    {
                        if (await conn.GetResources(token) is { } resources)
                        {
                            return new ConnectionResourcesDTO()
                            {
                                Rooms = _mapper.Map<IEnumerable<ConnectionResourceDTO>>(resources.OfType<Room>()),
                                Groups = _mapper.Map<IEnumerable<ConnectionResourceDTO>>(resources.OfType<Group>())
                            };
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get connector descriptors as a DTOs.
        /// 
        /// The list will exclude none licensed connectors and will include the number of active connections.
        /// </summary>
        /// <param name="includeUnlicensed"></param>
        /// <returns></returns>
        public IEnumerable<ConnectorDTO> GetDescriptors(bool includeUnlicensed = false)
        {
            // Make sure not to preload the descriptor data store, so that users cannot see the datatype and details for unlicensed connections
            var descriptors = _connectorFactory.GetAllDescriptors();
            // Unlicensed descriptors are removed before counting, so connections of those types
            // are not counted and not returned.
            if (!includeUnlicensed)
            {
                descriptors = descriptors.Where(d => d.IsLicensed);
            }

            var result = _mapper.Map<IEnumerable<ConnectorDTO>>(descriptors).ToList();
            // ToDictionary throws if two descriptors share an Id.
            var byType = result.ToDictionary(d => d.Id);

            // Now go through all connections to see which ones are configured and enabled
            // We only count the active connections at the parent level since we are trying to limit the number of connections, 
            // which is actually a number of connected objects/DeviceDAVs
            foreach (var connection in _connectionData.GetConnections())
            {
                // Only enabled connections whose type is in the returned list increase the count;
                // all other connections are ignored.
                if (connection.Enabled &&
                    byType.TryGetValue(connection.ConnectionTypeGuid, out var item))
                {
                    item.NumberOfActiveConnections++;
                }
            }

            return byType.Values;
        }

        /// <summary>
        /// Get the connector descriptor for the connector backend.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ConnectorDescriptor GetDescriptor(string id)
        {
            if (Guid.TryParse(id, out var id2))
            {
                return GetDescriptor(id2);
            }
            return null;
        }

        /// <summary>
        /// Get a connector descriptor by the Guid identifier.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ConnectorDescriptor GetDescriptor(Guid id)
        {
            return _connectorFactory.GetDescriptor(id);
        }

        /// <summary>
        /// Add a new connection to the connection store from the raw connection data.
        /// </summary>
        /// <param name="connectionData"></param>
        /// <param name="cancellationToken"></param>
        /// <exception cref="ConnectionNotFoundException"></exception>
        /// <returns></returns>
        public async Task<string> CreateConnection(Dictionary<string, object> connectionData, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (connectionData.TryGetValue("ConnectionTypeGuid", out var connectionTypeGuid) &&
                Guid.TryParse(connectionTypeGuid.ToString(), out var connectionTypeGuidValue) &&
                GetDescriptor(connectionTypeGuidValue) is { } connectorDefinition)
            {
                // The descriptor's data type needs a public parameterless constructor; otherwise
                // the type is reported as not found.
                if (connectorDefinition.DataType?.GetConstructor(Type.EmptyTypes)?.Invoke(Array.Empty<object>()) is ConnectionBase newConnection)
                {
                    // Credentials are stored before validation, so a connection that fails
                    // validation can still leave credentials entries behind.
                    var connection = SaveCredentials(connectionData, newConnection);
                    ValidateConnection(connection);
                    // The update notification is sent only after the store accepts the connection,
                    // so listeners always see a saved Id.
                    var newid = _connectionData.AddConnection(connection);
                    await _updates.CreatedConnection(newid, cancellationToken);
                    return newid;
                }
            }

            throw new ConnectionNotFoundException("Connection type not found");
        }

        /// <summary>
        /// Merge existing connection with the connection, using the connection Id.
        /// </summary>
        /// <param name="connectionData"></param>
        /// <param name="cancellationToken"></param>
        /// <exception cref="ConnectionNotFoundException"></exception>
        /// <returns></returns>
        public async Task UpdateConnection(Dictionary<string, object> connectionData, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (!connectionData.ContainsKey("Id"))
            {
                throw new ConnectionNotFoundException("Connection Id not present");
            }

            var originalConnection = _connectionData.GetConnection(connectionData["Id"]?.ToString());

            if (originalConnection == null)
            {
                throw new ConnectionNotFoundException("Connection not found");
            }
            // The credentials reference comes from the stored connection, so the existing
            // credentials entry is merged instead of a new one being added.
            var connection = SaveCredentials(connectionData, originalConnection);
            ValidateConnection(connection);

            _connectionData.UpdateConnection(connection);
            await _updates.UpdateConnection(connection.Id, cancellationToken);
        }

        /// <summary>
        /// Delete the connection configuration.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task DeleteConnection(string id, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            _connectionData.DeleteConnection(id);
            await _updates.DeletedConnection(id, cancellationToken);
        }

        /// <summary>
        /// Test the configuration before saving using the supplied connector data.
        /// </summary>
        /// <param name="connectionData"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<ConnectionTestResult> Test(Dictionary<string, object> connectionData, CancellationToken cancellationToken = default)
        {
            // First determine a connection that we can map the data to.
            ConnectionBase originalConnection = null;
            if (connectionData.ContainsKey("Id"))
            {
                originalConnection = _connectionData.GetConnection(connectionData["Id"]?.ToString());
            }

            // An unknown Id falls back to a blank instance of the connector's data type, so an
            // unsaved configuration can still be tested.
            if (originalConnection == null &&
                connectionData.TryGetValue("ConnectionTypeGuid", out var connectionTypeGuid) &&
                Guid.TryParse(connectionTypeGuid.ToString(), out var connectionTypeGuidValue))
            {
                var connectorDefinition = GetDescriptor(connectionTypeGuidValue);
                originalConnection = connectorDefinition?.DataType?.GetConstructor(Type.EmptyTypes)?.Invoke(Array.Empty<object>()) as ConnectionBase;
            }

            // An in-memory store keeps the credentials used for testing out of the persistent
            // credentials store.
            var credentialsData = new CredentialsData(DataStoreType.InMemory, null, false);

            // Then merge the data
            var connection = MergeTestCredentials(connectionData, originalConnection, credentialsData);
            ValidateConnection(connection);

            if (await _connectorFactory.CreateConnector(connection, null, credentialsData, _appDataPath, _logPath, cancellationToken) is { } connector)
            {
                using (LogContext.PushProperty("Reserva-ConnectionId", connector.ConnectionId))
                using (LogContext.PushProperty("Reserva-ConnectionName", connector.ConnectionName))
                {
                    return await connector.Test(cancellationToken);
                }
            }

            return null;
        }

        /// <summary>
        /// Test an existing connection configuration, using the connection Id to retrieve the configuration.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<ConnectionTestResult> Test(string connectionId, CancellationToken cancellationToken = default)
        {
            // First determine a connection that we can map the data to.
            var connection = _connectionData.GetConnection(connectionId);
            if (connection == null)
            {
                return null;
            }

            if (await _connectorFactory.CreateConnector(connection, null, _credentialsStore, _appDataPath, _logPath, cancellationToken) is { } connector)
            {
                using (LogContext.PushProperty("Reserva-ConnectionId", connector.ConnectionId))
                using (LogContext.PushProperty("Reserva-ConnectionName", connector.ConnectionName))
                {
                    return await connector.Test(cancellationToken);
                }
            }

            return null;
        }

        /// <summary>
        /// Load credential credentialsRef references into the supplied object.
        /// </summary>
        /// <param name="connectionData"></param>
        public void LoadCredentials(Dictionary<string, object> connectionData)
        {
            // The keys are copied first because the dictionary is changed while iterating;
            // enumerating Keys directly would throw.
            var keys = connectionData.Keys.ToList();
            foreach (var key in keys)
            {
                var value = connectionData[key];
                if (value is CredentialsRefBase credentialsRef)
                {
                    // Retrieve and map to the sanitized credentials DTO
                    var credentials = _credentialsStore.GetCredentials(credentialsRef) ?? credentialsRef.CreateDefault();
                    // The credentials are mapped to CredentialsDTO, which the summary calls the
                    // sanitized form, rather than being returned as the stored credentials object.
                    connectionData[key] = _mapper.Map(credentials, credentials.GetType(), typeof(CredentialsDTO));
                }
            }
        }

        /// <summary>
        /// Save and merge credentials, replacing the json/dictionary representation with the CredentialsRef object used in DataStore encryption.
        /// </summary>
        /// <param name="connectionData"></param>
        /// <param name="originalConnection"></param>
        /// <param name="merge">Merge the credentials.</param>
        /// <param name="store">Store the credentials</param>
        /// <returns></returns>
        private static ConnectionBase SaveAndMergeCredentials(Dictionary<string, object> connectionData, ConnectionBase originalConnection, Func<BaseCredentials, string, string> merge, Func<BaseCredentials, string> store)
        {
            // originalConnection must not be null; its runtime type decides which properties count
            // as credentials and which type the data is mapped to.
            var connectionType = originalConnection.GetType();

            var keys = connectionData.Keys.ToList();
            foreach (var key in keys)
            {
                Dictionary<string, object> credentialsJson = null;
                if (connectionData[key] is JObject obj)
                {
                    // A JObject is converted to a case-insensitive dictionary so that it is
                    // handled the same way as a plain dictionary value.
                    credentialsJson = obj.ToObject<CaseInsensitiveDictionary>();
                }
                else if (connectionData[key] is Dictionary<string, object> dict)
                {
                    credentialsJson = dict;
                }
                // Property names are matched case-insensitively, so a JSON key "password" fills a
                // property named "Password"; keys with no matching property are left untouched.
                var originalProperty = connectionType.GetProperties().FirstOrDefault(p => p.Name.Equals(key, StringComparison.OrdinalIgnoreCase));
                var credentialsType = originalProperty?.PropertyType;
                // Only properties declared as CredentialsRef<T> with exactly one type argument are
                // rewritten; any other dictionary or JObject value passes through to the mapper
                // unchanged.
                if (credentialsJson != null && credentialsType != null &&
                    credentialsType.IsGenericType &&
                    typeof(CredentialsRef<>).IsAssignableFrom(credentialsType.GetGenericTypeDefinition()) &&
                    credentialsType.GenericTypeArguments.Length == 1)
                {
                    var credentialsPropertyType = credentialsType.GenericTypeArguments[0];

                    // A fresh credentials instance is built from the submitted values only, so
                    // fields the client omitted stay at their defaults unless the merge callback
                    // fills them in.
                    if (Activator.CreateInstance(credentialsPropertyType) is { } cred)
                    {
                        foreach (var prop in credentialsJson)
                        {
                            var credPropInfo = credentialsPropertyType.GetProperties().FirstOrDefault(p => p.Name.Equals(prop.Key, StringComparison.OrdinalIgnoreCase));
                            if (credPropInfo != null)
                            {
                                credPropInfo.SetValue(cred, prop.Value);
                            }
                        }

                        if (cred is BaseCredentials credential)
                        {
                            var credentialsRef = originalProperty.GetValue(originalConnection) as CredentialsRefBase;
                            var newCredsRef = credentialsType.GetConstructor(Type.EmptyTypes).Invoke(null) as CredentialsRefBase;

                            // An existing reference Id means the connection already holds stored
                            // credentials, so the submitted ones are merged into that entry and no
                            // second entry is added.
                            if (credentialsRef?.Id != null)
                            {
                                // Merge with existing credentials
                                newCredsRef.Id = merge(credential, credentialsRef.Id);
                            }
                            else
                            {
                                // New credentials
                                newCredsRef.Id = store(credential);
                            }

                            // The raw credentials object in the dictionary is replaced by the
                            // reference, so the mapped connection carries only the reference Id
                            // and not the secret values.
                            connectionData[key] = newCredsRef;
                        }
                    }
                }
            }

            // Add support for nested objects (e.g. derived connection objects (such as BelroFen Connection))
            var mapper = new MapperConfiguration(cfg => { }).CreateMapper();

            // The result is a new instance of the original's type built from connectionData alone;
            // properties absent from the dictionary are not copied from originalConnection.
            var connection = mapper.Map(connectionData, typeof(Dictionary<string, object>), connectionType) as ConnectionBase;

            return connection;
        }

        public ConnectionBase SaveCredentials(Dictionary<string, object> connectionData, ConnectionBase originalConnection)
        {
            return SaveAndMergeCredentials(connectionData, originalConnection,
                (credentials, id) => _credentialsStore.MergeCredentials(id, credentials),
                (credentials) => _credentialsStore.AddCredentials(credentials));
        }

        /// <summary>
        /// Include new credentials, copied from the config, in the tested connection object.
        /// </summary>
        /// <param name="connectionData"></param>
        /// <param name="originalConnection"></param>
        /// <param name="destStore"></param>
        /// <returns></returns>
        public ConnectionBase MergeTestCredentials(Dictionary<string, object> connectionData, ConnectionBase originalConnection, ICredentialsDataStore destStore)
        {
            return SaveAndMergeCredentials(connectionData, originalConnection,
                (credentials, id) =>
                {
                    // retrieve origin credentials to include.
                    var originalCredentials = _credentialsStore.GetCredentials(id);
                    credentials.MergeSecrets(originalCredentials);

                    // Then save it to a memory store.
                    return destStore.AddCredentials(credentials);
                },
                (credentials) => destStore.AddCredentials(credentials));
        }

        public ConnectionSyncState GetSyncState(string connectionId)
        {
            return _connectionData.GetSyncState(connectionId);
        }

        /// <summary>
        /// This is the configuration sanity check
        /// </summary>
        /// <param name="connectionData"></param>
        private static void ValidateConnection(ConnectionBase connectionData)
        {
            // validateAllProperties makes every data-annotation attribute be checked, not just
            // Required; a failure throws ValidationException.
            ValidationContext context = new ValidationContext(connectionData, serviceProvider: null, items: null);
            Validator.ValidateObject(connectionData, context, validateAllProperties: true);
        }

        /// <summary>
        /// Export a filtered version of the raw connection configuration as JSON.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="connection"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task Export(Stream stream, Dictionary<string, object> connection, CancellationToken token)
        {
            if (stream is null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // A copy is made so the caller's dictionary keeps the Enabled, IsLicensed and
            // ConnectorLoaded entries.
            connection = new(connection);
            // Filter certain properties from exporting.
            connection.Remove(nameof(ConnectionBase.Enabled));
            connection.Remove("IsLicensed");
            connection.Remove("ConnectorLoaded");

            var options = new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                DictionaryKeyPolicy = JsonNamingPolicy.CamelCase,
                WriteIndented = true,
                Converters =
                {
                    new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, allowIntegerValues: true)
                }
            };

            // The caller's stream is disposed once serialization ends.
            await using (stream)
            {
                await JsonSerializer.SerializeAsync(stream, connection, options, token).ConfigureAwait(continueOnCapturedContext: false);
            }
        }
    }
}
