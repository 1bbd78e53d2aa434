using System;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.NetSvr
{
	/// <summary>
	/// The rest of the event provider: its events call the add_/remove_ methods, and Finalize (called
	/// by Dispose) unadvises every sink still connected and releases the connection point.
	/// </summary>
	internal sealed partial class __CMain_EventProvider
	{
		event __CMain_Net2NotificationEventEventHandler __CMain_Event.Net2NotificationEvent { add { add_Net2NotificationEvent(value); } remove { remove_Net2NotificationEvent(value); } }
		event __CMain_AirNotificationEventEventHandler __CMain_Event.AirNotificationEvent { add { add_AirNotificationEvent(value); } remove { remove_AirNotificationEvent(value); } }
		event __CMain_SendToAllEventEventHandler __CMain_Event.SendToAllEvent { add { add_SendToAllEvent(value); } remove { remove_SendToAllEvent(value); } }
		event __CMain_DetectProgressEventEventHandler __CMain_Event.DetectProgressEvent { add { add_DetectProgressEvent(value); } remove { remove_DetectProgressEvent(value); } }
		event __CMain_UpdateStatusEventHandler __CMain_Event.UpdateStatus { add { add_UpdateStatus(value); } remove { remove_UpdateStatus(value); } }

		public void Finalize()
		{
			lock (this)
			{
				try
				{
					if (m_ConnectionPoint == null)
					{
						return;
					}
					foreach (__CMain_SinkHelper helper in m_aEventSinkHelpers)
					{
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
					}
					Marshal.ReleaseComObject(m_ConnectionPoint);
				}
				catch (Exception)
				{
				}
			}
		}
	}

	internal sealed partial class __CXMLFunctions_EventProvider
	{
		event __CXMLFunctions_SendToAllEventEventHandler __CXMLFunctions_Event.SendToAllEvent { add { add_SendToAllEvent(value); } remove { remove_SendToAllEvent(value); } }
		event __CXMLFunctions_HandleRequestEventHandler __CXMLFunctions_Event.HandleRequest { add { add_HandleRequest(value); } remove { remove_HandleRequest(value); } }

		public void Finalize()
		{
			lock (this)
			{
				try
				{
					if (m_ConnectionPoint == null)
					{
						return;
					}
					foreach (__CXMLFunctions_SinkHelper helper in m_aEventSinkHelpers)
					{
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
					}
					Marshal.ReleaseComObject(m_ConnectionPoint);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
