namespace DocOrg
{
    /// <summary>
    /// An interface to a converter of a different document type that contains shortcut methods.
    /// </summary>
    public interface IDocConverter
    {
        Document Convert<T1>(Document doc, params object[] parameters) where T1 : Document;
    }
}
