/*
 * Wraps one Widget, TWidget, for transfer.
 */
using Seltefen.Base.Models.DB;

namespace Seltefen.Base.Models.Transfer
{
    public class TransferCompleteWidget
    {
        public Widget TWidget { get; set; }
    }
}
