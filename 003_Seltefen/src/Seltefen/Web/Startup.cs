/*
 * Builds the web host in two phases: ConfigureServices registers services and adds the controllers
 * and views of enabled local plugins to MVC, then Configure applies a pending database restore,
 * sets up the middleware pipeline, a /ws WebSocket endpoint and the routes. The list of open
 * sockets is created in Configure and passed to SeltefenService.Initialize, which runs after the
 * pipeline is built and just before the UDP listener starts.
 */
using System.Net.WebSockets;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.FileProviders;
using Seltefen.Base.Controllers;
using Seltefen.Base.Interfaces;
using Seltefen.Core.Helper;
using Seltefen.Core.Service;

namespace Seltefen.Web
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            // Downloaded plugins are unpacked before MVC and the start look for them.
            new PluginHelper(null).InstallDownloadedPlugins();
            services.Configure<PluginsList>(Configuration.GetSection("PluginsList"));
            services.Configure<HostingRuntime>(Configuration.GetSection("HostingRuntime"));

            // Each singleton is one instance for the app's lifetime; Configure receives this same
            // ISeltefenService instance and casts it to SeltefenService, so the registration has
            // to stay that concrete type.
            services.AddSingleton<ISeltefenService, SeltefenService>();
            services.AddSingleton<IAuthService, AuthService>();
            services.AddSingleton<IDiagnoseAndUsageService, DiagnoseAndUsageService>();
            services.AddSingleton<IUDPService, UDPService>();
            services.AddScoped<IUserService, UserService>();
            // Scoped: each request gets its own database contexts and user service, so EF contexts
            // are not shared between concurrent requests.
            services.AddScoped<DBCoreContext>();
            services.AddScoped<DBLogsContext>();
            services.AddScoped<GlobalSeltefenExceptionFilterAttribute>();

            services.AddAuthentication("Cookies").AddCookie("Cookies", options =>
            {
                options.LoginPath = "/Account/Login";
                options.AccessDeniedPath = "/Account/AccessDenied";
            });
            services.AddSession();
            services.AddHttpContextAccessor();
            services.AddLocalization();
            services.AddControllersWithViews().AddViewLocalization().AddNewtonsoftJson().ConfigureApplicationPartManager(apm =>
            {
                // Controllers and compiled views that the enabled plugins bring (area "Adminplugin").
                foreach (var info in new PluginHelper(null).GetAllPluginsWithState(false).Where(x => x.IsEnabled && x.IsLocal))
                {
                    try
                    {
                        var assembly = Assembly.LoadFrom(info.GetAssemblyFilename());
                        // GetTypes resolves every type now, so a plugin with a missing dependency
                        // throws here inside the try and is skipped instead of being added as a
                        // part.
                        assembly.GetTypes();
                        foreach (var part in ApplicationPartFactory.GetApplicationPartFactory(assembly).GetApplicationParts(assembly)) apm.ApplicationParts.Add(part);
                    }
                    catch (Exception)
                    {
                        // Skipped here; LoadPlugins reports the failure.
                    }
                }
            });
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ISeltefenService service, IUDPService udpService)
        {
            // A database uploaded in Admin > Home replaces the current one before anything opens it.
            if (File.Exists("DatabaseCore.db.restore"))
            {
                // Pooled SQLite connections keep the file open; clearing the pools releases them
                // so the overwrite can succeed. The move removes the .restore file, so a restore
                // is applied once.
                SqliteConnection.ClearAllPools();
                File.Move("DatabaseCore.db.restore", "DatabaseCore.db", true);
            }

            app.UseStaticFiles();
            // Second static source: files under node_modules are served at /lib.
            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new PhysicalFileProvider(Path.Combine(env.ContentRootPath, "node_modules")),
                RequestPath = "/lib"
            });
            // Authentication and authorization come after routing and session, and before the /ws
            // branch and the endpoints.
            app.UseRouting();
            app.UseSession();
            app.UseAuthentication();
            app.UseAuthorization();

            // Every open page keeps a WebSocket here; BroadcastToClient sends to all of them.
            var websockets = new List<WebSocket>();
            app.UseWebSockets();
            app.Map("/ws", ws => ws.Run(async context =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
                using var socket = await context.WebSockets.AcceptWebSocketAsync();
                // Each connection runs in its own request, so adds and removes lock the list; code
                // that reads the list has to lock on the same list.
                lock (websockets) websockets.Add(socket);
                try
                {
                    var buffer = new byte[1024];
                    // Incoming data is discarded; the loop only holds the socket until the client
                    // sends a close, the state leaves Open, or RequestAborted cancels, which
                    // throws into the empty catch and still reaches the removal.
                    while (socket.State == WebSocketState.Open && !(await socket.ReceiveAsync(buffer, context.RequestAborted)).CloseStatus.HasValue)
                    {
                    }
                }
                catch (Exception) { }
                lock (websockets) websockets.Remove(socket);
            }));

            app.UseEndpoints(endpoints =>
            {
                // The area route comes first so /Admin/... and /Adminplugin/... reach area
                // controllers; other paths, including /, fall to Frontend/Index.
                endpoints.MapControllerRoute("areas", "{area:exists}/{controller=Home}/{action=Index}/{id?}");
                endpoints.MapControllerRoute("default", "{controller=Frontend}/{action=Index}/{id?}");
            });

            ((SeltefenService)service).Initialize(websockets);
            udpService.StartListener();
        }
    }
}
