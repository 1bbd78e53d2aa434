/*
 * Turns mouse input on the card designer into item moves, resizes and rubber-band selection, and
 * records guide lines for drawing. CheckStartDrag runs on mouse down: it stores the press point,
 * picks a DragMode from the selection and the grab handle under the cursor, stores the raw
 * position of the dragged edge in _dragReference, and aligns the item to the grid when grid lines
 * are on. DragOver is then called for each mouse move with that mode and routes to DragPosition,
 * DragSize or DragSelect. Those measure the move against _lastMousePoint and change items through
 * AdjustSelectedItems, or set locations directly when a snap applies. DragDrop ends the gesture by
 * placing a newly added item or selecting the items touched by the selection rectangle. Snapping
 * compares the unsnapped _dragReference with other items on the same card, and each snap or
 * selection edge is appended to SnapList as a SnapLine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.CardDesigner
{
    /// <summary>
    /// Keeps per-gesture state between the mouse-down, mouse-move and drop calls, so one instance
    /// must see a gesture's calls in that order. Grid, snap and proximity settings are read from
    /// MainHandler.Config on every call rather than cached, so a settings change takes effect on
    /// the next mouse move.
    /// </summary>
    public class DragHandler
    {
        /// <summary>
        /// Gesture kinds returned by CheckStartDrag and passed back into DragOver and DragDrop.
        /// None and Move are aliases that share the values of NoDrag and ItemDragPosition, so they
        /// compare equal to them.
        /// </summary>
        public enum DragMode : int
        {
            NoDrag,
            ItemDragPosition,
            ItemDragSizeRight,
            ItemDragSizeLeft,
            ItemDragSizeTop,
            ItemDragSizeBottom,
            /// <summary>
            /// Only DragDrop acts on this mode; DragOver has no case for it and does nothing.
            /// </summary>
            NewItemAdded,
            /// <summary>
            /// Rubber-band selection, chosen by CheckStartDrag only when the press lands on space
            /// that no display item covers.
            /// </summary>
            SelectGroup,
            ItemDragSizeBottomLeft,
            ItemDragSizeBottomRight,
            ItemDragSizeTopLeft,
            ItemDragSizeTopRight,
            None = NoDrag,
            Move = ItemDragPosition,
            Content
        };

        /// <summary>
        /// Logger named after this class through reflection. The public drag methods catch their
        /// exceptions and report them here instead of rethrowing, so a failing drag step is logged
        /// and the UI keeps running.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Payload handed to DragDrop: the gesture mode plus, for NewItemAdded, the item to insert
        /// into the document.
        /// </summary>
        public struct DragObject
        {
            public DragMode DragMode;
            public BaseItem BaseItem;
        }

        /// <summary>
        /// One line segment to draw over the card, either an alignment guide produced by snapping
        /// or one edge of the rubber-band rectangle.
        /// </summary>
        public struct SnapLine
        {
            public Point Point1;
            public Point Point2;
            /// <summary>
            /// Bounding box of the segment, grown by one pixel on every side by AddSnapLine so that
            /// a purely horizontal or vertical line still has a non-zero area.
            /// </summary>
            public Rectangle VisibleRect;
            /// <summary>
            /// True for alignment guides from snapping and proximity, false for the four
            /// rubber-band edges that DragSelect adds.
            /// </summary>
            public bool Solid;
        }

        /// <summary>
        /// Which edge or centre line a snap compares. The Pos values are used by PositionLineUp
        /// while moving, and the Size values by SizeLineUp while resizing.
        /// </summary>
        public enum SnapType : int
        {
            TopYPos,
            BottomYPos,
            CentreYPos,
            LeftXPos,
            RightXPos,
            CentreXPos,
            RightXSize,
            LeftXSize,
            TopYSize,
            BottomYSize,
            /// <summary>
            /// Compares each item's top plus its font height rather than its plain top, so items
            /// with text can be lined up on that line.
            /// </summary>
            FontYPos
        }

        /// <summary>
        /// Corner where a rubber-band selection began; set by CheckStartDrag and read by DragSelect
        /// and DragDrop to span the rectangle.
        /// </summary>
        private Point _selectGroupStartPoint;

        /// <summary>
        /// Holds boxed SnapLine structs appended during drags.
        /// </summary>
        private ArrayList _snapList;

        //To stop race conditions we use the _lockDragging bool private var
        private bool _lockDragging = false;

        /// <summary>
        /// Returns the field itself, not a copy, so a reader sees lines as soon as they are
        /// appended.
        /// </summary>
        public ArrayList SnapList
        {
            get { return _snapList; }
        }

        /// <summary>
        /// Unsnapped position of the edge or corner being dragged. CheckStartDrag seeds it from the
        /// item's geometry, and each move adds the raw mouse offset, so it follows the mouse even
        /// while the item is held on a snap. That lets the item leave a snap once the cursor moves
        /// beyond the snap range.
        /// </summary>
        private Point _dragReference;

        /// <summary>
        /// Mouse position that the next move's offset is measured from. With the grid on, an axis
        /// is only advanced when a move is applied, so small moves add up until they reach a grid
        /// step.
        /// </summary>
        private Point _lastMousePoint;

        /// <summary>
        /// Source of the current selection, the document's display items and the same-card test
        /// used by all snapping.
        /// </summary>
        private CardHandler _cardHandler;

        /// <summary>
        /// Ties the handler to the card it edits; the snap list starts empty.
        /// </summary>
        public DragHandler(CardHandler CardControl)
        {
            _cardHandler = CardControl;
            _snapList = new ArrayList();
        }

        /// <summary>
        /// Does not set _cardHandler, and every method that reads the selection or the document
        /// depends on it.
        /// </summary>
        public DragHandler()
        {
            _snapList = new ArrayList();
        }

        /// <summary>
        /// Adds offset to the integer form of one property on every selected item, writing it back
        /// as a string. It returns true if at least one item reads back exactly the value written,
        /// which lets DragSize move an edge only when the item accepted the size change. Example: X
        /// "40" with offset -5 is written as "35" and, if read back as "35", counts as success.
        /// </summary>
        private bool AdjustSelectedItems(PropertyType type, int offset)
        {
            string newValue = "";
            var successful = false;

            try
            {
                foreach (BaseItem item in _cardHandler.GetSelectedItems())
                {
                    var itemValue = 0;
                    // Items whose property is not an integer string are skipped and leave
                    // successful unchanged.
                    if (int.TryParse(item.GetProperty(type), out itemValue))
                    {
                        var newItemValue = itemValue + offset;
                        newValue = newItemValue.ToString();
                        item.SetProperty(type, newValue);
                        // Reading back is what detects an item that kept a different value than
                        // the one written.
                        if (newValue.Equals(item.GetProperty(type)))
                        {
                            successful = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop part way, so items earlier in the selection stay
                // adjusted and the result reflects only those.
                var diagnosticMessage = string.Format("Error adjusting {0} with offset {1}", type.ToString(), offset.ToString());
                _logger.Error(diagnosticMessage, ex);
            }

            return successful;
        }


        /// <summary>
        /// Rounds a coordinate to the nearest multiple of the grid step, rounding halves up. A zero
        /// step disables the grid and returns the input unchanged.
        /// </summary>
        private int GetGridBoundary(int location, int grid)
        {
            if (grid != 0)
            {
                int quotient;
                int remainder;
                quotient = Math.DivRem(location, grid, out remainder);
                // Example with grid 10: location 17 gives quotient 1 and remainder 7, and 7 >= 5
                // rounds up to 20; location 14 rounds down to 10. DivRem keeps the sign of the
                // dividend, so -17 gives quotient -1 and remainder -7 and returns -10.
                if (remainder >= grid / 2)
                {
                    return (quotient + 1) * grid;
                }
                return quotient * grid;
            }
            return location;
        }

        /// <summary>
        /// Check whether there is anything to do on the given point
        /// </summary>
        public BaseItem.GrabRect CheckCanResize(Point point)
        {
            // Reports which grab handle, if any, lies under the point, so the caller can choose a
            // resize cursor. It answers only when exactly one item is selected and the point is
            // inside that item's visible rectangle; with no selection, several selected items or a
            // miss it returns GrabRect.None.
            BaseItem item = null;

            BaseItem.GrabRect grabed = BaseItem.GrabRect.None;

            try
            {
                List<BaseItem> list = _cardHandler.GetSelectedItems();
                Rectangle rect;
                if (list.Count > 0)
                {
                    item = list[0];
                    if (list.Count == 1)
                    {
                        rect = item.GetVisibleRect();
                        if (rect.Contains(point))
                        {
                            grabed = item.IntersectGrabRect(point);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Check can move failed at point" + point.ToString(), ex);
            }

            return grabed;
        }

        /// <summary>
        /// Check to see if that spot on the card should have an action occur.
        /// </summary>
        public DragMode CheckStartDrag(Point point)
        {
            // Decides, on mouse down, what the following moves will do, and prepares the state
            // they use. With several items selected, a press inside any of them moves them all.
            // With one item selected, a press inside it moves or resizes it according to the grab
            // handle, unless the item is locked. Otherwise a press on empty space starts a rubber
            // band, and a press on an unselected item returns NoDrag.
            var isPointInBoundsOfCurrentSelection = false;

            Rectangle clickedItemRect;
            BaseItem.GrabRect itemGrabPoint = BaseItem.GrabRect.None;

            var result = DragMode.NoDrag;
            try
            {
                List<BaseItem> selectedItems = _cardHandler.GetSelectedItems();

                _lastMousePoint = point;    //always record the mouse down place

                // Several selected items can only be moved together; CheckStartDrag never returns
                // a resize mode for a group.
                if (selectedItems.Count > 1)
                {
                    isPointInBoundsOfCurrentSelection = false;
                    foreach (var item in selectedItems)
                    {
                        clickedItemRect = item.GetVisibleRect();
                        if (clickedItemRect.Contains(point))
                        {
                            isPointInBoundsOfCurrentSelection = true;
                        }
                    }

                    if (isPointInBoundsOfCurrentSelection)
                    {
                        result = DragMode.ItemDragPosition;

                        // Each selected item is aligned to the grid before the move starts, so the
                        // whole-grid steps that DragPosition applies begin from grid lines.
                        if (MainHandler.Config.GridLinesActive)
                        {
                            foreach (var item in selectedItems)
                            {
                                item.LocationX = GetGridBoundary(item.LocationX, MainHandler.Config.GetGridX());
                                item.LocationY = GetGridBoundary(item.LocationY, MainHandler.Config.GetGridY());
                            }
                        }
                    }
                }
                else if (selectedItems.Count == 1)   //group selected items not live resizeable
                {
                    // A single selection is the only case that can resize, because DragSize and
                    // SizeLineUp act on the first selected item.
                    var item = selectedItems[0];
                    clickedItemRect = item.GetVisibleRect();
                    if (clickedItemRect.Contains(point))
                    {
                        itemGrabPoint = item.IntersectGrabRect(point);
                        // A locked item leaves result at NoDrag. Because the press is then inside
                        // an item, the empty-space test below does not start a rubber band either.
                        if (!item.Locked)
                        {
                            // _dragReference is set to the coordinates of the edge being dragged.
                            // A left or top edge uses LocationX or LocationY, a right edge
                            // LocationX + Width and a bottom edge LocationY + Height. For corners
                            // both coordinates come from the two edges involved.
                            switch (itemGrabPoint)
                            {
                                case BaseItem.GrabRect.None:
                                    _dragReference = new Point(item.LocationX, item.LocationY);
                                    result = DragMode.ItemDragPosition;
                                    break;
                                case BaseItem.GrabRect.BottomCentre:
                                    _dragReference = new Point(item.LocationX, item.LocationY + item.Height);
                                    result = DragMode.ItemDragSizeBottom;
                                    break;
                                case BaseItem.GrabRect.LeftCentre:
                                    _dragReference = new Point(item.LocationX, item.LocationY);
                                    result = DragMode.ItemDragSizeLeft;
                                    break;
                                case BaseItem.GrabRect.RightCentre:
                                    _dragReference = new Point(item.LocationX + item.Width, item.LocationY);
                                    result = DragMode.ItemDragSizeRight;
                                    break;
                                case BaseItem.GrabRect.TopCentre:
                                    _dragReference = new Point(item.LocationX, item.LocationY);
                                    result = DragMode.ItemDragSizeTop;
                                    break;
                                case BaseItem.GrabRect.BottomLeft:
                                    _dragReference = new Point(item.LocationX, item.LocationY + item.Height);
                                    result = DragMode.ItemDragSizeBottomLeft;
                                    break;
                                case BaseItem.GrabRect.BottomRight:
                                    _dragReference = new Point(item.LocationX + item.Width, item.LocationY + item.Height);
                                    result = DragMode.ItemDragSizeBottomRight;
                                    break;
                                case BaseItem.GrabRect.TopLeft:
                                    _dragReference = new Point(item.LocationX, item.LocationY);
                                    result = DragMode.ItemDragSizeTopLeft;
                                    break;
                                case BaseItem.GrabRect.TopRight:
                                    _dragReference = new Point(item.LocationX + item.Width, item.LocationY);
                                    result = DragMode.ItemDragSizeTopRight;
                                    break;
                            }
                            // Aligns only the edges that this mode will move, so a resize starts
                            // on the grid without shifting the edges that stay put.
                            DoItemAdjustmentIfGridActive(item, result);
                        }
                    }
                }
                // Reached when no selected item was hit or the item was locked. Every display item
                // is tested, not only selected ones.
                if (result == DragMode.NoDrag)  //they have missed all of the selected
                {
                    isPointInBoundsOfCurrentSelection = false;
                    foreach (var item in _cardHandler.GetDocument().GetDisplayItemsNoCards())  //check for any selectable at this pos and exit if there are.
                    {
                        clickedItemRect = item.GetVisibleRect();
                        if (clickedItemRect.Contains(point))
                        {
                            isPointInBoundsOfCurrentSelection = true;
                        }
                    }

                    if (isPointInBoundsOfCurrentSelection == false)    //only if they click on empty space no cards - otherwise exit
                    {
                        // The rubber band starts at the press point; later moves and the drop
                        // measure from here.
                        result = DragMode.SelectGroup;
                        _selectGroupStartPoint = point;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Check Start Drag Failed at point " + point.ToString(), ex);
            }


            return result;
        }

        /// <summary>
        /// Snaps the edges that the chosen mode will move onto the nearest grid line, and
        /// compensates the opposite size so the fixed edges stay where they are. Each entry holds
        /// the amount to subtract from a property. The changes are applied through GetProperty and
        /// SetProperty, and Int32.Parse throws if a property is not numeric. CheckStartDrag's
        /// handler catches that and logs it.
        /// </summary>
        private void DoItemAdjustmentIfGridActive(BaseItem item, DragMode mode)
        {
            var adjustments = new Hashtable();
            if (MainHandler.Config.GridLinesActive)
            {
                int diff;
                // Vertical edges. Example with grid 10 and the top dragged: Y 23 has boundary 20,
                // so diff 3 makes Y 20 and Height grows by 3, keeping the bottom at 23 + Height.
                // For a bottom drag with Y 20 and Height 37, the bottom 57 rounds to 60, so diff
                // is -3 and Height becomes 40.
                switch (mode)
                {
                    case DragMode.ItemDragPosition:
                        adjustments.Add(PropertyType.X, (item.LocationX - GetGridBoundary(item.LocationX, MainHandler.Config.GetGridX())));
                        break;
                    case DragMode.ItemDragSizeBottom:
                    case DragMode.ItemDragSizeBottomLeft:
                    case DragMode.ItemDragSizeBottomRight:
                        adjustments.Add(PropertyType.Height, (item.LocationY + item.Height - GetGridBoundary(item.LocationY + item.Height, MainHandler.Config.GetGridY())));
                        break;
                    case DragMode.ItemDragSizeTop:
                    case DragMode.ItemDragSizeTopLeft:
                    case DragMode.ItemDragSizeTopRight:
                        diff = item.LocationY - GetGridBoundary(item.LocationY, MainHandler.Config.GetGridY());
                        adjustments.Add(PropertyType.Y, diff);
                        adjustments.Add(PropertyType.Height, -1 * diff);
                        break;
                }

                // Horizontal edges, in a second switch so that corner modes get both axes. The
                // keys never repeat within one mode, because the first switch adds only Y or
                // Height and this one only X or Width.
                switch (mode)
                {
                    case DragMode.ItemDragPosition:
                        adjustments.Add(PropertyType.Y, (item.LocationY - GetGridBoundary(item.LocationY, MainHandler.Config.GetGridY())));
                        break;
                    case DragMode.ItemDragSizeLeft:
                    case DragMode.ItemDragSizeTopLeft:
                    case DragMode.ItemDragSizeBottomLeft:
                        diff = item.LocationX - GetGridBoundary(item.LocationX, MainHandler.Config.GetGridX());
                        adjustments.Add(PropertyType.X, diff);
                        adjustments.Add(PropertyType.Width, -1 * diff);
                        break;
                    case DragMode.ItemDragSizeRight:
                    case DragMode.ItemDragSizeTopRight:
                    case DragMode.ItemDragSizeBottomRight:
                        adjustments.Add(PropertyType.Width, (item.LocationX + item.Width - GetGridBoundary(item.LocationX + item.Width, MainHandler.Config.GetGridX())));
                        break;
                }

                // Subtracting the stored amount moves the property onto the grid; a positive
                // amount pulls a coordinate back and a negative one pushes it forward.
                foreach (PropertyType key in adjustments.Keys)
                {
                    diff = Int32.Parse(item.GetProperty(key)) - (int)adjustments[key];
                    item.SetProperty(key, diff.ToString());
                }
            }
        }

        /// <summary>
        /// Called for each mouse move during a gesture; it hands the move to the routine for the
        /// mode returned by CheckStartDrag.
        /// </summary>
        public void DragOver(DragMode mode, Point currentPoint)
        {
            string diagnosticMessage;

            try
            {
                // While one dispatch runs the flag is set, so a call that re-enters during it does
                // nothing. The flag is cleared after the dispatch, so the next mouse move is
                // processed.
                if (!_lockDragging)
                {       // Avoids multi-thread race condition
                    _lockDragging = true;

                    // NoDrag, NewItemAdded and the other modes without a case fall through and
                    // change nothing.
                    switch (mode)
                    {
                        case DragMode.ItemDragPosition:
                            DragPosition(currentPoint);
                            break;
                        case DragMode.ItemDragSizeLeft:
                        case DragMode.ItemDragSizeTop:
                        case DragMode.ItemDragSizeRight:
                        case DragMode.ItemDragSizeBottom:
                        case DragMode.ItemDragSizeBottomLeft:
                        case DragMode.ItemDragSizeBottomRight:
                        case DragMode.ItemDragSizeTopLeft:
                        case DragMode.ItemDragSizeTopRight:
                            DragSize(mode, currentPoint);
                            break;
                        case DragMode.SelectGroup:
                            DragSelect(currentPoint);
                            break;
                    }
                }

                //If we don't free the lock, there is cascade effect as the form is refreshed for each mouse move. 
                _lockDragging = false;
            }
            catch (Exception ex)
            {
                diagnosticMessage = string.Format("Drag failed for mode {0} at point {1}", mode.ToString(), currentPoint.ToString());
                _logger.Error(diagnosticMessage, ex);
            }
        }

        /// <summary>
        /// Appends the four edges of the rectangle from the start corner to the cursor as dashed
        /// (non-solid) lines. Each call appends four more; this method removes nothing from the
        /// list.
        /// </summary>
        private void DragSelect(Point currentPoint)
        {
            AddSnapLine(_selectGroupStartPoint.X, _selectGroupStartPoint.Y, currentPoint.X, _selectGroupStartPoint.Y, false);
            AddSnapLine(_selectGroupStartPoint.X, _selectGroupStartPoint.Y, _selectGroupStartPoint.X, currentPoint.Y, false);
            AddSnapLine(currentPoint.X, currentPoint.Y, _selectGroupStartPoint.X, currentPoint.Y, false);
            AddSnapLine(currentPoint.X, currentPoint.Y, currentPoint.X, _selectGroupStartPoint.Y, false);
        }

        /// <summary>
        /// Moves the selection by the mouse offset since the last applied move. With the grid on,
        /// each axis moves only once the offset reaches a full grid step. With the grid off, a
        /// single selected item may snap to other items, and a snapped axis gets its location set
        /// directly instead of the offset.
        /// </summary>
        private void DragPosition(Point currentMousePoint)
        {
            bool snappedX = false;
            bool snappedY = false;
            int offsetX = 0;
            int offsetY = 0;
            offsetX = currentMousePoint.X - _lastMousePoint.X;
            offsetY = currentMousePoint.Y - _lastMousePoint.Y;

            // An axis moves only once its offset reaches a whole grid step, and it then moves by
            // the full offset. Example with grid 10: moves of 4 and 4 total 8 and change nothing,
            // and a further 3 gives 11, so the items move 11 and the last point advances on that
            // axis only.
            if (MainHandler.Config.GridLinesActive)
            {
                if (System.Math.Abs(offsetX) >= MainHandler.Config.GetGridX())
                {
                    AdjustSelectedItems(PropertyType.X, offsetX);
                    _lastMousePoint.X = currentMousePoint.X;
                }
                if (System.Math.Abs(offsetY) >= MainHandler.Config.GetGridY())
                {
                    AdjustSelectedItems(PropertyType.Y, offsetY);
                    _lastMousePoint.Y = currentMousePoint.Y;
                }
            }
            else
            {
                // Snapping is tried only for a single selected item; a multi-item move just
                // applies the offsets. _dragReference takes the raw offset first, so the snap
                // tests see where the item would be without snapping.
                if (_cardHandler.GetSelectedItems().Count == 1)
                {
                    _dragReference.X += offsetX;
                    _dragReference.Y += offsetY;

                    if (MainHandler.Config.ProximityActive)
                    {
                        // Order matters: each test skips an axis that is already snapped, so
                        // proximity wins over borders, borders over the text line, and the text
                        // line over centres.
                        ProximityLineUp(ref snappedY);
                    }
                    if (MainHandler.Config.SnapLinesActive)
                    {
                        if (MainHandler.Config.ShowSnapBorder)
                        {
                            PositionLineUp(SnapType.BottomYPos, ref snappedX, ref snappedY);
                            PositionLineUp(SnapType.TopYPos, ref snappedX, ref snappedY);
                            PositionLineUp(SnapType.LeftXPos, ref snappedX, ref snappedY);
                            PositionLineUp(SnapType.RightXPos, ref snappedX, ref snappedY);
                        }
                        if (MainHandler.Config.ShowSnapText)
                        {
                            PositionLineUp(SnapType.FontYPos, ref snappedX, ref snappedY);
                        }
                        if (MainHandler.Config.ShowSnapCentre)
                        {
                            PositionLineUp(SnapType.CentreYPos, ref snappedX, ref snappedY);
                            PositionLineUp(SnapType.CentreXPos, ref snappedX, ref snappedY);
                        }
                    }
                }

                // Each axis not taken by a snap is moved by the raw offset. A snapped axis was
                // already placed by the snap routine.
                if (!snappedX)
                {
                    AdjustSelectedItems(PropertyType.X, offsetX);
                }
                if (!snappedY)
                {
                    AdjustSelectedItems(PropertyType.Y, offsetY);
                }

                // Both axes advance even when one was snapped, so the next offset is measured from
                // the current cursor.
                _lastMousePoint.X = currentMousePoint.X;
                _lastMousePoint.Y = currentMousePoint.Y;
            }
        }

        /// <summary>
        /// Scan through all of the items on the same card and move the selected item
        /// to the places where the snap applies.
        /// </summary>
        private void PositionLineUp(SnapType type, ref bool snappedX, ref bool snappedY)
        {
            // Runs one kind of snap against every other item on the same card as the first
            // selected item. On a match it sets that item's location so the chosen edge or centre
            // lines up exactly, adds a solid guide and sets the axis flag. Because the flag is
            // checked before each test, the first matching item in display order wins. Example
            // with snap range 5: a raw top of 103 against a top of 100 differs by 3, so LocationY
            // becomes 100.
            var selectedItem = _cardHandler.GetSelectedItems()[0];

            foreach (BaseItem referenceItem in _cardHandler.GetDocument().GetDisplayItemsNoCards())
            {
                if (_cardHandler.ItemsOnSameCard(referenceItem, selectedItem))
                {
                    if (!referenceItem.Equals(selectedItem))
                    {
                        switch (type)
                        {
                            // Matches only when both items report a non-zero font height. Unlike
                            // the other cases, the guide spans from the leftmost left edge to the
                            // rightmost right edge of the two items.
                            case SnapType.FontYPos:  // special case of top y snap
                                if (!snappedY)
                                {
                                    if (selectedItem.GetFontHeight() != 0)
                                    {
                                        if (referenceItem.GetFontHeight() != 0)
                                        {
                                            if (LinesAreClose(_dragReference.Y + selectedItem.GetFontHeight(), referenceItem.LocationY + referenceItem.GetFontHeight()))
                                            {
                                                selectedItem.LocationY = referenceItem.LocationY + referenceItem.GetFontHeight() - selectedItem.GetFontHeight();
                                                AddSnapLine(Math.Max(selectedItem.LocationX + selectedItem.Width, referenceItem.LocationX + referenceItem.Width),
                                                    referenceItem.LocationY + referenceItem.GetFontHeight(),
                                                    Math.Min(selectedItem.LocationX, referenceItem.LocationX),
                                                    referenceItem.LocationY + referenceItem.GetFontHeight(), true);
                                                snappedY = true;
                                            }
                                        }
                                    }
                                }
                                break;
                            case SnapType.TopYPos:
                                if (!snappedY)
                                {
                                    // Tops align. The guide runs along the shared top across the
                                    // horizontal span where the two items overlap, from the
                                    // smaller right edge to the larger left edge.
                                    if (LinesAreClose(_dragReference.Y, referenceItem.LocationY))
                                    {
                                        selectedItem.LocationY = referenceItem.LocationY;
                                        AddSnapLine(Math.Min(selectedItem.LocationX + selectedItem.Width, referenceItem.LocationX + referenceItem.Width), referenceItem.LocationY, Math.Max(selectedItem.LocationX, referenceItem.LocationX), referenceItem.LocationY, true);
                                        snappedY = true;
                                    }
                                }
                                break;
                            case SnapType.BottomYPos:
                                if (!snappedY)
                                {
                                    // Bottoms align: the new top is the other item's bottom minus
                                    // this item's height.
                                    if (LinesAreClose(_dragReference.Y + selectedItem.Height, referenceItem.LocationY + referenceItem.Height))
                                    {
                                        selectedItem.LocationY = referenceItem.LocationY + referenceItem.Height - selectedItem.Height;
                                        AddSnapLine(Math.Min(selectedItem.LocationX + selectedItem.Width, referenceItem.LocationX + referenceItem.Width), referenceItem.LocationY + referenceItem.Height, Math.Max(selectedItem.LocationX, referenceItem.LocationX), referenceItem.LocationY + referenceItem.Height, true);
                                        snappedY = true;
                                    }
                                }
                                break;
                            case SnapType.CentreYPos:
                                if (!snappedY)
                                {
                                    // Vertical centres align, using integer halves of each height.
                                    // An odd height therefore rounds its centre down.
                                    if (LinesAreClose(_dragReference.Y + selectedItem.Height / 2, referenceItem.LocationY + referenceItem.Height / 2))
                                    {
                                        AddSnapLine(Math.Min(selectedItem.LocationX + selectedItem.Width, referenceItem.LocationX + referenceItem.Width), referenceItem.LocationY + referenceItem.Height / 2, Math.Max(selectedItem.LocationX, referenceItem.LocationX), referenceItem.LocationY + referenceItem.Height / 2, true);
                                        selectedItem.LocationY = referenceItem.LocationY + referenceItem.Height / 2 - selectedItem.Height / 2;
                                        snappedY = true;
                                    }
                                }
                                break;
                            case SnapType.LeftXPos:
                                if (!snappedX)
                                {
                                    // Left edges align; the guide is vertical and covers the
                                    // vertical span where the two items overlap.
                                    if (LinesAreClose(_dragReference.X, referenceItem.LocationX))
                                    {
                                        selectedItem.LocationX = referenceItem.LocationX;
                                        AddSnapLine(referenceItem.LocationX, Math.Min(selectedItem.LocationY + selectedItem.Height, referenceItem.LocationY + referenceItem.Height), referenceItem.LocationX, Math.Max(selectedItem.LocationY, referenceItem.LocationY), true);
                                        snappedX = true;
                                    }
                                }
                                break;
                            case SnapType.RightXPos:
                                if (!snappedX)
                                {
                                    if (LinesAreClose(_dragReference.X + selectedItem.Width, referenceItem.LocationX + referenceItem.Width))
                                    {
                                        selectedItem.LocationX = referenceItem.LocationX + referenceItem.Width - selectedItem.Width;
                                        AddSnapLine(referenceItem.LocationX + referenceItem.Width, Math.Min(selectedItem.LocationY + selectedItem.Height, referenceItem.LocationY + referenceItem.Height), referenceItem.LocationX + referenceItem.Width, Math.Max(selectedItem.LocationY, referenceItem.LocationY), true);
                                        snappedX = true;
                                    }
                                }
                                break;
                            case SnapType.CentreXPos:
                                if (!snappedX)
                                {
                                    if (LinesAreClose(_dragReference.X + selectedItem.Width / 2, referenceItem.LocationX + referenceItem.Width / 2))
                                    {
                                        selectedItem.LocationX = referenceItem.LocationX + referenceItem.Width / 2 - selectedItem.Width / 2;
                                        AddSnapLine(referenceItem.LocationX + referenceItem.Width / 2, Math.Min(selectedItem.LocationY + selectedItem.Height, referenceItem.LocationY + referenceItem.Height), referenceItem.LocationX + referenceItem.Width / 2, Math.Max(selectedItem.LocationY, referenceItem.LocationY), true);
                                        snappedX = true;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a gesture at the drop point. A new item is added to the document and placed with
        /// its top-left at the point. A rubber band selects every display item whose visible
        /// rectangle touches the band, using the ControlDown selection path for each one. Other
        /// modes do nothing here.
        /// </summary>
        public void DragDrop(DragObject dragData, Point currentPoint)
        {
            Rectangle rect;
            string diagnosticMessage;

            try
            {
                // The item is added to the document before its location is set, so the document
                // holds it even if setting the location throws.
                if (dragData.DragMode == DragMode.NewItemAdded)
                {
                    _cardHandler.AddItemToDocument(dragData.BaseItem);
                    dragData.BaseItem.LocationX = currentPoint.X;
                    dragData.BaseItem.LocationY = currentPoint.Y;
                    dragData.BaseItem = null;
                }

                //examine surrounding area and mark all items found as selected
                if (dragData.DragMode == DragMode.SelectGroup)
                {
                    // The rectangle is normalised so any drag direction works. Example: start
                    // (50,80) and drop (20,30) give a rectangle at (20,30) with size 30 by 50.
                    rect = new Rectangle(Math.Min(_selectGroupStartPoint.X, currentPoint.X), Math.Min(_selectGroupStartPoint.Y, currentPoint.Y), Math.Abs(_selectGroupStartPoint.X - currentPoint.X), Math.Abs(_selectGroupStartPoint.Y - currentPoint.Y));
                    foreach (BaseItem item in _cardHandler.GetDocument().GetDisplayItemsNoCards())
                    {
                        Rectangle r = item.GetVisibleRect();
                        // Partial overlap is enough; an item need not lie wholly inside the band.
                        if (r.IntersectsWith(rect))
                        {
                            _cardHandler.HandleItemSelection(item, CardEventType.ControlDown);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                diagnosticMessage = string.Format("Drag and drop failed for mode {0} at point {1}", dragData.DragMode.ToString(), currentPoint.ToString());
                _logger.Error(diagnosticMessage, ex);
            }

        }

        /// <summary>
        /// Resizes the single selected item by moving only the edges the mode names. A left or top
        /// edge shrinks the size by the offset and shifts the location by the same amount, so the
        /// opposite edge stays fixed. A right or bottom edge only changes the size.
        /// </summary>
        private void DragSize(DragMode mode, Point currentPoint)
        {
            int offsetY = 0;
            int offsetX = 0;

            offsetX = currentPoint.X - _lastMousePoint.X;
            offsetY = currentPoint.Y - _lastMousePoint.Y;

            // The raw reference moves before any grid gating, so the snap tests compare the
            // cursor's true edge position.
            _dragReference.X += offsetX;
            _dragReference.Y += offsetY;

            // With the grid on, an offset smaller than one grid step is dropped and the last point
            // is not advanced, so the movement adds up until it reaches a step. Example with grid
            // 10: a move of 6 is ignored, and a further move of 5 gives 11 and is applied.
            if ((System.Math.Abs(offsetY) < MainHandler.Config.GetGridY()) && (MainHandler.Config.GridLinesActive))
            {
                offsetY = 0;
            }
            else
            {
                _lastMousePoint.Y = currentPoint.Y;
            }
            if ((System.Math.Abs(offsetX) < MainHandler.Config.GetGridX()) && (MainHandler.Config.GridLinesActive))
            {
                offsetX = 0;
            }
            else
            {
                _lastMousePoint.X = currentPoint.X;
            }

            // Horizontal edge first, then vertical in the next switch, so corner modes resize on
            // both axes in one move.
            switch (mode)
            {
                case DragMode.ItemDragSizeLeft:
                case DragMode.ItemDragSizeBottomLeft:
                case DragMode.ItemDragSizeTopLeft:
                    if (MainHandler.Config.SnapLinesActive)
                    {
                        // SizeLineUp may replace offsetX with the exact distance to another item's
                        // left edge. It does this even when the grid zeroed the offset, so a snap
                        // can still move the edge.
                        SizeLineUp(SnapType.LeftXSize, ref offsetY, ref offsetX);
                    }
                    if (offsetX != 0)
                    {
                        // Example: dragging the left edge 6 to the right reduces Width by 6 and
                        // then adds 6 to X, leaving the right edge where it was. X moves only if
                        // the width change was accepted, so a rejected width does not drag the
                        // item sideways.
                        if (AdjustSelectedItems(PropertyType.Width, -1 * offsetX))
                        {
                            AdjustSelectedItems(PropertyType.X, offsetX);
                        }
                    }
                    break;
                case DragMode.ItemDragSizeRight:
                case DragMode.ItemDragSizeTopRight:
                case DragMode.ItemDragSizeBottomRight:
                    if (MainHandler.Config.SnapLinesActive)
                    {
                        SizeLineUp(SnapType.RightXSize, ref offsetY, ref offsetX);
                    }
                    if (offsetX != 0)
                    {
                        // A right edge changes only Width; X stays put.
                        AdjustSelectedItems(PropertyType.Width, offsetX);
                    }
                    break;
            }

            switch (mode)
            {
                case DragMode.ItemDragSizeBottom:
                case DragMode.ItemDragSizeBottomRight:
                case DragMode.ItemDragSizeBottomLeft:
                    if (MainHandler.Config.SnapLinesActive)
                    {
                        SizeLineUp(SnapType.BottomYSize, ref offsetY, ref offsetX);
                    }
                    if (offsetY != 0)
                    {
                        AdjustSelectedItems(PropertyType.Height, offsetY);
                    }
                    break;
                case DragMode.ItemDragSizeTop:
                case DragMode.ItemDragSizeTopLeft:
                case DragMode.ItemDragSizeTopRight:
                    if (MainHandler.Config.SnapLinesActive)
                    {
                        SizeLineUp(SnapType.TopYSize, ref offsetY, ref offsetX);
                    }
                    if (offsetY != 0)
                    {
                        // Same pattern as the left edge: Height shrinks by the offset, and Y moves
                        // only if the height change was accepted, keeping the bottom fixed.
                        if (AdjustSelectedItems(PropertyType.Height, -1 * offsetY))
                        {
                            AdjustSelectedItems(PropertyType.Y, offsetY);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Compares the raw dragged edge in _dragReference with the matching edge of each other
        /// item on the same card. On the first match it rewrites the caller's offset to the exact
        /// distance between the current edge and that edge, adds a solid guide and returns. With no
        /// match the offsets pass through unchanged.
        /// </summary>
        private void SizeLineUp(SnapType type, ref int offsetY, ref int offsetX)
        {
            BaseItem selectedItem = _cardHandler.GetSelectedItems()[0];
            foreach (BaseItem referenceItem in _cardHandler.GetDocument().GetDisplayItemsNoCards())
            {
                if (_cardHandler.ItemsOnSameCard(referenceItem, selectedItem))
                {
                    if (!referenceItem.Equals(selectedItem))
                    {
                        switch (type)
                        {
                            case SnapType.TopYSize:
                                // Example with snap range 5: the selected top is at 48, the raw
                                // drag edge at 52 and another top at 50. The difference is 2, so
                                // offsetY becomes 50 - 48 = 2 and the top lands on 50.
                                if (LinesAreClose(_dragReference.Y, referenceItem.LocationY))
                                {
                                    offsetY = referenceItem.LocationY - selectedItem.LocationY;
                                    AddSnapLine(Math.Min(selectedItem.LocationX + selectedItem.Width, referenceItem.LocationX + referenceItem.Width), referenceItem.LocationY, Math.Max(selectedItem.LocationX, referenceItem.LocationX), referenceItem.LocationY, true);
                                    return;
                                }
                                break;
                            case SnapType.BottomYSize:
                                // The bottom edge is compared with the other item's bottom;
                                // offsetY becomes the gap between the two bottoms.
                                if (LinesAreClose(_dragReference.Y, referenceItem.LocationY + referenceItem.Height))
                                {
                                    AddSnapLine(
                                      Math.Min(selectedItem.LocationX + selectedItem.Width, referenceItem.LocationX + referenceItem.Width), referenceItem.LocationY + referenceItem.Height, Math.Max(selectedItem.LocationX, referenceItem.LocationX), referenceItem.LocationY + referenceItem.Height, true);
                                    offsetY = referenceItem.LocationY + referenceItem.Height - (selectedItem.LocationY + selectedItem.Height);
                                    return;
                                }
                                break;
                            case SnapType.RightXSize:
                                // The right edge is compared with the other item's right edge;
                                // offsetX becomes the gap between them.
                                if (LinesAreClose(_dragReference.X, referenceItem.LocationX + referenceItem.Width))
                                {
                                    AddSnapLine(referenceItem.LocationX + referenceItem.Width, Math.Min(selectedItem.LocationY + selectedItem.Height, referenceItem.LocationY + referenceItem.Height), referenceItem.LocationX + referenceItem.Width, Math.Max(selectedItem.LocationY, referenceItem.LocationY), true);
                                    offsetX = referenceItem.LocationX + referenceItem.Width - (selectedItem.LocationX + selectedItem.Width);
                                    return;
                                }
                                break;
                            case SnapType.LeftXSize:
                                // The left edge is compared with the other item's left edge;
                                // offsetX is the distance needed to move X onto it.
                                if (LinesAreClose(_dragReference.X, referenceItem.LocationX))
                                {
                                    AddSnapLine(referenceItem.LocationX, Math.Min(selectedItem.LocationY + selectedItem.Height, referenceItem.LocationY + referenceItem.Height), referenceItem.LocationX, Math.Max(selectedItem.LocationY, referenceItem.LocationY), true);
                                    offsetX = referenceItem.LocationX - selectedItem.LocationX;
                                    return;
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties SnapList, dropping every recorded guide and rubber-band line.
        /// </summary>
        private void ClearSnapLine()
        {
            _snapList.Clear();
        }

        /// <summary>
        /// Records one segment with its endpoints, style and padded bounding box. Example: (10,5)
        /// to (10,25) gets a visible rectangle at (9,4) with size 2 by 22.
        /// </summary>
        private bool AddSnapLine(int X1, int Y1, int X2, int Y2, bool solid)
        {
            var snap = new SnapLine();

            snap.VisibleRect = new Rectangle(Math.Min(X1, X2) - 1, Math.Min(Y1, Y2) - 1, Math.Abs(X1 - X2) + 2, Math.Abs(Y1 - Y2) + 2);
            snap.Point1.Y = Y1;
            snap.Point1.X = X1;
            snap.Point2.X = X2;
            snap.Point2.Y = Y2;
            snap.Solid = solid;
            _snapList.Add(snap);

            return true;
        }

        /// <summary>
        /// The test is inclusive of the configured snap range. Example with range 5: 100 and 105
        /// count as close, while 100 and 106 do not.
        /// </summary>
        private bool LinesAreClose(int line1, int line2)
        {
            return Math.Abs(line1 - line2) > MainHandler.Config.GetSnapRange() ? false : true;
        }

        /// <summary>
        /// Spaces a moving single item vertically from an item it overlaps horizontally, keeping a
        /// fixed gap from MainHandler.Config. When the raw top lies 0 to gap + range below another
        /// item's bottom, the item is placed exactly one gap below it. When the raw bottom lies
        /// that far above another item's top, it is placed one gap above. Only Y is affected, and
        /// the first matching item ends the search.
        /// </summary>
        private void ProximityLineUp(ref bool snappedY)
        {
            int px = 0;
            int overlap = 0;
            BaseItem selectedItem = _cardHandler.GetSelectedItems()[0];
            // These checks repeat the caller's, so the method does nothing if proximity is off or
            // Y is already snapped.
            if (MainHandler.Config.ProximityActive)
            {
                if (!snappedY)
                {
                    foreach (BaseItem referenceItem in _cardHandler.GetDocument().GetDisplayItemsNoCards())
                    {
                        if (_cardHandler.ItemsOnSameCard(referenceItem, selectedItem))
                        {
                            if (!referenceItem.Equals(selectedItem))
                            {
                                // Overlap is the width that the two horizontal spans share, and px
                                // is the middle of that shared part. Example: one item covering x
                                // 0 to 100 and one covering 60 to 160 give overlap 40 and px 80,
                                // where the vertical guide is drawn.
                                overlap = Math.Min(referenceItem.LocationX + referenceItem.Width, selectedItem.LocationX + selectedItem.Width) - Math.Max(referenceItem.LocationX, selectedItem.LocationX);
                                px = Math.Max(selectedItem.LocationX, referenceItem.LocationX) + overlap / 2;
                                // A non-positive overlap means the items do not share any
                                // horizontal span, so they are not spaced against each other.
                                if (px > 0 && overlap > 0)
                                {
                                    // Below case. Example with gap 8 and range 5: another item's
                                    // bottom at 100 and a raw top at 110 differ by 10, which is
                                    // within 0 to 13, so LocationY becomes 108.
                                    if (_dragReference.Y - (referenceItem.LocationY + referenceItem.Height) >= 0
                                        && _dragReference.Y - (referenceItem.LocationY + referenceItem.Height) <= MainHandler.Config.GetProximityActiveGap() + MainHandler.Config.GetSnapRange())
                                    {
                                        selectedItem.LocationY = referenceItem.LocationY + referenceItem.Height + MainHandler.Config.GetProximityActiveGap();
                                        AddSnapLine(px, selectedItem.LocationY, px, referenceItem.LocationY + referenceItem.Height, true);
                                        snappedY = true;
                                        return;
                                    }
                                    else
                                    {
                                        // Above case, tried only when the below case fails. The
                                        // distance from the raw bottom to the other item's top
                                        // must lie from 0 to gap + range, and the item's bottom is
                                        // then set one gap above that top.
                                        if (referenceItem.LocationY - (_dragReference.Y + selectedItem.Height) <= MainHandler.Config.GetProximityActiveGap() + MainHandler.Config.GetSnapRange())
                                        {
                                            if (referenceItem.LocationY - (_dragReference.Y + selectedItem.Height) >= 0)
                                            {
                                                selectedItem.LocationY = referenceItem.LocationY - selectedItem.Height - MainHandler.Config.GetProximityActiveGap();
                                                AddSnapLine(px, selectedItem.LocationY + selectedItem.Height, px, referenceItem.LocationY, true);
                                                snappedY = true;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
