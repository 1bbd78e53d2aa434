/*
 * Declares a dispatch-only COM interface over CameraDetail objects, with indexed get and set,
 * adding, enumeration, and two counts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;
namespace Zalleren.DVR
{
    [Guid("C1270117-078A-49fc-80FF-17A5A0254F31")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _CameraDetailCollection
    {
        Int32 CameraCount { get; }
        CameraDetail this[int index] { get; set; }
        bool Contains(CameraDetail value);
        void AddCamera(CameraDetail obj);
        Int32 Count { get; }
        System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// IndexOf takes an object, while Contains takes a CameraDetail.
        /// </summary>
        int IndexOf(object value);
    }
}
