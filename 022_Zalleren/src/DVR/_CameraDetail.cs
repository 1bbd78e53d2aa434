/*
 * Declares a dispatch-only COM interface exposing a camera's Viewable, Number and Name as
 * read-only strings.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalleren.DVR
{
    [Guid("346BEBA0-C979-47e6-A05E-F6726358EB6D")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _CameraDetail
    {
        System.String Viewable { get; }
        System.String Number { get; }
        System.String Name { get; }
    }
}
