using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Controllers;
using Seltefen.Base.Interfaces;

namespace Seltefen.Web.Controllers.API
{
    // api/WebApi?ID=...&Value=... starts the web API triggers (OpTriggerWebAPI) with that ID.
    [Route("api/[controller]")]
    public class WebApiController : BaseController
    {
        public WebApiController(ISeltefenService service) : base(service)
        {
        }

        // Answers the engine's text: empty when accepted, otherwise what is missing.
        [AcceptVerbs("GET", "POST")]
        public string Index(string ID, string Value)
        {
            return service.LogicsService.OnWebApiEvent(ID, Value);
        }
    }
}
