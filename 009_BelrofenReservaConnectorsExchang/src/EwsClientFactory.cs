using System;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using Belrofen.Common.Credentials;

namespace Belrofen.Reserva.Connectors.ExchangeEws.Ews
{
    /// <summary>
    /// Builds the EWS service objects of a connection: the service account's, or one acting as an
    /// impersonated mailbox.
    /// </summary>
    internal class EwsClientFactory
    {
        private readonly Uri _url;
        private readonly UserCredentials _credentials;

        public EwsClientFactory(string url, UserCredentials credentials)
        {
            _url = new Uri(url);
            _credentials = credentials;
        }

        public Task<ExchangeService> GetClient(string impersonatedMailbox)
        {
            // The service reads and writes times in UTC, which Events compares with UTC bounds.
            var service = new ExchangeService(TimeZoneInfo.Utc)
            {
                Url = _url,
                Credentials = new WebCredentials(_credentials.Username, _credentials.Password)
            };

            if (!string.IsNullOrEmpty(impersonatedMailbox))
            {
                service.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, impersonatedMailbox);
            }

            return Task.FromResult(service);
        }
    }
}
