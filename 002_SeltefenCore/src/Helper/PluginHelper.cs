using System.Diagnostics;
using System.IO.Compression;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Newtonsoft.Json;
using Seltefen.Base.Interfaces;

namespace Seltefen.Core.Helper
{
    /// <summary>
    /// Finds the plugin DLLs next to the program (DLLs that reference this program's assembly) and
    /// keeps the enabled ones in the "PluginsList" section of plugins.json, which the start reads
    /// as the PluginsList settings.
    /// </summary>
    public class PluginHelper
    {
        public const string SettingsFile = "plugins.json";

        private readonly ISeltefenService _service;

        public PluginHelper(ISeltefenService service)
        {
            _service = service;
        }

        /// <summary>
        /// The folder that holds the plugins, their downloads and plugins.json: the working
        /// directory, which Assembly.LoadFrom resolves PluginInfo.GetAssemblyFilename() against.
        /// </summary>
        public static string GetPath2Bin()
        {
            return Directory.GetCurrentDirectory();
        }

        public List<PluginInfo> GetAllPluginsWithState(bool checkLoaded)
        {
            var settings = ReadSettings();
            var names = Directory.GetFiles(GetPath2Bin(), "*.dll").Where(IsPlugin).Select(Path.GetFileNameWithoutExtension)
                .Union(settings.Enabled).OrderBy(x => x).ToList();

            return names.Select(name =>
            {
                string file = Path.Combine(GetPath2Bin(), name + ".dll");
                bool isLocal = File.Exists(file);
                return new PluginInfo
                {
                    AssemblyName = name,
                    IsLocal = isLocal,
                    IsEnabled = settings.Enabled.Contains(name),
                    LocalAssemblyVersion = isLocal ? FileVersionInfo.GetVersionInfo(file).FileVersion ?? "0.0.0.0" : "0.0.0.0",
                    IsSuccessfullyEnabled = checkLoaded && _service?.PluginsLoaded != null
                        && _service.PluginsLoaded.Any(p => p.GetType().Assembly.GetName().Name == name)
                };
            }).ToList();
        }

        /// <summary>
        /// Names of downloaded plugin zips that wait for their installation at the next start.
        /// </summary>
        public List<string> GetAllPlugin4Install()
        {
            return Directory.GetFiles(GetPath2Bin(), "*.zip").Select(Path.GetFileNameWithoutExtension).ToList();
        }

        /// <summary>
        /// Unpacks the downloaded plugin zips next to the program and removes them.
        /// </summary>
        public void InstallDownloadedPlugins()
        {
            foreach (var name in GetAllPlugin4Install())
            {
                string zip = Path.Combine(GetPath2Bin(), name + ".zip");
                ZipFile.ExtractToDirectory(zip, GetPath2Bin(), true);
                File.Delete(zip);
            }
        }

        /// <summary>
        /// With addOnly the given plugins are enabled in addition; otherwise exactly these are.
        /// </summary>
        public void EnablePlugins(List<string> plugins, bool addOnly)
        {
            var settings = ReadSettings();
            var all = GetAllPluginsWithState(false).Select(x => x.AssemblyName).Union(plugins).ToList();
            var enabled = addOnly ? settings.Enabled.Union(plugins).ToList() : (plugins ?? new List<string>()).Distinct().ToList();
            settings.Enabled = enabled;
            settings.Disabled = all.Except(enabled).ToList();
            File.WriteAllText(Path.Combine(GetPath2Bin(), SettingsFile), JsonConvert.SerializeObject(new { PluginsList = settings }, Formatting.Indented));
        }

        public void DeletePluginFromDisk(string name)
        {
            string dir = Path.GetFullPath(GetPath2Bin());
            string target = Path.GetFullPath(Path.Combine(dir, name + ".dll"));
            if (string.IsNullOrEmpty(name) || !string.Equals(Path.GetDirectoryName(target), Path.TrimEndingDirectorySeparator(dir), StringComparison.Ordinal))
            {
                throw new ArgumentException("Ungültiger Pluginname", nameof(name));
            }
            File.Delete(target);
            EnablePlugins(ReadSettings().Enabled.Where(x => x != name).ToList(), false);
        }

        private static PluginsList ReadSettings()
        {
            string file = Path.Combine(GetPath2Bin(), SettingsFile);
            var settings = File.Exists(file) ? JsonConvert.DeserializeAnonymousType(File.ReadAllText(file), new { PluginsList = new PluginsList() }).PluginsList : null;
            return settings ?? new PluginsList();
        }

        /// <summary>
        /// A plugin DLL derives from PluginBase, so it references this program's assembly.
        /// </summary>
        private static bool IsPlugin(string file)
        {
            try
            {
                using var pe = new PEReader(File.OpenRead(file));
                if (!pe.HasMetadata) return false;
                var md = pe.GetMetadataReader();
                string self = typeof(PluginHelper).Assembly.GetName().Name;
                return md.AssemblyReferences.Any(r => md.GetString(md.GetAssemblyReference(r).Name) == self);
            }
            catch (BadImageFormatException)
            {
                return false;
            }
        }
    }
}
