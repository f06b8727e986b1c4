/*
 * Reports whether Word is installed by scanning the Office versions under
 * HKLM\SOFTWARE\Microsoft\Office for a Word\InstallRoot key.
 */
using System.Globalization;
using Microsoft.Win32;

namespace GarroRa
{
    public class LocalMachineOfficeInfo
    {
        public static bool IsInstallOffice()
        {
            int iMinOfficver = 11;
            RegistryKey rkOffice = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office");
            if (rkOffice == null)
            {
                return false;
            }

            bool isInstallWord = false;
            // Subkeys whose names are not numbers, such as "Common", and versions below 11 are
            // skipped; each remaining version is checked until one has Word.
            foreach (string subkeyName in rkOffice.GetSubKeyNames())
            {
                float fver;
                if (!float.TryParse(subkeyName, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fver))
                {
                    continue;
                }
                if (fver < iMinOfficver)
                {
                    continue;
                }
                // The assignment keeps the latest result, so the loop stops at the first version
                // with Word and the method returns false when none has it.
                if (isInstallWord = IsInstallSpecifyVerWord(rkOffice, subkeyName))
                {
                    break;
                }
            }
            rkOffice.Close();
            return isInstallWord;
        }

        private static bool IsInstallSpecifyVerWord(
            RegistryKey rkOffice,
            string subKeyName)
        {
            // Every key opened here is closed on each return path.
            RegistryKey rkOfficeVersion = rkOffice.OpenSubKey(subKeyName);
            if (rkOfficeVersion == null)
            {
                return false;
            }
            RegistryKey rkWordInstall = rkOfficeVersion.OpenSubKey(@"Word\InstallRoot");
            if (rkWordInstall != null)
            {
                rkWordInstall.Close();
                rkOfficeVersion.Close();
                return true;
            }
            rkOfficeVersion.Close();
            return false;
        }
    }
}
