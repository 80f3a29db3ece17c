/*
 * Integration tests that drive the admin area over HTTP with a client signed in as admin by
 * SeltefenHost, then check the core database or the service's settings. Form rebuilds what a
 * browser would post from a page's HTML, so SaveUnchanged can load an edit page and send its own
 * values back, proving that the page reads what was saved. Each test starts its own host; the
 * backup test disposes its host and starts a second one on the same working directory to see a
 * restore applied.
 */
using System.Net;
using HtmlAgilityPack;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Seltefen.Base.Helper;
using Seltefen.Base.Models;
using Seltefen.Base.Models.DB;

namespace Seltefen.Tests
{
    public class AdminTests
    {
        /// <summary>
        /// The fields a browser sends for the page's post form, in page order: unticked checkboxes
        /// are left out, a select sends its selected (else first) option.
        /// </summary>
        static List<KeyValuePair<string, string>> Form(string page)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(page);
            var fields = new List<KeyValuePair<string, string>>();
            // Named input, select and textarea elements inside any post form, in document order,
            // so repeated names keep their order.
            foreach (var n in doc.DocumentNode.SelectNodes("//form[@method='post']//*[self::input or self::select or self::textarea][@name]"))
            {
                string name = n.GetAttributeValue("name", ""), type = n.GetAttributeValue("type", "");
                // && binds tighter than ||: the token is skipped, and a checkbox only when it has
                // no checked attribute; a ticked box sends its value attribute, or an empty string
                // without one.
                if (name == "__RequestVerificationToken" || type == "checkbox" && n.Attributes["checked"] == null) continue;
                // For a select with options A and B where B is selected, B's value is sent; with
                // none selected, A's.
                var option = n.Name == "select" ? n.SelectSingleNode(".//option[@selected]") ?? n.SelectSingleNode(".//option") : null;
                // Attribute values and textarea text are still HTML-encoded, so entities such as
                // &amp; are decoded before posting.
                string value = n.Name == "textarea" ? n.InnerText : (option ?? n).GetAttributeValue("value", "");
                fields.Add(new(name, WebUtility.HtmlDecode(value)));
            }
            return fields;
        }

        /// <summary>
        /// Loads the page, collects its fields and posts them to action, which defaults to the
        /// page's own URL.
        /// </summary>
        static async Task<HttpResponseMessage> SaveUnchanged(HttpClient client, string page, string action = null) =>
            await SeltefenHost.PostForm(client, page, action ?? page, Form(await client.GetStringAsync(page)));

        [Fact]
        public async Task EveryAdminPageOpensAndPluginChoiceIsShown()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            // Enabling DemoPlugin through Plugin/Update must redirect; the Plugin page then shows
            // its checkbox ticked.
            Assert.Equal(HttpStatusCode.Redirect, (await client.PostAsync("/Admin/Plugin/Update", new FormUrlEncodedContent(new Dictionary<string, string> { ["data"] = "DemoPlugin" }))).StatusCode);
            foreach (string page in new[] { "Home", "Config", "Config/Edit/10?deviceid=0", "AuthUsers", "AuthUsers/Edit", "AuthUsers/Edit/1",
                "AuthUsers/Delete/1", "AuthUsers/Selection", "Commands", "Commands/Edit", "Widgets", "Widgets/Edit", "Plugin" })
            {
                var answer = await client.GetAsync("/Admin/" + page);
                // The message carries the response body, so a failing page shows its error.
                Assert.True(answer.StatusCode == HttpStatusCode.OK, page + ": " + await answer.Content.ReadAsStringAsync());
                if (page == "Plugin")
                    Assert.Contains("value=\"DemoPlugin\" checked", await answer.Content.ReadAsStringAsync());
            }
        }

        [Fact]
        public async Task ConfigEditIsUsedAfterReloadAndACheckboxSendsOne()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            // Setting 24 saved as 2525 redirects back to the settings list.
            var saved = await SeltefenHost.PostForm(client, "/Admin/Config/Edit/24?deviceid=0", "/Admin/Config/Edit/24?deviceid=0", new[] { KeyValuePair.Create("Value", "2525") });
            Assert.Equal("/Admin/Config", saved.Headers.Location.OriginalString);
            string page = await client.GetStringAsync("/Admin/Config/Edit/25?deviceid=0");
            // The replace ticks every checkbox on the edit page of setting 25, so Form includes
            // its value in the post.
            await SeltefenHost.PostForm(client, "/Admin/Config/Edit/25?deviceid=0", "/Admin/Config/Edit/25?deviceid=0", Form(page.Replace("type=\"checkbox\"", "type=\"checkbox\" checked")));
            // After ReloadCfg the service's settings must show both saved values, the ticked box
            // as "1".
            await client.GetAsync("/Admin/Config/ReloadCfg");
            Assert.Equal("2525", host.Service.Config.GetConfig(24).Value);
            Assert.Equal("1", host.Service.Config.GetConfig(25).Value);
        }

        [Fact]
        public async Task CommandTemplateIsCreatedKeptOnSaveDuplicatedAndDeleted()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            // NeededValueType 1 reads back as WidgetValueTypes.Decimal in the assertions below.
            await SeltefenHost.PostForm(client, "/Admin/Commands/Edit", "/Admin/Commands/Edit", new Dictionary<string, string>
            {
                ["Name"] = "Flur", ["Type"] = "Core", ["Command"] = "flur", ["DeviceID"] = "7", ["NeededValueType"] = "1",
                ["LogicModes"] = "5", ["MetaA"] = "a", ["Description"] = "d"
            });
            int id = host.Service.GetCoreDatabase().CommandTemplates.Single(x => x.Name == "Flur").CommandTemplateID;
            // Posting the edit page unchanged to the id-less Edit action must keep every field,
            // which the asserts after the duplicate check.
            await SaveUnchanged(client, "/Admin/Commands/Edit/" + id, "/Admin/Commands/Edit");
            await client.GetAsync("/Admin/Commands/Duplicate/" + id);
            using (var db = host.Service.GetCoreDatabase())
            {
                var both = db.CommandTemplates.OrderBy(x => x.CommandTemplateID).ToList();
                Assert.Equal(new[] { "Flur", "Flur Kopie" }, both.Select(x => x.Name));
                Assert.All(both, x => Assert.True(x.DeviceID == "7" && x.LogicModes == 5 && x.NeededValueType == WidgetValueTypes.Decimal));
                Assert.Equal(("a", "d"), (both[0].MetaA, both[0].Description));
                // The copy's name gets " Kopie" and its command "_kopie", while device, logic
                // modes and value type are copied.
                Assert.Equal("flur_kopie", both[1].Command);
            }
            // Delete refuses GET with 405; only the posted form deletes, leaving the copy.
            Assert.Equal(HttpStatusCode.MethodNotAllowed, (await client.GetAsync("/Admin/Commands/Delete/" + id)).StatusCode);
            await SeltefenHost.PostForm(client, "/Admin/Commands", "/Admin/Commands/Delete/" + id, new Dictionary<string, string>());
            Assert.Equal("Flur Kopie", host.Service.GetCoreDatabase().CommandTemplates.Single().Name);
        }

        [Fact]
        public async Task WidgetOfEachConfigTypeIsSavedAndReadBackByItsEditPage()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            int cmd;
            using (var db = host.Service.GetCoreDatabase())
            {
                var tpl = new CommandTemplate { Name = "Schalter", Type = "Core", Command = "s" };
                db.CommandTemplates.Add(tpl);
                db.SaveChanges();
                cmd = tpl.CommandTemplateID;
            }
            string chart = "[{\"key\":\"temp\",\"label\":\"Temperatur\",\"borderColor\":\"#337ab7\",\"pointRadius\":2,\"fill\":\"true\"}]";
            // Per widget template: its config values in order, and the command template IDs for
            // send and receive; a "0" entry yields no assignment.
            var widgets = new (int Template, string[] Configs, string[] Send, string[] Receive)[]
            {
                (20, new[] { "Licht", "icon-light-on", "An", "Aus", "1", "0", "icon-light-off" }, new[] { cmd.ToString() }, new[] { "0" }),
                (3, new[] { "Wert", "icon-light-on", "°C", "", "", "icon-light-off", "1|Ein\n0|Aus" }, new string[0], new[] { cmd.ToString() }),
                (5, new[] { "Link", "http://example.org/", "3" }, new string[0], new string[0]),
                (100, new[] { "Diagramm", "bar", chart }, new string[0], new string[0]),
                (105, new[] { "Protokoll", "[{\"key\":\"temp\",\"label\":\"T\"}]" }, new string[0], new string[0]),
            };
            foreach (var w in widgets)
            {
                var fields = new List<KeyValuePair<string, string>> { new("WidgetID", "0"), new("WidgetTemplateID", w.Template.ToString()), new("HideFromEnabledWidgets", "true") };
                // Config values go as repeated WidgetTemplateConfigs fields; their order decides
                // which config ID each gets, as the read-back ordered by WidgetTemplateConfigID
                // shows.
                fields.AddRange(w.Configs.Select(x => KeyValuePair.Create("WidgetTemplateConfigs", x)));
                fields.AddRange(w.Send.Select(x => KeyValuePair.Create("WidgetSendCommandTemplateIDs", x)));
                fields.AddRange(w.Receive.Select(x => KeyValuePair.Create("WidgetReceiveCommandTemplateIDs", x)));
                Assert.Equal("/Admin/Widgets", (await SeltefenHost.PostForm(client, "/Admin/Widgets/Edit", "/Admin/Widgets/Edit", fields)).Headers.Location.OriginalString);
                // The widget just created has the highest ID.
                int id = host.Service.GetCoreDatabase().Widgets.Max(x => x.WidgetID);
                // The second save posts the edit page's own fields; the database checks below run
                // after it, so they test what the edit page read back.
                Assert.Equal(HttpStatusCode.Redirect, (await SaveUnchanged(client, "/Admin/Widgets/Edit/" + id, "/Admin/Widgets/Edit")).StatusCode);
                using var db = host.Service.GetCoreDatabase();
                var saved = db.Widgets.Include(x => x.Configs).Include(x => x.AssignedSendCommands).Include(x => x.AssignedReceiveCommands).Single(x => x.WidgetID == id);
                Assert.Equal(w.Template, saved.WidgetTemplateID);
                Assert.True(saved.HideFromEnabledWidgets);
                // A config stored as null compares as empty, as the empty strings in template 3's
                // list expect.
                Assert.Equal(w.Configs, saved.Configs.OrderBy(x => x.WidgetTemplateConfigID).Select(x => x.Value ?? ""));
                // A "0" entry must not become an assignment: template 20's receive list yields
                // none.
                Assert.Equal(w.Send.Where(x => x != "0"), saved.AssignedSendCommands.Select(x => x.CommandTemplateID.ToString()));
                Assert.Equal(w.Receive.Where(x => x != "0"), saved.AssignedReceiveCommands.Select(x => x.CommandTemplateID.ToString()));
            }
        }

        [Fact]
        public async Task QuickSwitchWidgetIsDuplicatedAndDeleted()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            var created = await client.PostAsync("/Admin/Widgets/WizardWidget", new FormUrlEncodedContent(new Dictionary<string, string> { ["wname"] = "Küche" }));
            // The redirect after creation ends with the new widget's ID.
            string id = created.Headers.Location.OriginalString.Split('/').Last();
            await client.GetAsync("/Admin/Widgets/Duplicate/" + id);
            Assert.Equal(HttpStatusCode.MethodNotAllowed, (await client.GetAsync("/Admin/Widgets/Delete/" + id)).StatusCode);
            await SeltefenHost.PostForm(client, "/Admin/Widgets", "/Admin/Widgets/Delete/" + id, new Dictionary<string, string>());
            using var db = host.Service.GetCoreDatabase();
            // Single relies on the copy being the only widget without a PredefinedID once the
            // original is deleted.
            var copy = db.Widgets.Include(x => x.Configs).Include(x => x.AssignedSendCommands).Single(x => x.PredefinedID == null);
            Assert.Equal("Küche Kopie", copy.Configs.Single(x => x.WidgetTemplateConfigID == 1).Value);
            // Exactly one command template exists, so the copy is assigned that one template
            // instead of a duplicate of it.
            Assert.Equal(db.CommandTemplates.Single().CommandTemplateID, copy.AssignedSendCommands.Single().CommandTemplateID);
        }

        [Fact]
        public async Task Migration101TurnsOldIconNamesIntoTheNewOnes()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            int id;
            using (var db = host.Service.GetCoreDatabase())
            {
                // The switch's inactive icon (7) is stored before its icon (2).
                var w = new Widget { WidgetTemplateID = 20, Configs = WidgetHelper.CreateWidgetConfig(new Dictionary<int, string> { { 7, "fa-lightbulb-o" }, { 1, "Lüfter" }, { 2, "fa-circle-o-notch" } }) };
                db.Widgets.Add(w);
                // Level-2 entry 1 also gets an old icon name to check that icons outside widgets
                // are migrated.
                db.Lvl2Entries.Find(1).Icon = "fa-thermometer-full";
                db.SaveChanges();
                id = w.WidgetID;
            }
            // The answer page encodes the ü as an entity, hence the escaped text.
            Assert.Contains("Migration durchgef&uuml;hrt.", await client.GetStringAsync("/migration101?doit=1"));
            using (var db = host.Service.GetCoreDatabase())
            {
                // Ordering by config ID undoes the insertion order 7, 1, 2, so the expected list
                // is configs 1, 2 and 7.
                var configs = db.Widgets.Include(x => x.Configs).Single(x => x.WidgetID == id).Configs.OrderBy(x => x.WidgetTemplateConfigID);
                Assert.Equal(new[] { "Lüfter", "icon-wind-on", "icon-wind-off" }, configs.Select(x => x.Value));
                Assert.Equal("icon-temperature-on", db.Lvl2Entries.Find(1).Icon);
            }
        }

        [Fact]
        public async Task EmptyRequiredFieldsAnswerWithTheirErrors()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            // Posts the given fields to the URL that also served as the page, and returns the
            // answer's body.
            async Task<string> Post(string url, params (string, string)[] fields) => 
                await (await SeltefenHost.PostForm(client, url, url, fields.Select(f => KeyValuePair.Create(f.Item1, f.Item2)))).Content.ReadAsStringAsync();

            Assert.Contains("The Value field is required.", await Post("/Admin/Config/Edit/24?deviceid=0", ("Value", "")));
            Assert.Contains("The Name field is required.", await Post("/Admin/Commands/Edit", ("Name", ""), ("Type", "Core"), ("Command", "c"), ("LogicModes", "7")));
            // Template 20 with an empty first config fails on the title; with a title but send
            // command "0" it fails on the missing command.
            Assert.Contains("Titel erforderlich!", await Post("/Admin/Widgets/Edit", ("WidgetTemplateID", "20"), ("WidgetTemplateConfigs", "")));
            Assert.Contains("Zu sendendes Command erforderlich!", await Post("/Admin/Widgets/Edit", ("WidgetTemplateID", "20"), ("WidgetTemplateConfigs", "T"), ("WidgetSendCommandTemplateIDs", "0")));
            // None of the rejected posts may have added a widget; 3 is the count the host has
            // without them.
            Assert.Equal(3, host.Service.GetCoreDatabase().Widgets.Count());
        }

        [Fact]
        public async Task WithoutPremiumOnlyTheInitialAdminCanBeEdited()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            var newUser = await SeltefenHost.PostForm(client, "/Admin/AuthUsers/Edit", "/Admin/AuthUsers/Edit", new Dictionary<string, string>
            {
                ["Username"] = "gast", ["PasswordClean"] = "geheim12", ["PasswordCleanRepeat"] = "geheim12", ["RoleAuthRoleID"] = "2"
            });
            // Without premium a second user is refused with this plain text, and so is deleting
            // user 1.
            Assert.Equal("Nicht möglich. kein Premium.", await newUser.Content.ReadAsStringAsync());
            var delete = await SeltefenHost.PostForm(client, "/Admin/AuthUsers/Delete/1", "/Admin/AuthUsers/Delete/1", new Dictionary<string, string>());
            Assert.Equal("Nicht möglich. kein Premium.", await delete.Content.ReadAsStringAsync());

            // Only Fullname is replaced; the other fields, password fields included, are posted as
            // the edit page shows them.
            var fields = Form(await client.GetStringAsync("/Admin/AuthUsers/Edit/1")).Where(x => x.Key != "Fullname").Append(new("Fullname", "Hans"));
            Assert.Equal(HttpStatusCode.Redirect, (await SeltefenHost.PostForm(client, "/Admin/AuthUsers/Edit/1", "/Admin/AuthUsers/Edit/1", fields)).StatusCode);
            var admin = host.Service.GetCoreDatabase().AuthUsers.Single();
            Assert.Equal(("Hans", AuthUserStatus.Active), (admin.Fullname, admin.State));
            // Posting the page's own fields leaves the admin's state and password unchanged.
            Assert.True(admin.TestPassword(SeltefenHost.AdminPassword));
        }

        [Fact]
        public async Task BackupReturnsTheDatabaseAndAValidRestoreIsAppliedAtTheNextStart()
        {
            // No using: the host is disposed by hand before the restart below.
            var host = new SeltefenHost();
            var client = await host.AdminClient();
            byte[] backup = await client.GetByteArrayAsync("/Admin/Home/DBBackup");
            // Every SQLite database file starts with this 15-character header.
            Assert.Equal("SQLite format 3", System.Text.Encoding.ASCII.GetString(backup, 0, 15));
            host.Service.Config.SaveConfig(24, "2525");
            // A second backup holds the change.
            File.WriteAllBytes(Path.Combine(host.WorkDir, "zweite.db"), await client.GetByteArrayAsync("/Admin/Home/DBBackup"));
            // Pooling=False lets this connection release the file when disposed.
            using (var copy = new SqliteConnection("Data Source=" + Path.Combine(host.WorkDir, "zweite.db") + ";Pooling=False;"))
            {
                copy.Open();
                // The second backup reflects the change made through the service right before it.
                Assert.Equal("2525", new SqliteCommand("SELECT Value FROM Configurations WHERE ConfigID = 24", copy).ExecuteScalar());
            }

            async Task<string> Restore(byte[] file)
            {
                var form = new MultipartFormDataContent { { new ByteArrayContent(file), "file", "backup.db" } };
                return WebUtility.HtmlDecode(await (await client.PostAsync("/Admin/Home/DBRestore", form)).Content.ReadAsStringAsync());
            }
            Assert.Contains("Datenbank ungültig!", await Restore(System.Text.Encoding.ASCII.GetBytes("keine Datenbank")));
            // An invalid upload leaves no .restore file, so the next start keeps the current
            // database.
            Assert.False(File.Exists(Path.Combine(host.WorkDir, "DatabaseCore.db.restore")));
            // The first backup is accepted and answered with a restart link.
            Assert.Contains("<a href='javascript:Restart();'>neu starten</a>", await Restore(backup));
            host.Dispose();

            // The second host's start moves the .restore file over DatabaseCore.db, so setting 24
            // is back to 587 from the first backup and the file is gone.
            using var second = new SeltefenHost(host.WorkDir);
            Assert.Equal("587", second.Service.Config.GetConfig(24).Value);
            Assert.False(File.Exists(Path.Combine(host.WorkDir, "DatabaseCore.db.restore")));
        }
    }
}
