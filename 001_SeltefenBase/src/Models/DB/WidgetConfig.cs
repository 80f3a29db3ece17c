/*
 * Entity for one widget's value for one template-defined config setting.
 */
namespace Seltefen.Base.Models.DB
{
    using System.ComponentModel.DataAnnotations;

    public class WidgetConfig : BaseEntity
    {
        [Key]
        public int WidgetConfigID { get; set; }

        public int WidgetTemplateConfigID { get; set; }

        public string Value { get; set; }
    }
}
