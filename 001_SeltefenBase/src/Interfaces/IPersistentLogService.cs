/*
 * Contract for the value log: the four AddLog overloads match the decimal, int, string and bool
 * value columns of the Logs table. The numeric ones also take a Hysterese.
 */
using Seltefen.Base.Models.DBContext;

namespace Seltefen.Base.Interfaces
{
    public interface IPersistentLogService
    {
        IDBLogsContext GetLogsDatabase();
        void Initialize();
        void AddLog(string Key, decimal Val, bool SaveChangedOnly, decimal Hysterese);
        void AddLog(string Key, int Val, bool SaveChangedOnly, decimal Hysterese);
        void AddLog(string Key, string Val, bool SaveChangedOnly);
        void AddLog(string Key, bool Val, bool SaveChangedOnly);
    }
}
