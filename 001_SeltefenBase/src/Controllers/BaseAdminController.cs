/*
 * Before each admin action, copies the session's IsApp flag and the non-null admin menu entries
 * from all loaded plugins into ViewBag, then lets BaseController add the signed-in user's claim
 * values. PopulateRoles4Selection builds the role checklist for views, always ticking role 1. It
 * uses the caller's database context or opens one of its own, and disposes only a context it
 * opened itself.
 */
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DBContext;
using Seltefen.Base.Models.Settings;
using Seltefen.Base.Models.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Seltefen.Base.Controllers
{
    /// <summary>
    /// Only users whose role claim equals "1" reach any action here or in derived controllers.
    /// </summary>
    [Authorize(Roles = "1")]
    public class BaseAdminController : BaseController
    {

        public BaseAdminController(ISeltefenService service) : base(service)
        {

        }

        [System.Obsolete]
        public BaseAdminController(Microsoft.AspNetCore.Hosting.IHostingEnvironment env, ISeltefenService service) : base(env, service)
        {
        }

        
        protected string getVersion(System.Type type)
        {
            // The type's assembly must carry an AssemblyFileVersionAttribute, because
            // GetCustomAttribute returns null without one and reading Version then throws.
            return type.GetTypeInfo().Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            
            if (this.HttpContext != null && this.HttpContext.Session != null)
            {
                // A session without an IsApp key yields "0".
                ViewBag.IsApp = this.HttpContext.Session.GetString("IsApp") ?? "0";
            }

            List<PluginAdminMenu> allAdminEntries = service.PluginsLoaded.Select(x => x.GetAdminMenu()).ToList();
            // Plugins whose GetAdminMenu returns null add no menu entry.
            allAdminEntries.RemoveAll(r => r == null);

            ViewBag.allAdminEntries = allAdminEntries;

            base.OnActionExecuting(context);
        }


        public void PopulateRoles4Selection(IDBCoreContext _context, List<int> roleIDs)
        {
            // Records whether this method owns the context, so a context passed in by the caller
            // stays open after the call.
            bool disposeContext = false;
            if(_context == null)
            {
                _context = service.GetCoreDatabase();
                disposeContext = true;
            }
            try
            {
                var rolesDB = _context.AuthRoles.ToList();

                RolesSelectionVM Roles4Selection = new RolesSelectionVM();
                foreach (var ritem in rolesDB)
                {
                    RoleVM itemRole = new RoleVM() { AuthRoleID = ritem.AuthRoleID, Rolename = ritem.Rolename };
                    
                    // Role 1 is ticked whatever roleIDs holds, so roleIDs {3} gives roles 1 and 3
                    // ticked.
                    if(ritem.AuthRoleID == 1)
                    {
                        itemRole.IsSelected = true;
                    }
                    // A null roleIDs leaves only role 1 ticked.
                    if(roleIDs != null &&roleIDs.Contains(ritem.AuthRoleID))
                    {
                        itemRole.IsSelected = true;   
                    }
                    Roles4Selection.AllRoles.Add(itemRole);
                }

                ViewBag.Roles4Selection = Roles4Selection;
            }
            finally
            {
                if(disposeContext)
                {
                    _context.Dispose();
                }
            }
        }
 
    }
}
