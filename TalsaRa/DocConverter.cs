/*
 * Turns an opened document into a DrawDoc for the board. Convert loads the document first and,
 * when a plain Load fails, asks for a password until one works or the dialog is cancelled. A
 * DrawDoc is returned as it is. Any other document is offered to each IDocConverter plugin through
 * FindPlugin, which picks the converter type whose base generic argument equals the document's
 * class name and calls Convert with arguments chosen by that name. After this the source document
 * is disposed, and any result gets the slide background color on its pages and is then loaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DocOrg;
using DrawLib;

namespace TalsaRa
{
    internal static class DocConverter
    {
        /// <summary>
        /// Returns null in three cases: doc is null, the password dialog is cancelled, or no plugin
        /// produced a DrawDoc.
        /// </summary>
        public static DrawDoc Convert(DocOrg.Document doc, DocOrg.HtmlCapture capture)
        {
            DrawDoc newDoc = null;
            Controller controller = Controller.GetController();

            if (doc != null)
            {
                if (!doc.Load())
                {
                    string password = null;

                    using (PasswordDialog pd = new PasswordDialog())
                    {
                        pd.Text = "\"" + doc.NameWithExtension + "\"";

                        // An empty entry or a wrong password clears both the result and the dialog
                        // field, so the dialog opens again. Any result other than OK returns null.
                        while (String.IsNullOrEmpty(password))
                        {
                            if (pd.ShowDialog() == DialogResult.OK)
                            {
                                password = pd.Password;

                                if (String.IsNullOrEmpty(password) || !doc.Load(password))
                                {
                                    password = null;
									pd.Password = "";
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                }

                // A DrawDoc needs no conversion. Its first page is made active, or -1 is used when
                // it has no pages.
                if (doc is DrawDoc)
                {
                    (doc as DrawDoc).ActivePageIndex = (doc as DrawDoc).Pages.Count > 0 ? 0 : -1;
                    return doc as DrawDoc;
                }
                else
                {
                    // Plugins are looked up by the full type name of IDocConverter. The first
                    // plugin whose FindPlugin returns true ends the search, even when that
                    // converter's result is not a DrawDoc and newDoc stays null.
                    foreach (Plugin plugin in controller.Plugins[typeof(DocOrg.IDocConverter).ToString()])
                    {
                        if (FindPlugin(plugin, doc, capture, ref newDoc))
                        {
							break;
                        }
                    }

                    // The source is disposed whether or not a conversion succeeded.
                    doc.Dispose();

                    if (newDoc != null)
                    {
                        newDoc.ActivePageIndex = newDoc.Pages.Count > 0 ? 0 : -1;

                        foreach (DrawPage page in newDoc.Pages)
                        {
                            // Every converted page takes the slide back color from the options
                            // before Load is called on the new document.
                            page.BackColor = controller.Options.SlideOptions.SlideBackColor;
                        }

                        newDoc.Load();
                    }
                }
            }

            return newDoc;
        }

        /// <summary>
        /// Returns true after the first converter call that does not throw, with its result in
        /// newDoc. Returns false when no exposed type matches the document's class name or every
        /// matching type threw.
        /// </summary>
        private static bool FindPlugin(Plugin plugin, DocOrg.Document doc, DocOrg.HtmlCapture capture, ref DrawDoc newDoc)
        {
            Controller controller = Controller.GetController();

            foreach (string type in plugin.GetTypes(false))
            {
                try
                {
                    if (plugin.GetBaseGenericArguments(type) != doc.GetType().Name)
                    {
                        continue;
                    }

                    IDocConverter converter = (IDocConverter)plugin.CreateInstance(type, null);

					// The document's class name is compared as a plain string to choose the
					// Convert overload and its arguments.
					if (doc.GetType().Name == "WordDoc")
					{
						newDoc = converter.Convert<DrawDoc>(doc, false, capture) as DrawDoc;
					}
					else if (doc.GetType().Name == "ExcelDoc")
					{
						newDoc = converter.Convert<DrawDoc>(doc, 
							false, false, Screen.PrimaryScreen.Bounds.Size, capture) as DrawDoc;
					}
					else if (doc.GetType().Name == "PowerPointDoc")
					{
						// Retried while the presentation throws, for ten seconds at most; a result ends the loop.
						DateTime end = DateTime.Now.AddSeconds(10);
						// After each failed attempt, DoEvents pumps the message queue before the
						// next try. The DPI is read again from the main form on each attempt. Once
						// the deadline has passed, the exception is rethrown to the outer catch,
						// which moves on to the next type.
						while (newDoc == null)
						{
							try
							{
								SizeF dpi;

								using (Graphics graphics = controller.MainForm.CreateGraphics())
								{
									dpi = new SizeF(graphics.DpiX, graphics.DpiY);
								}

								newDoc = converter.Convert<DrawDoc>(doc, dpi) as DrawDoc;
								break;
							}
							catch
							{
								if (DateTime.Now > end)
									throw;
								System.Windows.Forms.Application.DoEvents();
							}
						}
					}
					else if (doc.GetType().Name == "OneNoteDoc")
					{
						newDoc = converter.Convert<DrawDoc>(doc, capture) as DrawDoc;
					}
					else if (doc.GetType().Name == "HtmlDoc" || doc.GetType().Name == "WebArchiveDoc")
					{
						newDoc = converter.Convert<DrawDoc>(doc, 
							Screen.PrimaryScreen.Bounds.Size, capture) as DrawDoc;
					}
					else if (doc.GetType().Name == "TextDoc")
					{
						Font defaultFont = new Font("Times New Roman", 12, FontStyle.Regular);

						float fontSize;

						using (Graphics graphics = controller.MainForm.CreateGraphics())
						{
							// Points become pixels at 72 points per inch: at DpiY 96 the 12 pt
							// default gives 96 × 12 / 72 = 16.
							fontSize = (graphics.DpiY * defaultFont.Size) / 72;
						} 

						newDoc = converter.Convert<DrawDoc>(doc, defaultFont, fontSize, 
							Screen.PrimaryScreen.Bounds.Size) as DrawDoc;
					}
					else if (doc.GetType().Name == "DjvuDoc")
					{
						newDoc = converter.Convert<DrawDoc>(doc, 96) as DrawDoc;
					}
					else if (doc.GetType().Name == "PostscriptDoc")
					{
						newDoc = converter.Convert<DrawDoc>(doc, 96, 96) as DrawDoc;
					}
					else
					{
						newDoc = converter.Convert<DrawDoc>(doc) as DrawDoc;
					}

                    return true;
                }
                catch (Exception e)
                {
                    // Any failure in matching, creating or converting constructs a
                    // DalvetoException from the error, and the loop goes on to the next type.
                    new DalvetoException(e);
                    continue;
                }
            }

            return false;
        }
    }
}
