/*
 * Serves the admin dashboard and its actions: restarting the host, checking for and downloading
 * updates, refreshing licenses, and backing up or restoring the core database. Index fills the
 * ViewBag with versions, plugin state, cloud status and license data, and DBBackup and DBRestore
 * call it before rendering the Index view again. Two static strings are shared by all requests:
 * Restart sets lastval, which Laststate then returns, and DoDownload keeps updating progress,
 * which GetDownloadStatus returns to a polling client. DBRestore only stores and checks the
 * uploaded database, and its message asks the user to restart.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Seltefen.Base.Controllers;
using Seltefen.Base.Helper;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.Settings;
using Seltefen.Core.Helper;
using Seltefen.Web.Helper;
using Seltefen.Web.Models;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;

namespace Seltefen.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class HomeController : BaseAdminController
    {
        /// <summary>
        /// The Runtime value from these hosting options is shown on the dashboard and is also sent
        /// as the runtime query parameter to the update server.
        /// </summary>
        IOptions<HostingRuntime> _hcfg;
        IAuthService _authService;
        IDiagnoseAndUsageService _diagnoseAndUsageService;
        public HomeController(ISeltefenService service, IOptions<HostingRuntime> hcfg, IAuthService authService, IDiagnoseAndUsageService diagnoseAndUsageService) : base(service)
        {
            _hcfg = hcfg;
            _authService = authService;
            _diagnoseAndUsageService = diagnoseAndUsageService;
        }

        /// <summary>
        /// Reads the file version of the assembly that holds Startup. It is shown on the dashboard
        /// and sent as installedversion in update and plugin checks.
        /// </summary>
        private string getVersion()
        {
            return typeof(Startup).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
        }

        /// <summary>
        /// Static, so one value serves every request and every controller instance. It stays null
        /// until Restart sets it and then keeps that text for the rest of the process.
        /// </summary>
        static string lastval = null;

        // GET: Admin/Home

        public IActionResult Index(string doRestart = null)
        {
            // Any non-null value, even an empty string, sets the flag.
            if (doRestart != null)
                this.ViewBag.doRestart = "1";

            ViewBag.version = getVersion();
            string plversion = "";
            // Builds one HTML heading per loaded plugin from the namespace of its type and its
            // Version.
            foreach (var p in base.service.PluginsLoaded)
            {
                plversion += string.Format("<h5>{0}: <b>{1}</b></h5>", p.GetType().Namespace, p.Version);
            }
            ViewBag.versionplugins = plversion;

            ViewBag.cloudstatus = service.Cloud.GetStatus();
            ViewBag.runtime = _hcfg.Value.Runtime;


            // GetAdminStateinfo is called twice for each plugin: once to drop plugins that return
            // null, then again to take the value, which is sorted by Order.
            this.ViewBag.PluginStateInfos = base.service.PluginsLoaded.Where(w => w.GetAdminStateinfo() != null).Select(x => x.GetAdminStateinfo()).OrderBy(o => o.Order).ToList();

            ViewBag.SeltefenIP = "";
            // The null-conditional leaves SeltefenIP empty when the config entry is missing or
            // blank.
            var serverip = base.service.Config.GetConfig(Enums.Config.SERVER_PUBLICIP)?.Value;
            if (!string.IsNullOrWhiteSpace(serverip))
                ViewBag.SeltefenIP = serverip;

            // "-" is shown only when the entry's Value is null.
            ViewBag.CustomerID = service.Config.GetConfig(Enums.Config.LIC_CUSTOMER_ID).Value ?? "-";

            var l1 = _authService.GetLicData(0, out DateTime? l1dt);
            var l2 = _authService.GetLicData(1, out DateTime? l2dt);

            // IsPremium depends only on the second call returning null. When a returned string is
            // null, the out date is shown instead, and a DateTime? with no value turns into an
            // empty string.
            ViewBag.IsPremium = l2 == null;
            ViewBag.LicCloudValidUntil = l1 ?? l1dt.ToString();
            ViewBag.LicPremiumValidUntil = l2 ?? l2dt.ToString();

            var licstate = base.service.Config.GetConfig(Enums.Config.LIC_LAST_CHECK_STATE);
            // Maps the stored check state to a message that includes the local time of the last
            // update, except for "ncloud". Any other state leaves LastLicCheckResult unset.
            if (licstate != null && !string.IsNullOrWhiteSpace(licstate?.Value))
            {
                if (licstate.Value == "fail")
                    ViewBag.LastLicCheckResult = "Fehlgeschlagen " + licstate.DTLastUpdate.ToLocalDT().ToString();
                if (licstate.Value == "na")
                    ViewBag.LastLicCheckResult = "Keine Lizenzen vorhangen " + licstate.DTLastUpdate.ToLocalDT().ToString();
                if (licstate.Value == "ok")
                    ViewBag.LastLicCheckResult = "Erfolgreich " + licstate.DTLastUpdate.ToLocalDT().ToString();
                if (licstate.Value == "ncloud")
                    ViewBag.LastLicCheckResult = "Kein Cloud Konto";
            }
            // This also counts the Index calls made from DBBackup and DBRestore.
            _diagnoseAndUsageService.DUData.PageLoadsAdmin++;
            return View();
        }

        public IActionResult Laststate()
        {
            // After Restart has run, this returns the restart text and no longer queries the
            // cloud.
            if (lastval != null)
                return Content(lastval);

            return Content(service.Cloud.GetStatus() + " " + service.Cloud.GetStatusFromCloud());
        }

        [HttpPost]
        public IActionResult Cloudreinit()
        {
            service.Cloud.ReInit();
            return Content("");
        }

        [HttpPost]
        public async Task<IActionResult> Restart()
        {
            // Plugins are shut down first, and lastval is set so that polling shows the restart
            // text. After a two-second delay the host is stopped through Program.wh.
            service.ShutdownAllPlugins();
            lastval = "Starte neu...";

            await Task.Delay(2000);
            await Program.wh.StopAsync();

            lastval = "Starte neu...";

            return Content("Starte neu...");
        }

        [HttpPost]
        public async Task<IActionResult> Check4Updates(string version = null)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Clear();

            if (string.IsNullOrWhiteSpace(version))
                version = getVersion();

            // The update server answers with a string. After the quotes are stripped, a first
            // character of '1' means an update exists, and everything from the third character on
            // is shown. For example, "1 abc" shows "abc".
            string s = await client.GetStringAsync(PluginController.CloudURL(service) + "api/Update/GetVersion?installedversion=" + version + "&runtime=" + _hcfg.Value.Runtime);
            s = s.Replace("\"", "");

            if (s[0] == '1')
            {
                return Content("<br><br>Update für " + _hcfg.Value.Runtime + " vorhanden. " + s.Substring(2) + "<br><a href='javascript:DoDownload();'>JETZT DOWNLOADEN</a>");
            }

            return Content("<br><br>Kein Update für " + _hcfg.Value.Runtime + " vorhanden. <small>" + s.Substring(2) + "</small>");
        }

        /// <summary>
        /// Static progress text shared across requests. DoDownload writes it and GetDownloadStatus
        /// reads it while a download runs.
        /// </summary>
        static string progress = "";

        [HttpPost]
        public async Task<IActionResult> DoDownload()
        {
            //Download Plugins
            progress = "Downloade neueste Version installierter Plugins...";
            await Task.Delay(1000);

            // The plugin list is passed to Check4OnlinePlugin before the loop reads
            // OnlineAssemblyVersion from its entries.
            var PH = new PluginHelper(service);
            var plugins = PH.GetAllPluginsWithState(true);
            await PluginController.Check4OnlinePlugin(service, getVersion(), _hcfg.Value.Runtime, plugins);

            foreach (var p in plugins)
            {
                if (p.IsEnabled)
                {
                    progress = "Downloade " + p.AssemblyName + "...";
                    // Uses the online version, or the local version when the online one is null.
                    // There is a one-second pause between plugins.
                    PluginController.DownloadPlugin(service, p.AssemblyName, p.OnlineAssemblyVersion ?? p.LocalAssemblyVersion, true);
                    await Task.Delay(1000);
                }
            }

            progress = "Downloade Seltefen ...";
            using var httpclient = new HttpClient();
            // ResponseHeadersRead lets the body be copied in chunks rather than buffered whole.
            // The zip is written one directory above the current directory and replaces any
            // earlier file. A non-success status throws here, and progress keeps showing the
            // Seltefen download text.
            using (var response = await httpclient.GetAsync(PluginController.CloudURL(service) + "api/Update/download?runtime=" + _hcfg.Value.Runtime, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();

                using (var contentStream = await response.Content.ReadAsStreamAsync())
                {
                    using (Stream fileStream = new FileStream("../seltefen.new.zip", FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                    {
                        long totalRead = 0L;
                        long totalReads = 0L;
                        byte[] buffer = new byte[8192];
                        bool isMoreToRead = true;

                        do
                        {
                            var read = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                            if (read == 0)
                            {
                                isMoreToRead = false;
                            }
                            else
                            {
                                await fileStream.WriteAsync(buffer, 0, read);

                                totalRead += read;
                                totalReads += 1;

                                // Progress is updated every 1000 reads, not by byte count. With
                                // full 8192-byte reads, 1000 reads are 8,192,000 bytes, which is
                                // 7.81 MB and shown as "8 MB".
                                if (totalReads % 1000 == 0)
                                {
                                    var mb = totalRead / 1024f / 1024f;
                                    progress = string.Format("Downloade {0:n0} MB", mb);
                                }
                            }
                        }
                        while (isMoreToRead);
                    }
                }
            }
            return Content("Download fertig. Neu starten um das Update zu installieren.");
        }

        [HttpGet, HttpPost]
        public IActionResult GetDownloadStatus()
        {
            return Content(progress);
        }

        [HttpGet]
        public async Task<IActionResult> LicRefresh()
        {
            // Licenses are fetched for the stored LIC_ID. If any of them has ArticleType 0,
            // LIC_CLOUD_DISABLED is saved as "1" and the cloud is reinitialised. Errors go to
            // TempData, so they survive the redirect.
            string licid = service.Config.GetConfig(Enums.Config.LIC_ID).Value;

            try
            {
                var x = await _authService.GetLics(licid, true);
                if (x.Count(x => x.ArticleType == 0) > 0)
                {
                    service.Config.SaveConfig(Enums.Config.LIC_CLOUD_DISABLED, "1");
                    service.Cloud.ReInit();
                }
            }
            catch (Exception ex)
            {
                TempData["tmperrormsg"] = "Fehler: " + ex.Message;
            }

            return RedirectToAction("Index", "Home", new { area = "admin" });
        }

        [HttpGet]
        public async Task<IActionResult> DBBackup()
        {
            using (var db = base.service.GetCoreDatabase())
            {
                // Backup returns null on success and an error text otherwise. On error, Index
                // refills the ViewBag before its view is rendered with the error.
                var backupresult = db.Backup();
                if (backupresult != null)
                {
                    ViewBag.DBBackupError = backupresult;

                    Index();
                    return View("Index");
                }
                // The backup file is copied fully into memory, so the file handle is closed before
                // the response is sent. Position is reset so the download starts at the first
                // byte.
                string fn = System.IO.Path.Combine(Environment.CurrentDirectory, "DatabaseCore.db.bak");

                MemoryStream memory = new MemoryStream();
                using (FileStream stream = new FileStream(fn, FileMode.Open))
                {
                    await stream.CopyToAsync(memory);
                }
                memory.Position = 0;

                return File(memory, "application/octet-stream", Path.GetFileName(fn));
            }
        }

        [HttpPost]
        public async Task<IActionResult> DBRestore(IFormFile file)
        {
            if (file == null || file.Length == 0)
            {
                ViewBag.DBBackupError = "Keine Datei gewählt!";
            }
            else
            {
                // The upload is saved next to the working database under a separate name and
                // replaces any earlier restore file.
                string fn = "DatabaseCore.db.restore";
                var path = Path.Combine(
                                System.Environment.CurrentDirectory, fn);

                using (var stream = new FileStream(path, FileMode.Create))
                {
                    await file.CopyToAsync(stream);
                }

                try
                {
                    //validate database

                    string strcmd = "SELECT * FROM Configurations";
                    // The relative file name resolves against the current directory, which is the
                    // same place the upload was written. Pooling=False means disposing the
                    // connection closes the file, so the delete in the catch can run.
                    using (var conn = new SqliteConnection("Filename=" + fn + ";Pooling=False;"))
                    {
                        using (var command = new SqliteCommand(strcmd, conn))
                        {
                            conn.Open();
                            using (SqliteDataReader dreader = command.ExecuteReader())
                            {
                                // Reading every row of Configurations is the whole check. A file
                                // that is not SQLite or has no such table throws, and the file is
                                // then removed.
                                while (dreader.Read())
                                {
                                    //do nothing..
                                }
                            }
                        }
                    }

                    //if no exception..

                    ViewBag.DBBackupError = "Seltefen JETZT <a href='javascript:Restart();'>neu starten</a>, um die Datenbank wiederherzustellen!";
                }
                catch (Exception ex)
                {
                    ViewBag.DBBackupError = "Datenbank ungültig! " + ex.Message;
                    System.IO.File.Delete(path);
                }
            }

            Index();
            return View("Index");
        }


        /// <summary>
        /// Without doit=1 this only returns a link to itself with doit=1. With it, every request
        /// runs DoMig101 and returns a link to Index.
        /// </summary>
        [Route("migration101")]
        public IActionResult Migration101(int doit = 0)
        {
            if (doit == 1)
            {
                var mighelper = new MigHelper(service);
                mighelper.DoMig101();

                return new ContentResult()
                {
                    StatusCode = 200,
                    ContentType = "text/html",
                    Content = "<html><body>Migration durchgef&uuml;hrt. <a href='" + Url.Action("Index") + "'>Weiter</a></body></html>",
                };
            }

            return new ContentResult()
            {
                StatusCode = 200,
                ContentType = "text/html",
                Content = "<html><body>Migration <a href='" + Url.Action("Migration101", new { doit = 1 }) + "'>starten</a></body></html>",
            };
        }
    }
}
