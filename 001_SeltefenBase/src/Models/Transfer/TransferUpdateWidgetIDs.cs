/*
 * A list of widget id strings that starts empty.
 */
using System.Collections.Generic;

namespace Seltefen.Base.Models.Transfer
{
    public class TransferUpdateWidgetIDs
    {
        public List<string> IDs = new List<string>();
    }
}
