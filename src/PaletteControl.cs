/*
 * Declares two COM interfaces, matched by GUID and called by dispatch id. A palette manager
 * attaches and detaches subscribers passed as IUnknown and hands out a color table. An observer is
 * told of palette changes with the new table, and tables travel as SAFEARRAYs of 32-bit integers.
 */
using System;


using System.Runtime.InteropServices;
using System.Collections.Concurrent;

namespace Lornevia.CommonAndInterfaces.Interop.PaletteControl
{
    [Guid("00B1E66F-AC47-11D2-8F95-00105A3ED779")]
    [ComImport]
    [TypeIdentifier]
    public interface IPaletteManager
    {
        [DispId(1)]
        void Attach([MarshalAs(UnmanagedType.IUnknown), In] object punkSubscriber);
        [DispId(2)]
        void Detach([MarshalAs(UnmanagedType.IUnknown), In] object punkSubscriber);
        [DispId(3)]
        void GetColorTable([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4), In, Out] ref int[] psaColorTable);
    }

    [Guid("F12B6A80-AC52-11D2-8F95-00105A3ED779")]
    [TypeIdentifier]
    [ComImport]
    public interface IPaletteObserver
    {
        [DispId(1)]
        void NotifyPaletteChanged([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4), In] int[] saColorTable);
    }
}
