/*
 * Tests the alphas AlphaBG pushes when its image changes, when Fade is called, and while it is
 * dragged by the caption with MovementFade set. Each push is the opacity times 255, truncated, and
 * the main form's opacity follows the Settings flags.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class FadeTests
{
	/// <summary>
	/// The wParam of 2 sent with these messages is the caption hit-test code.
	/// </summary>
	const int WM_NCMOUSEMOVE = 0x00A0, WM_NCLBUTTONDOWN = 0x00A1;

	[Fact]
	public void NewBackgroundIsPushed()
	{
		AlphaBG bg = new AlphaBG(Screen.Image(), Screen.MainForm());
		Bitmap image = new Bitmap(300, 200);
		Assert.Equal(new[] { 255 }, Screen.Alphas(() => bg.AlphaBackground = image));
		bg.Dispose();
	}

	[Theory]
	[InlineData((AlphaBG.Settings)0, 1.0)]
	[InlineData(AlphaBG.Settings.FadeMainForm, 0.5)]
	[InlineData(AlphaBG.Settings.DrawControls | AlphaBG.Settings.FadeMainForm, 0.0)]
	public void FadeSetsTheBackdropAndTheMainForm(AlphaBG.Settings settings, double mainFormOpacity)
	{
		Form form = Screen.MainForm();
		AlphaBG bg = new AlphaBG(Screen.Image(), form, settings);
		// 0.5 times 255 is 127.5, truncated to 127; the expected main-form opacity is 1 with no
		// flags, 0.5 with FadeMainForm, and 0 once DrawControls is added.
		Assert.Equal(new[] { 127 }, Screen.Alphas(() => bg.Fade(0.5)));
		Assert.Equal(mainFormOpacity, form.Opacity, 2);
		// 1.01 times 255 is about 257.6, outside the byte range, so opacities outside 0 to 1 are
		// expected to throw.
		Assert.Throws<OverflowException>(() => bg.Fade(1.01));
		Assert.Throws<OverflowException>(() => bg.Fade(-0.01));
		bg.Dispose();
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MovingFadesAndRestores(bool fromFile)
	{
		Form form = Screen.MainForm();
		Button button = new Button();
		button.SetBounds(10, 10, 50, 20);
		button.BackColor = Color.White;
		form.Controls.Add(button);
		AlphaBG.Settings settings = AlphaBG.Settings.MovementFade | AlphaBG.Settings.DrawControls;
		AlphaBG bg = fromFile ? new AlphaBG(Screen.ImageFile(), form, settings) : new AlphaBG(Screen.Image(), form, settings);
		// (30, 20) lies inside the white button at (10, 10) sized 50 by 20, so drawing the
		// controls into the backdrop must change it.
		Color original = bg.AlphaBackground.GetPixel(30, 20);

		// A press on the caption draws the controls into the backdrop, hides the main form and,
		// after 200 ms, fades the backdrop to half in steps of 0.05.
		int[] alphas = Screen.Alphas(() => { Screen.Send(bg, WM_NCLBUTTONDOWN, (IntPtr)2, IntPtr.Zero); Screen.Pump(150); });
		// 150 ms is short of the 200 ms delay, so only the push with the drawn controls has
		// happened.
		Assert.Equal(new[] { 255 }, alphas);
		Assert.NotEqual(original, bg.AlphaBackground.GetPixel(30, 20));
		alphas = Screen.Alphas(() => Screen.Pump(1000));
		double opacity = 1.0;
		// The ten steps run from 0.95 times 255, which is 242, down to about 0.5; repeated
		// subtraction may end just under 0.5, hence the <= check.
		Assert.Equal(Enumerable.Range(1, 10).Select(i => (int)((opacity -= 0.05) * 255)), alphas);
		Assert.True(opacity <= 0.5);
		Assert.Equal(0, form.Opacity);

		// Moving afterwards brings back full opacity, the main form and the original image.
		alphas = Screen.Alphas(() => { Screen.Send(bg, WM_NCMOUSEMOVE, (IntPtr)2, IntPtr.Zero); Screen.Pump(1000); });
		// The last step reaches exactly 1.0, then the original image is pushed.
		Assert.Equal(alphas.OrderBy(a => a), alphas);
		Assert.Equal(new[] { 255, 255 }, alphas.Skip(alphas.Length - 2));
		Assert.Equal(1, form.Opacity);
		Assert.Equal(original, bg.AlphaBackground.GetPixel(30, 20));
		bg.Dispose();
	}

	[Fact]
	public void MovementFadeAloneLeavesTheMainFormAndNoFadeWithoutIt()
	{
		Form form = Screen.MainForm();
		AlphaBG bg = new AlphaBG(Screen.Image(), form, AlphaBG.Settings.MovementFade);
		int[] alphas = Screen.Alphas(() => { Screen.Send(bg, WM_NCLBUTTONDOWN, (IntPtr)2, IntPtr.Zero); Screen.Pump(1000); });
		Assert.Equal(242, alphas[0]);
		Assert.Equal(1, form.Opacity);
		bg.Dispose();

		bg = new AlphaBG(Screen.Image(), Screen.MainForm(), AlphaBG.Settings.All & ~AlphaBG.Settings.MovementFade);
		// Nothing is pushed without MovementFade, even though 400 ms is past the fade delay.
		Assert.Empty(Screen.Alphas(() => { Screen.Send(bg, WM_NCLBUTTONDOWN, (IntPtr)2, IntPtr.Zero); Screen.Pump(400); }));
		bg.Dispose();
	}
}
