/*
 * Holds a raster image in its own byte array of 32-bit pixels and draws it within the rectangle of
 * a DrawRectangle. Each pixel takes four bytes in blue, green, red, alpha order, and rows follow
 * one another with no gap. Pixels come from a solid color, a raw byte buffer or a Bitmap; a Bitmap
 * is first brought to 32-bit ARGB and then copied into the array. Each read of the Image property
 * builds a new Bitmap from the array, which the caller disposes. After Dispose the array is gone,
 * and Draw paints the path with the pen instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using ToolkitLib;

namespace DrawLib
{
	/// <summary>
	/// Summary description for DrawImage.
	/// </summary>
	[Serializable]
	public sealed unsafe class DrawImage : DrawRectangle
	{
		/// <summary>
		/// The length is imageWidth × imageHeight × 4, and pixel (x, y) starts at byte 4 × (y ×
		/// imageWidth + x).
		/// </summary>
		private byte[] bgra;
		private int imageWidth;
		private int imageHeight;

		/// <summary>
		/// Returns a new 32-bit ARGB bitmap of the given part of the array; the caller owns it and
		/// must dispose it.
		/// </summary>
		private Bitmap GetImage(Rectangle rect) {
            Bitmap result = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb);

            BitmapData resultData = null;
            try {
                resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

                // A negative stride means rows run upward in memory. Scan0 plus stride × (height −
                // 1) is then the lowest address of the block, so a single forward copy fits.
                IntPtr resultScan0 = resultData.Stride > 0 ? resultData.Scan0 : new IntPtr(resultData.Scan0.ToInt64() + resultData.Stride * (resultData.Height - 1));
                // The whole image copies in one call, since at 32 bits a row is exactly 4 × width
                // bytes.
                if (rect == new Rectangle(0, 0, this.imageWidth, this.imageHeight))
                    Marshal.Copy(this.bgra, 4 * (rect.Y * this.imageWidth + rect.X), resultScan0, 4 * rect.Width * rect.Height);
                else {
                    // For a part of the image, each byte is copied by index: with imageWidth 10
                    // and rect at (2,3), result pixel (0,0) reads from bgra index 4 × (3 × 10 + 2)
                    // = 128.
                    byte* resultBits = (byte*)(void*)resultData.Scan0;
                    for (int y = 0; y < rect.Height; y++)
                        for (int x = 0; x < rect.Width; x++)
                            for (int j = 0; j < 4; j++)
                                resultBits[4 * (y * rect.Width + x) + j] = this.bgra[4 * ((rect.Y + y) * this.imageWidth + (rect.X + x)) + j];
                }
            }
            finally {
                if (resultData != null)  result.UnlockBits(resultData);
            }
            
            return result;
		}

		/// <summary>
		/// Each get allocates a fresh Bitmap. Set takes ownership of the bitmap it is given: it
		/// reads the pixels into the array and then disposes the bitmap. A null value clears the
		/// array.
		/// </summary>
		Bitmap Image {
			[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="DrawLib.DrawImage.GetImage(System.Drawing.Rectangle)")]
			get{
                return GetImage(new Rectangle(0, 0, this.imageWidth, this.imageHeight));
            }
			set{
				this.bgra = null;
				if (value!=null) {
					this.imageWidth = value.Width;
					this.imageHeight = value.Height;
					this.bgra = new byte[value.Width*value.Height*4];

                    BitmapData bitmapData = null;
                    try {
                        bitmapData = value.LockBits(new Rectangle(0, 0, value.Width, value.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                        // Copies all rows from the lowest address in one call, as GetImage does.
                        IntPtr source = bitmapData.Stride > 0 ? bitmapData.Scan0 : new IntPtr(bitmapData.Scan0.ToInt64() + bitmapData.Stride * (bitmapData.Height - 1));
                        Marshal.Copy(source, bgra, 0, value.Width * value.Height * 4);
                    }
                    finally {
                        if (bitmapData != null) value.UnlockBits(bitmapData);
                    }

					// The caller must not use the bitmap after assigning it.
					value.Dispose();
				}
			}
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			using(MemoryStream tmpStream = new MemoryStream())
			{
				using(System.Drawing.Image img = this.Image)
				{
					// JPEG is lossy and has no alpha channel, so a deserialized image can differ
					// from the saved pixels and carries no transparency.
					img.Save(tmpStream, ImageFormat.Jpeg); //save as a jpeg
				}
				info.AddValue("Image", tmpStream.ToArray()); //serialize it 
			}
		}
		//public - 사용자가 객체를 생성할 수 있는 함수
		public DrawImage(Size size, Color fillColor) : base(new RectangleF(PointF.Empty, size))
		{
			this.imageWidth = size.Width;
			this.imageHeight = size.Height;
			this.bgra = new byte[size.Width*size.Height*4];
			// Fills every pixel with the color; the byte order B, G, R, A matches the in-memory
			// layout of Format32bppArgb.
			for(int i=0; i<size.Width*size.Height*4; i+=4)
			{
				this.bgra[i] = fillColor.B;
				this.bgra[i+1] = fillColor.G;
				this.bgra[i+2] = fillColor.R;
				this.bgra[i+3] = fillColor.A;
			}
		}
		public DrawImage(int width, int height, int bpp, byte[] bytes, bool isRawFormat) : base(new RectangleF(PointF.Empty, new SizeF(width,height)))
		{
			this.imageWidth = width;
			this.imageHeight = height;
			this.bgra = new byte[width*height*4];
			// Reads bpp/8 source bytes per pixel with no row padding, so bytes must hold at least
			// width × height × bpp/8 bytes. For example, bpp 24 moves j forward by 3 each pixel.
			for(int i=0, j=0; i<(width*height*4); i+=4, j+=bpp/8)
			{
				// Raw data is already in B, G, R (and A) order. Otherwise a 32-bit pixel is read
				// as A, R, G, B and any other pixel as R, G, B. Pixels without an alpha byte get
				// 255, fully opaque.
				if(isRawFormat)
				{
					this.bgra[i] = bytes[j];
					this.bgra[i+1] = bytes[j+1];
					this.bgra[i+2] = bytes[j+2];
					this.bgra[i+3] = (bpp==32)? bytes[j+3] : (byte)255;
				}
				else
				{
					this.bgra[i] = (bpp==32)? bytes[j+3] : bytes[j+2];
					this.bgra[i+1] = (bpp==32)? bytes[j+2] : bytes[j+1];
					this.bgra[i+2] = (bpp==32)? bytes[j+1] : bytes[j];
					this.bgra[i+3] = (bpp==32)? bytes[j] : (byte)255;
				}
			}
		}
		public DrawImage(Bitmap image) : base(new RectangleF(PointF.Empty, image.Size))
		{
			// TryImage may return a converted copy and dispose the original, and the setter then
			// disposes whichever bitmap it receives. Either way, the passed bitmap is used up.
			this.Image = TryImage(image);
		}
		public DrawImage(DrawImage drawImage) : base(drawImage)
		{
			this.imageWidth = drawImage.imageWidth;
			this.imageHeight = drawImage.imageHeight;
			// Copies the pixel array so the clone and its source never share pixels.
			this.bgra = new byte[drawImage.bgra.Length];
			Array.Copy(drawImage.bgra, this.bgra, drawImage.bgra.Length);
		}
		private DrawImage(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			using(MemoryStream tmpStream = new MemoryStream((byte[])info.GetValue("Image", typeof(byte[]))))
				this.Image = new Bitmap(tmpStream);
		}
		public override void Dispose()
		{
			// With the array null, both Draw overloads fall back to painting the path.
			this.bgra=null;
			base.Dispose ();
		}
		public override DrawObject Clone()
		{
			return new DrawImage(this);
		}
		public override void Draw(Graphics g)
		{
			if(bgra!=null){
				using(Bitmap img=this.Image)
				{
					// DrawImage with three points takes them as the image's upper-left,
					// upper-right and lower-left corners, so path points 0, 1 and 3 must be those
					// corners of the rectangle.
					PointF[] pts={this.GraphicsPath.PathPoints[0], this.GraphicsPath.PathPoints[1], this.GraphicsPath.PathPoints[3]};
					// libgdiplus draws onto points without the world transform (scale, scroll): map the points by the transform instead and
					// draw them with the transform reset. It misplaces the clip when the transform changes (scaled below 1, turned), so the
					// page's clip is mapped too.
					GraphicsState state=g.Save();
					using(Matrix matrix=g.Transform)
					using(Region clip=g.Clip)
					{
						matrix.TransformPoints(pts);
						clip.Transform(matrix);
						g.ResetTransform();
						g.Clip=clip;
					}
					g.DrawImage(img,pts);
					// Restore brings back the transform and clip saved above.
					g.Restore(state);
				}
			}
			else{
				if( this.Filled)
					g.FillPath(this.Pen.Brush, this.GraphicsPath);
				else
					g.DrawPath(this.Pen, this.GraphicsPath);
			}
		}
		public override void Draw(Graphics g, RectangleF rectangle)
		{
			if(bgra!=null){
				using(Bitmap img=this.Image)
				{
					// Only the axis-aligned part of Bounds inside the given rectangle is drawn.
					// For example, a Bounds at x 100 and 200 wide, a 400-pixel image and a
					// rectangle from x 150 give a source x of (150 − 100) × 400 / 200 = 100.
					RectangleF destRect = RectangleF.Intersect(this.Bounds, rectangle);
					// The source is the same part of the image, in its own pixels.
					RectangleF srcRect = new RectangleF((destRect.X - this.Bounds.X) * img.Width / this.Bounds.Width, (destRect.Y - this.Bounds.Y) * img.Height / this.Bounds.Height,
						destRect.Width * img.Width / this.Bounds.Width, destRect.Height * img.Height / this.Bounds.Height);
					g.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
				}
			}
			else{
				if( this.Filled)
					g.FillPath(this.Pen.Brush, this.GraphicsPath);
				else
					g.DrawPath(this.Pen, this.GraphicsPath);
			}
		}
		/// <summary>
		/// A bitmap whose pixel format value does not contain every bit of Format32bppArgb is
		/// copied into a new 32-bit ARGB bitmap, and the original is disposed. Any other bitmap
		/// comes back as the same object.
		/// </summary>
		private static Bitmap TryImage(Bitmap image) {
            Bitmap result = image;
            if ((image.PixelFormat & PixelFormat.Format32bppArgb) != PixelFormat.Format32bppArgb) {
                result = Clone(image);
                image.Dispose();
            }
            return result;
        }

		public static Bitmap Clone(Bitmap bitmap)
        {
            return Clone(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
        }

        public static Bitmap Clone(Bitmap bitmap, Rectangle rect)
        {
            // A null bitmap gives null.
            if (bitmap == null) return null;

            Bitmap result = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb);

            BitmapData bitmapData = null;
            BitmapData resultData = null;
            try {
                bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

                // As in GetImage, the base is the lowest address of the locked rows. With stride
                // −400 and height 3 it is Scan0 − 800, and each next row lies |stride| bytes
                // further on.
                IntPtr source = bitmapData.Stride > 0 ? bitmapData.Scan0 : new IntPtr(bitmapData.Scan0.ToInt64() + bitmapData.Stride * (bitmapData.Height - 1));
                IntPtr resultScan0 = resultData.Stride > 0 ? resultData.Scan0 : new IntPtr(resultData.Scan0.ToInt64() + resultData.Stride * (resultData.Height - 1));
                // Copies 4 × width bytes for each row.
                for (int y = 0; y < rect.Height; y++)
                    WinAPI.CopyMemory(new IntPtr(resultScan0.ToInt64() + (long)y * Math.Abs(resultData.Stride)), new IntPtr(source.ToInt64() + (long)y * Math.Abs(bitmapData.Stride)), 4 * rect.Width);
            }
            finally {
                if (bitmapData != null) bitmap.UnlockBits(bitmapData);
                if (resultData != null) result.UnlockBits(resultData);
            }

            return result;
        }

		/// <summary>
		/// Uses the same row copy as Clone with a rectangle and returns a new 32-bit bitmap of that
		/// part. The rectangle must lie within the image for LockBits to accept it, and the source
		/// bitmap is not disposed.
		/// </summary>
		public static Bitmap GetRegion(Bitmap image, Rectangle rectangle)
		{
			Bitmap newImage = new Bitmap(rectangle.Width, rectangle.Height, PixelFormat.Format32bppArgb);

			BitmapData imageData = null;
			BitmapData newImageData = null;
			try {
				imageData = image.LockBits(rectangle, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				newImageData = newImage.LockBits(new Rectangle(0, 0, newImage.Width, newImage.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

				IntPtr source = imageData.Stride > 0 ? imageData.Scan0 : new IntPtr(imageData.Scan0.ToInt64() + imageData.Stride * (imageData.Height - 1));
				IntPtr target = newImageData.Stride > 0 ? newImageData.Scan0 : new IntPtr(newImageData.Scan0.ToInt64() + newImageData.Stride * (newImageData.Height - 1));
				for (int y = 0; y < rectangle.Height; y++)
					WinAPI.CopyMemory(new IntPtr(target.ToInt64() + (long)y * Math.Abs(newImageData.Stride)), new IntPtr(source.ToInt64() + (long)y * Math.Abs(imageData.Stride)), 4 * rectangle.Width);
			}
			finally {
				if (imageData != null) image.UnlockBits(imageData);
				if (newImageData != null) newImage.UnlockBits(newImageData);
			}

			return newImage;
		}
	}
}
