namespace Zalleren.ExacqControl
{
    partial class MultiViewer
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.picUser = new System.Windows.Forms.PictureBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.pnlMulti = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlControls = new System.Windows.Forms.Panel();
            this.lblDisplayDateTime = new System.Windows.Forms.Label();
            this.downloadPBar = new System.Windows.Forms.ProgressBar();
            this.playbackTimeControl = new PlaybackTimeControl();
            ((System.ComponentModel.ISupportInitialize)(this.picUser)).BeginInit();
            this.pnlControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblName.BackColor = System.Drawing.Color.Transparent;
            this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblName.ForeColor = System.Drawing.Color.White;
            this.lblName.Location = new System.Drawing.Point(0, 450);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(194, 23);
            this.lblName.TabIndex = 4;
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picUser
            // 
            this.picUser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.picUser.BackColor = System.Drawing.Color.Transparent;
            this.picUser.Location = new System.Drawing.Point(3, 175);
            this.picUser.Name = "picUser";
            this.picUser.Size = new System.Drawing.Size(194, 250);
            this.picUser.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picUser.TabIndex = 5;
            this.picUser.TabStop = false;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.ForeColor = System.Drawing.Color.White;
            this.lblMessage.Location = new System.Drawing.Point(0, 120);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(200, 50);
            this.lblMessage.TabIndex = 6;
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlMulti
            // 
            this.pnlMulti.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMulti.Location = new System.Drawing.Point(200, 0);
            this.pnlMulti.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMulti.Name = "pnlMulti";
            this.pnlMulti.Size = new System.Drawing.Size(600, 480);
            this.pnlMulti.TabIndex = 7;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(200, 0);
            this.splitter1.Margin = new System.Windows.Forms.Padding(0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 480);
            this.splitter1.TabIndex = 8;
            this.splitter1.TabStop = false;
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.lblDisplayDateTime);
            this.pnlControls.Controls.Add(this.downloadPBar);
            this.pnlControls.Controls.Add(this.playbackTimeControl);
            this.pnlControls.Controls.Add(this.lblMessage);
            this.pnlControls.Controls.Add(this.picUser);
            this.pnlControls.Controls.Add(this.lblName);
            this.pnlControls.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlControls.Location = new System.Drawing.Point(0, 0);
            this.pnlControls.Margin = new System.Windows.Forms.Padding(0);
            this.pnlControls.MinimumSize = new System.Drawing.Size(200, 480);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(200, 480);
            this.pnlControls.TabIndex = 8;
            // 
            // lblDisplayDateTime
            // 
            this.lblDisplayDateTime.AutoSize = true;
            this.lblDisplayDateTime.BackColor = System.Drawing.Color.Transparent;
            this.lblDisplayDateTime.ForeColor = System.Drawing.Color.White;
            this.lblDisplayDateTime.Location = new System.Drawing.Point(3, 105);
            this.lblDisplayDateTime.MinimumSize = new System.Drawing.Size(194, 0);
            this.lblDisplayDateTime.Name = "lblDisplayDateTime";
            this.lblDisplayDateTime.Size = new System.Drawing.Size(194, 13);
            this.lblDisplayDateTime.TabIndex = 0;
            this.lblDisplayDateTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // downloadPBar
            // 
            this.downloadPBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.downloadPBar.BackColor = System.Drawing.Color.Black;
            this.downloadPBar.ForeColor = System.Drawing.Color.PaleGreen;
            this.downloadPBar.Location = new System.Drawing.Point(50, 425);
            this.downloadPBar.Name = "downloadPBar";
            this.downloadPBar.Size = new System.Drawing.Size(100, 23);
            this.downloadPBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.downloadPBar.TabIndex = 8;
            this.downloadPBar.Visible = false;
            // 
            // playbackTimeControl
            // 
            this.playbackTimeControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.playbackTimeControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.playbackTimeControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playbackTimeControl.Location = new System.Drawing.Point(0, 0);
            this.playbackTimeControl.Name = "playbackTimeControl";
            this.playbackTimeControl.Size = new System.Drawing.Size(200, 100);
            this.playbackTimeControl.TabIndex = 9;
            // 
            // MultiViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlMulti);
            this.Controls.Add(this.pnlControls);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "MultiViewer";
            this.Size = new System.Drawing.Size(800, 480);
            ((System.ComponentModel.ISupportInitialize)(this.picUser)).EndInit();
            this.pnlControls.ResumeLayout(false);
            this.pnlControls.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.PictureBox picUser;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Panel pnlMulti;
        private PlaybackTimeControl playbackTimeControl;
        private System.Windows.Forms.Panel pnlControls;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ProgressBar downloadPBar;
        private System.Windows.Forms.Label lblDisplayDateTime;
    }
}
