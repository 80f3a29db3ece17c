/*
 * Gives access to the sub-services (configuration, cloud, frontend generator, logics, persistent
 * log), the loaded plugins, the widget templates, the core database and a shared list of recent
 * log rows. Plugins are reached as a group through broadcast and shutdown calls.
 */
using Seltefen.Base.Models.API;
using Seltefen.Base.Models.DBContext;
using Seltefen.Base.Service;

namespace Seltefen.Base.Interfaces
{
    /// <summary>
    /// The core service that controllers, views, plugins and the other services share.
    /// </summary>
    public interface ISeltefenService : IDisposable
    {
        Dictionary<string, string> StatusInformations { get; set; }
        List<PluginBase> PluginsLoaded { get; set; }
        List<WidgetTemplate> WidgetTemplates { get; set; }
        IConfigService Config { get; }
        ICloudService Cloud { get; }
        IFrontendGeneratorService FeGenerator { get; }
        ILogicsService LogicsService { get; }
        IPersistentLogService PersistentLogService { get; }
        /// <summary>
        /// Each inner list is one row, which the log widget receives as its DataContainer.
        /// </summary>
        List<List<string>> LastLogs { get; set; }

        IDBCoreContext GetCoreDatabase();
        void ReloadConfig();
        /// <summary>
        /// The parts are passed as separate strings; the exception filter passes a level, the
        /// request path and the message.
        /// </summary>
        void AddLog(params string[] text);
        void BroadcastToPlugins(CommandItem cmd);
        void ShutdownAllPlugins();
    }
}
