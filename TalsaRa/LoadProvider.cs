/*
 * Abstract base for document loaders: it stores the HtmlCapture given to its constructor and
 * leaves Load to subclasses.
 */
using System.Windows.Forms;
using DocOrg;
using ToolkitLib;
using ConfigOrg;

namespace TalsaRa
{
    internal abstract class LoadProvider : ILoadProvider
    {
        public abstract Document[] Load();

        public HtmlCapture HtmlCapture { get; private set; }

        public LoadProvider(HtmlCapture capture)
        {
            HtmlCapture = capture;
        }

    }
}
