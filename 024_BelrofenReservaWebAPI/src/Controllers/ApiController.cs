/*
 * Serves two GET endpoints under the api route: the product version and a probe that reports
 * whether the caller is authenticated.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Belrofen.Reserva.WebAPI.Controllers
{
    [Route("api")]
    [ApiController]
    public class ApiController : ControllerBase
    {
        [HttpGet]
        [Route("version")]
        [ResponseCache(CacheProfileName = "NoStore")]
        [ProducesResponseType(200)]
        public ActionResult<string> GetVersion()
        {
            return Belrofen.Common.ProductInfo.VersionNumberAndBuild;
        }

        [HttpGet]
        [Route("isAuthenticated")]
        [Authorize(Policy = "api.user")]
        public ActionResult<bool> IsAuthenticated()
        {
            // The api.user policy rejects callers before this runs, so false is never returned.
            return true;
        }
    }
}
