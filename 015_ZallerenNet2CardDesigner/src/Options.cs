/*
 * A modal settings dialog that copies values from the shared MainHandler.Config into its controls
 * when it loads, and writes them back and saves them when OK is pressed. The constructor builds
 * the controls and applies localized strings. Options_Load then fills the unit, font-size,
 * font-name and printer combos and colours the four colour buttons. Each colour button opens one
 * shared colour picker, records itself in _selectButton, and receives the picked colour as its
 * BackColor. cmdOk_Click reads those BackColors and the combo and text values back into Config and
 * saves them, and both OK and Cancel dispose the form.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Drawing.Printing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Zalleren.ApplicationShared;
using Zalleren.Net2.Utils;
using log4net;
using System.Collections;

namespace Zalleren.Net2.CardDesigner
{
    public class Options : Form
    {
        /// <summary>
        /// The logger is keyed to the declaring type, found by reflection, so entries are
        /// attributed to this class.
        /// </summary>
        private static readonly ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps each localized unit display text to its Config.UnitType value. Options_Load builds
        /// it and cmdOk_Click uses it to turn the combo text back into the enum. Two units with the
        /// same text would make Hashtable.Add throw, ending the load in its catch.
        /// </summary>
        private Hashtable _unitLU;
        /// <summary>
        /// The colour button that last opened the picker. It is null until one of the four colour
        /// buttons is clicked.
        /// </summary>
        private Button _selectButton;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// A hidden host for pickColour, which is itself invisible and is only ever shown through
        /// Popup.
        /// </summary>
        private DevComponents.DotNetBar.ItemPanel itemPanel2;
        private DevComponents.DotNetBar.ColorPickerDropDown pickColour;
        private DevComponents.DotNetBar.ComboBoxItem comboBoxItem1;
        private DevComponents.DotNetBar.ComboBoxItem comboBoxItem2;
        private DevComponents.DotNetBar.PanelEx panelBack;
		private DevComponents.DotNetBar.Controls.TextBoxX txtMessageTimeout;
		private System.Windows.Forms.Label lblTimout;
		private DevComponents.DotNetBar.Controls.GroupPanel groupPanel1;
		private DevComponents.DotNetBar.ItemPanel itemPanel3;
		private DevComponents.DotNetBar.ComboBoxItem comboPrinters;
		private System.Windows.Forms.Button cmdGrabAddColour;
        private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdDefaultImageColour;
		private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdSnapColour;
		private System.Windows.Forms.Button cmdGrabSingleColour;
        private DevComponents.DotNetBar.ItemPanel itemPanel1;
        private DevComponents.DotNetBar.ComboBoxItem comboFontName;
        private DevComponents.DotNetBar.ComboBoxItem comboFontSize;
        private DevComponents.DotNetBar.ComboBoxItem comboUnitTypes;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblDefaultFontSize;
        private System.Windows.Forms.Label lblDefaultFontName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox chkTooltips;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label lblAppVersion;
        private System.Windows.Forms.Label lblVersionText;
        private SuperTooltip superTooltip;

        public Options()
        {
            InitializeComponent();

            this.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetEntryAssembly().Location);

            // Must run after InitializeComponent, because the labels get no Text there and take
            // their captions from this call.
            Language.LoadStringsFromTag(this);
        }

        private void LoadTooltips()
        {
            superTooltip.SetSuperTooltip(comboFontName, Language.GetTooltipInfo("NC_ManageReaders", null, null));
            superTooltip.SetSuperTooltip(comboFontSize, Language.GetTooltipInfo("NC_ManageReaders", null, null));
            superTooltip.SetSuperTooltip(txtMessageTimeout, Language.GetTooltipInfo("NC_MenuStripOptions", null, null));
        }

        private void Options_Load(object sender, EventArgs e)
        {
            try
            {
                LoadTooltips();

                PagePanel.ApplyPanelStyle(panelBack);

                //Load software versions from Language file.
                this.lblAppVersion.Text = Language.VersionString;

                //buttons
                cmdSnapColour.BackColor = System.Drawing.Color.FromArgb(MainHandler.Config.SnapColour);
                // Colours are stored as ARGB integers; cmdOk_Click converts them back with ToArgb,
                // so the values round-trip unchanged.
                cmdGrabAddColour.BackColor = System.Drawing.Color.FromArgb(MainHandler.Config.GrabAddColour);
                cmdGrabSingleColour.BackColor = System.Drawing.Color.FromArgb(MainHandler.Config.GrabSingleColour);
                cmdDefaultImageColour.BackColor = System.Drawing.Color.FromArgb(MainHandler.Config.DefaultImageColour);
                
                //manipulate combo-boxes
                _unitLU = new System.Collections.Hashtable();

                //set-up unit display
                foreach (Config.UnitType t in Enum.GetValues(typeof(Config.UnitType)))
                {
                    // Each enum value's integer is used as the text id. The same display string
                    // fills the combo and keys _unitLU, so the two stay in step.
                    comboUnitTypes.ComboBoxEx.Items.Add(Language.GetText((int) t));
                    _unitLU.Add(Language.GetText((int) t), t);
                }

                string textToFind = Language.GetText((int) MainHandler.Config.ActiveUnitType);
                int found = comboUnitTypes.ComboBoxEx.FindStringExact(textToFind);

                // FindStringExact returns -1 when the configured unit's text is not listed, and
                // the first unit is selected instead.
                if (found >= 0)
                {
                    comboUnitTypes.SelectedIndex = found;
                }
                else
                {
                    comboUnitTypes.SelectedIndex = 0;
                }

                //Populate font sizes
                comboFontSize.Items.Clear();
                foreach (int i in SizeFieldConverter.FontSizes)
                {
                    comboFontSize.Items.Add(i.ToString());
                }
                // Matching is by exact string: a DefaultFontSize of 12 selects the item "12", and
                // a size absent from SizeFieldConverter.FontSizes falls back to the first entry.
                found = comboFontSize.ComboBoxEx.FindStringExact(MainHandler.Config.DefaultFontSize.ToString());
                
                if (found >= 0)
				{
					comboFontSize.SelectedIndex = found;
				}
				else
				{
					comboFontSize.SelectedIndex = 0;
				}
                
                //set defaultfont name
                found = comboFontName.ComboBoxEx.FindStringExact(MainHandler.Config.DefaultFontName);
				if(found >= 0)
					comboFontName.SelectedIndex = found;
				else
					comboFontName.SelectedIndex = 0;

                //Printers
				comboPrinters.Items.Clear();
				// Printers are matched by exact name. If the configured printer is no longer
				// installed, no item is selected.
				PrinterSettings.StringCollection printers = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
				
				foreach (string printer in printers) 
				{
					comboPrinters.Items.Add(printer);
					if(printer== MainHandler.Config.ActivePrinter)
					{
						//Set active printer...
						comboPrinters.SelectedIndex = comboPrinters.Items.IndexOf(MainHandler.Config.ActivePrinter);
					}
				}

                //Message Timeout
				txtMessageTimeout.Text = MainHandler.Config.MessageTimeoutSec.ToString();

                chkTooltips.Checked = MainHandler.Config.ShowTooltips;
            }
            catch (Exception se)
            {
                // A failure part-way leaves later controls unfilled but still shows the dialog.
                _logger.Error("Error loading options dialog. ", se);
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // cmdCancel is also the form's CancelButton, so Escape leads here and nothing is
            // written to Config.
            Dispose();
        }

        private void cmdSnapColour_Click(object sender, EventArgs e)
        {
            // Button.Location is relative to panelBack, but panelBack is docked to fill the form
            // at (0,0), so form coordinates match. For cmdSnapColour at (250,17) with height 20,
            // the picker opens at client point (250,42).
            _selectButton = sender as Button;
            System.Drawing.Point point = _selectButton.Location;
            point = this.PointToScreen(new System.Drawing.Point(point.X, point.Y + _selectButton.Height+5));
            pickColour.Popup(point);
        }

        private void cmdGrabSingleColour_Click(object sender, EventArgs e)
        {
			// Same popup logic as cmdSnapColour_Click; only the button recorded in _selectButton
			// differs.
			_selectButton = sender as Button;
            System.Drawing.Point point = _selectButton.Location;
			point = this.PointToScreen(new System.Drawing.Point(point.X, point.Y + _selectButton.Height+5));
			pickColour.Popup(point);
        }

		private void cmdGrabAddColour_Click(object sender, EventArgs e)
		{
			_selectButton = sender as Button;
			System.Drawing.Point point = _selectButton.Location;
			point = this.PointToScreen(new System.Drawing.Point(point.X, point.Y + _selectButton.Height+5));
			pickColour.Popup(point);
		}

        private void cmdDefaultImageColour_Click(object sender, EventArgs e)
        {
			_selectButton = sender as Button;
			System.Drawing.Point point = _selectButton.Location;
			point = this.PointToScreen(new System.Drawing.Point(point.X, point.Y + _selectButton.Height+5));
			pickColour.Popup(point);
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Values are assigned to the in-memory Config one by one, so anything set before a
                // throwing step stays changed even though Config.Save is skipped.
                MainHandler.Config.ShowTooltips = chkTooltips.Checked;

                //Save changes
                if (comboUnitTypes.SelectedIndex != -1)
                    MainHandler.Config.ActiveUnitType = (Config.UnitType)_unitLU[comboUnitTypes.Text];

                MainHandler.Config.SnapColour = cmdSnapColour.BackColor.ToArgb();
                MainHandler.Config.GrabAddColour = cmdGrabAddColour.BackColor.ToArgb();
                MainHandler.Config.GrabSingleColour = cmdGrabSingleColour.BackColor.ToArgb();
                MainHandler.Config.DefaultImageColour = cmdDefaultImageColour.BackColor.ToArgb();

                // int.Parse throws on non-numeric text. That skips the printer, timeout and
                // font-name updates and the save, and the catch only logs it.
                MainHandler.Config.DefaultFontSize = int.Parse(comboFontSize.Text);

                MainHandler.Config.ActivePrinter = comboPrinters.Text;
                int timeout;
                // Text that does not parse keeps the previous timeout.
                if (int.TryParse(txtMessageTimeout.Text, out timeout))
                    MainHandler.Config.MessageTimeoutSec = timeout;
                txtMessageTimeout.Text = MainHandler.Config.MessageTimeoutSec.ToString();
                MainHandler.Config.DefaultFontName = comboFontName.Text;

                // Persists only when every step above succeeded.
                Config.Save(MainHandler.Config);
            }
            catch (Exception se)
            {
                _logger.Error("Save Options error. ", se);
            }
            finally
            {
            // The dialog is disposed whether or not the save succeeded.
            Dispose();
        }
        }

        private void pickColour_SelectedColorChanged(object sender, EventArgs e)
        {
            // The button's BackColor is the only record of the picked colour; cmdOk_Click saves it
            // from there.
            _selectButton.BackColor =  pickColour.SelectedColor;
        }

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

        /// <summary>
        /// Wires the click handlers, the Load handler and the picker's SelectedColorChanged
        /// handler. cmdOk is the AcceptButton, so Enter saves.
        /// </summary>
        private void InitializeComponent()
        {
            this.itemPanel2 = new DevComponents.DotNetBar.ItemPanel();
            this.pickColour = new DevComponents.DotNetBar.ColorPickerDropDown();
            this.comboBoxItem1 = new DevComponents.DotNetBar.ComboBoxItem();
            this.comboBoxItem2 = new DevComponents.DotNetBar.ComboBoxItem();
            this.panelBack = new DevComponents.DotNetBar.PanelEx();
            this.lblAppVersion = new System.Windows.Forms.Label();
            this.lblVersionText = new System.Windows.Forms.Label();
            this.chkTooltips = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txtMessageTimeout = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.lblTimout = new System.Windows.Forms.Label();
            this.groupPanel1 = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.itemPanel3 = new DevComponents.DotNetBar.ItemPanel();
            this.comboPrinters = new DevComponents.DotNetBar.ComboBoxItem();
            this.cmdGrabAddColour = new System.Windows.Forms.Button();
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdDefaultImageColour = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdSnapColour = new System.Windows.Forms.Button();
            this.cmdGrabSingleColour = new System.Windows.Forms.Button();
            this.itemPanel1 = new DevComponents.DotNetBar.ItemPanel();
            this.comboFontName = new DevComponents.DotNetBar.ComboBoxItem();
            this.comboFontSize = new DevComponents.DotNetBar.ComboBoxItem();
            this.comboUnitTypes = new DevComponents.DotNetBar.ComboBoxItem();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDefaultFontSize = new System.Windows.Forms.Label();
            this.lblDefaultFontName = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.superTooltip = new DevComponents.DotNetBar.SuperTooltip();
            this.panelBack.SuspendLayout();
            this.groupPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // itemPanel2
            // 
            this.itemPanel2.BackColor = System.Drawing.Color.Transparent;
            this.itemPanel2.BackgroundStyle.BackColor = System.Drawing.Color.Transparent;
            this.itemPanel2.BackgroundStyle.BorderBottomWidth = 1;
            this.itemPanel2.BackgroundStyle.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
            this.itemPanel2.BackgroundStyle.BorderLeftWidth = 1;
            this.itemPanel2.BackgroundStyle.BorderRightWidth = 1;
            this.itemPanel2.BackgroundStyle.BorderTopWidth = 1;
            this.itemPanel2.BackgroundStyle.Class = "";
            this.itemPanel2.BackgroundStyle.PaddingBottom = 1;
            this.itemPanel2.BackgroundStyle.PaddingLeft = 1;
            this.itemPanel2.BackgroundStyle.PaddingRight = 1;
            this.itemPanel2.BackgroundStyle.PaddingTop = 1;
            this.itemPanel2.ContainerControlProcessDialogKey = true;
            this.itemPanel2.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.pickColour});
            this.itemPanel2.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemPanel2.LicenseKey = "YOUR-LICENSE-KEY";
            this.itemPanel2.Location = new System.Drawing.Point(150, 5);
            this.itemPanel2.Margin = new System.Windows.Forms.Padding(2);
            this.itemPanel2.Name = "itemPanel2";
            this.itemPanel2.Size = new System.Drawing.Size(40, 30);
            this.itemPanel2.TabIndex = 16;
            this.itemPanel2.Text = "itemPanel2";
            this.itemPanel2.Visible = false;
            // 
            // pickColour
            // 
            this.pickColour.Enabled = false;
            this.pickColour.HotForeColor = System.Drawing.Color.Transparent;
            this.pickColour.HotTrackingStyle = DevComponents.DotNetBar.eHotTrackingStyle.Color;
            this.pickColour.Name = "pickColour";
            this.pickColour.Visible = false;
            this.pickColour.SelectedColorChanged += new System.EventHandler(this.pickColour_SelectedColorChanged);
            // 
            // comboBoxItem1
            // 
            this.comboBoxItem1.DropDownHeight = 106;
            this.comboBoxItem1.ItemHeight = 20;
            this.comboBoxItem1.Name = "comboBoxItem1";
            // 
            // comboBoxItem2
            // 
            this.comboBoxItem2.DropDownHeight = 106;
            this.comboBoxItem2.ItemHeight = 20;
            this.comboBoxItem2.Name = "comboBoxItem2";
            // 
            // panelBack
            // 
            this.panelBack.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelBack.Controls.Add(this.lblAppVersion);
            this.panelBack.Controls.Add(this.lblVersionText);
            this.panelBack.Controls.Add(this.chkTooltips);
            this.panelBack.Controls.Add(this.label11);
            this.panelBack.Controls.Add(this.txtMessageTimeout);
            this.panelBack.Controls.Add(this.lblTimout);
            this.panelBack.Controls.Add(this.groupPanel1);
            this.panelBack.Controls.Add(this.cmdGrabAddColour);
            this.panelBack.Controls.Add(this.cmdOk);
            this.panelBack.Controls.Add(this.cmdDefaultImageColour);
            this.panelBack.Controls.Add(this.cmdCancel);
            this.panelBack.Controls.Add(this.cmdSnapColour);
            this.panelBack.Controls.Add(this.cmdGrabSingleColour);
            this.panelBack.Controls.Add(this.itemPanel1);
            this.panelBack.Controls.Add(this.label2);
            this.panelBack.Controls.Add(this.label4);
            this.panelBack.Controls.Add(this.label3);
            this.panelBack.Controls.Add(this.label1);
            this.panelBack.Controls.Add(this.lblDefaultFontSize);
            this.panelBack.Controls.Add(this.lblDefaultFontName);
            this.panelBack.Controls.Add(this.label7);
            this.panelBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBack.Location = new System.Drawing.Point(0, 0);
            this.panelBack.Name = "panelBack";
            this.panelBack.Size = new System.Drawing.Size(384, 405);
            this.panelBack.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBack.Style.BackColor1.Color = System.Drawing.SystemColors.InactiveCaptionText;
            this.panelBack.Style.BackColor2.Color = System.Drawing.SystemColors.InactiveCaption;
            this.panelBack.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelBack.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelBack.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelBack.Style.GradientAngle = 90;
            this.panelBack.TabIndex = 0;
            // 
            // lblAppVersion
            // 
            this.lblAppVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblAppVersion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblAppVersion.Location = new System.Drawing.Point(150, 344);
            this.lblAppVersion.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblAppVersion.Name = "lblAppVersion";
            this.lblAppVersion.Size = new System.Drawing.Size(200, 20);
            this.lblAppVersion.TabIndex = 17;
            this.lblAppVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblVersionText
            // 
            this.lblVersionText.AutoSize = true;
            this.lblVersionText.BackColor = System.Drawing.Color.Transparent;
            this.lblVersionText.Location = new System.Drawing.Point(20, 347);
            this.lblVersionText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblVersionText.Name = "lblVersionText";
            this.lblVersionText.Size = new System.Drawing.Size(45, 13);
            this.lblVersionText.TabIndex = 18;
            // 
            // chkTooltips
            // 
            this.chkTooltips.AutoSize = true;
            this.chkTooltips.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.chkTooltips.Location = new System.Drawing.Point(150, 224);
            this.chkTooltips.Name = "chkTooltips";
            this.chkTooltips.Size = new System.Drawing.Size(15, 14);
            this.chkTooltips.TabIndex = 12;
            this.chkTooltips.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.BackColor = System.Drawing.Color.Transparent;
            this.label11.Location = new System.Drawing.Point(20, 224);
            this.label11.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(80, 13);
            this.label11.TabIndex = 11;
            // 
            // txtMessageTimeout
            // 
            this.txtMessageTimeout.Location = new System.Drawing.Point(150, 248);
            this.txtMessageTimeout.Name = "txtMessageTimeout";
            this.txtMessageTimeout.Size = new System.Drawing.Size(60, 20);
            this.txtMessageTimeout.TabIndex = 14;
            // 
            // lblTimout
            // 
            this.lblTimout.AutoSize = true;
            this.lblTimout.BackColor = System.Drawing.Color.Transparent;
            this.lblTimout.Location = new System.Drawing.Point(20, 251);
            this.lblTimout.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTimout.Name = "lblTimout";
            this.lblTimout.Size = new System.Drawing.Size(110, 13);
            this.lblTimout.TabIndex = 13;
            // 
            // groupPanel1
            // 
            this.groupPanel1.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupPanel1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupPanel1.Controls.Add(this.itemPanel3);
            this.groupPanel1.Location = new System.Drawing.Point(12, 275);
            this.groupPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.groupPanel1.Name = "groupPanel1";
            this.groupPanel1.Size = new System.Drawing.Size(360, 60);
            this.groupPanel1.Style.BackColor = System.Drawing.Color.Transparent;
            this.groupPanel1.Style.BackColor2 = System.Drawing.Color.Transparent;
            this.groupPanel1.Style.BackColorGradientAngle = 90;
            this.groupPanel1.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderBottomWidth = 1;
            this.groupPanel1.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPanel1.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderLeftWidth = 1;
            this.groupPanel1.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderRightWidth = 1;
            this.groupPanel1.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel1.Style.BorderTopWidth = 1;
            this.groupPanel1.Style.Class = "";
            this.groupPanel1.Style.CornerDiameter = 4;
            this.groupPanel1.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupPanel1.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupPanel1.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupPanel1.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.groupPanel1.StyleMouseDown.Class = "";
            this.groupPanel1.StyleMouseOver.Class = "";
            this.groupPanel1.TabIndex = 15;
            // 
            // itemPanel3
            // 
            this.itemPanel3.BackColor = System.Drawing.Color.Transparent;
            this.itemPanel3.BackgroundStyle.BackColor = System.Drawing.Color.Transparent;
            this.itemPanel3.BackgroundStyle.BorderBottomWidth = 1;
            this.itemPanel3.BackgroundStyle.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
            this.itemPanel3.BackgroundStyle.BorderLeftWidth = 1;
            this.itemPanel3.BackgroundStyle.BorderRightWidth = 1;
            this.itemPanel3.BackgroundStyle.BorderTopWidth = 1;
            this.itemPanel3.BackgroundStyle.Class = "";
            this.itemPanel3.BackgroundStyle.PaddingBottom = 1;
            this.itemPanel3.BackgroundStyle.PaddingLeft = 1;
            this.itemPanel3.BackgroundStyle.PaddingRight = 1;
            this.itemPanel3.BackgroundStyle.PaddingTop = 1;
            this.itemPanel3.ContainerControlProcessDialogKey = true;
            this.itemPanel3.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.comboPrinters});
            this.itemPanel3.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemPanel3.LicenseKey = "YOUR-LICENSE-KEY";
            this.itemPanel3.Location = new System.Drawing.Point(3, 2);
            this.itemPanel3.Margin = new System.Windows.Forms.Padding(2);
            this.itemPanel3.Name = "itemPanel3";
            this.itemPanel3.Size = new System.Drawing.Size(348, 30);
            this.itemPanel3.TabIndex = 0;
            this.itemPanel3.Text = "itemPanel3";
            // 
            // comboPrinters
            // 
            this.comboPrinters.DropDownHeight = 106;
            this.comboPrinters.ItemHeight = 14;
            this.comboPrinters.Name = "comboPrinters";
            // 
            // cmdGrabAddColour
            // 
            this.cmdGrabAddColour.Location = new System.Drawing.Point(250, 77);
            this.cmdGrabAddColour.Margin = new System.Windows.Forms.Padding(2);
            this.cmdGrabAddColour.Name = "cmdGrabAddColour";
            this.cmdGrabAddColour.Size = new System.Drawing.Size(60, 20);
            this.cmdGrabAddColour.TabIndex = 5;
            this.cmdGrabAddColour.UseVisualStyleBackColor = true;
            this.cmdGrabAddColour.Click += new System.EventHandler(this.cmdGrabAddColour_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Location = new System.Drawing.Point(216, 372);
            this.cmdOk.Margin = new System.Windows.Forms.Padding(2);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 23);
            this.cmdOk.TabIndex = 19;
            this.cmdOk.UseVisualStyleBackColor = true;
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdDefaultImageColour
            // 
            this.cmdDefaultImageColour.Location = new System.Drawing.Point(250, 107);
            this.cmdDefaultImageColour.Margin = new System.Windows.Forms.Padding(2);
            this.cmdDefaultImageColour.Name = "cmdDefaultImageColour";
            this.cmdDefaultImageColour.Size = new System.Drawing.Size(60, 20);
            this.cmdDefaultImageColour.TabIndex = 7;
            this.cmdDefaultImageColour.UseVisualStyleBackColor = true;
            this.cmdDefaultImageColour.Click += new System.EventHandler(this.cmdDefaultImageColour_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(297, 372);
            this.cmdCancel.Margin = new System.Windows.Forms.Padding(2);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 20;
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdSnapColour
            // 
            this.cmdSnapColour.Location = new System.Drawing.Point(250, 17);
            this.cmdSnapColour.Margin = new System.Windows.Forms.Padding(2);
            this.cmdSnapColour.Name = "cmdSnapColour";
            this.cmdSnapColour.Size = new System.Drawing.Size(60, 20);
            this.cmdSnapColour.TabIndex = 1;
            this.cmdSnapColour.UseVisualStyleBackColor = true;
            this.cmdSnapColour.Click += new System.EventHandler(this.cmdSnapColour_Click);
            // 
            // cmdGrabSingleColour
            // 
            this.cmdGrabSingleColour.Location = new System.Drawing.Point(250, 47);
            this.cmdGrabSingleColour.Margin = new System.Windows.Forms.Padding(2);
            this.cmdGrabSingleColour.Name = "cmdGrabSingleColour";
            this.cmdGrabSingleColour.Size = new System.Drawing.Size(60, 20);
            this.cmdGrabSingleColour.TabIndex = 3;
            this.cmdGrabSingleColour.UseVisualStyleBackColor = true;
            this.cmdGrabSingleColour.Click += new System.EventHandler(this.cmdGrabSingleColour_Click);
            // 
            // itemPanel1
            // 
            this.itemPanel1.BackColor = System.Drawing.Color.Transparent;
            this.itemPanel1.BackgroundStyle.BackColor = System.Drawing.Color.Transparent;
            this.itemPanel1.BackgroundStyle.BorderBottomWidth = 1;
            this.itemPanel1.BackgroundStyle.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
            this.itemPanel1.BackgroundStyle.BorderLeftWidth = 1;
            this.itemPanel1.BackgroundStyle.BorderRightWidth = 1;
            this.itemPanel1.BackgroundStyle.BorderTopWidth = 1;
            this.itemPanel1.BackgroundStyle.Class = "";
            this.itemPanel1.BackgroundStyle.PaddingBottom = 1;
            this.itemPanel1.BackgroundStyle.PaddingLeft = 1;
            this.itemPanel1.BackgroundStyle.PaddingRight = 1;
            this.itemPanel1.BackgroundStyle.PaddingTop = 1;
            this.itemPanel1.ContainerControlProcessDialogKey = true;
            this.itemPanel1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.comboFontName,
            this.comboFontSize,
            this.comboUnitTypes});
            this.itemPanel1.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemPanel1.LicenseKey = "YOUR-LICENSE-KEY";
            this.itemPanel1.Location = new System.Drawing.Point(150, 140);
            this.itemPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.itemPanel1.Name = "itemPanel1";
            this.itemPanel1.Size = new System.Drawing.Size(200, 75);
            this.itemPanel1.TabIndex = 8;
            this.itemPanel1.Text = "itemPanel1";
            // 
            // comboFontName
            // 
            this.comboFontName.DropDownHeight = 106;
            this.comboFontName.DropDownWidth = 200;
            this.comboFontName.FontCombo = true;
            this.comboFontName.ItemHeight = 14;
            this.comboFontName.Name = "comboFontName";
            // 
            // comboFontSize
            // 
            this.comboFontSize.DropDownHeight = 106;
            this.comboFontSize.ItemHeight = 14;
            this.comboFontSize.Name = "comboFontSize";
            // 
            // comboUnitTypes
            // 
            this.comboUnitTypes.DropDownHeight = 106;
            this.comboUnitTypes.ItemHeight = 14;
            this.comboUnitTypes.Name = "comboUnitTypes";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(20, 195);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 10;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Location = new System.Drawing.Point(20, 50);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(110, 13);
            this.label4.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Location = new System.Drawing.Point(20, 80);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 13);
            this.label3.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(20, 20);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 13);
            this.label1.TabIndex = 0;
            // 
            // lblDefaultFontSize
            // 
            this.lblDefaultFontSize.AutoSize = true;
            this.lblDefaultFontSize.BackColor = System.Drawing.Color.Transparent;
            this.lblDefaultFontSize.Location = new System.Drawing.Point(20, 170);
            this.lblDefaultFontSize.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDefaultFontSize.Name = "lblDefaultFontSize";
            this.lblDefaultFontSize.Size = new System.Drawing.Size(90, 13);
            this.lblDefaultFontSize.TabIndex = 9;
            // 
            // lblDefaultFontName
            // 
            this.lblDefaultFontName.AutoSize = true;
            this.lblDefaultFontName.BackColor = System.Drawing.Color.Transparent;
            this.lblDefaultFontName.Location = new System.Drawing.Point(20, 145);
            this.lblDefaultFontName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDefaultFontName.Name = "lblDefaultFontName";
            this.lblDefaultFontName.Size = new System.Drawing.Size(95, 13);
            this.lblDefaultFontName.TabIndex = 21;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Location = new System.Drawing.Point(20, 110);
            this.label7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(110, 13);
            this.label7.TabIndex = 6;
            // 
            // superTooltip
            // 
            this.superTooltip.LicenseKey = "YOUR-LICENSE-KEY";
            // 
            // Options
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(384, 405);
            this.Controls.Add(this.itemPanel2);
            this.Controls.Add(this.panelBack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "Options";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Options";
            this.Load += new System.EventHandler(this.Options_Load);
            this.panelBack.ResumeLayout(false);
            this.panelBack.PerformLayout();
            this.groupPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
