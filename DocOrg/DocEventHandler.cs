/*
 * Declares the callback signature used for document events carrying DocEventArgs.
 */
namespace DocOrg
{
    /// <summary>
    /// Handlers receive the raising object as sender.
    /// </summary>
    public delegate void DocEventHandler(object sender, DocEventArgs e);
}
