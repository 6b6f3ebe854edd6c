/*
 * Declares the COM callback interface that IDCDSPFilterInterface.set_CallBackPCM accepts; its
 * three methods sit in vtable slots in declaration order and drop their return codes.
 */
using System;
using System.Runtime.InteropServices;

namespace DxPlay
{
    [ComImport,
    Guid("3971C5D4-1FDA-45C1-9131-C817326A4348"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

    public interface IDCDSPFilterPCMCallBack
    {
        [PreserveSig]
        void PCMDataCB([In][Out]ref int Buffer, [In]Int32 Length, [In][Out]ref int NewSize, [In]PDSStream Stream);
        [PreserveSig]
        void MediaTypeChanged([In]PDSStream Stream);
        [PreserveSig]
        void Flush();
    };
}
