// Stand-ins for the Windows API calls that LiveUpdate makes through WUL. Windows isn't here,
// so each call does its work through Windows Forms on the window that the handle names.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WUL.Forms
{
    public static class Win32NativeMethods
    {
        private static readonly MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        public static IntPtr SetActiveWindow(HandleRef hWnd)
        {
            Form form = Control.FromHandle(hWnd.Handle) as Form;
            IntPtr previous = GetActiveWindow();
            if (form != null)
            {
                form.Activate();
            }
            return previous;
        }

        public static IntPtr GetActiveWindow()
        {
            Form form = Form.ActiveForm;
            return form != null ? form.Handle : IntPtr.Zero;
        }

        public static bool GetWindowRect(HandleRef hWnd, ref Rectangle rect)
        {
            Control control = Control.FromHandle(hWnd.Handle);
            if (control == null)
            {
                return false;
            }
            rect = control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
            return true;
        }

        public static int SetWindowRgn(HandleRef hWnd, HandleRef hRgn, bool redraw)
        {
            Control control = Control.FromHandle(hWnd.Handle);
            if (control == null)
            {
                return 0;
            }
            control.Region = hRgn.Handle == IntPtr.Zero ? null : Region.FromHrgn(hRgn.Handle);
            return 1;
        }

        public static IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, int lParam)
        {
            Control control = Control.FromHandle(hWnd.Handle);
            if (control == null)
            {
                return IntPtr.Zero;
            }
            return Dispatch(control, msg, wParam, lParam);
        }

        public static bool PostMessage(HandleRef hWnd, int msg, int wParam, int lParam)
        {
            Control control = Control.FromHandle(hWnd.Handle);
            if (control == null)
            {
                return false;
            }
            control.BeginInvoke((Func<IntPtr>)delegate { return Dispatch(control, msg, wParam, lParam); });
            return true;
        }

        public static IntPtr ShellExecute(HandleRef hwnd, string verb, string file, string parameters, string directory, int showCmd)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, parameters);
            info.WorkingDirectory = directory;
            info.UseShellExecute = false;
            Process.Start(info);
            // Windows answers above 32 for a file that started.
            return new IntPtr(33);
        }

        // A delete at the next reboot: nothing reboots here, so the file is left as it is.
        public static bool MoveFileEx(string existingFileName, string newFileName, uint flags)
        {
            return true;
        }

        // A screen copy between device contexts: there is no screen to copy from here.
        public static bool BitBlt(HandleRef hDC, int x, int y, int width, int height, HandleRef hSrcDC, int xSrc, int ySrc, int rop)
        {
            return true;
        }

        private static IntPtr Dispatch(Control control, int msg, int wParam, int lParam)
        {
            Message m = Message.Create(control.Handle, msg, new IntPtr(wParam), new IntPtr(lParam));
            object[] args = new object[] { m };
            wndProc.Invoke(control, args);
            return ((Message)args[0]).Result;
        }
    }

    public static class WinApi
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        // A window effect: the window is shown or hidden as it is, with no effect.
        public static bool AnimateWindow(IntPtr hWnd, int time, int flags)
        {
            return true;
        }

        // Finds a window by class name: there is no Windows taskbar or other shell window here.
        public static IntPtr FindWindow(string className, string windowName)
        {
            return IntPtr.Zero;
        }

        public static bool GetWindowRect(IntPtr hWnd, ref RECT rect)
        {
            Rectangle bounds = Rectangle.Empty;
            if (!Win32NativeMethods.GetWindowRect(new HandleRef(null, hWnd), ref bounds))
            {
                return false;
            }
            rect.Left = bounds.Left;
            rect.Top = bounds.Top;
            rect.Right = bounds.Right;
            rect.Bottom = bounds.Bottom;
            return true;
        }
    }
}
