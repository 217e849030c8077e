/*
 * Event data naming one document and the DocState describing how it changed.
 */
using System;

namespace DocOrg {
    /// <summary>
    /// DocがGUI操作やプログラムのメソッドにより操作されたときの変更内容が伝わるデータセット。
    /// DocOrg.dllで使用される変更の理由を示す整数は"DocState"enum型などにより定義される。
    /// </summary>
    [Serializable]
    public class DocEventArgs : EventArgs {
        private Document doc;
        private DocState state;

        public DocEventArgs(Document doc, DocState state) {
            this.doc = doc;
            this.state = state;
        }

        /// <summary>変更の理由を示す整数</summary>
        public DocState State { get { return this.state; } }
        /// <summary>値の変わったDocオブジェクト</summary>
        public Document Doc { get { return this.doc; } }
    }
}
