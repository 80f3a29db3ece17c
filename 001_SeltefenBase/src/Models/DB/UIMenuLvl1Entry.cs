/*
 * Entity for a top-level menu entry with a required name, icon, display order and its list of
 * second-level entries, role-restricted through its base type.
 */
namespace Seltefen.Base.Models.DB
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class UIMenuLvl1Entry : BaseEntityRoles
    {
        public UIMenuLvl1Entry()
        {
            Entries = new List<UIMenuLvl2Entry>();
        }

        public int UIMenuLvl1EntryID { get; set; }

        [Required]
        public string MenuName { get; set; }

        public string Icon { get; set; }

        public List<UIMenuLvl2Entry> Entries { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// Not stored, so it lives only on the in-memory instance.
        /// </summary>
        [NotMapped]
        public string OverwrittenURL { get; set; }
    }
}
