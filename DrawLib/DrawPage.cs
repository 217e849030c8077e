/*
 * A page of a DrawDoc: a background of Size and BackColor with its shapes in Objects, in page
 * coordinates. On screen the page sits at Location in the scroll coordinates of a DrawBox, scaled
 * by ViewScaleX/ViewScaleY and turned by Rotation about RotationCenter, which keeps the box of the
 * turned page starting at Location (the maths of TalsaRa's DrawTool.ToDrawPoint). Contains,
 * GetVertexes and SetHandlePoint work in those scroll coordinates; the shape queries take page coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace DrawLib
{
    [Serializable]
    public sealed class DrawPage : ISerializable, IDisposable
    {
        SizeF size;
        PointF location;
        float rotation;
        float viewScaleX = 1;
        float viewScaleY = 1;
        Color backColor;
        SmoothingMode smoothingMode;
        InterpolationMode interpolationMode;
        Rectangle selectedRegion;

        public DrawPage(Size size, Color color)
        {
            ID = Guid.NewGuid().ToString();
            Objects = new DrawObjectCollection(this);
            SelectedObjects = new SelectedObjectCollection(this);
            this.size = size;
            backColor = color;
        }

        /// <summary>
        /// A page that just holds the given shapes (e.g. a picture), on a white background.
        /// </summary>
        public DrawPage(DrawObject[] objects)
            : this(System.Drawing.Size.Empty, Color.White)
        {
            Objects.AddRange(objects);
            foreach (DrawObject drawObject in objects)
                size = new SizeF(Math.Max(size.Width, drawObject.Bounds.Right), Math.Max(size.Height, drawObject.Bounds.Bottom));
        }

        /// <summary>
        /// A deep copy with a new ID.
        /// </summary>
        public DrawPage(DrawPage page)
            : this(System.Drawing.Size.Empty, page.BackColor)
        {
            size = page.size;
            location = page.location;
            rotation = page.rotation;
            viewScaleX = page.viewScaleX;
            viewScaleY = page.viewScaleY;
            selectedRegion = page.selectedRegion;
            SmoothingMode = page.SmoothingMode;
            InterpolationMode = page.InterpolationMode;
            Objects.AddRange(page.Objects.Select(o => o.Clone()));
        }

        private DrawPage(SerializationInfo info, StreamingContext context)
            : this(System.Drawing.Size.Empty, Color.FromArgb(info.GetInt32("BackColor")))
        {
            ID = info.GetString("ID");
            size = (SizeF)info.GetValue("Size", typeof(SizeF));
            location = (PointF)info.GetValue("Location", typeof(PointF));
            rotation = info.GetSingle("Rotation");
            selectedRegion = (Rectangle)info.GetValue("SelectedRegion", typeof(Rectangle));
            int n = info.GetInt32("ObjectCount");
            for (int i = 0; i < n; i++)
                Objects.Add((DrawObject)info.GetValue("Object" + i, typeof(DrawObject)));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ID", ID);
            info.AddValue("Size", size);
            info.AddValue("Location", location);
            info.AddValue("BackColor", backColor.ToArgb());
            info.AddValue("Rotation", rotation);
            info.AddValue("SelectedRegion", selectedRegion);
            info.AddValue("ObjectCount", Objects.Count);
            for (int i = 0; i < Objects.Count; i++)
                info.AddValue("Object" + i, Objects[i]);
        }

        public DrawPage Clone()
        {
            return new DrawPage(this);
        }

        /// <summary>
        /// A copy of page to put in place of oldPage, shown where oldPage was.
        /// </summary>
        public static DrawPage Swap(DrawPage oldPage, DrawPage page)
        {
            DrawPage result = new DrawPage(page);
            result.location = oldPage.location;
            return result;
        }

        public string ID { get; private set; }

        public DrawObjectCollection Objects { get; private set; }

        public SelectedObjectCollection SelectedObjects { get; private set; }

        public SmoothingMode SmoothingMode
        {
            get { return smoothingMode; }
            set
            {
                smoothingMode = value;
                Update();
            }
        }

        public InterpolationMode InterpolationMode
        {
            get { return interpolationMode; }
            set
            {
                interpolationMode = value;
                Update();
            }
        }

        /// <summary>
        /// The content changed: shapes added, removed or edited.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Only the display needs redrawing (selection, a shape being drawn).
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Size, Location or Rotation changed.
        /// </summary>
        public event EventHandler SizeChanged;

        public event EventHandler ScaleChanged;

        public void Change()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        public void Update()
        {
            if (Updated != null)
                Updated(this, EventArgs.Empty);
        }

        void OnSizeChanged()
        {
            if (SizeChanged != null)
                SizeChanged(this, EventArgs.Empty);
        }

        void OnScaleChanged()
        {
            if (ScaleChanged != null)
                ScaleChanged(this, EventArgs.Empty);
        }

        public SizeF Size
        {
            get { return size; }
            set
            {
                size = value;
                OnSizeChanged();
            }
        }

        public float Width
        {
            get { return size.Width; }
        }

        public float Height
        {
            get { return size.Height; }
        }

        public PointF Location
        {
            get { return location; }
            set
            {
                location = value;
                OnSizeChanged();
            }
        }

        public RectangleF Bounds
        {
            get { return new RectangleF(location, size); }
            set
            {
                location = value.Location;
                Size = value.Size;
            }
        }

        public float Rotation
        {
            get { return rotation; }
            set
            {
                rotation = value;
                OnSizeChanged();
            }
        }

        /// <summary>
        /// The point the unscaled page turns about, in scroll coordinates: the one that keeps the box of the turned
        /// page starting at Location, so it lies in the scroll area as an unturned page does.
        /// </summary>
        public PointF RotationCenter
        {
            get
            {
                PointF center = GetViewRotationCenter();
                return new PointF(location.X + (center.X - location.X) / viewScaleX, location.Y + (center.Y - location.Y) / viewScaleY);
            }
        }

        /// <summary>
        /// RotationCenter as shown (scaled from Location), in scroll coordinates.
        /// </summary>
        PointF GetViewRotationCenter()
        {
            // Turned about its centre, the page's box starts (ViewSize - turned size) / 2 from Location; turning
            // about the centre + t moves it by (I - R)t, so t = (I - R)^-1 of that difference.
            SizeF view = ViewSize, turned = GetTurnedSize(view);
            double dx = (turned.Width - view.Width) / 2, dy = (turned.Height - view.Height) / 2;
            double angle = rotation * Math.PI / 180, oneMinusCos = 1 - Math.Cos(angle), sin = Math.Sin(angle);
            double det = oneMinusCos * oneMinusCos + sin * sin;
            double tx = det < 1e-9 ? 0 : (oneMinusCos * dx - sin * dy) / det, ty = det < 1e-9 ? 0 : (sin * dx + oneMinusCos * dy) / det;
            return new PointF(location.X + (float)(view.Width / 2 + tx), location.Y + (float)(view.Height / 2 + ty));
        }

        /// <summary>
        /// The size of the box around a rectangle of the given size turned by Rotation.
        /// </summary>
        SizeF GetTurnedSize(SizeF viewSize)
        {
            double angle = rotation * Math.PI / 180, cos = Math.Abs(Math.Cos(angle)), sin = Math.Abs(Math.Sin(angle));
            return new SizeF((float)(viewSize.Width * cos + viewSize.Height * sin), (float)(viewSize.Width * sin + viewSize.Height * cos));
        }

        public Color BackColor
        {
            get { return backColor; }
            set
            {
                backColor = value;
                Update();
            }
        }

        /// <summary>
        /// A region of the page (page coordinates) chosen with the region tool.
        /// </summary>
        public Rectangle SelectedRegion
        {
            get { return selectedRegion; }
            set
            {
                selectedRegion = value;
                Update();
            }
        }

        public float ViewScaleX
        {
            get { return viewScaleX; }
            set
            {
                viewScaleX = value;
                OnScaleChanged();
            }
        }

        public float ViewScaleY
        {
            get { return viewScaleY; }
            set
            {
                viewScaleY = value;
                OnScaleChanged();
            }
        }

        public float ViewScale
        {
            get { return Math.Max(viewScaleX, viewScaleY); }
            set
            {
                viewScaleX = viewScaleY = value;
                OnScaleChanged();
            }
        }

        public SizeF ViewSize
        {
            get { return new SizeF(size.Width * viewScaleX, size.Height * viewScaleY); }
        }

        /// <summary>
        /// Maps page coordinates to scroll coordinates.
        /// </summary>
        internal Matrix GetViewMatrix()
        {
            Matrix matrix = new Matrix();
            matrix.RotateAt(rotation, GetViewRotationCenter());
            matrix.Translate(location.X, location.Y);
            matrix.Scale(viewScaleX, viewScaleY);
            return matrix;
        }

        /// <summary>
        /// The corners of the page as shown, in scroll coordinates, clockwise from the top-left one.
        /// </summary>
        public PointF[] GetVertexes()
        {
            PointF[] points = { PointF.Empty, new PointF(size.Width, 0), new PointF(size.Width, size.Height), new PointF(0, size.Height) };
            using (Matrix matrix = GetViewMatrix())
                matrix.TransformPoints(points);
            return points;
        }

        /// <summary>
        /// The box around the page as shown, in scroll coordinates.
        /// </summary>
        public RectangleF GetViewBounds()
        {
            PointF[] points = GetVertexes();
            return RectangleF.FromLTRB(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y));
        }

        public bool Contains(Point point)
        {
            PointF[] points = { point };
            using (Matrix matrix = GetViewMatrix())
            {
                matrix.Invert();
                matrix.TransformPoints(points);
            }
            return new RectangleF(PointF.Empty, size).Contains(points[0]);
        }

        /// <summary>
        /// Resizes the page by moving corner index to point (scroll coordinates), keeping the
        /// opposite corner in place.
        /// </summary>
        public void SetHandlePoint(int index, PointF point)
        {
            PointF[] points = { point, GetVertexes()[(index + 2) % 4] };
            using (Matrix matrix = new Matrix())
            {
                matrix.Rotate(-rotation);
                matrix.TransformPoints(points);
                SizeF viewSize = new SizeF(Math.Abs(points[0].X - points[1].X), Math.Abs(points[0].Y - points[1].Y));
                PointF[] center = { new PointF((points[0].X + points[1].X) / 2, (points[0].Y + points[1].Y) / 2) };
                matrix.Invert();
                matrix.TransformPoints(center);
                SizeF turned = GetTurnedSize(viewSize);
                location = new PointF(center[0].X - turned.Width / 2, center[0].Y - turned.Height / 2);
                Size = new SizeF(viewSize.Width / viewScaleX, viewSize.Height / viewScaleY);
            }
        }

        /// <summary>
        /// The topmost shape at point (page coordinates), or null.
        /// </summary>
        public DrawObject GetObject(PointF point, float tolerance)
        {
            DrawObject[] objects = GetObjects(point, tolerance);
            return objects == null ? null : objects[0];
        }

        /// <summary>
        /// The shapes at point (page coordinates), topmost first, or null if there are none.
        /// </summary>
        public DrawObject[] GetObjects(PointF point, float tolerance)
        {
            DrawObject[] objects = Objects.Where(o => !(o is DrawEraser) && o.HitTest(point, tolerance)).Reverse().ToArray();
            return objects.Length == 0 ? null : objects;
        }

        /// <summary>
        /// The shapes lying inside rectangle (page coordinates), or null if there are none.
        /// </summary>
        public DrawObject[] GetObjects(RectangleF rectangle)
        {
            DrawObject[] objects = Objects.Where(o => !(o is DrawEraser) && rectangle.Contains(o.Bounds)).ToArray();
            return objects.Length == 0 ? null : objects;
        }

        /// <summary>
        /// Paints region (page coordinates) over with color.
        /// </summary>
        public void Clear(Color color, Rectangle region)
        {
            DrawRectangle drawRectangle = new DrawRectangle(region);
            drawRectangle.Pen = new Pen(color);
            drawRectangle.Filled = true;
            Objects.Add(drawRectangle);
        }

        /// <summary>
        /// Draws the background and the shapes in page coordinates.
        /// </summary>
        internal void Draw(Graphics g)
        {
            g.SmoothingMode = SmoothingMode;
            g.InterpolationMode = InterpolationMode;
            RectangleF page = new RectangleF(PointF.Empty, size);
            GraphicsState state = g.Save();
            g.SetClip(page, CombineMode.Intersect);
            using (Brush brush = new SolidBrush(backColor))
                g.FillRectangle(brush, page);
            foreach (DrawObject drawObject in Objects)
                drawObject.Draw(g);
            g.Restore(state);
        }

        /// <summary>
        /// The page 1:1.
        /// </summary>
        public Bitmap ToImage()
        {
            return ToImage(new Rectangle(Point.Empty, System.Drawing.Size.Ceiling(size)));
        }

        /// <summary>
        /// A region of the page (page coordinates) 1:1.
        /// </summary>
        public Bitmap ToImage(Rectangle region)
        {
            Bitmap bitmap = new Bitmap(Math.Max(region.Width, 1), Math.Max(region.Height, 1));
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.TranslateTransform(-region.X, -region.Y);
                Draw(g);
            }
            return bitmap;
        }

        /// <summary>
        /// The page as shown (scaled and rotated), cut to GetViewBounds.
        /// </summary>
        public Bitmap ToViewImage()
        {
            RectangleF bounds = GetViewBounds();
            Size pixels = System.Drawing.Size.Round(bounds.Size);
            Bitmap bitmap = new Bitmap(Math.Max(pixels.Width, 1), Math.Max(pixels.Height, 1));
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Matrix matrix = GetViewMatrix())
            {
                g.TranslateTransform(-bounds.X, -bounds.Y);
                g.MultiplyTransform(matrix);
                Draw(g);
            }
            return bitmap;
        }

        /// <summary>
        /// Saves the page as an image, in the format named by the file's extension.
        /// </summary>
        public void Save(string path)
        {
            using (Bitmap bitmap = ToImage())
                bitmap.Save(path, GetImageFormat(Path.GetExtension(path)));
        }

        static ImageFormat GetImageFormat(string extension)
        {
            switch (extension.ToLower())
            {
                case ".bmp":
                case ".dib":
                case ".rle":
                    return ImageFormat.Bmp;
                case ".jpg":
                case ".jpeg":
                case ".jpeg2000":
                case ".jpe":
                case ".jfif":
                    return ImageFormat.Jpeg;
                case ".gif":
                    return ImageFormat.Gif;
                case ".tif":
                case ".tiff":
                    return ImageFormat.Tiff;
                case ".ico":
                    return ImageFormat.Icon;
                case ".exif":
                case ".exf":
                    return ImageFormat.Exif;
                case ".emf":
                    return ImageFormat.Emf;
                case ".wmf":
                    return ImageFormat.Wmf;
                default:
                    return ImageFormat.Png;
            }
        }

        public void Dispose()
        {
            foreach (DrawObject drawObject in Objects)
                drawObject.Dispose();
        }

        /// <summary>
        /// The shapes of a page, bottom first, also found by ID; every edit is a change of the page.
        /// </summary>
        public sealed class DrawObjectCollection : List<DrawObject>
        {
            DrawPage Page { get; set; }

            Dictionary<string, DrawObject> ObjectDictionary { get; set; }

            internal DrawObjectCollection(DrawPage page)
            {
                Page = page;
                ObjectDictionary = new Dictionary<string, DrawObject>();
            }

            public DrawObject this[string id]
            {
                get { return ObjectDictionary[id]; }
            }

            new public DrawObject this[int index]
            {
                get { return base[index]; }
                set
                {
                    ObjectDictionary.Remove(this[index].ID);
                    base[index] = value;
                    ObjectDictionary[value.ID] = value;
                    Page.Change();
                }
            }

            new public void Add(DrawObject item)
            {
                if (base.Contains(item))
                    item = item.Clone();
                base.Add(item);
                ObjectDictionary[item.ID] = item;
                Page.Change();
            }

            new public void AddRange(IEnumerable<DrawObject> collection)
            {
                foreach (DrawObject item in collection.ToArray())
                    Add(item);
            }

            new public void Insert(int index, DrawObject item)
            {
                base.Insert(index, item);
                ObjectDictionary[item.ID] = item;
                Page.Change();
            }

            new public bool Remove(DrawObject item)
            {
                int index = IndexOf(item);
                if (index >= 0)
                    RemoveAt(index);
                return index >= 0;
            }

            new public void RemoveAt(int index)
            {
                DrawObject item = this[index];
                base.RemoveAt(index);
                ObjectDictionary.Remove(item.ID);
                Page.SelectedObjects.Remove(item);
                Page.Change();
            }

            new public void Clear()
            {
                base.Clear();
                ObjectDictionary.Clear();
                Page.SelectedObjects.Clear();
                Page.Change();
            }
        }

        /// <summary>
        /// The selected shapes; adding or removing one sets its Selected flag, and every change is an update of the page.
        /// </summary>
        public sealed class SelectedObjectCollection : List<DrawObject>
        {
            DrawPage Page { get; set; }

            internal SelectedObjectCollection(DrawPage page)
            {
                Page = page;
            }

            new public void Add(DrawObject item)
            {
                Select(item);
                Page.Update();
            }

            new public void AddRange(IEnumerable<DrawObject> collection)
            {
                foreach (DrawObject item in collection.ToArray())
                    Select(item);
                Page.Update();
            }

            void Select(DrawObject item)
            {
                if (!base.Contains(item))
                    base.Add(item);
                item.Selected = true;
            }

            new public bool Remove(DrawObject item)
            {
                item.Selected = false;
                bool removed = base.Remove(item);
                if (removed)
                    Page.Update();
                return removed;
            }

            new public void Clear()
            {
                foreach (DrawObject item in this)
                    item.Selected = false;
                base.Clear();
                Page.Update();
            }
        }
    }
}
