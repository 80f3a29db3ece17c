using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Seltefen.Base.Interfaces;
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

        public SeltefenHost(string workDir = null)
        {
            WorkDir = workDir ?? Directory.CreateTempSubdirectory("seltefen-test").FullName;
            // The factory finds the content root through a manifest in the test's own folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        }

        protected override IHost CreateHost(IHostBuilder builder)
        {
            // Pooled SQLite connections are keyed by the relative file name, not the directory.
            SqliteConnection.ClearAllPools();
            Directory.SetCurrentDirectory(WorkDir);
            return base.CreateHost(builder);
        }

        public ISeltefenService Service => Services.GetRequiredService<ISeltefenService>();

        public HttpClient Client() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
    }
}
