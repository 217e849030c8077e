namespace TalsaRa
{
    /// <summary>
    /// Display modes of the board.
    /// </summary>
    public enum DisplayMode
    {
        Normal,
        SlideShow
    }
}
