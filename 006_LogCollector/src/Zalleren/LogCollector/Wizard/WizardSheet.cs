/*
 * Hosts the wizard pages in a filling panel above a bottom strip of Back, Next and Cancel buttons.
 * OnLoad places the buttons and activates the first entry of Pages. Back and Next work out the
 * neighbour's type name and raise the active page's WizardBack or WizardNext with it; the handler
 * may cancel or name another page. Then SetActivePage looks the page up by type name and shows it.
 * A page is added to the panel when it is first shown, and its SetActive handler can refuse
 * activation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalleren.LogCollector.Wizard
{
	/// <summary>
	/// The wizard window: shows one page of Pages at a time, starting with the first, above the
	/// Back, Next and Cancel buttons. Pages are found by their type name, as callers set
	/// WizardPageEventArgs.NewPage = nameof(SomePage).
	/// </summary>
	public class WizardSheet : Form
	{
		/// <summary>
		/// The list order sets the Back and Next sequence; pages must be added before the form
		/// loads to be shown first.
		/// </summary>
		private readonly List<WizardPage> pages = new List<WizardPage>();
		private readonly Panel pagePanel;
		private readonly Panel buttonPanel;
		private readonly Button backButton;
		private readonly Button nextButton;
		private readonly Button cancelButton;
		private WizardPage activePage;

		public WizardSheet()
		{
			pagePanel = new Panel();
			buttonPanel = new Panel();
			backButton = new Button();
			nextButton = new Button();
			cancelButton = new Button();
			SuspendLayout();
			backButton.Text = "< Back";
			backButton.Location = new Point(8, 12);
			backButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			backButton.Click += BackButton_Click;
			nextButton.Text = "Next >";
			nextButton.Location = new Point(88, 12);
			nextButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			nextButton.Click += NextButton_Click;
			cancelButton.Text = "Cancel";
			cancelButton.Location = new Point(176, 12);
			cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			// Besides the Click handler's Close, this sets the dialog result when the sheet is
			// shown modally.
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Click += CancelButton_Click;
			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.Height = 48;
			buttonPanel.Controls.Add(backButton);
			buttonPanel.Controls.Add(nextButton);
			buttonPanel.Controls.Add(cancelButton);
			pagePanel.Dock = DockStyle.Fill;
			Controls.Add(pagePanel);
			Controls.Add(buttonPanel);
			// Enter presses Next and Esc presses Cancel.
			AcceptButton = nextButton;
			CancelButton = cancelButton;
			ResumeLayout(false);
		}

		public List<WizardPage> Pages => pages;

		protected override void OnLoad(EventArgs e)
		{
			// The buttons keep to the right edge whatever width the derived sheet sets.
			int left = buttonPanel.ClientSize.Width - 264;
			backButton.Left = left;
			nextButton.Left = left + 80;
			cancelButton.Left = left + 168;
			if (pages.Count > 0)
			{
				SetActivePage(pages[0]);
			}
			base.OnLoad(e);
		}

		internal void SetWizardButtons(WizardButtons buttons)
		{
			// Pages call this from their background workers too.
			if (InvokeRequired)
			{
				// Invoke blocks the calling thread until the UI thread has applied the change.
				Invoke(new Action<WizardButtons>(SetWizardButtons), buttons);
				return;
			}
			// Each button is enabled only if its flag is set, so None disables both; Cancel is
			// never changed here.
			backButton.Enabled = (buttons & WizardButtons.Back) != 0;
			nextButton.Enabled = (buttons & WizardButtons.Next) != 0;
		}

		internal void PressButton(WizardButtons buttons)
		{
			// If both flags are given, Next is pressed and Back is ignored.
			if ((buttons & WizardButtons.Next) != 0)
			{
				NextButton_Click(this, EventArgs.Empty);
			}
			else if ((buttons & WizardButtons.Back) != 0)
			{
				BackButton_Click(this, EventArgs.Empty);
			}
		}

		private void SetActivePage(string pageName)
		{
			// The match is on the short type name, and Find returns the first such page.
			WizardPage page = pages.Find(p => p.GetType().Name == pageName);
			if (page == null)
			{
				throw new ArgumentException("No wizard page named " + pageName, nameof(pageName));
			}
			SetActivePage(page);
		}

		private void SetActivePage(WizardPage page)
		{
			WizardPage oldPage = activePage;
			if (!pagePanel.Controls.Contains(page))
			{
				page.Dock = DockStyle.Fill;
				pagePanel.Controls.Add(page);
			}
			page.Visible = true;
			activePage = page;
			// The page's SetActive handler may cancel. In that case the page is hidden again and
			// the previous page, or none on the first load, stays active.
			CancelEventArgs e = new CancelEventArgs();
			page.OnSetActive(e);
			if (e.Cancel)
			{
				page.Visible = false;
				activePage = oldPage;
			}
			// Every page except the one now active is hidden.
			foreach (WizardPage other in pages)
			{
				if (other != activePage)
				{
					other.Visible = false;
				}
			}
		}

		private WizardPageEventArgs PreChangePage(int delta)
		{
			int index = pages.IndexOf(activePage) + delta;
			// At either end the target is the current page. For example, with 3 pages and index 2
			// active, Next gives 3, which is clamped back to 2, so the same page is re-activated
			// and its SetActive is raised again.
			if (index < 0 || index >= pages.Count)
			{
				index = pages.IndexOf(activePage);
			}
			return new WizardPageEventArgs { NewPage = pages[index].GetType().Name };
		}

		private void BackButton_Click(object sender, EventArgs e)
		{
			WizardPageEventArgs args = PreChangePage(-1);
			// The handler runs before the move and may set Cancel or replace NewPage.
			activePage.OnWizardBack(args);
			if (!args.Cancel)
			{
				// A NewPage naming no page in Pages makes SetActivePage throw ArgumentException.
				SetActivePage(args.NewPage);
			}
		}

		private void NextButton_Click(object sender, EventArgs e)
		{
			WizardPageEventArgs args = PreChangePage(+1);
			activePage.OnWizardNext(args);
			if (!args.Cancel)
			{
				SetActivePage(args.NewPage);
			}
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
