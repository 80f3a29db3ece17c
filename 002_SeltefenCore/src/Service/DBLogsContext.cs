/*
 * Keeps log entries in a separate SQLite file, "DatabaseLogs.db" unless the constructor names
 * another. It is configured and migrated the same way as the core database, and the entries are
 * indexed by Key and InsertDate.
 */
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.DBContext;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Seltefen.Core.Service;
public class DBLogsContext : DbContext, IDBLogsContext
{
    private ILoggerFactory _loggerFactory;
    public DbSet<LogEntry> Logs { get; set; }
    private string DBFilename = "DatabaseLogs.db";

    public DBLogsContext() : base()
    {

    }

    public DBLogsContext(ILoggerFactory loggerFactory) : base()
    {
        _loggerFactory = loggerFactory;
    }
    public DBLogsContext(string _DBFilename, ILoggerFactory loggerFactory) : base()
    {
        // A null name keeps the default "DatabaseLogs.db".
        if (_DBFilename!=null)
        {
            DBFilename = _DBFilename;
        }
        _loggerFactory = loggerFactory;
    }
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        base.OnConfiguring(optionsBuilder);
        optionsBuilder.UseSqlite("Filename=" + DBFilename);
    }
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<LogEntry>().HasIndex(x => x.Key);
        modelBuilder.Entity<LogEntry>().HasIndex(x => x.InsertDate);

        base.OnModelCreating(modelBuilder);
    }

    public void DoMigrations()
    {
        Database.Migrate();
    }

    /// <summary>
    /// Saving through IDBLogsContext passes straight to EF Core; unlike the core context, no
    /// timestamp is set.
    /// </summary>
    void IDBLogsContext.SaveChanges()
    {
        this.SaveChanges();
    }
}
