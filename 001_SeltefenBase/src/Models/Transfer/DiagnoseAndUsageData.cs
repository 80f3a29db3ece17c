/*
 * Diagnostic data: a thread-safe ConcurrentQueue of exception texts, loaded plugin names set to an
 * empty list by the constructor, and int page-load counts for web, app and admin.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Seltefen.Base.Models.Transfer
{
    public class DiagnoseAndUsageData
    {
        public ConcurrentQueue<string> Exceptions = new ConcurrentQueue<string>();
        public List<string> LoadedPlugins { get; set; }

        public int PageLoadsHomeWeb { get; set; }

        public int PageLoadsHomeApp { get; set; }

        public int PageLoadsAdmin { get; set; }

        public DiagnoseAndUsageData()
        {
            LoadedPlugins = new List<string>();
        }
    }
}
