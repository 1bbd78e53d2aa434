/*
 * A floating property editor for one card layout item. When the host sends SetActiveControlPanel,
 * SetActiveDisplayItem stores the item in _baseItem and each Populate method fills one tab page
 * from the item's properties. Each Populate method hides its tab or disables controls when the
 * item's CanSet rejects the field. Edits go straight back: the handlers wired in the Load handler
 * write each change into the item, then read the value back into the control, so the display shows
 * what the item kept. Closing the form only hides it, so one instance persists and
 * ShowDialogParent shows it again, centred on the mouse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using System.Drawing.Drawing2D;
using System.Reflection;
using Zalleren.ApplicationShared;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CardDesigner
{
    public class PropertiesPopup : Form, IControlPanel
    {
        #region Variables

        /// <summary>
        /// One logger for the class. Every caught exception in this form is logged here rather than
        /// shown to the user.
        /// </summary>
        private static readonly log4net.ILog _logger =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The item being edited. SetActiveDisplayItem sets it, and every Populate method and event
        /// handler reads or writes it, so they rely on a populate having run first.
        /// </summary>
        private BaseItem _baseItem;
        /// <summary>
        /// Collects the handlers registered through SubscribeToMainEvent.
        /// </summary>
        private event MainEventHandler _mainEvent;
        #endregion

        #region IControlPanel Members

        /// <summary>
        /// Each call adds another subscription, so adding the same handler twice means it is
        /// invoked twice.
        /// </summary>
        void IControlPanel.SubscribeToMainEvent(MainEventHandler handler)
        {
            _mainEvent += handler;
        }

        /// <summary>
        /// Only ShowDialogParent and SetActiveControlPanel act; other event types fall through the
        /// switch. Any exception is logged with the arguments' text and not rethrown, so the host
        /// never sees a failure here.
        /// </summary>
        void IControlPanel.MainCommand(object sender, MainEventArgs args)
        {
            try
            {
                switch (args.MainEvent)
                {
                    case MainEventType.ShowDialogParent:
                        // Repositioning happens only while hidden, so a visible popup the user has
                        // moved stays where it is.
                        if (this.Visible == false)
                        {
                            Point mp = Control.MousePosition;
                            // Centres the form on the cursor. For example, a form 200 by 200 with
                            // the mouse at (500, 300) is placed at (400, 200); integer division
                            // drops the half pixel for odd sizes.
                            int posX = mp.X - (this.Width / 2);
                            mp = Control.MousePosition;
                            this.Location = new Point(posX, mp.Y - (this.Height / 2));
                            // Passing the parent control as owner keeps this popup above the
                            // owner's window.
                            Show(_parentControl);
                        }
                        break;

                    case MainEventType.SetActiveControlPanel:
                        SetActiveDisplayItem(args.Data);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(args.ToString(), ex);
            }
        }

        #endregion

        #region Initialising Code
        /// <summary>
        /// Used as the owner when showing the form, and focused again after the image dialog
        /// closes.
        /// </summary>
        private Control _parentControl;
        public PropertiesPopup(Control ctl)
        {
            // Must run before the lines below, because it creates the tab items and controls whose
            // text they set.
            InitializeComponent();
            _parentControl = ctl;

            //Set the Window Icon to be the Main Window Icon
            this.Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);

            //Set the Dialogue box tabs for translation
            tabSize.Text = Language.GetText((uint)LanguageReference.Size);
            tabBorder.Text = Language.GetText((uint)LanguageReference.Border);
            tabTextContent.Text = Language.GetText((uint)LanguageReference.TextContent);
            tabTextStyle.Text = Language.GetText((uint)LanguageReference.TextStyle);
            tabImageStyle.Text = Language.GetText((uint)LanguageReference.ImageStyle);

            //Set form text and controls to the correct language
            Language.LoadStringsFromTag(this);
        }
        #endregion

        #region Property Pages
        /// <summary>
        /// The caption of the selected tab is remembered before repopulating, because the Populate
        /// methods change which tabs are visible. Afterwards the first visible tab with the same
        /// caption is reselected. For example, with "Border" selected, if the new item cannot set
        /// either border field, tabBorder is hidden, nothing matches and the tab control keeps its
        /// own selection. Null data hides the whole tab control and leaves _baseItem unchanged. Any
        /// exception is logged with a translated message.
        /// </summary>
        private void SetActiveDisplayItem(object data)
        {
            string FinalCaption = string.Empty;
            try
            {
                if (data != null)
                {
                    tabControl.Visible = true;

                    _baseItem = data as BaseItem;
                    if (tabControl.SelectedTabIndex != -1)
                        FinalCaption = tabControl.SelectedTab.Text;

                    // Each Populate call sets its own tab's visibility, so the caption search
                    // below must come after all of them.
                    PopulateCaption();
                    PopulateSizeProperties();
                    PopulateBorderProperties();
                    PopulateTextProperties();
                    PopulateImageProperties();

                    int pagecount = 0;
                    // Tabs are matched by caption text and visibility, not by index.
                    while (pagecount < tabControl.Tabs.Count)
                    {
                        if (tabControl.Tabs[pagecount].Text == FinalCaption &&
                            tabControl.Tabs[pagecount].Visible == true)
                        {
                            tabControl.SelectedTabIndex = pagecount;
                            break;
                        }
                        pagecount++;
                    }
                }
                else
                    tabControl.Visible = false;
            }
            catch (Exception ex)
            {
                _logger.Error(Language.GetText((uint)LanguageReference.ErrorPropertyPopupSetup), ex);
            }
        }

        /// <summary>
        /// The window title is the translated prefix, one space, then the item's label text.
        /// </summary>
        protected void PopulateCaption()
        {
            this.Text = String.Format("{0} {1}",
               Language.GetText((uint)LanguageReference.FormattingOptions),
               _baseItem.GetLabelText()
            );
        }

        /// <summary>
        /// The size tab is shown if any of the four fields can be set. All four values are filled
        /// in even when their box is disabled, so read-only values still display.
        /// </summary>
        protected virtual void PopulateSizeProperties()
        {
            bool CanSetDW = _baseItem.CanSet(LayoutField.DisplayWidth.ToString());
            bool CanSetDH = _baseItem.CanSet(LayoutField.DisplayHeight.ToString());
            bool CanSetLX = _baseItem.CanSet(LayoutField.DisplayLocationX.ToString());
            bool CanSetLY = _baseItem.CanSet(LayoutField.DisplayLocationY.ToString());

            tabSize.Visible = CanSetDW | CanSetDH | CanSetLX | CanSetLY;

            txtWidth.Text = _baseItem.DisplayWidth.ToString();
            txtHeight.Text = _baseItem.DisplayHeight.ToString();
            txtLocationX.Text = _baseItem.DisplayLocationX.ToString();
            txtLocationY.Text = _baseItem.DisplayLocationY.ToString();

            txtHeight.Enabled = CanSetDH;
            txtWidth.Enabled = CanSetDW;
            txtLocationX.Enabled = CanSetLX;
            txtLocationY.Enabled = CanSetLY;
        }


        /// <summary>
        /// The line style is read only when it can be set. The colour button and the thickness box
        /// are both controlled by the BorderColour permission. The tab is shown if either the style
        /// or the colour can be set.
        /// </summary>
        protected virtual void PopulateBorderProperties()
        {
            bool CanSetShape = _baseItem.CanSet(LayoutField.BorderStyle.ToString());
            bool CanSetColour = _baseItem.CanSet(LayoutField.BorderColour.ToString());

            if (CanSetShape)
            {
                string LineType = _baseItem.GetProperty(LayoutField.BorderStyle);
                comboBorderLine.SelectedItem = LineType;
            }

            comboBorderLine.Enabled = CanSetShape;

            if (CanSetColour)
            {
                string BorderColour = _baseItem.GetProperty(LayoutField.BorderColour);
                DriveButtonColour(cmdBorderColour, BorderColour);
                txtBorderSize.Text = _baseItem.DisplayBorderSize.ToString();

            }
            txtBorderSize.Enabled = CanSetColour;

            tabBorder.Visible = CanSetColour | CanSetShape;
            cmdBorderColour.Enabled = CanSetColour;
        }

        /// <summary>
        /// A non-empty live font name marks the item as carrying text. Only then are both text tabs
        /// shown and filled; otherwise both are hidden and no text field is read.
        /// </summary>
        protected virtual void PopulateTextProperties()
        {
            string FontName = _baseItem.GetProperty(LayoutField.LiveFontName);
            if (FontName != string.Empty)
            {

                txtTextContent.Text = _baseItem.GetProperty(LayoutField.LiveText);

                #region Text Properties
                bool CanSetTextProperties = _baseItem.CanSet(LayoutField.TextTransparency.ToString());

                tabTextStyle.Visible = true;
                tabTextContent.Visible = true;
                txtTextTransparency.Enabled = CanSetTextProperties;

                //Populate the fontSizes
                comboFontSize.Items.Clear();
                // Sizes are added as strings so that SelectedItem below matches the item's size
                // string by equality. For example, a stored "12" selects the "12" entry only if 12
                // is one of the converter's sizes.
                int[] fontSizes = SizeFieldConverter.FontSizes;
                for (int Count = 0; Count < fontSizes.Length; Count++)
                {
                    int Size = fontSizes[Count];
                    comboFontSize.Items.Add(Size.ToString());
                }

                //Populate the Values
                string FontWeight = _baseItem.GetProperty(LayoutField.LiveFontSize);
                comboFontSize.SelectedItem = FontWeight;

                // FindStringExact ignores case. When the font is not in the list, the index is set
                // to -1, which clears the selection instead of leaving the previous item's font.
                int SelectedFontIndex = comboFontName.ComboBoxEx.FindStringExact(FontName);
                if (SelectedFontIndex >= 0)
                    comboFontName.SelectedIndex = SelectedFontIndex;
                else
                    comboFontName.SelectedIndex = -1;

                string ForeColour = _baseItem.GetProperty(LayoutField.TextForeColour);
                string Bold = _baseItem.GetProperty(LayoutField.LiveFontIsBold);
                string BackColour = _baseItem.GetProperty(LayoutField.TextBackColour);
                string Italic = _baseItem.GetProperty(LayoutField.LiveFontIsItalic);
                string Underline = _baseItem.GetProperty(LayoutField.LiveFontIsUnderline);

                // Only the exact string "False" leaves a box unchecked. An empty string, "True" or
                // "false" in lower case all check it.
                chkItalic.Checked = Italic.Equals(bool.FalseString) ? false : true;
                chkUnderline.Checked = Underline.Equals(bool.FalseString) ? false : true;
                chkBold.Checked = Bold.Equals(bool.FalseString) ? false : true;

                DriveButtonColour(cmdBackColour, BackColour);
                DriveButtonColour(cmdTextColour, ForeColour);
                txtTextTransparency.Text = _baseItem.GetProperty(LayoutField.TextTransparency);

                comboFormat.Items.Clear();

                // With no live format, the text is free to edit and the format list is disabled.
                // With a live format, the content comes from the format, so the text box is
                // locked. The item is cast to ContentTextItem to read its format.
                if (_baseItem.GetProperty(LayoutField.LiveFormat).Equals(string.Empty))
                {
                    comboFormat.Text = string.Empty;
                    txtTextContent.Enabled = true;
                    comboFormat.Enabled = false;
                }
                else
                {
                    txtTextContent.Enabled = false;

                    string[] formats = CustomLiveFieldConverter.GetFormats(_baseItem);
                    comboFormat.Items.AddRange(formats);

                    comboFormat.SelectedItem = ((ContentTextItem)_baseItem).LiveFormat;

                    comboFormat.SelectedIndexChanged += new EventHandler(comboFormat_SelectedIndexChanged);
                    comboFormat.Enabled = true;
                }

                //Populate the alignment combo
                SetupEnumCombo(comboAlignment, LayoutField.TextAlignment);

                //Set the value of the combos to the relevant items;
                SetEnumComboValue(comboAlignment, LayoutField.TextAlignment);

            }
            else
            {
                tabTextStyle.Visible = false;
                tabTextContent.Visible = false;
            }
            #endregion
        }


        /// <summary>
        /// A non-empty ImageShape marks the item as a shape. The fill mode is chosen in this order.
        /// If an image name is set, the Image page is shown. Otherwise, if exactly one of the fore
        /// and back colours has a non-zero ARGB value, the single-colour page shows that colour. If
        /// both are non-zero, the two-colour page shows both colours and the gradient. If both are
        /// zero, no radio button ends up checked.
        /// </summary>
        protected virtual void PopulateImageProperties()
        {
            string CustomContent = _baseItem.GetProperty(LayoutField.ImageShape);
            string ImageFileName = _baseItem.GetProperty(LayoutField.LiveImageName);
            string LiveImageType = _baseItem.GetProperty(LayoutField.LiveImageType);

            // The radio buttons have AutoCheck off, so only code checks them. They are cleared
            // here so that exactly one is set on the return paths below.
            rbImage.Checked = false;
            rb1Colour.Checked = false;
            rb2Colour.Checked = false;

            if (CustomContent.Equals(string.Empty) == false)
            {
                tabImageStyle.Visible = true;

                bool CanSetShape = _baseItem.CanSet(LayoutField.ImageShape.ToString());
                // Colour and opacity editing are allowed by the TextTransparency permission, not
                // by the colour fields.
                bool CanSetColour = _baseItem.CanSet(LayoutField.TextTransparency.ToString());
                bool CanSetImage = _baseItem.CanSet(LayoutField.LiveImageName.ToString());

                SetupEnumCombo(comboShapeType, LayoutField.ImageShape);
                SetEnumComboValue(comboShapeType, LayoutField.ImageShape);

                comboShapeType.Enabled = CanSetShape;

                cmdImageSelect.Enabled = CanSetImage;
                lblImageSelected.Visible = CanSetImage;

                // The opacity box shows the same TextTransparency value as the text-style
                // transparency box.
                txtImageTransparency.Text = _baseItem.GetProperty(LayoutField.TextTransparency);

                lblSingleColour.Enabled = CanSetColour;

                txtImageTransparency.Enabled = CanSetColour;
                rbImage.Enabled = CanSetImage;
                rb1Colour.Enabled = CanSetColour;
                rb2Colour.Enabled = CanSetColour;
                cmdImageSingleColour.Enabled = CanSetColour;

                if (ImageFileName.Equals(string.Empty) == false)
                {
                    // The label shows the item's LiveText rather than the image name.
                    lblImageSelected.Text = _baseItem.GetProperty(LayoutField.LiveText);

                    tabImageDetails.SelectedTab = tabImage;

                    SetupEnumCombo(comboImageFill, LayoutField.LiveImageType);
                    SetEnumComboValue(comboImageFill, LayoutField.LiveImageType);

                    rbImage.Checked = true;
                    return;
                }

                // ToArgb is 0 for Color.Empty and for fully transparent black, so both count as
                // "no colour". For example, an opaque blue fore colour (-16776961) with an empty
                // back colour takes this branch and shows blue.
                if (_baseItem.ForeColour.ToArgb() != 0)
                {
                    if (_baseItem.BackColour.ToArgb() == 0)
                    {
                        rb1Colour.Checked = true;

                        cmdImageSingleColour.BackColor = _baseItem.ForeColour;
                        lblSingleColour.Enabled = _baseItem.CanSet(LayoutField.TextForeColour.ToString());

                        tabImageDetails.SelectedTab = tab1Colour;
                        rb1Colour.Checked = true;
                        return;
                    }
                }

                // Here the back colour is the only colour, and the single-colour label follows the
                // TextBackColour permission instead of TextForeColour.
                if (_baseItem.ForeColour.ToArgb() == 0)
                {
                    if (_baseItem.BackColour.ToArgb() != 0)
                    {
                        rb1Colour.Checked = true;

                        cmdImageSingleColour.BackColor = _baseItem.BackColour;

                        tabImageDetails.SelectedTab = tab1Colour;
                        lblSingleColour.Enabled = _baseItem.CanSet(LayoutField.TextBackColour.ToString());
                        rb1Colour.Checked = true;
                        return;
                    }
                }

                // Both colours are set: the end colour comes from the back colour and the start
                // colour from the fore colour.
                if (_baseItem.ForeColour.ToArgb() != 0)
                {
                    if (_baseItem.BackColour.ToArgb() != 0)
                    {
                        rb2Colour.Checked = true;
                        SetupEnumCombo(comboGradientFill, LayoutField.BackgroundGradient);

                        cmdImageDualColour2.BackColor = _baseItem.BackColour;
                        SetEnumComboValue(comboGradientFill, LayoutField.BackgroundGradient);

                        cmdImageDualColour1.BackColor = _baseItem.ForeColour;

                        tabImageDetails.SelectedTab = tab2Colour;
                        rb2Colour.Checked = true;
                        return;
                    }
                }
            }
            else
                tabImageStyle.Visible = false;
        }

        /// <summary>
        /// The colour text is a signed ARGB integer, as written by ToArgb().ToString(). For
        /// example, "-65536" is opaque red (0xFFFF0000). Empty text leaves the button unchanged.
        /// Non-numeric text makes Int32.Parse throw, which reaches the caller's catch in
        /// SetActiveDisplayItem.
        /// </summary>
        private void DriveButtonColour(Button button, string colourText)
        {
            if (colourText.Equals(string.Empty) == false)
            {
                Color MyColour = Color.FromArgb(Int32.Parse(colourText));
                button.BackColor = MyColour;
            }
        }

        /// <summary>
        /// Replaces any existing entries with the names the converter returns for the property.
        /// </summary>
        private void SetupEnumCombo(ComboBoxEx combo, PropertyType type)
        {
            combo.Items.Clear();
            combo.Items.AddRange(EnumFieldConverter.GetEnumValues(type));
        }

        /// <summary>
        /// The stored value is an id that the converter turns into a display name. If the name is
        /// null or not in the list, the current selection stays. Because only SelectedIndex is set,
        /// SelectedIndexChanged fires only when the index actually changes, so a handler that calls
        /// this after writing the same value does not loop.
        /// </summary>
        private void SetEnumComboValue(ComboBoxEx combo, PropertyType type)
        {
            string SelectedItem = EnumFieldConverter.ConvertIdToName(type, _baseItem.GetProperty(type));

            if (SelectedItem != null)
            {
                int ScanIndex = combo.FindStringExact(SelectedItem);
                if (ScanIndex >= 0)

                    combo.SelectedIndex = ScanIndex;
            }
        }

        /// <summary>
        /// One handler serves all three fill-mode radio buttons. When LiveFilename is set, it does
        /// nothing. Image mode fills in a default image name and fill type only where they are
        /// empty. Single colour clears the image name, keeps a set fore colour and empties the back
        /// colour; if both colours are zero, the fore colour gets the configured default. Two
        /// colours fills each zero colour with the default. The image tab is then repopulated,
        /// which checks the matching radio button.
        /// </summary>
        private void rbImage_Clicked(object sender, System.EventArgs e)
        {
            RadioButton Button = sender as RadioButton;

            if (_baseItem.GetProperty(LayoutField.LiveFilename).Equals(string.Empty) == false)
                return;

            if (Button == rbImage)
            {
                if (_baseItem.GetProperty(LayoutField.LiveImageName) == string.Empty)
                    _baseItem.SetProperty(LayoutField.LiveImageName, MainHandler.Config.ImageBrowseDirectory);

                if (_baseItem.GetProperty(LayoutField.LiveImageType) == string.Empty)
                    _baseItem.SetProperty(LayoutField.LiveImageType, ImageItem.ImageFillType.Fit.ToString());
            }
            else if (Button == rb1Colour)
            {
                // If the fore colour is zero but the back colour is set, neither colour is
                // changed, and the repopulate shows the back colour as the single colour.
                _baseItem.SetProperty(LayoutField.LiveImageName, string.Empty);

                if (_baseItem.ForeColour.ToArgb() != 0)
                    _baseItem.BackColour = Color.Empty;
                else if (_baseItem.BackColour.ToArgb() == 0)
                    _baseItem.ForeColour = Color.FromArgb(MainHandler.Config.DefaultImageColour);
            }
            else
            {
                _baseItem.SetProperty(LayoutField.LiveImageName, string.Empty);

                // For example, when both colours are zero, both get the configured default. Both
                // then count as non-zero, so the repopulate selects the two-colour page.
                if (_baseItem.ForeColour.ToArgb() == 0)
                    _baseItem.ForeColour = Color.FromArgb(MainHandler.Config.DefaultImageColour);

                if (_baseItem.BackColour.ToArgb() == 0)
                    _baseItem.BackColour = Color.FromArgb(MainHandler.Config.DefaultImageColour);
            }

            PopulateImageProperties();
        }

        /// <summary>
        /// The picker drops down 8 pixels below the bottom edge of the button, converted to screen
        /// coordinates.
        /// </summary>
        private void cmdBorderColour_Click(object sender, System.EventArgs e)
        {
            Point ScreenPosition = this.PointToScreen(new Point(cmdBorderColour.Location.X, cmdBorderColour.Location.Y + cmdBorderColour.Height + 8));
            pickBorderColour.Popup(ScreenPosition);
        }

        private void cmdTextColour_Click(object sender, System.EventArgs e)
        {
            Point ScreenPosition = this.PointToScreen(new Point(cmdTextColour.Location.X, cmdTextColour.Location.Y + cmdTextColour.Height + 8));
            pickForeColour.Popup(ScreenPosition);
        }

        private void cmdBackColour_Click(object sender, System.EventArgs e)
        {
            Point ScreenPosition = this.PointToScreen(new Point(cmdBackColour.Location.X, cmdBackColour.Location.Y + cmdBackColour.Height + 8));
            pickBackColour.Popup(ScreenPosition);
        }

        /// <summary>
        /// The colour is stored as its ARGB integer string. The button then shows the item's
        /// BorderColour, not the picked colour directly.
        /// </summary>
        private void pickBorderColour_SelectedColorChanged(object sender, System.EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.BorderColour, pickBorderColour.SelectedColor.ToArgb().ToString());
            cmdBorderColour.BackColor = _baseItem.BorderColour;
        }

        /// <summary>
        /// The size is committed when focus leaves the box. Text that does not parse in the current
        /// culture is ignored and the box is reset to the item's size. For example, "abc" reverts
        /// to the previous value, while "2.5" stores 2.5 and then shows whatever the item kept.
        /// </summary>
        private void txtBorderSize_Leave(object sender, EventArgs e)
        {
            #region
            float size = 0.0f;
            if (float.TryParse(txtBorderSize.Text, out size) == true)
                _baseItem.DisplayBorderSize = size;

            txtBorderSize.Text = _baseItem.DisplayBorderSize.ToString();
            #endregion
        }

        /// <summary>
        /// Writes the chosen format through the ContentTextItem cast, then reselects what the item
        /// stored.
        /// </summary>
        private void comboFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            ((ContentTextItem)_baseItem).LiveFormat = comboFormat.Text;
            comboFormat.SelectedItem = ((ContentTextItem)_baseItem).LiveFormat;
        }

        private void comboAlignment_Click(object sender, EventArgs e)
        {
            string Alignment = EnumFieldConverter.ConvertNameToId(LayoutField.TextAlignment, comboAlignment.Text).ToString();
            _baseItem.SetProperty(LayoutField.TextAlignment, Alignment);
        }

        /// <summary>
        /// Raised for the user's own choice only, not for the selection the populate code sets. The
        /// chosen item is read, as the combo's text can still hold the previous choice here.
        /// </summary>
        private void comboFontName_SelectionChangeCommitted(object sender, EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.LiveFontName, comboFontName.SelectedItem.ToString());
            // Resets the displayed text to the name the item actually stored.
            comboFontName.Text = _baseItem.GetProperty(LayoutField.LiveFontName);
        }

        private void comboFontSize_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Writes the chosen size string and displays the stored one, as the font-name handler
            // does.
            _baseItem.SetProperty(LayoutField.LiveFontSize, comboFontSize.SelectedItem.ToString());
            comboFontSize.Text = _baseItem.GetProperty(LayoutField.LiveFontSize);
        }

        /// <summary>
        /// The fore-colour picker is shared by the text colour, single colour and dual start colour
        /// buttons, so all three are repainted from the item's fore colour.
        /// </summary>
        private void pickTextColour_SelectedColorChanged(object sender, System.EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.TextForeColour, pickForeColour.SelectedColor.ToArgb().ToString());
            cmdTextColour.BackColor = _baseItem.ForeColour;
            cmdImageSingleColour.BackColor = _baseItem.ForeColour;

            cmdImageDualColour1.BackColor = _baseItem.ForeColour;
        }

        /// <summary>
        /// The back-colour picker is shared by the text background and dual end colour buttons.
        /// </summary>
        private void pickBackColour_SelectedColorChanged(object sender, System.EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.TextBackColour, pickBackColour.SelectedColor.ToArgb().ToString());
            cmdBackColour.BackColor = _baseItem.BackColour;
            cmdImageDualColour2.BackColor = _baseItem.BackColour;
        }

        /// <summary>
        /// Works like the border size box: the width is committed on leave, and invalid text
        /// reverts to the item's width.
        /// </summary>
        private void txtWidth_Leave(object sender, EventArgs e)
        {
            #region
            float width = 0.0f;
            if (float.TryParse(txtWidth.Text, out width) == true)
                _baseItem.DisplayWidth = width;

            txtWidth.Text = _baseItem.DisplayWidth.ToString();
            #endregion
        }

        /// <summary>
        /// Invalid text reverts to the item's current height.
        /// </summary>
        private void txtHeight_Leave(object sender, EventArgs e)
        {
            #region
            float height = 0.0f;
            if (float.TryParse(txtHeight.Text, out height) == true)
                _baseItem.DisplayHeight = height;

            txtHeight.Text = _baseItem.DisplayHeight.ToString();
            #endregion
        }

        /// <summary>
        /// Invalid text reverts to the item's current X location.
        /// </summary>
        private void txtLocationX_Leave(object sender, EventArgs e)
        {
            #region
            float posX = 0.0f;
            if (float.TryParse(txtLocationX.Text, out posX) == true)
                _baseItem.DisplayLocationX = posX;

            txtLocationX.Text = _baseItem.DisplayLocationX.ToString();
            #endregion
        }

        /// <summary>
        /// Invalid text reverts to the item's current Y location.
        /// </summary>
        private void txtLocationY_Leave(object sender, EventArgs e)
        {
            #region
            float posY = 0.0f;
            if (float.TryParse(txtLocationY.Text, out posY) == true)
                _baseItem.DisplayLocationY = posY;

            txtLocationY.Text = _baseItem.DisplayLocationY.ToString();
            #endregion
        }

        /// <summary>
        /// The text is passed unparsed. Reading it back shows what the item accepted or normalised.
        /// </summary>
        private void txtTextTransparency_Leave(object sender, EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.TextTransparency, txtTextTransparency.Text);
            txtTextTransparency.Text = _baseItem.GetProperty(LayoutField.TextTransparency);
        }

        /// <summary>
        /// The content is committed on leave. This box is disabled when the item has a live format.
        /// </summary>
        private void txtTextContent_Leave(object sender, EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.LiveText, txtTextContent.Text);
            txtTextContent.Text = _baseItem.GetProperty(LayoutField.LiveText);
        }

        /// <summary>
        /// Opens the shared fore-colour picker, so a choice here goes through
        /// pickTextColour_SelectedColorChanged and sets the text fore colour.
        /// </summary>
        private void cmdImageDualColour1_Click(object sender, EventArgs e)
        {
            Point ScreenPosition = this.PointToScreen(new Point(cmdTextColour.Location.X, cmdTextColour.Location.Y + cmdTextColour.Height + 8));
            pickForeColour.Popup(ScreenPosition);
        }

        /// <summary>
        /// Opens the shared back-colour picker, so a choice here sets the text back colour.
        /// </summary>
        private void cmdImageDualColour2_Click(object sender, EventArgs e)
        {
            Point ScreenPosition = this.PointToScreen(new Point(cmdTextColour.Location.X, cmdTextColour.Location.Y + cmdTextColour.Height + 8));
            pickBackColour.Popup(ScreenPosition);
        }

        /// <summary>
        /// The single-colour button always edits the fore colour through the fore-colour picker.
        /// </summary>
        private void cmdImageSingleColour_Click(object sender, EventArgs e)
        {
            Point ScreenPosition = this.PointToScreen(new Point(cmdTextColour.Location.X, cmdTextColour.Location.Y + cmdTextColour.Height + 8));
            pickForeColour.Popup(ScreenPosition);
        }

        /// <summary>
        /// The combo's display name is converted to its id and stored, then the combo is reselected
        /// from the stored id.
        /// </summary>
        private void comboGradientFill_SelectedIndexChanged(object sender, EventArgs e)
        {
            string Fill = EnumFieldConverter.ConvertNameToId(LayoutField.BackgroundGradient, comboGradientFill.Text).ToString();

            _baseItem.SetProperty(LayoutField.BackgroundGradient, Fill);
            SetEnumComboValue(comboGradientFill, LayoutField.BackgroundGradient);
        }

        private void comboImageFill_SelectedIndexChanged(object sender, EventArgs e)
        {
            string Fill = EnumFieldConverter.ConvertNameToId(LayoutField.LiveImageType, comboImageFill.Text).ToString();

            _baseItem.SetProperty(LayoutField.LiveImageType, Fill);
            SetEnumComboValue(comboImageFill, LayoutField.LiveImageType);

        }

        /// <summary>
        /// The shape name is stored as its id, so the item keeps ids and the combo shows names.
        /// </summary>
        private void comboShapeType_SelectedIndexChanged(object sender, EventArgs e)
        {
            string Shape = EnumFieldConverter.ConvertNameToId(LayoutField.ImageShape, comboShapeType.Text).ToString();

            _baseItem.SetProperty(LayoutField.ImageShape, Shape);
            SetEnumComboValue(comboShapeType, LayoutField.ImageShape);
        }

        /// <summary>
        /// Writes the same TextTransparency field as the text-style transparency box, so the two
        /// boxes edit one value.
        /// </summary>
        private void txtImageTransparency_Leave(object sender, EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.TextTransparency, txtImageTransparency.Text);
            txtImageTransparency.Text = _baseItem.GetProperty(LayoutField.TextTransparency);
        }

        /// <summary>
        /// Does nothing for a locked item. The dialog opens on the current image name. On OK the
        /// selection is stored and the label is refreshed from LiveText. Focus returns to the
        /// parent control on both OK and cancel, and exceptions are logged.
        /// </summary>
        private void cmdImageSelect_Click(object sender, EventArgs e)
        {
            try
            {
                if (_baseItem.Locked == false)
                { //Open the Image Editor Dialogue
                    ImageEditorForm ImageDialogue = new ImageEditorForm(_baseItem.GetProperty(LayoutField.LiveImageName));

                    if (ImageDialogue.ShowDialog() == DialogResult.OK)
                    {
                        string selectedImage = ImageDialogue.GetSelectedImage();
                        _baseItem.SetProperty(LayoutField.LiveImageName, selectedImage);

                        lblImageSelected.Text = _baseItem.GetProperty(LayoutField.LiveText);
                    }

                    _parentControl.Focus();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Stores the opposite of the current check state, then mirrors the stored value back.
        /// bool.Parse accepts "True" or "False" in any case and throws on anything else.
        /// </summary>
        private void chkBold_Click(object sender, EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.LiveFontIsBold, (chkBold.Checked == false).ToString());
            chkBold.Checked = bool.Parse(_baseItem.GetProperty(LayoutField.LiveFontIsBold));
        }

        private void chkItalic_Click(object sender, EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.LiveFontIsItalic, (chkItalic.Checked == false).ToString());
            chkItalic.Checked = bool.Parse(_baseItem.GetProperty(LayoutField.LiveFontIsItalic));
        }

        private void chkUnderline_Click(object sender, EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.LiveFontIsUnderline, (chkUnderline.Checked == false).ToString());
            chkUnderline.Checked = bool.Parse(_baseItem.GetProperty(LayoutField.LiveFontIsUnderline));
        }

        /// <summary>
        /// Color.Empty has ARGB 0, so "0" is stored and the button shows Color.FromArgb(0), which
        /// is transparent black.
        /// </summary>
        private void cmdClearBackColour_Click(object sender, EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.TextBackColour, Color.Empty.ToArgb().ToString());
            cmdBackColour.BackColor = Color.FromArgb(int.Parse(_baseItem.GetProperty(LayoutField.TextBackColour)));
        }

        /// <summary>
        /// Cancelling the close keeps the instance, its handlers and its state alive for the next
        /// ShowDialogParent.
        /// </summary>
        private void PropertiesPopup_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// Moving focus to the tab control makes the focused text box lose focus, so its Leave
        /// handler commits any pending edit.
        /// </summary>
        private void Panel_Click(object sender, EventArgs e)
        {
            tabControl.Focus();
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Load runs once, before the form is first shown. Wiring the handlers here attaches each
        /// one once, even though the form is hidden and shown many times.
        /// </summary>
        private void PropertiesPopup_Load(object sender, EventArgs e)
        {
            PagePanel.ApplyPanelStyle(tabPanelSize);
            PagePanel.ApplyPanelStyle(tabPanelContents);
            PagePanel.ApplyPanelStyle(tabPanelBorder);
            PagePanel.ApplyPanelStyle(tabPanelTextStyle);
            PagePanel.ApplyPanelStyle(tabPanelImageStyle);
            PagePanel.ApplyPanelStyle(tabControlPanel1Colour);
            PagePanel.ApplyPanelStyle(tabControlPanel2Colour);
            PagePanel.ApplyPanelStyle(tabControlPanelImage);

            pickBorderColour.SelectedColorChanged += new EventHandler(pickBorderColour_SelectedColorChanged);
            txtBorderSize.Leave += new EventHandler(txtBorderSize_Leave);
            comboAlignment.SelectedIndexChanged += new EventHandler(comboAlignment_SelectedIndexChanged);

            cmdTextColour.Click += new EventHandler(cmdTextColour_Click);
            comboGradientFill.SelectedIndexChanged += new EventHandler(comboGradientFill_SelectedIndexChanged);
            pickBackColour.SelectedColorChanged += new EventHandler(pickBackColour_SelectedColorChanged);
            cmdBackColour.Click += new EventHandler(cmdBackColour_Click);
            cmdClearBackColour.Click += new EventHandler(cmdClearBackColour_Click);
            comboShapeType.SelectedIndexChanged += new EventHandler(comboShapeType_SelectedIndexChanged);
            pickForeColour.SelectedColorChanged += new EventHandler(pickTextColour_SelectedColorChanged);
            txtLocationX.Leave += new EventHandler(txtLocationX_Leave);
            txtHeight.Leave += new EventHandler(txtHeight_Leave);
            // The font combos use SelectionChangeCommitted on the inner ComboBoxEx, so the
            // selection set by PopulateTextProperties is not written back to the item.
            comboFontSize.ComboBoxEx.SelectionChangeCommitted += new EventHandler(comboFontSize_SelectionChangeCommitted);
            comboFontName.ComboBoxEx.SelectionChangeCommitted += new EventHandler(comboFontName_SelectionChangeCommitted);
            txtLocationY.Leave += new EventHandler(txtLocationY_Leave);
            cmdBorderColour.Click += new EventHandler(cmdBorderColour_Click);
            comboImageFill.SelectedIndexChanged += new EventHandler(comboImageFill_SelectedIndexChanged);
            txtImageTransparency.Leave += new EventHandler(txtImageTransparency_Leave);
            cmdImageSingleColour.Click += new EventHandler(cmdImageSingleColour_Click);
            comboBorderLine.SelectedIndexChanged += new EventHandler(comboBorderLine_SelectedIndexChanged);
            chkBold.Click += new EventHandler(chkBold_Click);
            chkItalic.Click += new EventHandler(chkItalic_Click);
            chkUnderline.Click += new EventHandler(chkUnderline_Click);
            cmdImageDualColour1.Click += new EventHandler(cmdImageDualColour1_Click);
            cmdImageDualColour2.Click += new EventHandler(cmdImageDualColour2_Click);
            tabPanelTextStyle.Click += new EventHandler(Panel_Click);
            tabPanelImageStyle.Click += new EventHandler(Panel_Click);
            tabPanelBorder.Click += new EventHandler(Panel_Click);
            txtTextTransparency.Leave += new EventHandler(txtTextTransparency_Leave);
            txtWidth.Leave += new EventHandler(txtWidth_Leave);
            tabPanelSize.Click += new EventHandler(Panel_Click);
            tabPanelContents.Click += new EventHandler(Panel_Click);
            // All three fill-mode radio buttons share rbImage_Clicked, which tells them apart by
            // the sender.
            rbImage.Click += new EventHandler(rbImage_Clicked);
            rb1Colour.Click += new EventHandler(rbImage_Clicked);
            rb2Colour.Click += new EventHandler(rbImage_Clicked);
            cmdImageSelect.Click += new EventHandler(cmdImageSelect_Click);
            txtTextContent.Leave += new EventHandler(txtTextContent_Leave);
            cmdClose.Click += new EventHandler(cmdClose_Click);
        }

        /// <summary>
        /// Stores the combo text as the line style, then shows the item's BorderStyle as text.
        /// </summary>
        private void comboBorderLine_SelectedIndexChanged(object sender, EventArgs e)
        {
            _baseItem.SetProperty(LayoutField.BorderStyle, comboBorderLine.Text);
            comboBorderLine.Text = _baseItem.BorderStyle.ToString();
        }

        /// <summary>
        /// Also fires when a populate call changes the selection through SetEnumComboValue. It then
        /// writes back the id that was just read, which leaves the item unchanged.
        /// </summary>
        private void comboAlignment_SelectedIndexChanged(object sender, EventArgs e)
        {
            string Alignment = EnumFieldConverter.ConvertNameToId(LayoutField.TextAlignment, comboAlignment.Text).ToString();

            _baseItem.SetProperty(LayoutField.TextAlignment, Alignment);
            SetEnumComboValue(comboAlignment, LayoutField.TextAlignment);
        }

        /// <summary>
        /// Records the time of each key message on the shared keyboard handler. Any exception from
        /// that is swallowed, so key processing always continues to the base class.
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message msg)
        {
            try
            {
                Zalleren.ApplicationShared.GlobalKeyboardHandler.UserLastActive = DateTime.Now;
            }
            catch
            {
            }
            return base.ProcessKeyPreview(ref msg);

        }

        #endregion

        #region Dispose
        /// <summary>
        /// The components container owns the tab items created with it, so disposing it releases
        /// them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private DevComponents.DotNetBar.TabControl tabControl;
        private DevComponents.DotNetBar.TabControlPanel tabPanelSize;
        private TextBox txtLocationY;
        private TextBox txtHeight;
        private TextBox txtLocationX;
        private TextBox txtWidth;
        private Label lblLocationY;
        private Label lblLocationX;
        private Label lblHeight;
        private Label lblWidth;
        private TabItem tabSize;
        private DevComponents.DotNetBar.TabControlPanel tabPanelContents;
        private TextBox txtTextContent;
        private Label label13;
        private Label label14;
        private DevComponents.DotNetBar.TabControlPanel tabPanelBorder;
        private Label label6;
        private Label label7;
        private Label label8;
        private TabItem tabBorder;
        private DevComponents.DotNetBar.TabControlPanel tabPanelTextStyle;
        private TabItem tabTextStyle;
        private ComboBoxItem comboBoxItem1;
        private ComboBoxItem comboBoxItem5;
        private ItemPanel itemPanel1;
        private ColorPickerDropDown pickBorderColour;
        private ColorPickerDropDown colorPickerDropDown1;
        private ComboBoxItem comboBoxItem2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel5;
        private DevComponents.DotNetBar.TabControlPanel tabPanelImageStyle;
        private TabItem tabImageStyle;
        private Label label19;
        public TabItem tabTextContent;
        private RadioButton rb2Colour;
        private RadioButton rb1Colour;
        private RadioButton rbImage;
        private Label lblShapeType;
        private TextBoxX txtImageTransparency;
        private Label lblTransparency;
        private TextBoxX txtTextTransparency;
        private Label label5;
        private ComboBoxEx comboShapeType;
        private DevComponents.Editors.ComboItem comboItem1;
        private DevComponents.Editors.ComboItem comboItem2;
        private DevComponents.Editors.ComboItem comboItem3;
        /// <summary>
        /// Its tabs are not visible (TabsVisible is false), so only PopulateImageProperties
        /// switches its pages.
        /// </summary>
        private DevComponents.DotNetBar.TabControl tabImageDetails;
        private TabItem imageTab;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanelImage;
        private TabItem tabImage;
        private Label label17;
        private Label lblImageDescriptor;
        private ComboBoxEx comboImageFill;
        private TextBoxX txtBorderSize;
        private Button cmdImageSelect;
        private ItemPanel itemPanel5;
        private Label label10;
        private Label label12;
        private ItemContainer itemContainer23;
        private ItemContainer itemContainer9;
        private ComboBoxItem comboFontName;
        private ItemContainer itemContainer10;
        private ComboBoxItem comboFontSize;
        private ButtonItem chkBold;
        private ButtonItem chkItalic;
        private ButtonItem chkUnderline;
        private ColorPickerDropDown pickBackColour;
        private ColorPickerDropDown pickForeColour;
        private Button cmdTextColour;
        private Button cmdBackColour;
        private Button cmdBorderColour;
        private Button cmdClearBackColour;
        private PanelEx panelEx1;
        private Label label11;
        private PanelEx panelEx2;
        private Label label18;
        private PanelEx panelBack;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel2Colour;
        private ComboBoxEx comboGradientFill;
        private Label label21;
        private Button cmdImageDualColour1;
        private Button cmdImageDualColour2;
        private Label label22;
        private Label label23;
        private TabItem tab2Colour;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel1Colour;
        private Button cmdImageSingleColour;
        private Label lblSingleColour;
        private TabItem tab1Colour;
        private Button cmdClose;
        private ComboBoxEx comboAlignment;
        private ComboBoxEx comboFormat;
        private ComboLineStyle comboBorderLine;
        private Label lblImageSelected;

        /// <summary>
        /// Builds every control, nests the controls into the tab panels and the panels into
        /// panelBack, and sets sizes and colours. Layout is suspended on each container during
        /// construction and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesPopup));
            this.tabControl = new DevComponents.DotNetBar.TabControl();
            this.tabPanelTextStyle = new DevComponents.DotNetBar.TabControlPanel();
            this.panelEx1 = new DevComponents.DotNetBar.PanelEx();
            this.label11 = new System.Windows.Forms.Label();
            this.txtTextTransparency = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label5 = new System.Windows.Forms.Label();
            this.cmdTextColour = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.panelEx2 = new DevComponents.DotNetBar.PanelEx();
            this.label18 = new System.Windows.Forms.Label();
            this.cmdClearBackColour = new System.Windows.Forms.Button();
            this.cmdBackColour = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.itemPanel5 = new DevComponents.DotNetBar.ItemPanel();
            this.itemContainer23 = new DevComponents.DotNetBar.ItemContainer();
            this.itemContainer9 = new DevComponents.DotNetBar.ItemContainer();
            this.comboFontName = new DevComponents.DotNetBar.ComboBoxItem();
            this.itemContainer10 = new DevComponents.DotNetBar.ItemContainer();
            this.comboFontSize = new DevComponents.DotNetBar.ComboBoxItem();
            this.chkBold = new DevComponents.DotNetBar.ButtonItem();
            this.chkItalic = new DevComponents.DotNetBar.ButtonItem();
            this.chkUnderline = new DevComponents.DotNetBar.ButtonItem();
            this.pickBackColour = new DevComponents.DotNetBar.ColorPickerDropDown();
            this.pickForeColour = new DevComponents.DotNetBar.ColorPickerDropDown();
            this.tabTextStyle = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabPanelImageStyle = new DevComponents.DotNetBar.TabControlPanel();
            this.tabImageDetails = new DevComponents.DotNetBar.TabControl();
            this.tabControlPanelImage = new DevComponents.DotNetBar.TabControlPanel();
            this.lblImageSelected = new System.Windows.Forms.Label();
            this.cmdImageSelect = new System.Windows.Forms.Button();
            this.label17 = new System.Windows.Forms.Label();
            this.lblImageDescriptor = new System.Windows.Forms.Label();
            this.comboImageFill = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.comboItem1 = new DevComponents.Editors.ComboItem();
            this.comboItem2 = new DevComponents.Editors.ComboItem();
            this.comboItem3 = new DevComponents.Editors.ComboItem();
            this.tabImage = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabControlPanel2Colour = new DevComponents.DotNetBar.TabControlPanel();
            this.comboGradientFill = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.label21 = new System.Windows.Forms.Label();
            this.cmdImageDualColour1 = new System.Windows.Forms.Button();
            this.cmdImageDualColour2 = new System.Windows.Forms.Button();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.tab2Colour = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabControlPanel1Colour = new DevComponents.DotNetBar.TabControlPanel();
            this.cmdImageSingleColour = new System.Windows.Forms.Button();
            this.lblSingleColour = new System.Windows.Forms.Label();
            this.tab1Colour = new DevComponents.DotNetBar.TabItem(this.components);
            this.comboShapeType = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.lblShapeType = new System.Windows.Forms.Label();
            this.txtImageTransparency = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.lblTransparency = new System.Windows.Forms.Label();
            this.rb2Colour = new System.Windows.Forms.RadioButton();
            this.rb1Colour = new System.Windows.Forms.RadioButton();
            this.rbImage = new System.Windows.Forms.RadioButton();
            this.tabImageStyle = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabPanelSize = new DevComponents.DotNetBar.TabControlPanel();
            this.txtLocationY = new System.Windows.Forms.TextBox();
            this.txtHeight = new System.Windows.Forms.TextBox();
            this.txtLocationX = new System.Windows.Forms.TextBox();
            this.txtWidth = new System.Windows.Forms.TextBox();
            this.lblLocationY = new System.Windows.Forms.Label();
            this.lblLocationX = new System.Windows.Forms.Label();
            this.lblHeight = new System.Windows.Forms.Label();
            this.lblWidth = new System.Windows.Forms.Label();
            this.tabSize = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabPanelContents = new DevComponents.DotNetBar.TabControlPanel();
            this.comboAlignment = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.comboFormat = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.label19 = new System.Windows.Forms.Label();
            this.txtTextContent = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.tabTextContent = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabPanelBorder = new DevComponents.DotNetBar.TabControlPanel();
            this.comboBorderLine = new ComboLineStyle();
            this.cmdBorderColour = new System.Windows.Forms.Button();
            this.txtBorderSize = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.itemPanel1 = new DevComponents.DotNetBar.ItemPanel();
            this.pickBorderColour = new DevComponents.DotNetBar.ColorPickerDropDown();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tabBorder = new DevComponents.DotNetBar.TabItem(this.components);
            this.tabControlPanel5 = new DevComponents.DotNetBar.TabControlPanel();
            this.comboBoxItem1 = new DevComponents.DotNetBar.ComboBoxItem();
            this.comboBoxItem5 = new DevComponents.DotNetBar.ComboBoxItem();
            this.colorPickerDropDown1 = new DevComponents.DotNetBar.ColorPickerDropDown();
            this.comboBoxItem2 = new DevComponents.DotNetBar.ComboBoxItem();
            this.imageTab = new DevComponents.DotNetBar.TabItem(this.components);
            this.panelBack = new DevComponents.DotNetBar.PanelEx();
            this.cmdClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabPanelTextStyle.SuspendLayout();
            this.panelEx1.SuspendLayout();
            this.panelEx2.SuspendLayout();
            this.tabPanelImageStyle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabImageDetails)).BeginInit();
            this.tabImageDetails.SuspendLayout();
            this.tabControlPanelImage.SuspendLayout();
            this.tabControlPanel2Colour.SuspendLayout();
            this.tabControlPanel1Colour.SuspendLayout();
            this.tabPanelSize.SuspendLayout();
            this.tabPanelContents.SuspendLayout();
            this.tabPanelBorder.SuspendLayout();
            this.panelBack.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.BackColor = System.Drawing.Color.Transparent;
            this.tabControl.CanReorderTabs = true;
            this.tabControl.ColorScheme.TabBackground2 = System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(180)))), ((int)(((byte)(181)))));
            this.tabControl.ColorScheme.TabItemBackgroundColorBlend.AddRange(new DevComponents.DotNetBar.BackgroundColorBlend[] {
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(182)))), ((int)(((byte)(183)))), ((int)(((byte)(184))))), 0F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(185)))), ((int)(((byte)(106)))), ((int)(((byte)(186))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(187)))), ((int)(((byte)(97))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(182)))), ((int)(((byte)(119)))), ((int)(((byte)(101))))), 1F)});
            this.tabControl.ColorScheme.TabItemHotBackgroundColorBlend.AddRange(new DevComponents.DotNetBar.BackgroundColorBlend[] {
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(189)))), ((int)(((byte)(190))))), 0F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(105)))), ((int)(((byte)(191))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(180)))), ((int)(((byte)(192))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(183)))), ((int)(((byte)(193))))), 1F)});
            this.tabControl.ColorScheme.TabItemSelectedBackgroundColorBlend.AddRange(new DevComponents.DotNetBar.BackgroundColorBlend[] {
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.White, 0F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(189)))), ((int)(((byte)(194))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(189)))), ((int)(((byte)(194))))), 0.45F),
            new DevComponents.DotNetBar.BackgroundColorBlend(System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(189)))), ((int)(((byte)(194))))), 1F)});
            this.tabControl.ColorScheme.TabPanelBackground = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabControl.Controls.Add(this.tabControlPanel5);
            this.tabControl.Controls.Add(this.tabPanelTextStyle);
            this.tabControl.Controls.Add(this.tabPanelImageStyle);
            this.tabControl.Controls.Add(this.tabPanelSize);
            this.tabControl.Controls.Add(this.tabPanelContents);
            this.tabControl.Controls.Add(this.tabPanelBorder);
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedTabFont = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Bold);
            this.tabControl.SelectedTabIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(197, 198);
            this.tabControl.Style = DevComponents.DotNetBar.eTabStripStyle.Office2007Dock;
            this.tabControl.TabIndex = 1;
            this.tabControl.TabLayoutType = DevComponents.DotNetBar.eTabLayoutType.FixedWithNavigationBox;
            this.tabControl.Tabs.Add(this.tabTextContent);
            this.tabControl.Tabs.Add(this.tabSize);
            this.tabControl.Tabs.Add(this.tabImageStyle);
            this.tabControl.Tabs.Add(this.tabBorder);
            this.tabControl.Tabs.Add(this.tabTextStyle);
            this.tabControl.Text = "tabControl3";
            // 
            // tabPanelTextStyle
            // 
            this.tabPanelTextStyle.Controls.Add(this.label12);
            this.tabPanelTextStyle.Controls.Add(this.panelEx2);
            this.tabPanelTextStyle.Controls.Add(this.itemPanel5);
            this.tabPanelTextStyle.Controls.Add(this.panelEx1);
            this.tabPanelTextStyle.Controls.Add(this.label10);
            this.tabPanelTextStyle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPanelTextStyle.Location = new System.Drawing.Point(0, 199);
            this.tabPanelTextStyle.Name = "tabPanelTextStyle";
            this.tabPanelTextStyle.Padding = new System.Windows.Forms.Padding(1);
            this.tabPanelTextStyle.Size = new System.Drawing.Size(197, 200);
            this.tabPanelTextStyle.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabPanelTextStyle.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(201)))), ((int)(((byte)(202)))));
            this.tabPanelTextStyle.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabPanelTextStyle.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(204)))), ((int)(((byte)(185)))));
            this.tabPanelTextStyle.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right) 
            | DevComponents.DotNetBar.eBorderSide.Bottom)));
            this.tabPanelTextStyle.Style.BorderWidth = 0;
            this.tabPanelTextStyle.Style.GradientAngle = 90;
            this.tabPanelTextStyle.TabIndex = 4;
            this.tabPanelTextStyle.TabItem = this.tabTextStyle;
            // 
            // panelEx1
            // 
            this.panelEx1.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelEx1.Controls.Add(this.label11);
            this.panelEx1.Controls.Add(this.txtTextTransparency);
            this.panelEx1.Controls.Add(this.label5);
            this.panelEx1.Controls.Add(this.cmdTextColour);
            this.panelEx1.Location = new System.Drawing.Point(60, 205);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new System.Drawing.Size(206, 207);
            this.panelEx1.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx1.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.panelEx1.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(131)))), ((int)(((byte)(209)))));
            this.panelEx1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx1.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.panelEx1.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelEx1.Style.GradientAngle = 90;
            this.panelEx1.TabIndex = 210;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.BackColor = System.Drawing.Color.Transparent;
            this.label11.Location = new System.Drawing.Point(20, 107);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(70, 62);
            this.label11.TabIndex = 65;
            this.label11.Tag = "Colour:";
            this.label11.Text = "Colour:";
            // 
            // txtTextTransparency
            // 
            this.txtTextTransparency.Border.Class = "TextBoxBorder";
            this.txtTextTransparency.Location = new System.Drawing.Point(123, 134);
            this.txtTextTransparency.Name = "txtTextTransparency";
            this.txtTextTransparency.Size = new System.Drawing.Size(73, 42);
            this.txtTextTransparency.TabIndex = 211;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Location = new System.Drawing.Point(20, 102);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(212, 62);
            this.label5.TabIndex = 213;
            this.label5.Tag = "Transparency (%):";
            this.label5.Text = "Transparency (%):";
            // 
            // cmdTextColour
            // 
            this.cmdTextColour.Location = new System.Drawing.Point(214, 69);
            this.cmdTextColour.Name = "cmdTextColour";
            this.cmdTextColour.Size = new System.Drawing.Size(73, 59);
            this.cmdTextColour.TabIndex = 55;
            this.cmdTextColour.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.BackColor = System.Drawing.Color.Transparent;
            this.label10.Location = new System.Drawing.Point(100, 215);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(70, 62);
            this.label10.TabIndex = 134;
            this.label10.Tag = "Fill:";
            this.label10.Text = "Fill:";
            // 
            // panelEx2
            // 
            this.panelEx2.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelEx2.Controls.Add(this.label18);
            this.panelEx2.Controls.Add(this.cmdClearBackColour);
            this.panelEx2.Controls.Add(this.cmdBackColour);
            this.panelEx2.Location = new System.Drawing.Point(84, 205);
            this.panelEx2.Name = "panelEx2";
            this.panelEx2.Size = new System.Drawing.Size(206, 207);
            this.panelEx2.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx2.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.panelEx2.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(131)))), ((int)(((byte)(209)))));
            this.panelEx2.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx2.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.panelEx2.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelEx2.Style.GradientAngle = 90;
            this.panelEx2.TabIndex = 216;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.BackColor = System.Drawing.Color.Transparent;
            this.label18.Location = new System.Drawing.Point(20, 107);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(92, 62);
            this.label18.TabIndex = 65;
            this.label18.Tag = "Colour:";
            this.label18.Text = "Colour:";
            // 
            // cmdClearBackColour
            // 
            this.cmdClearBackColour.Location = new System.Drawing.Point(40, 134);
            this.cmdClearBackColour.Name = "cmdClearBackColour";
            this.cmdClearBackColour.Size = new System.Drawing.Size(148, 59);
            this.cmdClearBackColour.TabIndex = 55;
            this.cmdClearBackColour.Tag = "Clear";
            this.cmdClearBackColour.Text = "Clear";
            this.cmdClearBackColour.UseVisualStyleBackColor = true;
            // 
            // cmdBackColour
            // 
            this.cmdBackColour.Location = new System.Drawing.Point(217, 69);
            this.cmdBackColour.Name = "cmdBackColour";
            this.cmdBackColour.Size = new System.Drawing.Size(73, 59);
            this.cmdBackColour.TabIndex = 102;
            this.cmdBackColour.UseVisualStyleBackColor = true;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.BackColor = System.Drawing.Color.Transparent;
            this.label12.Location = new System.Drawing.Point(100, 112);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(218, 62);
            this.label12.TabIndex = 219;
            this.label12.Tag = "Background Colour:";
            this.label12.Text = "Background Colour:";
            // 
            // itemPanel5
            // 
            this.itemPanel5.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.itemPanel5.BackgroundStyle.BackColor = System.Drawing.Color.Transparent;
            this.itemPanel5.BackgroundStyle.BorderBottomWidth = 1;
            this.itemPanel5.BackgroundStyle.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(84)))), ((int)(((byte)(90)))));
            this.itemPanel5.BackgroundStyle.BorderLeftWidth = 1;
            this.itemPanel5.BackgroundStyle.BorderRightWidth = 1;
            this.itemPanel5.BackgroundStyle.BorderTopWidth = 1;
            this.itemPanel5.BackgroundStyle.Class = "";
            this.itemPanel5.BackgroundStyle.PaddingBottom = 1;
            this.itemPanel5.BackgroundStyle.PaddingLeft = 1;
            this.itemPanel5.BackgroundStyle.PaddingRight = 1;
            this.itemPanel5.BackgroundStyle.PaddingTop = 1;
            this.itemPanel5.ContainerControlProcessDialogKey = true;
            this.itemPanel5.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainer23,
            this.pickBackColour,
            this.pickForeColour});
            this.itemPanel5.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemPanel5.LicenseKey = "";
            this.itemPanel5.Location = new System.Drawing.Point(123, 78);
            this.itemPanel5.Name = "itemPanel5";
            this.itemPanel5.Size = new System.Drawing.Size(220, 221);
            this.itemPanel5.TabIndex = 52;
            this.itemPanel5.Text = "itemPanel5";
            // 
            // itemContainer23
            // 
            // 
            // 
            // 
            this.itemContainer23.BackgroundStyle.Class = "";
            this.itemContainer23.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer23.Name = "itemContainer23";
            this.itemContainer23.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainer9,
            this.itemContainer10});
            // 
            // itemContainer9
            // 
            // 
            // 
            // 
            this.itemContainer9.BackgroundStyle.Class = "";
            this.itemContainer9.Name = "itemContainer9";
            this.itemContainer9.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.comboFontName});
            // 
            // comboFontName
            // 
            this.comboFontName.ComboWidth = 182;
            this.comboFontName.DropDownHeight = 93;
            this.comboFontName.DropDownWidth = 138;
            this.comboFontName.FontCombo = true;
            this.comboFontName.ItemHeight = 33;
            this.comboFontName.Name = "comboFontName";
            // 
            // itemContainer10
            // 
            // 
            // 
            // 
            this.itemContainer10.BackgroundStyle.Class = "";
            this.itemContainer10.Name = "itemContainer10";
            this.itemContainer10.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.comboFontSize,
            this.chkBold,
            this.chkItalic,
            this.chkUnderline});
            // 
            // comboFontSize
            // 
            this.comboFontSize.ComboWidth = 74;
            this.comboFontSize.DropDownHeight = 93;
            this.comboFontSize.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.FarLeft;
            this.comboFontSize.ItemHeight = 62;
            this.comboFontSize.Name = "comboFontSize";
            // 
            // chkBold
            // 
            this.chkBold.Icon = ((System.Drawing.Icon)(resources.GetObject("chkBold.Icon")));
            this.chkBold.Name = "chkBold";
            this.chkBold.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlB);
            this.chkBold.Text = "buttonItem4";
            // 
            // chkItalic
            // 
            this.chkItalic.Icon = ((System.Drawing.Icon)(resources.GetObject("chkItalic.Icon")));
            this.chkItalic.Name = "chkItalic";
            this.chkItalic.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlI);
            this.chkItalic.Text = "buttonItem5";
            // 
            // chkUnderline
            // 
            this.chkUnderline.Icon = ((System.Drawing.Icon)(resources.GetObject("chkUnderline.Icon")));
            this.chkUnderline.Name = "chkUnderline";
            this.chkUnderline.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlU);
            this.chkUnderline.Text = "U";
            // 
            // pickBackColour
            // 
            this.pickBackColour.Enabled = false;
            this.pickBackColour.HotForeColor = System.Drawing.Color.Transparent;
            this.pickBackColour.HotTrackingStyle = DevComponents.DotNetBar.eHotTrackingStyle.Image;
            this.pickBackColour.Name = "pickBackColour";
            this.pickBackColour.Visible = false;
            // 
            // pickForeColour
            // 
            this.pickForeColour.Enabled = false;
            this.pickForeColour.HotForeColor = System.Drawing.Color.Transparent;
            this.pickForeColour.HotTrackingStyle = DevComponents.DotNetBar.eHotTrackingStyle.Image;
            this.pickForeColour.Name = "pickForeColour";
            this.pickForeColour.Visible = false;
            // 
            // tabTextStyle
            // 
            this.tabTextStyle.AttachedControl = this.tabPanelTextStyle;
            this.tabTextStyle.Name = "tabTextStyle";
            this.tabTextStyle.Text = "Text Style";
            // 
            // tabPanelImageStyle
            // 
            this.tabPanelImageStyle.Controls.Add(this.lblTransparency);
            this.tabPanelImageStyle.Controls.Add(this.rb2Colour);
            this.tabPanelImageStyle.Controls.Add(this.rb1Colour);
            this.tabPanelImageStyle.Controls.Add(this.rbImage);
            this.tabPanelImageStyle.Controls.Add(this.tabImageDetails);
            this.tabPanelImageStyle.Controls.Add(this.txtImageTransparency);
            this.tabPanelImageStyle.Controls.Add(this.comboShapeType);
            this.tabPanelImageStyle.Controls.Add(this.lblShapeType);
            this.tabPanelImageStyle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPanelImageStyle.Location = new System.Drawing.Point(0, 117);
            this.tabPanelImageStyle.Name = "tabPanelImageStyle";
            this.tabPanelImageStyle.Padding = new System.Windows.Forms.Padding(1);
            this.tabPanelImageStyle.Size = new System.Drawing.Size(197, 204);
            this.tabPanelImageStyle.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabPanelImageStyle.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(201)))), ((int)(((byte)(202)))));
            this.tabPanelImageStyle.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabPanelImageStyle.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(204)))), ((int)(((byte)(185)))));
            this.tabPanelImageStyle.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right) 
            | DevComponents.DotNetBar.eBorderSide.Bottom)));
            this.tabPanelImageStyle.Style.GradientAngle = 90;
            this.tabPanelImageStyle.TabIndex = 20;
            this.tabPanelImageStyle.TabItem = this.tabImageStyle;
            // 
            // tabImageDetails
            // 
            this.tabImageDetails.CanReorderTabs = true;
            this.tabImageDetails.Controls.Add(this.tabControlPanelImage);
            this.tabImageDetails.Controls.Add(this.tabControlPanel2Colour);
            this.tabImageDetails.Controls.Add(this.tabControlPanel1Colour);
            this.tabImageDetails.Location = new System.Drawing.Point(77, 225);
            this.tabImageDetails.Name = "tabImageDetails";
            this.tabImageDetails.SelectedTabFont = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Bold);
            this.tabImageDetails.SelectedTabIndex = 0;
            this.tabImageDetails.Size = new System.Drawing.Size(226, 129);
            this.tabImageDetails.TabAlignment = DevComponents.DotNetBar.eTabStripAlignment.Bottom;
            this.tabImageDetails.TabIndex = 47;
            this.tabImageDetails.TabLayoutType = DevComponents.DotNetBar.eTabLayoutType.FixedWithNavigationBox;
            this.tabImageDetails.Tabs.Add(this.tabImage);
            this.tabImageDetails.Tabs.Add(this.tab1Colour);
            this.tabImageDetails.Tabs.Add(this.tab2Colour);
            this.tabImageDetails.TabsVisible = false;
            this.tabImageDetails.Text = "tabControl4";
            // 
            // tabControlPanelImage
            // 
            this.tabControlPanelImage.Controls.Add(this.lblImageSelected);
            this.tabControlPanelImage.Controls.Add(this.cmdImageSelect);
            this.tabControlPanelImage.Controls.Add(this.label17);
            this.tabControlPanelImage.Controls.Add(this.lblImageDescriptor);
            this.tabControlPanelImage.Controls.Add(this.comboImageFill);
            this.tabControlPanelImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlPanelImage.Location = new System.Drawing.Point(0, 0);
            this.tabControlPanelImage.Name = "tabControlPanelImage";
            this.tabControlPanelImage.Padding = new System.Windows.Forms.Padding(1);
            this.tabControlPanelImage.Size = new System.Drawing.Size(226, 48);
            this.tabControlPanelImage.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(131)))), ((int)(((byte)(209)))));
            this.tabControlPanelImage.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabControlPanelImage.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabControlPanelImage.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(227)))), ((int)(((byte)(228)))));
            this.tabControlPanelImage.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Bottom) 
            | DevComponents.DotNetBar.eBorderSide.Right)));
            this.tabControlPanelImage.Style.GradientAngle = 229;
            this.tabControlPanelImage.TabIndex = 4;
            this.tabControlPanelImage.TabItem = this.tabImage;
            // 
            // lblImageSelected
            // 
            this.lblImageSelected.BackColor = System.Drawing.Color.Transparent;
            this.lblImageSelected.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblImageSelected.Location = new System.Drawing.Point(230, 33);
            this.lblImageSelected.Name = "lblImageSelected";
            this.lblImageSelected.Size = new System.Drawing.Size(231, 42);
            this.lblImageSelected.TabIndex = 45;
            this.lblImageSelected.Tag = "ColourText";
            this.lblImageSelected.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmdImageSelect
            // 
            this.cmdImageSelect.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdImageSelect.Location = new System.Drawing.Point(119, 77);
            this.cmdImageSelect.Name = "cmdImageSelect";
            this.cmdImageSelect.Size = new System.Drawing.Size(92, 100);
            this.cmdImageSelect.TabIndex = 232;
            this.cmdImageSelect.Text = "Select";
            this.cmdImageSelect.UseVisualStyleBackColor = true;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.BackColor = System.Drawing.Color.Transparent;
            this.label17.Location = new System.Drawing.Point(63, 112);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(78, 62);
            this.label17.TabIndex = 112;
            this.label17.Tag = "Fill Mode:";
            this.label17.Text = "Fill Mode:";
            // 
            // lblImageDescriptor
            // 
            this.lblImageDescriptor.AutoSize = true;
            this.lblImageDescriptor.BackColor = System.Drawing.Color.Transparent;
            this.lblImageDescriptor.Location = new System.Drawing.Point(63, 78);
            this.lblImageDescriptor.Name = "lblImageDescriptor";
            this.lblImageDescriptor.Size = new System.Drawing.Size(233, 62);
            this.lblImageDescriptor.TabIndex = 234;
            this.lblImageDescriptor.Tag = "Image:";
            this.lblImageDescriptor.Text = "Image:";
            // 
            // comboImageFill
            // 
            this.comboImageFill.DisplayMember = "Text";
            this.comboImageFill.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboImageFill.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboImageFill.FormattingEnabled = true;
            this.comboImageFill.ItemHeight = 62;
            this.comboImageFill.Location = new System.Drawing.Point(192, 112);
            this.comboImageFill.Name = "comboImageFill";
            this.comboImageFill.Size = new System.Drawing.Size(235, 72);
            this.comboImageFill.TabIndex = 1;
            // 
            // comboItem1
            // 
            this.comboItem1.Text = "Fit";
            // 
            // comboItem2
            // 
            this.comboItem2.Text = "Resize";
            // 
            // comboItem3
            // 
            this.comboItem3.Text = "Center";
            // 
            // tabImage
            // 
            this.tabImage.AttachedControl = this.tabControlPanelImage;
            this.tabImage.Name = "tabImage";
            this.tabImage.Text = "Image";
            // 
            // tabControlPanel2Colour
            // 
            this.tabControlPanel2Colour.Controls.Add(this.comboGradientFill);
            this.tabControlPanel2Colour.Controls.Add(this.label21);
            this.tabControlPanel2Colour.Controls.Add(this.cmdImageDualColour1);
            this.tabControlPanel2Colour.Controls.Add(this.cmdImageDualColour2);
            this.tabControlPanel2Colour.Controls.Add(this.label22);
            this.tabControlPanel2Colour.Controls.Add(this.label23);
            this.tabControlPanel2Colour.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlPanel2Colour.Location = new System.Drawing.Point(0, 0);
            this.tabControlPanel2Colour.Name = "tabControlPanel2Colour";
            this.tabControlPanel2Colour.Padding = new System.Windows.Forms.Padding(1);
            this.tabControlPanel2Colour.Size = new System.Drawing.Size(226, 48);
            this.tabControlPanel2Colour.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(131)))), ((int)(((byte)(209)))));
            this.tabControlPanel2Colour.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabControlPanel2Colour.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabControlPanel2Colour.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(227)))), ((int)(((byte)(228)))));
            this.tabControlPanel2Colour.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Bottom) 
            | DevComponents.DotNetBar.eBorderSide.Right)));
            this.tabControlPanel2Colour.Style.GradientAngle = 229;
            this.tabControlPanel2Colour.TabIndex = 3;
            this.tabControlPanel2Colour.TabItem = this.tab2Colour;
            // 
            // comboGradientFill
            // 
            this.comboGradientFill.DisplayMember = "Text";
            this.comboGradientFill.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboGradientFill.FormattingEnabled = true;
            this.comboGradientFill.ItemHeight = 62;
            this.comboGradientFill.Items.AddRange(new object[] {
            this.comboItem1,
            this.comboItem2,
            this.comboItem3});
            this.comboGradientFill.Location = new System.Drawing.Point(236, 237);
            this.comboGradientFill.Name = "comboGradientFill";
            this.comboGradientFill.Size = new System.Drawing.Size(141, 72);
            this.comboGradientFill.TabIndex = 238;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.BackColor = System.Drawing.Color.Transparent;
            this.label21.Location = new System.Drawing.Point(33, 239);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(240, 62);
            this.label21.TabIndex = 237;
            this.label21.Tag = "Gradient Style:";
            this.label21.Text = "Gradient Style:";
            // 
            // cmdImageDualColour1
            // 
            this.cmdImageDualColour1.Location = new System.Drawing.Point(242, 5);
            this.cmdImageDualColour1.Name = "cmdImageDualColour1";
            this.cmdImageDualColour1.Size = new System.Drawing.Size(221, 59);
            this.cmdImageDualColour1.TabIndex = 239;
            this.cmdImageDualColour1.UseVisualStyleBackColor = true;
            // 
            // cmdImageDualColour2
            // 
            this.cmdImageDualColour2.Location = new System.Drawing.Point(242, 75);
            this.cmdImageDualColour2.Name = "cmdImageDualColour2";
            this.cmdImageDualColour2.Size = new System.Drawing.Size(221, 59);
            this.cmdImageDualColour2.TabIndex = 243;
            this.cmdImageDualColour2.UseVisualStyleBackColor = true;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.BackColor = System.Drawing.Color.Transparent;
            this.label22.Location = new System.Drawing.Point(33, 244);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(210, 62);
            this.label22.TabIndex = 48;
            this.label22.Tag = "End Colour:";
            this.label22.Text = "End Colour:";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.BackColor = System.Drawing.Color.Transparent;
            this.label23.Location = new System.Drawing.Point(33, 69);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(210, 62);
            this.label23.TabIndex = 47;
            this.label23.Tag = "Start Colour:";
            this.label23.Text = "Start Colour:";
            // 
            // tab2Colour
            // 
            this.tab2Colour.AttachedControl = this.tabControlPanel2Colour;
            this.tab2Colour.Name = "tab2Colour";
            this.tab2Colour.Text = "Colour";
            // 
            // tabControlPanel1Colour
            // 
            this.tabControlPanel1Colour.Controls.Add(this.cmdImageSingleColour);
            this.tabControlPanel1Colour.Controls.Add(this.lblSingleColour);
            this.tabControlPanel1Colour.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlPanel1Colour.Location = new System.Drawing.Point(0, 0);
            this.tabControlPanel1Colour.Name = "tabControlPanel1Colour";
            this.tabControlPanel1Colour.Padding = new System.Windows.Forms.Padding(1);
            this.tabControlPanel1Colour.Size = new System.Drawing.Size(226, 48);
            this.tabControlPanel1Colour.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(131)))), ((int)(((byte)(209)))));
            this.tabControlPanel1Colour.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabControlPanel1Colour.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabControlPanel1Colour.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(227)))), ((int)(((byte)(228)))));
            this.tabControlPanel1Colour.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Bottom) 
            | DevComponents.DotNetBar.eBorderSide.Right)));
            this.tabControlPanel1Colour.Style.GradientAngle = 229;
            this.tabControlPanel1Colour.TabIndex = 5;
            this.tabControlPanel1Colour.TabItem = this.tab1Colour;
            // 
            // cmdImageSingleColour
            // 
            this.cmdImageSingleColour.Location = new System.Drawing.Point(242, 75);
            this.cmdImageSingleColour.Name = "cmdImageSingleColour";
            this.cmdImageSingleColour.Size = new System.Drawing.Size(221, 59);
            this.cmdImageSingleColour.TabIndex = 134;
            this.cmdImageSingleColour.UseVisualStyleBackColor = true;
            // 
            // lblSingleColour
            // 
            this.lblSingleColour.AutoSize = true;
            this.lblSingleColour.BackColor = System.Drawing.Color.Transparent;
            this.lblSingleColour.Location = new System.Drawing.Point(33, 92);
            this.lblSingleColour.Name = "lblSingleColour";
            this.lblSingleColour.Size = new System.Drawing.Size(210, 62);
            this.lblSingleColour.TabIndex = 219;
            this.lblSingleColour.Tag = "Start Colour:";
            this.lblSingleColour.Text = "Start Colour:";
            // 
            // tab1Colour
            // 
            this.tab1Colour.AttachedControl = this.tabControlPanel1Colour;
            this.tab1Colour.Name = "tab1Colour";
            this.tab1Colour.Text = "Colour";
            // 
            // comboShapeType
            // 
            this.comboShapeType.DisplayMember = "Text";
            this.comboShapeType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboShapeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboShapeType.FormattingEnabled = true;
            this.comboShapeType.ItemHeight = 62;
            this.comboShapeType.Items.AddRange(new object[] {
            this.comboItem1,
            this.comboItem2,
            this.comboItem3});
            this.comboShapeType.Location = new System.Drawing.Point(245, 45);
            this.comboShapeType.Name = "comboShapeType";
            this.comboShapeType.Size = new System.Drawing.Size(89, 72);
            this.comboShapeType.Sorted = true;
            this.comboShapeType.TabIndex = 45;
            // 
            // lblShapeType
            // 
            this.lblShapeType.AutoSize = true;
            this.lblShapeType.BackColor = System.Drawing.Color.Transparent;
            this.lblShapeType.Location = new System.Drawing.Point(100, 45);
            this.lblShapeType.Name = "lblShapeType";
            this.lblShapeType.Size = new System.Drawing.Size(219, 62);
            this.lblShapeType.TabIndex = 112;
            this.lblShapeType.Tag = "Contour Type:";
            this.lblShapeType.Text = "Contour Type:";
            // 
            // txtImageTransparency
            // 
            this.txtImageTransparency.Border.Class = "TextBoxBorder";
            this.txtImageTransparency.Location = new System.Drawing.Point(245, 88);
            this.txtImageTransparency.Name = "txtImageTransparency";
            this.txtImageTransparency.Size = new System.Drawing.Size(246, 42);
            this.txtImageTransparency.TabIndex = 234;
            // 
            // lblTransparency
            // 
            this.lblTransparency.AutoSize = true;
            this.lblTransparency.BackColor = System.Drawing.Color.Transparent;
            this.lblTransparency.Location = new System.Drawing.Point(100, 70);
            this.lblTransparency.Name = "lblTransparency";
            this.lblTransparency.Size = new System.Drawing.Size(71, 62);
            this.lblTransparency.TabIndex = 216;
            this.lblTransparency.Tag = "Opacity:";
            this.lblTransparency.Text = "Opacity:";
            // 
            // rb2Colour
            // 
            this.rb2Colour.AutoCheck = false;
            this.rb2Colour.AutoSize = true;
            this.rb2Colour.BackColor = System.Drawing.Color.Transparent;
            this.rb2Colour.Location = new System.Drawing.Point(195, 2);
            this.rb2Colour.Name = "rb2Colour";
            this.rb2Colour.Size = new System.Drawing.Size(104, 67);
            this.rb2Colour.TabIndex = 210;
            this.rb2Colour.TabStop = true;
            this.rb2Colour.Tag = "Colour";
            this.rb2Colour.Text = "Colour";
            this.rb2Colour.UseVisualStyleBackColor = false;
            // 
            // rb1Colour
            // 
            this.rb1Colour.AutoCheck = false;
            this.rb1Colour.AutoSize = true;
            this.rb1Colour.BackColor = System.Drawing.Color.Transparent;
            this.rb1Colour.Location = new System.Drawing.Point(247, 4);
            this.rb1Colour.Name = "rb1Colour";
            this.rb1Colour.Size = new System.Drawing.Size(104, 67);
            this.rb1Colour.TabIndex = 248;
            this.rb1Colour.TabStop = true;
            this.rb1Colour.Tag = "Colours";
            this.rb1Colour.Text = "Colour";
            this.rb1Colour.UseVisualStyleBackColor = false;
            // 
            // rbImage
            // 
            this.rbImage.AutoCheck = false;
            this.rbImage.AutoSize = true;
            this.rbImage.BackColor = System.Drawing.Color.Transparent;
            this.rbImage.Location = new System.Drawing.Point(77, 4);
            this.rbImage.Name = "rbImage";
            this.rbImage.Size = new System.Drawing.Size(48, 67);
            this.rbImage.TabIndex = 65;
            this.rbImage.TabStop = true;
            this.rbImage.Tag = "Image";
            this.rbImage.Text = "Image";
            this.rbImage.UseVisualStyleBackColor = false;
            // 
            // tabImageStyle
            // 
            this.tabImageStyle.AttachedControl = this.tabPanelImageStyle;
            this.tabImageStyle.Name = "tabImageStyle";
            this.tabImageStyle.Text = "Image Style";
            // 
            // tabPanelSize
            // 
            this.tabPanelSize.Controls.Add(this.txtLocationY);
            this.tabPanelSize.Controls.Add(this.txtHeight);
            this.tabPanelSize.Controls.Add(this.txtLocationX);
            this.tabPanelSize.Controls.Add(this.txtWidth);
            this.tabPanelSize.Controls.Add(this.lblLocationY);
            this.tabPanelSize.Controls.Add(this.lblLocationX);
            this.tabPanelSize.Controls.Add(this.lblHeight);
            this.tabPanelSize.Controls.Add(this.lblWidth);
            this.tabPanelSize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPanelSize.Location = new System.Drawing.Point(0, 117);
            this.tabPanelSize.Name = "tabPanelSize";
            this.tabPanelSize.Padding = new System.Windows.Forms.Padding(1);
            this.tabPanelSize.Size = new System.Drawing.Size(197, 204);
            this.tabPanelSize.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabPanelSize.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(201)))), ((int)(((byte)(202)))));
            this.tabPanelSize.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabPanelSize.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(204)))), ((int)(((byte)(185)))));
            this.tabPanelSize.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right) 
            | DevComponents.DotNetBar.eBorderSide.Bottom)));
            this.tabPanelSize.Style.BorderWidth = 0;
            this.tabPanelSize.Style.GradientAngle = 90;
            this.tabPanelSize.TabIndex = 1;
            this.tabPanelSize.TabItem = this.tabSize;
            // 
            // txtLocationY
            // 
            this.txtLocationY.Location = new System.Drawing.Point(198, 249);
            this.txtLocationY.Name = "txtLocationY";
            this.txtLocationY.Size = new System.Drawing.Size(250, 72);
            this.txtLocationY.TabIndex = 19;
            // 
            // txtHeight
            // 
            this.txtHeight.Location = new System.Drawing.Point(198, 46);
            this.txtHeight.Name = "txtHeight";
            this.txtHeight.Size = new System.Drawing.Size(250, 72);
            this.txtHeight.TabIndex = 20;
            // 
            // txtLocationX
            // 
            this.txtLocationX.Location = new System.Drawing.Point(198, 251);
            this.txtLocationX.Name = "txtLocationX";
            this.txtLocationX.Size = new System.Drawing.Size(250, 72);
            this.txtLocationX.TabIndex = 3;
            // 
            // txtWidth
            // 
            this.txtWidth.Location = new System.Drawing.Point(198, 59);
            this.txtWidth.Name = "txtWidth";
            this.txtWidth.Size = new System.Drawing.Size(250, 72);
            this.txtWidth.TabIndex = 5;
            // 
            // lblLocationY
            // 
            this.lblLocationY.AutoSize = true;
            this.lblLocationY.BackColor = System.Drawing.Color.Transparent;
            this.lblLocationY.Location = new System.Drawing.Point(100, 155);
            this.lblLocationY.Name = "lblLocationY";
            this.lblLocationY.Size = new System.Drawing.Size(238, 62);
            this.lblLocationY.TabIndex = 4;
            this.lblLocationY.Tag = "Location Y";
            this.lblLocationY.Text = "Location Y";
            // 
            // lblLocationX
            // 
            this.lblLocationX.AutoSize = true;
            this.lblLocationX.BackColor = System.Drawing.Color.Transparent;
            this.lblLocationX.Location = new System.Drawing.Point(100, 139);
            this.lblLocationX.Name = "lblLocationX";
            this.lblLocationX.Size = new System.Drawing.Size(238, 62);
            this.lblLocationX.TabIndex = 2;
            this.lblLocationX.Tag = "Location X";
            this.lblLocationX.Text = "Location X";
            // 
            // lblHeight
            // 
            this.lblHeight.AutoSize = true;
            this.lblHeight.BackColor = System.Drawing.Color.Transparent;
            this.lblHeight.Location = new System.Drawing.Point(100, 47);
            this.lblHeight.Name = "lblHeight";
            this.lblHeight.Size = new System.Drawing.Size(219, 62);
            this.lblHeight.TabIndex = 1;
            this.lblHeight.Tag = "Height";
            this.lblHeight.Text = "Height";
            // 
            // lblWidth
            // 
            this.lblWidth.AutoSize = true;
            this.lblWidth.BackColor = System.Drawing.Color.Transparent;
            this.lblWidth.Location = new System.Drawing.Point(100, 215);
            this.lblWidth.Name = "lblWidth";
            this.lblWidth.Size = new System.Drawing.Size(211, 62);
            this.lblWidth.TabIndex = 0;
            this.lblWidth.Tag = "Width";
            this.lblWidth.Text = "Width";
            // 
            // tabSize
            // 
            this.tabSize.AttachedControl = this.tabPanelSize;
            this.tabSize.Name = "tabSize";
            this.tabSize.Text = "Size";
            // 
            // tabPanelContents
            // 
            this.tabPanelContents.Controls.Add(this.comboAlignment);
            this.tabPanelContents.Controls.Add(this.comboFormat);
            this.tabPanelContents.Controls.Add(this.label19);
            this.tabPanelContents.Controls.Add(this.txtTextContent);
            this.tabPanelContents.Controls.Add(this.label13);
            this.tabPanelContents.Controls.Add(this.label14);
            this.tabPanelContents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPanelContents.Location = new System.Drawing.Point(0, 117);
            this.tabPanelContents.Name = "tabPanelContents";
            this.tabPanelContents.Padding = new System.Windows.Forms.Padding(1);
            this.tabPanelContents.Size = new System.Drawing.Size(197, 204);
            this.tabPanelContents.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabPanelContents.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(201)))), ((int)(((byte)(202)))));
            this.tabPanelContents.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabPanelContents.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(204)))), ((int)(((byte)(185)))));
            this.tabPanelContents.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right) 
            | DevComponents.DotNetBar.eBorderSide.Bottom)));
            this.tabPanelContents.Style.BorderWidth = 0;
            this.tabPanelContents.Style.GradientAngle = 90;
            this.tabPanelContents.TabIndex = 5;
            this.tabPanelContents.TabItem = this.tabTextContent;
            // 
            // comboAlignment
            // 
            this.comboAlignment.DisplayMember = "Text";
            this.comboAlignment.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAlignment.FormattingEnabled = true;
            this.comboAlignment.ItemHeight = 62;
            this.comboAlignment.Items.AddRange(new object[] {
            this.comboItem1,
            this.comboItem2,
            this.comboItem3});
            this.comboAlignment.Location = new System.Drawing.Point(252, 253);
            this.comboAlignment.Name = "comboAlignment";
            this.comboAlignment.Size = new System.Drawing.Size(141, 72);
            this.comboAlignment.Sorted = true;
            this.comboAlignment.TabIndex = 47;
            // 
            // comboFormat
            // 
            this.comboFormat.DisplayMember = "Text";
            this.comboFormat.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboFormat.FormattingEnabled = true;
            this.comboFormat.ItemHeight = 62;
            this.comboFormat.Items.AddRange(new object[] {
            this.comboItem1,
            this.comboItem2,
            this.comboItem3});
            this.comboFormat.Location = new System.Drawing.Point(254, 239);
            this.comboFormat.Name = "comboFormat";
            this.comboFormat.Size = new System.Drawing.Size(141, 72);
            this.comboFormat.Sorted = true;
            this.comboFormat.TabIndex = 46;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.BackColor = System.Drawing.Color.Transparent;
            this.label19.Location = new System.Drawing.Point(100, 149);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(47, 62);
            this.label19.TabIndex = 122;
            this.label19.Tag = "Data:";
            this.label19.Text = "Data:";
            // 
            // txtTextContent
            // 
            this.txtTextContent.AcceptsReturn = true;
            this.txtTextContent.Location = new System.Drawing.Point(115, 59);
            this.txtTextContent.Name = "txtTextContent";
            this.txtTextContent.Size = new System.Drawing.Size(185, 72);
            this.txtTextContent.TabIndex = 117;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.BackColor = System.Drawing.Color.Transparent;
            this.label13.Location = new System.Drawing.Point(100, 255);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(134, 62);
            this.label13.TabIndex = 215;
            this.label13.Tag = "Alignment:";
            this.label13.Text = "Alignment:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.BackColor = System.Drawing.Color.Transparent;
            this.label14.Location = new System.Drawing.Point(100, 215);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(70, 62);
            this.label14.TabIndex = 59;
            this.label14.Tag = "Format:";
            this.label14.Text = "Format:";
            // 
            // tabTextContent
            // 
            this.tabTextContent.AttachedControl = this.tabPanelContents;
            this.tabTextContent.Name = "tabTextContent";
            this.tabTextContent.Text = "Text Content";
            // 
            // tabPanelBorder
            // 
            this.tabPanelBorder.Controls.Add(this.comboBorderLine);
            this.tabPanelBorder.Controls.Add(this.cmdBorderColour);
            this.tabPanelBorder.Controls.Add(this.txtBorderSize);
            this.tabPanelBorder.Controls.Add(this.itemPanel1);
            this.tabPanelBorder.Controls.Add(this.label6);
            this.tabPanelBorder.Controls.Add(this.label7);
            this.tabPanelBorder.Controls.Add(this.label8);
            this.tabPanelBorder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPanelBorder.Location = new System.Drawing.Point(0, 117);
            this.tabPanelBorder.Name = "tabPanelBorder";
            this.tabPanelBorder.Padding = new System.Windows.Forms.Padding(1);
            this.tabPanelBorder.Size = new System.Drawing.Size(197, 204);
            this.tabPanelBorder.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabPanelBorder.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(201)))), ((int)(((byte)(202)))));
            this.tabPanelBorder.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabPanelBorder.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(204)))), ((int)(((byte)(185)))));
            this.tabPanelBorder.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right) 
            | DevComponents.DotNetBar.eBorderSide.Bottom)));
            this.tabPanelBorder.Style.BorderWidth = 0;
            this.tabPanelBorder.Style.GradientAngle = 90;
            this.tabPanelBorder.TabIndex = 2;
            this.tabPanelBorder.TabItem = this.tabBorder;
            // 
            // comboBorderLine
            // 
            this.comboBorderLine.DisplayMember = "Text";
            this.comboBorderLine.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBorderLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBorderLine.FormattingEnabled = true;
            this.comboBorderLine.ItemHeight = 62;
            this.comboBorderLine.Items.AddRange(new object[] {
            "None",
            "Solid",
            "Dot",
            "Dash",
            "Dash Dot"});
            this.comboBorderLine.Location = new System.Drawing.Point(200, 215);
            this.comboBorderLine.Name = "comboBorderLine";
            this.comboBorderLine.Size = new System.Drawing.Size(82, 72);
            this.comboBorderLine.TabIndex = 59;
            // 
            // cmdBorderColour
            // 
            this.cmdBorderColour.Location = new System.Drawing.Point(183, 115);
            this.cmdBorderColour.Name = "cmdBorderColour";
            this.cmdBorderColour.Size = new System.Drawing.Size(73, 59);
            this.cmdBorderColour.TabIndex = 100;
            this.cmdBorderColour.UseVisualStyleBackColor = true;
            // 
            // txtBorderSize
            // 
            this.txtBorderSize.Border.Class = "TextBoxBorder";
            this.txtBorderSize.Location = new System.Drawing.Point(183, 239);
            this.txtBorderSize.Name = "txtBorderSize";
            this.txtBorderSize.Size = new System.Drawing.Size(73, 42);
            this.txtBorderSize.TabIndex = 199;
            // 
            // itemPanel1
            // 
            this.itemPanel1.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.itemPanel1.BackgroundStyle.BackColor = System.Drawing.Color.Transparent;
            this.itemPanel1.BackgroundStyle.BorderBottomWidth = 1;
            this.itemPanel1.BackgroundStyle.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(84)))), ((int)(((byte)(90)))));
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
            this.pickBorderColour});
            this.itemPanel1.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemPanel1.LicenseKey = "";
            this.itemPanel1.Location = new System.Drawing.Point(73, 41);
            this.itemPanel1.Name = "itemPanel1";
            this.itemPanel1.Size = new System.Drawing.Size(206, 75);
            this.itemPanel1.TabIndex = 72;
            this.itemPanel1.Text = "itemPanel1";
            // 
            // pickBorderColour
            // 
            this.pickBorderColour.Enabled = false;
            this.pickBorderColour.HotForeColor = System.Drawing.Color.Transparent;
            this.pickBorderColour.HotTrackingStyle = DevComponents.DotNetBar.eHotTrackingStyle.Image;
            this.pickBorderColour.Name = "pickBorderColour";
            this.pickBorderColour.Visible = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Location = new System.Drawing.Point(100, 255);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(239, 62);
            this.label6.TabIndex = 69;
            this.label6.Tag = "Thickness:";
            this.label6.Text = "Thickness:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Location = new System.Drawing.Point(100, 149);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(52, 62);
            this.label7.TabIndex = 40;
            this.label7.Tag = "Line:";
            this.label7.Text = "Line:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Location = new System.Drawing.Point(100, 215);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(104, 62);
            this.label8.TabIndex = 50;
            this.label8.Tag = "Colour:";
            this.label8.Text = "Colour:";
            // 
            // tabBorder
            // 
            this.tabBorder.AttachedControl = this.tabPanelBorder;
            this.tabBorder.Name = "tabBorder";
            this.tabBorder.Text = "Border";
            // 
            // tabControlPanel5
            // 
            this.tabControlPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlPanel5.Location = new System.Drawing.Point(0, 199);
            this.tabControlPanel5.Name = "tabControlPanel5";
            this.tabControlPanel5.Padding = new System.Windows.Forms.Padding(1);
            this.tabControlPanel5.Size = new System.Drawing.Size(197, 200);
            this.tabControlPanel5.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(196)))), ((int)(((byte)(194)))));
            this.tabControlPanel5.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(201)))), ((int)(((byte)(202)))));
            this.tabControlPanel5.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.tabControlPanel5.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(204)))), ((int)(((byte)(185)))));
            this.tabControlPanel5.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right) 
            | DevComponents.DotNetBar.eBorderSide.Bottom)));
            this.tabControlPanel5.Style.GradientAngle = 90;
            this.tabControlPanel5.TabIndex = 3;
            // 
            // comboBoxItem1
            // 
            this.comboBoxItem1.ComboWidth = 232;
            this.comboBoxItem1.DropDownHeight = 93;
            this.comboBoxItem1.Name = "comboBoxItem1";
            // 
            // comboBoxItem5
            // 
            this.comboBoxItem5.ComboWidth = 252;
            this.comboBoxItem5.DropDownHeight = 93;
            this.comboBoxItem5.DropDownWidth = 138;
            this.comboBoxItem5.FontCombo = true;
            this.comboBoxItem5.Name = "comboBoxItem5";
            // 
            // colorPickerDropDown1
            // 
            this.colorPickerDropDown1.Enabled = false;
            this.colorPickerDropDown1.HotForeColor = System.Drawing.Color.Transparent;
            this.colorPickerDropDown1.HotTrackingStyle = DevComponents.DotNetBar.eHotTrackingStyle.Image;
            this.colorPickerDropDown1.Name = "colorPickerDropDown1";
            this.colorPickerDropDown1.Visible = false;
            // 
            // comboBoxItem2
            // 
            this.comboBoxItem2.DropDownHeight = 93;
            this.comboBoxItem2.ItemHeight = 78;
            this.comboBoxItem2.Name = "comboBoxItem2";
            // 
            // imageTab
            // 
            this.imageTab.Name = "imageTab";
            this.imageTab.Text = "Image";
            // 
            // panelBack
            // 
            this.panelBack.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelBack.Controls.Add(this.tabControl);
            this.panelBack.Controls.Add(this.cmdClose);
            this.panelBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBack.Location = new System.Drawing.Point(0, 0);
            this.panelBack.Name = "panelBack";
            this.panelBack.Size = new System.Drawing.Size(197, 195);
            this.panelBack.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBack.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(180)))), ((int)(((byte)(181)))));
            this.panelBack.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(180)))), ((int)(((byte)(181)))));
            this.panelBack.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelBack.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.panelBack.Style.BorderWidth = 0;
            this.panelBack.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelBack.Style.GradientAngle = 90;
            this.panelBack.TabIndex = 2;
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(195, 81);
            this.cmdClose.Margin = new System.Windows.Forms.Padding(2);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(58, 59);
            this.cmdClose.TabIndex = 120;
            this.cmdClose.Tag = "Close";
            this.cmdClose.Text = "Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            // 
            // PropertiesPopup
            // 
            this.AcceptButton = this.cmdClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(5F, 6F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(197, 195);
            this.Controls.Add(this.panelBack);
            this.Font = new System.Drawing.Font("Trebuchet MS", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertiesPopup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Tag = "";
            this.Text = "Editor Title";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PropertiesPopup_FormClosing);
            this.Load += new System.EventHandler(this.PropertiesPopup_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabPanelTextStyle.ResumeLayout(false);
            this.tabPanelTextStyle.PerformLayout();
            this.panelEx1.ResumeLayout(false);
            this.panelEx1.PerformLayout();
            this.panelEx2.ResumeLayout(false);
            this.panelEx2.PerformLayout();
            this.tabPanelImageStyle.ResumeLayout(false);
            this.tabPanelImageStyle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabImageDetails)).EndInit();
            this.tabImageDetails.ResumeLayout(false);
            this.tabControlPanelImage.ResumeLayout(false);
            this.tabControlPanelImage.PerformLayout();
            this.tabControlPanel2Colour.ResumeLayout(false);
            this.tabControlPanel2Colour.PerformLayout();
            this.tabControlPanel1Colour.ResumeLayout(false);
            this.tabControlPanel1Colour.PerformLayout();
            this.tabPanelSize.ResumeLayout(false);
            this.tabPanelSize.PerformLayout();
            this.tabPanelContents.ResumeLayout(false);
            this.tabPanelContents.PerformLayout();
            this.tabPanelBorder.ResumeLayout(false);
            this.tabPanelBorder.PerformLayout();
            this.panelBack.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
