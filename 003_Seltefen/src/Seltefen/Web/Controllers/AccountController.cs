/*
 * Handles sign-in and sign-out with cookie authentication. Until an admin password exists, the GET
 * Login action sends visitors to the setup wizard; after that it shows the login form. The POST
 * Login and AppLogin actions sign in a guest when guest access is enabled and both credentials are
 * blank. Otherwise they pass the credentials to the auth service and issue a "Cookies" ticket for
 * the principal it returns. GuestIsAllowed answers the guest question and also stores the answer
 * in ViewBag for the login view. The Throttle filter rate-limits both POST actions per client
 * address.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http.Extensions;
using Seltefen.Base.Controllers;
using Seltefen.Base.Interfaces;
using Seltefen.Web.ViewModels;
using Seltefen.Web.Helper;


namespace Seltefen.Web.Controllers
{
    public class AccountController : BaseController
    {
        private readonly IAuthService _authService;
        private readonly IUserService _userService;

        /// <summary>
        /// True only when GetLicData for the value 1 returns null; the out date is not used here.
        /// </summary>
        private bool hasPremium()
        {
            return _authService.GetLicData(1, out var valiUntil) == null;

           
        }

        public AccountController(IAuthService authService, ISeltefenService service,IUserService userService) : base(service)
        {
            _authService = authService;
            _userService = userService;
        }

        [Throttle(Name = "loginthrottle", Seconds = 2)]
        [HttpPost]
        public async Task<IActionResult> Login(LoginVM model, string returnUrl)
        {
            ViewData["ReturnUrl"] = returnUrl;

            if (GuestIsAllowed())
            {
                // Guest sign-in needs both fields blank. If only one is filled, the request falls
                // through to normal validation and login.
                if (string.IsNullOrWhiteSpace(model.Username) && string.IsNullOrWhiteSpace(model.Password))
                {
                    var principalG = _authService.LoginGuest();
                    await HttpContext.SignInAsync("Cookies", principalG, GetAuthenticationProps(model.SaveLogin));
                    // Only local return URLs are followed; anything else lands on the site root.
                    return Redirect(Url.IsLocalUrl(returnUrl) ? returnUrl : "/");
                }
            }

            if (ModelState.IsValid)
            {
                var principal = _authService.Login(model.Username, model.Password);
                if (principal != null)
                {
                    await HttpContext.SignInAsync("Cookies", principal, GetAuthenticationProps(model.SaveLogin));
                    return Redirect(Url.IsLocalUrl(returnUrl) ? returnUrl : "/");
                }
                // A null principal means the credentials were rejected, so the view is shown again
                // with this error.
                ModelState.AddModelError("error", "Benutzer oder Passwort ungültig!");
            }
            return View();
        }


        [Throttle(Name = "loginappthrottle", Seconds = 2)]
        [HttpPost]
        public async Task<IActionResult> AppLogin(string username, string password)
        {
            // Follows the same guest rule as Login, but the guest cookie is never persistent while
            // a real user's cookie always is. Results are plain "ok" or "fail" text.
            if (GuestIsAllowed() && string.IsNullOrWhiteSpace(username) && string.IsNullOrWhiteSpace(password))
            {
                var principalG = _authService.LoginGuest(); 
                await HttpContext.SignInAsync("Cookies", principalG, GetAuthenticationProps(false));
                return Content("ok");
            }

            var principal = _authService.Login(username, password);
            if (principal != null)
            {
                await HttpContext.SignInAsync("Cookies", principal, GetAuthenticationProps(true));
            }
            else
            {
                return Content("fail");
            }
            return Content("ok");
        }

        private bool GuestIsAllowed()
        {
            var ret = false;
            using (var coreDB = service.GetCoreDatabase())
            {
                // Loads all level-1 entries and checks whether any of them grants the Guest role.
                // Because of short-circuiting, hasPremium is only evaluated when one does.
                if (coreDB.Lvl1Entries.ToList().Count(x=>x.RoleIDs.Contains((int)AuthRoleEnum.Guest)) > 0 && hasPremium())
                {
                    ret = true;
                }                
            }
            // Set on every call so the login view can read it; GET Login calls this method only
            // for this side effect.
            ViewBag.GuestIsAllowed = ret;
            return ret;
        }

        [HttpGet]
        public IActionResult Login(string returnUrl = null)
        {
            if(!_userService.IsAdminPassSet())
            {
                return RedirectToAction("Initial","Wizard");
            }
            ViewData["ReturnUrl"] = returnUrl;
            GuestIsAllowed();
            return View();
        }


        /// <summary>
        /// Also used by WizardController. IsPersistent decides whether the cookie outlives the
        /// browser session, and AllowRefresh lets the cookie handler renew the ticket.
        /// </summary>
        public static AuthenticationProperties GetAuthenticationProps(bool persistencookie)
        {
            var authProperties = new AuthenticationProperties
            {
                AllowRefresh = true,
                IsPersistent = persistencookie
            };
            return authProperties;
        }

        public async Task<IActionResult> Logout()
        {
            await HttpContext.SignOutAsync();
            return Redirect("/");
        }

        public IActionResult AccessDenied()
        {
            return Content("Zugriff nicht erlaubt!");
        }




    }
}
