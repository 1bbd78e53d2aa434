/*
 * A PictureBox that swaps between three images by mouse state: plain, hover, and pressed. The
 * mouse handlers are wired in InitializeComponent, and each one only reassigns Image. The image is
 * stretched to fill the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Zalleren.DVR
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class StatePictureBox : PictureBox
    {
        private Image _plainImage;
        private Image _activeImage;
        private Image _mouseOverImage;
        private System.ComponentModel.IContainer components;

        public StatePictureBox()
        {
            InitializeComponent();
            SizeMode = PictureBoxSizeMode.StretchImage;
        }
		
        public Image PlainImage
        {
            get { return _plainImage; }
            set
            {
                this._plainImage = value;
                // Image is set only when empty, so assigning PlainImage later does not replace an
                // image that is already showing.
                if (this.Image == null) this.Image = _plainImage;

            }
        }

        public Image ActiveImage
        {
            get { return _activeImage; }
            set { _activeImage = value; }
        }

        public Image MouseOverImage
        {
            get { return _mouseOverImage; }
            set { _mouseOverImage = value; }
        }


        /// <summary>
        /// The components container is disposed only on an explicit dispose, before the base
        /// control.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.MouseEnter += new System.EventHandler(this.StatePictureBox_MouseEnter);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.StatePictureBox_MouseUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.StatePictureBox_MouseDown);
            this.MouseLeave += new System.EventHandler(this.StatePictureBox_MouseLeave);

        }
        #endregion		

        private void StatePictureBox_MouseEnter(object sender, EventArgs e)
        {
            // If MouseOverImage is unset, Image becomes null and the box shows nothing.
            this.Image = MouseOverImage;
        }

        private void StatePictureBox_MouseLeave(object sender, EventArgs e)
        {
            this.Image = PlainImage;
        }

        private void StatePictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            this.Image = ActiveImage;
        }
        private void StatePictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            // A release point strictly inside the bounds shows the hover image. For example, with
            // Width 100, X=50 shows hover, while X=0 or X=100 counts as outside and shows the
            // plain image.
            if (e.X > 0 && e.X < this.Width && e.Y > 0 && e.Y < this.Height)
            { this.Image = MouseOverImage; }
            else
            { this.Image = PlainImage; }
        }
    }
}
