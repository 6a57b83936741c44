using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

// What the tests share: a main form and backdrop image as a program would make them, and the
// constant alphas that reach the screen, read from the lines that the Windows API stand-in writes
// to standard error for each UpdateLayeredWindow.
static class Screen
{
	[DllImport("libc")] static extern int dup(int fd);
	[DllImport("libc")] static extern int dup2(int fd, int fd2);
	[DllImport("libc")] static extern int close(int fd);

	// An exception in a handler fails the test instead of opening Mono's error dialog.
	static Screen() { Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException); }

	public static Form MainForm()
	{
		Form form = new Form();
		form.Text = "main";
		form.ClientSize = new Size(300, 200);
		return form;
	}

	// A 300x200 image whose pixel (x, y) has red x and green y, so a cut piece shows where it came from.
	public static Bitmap Image()
	{
		Bitmap image = new Bitmap(300, 200);
		for (int x = 0; x < 300; x++)
			for (int y = 0; y < 200; y++)
				image.SetPixel(x, y, Color.FromArgb(x % 256, y, 0));
		return image;
	}

	public static string ImageFile()
	{
		string path = Path.GetTempFileName();
		Image().Save(path, System.Drawing.Imaging.ImageFormat.Png);
		return path;
	}

	// Runs the action and returns the constant alpha of every UpdateLayeredWindow it made.
	public static int[] Alphas(Action action)
	{
		string path = Path.GetTempFileName();
		using (FileStream file = new FileStream(path, FileMode.Create))
		{
			int saved = dup(2);
			dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
			try { action(); }
			finally { dup2(saved, 2); close(saved); }
		}
		string log = File.ReadAllText(path);
		File.Delete(path);
		return Regex.Matches(log, @"UpdateLayeredWindow .* alpha=(\d+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
	}

	// Delivers a message to the form's WndProc as Windows would.
	public static Message Send(Form form, int msg, IntPtr wParam, IntPtr lParam)
	{
		object[] args = { Message.Create(form.Handle, msg, wParam, lParam) };
		typeof(Form).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, args);
		return (Message)args[0];
	}

	// Runs the message loop, which the fade timers need, for the given time.
	public static void Pump(int milliseconds)
	{
		DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
		while (DateTime.Now < end) Application.DoEvents();
	}
}
