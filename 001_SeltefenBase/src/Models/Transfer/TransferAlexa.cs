/*
 * Messages for Alexa requests: a command with state, function name and appliance id, a discovery
 * result holding appliances, an empty discovery request, an intent request, and the text to say
 * back.
 */
using System.Collections.Generic;

namespace Seltefen.Base.Models.Transfer
{
    public class TransferAlexaCommand
    {
        public string state { get; set; }
        public string funcname { get; set; }
        public string applianceId { get; set; }
    }

    public class TransferAlexaDiscoverComplete
    {
        public List<object> Appliances = new List<object>();
    }

    public class TransferAlexaDiscoverGet
    {
    }

    public class TransferAlexaInfoRequest
    {
        public string IntentName { get; set; }
        public string FirstSlotName { get; set; }
        public string FirstSlotId { get; set; }
        /// <summary>
        /// Joins IntentName and FirstSlotId with no separator, e.g. "Temp" and "3" give "Temp3"; a
        /// null part adds nothing.
        /// </summary>
        public string GetKey()
        {
            return this.IntentName + this.FirstSlotId;
        }
    }

    public class TransferAlexaInfoResult
    {
        public string SayText { get; set; }
    }
}
