/*
 * Base for the content loaders kept in the controller's Loaders map: every Load overload throws
 * NotSupportedException unless a subclass overrides it. BeginLoad and EndLoad tell listeners when
 * a loader's worker pool starts and stops. Subclasses attach PoolStart and PoolStop to a pool, and
 * each detaches itself after one call.
 */
using System;
using System.Runtime.CompilerServices;
using ToolkitLib;

namespace TalsaRa
{
    /// <summary>
    /// These are the keys of the controller's Loaders dictionary, with one loader per kind of
    /// content.
    /// </summary>
    public enum ContentType { Files, Directory, Uris, WIA, Archive };
    public class PathLoader : IPathLoader
    {
        public event EventHandler BeginLoad;
        public event EventHandler EndLoad;
        protected void BeginLoadMeth()
        {
            if (BeginLoad != null)
            {
                BeginLoad(this, EventArgs.Empty);
            }
        }
        protected void EndLoadMeth()
        {
            if (EndLoad != null)
            {
                EndLoad(this, EventArgs.Empty);
            }
            return;
        }

        /// <summary>
        /// Removing a newly created delegate works because delegates compare equal when their
        /// target and method match, so this handler runs once per subscription.
        /// </summary>
        protected void PoolStart(object sender, EventArgs e)
        {
            BeginLoadMeth();
            ThreadWorkerPool current = sender as ThreadWorkerPool;
            current.Started -= new EventHandler(PoolStart);
        }
        /// <summary>
        /// Mirrors PoolStart for the pool's Stoped event, raising EndLoad once and then detaching.
        /// </summary>
        protected void PoolStop(object sender, EventArgs e)
        {
            EndLoadMeth();
            ThreadWorkerPool current = sender as ThreadWorkerPool;
            current.Stoped -= new EventHandler(PoolStop);
        }

        /// <summary>
        /// Callers must use an overload the concrete loader overrides; the rest throw
        /// NotSupportedException.
        /// </summary>
        public virtual void Load()
        {
            throw new NotSupportedException();
        }
        public virtual void Load(string path)
        {
            throw new NotSupportedException();
        }
        public virtual void Load(Uri uri)
        {
            throw new NotSupportedException();
        }
        public virtual void Load(string[] pathes)
        {
            throw new NotSupportedException();
        }
        public virtual void Load(Uri[] uris)
        {
            throw new NotSupportedException();
        }
        public virtual void Load(string path, bool oneDoc)
        {
            throw new NotSupportedException();
        }
        public virtual void Load(Uri uri, bool oneDoc)
        {
            throw new NotSupportedException();
        }
        public virtual void Load(string[] pathes, bool selectOrder, bool oneDoc, string oneDocName)
        {
            throw new NotSupportedException();
        }
        public virtual void Load(Uri[] uris, bool selectOrder, bool oneDoc, string oneDocName)
        {
            throw new NotSupportedException();
        }
    }
}
