using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

using DrawLib;
using MathLib;
using DocOrg;

namespace TalsaRa
{
    /// <summary>
    /// Represents a tool for drawing
    /// </summary>
    public abstract class DrawTool:IDisposable
    {
        #region Fields
        /// <summary>
        /// Mode in which the object is being resized
        /// </summary>
        protected bool isResize = false;

        /// <summary>
        /// The state of mouse buttons
        /// </summary>
        protected bool isMouseDown = false;

        /// <summary>
        /// Control which is bound to the object
        /// </summary>
        private DrawBox control = null;
        #endregion

        #region Properties
        /// <summary>
        /// Control which is bound to the object
        /// </summary>
        public DrawBox Control
        {
            get { return control; }
            set
            {
                if (control != null)
                    Dispose();

                control = value;

                if (value != null)
                    InitEvents();
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawTool"/> class
        /// </summary>
        public DrawTool() { }
        #endregion

        #region Events
        /// <summary>
        /// Called when the mouse wheel is used in the bound control
        /// </summary>
        /// <param name="sender">Object which raised the event</param>
        /// <param name="e">Event parameters</param>
        protected virtual void OnMouseWheel(object sender, MouseEventArgs e)
        { }

        /// <summary>
        /// Called when the mouse button is pressed in the bound control
        /// </summary>
        /// <param name="sender">Object which raised the event</param>
        /// <param name="e">Event parameters</param>
        protected virtual void OnMouseDown(object sender, MouseEventArgs e)
        { }

        /// <summary>
        /// Called when the mouse button is released in the bound control
        /// </summary>
        /// <param name="sender">Object which raised the event</param>
        /// <param name="e">Event parameters</param>
        protected virtual void OnMouseUp(object sender, MouseEventArgs e)
        { }

        /// <summary>
        /// Called when the mouse is moved in the bound control
        /// </summary>
        /// <param name="sender">Object which raised the event</param>
        /// <param name="e">Event parameters</param>
        protected virtual void OnMouseMove(object sender, MouseEventArgs e)
        { }

        /// <summary>
        /// Called when a key is pressed in the bound control
        /// </summary>
        /// <param name="sender">Object which raised the event</param>
        /// <param name="e">Event parameters</param>
        protected virtual void OnKeyDown(object sender, KeyEventArgs e)
        { }

        /// <summary>
        /// Called when a key is pressed in the bound control
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">A PreviewKeyDownEventArgs that contains the event data</param>
        protected virtual void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        { }

        /// <summary>
        /// Called when a mouse button is double clicked
        /// </summary>
        /// <param name="sender">Object which raised the event</param>
        /// <param name="e">Event parameters</param>
        protected virtual void OnMouseDoubleClick(object sender, MouseEventArgs e)
        { }

        /// <summary>
        /// Initializes the events of the bound control
        /// </summary>
        private void InitEvents()
        {
            Control.MouseDown += OnMouseDown;
            Control.MouseUp += OnMouseUp;
            Control.MouseMove += OnMouseMove;
            Control.MouseWheel += OnMouseWheel;

            Control.KeyDown += OnKeyDown;
            Control.PreviewKeyDown += OnPreviewKeyDown;
            
            Control.MouseDoubleClick += OnMouseDoubleClick;
        }
        #endregion

        #region Methods
        #region Utils
        /// <summary>
        /// Clears all resources which were used by this object
        /// </summary>
        public virtual void Dispose()
        {
            if (Control != null)
            {
                Control.MouseDown -= OnMouseDown;
                Control.MouseUp -= OnMouseUp;
                Control.MouseMove -= OnMouseMove;
                Control.MouseWheel -= OnMouseWheel;

                Control.KeyDown -= OnKeyDown;
                Control.PreviewKeyDown -= OnPreviewKeyDown;
                Control.MouseDoubleClick -= OnMouseDoubleClick;
            }
        }
        #endregion

        #region Misc
        /// <summary>
        /// Tests whether the object can handle events
        /// </summary>
        /// <returns>True if the object can handle events, False otherwise</returns>
        protected bool Test()
        {
            if (Control == null)
                return false;

            Controller controller = Controller.GetController();
            if (controller.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && !controller.Options.SlideOptions.IsSlideShowEdit)
                return false;

            if (Control.Page == null) return false;
            return true;
        }

        /// <summary>
        /// Tests whether the object can handle events
        /// </summary>
        /// <param name="point">The point at which the event has occurred</param>
        /// <returns>True if the object can handle events, False otherwise</returns>
        public bool Test(Point point)
        {
            return Test() && Control.Page.Contains(point);
        }

        /// <summary>
        /// Converts a visible coordinate to an undermost one
        /// </summary>
        /// <param name="point">A visible coordinate</param>
        /// <returns>Coordinates on the page</returns>
        protected Point ToScrollPoint(Point point)
        {
            Point offset = Control.AutoScrollPosition;
            return new Point(Math.Abs(offset.X) + point.X, Math.Abs(Control.AutoScrollPosition.Y) + point.Y);
        }
        #endregion

        #region Transformations
        /// <summary>
        /// Transforms a point accodring to a specified transformation matrix
        /// </summary>
        /// <param name="original">Point to transform</param>
        /// <param name="origin">Center of rotation</param>
        /// <param name="rotation">Angle of rotation</param>
        /// <returns>A new PointF object</returns>
        private static Point GetTransformedPoint(PointF original, PointF origin, float rotation)
        {
            PointF[] pts = new PointF[1];
            using (Matrix transform = new Matrix())
            {
                transform.RotateAt(-rotation, origin);
                pts[0] = original;
                transform.TransformPoints(pts);
            }
            return new Point((int)pts[0].X, (int)pts[0].Y);
        }

        /// <summary>
        /// Converts a coordinate on the page to the visible one
        /// </summary>
        /// <param name="point">Coordinates on the page</param>
        /// <returns>A visible coordinate</returns>
        public Point ToDrawPoint(Point point)
        {
            if (Control != null) return ToDrawPoint(point, Control.Page);
            return Point.Empty;
        }

        public static Point ToDrawPoint(Point point, DrawPage page)
        {
            if (page != null)
            {
                point = GetTransformedPoint(
                    point,
                    new PointF(
                        (page.RotationCenter.X - page.Location.X) * page.ViewScaleX + page.Location.X,
                        (page.RotationCenter.Y - page.Location.Y) * page.ViewScaleY + page.Location.Y),
                    page.Rotation);

                point = new Point(
                    (int)((point.X - page.Location.X) / page.ViewScaleX),
                    (int)((point.Y - page.Location.Y) / page.ViewScaleY));

                return point;
            }
            return Point.Empty;
        }
        #endregion

        #region Cursors
        /// <summary>
        /// Sets a cursor depending on the tool mode
        /// </summary>
        /// <param name="point">The cursor is allowed to change only if the mouse is in this point</param>
        protected void SetCursor(Point point)
        {
            Controller controller = Controller.GetController();

            if ((controller.Options.GUIOptions.ToolMode != ToolMode.None || !isMouseDown) && !Test(point))
            {
                Control.Cursor = Cursors.Default;
                return;
            }

            switch (controller.Options.GUIOptions.ToolMode)
            {
                case ToolMode.Pointer:
                    if (!isResize)
                    {
                        if (isMouseDown && (Control.Page.SelectedObjects.Count )>0)
                            Control.Cursor = Cursors.SizeAll;
                        else
                            Control.Cursor = Cursors.Arrow;
                    }
                    break;

                case ToolMode.Pen:
                    Control.Cursor = Toolkit.GetCursorResource(ProgramInfo.AssemblyName + ".Resources.Pen.cur");
                    break;

                case ToolMode.Highlighter:
                    Control.Cursor = Toolkit.GetCursorResource(ProgramInfo.AssemblyName + ".Resources.Highlighter.cur");
                    break;

                case ToolMode.Eraser:
                    Control.Cursor = Toolkit.GetCursorResource(ProgramInfo.AssemblyName + ".Resources.Eraser.cur");
                    break;

                case ToolMode.Region:
                    Control.Cursor = Toolkit.GetCursorResource(ProgramInfo.AssemblyName + ".Resources.SelectRegion.cur");
                    break;

                case ToolMode.Text:
                    Control.Cursor = Toolkit.GetCursorResource(ProgramInfo.AssemblyName + ".Resources.Line.cur");
                    break;

                case ToolMode.Line:
                case ToolMode.Lines:
                case ToolMode.Curve:
                case ToolMode.Bezier:
                case ToolMode.Rectangle:
                case ToolMode.Ellipse:
                case ToolMode.Picture:
                    Control.Cursor = Toolkit.GetCursorResource(ProgramInfo.AssemblyName + ".Resources.Line.cur");
                    break;

                case ToolMode.ZoomIn:
                    Control.Cursor = Toolkit.GetCursorResource(ProgramInfo.AssemblyName + ".Resources.ZoomIn.cur");
                    break;

                case ToolMode.ZoomOut:
                    Control.Cursor = Toolkit.GetCursorResource(ProgramInfo.AssemblyName + ".Resources.ZoomOut.cur");
                    break;

                default:
                    if (!isResize)
                    {

                        if (isMouseDown)
                            Control.Cursor = Cursors.SizeAll;
                        else
                            Control.Cursor = Toolkit.GetCursorResource(ProgramInfo.AssemblyName + ".Resources.Hand.cur");
                    }
                    break;
            }
        }
        #endregion
        #endregion
    }
}
