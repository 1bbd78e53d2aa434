/*
 * Shows a picture as one cell of a MatrixView. The item keeps only a link to its parent, and every
 * hotspot, maximize and restore query or action goes to that parent, so the parent must be
 * assigned first.
 */
using System.Windows.Forms;
using VideoOS.Platform.UI;

namespace Zalleren.MilestoneControl
{
    internal class PictureMatrixViewItem : PictureBox, IMatrixItemConnecter, IMatrixViewItem
    {
        #region Private Fields

        private MatrixView _parent;

        #endregion

        #region Constructor

        public PictureMatrixViewItem()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties


        public bool IsHotspot
        {
            get
            {
                bool returnValue = false;
                // Matches by reference identity in a linear scan; an empty hotspot array gives
                // false.
                IMatrixViewItem[] items = MatrixView.HotspotViewItems;
                for (int i = 0; i < items.Length; i++)
                {
                    IMatrixViewItem item = items[i];
                    if (item == this)
                    {
                        returnValue = true;
                        break;
                    }
                }
                return returnValue;
            }
        }

        public bool IsMaximized
        {
            get
            {
                // True only when the parent's maximized item is this exact instance.
                return MatrixView.MaximizedViewItem == this;
            }
        }

        public void Maximize()
        {
            MatrixView.Maximize(this);
        }

        /// <summary>
        /// Stretching fills the cell at any size, ignoring the image's aspect ratio.
        /// </summary>
        private void InitializeComponent()
        {
            SizeMode = PictureBoxSizeMode.StretchImage;
        }

        public void Restore()
        {
            // Restoring reuses the parent's Maximize call with false.
            MatrixView.Maximize(this, false);
        }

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

        #endregion

        #region IMatrixItemConnecter Interface Implementation

        /// <summary>
        /// These members forward to the inherited control's Size, Location and Name.
        /// </summary>
        System.Drawing.Size IMatrixViewItem.Size
        {
            get { return Size; }
        }

        System.Drawing.Point IMatrixViewItem.Location
        {
            get { return Location; }
        }

        string IMatrixViewItem.Name
        {
            get
            {
                return Name;
            }
        }


        #endregion
    }
}
