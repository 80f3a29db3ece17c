using Microsoft.EntityFrameworkCore;
using Seltefen.Base.Models.DB;

namespace Seltefen.Base.Models.DBContext
{
    /// <summary>
    /// The core database as the services and controllers use it; each instance is disposed by
    /// whoever opened it.
    /// </summary>
    public interface IDBCoreContext : IDisposable
    {
        DbSet<UIMenuLvl1Entry> Lvl1Entries { get; set; }
        DbSet<UIMenuLvl2Entry> Lvl2Entries { get; set; }
        DbSet<CommandTemplate> CommandTemplates { get; set; }
        DbSet<Widget> Widgets { get; set; }
        DbSet<WidgetConfig> WidgetConfig { get; set; }
        DbSet<Widget2UIMenu> Widget2UIMenus { get; set; }
        DbSet<Widget2SendCommand> Widget2SendCommands { get; set; }
        DbSet<Widget2ReceiveCommand> Widget2ReceiveCommands { get; set; }
        DbSet<Configuration> Configurations { get; set; }
        DbSet<LogicEntry> Logics { get; set; }
        DbSet<AuthUser> AuthUsers { get; set; }
        DbSet<AuthRole> AuthRoles { get; set; }

        void SaveChanges();
        string Backup();
    }
}
