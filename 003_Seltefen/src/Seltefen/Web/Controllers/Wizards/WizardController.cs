/*
 * Runs the first-start setup. Initial is open only while no admin password is set. Its POST fills
 * in user 1 with the entered name and password, marks it active and stores the usage-statistics
 * choice. It then signs that user in and moves on to CloudConnect. CloudConnect requires role "1"
 * and an existing admin password. It fetches a cloud token for the given email and password and
 * reads the licences for that token; if any licence is of the PREMIUM1 article type, it switches
 * cloud features on and reinitialises the cloud service.
 */
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Web.Models;
using Seltefen.Web.ViewModels;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Seltefen.Web.Controllers.Wizards
{
    public class WizardController : Controller
    {
        private readonly IUserService _userService;
        private readonly IAuthService _authService;
        private readonly ISeltefenService _seltefenService;

        public WizardController(IUserService userService, IAuthService authService, ISeltefenService seltefenService)
        {
            _userService = userService;
            _authService = authService;
            _seltefenService = seltefenService;
        }

        [HttpGet]
        public IActionResult Initial()
        {
            if (_userService.IsAdminPassSet())
            {
                return Redirect("/");
            }
            return View(new WizardInitialVM());
        }

        [HttpPost]
        public async Task<IActionResult> Initial(WizardInitialVM wizard)
        {

            // Checked again on POST so that a completed setup cannot be overwritten by posting the
            // form directly.
            if (_userService.IsAdminPassSet())
            {
                return Redirect("/");
            }
            if (ModelState.IsValid)
            {
                // The wizard always configures the user with ID 1, overwriting its name and
                // password.
                AuthUser user = _userService.GetUserByID(1);
                user.Username = wizard.Username;
                user.SetNewPassword(wizard.Password);
                user.State = AuthUserStatus.Active;
                _userService.SaveUser(user);
                // The checkbox is saved as the string "1" or "0".
                _seltefenService.Config.SaveConfig(ConfigVars.SendUsageStats, wizard.SendUsageData ? "1" : "0", "0");

                // Signing in with the just-saved credentials shows whether SetNewPassword and
                // SaveUser produced a working login. If not, the form is shown again with an
                // error.
                var principal = _authService.Login(wizard.Username, wizard.Password);
                if (principal != null)
                {
                    await HttpContext.SignInAsync("Cookies", principal, AccountController.GetAuthenticationProps(false));
                    return RedirectToAction("CloudConnect", "Wizard");
                }
                ModelState.AddModelError("error", "Benutzer oder Passwort ungültig!");
            }
            return View(wizard);
        }

        [HttpGet]
        [Authorize(Roles = "1")]
        public IActionResult CloudConnect()
        {
            if (!_userService.IsAdminPassSet())
            {
                return Redirect("/");
            }
            return View(new WizardCloudConnectVM());
        }

        [HttpPost]
        [Authorize(Roles = "1")]
        public async Task<IActionResult> CloudConnect(WizardCloudConnectVM wizard)
        {
            if (!_userService.IsAdminPassSet())
            {
                return Redirect("/");
            }

            if (ModelState.IsValid)
            {
                try
                {
                    var ci = await _authService.GetTokenCI(wizard.Email, wizard.Password, true);
                    // A response without a customer ID or a token counts as a failed login.
                    if (ci == null || ci.CustomerID == null || ci.TokenCC == null)
                    {
                        ModelState.AddModelError("error", "Login nicht erfolgreich! ");
                    }
                    else
                    {

                        var lics = await _authService.GetLics(ci.TokenCC, true);
                        // Cloud features are enabled only for a PREMIUM1 licence, but the result
                        // page lists the licences in every case.
                        if (lics.Count(x => x.ArticleType == (int)CloudArticleType.PREMIUM1) > 0)
                        {
                            _seltefenService.Config.SaveConfig(ConfigVars.CloudFeaturesActive, "1", "0");
                            _seltefenService.Cloud.ReInit();
                        }
                        return View("CloudConnectResult", lics); 
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the cloud calls is shown to the user with its message
                    // instead of propagating.
                    ModelState.AddModelError("error", "Leider ist ein Fehler aufgetreten: " + ex.Message); 
                }                
            }
            return View(wizard);
        }
    }
}
