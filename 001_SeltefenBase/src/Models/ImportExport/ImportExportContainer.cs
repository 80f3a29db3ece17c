/*
 * Bundles logics, command templates, widgets and level-1 menu entries for export and import,
 * stamped with IEVersion "1.0" and the local time at creation; every list starts empty.
 */
using Seltefen.Base.Models.DB;
using System;
using System.Collections.Generic;

namespace Seltefen.Base.Models.ImportExport
{
    public class ImportExportContainer
    {
        public string IEVersion { get; set; } = "1.0";

        public DateTime IEDate { get; set; } = DateTime.Now;

        public List<LogicEntry> Logics { get; set; } = new List<LogicEntry>();
        public List<CommandTemplate> Commands { get; set; } = new List<CommandTemplate>();
        public List<Widget> Widgets { get; set; } = new List<Widget>();
        public List<UIMenuLvl1Entry> UILvl1 { get; set; } = new List<UIMenuLvl1Entry>();
    }
}
