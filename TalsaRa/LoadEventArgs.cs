/*
 * Carries an array of Document objects as event data, set once by the constructor.
 */
using System;
using DocOrg;

namespace TalsaRa
{
    class LoadEventArgs : EventArgs
    {
        public Document[] Documents
        {
            get;
            private set;
        }

        public LoadEventArgs(Document[] docs)
        {
            Documents = docs;
        }
    }
}
