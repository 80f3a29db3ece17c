/*
 * Acts as the central hub of the core: it creates the config, cloud, frontend generator, logics
 * and persistent log services on first use, hands each one a reference back to itself, and
 * Initialize brings everything up in a fixed order (migration, default menu, config defaults,
 * users, server address, cloud, widgets, plugins, logics, timers). Commands enter through
 * BroadcastToPlugins, fan out to plugins and logics, put their value into the shared static
 * CommandTemplate.LastValueCache, and send widget refresh scripts over the web sockets. A
 * ten-second timer writes that cache to the database, while two slower timers run the OnLicChecker
 * and usage-data work.
 */
namespace Seltefen.Core.Service
{
    using Seltefen.Base.Helper;
    using Seltefen.Base.Interfaces;
    using Seltefen.Base.Models;
    using Seltefen.Base.Models.API;
    using Seltefen.Base.Models.DB;
    using Seltefen.Base.Models.DBContext;
    using Seltefen.Base.Models.Settings;
    using Seltefen.Base.Service;
    using Seltefen.Core.Helper;
    using Seltefen.Web.Models;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Net.WebSockets;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    using System.Threading.Tasks;

    public class SeltefenService : ISeltefenService, IDisposable
    {
        #region Vars

        private IWebHostEnvironment _env;
        private ILoggerFactory _loggerFactory;
        private IServiceProvider _serviceProvider;
        /// <summary>
        /// Set by Initialize to a list shared with the caller; every read and write here locks on
        /// the list itself, so the same lock must be used wherever else it is changed.
        /// </summary>
        private List<WebSocket> _websocketCollection;
        private readonly IOptions<HostingRuntime> _hcfg;
        /// <summary>
        /// Initialize fills the "Runtime" and "Version" keys; a missing option or attribute stores
        /// null rather than leaving the key out.
        /// </summary>
        public Dictionary<string, string> StatusInformations { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// The three timers are created only by Initialize, and its null checks mean a repeated
        /// Initialize keeps the running timers instead of starting a second set.
        /// </summary>
        private Timer licChecker;
        private Timer diagnoseAndUsageChecker;
        private Timer tickerSecond;
        #endregion Vars

        #region API

        /// <summary>
        /// Stored in UTC at the start of every Initialize call.
        /// </summary>
        public DateTime LastInitalized { get; set; }

        public List<PluginBase> PluginsLoaded { get; set; }

        public List<WidgetTemplate> WidgetTemplates { get; set; }

        private IConfigService _config;

        private ICloudService _cloud;

        private IFrontendGeneratorService _fegenerator;

        private ILogicsService _logicsservice;
        private IPersistentLogService _plogsservice;
        private IAuthService _authService;
        private IDiagnoseAndUsageService _diagnoseAndUsageService;

        /// <summary>
        /// Each service property builds its service on first read and keeps that instance; the
        /// services receive this hub, so they can reach one another through it.
        /// </summary>
        public IConfigService Config
        {
            get
            {
                _config = _config ?? new ConfigService(this);
                return _config;
            }
        }

        public ICloudService Cloud
        {

            get
            {
                // The cloud service gets the auth service that the constructor stored, so it must
                // not be read before construction completes.
                _cloud = _cloud ?? new CloudService(this, _loggerFactory, _authService);
                return _cloud;
            }
        }

        public IFrontendGeneratorService FeGenerator
        {
            get
            {
                _fegenerator = _fegenerator ?? new FrontendGeneratorService(this, _loggerFactory);
                return _fegenerator;
            }
        }

        public ILogicsService LogicsService
        {
            get
            {
                _logicsservice = _logicsservice ?? new LogicsService(this, _loggerFactory);
                return _logicsservice;
            }
        }

        public IPersistentLogService PersistentLogService
        {
            get
            {
                _plogsservice = _plogsservice ?? new PersistentLogService(this, _loggerFactory);
                return _plogsservice;
            }
        }

        /// <summary>
        /// Only stores the dependencies; no database, config or timer work happens until Initialize
        /// runs.
        /// </summary>
        public SeltefenService(IServiceProvider provider, IWebHostEnvironment env, ILoggerFactory loggerFactory, IOptions<PluginsList> cdata, IAuthService authService, IOptions<HostingRuntime> hcfg, IDiagnoseAndUsageService diagnoseAndUsageService)
        {
            this._env = env;
            this._loggerFactory = loggerFactory;
            this._serviceProvider = provider;
            this._authService = authService;
            this._hcfg = hcfg;
            this._diagnoseAndUsageService = diagnoseAndUsageService;
        }

        /// <summary>
        /// DBFilename must be set through OverwriteDBFilename beforehand, because the migration and
        /// every context opened below use it. Calling this again resets PluginsLoaded and
        /// WidgetTemplates and reruns the seeding, but leaves existing timers in place.
        /// </summary>
        public void Initialize(List<WebSocket> websocketCollection)
        {
            if (this._hcfg != null)
            {
                this.StatusInformations["Runtime"] = this._hcfg.Value?.Runtime;
            }
            // The version that the cloud link and the usage data report.
            this.StatusInformations["Version"] = typeof(SeltefenService).Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;
            this.LastInitalized = DateTime.UtcNow;
            this._websocketCollection = websocketCollection;
            this.PluginsLoaded = new List<PluginBase>();
            // Template list is rebuilt from the defaults here, so templates added through
            // AddWidgetTemplate before this call are dropped.
            this.WidgetTemplates = WidgetHelper.CreateDefaultWidgets(false);

            // Migrations run on a dedicated context that is disposed before any other context
            // opens, so the later queries see the migrated schema.
            using (DBCoreContext db = new DBCoreContext(DBFilename, _loggerFactory))
            {
                db.DoMigrations();
            }

            using (IDBCoreContext coreDB = this.GetCoreDatabase())
            {
                // Default UI Menu
                if (coreDB.Lvl1Entries.Count() == 0)
                {
                    // Stays true until the logics are initialized further down, so plugin Loaded
                    // calls and LogicsService.Init during a first launch can detect it.
                    isFirstAppLaunch = true;

                    UIMenuLvl2Entry MenuInfos = new UIMenuLvl2Entry { MenuName = "Infos", Icon = "icon-info-on" };
                    UIMenuLvl2Entry SunGeneralTiles = new UIMenuLvl2Entry { MenuName = "Sonne", Icon = "icon-sun-on" };

                    UIMenuLvl1Entry MenuGenerals = new UIMenuLvl1Entry { MenuName = "Allgemein", Icon = "icon-home-on", Entries = new List<UIMenuLvl2Entry> { MenuInfos, SunGeneralTiles } };

                    coreDB.Lvl1Entries.AddRange(new List<UIMenuLvl1Entry> { MenuGenerals });

                    coreDB.SaveChanges();
                }
            }

            this.PersistentLogService.Initialize();

            // Default settings are grouped by ID range: 10–13 and 29–32 core, 20–25 SMTP, 203 for
            // the Sun plugin. ID 11 holds the token that OnLicChecker later reads.
            Config.AddConfig(new Configuration() { ConfigID = 10, Type = "Core", Key = "CloudEnabled", Value = "0", ValueType = Configuration.CfgValueType.TrueFalse });
            Config.AddConfig(new Configuration() { ConfigID = 11, Type = "Core", Key = "CloudToken", Value = "", ValueType = Configuration.CfgValueType.Internal });
            Config.AddConfig(new Configuration() { ConfigID = 12, Type = "Core", Key = "CloudServer", Value = "wss://cloud.example/", ValueType = Configuration.CfgValueType.Internal });
            Config.AddConfig(new Configuration() { ConfigID = 13, Type = "Core", Key = "SendDiagnoseAndUsageData", Value = "1", ValueType = Configuration.CfgValueType.TrueFalse });

            // Email SMTP
            Config.AddConfig(new Configuration() { ConfigID = 20, Type = "CoreSmtp", Key = "KeyEmailSmtpFromEmail", Value = "", ValueType = Configuration.CfgValueType.Textfield });
            Config.AddConfig(new Configuration() { ConfigID = 21, Type = "CoreSmtp", Key = "KeyEmailSmtpUrl", Value = "", ValueType = Configuration.CfgValueType.Textfield });
            Config.AddConfig(new Configuration() { ConfigID = 22, Type = "CoreSmtp", Key = "KeyEmailSmtpUser", Value = "", ValueType = Configuration.CfgValueType.Textfield });
            Config.AddConfig(new Configuration() { ConfigID = 23, Type = "CoreSmtp", Key = "KeyEmailSmtpPass", Value = "", ValueType = Configuration.CfgValueType.Textfield });
            Config.AddConfig(new Configuration() { ConfigID = 24, Type = "CoreSmtp", Key = "KeyEmailSmtpPort", Value = "587", ValueType = Configuration.CfgValueType.Textfield });
            Config.AddConfig(new Configuration() { ConfigID = 25, Type = "CoreSmtp", Key = "KeyEmailSmtpUseSSL", Value = "0", ValueType = Configuration.CfgValueType.TrueFalse });

            Config.AddConfig(new Configuration() { ConfigID = 29, Type = "Core", Key = "CloudCustomerID", Value = "", ValueType = Configuration.CfgValueType.Internal });

            Config.AddConfig(new Configuration() { ConfigID = 30, Type = "Core", Key = "LicCloud", Value = "", ValueType = Configuration.CfgValueType.Internal });
            Config.AddConfig(new Configuration() { ConfigID = 31, Type = "Core", Key = "LicPremium", Value = "", ValueType = Configuration.CfgValueType.Internal });
            Config.AddConfig(new Configuration() { ConfigID = 32, Type = "Core", Key = "LicLastCheck", Value = "", ValueType = Configuration.CfgValueType.Internal });

            //  Plugin: Sun

            Config.AddConfig(new Configuration() { ConfigID = 203, Type = "Plugin.Sun", Key = "ConfigKeyTimezone", Value = "2", ValueType = Configuration.CfgValueType.Textfield });
            // The time zone (203) takes effect now that its default is seeded.
            Config.ReloadConfig();
            // IUserService is resolved from a scope created just for seeding, and the scope and
            // its services are disposed as soon as the seeding returns; GetRequiredService throws
            // if the service is not registered.
            using (var scope = _serviceProvider.CreateScope())
            {
                var userService = scope.ServiceProvider.GetRequiredService<IUserService>();
                userService.SeedDefaultUsersAndRoles();
            }

            //      IP for NOTIFY
            if (Config.GetConfig(Enums.Config.SERVER_PUBLICIP, "0") == null)
            {
                // Only the first IPv4 address of the host name is used, with port 5111 appended;
                // IPv6 entries are skipped.
                bool ipFetched = false;
                try
                {
                    IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                    foreach (IPAddress ip in host.AddressList)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            string ipConfig = $"{ip}:5111";
                            Config.AddConfig(new Configuration() { ConfigID = Enums.Config.SERVER_PUBLICIP, Type = "Core", Key = "CoreIP", Value = ipConfig, ValueType = Configuration.CfgValueType.Textfield });
                            ipFetched = true;
                            break;
                        }
                    }
                }
                catch (Exception ew) { this.AddLog("Core init error", "IP-Adresse nicht auslesbar", ew.Message); }
                // Covers both a DNS failure and a host without any IPv4 address, so the setting
                // always ends up with a value.
                if (!ipFetched)
                {
                    Config.AddConfig(new Configuration() { ConfigID = Enums.Config.SERVER_PUBLICIP, Type = "Core", Key = "CoreIP", Value = "127.0.0.1:5111", ValueType = Configuration.CfgValueType.Textfield });
                }
            }
            // Runs after the config reload and the address setting so the cloud link starts with
            // the seeded values.
            this.Cloud.ReInit();


            //  Init default config widgets!
            using (IDBCoreContext coreDB = this.GetCoreDatabase())
            {
                // Same three fixed ids on every launch, with widget templates 50, 21 and 2; all
                // three are saved in one SaveChanges.
                WidgetHelper.SaveOrUpdateWidget(coreDB, "c0b20953-8b7c-424e-a1b1-d459aa80c0d1", new Widget() { WidgetTemplateID = 50 });
                WidgetHelper.SaveOrUpdateWidget(coreDB, "b23c2add-5b7a-4809-ad97-e680d99026c2", new Widget() { WidgetTemplateID = 21, Configs = WidgetHelper.CreateWidgetConfig(new Dictionary<int, string>()) });
                WidgetHelper.SaveOrUpdateWidget(coreDB, "32c70648-01f2-47c7-837a-9998587bd8ec", new Widget() { WidgetTemplateID = 2 });
                coreDB.SaveChanges();
            }
            // Plugins load after the menu, config and widgets exist, and Loaded is called on each
            // one.
            this.LoadPlugins(true);

            //  Load Logics
            this.LogicsService.Init();
            // Cleared only here, so on a later Initialize the flag is set again only if the menu
            // table is empty.
            isFirstAppLaunch = false;

            //  Timers
            if (tickerSecond == null)
            {
                // Despite its name this timer fires every 10 seconds, first 10 seconds after
                // start, and writes the last-value cache to the database.
                tickerSecond = new Timer(new TimerCallback(LastStatePersistFromCache), null, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(10));
            }

            if (licChecker == null)
            {
                // First run one hour after start, then every ten hours.
                licChecker = new Timer(new TimerCallback(OnLicChecker), null, TimeSpan.FromHours(1), TimeSpan.FromHours(10));
            }

            if (diagnoseAndUsageChecker == null && _diagnoseAndUsageService != null)
            {
                _diagnoseAndUsageService.Init();
                // Created only when a usage service was injected; Init runs once before the first
                // send, which happens after six hours and then every six hours.
                diagnoseAndUsageChecker = new Timer(new TimerCallback(OnDiagnoseAndUsageChecker), null, TimeSpan.FromHours(6), TimeSpan.FromHours(6));
            }
        }

        /// <summary>
        /// Reads setting 11, the token seeded in Initialize, and starts the lookup without awaiting
        /// it, so the timer thread returns at once.
        /// </summary>
        private void OnLicChecker(object state)
        {
            try
            {
                string token = Config.GetConfig(11, "0").Value;
                _authService.GetLics(token, true).ConfigureAwait(false);
            }
            catch (Exception ex) {
                _logger?.LogError("OnLicChecker error: " + ex.Message);
                this.AddLog("OnLicChecker Error ", ex.Message);
            }
        }

        /// <summary>
        /// The send runs on a pool task so the timer thread is not blocked; a failure is written
        /// both to the logger and to LastLogs.
        /// </summary>
        private void OnDiagnoseAndUsageChecker(object state)
        {
            Task.Run(async () =>
            {
                try
                {
                    await _diagnoseAndUsageService.SendAndResetData();
                }
                catch (Exception ex) {
                    _logger?.LogError("OnDiagnoseAndUsageChecker error: " + ex.Message);
                    this.AddLog("OnDiagnoseAndUsageChecker Error ", ex.Message);
                }
            });
        }

        /// <summary>
        /// Order matters: settings are reread first, then the cloud link is rebuilt from them, and
        /// only then is each loaded plugin told to reread its own.
        /// </summary>
        public void ReloadConfig() {
            this.Config.ReloadConfig();
            this.Cloud.ReInit();
            foreach (var item in this.PluginsLoaded)
            {
                item.ConfigReloadedHandler();
            }
        }

        /// <summary>
        /// PluginsLoaded is not cleared, so a second call appends fresh instances of the enabled
        /// plugins and calls Loaded on every entry, earlier ones included.
        /// </summary>
        public void LoadPlugins(bool callOnLoad = true)
        {
            this.PluginsLoaded = this.PluginsLoaded ?? new List<PluginBase>();

            PluginHelper ph = new PluginHelper(null);
            // Only plugins whose IsEnabled flag is set are loaded.
            var plugins = ph.GetAllPluginsWithState(false).Where(w => w.IsEnabled).ToList();



            foreach (PluginInfo info in plugins)
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(info.GetAssemblyFilename());
                    var actualTypes = assembly.GetTypes().ToList();

                    // A plugin assembly is recognized by a type whose simple name is exactly
                    // "Plugin"; an assembly without one is loaded but contributes nothing.
                    var foundType = actualTypes.Find(x => x.Name == "Plugin");
                    if (foundType != null)
                    {
                        // The type needs a public parameterless constructor and must derive from
                        // PluginBase, otherwise the cast throws and the catch below skips this
                        // plugin.
                        PluginBase plugin = (PluginBase)Activator.CreateInstance(foundType);
                        plugin.Version = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
                        this.PluginsLoaded.Add(plugin);
                    }
                }
                catch (Exception ex)
                {
                    // One failing plugin is reported on the console only and does not stop the
                    // others from loading.
                    System.Console.WriteLine("Error on plugin load: " + ex.Message);
                }
            }

            // Loaded runs after all assemblies are loaded, so a plugin's Loaded can already see
            // the full PluginsLoaded list.
            foreach (PluginBase plugin_loaded in this.PluginsLoaded)
            {
                if (callOnLoad)
                {
                    plugin_loaded.Loaded(this._env, this._loggerFactory, this);
                }
            }
        }

        /// <summary>
        /// Registers a type from the core itself with the fixed version "internal"; PluginsLoaded
        /// must already exist, as Initialize or LoadPlugins create it.
        /// </summary>
        private void LoadPluginCoreInternal(Type typ, bool callOnLoad = true)
        {
            PluginBase plugin = (PluginBase)Activator.CreateInstance(typ);
            plugin.Version = "internal";
            this.PluginsLoaded.Add(plugin);
            if (callOnLoad)
            {
                plugin.Loaded(this._env, this._loggerFactory, this);
            }
        }

        #endregion API

        /// <summary>
        /// Each call opens a new context on DBFilename, and the caller owns it and must dispose it,
        /// as every use in this class does through using.
        /// </summary>
        public IDBCoreContext GetCoreDatabase()
        {
            return new DBCoreContext(DBFilename, this._loggerFactory);
        }

        public void OverwriteDBFilename(string dbfullpath)
        {
            this.DBFilename = dbfullpath;
        }

        /// <summary>
        /// Rejects an ID of zero or below and any ID already present, throwing instead of
        /// replacing; WidgetTemplates must already be filled by Initialize.
        /// </summary>
        public void AddWidgetTemplate(WidgetTemplate wt2insert)
        {
            if (wt2insert.WidgetTemplateID <= 0 || this.WidgetTemplates.Find(x => x.WidgetTemplateID == wt2insert.WidgetTemplateID) != null)
                throw new Exception("WidgetTemplateID ungültig oder bereits vorhanden: " + wt2insert.WidgetTemplateID);
            else
                this.WidgetTemplates.Add(wt2insert);
        }

        private string DBFilename { get; set; }

        public List<List<string>> LastLogs { get; set; }
        public bool isFirstAppLaunch { get; set; }

        private ILogger _logger { get; set; }

        /// <summary>
        /// Entries are kept newest first, each with a local timestamp prepended, and the same
        /// joined text also goes to the logger.
        /// </summary>
        public void AddLog(params string[] text)
        {
            if (LastLogs == null) LastLogs = new List<List<string>>();
            var logs = new List<string>(text);
            lock (lockObj)
            {
                // Add current Timestamp - needed for sort in UI based on Log-Item
                logs.Insert(0, DateTime.UtcNow.ToLocalDT().ToString("dd.MM. HH:mm:ss.fff"));

                LastLogs.Insert(0, logs);
                // Caps the list at 50: with 51 entries after the insert, RemoveRange(50, 1) drops
                // the oldest; at exactly 50 the range is empty and nothing is removed.
                if (LastLogs.Count >= 50) LastLogs.RemoveRange(50, LastLogs.Count - 50);
            }

            // Created lazily on the first log call; other methods use _logger with a null check
            // because it stays null until then.
            if (_logger == null) _logger = this._loggerFactory.CreateLogger("SeltefenService");
            _logger?.LogInformation(string.Join(", ", logs));
        }
        /// <summary>
        /// Static, so every instance of this service shares one lock for LastLogs.
        /// </summary>
        private static readonly object lockObj = new object();

        #region Broadcaster

        /// <summary>
        /// Started on the first broadcast and restarted each time ten seconds or more have passed.
        /// </summary>
        private Stopwatch watch;

        /// <summary>
        /// Handles one command end to end: log it, hand it to every plugin and to the logics, apply
        /// the core enable/disable command, cache its last value, and finally tell clients which
        /// widgets to refresh.
        /// </summary>
        public void BroadcastToPlugins(CommandItem cmd)
        {
            if (watch == null)
            {
                watch = new Stopwatch();
                watch.Start();
            }
            if (watch.ElapsedMilliseconds >= 10000)
            {
                watch.Restart();
            }


            string args = null;
            // ExtraArgs values are joined into one log field, for example two values "a" and "b"
            // become "a, b".
            if (cmd.ExtraArgs != null) args = String.Join(", ", cmd.ExtraArgs.Values.ToArray());
            this.AddLog(cmd.Type, cmd.Command, cmd.Value, cmd.Sender, args, cmd.ReadableTitle);
            var updatewidgetids = new HashSet<string>();
            if (this.PluginsLoaded != null)
            {
                // The logics service is reached only when plugins are loaded, so before Initialize
                // a command reaches neither plugins nor logics.
                this.PluginsLoaded.ForEach(x => x.CommandHandler(cmd));
                this.LogicsService.OnEventCommand(cmd);
            }

            using (IDBCoreContext db = this.GetCoreDatabase())
            {
                if (cmd.Type == "Core" && cmd.Command.StartsWith(LogicEntry.CoreCmdEnabledDisableLogic))
                {
                    // The logic ID is the text after the prefix: a command of the prefix followed
                    // by "42" targets logic 42, and a non-numeric suffix is ignored.
                    if (long.TryParse(cmd.Command.Replace(LogicEntry.CoreCmdEnabledDisableLogic, ""), out long LogicID))
                    {
                        var logicItm = db.Logics.FirstOrDefault(x => x.LogicID == LogicID);
                        if (logicItm != null)
                        {
                            // Comparison is case-insensitive, so "True" or "TRUE" enables the
                            // logic and any other value disables it; the logics are then reloaded
                            // into memory so the change takes effect.
                            logicItm.Enabled = cmd.Value.ToLower() == "true";
                            db.SaveChanges();
                            this.LogicsService.LoadAll2Memory();
                        }
                    }
                }

                // Finds every widget bound to a template with the same type, command and device;
                // the HashSet collapses widgets bound more than once to a single ID.
                var wids = db.Widget2ReceiveCommands.AsNoTracking().Where(x => x.CommandTemplate.Type == cmd.Type && x.CommandTemplate.Command == cmd.Command && x.CommandTemplate.DeviceID == cmd.DeviceID).ToList();
                foreach (var widcmd in wids)
                {
                    updatewidgetids.Add(widcmd.WidgetID.ToString());
                }
            }

            // Runs for every command, also when no widget is bound to it.
            this.LastValueSave(cmd);

            if (updatewidgetids.Count > 0)
            {
                // The browser receives a script call listing the widget IDs, for example
                // "javascript:UpdateWidgets([3,7]);" for widgets 3 and 7; the same IDs go to
                // subscribed cloud clients.
                this.BroadcastToClient("javascript:UpdateWidgets([" + string.Join(",", updatewidgetids) + "]);");
                this.Cloud.UpdateWidgetToCloudClients(updatewidgetids.ToList()); // To subscribed clouds
            }
        }

        /// <summary>
        /// Only commands that match a stored command template are cached; any other command returns
        /// without touching the cache.
        /// </summary>
        private void LastValueSave(CommandItem cmd)
        {
            CommandTemplate base_cmd = null;
            using (IDBCoreContext db = this.GetCoreDatabase())
            {
                base_cmd = db.CommandTemplates.AsNoTracking().FirstOrDefault(x => x.Type == cmd.Type && x.Command == cmd.Command && x.DeviceID == cmd.DeviceID);
                if (base_cmd == null)
                {
                    return;
                }
            }

            // The old value is read past the cache, so it is the value last written to the
            // database rather than an earlier unsaved one.
            var itm = new LastValueCacheItem(cmd.Value, DateTime.UtcNow, base_cmd.GetLastValueNoCache(), base_cmd.CommandTemplateID);

            // A second value for the same template before the next flush replaces the first, so
            // only the latest value per template reaches the database.
            CommandTemplate.LastValueCache.AddOrUpdate(base_cmd.CommandTemplateID, itm, (k, v) => itm);
        }

        public void BroadcastToClient(string command)
        {
            var cancellationToken = CancellationToken.None;
            var messageType = WebSocketMessageType.Text;

            // The text is UTF-8 encoded once and the same buffer is sent to every socket.
            byte[] send = Encoding.UTF8.GetBytes(command);
            var buffer = new ArraySegment<byte>(send);

            // Before Initialize sets the collection, broadcasts are dropped.
            if (_websocketCollection == null)
                return;
            // The sends go to a copy taken under the lock that the WebSocket endpoint adds and
            // removes under. The async lambda is not awaited, so this method returns before the
            // sends finish. A socket that reports itself disposed is removed from the shared
            // collection.
            List<WebSocket> sockets;
            lock (this._websocketCollection) sockets = this._websocketCollection.ToList();
            sockets.ForEach(async socket =>
            {
                try
                {
                    if (socket != null && socket.State == WebSocketState.Open)
                        await socket.SendAsync(buffer, messageType, true, cancellationToken);
                }
                catch (System.ObjectDisposedException)
                {
                    lock (this._websocketCollection) this._websocketCollection.Remove(socket);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex.GetType().Name + " on Seltefen-Service-BroadcastToClient: " + ex.Message);
                }
            });
        }
        #endregion Broadcaster

        public void Dispose()
        {
        }

        /// <summary>
        /// Drains the shared cache in two steps: a snapshot of the keys, then TryRemove for each,
        /// so a value added after the snapshot stays for the next tick instead of being lost.
        /// </summary>
        private void LastStatePersistFromCache(object state)
        {
            List<long> commandTemplateIDs = CommandTemplate.LastValueCache.Keys.ToList();
            List<LastValueCacheItem> cache2copy = new List<LastValueCacheItem>();
            foreach (long commandTemplateID in commandTemplateIDs)
            {
                if (CommandTemplate.LastValueCache.TryRemove(commandTemplateID, out LastValueCacheItem itm))
                {
                    cache2copy.Add(new LastValueCacheItem(itm.NewValue, itm.SentDate, itm.OldValue, itm.CommandTemplateID));
                }
            }

            if (cache2copy.Count > 0)
            {
                using (IDBCoreContext db = this.GetCoreDatabase())
                {
                    foreach (LastValueCacheItem value in cache2copy)
                    {
                        // A template deleted since its value was cached is skipped, and that
                        // cached value is discarded.
                        CommandTemplate ct = db.CommandTemplates.FirstOrDefault(x => x.CommandTemplateID == value.CommandTemplateID);

                        if (ct != null)
                        {
                            // LastValueChanged moves only when the value differs, while
                            // DTLastUpdate always does: an old "20" followed by a new "20" only
                            // updates DTLastUpdate.
                            if (ct.LastValue != value.NewValue) ct.LastValueChanged = value.SentDate;
                            ct.DTLastUpdate = value.SentDate;
                            ct.LastValue = value.NewValue;
                        }
                    }
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Calls Shutdown on each loaded plugin in load order; nothing happens when no plugins were
        /// ever loaded.
        /// </summary>
        public void ShutdownAllPlugins()
        {
            if (this.PluginsLoaded != null)
            {
                this.PluginsLoaded.ForEach(x => x.Shutdown());
            }
        }
    }
}
