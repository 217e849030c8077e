/*
 * Serializable scroll state: a position, a minimum size and a margin size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DocOrg {
    [Serializable]
    public struct ScrollParameters {
        public ScrollParameters(Point position, Size minSize, Size marginSize) {
            this.Position = position;
            this.MinSize = minSize;
            this.MarginSize = marginSize;
        }
        public Point Position;
        public Size MinSize;
        public Size MarginSize;

        /// <summary>
        /// Empty is a mutable static field whose margin is the system scrollbar sizes, not zero.
        /// </summary>
        [NonSerialized]
        public static ScrollParameters Empty = new ScrollParameters(Point.Empty, Size.Empty,
            new Size(SystemInformation.VerticalScrollBarWidth, SystemInformation.HorizontalScrollBarHeight));
    }
}
