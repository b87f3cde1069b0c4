/*
 * Builds the error response for unhandled exceptions by reading the exception recorded by ASP.NET
 * Core's exception-handling middleware and returning it as a 500 body, adding the full exception
 * text only in Development.
 */
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Belrofen.Model;
using Semver;

namespace Belrofen.Reserva.WebAPI.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [ApiController]
    public class ErrorController : ControllerBase
    {
        [Route("error")]
        public IActionResult Error()
        {
            IExceptionHandlerFeature context = HttpContext.Features.Get<IExceptionHandlerFeature>();
            IWebHostEnvironment environment = HttpContext.RequestServices.GetService<IWebHostEnvironment>();
            var error = new ErrorBody()
            {
                Code = 500,
                Message = context.Error.Message,
                ExceptionDetail = environment != null && environment.IsDevelopment() ? context.Error.ToString() : null
            };

            return StatusCode(500, error);
        }
    }
}
