/*
 * Role-restricted link placing a widget on a second-level menu entry at a given order.
 */
namespace Seltefen.Base.Models.DB
{
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;

    public class Widget2UIMenu : BaseEntityRoles
    {
        [Key] public int W2UIMID { get; set; }

        public int Order { get; set; }

        public Widget Widget { get; set; }

        [JsonIgnore] public UIMenuLvl2Entry UIMenuLvl2Entry { get; set; }
    }
}
