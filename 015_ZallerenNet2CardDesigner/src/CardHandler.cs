using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using log4net;
using System.Reflection;

namespace Zalleren.Net2.CardDesigner
{
	/// <summary>
	/// This class handles events from the control panel
	/// and the visual panel.
	/// </summary>
	public partial class CardHandler : IControlPanel, System.IDisposable
	{
		protected const int CLONE_LOCATION_OFFSET = 3;
		protected const int UPDATE_DELAY_TIME_MS  = 500;

		private static readonly ILog _logger = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		private event CardEventHandler _cardVisualEvent;
		private event MainEventHandler _mainEvent;

		private bool _hasChanges;
		private Timer _updateTimer;
		private CardDocument _cardDocument;
		private List<BaseItem> _selectList;
		private BaseItem _primaryItem;
		private FormatPainterMode _formatPainterMode;
		private Hashtable _undoCache;
		private UndoList _undoList;
		private float _zoomScale;
		private PointF _originThresholds;

		public CardHandler(string docName)
		{
			_cardDocument	     = new CardDocument(docName);
			_hasChanges          = false;
			_zoomScale			 = 1;
			_originThresholds	 = PointF.Empty;
			_formatPainterMode   = FormatPainterMode.None;
			_updateTimer		 = new Timer();
			_updateTimer.Tick   += new EventHandler(_updateTimer_Tick);
			_undoList			 = new UndoList();
			_selectList			 = new List<BaseItem>();
			_primaryItem		 = null;
			_undoCache			 = null;
			_updateTimer.Stop();
		}

		public void SubscribeToCardEvent(CardEventHandler handler)
		{
			_cardVisualEvent += handler;
		}

		#region IControlPanel Members

		void IControlPanel.SubscribeToMainEvent(MainEventHandler handler)
		{
			_mainEvent += handler;
		}

		void IControlPanel.MainCommand(object sender, MainEventArgs args)
		{
			//do nothing in this handler
		}
		#endregion

		public float GetZoomScale()
		{
			return _zoomScale;
		}

		/// <summary>
		/// Card locations are recorded before the cards are zoomed, because zooming a card also
		/// moves the items on it. Non-card items are zoomed only after UpdateOriginThresholds,
		/// because some of them position themselves relative to their card. Undo recording is off
		/// for the whole pass so zoom moves never become undo steps.
		/// </summary>
		public void SetZoomScale(float scale)
		{
			//we don't want to add anything to the undo cache when
			//updating locations due to zoom
			_undoList.AllowUpdates = false;

			//update locations first
			for (int i = 0; i < _cardDocument.GetDisplayItemsOnlyCards().Count; i++)
			{
				BaseItem item = _cardDocument.GetDisplayItemsOnlyCards()[i];

				//update card location based the original zoomed location
				//we want to do this before any of the items on the card are moved
				//because those move the card too.
				_cardDocument.CardRef.UpdateLocation(i, item.LocationF);

				//set zoom on the card item, which will also adjust the location 
				//of all items on the card
				item.SetZoomScale(scale);			
			}

			//update the location of the origin markers
			_cardDocument.CardRef.UpdateOriginThresholds(scale);

			//some items update their location, based on the location of the
			//card, so do this last
			for (int i = 0; i < _cardDocument.GetDisplayItemsNoCards().Count; i++)
			{
				//set zoom on the item, which will also adjust the location
				_cardDocument.GetDisplayItemsNoCards()[i].SetZoomScale(scale);			
			}

			//remember the zoom level
			_zoomScale = scale;

			//allow undo updates again
			_undoList.AllowUpdates = true;
		}

		public List<BaseItem> GetSelectedItems()
		{
			return _selectList;
		}

		public void PrintDocument()
		{
			_cardVisualEvent(this, new CardEventArgs(CardEventType.Menu, MenuEventType.Menu_Print_To_File));
		}

		public void PrintPreviewDocument()
		{
			_cardVisualEvent(this, new CardEventArgs(CardEventType.Menu, MenuEventType.Menu_Print));
		}

		private void SetAggregatePropertyValue(PropertyType type, string value)
		{
			//go through all items in the select list
			for (int i = 0; i < _selectList.Count; i++)
			{
				//set data into the item
				_selectList[i].SetProperty(type, value);
			}
		}

		/// <summary>
		/// Returns the value shared by every selected item, or an empty string when they differ or
		/// the selection is empty. An empty value on the first item is not kept as the reference,
		/// so the next item's value becomes the reference instead; for example, values "", "A", "A"
		/// give "A".
		/// </summary>
		private string GetAggregatePropertyValue(PropertyType type)
		{
			//save the data of the first item
			string oldData = string.Empty;
			for (int i = 0; i < _selectList.Count; i++)
			{
				//get the data out of the current select list item
				BaseItem currentItem = _selectList[i];

				//check if this is the first time through
				if (oldData.Equals(string.Empty))
				{
					//take the data of this item as the start of the comparisons
					oldData = currentItem.GetProperty(type);
				}
				//check the data in this item matches the data in the first item
				else if (oldData != currentItem.GetProperty(type))
				{
					//no match occured, so return blank
					return string.Empty;
				}
			}//end for loop

			//return the unique data matched by all items in the group
			return oldData;
		}

		public void PanelEventHandler(PanelItemType itemType, object data)
		{
			//check for common error conditions
			try
			{
				//take action based on the event type
				switch (itemType)
				{
					// The toggle is driven by the aggregate value: only when every selected item
					// is active does the group become inactive, so a mixed selection is set to
					// active for all.
					case PanelItemType.Active:
						//toggle the active state of all selected items
						SetAggregatePropertyValue(PropertyType.Active, ((GetAggregatePropertyValue(PropertyType.Active) == bool.TrueString) ? false.ToString() : true.ToString()));
						break;
				
					//formatting changes are applied to all selected items as a single undo step
					case PanelItemType.Color:
					case PanelItemType.Bold:
					case PanelItemType.Italic:
					case PanelItemType.Underline:
					case PanelItemType.FillColor:
					case PanelItemType.Shape:
					case PanelItemType.Thickness:
						StartUndoTransaction();
						SetAggregatePropertyValue((PropertyType)itemType, data.ToString());
						CommitUndoTransaction();
						break;

					// Right and bottom alignment keep each item's own size and move it so its far
					// edge lines up with the primary item's; for example, a primary at X 10 with
					// width 50 gives a right edge of 60, so an item of width 20 moves to X 40.
					case PanelItemType.AlignRight:
						//check for size group align
						if (_selectList.Count > 1 && _primaryItem != null)
						{
							//start undo transaction
							StartUndoTransaction();

							//get the right edge x location of the primary item
							int newRight = _primaryItem.LocationX + _primaryItem.Width;

							//go through all items in the group, changing their x-position
							//based on the right edge of the primary item
							for (int i = 0; i < _selectList.Count; i++)
							{
								//update the x position
								_selectList[i].LocationX = newRight - _selectList[i].Width;
							}//end for loop

							//commit undo changes
							CommitUndoTransaction();
						}
						break;

					case PanelItemType.AlignBottom:
						//check for size group align
						if (_selectList.Count > 1 && _primaryItem != null)
						{
							//start undo
							StartUndoTransaction();

							//get the bottom edge y location of the primary item
							int newBottom = _primaryItem.LocationY + _primaryItem.Height;

							//go through all items in the group, changing their y-position
							//based on the bottom edge of the primary item
							for (int i = 0; i < _selectList.Count; i++)
							{
								//get a reference
								BaseItem item = _selectList[i];

								//update the y position
								item.LocationY = newBottom - item.Height;
							}//end for loop

							//commit undo
							CommitUndoTransaction();
						}
						break;

					// Left, top, width and height alignment copy the primary item's property
					// string to the whole selection, including the primary item itself. Nothing
					// happens unless at least two items are selected and one is primary.
					case PanelItemType.AlignLeft:
						//check for size group align
						if (_selectList.Count > 1 && _primaryItem != null)
						{
							//start undo
							StartUndoTransaction();

							//just set the value to the same as the primary item
							SetAggregatePropertyValue(PropertyType.X, _primaryItem.GetProperty(PropertyType.X));

							//commit undo
							CommitUndoTransaction();
						}
						break;

					case PanelItemType.AlignTop:
						//check for size group align
						if (_selectList.Count > 1 && _primaryItem != null)
						{
							//start undo
							StartUndoTransaction();

							//just set the value to the same as the primary item
							SetAggregatePropertyValue(PropertyType.Y, _primaryItem.GetProperty(PropertyType.Y));

							//commit undo
							CommitUndoTransaction();
						}
						break;

					case PanelItemType.SameWidth:
						//check for size group
						if (_selectList.Count > 1 && _primaryItem != null)
						{
							//start undo
							StartUndoTransaction();

							//just set the value to the same as the primary item
							SetAggregatePropertyValue(PropertyType.Width, _primaryItem.GetProperty(PropertyType.Width));

							//commit undo
							CommitUndoTransaction();
						}
						break;

					case PanelItemType.SameHeight:
						//check for size group
						if (_selectList.Count > 1 && _primaryItem != null)
						{
							//start undo
							StartUndoTransaction();

							//just set the value to the same as the primary item
							SetAggregatePropertyValue(PropertyType.Height, _primaryItem.GetProperty(PropertyType.Height));

							//commit undo
							CommitUndoTransaction();
						}
						break;
					
					case PanelItemType.SameSize:
						//check for size group
						if (_selectList.Count > 1 && _primaryItem != null)
						{
							//start undo
							StartUndoTransaction();

							//just set the values to the same as the primary item
							SetAggregatePropertyValue(PropertyType.Height, _primaryItem.GetProperty(PropertyType.Height));
							SetAggregatePropertyValue(PropertyType.Width, _primaryItem.GetProperty(PropertyType.Width));

							//commit undo
							CommitUndoTransaction();
						}
						break;

					//event to track undo
					case PanelItemType.Undo:
						HandleUndo();
						break;

					//event to track redo
					case PanelItemType.Redo:
						HandleRedo();
						break;

					case PanelItemType.Cut:
						HandleCut(data);
						break;

					case PanelItemType.Paste:
						HandlePaste(data);
						break;

					case PanelItemType.Copy:
						HandleCopy(data);
						break;

					case PanelItemType.Delete:
						HandleDelete();
						break;

					case PanelItemType.Move:
						HandleMove(data);
						break;

					// Pressing the painter while it is in continuous mode always turns it off,
					// whatever the selection. Otherwise it starts only with exactly one selected
					// item, whose format becomes the source, and data must be a FormatPainterMode
					// value.
					case PanelItemType.FormatPainter:
						//a continuous format painter is switched off again
						if (_formatPainterMode == FormatPainterMode.Continuous)
						{
							StartUndoTransaction();
							_formatPainterMode = FormatPainterMode.None;
							_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
							CommitUndoTransaction();
						}
						else if (_selectList.Count == 1)
						{
							StartUndoTransaction();
							_formatPainterMode = (FormatPainterMode)data;
							_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
							CommitUndoTransaction();
						}
						break;

					case PanelItemType.GotoLongestField:
						if (_selectList.Count == 1)
						{
							_selectList[0].GotoLongestField();
						}
						break;

					//change the stacking order of the selected item
					case PanelItemType.ZOrderTop:
					case PanelItemType.ZOrderLess1:
					case PanelItemType.ZOrderMore1:
					case PanelItemType.ZOrderBottom:
						// ChangeZOrder runs only when exactly one item is selected, and the redraw
						// and panel refresh happen only when it reports that the order actually
						// changed.
						if (_selectList.Count == 1 && GetDocument().ChangeZOrder(_primaryItem, itemType))
						{
							_cardVisualEvent(this, new CardEventArgs(CardEventType.InvalidateAll, _primaryItem.GetVisibleRect()));
							_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
						}
						break;
				}
			}
			//log a message for any exception
			catch (Exception ex)
			{
				string msg = string.Format("CardHandler.PanelEventHandler: some error occured, while attempting to process the following event:\nitemType = {0} data = {1}",
					itemType.ToString(), (data == null) ? string.Empty : data.ToString());
				_logger.Error(msg, ex);
			}
		}

		/// <summary>
		/// Cut clears the clipboard list even when none of the selected items can be removed. The
		/// clipboard holds references to the original items rather than copies; paste is what
		/// clones them.
		/// </summary>
		private void HandleCut(object data)
		{
			//check for empty selection
			if (_selectList.Count > 0)
			{
				//start an undo transaction
				StartUndoTransaction();

				//get a handle to the clipboard list
				ArrayList clipList = data as ArrayList;

				//empty the clipboard so any new cut/copy operation only
				//contains the latest items
				clipList.Clear();

				//go through all active items in the card
				foreach (BaseItem item in _selectList)
				{
					//ignore items that are locked or have unmodifiable parameters (ftv for example, 
					//cannot be deleted)
					if (!item.Locked && item.CanSet(PropertyBehaviour.Delete.ToString()))
					{
						//add the item to the clipboard
						BaseItem newItem = item;
						clipList.Add(newItem);

						//remove the item from the document
						RemoveItemFromDocument(item);

						//call the visual to redraw the card, no need for undo just yet
						_cardVisualEvent(item, new CardEventArgs(CardEventType.InvalidateAll, item.GetVisibleRect()));
					}
				}//end foreach

				//drop the cut items from the selection
				DropFromSelection(clipList);

				//commit the undo transaction
				CommitUndoTransaction();

				//call the control panel to refresh the menus
				_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
			}//end if
		}//end method HandleCut()

		/// <summary>
		/// Paste runs only for an exact ArrayList, not a subclass. Each clone is added to the
		/// document before its ID is reset to 0 and its zoom and offset are applied, so those later
		/// edits are recorded as property changes in the same undo step as the creation. Repeated
		/// pastes of the same clipboard all land at the same offset of 3 from the source items.
		/// </summary>
		private void HandlePaste(object data)
		{
			//check for record null data
			if (data != null)
			{
				//try the cast
				if (data.GetType().Equals(typeof(ArrayList)))
				{
					//start undo
					StartUndoTransaction();

					//go through all items in the clipboard list
					foreach (object clipItem in data as ArrayList)
					{
						//clone the item
						BaseItem newItem = (clipItem as BaseItem).Clone();

						//add the new item to the displayed callist
						AddItemToDocument(newItem);

						//reset the id of the new item
						newItem.SetProperty(PropertyType.Id, 0.ToString());

						//update the newly added item to reflect the current zoom level
						newItem.SetZoomScale(_zoomScale);

						//offset the location from where it was when was added to the clipboard
						newItem.LocationX += CLONE_LOCATION_OFFSET;
						newItem.LocationY += CLONE_LOCATION_OFFSET;

						//call the visual to redraw the newly added item
						_cardVisualEvent(newItem, new CardEventArgs(CardEventType.InvalidateAll, newItem.GetVisibleRect()));						
					}

					//commit undo
					CommitUndoTransaction();

					//call the control panel to refresh the menus
					_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
				}//end if
			}//end if
		}//end HandlePaste

		/// <summary>
		/// Nudges every selected item by one unit on a single axis and records no undo transaction,
		/// so each moved item and property produces its own undo step. An unknown direction leaves
		/// delta at 0, and the X/Y values are parsed and formatted with the current culture.
		/// </summary>
		private void HandleMove(object data)
		{
			int delta = 0;
			MoveDirection direction = (MoveDirection)data;
			PropertyType propertyType = PropertyType.X;
			
			//check the direction
			switch (direction)
			{
				case MoveDirection.Left:
					propertyType = PropertyType.X;
					delta = -1;
					break;

				case MoveDirection.Right:
					propertyType = PropertyType.X;
					delta = 1;
					break;

				case MoveDirection.Up:
					propertyType = PropertyType.Y;
					delta = -1;
					break;

				case MoveDirection.Down:
					propertyType = PropertyType.Y;
					delta = 1;
					break;
			}//end switch
			
			//go through all the items
			foreach (BaseItem item in _selectList)
			{
				//get the value of the property
				float value = float.Parse(item.GetProperty(propertyType));

				//update it
				value += delta;

				//try to update it, if possible and notify the item
				item.SetProperty(propertyType, value.ToString());
			}
		}

		/// <summary>
		/// Copy, unlike cut, also takes locked items, because nothing is removed from the document.
		/// </summary>
		private void HandleCopy(object data)
		{
			//check for empty selection
			if (_selectList.Count > 0)
			{
				//get a handle to the clipboard list
				ArrayList clipList = data as ArrayList;

				//empty the clipboard so any new cut/copy operation only
				//contains the latest items
				clipList.Clear();

				//go through all active items in the card
				foreach (BaseItem item in _selectList)
				{
					//ignore lists that have unmodifiable parameters (ftv for example, 
					//cannot be deleted)
					if (item.CanSet(PropertyBehaviour.Delete.ToString()))
					{
						//add the item to the clipboard
						BaseItem newItem = item;
						clipList.Add(newItem);
					}
				}//end foreach

				//call the control panel to refresh the menus
				_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
			}//end if
		}

		/// <summary>
		/// All deletions of one call form a single undo step. The loop walks _selectList while
		/// removing items from the document, so RemoveItemFromDocument must not change the
		/// selection list.
		/// </summary>
		private void HandleDelete()
		{
			//start undo transaction, to allow us to group multiple delete operations into a single
			//undo/redo operation
			StartUndoTransaction();

			//items removed from the document, to be dropped from the selection afterwards
			List<BaseItem> deletedItems = new List<BaseItem>();

			//go through all active items in the card
			foreach (BaseItem item in _selectList)
			{
				//ignore lists that have unmodifiable parameters (ftv for
				//example, cannot be deleted)
				if (!item.Locked && item.CanSet(PropertyBehaviour.Delete.ToString()))
				{
					//remove the item from the document
					RemoveItemFromDocument(item);
					deletedItems.Add(item);

					//call the visual to redraw the card, no need for undo just yet
					_cardVisualEvent(item, new CardEventArgs(CardEventType.InvalidateAll, item.GetVisibleRect()));
				}
			}//end foreach

			//drop the removed items from the selection
			DropFromSelection(deletedItems);

			//end undo transaction
			CommitUndoTransaction();

			//call the control panel to refresh the menus
			_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
		}//end method

		public CardDocument GetDocument()
		{
			return _cardDocument;
		}//end method

		/// <summary>
		/// While the format painter is active, a click copies the primary item's format onto the
		/// clicked item and never changes the selection. Once mode switches off after one paint,
		/// Continuous stays on until the panel button is pressed again.
		/// </summary>
		public void HandleItemSelection(object sender, CardEventType type)
		{
			//save the sender we received as a BaseItem
			BaseItem ourItem = sender as BaseItem;

			//check if the format painter is active
			if (_formatPainterMode != FormatPainterMode.None)
			{
				//handle error condition of clicking empty space
				if (type == CardEventType.SelectionNone)
				{
					return;
				}

				//process the format painter
				StartUndoTransaction();
				ourItem.CopyFormat(_primaryItem);
				CommitUndoTransaction();

				//check if we are running with one-shot paint mode
				if (_formatPainterMode == FormatPainterMode.Once)
				{
					_formatPainterMode = FormatPainterMode.None;
				}
			}
			else//do normal selection processing
			{
				//click on empty space
				if (type == CardEventType.SelectionNone)
				{
					//set grab type for all selections to none
					SetSelectListGrabType(BaseItem.GrabType.None);

					//clear select list
					_selectList.Clear();
				}
				//check for simple click selection
				else if (type == CardEventType.SelectionMouse)
				{
					//check if the item is already selected
					if (_selectList.Contains(ourItem))
					{
						//not the primary item, so make it the new primary
						if (ourItem != _primaryItem)
						{
							SetSelectListGrabType(BaseItem.GrabType.Secondary);
							ourItem.SetGrabType(BaseItem.GrabType.Primary);
							_primaryItem = ourItem;
						}
					}
					else
					{
						//replace the selection with this item
						SetSelectListGrabType(BaseItem.GrabType.None);
						_selectList.Clear();
						ourItem.SetGrabType(BaseItem.GrabType.Primary);
						_selectList.Add(ourItem);
						_primaryItem = ourItem;
					}
				}
				//ctrl select
				else
				{
					//check if select list contains sender
					if (_selectList.Contains(ourItem))
					{
						//not the primary item, so remove and set flag
						if (ourItem != _primaryItem)
						{
							ourItem.SetGrabType(BaseItem.GrabType.None);
							_selectList.Remove(ourItem);
						}
					}
					else
					{
						//first item in list, so make it primary
						if (_selectList.Count == 0)
						{
							_selectList.Add(ourItem);
							ourItem.SetGrabType(BaseItem.GrabType.Primary);
							_primaryItem = ourItem;
						}
						else 
						{
							//not the first item, so just add to list
							_selectList.Add(ourItem);
							ourItem.SetGrabType(BaseItem.GrabType.Secondary);
						}
					}
				}

				//check to set primary item
				if (_selectList.Count == 1)
				{
					_mainEvent(this, new MainEventArgs(MainEventType.ItemSelection, _primaryItem));
				}
				else
				{
					_mainEvent(this, new MainEventArgs(MainEventType.ItemSelection, null));
				}

				//call the control panel to refresh the menus
				_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
			}
		}

		private void DropFromSelection(IEnumerable items)
		{
			foreach (BaseItem item in items)
			{
				item.SetGrabType(BaseItem.GrabType.None);
				_selectList.Remove(item);
				if (item == _primaryItem)
				{
					_primaryItem = null;
				}
			}
		}

		private void SetSelectListGrabType(BaseItem.GrabType type)
		{
			foreach (BaseItem item in _selectList)
			{
				item.SetGrabType(type);
			}
		}

		public bool HasOutstandingChanges()
		{
			return _hasChanges;
		}

		public void EventFromVisual_Handler(object sender, CardEventArgs args)
		{
			//catch any ugly exceptions
			try
			{				
				//switch based on event type
				switch (args.CardEventType)
				{
					case CardEventType.SelectionMouse:
					case CardEventType.SelectionCtrl:
					case CardEventType.SelectionNone:
						HandleItemSelection(sender, args.CardEventType);
						break;
				}
			}
			catch (Exception ex)
			{
				_logger.Error(args.ToString(), ex);
			}
		}

		public bool ItemsOnSameCard(BaseItem item1, BaseItem item2)
		{
			//loop through the cards
			foreach (BaseItem cardItem in GetDocument().GetDisplayItemsOnlyCards())
			{
				//get the rect of this card
				Rectangle cardRect = cardItem.GetVisibleRect();

				//check if the first item is on the current card
				if (cardRect.IntersectsWith(item1.GetVisibleRect()))
				{
					//check if the second item is on the current card
					if (cardRect.IntersectsWith(item2.GetVisibleRect()))
					{
						//this means we found a card that both items are on
						return true;
					}
				}
			}//end foreach

			//if we get here, we didn't find a card both the items are on
			//so return false
			return false;
		}

		public void AddItemToDocument(BaseItem item)
		{
			//subscribe to item events
			item.SubscribeToCard(new CardEventHandler(EventFromItem_Handler));
				
			//set the cardRef for the object based on the document
			item.CardRef = GetDocument().CardRef;

			//add the item to the undo list
			AddChangeToUndoList(new UndoEvent(UndoEvent.EventType.CreateDisplayItem, item));

			//add the item to the visible list of this document
			GetDocument().AddDisplayItem(item);
		}
		
		/// <summary>
		/// The panel is told there is no selection before the item goes away only when this item is
		/// the sole selection. The undo event is recorded before the item leaves the document.
		/// </summary>
		private void RemoveItemFromDocument(BaseItem item)
		{
			//check if this item is the only one in the teh select list (we can run into
			//exceptions in the evaluate panel if this isn't the case (standard property
			//panel is picky))
			if (_selectList.Count == 1 && _selectList[0].Equals(item))
			{
				//notify the panel that we have no more selections
				_mainEvent(this, new MainEventArgs(MainEventType.ItemSelection, null));
			}
		
			//unsubscribe from item events
			item.UnsubscribeFromCard(new CardEventHandler(EventFromItem_Handler));

			//remove change from undo operations
			AddChangeToUndoList(new UndoEvent(UndoEvent.EventType.RemoveDisplayItem, item));

			//remove the item to the visible list of this document
			GetDocument().RemoveDisplayItem(item);
		}

		public void EventFromItem_Handler(object sender, CardEventArgs args)
        {
			//catch any ugly exceptions
			try
			{
				//switch based on event type
				switch (args.CardEventType)
				{
					case CardEventType.InvalidateAll:
						_cardVisualEvent(this, args);
						break;

					// Each ItemChanged restarts the 500 ms timer, so during a drag the panel is
					// refreshed only once the changes pause for that long.
					case CardEventType.ItemChanged:
						//we use a timer to make sure we don't flood
						//the control panel with items to evaluate (ie. when dragging to resize
						//it causes the panel to think a new item is being selected)
						_updateTimer.Interval = UPDATE_DELAY_TIME_MS;
						_updateTimer.Start();

						//catch any undo events
						AddChangeToUndoList(args.UndoEvent);
						break;
				}
			}
			catch (Exception ex)
			{
				_logger.Error(args.ToString(), ex);
			}
		}

		private void _updateTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				// Stopping first makes every tick a one-shot refresh until the next ItemChanged
				// restarts the timer.
				_updateTimer.Stop();

				//notify the card that we want to see the latest item properties
				//(must be done only for single items, because multiple selects trigger states
				//where item may be null)
				if (_selectList.Count == 1)
				{
					_mainEvent(this, new MainEventArgs(MainEventType.ItemSelection, _selectList[0]));
				}

				//must update this every time, because we've fired this selection event
				//to the control panel and it resets its state.  IF we update it only
				//on significant changes (e.g. undo operations) then we can runs into
				//situations where the control panel state doesn't match the card state
				//and we've disabled events from panel to card.
				_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		public void LiveDataChanged()
		{
            //go through all items in the document
			foreach (BaseItem item in GetDocument().GetDisplayItems())
			{
				//notify of the change
				item.LiveDataChanged();
			}
		}

		public void UpdateUnitType(Config.UnitType oldUnitType, Config.UnitType newUnitType)
		{
            //go through all items in the document
			foreach (BaseItem item in GetDocument().GetDisplayItems())
			{
				//notify of the change
				item.UpdateUnitType(oldUnitType, newUnitType);
			}

            //resend the selection event, it includes the item again
			if (_primaryItem != null)
			{
				_mainEvent(this, new MainEventArgs(MainEventType.ItemSelection, _primaryItem));
			}
		}

		public bool UndoTransactionIsActive()
		{
			return (_undoCache != null);
		}

		public void StartUndoTransaction()
		{
			//instantiate a new cache
			_undoCache = new Hashtable();
		}

		public void CommitUndoTransaction()
		{
			//check we have a valid cache object
			if (_undoCache != null)
			{
				//don't make any empty undo events
				if (_undoCache.Count > 0)
				{
					//add all the changes to the undo list
					_undoList.AddToList(_undoCache);

					//update the panel, so the undo button state can change
					_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
				}
			}

			//reset the undo cache
			_undoCache = null;
		}

		/// <summary>
		/// Restores old values with undo recording switched off and then clears the whole undo
		/// list, not just this transaction. The transaction cache itself is not reset here, and
		/// only property-change entries are rolled back; creations and removals are treated as
		/// property changes.
		/// </summary>
		public void RollbackUndoTransaction()
		{
			//check we have a valid cache object
			if (_undoCache != null)
			{
				//do not add any changes done to this update to the undo cache
				_undoList.AllowUpdates = false;

				//go through all changes made to defaults
				foreach (String key in _undoCache.Keys)
				{
					UndoEvent undoEvent = _undoCache[key] as UndoEvent;

					//set the property in the item to its old value
					undoEvent.Item.SetProperty(undoEvent.PropertyType, undoEvent.ValueOld);
				}

				//do not add any changes done to this update to the undo cache
				_undoList.AllowUpdates = true;

				//called the panel to refresh the menus, but check we actually did
				//some work (we don't want to notify if there is no work done, as this
				//this refresh causes an item.Evaluate to be called, which could
				//trigger refresh events again
				if (_undoCache.Keys.Count > 0)
				{
					_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));
				}

				//clear the undo list
				_undoList.Clear();
			}
		}

		private void HandleUndo()
		{
			//get the item from the undo list
			Hashtable changes = _undoList.Undo() as Hashtable;

			//check if this is a valid undo list
			if (changes != null)
			{
				//don't add any of the changes to the cache that we're about to make
				//otherwise we clear the redo buffer, which we don't want to do
				_undoList.AllowUpdates = false;

				//go through all changes made to defaults
				foreach (String key in changes.Keys)
				{
					UndoEvent undoEvent = changes[key] as UndoEvent;

					//switch based on undo event type
					switch (undoEvent.UndoEventType)
					{
						case UndoEvent.EventType.PropertyChange:
							//set the property in the item to its old value
							undoEvent.Item.SetUnitProperty(undoEvent.PropertyType, undoEvent.ValueOld);
							break;

						case UndoEvent.EventType.CreateDisplayItem:
							//remove the item, it didn't exist before the undo
							RemoveItemFromDocument(undoEvent.Item);
							
							//call the visual to redraw the card, no need for undo just yet
							_cardVisualEvent(undoEvent.Item, new CardEventArgs(CardEventType.InvalidateAll, undoEvent.Item.GetVisibleRect()));
							break;

						case UndoEvent.EventType.RemoveDisplayItem:
							//Add the item back in
							AddItemToDocument(undoEvent.Item);

							//ensure zoom level is reflected
							undoEvent.Item.SetZoomScale(_zoomScale);

							//call the visual to redraw the card, no need for undo just yet
							_cardVisualEvent(undoEvent.Item, new CardEventArgs(CardEventType.InvalidateAll, undoEvent.Item.GetVisibleRect()));							
							break;
					}
				}

				//from now on, we want to allow undo operations to be added to the cache
				_undoList.AllowUpdates = true;

				//update the control panel, since our change may affect the control panel
				_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));					
			}
		}

		private void HandleRedo()
		{
			//get the item from the undo list
			Hashtable changes = _undoList.Redo() as Hashtable;

			//check if this is a valid undo list
			if (changes != null)
			{
				//don't add any of the changes to the cache that we're about to make
				//otherwise we clear the redo buffer, which we don't want to do
				_undoList.AllowUpdates = false;

				//go through all changes made to defaults
				foreach (String key in changes.Keys)
				{
					UndoEvent undoEvent = changes[key] as UndoEvent;

					//switch based on undo event type
					switch (undoEvent.UndoEventType)
					{
						case UndoEvent.EventType.PropertyChange:
							//set the property in the item to its new value
							undoEvent.Item.SetUnitProperty(undoEvent.PropertyType, undoEvent.ValueNew);
							break;

						case UndoEvent.EventType.CreateDisplayItem:
							//Add the item back in
							AddItemToDocument(undoEvent.Item);

							//ensure zoom level is reflected
							undoEvent.Item.SetZoomScale(_zoomScale);

							//call the visual to redraw the card, no need for undo just yet
							_cardVisualEvent(undoEvent.Item, new CardEventArgs(CardEventType.InvalidateAll, undoEvent.Item.GetVisibleRect()));
							break;

						case UndoEvent.EventType.RemoveDisplayItem:
							//remove the item, it didn't exist before the undo
							RemoveItemFromDocument(undoEvent.Item);
						
							//call the visual to redraw the card, no need for undo just yet
							_cardVisualEvent(undoEvent.Item, new CardEventArgs(CardEventType.InvalidateAll, undoEvent.Item.GetVisibleRect()));
							break;
					}
				}//end foreach

				//from now on, we want to allow undo operations to be added to the cache
				_undoList.AllowUpdates = true;

				//update the control panel, since our change may affect the control panel
				_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));				
			}//end if
		}//end method

		/// <summary>
		/// Only the changed flag is reset; the undo history stays, so undoing after a save marks
		/// the document as changed again.
		/// </summary>
		public void SaveDocument()
		{
			//save the document to the DB
			GetDocument().SaveDocumentToDB();

			//no undo operations needed anymore, since change is already complete
			_hasChanges = false;
		}

		/// <summary>
		/// Loading replaces the items, so the handler must subscribe to each new item. Undo
		/// recording stays off until the origin thresholds are adjusted to the current zoom, so
		/// none of the loading counts as a change.
		/// </summary>
		public void LoadNewData(TemplateType newData)
		{
			//do not add this operation to the cache, otherwise undoing it
			//will fail, because it shares undos with internal load methods, where
			//this behaviour is acceptable
			_undoList.AllowUpdates = false;
			
			//load the data
			GetDocument().LoadNewData(newData);

			//go through all the items in the card
			foreach (BaseItem item in _cardDocument.GetDisplayItems())
			{
				//resubscribe events, because the new document creates items,
				//so we lose our subscription
				item.SubscribeToCard(new CardEventHandler(EventFromItem_Handler));
			}

			//no undo operations needed anymore, since change is already complete
			_hasChanges = false;

			//ensure origin flags are amended appropriately for the zoom level
			_cardDocument.CardRef.UpdateOriginThresholds(_zoomScale);

			//allow undo operations once again
			_undoList.AllowUpdates = true;
		}

		public void LoadDocumentFromDB()
		{
			//do not add this operation to the cache, otherwise undoing it
			//will fail, because it shares undos with internal load methods, where
			//this behaviour is acceptable
			_undoList.AllowUpdates = false;

			//load the data
			_cardDocument.LoadDocumentFromDB();

			//go through all the items in the card
			foreach (BaseItem item in _cardDocument.GetDisplayItems())
			{
				//resubscribe events, because the new document creates items,
				//so we lose our subscription
				item.SubscribeToCard(new CardEventHandler(EventFromItem_Handler));
			}

			//no undo operations needed anymore, since change is already complete
			_hasChanges = false;

			//ensure origin flags are amended appropriately for the zoom level
			_cardDocument.CardRef.UpdateOriginThresholds(_zoomScale);

			//allow undo operations once again
			_undoList.AllowUpdates = true;

			//notify the panel about the changes
			_mainEvent(this, new MainEventArgs(MainEventType.ReEvaluatePanel, GetPanelStatus()));	
		}

		/// <summary>
		/// Releases the items of the document
		/// </summary>
		public void Dispose()
		{
			//release any items created by the document
			foreach (BaseItem item in GetDocument().GetDisplayItems())
			{
				item.Dispose();
			}
		}

		/// <summary>
		/// Records changes made to the application, so that any changes can be undone.
		/// All changes for a single item are consolidated, if they're made within the
		/// current undo transaction
		/// </summary>
		private void AddChangeToUndoList(UndoEvent undoEvent)
		{
			//get the item out of the event
			BaseItem item = undoEvent.Item;

			//get a unique id for this item, and undo event type combination
			//means only events of the same type will be merged into a single event
			string key = item.ID + "&" + undoEvent.UndoEventType.ToString() + "&" + undoEvent.PropertyType;

			//check if we are allowed to update this timeline (prevents us from updating
			//for changes we make to the back end object due to an undo operation
			if (_undoList.AllowUpdates)
			{
				//notify parents of any changes
				_hasChanges = true;

				//check if there is a transaction cache active
				if (_undoCache != null)
				{
					//check if this change already exists
					if (_undoCache.Contains(key))
					{
						//just modified it if it already exists
						(_undoCache[key] as UndoEvent).ValueNew = undoEvent.ValueNew;
					}
					else
					{
						//add it if we haven't seen it before
						_undoCache.Add(key, undoEvent);
					}
				}
				else
				{
					//add the new item to the undo cache
					Hashtable value = new Hashtable();
					value.Add(key, undoEvent);
					_undoList.AddToList(value);
				}
			}
		}
	}//end class
}//end namespace
