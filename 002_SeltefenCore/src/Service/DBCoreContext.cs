/*
 * Keeps the main SQLite database for menus, widgets, command templates, configuration, logic
 * entries and users, in the file named to the constructor or "DatabaseCore.db" by default.
 * OnConfiguring points every instance at that file, and OnModelCreating adds the keys, indexes and
 * by-name properties. DoMigrations brings the schema up to date. Saving through the IDBCoreContext
 * interface stamps modified entities before writing, and Backup copies the live file into a ".bak"
 * file beside it.
 */
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.DBContext;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Seltefen.Core.Service;
public class DBCoreContext : DbContext, IDBCoreContext
{
    private ILoggerFactory _loggerFactory;
    public DbSet<UIMenuLvl1Entry> Lvl1Entries { get; set; }
    public DbSet<UIMenuLvl2Entry> Lvl2Entries { get; set; }
    public DbSet<CommandTemplate> CommandTemplates { get; set; }
    public DbSet<Widget> Widgets { get; set; }
    public DbSet<WidgetConfig> WidgetConfig { get; set; }
    public DbSet<Widget2UIMenu> Widget2UIMenus { get; set; }
    public DbSet<Widget2SendCommand> Widget2SendCommands { get; set; }
    public DbSet<Widget2ReceiveCommand> Widget2ReceiveCommands { get; set; }
    public DbSet<Configuration> Configurations { get; set; }
    public DbSet<LogicEntry> Logics { get; set; }
    public DbSet<AuthUser> AuthUsers { get; set; }
    public DbSet<AuthRole> AuthRoles { get; set; }


    private string DBFilename = "DatabaseCore.db";

    public DBCoreContext() : base()
    {

    }

    public DBCoreContext(ILoggerFactory loggerFactory) : base()
    {
        _loggerFactory = loggerFactory;
    }
    public DBCoreContext(string _DBFilename, ILoggerFactory loggerFactory) : base()
    {
        // A null name keeps the default "DatabaseCore.db", so the filename argument is optional.
        if (_DBFilename!=null)
        {
            DBFilename = _DBFilename;
        }
        _loggerFactory = loggerFactory;
    }
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        base.OnConfiguring(optionsBuilder);
        // The connection string is built from DBFilename each time the context is configured, so
        // the file chosen in the constructor is the one the context opens; no options reach the
        // base constructor.
        optionsBuilder.UseSqlite("Filename=" + DBFilename);
    }
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {

        modelBuilder.Entity<CommandTemplate>().HasIndex(x => x.Type);
        modelBuilder.Entity<CommandTemplate>().HasIndex(x => x.Command);
        modelBuilder.Entity<CommandTemplate>().HasIndex(x => x.LogicModes);
        modelBuilder.Entity<CommandTemplate>().HasIndex(x => x.DeviceID);

        // ConfigID and DeviceID together form the key, so one ConfigID can have a separate row per
        // device; saving a second row with the same pair fails.
        modelBuilder.Entity<Configuration>().HasKey(a => new { a.ConfigID, a.DeviceID });
        modelBuilder.Entity<Configuration>().HasIndex(x => x.DeviceID);
        modelBuilder.Entity<Configuration>().HasIndex(x => x.Key);
        modelBuilder.Entity<Configuration>().HasIndex(x => x.Type);

        modelBuilder.Entity<LogicEntry>().HasIndex(x => x.LogicName);
        modelBuilder.Entity<LogicEntry>().HasIndex(x => x.Enabled);


        modelBuilder.Entity<UIMenuLvl1Entry>().HasIndex(x => x.Order);
        modelBuilder.Entity<UIMenuLvl2Entry>().HasIndex(x => x.Order);


        modelBuilder.Entity<Widget>().HasIndex(x => x.WidgetTemplateID);
        modelBuilder.Entity<Widget>().HasIndex(x => x.HideFromEnabledWidgets);
        modelBuilder.Entity<Widget>().HasIndex(x => x.PredefinedID);

        modelBuilder.Entity<WidgetConfig>().HasIndex(x => x.WidgetTemplateConfigID);

        modelBuilder.Entity<Widget2ReceiveCommand>().HasIndex(x => x.IndexCol);
        modelBuilder.Entity<Widget2ReceiveCommand>().HasIndex(x => x.CommandTemplateID);
        modelBuilder.Entity<Widget2ReceiveCommand>().HasIndex(x => x.WidgetID);

        modelBuilder.Entity<Widget2SendCommand>().HasIndex(x => x.IndexCol);
        modelBuilder.Entity<Widget2SendCommand>().HasIndex(x => x.CommandTemplateID);
        modelBuilder.Entity<Widget2SendCommand>().HasIndex(x => x.WidgetID);

        modelBuilder.Entity<Widget2UIMenu>().HasIndex(x => x.Order);


        // Unique index: the database rejects saving a second user with an existing Username.
        modelBuilder.Entity<AuthUser>().HasIndex(x => x.Username).IsUnique();




        // These members are added to the model by their string name, so renaming them on the
        // entity classes is not caught by the compiler.
        modelBuilder.Entity<UIMenuLvl1Entry>().Property("roleIDs");
        modelBuilder.Entity<UIMenuLvl2Entry>().Property("roleIDs");
        modelBuilder.Entity<Widget2UIMenu>().Property("roleIDs");
        modelBuilder.Entity<Widget>().Property("roleIDs");



        base.OnModelCreating(modelBuilder);
    }

    public void DoMigrations()
    {
        // Applies any pending migrations and creates the database file first if it does not exist.
        Database.Migrate();
    }

    /// <summary>
    /// This is an explicit interface implementation, so only calls made through IDBCoreContext set
    /// DTLastUpdate; calling SaveChanges on a DBCoreContext goes straight to EF Core. Only entries
    /// in the Modified state get the UTC timestamp, so newly added entities are saved without it
    /// being set here.
    /// </summary>
    void IDBCoreContext.SaveChanges()
    {
        foreach (var entry in ChangeTracker.Entries().Where(t => t.State == EntityState.Modified))
        {
            if (entry.Entity is BaseEntity be)
            {
                be.DTLastUpdate = DateTime.UtcNow;
            }

        }
        // Resolves to the DbContext overload rather than back to this method, because the explicit
        // implementation cannot be reached through this.
        this.SaveChanges();
    }


    /// <summary>
    /// Backup the current DB to DBName+.bak
    /// </summary>
    public string Backup()
    {
        // Returns null on success and the exception message on any failure, so callers test the
        // returned string instead of catching.
        try
        {
            // The source opens the same file the context uses. SQLite's backup API copies its
            // "main" schema into the target's "main" and replaces whatever an earlier ".bak" held.
            // Pooling=False makes disposing the target really close the backup file instead of
            // leaving it in the pool.
            using (var source = new SqliteConnection("Filename=" + DBFilename + ";"))
            using (var target = new SqliteConnection("Data Source=" + DBFilename + ".bak;Pooling=False;"))
            {
                source.Open();
                target.Open();
                source.BackupDatabase(target, "main", "main");
            }
        }
        catch (Exception ex)
        {
            return ex.Message;
        }

        return null;
    }
}
