/*
 * Builds the markup for an icon picker: the option elements of an HTML select list, one per icon
 * CSS class name in a fixed table. A private static dictionary maps each class name to a list of
 * label texts. GetIconSelectOptions walks that dictionary on every call, writes one option per key
 * and marks at most one of them as selected. Nothing changes the table between calls, so the
 * output depends only on the table and the selected argument. The result holds only option
 * elements, so the caller must supply the enclosing select element.
 */
using System;
using System.Collections.Generic;

namespace Seltefen.Web.Helper
{
    /// <summary>
    /// Has no instance state or instance members, so callers use GetIconSelectOptions directly on
    /// the type. Creating an instance gives nothing extra.
    /// </summary>
    public class IconGenerator
    {
        /// <summary>
        /// Maps each icon CSS class name to its label texts, indexed by the language number that
        /// GetIconSelectOptions uses. Every list has two entries, so index 0 and 1 are valid and
        /// any other index throws ArgumentOutOfRangeException when read. Only the light entries
        /// carry a label in slot 0; the rest are empty, and their options then show just the key.
        /// The collection initializer calls Add for each pair, so a repeated key throws
        /// ArgumentException while the static field is being set up. That surfaces as a
        /// TypeInitializationException on the first use of the class, not at compile time. Nothing
        /// in this class changes the dictionary after the initializer.
        /// </summary>
        private static Dictionary<string, List<string>> icons = new Dictionary<string, List<string>>
        {
            { "icon-light-off"                     , new List<string>()  { "Licht aus",  ""     } },
            { "icon-light-on"                      , new List<string>()  { "Licht ein",  ""     } },
            { "icon-switch-off"                    , new List<string>()  { "",           ""     } },
            { "icon-switch-on"                     , new List<string>()  { "",           ""     } },
            { "icon-admin-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-admin-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-alarm-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-alarm-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-alarmsystem-off"               , new List<string>()  { "",           ""     } },
			{ "icon-alarmsystem-on"                , new List<string>()  { "",           ""     } },
			{ "icon-arrow-down"                    , new List<string>()  { "",           ""     } },
			{ "icon-arrow-in"                      , new List<string>()  { "",           ""     } },
			{ "icon-arrow-left"                    , new List<string>()  { "",           ""     } },
			{ "icon-arrow-out"                     , new List<string>()  { "",           ""     } },
			{ "icon-arrow-right"                   , new List<string>()  { "",           ""     } },
			{ "icon-arrow-up"                      , new List<string>()  { "",           ""     } },
			{ "icon-bath-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-bath-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-bell-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-bell-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-battery-off"                   , new List<string>()  { "",           ""     } },
			{ "icon-battery-on"                    , new List<string>()  { "",           ""     } },
			{ "icon-camindoor-off"                 , new List<string>()  { "",           ""     } },
			{ "icon-camindoor-on"                  , new List<string>()  { "",           ""     } },
			{ "icon-cam-off"                       , new List<string>()  { "",           ""     } },
			{ "icon-cam-on"                        , new List<string>()  { "",           ""     } },
			{ "icon-chevron-down"                  , new List<string>()  { "",           ""     } },
			{ "icon-chevron-left"                  , new List<string>()  { "",           ""     } },
			{ "icon-chevron-right"                 , new List<string>()  { "",           ""     } },
			{ "icon-chevron-up"                    , new List<string>()  { "",           ""     } },
			{ "icon-climateb-off"                  , new List<string>()  { "",           ""     } },
			{ "icon-climateb-on"                   , new List<string>()  { "",           ""     } },
			{ "icon-climate-off"                   , new List<string>()  { "",           ""     } },
			{ "icon-climate-on"                    , new List<string>()  { "",           ""     } },
			{ "icon-clock-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-clock-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-cloud-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-cloud-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-co2-off"                       , new List<string>()  { "",           ""     } },
			{ "icon-co2-on"                        , new List<string>()  { "",           ""     } },
			{ "icon-doorhandle-off"                , new List<string>()  { "",           ""     } },
			{ "icon-doorhandle-on"                 , new List<string>()  { "",           ""     } },
			{ "icon-door-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-door-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-drops-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-drops-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-electricity-off"               , new List<string>()  { "",           ""     } },
			{ "icon-electricity-on"                , new List<string>()  { "",           ""     } },
			{ "icon-environment-off"               , new List<string>()  { "",           ""     } },
			{ "icon-environment-on"                , new List<string>()  { "",           ""     } },
			{ "icon-fan-off"                       , new List<string>()  { "",           ""     } },
			{ "icon-fan-on"                        , new List<string>()  { "",           ""     } },
			{ "icon-fire-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-fire-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-floor1"                        , new List<string>()  { "",           ""     } },
			{ "icon-floor2"                        , new List<string>()  { "",           ""     } },
			{ "icon-floor3"                        , new List<string>()  { "",           ""     } },
			{ "icon-fumehood-off"                  , new List<string>()  { "",           ""     } },
			{ "icon-fumehood-on"                   , new List<string>()  { "",           ""     } },
			{ "icon-garage-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-garage-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-home-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-home-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-info-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-info-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-key-off"                       , new List<string>()  { "",           ""     } },
			{ "icon-key-on"                        , new List<string>()  { "",           ""     } },
			{ "icon-link-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-link-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-locked-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-locked-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-lock-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-lock-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-logging"                       , new List<string>()  { "",           ""     } },
			{ "icon-mail-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-mail-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-moon-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-moon-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-motion-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-motion-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-paw-off"                       , new List<string>()  { "",           ""     } },
			{ "icon-paw-on"                        , new List<string>()  { "",           ""     } },
			{ "icon-plant-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-plant-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-plug-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-plug-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-pool-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-pool-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-power-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-power-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-profile-off"                   , new List<string>()  { "",           ""     } },
			{ "icon-profile-on"                    , new List<string>()  { "",           ""     } },
			{ "icon-robot-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-robot-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-roller-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-roller-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-router-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-router-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-shower-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-shower-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-shutter-off"                   , new List<string>()  { "",           ""     } },
			{ "icon-shutter-on"                    , new List<string>()  { "",           ""     } },
			{ "icon-smartphone-off"                , new List<string>()  { "",           ""     } },
			{ "icon-smartphone-on"                 , new List<string>()  { "",           ""     } },
			{ "icon-snow-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-snow-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-socket-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-socket-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-solar-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-solar-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-speaker-off"                   , new List<string>()  { "",           ""     } },
			{ "icon-speaker-on"                    , new List<string>()  { "",           ""     } },
			{ "icon-state-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-state-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-stats-off"                  , new List<string>()  { "",           ""     } },
			{ "icon-stats-on"                   , new List<string>()  { "",           ""     } },
			{ "icon-stove-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-stove-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-suncloud-off"                  , new List<string>()  { "",           ""     } },
			{ "icon-suncloud-on"                   , new List<string>()  { "",           ""     } },
			{ "icon-sun-off"                       , new List<string>()  { "",           ""     } },
			{ "icon-sun-on"                        , new List<string>()  { "",           ""     } },
			{ "icon-temperature-off"               , new List<string>()  { "",           ""     } },
			{ "icon-temperature-on"                , new List<string>()  { "",           ""     } },
			{ "icon-thermostat-off"                , new List<string>()  { "",           ""     } },
			{ "icon-thermostat-on"                 , new List<string>()  { "",           ""     } },
			{ "icon-tv-off"                        , new List<string>()  { "",           ""     } },
			{ "icon-tv-on"                         , new List<string>()  { "",           ""     } },
			{ "icon-vision-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-vision-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-water-off"                     , new List<string>()  { "",           ""     } },
			{ "icon-water-on"                      , new List<string>()  { "",           ""     } },
			{ "icon-wind-off"                      , new List<string>()  { "",           ""     } },
			{ "icon-wind-on"                       , new List<string>()  { "",           ""     } },
			{ "icon-window-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-window-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-wrench-off"                    , new List<string>()  { "",           ""     } },
			{ "icon-wrench-on"                     , new List<string>()  { "",           ""     } },
			{ "icon-sys-edit"                      , new List<string>()  { "",           ""     } },
			{ "icon-sys-delete"                    , new List<string>()  { "",           ""     } },
			{ "icon-sys-duplicate"                 , new List<string>()  { "",           ""     } },
			{ "icon-sys-new"                       , new List<string>()  { "",           ""     } },
			{ "icon-sys-newalt"                    , new List<string>()  { "",           ""     } },
			{ "icon-sys-save"                      , new List<string>()  { "",           ""     } },
			{ "icon-sys-filter"                    , new List<string>()  { "",           ""     } },
			{ "icon-sys-command"                   , new List<string>()  { "",           ""     } },
			{ "icon-sys-import"                    , new List<string>()  { "",           ""     } },
			{ "icon-sys-export"                    , new List<string>()  { "",           ""     } },
			{ "icon-sys-download"                  , new List<string>()  { "",           ""     } },
			{ "icon-sys-upload"                    , new List<string>()  { "",           ""     } },
			{ "icon-sys-reconnect"                 , new List<string>()  { "",           ""     } },
			{ "icon-sysm-overview"                 , new List<string>()  { "",           ""     } },
			{ "icon-sysm-logics"                   , new List<string>()  { "",           ""     } },
			{ "icon-sysm-profiles"                 , new List<string>()  { "",           ""     } },
			{ "icon-sysm-plugins"                  , new List<string>()  { "",           ""     } },
			{ "icon-sysm-plugin"                   , new List<string>()  { "",           ""     } },
			{ "icon-sysm-editalt"                  , new List<string>()  { "",           ""     } }
		};
        /// <summary>
        /// Returns the option elements as one string, one line per icon key. The option whose key
        /// equals selected gets selected="selected". If selected is null, or matches no key, no
        /// option is marked, and the browser then shows the first option by default. The match is
        /// an ordinary string comparison, so it is case-sensitive and whitespace counts:
        /// "Icon-light-on" or "icon-light-on " selects nothing. The method reads only the static
        /// table and its argument, so repeated calls with the same argument give the same text.
        /// </summary>
        public static string GetIconSelectOptions(string selected = null)
        {
            // Picks which slot of each label list is shown. It is fixed at 0 here, which reads the
            // first label. Changing it to 1 reads the second entry, which is empty for every key,
            // so each option would show only its key. Any value above 1 throws
            // ArgumentOutOfRangeException on the first key.
            int language = 0;

            // A StringBuilder collects the option lines so that all the keys are appended into one
            // buffer and turned into a string once. Repeated string concatenation would copy the
            // growing text on every key.
            var options = new System.Text.StringBuilder();
            // The options appear in the dictionary's enumeration order. The code relies on no
            // particular order, so a caller that needs a fixed or sorted order must sort the keys
            // itself.
            foreach (var key in icons.Keys)
            {
                // Starts empty for every key, so the attribute is added only to the option whose
                // key matches and no earlier match carries over into later options.
                var selectedAttr = string.Empty;
                // Because the keys are unique, at most one option can match, so the output never
                // holds more than one selected option.
                if (selected == key)
                    selectedAttr = " selected=\"selected\"";

                // Writes one option per key. The data-icon value gets an "icon " prefix and a
                // trailing space; the value is the bare key; the visible text is the label, if it
                // has one, followed by the key in brackets. For example, with selected
                // "icon-light-on" the line is <option selected="selected" data-icon="icon
                // icon-light-on " value="icon-light-on"> Licht ein (icon-light-on)</option>. For
                // "icon-switch-off" the label is empty, so the text becomes two spaces followed by
                // (icon-switch-off). Keys and labels are inserted as they are, without HTML
                // encoding. AppendLine ends each option with Environment.NewLine.
                options.AppendLine("<option" + selectedAttr + " data-icon=\"icon " + key + " \" value=\"" + key + "\"> " + (String.IsNullOrEmpty(icons[key][language]) ? "" : icons[key][language]) + " (" + key + ")</option>");
            }
            // Returns an empty string only if the table has no entries. Otherwise it returns every
            // option line, each ending with a line break.
            return options.ToString();
        }
    }
}
