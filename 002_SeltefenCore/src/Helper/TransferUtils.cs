using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Seltefen.Core.Helper
{
    /// <summary>
    /// Reads one cloud frame: a Transfer envelope whose Classname names a Transfer class of
    /// Seltefen.Base.Models.Transfer, which its Data is turned into.
    /// </summary>
    public class TransferUtils
    {
        private object lastDataObject;

        /// <summary>
        /// Returns the envelope, or null when the frame is no JSON envelope or names no known
        /// Transfer class.
        /// </summary>
        public Transfer<JToken> AnalyseString(string data, ILogger logger)
        {
            try
            {
                var envelope = JsonConvert.DeserializeObject<Transfer<JToken>>(data);
                var type = envelope?.Classname != null && envelope.Classname.StartsWith("Transfer")
                    ? typeof(TransferAuth).Assembly.GetType(typeof(TransferAuth).Namespace + "." + envelope.Classname)
                    : null;
                if (type == null)
                {
                    logger?.LogWarning("Unknown transfer frame ignored: " + envelope?.Classname);
                    return null;
                }
                lastDataObject = envelope.Data?.ToObject(type) ?? Activator.CreateInstance(type);
                return envelope;
            }
            catch (Exception ex)
            {
                logger?.LogError("Transfer frame not readable: " + ex.Message);
                return null;
            }
        }

        public object GetLastDataObject()
        {
            return lastDataObject;
        }
    }
}
