/*
 * Holds the settings for each operator kind of a logic, one class per kind, all sharing LogicOp's
 * identity and properties block, plus a comparison helper. Three command-picker classes choose
 * their value with GetPickerVal, which prefers customPickerValB over customPickerValA.
 * LogicExtension.Operator compares two strings as booleans, decimals, text or integers, depending
 * on a WidgetValueTypes value. LogicOpCommandLog turns its hysteresis text into a decimal, and
 * LogicOpTriggerPointInTime turns its time list into TimeSpans as soon as customTimes is set.
 * Apart from those members, the classes only hold data.
 */
namespace Seltefen.Base.Models.Logics
{
    /// <summary>
    /// Fields that every operator kind inherits: customType, the owning LogicID, its OperatorKey
    /// and a properties block; subclasses add only their own custom settings.
    /// </summary>
    public class LogicOp
    {
        public string customType { get; set; }
        public long LogicID { get; set; }
        public string OperatorKey { get; set; }
        public LogicOpTriggerCommandProps properties { get; set; }
    }

    /// <summary>
    /// A title, plus inputs and outputs maps from string keys to untyped values; the maps have no
    /// initializer, so either can be null.
    /// </summary>
    public class LogicOpTriggerCommandProps
    {
        public string title { get; set; }
        public Dictionary<string, object> inputs { get; set; }
        public Dictionary<string, object> outputs { get; set; }
    }

    public class LogicOpCommand : LogicOp
    {
        public long customPickerCmd { get; set; }
        public string customPickerOp { get; set; }
        public string customPickerValA { get; set; }
        public string customPickerValB { get; set; }
        public bool customPickerUseInputValue { get; set; }
        public string customNtype { get; set; }
        public string customNcmd { get; set; }
        public WidgetValueTypes customNvt { get; set; }
        public string customNvtd { get; set; }


        /// <summary>
        /// Returns customPickerValB if it has any non-whitespace text, else customPickerValA if it
        /// does, else "", so the result is never null. Example: ValA "20" with ValB "  " gives
        /// "20"; ValA "20" with ValB "21" gives "21".
        /// </summary>
        public string GetPickerVal()
        {
            if (!string.IsNullOrWhiteSpace(customPickerValB))
            {
                return customPickerValB;
            }

            if (!string.IsNullOrWhiteSpace(customPickerValA))
            {
                return customPickerValA;
            }

            return "";
        }
    }

    public class LogicOpCommandEmail : LogicOp
    {
        public string customEmailReceiver { get; set; }
        public string customEmailSubject { get; set; }
        public string customEmailContent { get; set; }
    }

    public class LogicOpCommandGetLastValue : LogicOp
    {
        public long customPickerCmd { get; set; }
        public string customNtype { get; set; }
        public string customNcmd { get; set; }
        public WidgetValueTypes customNvt { get; set; }
        public string customNvtd { get; set; }
    }

    public class LogicOpCommandJsonRest : LogicOp
    {
        public string customPickerRequestType { get; set; }
        public string customValUser { get; set; }
        public string customValPass { get; set; }
        public string customValUrl { get; set; }
        public string customValPostDataRaw { get; set; }
    }

    public class LogicOpCommandLog : LogicOp
    {
        public int customPickerValueType { get; set; }

        public string customValueKey { get; set; }
        /// <summary>
        /// Defaults to "0" so an unset hysteresis reads as zero.
        /// </summary>
        public string customValueHysterese { get; set; } = "0";
        /// <summary>
        /// Null, empty or whitespace text gives 0. Otherwise commas become dots and the text is
        /// parsed with the invariant culture, so "0,5" and "0.5" both give 0.5. Text that does not
        /// parse leaves TryParse's out value at 0, so bad input also returns 0.
        /// </summary>
        public decimal GetHysterese()
        {
            if (string.IsNullOrWhiteSpace(this.customValueHysterese))
            {
                return 0;
            }

            decimal.TryParse(customValueHysterese.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal calcHysterese);

            return calcHysterese;
        }
        public bool customValueSaveChangedOnly { get; set; }
    }

    public class LogicOpCommandPush : LogicOp
    {
        public string customPushRecipient { get; set; }
        public string customPushTitel { get; set; }
        public string customPushContent { get; set; }
        public string customPushImageUrl { get; set; }
        public string customPushSelection1 { get; set; }
        public string customPushSelection2 { get; set; }
        public string customPushSelection3 { get; set; }
    }

    public class LogicOpCommandSSH : LogicOp
    {
        public string customHostIP { get; set; }
        public string customhostUser { get; set; }
        public string customhostPass { get; set; }
        public string customhostCmd { get; set; }
    }

    public class LogicOpCommandText : LogicOp
    {
        public string customText { get; set; }
    }

    public class LogicOpCommandWait : LogicOp
    {
        public int customWaitMs { get; set; }
    }

    public class LogicOpFilterCommand : LogicOp
    {
        public long customPickerCmd { get; set; }

        public string customPickerOp { get; set; }
        public string customPickerValA { get; set; }
        public string customPickerValB { get; set; }
        public string customNtype { get; set; }
        public string customNcmd { get; set; }
        public WidgetValueTypes customNvt { get; set; }
        public string customNvtd { get; set; }
        public bool customPickerUseInputValueForOutput { get; set; }

        /// <summary>
        /// Same precedence as LogicOpCommand.GetPickerVal: non-blank customPickerValB, then
        /// non-blank customPickerValA, then "".
        /// </summary>
        public string GetPickerVal()
        {
            if (!string.IsNullOrWhiteSpace(this.customPickerValB))
            {
                return this.customPickerValB;
            }

            if (!string.IsNullOrWhiteSpace(this.customPickerValA))
            {
                return this.customPickerValA;
            }

            return "";
        }
    }

    public class LogicOpFilterCondition : LogicOp
    {
        public string customValTrav { get; set; }
        public string customPickerOp { get; set; }
        public string customPickerConditionVal { get; set; }
        public string customPickerOutVal1 { get; set; }
        public string customPickerOutVal2 { get; set; }

    }

    public class LogicOpFilterJson2Value : LogicOp
    {
        public string customValTrav { get; set; }
        public string customPickerTransform { get; set; }
    }

    public class LogicOpFilterMapper : LogicOp
    {
        public string customValMapvalues { get; set; }
        public string customValMode { get; set; }
    }

    public class LogicOpFilterSplitter : LogicOp
    {
        public string customValSplitvalue { get; set; }
        public string customValSplitindex { get; set; }
        public string customValRegex { get; set; }
        public bool customRegexReplace { get; set; }
    }

    public class LogicOpFilterXPath2Value : LogicOp
    {
        public string customValXPath { get; set; }
        public string customValRegex { get; set; }
        public bool customRegexReplace { get; set; }
    }

    public class LogicOpTriggerAlexa : LogicOp
    {
        /// <summary>
        /// Empty-string defaults keep these three values non-null when they are never set.
        /// </summary>
        public string applianceId { get; set; } = "";
        public string customAlexaFriendlyName { get; set; } = "";
        public string customAlexaFriendlyDescription { get; set; } = "";
    }

    public class LogicOpTriggerAlexaInfo : LogicOp
    {
        public string customPickerAlexaIntent { get; set; } = "";
    }

    public class LogicOpTriggerCommand : LogicOp
    {
        public long customPickerCmd { get; set; }

        public string customPickerOp { get; set; }
        public string customPickerValA { get; set; }
        public string customPickerValB { get; set; }
        public bool customPickerUseOutputValue { get; set; }
        public string customNtype { get; set; }
        public string customNcmd { get; set; }
        public WidgetValueTypes customNvt { get; set; }
        public string customNvtd { get; set; }

        /// <summary>
        /// Same precedence as the other GetPickerVal methods: B, then A, then "".
        /// </summary>
        public string GetPickerVal()
        {
            if (!string.IsNullOrWhiteSpace(this.customPickerValB))
            {
                return this.customPickerValB;
            }

            if (!string.IsNullOrWhiteSpace(this.customPickerValA))
            {
                return this.customPickerValA;
            }

            return "";
        }
    }

    public static class LogicExtension
    {
        /// <summary>
        /// Compares sx with sy using the operator string logic, read according to vtype; e.g.
        /// Operator("&gt;&gt;", "5", "3", Decimal) is true. An operator not listed for that type
        /// throws Exception("invalid logic"). For TrueOrFalse and Decimal, a null sx or sy throws,
        /// because ToLower or Replace is called on it.
        /// </summary>
        public static bool Operator(this string logic, string sx, string sy, WidgetValueTypes vtype)
        {
            // Each side is true only for "1" or any casing of "true"; anything else, such as "yes"
            // or "0", is false. Only == and != are accepted.
            if (vtype == WidgetValueTypes.TrueOrFalse)
            {
                bool x = sx.ToLower() == "true" || sx == "1";
                bool y = sy.ToLower() == "true" || sy == "1";
                switch (logic)
                {
                    case "==":
                        return x == y;

                    case "!=":
                        return x != y;

                    default:
                        throw new Exception("invalid logic");
                }
            }
            else if (vtype == WidgetValueTypes.Decimal)
            {
                // Commas become dots and parsing uses the invariant culture; unparsable text
                // becomes 0, so "abc" == "0" is true. ">>" means greater than and "<<" means less
                // than.
                decimal.TryParse(sx.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal x);
                decimal.TryParse(sy.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal y);
                switch (logic)
                {
                    case "==":
                        return x == y;

                    case "!=":
                        return x != y;

                    case "<=":
                        return x <= y;

                    case ">=":
                        return x >= y;

                    case ">>":
                        return x > y;

                    case "<<":
                        return x < y;

                    default:
                        throw new Exception("invalid logic");
                }
            }
            else if (vtype == WidgetValueTypes.StringText)
            {
                // Text uses exact, case-sensitive equality, so "On" != "on" is true.
                string x = sx;
                string y = sy;
                switch (logic)
                {
                    case "==":
                        return x == y;

                    case "!=":
                        return x != y;

                    default:
                        throw new Exception("invalid logic");
                }
            }
            else
            {
                // Every other vtype compares as int. Text that is not a whole number gives 0:
                // "2.5" yields 0, while "2.0" yields 2.
                int.TryParse(sx, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out int x);
                int.TryParse(sy, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out int y);
                switch (logic)
                {
                    case "==":
                        return x == y;

                    case "!=":
                        return x != y;

                    case "<=":
                        return x <= y;

                    case ">=":
                        return x >= y;

                    case ">>":
                        return x > y;

                    case "<<":
                        return x < y;

                    default:
                        throw new Exception("invalid logic");
                }
            }
        }
    }

    public class LogicOpTriggerGeoFence : LogicOp
    {
        public string customGeoUser { get; set; }
    }

    public class LogicOpTriggerPointInTime : LogicOp
    {
        private string _customTimes;

        /// <summary>
        /// The setter stores the text and then calls ToTimeTS at once, so customTimesTS is filled
        /// whenever customTimes is assigned. Assigning null throws there, because Split is called
        /// on the stored value.
        /// </summary>
        public string customTimes
        {
            get
            {
                return _customTimes;
            }
            set
            {
                _customTimes = value;
                ToTimeTS();
            }
        }

        public List<TimeSpan> customTimesTS { get; set; }
        /// <summary>
        /// Unlike customTimesTS, these three lists have no initializer and stay null until
        /// assigned.
        /// </summary>
        public List<int> customMonths { get; set; }
        public List<int> customWeekdays { get; set; }
        public List<int> customDays { get; set; }

        /// <summary>
        /// customTimesTS is created here, before any property setter runs, so the customTimes
        /// setter has a list to add to.
        /// </summary>
        public LogicOpTriggerPointInTime()
        {
            customTimesTS = new List<TimeSpan>();
        }

        /// <summary>
        /// Splits _customTimes on commas and semicolons, drops empty pieces and appends each piece
        /// that TimeSpan.TryParse accepts, skipping the rest; "06:30;;22:00,x" adds 06:30 and
        /// 22:00. The list is not cleared first, so each call, and each assignment to customTimes,
        /// appends again.
        /// </summary>
        public void ToTimeTS()
        {
            string[] csplit = _customTimes.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in csplit)
            {
                if (TimeSpan.TryParse(item, out TimeSpan ts))
                {
                    customTimesTS.Add(ts);
                }
            }
        }
    }


    public class LogicOpTriggerTimeInterval : LogicOp
    {
        /// <summary>
        /// Defaults: the start is a zero TimeSpan and customInterval is 60.
        /// </summary>
        public TimeSpan customStarttime { get; set; } = new TimeSpan(0);
        public int customInterval { get; set; } = 60;
    }

    public class LogicOpTriggerWebAPI : LogicOp
    {
        public string customWebapiID { get; set; } = "";
    }
}
