/*
 * Builds option metadata fluently: each AddOption or AddHelpText call adds to dynamic
 * ExpandoObject dictionaries. ToJsonData serializes only the sections that have been added.
 * ToConfigValue writes the options from a separate list in insertion order.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text;

namespace Seltefen.Core.Helper
{
    public class MetaOptionsCreator
    {
        private dynamic data;
        /// <summary>
        /// Mirrors data.Options in the order calls were made and feeds ToConfigValue.
        /// </summary>
        private List<Tuple<string, string>> options = new();

        public MetaOptionsCreator()
        {
            data = new ExpandoObject();
        }
        public MetaOptionsCreator AddOption(string key, string value)
        {
            // Keys must be unique, because a repeated key makes the dictionary Add throw, before
            // the list takes it.
            if (!IsPropertyExist(data, "Options"))
            {
                data.Options = new Dictionary<string, string>();
            }

            ((Dictionary<string, string>)data.Options).Add(key, value);
            // This runs only after the dictionary Add has succeeded, so the list and the
            // dictionary stay in step.
            options.Add(new Tuple<string,string>(key,value));

            return this;
        }

        public string ToJsonData()
        {
            return JsonConvert.SerializeObject(data);
        }

        public string ToConfigValue()
        {
            StringBuilder builder = new StringBuilder();

            foreach(Tuple <string,string>item in options)
            {
                // Gives one key|value line per option, so AddOption("a","1") adds "a|1" and a
                // newline.
                builder.AppendLine(item.Item1 + "|" + item.Item2);
            }

            return builder.ToString();
        }

        public MetaOptionsCreator AddHelpText(string text, string lang = "de")
        {
            if (!IsPropertyExist(data, "Helptext"))
            {
                data.Helptext = new Dictionary<string, string>();
            }

            ((Dictionary<string, string>)data.Helptext).Add(lang, text);

            return this;
        }

        private bool IsPropExists(string name)
        {
            return data.GetProperty(name) != null;
        }

        public static bool IsPropertyExist(dynamic settings, string name)
        {
            // An ExpandoObject keeps its members as dictionary keys. Any other object is checked
            // by reflection on its runtime type.
            if (settings is ExpandoObject)
                return ((IDictionary<string, object>)settings).ContainsKey(name);

            return settings.GetType().GetProperty(name) != null;
        }
    }
}
