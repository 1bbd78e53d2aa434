/*
 * Event arguments that carry a main event kind, an optional panel item kind and an optional data
 * object. Each of the four constructors sets the parts it is given and defaults the rest to
 * PanelItemType.None and null. All three parts remain settable after construction.
 */
using System;

namespace Zalleren.Net2.CardDesigner
{
    public class MainEventArgs : EventArgs
    {
        public MainEventArgs(MainEventType MainEvent)
        {
            _mainEventType = MainEvent;
            _data = null;
            // Constructors that take no panel kind store PanelItemType.None, not an unset value.
            _panelItemType = PanelItemType.None;
        }

        public MainEventArgs(MainEventType MainEvent, object data)
        {
            _mainEventType = MainEvent;
            _panelItemType = PanelItemType.None;
            _data = data;
        }

        public MainEventArgs(MainEventType MainEvent, PanelItemType eventType)
        {
            _mainEventType = MainEvent;
            _panelItemType = eventType;
            _data = null;
        }

        public MainEventArgs(MainEventType MainEvent, PanelItemType eventType, object data)
        {
            _mainEventType = MainEvent;
            _panelItemType = eventType;
            _data = data;
        }

        public MainEventType MainEvent
        {
            get { return _mainEventType; }
            set { _mainEventType = value; }
        }

        public PanelItemType PanelEvent
        {
            get { return _panelItemType; }
            set { _panelItemType = value; }
        }

        public object Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public override string ToString()
        {
            // When data is null, both the type and value columns print [null], so GetType and
            // ToString are never called on null. Otherwise the runtime type name of data and its
            // own ToString text appear.
            return string.Format("MainEventArgs: MainEvent={0}, PanelEvent={1}, Data={2}, DataValue={3}", _mainEventType.ToString(), _panelItemType.ToString(), (_data == null) ? "[null]" : _data.GetType().ToString(), (_data == null) ? "[null]": _data.ToString());
        }

        private MainEventType _mainEventType;
        private PanelItemType _panelItemType;
        private object _data;
    }
}
