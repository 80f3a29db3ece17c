/*
 * Contract that collects usage data and exceptions, then sends and resets them.
 */
namespace Seltefen.Base.Interfaces
{
    public interface IDiagnoseAndUsageService
    {
        DiagnoseAndUsageData DUData { get; set; }
        void Init();
        void AddException(Exception ex);
        Task SendAndResetData();
    }
}
