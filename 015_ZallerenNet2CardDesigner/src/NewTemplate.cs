using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalleren.Net2.CardDesigner
{
    /// <summary>
    /// The "New" popup of the office menu: a template name, the card size in pixels, one or two
    /// sides and the orientation. Finished is raised with the TemplateType as the sender, or null
    /// on cancel (OfficeControlObject.newForm_Finished reads it so).
    /// </summary>
    public class NewTemplate : UserControl
    {
        /// <summary>An ID-1 (CR80) card, 85.6 x 54 mm, at the designer's 96 dpi.</summary>
        private const int DEFAULT_WIDTH_PX = 324;
        private const int DEFAULT_HEIGHT_PX = 204;

        private TextBox txtTemplateName;
        private NumericUpDown numWidth;
        private NumericUpDown numHeight;
        private CheckBox chkDoubleSided;
        private CheckBox chkHorizontal;
        private DevComponents.DotNetBar.ButtonX cmdOk;
        private DevComponents.DotNetBar.ButtonX cmdCancel;

        public event EventHandler Finished;

        public NewTemplate()
        {
            InitializeComponent();
            Zalleren.ApplicationShared.Language.LoadStringsFromTag(this);
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            // As in SaveAsTemplate, a blank name is not accepted.
            if (txtTemplateName.Text.Trim() == string.Empty)
            {
                txtTemplateName.Focus();
                return;
            }
            TemplateType type = new TemplateType();
            type.Name = txtTemplateName.Text.Trim();
            type.Width = (float)numWidth.Value;
            type.Height = (float)numHeight.Value;
            type.DoubleSided = chkDoubleSided.Checked;
            type.Horizontal = chkHorizontal.Checked;
            Finished?.Invoke(type, EventArgs.Empty);
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Finished?.Invoke(null, EventArgs.Empty);
        }

        private void txtTemplateName_KeyPress(object sender, KeyPressEventArgs e)
        {
            OfficeControlObject.HandleTemplateNameChar(e);
        }

        private void InitializeComponent()
        {
            txtTemplateName = new TextBox { Location = new Point(3, 5), Size = new Size(210, 20), Name = "txtTemplateName" };
            txtTemplateName.KeyPress += txtTemplateName_KeyPress;
            numWidth = new NumericUpDown { Location = new Point(3, 30), Size = new Size(100, 20), Minimum = 1, Maximum = 10000, Value = DEFAULT_WIDTH_PX, Name = "numWidth" };
            numHeight = new NumericUpDown { Location = new Point(113, 30), Size = new Size(100, 20), Minimum = 1, Maximum = 10000, Value = DEFAULT_HEIGHT_PX, Name = "numHeight" };
            chkDoubleSided = new CheckBox { Location = new Point(3, 55), Size = new Size(100, 20), Text = "DoubleSided", Name = "chkDoubleSided" };
            chkHorizontal = new CheckBox { Location = new Point(113, 55), Size = new Size(100, 20), Text = "Horizontal", Checked = true, Name = "chkHorizontal" };
            cmdOk = new DevComponents.DotNetBar.ButtonX { Location = new Point(75, 80), Size = new Size(58, 23), Text = "OK", Name = "cmdOk" };
            cmdOk.Click += cmdOk_Click;
            cmdCancel = new DevComponents.DotNetBar.ButtonX { Location = new Point(155, 80), Size = new Size(58, 23), Text = "Cancel", Name = "cmdCancel" };
            cmdCancel.Click += cmdCancel_Click;
            Controls.AddRange(new Control[] { txtTemplateName, numWidth, numHeight, chkDoubleSided, chkHorizontal, cmdOk, cmdCancel });
            Size = new Size(218, 108);
        }
    }
}
