/*
 * Declares the delegate type used by Application's events.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DocOrg {
    public delegate void ApplicationEventHandler(object sender, ApplicationEventArgs e);
}
