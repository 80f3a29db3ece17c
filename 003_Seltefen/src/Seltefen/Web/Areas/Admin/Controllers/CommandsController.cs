/*
 * Admin-area controller for CommandTemplate rows: list, create or edit, duplicate and delete. Each
 * action opens its own core database context from the base controller's service and disposes it
 * before returning, so no entity stays tracked across requests. The type dropdown for the edit
 * form combines the fixed entry "Core" with the enabled plugin names from the PluginsList options.
 * It is set both on the GET form and when the form is redisplayed after failed validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Seltefen.Web.Models;
using Seltefen.Base.Controllers;
using Seltefen.Base.Models.Settings;
using Microsoft.Extensions.Options;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.API;

namespace Seltefen.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class CommandsController : BaseAdminController
    {
        /// <summary>
        /// Options value taken once at construction; null when no options object is injected.
        /// </summary>
        private PluginsList _cfgPlugins;

        public CommandsController(ISeltefenService service, IOptions<PluginsList> cdata) : base(service)
        {
            this._cfgPlugins = cdata != null ? cdata.Value : null;
        }
        public IActionResult Index()
        {
            List<CommandTemplate> templ = new List<CommandTemplate>();
            using (var db = service.GetCoreDatabase())
            {

                // Orders templates with ReadOnly false before true, then by Type and then by Name.
                templ = db.CommandTemplates.OrderBy(o => o.ReadOnly).ThenBy(o => o.Type).ThenBy(o => o.Name).ToList();
            }
            return View(templ);
        }

        private void AddTSelection2Viewbag()
        {
            // Text and value are identical, so the posted value is the name itself, either "Core"
            // or a plugin name.
            List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> tl = new List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem>();
            tl.Add(new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem { Text = "Core", Value = "Core" });

            foreach (var p in _cfgPlugins.Enabled)
            {
                tl.Add(new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem { Text = p, Value = p });
            }

            ViewBag.tlist = tl;
        }

        public IActionResult Edit(int ID)
        {
            AddTSelection2Viewbag();
            CommandTemplate? templ = null;
            using (var db = service.GetCoreDatabase())
            {
                templ = db.CommandTemplates.FirstOrDefault(x => x.CommandTemplateID == ID);
            }
            // An unknown ID gives a blank template with ReadOnly false. The POST inserts it when
            // its CommandTemplateID is not above 0.
            templ = templ ?? new CommandTemplate() { ReadOnly = false };
            return View(templ);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Edit(CommandTemplate c)
        {
            CommandTemplate tn = new CommandTemplate();
            if (ModelState.IsValid)
            {
                using (var db = service.GetCoreDatabase())
                {
                    // An ID above 0 updates the stored row field by field, so only the listed
                    // properties change. Any other ID adds the posted object as a new row.
                    if (c.CommandTemplateID > 0)
                    {
                        tn = db.CommandTemplates.FirstOrDefault(x => x.CommandTemplateID == c.CommandTemplateID);
                        if (tn == null)
                        {
                            return NotFound();
                        }
                        tn.Command = c.Command;
                        tn.Description = c.Description;
                        tn.DeviceID = c.DeviceID;
                        tn.LogicModes = c.LogicModes;
                        tn.Name = c.Name;
                        tn.NeededValueType = c.NeededValueType;
                        tn.NeededValueTypeDefinition = c.NeededValueTypeDefinition;
                        tn.ReadOnly = c.ReadOnly;
                        tn.Type = c.Type;
                        tn.MetaA = c.MetaA;
                        tn.MetaB = c.MetaB;
                        tn.MetaC = c.MetaC;
                        tn.MetaD = c.MetaD;
                        tn.LastValue = c.LastValue;
                    }
                    else
                    {
                        db.CommandTemplates.Add(c);
                    }

                    db.SaveChanges();
                }
                return RedirectToAction("Index");
            }
            // Refilled because the redisplayed form needs the type list again.
            AddTSelection2Viewbag();
            return View(c);
        }

        public IActionResult Duplicate(int ID)
        {
            using (var db = service.GetCoreDatabase())
            {
                var x = db.CommandTemplates.FirstOrDefault(x => x.CommandTemplateID == ID);
                if (x == null)
                {
                    return NotFound();
                }
                // Command and Name get suffixes so the copy can be told apart; for example, Name
                // "Licht" becomes "Licht Kopie". ReadOnly, MetaA to MetaD and LastValue are not
                // copied and keep whatever a new CommandTemplate starts with.
                CommandTemplate ct = new CommandTemplate()
                {
                    Command = x.Command + "_kopie",
                    Description = x.Description,
                    DeviceID = x.DeviceID,
                    LogicModes = x.LogicModes,
                    Name = x.Name + " Kopie",
                    NeededValueType = x.NeededValueType,
                    NeededValueTypeDefinition = x.NeededValueTypeDefinition,
                    Type = x.Type
                };

                db.CommandTemplates.Add(ct);
                db.SaveChanges();
            }
            return RedirectToAction("Index");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Delete(int ID)
        {
            using (var db = service.GetCoreDatabase())
            {
                // Loading with Where means a missing ID deletes nothing and still redirects to the
                // list instead of returning 404.
                List<CommandTemplate> templates = db.CommandTemplates.Where(x => x.CommandTemplateID == ID).ToList();
                db.CommandTemplates.RemoveRange(templates);
                db.SaveChanges();
            }
            return RedirectToAction("Index");
        }
    }
}
