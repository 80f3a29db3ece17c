/*
 * Page request with an optional PageId and a RoleID.
 */
namespace Seltefen.Base.Models.Transfer
{
    public class TransferGetPage
    {
        public int? PageId;

        public int RoleID;
    }
}
