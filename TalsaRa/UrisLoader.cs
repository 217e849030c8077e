/*
 * Opens a batch of URIs. Directories and archives go to the controller's matching loaders, and FTP
 * URIs are skipped. File, http and https URIs are loaded on background ThreadWorkers, whose
 * completion handlers either add the results to the application's documents or, with oneDoc,
 * append their pages to one document named oneDocName. With selectOrder, a single worker loads the
 * URIs in sequence so the documents arrive in input order; otherwise each URI gets its own worker.
 * The workers run only once the "Open" pool is started at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using System.Windows.Forms;

using DocOrg;
using DrawLib;

using ToolkitLib;

namespace TalsaRa
{
	class UrisLoader: PathLoader
	{
		public override void Load(Uri[] uris)
		{
			// The defaults are no ordering, separate documents and no merged name.
			Load(uris, false, false, null);
		}
		public override void Load(Uri [] uris, bool selectOrder, bool oneDoc, string oneDocName)
		{
			Controller contr = Controller.GetController();
			
			DrawDoc mainDoc = null;

			// Without selectOrder, the merged document must exist before any worker finishes,
			// because each completion appends pages to it. With selectOrder, it is built in the
			// completion instead.
			if (oneDoc && !selectOrder)
			{
				mainDoc = new DrawDoc();
				mainDoc.Name = oneDocName;
				mainDoc.Owner = contr.Owner;
				mainDoc.Load();

				contr.Application.Documents.Add(mainDoc);
			}
			
			ThreadWorkerPool pool = ThreadWorker.AddPool("Open");
			
			// preps
			if (selectOrder)
			{
				foreach (Uri uri in uris)
				{
					if (uri.IsFile && Directory.Exists(uri.LocalPath))
					{
						contr.Loaders[ContentType.Directory].Load(uri.LocalPath, false);
					}
					else if (ArchiveLoader.IsArchive(uri))
					{
						contr.Loaders[ContentType.Archive].Load(uri);
					}
					else if (uri.Scheme == Uri.UriSchemeFtp)
					{
						continue;
					}
				}
				
				// select order via background worker
				
				HtmlCapture i_capture = new HtmlCapture(1);
				ThreadWorker worker1 = new ThreadWorker("Open");
				worker1.DoWork += delegate(object sender, DoWorkEventArgs e)
				{
					List<Document> documents = new List<Document>();

					Document[] docs;
					
					// Directories, archives and FTP URIs were already handled or skipped by the
					// loop above, so they are passed over here.
					foreach (Uri uri in (e.Argument as Uri []))
					{
						if (uri.IsFile && Directory.Exists(uri.LocalPath ))
						{
							continue;
						}
						else if (ArchiveLoader.IsArchive(uri))
						{
							continue;
						}
						else if (uri.Scheme == Uri.UriSchemeFtp)
						{
							continue;
						}
						else if (uri.Scheme == Uri.UriSchemeFile || uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
						{
							// A URI whose LocalPath names an existing file goes to
							// FileLoadProvider. Anything else, including http and https, goes to
							// UriLoadProvider.
							docs = (File.Exists(uri.LocalPath) ?
								new FileLoadProvider(new string[] { uri.LocalPath }, i_capture).Load() :
								new UriLoadProvider(new Uri[] { uri }, i_capture).Load()
							);

							// Handed to the UI thread: the completion adds them, or makes one document of them.
							documents.AddRange(docs);
						}
					}
					
					e.Result = documents.ToArray();
				};
				worker1.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
				{
					try
					{
						// The capture is disposed before the result is checked, so it is released
						// on cancellation too.
						if (i_capture != null)
						{
							i_capture.Dispose();
						}

						// if process was killed
						if (e.Cancelled || e.Result == null)
						{
							ToolkitLib.Toolkit.FlushMemory();
							return;
						}
						
						Document[] documents = e.Result as Document [];
						
						// The merged document is created only when something loaded, so an empty
						// result adds no document.
						if (oneDoc && documents.Length > 0)
						{
							mainDoc = new DrawDoc();
						}

						foreach (Document doc in documents)
						{
							if (!oneDoc)
							{
								contr.Application.Documents.Add(doc);
							}
							else
							{
								mainDoc.Pages.AddRange((doc as DrawDoc).Pages);
							}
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
						// An error in the completion is handed to a new DalvetoException rather
						// than escaping the handler.
						new DalvetoException(ex);
					}
				};
				
				worker1.Argument = uris;
			}
			else
			{
				foreach (Uri uri in uris)
				{
					if (uri.IsFile && Directory.Exists(uri.LocalPath))
					{
						contr.Loaders[ContentType.Directory].Load(uri.LocalPath, false);
					}
					else if (ArchiveLoader.IsArchive(uri))
					{
						contr.Loaders[ContentType.Archive].Load(uri);
					}
					else if (uri.Scheme == Uri.UriSchemeFtp)
					{
						continue;
					}
					else if (uri.Scheme == Uri.UriSchemeFile || uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
					{
						// prepare separated background worker
						HtmlCapture capture = new HtmlCapture(1);
						ThreadWorker worker = new ThreadWorker("Open");
						worker.DoWork += delegate(object sender, DoWorkEventArgs e)
						{
							// Reading the URI from e.Argument ties each worker to its own URI.
							// capture is declared inside the loop body, so each worker disposes
							// its own instance.
							Uri uri1 = e.Argument as Uri;

							e.Result = (
								File.Exists(uri1.LocalPath) ?
								new FileLoadProvider(new string[] { uri1.LocalPath }, capture).Load() :
								new UriLoadProvider(new Uri[] { uri1 }, capture).Load()
							);
						};
						worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
						{
							try
							{
								System.Windows.Forms.Application.DoEvents();

								if (capture != null)
								{
									capture.Dispose();
								}
								
								// if process was killed
								if (e.Cancelled || e.Result == null)
								{
									ToolkitLib.Toolkit.FlushMemory();
									return;
								}

								Document[] documents = e.Result as Document [];
								
								foreach (Document doc in documents)
								{
									if (!oneDoc)
									{
										contr.Application.Documents.Add(doc);
									}
									else
									{
										mainDoc.Pages.AddRange((doc as DrawDoc).Pages);
									}
								}
								
								System.Windows.Forms.Application.DoEvents();
							}
							catch (Exception ex)
							{
								new DalvetoException(ex);
							}
						};

						worker.Argument = uri;
					}
				}
			}

			pool.Started += new EventHandler(PoolStart);
			pool.Stoped += new EventHandler(PoolStop);

			pool.Start();
		}
	}
}
