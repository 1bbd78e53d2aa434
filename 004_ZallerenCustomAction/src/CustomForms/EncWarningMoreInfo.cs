using System;
using System.Resources;
using System.Windows.Forms;

namespace Zalleren.CustomAction.CustomForms;

/// <summary>
/// The further explanation the encryption warning opens from its "more info" link (text 307). Its
/// body is text 306, the one number of the warning's run (301 to 307) the warning itself does not
/// show; the button is text 109, the close text of the other forms.
/// </summary>
public class EncWarningMoreInfo : Form
{
	private readonly ResourceSet translationSet;
	private Label lbText;
	private Button btnClose;

	public EncWarningMoreInfo(ResourceSet resourceSet)
	{
		InitializeComponent();
		translationSet = resourceSet;
	}

	private void EncWarningMoreInfo_Load(object sender, EventArgs e)
	{
		if (translationSet != null)
		{
			Text = translationSet.GetString("307");
			lbText.Text = translationSet.GetString("306");
			btnClose.Text = translationSet.GetString("109");
		}
	}

	private void InitializeComponent()
	{
		lbText = new Label();
		btnClose = new Button();
		SuspendLayout();
		lbText.Location = new System.Drawing.Point(12, 12);
		lbText.Size = new System.Drawing.Size(400, 160);
		lbText.Name = "lbText";
		btnClose.DialogResult = DialogResult.OK;
		btnClose.Location = new System.Drawing.Point(337, 180);
		btnClose.Size = new System.Drawing.Size(75, 23);
		btnClose.Name = "btnClose";
		AcceptButton = btnClose;
		ClientSize = new System.Drawing.Size(424, 215);
		Controls.Add(lbText);
		Controls.Add(btnClose);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		StartPosition = FormStartPosition.CenterParent;
		Name = "EncWarningMoreInfo";
		Load += EncWarningMoreInfo_Load;
		ResumeLayout(false);
	}
}
