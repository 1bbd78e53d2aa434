/*
 * Lists the files the diagnostics collector found, keeping each full path but displaying only the
 * file name. The list is rebuilt from the shared Net2Diagnostics object whenever the page becomes
 * active, and the first entry is selected so the view button follows it. Viewing is enabled only
 * for .txt files, which open in Notepad. Back always returns to the collection page.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Zalleren.LogCollector.Wizard;

namespace Zalleren.LogCollector;

public class FilesFoundPage : InternalWizardPage
{
    private ListBox fileList;
    private Button viewLog;
    private readonly System.ComponentModel.IContainer components;
    private readonly Net2Diagnostics _net2Diagnostics;

    public FilesFoundPage(Net2Diagnostics net2Diagnostics)
    {
        InitializeComponent();

        _net2Diagnostics = net2Diagnostics;

        Language.LoadStringsFromTag(this);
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
        fileList = new ListBox();
        viewLog = new Button();
        SuspendLayout();
        // 
        // Banner
        // 
        Banner.Size = new System.Drawing.Size(692, 56);
        Banner.Subtitle = "Please select the files you want to include in the collection.             Files shown may be large.";
        Banner.SubtitleTag = "COLLECTIONFILESBANNERSUBTITLE";
        Banner.Title = "Files found";
        Banner.TitleTag = "COLLECTIONFILESBANNERTITLE";
        // 
        // fileList
        // 
        fileList.FormattingEnabled = true;
        fileList.Location = new System.Drawing.Point(25, 73);
        fileList.Name = "fileList";
        fileList.Size = new System.Drawing.Size(636, 446);
        fileList.TabIndex = 9;
        fileList.MouseDoubleClick += FileList_MouseDoubleClick;
        fileList.SelectedValueChanged += FileList_SelectedValueChanged;
        // 
        // viewLog
        // 
        viewLog.Location = new System.Drawing.Point(25, 525);
        viewLog.Name = "viewLog";
        viewLog.Size = new System.Drawing.Size(123, 23);
        viewLog.Tag = "VIEWLOG";
        viewLog.TabIndex = 14;
        viewLog.Text = "View Log...";
        viewLog.UseVisualStyleBackColor = true;
        viewLog.Click += ViewLog_Click;
        // 
        // FilesFoundPage
        // 
        Controls.Add(fileList);
        Controls.Add(viewLog);
        Name = "FilesFoundPage";
        Size = new System.Drawing.Size(692, 571);
        SetActive += FilesFoundPage_SetActive;
        WizardBack += FilesFoundPage_WizardBack;
        Controls.SetChildIndex(Banner, 0);
        Controls.SetChildIndex(viewLog, 0);
        Controls.SetChildIndex(fileList, 0);
        ResumeLayout(false);
    }
    
    private void FilesFoundPage_SetActive(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Clearing first stops repeated visits to the page from duplicating entries.
        fileList.Items.Clear();

        // Add files found by collector
        foreach (string fileName in _net2Diagnostics.Files)
        {
            var item = new CheckBoxListItem
            {
                FileName = fileName,
                Text = Path.GetFileName(fileName)
            };

            fileList.Items.Add(item);
        }

        // Check the first file and enable the view log button
        if (fileList.Items.Count > 0)
        {
            // Setting index 0 raises SelectedValueChanged, which decides whether the view button
            // is enabled for that file.
            fileList.SelectedIndex = 0;
        }
        else
        {
            viewLog.Enabled = false;
        }

        SetWizardButtons(WizardButtons.Back | WizardButtons.Next);
    }

    /// <summary>
    /// View the selected text file in notepad
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ViewLog_Click(object sender, EventArgs e)
    {
        if (fileList.SelectedIndex >= 0)
        {
            // The cast holds because the activation handler adds only CheckBoxListItem objects.
            CheckBoxListItem item = (CheckBoxListItem)fileList.SelectedItem;
            // GetExtension keeps the dot, so "C:\logs\App.TXT" gives ".TXT", which matches
            // case-insensitively; other files do nothing.
            if (Path.GetExtension(item.FileName).EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
            {
                // The quotes keep a path containing spaces as one argument.
                System.Diagnostics.Process.Start("notepad.exe", "\"" + item.FileName + "\"");
            }
        }
    }

    private void FileList_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        ViewLog_Click(sender, e);
    }

    private void FileList_SelectedValueChanged(object sender, EventArgs e)
    {
        CheckBoxListItem item = (CheckBoxListItem)fileList.SelectedItem;
        if (item == null)
        {
            viewLog.Enabled = false;
            return;
        }
        viewLog.Enabled = Path.GetExtension(item.FileName).EndsWith(".txt", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Go back to the collection page.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FilesFoundPage_WizardBack(object sender, WizardPageEventArgs e)
    {
        e.NewPage = nameof(CollectionPage);
    }
}
