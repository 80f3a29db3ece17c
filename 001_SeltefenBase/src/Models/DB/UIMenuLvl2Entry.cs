/*
 * Entity for a second-level menu entry under a top-level entry, holding its name, icon, order,
 * column layout and the widgets placed on it.
 */
namespace Seltefen.Base.Models.DB
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Newtonsoft.Json;

    public class UIMenuLvl2Entry : BaseEntityRoles
    {
        public UIMenuLvl2Entry()
        {
            // New entries start with no widgets and a two-column layout.
            Widgets = new List<Widget2UIMenu>();
            TwoCols = true;
        }

        [Key]
        [Column(Order = 0)]
        public int UIMenuLvl2EntryID { get; set; }

        [Column(Order = 1)]
        public string MenuName { get; set; }

        [Column(Order = 2)]
        public List<Widget2UIMenu> Widgets { get; set; }

        /// <summary>
        /// Ignored in JSON so that serializing a parent with its entries does not loop back from
        /// child to parent.
        /// </summary>
        [JsonIgnore]
        public UIMenuLvl1Entry UIMenuLvl1Entry { get; set; }

        [Column(Order = 3)]
        public int Order { get; set; }

        [Column(Order = 4)]
        public bool TwoCols { get; set; }

        [Column(Order = 5)]
        public string Icon { get; set; }
    }
}
