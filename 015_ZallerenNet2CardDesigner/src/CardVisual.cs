/*
 * Displays a card design document, turns mouse clicks into selection events and mouse drags into
 * drag-and-drop moves or resizes wrapped in an undo transaction, and prints the document's cards
 * one per page. A mouse press records its point and selects the topmost item under it. The first
 * move of at least 4 pixels with a button held asks DragHandler for a drag mode and starts
 * DoDragDrop. OnDragOver and OnDragDrop then pass panel coordinates to DragHandler, and OnDragDrop
 * or OnDragLeave commits the transaction. Snap lines kept in DragHandler.SnapList are drawn in
 * OnPaint, and card events from CardHandler either start printing or invalidate the changed area.
 */
using System;
using DevComponents.DotNetBar;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Printing;
using CardItems;
using log4net;
using Zalleren.Net2.CardDesigner.BaseItems;
using Zalleren.Net2.CardDesigner.Cards;
using Zalleren.Net2.CardDesigner.EventHandlers;
using Zalleren.Net2.CardDesigner.Transactions;
using Zalleren.Net2.OEMInterfaces;
using Zalleren.Net2.CardDesigner.ApplicationItems;
using Zalleren.Net2.GraphicsLibrary;
using Zalleren.ApplicationShared;

namespace Zalleren.Net2.CardDesigner
{
	/// <summary>
	/// Summary description for CardVisual.
	/// </summary>
	public class CardVisual : PanelEx
	{
        public const bool CTL_KEY_PRESSED = true;
        public const bool CTL_KEY_NOT_PRESSED = false;
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private CardHandler             _cardHandler;
		private DragHandler             _dragHandler;
        private CardMenuBar             _cardMenuBar;

        /// <summary>
        /// Panel position of the last mouse press; OnMouseMove measures the drag threshold from it
        /// and passes it to CheckStartDrag, so a drag starts from where the button went down, not
        /// from where the move was detected.
        /// </summary>
        private Point                   _mouseDownPoint;
        /// <summary>
        /// Cards still to print in the current job; filled by HandlePrint and by each BeginPrint,
        /// and emptied by Document_PrintPage one card per page.
        /// </summary>
        private List<BaseItem>          _cardList;

        /// <summary>
        /// Cursor chosen by the last button-free mouse move; OnMouseMove applies it to the control
        /// and OnGiveFeedback uses it during a drag.
        /// </summary>
        private Cursor                  _cursor = Cursors.Default;
		/// <summary>
		/// Set once a held-button move has passed the 4-pixel threshold and been tested for a drag,
		/// so the test runs once per press; a move with no button held resets it.
		/// </summary>
		private bool                    _dragChecked;


        public CardHandler GetCardHandler()
        {
            return _cardHandler;
        }

        /// <summary>
        /// With preview true the pages are shown in a PrintPreviewDialog, otherwise the document
        /// goes straight to the configured printer; the zoom is set to 8 for the job and the
        /// earlier scale is put back once ShowDialog or Print returns.
        /// </summary>
        private void HandlePrint(bool preview)
        {
            PrintPreviewDialog PrintPreview = null;

            float prevScale = _cardHandler.GetZoomScale();

            //trying to make a printed card a bit more like the design
            _cardHandler.SetZoomScale(8);

            //get list of cards to print
            _cardList = _cardHandler.GetDocument().GetDisplayItemsOnlyCards();

            //create new print dialog
            PrintPreview = new PrintPreviewDialog();
            //add create new print document
            PrintPreview.Document = new PrintDocument();
            //set this document landscape status by comparing with card landscape status
            PrintPreview.Document.DefaultPageSettings.Landscape = CardIsLandscape();
            //set the print file name
            PrintPreview.Document.PrinterSettings.PrinterName = MainHandler.Config.ActivePrinter;

            //add print event
            PrintPreview.Document.PrintPage += new PrintPageEventHandler(Document_PrintPage);
            // Each print pass empties _cardList, and the preview window can print the document
            // again, so the list is refilled at the start of every job; otherwise a second pass
            // would begin with no cards.
            PrintPreview.Document.BeginPrint += delegate { _cardList = _cardHandler.GetDocument().GetDisplayItemsOnlyCards(); };

            if(preview)
            {
                //print
                PrintPreview.ShowDialog();
            }
            else
            {
                //print
                PrintPreview.Document.Print();
            }

            _cardHandler.SetZoomScale(prevScale);
        }

        /// <summary>
        /// Only the first card decides the page orientation: a card 85 wide and 54 high gives true,
        /// while a square card or an empty document gives false (portrait).
        /// </summary>
        private bool CardIsLandscape()
        {
            List<BaseItem> items = _cardHandler.GetDocument().GetDisplayItemsOnlyCards();
            if (items.Count > 0) // card found?
            {
                BaseItem card = items[0];
                if (card.Width > card.Height) return true;
            }
            return false;
        }

		private void Document_PrintPage(object sender, PrintPageEventArgs e)
		{
		    try
		    {
                // _cardList is filled at the start of each print job and consumed here one card per page. An
                // empty list prints one blank page, because HasMorePages stays at its default of
                // false.
                if (_cardList.Count > 0)
                {
                    //get firstItem
                    BaseItem card = _cardList[0];
                    //create a ractangle form its location
                    Rectangle clipRect = new Rectangle(card.LocationX, card.LocationY, card.Width, card.Height);
                    //Assign the visual with drawmode to print to e.graphics
                    PrintDisplayItems(e.Graphics, clipRect, _cardHandler.GetDocument());

                    //and now remove it
                    _cardList.RemoveAt(0);

                    //more pages while cards remain
                    e.HasMorePages = _cardList.Count > 0;
                }
		    }
		    catch (Exception ex)
		    {
		        // An exception leaves HasMorePages at its default of false, so the job ends after
		        // the failing page instead of throwing out of the print loop.
		        _logger.Error("Error printing CardDesigner document\r\nTry selecting \"Print TO File\" instead.", ex);
		    }
		    
        }
        /// <summary>
        /// The shared CardHandler is given to the new DragHandler so both work on the same
        /// document. Double buffering reduces flicker on repeated invalidation, and AllowDrop is
        /// needed for the drag events below to fire on this panel.
        /// </summary>
        public CardVisual(CardHandler CardControl, CardMenuBar cardMenuBar)
		{
            _cardMenuBar = cardMenuBar;
            _cardHandler = CardControl;
            _cardHandler.SubscribeToCardEvent(new CardEventHandler(EventFromCard_Handler));

            _dragHandler = new DragHandler(_cardHandler);

            this.SetStyle(ControlStyles.DoubleBuffer, true);
            
            _dragChecked = false;
            this.Style.Border = eBorderType.SingleLine;
            this.Style.BorderColor.ColorSchemePart = eColorSchemePart.BarDockedBorder;

            _cardMenuBar.SetContextMenuEx(this, _cardMenuBar.GetBaseItem());

            this.AllowDrop = true;

            InitializeComponent();

		}
        #region event handler
        //event from cards - to ensure we keep updated
        public void EventFromCard_Handler(object sender, CardEventArgs args)
        {
            try
            {
                // A Print menu event shows the preview and Print_To_File prints without it; other
                // menu events are ignored. Every non-menu event only invalidates the reported area
                // so the next paint shows the change.
                if (args.CardEventType == CardEventType.Menu)
                {
                    if (args.MenuEvent == MenuEventType.Menu_Print)
                        HandlePrint(true);
                    else if (args.MenuEvent == MenuEventType.Menu_Print_To_File)
                        HandlePrint(false);
                }
                else
                {
                    //refresh item - to reflect change (ie new location or what ever)
                    base.Invalidate(args.VisibleRect);
                }

            }
            catch(Exception ex)
            {
                _logger.Error(args.ToString(), ex);
            }
        }


        //from here on down captures mouse activitiy and handle appropriateley
        protected override void OnDragLeave(EventArgs e)
		{
			try
			{
                base.OnDragLeave(e);
				_dragHandler.SnapList.Clear();
				RedrawSnapLines();
                // Commits the transaction started in OnMouseMove or OnDragOver; if the drag comes
                // back in, OnDragOver opens a new one.
                _cardHandler.CommitUndoTransaction();
            }
			catch (Exception ex)
			{
				_logger.Error(ex);
            }
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			try
            {
			    base.OnDragDrop(drgevent);

                // Only DragObject data is handled; other dropped data yields null and the drop is
                // ignored.
                Object objDragged = drgevent.Data.GetData(typeof(DragHandler.DragObject));
                if (objDragged != null)
			    {
    				DragHandler.DragObject dragObject = (DragHandler.DragObject)objDragged;
    				Point dropPoint = new Point(drgevent.X, drgevent.Y);
				    // Drag coordinates are in screen space; with the panel's client origin at
				    // screen (100,200), a drop at (150,260) becomes (50,60) in the coordinates the
				    // items use.
				    dropPoint = this.PointToClient(dropPoint);
				    _dragHandler.DragDrop(dragObject, dropPoint);
				    // Invalidates the snap lines while they are still listed, so their areas are
				    // repainted without them once the list is cleared.
				    RedrawSnapLines();
				    _dragHandler.SnapList.Clear();
                    _cardHandler.CommitUndoTransaction();
			    }
            }
			catch (Exception ex)
			{
				_logger.Error(ex);
            }
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
            // Serializes drag-over handling on this panel.
            lock (this)
            {
                try
                {
                    base.OnDragOver(drgevent);

                    Object objDragged = drgevent.Data.GetData(typeof(DragHandler.DragObject));
                    if (objDragged != null)
                    {
                        // Opens a transaction only if none is active, which covers a drag that
                        // re-enters after OnDragLeave committed the previous one.
                        if (!_cardHandler.UndoTransactionIsActive())
                        {
                            _cardHandler.StartUndoTransaction();
                        }

                        DragHandler.DragObject dragObject = (DragHandler.DragObject)objDragged;
                        // Move mode shows the move effect; every other mode shows copy.
                        if (dragObject.DragMode == DragHandler.DragMode.Move)
                        {
                            drgevent.Effect = (DragDropEffects.Move);
                        }
                        else
                        {
                            drgevent.Effect = (DragDropEffects.Copy);
                        }

                        Point dragPoint;
                        dragPoint = new Point(drgevent.X, drgevent.Y);
                        dragPoint = this.PointToClient(dragPoint);
                        _dragHandler.DragOver(dragObject.DragMode, dragPoint);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }

		}

		/// <summary>
		/// Invalidates only each line's own area rather than the whole panel.
		/// </summary>
		private void RedrawSnapLines()
		{
			foreach (DragHandler.SnapLine snapLine in _dragHandler.SnapList)
			{
				//redraw this area
                base.Invalidate(snapLine.VisibleRect);
			}
		}

		/// <summary>
		/// Non-card items are searched from last to first, because painting follows list order and
		/// the last item is drawn on top. Cards are tried only if no item was hit, and a click on
		/// empty space clears the selection. Nothing happens while a resize cursor is showing.
		/// </summary>
		private void HandleSelection(Point point)
		{
			//check for the top most selection first
			bool handled = false;

            if (base.Cursor == Cursors.Default)
            {
                List<BaseItem> items;
                items = _cardHandler.GetDocument().GetDisplayItemsNoCards();
				for (int index = items.Count - 1; index >= 0; index--)
				{
					BaseItem item = items[index];
					if (item.GetVisibleRect().Contains(point))
					{
						// Only Control alone toggles; Ctrl+Shift counts as a single selection.
						if (ModifierKeys == (Keys.Control))
						{
							_cardHandler.EventFromVisual_Handler(item, new CardEventArgs(CardEventType.TogStateSelectionItem));
						}
						else
						{
							_cardHandler.EventFromVisual_Handler(item, new CardEventArgs(CardEventType.SingleSelectItem));
						}
						handled = true;
						break;
					}
				}
                if (!handled)
                {
                    foreach (BaseItem item in _cardHandler.GetDocument().GetDisplayItemsOnlyCards())
                    {
                        if (item.GetVisibleRect().Contains(point))
                        {
                            _cardHandler.EventFromVisual_Handler(item, new CardEventArgs(CardEventType.SingleSelectItem));
                            handled = true;
                            break;
                        }
                    }
                }

                if (!handled)
                {
					_cardHandler.EventFromVisual_Handler(null, new CardEventArgs(CardEventType.ClearSelection));
                }
            }
        }

		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				base.OnMouseDown(e);
                _mouseDownPoint = new Point(e.X, e.Y);
            
                // Selection runs only with the default cursor, so pressing on a resize grip keeps
                // the current selection for the resize. Cards and items are searched together
                // here, topmost first.
                if (base.Cursor == Cursors.Default)
                {
                    bool handled = false;
                    List<BaseItem> items;
                    items = _cardHandler.GetDocument().GetDisplayItems();
                    for (int index = items.Count - 1; index >= 0; index--)
                    {
                        BaseItem item = items[index];
                        if (item.GetVisibleRect().Contains(_mouseDownPoint))
                        {
                            if (ModifierKeys == (Keys.Control))
                            {
                                _cardHandler.EventFromVisual_Handler(item, new CardEventArgs(CardEventType.TogStateSelectionItem));
                            }
                            else
                            {
                                _cardHandler.EventFromVisual_Handler(item, new CardEventArgs(CardEventType.SingleSelectItem));
                            }
                            handled = true;
                            break;
                        }
                    }
                    if (!handled)
                    {
                        _cardHandler.EventFromVisual_Handler(null, new CardEventArgs(CardEventType.ClearSelection));
                    }
                }
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
            }
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			try
			{
                base.OnMouseMove(e);
			    // Both buttons held together are ignored.
			    if (e.Button == (MouseButtons.Left | MouseButtons.Right))
					return;
				Point mousePoint = new Point(e.X, e.Y);
				if (!_dragChecked && e.Button != MouseButtons.None)
				{
					// A press at (10,10) followed by a move to (13,12) is ignored; a move to
					// (14,10) reaches the drag test because a difference of 4 is not under 4.
					if (Math.Abs(_mouseDownPoint.X - e.X) < 4 && Math.Abs(_mouseDownPoint.Y - e.Y) < 4)
						return;
					//read for drag movement
					_dragChecked = true;
					//get mode from point
					DragHandler.DragMode dragMode = _dragHandler.CheckStartDrag(_mouseDownPoint);
					// _dragChecked stays true, so no further drag test happens until the button is
					// released.
					if (dragMode == DragHandler.DragMode.None)
						return;

				    // Opened before DoDragDrop, which does not return until the drop or cancel, so
				    // OnDragOver finds it active and does not open another.
				    _cardHandler.StartUndoTransaction();

					//create drag object
					DragHandler.DragObject dragObject = new DragHandler.DragObject();
					dragObject.DragMode = dragMode;
					//start dragging
					this.DoDragDrop(dragObject, DragDropEffects.Move); 
				}
				else
				{
					// Moves with a button held after the check are ignored. Every move with no
					// button resets the flag and updates the resize cursor.
					if (e.Button != MouseButtons.None)
						return;
					_dragChecked = false;
					//Check is over edge to do sizing
                    switch (_dragHandler.CheckCanResize(mousePoint))
					{
						case (BaseItem.GrabRect.TopLeft):
							_cursor = Cursors.SizeNWSE;
							break;
						case (BaseItem.GrabRect.TopCentre):
							_cursor = Cursors.SizeNS;
							break;
						case (BaseItem.GrabRect.TopRight):
							_cursor = Cursors.SizeNESW;
							break;
						case (BaseItem.GrabRect.BottomLeft):
							_cursor = Cursors.SizeNESW;
							break;
						case (BaseItem.GrabRect.BottomCentre):
							_cursor = Cursors.SizeNS;
							break;
						case (BaseItem.GrabRect.BottomRight):
							_cursor = Cursors.SizeNWSE;
							break;
						case (BaseItem.GrabRect.LeftCentre):
							_cursor = Cursors.SizeWE;
							break;
						case (BaseItem.GrabRect.RightCentre):
							_cursor = Cursors.SizeWE;
							break;
						case (BaseItem.GrabRect.None):
							_cursor = Cursors.Default;
							break;
					}
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
            }
			finally
			{
				// Runs on every path, including the early returns; because OnMouseDown compares
				// against Cursors.Default, a resize cursor set here makes the next press skip
				// selection.
				this.Cursor = _cursor;
			}
		}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			base.OnGiveFeedback(e);
			// Replaces the system drag cursors with _cursor, which still holds what the last
			// button-free move chose, such as SizeWE when dragging from a side grip.
			e.UseDefaultCursors = false;
			Cursor.Current = _cursor;
		}

        //print
        public void PrintDisplayItems(Graphics dc, Rectangle clipRectangle, CardDocument doc)
        {
            try
            {
                // Works in two passes. The first unites the print regions of items in the clip
                // area that report false for ShowinPrint and excludes that region from the clip.
                // The second draws every intersecting item with PrintDraw, so the areas of
                // excluded items stay blank. The first pass reads the handler's document, the
                // second the document passed in.
                dc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                Region r = new Region();
                r.MakeEmpty();

                //turn on seting of translation
                dc.PageScale = ((float)dc.DpiX / (float)96.03);
                dc.PageUnit = System.Drawing.GraphicsUnit.Millimeter;

                foreach (BaseItem item in _cardHandler.GetDocument().GetDisplayItems())
                {
                    if (clipRectangle.IntersectsWith(item.GetVisibleRect()))
                    {
                        if (!item.CanSet(PropertyBehaviour.ShowinPrint.ToString()))
                        {
                            r.Union(item.GetPrintRegion());
                        }
                    }
                }

                dc.ExcludeClip(r);

                foreach (BaseItem item in doc.GetDisplayItems())
                {
                    if (clipRectangle.IntersectsWith(item.GetVisibleRect()))
                    {
                        item.PrintDraw(dc);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error printing CardDesigner document", ex);
            }
        }

        /// <summary>
        /// Items are drawn in list order, so later items cover earlier ones; items outside the clip
        /// rectangle are skipped.
        /// </summary>
        public static void PaintDisplayItems(Graphics dc, Rectangle clipRectangle, CardDocument doc)
        {
            dc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            try
            {
                foreach (BaseItem item in doc.GetDisplayItems())
                {
                    if (clipRectangle.IntersectsWith(item.GetVisibleRect()))
                    {
                        item.Draw(dc);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error drawing CardDesigner document", ex);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
		{
            base.OnPaint(e);
			
            Graphics dc = e.Graphics;
            try
            {
                //assigne visual to cards
                PaintDisplayItems(dc, e.ClipRectangle, _cardHandler.GetDocument());

                //Draw snaplines now if there are any
                foreach (DragHandler.SnapLine snapLine in _dragHandler.SnapList)
                {
                    // One pen per line in the configured ARGB colour, dashed when the line is not
                    // solid, and disposed after drawing.
                    using (Pen pen = new Pen(Color.FromArgb(MainHandler.Config.SnapColour)))
                    {
                        if (!snapLine.Solid) pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

                        dc.DrawLine(pen, snapLine.Point1, snapLine.Point2);
                    }

                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error drawing CardDesigner document", ex);
            }
        }
        #endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

		#endregion
	}
}
