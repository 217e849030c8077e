/*
 * Event data that reports how a DrawDoc changed: the kind of change, the document, and the indexes
 * of the affected items, passed to DrawDocEventHandler subscribers.
 */
using System;

namespace DrawLib {

	[Serializable]
	public enum DrawDocState {
		Changed,
		Inserted,
		Removed,
		Cleared,
		Modified,
		ScaleChanged,
		None,
	}

	[Serializable]
	public class DrawDocEventArgs: EventArgs {

		private DrawDoc doc;
		private int[] indexes;
		/// <summary>
		/// The constructor always overwrites this, so None is never the value a caller sees.
		/// </summary>
		private DrawDocState state = DrawDocState.None;

		public DrawDocEventArgs(DrawDoc doc, DrawDocState state, int[] indexes):
				base() {
			this.doc = doc;
			this.state = state;
			this.indexes = indexes;
		}

		public DrawDocState State {
			get {
				return this.state;
			}
		}

		public DrawDoc Doc {
			get {
				return this.doc;
			}
		}

		public int[] Indices {
			get {
				return this.indexes;
			}
		}

	}

	public delegate void DrawDocEventHandler(object sender, DrawDocEventArgs e);
}
