using System;
using System.Runtime.Remoting;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace DocOrg {
    /// <summary>
    /// データをコンバート・
    /// </summary>
    /// <typeparam name="T">変換元データの型を指定。</typeparam>
    public abstract class DocConverter<T> : MarshalByRefObject, IDocConverter where T : Document {
        /// <summary>
        /// データをコンバートする。
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <param name="doc">変換対象のデータ。</param>
        /// <param name="parameters">変換のために必要なパラメータ。</param>
        /// <returns>変換後のデータ。</returns>
        public Document Convert<T1>(Document doc, params object[] parameters) where T1 : Document {
            if (doc is T) {
                return this.Convert<T1>(doc as T, parameters);
            } else {
                return null;
            }
        }

        /// <summary>
        /// データをコンバートする。
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <param name="doc">変換対象のデータ。</param>
        /// <param name="parameters">変換のために必要なパラメータ。</param>
        /// <returns>変換後のデータ。</returns>
        public abstract T1 Convert<T1>(T doc, params object[] parameters) where T1 : Document;

        protected static Bitmap LoadImage(string path) {
            Bitmap img = null;
            // A bitmap read from a stream needs the stream as long as it lives: the one returned is a copy.
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (Image image = (Path.GetExtension(path).Equals(".ico", StringComparison.InvariantCultureIgnoreCase)) ?
                    new Icon(stream).ToBitmap() : Image.FromStream(stream)) {
                img = new Bitmap(image);
            }
            return img;
        }
    }
}
