/*
 * Lets the user choose whether the collection includes the database files and the SQL Server setup
 * logs. The two flags are kept on the Net2Diagnostics object. SetActive copies the stored flags
 * into the check boxes, and Next copies the boxes back. There is no Back handler.
 */
using System.Windows.Forms;
using Zalleren.LogCollector.Wizard;

namespace Zalleren.LogCollector;

/// <summary>
/// First wizard page: chooses whether the collection includes the database files and the SQL
/// Server setup logs, which the collection page (next) gathers.
/// </summary>
public class WelcomePage : ExternalWizardPage
{
    private CheckBox includeDatabase;
    private CheckBox includeSqlLogs;
    private readonly System.ComponentModel.IContainer components;
    private readonly Net2Diagnostics _net2Diagnostics;

    public WelcomePage(Net2Diagnostics net2Diagnostics)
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
        includeDatabase = new CheckBox();
        includeSqlLogs = new CheckBox();
        SuspendLayout();
        // 
        // includeDatabase
        // 
        includeDatabase.AutoSize = true;
        includeDatabase.Location = new System.Drawing.Point(200, 73);
        includeDatabase.Name = "includeDatabase";
        includeDatabase.TabIndex = 1;
        includeDatabase.Text = "Include database";
        // 
        // includeSqlLogs
        // 
        includeSqlLogs.AutoSize = true;
        includeSqlLogs.Location = new System.Drawing.Point(200, 103);
        includeSqlLogs.Name = "includeSqlLogs";
        includeSqlLogs.TabIndex = 2;
        includeSqlLogs.Text = "Include SQL logs";
        // 
        // WelcomePage
        // 
        Controls.Add(includeDatabase);
        Controls.Add(includeSqlLogs);
        Name = "WelcomePage";
        Size = new System.Drawing.Size(692, 571);
        SetActive += WelcomePage_SetActive;
        WizardNext += WelcomePage_WizardNext;
        ResumeLayout(false);
        PerformLayout();
    }

    private void WelcomePage_SetActive(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // The boxes are refilled on each visit, so returning here shows the stored choices.
        includeDatabase.Checked = _net2Diagnostics.IncludeDatabase;
        includeSqlLogs.Checked = _net2Diagnostics.IncludeSqlLogs;

        // Only Next is enabled, which leaves Back disabled on this page.
        SetWizardButtons(WizardButtons.Next);
    }

    private void WelcomePage_WizardNext(object sender, WizardPageEventArgs e)
    {
        // The choices are stored only when Next is pressed.
        _net2Diagnostics.IncludeDatabase = includeDatabase.Checked;
        _net2Diagnostics.IncludeSqlLogs = includeSqlLogs.Checked;
    }
}
