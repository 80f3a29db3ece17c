/*
 * Builds the data the frontend needs to render one menu page or one widget, reading menu entries,
 * widgets and command templates from the core database and log rows from the logs database.
 * GetPage loads the left menu and the selected level-1 entry, strips entries and widgets the role
 * may not see, and fills special widgets through FillDataContainerOnSpecialWidgets. If the menu
 * holds a template-21 widget, LoadAllEnabledWidgets swaps it for one widget per active template-20
 * widget. GetWidget loads a single widget and fills it the same way. Chart and table widgets get
 * JSON built from log rows, with GenerateData shaping chart points.
 */
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.DBContext;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using Seltefen.Base.Helper;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System.Text;
using System.Dynamic;
using Seltefen.Base.Models.Transfer;
using Seltefen.Core.Helper;
using Newtonsoft.Json;
using Seltefen.Base.Models;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics;

namespace Seltefen.Core.Service
{
    public class FrontendGeneratorService : IFrontendGeneratorService
    {
        /// <summary>
        /// Source of the database contexts, the in-memory widget template list, the recent log list
        /// and the persistent log service used throughout.
        /// </summary>
        ISeltefenService _service;
        ILogger _logger;
        
        public FrontendGeneratorService(ISeltefenService service, ILoggerFactory loggerFactory)
        {
            _service = service;
            _logger = loggerFactory.CreateLogger<FrontendGeneratorService>();
        }

        /// <summary>
        /// Returns a page with the left menu only when no level-1 entry matches; otherwise also a
        /// title and the level-2 entries with their widgets. A role ID of 0 or 1 skips every role
        /// filter, while any higher role only keeps items whose RoleIDs contain it.
        /// </summary>
        public TransferCompletePage GetPage(int? id, int RoleID, bool isCloudFromCloud = false, bool? isEditMode = null)
        {
            TransferCompletePage page = new TransferCompletePage();

            UIMenuLvl1Entry selectedMenu = null;

            // Each stage logs its elapsed milliseconds and then restarts the watch, so every log
            // line times one stage rather than a running total.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            using (IDBCoreContext db = _service.GetCoreDatabase())
            {
                _logger.LogInformation("DB Open "+sw.ElapsedMilliseconds+"ms");

                sw.Restart();
                    
                List<UIMenuLvl1Entry> leftMenu = db.Lvl1Entries.OrderBy(x => x.Order).ToList();

                if (RoleID > 1)
                {
                    leftMenu.RemoveAll(x => !x.RoleIDs.Contains(RoleID));
                }

                page.leftMenu = leftMenu;

                _logger.LogInformation("DB Left Menu " + sw.ElapsedMilliseconds + "ms");

                sw.Restart();

                // For a filtered role with no requested ID, the default page is the first level-1
                // entry by Order that the role may see, not simply the first one.
                if (RoleID > 1 && id == null)
                {
                    id = db.Lvl1Entries.OrderBy(x => x.Order).ToList().Find(x => x.RoleIDs.Contains(RoleID))?.UIMenuLvl1EntryID;
                }

                if (id == null)
                {
                    selectedMenu = db.Lvl1Entries.Include(x => x.Entries)
                    .OrderBy(x => x.Order).FirstOrDefault();
                }
                else
                {
                    selectedMenu = db.Lvl1Entries.Include(x => x.Entries)
                    .FirstOrDefault(x => x.UIMenuLvl1EntryID == id);
                }
                _logger.LogInformation("DB Left Menu Entries " + sw.ElapsedMilliseconds + "ms");
                sw.Restart();


                // Nothing beyond the left menu can be built without a selected entry, so the page
                // leaves PageTitle and viewModel unset.
                if (selectedMenu == null) return page;

                if (RoleID > 1)
                {
                    selectedMenu.Entries.RemoveAll(x => !x.RoleIDs.Contains(RoleID));
                }
                
                    // The list is not kept; the query runs so this context tracks the widget
                    // links, widgets, commands and configs, and EF Core's relationship fix-up
                    // fills each entry's Widgets collection that the loops below walk.
                    db.Widget2UIMenus.Where(x => selectedMenu.Entries.Select(y => y.UIMenuLvl2EntryID).Contains(x.UIMenuLvl2Entry.UIMenuLvl2EntryID))
                    .Include(x => x.Widget).ThenInclude(d => d.AssignedSendCommands)
                    .Include(x => x.Widget).ThenInclude(d => d.AssignedReceiveCommands)
                    .Include(x => x.Widget).ThenInclude(d => d.Configs)
                    .OrderBy(x => x.Order).ToList();

                // int.MinValue marks that no template-21 placeholder was found; the later checks
                // test for this value before any index is used.
                int indexOfLvl2Entry = int.MinValue;
                int indexOrder = int.MinValue;
                int indexW2UIMID = int.MinValue;

                _logger.LogInformation("DB obj graph " + sw.ElapsedMilliseconds + "ms");
                sw.Restart();

                // Loading every command template into the same context lets fix-up attach
                // CommandTemplate to the tracked receive commands, which LoadAllEnabledWidgets
                // reads for LastValue.
                List<CommandTemplate> allCmdTpls = db.CommandTemplates.ToList();
                _logger.LogInformation("DB CommandTemplates " + sw.ElapsedMilliseconds + "ms");
                sw.Restart();

                foreach (Widget2UIMenu widget in selectedMenu.Entries.SelectMany(x => x.Widgets)) {

                    if(widget.Widget != null)
                    {
                        // Templates come from the service's list rather than the database, so each
                        // widget's WidgetTemplate is set by hand.
                        widget.Widget.WidgetTemplate = _service.WidgetTemplates.FirstOrDefault(x => x.WidgetTemplateID == widget.Widget.WidgetTemplateID);

                        // When several template-21 widgets exist, each overwrites the saved
                        // position, so the last one met in entry and widget order is used.
                        if (widget.Widget.WidgetTemplateID == 21)
                        {
                            indexOfLvl2Entry = selectedMenu.Entries.IndexOf(widget.UIMenuLvl2Entry);
                            indexOrder = widget.Order;
                            indexW2UIMID = widget.W2UIMID;
                        }
                    }

                }

                

               _logger.LogInformation("DB command of all widgets " + sw.ElapsedMilliseconds + "ms");
                sw.Restart();

                // Widgets are filtered by role only after the template-21 position is taken, so
                // the position is then taken again from the placeholder's place in the filtered
                // list; -1 when the role may not see the placeholder.
                if (RoleID > 1)
                {
                    selectedMenu.Entries.ForEach((fe) =>
                    {
                        fe.Widgets.RemoveAll(x => !x.RoleIDs.Contains(RoleID));
                    });
                    if (indexOfLvl2Entry != int.MinValue)
                    {
                        indexOrder = selectedMenu.Entries[indexOfLvl2Entry].Widgets.FindIndex(x => x.W2UIMID == indexW2UIMID);
                    }
                }
                
                // Runs after the role filter so hidden widgets are not filled. With null args,
                // template-110 widgets get no image, template-100 charts use the default
                // twelve-hour window and template-105 tables show page 0.
                foreach(Widget2UIMenu menuWidget in selectedMenu.Entries.SelectMany(x => x.Widgets))
                {
                    FillDataContainerOnSpecialWidgets(menuWidget.Widget, null, isCloudFromCloud);
                }

                _logger.LogInformation("DB fill datacontainer " + sw.ElapsedMilliseconds + "ms");
                sw.Restart();


                // A negative indexOrder means the role cannot see the placeholder, so no enabled
                // widgets are inserted for it.
                if (indexOfLvl2Entry != int.MinValue && indexOrder >= 0)
                {
                    LoadAllEnabledWidgets(
                    db,
                    ref selectedMenu,
                    allCmdTpls,
                    indexOfLvl2Entry,
                    indexOrder,
                    indexW2UIMID,
                    isEditMode
                );
                    _logger.LogInformation("DB ON LoadAllEnabledWidgets " + sw.ElapsedMilliseconds + "ms");
                    sw.Restart();
                }
            }
            // The context is disposed by now, but the loaded entities stay usable in memory.
            page.PageTitle = selectedMenu.MenuName;
            page.viewModel = selectedMenu.Entries.OrderBy(x => x.Order).ToList();
            _logger.LogInformation("DB last lvl2 entries " + sw.ElapsedMilliseconds + "ms");
            sw.Restart();
            return page;
        }

        /// <summary>
        /// Does nothing in edit mode; only a null or false isEditMode fills in enabled widgets.
        /// Candidates are template-20 widgets not hidden from this list that have at least one
        /// receive command. Each is judged by its first receive command's template value.
        /// </summary>
        public void LoadAllEnabledWidgets(
            IDBCoreContext db,
            ref UIMenuLvl1Entry selectedMenu,
            List<CommandTemplate> allCmdTpls,
            int indexOfLvl2Entry,
            int indexOrder,
            int indexW2UIMID,
            bool? isEditMode
        )
        {
            if (!isEditMode.HasValue || !isEditMode.Value)
            {
                if (selectedMenu.Entries != null && selectedMenu.Entries.Count > 0)
                {
                    List<long> cmdsIds = new List<long>();
                    bool foundOne = false;
                    // The Where runs in the database; ToList materialises the candidates before
                    // their templates are set.
                    foreach (var w in db.Widgets.Include(x => x.AssignedSendCommands)
                .Include(x => x.AssignedReceiveCommands)
                .Include(x => x.Configs).Where(x => x.HideFromEnabledWidgets == false && x.WidgetTemplateID == 20 && x.AssignedReceiveCommands.Count > 0).ToList())
                    {
                        w.WidgetTemplate = _service.WidgetTemplates.FirstOrDefault(x => x.WidgetTemplateID == w.WidgetTemplateID);
                        Widget2ReceiveCommand r2c = w.AssignedReceiveCommands.FirstOrDefault();
                        // A widget counts as enabled when LastValue equals "true" in any letter
                        // case. cmdsIds keeps only the first widget per command template, so two
                        // widgets bound to the same command show once.
                        if (r2c != null && r2c.CommandTemplate.LastValue != null && r2c.CommandTemplate.LastValue.ToLower() == "true" && !cmdsIds.Contains(r2c.CommandTemplateID))
                        {
                            cmdsIds.Add(r2c.CommandTemplateID);
                            Widget2UIMenu res = new Widget2UIMenu();
                            res.Widget = w;
                            res.UIMenuLvl2Entry = selectedMenu.Entries[0];
                            // Every insert uses the same index, so later matches land in front of
                            // earlier ones. For example, with the placeholder at index 2,
                            // inserting A and then B gives B at 2, A at 3 and the placeholder at
                            // 4.
                            selectedMenu.Entries[indexOfLvl2Entry].Widgets.Insert(indexOrder, res);
                            foundOne = true;

                        }
                    }
                    // The placeholder is removed only when at least one widget was inserted;
                    // otherwise it stays in place.
                    if (foundOne)
                    {
                        selectedMenu.Entries[indexOfLvl2Entry].Widgets.RemoveAll(x => x.W2UIMID == indexW2UIMID);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a text-only widget with the placeholder's W2UIMID and inserts it at the
        /// placeholder's position in the same level-2 entry.
        /// </summary>
        private void NoEnabledWidgets(ref UIMenuLvl1Entry selectedMenu, int indexOfLvl2Entry, int indexOrder, int indexW2UIMID)
        {
            Widget w = Seltefen.Base.Helper.WidgetHelper.FastgenTextonly(null, "Keine Geräte eingeschaltet.");
            w.WidgetTemplate = _service.WidgetTemplates.Find(x => x.WidgetTemplateID == w.WidgetTemplateID);
            
            Widget2UIMenu res = new Widget2UIMenu()
            {
                Widget = w,
                UIMenuLvl2Entry = selectedMenu.Entries[0]
            };
            res.W2UIMID = indexW2UIMID;
            selectedMenu.Entries[indexOfLvl2Entry].Widgets.Insert(indexOrder, res);
        }

        /// <summary>
        /// Any exception in loading or filling is caught and logged as a missing widget. The caller
        /// then gets a TransferCompleteWidget whose TWidget may be null or only partly filled. Args
        /// are passed on to the special-widget filling.
        /// </summary>
        public TransferCompleteWidget GetWidget(int id, int RoleID, bool isCloudFromCloud = false, string[] args = null)
        {
            TransferCompleteWidget tcw = new TransferCompleteWidget();
            try
            {
                using (IDBCoreContext db = _service.GetCoreDatabase())
                {
                    // First throws when no widget has this ID, which sends control to the catch
                    // below.
                    tcw.TWidget = db.Widgets.Where(x => x.WidgetID == id)
                        .Include(x => x.AssignedSendCommands)
                        .Include(x => x.AssignedReceiveCommands)
                        .Include(x => x.Configs)
                        .First();
                    tcw.TWidget.WidgetTemplate = _service.WidgetTemplates.FirstOrDefault(x => x.WidgetTemplateID == tcw.TWidget.WidgetTemplateID);

                    // The list is not kept; loading these command templates lets fix-up set
                    // CommandTemplate on the widget's send and receive commands.
                    db.CommandTemplates.Where(x => tcw.TWidget.AssignedSendCommands.Select(i => i.CommandTemplateID).Contains(x.CommandTemplateID) || tcw.TWidget.AssignedReceiveCommands.Select(i => i.CommandTemplateID).Contains(x.CommandTemplateID)).ToList();
                }

                
                
                FillDataContainerOnSpecialWidgets(tcw.TWidget, args, isCloudFromCloud);

               
            }
            catch (Exception)
            {
                _logger.LogError("Widget (" + id + ") not found!");

            }
            return tcw;
        }

        /// <summary>
        /// Sets DataContainer by widget template ID; any other template leaves it unchanged.
        /// Template 50 gets the recent logs, 110 an image, 100 chart JSON and 105 a paged table.
        /// </summary>
        private void FillDataContainerOnSpecialWidgets(Widget w,string[] args, bool isCloudFromCloud = false)
        {
            if (w == null) return;
            
            if (w.WidgetTemplateID == 50)
            {
                w.DataContainer = _service.LastLogs;
            }
            else if (w.WidgetTemplateID == 110)
            {
                int newsize = 0;
                if (args != null)
                {
                    // Image data is produced only when the caller asks with "loadimage"; page
                    // builds pass null args and skip it.
                    if (args.Contains("loadimage"))
                    {
                        // Config 2 holds the image URL and config 4 a fit code: "1", "2" and "3"
                        // map to widths 320, 640 and 1024, and any other value leaves newsize at
                        // 0.
                        string url = w.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 2).Value;
                        string tofit = w.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 4).Value;
                        if (tofit == "1")
                            newsize = 320;
                        else if (tofit == "2")
                            newsize = 640;
                        else if (tofit == "3")
                            newsize = 1024;

                        // A URL not starting with "http" leaves DataContainer unchanged.
                        if (url.StartsWith("http"))
                        {
                            if (isCloudFromCloud)
                            {
#pragma warning disable CS8603 // Possible null reference return.
                                // The cloud path always fetches and resizes, even with newsize 0,
                                // so the image travels inline as base64 rather than as a URL.
                                string base64 = AsyncHelpers.RunSync(() => ImageHelper.ResizeImageFromUrlAsync(url, newsize));
#pragma warning restore CS8603 // Possible null reference return.

                                // Encoding.Unicode is UTF-16, two bytes per char here, so the
                                // 120000 limit allows a base64 string of up to 60000 characters. A
                                // 70000-character string counts 140000 bytes and is replaced by
                                // the message.
                                int ByteCount = Encoding.Unicode.GetByteCount(base64);

                                if (ByteCount > 120000)
                                {
                                    w.DataContainer = "Bild darf max. 120kb haben.";
                                }
                                else
                                {
                                    w.DataContainer = base64;
                                }

                            }
                            else
                            {
                                // Locally the image is resized only when a fit size was chosen;
                                // otherwise the browser gets the bare URL.
                                if(newsize > 0)
                                {
                                    w.DataContainer = AsyncHelpers.RunSync(() => ImageHelper.ResizeImageFromUrlAsync(url, newsize));
                                }
                                else
                                {
                                    w.DataContainer = url;
                                }
                            }
                        }
                    }
                }
                                
            }
            else if (w.WidgetTemplateID == 100)
            {

                using (var db = _service.PersistentLogService.GetLogsDatabase())
                {
                    dynamic result = new ExpandoObject();

                    result.data = new ExpandoObject();
                    result.datetimes = new ExpandoObject();
                    result.data.datasets = new List<object>();
                    // All ranges use local time. At 14:30 the last-12h range runs from 02:30 to
                    // 14:30 and the last-24h range from 14:30 the day before. Today runs from
                    // 00:00:00 to 23:59:59, and yesterday ends one second before today starts.
                    DateTime dt_date = Global.ToLocalDT(DateTime.UtcNow).Date;
                    DateTime dt_last12h = Global.ToLocalDT(DateTime.UtcNow).AddHours(-12);
                    DateTime last12hto = Global.ToLocalDT(DateTime.UtcNow);
                    result.datetimes.last12hfrom = dt_last12h.ToString("dd.MM.yyyy HH:mm:ss");
                    result.datetimes.last12hto = last12hto.ToString("dd.MM.yyyy HH:mm:ss");

                    result.datetimes.last24hfrom = dt_last12h.AddHours(-12).ToString("dd.MM.yyyy HH:mm:ss");


                    result.datetimes.last24hto = last12hto.ToString("dd.MM.yyyy HH:mm:ss");



                    result.datetimes.todayfrom = dt_date.ToString("dd.MM.yyyy HH:mm:ss");
                    result.datetimes.todayto = dt_date.AddDays(1).AddSeconds(-1).ToString("dd.MM.yyyy HH:mm:ss");

                    result.datetimes.yesterdayfrom = dt_date.AddDays(-1).ToString("dd.MM.yyyy HH:mm:ss");
                    result.datetimes.yesterdayto = dt_date.AddSeconds(-1).ToString("dd.MM.yyyy HH:mm:ss");

                    DateTime fromFE = dt_last12h;
                    DateTime toFE = last12hto;

                    // Two args override the default twelve-hour window. They are read with
                    // DateTime.Parse, so a string it cannot parse throws here, outside the try
                    // below.
                    if (args != null && args.Length >= 2)
                    {
                        fromFE = DateTime.Parse(args[0]);
                        toFE = DateTime.Parse(args[1]);
                    }

                    result.datetimes.from = fromFE.ToString("dd.MM.yyyy HH:mm:ss");

                    result.datetimes.to = toFE.ToString("dd.MM.yyyy HH:mm:ss");

                    try
                    {
                        var config = w.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 3);
                        if (config != null)
                        {
                            // Config 3 holds a JSON array whose items give label, borderColor,
                            // pointRadius, fill and key. Each item becomes one chart dataset, and
                            // the border colour doubles as the background colour.
                            dynamic jq = JsonConvert.DeserializeObject<dynamic>(config.Value);
                            foreach (dynamic d in jq)
                            {
                                result.data.datasets.Add(new { label = d.label, borderColor = d.borderColor, pointRadius = d.pointRadius, fill = d.fill == "true" ? true : false, backgroundColor = d.borderColor, data = GenerateData(db, d.key.ToString(), fromFE, toFE) });
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Datasets added before the failure stay, and an error-labelled dataset is
                        // appended after them.
                        result.data.datasets.Add(new { label = "Einstellungen fehlerhaft" });
                    }
                    w.DataContainer = JsonConvert.SerializeObject(result);
                }
            }
            else if (w.WidgetTemplateID == 105)
            {
                using(var db = _service.PersistentLogService.GetLogsDatabase())
                {
                    dynamic result = new ExpandoObject();

                    try
                    {
                        var config = w.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 2);
                        if (config != null)
                        {
                            // The page number comes from args[0] and defaults to 0. A non-numeric
                            // value throws and ends in the error text below.
                            int page = args == null || args.Length == 0 || args[0] == null ? 0 : int.Parse(args[0]);

                            Dictionary<string, string> key2label = new Dictionary<string, string>();
                            List<string> keys = new List<string>();

                            dynamic jq = JsonConvert.DeserializeObject<dynamic>(config.Value);
                            foreach (dynamic d in jq)
                            {
                                keys.Add(d.key.ToString());
                                // Dictionary.Add throws on a repeated key, so two config items
                                // with the same key turn the whole result into the error text.
                                key2label.Add(d.key.ToString(), d.label.ToString());
                            }


                            // Newest rows first, ten per page, so page 2 skips the first 20
                            // matching rows.
                            var logs = db.Logs.AsNoTracking().Where(x => keys.Contains(x.Key)).OrderByDescending(o => o.InsertDate).Skip(10 * page).Take(10);




                            // Values fall back in order: decimal with commas turned into dots,
                            // integer, string, then boolean as "Ja" or "Nein", and "-" when all
                            // are null.
                            result.data = logs.Select(val => new
                            {
                                label = key2label[val.Key],
                                date = Global.ToLocalDT(val.InsertDate).ToString("yyyy-MM-dd HH:mm:ss"),
                                value = val.ValAsDec != null ? val.ValAsDec.ToString().Replace(",", ".") : val.ValAsInt != null ? val.ValAsInt.ToString() : val.ValAsStr != null ? val.ValAsStr : val.ValAsBool != null ? val.ValAsBool.Value.ToString().ToLower().Replace("true", "Ja").Replace("false", "Nein") : "-"
                            }).ToList();

                            // nextpage is always page + 1, whether or not more rows exist.
                            result.nextpage = page + 1;
                        }
                    }
                    catch (Exception ex)
                    {
                        result.data = "Einstellungen fehlerhaft. " + ex.Message;
                    }
                    w.DataContainer = JsonConvert.SerializeObject(result);
                }
            }
        }

        /// <summary>
        /// Returns chart points for one log key, limited to rows strictly between the local from
        /// and to times, which are converted to UTC for the query. True booleans become
        /// overwriteBool and false ones the marker "0null". The marker is resolved below so the
        /// chart draws a step down and then a gap.
        /// </summary>
        private object GenerateData(IDBLogsContext dblog, string Key, DateTime fromFE, DateTime toFE, string overwriteBool = "1")
        {
            var result = dblog.Logs.AsNoTracking().Where(x => x.Key == Key && x.InsertDate > Global.ToUTCDT(fromFE) && x.InsertDate < Global.ToUTCDT(toFE)).
                Select(val => new
                {
                    x = Global.ToLocalDT(val.InsertDate).ToString("yyyy-MM-dd HH:mm:ss"),
                    y = val.ValAsDec != null ? val.ValAsDec.ToString().Replace(",", ".") : val.ValAsInt != null ? val.ValAsInt.ToString() : val.ValAsStr != null ? val.ValAsStr : val.ValAsBool != null ? ((bool)val.ValAsBool ? overwriteBool : "0null") : "0",
                }).ToList();
            int i = 0;
            // For example, with overwriteBool "1", the values 1, 0null, 0null become 1, 1, null,
            // null. The first marker follows a "1", so it becomes "1" and a "null" point with the
            // same time is inserted after it. The second marker follows that "null" and simply
            // becomes "null".
            while ((i = result.FindIndex(i, x => x.y == "0null")) >= 0)
            {
                // In this branch i is not advanced. The next search starts at the rewritten "1",
                // which is no longer a marker, so the loop still moves forward.
                if (i > 0 && result[i - 1].y == overwriteBool)
                {
                    var item = result[i];
                    result[i] = new { item.x, y = overwriteBool };
                    result.Insert(i + 1, new { item.x, y = "null" });
                    
                }
                else
                {
                    var item = result[i];
                    result[i] = new { item.x, y = "null" };
                    i++;
                }
            }
            return result;
        }
    }
}
