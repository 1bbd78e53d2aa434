using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.SDK;
using log4net;

namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// Represents a Milestone video viewer that can be used as one of the viewing sections within a matrix for
    /// Milestone-based video applications.
    /// </summary>
    internal class VideoViewerMatrixItem : VideoViewer, IMatrixItemConnecter, IMatrixViewItem
    {
        /// <summary>
        /// Must be assigned before IsHotspot, IsMaximized, Maximize or Restore is used; those
        /// members dereference it without a null check.
        /// </summary>
        private MatrixView _parent;

        #region Constructor
        /// <summary>
        /// Default no-arg constructor for the viewer control
        /// </summary>
        public VideoViewerMatrixItem()
        {
        }
        #endregion

        #region IMatrix Members

        /// <summary>
        /// Gets/Sets the parent MatrixView object
        /// </summary>
        public MatrixView MatrixView
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        #endregion /IMatrix Members

        #region IMatrixViewItem Members

        /// <summary>
        /// Indicates whether this viewer is the hotspot in its containing window
        /// </summary>
        public bool IsHotspot
        {
            get
            {
                bool isHotspot = false;
                // HotspotViewItems is read on every call; a null array throws.
                IMatrixViewItem[] viewItems = MatrixView.HotspotViewItems;
                for (int index = 0; index < viewItems.Length; index++)
                {
                    IMatrixViewItem item = viewItems[index];
                    // Compares by reference through the interface, so only this same instance
                    // counts as the hotspot.
                    if (item == this)
                    {
                        isHotspot = true;
                        break;
                    }
                }
                return isHotspot;
            }
        }

        /// <summary>
        /// Indicates whether this viewer is already maximized
        /// </summary>
        public bool IsMaximized
        {
            get
            {
                return MatrixView.MaximizedViewItem == this;
            }

        }

        /// <summary>
        /// Causes this viewer to maximize within its own window
        /// </summary>
        public void Maximize()
        {
            MatrixView.Maximize(this, true);
        }

        /// <summary>
        /// Allows this viewer to restore from its maximized position
        /// </summary>
        public void Restore()
        {
            // Restore uses the same Maximize call with false rather than a separate method.
            MatrixView.Maximize(this, false);
        }

        #endregion /IMatrixViewItem Members

        #region Private methods
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        /// 
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // VideoViewer
            // 
            this.ResumeLayout(false);

        }
        #endregion /Private methods

        #region IMatrixViewItem Members

        /// <summary>
        /// Size and Location are exposed to the matrix view as the control's current base values.
        /// </summary>
        Size IMatrixViewItem.Size
        {
            get { return base.Size; }
        }

        Point IMatrixViewItem.Location
        {
            get { return base.Location; }
        }

        #endregion
    }
}
