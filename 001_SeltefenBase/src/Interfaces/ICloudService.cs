/*
 * Contract for the cloud link: re-initialise it, push widget updates and notifications to cloud
 * clients, and report its status.
 */
namespace Seltefen.Base.Interfaces
{
    public interface ICloudService
    {
        void ReInit();
        void UpdateWidgetToCloudClients(List<string> updateWidgetIds);
        string GetStatus();
        string GetStatusFromCloud();
        void SendPushNotificationToCloud(LogicOpCommandPush cmdp);
    }
}
