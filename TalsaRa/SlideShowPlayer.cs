/*
 * Walks a list of documents page by page for a slide show, keeping the active document and page
 * indices and raising PageChanged after each move. Page moves stay within the active document.
 * Document moves go through TryDocIndex, which wraps or clamps the index by the loop option and
 * skips documents with no pages. Change advances one step: the next page, then the next or a
 * random document when several documents are shown, then back to the first page when looping.
 * Start, Pause and Stop set the three state flags; Start without Documents only stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocOrg;
using DrawLib;
namespace TalsaRa
{
	internal class SlideShowPlayer
	{
        /// <summary>
        /// Shared by all players and used only by RandomDoc.
        /// </summary>
        static Random random = new Random();

        public IList<Document> Documents { get; private set; }
		private EventHandler pageChanged;
		private int activeDocIndex;
		private int activePageIndex;
        public event EventHandler PageChanged
		{
			add
			{
				pageChanged += value;
			}
			remove
			{
				pageChanged -= value;
			}
		}
        public SlideShowPlayer() { }
        /// <summary>
        /// The setters raise nothing, so each navigation method calls ChangePage itself after
        /// updating the indices.
        /// </summary>
        public int ActiveDocIndex { get { return activeDocIndex; } private set { if(activeDocIndex!=value) activeDocIndex = value; } }
        public int ActivePageIndex
        {
            get
            {
                return activePageIndex;
            }
            private set
            {
                if (activePageIndex != value)
                    activePageIndex = value;
            }
        }
		/// <summary>
		/// Moves one page back inside the active document; false at the first page tells Change to
		/// try another document.
		/// </summary>
		public virtual bool Prev()
		{
            var activeDoc = Documents[ActiveDocIndex] as DrawDoc;
			if (activeDoc.Pages.Count > 1 && ActivePageIndex > 0)
			{
				ActivePageIndex -= 1;
				ChangePage();
				return true;
			}
			return false;
		}
		public virtual bool Next()
		{
			var activeDoc = Documents[ActiveDocIndex] as DrawDoc;
			if (activeDoc.Pages.Count > 1 && ActivePageIndex < activeDoc.Pages.Count -1)
			{
				ActivePageIndex += 1;
				ChangePage();
				return true;
			}
			return false;
		}
		public virtual bool First()
		{
			var activeDoc = Documents[ActiveDocIndex] as DrawDoc;
			if (activeDoc.Pages.Count >= 0 && ActivePageIndex != 0)
			{
				ActivePageIndex = 0;
				ChangePage();
				return true;
			}
			return false;
		}
        public virtual bool Last()
		{
			var activeDoc = Documents[ActiveDocIndex] as DrawDoc;
			if (activeDoc.Pages.Count >= 0 && ActivePageIndex != activeDoc.Pages.Count - 1)
			{
				ActivePageIndex = activeDoc.Pages.Count - 1;
				ChangePage();
				return true;
			}
			return false;
		}
        /// <summary>
        /// Turns a wanted index into a usable one. An index below 0 becomes 0, or the last document
        /// when looping backwards; one past the end becomes the last document, or 0 when looping
        /// forwards. Empty documents are then skipped in the move's direction, for at most
        /// Documents.Count + 1 steps. Example: with [A 2 pages, B empty, C 3 pages], moving forward
        /// from A tries 1, finds B empty, and returns 2.
        /// </summary>
        private int TryDocIndex(int index, bool isNext)
        {
            int start = index;
            if (start < 0)
            {
                if (isNext || !Controller.GetController().Options.SlideOptions.LoopSlideShow) start = 0;
                else start = Documents.Count - 1;
            }
            else if (start >= Documents.Count)
            {
                if (!isNext || !Controller.GetController().Options.SlideOptions.LoopSlideShow) start = Documents.Count - 1;
                else start = 0;
            }
            DrawDoc nextDoc = Documents[start] as DrawDoc;
            int tries = 0;
            while (nextDoc.Pages.Count == 0 && tries++ <= Documents.Count)
            {
                //pass empty docs
                if (isNext)
                {
                    start++;
                     // Without looping, running off the end falls back to the active document,
                     // which callers read as no move.
                     if (start > Documents.Count - 1) start = Controller.GetController().Options.SlideOptions.LoopSlideShow ? 0 : ActiveDocIndex;
                }
                else
                {
                    start--;
                    if (start < 0) start = Controller.GetController().Options.SlideOptions.LoopSlideShow ? Documents.Count - 1 : ActiveDocIndex;
                }
                nextDoc = Documents[start] as DrawDoc;
            }
            return start;
        }

		public virtual bool RandomDoc()
		{
			if (Documents.Count > 1 && Documents.Any(doc => doc != Documents[ActiveDocIndex] && (doc as DrawDoc).Pages.Count > 0))
			{
                int nextIndex = -1;
                // Draws until TryDocIndex lands on a different document; the check above makes
                // sure another document with pages exists.
                do { nextIndex = TryDocIndex(random.Next() % Documents.Count, true); } while (nextIndex == ActiveDocIndex);
				ActiveDocIndex = nextIndex;
				ActivePageIndex = 0;
				ChangePage();
				return true;
			}
			return false;
		}
		public virtual bool NextDoc()
		{
			if (Documents.Count > 1)
			{
                // Example with three documents and 2 active: TryDocIndex(3) gives 0 when looping,
                // so the move happens; without looping it gives 2, the active document, and false
                // is returned.
                int nextIndex = TryDocIndex(ActiveDocIndex + 1, true);
                if (nextIndex != ActiveDocIndex)
                {
                    ActiveDocIndex = nextIndex;
                    ActivePageIndex = 0;
                    ChangePage();
                    return true;
                }
			}
			return false;
		}
		public virtual bool FirstDoc()
		{
			if (Documents.Count > 0)
			{
                int nextIndex = TryDocIndex(0, true);
                if (nextIndex != ActiveDocIndex)
                {
                    ActiveDocIndex = nextIndex;
                    ActivePageIndex = 0;
                    ChangePage();
                    return true;
                }
			}
			return false;
		}
		public virtual bool PrevDoc()
		{
			if (Documents.Count > 1)
			{
                int nextIndex = TryDocIndex(ActiveDocIndex - 1, false);
                if (nextIndex != ActiveDocIndex)
                {
                    ActiveDocIndex = nextIndex;
                    ActivePageIndex = 0;
                    ChangePage();
                    return true;
                }
			}
			return false;
		}

        public virtual bool LastDoc()
        {
            if (Documents.Count > 0)
            {
                int nextIndex = TryDocIndex(Documents.Count - 1, false);
                if (nextIndex != ActiveDocIndex)
                {
                    ActiveDocIndex = nextIndex;
                    ActivePageIndex = 0;
                    ChangePage();
                    return true;
                }
            }
            return false;
        }

        public bool IsStarted { get; private set; }
        public bool IsPaused { get; private set; }
        public bool IsStoped { get; private set; }

		public virtual void Start()
		{
            if (Documents == null)
            {
                Stop();
                return;
            }
            int startedDocCount = 0;
            // While the page index is negative, this steps to another document, wrapping after the
            // last. A successful step sets the page index to 0 and ends the loop, and the counter
            // caps the attempts at Documents.Count - 1.
            while (ActivePageIndex < 0 && ++startedDocCount < Documents.Count)
            {
                if (ActiveDocIndex < Documents.Count - 1) NextDoc(); else FirstDoc();
            }
            if (Documents.Count >= 1)
			{
                if (!Controller.GetController().Options.SlideOptions.LoopSlideShow)
                {
                    // Without looping, a show already on the last page of the last document does
                    // not start, and no flag changes.
                    if (ActiveDocIndex == Documents.Count - 1 && ActivePageIndex == (Documents[ActiveDocIndex] as DrawDoc).Pages.Count - 1) return;
                }
                IsStarted = true;
                IsPaused = IsStoped = false;
                ChangePage();
			}
		}
        public void Start(IList<Document> docs)
        {
            Documents = docs;
            Start();
        }
        public void Start(IList<Document> docs, int docIndex, int pageIndex)
        {
            Documents = docs;
            ActiveDocIndex = docIndex;
            ActivePageIndex = pageIndex;
            Start();
        }
		public virtual void Pause()
		{
            IsPaused = true;
            IsStarted = IsStoped = false;
		}
		public virtual void Stop()
		{
            IsStoped = true;
            IsPaused = IsStarted = false;
            // Stopping rewinds to page 0, and to the first document only when looping, then raises
            // PageChanged so listeners show that position.
            ActivePageIndex = 0;
            if (Controller.GetController().Options.SlideOptions.LoopSlideShow) ActiveDocIndex = 0;
		    ChangePage();
		}
        private void ChangePage()
        {
            if (pageChanged != null)
            {
                pageChanged(this, EventArgs.Empty);
            }
        }

		public virtual bool Change()
		{
		    bool changed = false;
			Controller controller = Controller.GetController();

			// Moves only during auto play or after Start, and never while paused, stopped or in
			// edit mode.
			if (controller.Options.SlideOptions.IsAutoSlideShowPlay || IsStarted)
			{
                if (!IsPaused && !IsStoped && !controller.Options.SlideOptions.IsSlideShowEdit)
				{
                    // Tries in order: the next page; then, with several documents shown, the first
                    // document after the last (looping only) or else the next or a random
                    // document; finally, when looping, the active document's first page. Example:
                    // one document of 3 pages, looping, on page 2: Next fails and First returns to
                    // page 0.
                    if (!(changed=Next()))
					{
                        if (controller.Options.SlideOptions.IsMultiDocSlideShow && Documents.Count > 1)
						{
							if (ActiveDocIndex >= Documents.Count-1)
							{
                                if (controller.Options.SlideOptions.LoopSlideShow) changed = FirstDoc();
							}
							else
							{
                                changed = controller.Options.SlideOptions.RandomSlideShow ? RandomDoc() : NextDoc();
							}
						}
                        if (!changed && controller.Options.SlideOptions.LoopSlideShow) changed = First();
					}
				}
			}
		    return changed;
		}
	}
}
