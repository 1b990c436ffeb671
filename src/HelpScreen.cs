using System;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using AxSHDocVw;


namespace Syvetix.Controls.HelpScreen
{
	/// <summary>
	/// Help window that docks beside a form and shows HTML help pages with a table of contents.
	/// </summary>
	public class HelpScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ImageList ilHelp;
		private System.Windows.Forms.ToolBarButton btnTOC;

		private System.Windows.Forms.Panel plContent;
		private System.Windows.Forms.TreeView treeTOC;
		private AxSHDocVw.AxWebBrowser ieHelp;
		private System.Windows.Forms.ToolBarButton btnBack;
		private System.Windows.Forms.ToolBarButton btnForward;
		private System.ComponentModel.IContainer components;

		private System.Drawing.Point prevLocation = Point.Empty;
		private System.Drawing.Size prevSize = Size.Empty;
		private System.Windows.Forms.FormWindowState prevWindowState = FormWindowState.Normal;
		private System.Windows.Forms.ToolBarButton btnGlossary;

		private bool startwithtoc = false;
		private bool isOldSchool;
		public bool isShowing;
		private string helpPath;
		private Form dockForm;





		/// <summary>
		/// Create a new help screen that uses the HTML help
		/// </summary>
		public HelpScreen(string helpPath)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// HTML help code
			//
			this.helpPath = helpPath;
			this.isShowing = false;

			this.isOldSchool = false;
			loadTOC();


		}



		/// <summary>
		/// Create a new help screen that uses plain text help documents
		/// </summary>
		public HelpScreen()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Plain text help code
			//
			this.toolBar1.Visible = false;

			this.isOldSchool = true;
			loadTOC();
		}


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HelpScreen));
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnTOC = new System.Windows.Forms.ToolBarButton();
			this.btnBack = new System.Windows.Forms.ToolBarButton();
			this.btnForward = new System.Windows.Forms.ToolBarButton();
			this.btnGlossary = new System.Windows.Forms.ToolBarButton();
			this.ilHelp = new System.Windows.Forms.ImageList(this.components);
			this.plContent = new System.Windows.Forms.Panel();
			this.ieHelp = new AxSHDocVw.AxWebBrowser();
			this.treeTOC = new System.Windows.Forms.TreeView();
			this.plContent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ieHelp)).BeginInit();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.btnTOC,
																						this.btnBack,
																						this.btnForward,
																						this.btnGlossary});
			this.toolBar1.ButtonSize = new System.Drawing.Size(39, 22);
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.ilHelp;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(328, 28);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// btnTOC
			// 
			this.btnTOC.ImageIndex = 0;
			this.btnTOC.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			// 
			// btnBack
			// 
			this.btnBack.ImageIndex = 1;
			// 
			// btnForward
			// 
			this.btnForward.ImageIndex = 2;
			// 
			// btnGlossary
			// 
			this.btnGlossary.ImageIndex = 3;
			// 
			// ilHelp
			// 
			this.ilHelp.ImageSize = new System.Drawing.Size(16, 16);
			this.ilHelp.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilHelp.ImageStream")));
			this.ilHelp.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// plContent
			// 
			this.plContent.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.ieHelp,
																					this.treeTOC});
			this.plContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.plContent.Location = new System.Drawing.Point(0, 28);
			this.plContent.Name = "plContent";
			this.plContent.Size = new System.Drawing.Size(328, 265);
			this.plContent.TabIndex = 1;
			// 
			// ieHelp
			// 
			this.ieHelp.ContainingControl = this;
			this.ieHelp.Enabled = true;
			this.ieHelp.Location = new System.Drawing.Point(184, 16);
			this.ieHelp.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("ieHelp.OcxState")));
			this.ieHelp.Size = new System.Drawing.Size(136, 240);
			this.ieHelp.TabIndex = 2;
			// 
			// treeTOC
			// 
			this.treeTOC.ImageIndex = 4;
			this.treeTOC.ImageList = this.ilHelp;
			this.treeTOC.Location = new System.Drawing.Point(8, 16);
			this.treeTOC.Name = "treeTOC";
			this.treeTOC.SelectedImageIndex = 4;
			this.treeTOC.Size = new System.Drawing.Size(144, 240);
			this.treeTOC.TabIndex = 1;
			this.treeTOC.Click += new System.EventHandler(this.treeTOC_Click);
			this.treeTOC.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeTOC_AfterSelect);
			// 
			// HelpScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 293);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.plContent,
																		  this.toolBar1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "HelpScreen";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Help";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.HelpScreen_Closing);
			this.Load += new System.EventHandler(this.HelpScreen_Load);
			this.plContent.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ieHelp)).EndInit();
			this.ResumeLayout(false);

		}


		/// <summary>
		/// This function shows the UI -OR- hides the UI.
		/// </summary>
		public void ToggleHelp(string page, Form dockForm)
		{
			//Show the window in a different place
			if((this.dockForm != null) && (this.dockForm != dockForm))
			{


				//Hide it at its previous location
				closeAndReset(this.dockForm);

				//Store the new dock form
				this.dockForm=dockForm;

				//Save the helpscreen's showing state
				isShowing=true;

				//Position and display the helpscreen
				this.positionWindow(dockForm);
				this.ShowHelp(page);
				this.Show();
				Application.DoEvents();
			}
				//Hide the window
			else if(isShowing)
			{
				//Hide it at its previous location
				closeAndReset(this.dockForm);

				//Save the helpscreen's hidden state
				isShowing=false;

				//Clear the reference to the dockingform
				this.dockForm=null;
			}
				//Show the window
			else
			{
				//Save the helpscreen's showing state
				isShowing=true;

				//Store the new dock form
				this.dockForm=dockForm;

				//Position and display the helpscreen
				this.positionWindow(dockForm);
				this.ShowHelp(page);
				this.Show();
			}
		}
		
		
		
		
		
		
		private void positionWindow(Form dockForm) 
		{	
			//Get the working area of the screen
			//(The screen size less the task bar and other docked windows)
			Rectangle workingArea = Screen.GetWorkingArea(dockForm);


			//Size of the help window
			Size helpSize = new Size(450, dockForm.Height);

			//Store the form's state
			this.prevLocation = dockForm.Location;
			// Only one saved state is kept; each call overwrites it, and closeAndReset restores
			// from it.
			this.prevSize = dockForm.Size;
			this.prevWindowState = dockForm.WindowState;

			//Update the form size and location
			dockForm.SuspendLayout();
			if(dockForm.WindowState != FormWindowState.Maximized)
			{
				//Calculate how far to the left your side docked windows can float
				int sideDelta = (workingArea.Right - (dockForm.Location.X + dockForm.Width + helpSize.Width));
				
				//If the window has to move over, do this
				if (sideDelta<0)
				{
					//Calculate the amount the window must be moved
					int shift = Math.Abs(sideDelta);

					//If the window's location is not greater than the shift, it cannot just be moved
					if(shift > dockForm.Location.X - workingArea.X)
					{
						//But if the location of the window is less than the needed shift, move the location first.
						//Then shrink the form
						int delta = shift - (dockForm.Location.X - workingArea.X);
						// If the form is too close to the left edge to move far enough, it goes to
						// the working area's left edge and shrinks by the rest. Example: working width
						// 1280, form at x 100 and 900 wide: sideDelta is 1280 - (100 + 900 + 450) = -170,
						// delta is 70, so the form ends 830 wide and the help window fills 830 to 1280.
						dockForm.Location = new Point(workingArea.X,dockForm.Location.Y);
						dockForm.Size = new Size(dockForm.Width - delta, dockForm.Height );
					}
					else
					{
						// Enough room on the left: move by the shortfall. Example: x 300, width
						// 600 gives sideDelta -70, so x becomes 230.
						dockForm.Location = new Point(dockForm.Location.X - shift, dockForm.Location.Y);
					}
				}
			}
			else
			{
				// A maximized form is given the working area left of the help window and taken out
				// of the maximized state; its height is kept.
				dockForm.Location = new Point(workingArea.X, workingArea.Y);
				dockForm.Size = new Size(workingArea.Width - helpSize.Width, dockForm.Height);
				dockForm.WindowState = FormWindowState.Normal;
			}
			dockForm.ResumeLayout();

			this.SuspendLayout();
			this.Location = new Point(dockForm.Location.X + dockForm.Width, dockForm.Location.Y);
			this.Size = helpSize;
			this.ResumeLayout();

		}

		private void closeAndReset(Form dockForm)
		{
			if(dockForm!=null)
			{
				dockForm.SuspendLayout();
				
				dockForm.RemoveOwnedForm(this);

				dockForm.Location = prevLocation;
				// State is restored before size, and a maximized form keeps its maximized size,
				// since prevSize was taken while it was maximized.
				dockForm.WindowState = prevWindowState;
				if(dockForm.WindowState != FormWindowState.Maximized)
				{
					dockForm.Size = prevSize;
				}
			}

			this.Hide();
		}

		private void HelpScreen_Load(object sender, System.EventArgs e)
		{
			if(!this.isOldSchool)
			{
				// Browser events are hooked only in HTML mode.
				ieHelp.BeforeNavigate2+=new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(ieHelp_BeforeNavigate2);
				ieHelp.NavigateComplete2+=new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(ieHelp_NavigateComplete2);
			}
		}

		private void ieHelp_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
		{
			// determine which node to show for this doc
			string docName = this.ieHelp.LocationURL.Substring(ieHelp.LocationURL.LastIndexOf("/") + 1).ToLower();
			docName = Path.GetFileNameWithoutExtension(docName);

			HelpTreeNode node = this.FindNodeWithID(docName);
			if (node != null) 
			{
				// The node is selected without AfterSelect, which would navigate to its page again.
				this.treeTOC.AfterSelect -= new System.Windows.Forms.TreeViewEventHandler(this.treeTOC_AfterSelect);
				this.treeTOC.SelectedNode = node;
				this.treeTOC.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeTOC_AfterSelect);
				this.Text = node.Text;
			}
			else
			{
				this.treeTOC.SelectedNode = null;
			}

		}

		private void ieHelp_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			// Only addresses that name an existing file get through; anything else, such as a web
			// link, is cancelled and the contents are shown instead. A link in a page comes as a file
			// URL, which is checked as its path.
			string newAddr = e.uRL.ToString();
			if (newAddr.StartsWith("file:"))
			{
				newAddr = new Uri(newAddr).LocalPath;
			}
			if (!File.Exists(newAddr)) 
			{
				e.cancel = true;
				displayTOC();
			}
		}

		private void treeTOC_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			HelpTreeNode node = e.Node as HelpTreeNode;
			displayHelpPage(helpPath + @"\" + node.PageID + ".htm");
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{

			// Buttons are known only by position, so this must match the AddRange order: contents,
			// back, forward, glossary.
			switch (this.toolBar1.Buttons.IndexOf(e.Button)) 
			{
				case 0:
					if (e.Button.Pushed)
					{
						displayTOC();
					}
					else
					{
						displayHelp();
					}
					break;
				case 1:
					displayHelp();
					// Errors from GoBack, such as when there is no earlier page, are ignored.
					try 
					{
						ieHelp.GoBack();
					}
					catch {}
					break;
				case 2:
					displayHelp();
					try 
					{
						ieHelp.GoForward();
					}
					catch {}
					break;
				case 3:
					displayHelpPage(helpPath + @"\glossary.htm");
					break;
			}
		}

		private HelpTreeNode FindNodeWithID(string id)
		{
			// Depth-first search from the first top-level node only, which is the only one loadTOC
			// adds.
			Stack hierarchy = new Stack();

			if (this.treeTOC.Nodes.Count == 0)
			{
				return null;
			}
			hierarchy.Push(this.treeTOC.Nodes[0]);

			while(hierarchy.Count > 0) 
			{
				HelpTreeNode node = hierarchy.Pop() as HelpTreeNode;
				if (node.PageID.ToLower() == id) 
				{
					return node;
				}
				foreach (HelpTreeNode childNode in node.Nodes) 
				{
					hierarchy.Push(childNode);
				}
			}

			return null;
		}

		private void loadTOC()
		{
			XmlDocument doc = new XmlDocument();
			// No external DTDs or entities are fetched while loading the contents file.
			doc.XmlResolver = null;
			
			// Without toc.xml the tree stays empty and FindNodeWithID returns null.
			if (!File.Exists(helpPath+@"\toc.xml")) 
			{
				return;
			}
			doc.Load(helpPath+@"\toc.xml");

			// The placeholder root is never shown; only its first child page becomes the tree
			// root.
			HelpTreeNode rootnode = new HelpTreeNode("no", null);
			fillTOCTree(doc.DocumentElement, rootnode);

			this.treeTOC.Nodes.Add(rootnode.Nodes[0]);
			this.treeTOC.Nodes[0].Expand();

		}


		private void fillTOCTree(XmlNode xn, HelpTreeNode tn)
		{
			XmlNodeList kids;
			kids = xn.SelectNodes("page");
			foreach (XmlNode n in kids)
			{
				// Every page element needs a title child and an id attribute; nested page elements
				// become child nodes.
				string title = n.SelectSingleNode("title").InnerText;
				string id = n.Attributes["id"].Value;

				HelpTreeNode child = new HelpTreeNode(title, id);
				tn.Nodes.Add(child);

				fillTOCTree(n, child);
			}
		}

		public void ShowHelp(string filename)
		{
			if (this.isOldSchool)
			{
				return;
			}
			else
			{
				// A missing page falls back to the contents.
				if (!File.Exists(helpPath + @"\" + filename + ".htm"))
				{
					displayTOC();
				}
				else
				{
					displayHelpPage(helpPath + @"\" + filename + ".htm");
				}
			}
		}

		public void ShowTOC()
		{
			displayTOC();
		}
		private void displayTOC()
		{
			// Asking for the contents while hidden makes the next displayHelp call do nothing
			// once, so the contents stay in front.
			if (!this.Visible)
			{
				startwithtoc = true;
			}
			this.ieHelp.Visible = false;
			this.treeTOC.Visible = true;
			this.ieHelp.Dock = DockStyle.None;
			this.treeTOC.Dock = DockStyle.Fill;
			btnBack.Enabled = false;
			btnForward.Enabled = false;
		}

		private void displayHelpPage(string page)
		{
			if (page == null)
				return;

			displayHelp();

			// A helpPath ending in a separator doubles it here, e.g. "C:\help\" + "\" +
			// "intro.htm"; this collapses it, keeping a network share's leading pair.
			string[] searches = new string[] {"/", @"\"};
			foreach (string s in searches) 
			{
				int idx = page.IndexOf(s + s, 1);
				while (idx != -1) 
				{
					page = page.Substring(0, 1) + page.Substring(1).Replace(s + s, s);
					idx = page.IndexOf(s + s, 1);
				}
			}


			object o = null;
			try 
			{
				ieHelp.Navigate(
					page, 
					ref o, 
					ref o, 
					ref o, 
					ref o);
			}
			catch {}
		}

		private void displayHelp()
		{
			if (this.startwithtoc) 
			{
				this.startwithtoc = false;
				return;
			}

			this.treeTOC.Visible = false;
			this.treeTOC.Dock = DockStyle.None;
			this.ieHelp.Visible = true;
			this.ieHelp.Dock = DockStyle.Fill;

			// Leaving the contents releases the contents toggle and enables back and forward
			// again.
			btnTOC.Pushed = false;
			btnBack.Enabled = true;
			btnForward.Enabled = true;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// If the form is closed via the close button, this function will hide the window rather
		/// than close the window and require a new UI.
		/// </summary>
		private void HelpScreen_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//Cancel the close event
			e.Cancel=true;

			//Hide it
			this.closeAndReset(this.dockForm);

			//Save the window's state
			this.isShowing=false;

			//Clear the reference to the dockingform
			this.dockForm=null;
		}
		private void treeTOC_Click(object sender, System.EventArgs e)
		{
		}
	}

	/// <summary>
	/// Tree node that carries the id of a help page.
	/// </summary>
	public class HelpTreeNode : TreeNode
	{
		private string pageID;
		public HelpTreeNode(string text, int imageIndex, int selectedImageIndex, string pageID) 
			: base(text, imageIndex, selectedImageIndex)
		{
			this.PageID = pageID;
		}

		public HelpTreeNode(string text, string pageID) : base(text)
		{
			this.PageID = pageID;
		}

		public string PageID
		{
			get{return pageID;}
			set{pageID = value;}
		}
	}
}
