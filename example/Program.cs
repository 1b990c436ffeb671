using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Syvetix.Controls.HelpScreen;

namespace HelpScreenExample
{
	/// <summary>
	/// A host program's window that opens the help beside itself.
	/// </summary>
	public class MainForm : Form
	{
		private HelpScreen help;

		public MainForm(string helpPath)
		{
			this.help = new HelpScreen(helpPath);

			Button btnHelp = new Button();
			btnHelp.Text = "Help";
			btnHelp.Location = new Point(20, 20);
			btnHelp.Click += new EventHandler(this.btnHelp_Click);

			Button btnContents = new Button();
			btnContents.Text = "Contents";
			btnContents.Location = new Point(110, 20);
			btnContents.Click += new EventHandler(this.btnContents_Click);

			this.Controls.AddRange(new Control[] {btnHelp, btnContents});
			this.Text = "HelpScreen example";
			this.StartPosition = FormStartPosition.Manual;
			this.Bounds = new Rectangle(100, 50, 600, 400);
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			this.help.ToggleHelp("intro", this);
		}

		private void btnContents_Click(object sender, EventArgs e)
		{
			this.help.ShowTOC();
		}

		/// <summary>
		/// The help folder is the first argument, else the help folder beside the program.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			string helpPath = args.Length > 0 ? args[0] : Path.Combine(Application.StartupPath, "help");
			Application.Run(new MainForm(helpPath));
		}
	}
}
