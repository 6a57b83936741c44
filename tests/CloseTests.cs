using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class CloseTests
{
	// Closes the main form once the backdrop runs, and gives the constant alphas up to the end of
	// Application.Run, which a watchdog ends after five seconds.
	static int[] CloseAndRun(AlphaBG.Settings settings, out TimeSpan took)
	{
		Form form = Screen.MainForm();
		AlphaBG bg = new AlphaBG(Screen.Image(), form, settings);
		bg.Shown += delegate { form.Close(); };
		Stopwatch watch = Stopwatch.StartNew();
		int[] alphas;
		using (new System.Threading.Timer(_ => bg.BeginInvoke((MethodInvoker)Application.ExitThread), null, 5000, Timeout.Infinite))
			alphas = Screen.Alphas(() => Application.Run(bg));
		took = watch.Elapsed;
		return alphas;
	}

	[Fact]
	public void ClosingTheMainFormEndsTheProgram()
	{
		TimeSpan took;
		Assert.Empty(CloseAndRun(AlphaBG.Settings.AlphaControls, out took));
		Assert.True(took.TotalSeconds < 4);
	}

	[Fact]
	public void FadeCloseEndsAfterOneFadeOut()
	{
		TimeSpan took;
		Assert.Equal(new[] { 204, 153, 102, 51, 0 }, CloseAndRun(AlphaBG.Settings.FadeClose, out took));
		Assert.True(took.TotalSeconds < 4);
	}
}
