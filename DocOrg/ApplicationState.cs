namespace DocOrg
{
    /// <summary>
    /// Specifies when an event from the <see cref="Document" />'s events are going to be raised.
    /// </summary>
    [System.Serializable]
    public enum ApplicationState
    {
        /// <summary>
        /// A new application instance has started.
        /// </summary>
        New,
        /// <summary>
        /// An application has opened.
        /// </summary>
        Opened,
        /// <summary>
        /// An application has just been closed.
        /// </summary>
        Closed,
        /// <summary>
        /// An application's state is nonmodified.
        /// </summary>
        None,
        /// <summary>
        /// An application has been modified.
        /// </summary>
        Modified,
        /// <summary>
        /// An application has been saved.
        /// </summary>
        Saved,
        /// <summary>
        /// A <see cref="Document" /> has been added to an application.
        /// </summary>
        AddedDoc,
        /// <summary>
        /// A <see cref="Document" /> has been removed from an application.
        /// </summary>
        RemovedDoc,
        /// <summary>
        /// A <see cref="Document" /> has been selected in an application.
        /// </summary>
        SelectedDoc,
        /// <summary>
        /// A <see cref="Document" /> has been moved in an application.
        /// </summary>
        MovedDoc
    }
}
