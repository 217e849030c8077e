/*
 * Represents an image document as a list of Bitmap copies, one for each frame. Load opens either a
 * local file or a web response stream, checks the extension with IsSupportedFormat, decodes the
 * image and copies its frames into Images before the stream closes, then returns the base Load
 * result. Clone and the copy constructor deep-copy every bitmap, and Dispose releases them before
 * base disposal. IsEmpty reports whether any frame was loaded, and the static filter properties
 * describe the accepted extensions.
 */
using DocOrg;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;

namespace ImageLib
{
    public sealed class ImageDoc : Document
    {
        #region Public Constructors

        public ImageDoc()
        {
            Images = new List<Image>();
        }

        public ImageDoc(Uri uri) : base(uri)
        {
            Images = new List<Image>();
        }

        public ImageDoc(string path) : base(path)
        {
            Images = new List<Image>();
        }

        /// <summary>
        /// Each source image is wrapped in a new Bitmap, so the copy owns its own bitmaps and
        /// disposing one document leaves the other usable.
        /// </summary>
        public ImageDoc(ImageDoc doc) : base(doc)
        {
            Images = new List<Image>();
            foreach (Image image in doc.Images)
            {
                Images.Add(new Bitmap(image));
            }
        }

        #endregion

        #region Public Methods

        public override Document Clone()
        {
            return new ImageDoc(this);
        }

        #endregion

        #region Public Properties

        public List<Image> Images { get; private set; } //private set을 하지 않으면 밖에서 쉽게 값을 바꾸게 된다.

        #endregion



        #region Overrides 
        /// <summary>
        /// Load를 다시 구현하여 실제로 이미지를 load하도록 구현
        /// 밖에서는 document의 타입만 알지, 어떤 타입의 document인지는 몰라서 
        /// 헬퍼 function이라는 것을 만든다.(isempty로 판단해서 한다.)
        /// </summary>
        public override bool Load() //virtual을 override 붙여서 재정의
        {
            // Loading is attempted only when the local file exists or a Uri is set; otherwise
            // Images stays unchanged and only the base result is returned.
            if (File.Exists(Path) || Uri != null)
            {
                if (IsSupportedFormat(Path))
                {
                    // Without a Uri the file is opened read-only but shares ReadWrite, so other
                    // processes writing it are not locked out; with a Uri the web response stream
                    // is read instead.
                    using (Stream stream =  (Uri == null) ?
                    new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) : WebRequest.Create(Uri).GetResponse().GetResponseStream())
                    {
                        // 이 블락 끝에서 stream이 dispose된다.
                        Image image = new Bitmap(stream);
                        // image frame : png, bmp, jpeg 등은 하나의 frame으로 구성 된다
                        // gif같은 경우에는 여러개의 frame으로 (움짤)
                        int frameCount = image.GetFrameCount(new FrameDimension(image.FrameDimensionsList[0]));
                        // Frames are counted along the first frame dimension, so a five-frame GIF
                        // adds five Bitmaps while a PNG adds one.
                        if (frameCount > 1)
                        {
                            for (int i = 0; i < frameCount; i++)
                            {
                                // SelectActiveFrame changes what new Bitmap(image) copies, so it
                                // must run before each Add.
                                image.SelectActiveFrame(new FrameDimension(image.FrameDimensionsList[0]), i);
                                Images.Add(new Bitmap(image));
                            }
                            image.Dispose(); 
                        }
                        else
                        {
                            Images.Add(new Bitmap(image)); //image는 stream이 있어야 쓸 수 있으므로 복사본을 넣고 image는 dispose 한다.
                            image.Dispose();
                        }
                    }
                }
            }
            // The base result is returned even when no image was added, so callers need IsEmpty to
            // tell whether frames were loaded.
            return base.Load();
        }

        /// <summary>
        /// Every bitmap is disposed before base Dispose, but the list still holds the disposed
        /// references afterwards.
        /// </summary>
        public override void Dispose()
        {
            foreach (Image image in Images)
            {
                image.Dispose();
            }
            base.Dispose();
        }

        public override bool IsEmpty { get { return Images.Count == 0; } }

        #endregion

        #region Static Methods, Properties

        public static bool IsSupportedFormat(string path)
        {
            //extension 확장자 명을 추출
            List<string> imageExtList = new List<string>
            {
                ".bmp",".dib",".rle",
                ".jpg",".jpeg",".jpeg2000",".jpe",".jfif",
                ".gif",
                ".tif",".tiff",
                ".png",
                ".ico",
                ".exif",".exf",//like jpg
                ".emf",".wmf",
                ".pcx"
            };
            // The extension is lowercased before lookup, so "photo.JPG" yields ".jpg" and matches.
            return imageExtList.Contains(System.IO.Path.GetExtension(path).ToLower());
        }

        public static string FilterString
        {
            get
            {
                return "*.bmp;*.dib;*.rle;*.jpeg2000;*.jre;*.jfif;*.jpg;*.jpeg;*.jpe;*.png;*.tiff;*.tif;*.gif;*.ico;*.exif;*.exf;*.emf;*.wmf;*.pcx";
            }
        }

        public static string FilterDescription
        {
            get { return "Image files"; }
        }

        #endregion


    }
}
