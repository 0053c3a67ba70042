using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using ClrInterface;

namespace Brarenix.DraneVel.Common
{
    /// <summary>
    /// Joins the plug-in's windows to the host's windows, which arrive as window handles written as
    /// numbers.
    /// </summary>
    public static class BrarenixInteropHelper
    {
        /// <summary>
        /// Makes the host window parentWnd the owner of window; a handle that is not a number leaves
        /// the window without an owner.
        /// </summary>
        public static void SetParent(string parentWnd, Window window, IBrarenixGenericCallback genericCallback)
        {
            long hwnd;
            if (long.TryParse(parentWnd, out hwnd))
            {
                new WindowInteropHelper(window).Owner = new IntPtr(hwnd);
            }
        }

        /// <summary>
        /// Enables or disables input to the host window parentWnd (while a plug-in dialog is modal).
        /// </summary>
        public static void EnableWindow(string parentWnd, bool enable)
        {
            long hwnd;
            if (long.TryParse(parentWnd, out hwnd))
            {
                EnableWindow(new IntPtr(hwnd), enable);
            }
        }

        /// <summary>
        /// Lets the user pick a folder in the shell's folder browser (flags are its BIF_ flags); the
        /// chosen path goes to buffer, at most bufferLength characters. False when the user cancels.
        /// </summary>
        public static bool BrowseForRemoteQueue(IntPtr owner, StringBuilder buffer, int bufferLength, int flags)
        {
            BROWSEINFO bi = new BROWSEINFO();
            bi.hwndOwner = owner;
            bi.ulFlags = (uint)flags;
            bi.pszDisplayName = Marshal.AllocCoTaskMem(MAX_PATH * 2);

            IntPtr pidl = SHBrowseForFolder(ref bi);
            Marshal.FreeCoTaskMem(bi.pszDisplayName);
            if (pidl == IntPtr.Zero)
                return false;

            try
            {
                StringBuilder path = new StringBuilder(MAX_PATH);
                if (!SHGetPathFromIDList(pidl, path) || path.Length >= bufferLength)
                    return false;

                buffer.Clear();
                buffer.Append(path.ToString());
                return true;
            }
            finally
            {
                Marshal.FreeCoTaskMem(pidl);
            }
        }

        private const int MAX_PATH = 260;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct BROWSEINFO
        {
            public IntPtr hwndOwner;
            public IntPtr pidlRoot;
            public IntPtr pszDisplayName;
            public string lpszTitle;
            public uint ulFlags;
            public IntPtr lpfn;
            public IntPtr lParam;
            public int iImage;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnableWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bEnable);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHBrowseForFolder(ref BROWSEINFO lpbi);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);
    }
}
