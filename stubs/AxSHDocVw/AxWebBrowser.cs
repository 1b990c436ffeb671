// Stand-in for AxSHDocVw, Internet Explorer's WebBrowser ActiveX control wrapper, which no package
// serves and which does not run under Mono. It holds only the members HelpScreen calls: it shows a
// page's file as plain text (no HTML is rendered), keeps a history and raises the browser events.
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);

	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object uRL;
		public bool cancel;

		public DWebBrowserEvents2_BeforeNavigate2Event(object uRL)
		{
			this.uRL = uRL;
		}
	}

	public class DWebBrowserEvents2_NavigateComplete2Event
	{
	}

	/// <summary>
	/// Browser stand-in: a read-only text view of the page file.
	/// </summary>
	public class AxWebBrowser : Control, ISupportInitialize
	{
		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;

		private ContainerControl containingControl;
		private AxHost.State ocxState;
		private string locationURL = "";
		private TextBox view = new TextBox();
		private ArrayList history = new ArrayList();
		private int current = -1;
		private Timer complete = new Timer();

		public AxWebBrowser()
		{
			this.view.Multiline = true;
			this.view.ReadOnly = true;
			this.view.ScrollBars = ScrollBars.Vertical;
			this.view.Dock = DockStyle.Fill;
			this.Controls.Add(this.view);

			// Like the real browser, a navigation completes later, from the message loop.
			this.complete.Interval = 1;
			this.complete.Tick += new EventHandler(this.complete_Tick);
		}

		public ContainerControl ContainingControl
		{
			get{return containingControl;}
			set{containingControl = value;}
		}

		public AxHost.State OcxState
		{
			get{return ocxState;}
			set{ocxState = value;}
		}

		public string LocationURL
		{
			get{return locationURL;}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public void Navigate(string URL, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
		{
			DWebBrowserEvents2_BeforeNavigate2Event e = new DWebBrowserEvents2_BeforeNavigate2Event(URL);
			if (this.BeforeNavigate2 != null)
			{
				this.BeforeNavigate2(this, e);
			}
			if (e.cancel)
			{
				return;
			}

			this.load(URL);

			// Every navigation adds an entry and drops the forward entries.
			this.history.RemoveRange(this.current + 1, this.history.Count - this.current - 1);
			this.history.Add(URL);
			this.current++;
		}

		public void GoBack()
		{
			if (this.current <= 0)
			{
				throw new InvalidOperationException("No earlier page.");
			}
			this.current--;
			this.load((string)this.history[this.current]);
		}

		public void GoForward()
		{
			if (this.current >= this.history.Count - 1)
			{
				throw new InvalidOperationException("No later page.");
			}
			this.current++;
			this.load((string)this.history[this.current]);
		}

		private void load(string path)
		{
			// Like the real browser, a file URL loads its file and a missing file gives an error page.
			if (path.StartsWith("file:"))
			{
				path = new Uri(path).LocalPath;
			}
			this.view.Text = File.Exists(path) ? File.ReadAllText(path) : "The page cannot be found: " + path;
			this.locationURL = "file:///" + path.Replace('\\', '/').TrimStart('/');
			this.complete.Start();
		}

		private void complete_Tick(object sender, EventArgs e)
		{
			this.complete.Stop();
			if (this.NavigateComplete2 != null)
			{
				this.NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event());
			}
		}
	}
}
