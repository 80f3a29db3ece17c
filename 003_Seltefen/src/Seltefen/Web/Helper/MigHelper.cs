/*
 * Migrates stored icon names from "fa-" class names to "icon-" names in one pass over the core
 * database. For each widget, the first config whose value starts with "fa-" is rewritten through
 * the dictionary, with "icon-switch-on" as the fallback. For template 20 and TextWert3 widgets,
 * the resulting icon also yields an "-off" variant, written to config 7 or 6. Menu icons on
 * level-1 entries and their child entries are rewritten by substring replacement. The one context
 * tracks all changes, and a single SaveChanges at the end writes them.
 */
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.DBContext;
using Seltefen.Base.Models.Widgets;
using Microsoft.EntityFrameworkCore;

namespace Seltefen.Web.Helper
{
    public class MigHelper
    {
        private ISeltefenService service;



        /// <summary>
        /// Maps old icon names to new ones, and several old names share one target. Some keys are
        /// prefixes of others (fa-circle-o and fa-circle-o-notch, fa-sun and fa-sun-o, fa-gear and
        /// fa-gears), which is why callers try longer keys first.
        /// </summary>
        Dictionary<string, string> dictRep = new Dictionary<string, string>()
            {
                {"fa-lightbulb-o","icon-light-on"},
                {"fa-thermometer-half","icon-temperature-on"},
                {"fa-thermometer","icon-temperature-on"},
                {"fa-thermometer-full","icon-temperature-on"},
                {"fa-dot-circle-o","icon-switch-on"},
                {"fa-bath","icon-shower-on"},
                {"fa-circle-o","icon-socket-on"},
                {"fa-blind","icon-profile-on"},
                {"fa-window-maximize","icon-lock-on"},
                {"fa-unlock-alt","icon-lock-on"},
                {"fa-lock","icon-lock-on"},
                {"fa-eercast","icon-co2-on"},
                {"fa-tint","icon-drops-on"},
                {"fa-sun-o","icon-sun-on"},
                {"fa-sun","icon-sun-on"},
                {"fa-circle-o-notch","icon-wind-on"},
                {"fa-warning","icon-alarm-on"},
                {"fa-skyatlas","icon-moon-on"},
                {"fa-shower","icon-drops-on"},
                {"fa-asterisk","icon-co2-on"},
                {"fa-square-o","icon-switch-on"},
                {"fa-moon-o","icon-moon-on"},
                {"fa-moon","icon-moon-on"},
                {"fa-fire","icon-fire-on"},
                {"fa-wrench","icon-wrench-on"},
                {"fa-clock-o","icon-clock-on"},
                {"fa-clock","icon-clock-on"},
                {"fa-gear","icon-admin-on"},
                {"fa-info-circle","icon-info-on"},
                {"fa-home","icon-home-on"},
                {"fa-sliders","icon-sysm-logics"},
                {"fa-align-left","icon-logging"},
                {"fa-cube","icon-info-on"},
                {"fa-codepen","icon-tv-on"},
                {"fa-bar-chart","icon-stats-on"},
                {"fa-list-ul","icon-logging"},
                {"fa-video-camera","icon-cam-on"},
                {"fa-gears","icon-admin-on"},
                {"fa-star","icon-alarm-on"},
                {"fa-question-circle","icon-alarm-on"},
                {"fa-align-justify","icon-shutter-on"},
                {"fa-life-ring","icon-logging"}


            };

        public MigHelper(ISeltefenService service)
        {
            this.service = service;
        }

        public void DoMig101()
        {
            using (IDBCoreContext coreDB = service.GetCoreDatabase())
            {
                // Widgets are loaded with their configs so that both icon configs can be read and
                // a missing second one added.
                foreach (var w in coreDB.Widgets.Include(x => x.Configs).ToList())
                {
                    // Template 20 keeps its second icon in config 7 and TextWert3 in config 6;
                    // other widgets only get their first icon migrated.
                    if (w.WidgetTemplateID == 20)
                    {
                        string appendSecondState = CheckAndMigFirstIcon(w);
                        CheckAndMigSecondIcon(w, appendSecondState, 7);
                    }
                    else if (w.WidgetTemplateID == (int)WidgetTypes.TextWert3)
                    {
                        string appendSecondState = CheckAndMigFirstIcon(w);
                        CheckAndMigSecondIcon(w, appendSecondState, 6);

                    }
                    else
                    {
                        CheckAndMigFirstIcon(w);
                    }
                }

                foreach (var lvl1entry in coreDB.Lvl1Entries.Include(x => x.Entries).ToList())
                {
                    // Longest keys go first, so "fa-circle-o-notch" becomes "icon-wind-on" instead
                    // of "icon-socket-on-notch" from the shorter "fa-circle-o". Replaced text
                    // starts with "icon-", so later keys cannot match it again.
                    foreach (var kv in dictRep.OrderByDescending(x => x.Key.Length))
                    {
                        // Unlike widget configs, menu icons use substring replacement, so any
                        // surrounding text in the value is kept.
                        lvl1entry.Icon = lvl1entry.Icon.Replace(kv.Key, kv.Value);
                        foreach (var lvl2entry in lvl1entry.Entries)
                        {
                            lvl2entry.Icon = lvl2entry.Icon.Replace(kv.Key, kv.Value);
                        }
                    }
                }

                // Also persists the configs added by CheckAndMigSecondIcon.
                coreDB.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the new icon name, or null when no config value starts with "fa-". Configs are
        /// scanned in WidgetTemplateConfigID order, and the scan stops at the first migrated value,
        /// so only one config per widget changes. Example: "fa-thermometer-half" matches its own
        /// key before "fa-thermometer" and becomes "icon-temperature-on"; an unknown "fa-xyz"
        /// becomes "icon-switch-on".
        /// </summary>
        private string CheckAndMigFirstIcon(Widget w)
        {
            string appendsecondState = null;

            foreach (var wc in w.Configs.OrderBy(x => x.WidgetTemplateConfigID))
            {
                if (wc.Value != null)
                {
                    foreach (var kv in dictRep.OrderByDescending(x => x.Key.Length))
                    {
                        appendsecondState = ReplaceIfStartsWith(wc, kv.Key, kv.Value);
                        if (appendsecondState != null)
                        {
                            return appendsecondState;
                        }
                    }
                    // Fallback for any "fa-" value that is not in the dictionary.
                    appendsecondState = ReplaceIfStartsWith(wc, "fa-", "icon-switch-on");
                    if (appendsecondState != null)
                    {
                        break;
                    }
                }
            }
            return appendsecondState;
        }

        /// <summary>
        /// Replaces the whole value, not just the matched prefix. Returns the new value, or null
        /// when there was no match.
        /// </summary>
        private string ReplaceIfStartsWith(WidgetConfig wc, string from, string to)
        {
            if (wc.Value.StartsWith(from))
            {
                wc.Value = to;
                return to;
            }
            return null;
        }

        /// <summary>
        /// Does nothing when the first icon was not migrated. Example: "icon-light-on" yields
        /// "icon-light-off", while names without "-on", such as "icon-logging", are copied
        /// unchanged.
        /// </summary>
        private void CheckAndMigSecondIcon(Widget w, string appendsecondState, int WidgetTemplateConfigID)
        {
            if (appendsecondState != null)
            {
                var wc = w.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == WidgetTemplateConfigID);
                if (wc != null)
                {
                    wc.Value = appendsecondState.Replace("-on", "-off");
                }

                else
                {

                    // A widget that lacks the second config gets a new one, which is saved with
                    // the widget by the SaveChanges in DoMig101.
                    wc = new WidgetConfig()
                    {
                        WidgetTemplateConfigID = WidgetTemplateConfigID,
                        Value = appendsecondState.Replace("-on", "-off")
                    };
                    w.Configs.Add(wc);
                }
            }
        }
    }
}
