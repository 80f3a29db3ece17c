/*
 * Runs the cloud stub app in this process and drives the program's cloud link against it. Cloud
 * starts the stub on a free port with one account, one update and one plugin, points a
 * SeltefenHost's config at it, and fires heartbeat ticks by hand. CloudLink is a shared fixture
 * that seeds commands, a widget link and two logic graphs, then connects once before
 * CloudLinkTests run. Those tests post frames as the phone app through the stub and read back what
 * the program sent. CloudTests builds its own stub and host for each test, and because ticks
 * return before their effects arrive, assertions poll with Until.
 */
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.Transfer;
using Seltefen.Core.Helper;
using Seltefen.Core.Service;
using Seltefen.Web.Areas.Admin.Controllers;

namespace Seltefen.Tests
{
    /// <summary>
    /// The cloud stand-in (stubs/cloud) in this process on a free port, with one account, one
    /// update and one plugin in its folders.
    /// </summary>
    public sealed class Cloud : IAsyncDisposable
    {
        /// <summary>
        /// The one account given to the stub in the constructor. The wizard test expects Token
        /// saved as config 11 after a good sign-in, and CloudLink writes it there directly.
        /// </summary>
        public const string Email = "kunde@example.com", Password = "kennwort1", Token = "token-42";
        readonly WebApplication app;
        public readonly HttpClient Http;
        /// <summary>
        /// The host last passed to Use, so that DisposeAsync can switch its link off; it stays null
        /// when Use was never called, hence the null-conditional calls there.
        /// </summary>
        ISeltefenService linked;

        public Cloud()
        {
            string files = Directory.CreateTempSubdirectory("cloud-files").FullName;
            File.WriteAllText(Directory.CreateDirectory(Path.Combine(files, "update", "linux", "2.0.0.0")).FullName + "/neu.txt", "neu");
            File.WriteAllText(Directory.CreateDirectory(Path.Combine(files, "plugins", "Demo", "1.2.0.0")).FullName + "/Demo.txt", "demo");
            // Port 0 lets the OS choose a free port, so several stubs can run at once. The
            // Accounts:0:* switches bind as element 0 of the Accounts array in ASP.NET Core
            // command-line configuration.
            app = CloudStub.CloudStubApp.Create(new[] { "--urls", "http://127.0.0.1:0", "--Files", files, "--Accounts:0:Email", Email,
                "--Accounts:0:Password", Password, "--Accounts:0:CustomerID", "42", "--Accounts:0:Token", Token });
            // The constructor blocks on StartAsync because a constructor cannot await, and
            // app.Urls holds the real bound port only after the start completes.
            app.StartAsync().GetAwaiter().GetResult();
            Http = new HttpClient { BaseAddress = new Uri(app.Urls.First()) };
        }

        /// <summary>Points the program at the stand-in (config 12) and switches the link (config 10).</summary>
        public void Use(SeltefenHost host, bool enabled = true)
        {
            linked = host.Service;
            host.Service.Config.SaveConfig(12, Http.BaseAddress.ToString().Replace("http://", "ws://"));
            host.Service.Config.SaveConfig(10, enabled ? "1" : "0");
            host.Service.ReloadConfig();
        }

        /// <summary>Sends a frame as the phone app; returns the Data of the server's answer, if any.</summary>
        public async Task<JsonNode> App(string classname, object data = null)
        {
            // With no data, an empty JSON object "{}" is posted rather than "null".
            var answer = await Http.PostAsync("/app/send/" + classname, new StringContent(JsonConvert.SerializeObject(data ?? new { })));
            string text = await answer.Content.ReadAsStringAsync();
            // Any non-success status fails the test, with the response body as its message.
            Assert.True(answer.IsSuccessStatusCode, text);
            // Only a 200 answer is parsed, and its Data envelope field is returned. Any other
            // success code gives null, which the unknown-frame test expects.
            return answer.StatusCode == HttpStatusCode.OK ? JsonNode.Parse(text)["Data"] : null;
        }

        /// <summary>
        /// Frames of the given class that the program sent towards the app, as an array of
        /// envelopes each carrying Data.
        /// </summary>
        public async Task<JsonArray> Received(string classname) => JsonNode.Parse(await Http.GetStringAsync("/app/received?classname=" + classname)).AsArray();

        /// <summary>
        /// The stub's view of the link. Fields read here are Connected, Token, Connections and
        /// StatusInformations.
        /// </summary>
        public async Task<JsonNode> Status() => JsonNode.Parse(await Http.GetStringAsync("/app/status"));

        /// <summary>A tick of the heartbeat timer: it opens the link when it is down, else sends a heartbeat.</summary>
        public static void Tick(SeltefenHost host) => ((CloudService)host.Service.Cloud).OnHeartbeatTimer(null);

        /// <summary>The link state as Admin Home shows it (its Laststate answer while no restart is pending).</summary>
        public static string State(SeltefenHost host) => host.Service.Cloud.GetStatus() + " " + host.Service.Cloud.GetStatusFromCloud();

        /// <summary>
        /// Polls done every 200 ms, up to seconds×5 times (the default 20 s gives 100 polls), then
        /// asserts it once more so that a timeout fails as a plain assertion. done is called again
        /// after success, so it must be safe to repeat.
        /// </summary>
        public static async Task Until(Func<Task<bool>> done, int seconds = 20)
        {
            for (int i = 0; i < seconds * 5 && !await done(); i++) await Task.Delay(200);
            Assert.True(await done());
        }

        /// <summary>Also switches the link off, so that no later test's program finds this stand-in.</summary>
        public async ValueTask DisposeAsync()
        {
            // The link is switched off and re-initialised before the app stops, so a host that is
            // still running is left with no enabled link to a closed port.
            linked?.Config.SaveConfig(10, "0");
            linked?.Cloud.ReInit();
            // Stopping gets two seconds to end open connections before the token cancels it.
            await app.StopAsync(new CancellationTokenSource(2000).Token);
            await app.DisposeAsync();
        }
    }

    /// <summary>
    /// The program linked to the stand-in, with logics for the app's jobs: a voice trigger
    /// (on/off/percentage), a voice info chain, a geofence, and a doorbell that sends a push.
    /// </summary>
    public sealed class CloudLink : IAsyncLifetime
    {
        /// <summary>
        /// xUnit creates this fixture once for every test in CloudLinkTests, so the stub, host,
        /// logs and received frames are shared; each test must leave the stub as it found it, as
        /// the heartbeat test does with the client count.
        /// </summary>
        public readonly Cloud Cloud = new();
        public readonly SeltefenHost Host = new();
        public HttpClient Admin;
        public int WidgetID;

        public async Task InitializeAsync()
        {
            Admin = await Host.AdminClient();
            using (var db = Host.Service.GetCoreDatabase())
            {
                // The LastValue 21.5 is what the info chain reads back, giving the voice answer
                // "Es sind 21.5".
                db.CommandTemplates.Add(new CommandTemplate { Name = "Temperatur", Type = "Core", Command = "Temp", LastValue = "21.5" });
                // Making Fenster a receive command of the first widget means a Fenster command
                // should announce that WidgetID through TransferUpdateWidgetIDs.
                var window = new CommandTemplate { Name = "Fenster", Type = "Core", Command = "Fenster" };
                WidgetID = db.Widgets.First().WidgetID;
                db.Widget2ReceiveCommands.Add(new Widget2ReceiveCommand { WidgetID = WidgetID, CommandTemplate = window });
                db.SaveChanges();
            }
            var logics = Host.Service.LogicsService;
            // Output port names for nodes with three outputs. The voice trigger's outputs 1–3 are
            // linked to on, off and dim, matching turnOn, turnOff and setPercentage.
            var o3 = new[] { "output_1", "output_2", "output_3" };
            // Four chains: voice trigger to Licht ein/aus or Dimmer, taking the input value; info
            // trigger to text, a 100 ms wait and Temp's last value; geofence output_1 to
            // Anwesend=ja; Klingel trigger to a push whose output_1 (the first option) sends
            // Tuer=auf. ###VALUE### in the push content is expected to become the trigger's value.
            var cloudLogic = new Graph()
                .Op("alexa", "OpTriggerAlexa", new { customAlexaFriendlyName = "Licht", customAlexaFriendlyDescription = "Flur" }, o3)
                .Op("on", "OpCommand", new { customNtype = "Core", customNcmd = "Licht", customPickerValA = "ein" })
                .Op("off", "OpCommand", new { customNtype = "Core", customNcmd = "Licht", customPickerValA = "aus" })
                .Op("dim", "OpCommand", new { customNtype = "Core", customNcmd = "Dimmer", customPickerUseInputValue = true })
                .Op("info", "OpTriggerAlexaInfo", new { customPickerAlexaIntent = "Temperatur" })
                .Op("text", "OpCommandText", new { customText = "Es sind" })
                .Op("wait", "OpCommandWait", new { customWaitMs = 100 })
                .Op("temp", "OpCommandGetLastValue", new { customNtype = "Core", customNcmd = "Temp" })
                .Op("geo", "OpTriggerGeoFence", new { customGeoUser = "1" }, "output_1", "output_2")
                .Op("home", "OpCommand", new { customNtype = "Core", customNcmd = "Anwesend", customPickerValA = "ja" })
                .Op("bell", "OpTriggerCommand", new { customNtype = "Core", customNcmd = "Klingel", customPickerUseOutputValue = true }, "output_1", "output_2")
                .Op("push", "OpCommandPush", new { customPushRecipient = "1", customPushTitel = "Es klingelt", customPushContent = "Öffnen? ###VALUE###", customPushSelection1 = "Ja", customPushSelection2 = "Nein" }, o3)
                .Op("door", "OpCommand", new { customNtype = "Core", customNcmd = "Tuer", customPickerValA = "auf" })
                .Link("alexa", "output_1", "on").Link("alexa", "output_2", "off").Link("alexa", "output_3", "dim")
                .Link("info", "output_1", "text").Link("text", "output_1", "wait").Link("wait", "output_1", "temp")
                .Link("geo", "output_1", "home").Link("bell", "output_1", "push").Link("push", "output_1", "door");
            logics.SaveLogic(new LogicEntry { LogicName = "Cloud", Enabled = true, Data = cloudLogic.Json.ToString() });
            // A disabled logic with a second voice trigger, "Radio". The voice test's
            // Assert.Single on discovery depends on disabled logics being left out.
            logics.SaveLogic(new LogicEntry { LogicName = "Aus", Enabled = false, Data = new Graph().Op("alexa", "OpTriggerAlexa", new { customAlexaFriendlyName = "Radio" }, o3).Json.ToString() });

            // The token is saved before Use, so the reload inside Use already includes it.
            Host.Service.Config.SaveConfig(11, Cloud.Token);
            Cloud.Use(Host);
            // The link is down at this point, so the tick opens it; Until then waits until the
            // stub reports it as Connected.
            Cloud.Tick(Host);
            await Cloud.Until(async () => (bool)(await Cloud.Status())["Connected"]);
        }

        /// <summary>
        /// Matches log rows by command at index 2 and value at index 3, skipping shorter rows. The
        /// == true comparison turns a null LastLogs into false.
        /// </summary>
        public bool Logged(string command, string value) => Host.Service.LastLogs?.ToArray().Any(l => l.Count > 3 && l[2] == command && l[3] == value) == true;

        public async Task DisposeAsync()
        {
            // The host is disposed before the stub, so its link never outlives the stub's port.
            Host.Dispose();
            await Cloud.DisposeAsync();
        }
    }

    public class CloudLinkTests : IClassFixture<CloudLink>
    {
        readonly CloudLink f;
        readonly Cloud cloud;

        public CloudLinkTests(CloudLink fixture)
        {
            f = fixture;
            cloud = fixture.Cloud;
        }

        [Fact]
        public async Task HeartbeatShowsTheLinkAndWidgetChangesAreAnnouncedWhileAppsAreConnected()
        {
            // The program identifies itself to the stub with the saved token and version 1.0.0.0.
            var status = await cloud.Status();
            Assert.Equal(Cloud.Token, (string)status["Token"]);
            Assert.Equal("1.0.0.0", (string)status["StatusInformations"]["Version"]);
            Cloud.Tick(f.Host);
            await Cloud.Until(async () => Cloud.State(f.Host).StartsWith("Verbunden (Heartbeat "));
            Assert.EndsWith(" mit 1 Clients) Cloud-Stand-in: Kunde 42", Cloud.State(f.Host));

            // While one app client is connected, a Fenster command should produce exactly one
            // TransferUpdateWidgetIDs naming the widget seeded by the fixture.
            await cloud.App("TransferCommandItem", new { cmd = new { Type = "Core", Command = "Fenster", Value = "offen" } });
            await Cloud.Until(async () => (await cloud.Received("TransferUpdateWidgetIDs")).Count == 1);
            Assert.Equal(f.WidgetID.ToString(), (string)(await cloud.Received("TransferUpdateWidgetIDs"))[0]["Data"]["IDs"][0]);

            // Sets the stub to zero app clients, and a tick lets the program learn this. A Fenster
            // command sent now is logged, and after a 500 ms grace period there is still only the
            // one announcement; the final post restores one client for the other tests.
            await cloud.Http.PostAsync("/app/clients?count=0", null);
            Cloud.Tick(f.Host);
            await Cloud.Until(async () => Cloud.State(f.Host).Contains(" mit 0 Clients)"));
            await cloud.App("TransferCommandItem", new { cmd = new { Type = "Core", Command = "Fenster", Value = "zu" } });
            await Cloud.Until(async () => f.Logged("Fenster", "zu"));
            await Task.Delay(500);
            Assert.Single(await cloud.Received("TransferUpdateWidgetIDs"));
            await cloud.Http.PostAsync("/app/clients?count=1", null);
        }

        [Fact]
        public async Task AppGetsPagesAndWidgetsAndUnknownFramesAreIgnored()
        {
            // A null PageId with RoleID 1 yields the first page, "Allgemein", with its level-2
            // entries in order.
            var page = await cloud.App("TransferGetPage", new { PageId = (int?)null, RoleID = 1 });
            Assert.Equal("Allgemein", (string)page["PageTitle"]);
            Assert.Equal(new[] { "Infos", "Sonne" }, page["viewModel"].AsArray().Select(x => (string)x["MenuName"]));

            // A frame class the program does not know gets no answer body, so App returns null.
            Assert.Null(await cloud.App("TransferUnbekannt"));
            // Sending Gong gives the last-commands widget (template 50) a row whose columns 2 and
            // 3 hold command and value.
            await cloud.App("TransferCommandItem", new { cmd = new { Type = "Core", Command = "Gong", Value = "1" } });
            int logWidget;
            using (var db = f.Host.Service.GetCoreDatabase()) logWidget = db.Widgets.Single(x => x.WidgetTemplateID == 50).WidgetID;
            var widget = (await cloud.App("TransferGetWidget", new { WidgetId = logWidget, RoleID = 1 }))["TWidget"];
            Assert.Equal(logWidget, (int)widget["WidgetID"]);
            Assert.Contains(widget["DataContainer"].AsArray(), l => (string)l[2] == "Gong" && (string)l[3] == "1");
        }

        [Fact]
        public async Task AppCommandReachesTheLogicsAndThePushAnswerFollowsItsOutput()
        {
            // Each Klingel value triggers one push, and the second wait confirms that two arrived.
            // The first push must carry "Öffnen? 1" and the second "Öffnen? 2".
            await cloud.App("TransferCommandItem", new { cmd = new { Type = "Core", Command = "Klingel", Value = "1" } });
            await Cloud.Until(async () => (await cloud.Received("TransferPushNotification")).Count == 1);
            await cloud.App("TransferCommandItem", new { cmd = new { Type = "Core", Command = "Klingel", Value = "2" } });
            await Cloud.Until(async () => (await cloud.Received("TransferPushNotification")).Count == 2);
            var push = (await cloud.Received("TransferPushNotification"))[0]["Data"];
            Assert.Equal("Es klingelt", (string)push["Title"]);
            Assert.Equal("Öffnen? 1", (string)push["Content"]);
            Assert.Equal("Öffnen? 2", (string)(await cloud.Received("TransferPushNotification"))[1]["Data"]["Content"]);
            // Each CallbackSelection pair holds a label in Item1 and a callback command in Item2.
            Assert.Equal(new[] { "Ja", "Nein" }, push["CallbackSelection"].AsArray().Select(x => (string)x["Item1"]));

            // Answering with the first option's Item2 continues the push node at output_1, which
            // sends Tuer=auf.
            await cloud.App("TransferPushNotificationResponse", new { PCommand = (string)push["CallbackSelection"][0]["Item2"] });
            await Cloud.Until(async () => f.Logged("Tuer", "auf"));
        }

        [Fact]
        public async Task VoiceDiscoveryCommandsAndInfoFollowTheEnabledLogics()
        {
            // Only the enabled logic's trigger, "Licht", is discovered, and its capabilities list
            // maps to outputs 1–3.
            var appliance = Assert.Single((await cloud.App("TransferAlexaDiscoverGet"))["Appliances"].AsArray());
            Assert.Equal("Licht", (string)appliance["friendlyName"]);
            Assert.Equal(new[] { "turnOn", "turnOff", "setPercentage" }, appliance["capabilities"].AsArray().Select(x => (string)x));

            string id = (string)appliance["applianceId"];
            await cloud.App("TransferAlexaCommand", new { applianceId = id, funcname = "turnOn", state = "1" });
            await cloud.App("TransferAlexaCommand", new { applianceId = id, funcname = "turnOff", state = "0" });
            // setPercentage passes its state 40 through the dim node's input value, so Dimmer is
            // logged with 40.
            await cloud.App("TransferAlexaCommand", new { applianceId = id, funcname = "setPercentage", state = "40" });
            await Cloud.Until(async () => f.Logged("Licht", "ein") && f.Logged("Licht", "aus") && f.Logged("Dimmer", "40"));

            // The intent runs the chain from text through the wait to Temp's last value, and the
            // answer joins them as "Es sind 21.5".
            Assert.Equal("Es sind 21.5", (string)(await cloud.App("TransferAlexaInfoRequest", new { IntentName = "Temperatur" }))["SayText"]);
        }

        [Fact]
        public async Task AppSignInAnswersTheClaimsOrARefusalAndStartsTheGeofence()
        {
            // A wrong password answers AuthOK false with empty claims, and the geofence logic does
            // not run.
            var refused = await cloud.App("TransferAuthLocalUserRequest", new { Username = "admin", Password = "falsch", GeofenceState = 1 });
            Assert.False((bool)refused["AuthOK"]);
            Assert.Empty(refused["Claims"].AsObject());
            Assert.False(f.Logged("Anwesend", "ja"));

            // A correct sign-in returns the user id and role claims. GeofenceState 1 fires the
            // geofence output_1 (Anwesend=ja), and the push token is stored on user 1.
            var ok = await cloud.App("TransferAuthLocalUserRequest", new { Username = "admin", Password = SeltefenHost.AdminPassword, PushTokenEncrypted = "pt", PushTokenDevice = "android", GeofenceState = 1 });
            Assert.True((bool)ok["AuthOK"]);
            Assert.Equal("1", (string)ok["Claims"]["AuthUserID"]);
            Assert.Equal("1", (string)ok["Claims"]["http://schemas.microsoft.com/ws/2008/06/identity/claims/role"]);
            await Cloud.Until(async () => f.Logged("Anwesend", "ja"));
            using var db = f.Host.Service.GetCoreDatabase();
            Assert.Equal("pt", db.AuthUsers.Single(x => x.AuthUserID == 1).PushTokenEncrypted);
        }
    }

    public class CloudTests
    {
        [Fact]
        public async Task ReInitAndAFailedHeartbeatRebuildTheLinkAndShutdownSwitchesTheCloudOff()
        {
            // The await using cloud is disposed after the host, because disposal runs in reverse
            // order of declaration.
            await using var cloud = new Cloud();
            using var host = new SeltefenHost();
            var admin = await host.AdminClient();
            cloud.Use(host);
            Cloud.Tick(host);
            await Cloud.Until(async () => (bool)(await cloud.Status())["Connected"]);

            // Re-init drops the link; the next heartbeat tick rebuilds it with the current settings.
            host.Service.Config.SaveConfig(11, "neu");
            // The token is changed before the re-init, so the rebuilt link must present "neu" to
            // the stub.
            await admin.PostAsync("/Admin/Home/Cloudreinit", null);
            await Cloud.Until(async () => !(bool)(await cloud.Status())["Connected"]);
            Cloud.Tick(host);
            await Cloud.Until(async () => (string)(await cloud.Status())["Token"] == "neu" && (bool)(await cloud.Status())["Connected"]);

            // An unanswered heartbeat counts as failed: the link is rebuilt and then confirmed.
            int connections = (int)(await cloud.Status())["Connections"];
            // The stub stops answering heartbeats. A rising Connections count after the tick shows
            // that the program opened a new connection.
            await cloud.Http.PostAsync("/app/heartbeats?answer=false", null);
            Cloud.Tick(host);
            await Cloud.Until(async () => (int)(await cloud.Status())["Connections"] > connections);
            await cloud.Http.PostAsync("/app/heartbeats?answer=true", null);
            // With answers resumed, the next tick's heartbeat is confirmed, and the state text
            // starts with "Verbunden (Heartbeat ".
            Cloud.Tick(host);
            await Cloud.Until(async () => Cloud.State(host).StartsWith("Verbunden (Heartbeat "));
            Assert.True((bool)(await cloud.Status())["Connected"]);

            // The cloud can switch the link off for good.
            await cloud.App("TransferAuthResponse", new { DoCommand = 1, ShowMessage = "Konto gesperrt" });
            await Cloud.Until(async () => host.Service.Config.GetConfig(10).Value == "0" && !(bool)(await cloud.Status())["Connected"]);
            // A tick after the switch-off must not reconnect, so Connections stays at the value
            // read here.
            connections = (int)(await cloud.Status())["Connections"];
            Cloud.Tick(host);
            await Cloud.Until(async () => Cloud.State(host) == "Cloudanbindung deaktiviert Konto gesperrt");
            Assert.Equal(connections, (int)(await cloud.Status())["Connections"]);
        }

        [Fact]
        public async Task WizardCloudStepSavesTheAccountAndShowsTheEmptyLicenceListAndLicRefreshRecordsIt()
        {
            await using var cloud = new Cloud();
            using var host = new SeltefenHost();
            var admin = await host.AdminClient();
            // The link stays switched off, yet the wizard still reaches the stub through the
            // address saved as config 12.
            cloud.Use(host, false);
            Assert.Contains("name=\"Email\"", await admin.GetStringAsync("/Wizard/CloudConnect"));
            // A failed sign-in shows the error and leaves the token in config 11 empty.
            Assert.Contains("Login nicht erfolgreich!", await Post(admin, "/Wizard/CloudConnect", ("Email", Cloud.Email), ("Password", "falsch")));
            Assert.Empty(host.Service.Config.GetConfig(11).Value);

            // A good sign-in stores the token as config 11 and the customer id 42 as config 29,
            // and shows an empty licence list.
            Assert.Contains("keine Lizenzen", await Post(admin, "/Wizard/CloudConnect", ("Email", Cloud.Email), ("Password", Cloud.Password)));
            Assert.Equal(Cloud.Token, host.Service.Config.GetConfig(11).Value);
            Assert.Equal("42", host.Service.Config.GetConfig(29).Value);

            // Config 32 is cleared first, so the "na" read afterwards can only have been written
            // by LicRefresh.
            host.Service.Config.SaveConfig(32, "");
            var refresh = await admin.GetAsync("/Admin/Home/LicRefresh");
            Assert.Equal(HttpStatusCode.Redirect, refresh.StatusCode);
            Assert.Equal("na", host.Service.Config.GetConfig(32).Value);
        }

        [Fact]
        public async Task UpdatesAndPluginsAreCheckedAndDownloadedFromTheCloud()
        {
            await using var cloud = new Cloud();
            // WorkDir is the subfolder "w" of top, so files saved next to the working directory
            // land in top, where the final asserts look.
            string top = Directory.CreateTempSubdirectory("seltefen-update").FullName;
            using var host = new SeltefenHost(Directory.CreateDirectory(Path.Combine(top, "w")).FullName);
            var admin = await host.AdminClient();
            cloud.Use(host, false);
            Assert.Contains("Update für linux vorhanden. Version 2.0.0.0", await Post(admin, "/Admin/Home/Check4Updates"));
            Assert.Contains("Kein Update für linux vorhanden.", await Post(admin, "/Admin/Home/Check4Updates?version=2.0.0.0"));

            var plugins = new PluginHelper(host.Service).GetAllPluginsWithState(true);
            // Fills IsDownloadAvailable and OnlineAssemblyVersion onto the local plugin list from
            // the stub's plugins folder.
            await PluginController.Check4OnlinePlugin(host.Service, "1.0.0.0", "linux", plugins);
            var demo = Assert.Single(plugins);
            Assert.Equal(("Demo", true, "1.2.0.0"), (demo.AssemblyName, demo.IsDownloadAvailable, demo.OnlineAssemblyVersion));

            // The download saves Demo.zip in WorkDir and redirects to the plugin list with
            // fetchplugins=1; after that the plugin is listed as enabled.
            var download = await admin.GetAsync("/Admin/Plugin/Downloadplugin?an=Demo&av=1.2.0.0");
            Assert.Equal("/Admin/Plugin?fetchplugins=1", download.Headers.Location.OriginalString);
            Assert.True(File.Exists(Path.Combine(host.WorkDir, "Demo.zip")));
            Assert.True(Assert.Single(new PluginHelper(null).GetAllPluginsWithState(false)).IsEnabled);

            // The update and the enabled plugins are saved next to the working directory.
            Assert.StartsWith("Download fertig.", await Post(admin, "/Admin/Home/DoDownload"));
            Assert.Equal("Downloade Seltefen ...", await admin.GetStringAsync("/Admin/Home/GetDownloadStatus"));
            Assert.True(File.Exists(Path.Combine(top, "Demo.zip")));
            using var zip = ZipFile.OpenRead(Path.Combine(top, "seltefen.new.zip"));
            Assert.Equal("neu.txt", Assert.Single(zip.Entries).FullName);
        }

        [Fact]
        public async Task UsageDataIsSentOnlyWhenOptedIn()
        {
            await using var cloud = new Cloud();
            using var host = new SeltefenHost();
            cloud.Use(host, false);
            var usage = host.Services.GetRequiredService<IDiagnoseAndUsageService>();
            usage.DUData.PageLoadsAdmin = 3;
            // Config 13 is the opt-in. While it is "0", SendAndResetData sends nothing to the
            // stub.
            host.Service.Config.SaveConfig(13, "0");
            await usage.SendAndResetData();
            Assert.Equal("[]", await cloud.Http.GetStringAsync("/api/Analyse/received"));

            host.Service.Config.SaveConfig(13, "1");
            await usage.SendAndResetData();
            var sent = Assert.Single(JsonNode.Parse(await cloud.Http.GetStringAsync("/api/Analyse/received")).AsArray());
            // The query ends with the program's version and architecture. The counter set to 3 is
            // sent, then reset to 0.
            Assert.EndsWith("&Version=1.0.0.0&Arch=linux", (string)sent["Query"]);
            Assert.Equal(3, (int)sent["Data"]["PageLoadsAdmin"]);
            Assert.Equal(0, usage.DUData.PageLoadsAdmin);
        }

        [Fact]
        public async Task LicencesCountOnlyWhenSignedWithTheVendorsKey()
        {
            using var host = new SeltefenHost();
            var auth = host.Services.GetRequiredService<IAuthService>();
            var config = host.Service.Config;
            // With no licence stored the answer is "-", and text that is not a licence at all
            // still yields a message.
            Assert.Equal("-", auth.GetLicData(1, out _));
            config.SaveConfig(31, "kaputt");
            Assert.NotNull(auth.GetLicData(1, out _));
            // The licence format is "signature|body", with both parts Base64 and a body of JSON
            // holding CustomerID and ValidUntil as ticks a year ahead.
            string body = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"CustomerID\":\"\",\"ValidUntil\":" + DateTime.UtcNow.AddYears(1).Ticks + "}"));
            config.SaveConfig(31, Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join("-", Enumerable.Repeat("00", 512)))) + "|" + body);
            // A signature that does not verify gives "Signaturfehler!" and leaves validUntil at
            // MinValue, whatever the body says.
            Assert.Equal("Signaturfehler!", auth.GetLicData(1, out var validUntil));
            Assert.Equal(DateTime.MinValue, validUntil);

            // Without premium only the initial admin signs in.
            await host.AdminClient();
            using (var db = host.Service.GetCoreDatabase())
            {
                var user = new AuthUser { Username = "gast2", State = AuthUserStatus.Active, Role = db.AuthRoles.Find(2) };
                user.SetNewPassword("geheim456");
                db.AuthUsers.Add(user);
                db.SaveChanges();
            }
            Assert.Null(auth.Login("gast2", "geheim456"));
            Assert.NotNull(auth.Login("admin", SeltefenHost.AdminPassword));

            // Licence checks: no account asks nobody, an unreachable cloud fails.
            Assert.Empty(await auth.GetLics("", true));
            Assert.Equal("ncloud", config.GetConfig(32).Value);
            config.SaveConfig(12, "ws://127.0.0.1:1/");
            await Assert.ThrowsAsync<Exception>(() => auth.GetLics("t", true));
            Assert.Equal("fail", config.GetConfig(32).Value);
        }

        /// <summary>
        /// Posts fields form-encoded and returns the body whatever the status code.
        /// </summary>
        static async Task<string> Post(HttpClient client, string url, params (string, string)[] fields) =>
            await (await client.PostAsync(url, new FormUrlEncodedContent(fields.Select(x => new KeyValuePair<string, string>(x.Item1, x.Item2))))).Content.ReadAsStringAsync();
    }
}
