/*
 * Starts the real program on fresh working directories and checks what a first start leaves behind
 * and how it behaves. One test reads the seeded core and logs databases. Another reopens the same
 * directory to confirm that seeding neither duplicates rows nor overwrites a changed setting. The
 * rest drive the HTTP and UDP side: the redirect chain to the first-run wizard, the command API
 * with its delayed last-value write, and the discovery answer.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Seltefen.Base.Models.DB;

namespace Seltefen.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartCreatesAndSeedsBothDatabases()
        {
            // Reading host.Service below builds the host, which creates both database files in
            // WorkDir.
            using var host = new SeltefenHost();
            using (var db = host.Service.GetCoreDatabase())
            {
                // Single also asserts that the seed adds exactly one top-level menu.
                var menu = db.Lvl1Entries.Include(x => x.Entries).Single();
                Assert.Equal("Allgemein", menu.MenuName);
                Assert.Equal(new[] { "Infos", "Sonne" }, menu.Entries.Select(x => x.MenuName).OrderBy(x => x));
                Assert.Equal(new[] { 1, 2, 3 }, db.AuthRoles.Select(x => x.AuthRoleID).OrderBy(x => x));
                var admin = db.AuthUsers.Single();
                Assert.Equal(1, admin.AuthUserID);
                // The seeded admin is disabled and has no password hash until the wizard sets a
                // password, the state the redirect test below starts from.
                Assert.Equal(AuthUserStatus.Disabled, admin.State);
                Assert.Equal("", admin.PasswordHash);
                // Configuration rows have a two-part key, the ID and "0", and each listed ID must
                // have been seeded.
                foreach (int id in new[] { 10, 11, 12, 13, 20, 21, 22, 23, 24, 25, 26, 29, 30, 31, 32, 203 })
                {
                    Assert.NotNull(db.Configurations.Find(id, "0"));
                }
                // Only widgets with a PredefinedID come from the seed, and their template IDs are
                // compared in sorted order.
                Assert.Equal(new[] { 2, 21, 50 }, db.Widgets.Where(x => x.PredefinedID != null).Select(x => x.WidgetTemplateID).OrderBy(x => x));
            }
            using (var logs = host.Service.PersistentLogService.GetLogsDatabase())
            {
                // A first start writes nothing to the persistent log table.
                Assert.Equal(0, logs.Logs.Count());
            }
            Assert.True(File.Exists(Path.Combine(host.WorkDir, "DatabaseCore.db")));
            Assert.True(File.Exists(Path.Combine(host.WorkDir, "DatabaseLogs.db")));
        }

        [Fact]
        public void SecondStartKeepsWhatTheFirstCreatedAndTheUserChanged()
        {
            string dir;
            using (var first = new SeltefenHost())
            {
                dir = first.WorkDir;
                // Setting 13 is changed on the first start, so a second start that re-seeded would
                // overwrite it.
                first.Service.Config.SaveConfig(13, "0");
            }
            using var second = new SeltefenHost(dir);
            Assert.Equal("0", second.Service.Config.GetConfig(13).Value);
            using var db = second.Service.GetCoreDatabase();
            // Still one menu and three widgets, as after the first start, so seeding is not
            // repeated.
            Assert.Equal(1, db.Lvl1Entries.Count());
            Assert.Equal(3, db.Widgets.Count());
        }

        [Fact]
        public async Task HomePageLeadsToTheWizardWhileNoAdminPasswordIsSet()
        {
            using var host = new SeltefenHost();
            var client = host.Client();
            // The client does not follow redirects, so each hop is checked: the anonymous home
            // page goes to the login page, which goes on to the wizard.
            var toLogin = await client.GetAsync("/");
            Assert.Equal(HttpStatusCode.Redirect, toLogin.StatusCode);
            Assert.StartsWith("/Account/Login", toLogin.Headers.Location.PathAndQuery);
            var toWizard = await client.GetAsync(toLogin.Headers.Location);
            Assert.Equal("/Wizard/Initial", toWizard.Headers.Location.OriginalString);
        }

        [Fact]
        public async Task PostedCommandIsLoggedAndBecomesItsTemplatesLastValue()
        {
            using var host = new SeltefenHost();
            int id;
            using (var db = host.Service.GetCoreDatabase())
            {
                // Type and Command match the posted JSON, which ties the command to this template.
                var tpl = new CommandTemplate { Name = "X", Type = "Core", Command = "x" };
                db.CommandTemplates.Add(tpl);
                db.SaveChanges();
                id = tpl.CommandTemplateID;
            }

            // Posted by a client that has not signed in.
            var answer = await host.Client().PostAsync("/api/Cmd", new StringContent("{\"Type\":\"Core\",\"Command\":\"x\",\"Value\":\"1\"}", Encoding.UTF8, "application/json"));
            Assert.StartsWith("processed ", await answer.Content.ReadAsStringAsync());
            Assert.Contains(host.Service.LastLogs, l => l.Contains("Core") && l.Contains("x") && l.Contains("1"));

            // The value is written from the last-value cache every 10 seconds.
            string stored = null;
            // Polls every half second for up to 15 seconds, long enough for one 10-second flush.
            // GetLastValueNoCache reads the stored value rather than the static cache.
            for (int i = 0; i < 30 && stored != "1"; i++)
            {
                await Task.Delay(500);
                using var db = host.Service.GetCoreDatabase();
                stored = db.CommandTemplates.AsNoTracking().Single(x => x.CommandTemplateID == id).GetLastValueNoCache();
            }
            Assert.Equal("1", stored);
        }

        [Fact]
        public async Task DiscoveryAnswersTheCustomerNumberOrZeroWithThePort()
        {
            using var host = new SeltefenHost();
            // Reading Services starts the host, so the program's listener is set up before the
            // held port is freed.
            _ = host.Services;
            // The port was held while the programs started; the listener takes it once it is free.
            SeltefenHost.DiscoveryPortHolder?.Dispose();
            using var udp = new UdpClient(0);
            byte[] ask = Encoding.ASCII.GetBytes("whereareyou");
            // Receiving starts before the first send so that an early answer is not missed.
            var receive = udp.ReceiveAsync();
            // The datagram is resent up to 10 times, 1.5 seconds apart, because the listener may
            // take the port only some time after it is freed.
            for (int i = 0; i < 10 && !receive.IsCompleted; i++)
            {
                await udp.SendAsync(ask, ask.Length, new IPEndPoint(IPAddress.Loopback, 6111));
                await Task.WhenAny(receive, Task.Delay(1500));
            }
            Assert.True(receive.IsCompleted, "no answer to the discovery datagram");
            // A fresh host has no customer number, so it answers 0, followed by the port 5111
            // after the colon.
            Assert.Equal("0:5111", Encoding.ASCII.GetString((await receive).Buffer));
        }
    }
}
