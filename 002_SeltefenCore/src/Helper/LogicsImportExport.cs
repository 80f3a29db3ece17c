/*
 * Moves a logic and the records it depends on between databases as one JSON document. Export loads
 * the logic and scans its operator JSON for "customPickerCmd" properties. From these it gathers
 * the referenced command templates, the widgets linked to them through send and receive links, and
 * the two-level menu entries that show those widgets, giving every record a GlobalUID if it lacks
 * one. Import resets local keys and matches records by GlobalUID to update or insert them, then
 * rewrites the operator references back to local command IDs. Commands are stored before logics
 * and widgets, and widgets before menus, because each later step looks up rows the earlier step
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.ImportExport;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Seltefen.Core.Helper
{
    /// <summary>
    /// Both methods are static and keep no state; each opens its own database context from the
    /// service and disposes it before building its result.
    /// </summary>
    public class LogicsImportExport
    {
        ///<summary>
        ///Returns a Tuple where first is the JSON data and second is the filename
        ///</summary>
        ///<param name="service">The <see cref="ISeltefenService" /> to get the database from.</param>
        ///<param name="LogicID">The logic id to export.</param>
        public static Tuple<string, string> Export(ISeltefenService service, long LogicID)
        {
            var ic = new ImportExportContainer();
            var logic = service.LogicsService.GetAll(false).Find(x => x.LogicID == LogicID)!;
            // The GlobalUID is saved at once, so every later export of this logic carries the same
            // identifier, which Import uses to update the logic rather than duplicate it.
            logic.GlobalUID = logic.GlobalUID ?? Guid.NewGuid().ToString();
            service.LogicsService.SaveLogic(logic);

            // The "operators" property of the parsed Data holds the operator graph whose
            // properties are scanned below.
            var o = JsonConvert.DeserializeObject<JObject>(logic.Data)!;
            List<Widget2UIMenu> w2uis;
            List<UIMenuLvl2Entry> lvl2;
            List<UIMenuLvl1Entry> lvl1;            
            using (var db = service.GetCoreDatabase())
            {
                // Three levels: each operator property under "operators", its value object, then
                // that object's members. Only a customPickerCmd that is a direct member of an
                // operator's value object is handled; deeper nesting is not visited.
                foreach (var node in o["operators"]!.Children())
                {
                    foreach (var valNode in node)
                    {
                        foreach (var child in valNode)
                        {
                            var prop = child as JProperty;
                            if (prop != null && prop.Name == "customPickerCmd")
                            {
                                // The property holds a local CommandTemplateID as text. int.Parse
                                // throws on a non-integer value, and First throws if no template
                                // has that ID.
                                var usedCT = db.CommandTemplates.First(x => x.CommandTemplateID == int.Parse(prop.Value.ToString()));
                                usedCT.GlobalUID = usedCT.GlobalUID ?? Guid.NewGuid().ToString();
                                // A context with tracking returns one instance per row, so a
                                // command used by several operators ends up in the list once.
                                if (!ic.Commands.Contains(usedCT)) ic.Commands.Add(usedCT);
                                // The ID is swapped for the GlobalUID only in the exported copy.
                                // The stored logic keeps its IDs because SaveLogic ran before this
                                // rewrite and is not called again.
                                prop.Value = usedCT.GlobalUID;
                                
                                // Configs are loaded with each widget so they are written into the
                                // container and recreated on import.
                                var w2ss = db.Widget2SendCommands.Include(i => i.Widget).ThenInclude(i2 => i2.Configs)
                                    .Where(x => x.CommandTemplateID == usedCT.CommandTemplateID);
                                
                                foreach (var item in w2ss)
                                {
                                    // Link rows receive GlobalUIDs as well, persisted by the
                                    // SaveChanges below, although only the widgets themselves go
                                    // into the container.
                                    item.GlobalUID = item.GlobalUID ?? Guid.NewGuid().ToString();
                                    if(item.Widget != null)
                                    {
                                        item.Widget.GlobalUID = item.Widget.GlobalUID ?? Guid.NewGuid().ToString();
                                        if (!ic.Widgets.Contains(item.Widget)) ic.Widgets.Add(item.Widget);
                                    }
                                }

                                var w2rs = db.Widget2ReceiveCommands.Include(i => i.Widget).ThenInclude(i2 => i2.Configs)
                                    .Where(x => x.CommandTemplateID == usedCT.CommandTemplateID);

                                foreach (var item in w2rs)
                                {
                                    item.GlobalUID = item.GlobalUID ?? Guid.NewGuid().ToString();
                                    if (item.Widget != null)
                                    {
                                        item.Widget.GlobalUID = item.Widget.GlobalUID ?? Guid.NewGuid().ToString();
                                        if (!ic.Widgets.Contains(item.Widget)) ic.Widgets.Add(item.Widget);
                                    }
                                }
                            }
                        }
                    }
                }
                // Persists every GlobalUID assigned in the loop, so the next export of these
                // records reuses them.
                db.SaveChanges();

                // Each widget is in ic.Widgets once, however many commands reach it.
                var allWidgetGlobalUIDs = ic.Widgets.Select(x => x.GlobalUID).ToList();
                // Menu links whose widget is among the exported widgets, together with their
                // level-2 and level-1 parent entries.
                w2uis = db.Widget2UIMenus
                    .Include(i => i.UIMenuLvl2Entry)
                    .ThenInclude(u => u.UIMenuLvl1Entry)
                    .Where(x => allWidgetGlobalUIDs.Contains(x.Widget.GlobalUID))
                    .ToList();

                // Distinct relies on the tracked instances being shared. For example, three
                // widgets under one level-2 entry of one level-1 entry give one item in lvl2 and
                // one in lvl1.
                lvl2 = w2uis.Select(x => x.UIMenuLvl2Entry)
                    .Distinct()
                    .ToList();
                lvl1 = lvl2.Select(x => x.UIMenuLvl1Entry)
                    .Distinct()
                    .ToList();

                // These GlobalUIDs are persisted by the next SaveChanges, before the menu graph is
                // trimmed for output.
                w2uis.ForEach(x => x.GlobalUID = x.GlobalUID ?? Guid.NewGuid().ToString());
                lvl2.ForEach(x => x.GlobalUID = x.GlobalUID ?? Guid.NewGuid().ToString());
                lvl1.ForEach(x => x.GlobalUID = x.GlobalUID ?? Guid.NewGuid().ToString());
                db.SaveChanges();
            }

            // Blanks the runtime state so the file carries definitions only. This runs after the
            // context is disposed, so the stored values are untouched.
            ic.Commands.ForEach(x =>
            {
                x.LastValue = "";
                x.LastValueChanged = default(DateTime?);
            });

            // The JSON with GlobalUIDs replaces Data only on the in-memory logic that goes into
            // the container.
            logic.Data = JsonConvert.SerializeObject(o, Formatting.Indented);
            ic.UILvl1.AddRange(lvl1);
            foreach (var l1 in ic.UILvl1)
            {
                if (l1.Entries != null)
                {
                    foreach (var l2 in l1.Entries)
                    {
                        if (l2.Widgets != null)
                        {
                            // Keeps only the links whose GlobalUID was in the query result above.
                            // Any other link reachable through the loaded navigation properties is
                            // dropped from the output.
                            l2.Widgets.RemoveAll(x => w2uis.Select(s => s.GlobalUID).Contains(x.GlobalUID) == false);
                            foreach (var l2o in l2.Widgets)
                            {
                                // Each kept link's widget is replaced by a stub that holds only
                                // its GlobalUID. This way the menu section refers to widgets
                                // already listed in the container instead of repeating them, and
                                // Import resolves the stub against the widgets it has stored.
                                var guid = l2o.Widget.GlobalUID;
                                l2o.Widget = new Widget() { GlobalUID = guid };
                            }
                        }
                    }
                    // A level-2 entry left without widgets is dropped. A level-1 entry whose
                    // level-2 entries were all dropped is still exported.
                    l1.Entries.RemoveAll(x => x.Widgets.Count == 0);
                }
            }
            ic.Logics.Add(logic);

            // The container holds the commands, widgets, menu entries and this single logic. The
            // logic name is returned separately for use as the file name.
            var json = JsonConvert.SerializeObject(ic, Formatting.Indented);

            return new Tuple<string, string>(json, logic.LogicName);            
        }

        ///<summary>
        ///Imports the JSON data. See Returns for more info.
        ///</summary>
        ///<returns>
        ///Returns a summary of the imported items, or an error message starting with "Fehler".
        ///</returns>
        ///<param name="service">The <see cref="ISeltefenService" /> to get the database from.</param>
        ///<param name="data">The data as a JSON fomat following the <see cref="ImportExportContainer" />.</param>
        public static string Import(ISeltefenService service, string data)
        {
            string result = "";
            try
            {
                // Malformed JSON throws and reaches the catch below. Input such as the literal
                // null deserializes to null and is reported here.
                var importedData = JsonConvert.DeserializeObject<ImportExportContainer>(data);
                if(importedData == null)
                {
                    result = "Fehler: Daten konnten nicht gelesen werden.";
                    return result;
                }

                // Counters feed the summary text. Menu entries are imported but not counted.
                int newCount = 0;
                int updateCount = 0;
                int logicNewCount = 0;
                int logicUpdateCount = 0;
                int widgetNewCount = 0;
                int widgetUpdateCount = 0;
                using (var db = service.GetCoreDatabase())
                {
                    foreach (var cmd in importedData.Commands)
                    {
                        // With the key at zero, the database assigns a fresh key on insert instead
                        // of reusing the source database's ID.
                        cmd.CommandTemplateID = 0; //refresh to import and not map
                        var ex = db.CommandTemplates.FirstOrDefault(x => x.GlobalUID == cmd.GlobalUID);
                        if (ex == null)
                        {
                            ex = db.CommandTemplates.Add(cmd).Entity;
                            newCount++;
                        }
                        else
                        {
                            // Only these fields are copied, so LastValue and LastValueChanged on
                            // an existing command keep their local values.
                            ex.Command = cmd.Command;
                            ex.Description = cmd.Description;
                            ex.DeviceID = cmd.DeviceID;
                            ex.GlobalUID = cmd.GlobalUID;
                            ex.LogicModes = cmd.LogicModes;
                            ex.Name = cmd.Name;
                            ex.NeededValueType = cmd.NeededValueType;
                            ex.NeededValueTypeDefinition = cmd.NeededValueTypeDefinition;
                            ex.ReadOnly = cmd.ReadOnly;
                            ex.Type = cmd.Type;
                            updateCount++;
                        }
                    }
                    // Saved before logics are processed, because the reference rewrite below looks
                    // commands up by GlobalUID and needs their final CommandTemplateID.
                    db.SaveChanges();

                    foreach (var logic in importedData.Logics)
                    {
                        logic.LogicID = 0; //refresh to import and not map
                        var ex = db.Logics.FirstOrDefault(x => x.GlobalUID == logic.GlobalUID);
                        if (ex == null)
                        {
                            ex = db.Logics.Add(logic).Entity;
                            logicNewCount++;
                        }
                        else
                        {
                            ex.Data = logic.Data;
                            ex.LogicName = logic.LogicName;
                            logicUpdateCount++;
                        }

                        // Reads ex.Data, which for both new and updated logics now holds the
                        // imported JSON with GlobalUIDs in customPickerCmd.
                        var o = JsonConvert.DeserializeObject<JObject>(ex.Data)!;
                        foreach (var node in o["operators"]!.Children())
                        {
                            foreach (var valNode in node)
                            {
                                foreach (var child in valNode)
                                {
                                    var prop = child as JProperty;
                                    if (prop != null && prop.Name == "customPickerCmd")
                                    {
                                        var AGUID = prop.Value.ToString();
                                        // First throws when a GlobalUID matches no command in the
                                        // file or the database. That aborts the import with an
                                        // error message, but rows saved by earlier SaveChanges
                                        // calls remain.
                                        var usedCT = db.CommandTemplates.First(x => x.GlobalUID == AGUID);
                                        // For example, a GlobalUID whose command received ID 57 in
                                        // this database is replaced by the number 57.
                                        prop.Value = usedCT.CommandTemplateID;
                                    }
                                }
                            }
                        }
                        ex.Data = JsonConvert.SerializeObject(o, Formatting.Indented);
                        db.SaveChanges();
                    }

                    foreach (var w in importedData.Widgets)
                    {
                        // All keys and foreign keys from the file are zeroed, so config and link
                        // rows are inserted with new keys.
                        w.WidgetID = 0;
                        w.Configs.ForEach(x => x.WidgetConfigID = 0);
                        w.AssignedReceiveCommands.ForEach(x => x.W2RCID = 0);
                        w.AssignedReceiveCommands.ForEach(x => x.WidgetID = 0);
                        w.AssignedReceiveCommands.ForEach(x => x.CommandTemplateID = 0);
                        // Each link's command is replaced by the tracked row with the same
                        // GlobalUID. The link then points at the command stored above instead of
                        // adding a copy from the file; First throws if none exists.
                        w.AssignedReceiveCommands.ForEach(x => x.CommandTemplate = db.CommandTemplates.First(c => c.GlobalUID == x.CommandTemplate.GlobalUID));
                        w.AssignedSendCommands.ForEach(x => x.W2SCID = 0);
                        w.AssignedSendCommands.ForEach(x => x.WidgetID = 0);
                        w.AssignedSendCommands.ForEach(x => x.CommandTemplateID = 0);
                        w.AssignedSendCommands.ForEach(x => x.CommandTemplate = db.CommandTemplates.First(c => c.GlobalUID == x.CommandTemplate.GlobalUID));

                        // Loads an existing widget with its child collections so they can be
                        // replaced wholesale.
                        var ex = db.Widgets.Include(x => x.Configs)
                            .Include(x => x.AssignedReceiveCommands)
                            .Include(x => x.AssignedSendCommands)                            
                            .FirstOrDefault(x => x.GlobalUID == w.GlobalUID);
                        if(ex == null)
                        {
                            ex = db.Widgets.Add(w).Entity;
                            widgetNewCount++;
                        }
                        else
                        {
                            // Old config rows are deleted and the imported ones, with keys zeroed
                            // above, are added as new rows.
                            db.WidgetConfig.RemoveRange(ex.Configs);
                            ex.Configs.Clear();
                            ex.Configs.AddRange(w.Configs);
                            ex.EditModeInfo = w.EditModeInfo;
                            ex.GlobalUID = w.GlobalUID;
                            ex.HideFromEnabledWidgets = w.HideFromEnabledWidgets;
                            ex.PredefinedID = w.PredefinedID;
                            // Both link lists are replaced by the imported links, in the order the
                            // two helper methods return.
                            ex.AssignedReceiveCommands.Clear();
                            ex.AssignedReceiveCommands.AddRange(w.AssignedReceiveCommandsOrdered());
                            ex.AssignedSendCommands.Clear();
                            ex.AssignedSendCommands.AddRange(w.AssignedSendCommandsOrdered());
                            widgetUpdateCount++;
                        }
                        // Saved per widget, so the menu step below can find every imported widget
                        // by GlobalUID.
                        db.SaveChanges();
                    }

                    foreach (var lvl1 in importedData.UILvl1)
                    {
                        lvl1.UIMenuLvl1EntryID = 0;
                        lvl1.Entries.ForEach(x => x.UIMenuLvl2EntryID = 0);
                        // Zeroes the keys of the whole menu graph from the file before it is
                        // matched or added.
                        lvl1.Entries.SelectMany(x => x.Widgets).ToList().ForEach(x => x.W2UIMID = 0);

                        var ex = db.Lvl1Entries.FirstOrDefault(x => x.GlobalUID == lvl1.GlobalUID);
                        if (ex == null)
                        {
                            ex = lvl1;
                            // Adding the level-1 entry also adds every level-2 entry and widget
                            // link reachable from it, including the widget stubs from the file.
                            db.Lvl1Entries.Add(ex);
                        }
                        else
                        {
                            ex.Icon = lvl1.Icon;
                            ex.MenuName = lvl1.MenuName;
                            ex.Order = lvl1.Order;
                            ex.OverwrittenURL = lvl1.OverwrittenURL;
                        }
                        db.SaveChanges();

                        foreach (var lvl2 in lvl1.Entries)
                        {
                            // When the level-1 entry was new, its level-2 entries were saved with
                            // it at the SaveChanges above and are found here. The insert branch
                            // therefore runs only for level-2 entries missing under an existing
                            // level-1 entry.
                            var exl2 = db.Lvl2Entries
                                .Include(x => x.Widgets)
                                .FirstOrDefault(x => x.GlobalUID == lvl2.GlobalUID);
                            if(exl2 == null)
                            {
                                lvl2.UIMenuLvl2EntryID = 0;
                                // The new level-2 entry is attached to the tracked level-1 row,
                                // not to the copy from the file.
                                lvl2.UIMenuLvl1Entry = ex;
                                exl2 = db.Lvl2Entries.Add(lvl2).Entity;
                                db.SaveChanges();
                            }
                            // Copied in both branches and saved by the SaveChanges after the loop.
                            exl2.Icon = lvl2.Icon;
                            exl2.MenuName = lvl2.MenuName;
                            exl2.Order = lvl2.Order;
                            exl2.TwoCols = lvl2.TwoCols;

                            foreach (var lvl2ui in lvl2.Widgets)
                            {
                                lvl2ui.Widget = db.Widgets.FirstOrDefault(f => f.GlobalUID == lvl2ui.Widget.GlobalUID)!;
                                // A link is added only when no link with its GlobalUID exists yet.
                                // Existing links keep their Order and widget.
                                if(db.Widget2UIMenus.FirstOrDefault(x =>x.GlobalUID == lvl2ui.GlobalUID) == null)
                                {
                                    exl2.Widgets.Add(new()
                                    {
                                        GlobalUID = lvl2ui.GlobalUID,
                                        Order = lvl2ui.Order,
                                        Widget = db.Widgets.FirstOrDefault(f => f.GlobalUID == lvl2ui.Widget.GlobalUID)!
                                    });
                                }
                            }                            
                        }
                    }

                    db.SaveChanges();
                    // Deletes every widget in the table whose WidgetTemplateID is 0, not only
                    // widgets from this import.
                    db.Widgets.RemoveRange(db.Widgets.Where(x => x.WidgetTemplateID == 0));
                    db.SaveChanges();
                }

                // Reloads the logics so the running service works with the imported data.
                service.LogicsService.LoadAll2Memory();
                result = $"Logik importiert. \r\n{newCount} neue Kommandos. \r\n{updateCount} aktualisierte Kommandos. \r\n{logicNewCount} neue Logiken. \r\n{logicUpdateCount} aktualisierte Logiken.\r\n{widgetNewCount} neue Widgets.\r\n{widgetUpdateCount} aktualisierte Widgets.";
            }
            catch (Exception ex)
            {
                // Each SaveChanges commits on its own, so steps completed before the exception
                // stay in the database.
                result = "Fehler: " + ex.Message;
            }
            return result;
        }

    }
}
