using Seltefen.Base.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Seltefen.Base.Controllers
{
    /// <summary>
    /// Records an exception that an action throws (usage data and the service log) and answers
    /// with its message instead of an error page.
    /// </summary>
    public class GlobalSeltefenExceptionFilterAttribute : ExceptionFilterAttribute
    {
        private readonly ISeltefenService _service;
        private readonly IDiagnoseAndUsageService _diagnoseAndUsageService;

        public GlobalSeltefenExceptionFilterAttribute(ISeltefenService service, IDiagnoseAndUsageService diagnoseAndUsageService)
        {
            _service = service;
            _diagnoseAndUsageService = diagnoseAndUsageService;
        }

        public override void OnException(ExceptionContext context)
        {
            _diagnoseAndUsageService.AddException(context.Exception);
            _service.AddLog("Fehler", context.HttpContext.Request.Path, context.Exception.Message);
            context.Result = new ContentResult { StatusCode = 500, Content = "Fehler: " + context.Exception.Message };
            context.ExceptionHandled = true;
        }
    }
}
