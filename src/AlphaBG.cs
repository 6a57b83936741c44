/*
 * Shows an image with per-pixel alpha in a layered window and lays a borderless main form over it,
 * so only the main form's controls appear on top. The constructors load the image and adopt the
 * main form. Init then hooks the main form's Closing and ControlAdded events and makes this window
 * its owner. WndProc turns drags on the image into title-bar drags and moves the main form along
 * with this window. Three timers step currentOpacity through Fade: down to half while dragging,
 * back to full afterwards, and down to nothing before the message loop ends.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Timers;

public class AlphaBG : PerPixelAlphaForm
{
	/// <summary>
	/// Flags are combined bitwise, and All is the sum of the other five (1+2+4+8+16). The
	/// constructors without a settings argument leave AlphaBGSettings at 0, so every option is off.
	/// </summary>
	public enum Settings
	{
		MovementFade = 1,
		DrawControls = 2,
		FadeClose = 4,
		AlphaControls = 8,
		FadeMainForm = 16,
		All = 31,
	}

	private const int WM_SETCURSOR = 0x0020;
	private const int WM_NCMOUSEMOVE = 0x00A0;
	private const int WM_NCLBUTTONDOWN = 0x00A1;

	private System.Timers.Timer fade50;
	private System.Timers.Timer fadeOut;
	private System.Timers.Timer fadeRestore;

	private Settings AlphaBGSettings;
	private Form myForm = null;

	private double currentOpacity = 1.0;
	private Bitmap bgImage;
	/// <summary>
	/// Holds the path string or the caller's Bitmap that the background came from. RestoreAlphaFG
	/// rebuilds the background from it, so a Bitmap passed in must not be disposed.
	/// </summary>
	private object originalImage;

	public Bitmap AlphaBackground
	{
		get { return bgImage; }
		// Storing a new image also repaints the layered window at full constant alpha, whatever
		// currentOpacity holds.
		set
		{
			bgImage = value;
			SetBitmap(value, 255);
		}
	}

	public Form MainForm
	{
		get { return myForm; }
	}

	public AlphaBG(string image, object form)
	{
		InitializeComponent();

		AlphaBackground = new Bitmap(image);
		originalImage = image;
		myForm = form as Form;

		Init();
	}
	public AlphaBG(Bitmap image, object form)
	{
		InitializeComponent();

		AlphaBackground = new Bitmap(image);
		originalImage = image;
		myForm = form as Form;

		Init();
	}

	public AlphaBG(string image, object form, Settings settings)
	{
		InitializeComponent();

		AlphaBackground = new Bitmap(image);
		originalImage = image;
		myForm = form as Form;
		AlphaBGSettings = settings;

		Init();
	}
	public AlphaBG(Bitmap image, object form, Settings settings)
	{
		InitializeComponent();

		AlphaBackground = new Bitmap(image);
		originalImage = image;
		myForm = form as Form;
		AlphaBGSettings = settings;

		Init();
	}

	/// <summary>
	/// For a 32x32 cursor with hot point (4, 4), the image lands at (28, 28) on a 64x64 canvas,
	/// which puts the hot point at (32, 32), the centre. Both windows get the cursor, so it stays
	/// the same over the image and over the controls.
	/// </summary>
	public void SetCursor(Bitmap cursor, Point hotPoint)
	{
		int hotX = hotPoint.X, hotY = hotPoint.Y;
		
		// Pad the cursor with transparent pixels so the hot point is at the centre, an icon's hot spot
		Bitmap tempCursor = new Bitmap(cursor.Width * 2, cursor.Height * 2);
		Graphics g = Graphics.FromImage(tempCursor);
		g.Clear(Color.FromArgb(0, 0, 0, 0));

		g.DrawImage(cursor, cursor.Width - hotX, cursor.Height - hotY, cursor.Width, cursor.Height);

		// Set the new cursor
		this.Cursor = new Cursor(tempCursor.GetHicon());
		myForm.Cursor = new Cursor(tempCursor.GetHicon());

		g.Dispose();
		tempCursor.Dispose();
	}

	public void SetCursor(Bitmap cursor)
	{
		this.Cursor = new Cursor(cursor.GetHicon());
		myForm.Cursor = new Cursor(cursor.GetHicon());
	}

	public void SetCursor(string cursor, Point hotPoint)
	{
		int hotX = hotPoint.X, hotY = hotPoint.Y;

		Bitmap cursorImage = new Bitmap(cursor);

		// Pad the cursor with transparent pixels so the hot point is at the centre, an icon's hot spot
		Bitmap tempCursor = new Bitmap(cursorImage.Width * 2, cursorImage.Height * 2);
		Graphics g = Graphics.FromImage(tempCursor);
		g.Clear(Color.FromArgb(0, 0, 0, 0));

		g.DrawImage(cursorImage, cursorImage.Width - hotX, cursorImage.Height - hotY, cursorImage.Width, cursorImage.Height);

		// Set the new cursor
		this.Cursor = new Cursor(tempCursor.GetHicon());
		myForm.Cursor = new Cursor(tempCursor.GetHicon());

		g.Dispose();
		tempCursor.Dispose();
		cursorImage.Dispose();
	}

	public void SetCursor(string cursor)
	{
		Bitmap cursorImage = new Bitmap(cursor);
		this.Cursor = new Cursor(cursorImage.GetHicon());
		myForm.Cursor = new Cursor(cursorImage.GetHicon());
		cursorImage.Dispose();
	}
	
	public void SetCursor(Cursor cursor)
	{
		this.Cursor = cursor;
		myForm.Cursor = cursor;
	}
	
	private void Init()
	{
		// The main form's back colour equals its transparency key, so its background is
		// see-through and the layered image shows behind its controls. Owning the main form keeps
		// it above this window.
		myForm.FormBorderStyle = FormBorderStyle.None;
		myForm.BackColor = Color.FromArgb(0, 0, 1);
		myForm.TransparencyKey = Color.FromArgb(0, 0, 1);
		myForm.BackgroundImage = null;
		myForm.ShowInTaskbar = false;
		myForm.Closing += new System.ComponentModel.CancelEventHandler(MainFormClosing);
		myForm.ControlAdded += new ControlEventHandler(MainFormControlAdded);
		myForm.Owner = this;

		this.Text = myForm.Text;
		this.ClientSize = myForm.ClientSize;
		this.Icon = myForm.Icon;

		// Controls tagged "alpha" get their background slices here, before the main form is shown.
		// Controls added later are handled in MainFormControlAdded.
		if ((AlphaBGSettings & Settings.AlphaControls) == Settings.AlphaControls) Draw.SetMainFormBG(this);
		myForm.Show();

		this.Location = myForm.Location;
	}
	
	protected override void WndProc(ref Message m)
	{
		switch (m.Msg)
		{
			case WM_SETCURSOR:
				m.LParam = (IntPtr)33554433;
				break;
            
            case Win32.WM_WINDOWPOSCHANGED:
                // keeps the windows moving together
                if (myForm != null && m.LParam != IntPtr.Zero)
                {
                    Win32.WINDOWPOS position = (Win32.WINDOWPOS)m.GetLParam(typeof(Win32.WINDOWPOS));
                    myForm.Location = new Point(position.x, position.y);
                }
                break;
            case Win32.WM_SYSCOMMAND:
				if (m.WParam == (IntPtr)61490) m.WParam = (IntPtr)61730;
				break;
            // WM_NCHITTEST reports the client area as a title bar, so a press anywhere on the
            // image arrives here. The handler stops any running restore and, with DrawControls
            // set, draws the controls into the image. The first fade step then waits 200 ms.
            case WM_NCLBUTTONDOWN:
				// Fade when moving main form around
				if ((AlphaBGSettings & Settings.MovementFade) == Settings.MovementFade)
				{
					fadeRestore.Stop();
					if ((AlphaBGSettings & Settings.DrawControls) == Settings.DrawControls) Draw.SetAlphaFG(this);
					fade50.Interval = 200;
					fade50.Start();
				}
				break;

            case WM_NCMOUSEMOVE:
				// Restore opacity once the main form is no longer being moved
				if ((AlphaBGSettings & Settings.MovementFade) == Settings.MovementFade)
				{
					// The Enabled check stops repeated mouse moves from restarting a restore that
					// is already running.
					if (currentOpacity < 1.0 && fadeRestore.Enabled == false)
					{
						fade50.Stop();
						fadeRestore.Start();
					}
				}
				break;
            
            case Win32.WM_NCHITTEST:
				// Tells Windows to think of our window for a part of the client
				// area as a title bar so that double clicks and dragging work
				base.WndProc(ref m);	// Check whether Windows thinks we're in the client area
				if (m.Result == (IntPtr)1)
				{
					m.Result = (IntPtr)2;	// if we are, change it to think we're on our title bar
				}
                // Returning here skips the second base.WndProc call below, which would overwrite
                // the adjusted result.
                return;
            
        }
		base.WndProc(ref m);
	}

	/// <summary>
	/// Raises opacity by 0.05 per tick, clamped at 1.0. At full opacity it shows the main form
	/// again and reloads the original image, which removes any controls drawn in by SetAlphaFG.
	/// </summary>
	private void FadeRestoreElapsed(object sender, System.Timers.ElapsedEventArgs e)
	{
		if (currentOpacity >= 1.0)
		{
			fadeRestore.Stop();
			myForm.Opacity = 1;
			Draw.RestoreAlphaFG(this, originalImage);
		}
		else
		{
			currentOpacity = Math.Min(1.0, currentOpacity + 0.05);
			Fade(currentOpacity);
		}
	}

	/// <summary>
	/// With DrawControls set, this hides the main form, because its controls are now part of the
	/// faded image. Opacity then drops by 0.05 per 20 ms tick until it is at or below 0.5. Each
	/// step starts above 0.5, so Fade never gets a negative value.
	/// </summary>
	private void Fade50Elapsed(object sender, System.Timers.ElapsedEventArgs e)
	{
		if ((AlphaBGSettings & Settings.DrawControls) == Settings.DrawControls) myForm.Opacity = 0;
		fade50.Interval = 20;
		if (currentOpacity <= 0.5)
		{
			fade50.Stop();
		}
		else
		{
			currentOpacity -= 0.05;
			Fade(currentOpacity);
		}
	}

	/// <summary>
	/// Drops opacity by 0.2 per tick, for example 1.0, 0.8, 0.6 and so on. Once it is at or below
	/// 0.2, it ends the message loop.
	/// </summary>
	private void FadeOutElapsed(object sender, System.Timers.ElapsedEventArgs e)
	{
		if (currentOpacity <= 0.2)
		{
			fadeOut.Stop();
			Application.ExitThread();
		}
		else
		{
			currentOpacity -= 0.2;
			Fade(currentOpacity);
		}
	}

	/// <summary>
	/// opacity must lie between 0 and 1, because the checked cast throws OverflowException outside
	/// 0–255. An opacity of 0.5 gives 127, since the cast truncates 127.5.
	/// </summary>
	public void Fade(double opacity)
	{
		SetBitmap(this.AlphaBackground, checked((byte)(opacity * 255)));
		
		if ((AlphaBGSettings & Settings.DrawControls) == Settings.DrawControls) myForm.Opacity = 0;
		else if ((AlphaBGSettings & Settings.FadeMainForm) == Settings.FadeMainForm) myForm.Opacity = opacity;
	}

	private void MainFormClosing(object sender, CancelEventArgs e)
	{
		// Closing is always cancelled, and the program ends either after the fade-out or at once,
		// through Application.ExitThread: Application.Exit would close the main form again.
		e.Cancel = true;
		if ((AlphaBGSettings & Settings.FadeClose) == Settings.FadeClose)
		{
			if ((AlphaBGSettings & Settings.DrawControls) == Settings.DrawControls) Draw.SetAlphaFG(this);
			// Reset so the fade-out starts from full opacity even when a drag fade left it lower.
			currentOpacity = 1;
			fadeOut.Start();
		}
		else Application.ExitThread();
	}

	private void MainFormControlAdded(object sender, ControlEventArgs e)
	{
		if ((AlphaBGSettings & Settings.AlphaControls) == Settings.AlphaControls) Draw.SetMainFormBG(this, e.Control);
	}
	
	/// <summary>
	/// SynchronizingObject marshals the Elapsed events to this form's thread, so the handlers can
	/// touch both forms directly.
	/// </summary>
	private void InitializeComponent()
	{
		this.fadeRestore = new System.Timers.Timer();
		this.fadeOut = new System.Timers.Timer();
		this.fade50 = new System.Timers.Timer();
		((System.ComponentModel.ISupportInitialize)(this.fadeRestore)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.fadeOut)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.fade50)).BeginInit();
		// 
		// fadeRestore
		// 
		this.fadeRestore.Interval = 20;
		this.fadeRestore.SynchronizingObject = this;
		this.fadeRestore.Elapsed += new System.Timers.ElapsedEventHandler(this.FadeRestoreElapsed);
		// 
		// fadeOut
		// 
		this.fadeOut.Interval = 20;
		this.fadeOut.SynchronizingObject = this;
		this.fadeOut.Elapsed += new System.Timers.ElapsedEventHandler(this.FadeOutElapsed);
		// 
		// fade50
		// 
		this.fade50.Interval = 20;
		this.fade50.SynchronizingObject = this;
		this.fade50.Elapsed += new System.Timers.ElapsedEventHandler(this.Fade50Elapsed);
		// 
		// AlphaBG
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(292, 266);
		this.Cursor = System.Windows.Forms.Cursors.Arrow;
		this.Name = "AlphaBG";
		this.Text = "AlphaBG";
		((System.ComponentModel.ISupportInitialize)(this.fadeRestore)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.fadeOut)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.fade50)).EndInit();
	}
}
