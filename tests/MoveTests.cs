using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

public class MoveTests
{
	const int WM_SETCURSOR = 0x0020, WM_WINDOWPOSCHANGED = 0x0047, WM_NCHITTEST = 0x0084, WM_SYSCOMMAND = 0x0112;

	[Fact]
	public void MainFormFollowsTheBackdrop()
	{
		Form form = Screen.MainForm();
		AlphaBG bg = new AlphaBG(Screen.Image(), form);
		Assert.Equal(new Size(300, 200), bg.ClientSize);

		// A WINDOWPOS as Windows sends it: two handles, then x and y.
		IntPtr pos = Marshal.AllocHGlobal(2 * IntPtr.Size + 5 * 4);
		Marshal.WriteInt32(pos, 2 * IntPtr.Size, 123);
		Marshal.WriteInt32(pos, 2 * IntPtr.Size + 4, 45);
		Screen.Send(bg, WM_WINDOWPOSCHANGED, IntPtr.Zero, pos);
		Marshal.FreeHGlobal(pos);
		Assert.Equal(new Point(123, 45), form.Location);

		// Without a WINDOWPOS, as Mono sends it, nothing moves.
		Screen.Send(bg, WM_WINDOWPOSCHANGED, IntPtr.Zero, IntPtr.Zero);
		Assert.Equal(new Point(123, 45), form.Location);

		bg.Dispose();
	}

	// Windows' default hit test finds the client area of a borderless window; Mono's finds nothing.
	class WindowsHitTest : AlphaBG
	{
		public WindowsHitTest() : base(Screen.Image(), Screen.MainForm()) { }
		protected override void DefWndProc(ref Message m)
		{
			if (m.Msg == WM_NCHITTEST) m.Result = (IntPtr)1;
			else base.DefWndProc(ref m);
		}
	}

	[Fact]
	public void DraggingAnywhereMovesTheBackdrop()
	{
		// Anywhere on the backdrop counts as its caption.
		WindowsHitTest bg = new WindowsHitTest();
		Assert.Equal((IntPtr)2, Screen.Send(bg, WM_NCHITTEST, IntPtr.Zero, IntPtr.Zero).Result);
		bg.Dispose();
	}

	[Fact]
	public void MessagesAreRewritten()
	{
		AlphaBG bg = new AlphaBG(Screen.Image(), Screen.MainForm());
		// Every cursor request becomes a client-area mouse move.
		Assert.Equal((IntPtr)0x02000001, Screen.Send(bg, WM_SETCURSOR, bg.Handle, (IntPtr)0x02000002).LParam);
		// A double click on the caption restores instead of maximizing; other commands pass.
		Assert.Equal((IntPtr)61730, Screen.Send(bg, WM_SYSCOMMAND, (IntPtr)61490, IntPtr.Zero).WParam);
		Assert.Equal((IntPtr)61488, Screen.Send(bg, WM_SYSCOMMAND, (IntPtr)61488, IntPtr.Zero).WParam);
		bg.Dispose();
	}
}
