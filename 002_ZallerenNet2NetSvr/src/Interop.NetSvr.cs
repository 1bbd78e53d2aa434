/*
 * Lets managed code call a COM server object and subscribe to events raised by two of its COM
 * event sources. For each source interface, a sink helper implements the interface that the COM
 * object calls into and forwards each call to a delegate stored on the helper. An event provider
 * owns the connection point for that interface and creates, advises, tracks and unadvises one sink
 * helper per added handler. The provider looks up the connection point on the first add, through a
 * weak reference to the COM object, and releases it when the last helper is removed, so a later
 * add connects again from scratch. CMainClass declares the imported COM class, whose methods the
 * runtime carries out on the COM object by dispatch ID.
 */
#pragma warning disable CS1591

namespace Zalleren.Net2.NetSvr
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;



    /// <summary>
    /// Sink object handed to the connection point by Advise. The COM source calls these methods
    /// when it fires an event. Each instance is created for exactly one handler, so only one of its
    /// delegate fields is ever set. Calls for the other events arrive at the same object and are
    /// dropped because their delegates are null.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class __CMain_SinkHelper : __CMain
    {
        /// <summary>
        /// Cookie that Advise returned for this helper. Unadvise needs it to detach this specific
        /// sink from the connection point.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// At most one of these delegate fields is non-null per helper. The matching add method on
        /// the provider sets it, and the matching remove method finds the helper by comparing
        /// against it.
        /// </summary>
        public __CMain_Net2NotificationEventEventHandler m_Net2NotificationEventDelegate;
        public __CMain_AirNotificationEventEventHandler m_AirNotificationEventDelegate;
        public __CMain_SendToAllEventEventHandler m_SendToAllEventDelegate;
        public __CMain_DetectProgressEventEventHandler m_DetectProgressEventDelegate;
        public __CMain_UpdateStatusEventHandler m_UpdateStatusDelegate;

        /// <summary>
        /// Forwards the event to the managed handler, passing the string by reference so the
        /// handler can change it. If no handler for this event is set on this helper, the call
        /// returns without doing anything.
        /// </summary>
        public void Net2NotificationEvent(ref string a)
        {
            if ((m_Net2NotificationEventDelegate != null))
            {
                m_Net2NotificationEventDelegate(ref a);
                return;
            }
        }

        public void AirNotificationEvent(ref string a)
        {
            if ((m_AirNotificationEventDelegate != null))
            {
                m_AirNotificationEventDelegate(ref a);
                return;
            }
        }

        public void SendToAllEvent(ref string a)
        {
            if ((m_SendToAllEventDelegate != null))
            {
                m_SendToAllEventDelegate(ref a);
                return;
            }
        }

        /// <summary>
        /// Same forwarding as the string events, but this one carries a short value by reference.
        /// </summary>
        public void DetectProgressEvent(ref short a)
        {
            if ((m_DetectProgressEventDelegate != null))
            {
                m_DetectProgressEventDelegate(ref a);
                return;
            }
        }

        public void UpdateStatus(ref string a)
        {
            if ((m_UpdateStatusDelegate != null))
            {
                m_UpdateStatusDelegate(ref a);
                return;
            }
        }

        /// <summary>
        /// Internal so that only the providers in this assembly create helpers. The cookie starts
        /// at zero until Advise supplies the real value.
        /// </summary>
        internal __CMain_SinkHelper()
        {
            m_dwCookie = 0;
            m_Net2NotificationEventDelegate = null;
            m_AirNotificationEventDelegate = null;
            m_SendToAllEventDelegate = null;
            m_DetectProgressEventDelegate = null;
            m_UpdateStatusDelegate = null;
        }
    }

    internal sealed partial class __CMain_EventProvider : global::Zalleren.Net2.NetSvr.__CMain_Event, System.IDisposable
    {
        /// <summary>
        /// Weak reference to the COM object that raised the events. It does not keep the COM object
        /// alive on its own; if that object is collected, Target becomes null.
        /// </summary>
        private System.WeakReference m_wkConnectionPointContainer;
        /// <summary>
        /// One sink helper per added handler, in the order they were added. It is null before the
        /// first add and again after the last helper has been removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Connection point for the __CMain source interface. Null means not connected yet, and the
        /// add methods use that as their signal to call Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Resolves the connection point for the source interface from the container and creates an
        /// empty helper list. If the container has been collected, Target is null and the
        /// FindConnectionPoint call throws, leaving both fields unchanged.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp = null;
            // Interface ID passed to FindConnectionPoint to choose which of the container's
            // outgoing interfaces to connect to.
            System.Guid tmp2 = new System.Guid(new byte[]{(byte)0x0F,(byte)0x5E,(byte)0xAA,(byte)0x41,(byte)0x9F,(byte)0x07,(byte)0x2C,(byte)0x4D,(byte)0x97,(byte)0x90,(byte)0xB6,(byte)0xBF,(byte)0x1E,(byte)0x8A,(byte)0x3A,(byte)0x45});
            var tmp3 = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)this.m_wkConnectionPointContainer.Target;
            tmp3.FindConnectionPoint(ref tmp2, out tmp);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(tmp));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        /// Each add creates its own helper and its own Advise registration, even for a handler that
        /// was already added. Adding the same delegate twice gives two helpers, two cookies and two
        /// calls per event. All the work runs under a lock on this object, so adds and removes on
        /// different threads cannot interleave with Init or with the list.
        /// </summary>
        public void add_Net2NotificationEvent(global::Zalleren.Net2.NetSvr.__CMain_Net2NotificationEventEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                global::Zalleren.Net2.NetSvr.__CMain_SinkHelper tmp = new global::Zalleren.Net2.NetSvr.__CMain_SinkHelper();
                int tmp2 = 0;
                // Advise gives the sink to the COM source and returns the cookie. If Advise
                // throws, the helper is never added to the list.
                m_ConnectionPoint.Advise(((object)(tmp)), out tmp2);
                tmp.m_dwCookie = tmp2;
                tmp.m_Net2NotificationEventDelegate += eventHandler;
                // The helper is stored so that the matching remove can find it and get back its
                // cookie.
                m_aEventSinkHelpers.Add(tmp);
                return;
            }
        }
        /// <summary>
        /// Removes at most one registration for the handler: the first helper whose delegate equals
        /// it, comparing target and method. If no helper matches, nothing changes. If the list is
        /// null, meaning nothing is connected, the call does nothing.
        /// </summary>
        public void remove_Net2NotificationEvent(global::Zalleren.Net2.NetSvr.__CMain_Net2NotificationEventEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_aEventSinkHelpers != null))
                {
                    // The count is read before any removal. After RemoveAt the loop always breaks,
                    // so the index never runs past the shortened list.
                    int tmp = m_aEventSinkHelpers.Count;
                    int tmp2 = 0;
                    if ((tmp2 < tmp))
                    {
                        do
                        {
                            global::Zalleren.Net2.NetSvr.__CMain_SinkHelper tmp3 = ((global::Zalleren.Net2.NetSvr.__CMain_SinkHelper)(m_aEventSinkHelpers[tmp2]));
                            if ((((tmp3.m_Net2NotificationEventDelegate != null) && tmp3.m_Net2NotificationEventDelegate.Equals(eventHandler)) != false))
                            {
                                m_aEventSinkHelpers.RemoveAt(tmp2);
                                m_ConnectionPoint.Unadvise(tmp3.m_dwCookie);
                                // tmp is the count before this removal. For example, with 2
                                // helpers, removing one leaves tmp at 2, so the loop breaks and
                                // the connection point stays open for the remaining helper. When
                                // tmp was 1, the helper just removed was the last one.
                                if ((tmp > 1))
                                {
                                    break;
                                }
                                // The last sink is gone, so the connection point's COM reference
                                // is released and both fields are reset. The next add then calls
                                // Init again and gets a fresh connection point.
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            tmp2 = (tmp2 + 1);
                        }
                        while ((tmp2 < tmp));
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same pattern as the Net2NotificationEvent pair: a new helper and Advise per add, with
        /// only the AirNotificationEvent delegate set on it.
        /// </summary>
        public void add_AirNotificationEvent(global::Zalleren.Net2.NetSvr.__CMain_AirNotificationEventEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                global::Zalleren.Net2.NetSvr.__CMain_SinkHelper tmp = new global::Zalleren.Net2.NetSvr.__CMain_SinkHelper();
                int tmp2 = 0;
                m_ConnectionPoint.Advise(((object)(tmp)), out tmp2);
                tmp.m_dwCookie = tmp2;
                tmp.m_AirNotificationEventDelegate += eventHandler;
                m_aEventSinkHelpers.Add(tmp);
                return;
            }
        }
        /// <summary>
        /// Matches on the AirNotificationEvent delegate only. Helpers created for other events have
        /// this field null and are skipped.
        /// </summary>
        public void remove_AirNotificationEvent(global::Zalleren.Net2.NetSvr.__CMain_AirNotificationEventEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int tmp = m_aEventSinkHelpers.Count;
                    int tmp2 = 0;
                    if ((tmp2 < tmp))
                    {
                        do
                        {
                            global::Zalleren.Net2.NetSvr.__CMain_SinkHelper tmp3 = ((global::Zalleren.Net2.NetSvr.__CMain_SinkHelper)(m_aEventSinkHelpers[tmp2]));
                            if ((((tmp3.m_AirNotificationEventDelegate != null) && tmp3.m_AirNotificationEventDelegate.Equals(eventHandler)) != false))
                            {
                                m_aEventSinkHelpers.RemoveAt(tmp2);
                                m_ConnectionPoint.Unadvise(tmp3.m_dwCookie);
                                if ((tmp > 1))
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            tmp2 = (tmp2 + 1);
                        }
                        while ((tmp2 < tmp));
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same add pattern; the helper carries only the SendToAllEvent delegate.
        /// </summary>
        public void add_SendToAllEvent(global::Zalleren.Net2.NetSvr.__CMain_SendToAllEventEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                global::Zalleren.Net2.NetSvr.__CMain_SinkHelper tmp = new global::Zalleren.Net2.NetSvr.__CMain_SinkHelper();
                int tmp2 = 0;
                m_ConnectionPoint.Advise(((object)(tmp)), out tmp2);
                tmp.m_dwCookie = tmp2;
                tmp.m_SendToAllEventDelegate += eventHandler;
                m_aEventSinkHelpers.Add(tmp);
                return;
            }
        }
        /// <summary>
        /// Same remove rules: only the first matching helper is unadvised, and the connection point
        /// is released when it was the last helper of any event kind.
        /// </summary>
        public void remove_SendToAllEvent(global::Zalleren.Net2.NetSvr.__CMain_SendToAllEventEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int tmp = m_aEventSinkHelpers.Count;
                    int tmp2 = 0;
                    if ((tmp2 < tmp))
                    {
                        do
                        {
                            global::Zalleren.Net2.NetSvr.__CMain_SinkHelper tmp3 = ((global::Zalleren.Net2.NetSvr.__CMain_SinkHelper)(m_aEventSinkHelpers[tmp2]));
                            if ((((tmp3.m_SendToAllEventDelegate != null) && tmp3.m_SendToAllEventDelegate.Equals(eventHandler)) != false))
                            {
                                m_aEventSinkHelpers.RemoveAt(tmp2);
                                m_ConnectionPoint.Unadvise(tmp3.m_dwCookie);
                                if ((tmp > 1))
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            tmp2 = (tmp2 + 1);
                        }
                        while ((tmp2 < tmp));
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same add pattern for the progress event, whose handler receives a short by reference.
        /// </summary>
        public void add_DetectProgressEvent(global::Zalleren.Net2.NetSvr.__CMain_DetectProgressEventEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                global::Zalleren.Net2.NetSvr.__CMain_SinkHelper tmp = new global::Zalleren.Net2.NetSvr.__CMain_SinkHelper();
                int tmp2 = 0;
                m_ConnectionPoint.Advise(((object)(tmp)), out tmp2);
                tmp.m_dwCookie = tmp2;
                tmp.m_DetectProgressEventDelegate += eventHandler;
                m_aEventSinkHelpers.Add(tmp);
                return;
            }
        }
        /// <summary>
        /// Same first-match removal. The count check covers helpers for all five events together,
        /// not only progress handlers.
        /// </summary>
        public void remove_DetectProgressEvent(global::Zalleren.Net2.NetSvr.__CMain_DetectProgressEventEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int tmp = m_aEventSinkHelpers.Count;
                    int tmp2 = 0;
                    if ((tmp2 < tmp))
                    {
                        do
                        {
                            global::Zalleren.Net2.NetSvr.__CMain_SinkHelper tmp3 = ((global::Zalleren.Net2.NetSvr.__CMain_SinkHelper)(m_aEventSinkHelpers[tmp2]));
                            if ((((tmp3.m_DetectProgressEventDelegate != null) && tmp3.m_DetectProgressEventDelegate.Equals(eventHandler)) != false))
                            {
                                m_aEventSinkHelpers.RemoveAt(tmp2);
                                m_ConnectionPoint.Unadvise(tmp3.m_dwCookie);
                                if ((tmp > 1))
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            tmp2 = (tmp2 + 1);
                        }
                        while ((tmp2 < tmp));
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same add pattern; the helper carries only the UpdateStatus delegate.
        /// </summary>
        public void add_UpdateStatus(global::Zalleren.Net2.NetSvr.__CMain_UpdateStatusEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                global::Zalleren.Net2.NetSvr.__CMain_SinkHelper tmp = new global::Zalleren.Net2.NetSvr.__CMain_SinkHelper();
                int tmp2 = 0;
                m_ConnectionPoint.Advise(((object)(tmp)), out tmp2);
                tmp.m_dwCookie = tmp2;
                tmp.m_UpdateStatusDelegate += eventHandler;
                m_aEventSinkHelpers.Add(tmp);
                return;
            }
        }
        /// <summary>
        /// Same removal and last-helper release as the other remove methods.
        /// </summary>
        public void remove_UpdateStatus(global::Zalleren.Net2.NetSvr.__CMain_UpdateStatusEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int tmp = m_aEventSinkHelpers.Count;
                    int tmp2 = 0;
                    if ((tmp2 < tmp))
                    {
                        do
                        {
                            global::Zalleren.Net2.NetSvr.__CMain_SinkHelper tmp3 = ((global::Zalleren.Net2.NetSvr.__CMain_SinkHelper)(m_aEventSinkHelpers[tmp2]));
                            if ((((tmp3.m_UpdateStatusDelegate != null) && tmp3.m_UpdateStatusDelegate.Equals(eventHandler)) != false))
                            {
                                m_aEventSinkHelpers.RemoveAt(tmp2);
                                m_ConnectionPoint.Unadvise(tmp3.m_dwCookie);
                                if ((tmp > 1))
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            tmp2 = (tmp2 + 1);
                        }
                        while ((tmp2 < tmp));
                    }
                }
                return;
            }
        }
        /// <summary>
        /// The cast throws InvalidCastException if the container does not implement
        /// IConnectionPointContainer. Passing false means the weak reference stops tracking the
        /// object once it is finalized. The connection point is not looked up here; the first add
        /// does that.
        /// </summary>
        public __CMain_EventProvider(object container)
        {
            m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container), false);
        }

        /// <summary>
        /// Calls Finalize and then suppresses the finalizer, so the runtime does not run it a
        /// second time after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for the __CXMLFunctions source. It works like the __CMain sink but has only two events,
    /// and each instance again holds one handler.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class __CXMLFunctions_SinkHelper : __CXMLFunctions
    {
        /// <summary>
        /// Advise cookie, used by the matching remove to unadvise this sink.
        /// </summary>
        public int m_dwCookie;
        public __CXMLFunctions_SendToAllEventEventHandler m_SendToAllEventDelegate;
        public __CXMLFunctions_HandleRequestEventHandler m_HandleRequestDelegate;

        /// <summary>
        /// Forwards to the managed handler by reference if one is set on this helper; otherwise the
        /// call is ignored.
        /// </summary>
        public void SendToAllEvent(ref string a)
        {
            if ((m_SendToAllEventDelegate != null))
            {
                m_SendToAllEventDelegate(ref a);
                return;
            }
        }

        /// <summary>
        /// Same forwarding for HandleRequest. The string is passed by reference, so the handler can
        /// rewrite it in place.
        /// </summary>
        public void HandleRequest(ref string a)
        {
            if ((m_HandleRequestDelegate != null))
            {
                m_HandleRequestDelegate(ref a);
                return;
            }
        }

        internal __CXMLFunctions_SinkHelper()
        {
            m_dwCookie = 0;
            m_SendToAllEventDelegate = null;
            m_HandleRequestDelegate = null;
        }
    }

    internal sealed partial class __CXMLFunctions_EventProvider : global::Zalleren.Net2.NetSvr.__CXMLFunctions_Event, System.IDisposable
    {
        /// <summary>
        /// Same roles as the fields of __CMain_EventProvider, but for the __CXMLFunctions source
        /// interface.
        /// </summary>
        private System.WeakReference m_wkConnectionPointContainer;
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Same lookup as __CMain_EventProvider.Init, using a different interface ID, so this
        /// provider connects to a separate outgoing interface of the container.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp = null;
            System.Guid tmp2 = new System.Guid(new byte[]{(byte)0x0F,(byte)0x22,(byte)0x3F,(byte)0xC2,(byte)0x1B,(byte)0xAC,(byte)0x35,(byte)0x45,(byte)0x80,(byte)0xEF,(byte)0xE4,(byte)0x1D,(byte)0x91,(byte)0x4F,(byte)0x56,(byte)0x20});
            var tmp3 = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)this.m_wkConnectionPointContainer.Target;
            tmp3.FindConnectionPoint(ref tmp2, out tmp);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(tmp));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        /// One new helper and Advise registration per call, under the same lock as every other add
        /// and remove here.
        /// </summary>
        public void add_SendToAllEvent(global::Zalleren.Net2.NetSvr.__CXMLFunctions_SendToAllEventEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                global::Zalleren.Net2.NetSvr.__CXMLFunctions_SinkHelper tmp = new global::Zalleren.Net2.NetSvr.__CXMLFunctions_SinkHelper();
                int tmp2 = 0;
                m_ConnectionPoint.Advise(((object)(tmp)), out tmp2);
                tmp.m_dwCookie = tmp2;
                tmp.m_SendToAllEventDelegate += eventHandler;
                m_aEventSinkHelpers.Add(tmp);
                return;
            }
        }
        /// <summary>
        /// Removes the first helper whose SendToAllEvent delegate equals the handler. If that was
        /// the only helper, it releases the connection point and resets the state.
        /// </summary>
        public void remove_SendToAllEvent(global::Zalleren.Net2.NetSvr.__CXMLFunctions_SendToAllEventEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int tmp = m_aEventSinkHelpers.Count;
                    int tmp2 = 0;
                    if ((tmp2 < tmp))
                    {
                        do
                        {
                            global::Zalleren.Net2.NetSvr.__CXMLFunctions_SinkHelper tmp3 = ((global::Zalleren.Net2.NetSvr.__CXMLFunctions_SinkHelper)(m_aEventSinkHelpers[tmp2]));
                            if ((((tmp3.m_SendToAllEventDelegate != null) && tmp3.m_SendToAllEventDelegate.Equals(eventHandler)) != false))
                            {
                                m_aEventSinkHelpers.RemoveAt(tmp2);
                                m_ConnectionPoint.Unadvise(tmp3.m_dwCookie);
                                if ((tmp > 1))
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            tmp2 = (tmp2 + 1);
                        }
                        while ((tmp2 < tmp));
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same add pattern; the helper carries only the HandleRequest delegate.
        /// </summary>
        public void add_HandleRequest(global::Zalleren.Net2.NetSvr.__CXMLFunctions_HandleRequestEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                global::Zalleren.Net2.NetSvr.__CXMLFunctions_SinkHelper tmp = new global::Zalleren.Net2.NetSvr.__CXMLFunctions_SinkHelper();
                int tmp2 = 0;
                m_ConnectionPoint.Advise(((object)(tmp)), out tmp2);
                tmp.m_dwCookie = tmp2;
                tmp.m_HandleRequestDelegate += eventHandler;
                m_aEventSinkHelpers.Add(tmp);
                return;
            }
        }
        /// <summary>
        /// Same first-match removal and last-helper release as remove_SendToAllEvent in this class.
        /// </summary>
        public void remove_HandleRequest(global::Zalleren.Net2.NetSvr.__CXMLFunctions_HandleRequestEventHandler eventHandler)
        {
            lock (this)
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int tmp = m_aEventSinkHelpers.Count;
                    int tmp2 = 0;
                    if ((tmp2 < tmp))
                    {
                        do
                        {
                            global::Zalleren.Net2.NetSvr.__CXMLFunctions_SinkHelper tmp3 = ((global::Zalleren.Net2.NetSvr.__CXMLFunctions_SinkHelper)(m_aEventSinkHelpers[tmp2]));
                            if ((((tmp3.m_HandleRequestDelegate != null) && tmp3.m_HandleRequestDelegate.Equals(eventHandler)) != false))
                            {
                                m_aEventSinkHelpers.RemoveAt(tmp2);
                                m_ConnectionPoint.Unadvise(tmp3.m_dwCookie);
                                if ((tmp > 1))
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                                break;
                            }
                            tmp2 = (tmp2 + 1);
                        }
                        while ((tmp2 < tmp));
                    }
                }
                return;
            }
        }
        /// <summary>
        /// The container must implement IConnectionPointContainer or the cast throws. Connecting is
        /// deferred to the first add.
        /// </summary>
        public __CXMLFunctions_EventProvider(object container)
        {
            m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container), false);
        }

        /// <summary>
        /// Same Dispose pattern as in __CMain_EventProvider.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Names __CMain as the class's event source interface; the list of names ends with a double
    /// null character. ComImport with the Guid means new CMainClass() creates the registered COM
    /// class instead of a managed object.
    /// </summary>
    [ComSourceInterfaces("Zalleren.Net2.NetSvr.__CMain\0\0")]
    [Guid("CE8D372C-2368-490F-AEE4-2E63126D678E")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport]
    public class CMainClass : CMain, _CMain, __CMain_Event
    {
        // The events of __CMain_Event, bound by the runtime to __CMain_EventProvider.
        public virtual extern event __CMain_Net2NotificationEventEventHandler Net2NotificationEvent;
        public virtual extern event __CMain_AirNotificationEventEventHandler AirNotificationEvent;
        public virtual extern event __CMain_SendToAllEventEventHandler SendToAllEvent;
        public virtual extern event __CMain_DetectProgressEventEventHandler DetectProgressEvent;
        public virtual extern event __CMain_UpdateStatusEventHandler UpdateStatus;

        /// <summary>
        /// Every extern method here has no managed body. The runtime carries out the call on the
        /// COM object through the given DispId and marshals strings as BSTRs. This one sends a
        /// command string and returns the reply string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809344)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string DoCommand([MarshalAs(UnmanagedType.BStr)] [In] string sCommand);

        /// <summary>
        /// Passes a code string to the COM object as an input-only BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809350)]
        public virtual extern void RaiseNotification([MarshalAs(UnmanagedType.BStr)][In] string fnCode);

        /// <summary>
        /// The short result comes straight from the COM object; how its values are read is not set
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809354)]
        public virtual extern short StartServer();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809355)]
        public virtual extern void StopServer();

        /// <summary>
        /// Returns the COM object's status as a SERVER_STATUS value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809356)]
        public virtual extern global::Zalleren.Net2.NetSvr.SERVER_STATUS ServerStatus();

        /// <summary>
        /// In and Out on a ref BSTR mean the COM object may replace the string, and the new value
        /// is copied back to the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809365)]
        public virtual extern void HandleRequest([MarshalAs(UnmanagedType.BStr)] [In] [Out] ref string sXML);

        /// <summary>
        /// All four arguments are in/out by reference, so the caller's address, sub-address,
        /// function code and data variables may be changed by the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809366)]
        public virtual extern void SendMessage([In] [Out] ref int Address, [In] [Out] ref short SubAddr, [In] [Out] ref short FunctionCode, [MarshalAs(UnmanagedType.BStr)] [In] [Out] ref string Data);

        /// <summary>
        /// The parameters argument is optional and defaults to an empty string for callers that can
        /// omit it. Both strings may be rewritten by the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809368)]
        public virtual extern void RaiseNet2NotificationEvent([MarshalAs(UnmanagedType.BStr)] [In] [Out] ref string command, [Optional] [MarshalAs(UnmanagedType.BStr)] [In] [Out] [DefaultParameterValue("")] ref string parameters);

        /// <summary>
        /// Same signature and marshaling as RaiseNet2NotificationEvent.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809369)]
        public virtual extern void RaiseAirNotificationEvent([MarshalAs(UnmanagedType.BStr)] [In] [Out] ref string command, [Optional] [MarshalAs(UnmanagedType.BStr)] [In] [Out] [DefaultParameterValue("")] ref string parameters);

        /// <summary>
        /// Takes the message by reference, so it can be changed, and also returns a separate string
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809373)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string MessageReceived([MarshalAs(UnmanagedType.BStr)] [In] [Out] ref string message);

        /// <summary>
        /// Sends an input-only XML string; no value comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809374)]
        public virtual extern void SendToAll([MarshalAs(UnmanagedType.BStr)] [In] string sXML);

        /// <summary>
        /// Takes no arguments and returns nothing, so any effect happens entirely inside the COM
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809375)]
        public virtual extern void SendNewEvent();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809376)]
        public virtual extern void SendNewTAEvent();

        /// <summary>
        /// Address, active flag and status text are all in/out by reference, so the caller's values
        /// may come back changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809377)]
        public virtual extern void SendACUStatus([In] [Out] ref int lAddress, [In] [Out] ref bool bActive, [MarshalAs(UnmanagedType.BStr)] [In] [Out] ref string sStatus);
    }
}
