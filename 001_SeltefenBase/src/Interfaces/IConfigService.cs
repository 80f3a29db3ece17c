using Seltefen.Base.Models.DB;

namespace Seltefen.Base.Interfaces
{
    public interface IConfigService
    {
        void ReloadConfig();
        Configuration GetConfig(int id, string deviceid = "0");
        Configuration GetConfig(string type, string key, string deviceid = "0");
        /// <summary>
        /// Adds the setting; an existing one is overwritten only with updateEnabled, so start-up
        /// seeding keeps what the user set.
        /// </summary>
        string AddConfig(Configuration cfg, bool updateEnabled = false);
        string SaveConfig(int id, string value, string deviceid = "0");
        string SaveConfig(string type, string key, string value, string deviceid = "0");
        List<Configuration> GetConfigsByType(string type, string deviceid = "0");
    }
}
