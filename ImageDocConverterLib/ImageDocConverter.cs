/*
 * Converts an ImageDoc into a DrawDoc with one page per entry in its Images, each page holding one
 * DrawImage built from a new Bitmap of that image, and supplies a file-dialog pattern and label
 * for image files.
 */
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using DocOrg;
using ImageLib;
using DrawLib;

namespace ImageDocConverterLib {
    ///<summary>画像変換器</summary>
    public class ImageDocConverter : DocConverter<ImageDoc> {
        ///<summary>ファイルフィルタ文字列</summary>
        public static string FilterString {
            get {
                // Semicolon-separated wildcard patterns, one per extension.
                return "*.bmp;*.dib;*.rle;*.jpeg2000;*.jre;*.jfif;*.jpg;*.jpeg;*.jpe;*.png;*.tiff;*.tif;*.gif;*.ico;*.exif;*.exf;*.emf;*.wmf;*.pcx";
            }
        }
        ///<summary>ファイルフィルタ説明文字列</summary>
        public static string FilterDescription {
            get {
                return "Image files";
            }
        }
        ///<summary>画像の各フレームを一枚のページにする</summary>
        public override T1 Convert<T1>(ImageDoc doc, params object[] parameters) {
            DrawDoc drawDoc = new DrawDoc(doc.Path);
            foreach (Image image in doc.Images)
                drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(new Bitmap(image)) }));
            // The "as" cast yields null when T1 is neither DrawDoc nor one of its base types.
            return drawDoc as T1;
        }
    }
}
