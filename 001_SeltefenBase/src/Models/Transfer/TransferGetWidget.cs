/*
 * Widget request: an optional id, string arguments and a RoleID.
 */
namespace Seltefen.Base.Models.Transfer
{
    public class TransferGetWidget
    {
        public int? WidgetId;
        public string[] args;
        public int RoleID;
    }
}
