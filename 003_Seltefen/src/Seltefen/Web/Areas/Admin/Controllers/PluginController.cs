/*
 * Manages plugins from the admin area: it lists local plugins with their state, enables submitted
 * ones, deletes them from disk, and downloads them from the cloud server. Index can also merge the
 * cloud's plugin catalog into the local list, marking new or newer plugins as downloadable.
 * Downloadplugin returns to Index with fetchplugins=1, so the catalog is refreshed after each
 * download. The static helpers take the service as a parameter and derive the cloud REST address
 * from configuration.
 */
using Seltefen.Base.Models.DBContext;
using Seltefen.Base.Controllers;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.Settings;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Seltefen.Core.Helper;
using System.ComponentModel.Design;
using Microsoft.Extensions.Options;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Seltefen.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class PluginController : BaseAdminController
    {
        private ISeltefenService _service;
        private readonly IOptions<HostingRuntime> _hcfg;

        public PluginController(ISeltefenService service, IOptions<HostingRuntime> hcfg) : base(service)
        {
            _service = service;
            _hcfg = hcfg;
        }
        public async Task<IActionResult> Index(int fetchplugins=0)
        {
            PluginHelper ph= new PluginHelper(_service);
            var libs = ph.GetAllPluginsWithState(true);
            ViewBag.Ready2Install = ph.GetAllPlugin4Install();
            try
            {
                // The cloud is queried only when fetchplugins is 1. Any exception in the check
                // becomes a TempData error, and the local list is still shown.
                if (fetchplugins==1)
                {
                    var version = getVersion(typeof(Startup));
                    // Mutates libs in place, so the view renders local plugins plus any merged
                    // online entries.
                    await Check4OnlinePlugin(_service, version, _hcfg.Value.Runtime, libs);
                }
            }
            catch (Exception ex)
            {
                TempData["error"] = "Fehler beim download: " + ex.Message;
            }
            
            return View(libs);
        }
        public IActionResult Update([FromForm] List<string> data)
        {
            PluginHelper ph = new PluginHelper(null);
            ph.EnablePlugins(data, false);
            TempData["showinfotext"] = true;
            return RedirectToAction("Index");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Delete(string p)
        {
            PluginHelper _ph = new PluginHelper(null);
            _ph.DeletePluginFromDisk(p);
            return RedirectToAction("Index");
        }
        public IActionResult Downloadplugin(string an,string av)
        {
            // A null status means the download and enabling succeeded.
            string status=DownloadPlugin(_service, an, av, false);
            if (status!=null)
            {
                TempData["error"] = status;
            }
            return RedirectToAction("Index", new { fetchplugins = 1 });
        }
        /// <summary>
        /// The cloud's REST address: config 12 (CloudServer) with wss/ws turned into https/http, as AuthService does.
        /// </summary>
        public static string CloudURL(ISeltefenService service) => service.Config.GetConfig(12).Value.Replace(@"wss://", "https://").Replace(@"ws://", "http://");

        /// <summary>
        /// Returns null on success or an error message on failure, because every exception is
        /// caught. When download4coreupdate is true, the zip lands one directory above the plugin
        /// bin path.
        /// </summary>
        public static string DownloadPlugin(ISeltefenService service, string an, string av,bool download4coreupdate=false)
        {
            try
            {
                using (var client = new WebClient())
                {
                    var filename = an + ".zip";
                    var targetDir = PluginHelper.GetPath2Bin();
                    if(download4coreupdate)
                    {
                        targetDir = Path.Combine(PluginHelper.GetPath2Bin(),"..");
                    }
                    targetDir = Path.GetFullPath(targetDir);
                    var target = Path.GetFullPath(Path.Combine(targetDir, filename));
                    // The resolved file must sit directly in the target directory. A name such as
                    // "../x" or "a/b" resolves elsewhere and is rejected, and the exception is
                    // caught and returned as the error text.
                    if (string.IsNullOrEmpty(an) || !string.Equals(Path.GetDirectoryName(target), Path.TrimEndingDirectorySeparator(targetDir), StringComparison.Ordinal))
                    {
                        throw new ArgumentException("Ungültiger Pluginname", nameof(an));
                    }
                    // Both query values are escaped, and a null version is sent as empty.
                    client.DownloadFile(CloudURL(service) + "api/Update/DownloadPlugin?name=" + Uri.EscapeDataString(an) + "&version=" + Uri.EscapeDataString(av ?? string.Empty), target);
                    PluginHelper _ph = new PluginHelper(null);
                    // Enables the downloaded plugin right after the file is written.
                    _ph.EnablePlugins(new List<string> { an }, true);
                }
            }
            catch (Exception ex)
            {
               return "Fehler beim download: " + ex.Message;
            }
            return null;
        }
        public static async Task Check4OnlinePlugin(ISeltefenService service, string version, string runtime, List<PluginInfo> libs)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                var url2checkUpdate = CloudURL(service) + "api/Update/GetPlugins?installedversion=" + version + "&runtime=" + runtime;
                var content = await client.GetStringAsync(url2checkUpdate);
                // Expects a JSON array whose elements carry "name" and "newestVersion". A missing
                // key or an unparsable version throws, and the exception reaches the caller's
                // catch.
                var arrayPlugins = JsonConvert.DeserializeObject<JArray>(content);
                foreach (var details in arrayPlugins)
                {
                    Version onlineVersion = new Version(details["newestVersion"].ToString());
                    string onlineName = details["name"].ToString();
                    var currentInstalledOne = libs.FirstOrDefault(x => x.AssemblyName == onlineName);
                    // A plugin that is only available online is added as not enabled and
                    // downloadable.
                    if (currentInstalledOne == null)
                    {
                        currentInstalledOne = new PluginInfo() { AssemblyName = onlineName, IsEnabled = false };
                        currentInstalledOne.IsDownloadAvailable = true;
                        currentInstalledOne.OnlineAssemblyVersion = onlineVersion.ToString();
                        libs.Add(currentInstalledOne);
                    }
                    else
                    {
                        if (currentInstalledOne != null)
                        {
                            // Version compares numerically, so online 1.10.0 beats local 1.2.0 and
                            // the plugin is marked downloadable. An equal or older online version
                            // leaves the entry unchanged.
                            if (onlineVersion > new Version(currentInstalledOne.LocalAssemblyVersion))
                            {
                                currentInstalledOne.IsDownloadAvailable = true;
                                currentInstalledOne.OnlineAssemblyVersion = onlineVersion.ToString();
                            }
                        }
                    }
                }
                return;
            }
        }
    }
}
