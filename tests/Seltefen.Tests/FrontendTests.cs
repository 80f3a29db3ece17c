/*
 * Exercises the web frontend of a SeltefenHost through its HTTP client, its websocket endpoint and
 * its database. The areas covered are the setup wizard, sign-in throttling, rendering of every
 * widget template, switched-on devices filling the placeholder, command broadcasts, edit-mode menu
 * and widget changes, and error logging. PlaceWidgetOfEveryTemplate seeds command templates, a
 * fixed sequence of widgets on the first level-2 entry and one log row, and it returns that
 * sequence so tests can compare page order and look up IDs by template. Each test builds its own
 * host, and most sign in through AdminClient, which also creates the admin account.
 */
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using Seltefen.Base.Helper;
using Seltefen.Base.Models;
using Seltefen.Base.Models.DB;
using Seltefen.Core.Service;

namespace Seltefen.Tests
{
    public class FrontendTests
    {
        /// <summary>
        /// Returns the first widget in the list with the given template. Template 5 occurs three
        /// times, so it would yield the "Normal" link.
        /// </summary>
        static int Id(List<Widget> widgets, int template) => widgets.First(x => x.WidgetTemplateID == template).WidgetID;

        /// <summary>
        /// Reads alternating keys and values; for example, Form("a","1","b","2") gives {a:1, b:2}.
        /// A trailing key without a value is dropped, and a repeated key makes ToDictionary throw.
        /// </summary>
        static Dictionary<string, string> Form(params string[] kv) =>
            Enumerable.Range(0, kv.Length / 2).ToDictionary(i => kv[2 * i], i => kv[2 * i + 1]);

        /// <summary>
        /// One widget of every user template on the first level-2 entry (Infos), in this order;
        /// the switch and the value display share the command template "Core"/"licht".
        /// </summary>
        static List<Widget> PlaceWidgetOfEveryTemplate(SeltefenHost host, string switchValue)
        {
            using var db = host.Service.GetCoreDatabase();
            // switchValue becomes licht's LastValue, which decides whether the switch and the
            // switched-on list render as on ("true") or off ("false").
            db.CommandTemplates.Add(new CommandTemplate { Name = "Licht", Type = "Core", Command = "licht", LastValue = switchValue });
            // stufe's LastValue 2 makes the dropdown preselect option 2, "Eco".
            db.CommandTemplates.Add(new CommandTemplate { Name = "Stufe", Type = "Core", Command = "stufe", NeededValueType = WidgetValueTypes.IntegerValue, LastValue = "2" });
            db.CommandTemplates.Add(new CommandTemplate { Name = "Unten", Type = "Core", Command = "unten" });
            db.SaveChanges();
            // Numbers the config values from 1; for example, Cfg(5, "Normal", url, "1") gives
            // {1:"Normal", 2:url, 3:"1"}. For template 5, the third value 1, 2 or 3 is expected to
            // render target _self, an iframe, or target _blank.
            Widget Cfg(int tpl, params string[] values) => new Widget
            {
                WidgetTemplateID = tpl,
                Configs = WidgetHelper.CreateWidgetConfig(values.Select((v, i) => (v, i)).ToDictionary(x => x.i + 1, x => x.v))
            };
            var widgets = new List<Widget>
            {
                WidgetHelper.FastgenSwitch(db, "Lampe", "icon-light-on", "Core", "licht", "licht", "AN", "AUS"),
                WidgetHelper.FastgenTextValue(db, "Wert", "icon-light-on", "", "Core", "licht", "0", "leuchtet", "dunkel"),
                WidgetHelper.FastgenRaff(db, "Rollo", "Core", "licht", "unten"),
                WidgetHelper.FastgenSlider(db, "Dimmer", "icon-light-on", "Core", "stufe", "stufe"),
                WidgetHelper.FastgenTextonly(db, "Überschrift", "Teaser"),
                Cfg(5, "Normal", "http://example.org/a", "1"),
                Cfg(5, "Eingebettet", "http://example.org/b", "2"),
                Cfg(5, "Neu", "http://example.org/c", "3"),
                WidgetHelper.FastgenStepper(db, "Stufe", "icon-light-on", "1", "Core", "stufe", "stufe"),
                WidgetHelper.FastgenStepperDecimal(db, "Soll", "icon-light-on", "21.5", "0,5", "Core", "stufe", "stufe"),
                WidgetHelper.FastgenDropdown(db, "Modus", "icon-light-on", "1", "Core", "stufe", "stufe", "1|Aus,2|Eco"),
                Cfg(100, "Verlauf", "line", "[{\"key\":\"temp\",\"label\":\"Temperatur\",\"borderColor\":\"#f00\",\"pointRadius\":1,\"fill\":\"false\"}]"),
                Cfg(105, "Protokoll", "[{\"key\":\"temp\",\"label\":\"Temperatur\"}]"),
                Cfg(110, "Kamera", "http://example.org/cam.jpg", "10", "0"),
            };
            // The seeded widgets: last commands (50), switched-on devices (21), spacer (2).
            widgets.AddRange(db.Widgets.Where(x => x.PredefinedID != null).OrderBy(x => x.WidgetTemplateID));
            // The first entry by Order is "Infos". Each widget gets Order equal to its list index,
            // so the page order should equal the list order.
            var entry = db.Lvl2Entries.Include(x => x.Widgets).OrderBy(x => x.Order).First();
            for (int i = 0; i < widgets.Count; i++)
            {
                entry.Widgets.Add(new Widget2UIMenu { Widget = widgets[i], Order = i });
            }
            db.SaveChanges();
            using (var logs = host.Service.PersistentLogService.GetLogsDatabase())
            {
                // One temp log row an hour old feeds the protocol widget ("Temperatur" with 21.5)
                // and is the only row the paging checks rely on.
                logs.Logs.Add(new LogEntry { Key = "temp", InsertDate = DateTime.UtcNow.AddHours(-1), ValAsDec = 21.5m });
                logs.SaveChanges();
            }
            return widgets;
        }

        [Fact]
        public async Task WizardSetsUpTheAdminOnceAndTellsWhatIsWrong()
        {
            using var host = new SeltefenHost();
            var client = host.Client();
            // The initial wizard's form, then a 3-character password, which is answered with 200
            // and the minimum-length message rather than a redirect.
            Assert.Contains("name=\"SendUsageData\"", await client.GetStringAsync("/Wizard/Initial"));
            var tooShort = await client.PostAsync("/Wizard/Initial", new FormUrlEncodedContent(Form("Username", "admin", "Password", "123")));
            Assert.Equal(HttpStatusCode.OK, tooShort.StatusCode);
            Assert.Contains("minimum length of 6", await tooShort.Content.ReadAsStringAsync());

            await host.AdminClient();
            // AdminClient leaves SendUsageData unset, which the wizard stores as config 13 "0".
            // Once the admin exists, the wizard redirects home.
            Assert.Equal("0", host.Service.Config.GetConfig(13).Value);
            Assert.Equal("/", (await client.GetAsync("/Wizard/Initial")).Headers.Location.OriginalString);
        }

        [Fact]
        public async Task LoginShowsTheErrorThrottlesAndSignsIn()
        {
            using var host = new SeltefenHost();
            await host.AdminClient();
            var client = host.Client();
            string form = await client.GetStringAsync("/Account/Login?returnUrl=%2FFrontend%2FIndex");
            Assert.Contains("name=\"SaveLogin\"", form);
            Assert.DoesNotContain("Benutzer und Passwort leer lassen", form);

            // Waits out the 2-second window that the throttling message names, so the wrong
            // attempt is judged on its own.
            await Task.Delay(2100);
            var wrong = await client.PostAsync("/Account/Login", new FormUrlEncodedContent(Form("Username", "admin", "Password", "falsch")));
            Assert.Contains("Benutzer oder Passwort ung&#xFC;ltig!", await wrong.Content.ReadAsStringAsync());
            // A second attempt inside the window is refused with 409 Conflict even though the
            // password is right.
            var again = await client.PostAsync("/Account/Login", new FormUrlEncodedContent(Form("Username", "admin", "Password", SeltefenHost.AdminPassword)));
            Assert.Equal(HttpStatusCode.Conflict, again.StatusCode);
            Assert.Contains("Zu viele Login-Versuche innerhalb von 2 Sekunden", await again.Content.ReadAsStringAsync());
            // AppLogin accepts only POST and answers the plain strings "fail" or "ok".
            Assert.Equal(HttpStatusCode.MethodNotAllowed, (await client.GetAsync("/Account/AppLogin?username=admin&password=falsch")).StatusCode);
            Assert.Equal("fail", await (await client.PostAsync("/Account/AppLogin", new FormUrlEncodedContent(Form("username", "admin", "password", "falsch")))).Content.ReadAsStringAsync());

            await Task.Delay(2100);
            // After the window, a good sign-in follows the returnUrl. Logout leads home, and home
            // then redirects because the session is gone.
            var right = await client.PostAsync("/Account/Login?returnUrl=%2FFrontend%2FIndex", new FormUrlEncodedContent(Form("Username", "admin", "Password", SeltefenHost.AdminPassword)));
            Assert.Equal("/Frontend/Index", right.Headers.Location.OriginalString);
            Assert.Contains("Administration", await client.GetStringAsync("/"));
            Assert.Equal("/", (await client.GetAsync("/Account/Logout")).Headers.Location.OriginalString);
            Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("/")).StatusCode);
            Assert.Equal("ok", await (await host.Client().PostAsync("/Account/AppLogin", new FormUrlEncodedContent(Form("username", "admin", "password", SeltefenHost.AdminPassword)))).Content.ReadAsStringAsync());
            Assert.Equal("Zugriff nicht erlaubt!", await client.GetStringAsync("/Account/AccessDenied"));
            // A return address on another site leads home.
            await Task.Delay(2100);
            // A returnUrl pointing to another site is replaced by "/".
            var outside = await client.PostAsync("/Account/Login?returnUrl=http%3A%2F%2Fexample.org%2F", new FormUrlEncodedContent(Form("Username", "admin", "Password", SeltefenHost.AdminPassword)));
            Assert.Equal("/", outside.Headers.Location.OriginalString);
        }

        [Fact]
        public async Task HomePageRendersEveryWidgetTemplateInItsOrder()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            var w = PlaceWidgetOfEveryTemplate(host, "false");
            string page = await client.GetStringAsync("/");

            // Collects the widget IDs in the order they appear in the page's widget classes, then
            // compares them with the seeded sequence.
            var order = Regex.Matches(page, "class=\"widget widgetid(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
            Assert.Equal(w.Select(x => x.WidgetID), order);
            Assert.Contains("<li class=\"active\">", page);
            Assert.Contains("href=\"/admin\"", page);
            // With licht "false", the switched-on list shows its placeholder text and the switch
            // shows its on label.
            Assert.Contains("Keine Geräte eingeschaltet.", page);
            Assert.Contains(">AN</a>", page);
            Assert.Contains("dunkel", page);
            Assert.Contains("target=\"_self\"", page);
            Assert.Contains("<iframe class=\"widgetiframe\" src=\"http://example.org/b\"", page);
            Assert.Contains("target=\"_blank\"", page);
            Assert.Contains("<option value=\"2\" selected=\"selected\">Eco</option>", page);
            // The decimal stepper's step "0,5" is rendered as 0.5 in the page script.
            Assert.Contains(" - 0.5; box.text(", page);
            Assert.Contains("<td>Temperatur</td><td>21.5</td>", page);
            Assert.Contains("loadWidget(" + Id(w, 110) + ", ['loadimage'])", page);
            Assert.Contains("\"label\":\"Temperatur\"", page);

            // Fragments: the image loads itself, the chart takes another range, the protocol pages.
            string image = await client.GetStringAsync($"/Frontend/RenderWidget?id={Id(w, 110)}&args=loadimage");
            Assert.Contains("src=\"http://example.org/cam.jpg\"", image);
            Assert.DoesNotContain("<html", image);
            string chart = await client.GetStringAsync($"/Frontend/RenderWidget?id={Id(w, 100)}&args=2020-02-01T00:00:00&args=2020-02-01T23:59:59");
            Assert.Contains("\"from\":\"01.02.2020 00:00:00\"", chart);
            Assert.Contains("\"data\":[]", chart);
            // args=1 is the protocol's next page, which lacks the single log row that the first
            // page shows.
            string next = await client.GetStringAsync($"/Frontend/RenderWidget?id={Id(w, 105)}&args=1");
            Assert.DoesNotContain("<td>Temperatur</td>", next);
            Assert.Contains("<td>Temperatur</td>", await client.GetStringAsync($"/Frontend/RenderWidget?id={Id(w, 105)}"));

            // The last commands widget lists what was sent.
            await client.PostAsync("/api/Cmd", new StringContent("{\"Type\":\"Core\",\"Command\":\"irgendwas\",\"Value\":\"7\"}", Encoding.UTF8, "application/json"));
            Assert.Contains("<td>irgendwas</td>", await client.GetStringAsync($"/Frontend/RenderWidget?id={Id(w, 50)}"));

            // The app shows the page without the left menu.
            Assert.DoesNotContain("leftmenu", await client.GetStringAsync("/?isapp=1"));
        }

        [Fact]
        public async Task SwitchOnTheSwitchedOnDevicesTakeThePlaceholdersPlace()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            var w = PlaceWidgetOfEveryTemplate(host, "true");
            string page = await client.GetStringAsync("/");
            // With licht "true", the placeholder disappears and the switch is rendered twice.
            Assert.DoesNotContain("Keine Geräte eingeschaltet.", page);
            // The switch comes once where the placeholder was, once at its own place.
            Assert.Equal(2, Regex.Matches(page, "widgetid" + Id(w, 20) + "\"").Count);
            Assert.Contains("switchon stateOn", page);
            // In edit mode the placeholder stays.
            Assert.Contains("Keine Geräte eingeschaltet.", await client.GetStringAsync("/?editmode=1"));

            // A role that sees the switch and the placeholder but not the widgets before them.
            using (var db = host.Service.GetCoreDatabase())
            {
                // Gives role 2 access only to the entry, the switch and the placeholder. GetPage
                // for role 2 then shows only the switch, in both places.
                db.Lvl2Entries.OrderBy(x => x.Order).First().RoleIDs = new List<int> { 2 };
                db.Widget2UIMenus.Include(x => x.Widget).Where(x => x.Widget.WidgetTemplateID == 20 || x.Widget.WidgetTemplateID == 21).ToList().ForEach(x => x.RoleIDs = new List<int> { 2 });
                db.SaveChanges();
            }
            var guest = host.Service.FeGenerator.GetPage(null, 2).viewModel.Single().Widgets;
            Assert.Equal(new[] { Id(w, 20), Id(w, 20) }, guest.Select(x => x.Widget.WidgetID));
        }

        [Fact]
        public async Task SwitchLinkSendsTheCommandAndOpenPagesAreToldToRerender()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            var w = PlaceWidgetOfEveryTemplate(host, "false");
            // The websocket is opened before the command is sent, so the broadcast that follows is
            // received on it.
            var ws = await host.Server.CreateWebSocketClient().ConnectAsync(new Uri(host.Server.BaseAddress, "ws"), CancellationToken.None);

            string widget = await client.GetStringAsync("/Frontend/RenderWidget?id=" + Id(w, 20));
            Assert.DoesNotContain("switchon stateOn", widget);
            // What sendCmd in site.js posts for the on button's link.
            var link = Regex.Match(widget, "switchon [^\"]*\" href=\"javascript:sendCmd\\(&#x27;(\\w+)&#x27;,&#x27;(\\w+)&#x27;,&#x27;(\\w+)&#x27;,&#x27;(\\w+)&#x27;");
            Assert.True(link.Success, widget);
            string body = $"{{\"Type\":\"{link.Groups[1]}\",\"Command\":\"{link.Groups[2]}\",\"Value\":\"{link.Groups[3]}\",\"DeviceID\":\"{link.Groups[4]}\",\"ExtraArgs\":{{}}}}";
            await client.PostAsync("/api/Cmd", new StringContent(body, Encoding.UTF8, "application/json"));

            var buffer = new byte[1024];
            // Waits up to 5 s for the first message. It must list both the switch (20) and the
            // text value (3), since both use licht, and LastValue becomes "true".
            var received = await ws.ReceiveAsync(buffer, new CancellationTokenSource(5000).Token);
            string message = Encoding.UTF8.GetString(buffer, 0, received.Count);
            Assert.StartsWith("javascript:UpdateWidgets([", message);
            Assert.Contains(Id(w, 20).ToString(), message);
            Assert.Contains(Id(w, 3).ToString(), message);
            using (var db = host.Service.GetCoreDatabase())
            {
                Assert.Equal("true", db.CommandTemplates.Single(x => x.Command == "licht").LastValue);
            }
            Assert.Contains("switchon stateOn", await client.GetStringAsync("/Frontend/RenderWidget?id=" + Id(w, 20)));

            // Pages open and close while updates go out.
            var pages = Task.Run(async () =>
            {
                for (int i = 0; i < 20; i++)
                    await (await host.Server.CreateWebSocketClient().ConnectAsync(new Uri(host.Server.BaseAddress, "ws"), CancellationToken.None)).CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            });
            while (!pages.IsCompleted) ((SeltefenService)host.Service).BroadcastToClient("javascript:UpdateWidgets([1]);");
            await pages;
        }

        [Fact]
        public async Task EditModePlacesOrdersAndRemovesWidgetsAndEditsEntries()
        {
            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            string page = await client.GetStringAsync("/?editmode=1");
            // Edit mode links to the entry's form with a return address, and the unplaced seeded
            // widgets show as used zero times.
            Assert.Contains("/Admin/MenuEdit/EditLvl2/1?lvl1id=1&amp;returnurl=%2FFrontend%2FIndex%2F1", page);
            Assert.Contains("0x verwendet", page);

            // Place the three seeded widgets on "Infos": 50, then 2 before it, then 21 between.
            int[] ids;
            using (var db = host.Service.GetCoreDatabase())
            {
                // Sorted by template, ids holds the seeded spacer (2), the switched-on list (21)
                // and last commands (50). Entry 1 gets roles 1 and 2, which the placed widgets
                // should inherit.
                ids = db.Widgets.OrderBy(x => x.WidgetTemplateID).Select(x => x.WidgetID).ToArray();
                db.Lvl2Entries.Find(1).RoleIDs = new List<int> { 1, 2 };
                db.SaveChanges();
            }
            // ids[2] at 0, then ids[0] at 0 pushes it to 1, then ids[1] at 1 gives ids[0], ids[1],
            // ids[2] with orders 0, 1 and 2.
            foreach (var (widget, order) in new[] { (ids[2], 0), (ids[0], 0), (ids[1], 1) })
            {
                Assert.Equal("ok", await (await client.PostAsync($"/Admin/MenuEdit/AddWidget?lvl2id=1&widgetid={widget}&order={order}", null)).Content.ReadAsStringAsync());
            }
            Assert.Contains("1x verwendet", await client.GetStringAsync("/"));
            List<Widget2UIMenu> Placed()
            {
                using var db = host.Service.GetCoreDatabase();
                return db.Widget2UIMenus.Include(x => x.Widget).OrderBy(x => x.Order).ToList();
            }
            var placed = Placed();
            Assert.Equal(new[] { ids[0], ids[1], ids[2] }, placed.Select(x => x.Widget.WidgetID));
            Assert.Equal(new[] { 0, 1, 2 }, placed.Select(x => x.Order));
            Assert.All(placed, x => Assert.Equal(new List<int> { 1, 2 }, x.RoleIDs));

            // OrderWidgets takes W2UIMIDs in the new order. Removing placed[0] (ids[0]) renumbers
            // the rest to 0 and 1.
            await client.PostAsync($"/Admin/MenuEdit/OrderWidgets?lvl2id=1&ids={placed[2].W2UIMID}&ids={placed[0].W2UIMID}&ids={placed[1].W2UIMID}", null);
            Assert.Equal(new[] { ids[2], ids[0], ids[1] }, Placed().Select(x => x.Widget.WidgetID));
            await client.PostAsync($"/Admin/MenuEdit/RemoveWidget?id={placed[0].W2UIMID}", null);
            Assert.Equal(new[] { (ids[2], 0), (ids[1], 1) }, Placed().Select(x => (x.Widget.WidgetID, x.Order)));

            // The entry's form: name, icon, two columns, roles handed down to its widgets.
            Assert.Contains("<option selected=\"selected\" data-icon=\"icon icon-info-on \"", await client.GetStringAsync("/Admin/MenuEdit/EditLvl2/1?lvl1id=1&returnurl=%2FFrontend%2FIndex%2F1"));
            // Saves roles 1 and 3 with OverwriteChildren, which copies them onto every placed
            // widget. With TwoCols false the page uses col-xs-12, and the redirect follows
            // returnurl.
            var saved = await SeltefenHost.PostForm(client, "/Admin/MenuEdit/EditLvl2/1?lvl1id=1&returnurl=%2FFrontend%2FIndex%2F1", "/Admin/MenuEdit/EditLvl2/1?lvl1id=1", Form(
                "MenuName", "Wohnen", "Icon", "icon-bath-on", "TwoCols", "false",
                "AllRoles[0].AuthRoleID", "1", "AllRoles[0].IsSelected", "true", "AllRoles[1].AuthRoleID", "3", "AllRoles[1].IsSelected", "true",
                "OverwriteChildren", "true"));
            Assert.Equal("/Frontend/Index/1", saved.Headers.Location.OriginalString);
            using (var db = host.Service.GetCoreDatabase())
            {
                var entry = db.Lvl2Entries.Find(1);
                Assert.Equal(("Wohnen", "icon-bath-on", false), (entry.MenuName, entry.Icon, entry.TwoCols));
                Assert.All(db.Widget2UIMenus.ToList(), x => Assert.Equal(new List<int> { 1, 3 }, x.RoleIDs));
            }
            Assert.Contains("col-xs-12", await client.GetStringAsync("/"));
            Assert.Contains("Allgemein", await client.GetStringAsync("/Admin/MenuEdit/EditLvl1/1?returnurl=%2F"));

            // The entry's edit page deletes it and leads back to the page it was opened from.
            Assert.Contains("/Admin/MenuEdit/DeleteLvl2/2\"", await client.GetStringAsync("/Admin/MenuEdit/EditLvl2/2?lvl1id=1&returnurl=%2FFrontend%2FIndex%2F1"));
            // Deleting takes only POST, and afterwards the redirect follows returnurl.
            Assert.Equal(HttpStatusCode.MethodNotAllowed, (await client.GetAsync("/Admin/MenuEdit/DeleteLvl2/2")).StatusCode);
            var deleted = await SeltefenHost.PostForm(client, "/Admin/MenuEdit/EditLvl2/2?lvl1id=1&returnurl=%2FFrontend%2FIndex%2F1", "/Admin/MenuEdit/DeleteLvl2/2", Form());
            Assert.Equal("/Frontend/Index/1", deleted.Headers.Location.OriginalString);

            // With no entries left, the first one of each level is created; a return address on
            // another site leads home.
            await SeltefenHost.PostForm(client, "/Admin/MenuEdit/EditLvl2/1?lvl1id=1&returnurl=%2F", "/Admin/MenuEdit/DeleteLvl2/1", Form());
            var first = await SeltefenHost.PostForm(client, "/Admin/MenuEdit/EditLvl2/0?lvl1id=1&returnurl=%2F", "/Admin/MenuEdit/EditLvl2/0?lvl1id=1", Form("MenuName", "Neu", "Icon", "icon-info-on"));
            Assert.Equal("/", first.Headers.Location.OriginalString);
            await SeltefenHost.PostForm(client, "/Admin/MenuEdit/EditLvl1/1?returnurl=%2F", "/Admin/MenuEdit/DeleteLvl1/1", Form());
            Assert.DoesNotContain("example.org", await client.GetStringAsync("/Admin/MenuEdit/EditLvl1/0?returnurl=http%3A%2F%2Fexample.org%2F"));
            var menu = await SeltefenHost.PostForm(client, "/Admin/MenuEdit/EditLvl1/0?returnurl=http%3A%2F%2Fexample.org%2F", "/Admin/MenuEdit/EditLvl1/0", Form("MenuName", "Keller", "Icon", "icon-info-on"));
            Assert.Equal("/", menu.Headers.Location.OriginalString);
            Assert.Equal("Keller", host.Service.GetCoreDatabase().Lvl1Entries.Single().MenuName);
        }

        [Fact]
        public async Task TestPageRendersAndAnActionsExceptionIsAnsweredAndLogged()
        {
            using var host = new SeltefenHost();
            var client = host.Client();
            // /Test/Ex throws, and the action answers 500 with "Fehler: Exeptiontest ". The error
            // is also logged together with the request path.
            Assert.Contains("Fehler auslösen", await client.GetStringAsync("/Test"));
            var answer = await client.GetAsync("/Test/Ex");
            Assert.Equal(HttpStatusCode.InternalServerError, answer.StatusCode);
            Assert.Equal("Fehler: Exeptiontest ", await answer.Content.ReadAsStringAsync());
            Assert.Contains(host.Service.LastLogs, l => l.Contains("Fehler") && l.Contains("/Test/Ex"));
        }
    }
}
