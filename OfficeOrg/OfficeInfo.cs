/*
 * Finds where an Office program's executable is registered and reads its file version to tell
 * whether the program is installed. GetExecuteName maps the component to an executable file name,
 * GetComponentPath looks that name up under the App Paths registry key, and GetMajorVersion reads
 * the major file version of the file found there. IsInstalled treats any version of zero or above
 * as installed. Registry and version lookup errors are swallowed, so callers get an empty path or
 * -1 rather than an exception.
 */
using System.Text;
using Encoding = System.Text.Encoding;

using Microsoft.Win32;


namespace OfficeOrg
{
    public sealed class OfficeInfo
    {
        /// <summary>
        /// Returns -1 when no path is registered, the file is not at that path, or its version
        /// resource can't be read; otherwise it returns FileMajorPart from the executable's version
        /// info.
        /// </summary>
        public static int GetMajorVersion(OfficeComponent component)
        {
            int majorVersion = -1;

            string componentPath = GetComponentPath(component);
            // File.Exists is false for an empty path, so a component with no App Paths entry ends
            // at -1 without reaching the version read.
            if (System.IO.File.Exists(componentPath))
            {
                try
                {
                    System.Diagnostics.FileVersionInfo vInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(componentPath);
                    majorVersion = vInfo.FileMajorPart;
                }
                catch { }
            }



            return majorVersion;
        }

        /// <summary>
        /// Components not listed here get null, which GetComponentPath then appends to the registry
        /// key name as it stands.
        /// </summary>
        public static string GetExecuteName(OfficeComponent component)
        {
            switch (component)
            {
                case OfficeComponent.Word:
                    return "winword.exe";

               
                case OfficeComponent.Excel:
                    return "excel.exe";
                

                case OfficeComponent.PowerPoint:
                    return "powerpnt.exe";

                
                case OfficeComponent.Outlook:
                    return "outlook.exe";
               

                case OfficeComponent.Access:
                    return "msaccess.exe";
                

                case OfficeComponent.Groove:
                    return "groove.exe";
                

                case OfficeComponent.InfoPath:
                    return "infopath.exe";

               
                case OfficeComponent.OneNote:
                    return "onenote.exe";
                

                case OfficeComponent.Publisher:
                    return "mspub.exe";

                
                case OfficeComponent.Visio:
                    return "visio.exe";
                

                default:
                    return null;
            }
                
        }

        public static string GetComponentPath(OfficeComponent component)
        {
            // Stays empty unless one of the two registry lookups yields a value; an empty result
            // makes GetMajorVersion return -1.
            string path = string.Empty;

            string exeName = GetExecuteName(component);

            string key = @"Software\Microsoft\Windows\CurrentVersion\App Paths";

            RegistryKey regKey = Registry.CurrentUser;
            try
            {
                regKey = Registry.CurrentUser.OpenSubKey(key + @"\" + exeName, false);
                if (regKey != null)
                {
                    // The empty name reads the key's unnamed default value, which App Paths
                    // entries use for the full executable path.
                    path = regKey.GetValue(string.Empty).ToString();
                }
            }
            catch { }

            // The machine-wide entry is read only when the per-user hive gave no path, so a
            // per-user registration takes precedence.
            if (string.IsNullOrEmpty(path))
            {
                try
                {
                    regKey = Registry.LocalMachine.OpenSubKey(key + @"\" + exeName, false);
                    if (regKey != null)
                    {
                        path = regKey.GetValue(string.Empty).ToString();
                    }
                }
                catch { }
            }

            // Only the key last held in regKey is closed here.
            if (regKey != null)
            {
                regKey.Close();
            }

            return path;
        }
      
        public static bool IsInstalled(OfficeComponent component)

        {
            // -1 is the "not found" result of GetMajorVersion, so any readable version, even 0,
            // counts as installed.
            return GetMajorVersion(component) >= 0;
        }
    }
}
