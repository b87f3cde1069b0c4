using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;

namespace Belrofen.Common
{
    public static class NetUtils
    {
        /// <summary>
        /// MAC addresses ("AA-BB-CC-DD-EE-FF") of the network interfaces that are up and not
        /// loopback or tunnel, in a stable order (by address).
        /// </summary>
        public static IList<string> GetAllAvailableMacAddresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                            && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                            && n.OperationalStatus == OperationalStatus.Up)
                .Select(n => n.GetPhysicalAddress().GetAddressBytes())
                .Where(b => b.Length == 6 && b.Any(x => x != 0))
                .Select(b => string.Join("-", b.Select(x => x.ToString("X2"))))
                .Distinct()
                .OrderBy(m => m, StringComparer.Ordinal)
                .ToList();
        }

        public static bool IsValidHttpUrl(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// The system proxy for the url, or null when there is none or the url bypasses it.
        /// </summary>
        public static Uri GetDefaultProxy(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return null;
            }

            var proxy = WebRequest.DefaultWebProxy ?? HttpClientDefaultProxy();
            if (proxy == null || proxy.IsBypassed(uri))
            {
                return null;
            }

            var proxyUri = proxy.GetProxy(uri);
            return proxyUri == null || proxyUri == uri ? null : proxyUri;
        }

        private static IWebProxy HttpClientDefaultProxy() => System.Net.Http.HttpClient.DefaultProxy;

        /// <summary>
        /// The e-mail address, or null when empty or not a valid address.
        /// </summary>
        public static MailAddress GetEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return null;
            }

            return MailAddress.TryCreate(email.Trim(), out var address) ? address : null;
        }
    }
}
