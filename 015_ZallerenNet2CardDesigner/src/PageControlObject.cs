/*
 * Hosts one tab per open card in a tab control and reports tab activity to the application through
 * a subscribed main-event callback. The application drives it through MainCommand, which creates a
 * tab for a card handler, selects or renames tabs, changes zoom, closes the current tab or closes
 * every tab at exit. Every close first passes CanCloseSelectedTab, which asks the user about
 * unsaved changes. After a close, selection is reported through timerPage: on its next tick the
 * remembered tab is reselected if still present, TAB_SELECTION_CHANGED is raised and the timer
 * stops. A handler must be subscribed before tabs are created, clicked or closed, because
 * _mainEvent is invoked without a null check.
 */
using Zalleren.ApplicationShared;
using Zalleren.Net2.CardDesigner.Properties;
using log4net;
using DevComponents.DotNetBar;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CardDesigner
{
	public class PageControlObject : UserControl, IControlPanel
	{
		/// <summary>
		/// Key under which each tab's content panel is named and under which HandleScaleChange and
		/// CanCloseSelectedTab look up the tab's PagePanel.
		/// </summary>
		private const string PAGE_PANEL_ID = "PagePanel";

		private CardMenuBar _cardMenuBar;
		/// <summary>
		/// Last tab created or clicked; the timer tick reselects it after a close if it is still in
		/// the tab collection.
		/// </summary>
		private TabItem _selectedTab;
		private System.ComponentModel.IContainer components;
		private DevComponents.DotNetBar.TabItem tabItem1;
		private DevComponents.DotNetBar.TabControlPanel tabControlPanel1;
		private DevComponents.DotNetBar.TabControl PageController;
		private DevComponents.DotNetBar.PanelEx panelBackground;
		private System.Windows.Forms.Timer timerPage;
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private event MainEventHandler _mainEvent;

		public PageControlObject()
		{
			InitializeComponent();
			_selectedTab = null;
			PagePanel.ApplyPanelStyle(panelBackground);
		}

		void IControlPanel.SubscribeToMainEvent(MainEventHandler handler)
		{
			_mainEvent += handler;
		}

		public void AssignCardMenuBar(CardMenuBar cardMenuBar)
		{
			_cardMenuBar = cardMenuBar;
		}

		public void HandleCloseApplication(MainEventArgs args)
		{
			// The tabs are copied first because each successful close removes a tab from the
			// collection being walked.
			TabItem[] t = new TabItem[PageController.Tabs.Count];
			PageController.Tabs.CopyTo(t, 0);

			for (int i = 0; i < t.Length; i++)
			{
				TabItem tab = t[i];
				PageController.SelectedTab = tab;

				// The first refused close stops the loop and sets args.Data to true for the
				// caller; tabs closed before it stay closed.
				if (CloseActiveTab() == false)
				{
					args.Data = true;
					return;
				}
			}
		}

		void IControlPanel.MainCommand(object sender, MainEventArgs args)
		{
			try
			{
                MainEventType e = args.MainEvent;
				switch (e)
				{
					case MainEventType.CLOSE_APPLICATION:
						HandleCloseApplication(args);
						break;

					case MainEventType.CREATE_NEW_CARD:
						CreateNewTab(args.Data);
						break;

					case MainEventType.FIRST_EVT_NAME_ASSIGNED_FOR_TABS:
                    if (!(args.Data == null))
						{
							// Get the name from the cardName string, don't hard code it
							PageController.SelectedTab = PageController.Tabs[args.Data.ToString()];
						}
						break;

					case MainEventType.FIRST_EVT_NAME_CHANGED:
                    // An empty name or having no selected tab leaves the text unchanged; a null
                    // Data throws and is logged by the catch below.
                    if (args.Data.ToString() != string.Empty && PageController.SelectedTabIndex != -1)
						{
							PageController.SelectedTab.Text = args.Data.ToString();
						}
						break;

					case MainEventType.CLOSE_CURRENT_CARD:
						CloseActiveTab();
						break;

					case MainEventType.ZOOM_CHANGED:
						// Data must be a boxed float, otherwise the cast throws and the error is
						// only logged.
						HandleScaleChange((float)args.Data);
						break;
				}
			}
			catch (Exception e)
			{
				// Any failure in a handler is logged with the arguments and swallowed, so the
				// sender sees no exception.
				_logger.Error(args.ToString(), e);
			}
		}

		private void HandleScaleChange(float scale)
		{
			if (PageController.SelectedTab != null)
			{
                ((PageController.SelectedTab.AttachedControl.Controls[PAGE_PANEL_ID])
                    as PagePanel).SetZoomScale(scale);
		    }
        }

		private bool CanCloseSelectedTab()
		{
			// With no tab selected this returns false, so a close request is refused.
			if (PageController.SelectedTabIndex != -1)
			{
                PagePanel pagePanel = (PageController.SelectedTab.AttachedControl.Controls[PAGE_PANEL_ID]
                    as PagePanel);
				if (pagePanel.GetCardPanel().GetCardHandler().HasOutstandingChanges())
				{
					DialogResult dialogResult = 
						MessageBox.Show(Language.GetText("UnsavedChangesExist"), Language.GetText("ConfirmExit"),
										MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

					switch (dialogResult)
					{
						case DialogResult.Yes:
                            // Try to save; a failed save (logged by the document) keeps the tab open
                            try
                            {
                                pagePanel.GetCardPanel().GetCardHandler().SaveDocument();
                            }
                            catch (Exception)
                            {
                                // A failed save leaves the tab open; the timer still fires so the
                                // current selection is reported again.
                                timerPage.Enabled = true;
                                return false;
                            }
							return true;

						case DialogResult.No:
							// Cancel - continue
							return true;

						case DialogResult.Cancel:
                            // Stop closing and  remain in dialog			
                            timerPage.Enabled = true;
							return false;
					}
                }
                else
                {
					return true;
				}
			}
			return false;
		}

		private bool CloseActiveTab()
		{
            // TAB_CLOSED is raised while the tab is still selected so its text can be sent, then
            // the tab is removed and the timer reports the new selection.
            if (CanCloseSelectedTab())
            {
                // Handle close
                _mainEvent(this, new MainEventArgs(MainEventType.TAB_CLOSED, PageController.SelectedTab.Text));

                // Delete tab
                PageController.Tabs.Remove(PageController.SelectedTab);
                timerPage.Enabled = true;
                return true;
            }
            else
            {
                return false;
            }
		}

		private void CreateNewTab(Object data)
		{
			// A Data value that is not a CardHandler gives null here, and the next use throws
			// inside MainCommand's catch.
			CardHandler cardHandler = data as CardHandler;
			DevComponents.DotNetBar.TabControl tabControl = PageController;

			// Create a new tab
			TabItem tab = new TabItem(components);
            tab.Text = cardHandler.GetDocument().Name;
			tab.Click += tab_Click;
			tabControl.Tabs.Add(tab);

			TabControlPanel tabControlPanel = new TabControlPanel();
			tabControlPanel.Name = PAGE_PANEL_ID;
			tabControlPanel.Location = new Point(0, 88);
			tabControlPanel.Dock = DockStyle.Fill;
			tabControlPanel.TabItem = tab;

			// Set the control panel visual style (Draw the rectangle bit)
			PagePanel.ApplyPanelStyle(tabControlPanel);
			tabControl.Controls.Add(tabControlPanel);
			// Tab and panel are linked both ways, which lets later code reach the PagePanel via
			// SelectedTab.AttachedControl.
			tab.AttachedControl = tabControlPanel;

			PagePanel page = new PagePanel(cardHandler, _cardMenuBar);
			page.Dock = DockStyle.Fill;

			tabControlPanel.Controls.Add(page);

			tabControl.SelectedTab = tab;

			_selectedTab = tab;

            // A new tab's selection is reported at once rather than through the timer.
            _mainEvent(this,
               new MainEventArgs(MainEventType.TAB_SELECTION_CHANGED, tab.Text));
		}

		private void tab_Click(object sender, System.EventArgs e)
		{
			_mainEvent(this,
				new MainEventArgs(MainEventType.TAB_SELECTION_CHANGED, ((TabItem)sender).Text));

			_selectedTab = (TabItem)sender;
		}

		/// <summary>
		/// Handles the tab's own close button; with AutoCloseTabs set the tab control removes the
		/// tab itself, so this only reports it or cancels through e.Cancel.
		/// </summary>
		private void PageController_TabItemClose(object sender, TabStripActionEventArgs e)
		{
			if (CanCloseSelectedTab())
			{
				// Handle close
				_mainEvent(this,
					new MainEventArgs(MainEventType.TAB_CLOSED, PageController.SelectedTab.Text));

				timerPage.Enabled = true;
			}
			else
			{
				// cancelled
				e.Cancel = true;
			}
		}

		/// <summary>
		/// One-shot tick after a close: with no tabs left it reports a null selection; if the
		/// remembered tab is gone, whichever tab the control selected is reported.
		/// </summary>
		private void timerPage_Tick(object sender, EventArgs e)
		{
            if (PageController.Tabs.Count > 0)
            {
                if (_selectedTab != null)
                {
                    if (PageController.Tabs.Contains(_selectedTab))
                    {
                        PageController.SelectedTab = _selectedTab;
                    }
                }

                _mainEvent(this,
                    new MainEventArgs(MainEventType.TAB_SELECTION_CHANGED, PageController.SelectedTab.Text));
            }
            else
            {
                _mainEvent(this,
                    new MainEventArgs(MainEventType.TAB_SELECTION_CHANGED, null));
            }

			timerPage.Enabled = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.PageController = new DevComponents.DotNetBar.TabControl();
            this.panelBackground = new DevComponents.DotNetBar.PanelEx();
            this.tabItem1 = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabControlPanel1 = new DevComponents.DotNetBar.TabControlPanel();
            this.timerPage = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.PageController)).BeginInit();
            this.PageController.SuspendLayout();
            this.SuspendLayout();
            // 
            // PageController
            // 
            this.PageController.AutoCloseTabs = true;
            this.PageController.BackColor = System.Drawing.SystemColors.ControlDark;
            this.PageController.CanReorderTabs = true;
            this.PageController.CloseButtonPosition = DevComponents.DotNetBar.eTabCloseButtonPosition.Right;
            this.PageController.CloseButtonOnTabsAlwaysDisplayed = false;
            this.PageController.CloseButtonOnTabsVisible = true;
            this.PageController.Controls.Add(this.panelBackground);
            this.PageController.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PageController.Location = new System.Drawing.Point(0, 0);
            this.PageController.Name = "PageController";
            this.PageController.SelectedTabFont = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold);
            this.PageController.SelectedTabIndex = -1;
            this.PageController.Size = new System.Drawing.Size(387, 389);
            this.PageController.Style = DevComponents.DotNetBar.eTabStripStyle.Metro;
            this.PageController.TabIndex = 0;
            this.PageController.TabCloseButtonNormal = Resources.cmdExit_Image;
            this.PageController.TabLayoutType = DevComponents.DotNetBar.eTabLayoutType.SingleLineFit;
            this.PageController.Text = "tabControl1";
            this.PageController.TabItemClose += new DevComponents.DotNetBar.TabStrip.UserActionEventHandler(this.PageController_TabItemClose);
            // 
            // panelBackground
            // 
            this.panelBackground.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBackground.Location = new System.Drawing.Point(0, 4);
            this.panelBackground.Margin = new System.Windows.Forms.Padding(2);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(387, 390);
            this.panelBackground.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBackground.Style.BackColor1.Color = System.Drawing.Color.LightSteelBlue;
            this.panelBackground.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(188)))));
            this.panelBackground.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelBackground.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.panelBackground.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelBackground.Style.GradientAngle = 90;
            this.panelBackground.TabIndex = 1;
            // 
            // tabItem1
            // 
            this.tabItem1.AttachedControl = this.tabControlPanel1;
            this.tabItem1.Name = "tabItem1";
            this.tabItem1.Text = "tabItem1";
            // 
            // tabControlPanel1
            // 
            this.tabControlPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlPanel1.Location = new System.Drawing.Point(0, 88);
            this.tabControlPanel1.Name = "tabControlPanel1";
            this.tabControlPanel1.Padding = new System.Windows.Forms.Padding(1);
            this.tabControlPanel1.Size = new System.Drawing.Size(387, 388);
            this.tabControlPanel1.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(131)))), ((int)(((byte)(209)))));
            this.tabControlPanel1.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabControlPanel1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabControlPanel1.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(227)))), ((int)(((byte)(228)))));
            this.tabControlPanel1.Style.BorderSide = DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right | DevComponents.DotNetBar.eBorderSide.Top | DevComponents.DotNetBar.eBorderSide.Bottom;
            this.tabControlPanel1.Style.GradientAngle = 90;
            this.tabControlPanel1.TabIndex = 1;
            this.tabControlPanel1.TabItem = this.tabItem1;
            // 
            // timerPage
            // 
            this.timerPage.Tick += new System.EventHandler(this.timerPage_Tick);
            // 
            // PageControlObject
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(5F, 6F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PageController);
            this.Name = "PageControlObject";
            this.Size = new System.Drawing.Size(387, 389);
            ((System.ComponentModel.ISupportInitialize)(this.PageController)).EndInit();
            this.PageController.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
