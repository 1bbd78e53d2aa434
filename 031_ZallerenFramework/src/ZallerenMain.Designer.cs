namespace Zalleren.Framework
{
  partial class ZallerenMain
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = (System.ComponentModel.IContainer) new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (ZallerenMain));
      this.ribbonFramework = new DevComponents.DotNetBar.RibbonControl();
      this.officeStartButton = new DevComponents.DotNetBar.Office2007StartButton();
      this.itemContainer1 = new DevComponents.DotNetBar.ItemContainer();
      this.qatCustomizeItem1 = new DevComponents.DotNetBar.QatCustomizeItem();
      this.tabItem1 = new DevComponents.DotNetBar.TabItem(this.components);
      this.tabComponents = new DevComponents.DotNetBar.TabControl();
      this.tabControlPanel1 = new DevComponents.DotNetBar.TabControlPanel();
      this.tabItem2 = new DevComponents.DotNetBar.TabItem(this.components);
      this.superTooltip = new DevComponents.DotNetBar.SuperTooltip();
      this.timer = new System.Windows.Forms.Timer(this.components);
      this.tmrUserLastActive = new System.Windows.Forms.Timer(this.components);
      ((System.ComponentModel.ISupportInitialize) this.tabComponents).BeginInit();
      this.tabComponents.SuspendLayout();
      this.SuspendLayout();
      this.ribbonFramework.BackgroundStyle.Class = "";
      this.ribbonFramework.CaptionFont = new System.Drawing.Font("Segoe UI Semibold", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte) 0);
      this.ribbonFramework.CaptionVisible = true;
      this.ribbonFramework.Dock = System.Windows.Forms.DockStyle.Top;
      this.ribbonFramework.KeyTipsFont = new System.Drawing.Font("Segoe UI", 6f);
      this.ribbonFramework.Location = new System.Drawing.Point(4, 1);
      this.ribbonFramework.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.ribbonFramework.MinimumSize = new System.Drawing.Size(0, 120);
      this.ribbonFramework.Name = "ribbonFramework";
      this.ribbonFramework.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
      this.ribbonFramework.QuickToolbarItems.AddRange(new DevComponents.DotNetBar.BaseItem[2]
      {
        (DevComponents.DotNetBar.BaseItem) this.officeStartButton,
        (DevComponents.DotNetBar.BaseItem) this.qatCustomizeItem1
      });
      this.ribbonFramework.Size = new System.Drawing.Size(710, 139);
      this.ribbonFramework.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
      this.ribbonFramework.TabGroupHeight = 21;
      this.ribbonFramework.TabIndex = 0;
      this.ribbonFramework.Text = "Card Design";
      this.ribbonFramework.SelectedRibbonTabChanged += new System.EventHandler(this.ribbonFramework_SelectedRibbonTabChanged);
      this.officeStartButton.AutoExpandOnClick = true;
      this.officeStartButton.CanCustomize = false;
      this.officeStartButton.HotTrackingStyle = DevComponents.DotNetBar.eHotTrackingStyle.Image;
      this.officeStartButton.Image = (System.Drawing.Image) resources.GetObject("officeStartButton.Image");
      this.officeStartButton.ImagePaddingHorizontal = 2;
      this.officeStartButton.ImagePaddingVertical = 2;
      this.officeStartButton.Name = "officeStartButton";
      this.officeStartButton.ShowSubItems = false;
      this.officeStartButton.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[1]
      {
        (DevComponents.DotNetBar.BaseItem) this.itemContainer1
      });
      this.officeStartButton.Text = "Main Menu";
      this.officeStartButton.PopupOpen += new DevComponents.DotNetBar.DotNetBarManager.PopupOpenEventHandler(this.officeStartButton_PopupOpen);
      this.itemContainer1.BackgroundStyle.Class = "RibbonFileMenuContainer";
      this.itemContainer1.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
      this.itemContainer1.Name = "itemContainer1";
      this.qatCustomizeItem1.Name = "qatCustomizeItem1";
      this.tabItem1.Name = "tabItem1";
      this.tabItem1.Text = "tabItem1";
      this.tabComponents.BackColor = System.Drawing.Color.FromArgb(160 /*0xA0*/, 185 /*0xB9*/, 221 /*0xDD*/);
      this.tabComponents.CanReorderTabs = true;
      this.tabComponents.Controls.Add((System.Windows.Forms.Control) this.tabControlPanel1);
      this.tabComponents.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabComponents.Location = new System.Drawing.Point(4, 140);
      this.tabComponents.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.tabComponents.Name = "tabComponents";
      this.tabComponents.SelectedTabFont = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold);
      this.tabComponents.SelectedTabIndex = 0;
      this.tabComponents.Size = new System.Drawing.Size(710, 25);
      this.tabComponents.TabIndex = 1;
      this.tabComponents.TabLayoutType = DevComponents.DotNetBar.eTabLayoutType.FixedWithNavigationBox;
      this.tabComponents.Tabs.Add(this.tabItem2);
      this.tabComponents.TabStop = false;
      this.tabComponents.TabsVisible = false;
      this.tabComponents.Text = "tabControl1";
      this.tabControlPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabControlPanel1.Location = new System.Drawing.Point(0, 26);
      this.tabControlPanel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.tabControlPanel1.Name = "tabControlPanel1";
      this.tabControlPanel1.Padding = new System.Windows.Forms.Padding(1);
      this.tabControlPanel1.Size = new System.Drawing.Size(710, 18);
      this.tabControlPanel1.Style.BackColor1.Color = System.Drawing.Color.FromArgb(142, 179, 231);
      this.tabControlPanel1.Style.BackColor2.Color = System.Drawing.Color.FromArgb(230, 239, 255);
      this.tabControlPanel1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
      this.tabControlPanel1.Style.BorderColor.Color = System.Drawing.Color.FromArgb(66, 124, 212);
      this.tabControlPanel1.Style.BorderSide = DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right | DevComponents.DotNetBar.eBorderSide.Bottom;
      this.tabControlPanel1.Style.GradientAngle = 90;
      this.tabControlPanel1.TabIndex = 1;
      this.tabControlPanel1.TabItem = this.tabItem2;
      this.tabItem2.AttachedControl = (System.Windows.Forms.Control) this.tabControlPanel1;
      this.tabItem2.Name = "tabItem2";
      this.tabItem2.Text = "tabItem2";
      this.superTooltip.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.timer.Interval = 500;
      this.timer.Tick += new System.EventHandler(this.timer_Tick);
      this.tmrUserLastActive.Interval = 5000;
      this.tmrUserLastActive.Tick += new System.EventHandler(this.tmrUserLastActive_Tick);
      this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(710, 387);
      this.Controls.Add((System.Windows.Forms.Control) this.tabComponents);
      this.Controls.Add((System.Windows.Forms.Control) this.ribbonFramework);
      this.Icon = (System.Drawing.Icon) resources.GetObject("$this.Icon");
      this.KeyPreview = true;
      this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.Name = "ZallerenMain";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Card Design";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ZallerenMain_FormClosing);
      this.Load += new System.EventHandler(this.ZallerenMain_Load);
      ((System.ComponentModel.ISupportInitialize) this.tabComponents).EndInit();
      this.tabComponents.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
