/*
 * Lists the card templates stored in the database, shows a scaled preview of the selected one, and
 * reports the choice through the Finished event. Load binds the template table to the list while
 * previews are held off, then renders the selected row once. Each later selection change loads
 * that template's document and finds the padded bounding box of its display items. It paints the
 * whole work area to a bitmap and scales that box into the preview picture. OK and double-click
 * send the selected name, and Cancel sends null.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalleren.ApplicationShared;
using System.Collections.Generic;
using log4net;
using System.Reflection;

namespace Zalleren.Net2.CardDesigner {
    public class TemplateList : UserControl {

        /// <summary>
        /// Shared logger for the class; only the Load handler writes to it.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public TemplateList() {
            InitializeComponent();
            // Runs after InitializeComponent so that controls with a text key in their Tag, such
            // as the two buttons, already exist.
            Language.LoadStringsFromTag(this);
        }

        /// <summary>
        /// Any failure while loading the list is logged and swallowed, so the control stays open
        /// with whatever was bound before the error.
        /// </summary>
        private void TemplateList_Load(object sender, EventArgs e) {
            try {
                PagePanel.ApplyPanelStyle(panelBack);

                listTemplate.Items.Clear();
                // Binding the data source and setting the first selection both raise
                // SelectedIndexChanged, so preview rendering is held off until loading is done and
                // the selected template's preview is then rendered once.
                _suppressPreview = true;

                DataTable dt = new DataAccess().GetTemplateList();
                listTemplate.DataSource = dt;
                listTemplate.DisplayMember = "TemplateName";

                if (listTemplate.Items.Count > 0)
                    listTemplate.SelectedIndex = 0;
                else
                    listTemplate.SelectedIndex = -1;

                _suppressPreview = false;
                // Called directly because the events raised during binding were ignored.
                // _selectedIndex is still -1, so the first row passes the repeat check and is
                // rendered; with an empty list the handler returns at once.
                listTemplate_SelectedIndexChanged(listTemplate, EventArgs.Empty);

                // Handles pending window messages before focus moves to the list.
                Application.DoEvents();
                listTemplate.Focus();
            } catch (Exception ex) {
                _logger.Error(ex);
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e) {
            // Both arguments are null, so subscribers see no template name.
            Finished(null, null);
        }

        private void cmdOk_Click(object sender, EventArgs e) {
            string path = null;
            // Sends the selected row's template name, or null when nothing is selected.
            if (listTemplate.SelectedIndex != -1)
                path = ((DataRowView)listTemplate.SelectedItem)[DataAccess.NAME].ToString();

            // The name travels as the event sender, not in the EventArgs, which are always null.
            Finished(path, null);
        }

        /// <summary>
        /// Behaves exactly like OK.
        /// </summary>
        private void listTemplate_DoubleClick(object sender, EventArgs e) {
            string path = null;
            if (listTemplate.SelectedIndex != -1)
                path = ((DataRowView)listTemplate.SelectedItem)[DataAccess.NAME].ToString();

            Finished(path, null);
        }

        public event EventHandler Finished;

        /// <summary>
        ///  The Thumbnail display size in device pixels (not unit pixels)
        /// </summary>
        private int THUMBNAIL_SIZE_PX = 140;

        /// <summary>
        /// The size of the border of the thumbnail area in device pixels.
        /// Should be small.
        /// </summary>
        private int THUMBNAIL_BORDER_PX = 6;

        /// <summary>
        /// Index of the row whose preview was last built. It is set before the document loads, so a
        /// row that fails to render is not retried until another row has been selected.
        /// </summary>
        private int _selectedIndex = -1;

        private void listTemplate_SelectedIndexChanged(object sender, EventArgs e) {

            if (_suppressPreview)
                return;

            try {
                if (listTemplate.SelectedIndex == -1)
                    return;

                // Skips rebuilding the preview when the selection event fires again for the same
                // row.
                if (listTemplate.SelectedIndex == _selectedIndex)
                    return;

                picPreview.Visible = false;

                CardDocument doc = new CardDocument(((DataRowView)listTemplate.SelectedItem)[DataAccess.NAME].ToString());
                _selectedIndex = listTemplate.SelectedIndex;
                doc.LoadDocumentFromDB();

                Application.DoEvents();

                //The code needs to work out the bounds of the thumbnail in the print area.
                List<BaseItem> alItems = doc.GetDisplayItemsOnlyCards();
                // The minimums start at the largest card size and the maximums at zero, so the
                // first item sets the box and each later item can only widen it.
                int minX = CardSurfaceOptions.MaximumWidthOrHeight;
                int minY = CardSurfaceOptions.MaximumWidthOrHeight;
                int maxX = 0;
                int maxY = 0;

                foreach (BaseItem di in alItems) {
                    minX = Math.Min(di.LocationX - THUMBNAIL_BORDER_PX, minX);
                    minY = Math.Min(di.LocationY - THUMBNAIL_BORDER_PX, minY);
                    maxX = Math.Max(di.LocationX + di.Width + THUMBNAIL_BORDER_PX, maxX);
                    maxY = Math.Max(di.LocationY + di.Height + THUMBNAIL_BORDER_PX, maxY);
                }

                int thumbnailWidth = maxX - minX;
                int thumbnailheight = maxY - minY;
                // The longer side is fixed at THUMBNAIL_SIZE_PX and the other side is scaled to
                // match, using integer division. For example, a 300 by 150 box gives Width 140 and
                // Height 140*150/300 = 70.
                if (thumbnailWidth > thumbnailheight) {
                    picPreview.Height = THUMBNAIL_SIZE_PX * thumbnailheight / thumbnailWidth;
                    picPreview.Width = THUMBNAIL_SIZE_PX;
                } else {
                    picPreview.Width = THUMBNAIL_SIZE_PX * thumbnailWidth / thumbnailheight;
                    picPreview.Height = THUMBNAIL_SIZE_PX;
                }

                // Centres the preview horizontally inside panelImage.
                picPreview.Left = (panelImage.Width - picPreview.Width) / 2;

                Bitmap thumb = new Bitmap(picPreview.Width, picPreview.Height);

                // The whole work area is painted at full size, and only the padded box is copied
                // out of it below.
                Bitmap bmp = new Bitmap(MainHandler.Config.GetWorkArea().Width, MainHandler.Config.GetWorkArea().Height);
                Graphics g = Graphics.FromImage(bmp);

                CardVisual.PaintDisplayItems(g, new Rectangle(0, 0, MainHandler.Config.GetWorkArea().Width, MainHandler.Config.GetWorkArea().Height), doc);

                Graphics gThumb = Graphics.FromImage(thumb);
                // The padding can push the source rectangle past the bitmap edge. An item at x = 2
                // gives minX = -4, for example.
                gThumb.DrawImage(bmp, new Rectangle(0, 0, picPreview.Width, picPreview.Height), new Rectangle(minX, minY, maxX - minX, maxY - minY), GraphicsUnit.Pixel);
                gThumb.Dispose();
                g.Dispose();
                bmp.Dispose();

                // The previous preview is released once the new one has replaced it.
                Image oldPreview = picPreview.Image;
                picPreview.Image = thumb;
                if (oldPreview != null)
                    oldPreview.Dispose();

                picPreview.Visible = true;

                picPreview.Top = (panelImage.Height - picPreview.Height) / 2;
                panelImage.Text = "";

            } catch {
                picPreview.Visible = false;
                panelImage.Text = Language.GetText("NoTemplatePreviewAvailable");
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Releases only the designer-created components.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.picPreview = new System.Windows.Forms.PictureBox();
            this.cmdCancel = new DevComponents.DotNetBar.ButtonX();
            this.cmdOk = new DevComponents.DotNetBar.ButtonX();
            this.listTemplate = new System.Windows.Forms.ListBox();
            this.panelBack = new DevComponents.DotNetBar.PanelEx();
            this.panelImage = new DevComponents.DotNetBar.PanelEx();
            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
            this.panelBack.SuspendLayout();
            this.panelImage.SuspendLayout();
            this.SuspendLayout();
            // 
            // picPreview
            // 
            this.picPreview.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.picPreview.BackColor = System.Drawing.Color.Transparent;
            this.picPreview.Location = new System.Drawing.Point(5, 483);
            this.picPreview.Name = "picPreview";
            this.picPreview.Size = new System.Drawing.Size(350, 135);
            this.picPreview.TabIndex = 25;
            this.picPreview.TabStop = false;
            this.picPreview.Visible = false;
            // 
            // cmdCancel
            // 
            this.cmdCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.cmdCancel.Location = new System.Drawing.Point(198, 103);
            this.cmdCancel.Margin = new System.Windows.Forms.Padding(2);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(145, 148);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Tag = "EVCCancel";
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.cmdOk.Location = new System.Drawing.Point(200, 103);
            this.cmdOk.Margin = new System.Windows.Forms.Padding(2);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(145, 148);
            this.cmdOk.TabIndex = 5;
            this.cmdOk.Tag = "EVCOk";
            this.cmdOk.Text = "&OK";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // listTemplate
            // 
            this.listTemplate.FormattingEnabled = true;
            this.listTemplate.Location = new System.Drawing.Point(50, 50);
            this.listTemplate.Margin = new System.Windows.Forms.Padding(2);
            this.listTemplate.Name = "listTemplate";
            this.listTemplate.Size = new System.Drawing.Size(203, 202);
            this.listTemplate.TabIndex = 19;
            this.listTemplate.SelectedIndexChanged += new System.EventHandler(this.listTemplate_SelectedIndexChanged);
            this.listTemplate.DoubleClick += new System.EventHandler(this.listTemplate_DoubleClick);
            // 
            // panelBack
            // 
            this.panelBack.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelBack.Controls.Add(this.panelImage);
            this.panelBack.Controls.Add(this.cmdOk);
            this.panelBack.Controls.Add(this.cmdCancel);
            this.panelBack.Controls.Add(this.listTemplate);
            this.panelBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBack.Location = new System.Drawing.Point(0, 0);
            this.panelBack.Name = "panelBack";
            this.panelBack.Size = new System.Drawing.Size(423, 210);
            this.panelBack.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBack.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.panelBack.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
            this.panelBack.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.panelBack.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelBack.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelBack.Style.GradientAngle = 90;
            this.panelBack.TabIndex = 3;
            // 
            // panelImage
            // 
            this.panelImage.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelImage.Controls.Add(this.picPreview);
            this.panelImage.Location = new System.Drawing.Point(213, 50);
            this.panelImage.Name = "panelImage";
            this.panelImage.Size = new System.Drawing.Size(200, 200);
            this.panelImage.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelImage.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.panelImage.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
            this.panelImage.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.panelImage.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelImage.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelImage.Style.GradientAngle = 90;
            this.panelImage.TabIndex = 3;
            this.panelImage.TabStop = true;
            // 
            // TemplateList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelBack);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "TemplateList";
            this.Size = new System.Drawing.Size(423, 210);
            this.Load += new System.EventHandler(this.TemplateList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
            this.panelBack.ResumeLayout(false);
            this.panelImage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.ListBox listTemplate;
        private DevComponents.DotNetBar.ButtonX cmdCancel;
        private DevComponents.DotNetBar.ButtonX cmdOk;
        private System.Windows.Forms.PictureBox picPreview;
        private DevComponents.DotNetBar.PanelEx panelBack;
        private DevComponents.DotNetBar.PanelEx panelImage;

        /// <summary>
        /// True only while Load binds the list and picks the first row, so SelectedIndexChanged
        /// returns without rendering.
        /// </summary>
        private bool _suppressPreview = false;
        private System.ComponentModel.IContainer components;
    }
}
