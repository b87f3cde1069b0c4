/*
 * Declares the contract for reading and changing connections and their connector descriptors.
 * Connections are passed in for create, update, test and export as loosely typed string-to-object
 * dictionaries, while id lookups return typed objects. The resource, write, test and export calls
 * are asynchronous and take cancellation tokens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.WebAPI.DTOs;
using System.Threading;

namespace Belrofen.Reserva.WebAPI.Services
{
    public interface IConnectionDataService
    {
        /// <summary>
        /// Descriptors can be looked up either by Guid or by a string id through the overload
        /// below.
        /// </summary>
        ConnectorDescriptor GetDescriptor(Guid id);

        ConnectorDescriptor GetDescriptor(string id);

        IEnumerable<ConnectorDTO> GetDescriptors(bool includeUnlicensed = false);

        IEnumerable<Dictionary<string, object>> GetConnections(Guid? connectionTypeGuid = null);

        Dictionary<string, object> GetConnection(string id);

        ConnectionBase GetConnectionBaseData(string id);

        Task<ConnectionResourcesDTO> GetResources(string id, CancellationToken token);

        ConnectionSyncState GetSyncState(string connectionId);

        Task<string> CreateConnection(Dictionary<string, object> connectionData, CancellationToken cancellationToken = default);

        Task UpdateConnection(Dictionary<string, object> connectionData, CancellationToken cancellationToken = default);

        Task DeleteConnection(string id, CancellationToken cancellationToken = default);

        Task<ConnectionTestResult> Test(Dictionary<string, object> connectionData, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike the overload above, which takes connection data as a dictionary, this one
        /// receives only a connection id.
        /// </summary>
        Task<ConnectionTestResult> Test(string connectionId, CancellationToken cancellationToken = default);

        Task Export(Stream stream, Dictionary<string, object> connection, CancellationToken token);
    }
}
