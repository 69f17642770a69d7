/*
 * Holds the plugin's version numbers and required Play Services versions as compile-time
 * constants, which are copied into any assembly that reads them.
 */
namespace GooglePlayGames
{
    public class PluginVersion
    {
        public const string VersionKeyCPP = "00911";
        public const string VersionKeyU5 = "00915";

        public const int VersionInt = 2342;

        public const string VersionString = "0.9.27";

        public const string VersionKey = "00927";

        public const int MinGmsCoreVersionCode = 8115000;

        public const string PlayServicesVersionConstraint = "8.1+";
    }
}
