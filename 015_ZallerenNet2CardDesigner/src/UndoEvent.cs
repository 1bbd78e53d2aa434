/*
 * Records one undoable action, either a property change with its new and old text values or the
 * creation or removal of a display item, together with the affected BaseItem. Only ValueNew can
 * change after construction.
 */
using System;

namespace Zalleren.Net2.CardDesigner
{
    public class UndoEvent
    {
        public enum EventType { PropertyChange, CreateDisplayItem, RemoveDisplayItem };
        private EventType _undoEventType;

        private PropertyType _propertyType;

        private string _valueNew;
        private string _valueOld;

        private BaseItem _item;
        
        public override string ToString()
        {
            // Throws if the event was built with a null item, since GetType is called on it.
            return String.Format("type:{0}, pty:{1}, value new:{2}, value old:{3}, item:{4}", _undoEventType.ToString(), _propertyType.ToString(), _valueNew, _valueOld, _item.GetType().ToString());
        }

        /// <summary>
        /// Used for item create and remove events; values are left empty and the property type is
        /// set to Name, which has no meaning for these events.
        /// </summary>
        public UndoEvent(EventType type, BaseItem item)
        {
            _undoEventType = type;
            _valueNew = String.Empty;
            _valueOld = String.Empty;
            _propertyType = PropertyType.Name;
            _item = item;
        }

        /// <summary>
        /// Always produces a PropertyChange event, whatever kind of property is passed.
        /// </summary>
        public UndoEvent(PropertyType type, string valueNew, string valueOld, BaseItem item)
        {
            _undoEventType = EventType.PropertyChange;
            _valueNew = valueNew;
            _valueOld = valueOld;
            _propertyType = type;
            _item = item;
        }

        public BaseItem Item
        {
            get { return _item; }
        }

        public string ValueNew
        {
            get
            {
                return _valueNew;
            }
            // The only setter, so a recorded change can be updated while its old value stays
            // fixed.
            set
            {
                _valueNew = value;
            }
        }

        public string ValueOld
        {
            get { return _valueOld; }
        }

        public PropertyType PropertyType
        {
            get { return _propertyType; }
        }

        public EventType UndoEventType
        {
            get
            {
                return _undoEventType;
            }
        }
    }
}
