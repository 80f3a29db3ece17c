/*
 * Contract that builds a whole page or a single widget for a role; the page id may be null.
 */
namespace Seltefen.Base.Interfaces
{
    public interface IFrontendGeneratorService
    {
        TransferCompletePage GetPage(int? id, int RoleID, bool isCloudFromCloud = false, bool? isEditMode = null);
        TransferCompleteWidget GetWidget(int id, int RoleID, bool isCloudFromCloud = false, string[] args = null);
    }
}
