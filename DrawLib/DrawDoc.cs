/*
 * Keeps a drawing as an ordered list of DrawPage pages plus document-wide smoothing, interpolation
 * and view-scale settings, which the setters and every page insertion copy onto the pages.
 * DrawPageCollection indexes pages by ID, wires their events back to the document and raises
 * Changed. SelectedIndexCollection mirrors each selected index into SelectedPageCollection and
 * treats the last one as the active page. Binary .svbd files are written by Save and GetObjectData
 * and read back through Load and the serialization constructor; Save can also export pages as
 * images. Printing tiles each page: OnBeginPrint counts tiles, OnPrintPage maps a running counter
 * to a page and tile, and OnEndPrint frees cached images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using DocOrg;
using MathLib;

namespace DrawLib
{
    /// <summary>
    /// BinaryFormatter writes this type through the GetObjectData override and rebuilds it through
    /// the private SerializationInfo constructor. Every key written in one must be read with the
    /// same name and type in the other, or deserialization throws.
    /// </summary>
    [Serializable()]
    public sealed class DrawDoc:Document
    {
        /// <summary>
        /// In the shown code this is assigned only inside the SmoothingMode setter, so every write
        /// also reaches the pages.
        /// </summary>
        SmoothingMode smoothingMode;

        /// <summary>
        /// Setting a new value stores it and pushes it to every page, so pages never keep their own
        /// smoothing apart from the document's. Assigning the current value does nothing at all,
        /// and no page is touched.
        /// </summary>
        public SmoothingMode SmoothingMode
        {
            get { return smoothingMode; }
            set
            {
                if (SmoothingMode != value)
                {
                    smoothingMode = value;
                    // Pages is still null while the serialization constructor assigns these
                    // properties, because it creates Pages only after them. Without this guard
                    // that constructor would throw.
                    if (Pages != null)
                        foreach (DrawPage page in Pages)
                            page.SmoothingMode = value;
                }
            }
        }

        InterpolationMode interpolationMode;

        /// <summary>
        /// DrawDoc object ile alakalı olan interpolasyon degerini alır ve ayarlar.
        /// </summary>
        public InterpolationMode InterpolationMode
        {
            get { return interpolationMode; }
            // Works like SmoothingMode: an equal value is ignored, a new one is stored and copied
            // to every page if Pages already exists.
            set
            {
                if (InterpolationMode != value)
                {
                    interpolationMode = value;
                    if (Pages != null)
                        foreach (DrawPage page in Pages)
                            page.InterpolationMode = value;
                }
            }
        }

        /// <summary>
        /// Starts at 1, so a new document shows its pages unscaled until a scale is set.
        /// </summary>
        float scaleX = 1;

        /// <summary>
        /// DrawDoc sınıfından a ilişkili olan "X" alanının gösterimlik olarak büyütülmesi değerini alır.
        /// Bu işlevsel olan, şu anki ViewScaleX elemanı içerisindeki değer ile oynwyacakdır.
        /// </summary>
        public float ViewScaleX
        {
            get { return scaleX; }
            // After storing the value and updating every page, the setter raises ScaleChanged with
            // no index payload. Handlers therefore see pages that already carry the new scale.
            set
            {
                if (ViewScaleX != value)
                {
                    scaleX = value;
                    if (Pages != null)
                    {
                        foreach (DrawPage page in Pages)
                            page.ViewScaleX = value;
                    }
                    // During the serialization constructor no handler can have been attached yet,
                    // so this event does not fire there.
                    if (ScaleChanged != null)
                        ScaleChanged(this, new DrawDocEventArgs(this, DrawDocState.ScaleChanged, null));
                }
            }
        }

        /// <summary>
        /// Starts at 1, like the X scale. The setter below mirrors ViewScaleX, page propagation and
        /// ScaleChanged included.
        /// </summary>
        float scaleY = 1;

        /// <summary>
        /// DrawDoc sınıfından a ilişkili olan "Y" alanının gösterimlik olarak büyütülmesi değerini alır.
        /// Bu işlevsel olan, şu anki ViewScaleY elemanı içerisindeki değer ile oynwyacakdır.
        /// </summary>
        public float ViewScaleY
        {
            get { return scaleY; }
            set
            {
                if (ViewScaleY != value)
                {
                    scaleY = value;
                    if (Pages != null)
                        foreach (DrawPage page in Pages)
                            page.ViewScaleY = value;
                    if (ScaleChanged != null)
                        ScaleChanged(this, new DrawDocEventArgs(this, DrawDocState.ScaleChanged, null));
                }
            }
        }

        /// <summary>
        /// DrawDoc sınıfından a ilişkili olan "X" ve "Y" alanların gösterimlik olarak büyütülmesi değerini alır. Bu işlevsel olan, şu anki ViewScaleX ve ViewScaleY elemanları içerisindeki değerler ile oynwyacakdır.
        /// </summary>
        public float ViewScale
        {
            // Returns the larger axis, so reading it does not mean both axes match. For example, X
            // 1.5 and Y 2 read back as 2.
            get { return Math.Max(ViewScaleX, ViewScaleY); }
            set
            {
                // Runs when either axis differs from the new value. It writes the backing fields
                // directly, so ScaleChanged fires once instead of once per axis. Unlike the
                // single-axis setters it enumerates Pages without a null check, so it needs a
                // constructor to have created Pages first.
                if (ViewScaleX != value || ViewScaleY != value)
                {
                    scaleX = value;
                    scaleY = value;
                    foreach (DrawPage page in Pages)
                        page.ViewScaleX = page.ViewScaleY = value;
                    if (ScaleChanged != null)
                        ScaleChanged(this, new DrawDocEventArgs(this, DrawDocState.ScaleChanged, null));
                }
            }
        }

        /// <summary>
        /// Bu metod DrawDoc çizim düzelemeyi dosyadan veya URI kaynağından okumakdır.
        /// Okunabilirlik kabiliyetleri svbd işlevselleri içerisinden olmakdır.
        /// </summary>
        public override bool Load()
        {
            // Reads only when Path is set and ends in .svbd, compared case-insensitively. A
            // non-null Uri selects the web response stream; otherwise the file is opened for
            // reading while other processes may still read or write it. Whether or not anything
            // was read, the result comes from base.Load.
            if (!String.IsNullOrEmpty(Path) && IsSupportedFormat(Path))
                using (Stream fs = Uri == null ? new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) : WebRequest.Create(Uri).GetResponse().GetResponseStream())
                {
                    // Type lookups during deserialization are routed through DrawBinder rather
                    // than the formatter's default resolution.
                    IFormatter fmt = new BinaryFormatter() { Binder = new DrawBinder() };
                    // Deserialization builds a separate DrawDoc, so its content is copied into
                    // this instance. If the root object is not a DrawDoc, the cast gives null and
                    // Init throws on its first member access.
                    Init(fmt.Deserialize(fs) as DrawDoc);
                }
            return base.Load();
        }

        /// <summary>
        /// DrawDoc çizim düzeyi için başlatmaktadır.
        /// </summary>
        /// <param name="doc">İstenilen DrawDoc çizim düzeyi</param>
        void Init(DrawDoc doc)
        {
            this.Description = doc.Description;
            this.Title = doc.Title;
            this.Size = doc.Size;
            this.Scroll = doc.Scroll;
            foreach (string key in doc.Tags.Keys)
                this.Tags.Add(key, doc.Tags[key]);
            this.InterpolationMode = doc.InterpolationMode;
            this.SmoothingMode = doc.SmoothingMode;
            this.ViewScaleX = doc.ViewScaleX;
            this.ViewScaleY = doc.ViewScaleY;
            this.Pages.AddRange(doc.Pages);
            // AddRange has just made the last page the only selection. Clearing and refilling
            // replaces that with the saved selection; indices outside the page range are dropped
            // by SelectedIndexCollection.Add.
            this.SelectedPageIndices.Clear();
            this.SelectedPageIndices.AddRange(doc.SelectedPageIndices);
        }

        /// <summary>
        /// DrawDoc programları için serileştirme ifadelerini alır.
        /// </summary>
        /// <param name="info">Serilestirme bilgisi</param>
        /// <param name="context">Serilestirme içeriği</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Each page is stored under its own key, "Page0", "Page1" and so on, next to
            // PageCount, instead of storing the collection object. The serialization constructor
            // rebuilds the list from exactly these keys. The selection is stored as a plain int
            // array.
            base.GetObjectData(info, context);
            info.AddValue("InterpolationMode", InterpolationMode);
            info.AddValue("SmoothingMode", this.SmoothingMode);
            info.AddValue("ViewScaleX", ViewScaleX);
            info.AddValue("ViewScaleY", ViewScaleY);
            info.AddValue("PageCount", Pages.Count);
            for (int i = 0; i < Pages.Count; i++)
                info.AddValue("Page" + i, Pages[i]);
            info.AddValue("SelectedIndices", SelectedPageIndices.ToArray());
        }

        /// <summary>
        /// Serializable nesnelari için ifadelerini alır.
        /// </summary>
        /// <param name="info">Serileştirme bilgisi</param>
        /// <param name="context">Serileştirme içeriği</param>
        DrawDoc(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Values are fetched by key, so their order does not matter. These setters run while
            // Pages is still null; the null guards in the setters skip the page loops.
            InterpolationMode = (System.Drawing.Drawing2D.InterpolationMode)info.GetValue("InterpolationMode", typeof(System.Drawing.Drawing2D.InterpolationMode));
            SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)info.GetValue("SmoothingMode", typeof(System.Drawing.Drawing2D.SmoothingMode));
            ViewScaleX = info.GetSingle("ViewScaleX");
            ViewScaleY = info.GetSingle("ViewScaleY");
            // All three collections must exist before the first page is added. Adding a page sets
            // ActivePageIndex, which clears and fills SelectedPageIndices, and that in turn
            // updates SelectedPages.
            Pages = new DrawPageCollection(this);
            SelectedPageIndices = new SelectedIndexCollection(this);
            SelectedPages = new SelectedPageCollection(this);
            int n = info.GetInt32("PageCount");
            // Each Add runs DrawPageCollection.Init, which reapplies the document settings read
            // above and hooks page events. A page already present is replaced by its clone.
            for (int i = 0; i < n; i++)
                Pages.Add((DrawPage)info.GetValue("Page" + i, typeof(DrawPage)));
            // The adds above left the last page selected. That selection is discarded and the
            // saved one restored; indices no longer valid for the page count are skipped.
            SelectedPageIndices.Clear();
            SelectedPageIndices.AddRange((int[])info.GetValue("SelectedIndices", typeof(int[])));
        }

        /// <summary>
        /// DrawDoc çizim düzeyi için bildirim ifadelerini başlatmaktadır.
        /// </summary>
        /// <param name="size">İstenilen Size düzeyi.</param>
        /// <param name="color">İstenilen renk değeri.</param>
        public DrawDoc(Size size, Color color)
            : this()
        {
            // The single page is added through Pages.Add, so it becomes the active and only
            // selected page.
            this.Pages.Add(new DrawPage(size, color));
        }

        /// <summary>
        /// DrawDoc çizim düzeyi için bildirim ifadelerini başlatmaktadır.
        /// </summary>
        public DrawDoc()
            : base()
        {
            // The collection creation order matters for the same reason as in the serialization
            // constructor: every page addition touches all three.
            this.Pages = new DrawPageCollection(this);
            this.SelectedPageIndices = new SelectedIndexCollection(this);
            this.SelectedPages = new SelectedPageCollection(this);
        }

        /// <summary>
        /// Svbd dosyasındaki içeriğinden bildirim ifadelerini alır
        /// </summary>
        /// <param name="uri">URI Kaynağı</param>
        public DrawDoc(Uri uri)
            : base(uri)
        {
            // Only records the source through the base constructor; reading happens later in Load.
            this.Pages = new DrawPageCollection(this);
            this.SelectedPageIndices = new SelectedIndexCollection(this);
            this.SelectedPages = new SelectedPageCollection(this);
        }

        /// <summary>
        /// String yolundaki içeriğinden bir nesne üretir.
        /// </summary>
        /// <param name="path">DrawDoc sınıfının dosya yolu.</param>
        public DrawDoc(string path)
            : base(path)
        {
            this.Pages = new DrawPageCollection(this);
            this.SelectedPageIndices = new SelectedIndexCollection(this);
            this.SelectedPages = new SelectedPageCollection(this);
        }

        /// <summary>
        /// DrawDoc objesi mevcut çizim düzeyi için bildirim ifadelerini alıyor.
        /// </summary>
        /// <param name="doc">DrawDoc ifadelerini almak için çizim düzeyi.</param>
        public DrawDoc(DrawDoc doc)
            : base(doc)
        {
            // Each page is copied with the DrawPage copy constructor, so the two documents share
            // no page objects. The selection is not copied: after the loop the last page is the
            // active one, because every Add selects it.
            this.Pages = new DrawPageCollection(this);
            this.SelectedPageIndices = new SelectedIndexCollection(this);
            this.SelectedPages = new SelectedPageCollection(this);
            this.InterpolationMode = doc.InterpolationMode;
            this.SmoothingMode = doc.SmoothingMode;
            this.ViewScaleX = doc.ViewScaleX;
            this.ViewScaleY = doc.ViewScaleY;
            foreach (DrawPage page in doc.Pages)
                this.Pages.Add(new DrawPage(page));
        }

        /// <summary>
        /// DrawDoc nesnesinden bildirim ifadelerinin kopyalarını alır.
        /// </summary>
        /// <returns>Kopyalanan DrawDoc nesnesi.</returns>
        public override Document Clone()
        {
            // Produces an independent copy through the DrawDoc copy constructor, pages included,
            // but not the selection.
            return new DrawDoc(this);
        }

        /// <summary>
        /// Canvas controller üzerindeki cizimi temsilen depolar.
        /// </summary>
        public DrawPageCollection Pages { get; private set; }

        /// <summary>
        /// Sınıftan bir düzleme etiketi ekler.
        /// </summary>
        public event EventHandler ActivePageIndexChanged;

        /// <summary>
        /// Sınfıtan bir değişim düzeyi ekler.
        /// </summary>
        public event DrawDocEventHandler Changed;

        /// <summary>
        /// Sınfıtan bir ölçek düzleme ekler.
        /// </summary>
        public event DrawDocEventHandler ScaleChanged;

        /// <summary>
        /// Sınfıtan bir görünüm düzelem ekler.
        /// </summary>
        public event DrawDocEventHandler ViewChanged;

        /// <summary>
        /// DrawDoc nesnesinden tüm cizimlerin temizlemesi kısmıdır.
        /// </summary>
        public override void Dispose()
        {
            // Pages are disposed before the base document is released.
            foreach (DrawPage page in Pages)
                page.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// DrawDoc çizimleri dosya olarak kaydetmek içindir. 
        /// </summary>
        /// <param name="path">Dosya Kaydetmek için yol</param>
        public override void Save(string path)
        {
            // The extension decides the output and is matched case-insensitively. An unknown
            // extension writes nothing here, but base.Save still runs at the end.
            string ext = System.IO.Path.GetExtension(path);
            string dir = System.IO.Path.GetDirectoryName(path);
            string title = System.IO.Path.GetFileNameWithoutExtension(path);
            switch (ext.ToLower())
            {
                case ".svbd":
                    {
                        // FileMode.Create overwrites an existing file. Serialize goes through
                        // GetObjectData, so the file holds the keys that the serialization
                        // constructor expects.
                        IFormatter fmt = new BinaryFormatter();
                        using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                            fmt.Serialize(fs, this);
                    }
                    break;
                case ".bmp":
                case ".dib":
                case ".rle":
                    // One file per page. A single page keeps the given name; several pages get a
                    // 1-based suffix before the extension. For example, "pic.bmp" with three pages
                    // becomes pic1.bmp, pic2.bmp and pic3.bmp in the same folder.
                    for (int i = 0; i < Pages.Count; i++)
                        Pages[i].Save(System.IO.Path.Combine(dir, Pages.Count == 1 ? title + ext : title + (i + 1) + ext));
                    break;
                case ".jpg":
                case ".jpeg":
                case ".jpeg2000":
                case ".jpe":
                case ".jfif":
                    for (int i = 0; i < Pages.Count; i++)
                        Pages[i].Save(System.IO.Path.Combine(dir, Pages.Count == 1 ? title + ext : title + (i + 1) + ext));
                    break;
                case ".png":
                    for (int i = 0; i < Pages.Count; i++)
                        Pages[i].Save(System.IO.Path.Combine(dir, Pages.Count == 1 ? title + ext : title + (i + 1) + ext));
                    break;
                case ".ico":
                    for (int i = 0; i < Pages.Count; i++)
                        Pages[i].Save(System.IO.Path.Combine(dir, Pages.Count == 1 ? title + ext : title + (i + 1) + ext));
                    break;
                case ".exif":
                case ".exf":
                    for (int i = 0; i < Pages.Count; i++)
                        Pages[i].Save(System.IO.Path.Combine(dir, Pages.Count == 1 ? title + ext : title + (i + 1) + ext));
                    break;
                case ".emf":
                    for (int i = 0; i < Pages.Count; i++)
                        Pages[i].Save(System.IO.Path.Combine(dir, Pages.Count == 1 ? title + ext : title + (i + 1) + ext));
                    break;
                case ".wmf":
                    for (int i = 0; i < Pages.Count; i++)
                        Pages[i].Save(System.IO.Path.Combine(dir, Pages.Count == 1 ? title + ext : title + (i + 1) + ext));
                    break;
                // With several pages, the first page's image opens the file as a multi-frame GIF,
                // each further page is appended as a time frame, and a final flush closes it. With
                // one page a plain GIF is written. With no pages the loop never runs and nothing
                // is written.
                case ".gif":
                    EncoderParameters ep;
                    Image img = null;
                    for (int i = 0; i < Pages.Count; i++)
                    {
                        if (i == 0)
                        {
                            // img stays the first page's image for the whole export, because
                            // SaveAdd appends frames to the file that this image opened.
                            img = Pages[0].ToImage();
                            if (Pages.Count > 1)
                            {
                                ep = new EncoderParameters(1);
                                ep.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                                // The encoder is found by MIME type, because multi-frame saving
                                // needs an ImageCodecInfo rather than an ImageFormat.
                                img.Save(path, GetImageCodecInfo("image/gif"), ep);
                            }
                            else
                                img.Save(path, ImageFormat.Gif);
                        }
                        else
                        {
                            ep = new EncoderParameters(1);
                            ep.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionTime);
                            img.SaveAdd(Pages[i].ToImage(), ep);
                        }
                    }
                    // The flush call writes out the frames queued by SaveAdd. It is needed only
                    // when several frames were written, so a single page skips it.
                    if (Pages.Count > 1)
                    {
                        ep = new EncoderParameters(2);
                        ep.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
                        ep.Param[1] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.LastFrame);
                        img.SaveAdd(ep);
                    }
                    // Disposing the first image releases the output file. It comes after the
                    // flush, because disposing earlier would end the file before all frames are
                    // written.
                    if (img != null)
                        img.Dispose();
                    break;
                case ".tif":
                case ".tiff":
                    // Mirrors the GIF path, but pages are added as TIFF page frames instead of
                    // time frames. img is reassigned because it was declared in the GIF case, and
                    // switch cases share one scope.
                    img = null;
                    for (int i = 0; i < Pages.Count; i++)
                    {
                        if (i == 0)
                        {
                            img = Pages[0].ToImage();
                            if (Pages.Count > 1)
                            {
                                ep = new EncoderParameters(1);
                                ep.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                                img.Save(path, GetImageCodecInfo("image/tiff"), ep);
                            }
                            else
                                img.Save(path, ImageFormat.Tiff);
                        }
                        else
                        {
                            ep = new EncoderParameters(1);
                            ep.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                            img.SaveAdd(Pages[i].ToImage(), ep);
                        }
                    }
                    if (Pages.Count > 1)
                    {
                        ep = new EncoderParameters(2);
                        ep.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
                        ep.Param[1] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.LastFrame);
                        img.SaveAdd(ep);
                    }
                    if (img != null)
                        img.Dispose();
                    break;
                default:
                    break;
            }
            base.Save(path);
        }

        /// <summary>
        /// Searches the installed encoders for the first one whose MIME type matches, ignoring
        /// case. It returns null when none matches, and that null is passed on to Image.Save.
        /// </summary>
        private static ImageCodecInfo GetImageCodecInfo(string encoder)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            foreach (ImageCodecInfo ici in encoders)
                if (ici.MimeType.Equals(encoder, StringComparison.InvariantCultureIgnoreCase))
                    return ici;
            return null;
        }

        /// <summary>
        /// DrawDoc ile alakalı olan filtre ifadelerini alır.
        /// </summary>
        public static string FilterString
        {
            get
            {
                // Exactly one pattern is offered, matching the single extension accepted by
                // IsSupportedFormat.
                return "*.svbd";
            }
        }
        /// <summary>
        /// DrawDoc çizimlerine ilişkili olan dosya uzantısı doğruluğunu sağlar.
        /// </summary>
        /// <param name="path">Dosyanın kontrolünü sağlamak için gerekli olan yol.</param>
        public static bool IsSupportedFormat(string path)
        {
            // Only the extension is checked, in lower case, so "A.SVBD" passes. A path with no
            // extension yields an empty extension and fails.
            List<string> extensions = new List<string>(new string[] { ".svbd" });
            return extensions.Contains(System.IO.Path.GetExtension(path).ToLower());
        }

        /// <summary>
        /// Yazdırma düzeylerini alır ve ayırır.
        /// </summary>
        public override void CalculateMaximumPage()
        {
            // The printable area is the paper size minus the margins, with width and height
            // swapped in landscape. For each page, tiles across = (int)(left + width) / printable
            // width + 1, with integer division, and the same rule gives tiles down. Selection
            // printing uses SelectedRegion instead of the view bounds. For example, a 700×1000
            // area and bounds X 0, width 1500, Y 0, height 900 give 3 × 1 = 3 tiles; a width of
            // exactly 1400 also gives 1400/700 + 1 = 3.
            int n = 0;
            PrintRange pr = DefaultPageSettings.PrinterSettings.PrintRange;
            Size size = new Size(DefaultPageSettings.PaperSize.Width - DefaultPageSettings.Margins.Left - DefaultPageSettings.Margins.Right,
                DefaultPageSettings.PaperSize.Height - DefaultPageSettings.Margins.Top - DefaultPageSettings.Margins.Bottom);
            if (DefaultPageSettings.Landscape) size = new Size(size.Height, size.Width);
            foreach (DrawPage page in Pages)
            {
                int x = (int)((pr == PrintRange.Selection ? page.SelectedRegion.Left : page.GetViewBounds().X) +
                    (pr == PrintRange.Selection ? page.SelectedRegion.Width : page.GetViewBounds().Width)) / size.Width + 1;
                int y = (int)((pr == PrintRange.Selection ? page.SelectedRegion.Top : page.GetViewBounds().Y) +
                    (pr == PrintRange.Selection ? page.SelectedRegion.Height : page.GetViewBounds().Height)) / size.Height + 1;
                n = n + x * y;
            }
            // The sum of tiles over all pages becomes both the maximum and the last page offered
            // for printing.
            PrinterSettings.MaximumPage = PrinterSettings.ToPage = n;
        }

        public override PageSettings DefaultPageSettings
        {
            get
            {
                return base.DefaultPageSettings;
            }
            set
            {
                // Recounting tiles whenever new settings are assigned keeps the page limits in
                // step with the paper size, margins and orientation.
                base.DefaultPageSettings = value;
                CalculateMaximumPage();
            }
        }

        /// <summary>
        /// Total number of OnPrintPage calls for the job, that is tiles in range times copies. It
        /// is set in OnBeginPrint and compared with printPageCounter to end the job.
        /// </summary>
        int needPages;

        /// <summary>
        /// For a non-negative x this equals x % y. For example, (5, 3) gives 2 and (2, 3) gives 2.
        /// A zero y with a non-negative x throws DivideByZeroException.
        /// </summary>
        int GetRemainder(int x, int y)
        {
            return x < y ? x : x % y;
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            // fromPage and toPage are zero-based tile numbers over all pages, the same numbering
            // used by OnPrintPage. Selection and CurrentPage take the active, last-selected, page
            // index for both ends. They index the last element, so with an empty selection the
            // access at index -1 throws.
            PrintRange pr = DefaultPageSettings.PrinterSettings.PrintRange;
            switch (pr)
            {
                case PrintRange.AllPages:
                    fromPage = 0;
                    toPage = DefaultPageSettings.PrinterSettings.MaximumPage - 1;
                    break;
                case PrintRange.Selection:
                    fromPage = SelectedPageIndices[SelectedPageIndices.Count - 1];
                    toPage = SelectedPageIndices[SelectedPageIndices.Count - 1];
                    break;
                case PrintRange.CurrentPage:
                    fromPage = SelectedPageIndices[SelectedPageIndices.Count - 1];
                    toPage = SelectedPageIndices[SelectedPageIndices.Count - 1];
                    break;
                case PrintRange.SomePages:
                    // The print dialog numbers from 1, so both ends are shifted to zero-based.
                    fromPage = DefaultPageSettings.PrinterSettings.FromPage - 1;
                    toPage = DefaultPageSettings.PrinterSettings.ToPage - 1;
                    break;
            }
            copies = DefaultPageSettings.PrinterSettings.Copies;
            imgCount = frmCount = 0;
            Size size = new Size(DefaultPageSettings.PaperSize.Width - DefaultPageSettings.Margins.Left - DefaultPageSettings.Margins.Right,
                DefaultPageSettings.PaperSize.Height - DefaultPageSettings.Margins.Top - DefaultPageSettings.Margins.Bottom);
            if (DefaultPageSettings.Landscape) size = new Size(size.Height, size.Width);
            // The tile counts use the same arithmetic as CalculateMaximumPage. They are stored per
            // page so OnPrintPage can turn a tile number back into a page, row and column.
            howmanyX = new int[Pages.Count];
            howmanyY = new int[Pages.Count];
            framePages = new int[Pages.Count];
            int tempCount = 0;
            for (int i = 0; i < Pages.Count; i++)
            {
                DrawPage page = Pages[i];
                RectangleF bounds = page.GetViewBounds();
                howmanyX[i] = (int)((pr == PrintRange.Selection ? page.SelectedRegion.Left : bounds.X) +
                    (pr == PrintRange.Selection ? page.SelectedRegion.Width : bounds.Width)) / size.Width + 1;
                howmanyY[i] = (int)((pr == PrintRange.Selection ? page.SelectedRegion.Top : bounds.Y) +
                    (pr == PrintRange.Selection ? page.SelectedRegion.Height : bounds.Height)) / size.Height + 1;
                framePages[i] = howmanyX[i] * howmanyY[i];
                tempCount += framePages[i];
            }
            // Both ends are limited to copies × total tiles − 1. For example, 4 tiles and 2 copies
            // cap any end at 7, so a toPage of 10 becomes 7.
            fromPage = fromPage < (copies * tempCount) ? fromPage : copies * tempCount - 1;
            toPage = toPage < (copies * tempCount) ? toPage : copies * tempCount - 1;
            // Every tile in the range is printed once per copy. For example, tiles 0 to 3 with 2
            // copies need 8 calls.
            int nPage = toPage - fromPage + 1;
            needPages = nPage * copies;
            base.OnBeginPrint(e);
        }

        /// <summary>
        /// Rendered view images keyed by page index. Each page is rendered once and reused for all
        /// its tiles and copies; OnEndPrint disposes them.
        /// </summary>
        Dictionary<int, Image> printImages = new Dictionary<int, Image>();

        /// <summary>
        /// Shared print state: OnBeginPrint fills it and OnPrintPage reads it, so OnBeginPrint must
        /// run first in each job. frameNum is the page whose tile is being printed.
        /// </summary>
        int frameNum, fromPage, toPage, imgCount, frmCount;
        int[] howmanyX, howmanyY, framePages;
        int copies;

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            PrintRange pr = DefaultPageSettings.PrinterSettings.PrintRange;
            int j = 0, i = 0;
            // Collated printing cycles the counter through the range. For example, with tiles 0 to
            // 3, counter 5 gives 5 % 4 = 1, so the second copy starts over. Uncollated copies
            // repeat each tile: with 2 copies, counters 4 and 5 both give tile 2.
            int order = GetRemainder(printPageCounter, toPage - fromPage + 1) + fromPage;
            if (copies > 1 && !DefaultPageSettings.PrinterSettings.Collate)
                order = printPageCounter / copies + fromPage;
            // The page of the frame to print and the frame's place on it follow from order alone, whichever copy is printed.
            for (imgCount = 0, frmCount = order; frmCount >= framePages[imgCount]; imgCount++)
                frmCount -= framePages[imgCount];
            // After the loop, imgCount is the page holding tile order and frmCount the tile's
            // index within that page. For example, framePages {3, 2} with order 4 subtracts 3,
            // which leaves page 1, tile 1.
            frameNum = imgCount;
            int tempOrder = frmCount;
            // Tiles run row by row. i is the row and j the column; with 3 tiles across, tile 4 is
            // row 1, column 1.
            i = tempOrder / howmanyX[imgCount];
            j = tempOrder - i * howmanyX[imgCount];
            RectangleF srcRect = RectangleF.Empty;
            RectangleF destRect = RectangleF.Empty;
            // The source window moves across the page image one margin-sized step per column and
            // row. In Selection mode it also starts at the selected region's origin. There its
            // size is the whole selected region, not a single margin-sized tile.
            srcRect = new RectangleF((pr == PrintRange.Selection ? Pages[frameNum].SelectedRegion.X : 0) + j * e.MarginBounds.Width,
                        (pr == PrintRange.Selection ? Pages[frameNum].SelectedRegion.Y : 0) + i * e.MarginBounds.Height,
                        pr == PrintRange.Selection ? Pages[frameNum].SelectedRegion.Width : e.MarginBounds.Width,
                        pr == PrintRange.Selection ? Pages[frameNum].SelectedRegion.Height : e.MarginBounds.Height);
            // The destination starts at the top-left of the margin area. When the source is larger
            // than that area, which can happen in Selection mode, DrawImage scales it down to fit;
            // otherwise source and destination sizes are the same.
            destRect = new RectangleF(new PointF(e.MarginBounds.Location.X, e.MarginBounds.Location.Y),
                   new SizeF(Math.Min(srcRect.Width, e.MarginBounds.Width), Math.Min(srcRect.Height, e.MarginBounds.Height)));
            Image img;
            // Rendering happens only the first time a page is needed in this job.
            if (!printImages.ContainsKey(frameNum))
                printImages[frameNum] = Pages[frameNum].ToViewImage();
            img = printImages[frameNum];
            e.Graphics.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
            // The counter is post-incremented, so the old value is compared. With needPages 8, the
            // call that sees counter 7 ends the job.
            e.HasMorePages = (printPageCounter++) != needPages - 1;
        }


        protected override void OnEndPrint(PrintEventArgs e)
        {
            // Cached images are released after the base handling. The cache is emptied so the next
            // job renders pages with their current content.
            base.OnEndPrint(e);
            foreach (Image img in printImages.Values)
                img.Dispose();
            printImages.Clear();
        }

        /// <summary>
        /// Şu anki çizim metodlarının düzeylerini DrawDoc çizim dosyalarından alır.
        /// </summary>
        public SelectedIndexCollection SelectedPageIndices { get; private set; }

        /// <summary>
        /// Şu anki çizim metodlarının düzeylerini DrawDoc çizim dosyalarından alır.
        /// </summary>
        public SelectedPageCollection SelectedPages { get; private set; }

        /// <summary>
        /// Çizim ekranı üzerindeki çizimlerin deposu
        /// </summary>
        public DrawPage ActivePage
        {
            // Returns null when nothing is selected. The setter passes IndexOf, and an unknown
            // page gives -1, which clears the selection without selecting anything.
            get { return ActivePageIndex < 0 ? null : Pages[ActivePageIndex]; }
            set { ActivePageIndex = Pages.IndexOf(value); }
        }

        /// <summary>
        /// Sınıf üzerindeki aktif düzleme indexlerini alır.
        /// </summary>
        public int ActivePageIndex
        {
            // Aktif indis olarak seçilmiş öğenin sonuncusunu al
            get { return SelectedPageIndices.Count <= 0 ? -1 : SelectedPageIndices[SelectedPageIndices.Count - 1]; }

            // Seçili olan dizinleri temizleyip verilen indisi seçme sureci
            set
            {
                // Assigning the current active index does nothing. Otherwise the whole selection
                // is replaced by this one index, and an out-of-range value, -1 included, leaves
                // the selection empty. Only the Add step raises ActivePageIndexChanged; clearing
                // alone raises nothing.
                if (ActivePageIndex != value)
                {
                    SelectedPageIndices.Clear();
                    if (value >= 0 && value < Pages.Count) SelectedPageIndices.Add(value);
                }
            }
        }

        /// <summary>
        /// Belge salt okunur değilse ve yüklenmişse değiştirilmiş olarak işaretler ve Changed olayını tetikler.
        /// </summary>
        public override void Change()
        {
            // Every page's Changed event arrives here through DrawPageChanged, so page edits go
            // through the same read-only and loaded checks. The payload is a snapshot array, so
            // later selection changes do not alter it.
            if (!ReadOnly && IsLoaded)
            {
                Modified = true;
                if (Changed != null)
                    Changed(this, new DrawDocEventArgs(this, DrawDocState.Changed, SelectedPageIndices.ToArray()));
            }
        }

        /// <summary>
        /// Bunu çizim sınıfının boş bir düzelemsi Eğer bir şey bulunmamış ise bledirim sağlar.
        /// </summary>
        public override bool IsEmpty
        {
            // Only the page count matters; a document of blank pages is not empty.
            get { return Pages.Count == 0; }
        }

        /// <summary>
        /// DrawDoc çizim dosyasindaki içeriğinden seçilmiş olan indisleri kontrol eder.
        /// </summary>
        public sealed class SelectedIndexCollection : List<int>
        {
            /// <summary>
            /// Bu sınıf içerisindeki çizim dosyaları için Document özelliği verir.
            /// </summary>
            DrawDoc Document { get; set; }

            /// <summary>
            /// DrawDoc çizimleri dosyalarındaki localindeki bilgilerden indis değerlerini oluşturur.
            /// </summary>
            /// <param name="doc">DrawDoc objesi</param>
            internal SelectedIndexCollection(DrawDoc doc)
            {
                // The owning document supplies both the page count used for range checks and the
                // SelectedPages list kept in step with these indices.
                Document = doc;
            }

            /// <summary>
            /// Per-instance lock held by Add and Remove. Clear does not take it, and AddRange takes
            /// it once per item through Add.
            /// </summary>
            object lockObject = new object();

            new public void Add(int item)
            {
                lock (lockObject)
                {
                    // Negative, too-large and already present indices are ignored without error.
                    // Because the range is checked against Document.Pages, pages must be added
                    // before a saved selection is restored, as Init and the serialization
                    // constructor do. The event sender is this collection, not the document.
                    if (item >= 0 && item < Document.Pages.Count && !Contains(item))
                    {
                        base.Add(item);
                        Document.SelectedPages.Add(Document.Pages[item]);
                        if (Document.ActivePageIndexChanged != null)
                            Document.ActivePageIndexChanged(this, new EventArgs());
                    }
                }
            }

            /// <summary>
            /// DrawDoc çizimleri Dosyalarındaki "çekmece" kısmına bir indis kümesi nesnesi ekler.
            /// </summary>
            /// <param name="collection">istediğiniz değer.</param>
            public void AddRange(IEnumerable<int> collection)
            {
                // Each index goes through Add's checks, in order. For example, {2, 5, 2} with
                // three pages selects only 2.
                foreach (int i in collection)
                    Add(i);
            }

            /// <summary>
            /// DrawDoc çizim düzeylerinde aktif düzey bilgisini veren "çekmece" sınıfını temizler.
            /// </summary>
            new public void Clear()
            {
                // Hides List.Clear and also empties SelectedPages; no event is raised. Because
                // these members hide rather than override, a call made through a List<int>
                // reference runs the base method and skips the mirroring.
                base.Clear();
                Document.SelectedPages.Clear();
            }

            /// <summary>
            /// Var olan "çekmece" kısmındaki değerini kaldırır eğer ki "içinde" bulunuyor ise....
            /// </summary>
            /// <param name="item">Kaldırılmak istenen değer.</param>
            new public void Remove(int item)
            {
                // The page removed from SelectedPages is found by looking up Document.Pages at
                // this index. The index must therefore still refer to the same page in Pages when
                // this runs.
                lock (lockObject)
                {
                    if (Contains(item))
                    {
                        base.Remove(item);
                        Document.SelectedPages.Remove(Document.Pages[item]);
                        if (Document.ActivePageIndexChanged != null)
                            Document.ActivePageIndexChanged(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// List of the selected DrawPage objects. SelectedIndexCollection adds and removes entries
        /// here together with the matching indices. It adds no behaviour of its own to
        /// List&lt;DrawPage&gt;.
        /// </summary>
        public sealed class SelectedPageCollection : List<DrawPage>
        {
            /// <summary>
            /// DrawDoc çizim dosyası içerisindeki DrawPage objesi
            /// </summary>
            DrawDoc Document { get; set; }

            /// <summary>
            /// lockObject nesnesi
            /// </summary>
            object lockObject = new object();

            /// <summary>
            /// DrawPage çizimlerinden aktif olanları bir nesne oluşturarak ilişkilendirme işlevselliğidir.
            /// </summary>
            /// <param name="doc">DrawDoc sınıfının nesnesi örneklendirilir.</param>
            internal SelectedPageCollection(DrawDoc doc)
            {
                Document = doc;
            }
        }

        /// <summary>
        /// Every insertion path runs Init, which registers the page by ID, applies the document's
        /// rendering settings and hooks its events. When the document is loaded, each mutation sets
        /// Modified and raises Changed with a state and an index payload.
        /// </summary>
        [Serializable()]
        public sealed class DrawPageCollection : List<DrawPage>
        {
            /// <summary>
            /// DrawDoc çizim dosyaları için nesne
            /// </summary>
            DrawDoc Document { get; set; }

            /// <summary>
            /// Yüklenen DrawDoc dosyasındaki DrawPage çizimlerini 
            /// dictionary sınıfına ekler ve işlevselliği için.
            /// </summary>
            Dictionary<string, DrawPage> PageDictionary { get; set; }

            /// <summary>
            /// lockObject DrawDoc çizim dosyaları için nesnedir.
            /// </summary>
            object lockObject = new object();

            /// <summary>
            /// DrawDoc çizim düzeyi için bir nesne oluşturulmaktadır.
            /// </summary>
            /// <param name="doc">Şu anki çizim düzeyinin objesi</param>
            internal DrawPageCollection(DrawDoc doc)
                : base()
            {
                Document = doc;
                // Maps page ID to page for this[string] and Contains(string). It is kept alongside
                // the list on every insert, replacement and removal.
                PageDictionary = new Dictionary<string, DrawPage>();
            }

            /// <summary>
            /// DrawDoc çizim dosyalarına seçili azalan düzleme ekler.
            /// </summary>
            /// <param name="collection">DrawPage'in koleksiyonu</param>
            public void AddRange(IEnumerable<DrawPage> collection)
            {
                // The incoming sequence is enumerated several times: to append, to run Init and to
                // count. The payload is {first new index, count}; for example, 3 existing pages
                // plus 2 new gives {3, 2}. Unlike Add, a page already in the list is not cloned
                // here.
                lock (lockObject)
                {
                    base.AddRange(collection);
                    foreach (DrawPage page in collection)
                        Init(page);
                    Document.ActivePageIndex = Count - 1;
                    if (Document.IsLoaded)
                    {
                        Document.Modified = true;
                        if (Document.Changed != null)
                            Document.Changed(Document, new DrawDocEventArgs(Document, DrawDocState.Inserted, new int[] { Count - collection.Count(), collection.Count() }));
                    }
                }
            }

            /// <summary>
            /// DrawDoc çizim dosyalarına belirtilmiş indeksten itibaren düzleme ekler.
            /// </summary>
            /// <param name="index">Eklenmek istenen indeks</param>
            /// <param name="item">DrawPage'in öğesi</param>
            public void Insert(int index, DrawPage item)
            {
                lock (lockObject)
                {
                    // The new page becomes the active one, and the payload is {index, 1}.
                    base.Insert(index, item);
                    Init(item);
                    Document.ActivePageIndex = index;
                    if (Document.IsLoaded)
                    {
                        Document.Modified = true;
                        if (Document.Changed != null)
                            Document.Changed(Document, new DrawDocEventArgs(Document, DrawDocState.Inserted, new int[] { index, 1 }));
                    }
                }
            }

            /// <summary>
            /// DrawDoc çizim dosyalarına belirttiğimiz indisten itibaren koleksiyonları ekler.
            /// </summary>
            /// <param name="index">Eklenmek istenen indis</param>
            /// <param name="collection">DrawPage'in koleksiyonu</param>
            public void InsertRange(int index, IEnumerable<DrawPage> collection)
            {
                lock (lockObject)
                {
                    // The last inserted page becomes active. For example, inserting three pages at
                    // index 2 makes page 4 active; the payload is {2, 3}.
                    base.InsertRange(index, collection);
                    foreach (DrawPage page in collection)
                        Init(page);
                    Document.ActivePageIndex = index + collection.Count() - 1;
                    if (Document.IsLoaded)
                    {
                        Document.Modified = true;
                        if (Document.Changed != null)
                            Document.Changed(Document, new DrawDocEventArgs(Document, DrawDocState.Inserted, new int[] { index, collection.Count() }));
                    }
                }
            }

            /// <summary>
            /// DrawDoc çizim düzeyinde verilen indisteki çizimi kaldırır.
            /// </summary>
            /// <param name="index">Kaldırılmak istenen indis</param>
            public void RemoveAt(int index)
            {
                lock (lockObject)
                {
                    // A negative index, such as -1 from Remove with an unknown page, is ignored.
                    // An index past the end throws when the page's ID is looked up.
                    if (index >= 0)
                    {
                        PageDictionary.Remove(this[index].ID);
                        base.RemoveAt(index);
                        // If the active index was 0 or none, the new active page is 0 when pages
                        // remain, or -1 when none remain. Otherwise an active page at or after the
                        // removed position moves back one. For example, active 3 with 1 removed
                        // becomes 2; active 3 with 5 removed stays 3.
                        if (Document.ActivePageIndex - 1 < 0)
                        {
                            if (Count > 0) Document.ActivePageIndex = 0;
                            else Document.ActivePageIndex = -1;
                        }
                        else if (Document.ActivePageIndex >= index)
                            Document.ActivePageIndex = Document.ActivePageIndex - 1;
                        if (Document.IsLoaded)
                        {
                            Document.Modified = true;
                            if (Document.Changed != null)
                                Document.Changed(Document, new DrawDocEventArgs(Document, DrawDocState.Removed, new int[] { index }));
                        }
                    }
                }
            }

            /// <summary>
            /// Belirttiğimiz nesneyi DrawDoc çizim düzeyinden çıkarır.
            /// </summary>
            /// <param name="item">Kaldırılmak istenen çizim</param>
            new public void Remove(DrawPage item)
            {
                // IndexOf returns -1 for a page not in the list, which RemoveAt ignores.
                RemoveAt(IndexOf(item));
            }

            /// <summary>
            /// Cizim sınıfında var olan düzleme temelsi.
            /// </summary>
            new public void Clear()
            {
                lock (lockObject)
                {
                    base.Clear();
                    PageDictionary.Clear();
                    // Setting -1 empties the selection and SelectedPages.
                    Document.ActivePageIndex = -1;
                    if (Document.IsLoaded)
                    {
                        Document.Modified = true;
                        if (Document.Changed != null)
                            Document.Changed(Document, new DrawDocEventArgs(Document, DrawDocState.Cleared, null));
                    }
                }
            }

            /// <summary>
            /// Belirttiğimiz indis değerinde olan çizimi getirir.
            /// </summary>
            /// <param name="index">Belirtilmek istenen indis</param>
            new public DrawPage this[int index]
            {
                get { return base[index]; }
                set
                {
                    // The old page is unregistered and its handlers detached before it is
                    // replaced. Otherwise its events would still reach this document. The
                    // selection is left unchanged, and the payload is {index}.
                    if (PageDictionary.ContainsKey(this[index].ID))
                        PageDictionary.Remove(this[index].ID);
                    this[index].Changed -= DrawPageChanged;
                    this[index].SizeChanged -= DrawPageViewChanged;
                    this[index].ScaleChanged -= DrawPageViewChanged;
                    base[index] = value;
                    Init(value);
                    if (Document.IsLoaded)
                    {
                        Document.Modified = true;
                        if (Document.Changed != null)
                            Document.Changed(Document, new DrawDocEventArgs(Document, DrawDocState.Modified, new int[] { index }));
                    }
                }
            }

            /// <summary>
            /// Belirttiğimiz çizimin ID sini alır
            /// </summary>
            /// <param name="id">Çizimin ID</param>
            public DrawPage this[string id]
            {
                get
                {
                    // An unknown ID throws KeyNotFoundException from the dictionary;
                    // Contains(string) can check first.
                    return PageDictionary[id];
                }
            }

            /// <summary>
            /// Belirttiğimiz "çizim" ID içinde mevcut mu diye kontrol eder.
            /// </summary>
            /// <param name="pageID">Kontrol edilmek istenen çizim ID</param>
            public bool Contains(string pageID)
            {
                // Matches by ID through the dictionary, unlike the inherited Contains(DrawPage),
                // which compares page objects.
                return PageDictionary.ContainsKey(pageID);
            }

            /// <summary>
            /// DrawDoc çizim dosyaları için konantları listeye ekler.
            /// </summary>
            /// <param name="item">Eklenmek istenmen öğe</param>
            new public void Add(DrawPage item)
            {
                lock (lockObject)
                {
                    // If the page is already in the list, as judged by List.Contains, its clone is
                    // added in its place. This keeps one object from sitting twice in the list
                    // with shared event wiring.
                    if (base.Contains(item))
                        item = item.Clone();
                    base.Add(item);
                    Init(item);
                    // The added page becomes the only selected page, and the payload is {new
                    // index, 1}.
                    Document.ActivePageIndex = Count - 1;
                    if (Document.IsLoaded)
                    {
                        Document.Modified = true;
                        if (Document.Changed != null)
                            Document.Changed(Document, new DrawDocEventArgs(Document, DrawDocState.Inserted, new int[] { Count-1, 1 }));
                    }
                }
            }

            /// <summary>
            /// DrawDoc çizim dosyaları için değiştirme işlevselliği gösterir. Ön tanımlı özellik "EventHandle" değeridir.
            /// </summary>
            /// <param name="sender">Nesnenin gönderdiği yer</param>
            /// <param name="e">Verilenin özelliği</param>
            void DrawPageChanged(object sender, EventArgs e)
            {
                // Routes page edits through Document.Change, so a read-only or not-yet-loaded
                // document does not become modified.
                Document.Change();
            }

            void DrawPageViewChanged(object sender, EventArgs e)
            {
                // Size and scale changes raise ViewChanged instead of Changed, so they never mark
                // the document modified. The sender is this collection, and the payload is an
                // empty index array.
                if (Document.IsLoaded && Document.ViewChanged != null)
                    Document.ViewChanged(this, new DrawDocEventArgs(Document, DrawDocState.Changed, new int[0]));
            }

            void Init(DrawPage page)
            {
                // Assigning by key lets a later page with the same ID replace the earlier one in
                // the dictionary. The document's modes and scales overwrite the page's own values.
                PageDictionary[page.ID] = page;
                page.InterpolationMode = Document.InterpolationMode;
                page.SmoothingMode = Document.SmoothingMode;
                page.ViewScaleX = Document.ViewScaleX;
                page.ViewScaleY = Document.ViewScaleY;
                // Each handler is removed before it is added, so running Init again on the same
                // page leaves one subscription, not two duplicate calls.
                page.Changed -= DrawPageChanged;
                page.Changed += DrawPageChanged;
                page.SizeChanged -= DrawPageViewChanged;
                page.SizeChanged += DrawPageViewChanged;
                page.ScaleChanged -= DrawPageViewChanged;
                page.ScaleChanged += DrawPageViewChanged;
            }
        }
    }
}
