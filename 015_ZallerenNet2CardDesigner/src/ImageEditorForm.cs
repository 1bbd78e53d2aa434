/*
 * Modal dialog for picking, importing and deleting the shared "general" images that card templates
 * can reference. LoadImages fills a keyed ImageList and a ListView from the database, using each
 * row's imagesour_id as the key of both. The More button reads a file, shrinks it to fit within
 * 256 pixels and saves it through DataAccess. The Delete button removes the selected image from
 * the database, the image list and the view. After the dialog closes, the caller reads the chosen
 * key with GetSelectedImage.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

using log4net;

using Zalleren.ApplicationShared;

namespace Zalleren.Net2.CardDesigner
{
	public class ImageEditorForm : System.Windows.Forms.Form
	{
		#region Static fields

		/// <summary>
		/// One logger shared by all instances; it records image rows that fail to load.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion
		/// <summary>
		/// Holds the most recent result of GetGeneralImages and is replaced on each LoadImages
		/// call.
		/// </summary>
		private System.Data.DataTable dt;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView listThumbs;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Button cmdMore;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdDelete;

		#region Constructors

		/// <summary>
		/// Pre-selects the image whose key matches currentId, so the dialog opens showing the
		/// template's current choice.
		/// </summary>
		public ImageEditorForm(string currentId)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			Language.LoadStringsFromTag(this);

			Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);

			// load images and add to image list
			LoadImages();

			// highlight selected image based on current template setting
			// will be empty string if nothing is selected, resulting
			// in no image being selected.
			if (currentId != string.Empty)
			{
				// The ImageList and the ListView items share the same keys, so a key found in one
				// can index the other.
				if (imageList.Images.ContainsKey(currentId) == true)
				{
					listThumbs.Items[currentId].Selected = true;
				}
			}
		}

		/// <summary>
		/// Builds the dialog with no image selected and does not set the form icon.
		/// </summary>
		public ImageEditorForm()
		{
			InitializeComponent();

			Language.LoadStringsFromTag(this);

			LoadImages();
		}
        #endregion

        #region Methods

        /// <summary>
        /// returns the selected image key as a string.
        /// </summary>
        /// <returns>string key for selected item / empty string if none selected</returns>
        public string GetSelectedImage()
		{
			// MultiSelect is false, so at most one item can be selected, and only the first is
			// read.
			string imageKey = string.Empty;

            if (listThumbs.SelectedItems.Count > 0)
            {
                imageKey = listThumbs.SelectedItems[0].ImageKey;
            }
			return imageKey;
		}

		/// <summary>
		/// retreive all images from the database and add to listview
		/// </summary>
		private void LoadImages()
		{
			string label = string.Empty;
			string key = string.Empty;
			DataAccess da;

			// Both collections are cleared so that repeated loads do not add duplicate keys.
			listThumbs.Items.Clear();
			imageList.Images.Clear();

			da = new DataAccess();
			dt = da.GetGeneralImages();

			for (int rowno = 0; rowno < dt.Rows.Count; rowno++)
			{
				DataRow dr = dt.Rows[rowno];
				// A row whose image or fields fail to convert is logged and skipped, and the
				// remaining rows still load.
				try
				{
					var bmp = DataAccess.BitmapFromField(dr["image"]);
					key = dr["imagesour_id"].ToString();
					label = dr["imagesour_name"].ToString();
					// The third argument is the image key, which ties the item to the bitmap added
					// to the image list on the next line.
					listThumbs.Items.Add(key, label, key);
					imageList.Images.Add(key, bmp);
				}
				catch (Exception exception)
				{
					string message = string.Format("Loading image {0} (imagesour_id: {1})", label, key);
					_logger.Info(message, exception);
				}
			}
		}

		private void cmdMore_Click(object sender, System.EventArgs e)
		{
			FileInfo finfo;
			string label = string.Empty;
			string key = string.Empty;

			DataAccess da = new DataAccess();

			try
			{
				// If the file cannot be read or saved, the exception is caught below and an error
				// box is shown.
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					// - open the selected image
					Bitmap bmp = (Bitmap)Image.FromFile(openFileDialog.FileName);

					// - move the image into the selected "general" image area
					if (bmp != null)
					{
						var bm = GetReducedBitmap(bmp);

						// - save it to database (get key back)
						finfo = new FileInfo(openFileDialog.FileName);
						// Drops the extension to form the label; for example, "logo.bmp" becomes
						// "logo".
						label = finfo.Name.Replace(finfo.Extension, "");
						key = da.SaveGeneralImage(label, bm);
					}
					// - refresh images
					if (label.Equals(string.Empty) == false)
					{
						// Adds the entry only if the returned key is not already shown, so the
						// view never holds two entries with the same key.
						if (imageList.Images.ContainsKey(key) == false)
						{
							imageList.Images.Add(key, bmp);
							listThumbs.Items.Add(key, label, key);
						}
					}
				}
			}
			catch
			{
				MessageBox.Show(Language.GetText(337), Language.GetText(38), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Returns the input itself when no scaling is needed, otherwise a new scaled copy.
		/// </summary>
		private System.Drawing.Bitmap GetReducedBitmap(Bitmap bmpIn)
		{

			float wWidth, wHeight;
			Bitmap bmpOut = bmpIn;

			// check size in pixels.  Greater than 256x256, scale it to that max
			if (bmpIn.Width > 255)
				wWidth = (float)256 / (float)bmpIn.Width;
			else
				wWidth = (float)1;

			// Each axis scales only when it exceeds 255 pixels, so a 256-pixel side keeps a factor
			// of exactly 1.
			wHeight = (float)1;
			if (bmpIn.Height > 255)
				wHeight = (float)256 / (float)bmpIn.Height;

			// calculate new size for bitmap
			float newsize = Math.Min(wWidth, wHeight);
			// The smaller factor is applied to both sides to keep the aspect ratio. For 512×300,
			// the factors are 0.5 and about 0.853, so the result is 256×150.
			if (newsize != 1) //If true then image must be reduced
			{

				bmpOut = new Bitmap(bmpIn, (int)((float)bmpIn.Width * newsize), (int)((float)bmpIn.Height * newsize));

			}

			return bmpOut;

		}
		/// <summary>
		/// Clearing the selection makes GetSelectedImage return an empty string after Cancel.
		/// </summary>
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			// deselect any selected images
			listThumbs.SelectedItems.Clear();
			// and return
			Close();
		}

		/// <summary>
		/// The button's DialogResult of OK is what reports acceptance to the caller.
		/// </summary>
		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			// return
			Close();
		}

		private void cmdDelete_Click(object sender, System.EventArgs e)
		{
			string msg;
			DataAccess da = new DataAccess();

			try
			{
				if (listThumbs.SelectedItems.Count != 0)
				{
					string name = listThumbs.SelectedItems[0].Text;

					msg = String.Format("{0} '{1}'", Language.GetText(338), name);

					// The database row is deleted first; if that throws, the image list and the
					// view are left unchanged.
					if (MessageBox.Show(Language.GetText(339), msg, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
					{
						// - remove image from database
						da.DeleteGeneralImage(listThumbs.SelectedItems[0].ImageKey);

						// - remove image from drop list
						imageList.Images.RemoveByKey(listThumbs.SelectedItems[0].ImageKey);

						// - remove item from list view
						listThumbs.SelectedItems[0].Remove();
					}
				}
			}
			catch
			{
				MessageBox.Show(Language.GetText(340), Language.GetText(38),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion

		#region Messy Code (DO NOT MODIFY)

		protected override bool ProcessKeyPreview(ref Message msg)
		{
			try
			{
				// Records keyboard activity for the shared idle tracker, and any error is ignored
				// so key handling still proceeds.
				Zalleren.ApplicationShared.GlobalKeyboardHandler.UserLastActive = DateTime.Now;
			}
			catch { }
			return base.ProcessKeyPreview(ref msg);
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.listThumbs = new System.Windows.Forms.ListView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.cmdMore = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdDelete = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listThumbs
			// 
			this.listThumbs.LargeImageList = this.imageList;
			this.listThumbs.Location = new System.Drawing.Point(40, 69);
			this.listThumbs.Margin = new System.Windows.Forms.Padding(2);
			this.listThumbs.MultiSelect = false;
			this.listThumbs.Name = "listThumbs";
			this.listThumbs.Size = new System.Drawing.Size(341, 342);
			this.listThumbs.TabIndex = 0;
			this.listThumbs.UseCompatibleStateImageBehavior = false;
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(64, 64);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "Bitmap Files (*.bmp)|*.bmp|GIF Image Files (*.gif)|*.gif|JPEG Files (*.jpg)|*.jp" +
    "g|Icon Files (*.ico)|*.ico|Metafile Files (*.wmf)|*.wmf|All files (*.*)|*.*";
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(323, 420);
			this.cmdCancel.Margin = new System.Windows.Forms.Padding(2);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(58, 59);
			this.cmdCancel.TabIndex = 2;
			this.cmdCancel.Tag = "7170";
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdOk
			// 
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOk.Location = new System.Drawing.Point(259, 420);
			this.cmdOk.Margin = new System.Windows.Forms.Padding(2);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(58, 59);
			this.cmdOk.TabIndex = 4;
			this.cmdOk.Tag = "7190";
			this.cmdOk.Text = "Ok";
			this.cmdOk.UseVisualStyleBackColor = true;
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// cmdDelete
			// 
			this.cmdDelete.Location = new System.Drawing.Point(112, 420);
			this.cmdDelete.Margin = new System.Windows.Forms.Padding(2);
			this.cmdDelete.Name = "cmdDelete";
			this.cmdDelete.Size = new System.Drawing.Size(58, 59);
			this.cmdDelete.TabIndex = 5;
			this.cmdDelete.Tag = "7168";
			this.cmdDelete.Text = "&Delete";
			this.cmdDelete.UseVisualStyleBackColor = true;
			this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
			// 
			// cmdMore
			// 
			this.cmdMore.Location = new System.Drawing.Point(48, 420);
			this.cmdMore.Margin = new System.Windows.Forms.Padding(2);
			this.cmdMore.Name = "cmdMore";
			this.cmdMore.Size = new System.Drawing.Size(58, 59);
			this.cmdMore.TabIndex = 1;
			this.cmdMore.Tag = "3014";
			this.cmdMore.Text = "&More";
			this.cmdMore.UseVisualStyleBackColor = true;
			this.cmdMore.Click += new System.EventHandler(this.cmdMore_Click);
			// 
			// ImageEditorForm
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(421, 490);
			this.Controls.Add(this.cmdDelete);
			this.Controls.Add(this.cmdOk);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdMore);
			this.Controls.Add(this.listThumbs);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageEditorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Images";
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
