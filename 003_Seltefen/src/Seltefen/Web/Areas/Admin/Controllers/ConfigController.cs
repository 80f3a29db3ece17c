/*
 * Admin-area controller that lists configuration entries and lets the admin change the Value of
 * one entry, identified by ConfigID together with DeviceID. Each action opens a core database
 * context from the service. Entries whose ValueType is Device are left out of the list. ReloadCfg
 * calls the service's ReloadConfig and then sends the browser back to the list.
 */
using Seltefen.Base.Controllers;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Web.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Seltefen.Web.Areas.Admin.Controllers
{

    [Area("Admin")]
    public class ConfigController : BaseAdminController
    {
        public ConfigController(ISeltefenService service) : base(service)
        {

        }
        public IActionResult Index()
        {
            List<Configuration> cfgs = new List<Configuration>();
            using (var db = service.GetCoreDatabase())
            {
                // Sorted by Type, then DeviceID, then Key.
                cfgs = db.Configurations.Where(x=> x.ValueType != Configuration.CfgValueType.Device).OrderBy(x => x.Type).ThenBy(x => x.DeviceID).ThenBy(x => x.Key).ToList();
            }
            return View(cfgs);
        }

        public async Task<IActionResult> Edit(int? id, string deviceid)
        {
            if (!id.HasValue)
            {
                return NotFound();
            }

            Seltefen.Base.Models.DB.Configuration cfg = null;

            using (var db = service.GetCoreDatabase())
            {
                // An entry is found only when both ConfigID and deviceid match, so the same
                // ConfigID under another device gives 404.
                cfg = await db.Configurations.SingleOrDefaultAsync(m => m.ConfigID == id && m.DeviceID == deviceid);
            }

            if (cfg == null)
            {
                return NotFound();
            }
            return View(cfg);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int? id, string deviceid, [Bind("Value")] Configuration cfgpost)
        {
            if (!id.HasValue)
            {
                return NotFound();
            }
            Seltefen.Base.Models.DB.Configuration cfg = null;
            using (var db = service.GetCoreDatabase())
            {
                cfg = await db.Configurations.SingleOrDefaultAsync(m => m.ConfigID == id && m.DeviceID == deviceid);
                if (cfg == null)
                {
                    return NotFound();
                }
                // Only Value is copied from the form onto the loaded entry, whatever else is
                // posted. If that binding fails, the form is redisplayed without saving.
                if (await TryUpdateModelAsync<Configuration>(cfg, "", s => s.Value))
                {
                    try
                    {
                        db.SaveChanges();
                        return RedirectToAction(nameof(Index));
                    }
                    catch (DbUpdateException)
                    {
                        // A save failure keeps the admin on the form with a model-wide error
                        // instead of throwing.
                        ModelState.AddModelError("", "Unable to save changes. " +
                            "Try again, and if the problem persists, " +
                            "see your system administrator.");
                    }
                }
            }
            
            return View(cfg);
        }

        public IActionResult ReloadCfg()
        {
            service.ReloadConfig();
            // Redirects to the relative path "Index" rather than using RedirectToAction, so the
            // browser resolves it against the current URL.
            return Redirect("Index");
        }

    }
}
