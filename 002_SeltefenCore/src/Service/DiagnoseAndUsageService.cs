/*
 * Gathers diagnostic and usage data in memory and posts it as JSON to a remote endpoint when
 * sending usage data is switched on in configuration. Init marks the start of the measuring
 * window, and AddException keeps the most recent exception texts in DUData. SendAndResetData adds
 * the loaded plugin list and sends the data with the elapsed seconds, version and runtime. It
 * starts a fresh window only after a successful response.
 */
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.Transfer;
using Seltefen.Web.Models;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System.Text;

namespace Seltefen.Core.Service;


public class DiagnoseAndUsageService: IDiagnoseAndUsageService
{
    private DateTimeOffset StartLoggingAt;

    public DiagnoseAndUsageData DUData { get; set; } = new DiagnoseAndUsageData();
    private readonly IServiceProvider _serviceProvider;
    public DiagnoseAndUsageService(IServiceProvider serviceProvider) {
    _serviceProvider = serviceProvider;
    }

    public void Init()
    {
        // Until this runs, StartLoggingAt holds its default value, so the seconds sent would be
        // counted from year one.
        StartLoggingAt = DateTimeOffset.UtcNow;
    }

    public void AddException(Exception ex)
    {
        if (ex != null)
        {
            DUData.Exceptions.Enqueue(ex.Message + " "+ex.StackTrace);
            // Trims the queue to its ten newest entries. The counter caps the loop at 99 dequeues,
            // so one call cannot loop forever if the count stays above ten.
            var i = 100;
            while (DUData.Exceptions.Count>10)
            {
                i--;
                if (i <= 0)
                {
                    break;
                }
                DUData.Exceptions.TryDequeue(out _);
            }
        }
    }

    public async Task SendAndResetData()
    {
        // The context and service come from a new scope, so both are disposed when the call ends.
        using (var scope = _serviceProvider.CreateScope())
        {
            var _coreContext = scope.ServiceProvider.GetRequiredService<DBCoreContext>();
            var _seltefenService = scope.ServiceProvider.GetService<ISeltefenService>();
            // The usage-data setting holds the opt-in flag; only the exact value "1" allows sending.
            var myConfig = _coreContext.Configurations.FirstOrDefault(x => x.ConfigID == ConfigVars.SendUsageStats);
            if (myConfig != null && myConfig.Value == "1")
            {

                if (_seltefenService.PluginsLoaded != null)
                {
                    DUData.LoadedPlugins = _seltefenService.PluginsLoaded.Select(s => s.GetType().Namespace + " " + s.Version).ToList();
                }

                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    var content = new StringContent(JsonConvert.SerializeObject(DUData), Encoding.UTF8, "application/json");

                    // A missing key leaves the value null, so that query parameter is sent empty.
                    _seltefenService.StatusInformations.TryGetValue("Version", out string? _Version);
                    _seltefenService.StatusInformations.TryGetValue("Runtime", out string? _Runtime);

                    // Informations to send
                    var _seconds = Convert.ToInt64(DateTimeOffset.UtcNow.Subtract(StartLoggingAt).TotalSeconds);
                    var url = _coreContext.Configurations.FirstOrDefault(x => x.ConfigID == 12).Value.Replace(@"wss://", "https://").Replace(@"ws://", "http://") + "api/Analyse/send?MeasureTimeSeconds=" + _seconds + "&Version=" + _Version + "&Arch=" +   _Runtime;

                    var response = await client.PostAsync(url, content);
                    // On failure, DUData and the start time stay unchanged, so the next call sends
                    // the accumulated data over the longer window.
                    if (response.IsSuccessStatusCode)
                    {
                        // reset all if it was successful
                        StartLoggingAt = DateTimeOffset.UtcNow;
                        DUData = new DiagnoseAndUsageData();
                    }
                }



            }
        }

    }
}
