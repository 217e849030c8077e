using System;

namespace TalsaRa
{
    /// <summary>
    /// Action commands: what an <see cref="ActionRecord"/> did (the first one) and to what (the rest).
    /// </summary>
    [Serializable]
    public enum ActionCommand
    {
        Add,
        Remove,
        Replace,
        Clear,
        Change,
        Open,
        Close,
        AllowClose,
        Activate,
        Document,
        Page,
        Object,
        Index,
        Location,
        LocationSize,
        Size,
        Scale,
        Rotation,
        Color,
        Fill,
        Font,
        DashStyle,
        PenWidth,
        String
    }
}
