/*
 * Declares the user32 and gdi32 calls and structures for pushing a 32-bit bitmap to a layered
 * window: a screen DC from GetDC, a memory DC from CreateCompatibleDC with the bitmap chosen by
 * SelectObject, and UpdateLayeredWindow with a BLENDFUNCTION. GDI expects each GetDC to be paired
 * with ReleaseDC, and the object SelectObject returns to be selected back before DeleteObject and
 * DeleteDC.
 */
using System;
using System.Runtime.InteropServices;

// The Windows API calls and values that the layered backdrop uses (user32.dll and gdi32.dll).

internal class Win32
{
	public const int WM_WINDOWPOSCHANGED = 0x0047;
	public const int WM_NCHITTEST = 0x0084;
	public const int WM_SYSCOMMAND = 0x0112;

	/// <summary>
	/// UpdateLayeredWindow only accepts a window with this extended style; ULW_ALPHA makes it blend
	/// through the BLENDFUNCTION instead of a colour key.
	/// </summary>
	public const int WS_EX_LAYERED = 0x00080000;
	public const int ULW_ALPHA = 0x00000002;
	public const byte AC_SRC_OVER = 0x00;
	public const byte AC_SRC_ALPHA = 0x01;

	[StructLayout(LayoutKind.Sequential)]
	public struct Point
	{
		public int x;
		public int y;

		public Point(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct Size
	{
		public int cx;
		public int cy;

		public Size(int cx, int cy)
		{
			this.cx = cx;
			this.cy = cy;
		}
	}

	/// <summary>
	/// Pack = 1 keeps the four bytes together as in the native struct; AC_SRC_ALPHA uses the
	/// bitmap's own per-pixel alpha, scaled by SourceConstantAlpha.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct BLENDFUNCTION
	{
		public byte BlendOp;
		public byte BlendFlags;
		public byte SourceConstantAlpha;
		public byte AlphaFormat;
	}

	/// <summary>
	/// Mirrors the native struct that WM_WINDOWPOSCHANGED carries in lParam, so the field order
	/// must not change.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WINDOWPOS
	{
		public IntPtr hwnd;
		public IntPtr hwndInsertAfter;
		public int x;
		public int y;
		public int cx;
		public int cy;
		public uint flags;
	}

	[DllImport("user32.dll", ExactSpelling = true)]
	public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pptSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);

	[DllImport("user32.dll", ExactSpelling = true)]
	public static extern IntPtr GetDC(IntPtr hWnd);

	[DllImport("user32.dll", ExactSpelling = true)]
	public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

	[DllImport("gdi32.dll", ExactSpelling = true)]
	public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

	[DllImport("gdi32.dll", ExactSpelling = true)]
	public static extern bool DeleteDC(IntPtr hdc);

	[DllImport("gdi32.dll", ExactSpelling = true)]
	public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

	[DllImport("gdi32.dll", ExactSpelling = true)]
	public static extern bool DeleteObject(IntPtr hObject);
}
