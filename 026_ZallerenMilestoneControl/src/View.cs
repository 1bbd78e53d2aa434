/*
 * Holds a rectangle measured in grid cells on a MatrixView and converts it to pixels using that
 * view's current size, dock padding and GridSize. Pixel values are recomputed on every read, so
 * they follow resizes.
 */
namespace Zalleren.MilestoneControl
{
    internal class View
    {
        private MatrixView _matrixView;

        private double _x;
        private double _y;
        private double _width;
        private double _height;

        private bool _isHotSpot;


        public View(MatrixView matrixView, double x, double y, double width, double height, bool isHotSpot)
        {
            this._matrixView = matrixView;
            _isHotSpot = isHotSpot;
            _x = x;
            _width = width;
            _y = y;
            _height = height;
        }

        public double X { 
            get => _x; 
            set { _x = value; }
        }
        public double Y { 
            get => _y;
            set { _y = value; }
        }
        public double Width { 
            get => _width;
            set { _width = value; }
        }
        public double Height { 
            get => _height;
            set => _height = value;
        }

        public bool IsHotSpot { 
            get {
                return this._isHotSpot;
            }
            set {
                _isHotSpot = value;
            }
        }

        /// <summary>
        /// Integer division truncates: width 205 with 10 px padding on each side and GridSize 6
        /// gives 185 / 6 = 30, leaving 5 pixels unused.
        /// </summary>
        private int CellWidth { get => (_matrixView.Width - _matrixView.DockPadding.Left - _matrixView.DockPadding.Right) / _matrixView.GridSize; }
        private int CellHeight { get => (_matrixView.Height - _matrixView.DockPadding.Top - _matrixView.DockPadding.Bottom) / _matrixView.GridSize; }

        /// <summary>
        /// Fractional cell positions are allowed: X = 2.5 with CellWidth 30 and left padding 10
        /// gives (int)75 + 10 = 85, with the cast truncating.
        /// </summary>
        public int PixelX { get => (int)(X * CellWidth) + _matrixView.DockPadding.Left; }
        public int PixelY { get => (int)(Y * CellHeight) + _matrixView.DockPadding.Top; }
        public int PixelHeight { get => (int)(Height * CellHeight); }
        public int PixelWidth { get => (int)(Width * CellWidth); }
    }
}
