/*
 * Keeps the program's list of open documents and tracks which one is active. DocumentCollection
 * wraps List<Document> and keeps an ID-keyed dictionary in step with the list. When documents are
 * added, moved or removed, it raises the owning Application's AddedDoc, MovedDoc and RemovedDoc
 * events, and removals shift or reset ActiveDocIndex. Application walks through the documents
 * cyclically and tracks the active one by index. When that index changes, it deactivates the old
 * document and activates the new one. Disposing the Application disposes the documents it holds,
 * empties the list and raises Closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace DocOrg {
    /// <summary>
    /// 文書の管理用のクラス。</summary>
    [Serializable]
    public class Application : IDisposable{
        /// <summary>
        /// 作成済みのApplicationオブジェクト数を表します。
        /// </summary>
        private static int count = 0;

        /// <summary>
        /// 開いている文書のリスト
        /// </summary>
        public sealed class DocumentCollection : List<Document> {
            /// <summary>
            /// Back reference to the owner: the collection raises this Application's events and
            /// adjusts its ActiveDocIndex.
            /// </summary>
            private Application Application { get; set; }
            /// <summary>
            /// Only Add and RemoveAt take this lock, and event handlers run while it is held;
            /// AddRange, RemoveRange and RemoveAll lock once per item through them.
            /// </summary>
            private object lockObject = new object();
            internal DocumentCollection(Application appl) {
                this.Application = appl;
                // Maps each document's ID to the document, so lookups by ID through the string
                // indexer and Contains(string) avoid scanning the list.
                this.DocDictionary = new Dictionary<string, Document>();
            }

            /// <summary>文書を追加する。
            /// 文書追加イベントが発生する。</summary>
            /// <param name="doc">追加する文書</param>
            public new void Add(Document doc) {
                // These members hide List<Document>'s with new rather than overriding them, so
                // code holding the collection typed as List<Document> reaches the base methods and
                // skips the dictionary and the events.
                lock (lockObject) {
                    base.Add(doc);
                    // A second document with an ID already present replaces the first in the
                    // dictionary, while the list keeps both.
                    this.DocDictionary[doc.ID] = doc;
                    if (this.Application.AddedDoc != null) {
                        // The sender is the collection, not the Application; the Application is
                        // carried in the event args.
                        this.Application.AddedDoc(this, new ApplicationEventArgs(this.Application, ApplicationState.AddedDoc, doc));
                    }
                }
            }
            /// <summary>文書のリストを追加する。
            /// 一つの文書に対して、文書追加イベントが発生する。
            /// </summary>
            /// <param name="docs">追加する文書のリスト</param>
            public new void AddRange(IEnumerable<Document> docs) {
                // Each document goes through Add, so handlers see one AddedDoc event per document,
                // in the order given.
                foreach (var doc in docs) {
                    this.Add(doc);
                }
            }
                        
            /// <summary>
            /// 指定した文書を指定したインデックスに追加する。
            /// 文書追加イベントが発生する。
            /// </summary>
            /// <param name="index">指定インデックス</param>
            /// <param name="item">追加する文書</param>
            public new void Insert(int index, Document item) {
                base.Insert(index, item);
                this.DocDictionary[item.ID] = item;
                if (this.Application.AddedDoc != null) {
                    this.Application.AddedDoc(this, new ApplicationEventArgs(this.Application, ApplicationState.AddedDoc, item));
                }
            }

            /// <summary>
            /// 指定したコレクションの文書を挿入する。
            /// 一つの文書に対して、文書追加イベントが発生する。
            /// </summary>
            /// <param name="index">指定したインデックス</param>
            /// <param name="collection">挿入する文書リスト</param>
            public new void InsertRange(int index, IEnumerable<Document> collection) {
                // Item i goes to index + i, so order is kept: inserting [X, Y] at 1 into [A, B]
                // gives [A, X, Y, B], with one AddedDoc event each.
                for (int i = 0; i < collection.Count(); i++) {
                    this.Insert(index + i, collection.ElementAt(i));
                }
            }

            /// <summary>
            /// 文書を移動する。
            /// 文書移動イベントが発生する。
            /// </summary>
            /// <param name="index">移動先の位置</param>
            /// <param name="item">移動する文書</param>
            public void Move(int index, Document item) {
                // Moving to the document's current position does nothing and raises no event.
                var pos = this.IndexOf(item);
                if (index != pos) {
                    base.Remove(item);
                    // After the removal, Count has dropped by one, so an index equal to the old
                    // Count means "after the last". With three documents, Move(3, first) removes
                    // it, sees 3 == 2 + 1 and inserts at 2, the end.
                    base.Insert(index == this.Count + 1 ? index - 1 : index, item);
                    if (this.Application.MovedDoc != null) {
                        this.Application.MovedDoc(this, new ApplicationEventArgs(this.Application, ApplicationState.MovedDoc, item));
                    }
                }
            }

            /// <summary>
            /// 指定した文書を削除する。
            /// 文書削除イベントが発生する。
            /// </summary>
            /// <param name="doc">削除する文書</param>
            /// <returns>削除ができたかどうか</returns>
            public new bool Remove(Document doc) {
                // A document not in the list gives IndexOf -1, and RemoveAt then throws
                // ArgumentOutOfRangeException, so this method either removes the document or
                // throws.
                this.RemoveAt(this.IndexOf(doc));
                return true;
            }

            /// <summary>
            /// 指定したインデックスの文書を削除する。
            /// 文書削除イベントが発生する。
            /// </summary>
            /// <param name="index">文書を削除したいインデックス</param>
            public new void RemoveAt(int index) {
                lock (lockObject) {
                    // The document is read before removal because its ID and the event still need
                    // it afterwards.
                    var doc = base[index];
                    base.RemoveAt(index);
                    this.DocDictionary.Remove(doc.ID);
                    // Removing the last document clears the active index. Removing one before the
                    // active document shifts the index down so it stays on the same document:
                    // active 2, remove 0, active becomes 1.
                    if (this.Count == 0) {
                        this.Application.ActiveDocIndex = -1;
                    } else if (index < this.Application.ActiveDocIndex) {
                        this.Application.ActiveDocIndex--;
                    }
                    if (this.Application.RemovedDoc != null) {
                        this.Application.RemovedDoc(this, new ApplicationEventArgs(this.Application, ApplicationState.RemovedDoc, doc));
                    }
                }
            }

            /// <summary>
            /// 文書を指定した数だけ削除する。
            /// それぞれの文書に対して、文書削除イベントが発生する。
            /// </summary>
            /// <param name="index">削除する開始位置</param>
            /// <param name="count">削除する文書の数</param>
            public new void RemoveRange(int index, int count) {
                // Each removal shifts the next document into index, so removing at the same index
                // count times works: RemoveRange(1, 2) on [A, B, C, D] removes B, then C.
                for (int i = 0; i < count; i++) {
                    this.RemoveAt(index);
                }
            }

            /// <summary>
            /// 文書の削除を行う。
            /// </summary>
            /// <param name="match">削除するか否かを判定するメソッド。</param>
            public new int RemoveAll(Predicate<Document> match) {
                var len = this.Count;
                var i = 0;
                // Walking from the end means a removal never shifts a document that has not been
                // tested yet; the return value is the number removed.
                while (len-- > 0) {
                    if (match(base[len])) { this.RemoveAt(len); ++i; }
                }
                return i;
            }

            /// <summary>
            /// 文書のリストをクリアする。
            /// </summary>
            public new void Clear() {
                // Unlike RemoveAt, this raises no RemovedDoc events.
                base.Clear();
                this.DocDictionary.Clear();
                // With the list empty, the ActiveDocIndex setter falls to its out-of-range branch
                // and stores -1.
                this.Application.ActiveDocIndex = -1;
            }

            private Dictionary<string, Document> DocDictionary { get; set; }

            /// <summary>
            /// The getter throws KeyNotFoundException for an unknown ID. The setter writes only the
            /// dictionary; the list is left as it is.
            /// </summary>
            public Document this[string id] {
                get { return this.DocDictionary[id]; }
                set { this.DocDictionary[id] = value; }
            }

            /// <summary>
            /// Tests by ID through the dictionary, not by reference through the list.
            /// </summary>
            public bool Contains(string docID) {
                return this.DocDictionary.ContainsKey(docID);
            }
        }

        /// <summary>
        /// アプリケーションが閉じられたときに発生する。
        /// </summary>
        public virtual event ApplicationEventHandler Closed;
        /// <summary>
        /// 文書を追加したときに発生する。
        /// </summary>
        public virtual event ApplicationEventHandler AddedDoc;
        /// <summary>
        /// 文書を削除したときに発生する。
        /// </summary>
        public virtual event ApplicationEventHandler RemovedDoc;
        /// <summary>
        /// 文書を移動したときに発生する。
        /// </summary>
        public virtual event ApplicationEventHandler MovedDoc;
        /// <summary>
        /// 選択された文書が変更されたときに発生する。
        /// </summary>
        public virtual event ApplicationEventHandler SelectedDocChanged;
        
        public Application() {
            // Static count of instances created; it is only ever incremented.
            Application.count++;
            // The collection gets this instance so it can raise its events and update
            // ActiveDocIndex.
            this.Documents = new DocumentCollection(this);
        }
        
        public void Dispose() {
            // Disposes from a snapshot array, so the loop does not depend on the collection
            // staying unchanged while documents are disposed.
            foreach (Document doc in this.Documents.ToArray()) {
                doc.Dispose();
            }
            // Clear raises no RemovedDoc events; Closed is raised last, after the list is empty.
            this.Documents.Clear();
            if (this.Closed != null) this.Closed(this, new ApplicationEventArgs(this, ApplicationState.Closed));
        }

        /// <summary>
        /// 次の文書を返す。
        /// </summary>
        /// <param name="doc">文書の指定。</param>
        /// <returns>次の文書が存在すれば、その文書が返る。存在しなければ先頭の文書が返る。引数で指定した文書がDocumentsに無い場合は例外を投げる。</returns>
        public Document NextDocument(Document doc) {
            var index = this.Documents.IndexOf(doc);
            // A document not in Documents, including null, gives ArgumentException.
            if (index < 0) throw new ArgumentException();
            // Wraps to the start: with 3 documents, the one at index 2 is followed by the one at
            // index 0.
            return this.Documents[index == this.Documents.Count - 1 ? 0 : index + 1];
        }

        /// <summary>
        /// 前の文書を返す。
        /// </summary>
        /// <param name="doc">文書の指定。</param>
        /// <returns>前の文書が存在すれば、その文書が返る。存在しなければ最後の文書が返る。引数で指定した文書がDocumentsに無い場合は例外を投げる。</returns>
        public Document PrevDocument(Document doc) {
            var index = this.Documents.IndexOf(doc);
            if (index < 0) throw new ArgumentException();
            // Wraps to the end: with 3 documents, the one at index 0 is preceded by the one at
            // index 2.
            return this.Documents[index == 0 ? this.Documents.Count - 1 : index - 1];
        }

        /// <summary>
        /// 先頭の文書を返す。
        /// </summary>
        /// <returns>先頭の文書。ただし、文書が一つも開かれていない場合はnull。</returns>
        public Document FirstDocument() {
            // Returns null when no documents are open.
            return this.Documents.Count > 0 ? this.Documents[0] : null;
        }

        /// <summary>
        /// 最後の文書を返す。
        /// </summary>
        /// <returns>最後の文書。ただし、文書が一つも開かれていない場合はnull。</returns>
        public Document LastDocument() {
            return this.Documents.Count > 0 ? this.Documents[this.Documents.Count - 1] : null;
        }

        /// <summary>Documents内でアクティブな文書。
        /// 取得した場合、ActiveDocIndexに対応する文書が返る。</summary>
        public Document ActiveDocument {
            set {
                // A document not in the list, or null, makes IndexOf return -1, which the index
                // setter stores as "no active document".
                this.ActiveDocIndex = this.Documents.IndexOf(value);
            }
            get {
                if (this.Documents.Count == 0) return null;
                // The index can go stale after base List operations that bypass the collection's
                // bookkeeping, so it is bounds-checked here rather than trusted.
                return this.ActiveDocIndex < 0 || this.ActiveDocIndex >= this.Documents.Count ? null : this.Documents[this.ActiveDocIndex];
            }
        }

        /// <summary>
        /// -1 means no document is active.
        /// </summary>
        private int activeDocIndex = -1;
        /// <summary>
        /// Documents内のアクティブな文書が何番目かを取得。
        /// </summary>
        public int ActiveDocIndex {
            get {
                return this.activeDocIndex;
            }
            set {
                // Any out-of-range value, including a negative one, stores -1 without deactivating
                // the previously active document.
                if (value >= 0 && value < this.Documents.Count) {
                    // The old document is deactivated only if it differs from the new one, is
                    // still in range and reports IsActive.
                    if ((this.activeDocIndex != value) && (this.activeDocIndex >= 0 && this.activeDocIndex < this.Documents.Count) && 
                        (this.Documents[this.activeDocIndex].IsActive))
                        this.Documents[this.activeDocIndex].Deactivate();
                    this.activeDocIndex = value;
                    // Activation and SelectedDocChanged happen only when the chosen document was
                    // not already active, so reselecting the active document raises nothing.
                    if (this.Documents[value].IsActive == false) {
                        this.Documents[value].Activate();
                        if (SelectedDocChanged != null) SelectedDocChanged(this, new ApplicationEventArgs(this, ApplicationState.SelectedDoc, this.ActiveDocument));
                    }
                }
                else
                    this.activeDocIndex = -1;
            }
        }

        /// <summary>
        /// Document型データを保有するイテレータブルなコレクションオブジェクト。
        /// </summary>
        public DocumentCollection Documents { get; private set; }
    }
}
