namespace DocOrg
{
    /// <summary>
    /// An interface to a component that saves a document to a file.
    /// </summary>
    public interface IDocSaver
    {
        bool Save(Document doc, string path, params object[] parameters);
    }
}
