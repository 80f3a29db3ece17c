/*
 * Builds the fixed catalogue of widget templates, and creates, links and stores widget rows
 * through an IDBCoreContext. CreateDefaultWidgets returns the templates, and their integer IDs and
 * per-template config IDs are the keys the Fastgen methods write into. Each Fastgen method picks a
 * template ID, turns its arguments into WidgetConfig rows through CreateWidgetConfig, and resolves
 * command names to CommandTemplate rows through CreateWidget2SendCommand and
 * CreateWidget2ReceiveCommand. The widget a Fastgen method returns is not stored:
 * SaveOrUpdateWidget inserts it or overwrites the widget with the same PredefinedID, and Map links
 * a widget to a menu entry. Only SaveOrUpdateWidget, and only when asked, calls SaveChanges.
 */
using Seltefen.Base.Models;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.DBContext;
using Seltefen.Base.Models.Widgets;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seltefen.Base.Helper
{
    /// <summary>
    /// Holds only static methods and no fields, so every method works solely on its arguments and
    /// the database context passed in.
    /// </summary>
    public class WidgetHelper
    {
        /// <summary>
        /// Builds a new list on every call, so a caller that changes the returned templates does
        /// not affect later calls. Within each template the config entries are numbered from 1, so
        /// the same WidgetTemplateConfigID means a different setting in different templates. The
        /// Fastgen methods below write their values under these per-template numbers.
        /// </summary>
        public static List<WidgetTemplate> CreateDefaultWidgets(bool forceReinit = false)
        {

            // The list is not in ID order, and only the uniqueness of WidgetTemplateID is checked
            // below. Templates with IsUseableForUser set to false are still part of the list.
            // Where Order is set, it differs from the config ID. In the first template, sorting by
            // Order gives config IDs 1, 2, 7, 3, 4, 5, 6, which places icon config 7 right after
            // icon config 2.
            List<WidgetTemplate> wds = new List<WidgetTemplate>()
            {
new WidgetTemplate()
{
// FastgenSwitch uses this template. It writes the given icon into config 2 and the on/off
// counterpart of that icon into config 7. It writes OverwriteOn, OverwriteOff, HideOn and HideOff
// into configs 3 to 6.
WidgetTemplateID=20,
Title="Ein/Aus Schalter",
Description="",
ComponentName="OnOffWithState",
WidgetSendTypes=WidgetTemplateCmdType.Build(WidgetValueTypes.TrueOrFalse,"Zu sendendes Command",true),
WidgetReceiveTypes=WidgetTemplateCmdType.Build(WidgetValueTypes.TrueOrFalse,"Statusanzeige",false),
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,Order=1,ReadableName="Titel", Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=2,Order=2,ReadableName="Icon aktiv",CfgType=WidgetTemplateConfigTypes.IconSelection},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=3,Order=4,ReadableName="Aktiv-Text statt Icon" },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=4,Order=5,ReadableName="Inaktiv-Text statt Icon" },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=5,Order=6,ReadableName="Aktiv-Button verstecken",CfgType=WidgetTemplateConfigTypes.CheckBox },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=6,Order=7,ReadableName="Inaktiv-Button verstecken",CfgType=WidgetTemplateConfigTypes.CheckBox},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=7,Order=3,ReadableName="Icon inaktiv",CfgType=WidgetTemplateConfigTypes.IconSelection}
}
},
new WidgetTemplate()
{
WidgetTemplateID=3,
Title="Werteanzeige",
Description="Anzeige für zB Temperatur oder Status",
ComponentName="Simple",
WidgetReceiveTypes=WidgetTemplateCmdType.Build(new WidgetValueTypes[]{WidgetValueTypes.Decimal,WidgetValueTypes.IntegerValue,WidgetValueTypes.TrueOrFalse,WidgetValueTypes.StringText,
                                                                    WidgetValueTypes.Range0to100,WidgetValueTypes.Range0to255,WidgetValueTypes.RangeM128to127,WidgetValueTypes.RangeM7to7},"Anzuzeigenden Wert",true),
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,Order=1,ReadableName="Titel", Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=2,Order=2,ReadableName="Icon aktiv",CfgType=WidgetTemplateConfigTypes.IconSelection},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=3,Order=4,ReadableName="Suffix" },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=4,Order=5,ReadableName="Ein-Bezeichnung überschreiben" },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=5,Order=6,ReadableName="Aus-Bezeichnung überschreiben" },  
new WidgetTemplateConfig() {  WidgetTemplateConfigID=6,Order=3,ReadableName="Icon inaktiv",CfgType=WidgetTemplateConfigTypes.IconSelection},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=7,Order=7,ReadableName="Optionen (Wert|Text pro Zeile) *optional",CfgType=WidgetTemplateConfigTypes.StringMultiLine,Required=false}
}
},
new WidgetTemplate()
{
WidgetTemplateID=30,
Title="Jalousie/Rolladen",
Description="Fahren und Lamelle mit Endlage",
ComponentName="RaffWithEndPos",
WidgetReceiveTypes=WidgetTemplateCmdType.Merge
                                                (WidgetTemplateCmdType.Build(WidgetValueTypes.TrueOrFalse,"Status oben",false).First(),
                                                 WidgetTemplateCmdType.Build(WidgetValueTypes.TrueOrFalse,"Status unten",false).First()),
WidgetSendTypes=WidgetTemplateCmdType.Merge
                                                (WidgetTemplateCmdType.Build(WidgetValueTypes.TrueOrFalse,"Fahren (Ein/Aus)",true).First(),
                                                 WidgetTemplateCmdType.Build(WidgetValueTypes.TrueOrFalse,"Lamellen, Stop",true).First()),
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,ReadableName="Titel", Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=2,ReadableName="Icon",CfgType=WidgetTemplateConfigTypes.IconSelection},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=3,ReadableName="Stop- statt Lamellen-Buttons", CfgType=WidgetTemplateConfigTypes.CheckBox}
}
},
new WidgetTemplate()
{
WidgetTemplateID=40,
Title="Slider",
Description="Slider für 0-100%",
ComponentName="Slider",
WidgetSendTypes=WidgetTemplateCmdType.Build(WidgetValueTypes.Range0to100,"Wert",true),
WidgetReceiveTypes=WidgetTemplateCmdType.Build(WidgetValueTypes.Range0to100,"Wert Status",false),
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,ReadableName="Titel", Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=2,ReadableName="Icon",CfgType=WidgetTemplateConfigTypes.IconSelection}
}
},
new WidgetTemplate()
{
WidgetTemplateID=1,
Title="Überschrift/Text",
Description="",
ComponentName="Simple",
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,ReadableName="Titel", Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=2,ReadableName="Teaser"}
}
},
new WidgetTemplate()
{
WidgetTemplateID=5,
Title="Link",
Description="Link auf URL",
ComponentName="Simple",
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,ReadableName="Titel", Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=2,ReadableName="Url"},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=3,ReadableName="Linkziel",CfgType=WidgetTemplateConfigTypes.OptionsSingle,OptionItems=new List<KeyValuePair<string,string>>{new KeyValuePair<string,string>("1","Normal"),new KeyValuePair<string,string>("2","iFrame"),new KeyValuePair<string,string>("3","Neues Fenster")}}
}
}
,
new WidgetTemplate()
{
WidgetTemplateID=21,
Title="Alle aktivieren Schalter",
Description="Alle Ein/Aus Schalter die auf Ein sind",
ComponentName="EnabledSwitches",
WidgetTemplateConfigs= new List<WidgetTemplateConfig>(),
IsUseableForUser = false
}
,
new WidgetTemplate()
{
WidgetTemplateID=45,
Title="Stepper",
Description="Numerische Werteschalter",
ComponentName="Stepper",
WidgetSendTypes=WidgetTemplateCmdType.Build(WidgetValueTypes.IntegerValue,"Wert",true),
WidgetReceiveTypes=WidgetTemplateCmdType.Build(WidgetValueTypes.IntegerValue,"Wert Status",false),
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,ReadableName="Titel", Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=2,ReadableName="Icon",CfgType=WidgetTemplateConfigTypes.IconSelection},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=3,ReadableName="Initialer Wert",Required=true }
}
}        ,
new WidgetTemplate()
{
WidgetTemplateID=46,
Title="Stepper Dezimal",
Description="Numerische Werteschalter mit Dezimalsprüngen",
ComponentName="StepperDecimal",
WidgetSendTypes=WidgetTemplateCmdType.Build(WidgetValueTypes.Decimal,"Wert",true),
WidgetReceiveTypes=WidgetTemplateCmdType.Build(WidgetValueTypes.Decimal,"Wert Status",false),
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,ReadableName="Titel", Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=2,ReadableName="Icon",CfgType=WidgetTemplateConfigTypes.IconSelection},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=3,ReadableName="Initialer Wert",CfgType=WidgetTemplateConfigTypes.StringSingleLine,Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=4,ReadableName="Schritt Wert (zB 0.5)",HelpText="Punkt statt Komma verwenden!",CfgType=WidgetTemplateConfigTypes.StringSingleLine,Required=true},
}
},
new WidgetTemplate()
{
WidgetTemplateID=48,
Title="Dropdown",
Description="Auswahlmenü",
ComponentName="Dropdown",
WidgetSendTypes=WidgetTemplateCmdType.Build(new WidgetValueTypes[]{WidgetValueTypes.IntegerValue,WidgetValueTypes.Range0to100,WidgetValueTypes.Range0to255,WidgetValueTypes.RangeM128to127,WidgetValueTypes.RangeM7to7,  WidgetValueTypes.Decimal},"Wert",true),
WidgetReceiveTypes=WidgetTemplateCmdType.Build(new WidgetValueTypes[]{WidgetValueTypes.IntegerValue,WidgetValueTypes.Range0to100,WidgetValueTypes.Range0to255,WidgetValueTypes.RangeM128to127,WidgetValueTypes.RangeM7to7,WidgetValueTypes.Decimal},"Wert Status",false),
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,ReadableName="Titel", Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=2,ReadableName="Icon",CfgType=WidgetTemplateConfigTypes.IconSelection},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=3,ReadableName="Initialer Wert",CfgType=WidgetTemplateConfigTypes.StringSingleLine,Required=false},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=4,ReadableName="Optionen (Wert|Text pro Zeile)",CfgType=WidgetTemplateConfigTypes.StringMultiLine,Required=true},
}
},
new WidgetTemplate()
{
WidgetTemplateID=50,
Title="Last LogView",
Description="Liefert letzte Commands",
ComponentName="Log",
IsUseableForUser = false
}
,
new WidgetTemplate()
{
WidgetTemplateID=100,
Title="Chart",
Description="Grafische Darstellung der erfassten Protokolldaten unter Abläufe/Logiken",
ComponentName="Chart",
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,Order=10,ReadableName="Titel", Required=true },
new WidgetTemplateConfig(){WidgetTemplateConfigID=2,Order=20,ReadableName="Diagrammtyp",Required=true, CfgType=WidgetTemplateConfigTypes.OptionsSingle,OptionItems=new List<KeyValuePair<string, string>>(){new KeyValuePair<string, string>("line", "Linien"),new KeyValuePair<string, string>("bar", "Balken"),new KeyValuePair<string, string>("scatter", "Scatter")}},
new WidgetTemplateConfig(){WidgetTemplateConfigID=3,Order=30,ReadableName="Anzuzeigende Werte",Required=true, CfgType=WidgetTemplateConfigTypes.ProtocolChartSelector}
}
},
new WidgetTemplate()
{
WidgetTemplateID=105,
Title="Protokoll",
Description="Anzeige der erfassten Protokolldaten unter Abläufe/Logiken",
ComponentName="Protocol",
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,Order=10,ReadableName="Titel", Required=true },
new WidgetTemplateConfig(){WidgetTemplateConfigID=2,Order=30,ReadableName="Anzuzeigende Werte",Required=true, CfgType=WidgetTemplateConfigTypes.ProtocolLogSelector}

}
},
new WidgetTemplate()
{
WidgetTemplateID=110,
Title="Bild",
Description="Einzelbild mit Aktualisierungsintervall (zB WebCam)",
ComponentName="Image",
WidgetTemplateConfigs= new List<WidgetTemplateConfig>()
{
new WidgetTemplateConfig(){WidgetTemplateConfigID=1,ReadableName="Titel", Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=2,ReadableName="Bild URL",CfgType=WidgetTemplateConfigTypes.StringSingleLine,Required=true },
new WidgetTemplateConfig() {  WidgetTemplateConfigID=3,ReadableName="Aktualisierungsintervall",CfgType=WidgetTemplateConfigTypes.OptionsSingle,Required=true,OptionItems=new List<KeyValuePair<string,string>>{new KeyValuePair<string,string>("0","nicht automatisch Aktualisieren"),new KeyValuePair<string,string>("1","1 Sekunde"),new KeyValuePair<string,string>("2","2 Sekunde"),new KeyValuePair<string,string>("3","3 Sekunde"),new KeyValuePair<string,string>("4","4 Sekunde"),new KeyValuePair<string,string>("5","5 Sekunden"),new KeyValuePair<string,string>("7","7 Sekunde"),new KeyValuePair<string,string>("10","10 Sekunden"),new KeyValuePair<string,string>("30","30 Sekunden"),new KeyValuePair<string,string>("60","1 Minute"),new KeyValuePair<string,string>("120","2 Minuten"),new KeyValuePair<string,string>("300","5 Minuten"),new KeyValuePair<string,string>("600","10 Minuten")}},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=4,ReadableName="Bild verkleinern",CfgType=WidgetTemplateConfigTypes.OptionsSingle,Required=true,OptionItems=new List<KeyValuePair<string,string>>{new KeyValuePair<string,string>("0","Original"),new KeyValuePair<string,string>("1","Klein (max. 320px)"),new KeyValuePair<string,string>("2","Mittel (max. 640px)"),new KeyValuePair<string,string>("3","Groß (max. 1024px)")}},
new WidgetTemplateConfig() {  WidgetTemplateConfigID=5,ReadableName="Icon",CfgType=WidgetTemplateConfigTypes.IconSelection}
}
},


new WidgetTemplate()
{
WidgetTemplateID=2,
Title="Abstand",
Description="",
ComponentName="Simple",
WidgetTemplateConfigs= new List<WidgetTemplateConfig>(),
IsUseableForUser = false
}


            };
            // Groups the templates by ID and drops the first member of each group, so anything
            // left over is a repeat. Example: two templates with ID 20 form a group of two,
            // Skip(1) leaves one, the count is 1 and the exception is thrown. Config IDs inside a
            // template are not checked.
            if ((from s in wds
                 group s by s.WidgetTemplateID into grp
                 select grp.Skip(1)).SelectMany(s => s).Count() > 0)
            {
                // Every call throws while the literal above contains a repeated template ID.
                throw new Exception("Error duplicate WidgetTemplateID found!");
            }

            // This point is reached only when all template IDs in the list are distinct.
            return wds;
        }

        /// <summary>
        /// Creates a menu link without touching the database. When a list is passed in, the link is
        /// also appended to it, so a caller can collect several links before storing them. Widget
        /// and order default to null and 1.
        /// </summary>
        public static Widget2UIMenu Map(UIMenuLvl2Entry lvl2a, int order = 1, List<Widget2UIMenu> assign = null, Widget w1 = null)
        {
            var ass = new Widget2UIMenu() { UIMenuLvl2Entry = lvl2a, Widget = w1, Order = order };
            // With a null list the link is only returned and is not collected.
            if (
            assign != null)
                assign.Add(ass);
            return ass;
        }
        /// <summary>
        /// Adds the link to the context's Widget2UIMenus set, so it is inserted on the caller's
        /// next SaveChanges. Unlike the overload above, it returns nothing.
        /// </summary>
        public static void Map(IDBCoreContext db, UIMenuLvl2Entry lvl2a, int order = 1, Widget w1 = null)
        {
            var ass = new Widget2UIMenu() { UIMenuLvl2Entry = lvl2a, Widget = w1, Order = order };
            db.Widget2UIMenus.Add(ass);
        }

        /// <summary>
        /// Passes false for saveChanges, so the insert or update stays pending until the caller
        /// saves the context.
        /// </summary>
        public static void SaveOrUpdateWidget(IDBCoreContext db, string usePredefinedID, Widget w)
        {
            SaveOrUpdateWidget(db, usePredefinedID, w, false);
        }
        /// <summary>
        /// Treats PredefinedID as the key for upserting. An incoming widget either becomes a new
        /// row or replaces the children and selected fields of the stored widget with that ID.
        /// </summary>
        public static void SaveOrUpdateWidget(IDBCoreContext db,string usePredefinedID, Widget w, bool saveChanges)
        {
            // The three collections are loaded eagerly so that the stored child rows are present
            // and can be removed below. The null test in the predicate means a null
            // usePredefinedID never matches a row, so such widgets are always inserted.
            var wEx = db.Widgets.Include(i=>i.Configs).Include(i1=>i1.AssignedReceiveCommands).Include(i2=>i2.AssignedSendCommands).FirstOrDefault(x=>usePredefinedID!=null && x.PredefinedID==usePredefinedID);
            // No stored widget has this PredefinedID, so the incoming object itself becomes the
            // new row.
            if (wEx == null)
            {
                // The lookup key is written onto the new widget so the next call with the same ID
                // finds it. A null ID is stored as null.
                w.PredefinedID = usePredefinedID;
                db.Widgets.Add(w);
            }
            else
            {
                // Each old receive link is deleted from its table before the collection is
                // swapped, so old and new links do not both stay in the database.
                foreach (var item in wEx.AssignedReceiveCommands)
                {
                    db.Widget2ReceiveCommands.Remove(item);
                }
                wEx.AssignedReceiveCommands.Clear();
                // The stored widget now holds the incoming widget's link objects. Links built by
                // the Create methods reference w through their Widget property.
                wEx.AssignedReceiveCommands = w.AssignedReceiveCommands;

                foreach (var item in wEx.AssignedSendCommands)
                {
                    db.Widget2SendCommands.Remove(item);
                }
                wEx.AssignedSendCommands.Clear();
                wEx.AssignedSendCommands = w.AssignedSendCommands;

                foreach (var item in wEx.Configs)
                {
                    db.WidgetConfig.Remove(item);
                }
                wEx.Configs.Clear();
                wEx.Configs = w.Configs;

                // Only these three scalar properties are copied. PredefinedID keeps its stored
                // value, and no other property of w is carried over.
                wEx.DTLastUpdate = w.DTLastUpdate;
                wEx.HideFromEnabledWidgets = w.HideFromEnabledWidgets;
                wEx.WidgetTemplateID = w.WidgetTemplateID;
                
            }
            // When saveChanges is false, the removals and additions stay tracked in the context
            // until the caller saves.
            if (saveChanges)
                db.SaveChanges();
        }

        /// <summary>
        /// Returns null when no widget has this ID or when the ID is null, because of the same null
        /// test used in SaveOrUpdateWidget. Commands and configs are loaded together with the
        /// widget.
        /// </summary>
        public static Widget GetWidgetByPredifinedID(IDBCoreContext db, string usePredefinedID)
        {
            var wEx = db.Widgets.Include(x=>x.AssignedReceiveCommands).Include(x=>x.AssignedSendCommands).Include(x=>x.Configs).FirstOrDefault(x=>usePredefinedID!=null && x.PredefinedID==usePredefinedID);
            return wEx;
        }

        /// <summary>
        /// Turns a map of template config ID to text into WidgetConfig rows. Entries whose value is
        /// null, empty or whitespace are skipped. This is how the Fastgen methods leave out
        /// optional settings: passing null for overwriteOnTxt writes no config 4 row at all.
        /// </summary>
        public static List<WidgetConfig> CreateWidgetConfig(Dictionary<int,string> cfg)
        {
            var lst = new List<WidgetConfig>();
            foreach (var item in cfg)
            {
                // The dictionary key becomes WidgetTemplateConfigID unchanged, so it must match a
                // config ID of the template the widget uses.
                if (!string.IsNullOrWhiteSpace(item.Value))
                    lst.Add(new WidgetConfig() { WidgetTemplateConfigID=item.Key,Value=item.Value});
            }
            return lst;
        }

        /// <summary>
        /// Builds one receive link per command name, in list order, each pointing at w2assign. An
        /// empty list yields an empty result. The links are not added to the context here.
        /// </summary>
        public static List<Widget2ReceiveCommand> CreateWidget2ReceiveCommand(IDBCoreContext db, Widget w2assign,string cmdType, List<string> Command, string DeviceID = "0")
        {
            var r = new List<Widget2ReceiveCommand>();
            var c = 0;
            foreach (var item in Command)
            {
                // IndexCol records the position of the name in the list. For the names A then B, A
                // gets 0 and B gets 1. First throws InvalidOperationException when no
                // CommandTemplate matches type, command name and DeviceID, and one query runs per
                // name.
                r.Add(new Widget2ReceiveCommand() { IndexCol=c, CommandTemplate = db.CommandTemplates.First(x => x.Type ==cmdType && x.Command ==item && x.DeviceID==DeviceID), Widget = w2assign });
                c++;
            }

            return r;
        }
        /// <summary>
        /// Works like CreateWidget2ReceiveCommand but for the send side. It has the same list-order
        /// IndexCol values and the same exception when a command template is missing.
        /// </summary>
        public static List<Widget2SendCommand> CreateWidget2SendCommand(IDBCoreContext db, Widget w2assign, string cmdType, List<string> Command, string DeviceID = "0")
        {
            var r = new List<Widget2SendCommand>();
            var c = 0;
            foreach (var item in Command)
            {
                r.Add(new Widget2SendCommand() {IndexCol=c, CommandTemplate = db.CommandTemplates.First(x => x.Type == cmdType && x.Command == item && x.DeviceID==DeviceID), Widget = w2assign });
                c++;
            }

            return r;
        }

        /// <summary>
        /// Builds a value-display widget that receives one command. Configs 1 to 6 are filled with
        /// name, icon, suffix, the two override texts and the derived counterpart icon, and null
        /// overrides produce no row. The icon must not be null, because Contains is called on it.
        /// </summary>
        public static Widget FastgenTextValue(IDBCoreContext db, string name, string icon, string suffix, string PluginTypeName, string ReceiveCommand, string DeviceID = "0"
                                               ,string overwriteOnTxt = null
                                               ,string overwriteOffTxt = null)
        {
            // Swaps the on/off part of the icon name. For example, "icon-lamp-on" gives
            // "icon-lamp-off" and "icon-lamp-off" gives "icon-lamp-on"; a name with neither part
            // stays unchanged. Replace changes every occurrence, so "icon-on-on" becomes
            // "icon-off-off".
            var hideIcon = icon.Contains("-on") ? icon.Replace("-on", "-off") : icon.Replace("-off", "-on");
            var w = new Widget()
            {
                WidgetTemplateID = (int)WidgetTypes.TextWert3,
                Configs = CreateWidgetConfig(new Dictionary<int, string>(){ { 1, name }, { 2, icon },
                                                                                    {3 , suffix},{4, overwriteOnTxt}, {5, overwriteOffTxt}, { 6, hideIcon} })
            };
            // Wraps the single command name in a list, so the one receive link gets IndexCol 0.
            w.AssignedReceiveCommands = CreateWidget2ReceiveCommand(db, w,PluginTypeName, new() { ReceiveCommand }, DeviceID);
            return w;
        }
        /// <summary>
        /// Same as FastgenTextValue, plus one more config stored under the
        /// WidgetConfigIDs.OptionsMapper key. When optionsMapper7 is null or blank, that row is
        /// dropped and the widget matches what FastgenTextValue would build.
        /// </summary>
        public static Widget FastgenTextValueWO(IDBCoreContext db, string name, string icon, string suffix, string PluginTypeName, string ReceiveCommand, string DeviceID = "0"
                                               , string overwriteOnTxt = null
                                               , string overwriteOffTxt = null
                                               ,string optionsMapper7=null)
        {
            var hideIcon = icon.Contains("-on") ? icon.Replace("-on", "-off") : icon.Replace("-off", "-on");
            var w = new Widget()
            {
                WidgetTemplateID = (int)WidgetTypes.TextWert3,
                Configs = CreateWidgetConfig(new Dictionary<int, string>(){ { 1, name }, { 2, icon },
                                                                                    {3 , suffix},{4, overwriteOnTxt}, {5, overwriteOffTxt}, { 6, hideIcon},{(int)WidgetConfigIDs.OptionsMapper, optionsMapper7} })
            };
            w.AssignedReceiveCommands = CreateWidget2ReceiveCommand(db, w, PluginTypeName, new() { ReceiveCommand }, DeviceID);
            return w;
        }
        /// <summary>
        /// Builds a widget on template 20. Configs 3 to 6 hold the text overrides and the hide
        /// settings, and config 7 holds the counterpart icon derived as in FastgenTextValue. The
        /// HideFromEnabledWidgets flag is copied onto the widget as given.
        /// </summary>
        public static Widget FastgenSwitch(IDBCoreContext db, string name, string icon,  string PluginTypeName, 
                                           string SendCommand,string ReceiveCommand, 
                                           string OverwriteOn = null, string OverwriteOff = null, 
                                           string HideOn = null, string HideOff = null,
                                           bool HideFromEnabledWidgets=false, string DeviceID="0")
        {
            var hideIcon = icon.Contains("-on") ? icon.Replace("-on", "-off") : icon.Replace("-off", "-on");
            var w = new Widget()
            {
                WidgetTemplateID = 20,
                Configs = CreateWidgetConfig(new Dictionary<int, string>(){ { 1, name }, { 2, icon }
                                                                           , { 3, OverwriteOn }, { 4, OverwriteOff }
                                                                           , { 5, HideOn }, { 6, HideOff } 
                                                                           , { 7,hideIcon} })
                , HideFromEnabledWidgets=HideFromEnabledWidgets
            };
            // A blank send or receive command is simply not linked, so a display-only or a
            // command-only switch can be built. That collection then keeps whatever value Widget
            // gives it.
            if (!string.IsNullOrWhiteSpace(SendCommand))
                w.AssignedSendCommands = CreateWidget2SendCommand(db, w, PluginTypeName, new() { SendCommand }, DeviceID);
            if (!string.IsNullOrWhiteSpace(ReceiveCommand))
                w.AssignedReceiveCommands = CreateWidget2ReceiveCommand(db, w, PluginTypeName, new() { ReceiveCommand }, DeviceID);
            return w;
        }
        /// <summary>
        /// Builds a widget on template 30 with the title and a fixed icon. Drive and blade commands
        /// are always linked, while the end-position inputs are optional. No DeviceID is passed, so
        /// commands are looked up with the default "0".
        /// </summary>
        public static Widget FastgenRaff(IDBCoreContext db, string name, string PluginTypeName, string DriveCommand, string BladeCommand, string EndPosTop = null, string EndPosBottom = null)
        {
            var w = new Widget()
            {
                WidgetTemplateID = 30,
                Configs = CreateWidgetConfig(new Dictionary<int, string>(){ { 1, name }, { 2, "icon-roller-on" }})
            };

            // DriveCommand gets IndexCol 0 and BladeCommand IndexCol 1, the same order as the send
            // types merged in template 30.
            w.AssignedSendCommands = CreateWidget2SendCommand(db, w, PluginTypeName, new() { DriveCommand, BladeCommand });
            // Receive links are created only when both end positions are given. If only one is
            // set, neither is linked, so top and bottom always come as a pair with IndexCol 0 and
            // 1.
            if (!string.IsNullOrWhiteSpace(EndPosTop) && !string.IsNullOrWhiteSpace(EndPosBottom))
                w.AssignedReceiveCommands = CreateWidget2ReceiveCommand(db, w, PluginTypeName, new() { EndPosTop, EndPosBottom });
            return w;
        }
        /// <summary>
        /// Creates a widget with only a title and an optional text, with no command links and no
        /// database access. A null text leaves out config 2.
        /// </summary>
        public static Widget FastgenTextonly(IDBCoreContext db,string title, string text = null)
        {
            var w = new Widget()
            {
                WidgetTemplateID = (int)WidgetTypes.Text1,
                Configs = CreateWidgetConfig(new Dictionary<int, string>() { { 1, title }, { 2, text} })
            };
            return w;
        }
        /// <summary>
        /// Creates a link widget with a title and URL. No config 3 row is written, so the
        /// link-target option keeps no stored value.
        /// </summary>
        public static Widget FastgenLinkExternal(IDBCoreContext db, string title, string url)
        {
            var w = new Widget()
            {
                WidgetTemplateID = (int)WidgetTypes.Link5,
                Configs = CreateWidgetConfig(new Dictionary<int, string>() { { 1, title }, { 2, url }})
            };
            return w;
        }
        /// <summary>
        /// Builds a widget on template 40 with one send and one receive command. Unlike the other
        /// Fastgen methods it has no DeviceID parameter.
        /// </summary>
        public static Widget FastgenSlider(IDBCoreContext db, string name, string icon, string PluginTypeName,
                                           string SendCommand, string ReceiveCommand)
        {
            var w = new Widget()
            {
                WidgetTemplateID = 40,
                Configs = CreateWidgetConfig(new Dictionary<int, string>(){ { 1, name }, { 2, icon } })
            };
            // DeviceID is fixed to "0" for both lookups, so the commands must exist under that
            // device.
            w.AssignedSendCommands = CreateWidget2SendCommand(db, w, PluginTypeName, new() { SendCommand },"0");
            w.AssignedReceiveCommands = CreateWidget2ReceiveCommand(db, w, PluginTypeName, new() { ReceiveCommand },"0");
            return w;
        }
        /// <summary>
        /// Builds a widget on template 45. The initial value goes into config 3 as text, which that
        /// template marks as required, so a blank initialInt leaves the required setting without a
        /// row.
        /// </summary>
        public static Widget FastgenStepper(IDBCoreContext db, string name, string icon, string initialInt, string PluginTypeName,
                                           string SendCommand, string ReceiveCommand,string DeviceID="0")
        {
            var w = new Widget()
            {
                WidgetTemplateID = 45,
                Configs = CreateWidgetConfig(new Dictionary<int, string>(){ { 1, name }, { 2, icon },{3,initialInt } })
            };
            w.AssignedSendCommands = CreateWidget2SendCommand(db, w, PluginTypeName, new() { SendCommand },DeviceID);
            w.AssignedReceiveCommands = CreateWidget2ReceiveCommand(db, w, PluginTypeName, new() { ReceiveCommand },DeviceID);
            return w;
        }
        /// <summary>
        /// Builds a widget on template 46. stepValue goes into config 4, whose help text asks for a
        /// point instead of a comma, so callers pass values such as "0.5".
        /// </summary>
        public static Widget FastgenStepperDecimal(IDBCoreContext db, string name, string icon, string initialVal, string stepValue, string PluginTypeName,
                                           string SendCommand, string ReceiveCommand, string DeviceID="0")
        {
            var w = new Widget()
            {
                WidgetTemplateID = 46,
                Configs = CreateWidgetConfig(new Dictionary<int, string>(){ { 1, name }, { 2, icon },{3,initialVal },{4,stepValue} })
            };
            w.AssignedSendCommands = CreateWidget2SendCommand(db, w, PluginTypeName, new() { SendCommand },DeviceID);
            w.AssignedReceiveCommands = CreateWidget2ReceiveCommand(db, w, PluginTypeName, new() { ReceiveCommand },DeviceID);
            return w;
        }

        /// <summary>
        /// Builds a widget on template 48. Config 4 of that template expects one value|text pair
        /// per line, and KVP must not be null.
        /// </summary>
        public static Widget FastgenDropdown(IDBCoreContext db, string name, string icon, string initialSelectedVal, string PluginTypeName,
                                          string SendCommand, string ReceiveCommand,string KVP,string DeviceID="0")
        {
            // Turns the comma-separated KVP into lines. For example, "1|Low,2|High" becomes
            // "1|Low" and "2|High" on separate lines, using the platform's Environment.NewLine. A
            // comma inside a text is split as well.
            var w = new Widget()
            {
                WidgetTemplateID = 48,
                Configs = CreateWidgetConfig(new Dictionary<int, string>(){ { 1, name }, { 2, icon },{3,initialSelectedVal },{4,KVP.Replace(",",Environment.NewLine)} })
            };
            w.AssignedSendCommands = CreateWidget2SendCommand(db, w, PluginTypeName, new() { SendCommand },DeviceID);
            w.AssignedReceiveCommands = CreateWidget2ReceiveCommand(db, w, PluginTypeName, new() { ReceiveCommand },DeviceID);
            return w;
        }public static Widget FastgenChart(IDBCoreContext db, string name, string PluginTypeName)
        {
            // Writes only the title config of template 100. Chart type and displayed values are
            // not set here, and no command links are created.
            var w = new Widget()
            {
                WidgetTemplateID = 100,
                Configs = CreateWidgetConfig(new Dictionary<int, string>(){{ 1, name }})
            };

            return w;
        }

    }
}
