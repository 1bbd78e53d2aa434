/*
 * Carries a card event kind plus at most one payload (an undo event, a menu event or a visible
 * rectangle), chosen by which constructor is used, and exposes them through read-only getters.
 */
using System;
using System.Drawing;

namespace Zalleren.Net2.CardDesigner
{
    public class CardEventArgs : EventArgs
    {
        private Zalleren.Net2.CardDesigner.CardEventType _cardEventType;
        private Rectangle _visibleRect;
        private UndoEvent _undoEvent;
        private MenuEventType _menuEvent;

        /// <summary>
        /// Each constructor fills only the kind and its own payload; the other payload fields keep
        /// their default values, so VisibleRect is an empty rectangle unless the rectangle overload
        /// was used.
        /// </summary>
        public CardEventArgs(CardEventType type)
        {
            _cardEventType = type;
        }

        public CardEventArgs(CardEventType type, UndoEvent undoEvent)
        {
            _undoEvent = undoEvent;
            _cardEventType = type;
        }

        public CardEventArgs(CardEventType type, MenuEventType menuEvent)
        {
            _cardEventType = type;
            _menuEvent = menuEvent;
        }

        public CardEventArgs(CardEventType type, Rectangle rect)
        {
            _cardEventType = type;
            _visibleRect = rect;
        }

        public UndoEvent UndoEvent { get { return _undoEvent; } }

        public MenuEventType MenuEvent { get { return _menuEvent; } }

        public Rectangle VisibleRect {  get { return _visibleRect; } }

        public CardEventType CardEventType { get { return _cardEventType; } }

        /// <summary>
        /// The menu event is left out of this text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("CardEventType: {0} VisibleRect: {1} UndoEvent: {2}", _cardEventType.ToString(),
                _visibleRect.ToString(), _undoEvent);
        }
    }
}
