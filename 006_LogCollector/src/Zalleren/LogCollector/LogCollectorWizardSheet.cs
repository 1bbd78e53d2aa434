/*
 * Builds the main wizard window and its ordered pages, from welcome through collection, file
 * review, saving and completion. A single Net2Diagnostics instance is passed to every page except
 * the last. This lets what one page gathers be seen by the pages that follow.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Zalleren.LogCollector.Wizard;

namespace Zalleren.LogCollector;

public class LogCollectorWizardSheet : WizardSheet
{
    private readonly IContainer components;
    
    public LogCollectorWizardSheet()
    {
        InitializeComponent();

        // Uses the icon of the running executable as the window icon.
        Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly()?.Location);

        // The pages share this one instance, and their order below is the order in which the
        // wizard shows them.
        Net2Diagnostics net2Diagnostics = new Net2Diagnostics();

        Pages.Add(new WelcomePage(net2Diagnostics));
        Pages.Add(new CollectionPage(net2Diagnostics));
        Pages.Add(new FilesFoundPage(net2Diagnostics));
        Pages.Add(new SaveFilesPage(net2Diagnostics));
        Pages.Add(new SavingFilesPage(net2Diagnostics));
        Pages.Add(new CompletePage());

        Text = "Net2 Out of band log collector";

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
        SuspendLayout();
        // 
        // LogCollectorWizardSheet
        // 
        AutoScaleBaseSize = new Size(6, 18);
        ClientSize = new Size(720, 628);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        Name = "LogCollectorWizardSheet";
        Text = "Net2 Out of band log collector";
        Load += LogCollectorWizardSheet_Load;
        ResumeLayout(false);
    }

    private void LogCollectorWizardSheet_Load(object sender, EventArgs e)
    {

    }
}
