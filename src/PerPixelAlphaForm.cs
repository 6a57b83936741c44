/*
 * Defines a form whose whole look comes from a bitmap. The layered style set in CreateParams lets
 * SetBitmap hand the bitmap to UpdateLayeredWindow. That call blends each pixel's alpha with a
 * constant opacity and places the image at the form's current position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

// Windows Forms form with support for per-pixel alpha blending.

public class PerPixelAlphaForm : Form
{
	public PerPixelAlphaForm()
	{
		FormBorderStyle = FormBorderStyle.None;
	}

	protected void SetBitmap(Bitmap bitmap)
	{
		SetBitmap(bitmap, 255);
	}

	protected void SetBitmap(Bitmap bitmap, byte opacity)
	{
		IntPtr screenDc = Win32.GetDC(IntPtr.Zero);
		IntPtr memDc = Win32.CreateCompatibleDC(screenDc);
		IntPtr hBitmap = IntPtr.Zero;
		IntPtr hOldBitmap = IntPtr.Zero;
		try
		{
			// Colour 0 is transparent black, so pixels keep their alpha. AC_SRC_ALPHA applies that
			// alpha per pixel, and SourceConstantAlpha scales the whole image.
			hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
			hOldBitmap = Win32.SelectObject(memDc, hBitmap);
            Win32.Size newSize = new Win32.Size(bitmap.Width, bitmap.Height);
			Win32.Point sourceLocation = new Win32.Point(0, 0);
			Win32.Point newLocation = new Win32.Point(Left, Top);
            Win32.BLENDFUNCTION blend = new Win32.BLENDFUNCTION();
            blend.BlendOp = Win32.AC_SRC_OVER;
			blend.BlendFlags = 0;
			blend.SourceConstantAlpha = opacity;
			blend.AlphaFormat = Win32.AC_SRC_ALPHA;
			Win32.UpdateLayeredWindow( Handle, screenDc, ref newLocation, ref newSize, memDc, ref sourceLocation, 0, ref blend, Win32.ULW_ALPHA);
		}
		finally
		{
			Win32.ReleaseDC(IntPtr.Zero, screenDc);
			// The old bitmap is selected back before the GDI bitmap is deleted, because a bitmap
			// still selected into a DC cannot be deleted.
			if (hBitmap != IntPtr.Zero)
			{
				Win32.SelectObject(memDc, hOldBitmap);
				Win32.DeleteObject(hBitmap);
			}
			Win32.DeleteDC(memDc);
		}
	}

	protected override CreateParams CreateParams
	{
		get
		{
			CreateParams cp = base.CreateParams;
			cp.ExStyle |= Win32.WS_EX_LAYERED;
			return cp;
		}
	}
}
