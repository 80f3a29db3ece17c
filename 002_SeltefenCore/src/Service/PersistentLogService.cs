/*
 * Stores keyed values (decimal, int, string or bool) as timestamped entries in a separate logs
 * database. It can skip a write when the value has not changed from the newest stored entry for
 * the same key. Every public call opens its own DBLogsContext from the current filename and logger
 * factory and disposes it at the end, so no context is shared between calls. The decimal and int
 * overloads allow a tolerance band; the string and bool overloads need exact equality.
 */
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.DBContext;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Seltefen.Core.Service
{
    public class PersistentLogService : IPersistentLogService
    {
        ISeltefenService _service;
        ILogger _logger;
        ILoggerFactory _loggerFactory;
        /// <summary>
        /// Path handed to each new DBLogsContext; only OverwriteDBFilename sets it, and a change
        /// applies to contexts opened after it.
        /// </summary>
        string _DBFilename;

        public PersistentLogService (ISeltefenService? service, ILoggerFactory loggerFactory)
        {
            _service = service;
            _loggerFactory = loggerFactory;
            // With a null factory _logger stays null, but the null factory is still passed on to
            // every context.
            if (loggerFactory != null)
            {
                _logger = loggerFactory.CreateLogger<PersistentLogService>();
            }
        }

        public void OverwriteDBFilename(string dbfullpath)
        {   
            _DBFilename = dbfullpath;
        }

        public IDBLogsContext GetLogsDatabase()
        {
            // Returns a new context on each call; the caller owns it and must dispose it, as every
            // method here does with using.
            return new DBLogsContext(_DBFilename, _loggerFactory);
        }
        public int CountLogs()
        {
            int AnzahlElemente = 0;
            using (var _LogsDB = GetLogsDatabase())
                AnzahlElemente = _LogsDB.Logs.Count();

            return AnzahlElemente;
        }
        public void Initialize ()
        {
            using (var _LogsDB = GetLogsDatabase())
            {
                _LogsDB.DoMigrations(); // sqlite kann so bereits initialisieren
            }
        }

        private LogEntry? GetLatest(IDBLogsContext dblog, string key)
        {
            // Newest entry for the key by InsertDate, or null when the key has none; InsertDate is
            // always set in UTC by AddLog.
            return dblog.Logs.Where(x => x.Key == key).OrderByDescending(x => x.InsertDate).FirstOrDefault();
        }

        /// <summary>
        /// With SaveChangedOnly, a value is written only when it differs from the newest stored
        /// value by more than |Hysterese|. Example: last 10, Hysterese 0.5: 10.4 gives 0.4 and is
        /// skipped, 10.6 gives 0.6 and is saved. Skipped values never become the baseline, so slow
        /// drift is saved once it adds up past the band.
        /// </summary>
        public void AddLog(string Key, decimal Val, bool SaveChangedOnly, decimal Hysterese)
        {
            LogEntry Eintrag = new LogEntry();
            Eintrag.InsertDate = DateTime.UtcNow;
            Eintrag.Key = Key;
            Eintrag.ValAsDec = Val;
            using (var _LogsDB = GetLogsDatabase())
            {
                if (SaveChangedOnly == true)
                {
                    // The .Value read below needs the newest entry for this key to hold a decimal;
                    // an entry written by another overload leaves ValAsDec null, and the read
                    // throws.
                    var Letztes = GetLatest (_LogsDB, Key);
                    if (Letztes != null)
                    {
                        // The sign of Hysterese has no effect. Example: last -5 and new 5 give a
                        // difference of 10.
                        var Unterschied = Math.Abs(Letztes.ValAsDec.Value - Val);
                        // With Hysterese 0, any nonzero difference passes here and is saved, while
                        // an equal value goes to the else branch and is skipped.
                        if (Unterschied > Math.Abs (Hysterese) )
                        {
                            if (Math.Abs(Hysterese) == 0) // = keine Hysterese erlaubt, Wert muss genau gleich sein
                            {
                                if (Letztes.ValAsDec == Val)
                                    return;
                            }
                        }
                        else 
                                    return;
                    }
                }

                _LogsDB.Logs.Add(Eintrag);
                _LogsDB.SaveChanges();
            }
        }

        
        /// <summary>
        /// Follows the decimal rule, but the difference is computed in decimal, so int extremes
        /// cannot overflow. Example: last 7, new 9, Hysterese 1: the difference is 2, which is more
        /// than 1, so the entry is saved.
        /// </summary>
        public void AddLog (string Key, int Val, bool SaveChangedOnly, decimal Hysterese)
        {
            LogEntry Eintrag = new LogEntry();
            Eintrag.InsertDate = DateTime.UtcNow;
            Eintrag.Key = Key;
            Eintrag.ValAsInt = Val;
            using (var _LogsDB = GetLogsDatabase())
            {
                if (SaveChangedOnly == true)
                {
                    var Letztes = GetLatest (_LogsDB, Key);
                    if (Letztes != null)
                    {
                        var Unterschied = Math.Abs((decimal)Letztes.ValAsInt.Value - Val);
                        if (Unterschied > Math.Abs (Hysterese))
                        {
                            if (Math.Abs(Hysterese) == 0) // = keine Hysterese erlaubt, Wert muss genau gleich sein
                            {
                                if (Letztes.ValAsInt == Val)
                                    return;
                            }
                        }
                        else
                            return;
                    }
                }


                _LogsDB.Logs.Add(Eintrag);
                _LogsDB.SaveChanges();
            }
        }

        /// <summary>
        /// Strings have no tolerance: a write is skipped only on exact C# string equality, so case
        /// matters. A newest entry of another type has a null ValAsStr, which never equals a
        /// non-null Val.
        /// </summary>
        public void AddLog(string Key, string Val, bool SaveChangedOnly)
        {
            LogEntry Eintrag = new LogEntry();
            Eintrag.InsertDate = DateTime.UtcNow;
            Eintrag.Key = Key;
            Eintrag.ValAsStr = Val;
            using (var _LogsDB = GetLogsDatabase())
            {
                if (SaveChangedOnly == true)
                {
                    var Letztes = GetLatest (_LogsDB, Key);
                    if (Letztes != null && Letztes.ValAsStr == Val) return;
                }

                _LogsDB.Logs.Add(Eintrag);
                _LogsDB.SaveChanges();
            }
        }

        /// <summary>
        /// Same rule for bool: a newest entry of another type has a null ValAsBool, which never
        /// equals Val, so the new entry is written.
        /// </summary>
        public void AddLog(string Key, bool Val, bool SaveChangedOnly)
        {
            LogEntry Eintrag = new LogEntry();
            Eintrag.InsertDate = DateTime.UtcNow;
            Eintrag.Key = Key;
            Eintrag.ValAsBool = Val;
            using (var _LogsDB = GetLogsDatabase())
            {
                if (SaveChangedOnly == true)
                {
                    var Letztes = GetLatest (_LogsDB, Key);
                    if (Letztes != null && Letztes.ValAsBool == Val) return;
                }

                _LogsDB.Logs.Add(Eintrag);
                _LogsDB.SaveChanges();
            }
        }
    }
}
