namespace DocOrg
{
    /// <summary>
    /// Specifies the document's states (which are reflected by events in the <see cref="Document" /> class).
    /// </summary>
    [System.Serializable]
    public enum DocState
    {
        /// <summary>
        /// A new document has been created.
        /// </summary>
        New,
        /// <summary>
        /// A document has been restored from a file.
        /// </summary>
        Loaded,
        /// <summary>
        /// A document has been closed.
        /// </summary>
        Closed,
        /// <summary>
        /// A document's state is nonmodified.
        /// </summary>
        None,
        /// <summary>
        /// A document has been modified.
        /// </summary>
        Changed,
        /// <summary>
        /// A document has been created.
        /// </summary>
        Created,
        /// <summary>
        /// A document has been saved.
        /// </summary>
        Saved,
        /// <summary>
        /// A document has been printed.
        /// </summary>
        Printed,
        /// <summary>
        /// A document has been activated.
        /// </summary>
        Activated,
        /// <summary>
        /// A document has been deactivated.
        /// </summary>
        Deactivated,
        /// <summary>
        /// A document's window has been resized.
        /// </summary>
        SizeChanged,
        /// <summary>
        /// A document has redo action.
        /// </summary>
        Redo,
        /// <summary>
        /// A document has undo action.
        /// </summary>
        Undo,
        /// <summary>
        /// A document's name has been changed.
        /// </summary>
        NameChanged,
        /// <summary>
        /// A document's path has been changed.
        /// </summary>
        PathChanged
    }
}
