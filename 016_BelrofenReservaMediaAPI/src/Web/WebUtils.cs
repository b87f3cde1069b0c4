using System.Linq;
using Microsoft.AspNetCore.Http;

namespace Belrofen.Common.Web
{
    /// <summary>
    /// Request helpers of the media API's middleware and authentication handler.
    /// </summary>
    public static class WebUtils
    {
        /// <summary>
        /// First value of a request header, or null when the header is absent.
        /// </summary>
        public static string GetFirstHeaderValue(HttpRequest request, string name)
        {
            return request.Headers.TryGetValue(name, out var values) ? values.FirstOrDefault() : null;
        }
    }
}
