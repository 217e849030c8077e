/*
 * Turns scanned images into documents in the application's list. A Twain adapter scans in the
 * foreground and reports through ScanEnd. Any other adapter is handed to a ThreadWorker in the
 * pool named Open: DoWork scans and wraps each image in its own document, and RunWorkerCompleted
 * adds the results. With oneDoc set, the pages of all scans go into one document; for example,
 * three images give one three-page document instead of three separate ones.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ConfigOrg;
using DrawLib;
using DocOrg;
using ToolkitLib;
using System.ComponentModel;
using ScanLib;

namespace TalsaRa
{
	/// <summary>
	/// Loader for use with windows image acquisition
	/// </summary>
	internal class WIALoader:PathLoader
	{
		public override void Load()
		{
			// The parameterless overload scans with one document per image.
			Load(1,false);
		}
		
		public void Load(int count, bool oneDoc)
		{
			Controller contr=Controller.GetController();
			ScanAdapter ia=ScanAdapterFactory.GetScannerAdapter();
			
			//  Information for no available wia device
			if(ia == null)
			{
				MessageBox.Show("No devices available!","Error",MessageBoxButtons.OK,
				                                        MessageBoxIcon.Error);
				return;
			}
			
			//  Information for twain device 
			if(ia is TwainAdapter)
			{
				// The ScanEnd handler is attached before AcquireImages, so the result of the scan
				// is caught when it ends.
				TwainAdapter twain=ia as TwainAdapter;
				twain.ScanEnd+=delegate(object sender,TwainEventArgs e){
					// The adapter is disposed as the first step of the handler, so it is not
					// reused after a scan.
					twain.Dispose();
					System.Drawing.Bitmap[] images=e.Images;
					// An empty scan adds nothing and creates no target document.
					if(images==null || images.Length == 0)
						return;
					DrawDoc targetDoc=null;
					
					if(oneDoc)
						targetDoc=new DrawDoc();
					
					foreach (System.Drawing.Bitmap img in images){
						DrawDoc doc=new DrawDoc();
						// Each bitmap becomes a one-image page in a temporary document, which is
						// loaded before its pages are added to the list or moved to the target.
						doc.Pages.Add(new DrawPage( new DrawObject[]{new DrawImage(img)}));
						doc.Load();
						doc.Owner=contr.Owner;
						// Clearing Path and Uri leaves the document with no file or web location.
						doc.Path=null;
						doc.Uri=null;
						
						if(!oneDoc)
							contr.Application.Documents.Add(doc);
						else
							targetDoc.Pages.AddRange(doc.Pages);
					}
					// The target gets its owner and is loaded only after all pages are merged, and
					// then it is added as one document.
					if(oneDoc && targetDoc !=null)
					{
							targetDoc.Owner=contr.Owner;
							targetDoc.Load();
							contr.Application.Documents.Add(targetDoc);
					}
						
				};
				try{
					twain.AcquireImages(true);
				}
				catch(ScanException ex)
				{
					MessageBox.Show(ex.ToString(),"Error",MessageBoxButtons.OK,
					                                MessageBoxIcon.Error);
				}
				catch(System.Exception ex)
				{
					new DalvetoException(ex);
				}
				return;
			}
			
			//  Add to thwards how pool group
			ThreadWorkerPool pool=ThreadWorker.AddPool("Open");
			
			// Create worker
			ThreadWorker worker=new ThreadWorker("Open");
			//  Info at start acauire
			pool.Started+= new System.EventHandler(this.PoolStart);
			// Info at end acquire
			pool.Stoped+=new System.EventHandler(this.PoolStop);
						
			// Started and Stoped on the pool run PoolStart and PoolStop around the scan. DoWork
			// runs off the UI thread and reads the adapter back from the worker's Argument.
			worker.DoWork+= delegate(object sender, System.ComponentModel.DoWorkEventArgs e) {
				List<DrawDoc> docs=new List<DrawDoc>();
				//  Catch expection durning image add
				try
				{
					WiaAdapter wia=e.Argument as WiaAdapter;
					foreach(System.Drawing.Bitmap img in wia.AcquireImages(true,true))
					{
						DrawDoc doc=new DrawDoc();
						DrawPage page=new DrawPage(new DrawObject[]{new DrawImage(img)});
						doc.Pages.Add(page);
						doc.Load();
						doc.Owner=contr.Owner;
						doc.Path=null;
						doc.Uri=null;
						docs.Add(doc);
					}
				}
				catch(ScanException ex)
				{
					MessageBox.Show(ex.ToString(),"Error",MessageBoxButtons.OK,
					                                MessageBoxIcon.Error);
				}
				catch(System.Exception ex)
				{
					new DalvetoException(ex);
				}
				// The result is always an array: it holds only the documents finished before any
				// exception, and it is empty if the scan failed at once.
				e.Result = docs.ToArray();
			};
			
			// Runs after DoWork with its Result. A cancelled run or a null result only releases
			// memory and adds nothing.
			worker.RunWorkerCompleted+= delegate(object sender, RunWorkerCompletedEventArgs e) {
				//  Return when no information or error
				if(e.Cancelled || e.Result == null)
				{
					ToolkitLib.Toolkit.FlushMemory();
					return;
				}
				Document[] docs =e.Result as Document[];
				DrawDoc targetDoc=null;
				// The length check keeps an empty result from creating an empty target document.
				if(oneDoc && docs.Length>0)
					targetDoc=new DrawDoc();
				
				foreach (Document doc in docs)
				{
					if(!oneDoc)
						contr.Application.Documents.Add(doc);
					else
						targetDoc.Pages.AddRange((doc as DrawDoc).Pages);
				}
				if(oneDoc && targetDoc !=null)
				{
						targetDoc.Owner=contr.Owner;
						targetDoc.Load();
						contr.Application.Documents.Add(targetDoc);
				}
			};
			
			// The adapter goes in as the worker argument; the pool then starts the work.
			worker.Argument = ia;
			pool.Start();
		}
	}

}
