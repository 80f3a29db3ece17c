/*
 * Holds how many times a widget is in use, for edit mode.
 */
namespace Seltefen.Base.Models.DB
{
    public class WidgetEditModeInformation
    {
        public int UsedTimes { get; set; }
    }
}
