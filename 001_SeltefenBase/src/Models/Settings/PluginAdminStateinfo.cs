/*
 * An ordered text line whose Text defaults to "".
 */
namespace Seltefen.Base.Models.Settings
{

    public class PluginAdminStateinfo
    {
        public int Order { get; set; }
        public string Text { get; set; } = "";
    }
}
