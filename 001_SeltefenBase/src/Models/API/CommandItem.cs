/*
 * Carries one command over the API: type, command name, a string value, optional extra arguments,
 * sender and a readable title, with the device defaulting to "0".
 */
namespace Seltefen.Base.Models.API
{
    public class CommandItem
    {
        public string Type { get; set; }

        public string Command { get; set; }

        public string Value { get; set; }

        public Dictionary<string, string> ExtraArgs { get; set; }

        public string Sender { get; set; }

        public string ReadableTitle { get; set; }

        public string DeviceID { get; set; } = "0";
    }
}
