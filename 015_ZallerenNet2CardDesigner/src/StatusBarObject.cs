using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using log4net;
using DevComponents.DotNetBar;

namespace Zalleren.Net2.CardDesigner
{
    /// <summary>
    /// Status bar panel that shows timed selection messages and a zoom slider linked to the
    /// MainHandler.
    /// </summary>
    public class StatusBarObject : UserControl, IControlPanel
    {
        /// <summary>
        /// Zoom as a factor, 1.0 to 2.0 over the slider's 0..100 range.
        /// </summary>
        float _zoomScale;

        // Declare an event so that the highest object can subscribe to it in order to pass information through the MainFacilitator
        private event MainEventHandler _mainEvent;

        // Subscribe to a MainEvent, specifying the event handler - required to create commands
        void IControlPanel.SubscribeToMainEvent(MainEventHandler handler)
        {
            _mainEvent += handler;
        }
        public StatusBarObject()
        {
            InitializeComponent();
        }

        // Get called when passing a command from the MainHandler to us
        void IControlPanel.MainCommand(object sender, MainEventArgs args)
        {
            try
            {
                switch (args.MainEvent)
                {
                    case MainEventType.StatusMessage:
                        {
                            HandleSelectItem(args);
                            break;
                        }

                    case MainEventType.ZoomControlSetZoom:
                        {
                            // Inverse of the slider mapping. For example, an incoming scale of
                            // 1.25 becomes 125, which sets the slider to 25.
                            float zoom = (float)args.Data * 100;
                            siScale.Value = (int)zoom - 100;
                            break;
                        }

                    case MainEventType.DefaultChange:
                        {
                            Initialise();
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed so a failing command never reaches the
                // MainHandler.
                _logger.Error(args.ToString(), e);
                return;
            }
        }

        // Return the control that contains the functionality that we require
        public object GetControl()
        {
            return statusBar;
        }

        // Initialise the zoom bar and remove any status message that there might be
        private void Initialise()
        {
            siScale.Minimum = 0;
            siScale.Value = (int)siScale.Minimum;
            siScale.Maximum = 100;
            lblStatusMessage.Text = string.Empty;
        }

        // When the zoom bar changes update the zoom and raise an event to the MainHandler
        private void siScale_ValueChanged(object sender, EventArgs e)
        {
            // Slider value 0..100 maps to a zoom of 100%..200%. For example, a value of 25 gives a
            // zoom of 125, shown as "125%", and a scale of 1.25.
            float zoom = siScale.Value + 100;

            lblScale.Text = ((int)zoom).ToString() + "%";
            _zoomScale = zoom / 100;

            _mainEvent(this, new MainEventArgs(MainEventType.ZoomControlSetZoom, _zoomScale));
        }

        // When an Office Control is selected on the layout surface, write the Office Control's label text into the status bar
        // A null Office Control is passed in when deselecting, in this case just write an empty string into the status bar
        private void HandleSelectItem(MainEventArgs args)
        {
            if (args.Data == null)
            {
                lblStatusMessage.Text = string.Empty;
            }
            else
            {
                // Stop first so a new message always gets the full timeout rather than the rest of
                // the previous one.
                timMessage.Stop();

                // If Data is not a BaseItem, item is null and the next line throws. The catch in
                // MainCommand then logs the error, and the label keeps its old text.
                BaseItem item = args.Data as BaseItem;
                lblStatusMessage.Text = item.GetLabelText();

                // A timeout of 0 keeps the message until another selection replaces or clears it.
                if (MainHandler.Config.MessageTimeoutSec != 0)
                {
                    // The config value is in seconds and the timer works in milliseconds, so 5
                    // becomes 5000.
                    timMessage.Interval = MainHandler.Config.MessageTimeoutSec * 1000;
                    timMessage.Start();
                }
            }
        }

        private void timMessage_Tick(object sender, EventArgs e)
        {
            lblStatusMessage.Text = string.Empty;
            // Stopping here makes the timer fire only once per message.
            timMessage.Stop();
        }
        // Free up resources
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.statusBar = new DevComponents.DotNetBar.Bar();
            this.lblStatusMessage = new DevComponents.DotNetBar.LabelItem();
            this.lblScale = new DevComponents.DotNetBar.LabelItem();
            this.siScale = new DevComponents.DotNetBar.SliderItem();
            this.timMessage = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.statusBar)).BeginInit();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.AccessibleDescription = "";
            this.statusBar.AccessibleName = "";
            this.statusBar.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.statusBar.BarType = DevComponents.DotNetBar.eBarType.StatusBar;
            this.statusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.statusBar.GrabHandleStyle = DevComponents.DotNetBar.eGrabHandleStyle.None;
            this.statusBar.IsMaximized = false;
            this.statusBar.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.lblStatusMessage,
            this.lblScale,
            this.siScale});
            this.statusBar.Location = new System.Drawing.Point(0, 68);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(457, 199);
            this.statusBar.Stretch = true;
            this.statusBar.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2003;
            this.statusBar.TabIndex = 2;
            this.statusBar.TabStop = false;
            this.statusBar.Text = "";
            // 
            // lblStatusMessage
            // 
            this.lblStatusMessage.BorderType = DevComponents.DotNetBar.eBorderType.None;
            this.lblStatusMessage.Name = "lblStatusMessage";
            // 
            // lblScale
            // 
            this.lblScale.BorderType = DevComponents.DotNetBar.eBorderType.None;
            this.lblScale.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.lblScale.Name = "lblScale";
            // 
            // siScale
            // 
            this.siScale.AutoCollapseOnClick = false;
            this.siScale.ClickRepeatInterval = 331;
            this.siScale.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.siScale.Name = "siScale";
            this.siScale.Step = 5;
            this.siScale.TrackMarker = false;
            this.siScale.Value = 0;
            this.siScale.Width = 458;
            this.siScale.ValueChanged += new System.EventHandler(this.siScale_ValueChanged);
            // 
            // timMessage
            // 
            this.timMessage.Tick += new System.EventHandler(this.timMessage_Tick);
            // 
            // StatusBarObject
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.statusBar);
            this.Name = "StatusBarObject";
            this.Size = new System.Drawing.Size(457, 64);
            ((System.ComponentModel.ISupportInitialize)(this.statusBar)).EndInit();
            this.ResumeLayout(false);

        }

        private Bar statusBar;
        private LabelItem lblStatusMessage;
        private SliderItem siScale;
        private LabelItem lblScale;
        private System.Windows.Forms.Timer timMessage;

        #endregion
    }
}
