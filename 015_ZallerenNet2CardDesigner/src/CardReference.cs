using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.CardDesigner
{
    /// <summary>
    /// Holds the centre point of each card on the design surface, plus the threshold that separates
    /// two cards so a drop can be assigned to one of them.
    /// </summary>
    public class CardReference
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private List<PointF> _cardLocation = new List<PointF>();
        private PointF _originThresholds;
                
        public CardReference()
        {
        }

        public void Add(PointF reference)
        {
            _cardLocation.Add(reference);
        }

        /// <summary>
        /// An index past the end is ignored, but a negative index reaches the list and throws.
        /// </summary>
        public void UpdateLocation(int idx, PointF location)
        {
            if (_cardLocation.Count > idx)
            {
                _cardLocation[idx] = location;
            }
        }

        public PointF Location(int idx)
        {
            if((idx >= 0) && (_cardLocation.Count > idx))
            {
                return _cardLocation[idx];
            }
            // An index out of range gives (0,0) rather than an error.
            return new PointF();
        }

        /// <summary>
        /// With one card the threshold is zero, so every drop maps to index 0. With two cards it is
        /// half the zoomed work area along the axis that separates them. For example, a height of
        /// 400 at zoom 1.5 gives a Y threshold of 300. With zero or three or more cards the
        /// previous threshold is kept.
        /// </summary>
        public void UpdateOriginThresholds(float zoomScale)
        {
            float halfLength = 0;
            Size workSpace;

            if (_cardLocation.Count == 1)
            {
                // card locations are central; therefore first card is on axis
                _originThresholds = new PointF(0, 0);
            }
            else if(_cardLocation.Count == 2)
            {
                // Cards are separated...
                PointF card1 = _cardLocation[0];
                // Two cards with the same X are taken as stacked vertically. Any other X means
                // they sit side by side.
                if (card1.X == _cardLocation[1].X)
                {
                    // ...vertically
                    workSpace = MainHandler.Config.GetWorkArea();

                    // calculate the midpoint on the vertical y-axis
                    halfLength = (workSpace.Height * zoomScale * 0.5F);

                    // store the threshold
                    _originThresholds = new PointF(0, halfLength);
                }
                else
                {
                    // ...horizontally
                    workSpace = MainHandler.Config.GetWorkArea();

                    // calculate the midpoint on the horizontal x-axis
                    halfLength = (workSpace.Width * zoomScale * 0.5F);

                    // store the threshold
                    _originThresholds = new PointF(halfLength, 0);
                }
            }
        }

        /// <summary>
        /// Returns 0 or 1 only. A point exactly on the threshold goes to index 0.
        /// </summary>
        public int GetOriginIndex(float locationX, float locationY)
        {
            int matchedIndex = 0;

            // A positive Y threshold is what marks a vertical layout, so the X test is used only
            // when Y is zero or less.
            if(_originThresholds.Y > 0)
            {
                // if the threshold y-value is not zero then the cards are stacked vertically
                // check if the item being dropped is below the midpoint
                // above equals first index, below equals second index
                if (locationY > _originThresholds.Y)
                {
                    matchedIndex = 1;
                }
            }
            else
            {
                // 'else' the cards are side by side
                // check if the item being dropped has greater x value than the midpoint x value
                // lesser x equals first index, greater x equals second index
                if (locationX > _originThresholds.X)
                {
                    // but also check that the threshold is not zero
                    if (_originThresholds.X > 0)
                    {
                        matchedIndex = 1;
                    }
                }
            }

            return matchedIndex;
        }
    }
}
