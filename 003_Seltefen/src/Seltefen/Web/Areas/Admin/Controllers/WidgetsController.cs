/*
 * Admin-area MVC controller for managing widgets: listing, creating through a quick wizard,
 * editing, duplicating and deleting them. Each action opens its own database context from the
 * injected service and disposes it before redirecting or rendering. Widget templates come from the
 * service's template list rather than the database and are attached to loaded widgets by ID. Edit
 * and the wizard hand off to each other: WizardWidget creates a switch widget and redirects to
 * Edit, and the Edit form posts back its config values and command IDs as parallel arrays whose
 * positions map to template slots.
 */
using Seltefen.Base.Controllers;
using Seltefen.Base.Helper;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.DBContext;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Text.RegularExpressions;

namespace Seltefen.Web.Areas.Admin.Controllers
{
    /// <summary>
    /// Actions are reached under the Admin area; the base class supplies the service field used by
    /// every action.
    /// </summary>
    [Area("Admin")]
    public class WidgetsController : BaseAdminController
    {
        public WidgetsController(ISeltefenService service) : base(service) { }

        /// <summary>
        /// Wraps template data in an ExpandoObject with Text, Subtext, Value, Selected and
        /// IsUseableForUser properties, so the edit view can build its template picker from plain
        /// dynamic items.
        /// </summary>
        public static object CreateDyn(string Text, string Subtext, bool IsUseableForUser, long Value, bool Selected)
        {
            dynamic ex = new System.Dynamic.ExpandoObject();
            ex.Text = Text;
            ex.Subtext = Subtext;
            ex.Value = Value;
            ex.Selected = Selected;
            ex.IsUseableForUser = IsUseableForUser;
            return ex;
        }

        public IActionResult Index()
        {
            List<Widget> items = new List<Widget>();
            using (IDBCoreContext dbContext = service.GetCoreDatabase())
            {
                // Sorts by PredefinedID, then by the value of the config whose
                // WidgetTemplateConfigID is 1, the same slot that Duplicate suffixes with "
                // Kopie".
                items = dbContext.Widgets.Include(x => x.Configs).OrderBy(x => x.PredefinedID).ThenBy(o => o.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 1).Value).ToList();
            }
            foreach (var widget in items)
            {
                // Templates are not loaded with the widget, so each one is matched from the
                // service's list after the context is closed.
                widget.WidgetTemplate = service.WidgetTemplates.FirstOrDefault(x => x.WidgetTemplateID == widget.WidgetTemplateID);

                widget.EditModeInfo = new WidgetEditModeInformation();
            }

            return View(items);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Delete(int ID)
        {
            Widget? model = null;
            using (IDBCoreContext dbContext = service.GetCoreDatabase())
            {
                //Widget2UIMenu löschen
                var itemsToRemove = dbContext.Widget2UIMenus.Include(x => x.Widget).Where(x => x.Widget.WidgetID == ID).ToList();
                // Menu links to the widget are queued for removal first, so that they go in the
                // same SaveChanges as the widget itself.
                dbContext.Widget2UIMenus.RemoveRange(itemsToRemove);

                model = dbContext.Widgets.Include(x => x.Configs).Include(i => i.AssignedReceiveCommands).Include(i => i.AssignedSendCommands).FirstOrDefault(x => x.WidgetID == ID);
                if (model == null)
                {
                    // On a missing ID the queued link removals are dropped, because SaveChanges is
                    // never reached and the context is disposed.
                    return NotFound();
                }
                // Configs are removed explicitly before the widget. The send and receive command
                // links are loaded through Include but not removed here.
                dbContext.WidgetConfig.RemoveRange(model.Configs);
                dbContext.Widgets.Remove(model);
                dbContext.SaveChanges();
            }
            return RedirectToAction("Index");
        }

        public IActionResult WizardWidget(string wname)
        {
            long wId = 0;
            using (IDBCoreContext dbContext = service.GetCoreDatabase())
            {
                CommandTemplate ctpl = new CommandTemplate();
                // A GUID fills Command temporarily, because the final command text needs the
                // database ID, which exists only after the first SaveChanges.
                ctpl.Command = Guid.NewGuid().ToString();
                ctpl.Description = "";
                ctpl.LastValue = "false";
                ctpl.LogicModes = LogicModes.MQTT_Command | LogicModes.MQTT_State | LogicModes.Internal;
                ctpl.Name = wname;
                ctpl.NeededValueType = WidgetValueTypes.TrueOrFalse;
                ctpl.NeededValueTypeDefinition = "";
                ctpl.Type = "Core";
                dbContext.CommandTemplates.Add(ctpl);
                dbContext.SaveChanges();
                string stripped = Regex.Replace(wname, "[^a-zA-Z0-9]+", "");
                // For example, wname "Garage Door!" strips to "GarageDoor", and with ID 42 the
                // command becomes "WCmd-GarageDoor-42". The second SaveChanges stores this change
                // on the tracked entity.
                ctpl.Command = "WCmd-" + stripped + "-" + ctpl.CommandTemplateID.ToString();
                dbContext.SaveChanges();

                // The final command string is passed for two of FastgenSwitch's arguments. This
                // uses the rewritten command, not the GUID, because the rewrite happens first.
                Widget newW = WidgetHelper.FastgenSwitch(dbContext, wname, "icon-switch-on", "Core", ctpl.Command, ctpl.Command, null, null, null, null, false, "0");

                dbContext.Widgets.Add(newW);
                dbContext.SaveChanges();

                wId = newW.WidgetID;
            }
            // wId is the database ID of the new widget, so Edit opens it for further
            // configuration.
            return RedirectToAction("Edit", new { ID = wId });
        }

        public IActionResult Edit(int ID, int? WidgetTemplateID = null)
        {
            Widget w = ExpandView(ID, null, WidgetTemplateID);

            // Reassigns the template already set by ExpandView, looking it up again by the
            // widget's current WidgetTemplateID.
            w.WidgetTemplate = service.WidgetTemplates.FirstOrDefault(x => x.WidgetTemplateID == w.WidgetTemplateID);

            return View(w);
        }
        /// <summary>
        /// The w argument is replaced by the database lookup. If no widget has that ID (for example
        /// ID 0 for a new widget), a fresh Widget is built with the first user-usable template, and
        /// First throws if there is none. A non-null WidgetTemplateID then overrides the template,
        /// which lets the edit page switch template without saving.
        /// </summary>
        Widget ExpandView(int ID, Widget w, int? WidgetTemplateID = null)
        {
            using (IDBCoreContext dbContext = service.GetCoreDatabase())
            {
                w = dbContext.Widgets.Include(x=>x.Configs).Include(i => i.AssignedReceiveCommands).Include(i => i.AssignedSendCommands).FirstOrDefault(x => x.WidgetID == ID);
                if (w != null)
                {
                    w.WidgetTemplate = service.WidgetTemplates.FirstOrDefault(x => x.WidgetTemplateID == w.WidgetTemplateID);
                }
                // CmdTpls is loaded inside the using block because the context is disposed
                // afterwards.
                ViewBag.CmdTpls = dbContext.CommandTemplates.ToList();
            }
            w ??= new Widget { WidgetTemplateID = service.WidgetTemplates.First(x => x.IsUseableForUser).WidgetTemplateID, WidgetTemplate = service.WidgetTemplates.First(x => x.IsUseableForUser) };

            if (WidgetTemplateID != null)
            {
                w.WidgetTemplateID = WidgetTemplateID.Value;
                w.WidgetTemplate = service.WidgetTemplates.First(x => x.WidgetTemplateID == WidgetTemplateID);
            }
            ViewBag.WTPLs = service.WidgetTemplates;
            // The Select is deferred, so the list is built when the view enumerates it. Items put
            // user-usable templates first, then order by ID, and mark the widget's current
            // template as Selected.
            ViewBag.WTPList = service.WidgetTemplates.OrderByDescending(x => x.IsUseableForUser).ThenBy(x => x.WidgetTemplateID).Select(x => CreateDyn(x.Title, x.Description, x.IsUseableForUser, x.WidgetTemplateID, x.WidgetTemplateID == w.WidgetTemplateID));

            return w;
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Edit(Widget w, string[] WidgetTemplateConfigs, string[] WidgetSendCommandTemplateIDs, string[] WidgetReceiveCommandTemplateIDs)
        {
            using (IDBCoreContext dbContext = service.GetCoreDatabase())
            {
                // A WidgetID of 0 or less means a new widget, which is added to the context and
                // saved with the rest.
                Widget wDB = new Widget();

                if (w.WidgetID > 0)
                {
                    wDB = dbContext.Widgets.Include(x => x.AssignedReceiveCommands).Include(x => x.AssignedSendCommands).Include(x => x.Configs).First(x => x.WidgetID == w.WidgetID);
                }
                else
                {
                    wDB.PredefinedID = null;
                    dbContext.Widgets.Add(wDB);
                }
                wDB.HideFromEnabledWidgets = w.HideFromEnabledWidgets;

                wDB.WidgetTemplateID = w.WidgetTemplateID;
                var wtplConfigs = service.WidgetTemplates.FirstOrDefault(x => x.WidgetTemplateID == wDB.WidgetTemplateID)?.WidgetTemplateConfigs;

                //Alle alten Configs löschen
                if (wDB.Configs.Count > 0)
                {
                    // All existing configs are dropped and rebuilt from the posted array, so any
                    // slot not posted is lost.
                    dbContext.WidgetConfig.RemoveRange(wDB.Configs);
                    wDB.Configs.Clear();
                }

                // The array position decides the slot: the first value goes to config ID 1, the
                // second to 2, and so on. For example, ["Lamp","true"] stores config 1 as "Lamp"
                // and config 2 as "1".
                int WidgetTemplateConfigID = 1;
                foreach (string s in WidgetTemplateConfigs)
                {
                    if (wtplConfigs != null)
                    {
                        // Uses First, so a template that lacks a config with this ID throws
                        // instead of skipping the check.
                        if (wtplConfigs.First(x => x.WidgetTemplateConfigID == WidgetTemplateConfigID).Required && string.IsNullOrWhiteSpace(s))
                        {
                            ModelState.AddModelError("Fehler", wtplConfigs.First(x => x.WidgetTemplateConfigID == WidgetTemplateConfigID).ReadableName + " erforderlich!");
                            w = ExpandView(w.WidgetID, w, w.WidgetTemplateID);
                            // Returning here skips SaveChanges, so nothing built so far is
                            // persisted when the context closes.
                            return View(w);
                        }
                    }

                    String value = s;
                    // Checkbox values are stored as "1" and "0"; any other text is kept as posted.
                    if (s == "true") { value = "1"; } else if (s == "false") value = "0";
                    wDB.Configs.Add(new WidgetConfig() { Value = value, WidgetTemplateConfigID = WidgetTemplateConfigID });
                    WidgetTemplateConfigID += 1;
                }

                var sendTypes = service.WidgetTemplates.FirstOrDefault(x => x.WidgetTemplateID == wDB.WidgetTemplateID)?.WidgetSendTypes;
                wDB.AssignedSendCommands.Clear();
                var index = 0;
                foreach (var id in WidgetSendCommandTemplateIDs)
                {
                    // The array position also indexes the template's send types, so the posted
                    // array must not be longer than that list.
                    if (sendTypes != null && sendTypes[index].Required)
                    {
                        // int.Parse throws on text that is not numeric. An ID of 0 means no
                        // command was chosen for this slot.
                        if (int.Parse(id) == 0)
                        {
                            ModelState.AddModelError("Fehler", sendTypes[index].ReadableTitle + " erforderlich!");
                            w = ExpandView(w.WidgetID, w, w.WidgetTemplateID);
                            return View(w);
                        }
                    }
                    if (int.Parse(id) > 0)
                    {
                        // IndexCol keeps the slot position even when earlier slots are empty. For
                        // example, ["5","0","7"] stores command 5 at IndexCol 0 and command 7 at
                        // IndexCol 2.
                        wDB.AssignedSendCommands.Add(new Widget2SendCommand { CommandTemplateID = int.Parse(id), IndexCol = index });
                    }

                    index++;
                }

                var receiveTypes = service.WidgetTemplates.FirstOrDefault(x => x.WidgetTemplateID == wDB.WidgetTemplateID)?.WidgetReceiveTypes;
                wDB.AssignedReceiveCommands.Clear();
                index = 0;
                foreach (var id in WidgetReceiveCommandTemplateIDs)
                {
                    // Receive commands follow the same positional rules as send commands, checked
                    // against the template's receive types.
                    if (receiveTypes != null && receiveTypes[index].Required)
                    {
                        if (int.Parse(id) == 0)
                        {
                            ModelState.AddModelError("Fehler", receiveTypes[index].ReadableTitle + " erforderlich!");
                            w = ExpandView(w.WidgetID, w, w.WidgetTemplateID);
                            return View(w);
                        }
                    }
                    if (int.Parse(id) > 0)
                    {
                        wDB.AssignedReceiveCommands.Add(new Widget2ReceiveCommand { CommandTemplateID = int.Parse(id), IndexCol = index });
                    }

                    index++;
                }
                // A single save persists the widget, its rebuilt configs and both command lists
                // together.
                dbContext.SaveChanges();
            }
            return RedirectToAction("Index");
        }

        public IActionResult Duplicate(int ID)
        {
            using (IDBCoreContext dbContext = service.GetCoreDatabase())
            {
                Widget w = dbContext.Widgets.Include(i=>i.Configs).Include(i => i.AssignedReceiveCommands).Include(i => i.AssignedSendCommands).FirstOrDefault(x => x.WidgetID == ID);
                if (w == null)
                {
                    return NotFound();
                }

                // PredefinedID is left at its default and menu links are not copied, so the copy
                // behaves as a user-created widget.
                Widget newW = new Widget { EditModeInfo = w.EditModeInfo, HideFromEnabledWidgets = w.HideFromEnabledWidgets, WidgetTemplateID = w.WidgetTemplateID };
                dbContext.Widgets.Add(newW);
                // The copy is saved before its configs and commands are attached, and the later
                // SaveChanges adds those to the stored row.
                dbContext.SaveChanges();

                foreach(var wc in w.Configs)
                {
                    WidgetConfig nwc = new WidgetConfig { Value = wc.Value, WidgetTemplateConfigID = wc.WidgetTemplateConfigID };
                    if(nwc.WidgetTemplateConfigID == 1)
                    {
                        // For example, a config 1 value of "Hall Light" becomes "Hall Light
                        // Kopie".
                        nwc.Value = nwc.Value + " Kopie";
                    }
                    newW.Configs.Add(nwc);
                }
                
                // Commands are copied in their ordered sequence, and IndexCol is carried over so
                // each one keeps its slot.
                foreach (var asrc in w.AssignedReceiveCommandsOrdered())
                {
                    newW.AssignedReceiveCommands.Add(new Widget2ReceiveCommand { CommandTemplateID = asrc.CommandTemplateID, IndexCol = asrc.IndexCol });
                }

                foreach (var assc in w.AssignedSendCommandsOrdered())
                {
                    newW.AssignedSendCommands.Add(new Widget2SendCommand { CommandTemplateID = assc.CommandTemplateID, IndexCol = assc.IndexCol });
                }

                dbContext.SaveChanges();
            }
            return RedirectToAction("Index");
        }
    }
}
