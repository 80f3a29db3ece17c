/*
 * Entity for a placed widget built from a template, holding its configs and the command templates
 * it sends and receives, each link with its own position.
 */
namespace Seltefen.Base.Models.DB
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Base.Interfaces;

    public class Widget : BaseEntityRoles
    {
        public Widget()
        {
            AssignedSendCommands = new List<Widget2SendCommand>();
            AssignedReceiveCommands = new List<Widget2ReceiveCommand>();
            Configs = new List<WidgetConfig>();
        }

        /// <summary>
        /// A public field rather than a property and not mapped, so only WidgetTemplateID is stored
        /// and this must be filled in separately.
        /// </summary>
        [NotMapped] public WidgetTemplate WidgetTemplate;

        [Key] public int WidgetID { get; set; }

        public int WidgetTemplateID { get; set; }

        public bool HideFromEnabledWidgets { get; set; }

        public List<WidgetConfig> Configs { get; set; }

        public List<Widget2SendCommand> AssignedSendCommands { get; set; }

        public List<Widget2SendCommand> AssignedSendCommandsOrdered()
        {
            // Returns a new list sorted by IndexCol ascending, leaving the stored list untouched;
            // equal positions keep their list order because OrderBy is stable.
            return AssignedSendCommands.OrderBy(o => o.IndexCol).ToList();
        }

        public List<Widget2ReceiveCommand> AssignedReceiveCommands { get; set; }

        public List<Widget2ReceiveCommand> AssignedReceiveCommandsOrdered()
        {
            return AssignedReceiveCommands.OrderBy(o => o.IndexCol).ToList();
        }

        /// <summary>
        /// DataContainer and EditModeInfo are unmapped and exist only on the in-memory instance.
        /// </summary>
        [NotMapped] public object DataContainer { get; set; }

        [NotMapped] public WidgetEditModeInformation EditModeInfo { get; set; }

        public string PredefinedID { get; set; }

        public string MetaOptions { get; set; }
    }
}
