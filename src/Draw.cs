/*
 * Rebuilds images for an AlphaBG. SetAlphaFG paints the main form's controls into the background
 * so they fade with it, and RestoreAlphaFG reloads the background from its source. SetMainFormBG
 * gives controls tagged "alpha" the matching slice of the image as their background, so they look
 * see-through.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

internal class Draw
{
	public static void RestoreAlphaFG(AlphaBG bg, object image)
	{
		if (image is String)
			bg.AlphaBackground = new Bitmap(image as string);
		if (image is Bitmap)
			bg.AlphaBackground = new Bitmap((Bitmap)image);
	}

	public static void SetAlphaFG(AlphaBG bg)
	{
		Bitmap alphaForeground = new Bitmap(bg.AlphaBackground);
		// Control locations are in main form coordinates. These match the image because the
		// borderless main form is kept at this window's location.
		foreach (Control ctrl in bg.MainForm.Controls)
		{
			Rectangle rect = new Rectangle(ctrl.Location.X, ctrl.Location.Y, ctrl.Width, ctrl.Height);
			ctrl.DrawToBitmap(alphaForeground, rect);
		}

		bg.AlphaBackground = new Bitmap(alphaForeground);
		alphaForeground.Dispose();
	}

	public static void SetMainFormBG(AlphaBG bg)
	{
		// temp and gTemp start as throwaway objects, so each matching control can dispose them
		// before replacing them. A control at (10, 20) sized 50x30 gets the image's pixels from
		// (10, 20) to (60, 50). A copy is stored because temp is disposed afterwards.
		Bitmap alphaBackground = new Bitmap(bg.AlphaBackground);
		Bitmap temp = new Bitmap(1, 1);
		Graphics gTemp = bg.CreateGraphics();

		foreach (Control ctrl in bg.MainForm.Controls)
		{
			if (ctrl.Tag != null && ctrl.Tag.ToString() == "alpha")
			{
				temp.Dispose();
				gTemp.Dispose();
				temp = new Bitmap(ctrl.Width, ctrl.Height);
				gTemp = Graphics.FromImage(temp);

				gTemp.DrawImage(alphaBackground, new RectangleF(0, 0, ctrl.Width, ctrl.Height), new RectangleF(ctrl.Location.X, ctrl.Location.Y, ctrl.Width, ctrl.Height), GraphicsUnit.Pixel);

				ctrl.BackgroundImage = new Bitmap(temp);
			}
		}

		gTemp.Dispose();
		temp.Dispose();
		alphaBackground.Dispose();
	}

	public static void SetMainFormBG(AlphaBG bg, Control ctrl)
	{
		Bitmap alphaBackground = new Bitmap(bg.AlphaBackground);
		Bitmap temp = new Bitmap(1, 1);
		Graphics gTemp = bg.CreateGraphics();

		if (ctrl.Tag != null && ctrl.Tag.ToString() == "alpha")
		{
			temp.Dispose();
			gTemp.Dispose();
			temp = new Bitmap(ctrl.Width, ctrl.Height);
			gTemp = Graphics.FromImage(temp);

			gTemp.DrawImage(alphaBackground, new RectangleF(0, 0, ctrl.Width, ctrl.Height), new RectangleF(ctrl.Location.X, ctrl.Location.Y, ctrl.Width, ctrl.Height), GraphicsUnit.Pixel);

			ctrl.BackgroundImage = new Bitmap(temp);
		}

		gTemp.Dispose();
		temp.Dispose();
		alphaBackground.Dispose();
	}
}
