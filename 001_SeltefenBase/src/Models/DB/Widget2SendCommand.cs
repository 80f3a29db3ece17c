/*
 * Link entity tying a widget to a command template it sends, with IndexCol giving its position
 * among that widget's send commands.
 */
namespace Seltefen.Base.Models.DB
{
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;

    public class Widget2SendCommand : BaseEntity
    {
        [Key] public int W2SCID { get; set; }

        public int WidgetID { get; set; }

        [JsonIgnore] public Widget Widget { get; set; }

        public int IndexCol { get; set; }

        public int CommandTemplateID { get; set; }

        public CommandTemplate CommandTemplate { get; set; }
    }
}
