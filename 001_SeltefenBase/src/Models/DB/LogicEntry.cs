/*
 * Entity for a stored logic item with a name, an enabled flag and free-form data, plus the command
 * string used to switch it on or off.
 */
namespace Seltefen.Base.Models.DB
{
    using System.ComponentModel.DataAnnotations;

    public class LogicEntry : BaseEntity
    {
        public const string CoreCmdEnabledDisableLogic = "CoreCmdEnabledDisableLogic";

        public string GetCommandString
        {
            get
            {
                // Example: LogicID 7 gives "CoreCmdEnabledDisableLogic7". An ID of 0 or less, such
                // as the default on a new instance, throws.
                if (LogicID <= 0)
                    throw new Exception("LogicID smaller or equal than 0");

                return CoreCmdEnabledDisableLogic + LogicID;
            }
        }

        [Key] public int LogicID { get; set; }

        public string LogicName { get; set; }

        public bool Enabled { get; set; }

        public string Data { get; set; }
    }
}
