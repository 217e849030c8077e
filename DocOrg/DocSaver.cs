using System;
using System.Runtime.Remoting;
using System.Windows.Forms;

namespace DocOrg {
    /// <summary>
    /// 文書を保存する。
    /// </summary>
    /// <typeparam name="T">保存する文書データの型。</typeparam>
    public abstract class DocSaver<T> : MarshalByRefObject, IDocSaver where T : Document {
        /// <summary>
        /// 文書を保存する。
        /// </summary>
        /// <param name="doc">保存する対象の文書。</param>
        /// <param name="path">文書の保存先のパス。</param>
        /// <param name="parameters">保存に必要なパラメータ。</param>
        /// <returns>保存に成功したかどうか。</returns>
        public bool Save(Document doc, string path, params object[] parameters) {
            return (doc is T) ? this.Save(doc as T, path, parameters) : false;
        }

        /// <summary>
        /// 文書を保存する。
        /// </summary>
        /// <param name="doc">保存する対象の文書。</param>
        /// <param name="path">文書の保存先のパス。</param>
        /// <param name="parameters">保存に必要なパラメータ。</param>
        /// <returns>保存に成功したかどうか。</returns>
        public abstract bool Save(T doc, string path, params object[] parameters);
    }
}
