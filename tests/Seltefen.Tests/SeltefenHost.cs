using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Core;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Seltefen.Tests
{
    /// <summary>
    /// The real program, hosted in-process on its own working directory (where it keeps its
    /// databases). The working directory is process-wide, so tests run one after another.
    /// </summary>
    public sealed class SeltefenHost : WebApplicationFactory<Program>
    {
        public string WorkDir { get; }

        /// <summary>
        /// Another socket on the discovery port, from before the first program starts until the
        /// discovery test frees it (none if another process has the port).
        /// </summary>
        public static readonly UdpClient DiscoveryPortHolder;

        static SeltefenHost()
        {
            try { DiscoveryPortHolder = new UdpClient(6111); } catch (SocketException) { }
        }

        public SeltefenHost(string workDir = null)
        {
            WorkDir = workDir ?? Directory.CreateTempSubdirectory("seltefen-test").FullName;
            // The factory finds the content root through a manifest in the test's own folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        }

        protected override IHost CreateHost(IHostBuilder builder)
        {
            // Pooled SQLite connections are keyed by the relative file name, not the directory; the
            // last-value cache is static, and earlier hosts' timers flush it into the current
            // working directory's database.
            SqliteConnection.ClearAllPools();
            CommandTemplate.LastValueCache.Clear();
            Directory.SetCurrentDirectory(WorkDir);
            return base.CreateHost(builder);
        }

        public ISeltefenService Service => Services.GetRequiredService<ISeltefenService>();

        public HttpClient Client() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        public const string AdminPassword = "geheim123";

        /// <summary>
        /// A client signed in as the admin, whose password the first-run wizard sets.
        /// </summary>
        public async Task<HttpClient> AdminClient()
        {
            var client = Client();
            var answer = await client.PostAsync("/Wizard/Initial", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["Username"] = "admin", ["Password"] = AdminPassword, ["SendUsageData"] = "false"
            }));
            Assert.Equal("/Wizard/CloudConnect", answer.Headers.Location?.OriginalString);
            return client;
        }

        /// <summary>
        /// Posts a form the way a browser does: the anti-forgery token is taken from the page that
        /// holds the form.
        /// </summary>
        public static async Task<HttpResponseMessage> PostForm(HttpClient client, string formPage, string action, IEnumerable<KeyValuePair<string, string>> fields)
        {
            string page = await client.GetStringAsync(formPage);
            var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"");
            Assert.True(token.Success, "no anti-forgery token on " + formPage);
            return await client.PostAsync(action, new FormUrlEncodedContent(fields.Append(new("__RequestVerificationToken", token.Groups[1].Value))));
        }
    }
}
