/*
 * Describes one plugin assembly: its name, enabled and load flags, local and online versions, and
 * whether a download is available. GetAssemblyFilename appends ".dll", so "Plugin.Sun" gives
 * "Plugin.Sun.dll".
 */
namespace Seltefen.Base.Models.Settings
{
    public class PluginInfo
    {
        public const string DebugPathBin = @"bin\Debug\net6.0";

        public string AssemblyName { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsLocal { get; set; }
        public bool IsSuccessfullyEnabled { get; set; }

        public string LocalAssemblyVersion { get; set; }
        public string OnlineAssemblyVersion { get; set; }
        public bool IsDownloadAvailable { get; set; }

        public string GetAssemblyFilename()
        {
            return AssemblyName + ".dll";
        }




    }
}
