/*
 * Tests the help window end to end against a throwaway help folder and a visible host form. xUnit
 * builds a new instance per test, so the constructor writes a fresh toc.xml and page files and
 * places the form, and Dispose removes them. The helpers drive the window the way a user would:
 * public calls, tree selection and toolbar clicks. After each step, pump lets the browser's
 * completion timer fire before anything is asserted.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AxSHDocVw;
using Syvetix.Controls.HelpScreen;
using Xunit;

namespace Syvetix.Controls.HelpScreen.Tests
{
	public class HelpScreenTests : IDisposable
	{
		/// <summary>
		/// A random name under the temp folder keeps instances apart; Dispose deletes it
		/// recursively.
		/// </summary>
		private string helpPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private HelpScreen help;
		private Form form = new Form();

		public HelpScreenTests()
		{
			Directory.CreateDirectory(this.helpPath);
			// The faq entry has no page file.
			this.write("toc.xml", "<toc><page id=\"intro\"><title>Introduction</title>"
				+ "<page id=\"setup\"><title>Setup</title><page id=\"disk\"><title>Disk</title></page></page>"
				+ "<page id=\"use\"><title>Use</title></page><page id=\"faq\"><title>Questions</title></page></page></toc>");
			// The glossary page has no contents entry, so it tests pages outside the tree.
			foreach (string page in new string[] {"intro", "setup", "disk", "use", "glossary"})
			{
				this.write(page + ".htm", "<html><body>" + page + "</body></html>");
			}
			// Manual placement makes the Bounds stick, and the docking tests compare against these
			// exact numbers.
			this.form.StartPosition = FormStartPosition.Manual;
			this.form.Bounds = new Rectangle(300, 50, 600, 500);
			this.form.Show();
		}

		public void Dispose()
		{
			if (this.help != null)
			{
				this.help.Dispose();
			}
			this.form.Dispose();
			Directory.Delete(this.helpPath, true);
		}

		private void write(string name, string text)
		{
			File.WriteAllText(Path.Combine(this.helpPath, name), text);
		}

		/// <summary>
		/// Twenty rounds of DoEvents with 5 ms sleeps, about 100 ms, is long enough for the
		/// browser's 1 ms timer to raise NavigateComplete2.
		/// </summary>
		private static void pump()
		{
			for (int i = 0; i < 20; i++)
			{
				Application.DoEvents();
				Thread.Sleep(5);
			}
		}

		// Docks a new help window beside the form, showing the intro page.
		private void dock()
		{
			this.help = new HelpScreen(this.helpPath);
			this.help.ToggleHelp("intro", this.form);
			pump();
		}

		private Control find(string name)
		{
			// Searches all nested children; indexing [0] throws if no control has the name.
			return this.help.Controls.Find(name, true)[0];
		}

		private TreeView tree()
		{
			return (TreeView)this.find("treeTOC");
		}

		private AxWebBrowser browser()
		{
			// Assumes the browser is the first control in the panel that holds the tree.
			return (AxWebBrowser)this.tree().Parent.Controls[0];
		}

		// Raises ButtonClick as a click does, a toggle button's state changed first.
		private void press(int index)
		{
			ToolBar bar = (ToolBar)this.find("toolBar1");
			ToolBarButton button = bar.Buttons[index];
			if (button.Style == ToolBarButtonStyle.ToggleButton)
			{
				button.Pushed = !button.Pushed;
			}
			// ToolBar has no public way to click a button, so the protected OnButtonClick is
			// invoked by reflection.
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(bar, new object[] {new ToolBarButtonClickEventArgs(button)});
			pump();
		}

		private void assertPage(string file)
		{
			Assert.True(this.browser().Visible);
			Assert.False(this.tree().Visible);
			Assert.EndsWith("/" + file, this.browser().LocationURL);
		}

		private void assertContents()
		{
			Assert.True(this.tree().Visible);
			Assert.False(this.browser().Visible);
		}

		[Fact]
		public void ContentsComeFromTocXml()
		{
			// A folder without toc.xml yields an empty tree rather than an error.
			this.help = new HelpScreen(Path.Combine(this.helpPath, "none"));
			Assert.Empty(this.tree().Nodes);
			this.help.Dispose();

			this.help = new HelpScreen(this.helpPath);
			HelpTreeNode root = (HelpTreeNode)Assert.Single(this.tree().Nodes);
			Assert.Equal("Introduction", root.Text);
			Assert.Equal("intro", root.PageID);
			Assert.True(root.IsExpanded);
			// The children are setup, use and faq; disk is nested one level deeper, under setup.
			Assert.Equal(3, root.Nodes.Count);
			Assert.Equal("setup", ((HelpTreeNode)root.Nodes[0]).PageID);
			Assert.Equal("Disk", root.Nodes[0].Nodes[0].Text);
			Assert.Equal("Questions", root.Nodes[2].Text);
		}

		[Fact]
		public void PlainWindowHidesTheToolbarAndIgnoresShowHelp()
		{
			this.help = new HelpScreen();
			this.help.Show();
			this.help.ShowHelp("intro");
			pump();
			Assert.False(this.find("toolBar1").Visible);
			Assert.True(this.browser().Visible);
		}

		[Fact]
		public void ToggleHelpDocksBesideTheFormAndRestoresIt()
		{
			this.dock();
			Assert.True(this.help.Visible);
			// The form moves 70 pixels left, from 300 to 230, so its right edge and the help's
			// left edge are both 830.
			Assert.Equal(new Point(230, 50), this.form.Location);
			Assert.Equal(this.form.Right, this.help.Left);
			Assert.Equal(this.form.Top, this.help.Top);

			this.help.ToggleHelp("intro", this.form);
			Assert.False(this.help.Visible);
			Assert.Equal(new Rectangle(300, 50, 600, 500), this.form.Bounds);
		}

		[Fact]
		public void DockingShrinksAFormAtTheLeftEdgeAndFollowsASecondForm()
		{
			this.form.Bounds = new Rectangle(100, 50, 900, 500);
			this.dock();
			// The form can move only 100 pixels before it reaches the left edge, so its width
			// drops from 900 to 830, keeping the right edge at 830 as before.
			Assert.Equal(new Rectangle(0, 50, 830, 500), this.form.Bounds);
			Assert.Equal(830, this.help.Left);

			Form second = new Form();
			second.StartPosition = FormStartPosition.Manual;
			second.Bounds = new Rectangle(200, 100, 400, 300);
			second.Show();
			this.help.ToggleHelp("intro", second);
			Assert.Equal(new Rectangle(100, 50, 900, 500), this.form.Bounds);
			Assert.True(this.help.Visible);
			// The second form spans 200 to 600, so the help sits at its right edge and top; the
			// first form gets back its bounds from before docking.
			Assert.Equal(new Point(600, 100), this.help.Location);
			second.Dispose();
		}

		[Fact]
		public void ShowHelpOpensThePage()
		{
			this.dock();
			this.help.ShowHelp("use");
			pump();
			this.assertPage("use.htm");
		}

		[Fact]
		public void MissingPagesShowTheContents()
		{
			this.dock();
			this.help.ShowHelp("nothing");
			this.assertContents();

			// Nodes[0].Nodes[2] is faq, which has no page file, so the browser keeps the intro
			// page behind the contents.
			this.tree().SelectedNode = this.tree().Nodes[0].Nodes[2];
			pump();
			this.assertContents();
			Assert.EndsWith("/intro.htm", this.browser().LocationURL);
		}

		[Fact]
		public void ShowTOCShowsTheContents()
		{
			this.dock();
			this.help.ShowTOC();
			this.assertContents();
			ToolBar bar = (ToolBar)this.find("toolBar1");
			// Buttons 1 and 2 are back and forward, as ToolbarButtons shows; they are disabled
			// while the contents are in front.
			Assert.False(bar.Buttons[1].Enabled);
			Assert.False(bar.Buttons[2].Enabled);
		}

		[Fact]
		public void ShowTOCWhileHiddenKeepsTheContentsInFront()
		{
			this.dock();
			this.help.ToggleHelp("intro", this.form);
			this.help.ShowTOC();
			this.help.ToggleHelp("intro", this.form);
			pump();
			this.assertContents();
		}

		[Fact]
		public void PickingAnEntryShowsItsPage()
		{
			this.dock();
			this.tree().SelectedNode = this.tree().Nodes[0].Nodes[0];
			pump();
			this.assertPage("setup.htm");
		}

		[Fact]
		public void CompletedNavigationSelectsTheEntry()
		{
			this.dock();
			this.help.ShowHelp("disk");
			pump();
			Assert.Equal("disk", ((HelpTreeNode)this.tree().SelectedNode).PageID);
			Assert.Equal("Disk", this.help.Text);

			// glossary has no tree entry, so the selection is cleared.
			this.help.ShowHelp("glossary");
			pump();
			Assert.Null(this.tree().SelectedNode);

			// A link in a page comes as a file URL.
			object o = null;
			// The browser turns the file URL back into a local path before loading it.
			this.browser().Navigate(new Uri(Path.Combine(this.helpPath, "use.htm")).AbsoluteUri, ref o, ref o, ref o, ref o);
			pump();
			this.assertPage("use.htm");
			Assert.Equal("Use", this.help.Text);
		}

		[Fact]
		public void ToolbarButtons()
		{
			this.dock();
			// Back with no earlier page: the page stays.
			this.press(1);
			this.assertPage("intro.htm");

			this.help.ShowHelp("use");
			pump();
			this.press(1);
			this.assertPage("intro.htm");
			this.press(2);
			this.assertPage("use.htm");
			// Forward with no later page: the page stays.
			this.press(2);
			this.assertPage("use.htm");

			// Button 0 toggles between the contents and the current page; button 3 opens glossary.
			this.press(0);
			this.assertContents();
			this.press(0);
			this.assertPage("use.htm");

			this.press(3);
			this.assertPage("glossary.htm");
		}

		[Fact]
		public void CloseBoxHidesTheWindowAndRestoresTheForm()
		{
			this.dock();
			// Closing only hides the window, so the same instance can dock again.
			this.help.Close();
			Assert.False(this.help.Visible);
			Assert.False(this.help.IsDisposed);
			Assert.Equal(new Rectangle(300, 50, 600, 500), this.form.Bounds);

			// A form moved after the close stays put when the help docks beside another.
			this.form.Location = new Point(10, 20);
			Form second = new Form();
			// The second form is never shown, so it keeps its default bounds.
			this.help.ToggleHelp("intro", second);
			Assert.True(this.help.Visible);
			Assert.Equal(new Point(10, 20), this.form.Location);
			second.Dispose();
		}
	}
}
