/*
 * Carries a single Runtime text value.
 */
namespace Seltefen.Base.Models.Settings
{
    public class HostingRuntime
    {
        public string Runtime { get; set; }
    }
}
