using System;
using System.Windows.Forms;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;

namespace Zalleren.Login
{
    /// <summary>
    /// Asks for the server to connect to, starting from the one in the settings. ServerName is
    /// empty unless OK was pressed with a name.
    /// </summary>
    public class ServerChooser : Form
    {
        private readonly TextBox txtServer = new TextBox();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();

        public ServerChooser()
        {
            Text = Lang.LoadString("ServerChooser_Title");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new System.Drawing.Size(260, 80);
            txtServer.SetBounds(12, 12, 236, 20);
            txtServer.Text = Net2Settings.HostName;
            btnOK.SetBounds(92, 44, 75, 23);
            btnOK.Text = Lang.LoadString("ServerChooser_OK");
            btnOK.DialogResult = DialogResult.OK;
            btnCancel.SetBounds(173, 44, 75, 23);
            btnCancel.Text = Lang.LoadString("ServerChooser_Cancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { txtServer, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        public string ServerName
        {
            get { return DialogResult == DialogResult.OK ? (txtServer.Text ?? "").Trim() : ""; }
        }

        /// <summary>
        /// The chooser holds no connections of its own; callers close it this way after use.
        /// </summary>
        public void CloseConnections()
        {
        }
    }
}
