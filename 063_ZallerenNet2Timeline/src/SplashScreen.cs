using System;
using System.Reflection;

namespace Zalleren.Net2.Timeline
{
using System.ComponentModel;
    using System.Windows.Forms;
    using DevComponents.DotNetBar;
	using Zalleren.Net2.Timeline.Control;
	using System.Drawing;

	public class SplashScreen : Form
	{
		private IContainer components;
		private PanelEx panelEx1;
		private Label lblCopyright;
		private Label lblLoading;
		private Label lblProduct;

        public SplashScreen() 
        {
			InitializeComponent();

			// Runs after InitializeComponent so the labels and their Tag values already exist.
			Language.LoadStringsFromTag(this);

			// Replaces the resource icon set in InitializeComponent with the entry assembly's
			// associated icon.
			Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);

			Assembly.GetExecutingAssembly().GetName();

			AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)
				Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));

			lblCopyright.Text = copyright.Copyright;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SplashScreen));
			panelEx1 = new PanelEx();
			lblProduct = new Label();
			lblLoading = new Label();
			lblCopyright = new Label();
			panelEx1.SuspendLayout();
			SuspendLayout();

			// panelEx1
			panelEx1.CanvasColor = SystemColors.Control;
			panelEx1.Controls.Add(lblProduct);
			panelEx1.Controls.Add(lblLoading);
			panelEx1.Controls.Add(lblCopyright);
			panelEx1.Dock = (DockStyle)IntConstants.aa(5);
			panelEx1.Location = new Point(IntConstants.aa(1), IntConstants.aa(1));
			panelEx1.Name = StringResources.GetString(36982);
			panelEx1.Size = new Size(IntConstants.aa(12), IntConstants.aa(13));
			panelEx1.Style.Alignment = (StringAlignment)IntConstants.aa(3);
			panelEx1.Style.BackColor1.ColorSchemePart = (eColorSchemePart)IntConstants.aa(14);
			panelEx1.Style.BackColor2.ColorSchemePart = (eColorSchemePart)IntConstants.aa(15);
			panelEx1.Style.BackgroundImage = (Image)resources.GetObject(StringResources.GetString(37858));
			panelEx1.Style.Border = (eBorderType)IntConstants.aa(3);
			panelEx1.Style.BorderColor.ColorSchemePart = (eColorSchemePart)IntConstants.aa(16);
			panelEx1.Style.ForeColor.ColorSchemePart = (eColorSchemePart)IntConstants.aa(17);
			panelEx1.Style.GradientAngle = IntConstants.aa(18);
			panelEx1.TabIndex = IntConstants.aa(19);

			// lblProduct
			lblProduct.BackColor = Color.Transparent;
			lblProduct.Font = new Font(StringResources.GetString(37821), IntConstants.ac(2), (FontStyle)IntConstants.aa(1), (GraphicsUnit)IntConstants.aa(19), (byte)IntConstants.aa(1));
			lblProduct.ForeColor = Color.Gray;
			lblProduct.Location = new Point(IntConstants.aa(20), IntConstants.aa(21));
			lblProduct.Name = StringResources.GetString(37666);
			lblProduct.Size = new Size(IntConstants.aa(22), IntConstants.aa(23));
			lblProduct.TabIndex = IntConstants.aa(24);
			lblProduct.Tag = StringResources.GetString(37071);
			lblProduct.Text = StringResources.GetString(37025);
			lblProduct.TextAlign = (ContentAlignment)IntConstants.aa(25);

			// lblLoading
			lblLoading.AutoSize = IntConstants.aa(3) != 0;
			lblLoading.BackColor = Color.Transparent;
			lblLoading.Font = new Font(StringResources.GetString(37821), IntConstants.ac(3), (FontStyle)IntConstants.aa(1), (GraphicsUnit)IntConstants.aa(19), (byte)IntConstants.aa(1));
			lblLoading.ForeColor = Color.Gray;
			lblLoading.Location = new Point(IntConstants.aa(26), IntConstants.aa(27));
			lblLoading.Name = StringResources.GetString(37814);
			lblLoading.Size = new Size(IntConstants.aa(28), IntConstants.aa(29));
			lblLoading.TabIndex = IntConstants.aa(30);
			lblLoading.Tag = StringResources.GetString(36970);
			lblLoading.Text = StringResources.GetString(37799);

			// lblCopyright
			lblCopyright.BackColor = Color.Transparent;
			lblCopyright.Font = new Font(StringResources.GetString(37772), IntConstants.ac(4), (FontStyle)IntConstants.aa(1), (GraphicsUnit)IntConstants.aa(19), (byte)IntConstants.aa(1));
			lblCopyright.Location = new Point(IntConstants.aa(31), IntConstants.aa(32));
			lblCopyright.Name = StringResources.GetString(37492);
			lblCopyright.Size = new Size(IntConstants.aa(33), IntConstants.aa(34));
			lblCopyright.TabIndex = IntConstants.aa(25);
			lblCopyright.Text = StringResources.GetString(37638);
			lblCopyright.TextAlign = (ContentAlignment)IntConstants.aa(35);

			// SplashScreen
			AutoScaleDimensions = new SizeF(IntConstants.ac(0), IntConstants.ac(1));
			AutoScaleMode = (AutoScaleMode)IntConstants.aa(3);
			ClientSize = new Size(IntConstants.aa(12), IntConstants.aa(13));
			ControlBox = IntConstants.aa(1) != 0;
			Controls.Add(panelEx1);
			FormBorderStyle = (FormBorderStyle)IntConstants.aa(3);
			Icon = (Icon)resources.GetObject(StringResources.GetString(37444));
			Name = StringResources.GetString(37873);
			ShowInTaskbar = IntConstants.aa(1) != 0;
			SizeGripStyle = (SizeGripStyle)IntConstants.aa(7);
			StartPosition = (FormStartPosition)IntConstants.aa(3);
			panelEx1.ResumeLayout(IntConstants.aa(1) != 0);
			panelEx1.PerformLayout();
			ResumeLayout(IntConstants.aa(1) != 0);
		}
	}
}
