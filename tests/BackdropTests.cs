/*
 * Checks what building an AlphaBG does to the main form: it becomes borderless and taskbar-free,
 * and its back colour matches its transparency key. It is owned by the backdrop, which copies its
 * text and location and pushes the image once at full alpha.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class BackdropTests
{
	[Fact]
	public void BackdropGoesBehindTheMainForm()
	{
		Form form = Screen.MainForm();
		AlphaBG bg = null;
		int[] alphas = Screen.Alphas(() => bg = new AlphaBG(Screen.Image(), form));

		Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
		Assert.Equal(Color.FromArgb(0, 0, 1).ToArgb(), form.BackColor.ToArgb());
		Assert.Equal(Color.FromArgb(0, 0, 1).ToArgb(), form.TransparencyKey.ToArgb());
		Assert.False(form.ShowInTaskbar);
		Assert.Same(bg, form.Owner);
		Assert.True(form.Visible);
		Assert.Equal("main", bg.Text);
		Assert.Equal(form.Location, bg.Location);
		Assert.Equal(new[] { 255 }, alphas);
		bg.Dispose();
	}
}
