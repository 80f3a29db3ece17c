using System.IO.Compression;
using System.Net;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Seltefen.Base.Models.Settings;
using Seltefen.Core;
using Seltefen.Core.Helper;

namespace Seltefen.Tests
{
    public class PluginTests
    {
        // examples/ExamplePlugin, built and copied next to the tests by the test project.
        static readonly string ExampleDll = Path.Combine(AppContext.BaseDirectory, "ExamplePlugin.dll");

        static FormUrlEncodedContent Form(params string[] data) => new(data.Select(x => new KeyValuePair<string, string>("data", x)));

        /// <summary>
        /// Signs the admin in on a later start; logins are throttled to one in two seconds.
        /// </summary>
        static async Task<HttpClient> Login(SeltefenHost host)
        {
            var client = host.Client();
            for (int i = 0; i < 3; i++)
            {
                var answer = await client.GetAsync("/Account/AppLogin?username=admin&password=" + SeltefenHost.AdminPassword);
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
                var admin = await first.AdminClient();
                using (var zip = ZipFile.Open(Path.Combine(dir, "ExamplePlugin.zip"), ZipArchiveMode.Create))
                {
                    zip.CreateEntryFromFile(ExampleDll, "ExamplePlugin.dll");
                }
                Assert.Equal(new[] { "ExamplePlugin" }, new PluginHelper(null).GetAllPlugin4Install());
                Assert.Equal(HttpStatusCode.Redirect, (await admin.PostAsync("/Admin/Plugin/Update", Form("ExamplePlugin"))).StatusCode);
            }

            using var host = new SeltefenHost(dir);
            var plugin = Assert.Single(host.Service.PluginsLoaded);
            Assert.Equal("1.0.0.0", plugin.Version);
            Assert.Empty(new PluginHelper(null).GetAllPlugin4Install());
            var info = Assert.Single(new PluginHelper(host.Service).GetAllPluginsWithState(true));
            Assert.True(info.IsLocal && info.IsEnabled && info.IsSuccessfullyEnabled);
            Assert.Equal("1.0.0.0", info.LocalAssemblyVersion);
            // Commands/Edit offers the enabled plugins as types.
            Assert.Equal(new[] { "ExamplePlugin" }, host.Services.GetRequiredService<IOptions<PluginsList>>().Value.Enabled);

            var client = await Login(host);
            await client.PostAsync("/api/Cmd", new StringContent("{\"Type\":\"Core\",\"Command\":\"x\",\"Value\":\"1\"}", Encoding.UTF8, "application/json"));
            Assert.Contains(host.Service.LastLogs, l => l.Contains("Kommando empfangen") && l.Contains("x"));

            // The plugin's controller and compiled view, under its admin menu entry.
            string page = await client.GetStringAsync("/Adminplugin/Example");
            Assert.Contains("<a href=\"/Adminplugin/Example\">", page);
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
                File.Copy(ExampleDll, Path.Combine(dir, "ExamplePlugin.dll"));
                File.WriteAllText(Path.Combine(dir, PluginHelper.SettingsFile), "{\"PluginsList\":{\"Enabled\":[\"ExamplePlugin\"]}}");
                var admin = await first.AdminClient();
                Assert.Single(first.Service.PluginsLoaded);
                await admin.PostAsync("/Admin/Plugin/Update", Form());
            }

            using var host = new SeltefenHost(dir);
            Assert.Empty(host.Service.PluginsLoaded);
            Assert.Empty(host.Services.GetRequiredService<IOptions<PluginsList>>().Value.Enabled);
            Assert.Equal(HttpStatusCode.NotFound, (await host.Client().GetAsync("/Adminplugin/Example")).StatusCode);
            var info = Assert.Single(new PluginHelper(host.Service).GetAllPluginsWithState(true));
            Assert.False(info.IsEnabled || info.IsSuccessfullyEnabled);

            var admin2 = await Login(host);
            await admin2.GetAsync("/Admin/Plugin/Delete?p=ExamplePlugin");
            Assert.False(File.Exists(Path.Combine(dir, "ExamplePlugin.dll")));
            Assert.Empty(new PluginHelper(null).GetAllPluginsWithState(false));
        }

        [Fact]
        public void PluginHelperListsPluginDllsKeepsTheEnabledListAndGuardsDeletion()
        {
            string dir = Directory.CreateTempSubdirectory("seltefen-test").FullName;
            Directory.SetCurrentDirectory(dir);
            File.Copy(ExampleDll, "ExamplePlugin.dll");
            // DLLs that don't reference the program, or aren't assemblies, are no plugins.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Newtonsoft.Json.dll"), "Newtonsoft.Json.dll");
            File.WriteAllText("Broken.dll", "no assembly");
            var ph = new PluginHelper(null);

            // Enabled plugins that aren't there yet (a download) are listed as not local.
            ph.EnablePlugins(new List<string> { "Other" }, false);
            ph.EnablePlugins(new List<string> { "ExamplePlugin" }, true);
            var all = ph.GetAllPluginsWithState(false);
            Assert.Equal(new[] { "ExamplePlugin", "Other" }, all.Select(x => x.AssemblyName));
            Assert.All(all, x => Assert.True(x.IsEnabled));
            Assert.Equal("0.0.0.0", all[1].LocalAssemblyVersion);
            Assert.False(all[1].IsLocal);

            ph.EnablePlugins(new List<string> { "Other" }, false);
            Assert.Contains("\"Disabled\": [\n      \"ExamplePlugin\"", File.ReadAllText(PluginHelper.SettingsFile).ReplaceLineEndings("\n"));

            foreach (string name in new[] { "", "../ExamplePlugin", "sub/ExamplePlugin" })
            {
                Assert.Throws<ArgumentException>(() => ph.DeletePluginFromDisk(name));
            }
            Assert.True(File.Exists("ExamplePlugin.dll"));
        }
    }
}
