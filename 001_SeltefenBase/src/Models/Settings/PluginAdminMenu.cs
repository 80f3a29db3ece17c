/*
 * Admin menu entry for a plugin, with action defaulting to "Index" and area to "Adminplugin".
 */
namespace Seltefen.Base.Models.Settings
{
    public class PluginAdminMenu
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public string TargetController { get; set; }
        public string TargetAction { get; set; } = "Index";
        public string TargetArea { get; set; } = "Adminplugin";
    }


}
