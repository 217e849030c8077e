/*
 * Holds a named list of ThreadWorker objects that are started and stopped together, with Started
 * and Stoped reported for the pool as a whole. Two pools are equal when their names match. Add
 * hooks each worker's completion so that Stoped is raised once no worker in the pool is busy. Stop
 * halts running workers while removals are blocked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using DrawLib;

namespace TalsaRa
{
    public sealed class ThreadWorkerPool : List<ThreadWorker>
    {
        public string Name { get; private set; }

        private bool isStop;

        public event EventHandler Started;
        public event EventHandler Stoped;

        public ThreadWorkerPool(string name)
        {
            this.Name = name;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is ThreadWorkerPool))
            {
                return false;
            }

            return Equals(obj as ThreadWorkerPool);
        }

        public bool Equals(ThreadWorkerPool pool)
        {
            return pool != null && Name == pool.Name;
        }

        /// <summary>
        /// These methods hide List members with new, so they run only when called through a
        /// ThreadWorkerPool reference.
        /// </summary>
        public new void Add(ThreadWorker item)
        {
            base.Add(item);

            item.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, e) => 
            {
                // The loop checks a snapshot of the workers; a single busy worker suppresses the
                // event.
                foreach (ThreadWorker worker in ToArray())
                {
                    if (worker.IsBusy)
                    {
                        return;
                    }
                }

                if (Stoped != null)
                {
                    Stoped(this, EventArgs.Empty);
                }
            });
        }

        public new void AddRange(IEnumerable<ThreadWorker> collection)
        {
            foreach (ThreadWorker worker in collection)
            {
                Add(worker);
            }
        }

        public new void Remove(ThreadWorker item)
        {
            // Removal is skipped while Stop is running.
            if (!isStop)
            {
                base.Remove(item);
            }
        }

        public new void RemoveAt(int index)
        {
            if (!isStop)
            {
                base.RemoveAt(index);
            }
        }

        public void Start()
        {
            // Started is raised before any worker begins.
            if (Started != null)
            {
                Started(this, EventArgs.Empty);
            }

            foreach (ThreadWorker worker in ToArray())
            {
                // Busy and aborted workers are skipped; each started worker gets its own Argument.
                if (!worker.IsBusy && !worker.IsAborted)
                {
                    worker.RunWorkerAsync(worker.Argument);
                }
            }
        }

        public void Stop()
        {
            isStop = true;

            foreach (ThreadWorker worker in ToArray())
            {
                if (worker.IsBusy && !worker.IsAborted)
                {
                    worker.StopImmediately();
                }
            }

            // isStop covers only the stopping loop; removals work again afterward.
            isStop = false;

            if (Stoped != null)
            {
                Stoped(this, EventArgs.Empty);
            }
        }
    }
}
