/*
 * Entity for a command a device understands, holding its expected value type and its last known
 * value. Reads of the last value and of its change time go through a static cache shared by all
 * instances and keyed by CommandTemplateID. A cache entry takes precedence over the stored fields,
 * while the setters only write the stored fields. GetLastValueNoCache bypasses the cache, and
 * GenerateGuid derives a repeatable GUID from DeviceID and Command.
 */
namespace Seltefen.Base.Models.DB
{
    using System.Collections.Concurrent;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class CommandTemplate : BaseEntity
    {
        /// <summary>
        /// New templates start writable, expect a true/false value and allow every logic mode.
        /// </summary>
        public CommandTemplate()
        {
            ReadOnly = false;
            NeededValueType = WidgetValueTypes.TrueOrFalse;
            LogicModes = (int)LogicModesEnum.ManualAndCommandAndLogic;
        }

        [Key]
        [Column(Order = 0)]
        public int CommandTemplateID { get; set; }

        [Required]
        public string Name { get; set; }

        public string Description { get; set; }

        [Required]
        public string Type { get; set; }

        [Required]
        public string Command { get; set; }

        public WidgetValueTypes NeededValueType { get; set; }

        public string NeededValueTypeDefinition { get; set; }

        public string MetaA { get; set; }

        public string MetaB { get; set; }

        public string MetaC { get; set; }

        public string MetaD { get; set; }
        public string MetaOptions { get; set; }

        private string _lastValue;

        /// <summary>
        /// Keys are long while CommandTemplateID is int, which widens on lookup. Every instance
        /// with the same ID sees the same entry, whichever context loaded it.
        /// </summary>
        public static ConcurrentDictionary<long, LastValueCacheItem> LastValueCache = new();

        public string LastValue
        {
            get
            {
                // Example: stored "0" with a cache entry whose NewValue is "1" reads as "1".
                // Setting LastValue to "2" still reads "1" until the entry is removed.
                if (LastValueCache.TryGetValue(CommandTemplateID, out var item))
                {
                    return item.NewValue;
                }
                return _lastValue;
            }
            set { _lastValue = value; }
        }

        public string GetLastValueNoCache()
        {
            return _lastValue;
        }

        private DateTime? _lastValueChanged;

        public DateTime? LastValueChanged
        {
            get
            {
                // When the cached new value equals the old one, the stored change time is
                // returned, so resending an unchanged value does not move the timestamp.
                if (LastValueCache.TryGetValue(CommandTemplateID, out var item))
                {
                    ///Only return new date if new value != old value
                    if (item.NewValue != item.OldValue)
                        return item.SentDate;
                }
                return _lastValueChanged;
            }
            set { _lastValueChanged = value; }
        }

        public bool ReadOnly { get; set; }

        [Required]
        public int LogicModes { get; set; }

        public Guid GenerateGuid()
        {
            // DeviceID "0" and Command "on" hash the string "0|on"; the separator keeps pairs such
            // as ("1","2x") and ("12","x") apart.
            return Seltefen.Base.Helper.Global.StringToGUID(DeviceID + "|" + Command);
        }

        public string DeviceID { get; set; } = "0";
    }

    /// <summary>
    /// A pending value together with the value it replaced, its send time and its template ID.
    /// LastValue returns NewValue, and LastValueChanged compares it with OldValue.
    /// </summary>
    public class LastValueCacheItem
    {
        public LastValueCacheItem(string newValue, DateTime sentDate, string oldValue,
            long commandTemplateID)
        {
            OldValue = oldValue;
            NewValue = newValue;
            SentDate = sentDate;
            CommandTemplateID = commandTemplateID;
        }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        public DateTime SentDate { get; set; }

        public long CommandTemplateID { get; set; }
    }
}
