using System;
using System.Drawing;
using System.Windows.Forms;

// Shows an image as a backdrop behind a small main form:
//   Example.exe image.png [settings]
// where settings are AlphaBG.Settings flag names, such as "All" or "MovementFade, FadeClose".

static class Program
{
	[STAThread]
	static void Main(string[] args)
	{
		Form mainForm = new Form();
		mainForm.Text = "AlphaBG example";
		mainForm.ClientSize = new Size(300, 200);

		Label label = new Label();
		label.Text = "This label shows the backdrop behind it.";
		label.Tag = "alpha";
		label.SetBounds(20, 20, 260, 40);
		mainForm.Controls.Add(label);

		Button close = new Button();
		close.Text = "Close";
		close.SetBounds(110, 140, 80, 30);
		close.Click += delegate { mainForm.Close(); };
		mainForm.Controls.Add(close);

		AlphaBG backdrop = args.Length > 1
			? new AlphaBG(args[0], mainForm, (AlphaBG.Settings)Enum.Parse(typeof(AlphaBG.Settings), args[1]))
			: new AlphaBG(args[0], mainForm);
		Application.Run(backdrop);
	}
}
