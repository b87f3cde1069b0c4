using System.Net;
using System.Text.Json;
using Belrofen.Reserva.Common;

namespace Belrofen.Reserva.Connectors.Facilitor.FacilitorApi
{
    /// <summary>
    /// The HTTP calls of the rooms and events helpers: endpoints are relative to the API url and
    /// replies are read as FacilitorResponseModel. A failed reply throws: 401/403 as
    /// ConnectorActionUnauthorizedException, 409 as ConflictBookingException, others as
    /// HttpRequestException, each with the reply's error message.
    /// </summary>
    internal abstract class FacilitorApiBase
    {
        protected const int DefaultPageSize = 100;

        private readonly string _apiUrl;
        private readonly HttpClient _client;

        protected FacilitorApiBase(string apiUrl, HttpClient client)
        {
            _apiUrl = apiUrl.TrimEnd('/') + "/";
            _client = client;
        }

        /// <summary>
        /// Reads a list endpoint with limit and offset until total_count items are read or a page
        /// comes back empty; the server may send fewer items than the limit asked for.
        /// </summary>
        protected async Task<List<T>> GetPagedItems<T>(string relativeEndpoint, int pageSize, Func<FacilitorResponseModel, List<T>> select, CancellationToken token)
        {
            var items = new List<T>();
            var separator = relativeEndpoint.Contains('?') ? "&" : "?";
            while (true)
            {
                var page = await GetEndpoint($"{relativeEndpoint}{separator}limit={pageSize}&offset={items.Count}", token);
                var pageItems = page == null ? null : select(page);
                if (pageItems == null || pageItems.Count == 0)
                {
                    return items;
                }
                items.AddRange(pageItems);
                if (items.Count >= (page.TotalCount ?? 0))
                {
                    return items;
                }
            }
        }

        /// <summary>
        /// Gives null when the endpoint answers 404.
        /// </summary>
        protected async Task<FacilitorResponseModel> GetEndpoint(string relativeEndpoint, CancellationToken token)
        {
            using var response = await _client.GetAsync(_apiUrl + relativeEndpoint, token);
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            return await ReadResponse(response, token);
        }

        protected async Task<FacilitorResponseModel> PostEndpoint(string relativeEndpoint, HttpContent content, CancellationToken token)
        {
            using var response = await _client.PostAsync(_apiUrl + relativeEndpoint, content, token);
            return await ReadResponse(response, token);
        }

        protected async Task<FacilitorResponseModel> PutEndpoint(string relativeEndpoint, HttpContent content, CancellationToken token)
        {
            using var response = await _client.PutAsync(_apiUrl + relativeEndpoint, content, token);
            return await ReadResponse(response, token);
        }

        /// <summary>
        /// False when the endpoint answers 404.
        /// </summary>
        protected async Task<bool> DeleteEndpoint(string relativeEndpoint, CancellationToken token)
        {
            using var response = await _client.DeleteAsync(_apiUrl + relativeEndpoint, token);
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return false;
            }
            await ReadResponse(response, token);
            return true;
        }

        private static async Task<FacilitorResponseModel> ReadResponse(HttpResponseMessage response, CancellationToken token)
        {
            var body = await response.Content.ReadAsStringAsync(token);
            if (response.IsSuccessStatusCode)
            {
                return string.IsNullOrWhiteSpace(body) ? new FacilitorResponseModel() : JsonSerializer.Deserialize<FacilitorResponseModel>(body);
            }

            var message = response.ReasonPhrase;
            try
            {
                message = JsonSerializer.Deserialize<FacilitorResponseModel>(body)?.Error?.Message ?? message;
            }
            catch (JsonException)
            {
                // Not a JSON reply: the status text stands as the message.
            }
            throw response.StatusCode switch
            {
                HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden => new ConnectorActionUnauthorizedException(message),
                HttpStatusCode.Conflict => new ConflictBookingException(message),
                _ => (Exception)new HttpRequestException(message, null, response.StatusCode)
            };
        }
    }
}
