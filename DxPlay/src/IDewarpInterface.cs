/*
 * Declares two IUnknown-based COM interfaces: IDewarpProp, which reads and sets a native dewarp
 * object's parameters, output size, scroll, scale, region and mount type, and the standard
 * IObjectSafety. Both are called by vtable slot in declaration order. IDewarpProp's methods are
 * void PreserveSig, so native HRESULTs are dropped, while IObjectSafety returns them as int for
 * the caller to check.
 */
using System;
using System.Runtime.InteropServices;

namespace DxPlay
{
    [ComImport,
    Guid("fdb821b6-c71e-11e4-a801-1c75088ac211"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDewarpProp
    {
        [PreserveSig]
        void GetParameters(
            out Int32 param);

        [PreserveSig]
        void SetParameters(
            [In] Int32 param);

        [PreserveSig]
        void SetOutputResolution(
            [In] Int32 width,
            [In] Int32 height);

        /// <summary>
        /// ref rather than out sends the caller's value in as well, so it must be initialised
        /// before the call.
        /// </summary>
        [PreserveSig]
        void GetDwrapInitStatus(
            ref Int32 param);

        [PreserveSig]
        void GetScrollValues(
            out float xScroll, 
            out float yScroll);

        [PreserveSig]
        void SetScrollValues(
            [In] float xScroll, 
            [In] float yScroll);
        
        [PreserveSig]
        void GetScaleValues(
            out Int32 uiScale);

        [PreserveSig]
        void SetScaleValues(
            [In] Int32 uiScale);

        [PreserveSig]
        void GetCurrentRegion(out Int32 xRegion);

        [PreserveSig]
        void SetCurrentRegion([In] Int32 xRegion);

        [PreserveSig]
        void GetMountType(out Int32 MountType);

        [PreserveSig]
        void SetMountType([In] Int32 MountType);

        [PreserveSig]
        void GoToHomeScreen();
    }


    //! @brief  Interface for Object Safety. Contains 2 Methods for manage safetyoptions.
    [ComImport,
        Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"),
        InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        /// <summary>
        /// U4 marshals the option masks as unsigned 32-bit DWORD flags, and the int result is the
        /// raw HRESULT.
        /// </summary>
        [PreserveSig]
        int GetInterfaceSafetyOptions(ref Guid riid, [MarshalAs(UnmanagedType.U4)]  ref int pdwSupportedOptions,
            [MarshalAs(UnmanagedType.U4)] ref int pdwEnabledOptions);

        [PreserveSig]
        int SetInterfaceSafetyOptions(ref Guid riid, [MarshalAs(UnmanagedType.U4)] int dwOptionSetMask,
              [MarshalAs(UnmanagedType.U4)] int dwEnabledOptions);
    };
}
