/*
 * Two lists of strings, Enabled and Disabled, each starting empty.
 */
using System.Collections.Generic;

namespace Seltefen.Base.Models.Settings
{
    public class PluginsList
    {
        public List<string> Enabled { get; set; } = new List<string>();
        public List<string> Disabled { get; set; } = new List<string>();
    }
}
