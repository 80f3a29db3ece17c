/*
 * Serves the admin pages that create, edit, delete and reorder the two-level UI menu, along with
 * the widget links attached to second-level entries. Each action opens its own core database
 * context from the service and commits with a single SaveChanges. The GET editors save the
 * caller's return URL in TempData. The matching POST and delete actions read it back and redirect
 * there, or to "/" when it is not a local URL. Role selections can be pushed down from an entry to
 * its children. The widget actions renumber Order so each entry's widgets stay at 0, 1, 2, ….
 */
using Seltefen.Base.Models.DBContext;
using Seltefen.Base.Controllers;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.ViewModels;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seltefen.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class MenuEditController : BaseAdminController
    {
        public MenuEditController(ISeltefenService service) : base(service)
        {

        }
        public IActionResult EditLvl1(int id, string returnurl)
        {
            // A new entry is kept when id is 0 or negative, so the same view serves both create
            // and edit.
            var entry = new UIMenuLvl1Entry();
            if (id > 0)
            {
                using (IDBCoreContext ctx = service.GetCoreDatabase())
                {
                    entry = ctx.Lvl1Entries.Where(x => x.UIMenuLvl1EntryID == id).FirstOrDefault();
                    if (entry == null)
                    {
                        return NotFound();
                    }
                    // Runs inside the using block because it receives the open context along with
                    // the entry's current RoleIDs.
                    PopulateRoles4Selection(ctx, entry.RoleIDs);
                }
            }
            else
            {
                PopulateRoles4Selection(null, null);
            }
            // The POST action and the delete actions read this value back, so it must be set
            // before the form is shown.
            TempData["returnurl"] = returnurl;
            return View(entry);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult EditLvl1(int id, UIMenuLvl1Entry entry, RolesSelectionVM rolesSelectionVM)
        {
            if (ModelState.IsValid)
            {
                using (IDBCoreContext ctx = service.GetCoreDatabase())
                {
                    UIMenuLvl1Entry record = new UIMenuLvl1Entry();
                    if (id > 0)
                    {
                        // Children and their widgets are loaded eagerly because the
                        // OverwriteChildren branch walks both collections.
                        record = ctx.Lvl1Entries
                            .Where(x => x.UIMenuLvl1EntryID == id)
                            .Include(i => i.Entries)
                            .ThenInclude(x => x.Widgets)
                            .FirstOrDefault();
                    }
                    else
                    {
                        // The cast to int? makes Max return null on an empty table, so the first
                        // entry gets Order 1. With existing orders 1..4, the new entry gets 5.
                        var maxOrder = ctx.Lvl1Entries.Max(x => (int?)x.Order) ?? 0;
                        record.Order = maxOrder + 1;
                        ctx.Lvl1Entries.Add(record);
                    }

                    record.MenuName = entry.MenuName;
                    record.Icon = entry.Icon;

                    if (rolesSelectionVM != null)
                    {
                        record.RoleIDs = rolesSelectionVM.GetSelectedRoleIDs();
                        if (rolesSelectionVM.OverwriteChildren == true)
                        {
                            // Every second-level child and each of its widget links receives the
                            // same role list as the parent entry.
                            record.Entries.ForEach(a =>
                            {
                                a.RoleIDs = rolesSelectionVM.GetSelectedRoleIDs();
                                a.Widgets.ForEach(b =>
                                {
                                    b.RoleIDs = rolesSelectionVM.GetSelectedRoleIDs();
                                });
                            });
                        }
                    }

                    ctx.SaveChanges();
                }
                // IsLocalUrl is false for null, empty or off-site values, so the redirect never
                // leaves the application.
                if (!Url.IsLocalUrl((string)TempData["returnurl"]))
                {
                    TempData["returnurl"] = "/";
                }
                return Redirect((string)TempData["returnurl"]);
            }

            PopulateRoles4Selection(null, null);

            // Keeps the return URL alive for the resubmitted form after a validation failure.
            TempData.Keep("returnurl");
            return View(entry);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult DeleteLvl1(int id)
        {
            using (IDBCoreContext ctx = service.GetCoreDatabase())
            {
                // Entries is included so the IDs of the child entries are known for the
                // widget-link query below.
                var record = ctx.Lvl1Entries
                    .Include(i => i.Entries)
             .Where(x => x.UIMenuLvl1EntryID == id)
             .FirstOrDefault();
                if (record == null)
                {
                    return NotFound();
                }
                // Collects every widget link that hangs under any child of this entry.
                var wids = ctx.Widget2UIMenus.Include(x => x.UIMenuLvl2Entry)
                    .Where(x => record.Entries.Select(s => s.UIMenuLvl2EntryID).Contains(x.UIMenuLvl2Entry.UIMenuLvl2EntryID))
                    .ToList();
                // Links are removed first, then the children, then the entry itself. All three are
                // committed in one SaveChanges.
                ctx.Widget2UIMenus.RemoveRange(wids);
                ctx.Lvl2Entries.RemoveRange(record.Entries);
                ctx.Lvl1Entries.Remove(record);
                ctx.SaveChanges();
            }
            // TempData holds a return URL only if an editor set it earlier. Otherwise this falls
            // back to "/".
            if (!Url.IsLocalUrl((string)TempData["returnurl"]))
            {
                TempData["returnurl"] = "/";
            }
            return Redirect((string)TempData["returnurl"]);
        }
        public IActionResult EditLvl2(int id, int lvl1id, string returnurl)
        {
            var entry = new UIMenuLvl2Entry();
            if (id > 0)
            {
                using (IDBCoreContext ctx = service.GetCoreDatabase())
                {
                    entry = ctx.Lvl2Entries.Include(x => x.UIMenuLvl1Entry).Where(x => x.UIMenuLvl2EntryID == id).FirstOrDefault();
                    if (entry == null)
                    {
                        return NotFound();
                    }
                    PopulateRoles4Selection(ctx, entry.RoleIDs);
                }
            }
            else
            {
                PopulateRoles4Selection(null, null);
            }
            // The view gets the parent ID, which the POST uses when creating a new entry under
            // that parent.
            ViewBag.lvl1id = lvl1id;
            TempData["returnurl"] = returnurl;
            return View(entry);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult EditLvl2(int id, int lvl1id, UIMenuLvl2Entry entry, RolesSelectionVM rolesSelectionVM)
        {
            if (ModelState.IsValid)
            {
                using (IDBCoreContext ctx = service.GetCoreDatabase())
                {
                    UIMenuLvl2Entry record = new UIMenuLvl2Entry();
                    if (id > 0)
                    {
                        record = ctx.Lvl2Entries.Where(x => x.UIMenuLvl2EntryID == id).Include(i => i.Widgets).FirstOrDefault();
                    }
                    else
                    {
                        // Max runs over all second-level entries, not only this parent's. With
                        // orders 1..9 spread across parents, the new entry gets 10.
                        var maxOrder = ctx.Lvl2Entries.Max(x => (int?)x.Order) ?? 0;
                        record.Order = maxOrder + 1;
                        // Attaches the new entry to its parent. The parent is looked up by the
                        // lvl1id posted with the form.
                        record.UIMenuLvl1Entry = ctx.Lvl1Entries.Where(x => x.UIMenuLvl1EntryID == lvl1id).FirstOrDefault();
                        ctx.Lvl2Entries.Add(record);
                    }

                    record.MenuName = entry.MenuName;
                    record.Icon = entry.Icon;
                    record.TwoCols = entry.TwoCols;

                    if (rolesSelectionVM != null)
                    {
                        record.RoleIDs = rolesSelectionVM.GetSelectedRoleIDs();
                        if (rolesSelectionVM.OverwriteChildren == true)
                        {
                            record.Widgets.ForEach(a =>
                            {
                                a.RoleIDs = rolesSelectionVM.GetSelectedRoleIDs();
                            });
                        }
                    }

                    ctx.SaveChanges();
                }
                if (!Url.IsLocalUrl((string)TempData["returnurl"]))
                {
                    TempData["returnurl"] = "/";
                }
                return Redirect((string)TempData["returnurl"]);
            }
            TempData.Keep("returnurl");
            return View(entry);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult DeleteLvl2(int id)
        {
            using (IDBCoreContext ctx = service.GetCoreDatabase())
            {
                var record = ctx.Lvl2Entries.Where(x => x.UIMenuLvl2EntryID == id).FirstOrDefault();
                if (record == null)
                {
                    return NotFound();
                }
                // Every widget link of this entry is removed before the entry itself.
                var wids = ctx.Widget2UIMenus.Include(x => x.UIMenuLvl2Entry)
                    .Where(x => record.UIMenuLvl2EntryID == x.UIMenuLvl2Entry.UIMenuLvl2EntryID)
                    .ToList();
                ctx.Widget2UIMenus.RemoveRange(wids);
                ctx.Lvl2Entries.Remove(record);
                ctx.SaveChanges();
            }
            if (!Url.IsLocalUrl((string)TempData["returnurl"]))
            {
                TempData["returnurl"] = "/";
            }
            return Redirect((string)TempData["returnurl"]);
        }

        // Placing widgets on a level-2 entry (edit mode of the page). The page service inserts the
        // switched-on devices at the placeholder's Order as a list index, so the widgets of an entry
        // keep the orders 0, 1, 2, ...
        [HttpPost]
        public IActionResult AddWidget(int lvl2id, int widgetid, int order)
        {
            // First throws when either lvl2id or widgetid does not exist.
            using (IDBCoreContext ctx = service.GetCoreDatabase())
            {
                var record = ctx.Lvl2Entries.Include(i => i.Widgets).First(x => x.UIMenuLvl2EntryID == lvl2id);
                var widgets = record.Widgets.OrderBy(x => x.Order).ToList();
                // The new link inherits the entry's role list.
                var added = new Widget2UIMenu { Widget = ctx.Widgets.First(x => x.WidgetID == widgetid), RoleIDs = record.RoleIDs };
                record.Widgets.Add(added);
                // The position is clamped into the list. For three widgets (0, 1, 2), order 5
                // appends at index 3 and order -1 inserts at index 0.
                widgets.Insert(Math.Clamp(order, 0, widgets.Count), added);
                // Rewrites Order as the list index, so inserting at 1 into 0, 1, 2 yields 0, 1, 2,
                // 3 with the old 1 and 2 shifted up.
                widgets.ForEach(x => x.Order = widgets.IndexOf(x));
                ctx.SaveChanges();
            }
            return Content("ok");
        }
        [HttpPost]
        public IActionResult OrderWidgets(int lvl2id, int[] ids)
        {
            using (IDBCoreContext ctx = service.GetCoreDatabase())
            {
                var widgets = ctx.Lvl2Entries.Include(i => i.Widgets).First(x => x.UIMenuLvl2EntryID == lvl2id).Widgets;
                // ids lists link IDs in the new display order, and each link takes its position in
                // that array. For ids [7, 3], link 7 gets 0 and link 3 gets 1. A link missing from
                // ids gets -1.
                widgets.ForEach(x => x.Order = Array.IndexOf(ids, x.W2UIMID));
                ctx.SaveChanges();
            }
            return Content("ok");
        }
        [HttpPost]
        public IActionResult RemoveWidget(int id)
        {
            using (IDBCoreContext ctx = service.GetCoreDatabase())
            {
                // Finds the entry that owns the link. First throws when no entry contains that ID.
                var record = ctx.Lvl2Entries.Include(i => i.Widgets).First(x => x.Widgets.Any(w => w.W2UIMID == id));
                ctx.Widget2UIMenus.Remove(record.Widgets.First(x => x.W2UIMID == id));
                // Renumbers the remaining links from 0. Removing the middle one of 0, 1, 2 leaves
                // 0, 1.
                var widgets = record.Widgets.Where(x => x.W2UIMID != id).OrderBy(x => x.Order).ToList();
                widgets.ForEach(x => x.Order = widgets.IndexOf(x));
                ctx.SaveChanges();
            }
            return Content("ok");
        }
    }
}
