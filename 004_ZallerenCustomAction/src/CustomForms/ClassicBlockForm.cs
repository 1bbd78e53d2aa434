/*
 * Shows a dialog listing the entries of an integer-to-string map in a two-column table, with the
 * string first and the integer second. It also shows how many entries there are and a link that
 * opens a web page. Every caption comes from the passed resource set by numeric key. The
 * constructor fills the table, loads the captions, then puts the count into the label. Closing the
 * form by the button or by the frame leaves its result as OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
namespace Zalleren.CustomAction.CustomForms;
public class ClassicBlockForm : Form
{
	private readonly Dictionary<int, string> classics;
	private readonly Session session;
	private readonly ResourceSet resource;
	private const string NET2_CLASSIC_WEB_LINK = "https://www.vendor-info.example/6934";
	private IContainer components;
	private Button btnCancel;
	private Label lbInfo;
	private PictureBox pcClassic;
	private Label lbClassicCount;
	private ListView lvClassics;
	private LinkLabel llReadMore;
	public ClassicBlockForm(Dictionary<int, string> classics, Session session, ResourceSet resource)
	{
		InitializeComponent();
		this.classics = classics;
		this.session = session;
		this.resource = resource;
		(lvClassics.Columns.Add(resource.GetString("405"), 100)).Width = 450;
		lvClassics.Columns.Add(resource.GetString("406"), 100);
		foreach (KeyValuePair<int, string> classic in classics)
		{
			ListViewItem listViewItem = new ListViewItem(classic.Value.ToString());
			listViewItem.SubItems.Add(classic.Key.ToString());
			lvClassics.Items.Add(listViewItem);
		}
		LoadTranslatedStrings();
		// This must come after LoadTranslatedStrings, which resets the label text; with three
		// entries the {1} marker becomes 3.
		lbClassicCount.Text = lbClassicCount.Text.Replace("{1}", classics.Count().ToString());
	}
	private void LoadTranslatedStrings()
	{
		Text = resource.GetString("401");
		lbInfo.Text = resource.GetString("402");
		lbClassicCount.Text = resource.GetString("403");
		llReadMore.Text = resource.GetString("404");
		btnCancel.Text = resource.GetString("109");
	}
	private void button1_Click(object sender, EventArgs e)
	{
		Close();
	}
	private void llReadMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		ProcessStartInfo startInfo = new ProcessStartInfo
		{
			FileName = NET2_CLASSIC_WEB_LINK,
			UseShellExecute = true
		};
		Process.Start(startInfo);
	}
	private void ClassicBlockForm_FormClosed(object sender, FormClosedEventArgs e)
	{
		base.DialogResult = DialogResult.OK;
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Zalleren.CustomAction.CustomForms.ClassicBlockForm));
		this.btnCancel = new System.Windows.Forms.Button();
		this.lbInfo = new System.Windows.Forms.Label();
		this.pcClassic = new System.Windows.Forms.PictureBox();
		this.lbClassicCount = new System.Windows.Forms.Label();
		this.lvClassics = new System.Windows.Forms.ListView();
		this.llReadMore = new System.Windows.Forms.LinkLabel();
 		((System.ComponentModel.ISupportInitialize)(this.pcClassic)).BeginInit();
 		this.SuspendLayout();
 		this.btnCancel.Location = new System.Drawing.Point(473, 280);
 		this.btnCancel.Name = "btnCancel";
 		this.btnCancel.Size = new System.Drawing.Size(132, 23);
 		this.btnCancel.TabIndex = 0;
 		this.btnCancel.Text = "OK";
 		this.btnCancel.UseVisualStyleBackColor = true;
 		this.btnCancel.Click += new System.EventHandler(this.button1_Click);
 		this.lbInfo.Location = new System.Drawing.Point(152, 30);
 		this.lbInfo.Name = "lbInfo";
 		this.lbInfo.Size = new System.Drawing.Size(453, 92);
 		this.lbInfo.TabIndex = 3;
 		this.lbInfo.Text = resources.GetString("lbInfo.Text");
 		this.pcClassic.BackColor = System.Drawing.SystemColors.Control;
 		this.pcClassic.Image = ((System.Drawing.Image)(resources.GetObject("pcClassic.Image")));
 		this.pcClassic.Location = new System.Drawing.Point(16, 12);
 		this.pcClassic.Name = "pcClassic";
 		this.pcClassic.Size = new System.Drawing.Size(130, 130);
 		this.pcClassic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
 		this.pcClassic.TabIndex = 4;
 		this.pcClassic.TabStop = false;
 		this.lbClassicCount.AutoSize = true;
 		this.lbClassicCount.Location = new System.Drawing.Point(13, 149);
 		this.lbClassicCount.Name = "lbClassicCount";
 		this.lbClassicCount.Size = new System.Drawing.Size(212, 13);
 		this.lbClassicCount.TabIndex = 5;
 		this.lbClassicCount.Text = "Number of controllers requiring upgrade: {1}";
 		this.lvClassics.HideSelection = false;
 		this.lvClassics.Location = new System.Drawing.Point(16, 167);
 		this.lvClassics.Name = "lvClassics";
 		this.lvClassics.Size = new System.Drawing.Size(588, 107);
 		this.lvClassics.TabIndex = 7;
 		this.lvClassics.UseCompatibleStateImageBehavior = false;
 		this.lvClassics.View = System.Windows.Forms.View.Details;
 		this.llReadMore.AutoSize = true;
 		this.llReadMore.Location = new System.Drawing.Point(13, 285);
 		this.llReadMore.Name = "llReadMore";
 		this.llReadMore.Size = new System.Drawing.Size(60, 13);
 		this.llReadMore.TabIndex = 8;
 		this.llReadMore.TabStop = true;
 		this.llReadMore.Text = "Read More";
 		this.llReadMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llReadMore_LinkClicked);
 		this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
 		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
 		base.ClientSize = new System.Drawing.Size(616, 310);
 		base.Controls.Add(this.llReadMore);
 		base.Controls.Add(this.lvClassics);
 		base.Controls.Add(this.lbClassicCount);
 		base.Controls.Add(this.pcClassic);
 		base.Controls.Add(this.lbInfo);
 		base.Controls.Add(this.btnCancel);
 		base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
 		base.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
 		base.Name = "ClassicBlockForm";
 		base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
 		this.Text = "Install Warning!";
 		base.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ClassicBlockForm_FormClosed);
 		((System.ComponentModel.ISupportInitialize)(this.pcClassic)).EndInit();
 		this.ResumeLayout(false);
 		this.PerformLayout();
	}
}
