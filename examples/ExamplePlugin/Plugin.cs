using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Controllers;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.API;
using Seltefen.Base.Models.Settings;
using Seltefen.Base.Service;

namespace ExamplePlugin
{
    /// <summary>
    /// The program loads the class named Plugin from each enabled plugin DLL and hands it every
    /// command. This one writes each command to the program's log.
    /// </summary>
    public class Plugin : PluginBase
    {
        public int Received;

        protected override void OnLoaded() => _service.AddLog("ExamplePlugin", "Geladen", Version);

        protected override void OnCommandHandler(CommandItem cmd)
        {
            Received++;
            _service.AddLog("ExamplePlugin", "Kommando empfangen", cmd.Type, cmd.Command, cmd.Value);
        }

        protected override void OnConfigReloadedHandler() => _service.AddLog("ExamplePlugin", "Einstellungen neu geladen");

        protected override void OnShutdown() => _service.AddLog("ExamplePlugin", "Beendet");

        protected override PluginAdminMenu OnGetAdminMenu() => new PluginAdminMenu { Title = "Beispiel", TargetController = "Example" };

        protected override PluginAdminStateinfo OnGetAdminStateinfo() => new PluginAdminStateinfo { Text = "Beispiel-Plugin: " + Received + " Kommandos empfangen" };
    }

    /// <summary>
    /// The page of the admin menu entry: /Adminplugin/Example, for admins only.
    /// </summary>
    [Area("Adminplugin")]
    public class ExampleController : BaseAdminController
    {
        public ExampleController(ISeltefenService service) : base(service) { }

        public IActionResult Index() => View(service.PluginsLoaded.OfType<Plugin>().First());
    }
}
