using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DocOrg {
    /// <summary>
    /// The OLE IViewObject interface of an HTML document; HtmlCapture draws the page through it.
    /// Draw is the first method of the interface, so it alone keeps its vtable slot.
    /// </summary>
    [ComImport, Guid("0000010d-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IViewObject {
        void Draw(int dwDrawAspect, int lindex, IntPtr pvAspect, IntPtr ptd, IntPtr hdcTargetDev, IntPtr hdcDraw,
            ref Rectangle lprcBounds, ref Rectangle lprcWBounds, IntPtr pfnContinue, int dwContinue);
    }
}
