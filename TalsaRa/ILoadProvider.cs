using DocOrg;

namespace TalsaRa
{
    /// <summary>
    /// Loads documents from a source.
    /// </summary>
    public interface ILoadProvider
    {
        Document[] Load();
    }
}
