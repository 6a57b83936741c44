/*
 * Tests how AlphaBG treats the main form's controls and cursors, and that a PerPixelAlphaForm
 * subclass is layered. Controls tagged "alpha" get a crop of the backdrop as their background only
 * when AlphaControls is set. A cursor set through any SetCursor overload must reach both windows,
 * and a bitmap cursor is placed so its hot point sits at the centre.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class ControlTests
{
	/// <summary>
	/// Every label is 40 by 20, so the crop's bottom-right pixel is (39, 19).
	/// </summary>
	static Label Label(string tag, int x, int y)
	{
		Label label = new Label();
		label.Tag = tag;
		label.SetBounds(x, y, 40, 20);
		return label;
	}

	[Theory]
	[InlineData(AlphaBG.Settings.AlphaControls, true)]
	[InlineData(AlphaBG.Settings.All & ~AlphaBG.Settings.AlphaControls, false)]
	public void AlphaControlsGetTheBackdropBehindThem(AlphaBG.Settings settings, bool cut)
	{
		Form form = Screen.MainForm();
		// The later label is added after the backdrop exists, so controls added afterwards must be
		// cut too; the untagged label must never get an image.
		Label tagged = Label("alpha", 30, 40), untagged = Label("other", 100, 10), later = Label("alpha", 150, 60);
		form.Controls.Add(tagged);
		form.Controls.Add(untagged);
		AlphaBG bg = new AlphaBG(Screen.Image(), form, settings);
		form.Controls.Add(later);

		Assert.Null(untagged.BackgroundImage);
		foreach (Label label in new[] { tagged, later })
		{
			if (!cut) { Assert.Null(label.BackgroundImage); continue; }
			Bitmap piece = (Bitmap)label.BackgroundImage;
			Assert.Equal(label.Size, piece.Size);
			// The crop starts at the label's position: the tagged label at (30, 40) maps piece (0,
			// 0) to backdrop (30, 40) and piece (39, 19) to (69, 59).
			Assert.Equal(bg.AlphaBackground.GetPixel(label.Left, label.Top), piece.GetPixel(0, 0));
			Assert.Equal(bg.AlphaBackground.GetPixel(label.Right - 1, label.Bottom - 1), piece.GetPixel(39, 19));
		}
		bg.Dispose();
	}

	[Fact]
	public void EveryCursorGoesOnBothWindows()
	{
		Form form = Screen.MainForm();
		AlphaBG bg = new AlphaBG(Screen.Image(), form);
		Bitmap image = new Bitmap(16, 16);
		string file = Screen.ImageFile();
		System.Action[] sets = {
			() => bg.SetCursor(image), () => bg.SetCursor(image, new Point(3, 4)),
			() => bg.SetCursor(file), () => bg.SetCursor(file, new Point(3, 4)), () => bg.SetCursor(Cursors.Hand) };
		foreach (System.Action set in sets)
		{
			// Resetting both cursors before each overload stops a cursor left by the previous one
			// from passing the checks.
			bg.Cursor = form.Cursor = Cursors.Default;
			set();
			Assert.NotEqual(Cursors.Default, bg.Cursor);
			Assert.NotEqual(Cursors.Default, form.Cursor);
		}
		Assert.Same(Cursors.Hand, form.Cursor);
		bg.Dispose();
	}

	[Fact]
	public void HotPointLandsOnTheCursorsCentre()
	{
		Form form = Screen.MainForm();
		AlphaBG bg = new AlphaBG(Screen.Image(), form);
		Bitmap image = new Bitmap(16, 16);
		image.SetPixel(3, 4, Color.Red);
		string file = System.IO.Path.GetTempFileName();
		image.Save(file, System.Drawing.Imaging.ImageFormat.Png);
		// An icon's hot spot is its centre, so the one opaque pixel, the hot point, must be there.
		foreach (System.Action set in new System.Action[] { () => bg.SetCursor(image, new Point(3, 4)), () => bg.SetCursor(file, new Point(3, 4)) })
		{
			set();
			Bitmap shown = Bitmap.FromHicon(form.Cursor.Handle);
			Assert.Equal(255, shown.GetPixel(shown.Width / 2, shown.Height / 2).A);
		}
		bg.Dispose();
	}

	/// <summary>
	/// Exposes the protected CreateParams and SetBitmap; Show pushes at the default alpha, then at
	/// 128.
	/// </summary>
	class Layered : PerPixelAlphaForm
	{
		public int ExStyle { get { return CreateParams.ExStyle; } }
		public void Show(Bitmap bitmap) { SetBitmap(bitmap); SetBitmap(bitmap, 128); }
	}

	[Fact]
	public void LayeredWindowShowsABitmap()
	{
		Layered window = new Layered();
		Assert.Equal(new[] { 255, 128 }, Screen.Alphas(() => window.Show(Screen.Image())));
		// 0x00080000 is WS_EX_LAYERED, which the layered push requires.
		Assert.NotEqual(0, window.ExStyle & 0x00080000);
		window.Dispose();
	}
}
