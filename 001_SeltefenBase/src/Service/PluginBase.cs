/*
 * Base class for plugins. Callers hand over the web host environment, a logger factory and an
 * ISeltefenService through Loaded, and each public method forwards to a protected hook that the
 * plugin overrides. Loaded stores the three dependencies before it calls OnLoaded, so that hook
 * and every later handler can use them. Each plugin must handle commands, config reloads and
 * shutdown. The admin menu and state info hooks are optional and return null unless overridden.
 */
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.API;
using Seltefen.Base.Models.Settings;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using System;

namespace Seltefen.Base.Service
{
    public abstract class PluginBase
    {
        /// <summary>
        /// please use cfg
        /// </summary>
        [Obsolete("url ist kein command mehr sonder nur cfg")]
        public const string CoreUrlTypeName = "Core.Url";

        public IWebHostEnvironment _env { get; set; }
        public ILoggerFactory _loggerFactory { get; set; }
        public ISeltefenService _service { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// If the other methods run before Loaded, the hooks see _env, _loggerFactory and _service
        /// as null.
        /// </summary>
        public void Loaded(IWebHostEnvironment env, ILoggerFactory loggerFactory, ISeltefenService service)
        {
            _env = env;
            _loggerFactory = loggerFactory;
            _service = service;

            OnLoaded();
        }
        protected abstract void OnLoaded();
        protected abstract void OnCommandHandler(CommandItem cmd);

        public void CommandHandler(CommandItem cmd)
        {
            OnCommandHandler(cmd);
        }
        protected abstract void OnConfigReloadedHandler();

        public void ConfigReloadedHandler()
        {
            OnConfigReloadedHandler();
        }
        public PluginAdminMenu GetAdminMenu()
        {
            return OnGetAdminMenu();
        }
        protected virtual PluginAdminMenu OnGetAdminMenu()
        {
            return null;
        }
        public PluginAdminStateinfo GetAdminStateinfo()
        {
            return OnGetAdminStateinfo();
        }
        protected virtual PluginAdminStateinfo OnGetAdminStateinfo()
        {
            return null;
        }

        public void Shutdown()
        {
            OnShutdown();
        }
        protected abstract void OnShutdown();
    }
}
