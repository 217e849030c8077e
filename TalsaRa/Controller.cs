/*
 * Holds the program's single shared state: documents, options, history, the action log, plugins
 * and content loaders. It keeps each form's commands enabled or disabled to match the active
 * document. It also links running instances through named pipes: StartChannel connects them, Send
 * pushes packets out on a background worker, and Receive applies incoming packets under one lock.
 * IsReceived is raised while an incoming batch is applied, and during that time Send drops every
 * outgoing packet except CLOSE_PROGRAM.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using DocOrg;
using DrawLib;
using ToolkitLib;
using ConfigOrg;
using ScanLib;
using System.Management;

namespace TalsaRa
{
	public sealed class Controller : ApplicationContext
	{
		private static Controller controller;

		/// <summary>
		/// Builds everything except plugins; Plugins starts empty and is filled by LoadPlugins.
		/// Document add, move and remove events are marshalled onto the main form's thread with
		/// Invoke and re-raised as FormUpdated. They are dropped while there is no live main form.
		/// </summary>
		private Controller()
			:base()
		{
			Guid = System.Guid.NewGuid().ToString();

			CommandItems = new Dictionary<Form, EventCommandDictionary>();

			this.Log = new ActionLog();
			this.Application = new DocOrg.Application();
			this.Options = TalsaRa.Options.Load();
			this.History = new History();
			this.History.Load();

			// The log file is placed in the startup folder and named after the assembly. It is
			// only started when MakeLog is set.
			if(Options.GeneralOptions.MakeLog)
			{
				Log.StartApplicationLog(Path.Combine(ProgramInfo.StartupPath, ProgramInfo.AssemblyName + ".log"), true);
			}

			Plugins = new Dictionary<string, PluginCollection>();

			InitLoaders();

			Application.AddedDoc += new ApplicationEventHandler((object sender, ApplicationEventArgs e) =>
			{
				if (MainForm != null
					&& !MainForm.IsDisposed)
				{
					MainForm.Invoke(FormUpdated, this, e);
				}
			});
			Application.MovedDoc += new ApplicationEventHandler((object sender, ApplicationEventArgs e) =>
			{
				if (MainForm != null
					&& !MainForm.IsDisposed)
				{
					MainForm.Invoke(FormUpdated, this, e);
				}
			});
			Application.RemovedDoc += new ApplicationEventHandler((object sender, ApplicationEventArgs e) =>
			{
				if (MainForm != null
					&& !MainForm.IsDisposed)
				{
					MainForm.Invoke(FormUpdated, this, e);
				}
			});

			// Any change to the action log refreshes the main form and re-evaluates its command
			// states, since undo and redo availability are read from the log.
			Log.Changed += new EventHandler((object sender, EventArgs e) =>
			{
				MainForm.Refresh();
				UpdateForm(MainForm);
			});
		}

		public Dictionary<string, PluginCollection> Plugins
		{
			get;
			private set;
		}
		/// <summary>
		/// Each collection is keyed by the full type name of its plugin type, which is how
		/// ArchiveLoader and Exit look them up. Calling this twice throws, because Add rejects
		/// duplicate keys.
		/// </summary>
		public void LoadPlugins()
		{
			Plugins.Add(typeof(Document).ToString(), PluginCollection.Load(ProgramInfo.PluginPath, typeof(Document), true));
			Plugins.Add(typeof(IDocConverter).ToString(), PluginCollection.Load(ProgramInfo.PluginPath, typeof(IDocConverter), true));
			Plugins.Add(typeof(IDocSaver).ToString(), PluginCollection.Load(ProgramInfo.PluginPath, typeof(IDocSaver), true));	
		}	

		/// <summary>
		/// Each ContentType maps to one loader instance, and that instance is reused for every load
		/// of that kind.
		/// </summary>
		public void InitLoaders()
		{
			Loaders = new Dictionary<ContentType, PathLoader>();

			Loaders.Add(ContentType.Archive, new ArchiveLoader());
			Loaders.Add(ContentType.Directory, new DirectoryLoader());
			Loaders.Add(ContentType.Files, new FilesLoader());
			Loaders.Add(ContentType.Uris, new UrisLoader());
			Loaders.Add(ContentType.WIA, new WIALoader());
		}

		/// <summary>
		/// Creates the single instance on the first call; every later call returns that same
		/// object.
		/// </summary>
		public static Controller GetController()
		{
			if (controller == null)
			{
				controller = new Controller();
			}
			return controller;
		}

		public History History
		{
			get;
			private set;
		}

		public Dictionary<ContentType, PathLoader> Loaders
		{
			get;
			private set;
		}

		public event EventHandler FormUpdated;
		public string Guid
		{
			get;
			private set;
		}
		public Owner Owner
		{
			get;
			set;
		}

		public Dictionary<Form, EventCommandDictionary> CommandItems
		{
			get;
			private set;
		}

		public ActionLog Log
		{
			get;
			set;
		}

		public Dictionary<DocOrg.Document, Form> ChildForms = new Dictionary<DocOrg.Document, Form>();
		public Dictionary<string, bool> ForeignDocs = new Dictionary<string, bool>();
		/// <summary>
		/// Enables each command by the EventType bucket it is registered under for this form, so
		/// the form's entry must contain every bucket named below or the lookup throws. Slide
		/// buckets are only evaluated when the active document is a DrawDoc; otherwise every
		/// document-dependent command is disabled. For example, with three pages and active index
		/// 2, IsFirstSlide commands are enabled (2 &gt; 0) and IsLastSlide commands are disabled (2
		/// &lt; 2 is false).
		/// </summary>
		public void UpdateForm(Form form)
		{
			{
				foreach (Command cont in CommandItems[form][EventType.HasDocument])
				{
					cont.Enabled = (Application.Documents.Count == 0) ? false : true;
				}
				foreach (Command cont in CommandItems[form][EventType.HasSomeDocs])
				{
					cont.Enabled = (Application.Documents.Count > 1) ? true : false;
				}

				DocOrg.Document actDoc = Application.ActiveDocument;
				DrawDoc actDocAsDrawDoc = actDoc as DrawDoc;
				if (Application.Documents.Count > 0 && actDocAsDrawDoc != null)
				{
					foreach (Command cont in CommandItems[form][EventType.HasDocSlide])
					{
						cont.Enabled = (actDocAsDrawDoc.Pages.Count > 0) ? true : false;
					}

					if (actDocAsDrawDoc.Pages.Count > 0)
					{
						foreach (Command cont in CommandItems[form][EventType.HasDocSlides])
						{
							cont.Enabled = (actDocAsDrawDoc.Pages.Count > 1) ? true : false;
						}
						foreach (Command cont in CommandItems[form][EventType.IsPointerTool])
						{
							cont.Enabled = (Options.GUIOptions.ToolMode == ToolMode.Pointer) ? true : false;
						}
						if (actDocAsDrawDoc.Pages.Count > 1)
						{
							foreach (Command cont in CommandItems[form][EventType.IsFirstSlide])
							{
								cont.Enabled = (actDocAsDrawDoc.ActivePageIndex > 0) ? true : false;
							}
							foreach (Command cont in CommandItems[form][EventType.IsLastSlide])
							{

								cont.Enabled = (actDocAsDrawDoc.ActivePageIndex < actDocAsDrawDoc.Pages.Count - 1) ? true : false;
							}
						}
						// Undo and redo availability is looked up in the action log per document
						// and per active page.
						foreach (Command cont in CommandItems[form][EventType.IsFirstPageChange])
						{
							cont.Enabled = Log.IsUndo(actDocAsDrawDoc.ID, actDocAsDrawDoc.ActivePage.ID);
						}
						foreach (Command cont in CommandItems[form][EventType.IsLastPageChange])
						{
							cont.Enabled = Log.IsRedo(actDocAsDrawDoc.ID, actDocAsDrawDoc.ActivePage.ID);
						}		

						// These commands are only ever switched off here, when the active document
						// belongs to another owner; this method never turns them back on.
						foreach(Command cont in CommandItems[form][EventType.IsOwner])
						{
							if(!actDocAsDrawDoc.Owner.Equals(Owner))
							{
								cont.Enabled = false;
							}
						}
					}
					else
					{
						foreach (Command cont in CommandItems[form][EventType.HasDocSlides])
						{
							cont.Enabled = false;
						}
						foreach (Command cont in CommandItems[form][EventType.IsPointerTool])
						{
							cont.Enabled = false;
						}
						foreach (Command cont in CommandItems[form][EventType.IsFirstSlide])
						{
							cont.Enabled = false;
						}
						foreach (Command cont in CommandItems[form][EventType.IsLastSlide])
						{
							cont.Enabled = false;
						}
						foreach (Command cont in CommandItems[form][EventType.IsFirstPageChange])
						{
							cont.Enabled = false;
						}
						foreach (Command cont in CommandItems[form][EventType.IsLastPageChange])
						{
							cont.Enabled = false;
						}
					}
					foreach (Command cont in CommandItems[form][EventType.ChangedDoc])
					{
						cont.Enabled = actDocAsDrawDoc.Modified ? true : false;
					}
				}
				else
				{
					foreach (Command cont in CommandItems[form][EventType.ChangedDoc])
					{
						cont.Enabled = false;
					}
					foreach (Command cont in CommandItems[form][EventType.HasDocSlide])
					{
						cont.Enabled = false;
					}
					foreach (Command cont in CommandItems[form][EventType.HasDocSlides])
					{
						cont.Enabled = false;
					}
					foreach (Command cont in CommandItems[form][EventType.IsPointerTool])
					{
						cont.Enabled = false;
					}
					foreach (Command cont in CommandItems[form][EventType.IsFirstSlide])
					{
						cont.Enabled = false;
					}
					foreach (Command cont in CommandItems[form][EventType.IsLastSlide])
					{
						cont.Enabled = false;
					}
					foreach (Command cont in CommandItems[form][EventType.IsFirstPageChange])
					{
						cont.Enabled = false;
					}
					foreach (Command cont in CommandItems[form][EventType.IsLastPageChange])
					{
						cont.Enabled = false;
					}
				}
			}
		}

		public void Exit()
		{
			// Spins until no "Save" worker is running, so saving finishes before plugins and
			// documents are torn down.
			while(ThreadWorker.IsRunning("Save"))
			{}
			foreach(Plugin plugin in Plugins[typeof(DocOrg.Document).ToString()])
			{
				foreach(string type in plugin.GetTypes(false))
				{
					// Only the first WordDoc or ExcelDoc type in each plugin is handled: both a
					// successful call and a failing one end that plugin's type loop.
					if(type=="WordDoc" || type == "ExcelDoc")
					{
						try
						{
							if(plugin.HasMethod(type, "QuitAllInstances"))
							{
								plugin.InvokeMethod(type, "QuitAllInstances", null, null);
							}
						}
						catch
						{
							break;
						}
						break;
					}
				}
			}
			Application.Dispose();
			// CLOSE_PROGRAM is the one command Send lets through even while an incoming batch is
			// being applied.
			Send(new PacketItem[] { new PacketItem(PipeCommand.CLOSE_PROGRAM, PacketCommand.PACKET_NONE, DateTime.Now, null) }, true);
			Log.StopApplicationLog();
		}

		public Options Options
		{
			get;
			private set;
		}

		public DocOrg.Application Application
		{
			get;
			private set;
		}

		public bool MustClosed
		{
			get;
			private set;
		}

		/// <summary>
		/// Counts other running processes whose main module reports the same product name, ignoring
		/// case. A process whose module cannot be read throws, and the empty catch skips it.
		/// </summary>
		public static int GetAssemblyCount()
		{
			int count = 0;
			Process current = Process.GetCurrentProcess();
			Process[] processes = Process.GetProcesses();

			foreach (Process process in processes)
			{
				try
				{
					if (process.Id != current.Id && process.MainModule.FileVersionInfo.ProductName.Equals(current.MainModule.FileVersionInfo.ProductName, StringComparison.InvariantCultureIgnoreCase))
					{
						count++;
					}
				}
				catch
				{
				}
			}
			return count;
		}

		public ClientPipeInPacketManager ClientPipeInManager
		{
			get;
			set;
		}
		public ClientPipeOutPacketManager ClientPipeOutManager
		{
			get;
			set;
		}

		public bool IsReceived
		{
			get;
			set;
		}
		/// <summary>
		/// A first pass vets the batch, and any rejected packet returns before anything is sent, so
		/// one rejection drops the whole batch. The packets that pass are then written one at a
		/// time on a background worker.
		/// </summary>
		public void Send(PacketItem[] packets, bool sendSeparate)
		{
			foreach (PacketItem packet in packets)
			{
				// While IsReceived is set, packets produced as a side effect of applying received
				// changes are not sent back, except CLOSE_PROGRAM.
				if (IsReceived
					&& packet.PipeCommand != PipeCommand.CLOSE_PROGRAM)
				{
					return;
				}
				// An action record about a document or its page is not forwarded when that
				// document is known locally and belongs to another owner.
				if (packet.Command == PacketCommand.PACKET_NONE
					&& packet.Object != null)
				{
					ActionRecord rec = packet.Object[0] as ActionRecord;
					if (rec != null && rec.Commands.Length >= 2)
					{
						if (rec.Commands[1] == ActionCommand.Document
							|| rec.Commands[1] == ActionCommand.Page)
						{
							if (Application.Documents.Contains(rec.DocID))
							{
								if (!Owner.Equals(Application.Documents[rec.DocID].Owner))
								{
									return;
								}
							}
						}
					}
				}
			}
			ThreadWorker worker = new ThreadWorker();

			worker.DoWork += new DoWorkEventHandler((object sender, DoWorkEventArgs e) =>
			{
				object[] args = e.Argument as object[];

				PacketItem[] current = args[0] as PacketItem[];
				foreach (PacketItem packet in current)
				{
					// The client output pipe takes precedence. The server pipe is used only when
					// there is no client pipe, and with neither, nothing is sent.
					if (ClientPipeOutManager != null)
					{
						ClientPipeOutManager.Send(new PacketItem[] { packet });
					}
					else
					{
						if (serverPipeOutPacketManager != null)
						{
							serverPipeOutPacketManager.Send(new PacketItem[] { packet });
						}
					}
				}
				e.Result = current;
			});
			worker.RunWorkerAsync(new object[] { packets, sendSeparate });
		}

		/// <summary>
		/// Serializes all packet handling. C# lock is re-entrant on the same thread, so Receive can
		/// run while the batch handlers in StartChannel already hold this lock.
		/// </summary>
		private object lockObject = new object();
		public void Receive(PacketItem packet)
		{
			lock (lockObject)
			{
				Controller contr = GetController();

				switch (packet.PipeCommand)
				{
					// Object[0] carries DateTime ticks: 0 asks for the whole log, and any other
					// value only for records after that time. Each record is wrapped as a
					// PACKET_NORMAL stamped with the record's own time.
					case PipeCommand.GET_CHANGES:
						long time = (long)packet.Object[0];
						ActionRecord[] records;
						if (time == 0)
						{
							records = this.Log.GetRange();
						}
						else
						{
							records = this.Log.GetRange(new DateTime(time), ActionLog.ActionDateTimeKind.After);
						}
						List<PacketItem> temp = new List<PacketItem>();
						{
							foreach (ActionRecord r in records)
							{
								temp.Add(new PacketItem(PipeCommand.PACKET, PacketCommand.PACKET_NORMAL, r.TimeStamp, r));
							}
							Send(temp.ToArray(), time != 0);
						}
						break;
					case PipeCommand.IS_CHANGES:
						// Replies with one byte: 1 if the log has records after the given ticks, 0
						// otherwise.
						Send(new PacketItem[] { new PacketItem(PipeCommand.IS_CHANGES, PacketCommand.PACKET_NORMAL, DateTime.Now, new object[] { this.Log.Contains(new DateTime((long)packet.Object[0]), ActionLog.ActionDateTimeKind.After) ? (byte)1 : (byte)0 }) }, true);
						break;
					case PipeCommand.IMAGE:
						{
							// The payload holds, in order, the document ID, page ID, width,
							// height, bit depth and pixel bytes.
							string docID = (string)packet.Object[0];
							string pageID = (string)packet.Object[1];
							int width = (int)packet.Object[2];
							int height = (int)packet.Object[3];
							int bits = (int)packet.Object[4];
							byte[] data = (byte[])packet.Object[5];

							DrawImage img = new DrawImage(width, height, bits, data, true);
							// A known page has its objects replaced by the image, and an unknown
							// page gets a new page appended. An unknown document becomes a new
							// DrawDoc owned by this instance.
							if (Application.Documents.Contains(docID))
							{
								DrawDoc doc = Application.Documents[docID] as DrawDoc;
								if (doc.Pages.Contains(pageID))
								{
									doc.Pages[pageID].Objects.Clear();
									doc.Pages[pageID].Objects.Add(img);
								}
								else
								{
									doc.Pages.Add(new DrawPage(new DrawObject[] { img }));
								}
							}
							else
							{
								DrawDoc doc = new DrawDoc();
								doc.Owner = Owner;
								doc.Pages.Add(new DrawPage(new DrawObject[] { img }));
								Application.Documents.Add(doc);
								doc.Load();
							}						

							break;
						}
					case PipeCommand.CLOSE_PROGRAM:
						// Runs on the main form's thread; MustClosed records that the close was
						// requested through the pipe.
						ControlToolkit.InvokeIfNeeded(MainForm, (Action)delegate
						{
							MustClosed = true;
							MainForm.Close();
						});
						break;
					case PipeCommand.LANGUAGE:
						contr.Options.LocaleOptions.LocaleName = (string)packet.Object[0];
						contr.Options.LocaleOptions.Save();
						break;

					case PipeCommand.PACKET:
						// NORMAL and REDO both replay the record with Redo; only UNDO reverses it.
						if (packet.Command == PacketCommand.PACKET_NORMAL
							|| packet.Command == PacketCommand.PACKET_UNDO
							|| packet.Command == PacketCommand.PACKET_REDO)
						{
							ActionRecord record = packet.Object[0] as ActionRecord;

							if (record.Commands.Length == 2
								&& record.Commands[0] == ActionCommand.Open
								&& record.Commands[1] == ActionCommand.Document)
							{
								// An open-document record for a document already present is
								// ignored, so it is not opened twice. Otherwise the opened
								// document takes the owner carried by the packet.
								if (Application.Documents.Contains(record.DocID))
								{
									break;
								}
								(record.Objects[0] as Document).Owner = packet.Owner;
							}

							if (packet.Command == PacketCommand.PACKET_UNDO)
							{
								record.Undo();
							}
							else
							{
								record.Redo();
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Applies the packets in array order, each through the locked single-packet Receive.
		/// </summary>
		public void Receive(PacketItem[] packets)
		{
			foreach(PacketItem packet in packets)
			{
				Receive(packet);
			}
		}

		/// <summary>
		/// Assigns this instance's Owner and tries to connect as a pipe client with a 2000 ms
		/// timeout. On a timeout or I/O failure both client managers are cleared, so Send has
		/// nowhere to write, and a warning says the program runs in local mode.
		/// </summary>
		public void StartChannel()
		{
			try
			{
				int count = GetAssemblyCount();
				Owner = new Owner(Encoding.ASCII.GetString(new byte[] { 127, 0, 0, 1 }), "My");

				if (count >= 0)
				{
					// "." names the local machine. The client writes to "TalsaRaOutPipe" and reads
					// "TalsaRaInPipe", the reverse of the server's names below.
					this.ClientPipeInManager = new ClientPipeInPacketManager(".", "TalsaRaInPipe");
					this.ClientPipeOutManager = new ClientPipeOutPacketManager(".", "TalsaRaOutPipe");
					try
					{
						int timeout = 2000;
						this.ClientPipeOutManager.Start(timeout);
						this.ClientPipeInManager.Start(timeout);
						// The owner's EIN is sent as its ASCII byte values joined by dots, so an
						// EIN of "AB" becomes "65.66".
						Send(new PacketItem[] { new PacketItem(PipeCommand.START_PROGRAM, PacketCommand.PACKET_NORMAL, DateTime.Now, string.Join(".", Encoding.ASCII.GetBytes(Owner.EIN))) }, true);

						// Client Needed Handlers
						this.ClientPipeInManager.Received += (sender1, e1) =>
						{
							// Each received batch is handled on its own worker, so the pipe's
							// event does not wait for the changes to be applied.
							ThreadWorker worker1 = new ThreadWorker();
							{
								worker1.DoWork += (sender2, e2) =>
								{
									PacketEventArgs args = e2.Argument as PacketEventArgs;
									if (args.Packets == null)
									{
										return;
									}

									// One batch at a time, so that no worker clears the flag while another applies its packets.
									lock (lockObject)
									{
										// IsReceived stays false for a batch that asks for
										// changes, because the replies to GET_CHANGES and
										// IS_CHANGES must get through Send.
										IsReceived = !Array.Exists(args.Packets, p => p.PipeCommand == PipeCommand.GET_CHANGES || p.PipeCommand == PipeCommand.IS_CHANGES);
										Receive(args.Packets);
										IsReceived = false;
									}
								}; worker1.RunWorkerAsync(e1);
							}
						};
					}
					catch (TimeoutException)
					{
						this.ClientPipeInManager = null;
						this.ClientPipeOutManager = null;
						MessageBox.Show(LocaleOptions.GetLocaleString("WORDS", "Virtual Board was ran without DALVETO! It works in local mode."), LocaleOptions.GetLocaleString("WORDS", "Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					catch (IOException)
					{
						this.ClientPipeInManager = null;
						this.ClientPipeOutManager = null;
						MessageBox.Show(LocaleOptions.GetLocaleString("WORDS", "Virtual Board was ran without DALVETO! It works in local mode."), LocaleOptions.GetLocaleString("WORDS", "Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					return;
				}

				Owner = new Owner(Encoding.ASCII.GetString(new byte[] { 127, 0, 0, 2 }), "My1");

				// Init And Start Server
				serverPipeInPacketManager = new ServerPipeInPacketManager("TalsaRaOutPipe", 10);
				serverPipeOutPacketManager = new ServerPipeOutPacketManager("TalsaRaInPipe", 10);
				serverPipeInPacketManager.Start();
				serverPipeOutPacketManager.Start();
				MainForm.Text += " Server";

				// Server Needed Handlers
				serverPipeInPacketManager.Started += (sender1, e1) =>
				{
					serverPipeOutPacketManager.Restart();
				};

				serverPipeInPacketManager.Received += (sender1, e1) =>
				{
					ThreadWorker worker1 = new ThreadWorker();
					{
						worker1.DoWork += (sender2, e2) =>
						{
							PacketEventArgs args = e2.Argument as PacketEventArgs;
							if (args.Packets == null)
							{
								return;
							}

							// Unlike the client, the server suppresses outgoing packets for every
							// received batch, including requests for changes.
							lock (lockObject)
							{
								IsReceived = true;
								Receive(args.Packets);
								IsReceived = false;
							}
						}; worker1.RunWorkerAsync(e1);
					}
				};
			}
			catch (Exception exc)
			{
				// Any other failure while setting up the channel is passed to DalvetoException,
				// and the method returns.
				new DalvetoException(exc);
			}
		}

		public ServerPipeInPacketManager serverPipeInPacketManager;
		public ServerPipeOutPacketManager serverPipeOutPacketManager;
	}
}
