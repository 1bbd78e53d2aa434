/*
 * Lets the user choose the zip path and the comment stored in it, keeping both on the
 * Net2Diagnostics object passed to the constructor. On SetActive the page proposes a default path
 * if none is stored yet, then fills both boxes from the stored values. Browse opens a save dialog
 * seeded with the current text. Next refuses an empty name and otherwise writes both values back.
 * No WizardBack handler is subscribed, so leaving by Back keeps nothing typed here.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Zalleren.LogCollector.Wizard;

namespace Zalleren.LogCollector;

/// <summary>
/// Wizard page choosing the zip file the collection is saved to and the comment stored in it;
/// the saving page (next) writes the zip.
/// </summary>
public class SaveFilesPage : InternalWizardPage
{
    private TextBox zipFilename;
    private Button browse;
    private TextBox zipComment;
    private readonly System.ComponentModel.IContainer components;
    /// <summary>
    /// The page reads its starting values from this object and writes them back to it only when
    /// Next succeeds.
    /// </summary>
    private readonly Net2Diagnostics _net2Diagnostics;

    public SaveFilesPage(Net2Diagnostics net2Diagnostics)
    {
        InitializeComponent();

        _net2Diagnostics = net2Diagnostics;

        // Called after InitializeComponent, because it works on the controls that call creates.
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
        zipFilename = new TextBox();
        browse = new Button();
        zipComment = new TextBox();
        SuspendLayout();
        // 
        // Banner
        // 
        Banner.Size = new System.Drawing.Size(692, 56);
        Banner.Title = "SaveFilesPage";
        // 
        // zipFilename
        // 
        zipFilename.Location = new System.Drawing.Point(25, 73);
        zipFilename.Name = "zipFilename";
        zipFilename.Size = new System.Drawing.Size(507, 20);
        zipFilename.TabIndex = 1;
        // 
        // browse
        // 
        browse.Location = new System.Drawing.Point(538, 71);
        browse.Name = "browse";
        browse.Size = new System.Drawing.Size(123, 23);
        browse.TabIndex = 2;
        browse.Text = "...";
        browse.UseVisualStyleBackColor = true;
        browse.Click += Browse_Click;
        // 
        // zipComment
        // 
        zipComment.Location = new System.Drawing.Point(25, 109);
        zipComment.Multiline = true;
        zipComment.Name = "zipComment";
        zipComment.ScrollBars = ScrollBars.Vertical;
        zipComment.Size = new System.Drawing.Size(636, 410);
        zipComment.TabIndex = 3;
        // 
        // SaveFilesPage
        // 
        Controls.Add(zipFilename);
        Controls.Add(browse);
        Controls.Add(zipComment);
        Name = "SaveFilesPage";
        Size = new System.Drawing.Size(692, 571);
        SetActive += SaveFilesPage_SetActive;
        WizardNext += SaveFilesPage_WizardNext;
        Controls.SetChildIndex(Banner, 0);
        ResumeLayout(false);
        PerformLayout();
    }

    private void SaveFilesPage_SetActive(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // The first visit proposes a zip named after the machine and the time, in My Documents.
        if (string.IsNullOrEmpty(_net2Diagnostics.ZipFilename))
        {
            // The name is the machine name, an underscore and a timestamp formatted as four-digit
            // year, month, day, underscore, then 24-hour hours, minutes and seconds, so names made
            // on one machine sort by time.
            _net2Diagnostics.ZipFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                Environment.MachineName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");
        }

        // The boxes are refilled from the stored values on every activation, so unsaved edits left
        // behind by Back are replaced.
        zipFilename.Text = _net2Diagnostics.ZipFilename;
        zipComment.Text = _net2Diagnostics.ZipComment;

        // Next stays enabled even with an empty name; that case is caught in the WizardNext
        // handler instead.
        SetWizardButtons(WizardButtons.Back | WizardButtons.Next);
    }

    private void Browse_Click(object sender, EventArgs e)
    {
        using (var dialog = new SaveFileDialog())
        {
            dialog.Filter = "Zip files (*.zip)|*.zip";
            // Seeding the dialog with the current text makes it open on the proposed folder and
            // name.
            dialog.FileName = zipFilename.Text;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // Only OK copies the choice; cancelling the dialog leaves the text as it was.
                zipFilename.Text = dialog.FileName;
            }
        }
    }

    /// <summary>
    /// Stays on this page while no file name is given.
    /// </summary>
    private void SaveFilesPage_WizardNext(object sender, WizardPageEventArgs e)
    {
        if (string.IsNullOrEmpty(zipFilename.Text))
        {
            // Cancelling the move keeps the wizard on this page and stores nothing.
            e.Cancel = true;
            return;
        }

        _net2Diagnostics.ZipFilename = zipFilename.Text;
        _net2Diagnostics.ZipComment = zipComment.Text;
    }
}
