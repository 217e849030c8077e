/*
 * Declares two plain enums, tool modes and location styles; with no explicit values, members
 * number from 0 in declaration order, so reordering them changes their values.
 */
namespace TalsaRa
{
    #region Enumerators

    #region Enum : ToolMode

    /// <summary>
    /// Tool modes.
    /// </summary>
    public enum ToolMode
    {
        Hand,
        Pointer,
        Pen,
        Highlighter,
        Eraser,
        Region,
        Text,
        Line,
        Lines,
        Curve,
        Bezier,
        Rectangle,
        Ellipse,
        Picture,
        ZoomIn,
        ZoomOut,
        /// <summary>
        /// None comes last, so it holds 16.
        /// </summary>
        None
    }

    #endregion

    #region Enum : LocationStyle

    /// <summary>
    /// Location styles.
    /// </summary>    
    public enum LocationStyle
    {
        Left,
        Right,
        Bottom,
        Top,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    #endregion

    #endregion
}
