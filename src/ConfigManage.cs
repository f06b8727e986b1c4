/*
 * Fixed theme name "Black" and a settable static theme-loaded flag.
 */
namespace GarroRa
{
    public class ConfigManage
    {
        public static string CurrentTheme { get { return "Black"; } }
        
        public static bool IsLoadTheme { get; set; }
        
    }
}
