/*
 * Opens a set of paths in the background, either as separate documents or merged into one named
 * DrawDoc. Archive paths go straight to the archive loader. The rest are loaded by
 * FileLoadProvider in ThreadWorker handlers and placed in the application's document list by the
 * completion handlers. With selectOrder set, one worker loads all files in the given order;
 * otherwise each file gets its own worker. The pool named "Open" gets its PoolStart and PoolStop
 * handlers and is started only after every worker of the call has been set up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DocOrg;
using DrawLib;

namespace TalsaRa
{
    internal class FilesLoader : PathLoader
    {
        /// <summary>
        /// Opens each path as its own document, with one worker per file.
        /// </summary>
        public override void Load(string[] pathes)
        {
            Load(pathes, false, false, null);
        }

        public override void Load(string[] pathes, bool selectOrder, bool oneDoc, string oneDocName)
        {
            Controller contr = Controller.GetController();

            DrawDoc mainDoc = null;

            // The merged document is created up front only for the per-file branch, because those
            // completions append pages to it; the ordered branch builds its own in its completion.
            if (oneDoc && !selectOrder)
            {
                mainDoc = new DrawDoc();
                mainDoc.Name = oneDocName;
                mainDoc.Owner = contr.Owner;
            }

            ThreadWorkerPool pool = ThreadWorker.AddPool("Open");

            if (selectOrder)
            {
                // Archives are dispatched here, on the calling thread, and are skipped again
                // inside the worker below.
                foreach (string newPath in pathes)
                {
                    if (ArchiveLoader.IsArchive(newPath))
                    {
                        contr.Loaders[ContentType.Archive].Load(newPath);
                    }
                }

                // One capture object serves the whole ordered batch and is disposed when that
                // batch completes.
                HtmlCapture capture = new HtmlCapture(1);
                ThreadWorker worker = new ThreadWorker("Open");

                worker.DoWork += delegate(object sender, DoWorkEventArgs e)
                {
                    List<Document> tempDocs = new List<Document>();
                    foreach (string path in (e.Argument as string[]))
                    {
                        if (!ArchiveLoader.IsArchive(path))
                        {
                            Document[] docs = (new FileLoadProvider(new string[] { path}, capture).Load());
                            // Handed to the UI thread: the completion adds them, or makes one document of them.
                            tempDocs.AddRange(docs);
                        }
                    }
                    e.Result = tempDocs.ToArray();
                };
                
                worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
                {
                    try
                    {
                        if (capture != null)
                            capture.Dispose();
                        if (e.Cancelled || e.Result == null)
                        {
                            ToolkitLib.Toolkit.FlushMemory();
                            return;
                        }
                        Document[] opennedDocs = e.Result as Document[];
                        // A fresh DrawDoc is made only when something was opened, so an empty
                        // result adds no document.
                        if (oneDoc && opennedDocs.Length > 0)
                            mainDoc = new DrawDoc();
                        foreach (Document doc in opennedDocs)
                        {
                            if (!oneDoc)
                                contr.Application.Documents.Add(doc);
                            else
                                mainDoc.Pages.AddRange((doc as DrawDoc).Pages);
                        }
                        if (oneDoc && mainDoc != null)
                        {
                            mainDoc.Name = oneDocName;
                            mainDoc.Owner = contr.Owner;
                            mainDoc.Load();
                            contr.Application.Documents.Add(mainDoc);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors raised in the completion go to DalvetoException instead of
                        // propagating out of the handler.
                        new DalvetoException(ex);
                    }
                };
                
                worker.Argument = pathes;
            }
            else
            {
                // One document: handed on once the last file's pages are in.
                int pending = pathes.Count(newPath => !ArchiveLoader.IsArchive(newPath));
                foreach (string newPath in pathes)
                {
                    if (ArchiveLoader.IsArchive(newPath))
                    {
                        contr.Loaders[ContentType.Archive].Load(newPath);
                    }
                    else
                    {
                        // Each file gets its own capture object, which is disposed in that
                        // worker's completion.
                        HtmlCapture capture = new HtmlCapture(1);
                        ThreadWorker worker = new ThreadWorker("Open");
                        
                        worker.DoWork += delegate(object sender, DoWorkEventArgs e)
                        {
                            // The worker's argument is the single path set below, wrapped in a
                            // one-element array.
                            e.Result = (new FileLoadProvider(new string[] { e.Argument as string }, capture).Load());
                        };
                        
                        worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
                        {
                            try
                            {
                                if (capture != null)
                                    capture.Dispose();
                                if (e.Cancelled || e.Result == null)
                                { 
                                    ToolkitLib.Toolkit.FlushMemory(); 
                                    return; 
                                }
                                Document[] opennedDocs = e.Result as Document[];
                                foreach (Document doc in opennedDocs)
                                {
                                    if (!oneDoc)
                                        contr.Application.Documents.Add(doc);
                                    else
                                        mainDoc.Pages.AddRange((doc as DrawDoc).Pages);
                                }
                            }
                            catch (Exception ex)
                            {
                                new DalvetoException(ex);
                            }
                            finally
                            {
                                // Because this runs in finally, every file is counted, including
                                // failed or cancelled ones, so the merged document is still added
                                // when the last one finishes. Example: paths [a.zip, b.png, c.pdf]
                                // give pending 2. The archive goes to its loader, and once both
                                // workers complete, pending reaches 0 and, if any pages arrived,
                                // mainDoc is loaded and added.
                                if (oneDoc && --pending == 0 && mainDoc.Pages.Count > 0)
                                {
                                    mainDoc.Load();
                                    contr.Application.Documents.Add(mainDoc);
                                }
                            }
                        };
                        
                        worker.Argument = newPath;
                    }
                }
            }
            // Subscribed just before Start, after every worker of this call has been created.
            pool.Started += new EventHandler(PoolStart);
            pool.Stoped += new EventHandler(PoolStop);
            pool.Start();
        }
    }
}
