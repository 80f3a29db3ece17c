/*
 * Entity for one configuration setting identified by Type, Key and DeviceID, with a required
 * string Value. For list settings it also holds an option list. That list is not mapped; it is
 * stored through ValueListDB as one flat string and rebuilt when that string is assigned.
 */
namespace Seltefen.Base.Models.DB
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class Configuration : BaseEntity
    {
        public int ConfigID { get; set; }
        public string Type { get; set; }

        public string Key { get; set; }
        [Required] public string Value { get; set; }

        public CfgValueType ValueType { get; set; }

        [NotMapped]
        public List<KeyValuePair<string, string>> ValueList { get; set; }

        /// <summary>
        /// Example: [("a","1"),("b","2")] becomes "a#1|b#2|", and splitting on '|' then '#'
        /// restores it. A blank string leaves the list as it is. Keys and values must not contain
        /// '#' or '|', since those would be split on reading.
        /// </summary>
        public string ValueListDB
        {
            get
            {
                var o = "";

                foreach (var s in ValueList)
                {
                    o += s.Key + "#" + s.Value + "|";
                }

                return o;
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    ValueList.Clear();

                    foreach (var s in value.Split('|', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var w = s.Split('#');
                        ValueList.Add(new KeyValuePair<string, string>(w[0], w[1]));
                    }
                }
            }
        }

        public enum CfgValueType
        {
            TrueFalse = 0,

            Textfield = 1,

            List = 2,

            Internal = 999,

            /// <summary>
            /// Per-device settings, which the settings page leaves out.
            /// </summary>
            Device = 1000,
        }

        /// <summary>
        /// ValueList must exist before ValueListDB is assigned, because the setter clears and
        /// refills it rather than creating it.
        /// </summary>
        public Configuration()
        {
            ValueList = new List<KeyValuePair<string, string>>();
        }

        public string DeviceID { get; set; } = "0";
    }
}
