/*
 * Renders a web page or local HTML file into a bitmap. On .NET, CreateImage navigates a hidden
 * WebBrowser and pumps Windows messages until a timer-driven capture completes. Each
 * DocumentCompleted adds to PageCount and starts the timer, Navigating stops it, and each tick
 * draws the current page into a fresh bitmap until the ticks match the completed documents. Under
 * Mono it instead runs wkhtmltoimage through Render, which first resolves .url shortcuts and
 * unpacks web archives. CreateImages cuts the result into horizontal strips of a given height.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Linq;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.IO;
using MimeKit;

namespace DocOrg {
    /// <summary>
    /// HTMLの画面キャプチャを行う。
    /// </summary>
    public class HtmlCapture : IDisposable {
        public delegate void HtmlCaptureEvent(object sender, Uri url, Bitmap image);
        private WebBrowser web = null;
        private System.Windows.Forms.Timer timer = null;
        public event HtmlCaptureEvent HtmlImageCapture;
        public event HtmlCaptureEvent HtmlImageCaptured;

        private static Random random = new Random();
        private string ID { get; set; }

        /// <summary>
        /// HTMLの画面キャプチャを行う。
        /// </summary>
        /// <param name="interval">ピクセルデータにアクセスして画面キャプチャするまでにかかる時間。</param>
        public HtmlCapture(int interval) {
            this.ID = HtmlCapture.random.Next().ToString();
            this.web = new WebBrowser();
            this.timer = new System.Windows.Forms.Timer();
            this.timer.Interval = interval;
            // Sizing the browser to the primary screen makes the page lay out at screen width
            // before the capture enlarges it.
            this.web.Size = Screen.PrimaryScreen.Bounds.Size;
            this.web.ScriptErrorsSuppressed = true;
            this.web.ScrollBarsEnabled = false;
            // A new navigation stops a pending tick, so a page about to be replaced is not
            // captured.
            this.web.Navigating += (sender, e) => { 
                this.timer.Stop();
            };
            // DocumentCompleted can fire more than once per navigation (for example, once per
            // frame). Each firing is counted so completion waits for a matching number of ticks.
            this.web.DocumentCompleted += (sender, e) => { 
                this.PageCount += 1;
                if (this.timer.Enabled == false) {
                    this.timer.Start();
                }
            };
            this.timer.Tick += (sender, e) => {
                // The previous capture is disposed before it is replaced; the final image stays
                // owned by this object until Dispose.
                if (this.image != null) this.image.Dispose();
                this.image = this.CreateCapture();
                if (this.HtmlImageCapture != null) {
                    this.HtmlImageCapture(this, web.Url, this.image);
                }
                // Completion comes when the tick count reaches PageCount. If a page raises
                // DocumentCompleted twice, the first tick leaves count at 1, and the second makes
                // it 2 == 2, stops the timer and raises HtmlImageCaptured.
                if ((this.count = this.count + 1) == this.PageCount) {
                    this.isCompleted = true;
                    this.timer.Stop();
                    if (this.HtmlImageCaptured != null) {
                        this.HtmlImageCaptured(this, web.Url, this.image);
                    }
                }
            };
        }

        public void Dispose() {
            if (this.web != null) this.web.Dispose();
            if (this.timer != null) this.timer.Dispose();
            if(this.image != null) this.image.Dispose();
        }

        private int PageCount { get; set; }

        private int count = 0;
        private Bitmap image = null;
        private bool isCompleted = false;
        private Size? imgsize = null;

        /// <summary>
        /// HTMLのキャプチャを取得する。
        /// </summary>
        /// <param name="url">HTMLのURLまたはファイルパス。</param>
        /// <returns>キャプチャした画像データ。</returns>
        public Bitmap CreateImage(string url) {
            // Type.GetType("Mono.Runtime") is non-null only under Mono, where rendering goes to
            // the external tool instead.
            if (Type.GetType("Mono.Runtime") != null) return Render(url);
            this.isCompleted = false;
            // Counters and the size override are reset so a reused instance starts each capture
            // from zero.
            this.count = this.PageCount = 0;
            this.imgsize = null;
            this.web.Navigate(url);
            // DoEvents lets the browser's and timer's events run on this thread. The call returns
            // only once a tick has set isCompleted.
            while (this.isCompleted == false) {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(1);
            }
            Bitmap bmp;
            try {
                // Returns a copy so the caller's bitmap is independent of this.image, which the
                // next capture or Dispose disposes. Any failure to copy, such as no captured
                // image, yields null.
                bmp = new Bitmap(this.image);
            } catch {
                bmp = null;
            }
            return bmp;
        }

        /// <summary>
        /// HTMLのキャプチャを取得する。
        /// </summary>
        /// <param name="url">HTMLのURLまたはファイルパス。</param>
        /// <param name="size">切り分ける画像の大きさ。</param>
        /// <returns>キャプチャした画像データ。</returns>
        public Bitmap[] CreateImages(string url, Size size) {
            var img = this.CreateImage(url);
            if (img != null) {
                // Ceiling division of the height; size.Height must be positive. Height 2500 with
                // strips of 1000 gives 2 + 1 = 3 strips, the last 500 high.
                var images = new Bitmap[img.Height / size.Height + (img.Height % size.Height == 0 ? 0 : 1)];
                // A single strip is the captured bitmap itself. Otherwise the strips are copies,
                // and the full image is disposed once they are made.
                if (images.Length == 1) {
                    images[0] = img;
                } else {
                    for (int i = 0; i < images.Length; i++) {
                        images[i] = GetSubImage(img, new Rectangle(
                            new Point(0, i * size.Height), 
                            new Size(img.Width, i < images.Length - 1 ? size.Height : img.Height - (images.Length - 1) * size.Height)));
                    }
                    img.Dispose();
                }
                return images.ToArray();
            }
            return null;
        }

        private Bitmap CreateCapture() {
            var visibleRect = Screen.PrimaryScreen.Bounds;
            // The body's scroll rectangle gives the full document size. The drawing size takes the
            // larger of screen and document in each dimension: document 1200x5000 on a 1920x1080
            // screen gives 1920x5000.
            var docRect = web.Document.Body.ScrollRectangle;
            var drawingSize = new Size(
                    docRect.Width < visibleRect.Width ? visibleRect.Width : docRect.Width,
                    docRect.Height < visibleRect.Height ? visibleRect.Height : docRect.Height);
            var drawRect = new Rectangle(new Point(0, 0), drawingSize);
            // The browser is resized to the whole drawing size so the full document, not just the
            // visible part, is laid out for drawing.
            web.Width = drawingSize.Width;
            web.Height = drawingSize.Height;
            // imgsize, when set, fixes the output size; CreateImage resets it to null, so the
            // target is then the whole drawing rectangle.
            var targetRect = !imgsize.HasValue ? drawRect : new Rectangle(new Point(0, 0), imgsize.Value);

            Bitmap bitmap = null;
            try {
                // Allocation can fail for very large pages; the method then returns null.
                bitmap = new Bitmap(targetRect.Width, targetRect.Height, PixelFormat.Format32bppArgb);
            } catch { }

            if (bitmap != null) {
                // The DOM document is drawn straight into the bitmap's device context through
                // IViewObject.Draw. Any failure is swallowed, leaving the bitmap as allocated.
                IViewObject vo = web.Document.DomDocument as IViewObject;
                using (Graphics g = Graphics.FromImage(bitmap)) {
                    try {
                        var hdc = g.GetHdc();
                        vo.Draw(1, -1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, hdc, ref targetRect, ref drawRect, IntPtr.Zero, 0);
                        g.ReleaseHdc(hdc);
                    } catch {
                    }
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Mono's WebBrowser has no engine: wkhtmltoimage (Debian's wkhtmltopdf) renders the page at screen width;
        /// a .url shortcut renders the address it holds, a web archive the page unpacked from it.
        /// </summary>
        private static Bitmap Render(string url) {
            // For a .url shortcut, the address is taken from the first line starting with "URL=";
            // First throws InvalidOperationException when there is none.
            if (url.EndsWith(".url", StringComparison.OrdinalIgnoreCase) && File.Exists(url))
                url = File.ReadAllLines(url).First(line => line.StartsWith("URL=", StringComparison.OrdinalIgnoreCase)).Substring(4);
            if ((url.EndsWith(".mht", StringComparison.OrdinalIgnoreCase) || url.EndsWith(".mhtml", StringComparison.OrdinalIgnoreCase)) && File.Exists(url))
                url = Unpack(url);
            // A random file name in the temporary folder keeps concurrent renders from overwriting
            // each other's output.
            string png = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            // Standard error is read to the end before waiting, so the tool cannot block on a full
            // error pipe while this process waits for it to exit.
            using (Process p = Process.Start(new ProcessStartInfo("wkhtmltoimage", "--quiet --enable-local-file-access --width " + Screen.PrimaryScreen.Bounds.Width + " \"" + url + "\" \"" + png + "\"") { UseShellExecute = false, RedirectStandardError = true })) {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
            }
            // No output file means the tool failed; the caller gets null.
            if (!File.Exists(png)) return null;
            Bitmap bmp;
            // The image is copied and disposed first because Image.FromFile keeps the file locked,
            // which would block File.Delete.
            using (Image image = Image.FromFile(png)) bmp = new Bitmap(image);
            File.Delete(png);
            return bmp;
        }

        /// <summary>
        /// Unpacks a web archive (MHTML; wkhtmltoimage's own reader shows nothing of an archive with 8bit parts) into
        /// the temporary folder with MimeKit: each part is written under its Content-Location's host and path, so
        /// relative links resolve, and the page's absolute and cid: links to the parts are pointed at their files.
        /// </summary>
        /// <returns>The file of the archive's HTML page.</returns>
        private static string Unpack(string path) {
            // Each archive is unpacked into its own randomly named folder.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Only leaf parts are kept; multipart containers carry no content to write.
            var parts = MimeMessage.Load(path).BodyParts.OfType<MimePart>().ToList();
            var files = parts.Select((part, i) => {
                Uri location = part.ContentLocation;
                string name = location == null ? i.ToString() : location.IsAbsoluteUri ? location.Host + location.AbsolutePath : location.OriginalString;
                // A trailing slash names a directory, so index.html is appended. Leading slashes
                // are trimmed because Path.Combine discards dir when the second path is rooted.
                return Path.Combine(dir, (name.EndsWith("/") ? name + "index.html" : name).TrimStart('/'));
            }).ToList();
            for (int i = 0; i < parts.Count; i++) {
                Directory.CreateDirectory(Path.GetDirectoryName(files[i]));
                // DecodeTo undoes the part's transfer encoding, so the files hold the original
                // bytes.
                using (var stream = File.Create(files[i])) parts[i].Content.DecodeTo(stream);
            }
            // The first text/html part is the page; an archive without one gives -1 here and the
            // next line throws ArgumentOutOfRangeException.
            int page = parts.FindIndex(part => part.ContentType.IsMimeType("text", "html"));
            string html = ((TextPart)parts[page]).Text;
            for (int i = 0; i < parts.Count; i++) {
                string file = new Uri(files[i]).AbsoluteUri;
                // Absolute locations and cid: references in the page are replaced with file URIs
                // of the unpacked parts, so the tool loads them from disk.
                if (parts[i].ContentLocation != null && parts[i].ContentLocation.IsAbsoluteUri) html = html.Replace(parts[i].ContentLocation.OriginalString, file);
                if (parts[i].ContentId != null) html = html.Replace("cid:" + parts[i].ContentId, file);
            }
            // Overwrites the page's decoded copy with the rewritten HTML.
            File.WriteAllText(files[page], html);
            return files[page];
        }

        private static Bitmap GetSubImage(Bitmap image, Rectangle rectangle) {
            // Copies the given rectangle at 1:1 scale into a new 32-bit ARGB bitmap owned by the
            // caller.
            var img = new Bitmap(rectangle.Width, rectangle.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(img)) {
                g.DrawImage(image, new Rectangle(0, 0, img.Width, img.Height), rectangle, GraphicsUnit.Pixel);
            }
            return img;
        }
    }
}
