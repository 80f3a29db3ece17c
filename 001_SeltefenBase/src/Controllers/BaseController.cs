/*
 * Holds the shared service for every controller and disposes it along with the controller. Before
 * each action it sets ViewBag.IsAuth and, for a signed-in user, copies the user ID, role, full
 * name, name and email claims into ViewBag. It also parses the role claim into RoleID for derived
 * controllers. Unhandled exceptions go to a filter taken from dependency injection.
 */
using Seltefen.Base.Interfaces;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Linq;
using System.Security.Claims;

namespace Seltefen.Base.Controllers
{
    /// <summary>
    /// ServiceFilter resolves the filter from the DI container, so
    /// GlobalSeltefenExceptionFilterAttribute must be registered there.
    /// </summary>
    [ServiceFilter(typeof(GlobalSeltefenExceptionFilterAttribute))]
    public class BaseController : Controller
    {
        public ISeltefenService service { get; set; }

        public BaseController(ISeltefenService service)
        {
            this.service = service;

        }

        [System.Obsolete]

        public BaseController(Microsoft.AspNetCore.Hosting.IHostingEnvironment env, ISeltefenService service)
        {
            this.service = service;
        }

        protected override void Dispose(bool disposing)
        {
            // The controller treats the service as its own and disposes it when the controller is
            // disposed.
            service.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stays 0 when the user is not signed in or has no role claim.
        /// </summary>
        protected int RoleID;

        public override void OnActionExecuting(ActionExecutingContext context)
        {

            //---------default values----------
            if (this.HttpContext.User != null && this.HttpContext.User.Identity != null && this.HttpContext.User.Identity.IsAuthenticated == true)
            {
                //đã xác thực
                ViewBag.IsAuth = true;

                // Each lookup takes the first claim of its type, and a missing claim leaves that
                // ViewBag entry null.
                ViewBag.AuthUserID = this.HttpContext.User?.Claims?.FirstOrDefault(x => x.Type == "AuthUserID")?.Value;
                ViewBag.AuthRoleID = this.HttpContext.User?.Claims?.FirstOrDefault(x => x.Type == ClaimTypes.Role)?.Value;

                ViewBag.AuthFullname = this.HttpContext.User?.Claims?.FirstOrDefault(x => x.Type == "Fullname")?.Value;
                ViewBag.AuthName = this.HttpContext.User?.Claims?.FirstOrDefault(x => x.Type == ClaimTypes.Name)?.Value;
                ViewBag.AuthEmail = this.HttpContext.User?.Claims?.FirstOrDefault(x => x.Type == ClaimTypes.Email)?.Value;


                if (ViewBag.AuthRoleID != null)
                {
                    // With several role claims only the first is used, and a value that is not an
                    // integer makes int.Parse throw FormatException.
                    RoleID = int.Parse(ViewBag.AuthRoleID.ToString());
                }
            }
            else
            {
                // The Auth* ViewBag entries are not set here, so views reading them get null.
                ViewBag.IsAuth = false;
            }

            base.OnActionExecuting(context);
        }
    }
}
