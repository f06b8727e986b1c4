/*
 * Holds the application's static identity: a display name, a short name, a build date and a
 * version string whose public form depends on the selected regional build type.
 */
namespace GarroRa
{
    public class myAppVersionInfo
    {
        public static string AppVersionString
        {
            get
            {
                // The suffix is chosen from AppVersionType on each read, so changing that field at
                // run time changes the reported version; any other type value returns the bare
                // string, e.g. "2.1.240402".
                if (AppVersionType == eVersionType.VER_SHENYANG)
                    return _appVersionString + "(SY)";
                else if (AppVersionType == eVersionType.VER_SINGAPORE)
                    return _appVersionString + "(Singapore)";
                else if (AppVersionType == eVersionType.VER_INDONESIA)
                    return _appVersionString + "(Indonesia)";
                else
                    return _appVersionString;
            }
        }

        public enum eVersionType
        {
            VER_NORMAL,
            VER_SHENYANG,
            VER_SINGAPORE,
            VER_INDONESIA
        }
        /// <summary>
        /// Defaults to the normal build, so AppVersionString returns the version without a suffix
        /// unless this field is reassigned.
        /// </summary>
        public static eVersionType AppVersionType = eVersionType.VER_NORMAL;
        public static string AppVersionDate = "20240402";
        private static string _appVersionString = "2.1.240402";
        public static string AppName = "RSM超声孔径分析软件";
        public static string AppShortName = "IXREMEX-HGT(B)";

    }
}
