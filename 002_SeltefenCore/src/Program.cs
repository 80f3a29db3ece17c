namespace Seltefen.Core;

/// <summary>
/// Entry point: builds the web host (Seltefen.Web.Startup) and runs it until it is stopped. wh
/// holds the running host, so a restart can stop it.
/// </summary>
public partial class Program
{
    public static IHost wh;

    public static void Main(string[] args)
    {
        wh = CreateHostBuilder(args).Build();
        wh.Run();
    }

    /// <summary>
    /// plugins.json in the working directory holds the enabled plugins (PluginHelper) and
    /// overrides the PluginsList section of appsettings.json.
    /// </summary>
    public static IHostBuilder CreateHostBuilder(string[] args) =>
        Host.CreateDefaultBuilder(args)
            .ConfigureAppConfiguration(config => config.AddJsonFile(Path.Combine(Directory.GetCurrentDirectory(), Helper.PluginHelper.SettingsFile), optional: true))
            .ConfigureWebHostDefaults(webBuilder => webBuilder.UseStartup<Seltefen.Web.Startup>());
}
