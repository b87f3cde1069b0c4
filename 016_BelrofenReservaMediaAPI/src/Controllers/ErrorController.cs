/*
 * Serves the "error" route: it reads the exception recorded by the exception-handler feature and
 * returns that exception's message in an ErrorBody with status 500; ApiExplorerSettings hides the
 * route from API descriptions.
 */
#nullable enable
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using System.Dynamic;

namespace Belrofen.Reserva.MediaAPI.Controllers
{
    [ApiController]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class ErrorController : ControllerBase
    {
        [Route("error")]
        public IActionResult Error()
        {

            var context = HttpContext.Features.Get<IExceptionHandlerFeature>();

            var err = new ErrorBody()
            {
                Code = 500,
                Message = context.Error.Message
                
            };
            return StatusCode(500, err);
        }
    }
}
