/*
 * Log database with its single Logs set, the table that LogsInitial creates.
 */
using Microsoft.EntityFrameworkCore;
using Seltefen.Base.Models.DB;

namespace Seltefen.Base.Models.DBContext
{
    public interface IDBLogsContext : IDisposable
    {
        DbSet<LogEntry> Logs { get; set; }

        void SaveChanges();
        void DoMigrations();
    }
}
