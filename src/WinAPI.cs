/*
 * Declares user32 imports that find a window by its caption, test whether it is minimized, show it
 * and bring it to the foreground.
 */
using System;
using System.Runtime.InteropServices;

namespace GeoTagRemover
{
    /// <summary>
    /// Windows calls used to bring the running copy to the front
    /// </summary>
    static class WinAPI
    {
        /// <summary>
        /// The class-name argument is typed as IntPtr so IntPtr.Zero can be passed, matching
        /// windows of any class by caption alone.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowByCaption(IntPtr zeroOnly, string windowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// nCmdShow takes a raw show-state code; no named values are declared here.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }
}
