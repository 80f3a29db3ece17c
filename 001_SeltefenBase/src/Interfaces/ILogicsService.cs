/*
 * Contract of the logic engine: it loads the logic entries into memory, saves and deletes them,
 * and reacts to command, operator, geofence, Alexa and web API events. The web API call returns
 * text to its caller.
 */
using Seltefen.Base.Models.API;
using Seltefen.Base.Models.DB;

namespace Seltefen.Base.Interfaces
{
    public interface ILogicsService
    {
        void Init();
        void OnEventCommand(CommandItem cmd);
        void LoadAll2Memory();
        void DeleteLogic(int LogicID);
        /// <summary>
        /// With onlyEnabled set, the list is limited to enabled logics.
        /// </summary>
        List<LogicEntry> GetAll(bool onlyEnabled = false);
        void SaveLogic(LogicEntry le);
        void OnLogicAndOperatorEvent(int LogicID, string OperatorKey, int OutputLink);
        void OnGeoFenceChanged(int AuthUserID, int FenceState);
        List<string> GetAllActiveLinksOfOp(LogicOp lo);
        List<LogicOpTriggerAlexa> GetAlexaAppliances();
        void OnAlexaCommand(TransferAlexaCommand cmd);
        Task<string> GetAlexaInfoResult(TransferAlexaInfoRequest req);
        string OnWebApiEvent(string ID, string Value);
    }
}
