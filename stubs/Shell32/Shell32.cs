// Stand-in for Shell32, the interop assembly of the Windows shell's COM library (shell32.dll,
// "Microsoft Shell Controls And Automation"). It holds only the members ToolkitLib calls
// (Toolkit.EnableNetwork, FileToolkit.RecoverRecyclerBinEntry/Undelete). The shell namespace
// (control panel, recycle bin) exists on Windows only, so opening a folder throws
// PlatformNotSupportedException.
using System;
using System.Collections;

namespace Shell32
{
    public enum ShellSpecialFolderConstants
    {
        ssfCONTROLS = 3
    }

    public class Shell
    {
        public virtual Folder NameSpace(object vDir)
        {
            throw new PlatformNotSupportedException("The Windows shell namespace " + vDir + " is not available on this platform.");
        }
    }

    public class ShellClass : Shell
    {
    }

    public interface Folder
    {
        FolderItems Items();
        string GetDetailsOf(object vItem, int iColumn);
    }

    public interface FolderItems : IEnumerable
    {
        int Count { get; }
        FolderItem Item(object index);
    }

    public interface FolderItem
    {
        string Name { get; }
        string Path { get; }
        int Size { get; }
        object GetFolder { get; }
        FolderItemVerbs Verbs();
    }

    public interface FolderItem2 : FolderItem
    {
    }

    public interface FolderItemVerbs : IEnumerable
    {
        FolderItemVerb Item(object index);
    }

    public interface FolderItemVerb
    {
        string Name { get; }
        void DoIt();
    }
}
