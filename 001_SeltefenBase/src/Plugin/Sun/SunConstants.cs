/*
 * Fixed string keys for the Sun plugin: its type name "Plugin.Sun", command names for sun
 * altitude, azimuth, rise, set and moon phase, and config keys for Lat, Lon and the timezone.
 */
namespace Seltefen.Base.Plugin.Sun
{
    public class SunConstants
    {
        public const string PluginTypeName = "Plugin.Sun";

        public const string CoreCmdSunAltitude = "CoreCmdSunAltitude";
        public const string CoreCmdSunAzimut = "CoreCmdSunAzimut";
        public const string CoreCmdSunRise = "CoreCmdSunRise";
        public const string CoreCmdSunSet = "CoreCmdSunSet";
        public const string CoreCmdMoonPhase = "CoreCmdMoonPhase";

        public const string ConfigKeyLat = "ConfigKeyLat";
        public const string ConfigKeyLon = "ConfigKeyLon";
        public const string ConfigKeyTimezone = "ConfigKeyTimezone";


    }
}
