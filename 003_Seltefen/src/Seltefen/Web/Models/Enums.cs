namespace Seltefen.Web.Models
{
    public static class Enums
    {
        /// <summary>
        /// IDs of the core settings seeded in SeltefenService.Initialize.
        /// </summary>
        public static class Config
        {
            public const int LIC_CLOUD_DISABLED = 10;
            public const int LIC_ID = 11;
            public const int SERVER_PUBLICIP = 26;
            public const int LIC_CUSTOMER_ID = 29;
            public const int LIC_LAST_CHECK_STATE = 32;
        }
    }

    /// <summary>
    /// Setting IDs the wizard writes.
    /// </summary>
    public static class ConfigVars
    {
        public const int CloudFeaturesActive = 10;
        public const int SendUsageStats = 13;
    }
}
