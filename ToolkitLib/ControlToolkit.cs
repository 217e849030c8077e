using System;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using ToolkitLib;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ToolkitLib
{
    public static class ControlToolkit
    {
        public static void InvokeIfNeeded(this Control control, Action action)
        {
            if (control.InvokeRequired)  { control.Invoke(action); return; }
            action();
        }
        public static void InvokeIfNeeded<T>(this Control control, Action<T> action, T arg)
        {
            if (control.InvokeRequired) { control.Invoke(action, new object[] { arg }); return; }
            action(arg);
        }
        public static void InvokeIfNeeded<T1, T2>(this Control control, Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (control.InvokeRequired) { control.Invoke(action, new object[] { arg1, arg2 }); return; }
            action(arg1, arg2);
        }
        public static void InvokeIfNeeded<T1, T2, T3>(this Control control, Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            if (control.InvokeRequired) { control.Invoke(action, new object[] { arg1, arg2, arg3 }); return; }
            action(arg1, arg2, arg3);
        }
        public static void InvokeIfNeeded<T1, T2, T3, T4>(this Control control, Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            if (control.InvokeRequired) { control.Invoke(action, new object[] { arg1, arg2, arg3, arg4 }); return; }
            action(arg1, arg2, arg3, arg4);
        }

        /// <summary>
        /// Example: ControlToolkit.HasStyle(Raw_Viewer, (int)WinAPI.GeneralWindowStyles.WS_VSCROLL)
        /// </summary>
        public static bool HasStyle(Control ctrl, int style)
        {
            MethodInfo method = ctrl.GetType().GetMethod("GetStyle",
                    BindingFlags.Instance | BindingFlags.NonPublic);
            PropertyInfo prop = ctrl.GetType().GetProperty("CreateParams",
                BindingFlags.Instance | BindingFlags.NonPublic);
            CreateParams param = (CreateParams)prop.GetValue(ctrl, null);
            int windowStyle = param.Style;
            int exStyle = param.ExStyle;

            foreach (WinAPI.GeneralWindowStyles sty in Enum.GetValues(typeof(WinAPI.GeneralWindowStyles)))
                if ((int)sty == style && ((int)sty & windowStyle) != 0)
                    return true;
            foreach (WinAPI.ExtendedWindowStyles sty in Enum.GetValues(typeof(WinAPI.ExtendedWindowStyles)))
                if ((int)sty == style && ((int)sty & exStyle) != 0)
                    return true;
            return false;
        }

        public static Image GetBitmap(AxHost axHost)
        {
            Bitmap bmp = new Bitmap(axHost.Width, axHost.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                IntPtr bitmapDC = g.GetHdc();
                try
                {
                    WinAPI.SendMessage(axHost.Handle, (uint)WinAPI.WindowsMessages.WM_PRINT, bitmapDC, WinAPI.DrawingOptions.PRF_NONCLIENT | WinAPI.DrawingOptions.PRF_CLIENT | WinAPI.DrawingOptions.PRF_CHILDREN);
                }
                finally
                {
                    g.ReleaseHdc();
                }
            }
            return bmp;
        }

        
    }
}
