/*
 * Reads and writes Configuration rows in the core database, looked up either by config id plus
 * device id or by type, key and device id. Each method opens its own context from the injected
 * ISeltefenService and disposes it before returning. The constructor reads config 203 for device
 * "0" and copies its integer value into Global.TimeZoneDiff. AddConfig inserts or updates, the
 * SaveConfig overloads only change existing rows, and the remaining methods only read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.DBContext;

namespace Seltefen.Core.Service
{
    public class ConfigService : IConfigService
    {
        ISeltefenService _service;

        public ConfigService(ISeltefenService service)
        {
            _service = service;
            // Runs during construction, so the stored time zone offset is applied as soon as the
            // service exists.
            ReloadConfig();
        }

        public void ReloadConfig()
        {
            string timezonediffStr = GetConfig(203, "0")?.Value;
            if (timezonediffStr != null)
            {
                // A missing row or a non-integer value leaves Global.TimeZoneDiff unchanged.
                if (int.TryParse(timezonediffStr, out int res))
                {
                    Seltefen.Base.Helper.Global.TimeZoneDiff = res;
                }
            }
        }

        public Configuration GetConfig(int id, string deviceid = "0")
        {
            Configuration config = null;

            using (IDBCoreContext db = _service.GetCoreDatabase())
            {
                // Find takes the key values in the order ConfigID, DeviceID and yields null when
                // no row matches.
                config = db.Configurations.Find(id, deviceid);
            }

            return config;
        }

        public Configuration GetConfig(string type, string key, string deviceid = "0")
        {
            Configuration config = null;

            using (IDBCoreContext db = _service.GetCoreDatabase())
            {
                config = db.Configurations.Where(x => x.Type == type && x.Key == key && x.DeviceID == deviceid).FirstOrDefault();
            }

            return config;
        }

        public string AddConfig(Configuration cfg, bool updateEnabled = true)
        {
            using (IDBCoreContext db = _service.GetCoreDatabase())
            {
                Configuration cfgEntity = db.Configurations.Find(cfg.ConfigID, cfg.DeviceID);

                // When the id lookup misses, a row with the same device, type and key is reused.
                // An entry arriving with a different id then updates that row instead of adding a
                // duplicate. This fallback is skipped when the type or key is blank.
                if (cfgEntity == null && !string.IsNullOrWhiteSpace(cfg.DeviceID))
                {
                    //查询是否存在 相同的cfg.DeviceID type key，存在返回相同的结果以更新。
                    if (!string.IsNullOrWhiteSpace(cfg.Type) && !string.IsNullOrWhiteSpace(cfg.Key))
                        cfgEntity = db.Configurations.Where(f => f.DeviceID == cfg.DeviceID && f.Type == cfg.Type && f.Key == cfg.Key).FirstOrDefault();
                }

                if (cfgEntity != null)
                {
                    if (updateEnabled)
                    {
                        cfgEntity.Key = cfg.Key;
                        cfgEntity.Type = cfg.Type;
                        cfgEntity.Value = cfg.Value;


                        // The stored timestamp only moves forward, so an older DTLastUpdate in cfg
                        // keeps the current one.
                        if (cfg.DTLastUpdate > cfgEntity.DTLastUpdate)
                        {
                            cfgEntity.DTLastUpdate = cfg.DTLastUpdate;
                        }

                        db.SaveChanges();
                    }
                }
                else
                {
                    // An id of 0 means one is assigned: the highest existing id plus one, but
                    // never below 10000. If the highest is 42, the result is 43, raised to 10000;
                    // if it is 10005, the result is 10006; an empty table gives 1, raised to
                    // 10000.
                    if (cfg.ConfigID == 0)
                    {
                        var max = db.Configurations.ToList().Select(x => x.ConfigID).DefaultIfEmpty(0).Max() + 1;
                        if (max < 10000) max = 10000;
                        cfg.ConfigID = max;
                    }

                    db.Configurations.Add(cfg);
                    db.SaveChanges();
                }
            }
            // Returns null in every case, including when a match was found but updateEnabled was
            // false and nothing was written.
            return null;
        }

        public string SaveConfig(int id, string value, string deviceid = "0")
        {
            using (IDBCoreContext db = _service.GetCoreDatabase())
            {
                Configuration cfg = db.Configurations.Find(id, deviceid);
                if (cfg == null)
                {
                    // A non-null return is an error message, and null means the value was saved.
                    return "ConfigID not found!";
                }
                cfg.Value = value;
                db.SaveChanges();
            }
            return null;
        }

        public string SaveConfig(string type, string key, string value, string deviceid = "0")
        {
            using (IDBCoreContext db = _service.GetCoreDatabase())
            {
                var cfg = db.Configurations.Where(x => x.Type == type && x.Key == key && x.DeviceID == deviceid).FirstOrDefault();
                if (cfg == null)
                {
                    return "Config type&key not found!";
                }
                cfg.Value = value;
                db.SaveChanges();
            }
            return null;
        }

        public List<Configuration> GetConfigsByType(string type, string deviceid = "0")
        {
            List<Configuration> configs = new List<Configuration>();

            using (IDBCoreContext db = _service.GetCoreDatabase())
            {
                configs = db.Configurations.Where(x => x.Type == type && x.DeviceID == deviceid).ToList();
            }

            return configs;
        }

        public Dictionary<string, List<Configuration>> GetConfigsByTypeAllDevices(string type)
        {
            Dictionary<string, List<Configuration>> configs = new Dictionary<string, List<Configuration>>();

            using (IDBCoreContext db = _service.GetCoreDatabase())
            {
                // Grouping runs in memory after ToList, with one entry per DeviceID. If no rows
                // have the type, the dictionary is empty.
                configs = db.Configurations.Where(x => x.Type == type).ToList().GroupBy(o => o.DeviceID).ToDictionary(g => g.Key, g => g.ToList());
            }

            return configs;
        }
    }
}
