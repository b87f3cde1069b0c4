using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Belrofen.Reserva.WebAPI.Services;

namespace Belrofen.Reserva.WebAPI.Controllers.Analytics
{
	/// <summary>
	/// These analytics endpoints carry no Authorize attribute. Their answers use the "NoStore"
	/// profile so that a change in availability or licensing is seen at once.
	/// </summary>
	[Route("api/analytics")]
	[ApiController]
	[ApiExplorerSettings(GroupName = "room-analytics-v1.0")]
	public class AnalyticsController : ControllerBase
	{		
		/// <summary  >
		/// Whether or not analytics service is available/enabled
		/// </summary>
		[HttpGet("available")]
		[ResponseCache(CacheProfileName = "NoStore")]
		[ProducesResponseType(200)]
		public ActionResult<bool> GetAvailable([FromServices] AnalyticsService analytics)
		{
			// This returns the service's current flag on every request, with no ETag.
			return analytics.IsAvailable;
		}

        /// <summary>
        /// Whether or not this device is licensed to use the analytics capability
        /// </summary>
        [HttpGet("isLicensed")]
        [ResponseCache(CacheProfileName = "NoStore")]
        [ProducesResponseType(200)]
        public ActionResult<bool> GetIsLicensed([FromServices] AnalyticsService analytics)
        {
            // The licence state is read on each call, so it is never held by a client cache.
            return analytics.IsLicensed;
        }
    }

	/// <summary>
	/// Search params used in analytics api
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class SearchParams
	{
		/// <summary>
		/// Comma separated list of room IDs to filter by
		/// </summary>
		public string RoomIds{ get; set; }

        /// <summary>
        /// Comma separated list of group IDs to filter by
        /// </summary>
        public string GroupIds{ get; set; }

        /// <summary>
        /// Comma separated list of tags to filter by
        /// </summary>
        public string Tags{ get; set; }
	}

	/// <summary>
	/// Search params with start and end DateTimes used in analytics api
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class SearchWithDateParams : SearchParams
	{		
		/// <summary>
		/// Start date for filter.
		/// This is defined as a string to allow using ToString(&lt;format&gt;)
		/// with the appropriate precision 
		/// </summary>
		public string StartDate{ get; set; }

        /// <summary>
        /// End date for filter.
        /// This is defined as a string to allow using ToString(&lt;format&gt;)
        /// with the appropriate precision 
        /// </summary>
        public string EndDate{ get; set; }
	}

    /// <summary>
    /// Search params with start and end DateTimes used in analytics api
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class SearchByDateParams
    {
        /// <summary>
        /// Start date for filter.
        /// This is defined as a string to allow using ToString(&lt;format&gt;)
        /// with the appropriate precision 
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// End date for filter.
        /// This is defined as a string to allow using ToString(&lt;format&gt;)
        /// with the appropriate precision 
        /// </summary>
        public string EndDate { get; set; }
    }
}
