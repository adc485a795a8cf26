/*
 * An MVC exception filter that turns three exception types into status codes and sends the
 * exception message as the body. Any other exception is left for later handlers.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Oblatix.ManicTime.Server.Setup;

/// <summary>
/// A failed authorization gives 403, a missing item 404 and a refused operation 400.
/// </summary>
public class ExceptionStatusFilter : IExceptionFilter
{
    public void OnException(ExceptionContext context)
    {
        int? statusCode = context.Exception switch
        {
            UnauthorizedAccessException => 403,
            NotFoundException => 404,
            OperationValidationException => 400,
            _ => null,
        };
        if (statusCode != null)
        {
            context.Result = new ObjectResult(context.Exception.Message) { StatusCode = statusCode };
            // Marking the exception handled stops it from going any further.
            context.ExceptionHandled = true;
        }
    }
}
