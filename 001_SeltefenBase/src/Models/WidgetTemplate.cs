/*
 * Describes what a widget kind needs: configuration fields, the command slots it sends and
 * receives, whether users may pick it, and its ComponentName. Each slot, a WidgetTemplateCmdType,
 * lists the value types it accepts, a readable title and whether it is required. Build wraps one
 * slot in a one-item list, and Merge gathers several slots into a list. WidgetTemplateConfig
 * describes one setting and defaults to a single-line string at Order 1.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Seltefen.Base.Models
{
    public class WidgetTemplate
    {
        [Key]
        public int WidgetTemplateID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public List<WidgetTemplateConfig> WidgetTemplateConfigs { get; set; }
        public List<WidgetTemplateCmdType> WidgetSendTypes { get; set; }
        public List<WidgetTemplateCmdType> WidgetReceiveTypes { get; set; }
        public bool IsUseableForUser { get; set; } = true;
        public string ComponentName { get; set; }

        /// <summary>
        /// All three lists are created here, so callers can add entries without null checks.
        /// </summary>
        public WidgetTemplate()
        {
            WidgetSendTypes = new List<WidgetTemplateCmdType>();
            WidgetReceiveTypes = new List<WidgetTemplateCmdType>();
            WidgetTemplateConfigs = new List<WidgetTemplateConfig>();

        }
    }

    public class WidgetTemplateCmdType
    {
        public bool Required { get; set; } = true;
        public WidgetValueTypes[] AllowedExchangeTypes { get; set; }


        public string ReadableTitle { get; set; }


        /// <summary>
        /// Returns a new list holding one slot that accepts only the given type; e.g.
        /// Build(WidgetValueTypes.Decimal, "Value") gives one required slot allowing Decimal.
        /// </summary>
        public static List<WidgetTemplateCmdType> Build(WidgetValueTypes only1type, string title, bool required = true)
        {
            List<WidgetTemplateCmdType> r = new List<WidgetTemplateCmdType>();
            r.Add(new WidgetTemplateCmdType() { AllowedExchangeTypes = new[] { only1type }, ReadableTitle = title, Required = required });
            return r;
        }
        /// <summary>
        /// Like the single-type overload, but stores the given array itself, so later changes to
        /// that array show in the slot.
        /// </summary>
        public static List<WidgetTemplateCmdType> Build(WidgetValueTypes[] types, string title, bool required = true)
        {
            List<WidgetTemplateCmdType> r = new List<WidgetTemplateCmdType>();
            r.Add(new WidgetTemplateCmdType() { AllowedExchangeTypes = types, ReadableTitle = title, Required = required });
            return r;
        }
        /// <summary>
        /// Copies the given slots into a new list in argument order; calling it with no arguments
        /// gives an empty list.
        /// </summary>
        public static List<WidgetTemplateCmdType> Merge(params WidgetTemplateCmdType[] ojbs)
        {
            List<WidgetTemplateCmdType> r = new List<WidgetTemplateCmdType>();
            r.AddRange(ojbs);
            return r;
        }

    }

    public class WidgetTemplateConfig
    {
        public int WidgetTemplateConfigID { get; set; }

        public string ReadableName { get; set; }
        public WidgetTemplateConfigTypes CfgType { get; set; }
        public bool Required { get; set; }
        /// <summary>
        /// No initializer, so OptionItems stays null unless set.
        /// </summary>
        public List<KeyValuePair<string, string>> OptionItems { get; set; }
        public int Order { get; set; } = 1;
        public string HelpText { get; set; }

        public WidgetTemplateConfig()
        {
            CfgType = WidgetTemplateConfigTypes.StringSingleLine;
        }
    }
}
