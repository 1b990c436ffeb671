using System;
using System.IO;
using System.Windows.Forms;
using Syvetix.Controls.HelpScreen;
using Xunit;

namespace Syvetix.Controls.HelpScreen.Tests
{
	public class HelpScreenTests : IDisposable
	{
		private string helpPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public HelpScreenTests()
		{
			Directory.CreateDirectory(this.helpPath);
		}

		public void Dispose()
		{
			Directory.Delete(this.helpPath, true);
		}

		private void write(string name, string text)
		{
			File.WriteAllText(Path.Combine(this.helpPath, name), text);
		}

		private static Control find(Form form, string name)
		{
			return form.Controls.Find(name, true)[0];
		}

		[Fact]
		public void ContentsComeFromTocXml()
		{
			this.write("toc.xml", "<toc><page id=\"intro\"><title>Introduction</title>"
				+ "<page id=\"setup\"><title>Setup</title><page id=\"disk\"><title>Disk</title></page></page>"
				+ "<page id=\"use\"><title>Use</title></page></page></toc>");
			HelpScreen help = new HelpScreen(this.helpPath);

			TreeView tree = (TreeView)find(help, "treeTOC");
			HelpTreeNode root = (HelpTreeNode)Assert.Single(tree.Nodes);
			Assert.Equal("Introduction", root.Text);
			Assert.Equal("intro", root.PageID);
			Assert.True(root.IsExpanded);
			Assert.Equal(2, root.Nodes.Count);
			Assert.Equal("setup", ((HelpTreeNode)root.Nodes[0]).PageID);
			Assert.Equal("Disk", root.Nodes[0].Nodes[0].Text);
			Assert.Equal("Use", root.Nodes[1].Text);
			help.Dispose();
		}

		[Fact]
		public void ToggleHelpDocksBesideTheFormAndRestoresIt()
		{
			this.write("intro.htm", "Introduction");
			HelpScreen help = new HelpScreen(this.helpPath);
			Form form = new Form();
			form.StartPosition = FormStartPosition.Manual;
			form.Bounds = new System.Drawing.Rectangle(300, 50, 600, 500);
			form.Show();

			help.ToggleHelp("intro", form);
			Application.DoEvents();
			Assert.True(help.Visible);
			Assert.Equal(new System.Drawing.Point(230, 50), form.Location);
			Assert.Equal(form.Right, help.Left);
			Assert.Equal(form.Top, help.Top);

			help.ToggleHelp("intro", form);
			Assert.False(help.Visible);
			Assert.Equal(new System.Drawing.Rectangle(300, 50, 600, 500), form.Bounds);
			form.Dispose();
			help.Dispose();
		}
	}
}
