/*
 * Names the Office applications; InfoPathDoc passes one to OfficeInfo.IsInstalled to check whether
 * InfoPath is installed.
 */
#region Using directives
using Microsoft.Office.Core;
using Microsoft.Win32;
using ToolkitLib;
#endregion

namespace OfficeOrg
{
    public enum OfficeComponent
    {
        Word,
        Excel,
        PowerPoint,
        Visio,
        OneNote,
        Publisher,
        InfoPath,
        Outlook,
        Access,
        Groove,
    }
}
