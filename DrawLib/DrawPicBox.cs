/*
 * A thumbnail of a page: a DrawBox that fits the whole page into itself (ThumbnailPanel).
 */
namespace DrawLib
{
    public class DrawPicBox : DrawBox
    {
        public DrawPicBox()
        {
            SizeMode = DrawSizeMode.Zoom;
            TabStop = false;
        }
    }
}
