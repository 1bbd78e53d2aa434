/*
 * Draws the title strip docked at the top of an internal page, with a bold title and an indented
 * subtitle beneath it. Title and Subtitle expose the labels' text, and TitleTag and SubtitleTag
 * expose their Tag values. Both labels are anchored left and right, so they widen with the banner.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalleren.LogCollector.Wizard
{
	/// <summary>
	/// The title strip at the top of an internal page. The tags are language ids, read by
	/// Language.LoadStringsFromTag from the two labels.
	/// </summary>
	public class WizardBanner : UserControl
	{
		private readonly Label titleLabel;
		private readonly Label subtitleLabel;

		public WizardBanner()
		{
			titleLabel = new Label();
			subtitleLabel = new Label();
			SuspendLayout();
			// Font at this point is the control's inherited font, and the title gets a bold copy
			// of it.
			titleLabel.Font = new Font(Font, FontStyle.Bold);
			titleLabel.Location = new Point(16, 8);
			titleLabel.Size = new Size(500, 18);
			titleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// The title starts at y 8 and is 18 high, ending at 26, so the subtitle starts just
			// below it at 28 and is indented 16 pixels further in.
			subtitleLabel.Location = new Point(32, 28);
			subtitleLabel.Size = new Size(484, 30);
			subtitleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			BackColor = SystemColors.Window;
			Dock = DockStyle.Top;
			Controls.Add(titleLabel);
			Controls.Add(subtitleLabel);
			Name = "Banner";
			// This is only the starting size; a page may set its own, as SaveFilesPage sets 692 by
			// 56.
			Size = new Size(516, 64);
			ResumeLayout(false);
		}

		public string Title
		{
			get { return titleLabel.Text; }
			set { titleLabel.Text = value; }
		}

		public string Subtitle
		{
			get { return subtitleLabel.Text; }
			set { subtitleLabel.Text = value; }
		}

		public string TitleTag
		{
			// The cast expects Tag to hold a string or null; any other object would throw
			// InvalidCastException.
			get { return (string)titleLabel.Tag; }
			set { titleLabel.Tag = value; }
		}

		public string SubtitleTag
		{
			get { return (string)subtitleLabel.Tag; }
			set { subtitleLabel.Tag = value; }
		}
	}
}
