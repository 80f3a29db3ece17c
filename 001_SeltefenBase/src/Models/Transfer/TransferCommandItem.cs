/*
 * Wraps a single CommandItem, cmd, for transfer.
 */
using Seltefen.Base.Models.API;

namespace Seltefen.Base.Models.Transfer
{
    public class TransferCommandItem
    {
        public CommandItem cmd { get; set; }
    }
}
