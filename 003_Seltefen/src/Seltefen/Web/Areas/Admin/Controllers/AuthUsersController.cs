/*
 * Admin-area MVC controller that lists, creates, edits and deletes AuthUser rows through an
 * injected DBCoreContext, with role choices read from AuthRoles. Selection, Index and both POST
 * actions call hasPremium, which asks IAuthService for license data and stores the outcome in
 * ViewBag.HasPremium. The POST actions also use that result to refuse changes without premium.
 * Both Edit actions fill ViewBag.RolesList via PopulateRoles, so the role dropdown is there on
 * first display and on redisplay after failed validation. Users flagged IsInitial stay editable
 * without premium, but their State and Role are never taken from the form.
 */
using Seltefen.Base.Controllers;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Core.Service;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Seltefen.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class AuthUsersController : BaseAdminController
    {
        private readonly DBCoreContext _context;
        private readonly IAuthService _authService;

        /// <summary>
        /// Premium counts as present when GetLicData(1, ...) returns null, and the out date is
        /// discarded. Besides returning the flag, the method sets ViewBag.HasPremium; Selection and
        /// Index call it only for that side effect.
        /// </summary>
        private bool hasPremium()
        {
            DateTime? d;
            bool premium = this._authService.GetLicData(1, out d) == null;
            ViewBag.HasPremium = premium;
            return premium;
        }

        public AuthUsersController(DBCoreContext context, ISeltefenService service, IAuthService authService) : base(service)
        {
            this._context = context;
            this._authService = authService;
        }

        public IActionResult Selection()
        {
            hasPremium();
            return View();
        }

        // GET: Admin/AuthUsers
        public async Task<IActionResult> Index()
        {
            hasPremium();
            return View(await _context.AuthUsers.Include(x => x.Role).ToListAsync());
        }

        /// <summary>
        /// Builds the role dropdown from every AuthRole except the Kiosk role and preselects
        /// AuthRoleID when it matches an entry; null leaves nothing selected.
        /// </summary>
        void PopulateRoles(int? AuthRoleID)
        {
            List<AuthRole> roles = _context.AuthRoles.ToList();
            
            roles.RemoveAll(x => x.AuthRoleID == (int)AuthRoleEnum.Kiosk);

            SelectList selectlist = new SelectList(roles, "AuthRoleID", "Rolename", AuthRoleID);
            ViewBag.RolesList = selectlist;
        }

        // GET: Admin/AuthUsers/Edit/5
        public async Task<IActionResult> Edit(int? id)
        {
            // With no id the form opens empty for a new user. The POST treats AuthUserID 0 as a
            // create.
            if (!id.HasValue)
            {
                PopulateRoles(null);
                return View(new AuthUser());
            }//new edit


            AuthUser? user = await _context.AuthUsers.Include(x => x.Role).SingleOrDefaultAsync(m => m.AuthUserID == id);
            if (user == null) return NotFound();

            // Role may be null, in which case the dropdown has no preselection.
            PopulateRoles(user.Role?.AuthRoleID);
            return View(user);

        }

        // POST: Admin/AuthUsers/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to, for 
        // more details, see https://go.microsoft.com/fwlink/?linkid=2123754.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, int RoleAuthRoleID, [Bind("AuthUserID,Username,PasswordClean,PasswordCleanRepeat,Fullname,Email,State,DenyCloudAccess")] AuthUser authUser)
        {
            // Without premium, only existing users flagged IsInitial may be edited. Creating a
            // user (AuthUserID 0) or editing any other user returns a plain text refusal before
            // anything is saved.
            if (!hasPremium())
            {
                if(authUser.AuthUserID == 0 || (authUser.AuthUserID > 0 && !_context.AuthUsers.Find(authUser.AuthUserID)!.IsInitial))
                {
                    return Content("Nicht möglich. kein Premium.");
                }
            }

            // Filled before validation so that a form redisplayed on invalid input still lists
            // roles, with the posted role selected.
            PopulateRoles(RoleAuthRoleID);
            // PasswordHash and PasswordSalt are not in the Bind list, so any validation errors on
            // them are dropped and IsValid depends only on the bound fields.
            ModelState.Remove("PasswordHash");
            ModelState.Remove("PasswordSalt");

            if (ModelState.IsValid)
            {
                try
                {
                    AuthUser au;
                    // A new user is saved from the bound object itself. Placeholder hash and salt
                    // give the row values before SetNewPassword below runs, if a password was
                    // entered.
                    if (authUser.AuthUserID == 0)
                    {
                        au = authUser;
                        au.PasswordHash = "x";
                        au.PasswordSalt = "x";
                    }
                    else
                    {
                        // An existing user is loaded from the database and only the fields
                        // assigned below are copied over, so unbound columns keep their stored
                        // values.
                        au = _context.AuthUsers.Find(authUser.AuthUserID)!;
                    }

                    au.DenyCloudAccess = authUser.DenyCloudAccess;
                    au.Email = authUser.Email;
                    au.Fullname = authUser.Fullname;
                    au.Username = authUser.Username;
                    au.DTLastUpdate = DateTime.UtcNow;

                    // An empty or whitespace password leaves the stored password of an existing
                    // user unchanged.
                    if (!string.IsNullOrWhiteSpace(authUser.PasswordClean))
                    {
                        au.SetNewPassword(authUser.PasswordClean);
                    }

                    // The initial user's State and Role are never changed here, even though the
                    // form posts them. For other users, an unknown RoleAuthRoleID makes Find
                    // return null and clears the role.
                    if (!au.IsInitial)
                    {
                        au.State = authUser.State;
                        au.Role = _context.AuthRoles.Find(RoleAuthRoleID);
                    }

                    // AuthUserID is still 0 only on the create path, so this chooses insert versus
                    // update.
                    if (au.AuthUserID == 0)
                    {
                        _context.Add(au);
                    }
                    else
                    {
                        _context.Update(au);
                    }
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency failure for a user that no longer exists becomes a 404;
                    // otherwise the exception propagates.
                    if (!AuthUserExists(authUser.AuthUserID))
                    {
                        return NotFound();
                    }
                    else
                    {
                        throw;
                    }
                }
                return RedirectToAction(nameof(Index));
            }
            // Invalid input redisplays the posted data, not the stored user.
            return View(authUser);
        }
        

        // GET: Admin/AuthUsers/Delete/5
        public async Task<IActionResult> Delete(int? id)
        {
            // The confirmation page itself has no premium check; that check happens in
            // DeleteConfirmed.
            if (!id.HasValue)
            {
                return NotFound();
            }

            AuthUser? u = await _context.AuthUsers.SingleOrDefaultAsync(m => m.AuthUserID == id);
            if (u == null)
            {
                return NotFound();
            }

            return View(u);
        }

        // POST: Admin/AuthUsers/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // Deletion requires premium for every user, initial ones included, unlike Edit.
            if (!hasPremium())
            {
                return Content("Nicht möglich. kein Premium.");
            }

            AuthUser? u = await _context.AuthUsers.SingleOrDefaultAsync(m => m.AuthUserID == id);
            if (u == null)
            {
                return NotFound();
            }
            _context.AuthUsers.Remove(u!);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// Queried fresh after a concurrency error to decide between NotFound and rethrowing.
        /// </summary>
        private bool AuthUserExists(int id)
        {
            return _context.AuthUsers.Any(e => e.AuthUserID == id);
        }
    }
}
