/*
 * Runs the real program twice on one working directory to check the plugin life cycle. The first
 * host stages a plugin and changes the admin's plugin choice, and the second host, started on the
 * same directory, shows the result. One test installs a zipped plugin and drives its menu page,
 * command counter, config reload and restart. The other loads a plain DLL next to one whose base
 * type cannot be resolved, disables everything and then deletes the DLL. The first host is
 * disposed before the second opens the same databases, which the using blocks ensure.
 */
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Seltefen.Base.Models.Settings;
using Seltefen.Base.Service;
using Seltefen.Core;
using Seltefen.Core.Helper;

namespace Seltefen.Tests
{
    public class PluginTests
    {
        // examples/ExamplePlugin, built and copied next to the tests by the test project.
        static readonly string ExampleDll = Path.Combine(AppContext.BaseDirectory, "ExamplePlugin.dll");

        /// <summary>
        /// Every value goes under the same key, data, so Form("ExamplePlugin") posts one entry and
        /// Form() posts an empty form, which the second test uses to leave no plugin enabled.
        /// </summary>
        static FormUrlEncodedContent Form(params string[] data) => new(data.Select(x => new KeyValuePair<string, string>("data", x)));

        /// <summary>
        /// Signs the admin in on a later start; logins are throttled to one in two seconds.
        /// </summary>
        static async Task<HttpClient> Login(SeltefenHost host)
        {
            var client = host.Client();
            // Makes up to three attempts, and each failed one waits 2.1 seconds, just past the
            // throttle, so a try the throttle rejects is followed by one it allows.
            for (int i = 0; i < 3; i++)
            {
                var answer = await client.PostAsync("/Account/AppLogin", new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "admin", ["password"] = SeltefenHost.AdminPassword }));
                // The login action answers with the plain body ok on success, and any other body
                // counts as a refusal.
                if (await answer.Content.ReadAsStringAsync() == "ok") return client;
                await Task.Delay(2100);
            }
            throw new Exception("login failed");
        }

        [Fact]
        public async Task DownloadedPluginEnabledInAdminIsInstalledAndLoadedAtTheNextStart()
        {
            string dir;
            using (var first = new SeltefenHost())
            {
                dir = first.WorkDir;
                // AdminClient starts the host, whose CreateHost makes dir the working directory
                // before the archive is written and listed.
                var admin = await first.AdminClient();
                using (var zip = ZipFile.Open(Path.Combine(dir, "ExamplePlugin.zip"), ZipArchiveMode.Create))
                {
                    zip.CreateEntryFromFile(ExampleDll, "ExamplePlugin.dll");
                }
                Assert.Equal(new[] { "ExamplePlugin" }, new PluginHelper(null).GetAllPlugin4Install());
                // Enabling is only recorded at this point; installing and loading wait for the
                // next start.
                Assert.Equal(HttpStatusCode.Redirect, (await admin.PostAsync("/Admin/Plugin/Update", Form("ExamplePlugin"))).StatusCode);
            }

            // A new host on the same dir is that next start, and the zip is expected to be
            // unpacked by then, so it no longer appears among the plugins to install.
            using var host = new SeltefenHost(dir);
            var plugin = Assert.Single(host.Service.PluginsLoaded);
            Assert.Equal("1.0.0.0", plugin.Version);
            Assert.Empty(new PluginHelper(null).GetAllPlugin4Install());
            var info = Assert.Single(new PluginHelper(host.Service).GetAllPluginsWithState(true));
            Assert.True(info.IsLocal && info.IsEnabled && info.IsSuccessfullyEnabled);
            Assert.Equal("1.0.0.0", info.LocalAssemblyVersion);
            // The wizard already ran on this directory, so this start signs in with the stored
            // password instead.
            var client = await Login(host);
            // Commands/Edit offers the enabled plugins as types.
            Assert.Contains("<option value=\"ExamplePlugin\">", await client.GetStringAsync("/Admin/Commands/Edit"));
            await client.PostAsync("/api/Cmd", new StringContent("{\"Type\":\"Core\",\"Command\":\"x\",\"Value\":\"1\"}", Encoding.UTF8, "application/json"));
            Assert.Contains(host.Service.LastLogs, l => l.Contains("Kommando empfangen") && l.Contains("x"));

            // The plugin's controller and compiled view, under its admin menu entry.
            string page = await client.GetStringAsync("/Adminplugin/Example");
            Assert.Contains("<a href=\"/Adminplugin/Example\">", page);
            // The count of one is the single command posted above.
            Assert.Contains("1 Kommandos empfangen", page);

            await client.GetAsync("/Admin/Config/ReloadCfg");
            Assert.Contains(host.Service.LastLogs, l => l.Contains("Einstellungen neu geladen"));
            Program.wh = host.Services.GetRequiredService<IHost>();
            await client.PostAsync("/Admin/Home/Restart", null);
            Assert.Contains(host.Service.LastLogs, l => l.Contains("Beendet"));
        }

        [Fact]
        public async Task DisabledPluginIsGoneAfterTheRestartAndCanBeDeleted()
        {
            string dir;
            using (var first = new SeltefenHost())
            {
                dir = first.WorkDir;
                // Copied as a bare DLL rather than a zip, so it is already local and needs no
                // install step.
                File.Copy(ExampleDll, Path.Combine(dir, "ExamplePlugin.dll"));
                // Beside it, a plugin whose dependency is missing: it is skipped and said so.
                var missing = new PersistedAssemblyBuilder(new AssemblyName("Fehlt"), typeof(object).Assembly).DefineDynamicModule("Fehlt").DefineType("Basis", TypeAttributes.Public);
                var broken = new PersistedAssemblyBuilder(new AssemblyName("KaputtPlugin"), typeof(object).Assembly);
                var plugin = broken.DefineDynamicModule("KaputtPlugin").DefineType("Plugin", TypeAttributes.Public, missing.CreateType());
                plugin.DefineField("Programm", typeof(PluginBase), FieldAttributes.Public);
                plugin.CreateType();
                broken.Save(Path.Combine(dir, "KaputtPlugin.dll"));
                // Both plugins are enabled in the settings file before the first start, so the
                // loader tries each one.
                File.WriteAllText(Path.Combine(dir, PluginHelper.SettingsFile), "{\"PluginsList\":{\"Enabled\":[\"ExamplePlugin\",\"KaputtPlugin\"]}}");
                // Plugin load errors go to the console, which is captured only while AdminClient
                // starts the host and is restored before the assertions.
                var (stdout, console) = (Console.Out, new StringWriter());
                Console.SetOut(console);
                var admin = await first.AdminClient();
                Console.SetOut(stdout);
                Assert.Contains("Error on plugin load: Unable to load one or more of the requested types.", console.ToString());
                Assert.Equal("ExamplePlugin", Assert.Single(first.Service.PluginsLoaded).GetType().Assembly.GetName().Name);
                // Removed so that later listings hold only ExamplePlugin, as the Single on the
                // second start expects.
                File.Delete(Path.Combine(dir, "KaputtPlugin.dll"));
                // An empty form enables nothing, so after the restart the Enabled list is empty.
                await admin.PostAsync("/Admin/Plugin/Update", Form());
            }

            using var host = new SeltefenHost(dir);
            Assert.Empty(host.Service.PluginsLoaded);
            Assert.Empty(host.Services.GetRequiredService<IOptions<PluginsList>>().Value.Enabled);
            // With the plugin not loaded, its controller route no longer exists.
            Assert.Equal(HttpStatusCode.NotFound, (await host.Client().GetAsync("/Adminplugin/Example")).StatusCode);
            var info = Assert.Single(new PluginHelper(host.Service).GetAllPluginsWithState(true));
            Assert.False(info.IsEnabled || info.IsSuccessfullyEnabled);

            var admin2 = await Login(host);
            // Delete goes through PostForm, which takes the anti-forgery token from the
            // /Admin/Plugin page.
            await SeltefenHost.PostForm(admin2, "/Admin/Plugin", "/Admin/Plugin/Delete?p=ExamplePlugin", new Dictionary<string, string>());
            Assert.False(File.Exists(Path.Combine(dir, "ExamplePlugin.dll")));
            // With the DLL gone, nothing is listed any more.
            Assert.Empty(new PluginHelper(null).GetAllPluginsWithState(false));
        }

    }
}
