/*
 * Event data for ApplicationEventHandler: the raising Application, what happened, and the
 * documents involved.
 */
using System;

namespace DocOrg {
    [Serializable]
    public class ApplicationEventArgs : EventArgs {
        private Application appl;
        private ApplicationState state;
        private Document[] docs;

        /// <summary>
        /// Because docs is a params array, callers may pass none; Closed passes none, so Docs is
        /// then an empty array.
        /// </summary>
        public ApplicationEventArgs(Application appl, ApplicationState state, params Document[] docs) {
            this.appl = appl;
            this.state = state;
            this.docs = docs;
        }

        public ApplicationState State { get { return this.state; } }
        public Document[] Docs { get { return this.docs; } }
        public Application Application { get { return this.appl; } }
    }
}
