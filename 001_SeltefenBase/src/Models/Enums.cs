namespace Seltefen.Base.Models
{
    /// <summary>
    /// Value type a command template expects. Views compare the member names ("TrueOrFalse"), so
    /// the names are part of the stored logic data.
    /// </summary>
    public enum WidgetValueTypes
    {
        TrueOrFalse = 0,
        Decimal = 1,
        IntegerValue = 2,
        StringText = 3,
        Range0to100 = 4,
        Range0to255 = 5,
        RangeM128to127 = 6,
        RangeM7to7 = 7,
        Long = 8,
        UInt32 = 9,
        UInt16 = 10
    }

    /// <summary>
    /// How the widget editor asks for one template config value.
    /// </summary>
    public enum WidgetTemplateConfigTypes
    {
        StringSingleLine = 0,
        StringMultiLine = 1,
        CheckBox = 2,
        IconSelection = 3,
        OptionsSingle = 4,
        ProtocolChartSelector = 5,
        ProtocolLogSelector = 6
    }

    /// <summary>
    /// Role IDs with a fixed meaning; roles 1 to 3 are seeded at start.
    /// </summary>
    public enum AuthRoleEnum
    {
        Guest = 3,
        Kiosk = 4
    }

    /// <summary>
    /// Article types of cloud licences: 0 is the cloud licence (config 30), 1 premium (config 31).
    /// </summary>
    public enum CloudArticleType
    {
        PREMIUM1 = 1
    }

    /// <summary>
    /// OR'ed together they give 7, the CommandTemplate.LogicModes value that offers a template to
    /// every logic operator (trigger, filter and command).
    /// </summary>
    public static class LogicModes
    {
        public const int MQTT_Command = 1;
        public const int MQTT_State = 2;
        public const int Internal = 4;
    }

    public enum LogicModesEnum
    {
        ManualAndCommandAndLogic = LogicModes.MQTT_Command | LogicModes.MQTT_State | LogicModes.Internal
    }

    /// <summary>
    /// Type and keys of the SMTP settings seeded at start (configs 20 to 25).
    /// </summary>
    public static class ConfigurationGroupTypeString
    {
        public const string CoreSmtp = "CoreSmtp";
    }

    public static class ConfigurationKeyString
    {
        public const string KeyEmailSmtpFromEmail = "KeyEmailSmtpFromEmail";
        public const string KeyEmailSmtpUrl = "KeyEmailSmtpUrl";
        public const string KeyEmailSmtpUser = "KeyEmailSmtpUser";
        public const string KeyEmailSmtpPass = "KeyEmailSmtpPass";
        public const string KeyEmailSmtpPort = "KeyEmailSmtpPort";
        public const string KeyEmailSmtpUseSSL = "KeyEmailSmtpUseSSL";
    }
}

namespace Seltefen.Base.Models.DB
{
    public enum AuthUserStatus
    {
        Active = 0,
        Disabled = 1
    }
}

namespace Seltefen.Base.Models.Widgets
{
    /// <summary>
    /// Template IDs that the Simple component renders.
    /// </summary>
    public enum WidgetTypes
    {
        Text1 = 1,
        Spacer = 2,
        TextWert3 = 3,
        Link5 = 5
    }

    /// <summary>
    /// Config 7 of template 3: "Wert|Text" lines that map a value to its label.
    /// </summary>
    public enum WidgetConfigIDs
    {
        OptionsMapper = 7
    }
}
