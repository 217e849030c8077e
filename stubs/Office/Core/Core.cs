// Stand-in for office.dll (Microsoft.Office.Core), the types the Office applications share; only those
// OfficeOrg uses: the three-state flag and the Office Assistant's switch (PowerPoint's slide show).
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateMixed = -2,
        msoTriStateToggle = -3,
    }

    /// <summary>The Office Assistant; there is none here, so On only keeps what it is given.</summary>
    public class Assistant
    {
        public bool On { get; set; }
    }
}
