/*
 * Declares the managed view of a native filter's COM control interface. It covers PCM callbacks,
 * DSP and visualisation plugins, an output delay, an internal filter list, presets, stream
 * switching, bitrate conversion and status queries. Because it is an IUnknown-based ComImport
 * interface, the runtime calls each method by its vtable slot in declaration order, so inserting,
 * removing or reordering members shifts every later slot and calls the wrong native method. Every
 * method is PreserveSig with a void return, so any native HRESULT is discarded and no exception is
 * raised on failure. A callback object for PCM data is handed in through set_CallBackPCM.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DxPlay
{
    /// <summary>
    /// The GUID is the interface ID used by QueryInterface when a COM object is cast to this type;
    /// it must match the native declaration exactly or the cast throws InvalidCastException.
    /// </summary>
    [ComImport,
    Guid("BD78EF46-1809-11D6-A458-EDAE78F1DF12"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDCDSPFilterInterface
    {
        // --- PCM-Data from Decoder CB ---
        [PreserveSig]
        void set_CallBackPCM([In] ref IDCDSPFilterPCMCallBack Callback);

        /// <summary>
        /// UnmanagedType.Bool passes a four-byte Win32 BOOL, the form used by most of the flags in
        /// this interface.
        /// </summary>
        [PreserveSig]
        void set_PCMDataBeforeMainDSP([In] [MarshalAs(UnmanagedType.Bool)] Boolean Before);

        // --- DSP Plugin-Handling --- ///

        [PreserveSig]
        void set_DSPPlugin([In] long WindowHandle, // -->WindowHandle(TForm1.Handle)
			                    [In, MarshalAs(UnmanagedType.LPStr)] ref String Path);

        /// <summary>
        /// LPStr strings are ANSI; for an out string the marshaller copies the native buffer into a
        /// managed string and frees it with CoTaskMemFree, so the native side has to allocate it
        /// with CoTaskMemAlloc.
        /// </summary>
        [PreserveSig]
        void get_DSPPlugin([MarshalAs(UnmanagedType.LPStr)] out String Path);

        [PreserveSig]
        void get_DSPCount(out int Count);

        [PreserveSig]
        void get_DSPDescription([MarshalAs(UnmanagedType.LPStr)] out String Description);

        [PreserveSig]
        void get_DSPSubDescription([In] int index, [MarshalAs(UnmanagedType.LPStr)] out String Description);

        [PreserveSig]
        void set_DSPSubPlugin([In] int index);

        [PreserveSig]
        void get_DSPSubPlugin(out int index);

        [PreserveSig]
        void set_ShowConfig();

        [PreserveSig]
        void set_UnloadDSPPlugin();

        [PreserveSig]
        void get_EnableDSPPlug([MarshalAs(UnmanagedType.Bool)] out Boolean Enable);

        [PreserveSig]
        void set_EnableDSPPlug([In] [MarshalAs(UnmanagedType.Bool)] Boolean Enable);

        [PreserveSig]
        void set_PluginOwnerWindow([In] long Window);

        // --- Winamp MediaLibrary-VisPlugin-Handling ---
        [PreserveSig]
        void get_WinampVisInterval(out int Interval);
        /// <summary>
        /// Both overloads named set_WinampVisInterval and both named get_WinampVisInterval are
        /// separate vtable slots; the argument type, int here and Boolean below, decides which slot
        /// is called.
        /// </summary>
        [PreserveSig]
        void set_WinampVisInterval([In] int Interval);
        /// <summary>
        /// Returns the plugin name and its index together in one call.
        /// </summary>
        [PreserveSig]
        void get_WinampVisPlugin([MarshalAs(UnmanagedType.LPStr)] out String Plugin, out int Index);
        [PreserveSig]
        void set_WinampVisPlugin([Out, MarshalAs(UnmanagedType.LPStr)] String Plugin, [In] int Index);
        /// <summary>
        /// This Boolean overload binds to a later vtable slot than the int overload above, so the
        /// two cannot be swapped without changing which native method runs.
        /// </summary>
        [PreserveSig]
        void get_WinampVisInterval([MarshalAs(UnmanagedType.Bool)] out Boolean Autostart);
        [PreserveSig]
        void set_WinampVisInterval([In, MarshalAs(UnmanagedType.Bool)] Boolean Autostart);
        [PreserveSig]
        void set_StopWinampVisPlugin();

        // ----------------------
        // -- Delay-Dampfer ----- Kontrolliert die Wartezeit vor Ausgabe
        // z.B. zum synchronisieren asynchroner Videobilder oder verzögertes
        // umschalten von Eingabequellen, ohne dass die A/V Wiedergabe   ruckelt

        // --aktivieren/deaktivieren der Funktion
        [PreserveSig]
        void get_EnableDelay(
            [MarshalAs(UnmanagedType.Bool)] out Boolean Enabled);
        /// <summary>
        /// Unlike the other setters, the flag goes by ref, so the native method receives a pointer
        /// to a four-byte BOOL rather than the value itself.
        /// </summary>
        [PreserveSig]
        void set_EnableDelay([MarshalAs(UnmanagedType.Bool)]
	        [In] ref Boolean Enabled);

        // --Verzögerungszeit --
        [PreserveSig]
        void get_Delay(out Int32 Delay);
        /// <summary>
        /// Delay time in whatever unit the native filter uses; get_Delay above returns it.
        /// </summary>
        [PreserveSig]
        void set_Delay([In] Int32 Delay);
        //------------------------------------------------------------------

        // -- Filter-Interface -- Kontrolliert die internen Filter

        [PreserveSig]
        void get_FilterCount(out int Count);
        /// <summary>
        /// TDCFilterType crosses as its underlying integer, both here and in set_AddFilter.
        /// </summary>
        [PreserveSig]
        void get_FilterType([In] int Index, out TDCFilterType FilterType);
        [PreserveSig]
        void set_AddFilter([In] int Index, [In] TDCFilterType FilterType);
        /// <summary>
        /// LPTStr, unlike the LPStr used elsewhere, follows the platform's default character set,
        /// which is UTF-16 on Windows, so this name is read as a wide string.
        /// </summary>
        [PreserveSig]
        void get_FilterName([In] int Index, [MarshalAs(UnmanagedType.LPTStr)] out String Name);
        [PreserveSig]
        void get_WindowShown([In] int Index, [MarshalAs(UnmanagedType.Bool)] out Boolean Shown);
        [PreserveSig]
        void set_WindowShown([In] int Index, [MarshalAs(UnmanagedType.Bool)] Boolean Shown);
        [PreserveSig]
        void set_DeleteFilter([In] int Index);
        [PreserveSig]
        void get_EnableFilter([In] int Index, [MarshalAs(UnmanagedType.Bool)] out Boolean Enabled);
        [PreserveSig]
        void set_EnableFilter([In] int Index, [MarshalAs(UnmanagedType.Bool)] Boolean Enabled);
        [PreserveSig]
        void set_RemoveAllFilters();
        [PreserveSig]
        void set_MoveFilter([In] int FromIndex, [In] int ToIndex);
        [PreserveSig]
        void set_ResetShownWindows();
        /// <summary>
        /// These three getters hand back an interface pointer wrapped in a runtime callable
        /// wrapper; casting it to a concrete interface runs QueryInterface on the native object.
        /// </summary>
        [PreserveSig]
        void get_FilterClass([In] int Index, [MarshalAs(UnmanagedType.Interface)] out object Filter);
        [PreserveSig]
        void get_FilterInterface([In] int Index, [MarshalAs(UnmanagedType.Interface)] out object Intf);
        [PreserveSig]
        void get_FilterItem([In] int Index, [MarshalAs(UnmanagedType.Interface)] out object Item);

        // --- Voreinstellungen --- ///

        [PreserveSig]
        void get_PresetCount(out int Count);

        /// <summary>
        /// Exist has no MarshalAs, so it gets the default COM-interface marshalling for Boolean, a
        /// two-byte VARIANT_BOOL, unlike the four-byte BOOL of the flags marked explicitly.
        /// </summary>
        [PreserveSig]
        void get_PresetExist([In] [MarshalAs(UnmanagedType.LPStr)] ref String Name, out Boolean Exist);
        [PreserveSig]
        void get_PresetName([In] int Index, [MarshalAs(UnmanagedType.LPStr)] out String Name);
        /// <summary>
        /// The preset name goes by ref as an ANSI string, so the native side receives a pointer to
        /// the string pointer; load, save and delete all address a preset by this name.
        /// </summary>
        [PreserveSig]
        void set_LoadPreset([In] [MarshalAs(UnmanagedType.LPStr)] ref String Name);
        [PreserveSig]
        void set_SavePreset([In] [MarshalAs(UnmanagedType.LPStr)] ref String Name);
        [PreserveSig]
        void set_DeletePreset([In] [MarshalAs(UnmanagedType.LPStr)] ref String Name);

        // --- Stream-Switching --- ///
        [PreserveSig]
        void get_EnableStreamSwitching([MarshalAs(UnmanagedType.Bool)] out Boolean Enable);
        [PreserveSig]
        void set_EnableStreamSwitching([In] [MarshalAs(UnmanagedType.Bool)] Boolean Enable);

        // --- internet --- ///
        [PreserveSig]
        void get_EnableStreamSwitchingInterface([MarshalAs(UnmanagedType.Bool)]
				        out Boolean Enable);
        [PreserveSig]
        void set_EnableStreamSwitchingInterface([In] [MarshalAs(UnmanagedType.Bool)]  Boolean Enable);
        [PreserveSig]
        void get_ForceStreamSwitchingDisconnect([MarshalAs(UnmanagedType.Bool)]
				        out Boolean Enable);
        [PreserveSig]
        void set_ForceStreamSwitchingDisconnect([In] [MarshalAs(UnmanagedType.Bool)]
				        Boolean Enable);
        [PreserveSig]
        void get_ForceStreamSwitchingStopFilter([MarshalAs(UnmanagedType.Bool)]
				        out Boolean Enable);
        [PreserveSig]
        void set_ForceStreamSwitchingStopFilter([In] [MarshalAs(UnmanagedType.Bool)]
				        Boolean Enable);
        [PreserveSig]
        void get_EnableStreamLimitInstance([MarshalAs(UnmanagedType.Bool)]
				        out Boolean Enable);
        [PreserveSig]
        void set_EnableStreamLimitInstance([In] [MarshalAs(UnmanagedType.Bool)]
				        Boolean Enable);
        // --- Bitrate-Conversion --- ///
        [PreserveSig]
        void set_EnableBitrateConversion([In] [MarshalAs(UnmanagedType.Bool)]
				        Boolean Enable);
        [PreserveSig]
        void get_EnableBitrateConversion([MarshalAs(UnmanagedType.Bool)]
				        out Boolean Enable);
        [PreserveSig]
        void set_EnableBitrateConversionBeforeDSP([In] [MarshalAs(UnmanagedType.Bool)]
				        Boolean Before);
        [PreserveSig]
        void get_EnableBitrateConversionBeforeDSP([MarshalAs(UnmanagedType.Bool)]
				        out Boolean Before);
        /// <summary>
        /// The enum is marshaled as its underlying integer.
        /// </summary>
        [PreserveSig]
        void set_BitrateConversionBits([In]
				        TDCBitRate Bits);
        [PreserveSig]
        void get_BitrateConversionBits(
				        out TDCBitRate Bits);

        // --- Status-Info --- ///
        [PreserveSig]
        void get_StreamInfo(out int DSStreamPtr);

        // --- Stream-Replacer --- ///
        [PreserveSig]
        void set_DisableSaving([In] [MarshalAs(UnmanagedType.Bool)]
				        Boolean Disable);

        // --- Filter-Info --- ///
        [PreserveSig]
        void get_FilterVersion(out Int32 Version);
        [PreserveSig]
        void get_Instance(out Int32 Instance);
        [PreserveSig]
        void get_CPUUsage(out Double Usage);
        [PreserveSig]
        void get_EnablePropertyPage([MarshalAs(UnmanagedType.Bool)]
			        out Boolean Enable);
        [PreserveSig]
        void set_EnablePropertyPage([In] [MarshalAs(UnmanagedType.Bool)]
				        Boolean Enable);
        [PreserveSig]
        void get_TrayiconVisible([MarshalAs(UnmanagedType.Bool)]
				        out Boolean Visible);
        [PreserveSig]
        void set_TrayiconVisible([In] [MarshalAs(UnmanagedType.Bool)]
				        Boolean Visible);
        [PreserveSig]
        void get_EnableBalloonHint([MarshalAs(UnmanagedType.Bool)]
				        out Boolean Enable);
        [PreserveSig]
        void set_EnableBalloonHint([In] [MarshalAs(UnmanagedType.Bool)]
				        Boolean Enable);
        [PreserveSig]
        void get_EnableROT([MarshalAs(UnmanagedType.Bool)]
            out Boolean Enable);
        [PreserveSig]
        void set_EnableROT([In] [MarshalAs(UnmanagedType.Bool)]
            Boolean Enable);
    }
}
