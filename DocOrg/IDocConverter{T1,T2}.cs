namespace DocOrg
{
    /// <summary>
    /// An interface to a converter of a different document type.
    /// </summary>
    /// <typeparam name="T1">A type of the given document.</typeparam>
    /// <typeparam name="T2">A type of the converted document.</typeparam>
    public interface IDocConverter<T1, T2>
        where T1 : Document
        where T2 : Document
    {
        T2 Convert(T1 doc);
    }
}
