namespace TalsaRa
{
    /// <summary>
    /// States on which the enabled state of a command depends (see Controller.UpdateForm).
    /// </summary>
    public enum EventType
    {
        HasDocument,
        HasSomeDocs,
        HasDocSlide,
        HasDocSlides,
        ChangedDoc,
        IsPointerTool,
        IsFirstSlide,
        IsLastSlide,
        IsFirstPageChange,
        IsLastPageChange,
        IsOwner
    }
}
