using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Helper;
using Seltefen.Base.Controllers;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.API;

namespace Seltefen.Web.Controllers.API
{
    // the route is api/Cmd and accepts Post requests
    [Route("api/[controller]")]
    public class CmdController : BaseController
    {
        /// <summary>
        /// This is the same service instance that is handed to the base controller.
        /// </summary>
        ISeltefenService _service;

        public CmdController(ISeltefenService service) : base(service)
        {
            _service = service;
        }


        // Incoming comamnds from external plugins or Widgets should be processed by this function.
        [HttpPost]
        public string Post([FromBody]Seltefen.Base.Models.API.CommandItem cmd)
        {
            // The command is forwarded to every plugin. Nothing here checks it, so a missing body
            // reaches the plugins as null.
            _service.BroadcastToPlugins(cmd);
            // The reply uses the local server time, so callers should treat it as display text
            // only.
            return "processed " + DateTime.UtcNow.ToLocalDT().ToString();
        }
    }
}
