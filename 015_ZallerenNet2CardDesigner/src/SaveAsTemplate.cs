/*
 * A user control that asks for a template name and reports the result through its Finished event.
 * The OK handler raises Finished with the trimmed name passed as the sender, while Cancel raises
 * it with a null sender. Subscribers can tell the two outcomes apart by checking that sender. Each
 * key typed in the name box is first passed to OfficeControlObject.HandleTemplateNameChar.
 */
using DevComponents.Editors;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalleren.Net2.CardDesigner
{
    public class SaveAsTemplate : System.Windows.Forms.UserControl
    {
        private System.EventHandler finished;
        /// <summary>
        /// Both accessors use a compare-exchange loop: read the field, build the combined or
        /// reduced delegate, and store it only if the field still holds what was read; otherwise
        /// retry with the newer value so concurrent subscribers keep each other's handlers.
        /// </summary>
        public event EventHandler Finished
        {
            add
            {
                EventHandler updated;
                System.EventHandler expected;

                System.EventHandler current = finished;
                do
                {
                    expected = current;
                    updated = (EventHandler)System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref finished, updated, expected);
                }
                while ((object)current != expected);
            }
            remove
            {
                EventHandler updated;
                System.EventHandler expected;

                System.EventHandler current = finished;

                do
                {
                    expected = current;
                    updated = (EventHandler)System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref finished, updated, expected);
                }
                while ((object)current != expected);
            }
        }

        public SaveAsTemplate()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the controls it and the panel-style call work on
            // already exist.
            Zalleren.ApplicationShared.Language.LoadStringsFromTag(this);
            PagePanel.ApplyPanelStyle(panelBack);
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            // Whitespace-only input counts as empty, since "  " trims to "".
            if (txtTemplateName.Text.Trim() == string.Empty)
            {
                txtTemplateName.Clear();
                // Clear followed by SelectedText leaves only the returned text in the box,
                // selected for the user to overwrite.
                txtTemplateName.SelectedText = c.au(13719);
                txtTemplateName.Focus();
                return;
            }
            // The name travels as the sender argument, so " Badge " is reported as "Badge".
            finished(txtTemplateName.Text.Trim(), null);
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // A null sender is how subscribers recognise a cancel.
            finished(null, null);
        }

        private void txtTemplateName_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            OfficeControlObject.HandleTemplateNameChar(e);
        }

        ///<summary>
        ///Clean up any resources being used.
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        ///<summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        ///</summary>
        private void InitializeComponent()
        {
            this.txtTemplateName = new System.Windows.Forms.TextBox();
            this.cmdCancel = new DevComponents.DotNetBar.ButtonX();
            this.cmdOk = new DevComponents.DotNetBar.ButtonX();
            this.panelBack = new DevComponents.DotNetBar.PanelEx();
            this.panelBack.SuspendLayout();
            this.SuspendLayout();

            this.txtTemplateName.Location = new System.Drawing.Point(3, 5);
            this.txtTemplateName.Margin = new System.Windows.Forms.Padding(2);
            this.txtTemplateName.Name = c.au(13546);
            this.txtTemplateName.Size = new System.Drawing.Size(154, 42);
            this.txtTemplateName.TabIndex = 19;
            this.txtTemplateName.KeyPress +=
                new System.Windows.Forms.KeyPressEventHandler(this.txtTemplateName_KeyPress);

            this.cmdCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cmdCancel.Location = new System.Drawing.Point(155, 70);
            this.cmdCancel.Margin = new System.Windows.Forms.Padding(2);
            this.cmdCancel.Name = c.au(13337);
            this.cmdCancel.Size = new System.Drawing.Size(58, 59);
            this.cmdCancel.TabIndex = 20;
            this.cmdCancel.Tag = c.au(13351);
            this.cmdCancel.Text = c.au(13780);
            this.cmdCancel.Click +=
                new System.EventHandler(this.cmdCancel_Click);

            this.cmdOk.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cmdOk.Location = new System.Drawing.Point(75, 70);
            this.cmdOk.Margin = new System.Windows.Forms.Padding(2);
            this.cmdOk.Name = c.au(13352);
            this.cmdOk.Size = new System.Drawing.Size(58, 59);
            this.cmdOk.TabIndex = 5;
            this.cmdOk.Tag = c.au(13385);
            this.cmdOk.Text = c.au(13764);
            this.cmdOk.Click +=
                new System.EventHandler(this.cmdOk_Click);

            this.panelBack.CanvasColor = SystemColors.Control;
            this.panelBack.Controls.Add(this.txtTemplateName);
            this.panelBack.Controls.Add(this.cmdOk);
            this.panelBack.Controls.Add(this.cmdCancel);
            this.panelBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBack.Location = new System.Drawing.Point(0, 0);
            this.panelBack.Name = c.au(13362);
            this.panelBack.Size = new System.Drawing.Size(156, 48);
            this.panelBack.Style.Alignment =
                System.Drawing.StringAlignment.Center;
            this.panelBack.Style.BackColor1.ColorSchemePart =
                DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.panelBack.Style.BackColor2.ColorSchemePart =
                DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
            this.panelBack.Style.Border =
               DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelBack.Style.BorderColor.ColorSchemePart =
                DevComponents.DotNetBar.eColorSchemePart.ItemBorder;
            this.panelBack.Style.ForeColor.ColorSchemePart =
                DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelBack.Style.GradientAngle = 90;
            this.panelBack.TabIndex = 40;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelBack);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = c.au(13497);
            this.Size = new System.Drawing.Size(156, 48);

            this.panelBack.ResumeLayout(false);
            this.panelBack.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        ///<summary>
        ///Required designer variable.
        ///</summary>
        private System.ComponentModel.IContainer components;
        private DevComponents.DotNetBar.ButtonX cmdOk;
        private DevComponents.DotNetBar.ButtonX cmdCancel;
        private System.Windows.Forms.TextBox txtTemplateName;
        private DevComponents.DotNetBar.PanelEx panelBack;
    }
}
