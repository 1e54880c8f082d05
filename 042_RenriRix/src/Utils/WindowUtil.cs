/*
 * Sets a WPF window's Win32 owner handle through WindowInteropHelper, with a zero handle clearing
 * it, and returns the current process's main window handle.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace RenriRix.Utils
{
	public class WindowUtil
	{
		public static void ClearParentWindowHandle(Window window)
		{
			System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(window);
			helper.Owner = new IntPtr(0);
		}

		public static void SetParentWindowHandle(Window window, IntPtr parent)
		{
			System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(window);
			helper.Owner = parent;
		}

		public static IntPtr GetProcessMainWindow()
		{
			return Process.GetCurrentProcess().MainWindowHandle;
		}
	}
}
