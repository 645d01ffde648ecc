using System;
using System.Runtime.InteropServices;

namespace Keysight.N5467X.FwAdapter3
{
	/// <summary>
	/// Window calls used to minimise and bring forward console application windows.
	/// </summary>
	internal static class NativeMethods
	{
		[DllImport("user32.dll")]
		internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		internal static extern bool SetForegroundWindow(IntPtr hWnd);
	}
}
