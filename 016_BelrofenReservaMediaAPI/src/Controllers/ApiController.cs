/*
 * Exposes GET api/version, which returns the product's version-and-build string from shared
 * product info under the NoStore cache profile.
 */
using Microsoft.AspNetCore.Mvc;

namespace Belrofen.Reserva.MediaAPI.Controllers
{
    [Route("api")]
    [ApiController]
    public class ApiController : ControllerBase
    {

        /// <summary>
        /// Get the API version
        /// </summary>
        [HttpGet("version")]
        [ResponseCache(CacheProfileName = "NoStore")]
        [ProducesResponseType(200)]
        public ActionResult<string> GetVersion()
        {
            return Belrofen.Common.ProductInfo.VersionNumberAndBuild;
        }
    }
}
