using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ToolkitLib
{
    public static class ShortCut
    {
        const UInt32 STGM_READ = 0;
        const int MAX_PATH = 260;

        public static void Create(string pathToFile, string pathToLink, string pathToIcon, string arguments, string description)
        {
            IShellLinkW link = (IShellLinkW)new ShellLink();
            Marshal.ThrowExceptionForHR(link.SetDescription(description));
            Marshal.ThrowExceptionForHR(link.SetPath(pathToFile));
            Marshal.ThrowExceptionForHR(link.SetIconLocation(pathToIcon, 1));
            Marshal.ThrowExceptionForHR(link.SetArguments(arguments));
            IPersistFile file = (IPersistFile)link;
            file.Save(pathToLink, false);

        }

        public static string ResolveShortcut(string filename)
        {
            ShellLink link = new ShellLink();
            ((IPersistFile)link).Load(filename, STGM_READ);
            // GetPath only returns the first file, even if it's a multi-target shortcut.
            var sb = new StringBuilder(MAX_PATH);
           
            WIN32_FIND_DATAW data = new WIN32_FIND_DATAW();
            ((IShellLinkW)link).GetPath(sb, sb.Capacity, out data, SLGP_FLAGS.SLGP_SHORTPATH);
            return sb.ToString();
        }
    }
}
