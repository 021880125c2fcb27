using System.Runtime.InteropServices;

namespace MSI_AdminTool
{
    /// <summary>
    /// Writes keys of an ini file through kernel32, as the view model writes ReadAndWriteSetup.ini.
    /// </summary>
    public class IniFile
    {
        private string Path;

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        public IniFile(string iniPath)
        {
            Path = iniPath;
        }

        public void Write(string key, string value, string section)
        {
            WritePrivateProfileString(section, key, value, Path);
        }

        // A null key and value remove the whole section.
        public void DeleteSection(string section)
        {
            WritePrivateProfileString(section, null, null, Path);
        }
    }
}
