using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Zalleren.ApplicationShared;

namespace Zalleren.Framework
{
    /// <summary>
    /// Shown while ZallerenMain connects and logs in (the timeline, part 063, has one doing the
    /// same job in its own exe): the product name, a loading line and the copyright.
    /// </summary>
    public class SplashScreen : Form
    {
        private PanelEx panel;
        private Label lblProduct;
        private Label lblLoading;
        private Label lblCopyright;

        public SplashScreen()
        {
            InitializeComponent();
            lblProduct.Text = Language.GetText(1);
            lblLoading.Text = Language.GetText("Loading");
            Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            var copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
            lblCopyright.Text = copyright?.Copyright ?? string.Empty;
        }

        private void InitializeComponent()
        {
            panel = new PanelEx { Dock = DockStyle.Fill, Name = "panel" };
            lblProduct = new Label { Location = new Point(20, 40), Size = new Size(360, 40), Font = new Font(FontFamily.GenericSansSerif, 18f), ForeColor = Color.Gray, BackColor = Color.Transparent, Name = "lblProduct" };
            lblLoading = new Label { Location = new Point(20, 100), AutoSize = true, ForeColor = Color.Gray, BackColor = Color.Transparent, Name = "lblLoading" };
            lblCopyright = new Label { Location = new Point(20, 160), Size = new Size(360, 20), BackColor = Color.Transparent, Name = "lblCopyright" };
            panel.Controls.Add(lblProduct);
            panel.Controls.Add(lblLoading);
            panel.Controls.Add(lblCopyright);
            Controls.Add(panel);
            ClientSize = new Size(400, 200);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "SplashScreen";
        }
    }
}
